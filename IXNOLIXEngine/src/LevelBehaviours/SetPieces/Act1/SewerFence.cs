/*
 * SewerFence is a plain public Actor with forwarding constructors only. Unlike Pallets and
 * SewerBridge, it does not override RegisterPhysics.
 */
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine.LevelBehaviours.SetPieces.Act1
{
    public class SewerFence : Actor
    {
        public SewerFence(AnimationSet animationSet) : base(animationSet) { }
        public SewerFence(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
    }
}
