/*
 * Produces left or right input that walks the owner along its facing. It turns around when a
 * random per-instance timer runs out or when the ground just ahead rises 6 or more above its feet.
 * It returns a button input each update and forces the walking gait.
 */
using fwd.rollback;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using static IXNOLIX.Engine.Actors.Character;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.Controllers
{
    class FlamingMookController : IController, IHasNavigator
    {
        public Navigator GetNavigator()
        {
            return navigator;
        }

        readonly Navigator navigator = new Navigator();

        Character target;

        static bool ValidTarget(Character character)
        {
            // Knocked-down or downed characters are not valid targets.
            return !((character.CurrentState is IAmBeingKnockedDown) || (character.CurrentState is IAmDowned));
        }

        byte changeDirectionRate;
        byte directionTimer;

        public InputState Update(UpdateContext updateContext, Ambulator owner, InputState lastInput)
        {
            if (changeDirectionRate == 0)
            {
                // Chosen once per controller, from 2*60 up to 4*60 updates, which fits in a byte.
                // A nonzero value keeps this block from running again.
                changeDirectionRate = (byte)updateContext.random.Next(2 * 60, 4 * 60);
                directionTimer = changeDirectionRate;
            }

            if (target != null)
            {
                if (!ValidTarget(target))
                    target = null;
            }

            var nearestDistanceSquared = 100 * 100;

            if (target != null)
            {
                var targetDistanceSquared = Position.DistanceSquared(target.position, owner.position);
                if (targetDistanceSquared > 200 * 200)
                {
                    target = null;
                }
                else
                {
                    nearestDistanceSquared = targetDistanceSquared - (10 * 10);
                }
            }

            foreach (var actor in updateContext.GameState.actors)
            {
                if (ReferenceEquals(actor, owner) || ReferenceEquals(actor, target))
                    continue;

                var character = actor as Character;
                if (character == null)
                    continue;

                if (!TeamHelpers.WillTarget(owner.team, character.team))
                    continue;

                if (!ValidTarget(character))
                    continue;

                var distance = Position.DistanceSquared(character.position, owner.position);
                if (distance < nearestDistanceSquared)
                {
                    nearestDistanceSquared = distance;
                    target = character;
                }
            }

            // this was a bad idea
            // it actually behaves like the mook is an enemy of the player
            target = null;

            if (target != null)
            {
                directionTimer = changeDirectionRate;
                navigator.SetGoal(updateContext, owner, target.position);
                return navigator.Update(updateContext, owner, lastInput, MovePreference.Walk);
            }
            else
            {
                // Probes the column just beyond the owner's physics extent on the side it faces.
                var endPointX = owner.facingLeft
                    ? owner.position.X + owner.animationSet.physicsStartX - 1
                    : owner.position.X + owner.animationSet.physicsEndX;
                var platformEndPoint = updateContext.physics.GetGroundHeightAt(
                    endPointX,
                    owner.position.Z,
                    owner.position.Y,
                    owner.position.Y + owner.animationSet.physicsHeight,
                    owner,
                    false);

                // A rise of 6 or more ahead, for example ground at Y 8 for an owner at Y 0, forces
                // a turn at once.
                if (platformEndPoint >= (owner.position.Y + 6))
                    directionTimer = 0;
                
                if (directionTimer > 0)
                    directionTimer--;

                // Turning needs a state that allows it. Otherwise the timer stays at 0 and the
                // turn is retried each update.
                if ((directionTimer == 0) && (owner.CurrentState is Ambulator.IAiCanChangeFacing))
                {
                    directionTimer = changeDirectionRate;
                    owner.facingLeft = !owner.facingLeft;
                }

                owner.ForceWalk();
                
                // The input press matches the current facing.
                return owner.facingLeft ? PlayerButton.Left.AsInput() : PlayerButton.Right.AsInput();
            }
        }
    }
}
