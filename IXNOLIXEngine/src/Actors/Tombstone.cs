/*
 * Defines a tombstone that can be made to jiggle for a set number of ticks. While jiggling it
 * shows the Defeated animation, knocks down any Character standing on it each tick, and shuffles
 * one unit sideways back and forth. It reuses character physics for horizontal moves and ground
 * checks.
 */
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;

using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors
{
    public class Tombstone : Actor
    {
        /// <summary>
        /// Set by Jiggle and counted down once per jiggling update.
        /// </summary>
        int jiggleTicks = 0;
        /// <summary>
        /// Direction of the next sideways shift, flipped after each shift.
        /// </summary>
        bool left = false;
        public bool OnGround { get; protected set; }

        public Tombstone(AnimationSet animationSet)
            : base(animationSet)
        { }

        public Tombstone(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        { }

        /// <summary>
        /// The tick count is stored before the state change so the jiggling state reads the new
        /// duration.
        /// </summary>
        public void Jiggle(UpdateContext updateContext, int jiggleDurationTicks)
        {
            jiggleTicks = jiggleDurationTicks;
            SetState<JigglingState>(updateContext);
        }

        public override void RegisterPhysics(UpdateContext updateContext)
        {
            updateContext.physics.AddMover(this, animationSet, true, false, false, false);
        }

        static void TryKnockDownStanders(Actor platform, UpdateContext updateContext, Actor attacker)
        {
            foreach (Actor actor in updateContext.physics.GetStackChildren(platform))
            {
                Character character = actor as Character;
                if (character != null)
                    character.KnockDown(updateContext, attacker);
            }
        }

        /// <summary>
        /// Returns whether or not we finished without bumping into something solid.
        /// </summary>
        public bool MoveTryHorizontal(UpdateContext updateContext, int x, int z)
        {
            // Physics info is rebuilt from the current animation set on each call rather than
            // cached.
            CharacterPhysicsInfo physicsInfo = new CharacterPhysicsInfo(animationSet, this);

            // Moves the stone's own position by x and z, snapping to ground as the current frame
            // specifies, and reports whether a wall stopped the move.
            bool didHitWall = CharacterPhysics.TryMoveHorizontalDidHitWall(ref physicsInfo, updateContext.physics, x, z, currentAnimation.CurrentFrame.SnapToGround, ref this.position, false);
            // OnGround is refreshed after each move so it reflects the new position.
            this.RecalculateOnGround(updateContext);

            return !didHitWall;
        }

        public void RecalculateOnGround(UpdateContext updateContext)
        {
            CharacterPhysicsInfo physicsInfo = new CharacterPhysicsInfo(animationSet, this);
            this.OnGround = CharacterPhysics.OnGround(ref physicsInfo, updateContext.physics, position);
        }

        #region IdleState
        class IdleState : State { }
        void State_Idle_BeginState(UpdateContext updateContext, State previousState) { }
        void State_Idle_Update(UpdateContext updateContext) { }
        #endregion

        #region JigglingState
        class JigglingState : State { }
        void State_Jiggling_BeginState(UpdateContext updateContext, State previousState)
        {
            SetAnimation(new TagSet(Symbols.Defeated), updateContext);
        }
        void State_Jiggling_Update(UpdateContext updateContext)
        {
            // Knock-downs happen on every jiggling tick, before the counter or duty check, with
            // the tombstone itself passed as the attacker.
            TryKnockDownStanders(this, updateContext, this);

            // Example: Jiggle(ctx, 3) counts 3, 2, 1 down to 0 over three updates, and the fourth
            // update switches to idle. The shift below still runs on that fourth update.
            if (jiggleTicks > 0)
                --jiggleTicks;
            else
                SetState<IdleState>(updateContext);

            // On ticks where DutyCycle(2) is true the shift is skipped.
            if (updateContext.DutyCycle(2))
                return;

            // Shifts alternate between -1 and +1, so if nothing blocks the stone, each pair of
            // shifts cancels out. The first shift after construction goes to -1.
            MoveTryHorizontal(updateContext, left ? 1 : -1, 0);
            left = !left;
        }
        void State_Jiggling_EndState(UpdateContext updateContext, State nextState) { }
        #endregion
    }
}
