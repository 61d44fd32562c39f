/*
 * A sports weapon whose spin, bounce and ground friction are given as integers with a 256 suffix,
 * and whose default throw is a pitch. Both constructors forward unchanged to Weapon.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;

using IXNOLIX.Engine.Story;
using System;

namespace IXNOLIX.Engine.Actors.Weapons
{
    public class Baseball : Weapon
    {
        public override WeaponCategory Category
        {
            get
            {
                return WeaponCategory.Sports;
            }
        }
        public override WeaponType Type
        {
            get
            {
                return WeaponType.Baseball;
            }
        }
        public override Int32 Rotation256PerFrame
        {
            get
            {
                return 700;
            }
        }
        public override Int32 CoefficientOfRestitution256
        {
            get
            {
                // Scaled by 0xFF rather than the 0x100 used for friction: 0.8 * 255 = 204.
                return (int)(0.8 * 0xFF);
            }
        }
        public override Int32 GroundFriction256
        {
            get
            {
                // 0.995 * 256 = 254.72, which the cast truncates to 254.
                return (int)(0.995 * 0x100);
            }
        }

        public Baseball(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
        }

        public Baseball(Position position, AnimationSet animationSet)
            : base(position, animationSet)
        {
        }

        public override ThrowInfo GetDefaultThrow()
        {
            // Uses a pitch with argument 1536 in place of Weapon's default throw.
            return ThrowInfo.Pitch(1536);
        }
    }
}
