/*
 * Pallets registers itself with the physics system as a mover using its animation set. It passes
 * the same flag arguments as SewerBridge and has no other behaviour.
 */
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine.LevelBehaviours.SetPieces.Act1
{
    internal class Pallets : Actor
    {
        public Pallets(AnimationSet animationSet) : base(animationSet) { }
        public Pallets(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

        public override void RegisterPhysics(UpdateContext updateContext)
        {
            updateContext.physics.AddMover(this, animationSet, true, false, false, false);
        }
    }
}
