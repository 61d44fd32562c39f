/*
 * Defines an actor part that records the Y position it was created at and registers with physics
 * as a mover using its animation set.
 */
using Pixel3D.Animations;

using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    public class WindowWasherPart : Actor
    {
        /// <summary>
        /// Y of position when built from a Thing; the AnimationSet constructor leaves it at 0.
        /// </summary>
        public int startingY;

        public WindowWasherPart(AnimationSet animationSet)
            : base(animationSet)
        {

        }

        public WindowWasherPart(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
            startingY = this.position.Y;
        }

        public override void RegisterPhysics(UpdateContext updateContext)
        {
            updateContext.physics.AddMover(this, animationSet, true, false, false, false);
        }
    }
}
