/*
 * SewerBridge is a physics-registered Actor with a Falling state. Entering that state restarts the
 * animation tagged Falling, and each update while falling checks whether that animation has
 * finished, then destroys the bridge. FallingState returns the same Symbols.Falling value and is
 * marked saveable.
 */
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Saving;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine.LevelBehaviours.SetPieces.Act1
{
    public class SewerBridge : Actor
    {
        public SewerBridge(AnimationSet animationSet) : base(animationSet) { }
        public SewerBridge(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
        }

        public override void RegisterPhysics(UpdateContext updateContext)
        {
            updateContext.physics.AddMover(this, animationSet, true, false, false, false);
        }

        private void State_Falling_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            ResetAnimation(new TagSet(Symbols.Falling), updateContext);
        }
        private void State_Falling_Update(UpdateContext updateContext)
        {
            // Until currentAnimation reports Done, the bridge stays in the level; destroying it
            // earlier would cut the fall animation short.
            if (currentAnimation.Done)
            {
                updateContext.Destroy(this);
            }
        }

        [SaveableClassAttribute]
        public class FallingState : StateProvider.State
        {
            public string Symbol { get { return Symbols.Falling; } }
        }

    }
}
