/*
 * Drives a police car along X from a start position to a goal, hitting things in its path while
 * moving, then brakes. On arrival it tells the level behaviour that the police have arrived,
 * nudges itself by one unit and goes idle. Unless the game is peaceful, it also spawns street cops
 * beside it. While idle it switches to StoodOn when physics reports anything stacked on it, and it
 * returns to idle when nothing is. An engine-loop ambient sound exists only during MovingState and
 * is exposed through IAmbientSoundSource.
 */
using System.Collections.Generic;
using System.Linq;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;
using StateProvider = IXNOLIX.Engine.StateProvider;

namespace IXNOLIX.Engine.Actors.Vehicles
{
    public class SquadCar : Actor, IAmbientSoundSource
    {
        protected class IdleState : State { }
        public class MovingState : State { }
        private class BrakingState : State { }
        private class StoodOnState : State { }

        Position goalPosition;
        AmbientSound squadCarAmbientSound;
        readonly List<Actor> hitByContinuousEffect = new List<Actor>();

        public SquadCar(AnimationSet animationSet) : base(animationSet) { }

        public SquadCar(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
            SetState<MovingState>(updateContext, false);
        }

        public override bool IsInAttackZRangeOf(Actor actor)
        {
            // Half-open range: with position Z 0, physicsStartZ -20 and physicsEndZ 20, actors at
            // Z -20 up to 19 count and Z 20 does not.
            return actor.position.Z >= position.Z + animationSet.physicsStartZ && actor.position.Z < position.Z + animationSet.physicsEndZ;
        }

        public static SquadCar Create(UpdateContext updateContext, Position start, Position end)
        {
            SquadCar squadCar = CharacterFactory.Actor<SquadCar>(
                updateContext,
                start,
                new[] { updateContext.GameState.definitions.squadCar });

            squadCar.goalPosition = end;
            // The animation set is chosen by travel direction, with squadCarLeft used when the
            // goal lies to the right of the start, while facingLeft is always set to false.
            squadCar.animationSet = end.X > start.X ? updateContext.Definitions.squadCarLeft : updateContext.Definitions.squadCar;
            squadCar.facingLeft = false;
            // Shifts Z back by half the set's physics depth: a depth running from 0 to 40 moves
            // the car 20 units lower in Z.
            squadCar.position.Z -= (squadCar.animationSet.physicsEndZ - squadCar.animationSet.physicsStartZ) / 2;
            squadCar.SetState<MovingState>(updateContext, false);
            return squadCar;
        }

        public void OnArrived(UpdateContext updateContext)
        {
            //Spawn the cops
            updateContext.GameState.currentLevelBehaviour.PoliceHaveArrived();

            if (animationSet == updateContext.Definitions.squadCarLeft)
            {
                // Moves one DirectionX step, in opposite ways for the two animation sets.
                position.X -= DirectionX;
            }
            else
            {
                position.X += DirectionX;
            }

            SetState<IdleState>(updateContext, false);
            if (!updateContext.GameState.peaceful)
            {
                var pos = position;
                // Cops spawn 25 units higher in Y than the car.
                pos.Y += 25;
                SpawnFactory.SpawnStreetCopsFromSquadCar(updateContext, pos);
            }
        }

        public override void RegisterPhysics(UpdateContext updateContext)
        {
            updateContext.physics.AddMover(
                this, animationSet,
                true, true,
                true, true);
        }

        void State_Idle_BeginState(UpdateContext updateContext, State previousState)
        {
            var tagSet = new TagSet(Symbols.Idle);
            SetAnimation(tagSet, updateContext);
        }

        void State_Idle_Update(UpdateContext updateContext)
        {
            // Only whether at least one stacked child exists matters, so the enumerator is
            // advanced once and then disposed.
            var stackChildren = updateContext.physics.GetStackChildren(this);
            using (var enumerator = stackChildren.GetEnumerator())
            {
                // "if" instead of "while" because we don't need all of them
                if (enumerator.MoveNext())
                {
                    SetState<StoodOnState>(updateContext, false);
                }
            }
        }

        void State_Moving_BeginState(UpdateContext updateContext, State previousState)
        {
            var tagSet = new TagSet(Symbols.Moving);
            SetAnimation(tagSet, updateContext);
            if (squadCarAmbientSound == null)
            {
                Cue cue = updateContext.Definitions.GetCue(CueName.EngineLoopSound, this);
                var sound = updateContext.Definitions.GetSound(cue, 0);
                squadCarAmbientSound = new AmbientSound(sound, 300, cue.volume, cue.pitch, cue.pan);
            }
        }

        void State_Moving_Update(UpdateContext updateContext)
        {
            // The list is kept across updates and handed to CombatFunctions.TryHitSomething on
            // each tick.
            CombatFunctions.TryHitSomething(this, updateContext, null, 10, hitByContinuousEffect, true, false, true);

            int speed;
            var distance = System.Math.Abs(goalPosition.X - position.X);
            // Slows from 5 to 3 units per update within 50 of the goal, and Min/Max clamp the
            // step. At X 100 heading to 140 the distance is 40, so X becomes 103; at X 138 it
            // becomes 140 rather than 141.
            if (distance < 50)
                speed = 3;
            else
                speed = 5;

            if (goalPosition.X > position.X)
                position.X = System.Math.Min(position.X + speed, goalPosition.X);
            else if (goalPosition.X < position.X)
                position.X = System.Math.Max(position.X - speed, goalPosition.X);

            // The clamp makes X land exactly on the goal, which triggers braking.
            if (position.X == goalPosition.X)
            {
                SetState<BrakingState>(updateContext, false);
            }
        }

        void State_Moving_EndState(UpdateContext updateContext, State previousState)
        {
            // Dropping the sound when leaving MovingState stops the engine loop being reported as
            // an ambient source; BeginState creates a new one on the next move.
            squadCarAmbientSound = null;
        }

        void State_Braking_BeginState(UpdateContext updateContext, State previousState)
        {
            var tagSet = new TagSet(Symbols.Braking);
            SetAnimation(tagSet, updateContext);
        }

        void State_Braking_Update(UpdateContext updateContext)
        {
            if (currentAnimation.Done)
            {
                // OnArrived switches to IdleState, so it runs once when the braking animation
                // finishes.
                OnArrived(updateContext);
            }
        }

        void State_StoodOn_BeginState(UpdateContext updateContext, State previousState)
        {
            var tagSet = new TagSet(Symbols.StoodOn);
            SetAnimation(tagSet, updateContext);
            updateContext.PlayCueWorld(CueName.BlockSound, this);
        }

        void State_StoodOn_Update(UpdateContext updateContext)
        {
            var stackChildren = updateContext.physics.GetStackChildren(this);
            using (var enumerator = stackChildren.GetEnumerator())
            {
                if (enumerator.MoveNext())
                {
                    return;
                }
            }
            SetState<IdleState>(updateContext, false);
        }

        #region IAmbientSoundSource implementation
        AmbientSound IAmbientSoundSource.AmbientSound { get { return this.squadCarAmbientSound; } }
        Position IAmbientSoundSource.Position { get { return this.position; } }
        bool IAmbientSoundSource.FacingLeft { get { return false; } }
        AnimationSet IAmbientSoundSource.AnimationSet { get { return null; } }
        #endregion
    }
}
