/*
 * Runs a crane that swings a wrecking ball back and forth across the level, hitting whatever it
 * passes through. BeginLevel finds the crane and ball and starts the cycle pointing left.
 * BeforeUpdate then moves through the phases using frame stamps: wait, turn the crane, wait for
 * the turn animation, pause, then let WreckingBallTick move and hit each update. The two frame
 * stamps use -1 to mean "not running".
 */
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Actors.Obstacles;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Story;
using fwd.rollback;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    internal class PoorConstruction : LevelBehaviour, IAmActOneContent
    {
        public override MapDistrict District { get { return MapDistrict.FlatironsEast; } }
        public override bool IsOutdoors { get { return true; } }
        public override bool IsStreet { get { return true; } }

        private Crane crane;
        private WreckingBall wreckingBall;
        /// <summary>
        /// Frame at which the ball finished its last sweep, or -1 while a sweep is under way.
        /// </summary>
        private int finishedAt = -1;
        /// <summary>
        /// Frame at which the crane's turn animation finished, or -1 while it is turning or not yet
        /// turned.
        /// </summary>
        private int turnedAt = -1;
        private bool rightToLeft;
        /// <summary>
        /// X position that ends the current sweep: -311 when moving left and 311 when moving right.
        /// </summary>
        private short targetX;

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);

            this.wreckingBall = GetActor<WreckingBall>(updateContext);
            this.crane = GetActor<Crane>(updateContext);

            // Starts at the right pointing left
            this.crane.currentAnimation.frame = this.crane.currentAnimation.animation.FrameCount - 1;

            // Counts as a finished sweep, so the first turn waits the same 300 as later ones.
            this.finishedAt = updateContext.GameState.frameCounter;
            this.rightToLeft = true;
            this.targetX = -311;
        }

        public override void BeforeUpdate(UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);

            // When the rest ends, the crane plays its turn animation toward the new direction, and
            // turnedAt is cleared so the ball waits for that animation.
            if (this.finishedAt > -1 && updateContext.TimeElapsed(this.finishedAt, 300))
            {
                this.finishedAt = -1;

                if (rightToLeft)
                {
                    this.crane.SetAnimation(new TagSet(Symbols.Left), updateContext);
                    this.turnedAt = -1;
                }
                else
                {
                    this.crane.SetAnimation(new TagSet(Symbols.Right), updateContext);
                    this.turnedAt = -1;
                }
            }

            // The turn is stamped once the animation reports Done, and the ball starts moving 120
            // after that.
            if (this.turnedAt == -1 && this.crane.currentAnimation.Done)
                this.turnedAt = updateContext.GameState.frameCounter;

            if (this.turnedAt > -1 && updateContext.TimeElapsed(turnedAt, 120))
                this.WreckingBallTick(updateContext);
        }

        /// <summary>
        /// Runs every update after the post-turn pause: it tries a hit with 10 damage every time,
        /// but it only moves the ball while a sweep is under way.
        /// </summary>
        private void WreckingBallTick(UpdateContext updateContext)
        {
            CombatFunctions.TryHitSomething(this.wreckingBall, updateContext, owner: null, damage: 10, hitByContinuousEffect: this.wreckingBall.hitByContinuousEffect);

            if (this.finishedAt == -1)
            {
                if (this.rightToLeft)
                    this.wreckingBall.position.X -= 13;
                else
                    this.wreckingBall.position.X += 13;

                // The sweep ends at the first tick that reaches or passes targetX. The direction
                // is then flipped, the new target set, a random depth chosen and the ball's hit
                // record cleared, so actors hit on this sweep can be hit on the next.
                if (this.rightToLeft && this.wreckingBall.position.X <= this.targetX || !this.rightToLeft && this.wreckingBall.position.X >= this.targetX)
                {
                    this.finishedAt = updateContext.GameState.frameCounter;
                    this.rightToLeft = !this.rightToLeft;
                    this.targetX = (short)(this.rightToLeft ? -311 : 311);

                    this.wreckingBall.position.Z = updateContext.random.Next(3, 47);
                    this.wreckingBall.hitByContinuousEffect.Clear();
                }
            }
            else
            {
                if (updateContext.TimeElapsed(this.finishedAt, 300))
                    this.finishedAt = -1;
            }
        }
    }
}
