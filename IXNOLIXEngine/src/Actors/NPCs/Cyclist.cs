/*
 * Vehicle actor that picks a random vehicle animation when created, moves 2 units along its facing
 * X direction each update, and strikes anything it overlaps for 2 damage with no owner. It
 * destroys itself once it passes 100 beyond the right edge of the level's camera bounds.
 */
using System.Collections.Generic;

using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.NPCs
{
    public class Cyclist : Actor
    {
        /// <summary>
        /// Passed to TryHitSomething each update; any victim added here is skipped on later
        /// updates, so each actor is struck once per cyclist.
        /// </summary>
        protected readonly List<Actor> hitByContinousEffect = new List<Actor>();

        public Cyclist(AnimationSet animationSet)
            : base(animationSet)
        {

        }

        public Cyclist(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {

        }

        public static Cyclist Create(UpdateContext updateContext, Position position)
        {
            Cyclist cyclist = new Cyclist(updateContext.Definitions.cyclist);

            cyclist.position = position;
            cyclist.ChooseVehicleSkin(updateContext);

            return cyclist;
        }

        #region Choosing a Vehicle
        private void ChooseVehicleSkin(UpdateContext updateContext)
        {
            // The count of every animation in the set gives the range for a random index, from 0
            // to count minus 1.
            int vehicles = this.animationSet.animations.Values.Count;

            Animation vehicleAnim;
            this.animationSet.animations.TryGetBestValueChoice(TagSet.Empty, updateContext.random.Next(0, vehicles), out vehicleAnim);
            // SetWithoutRestart swaps in the chosen vehicle animation without restarting it.
            this.currentAnimation.SetWithoutRestart(vehicleAnim);
        }
        #endregion

        public override void Update(UpdateContext updateContext)
        {
            base.Update(updateContext);

            // Only the right edge is checked, so this test removes a cyclist that has gone past it
            // heading right.
            if (this.position.X > updateContext.GameState.currentLevel.cameraBounds.Right + 100)
            {
                updateContext.Destroy(this);
                return;
            }

            // With DirectionX -1, X drops by 2 each update.
            this.position.X += 2 * this.DirectionX;

            // A null owner means no damage or combo is credited, and the target check on
            // characters is skipped.
            this.TryHitSomething(updateContext, null, 2, this.hitByContinousEffect);
        }
    }
}
