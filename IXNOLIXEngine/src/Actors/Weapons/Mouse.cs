/*
 * A Nature-category throwable weapon whose physics overrides make it spin fast, bounce and slide
 * far. It turns 700 units per frame, has a restitution of 204 out of 256 and a ground friction of
 * 254.
 */
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Actors.Weapons
{
    public class Mouse : Weapon
    {
        public override WeaponCategory Category
        {
            get
            {
                return WeaponCategory.Nature;
            }
        }
        public override WeaponType Type
        {
            get
            {
                return WeaponType.Mouse;
            }
        }

        public override int Rotation256PerFrame
        {
            get
            {
                return 700;
            }
        }
        public override int CoefficientOfRestitution256
        {
            get
            {
                // 204/256 is about 0.8, so each bounce keeps roughly four fifths of the speed in
                // the usual restitution sense.
                return 204;
            }
        }
        public override int GroundFriction256 //255 is none, 0 is full
        {
            get
            {
                // 254 sits one step from 255, which means no friction, so the mouse barely slows
                // on the ground.
                return 254;
            }
        }

        public Mouse(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
        public Mouse(Position position, AnimationSet animationSet) : base(position, animationSet) { }

        public override ThrowInfo GetDefaultThrow()
        {
            // The default throw uses the same pitch value as CatSword and Yarn.
            return ThrowInfo.Pitch(1536);
        }
    }
}
