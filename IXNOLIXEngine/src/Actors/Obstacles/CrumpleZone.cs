/*
 * Declares an obstacle that adds nothing of its own: all its behavior comes from RiggedToExplode,
 * through two constructors passed straight to the base.
 */
using Pixel3D;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors.Props;

namespace IXNOLIX.Engine.Actors.Obstacles {
    public class CrumpleZone : RiggedToExplode {           
        public CrumpleZone(Pixel3D.Animations.AnimationSet animationSet) : base(animationSet) {
        }
        public CrumpleZone(Thing thing, UpdateContext updateContext) : base(thing, updateContext) {
        }                
    }
}
