/*
 * A sports weapon with the same spin value as Baseball but lower bounce and friction values and a
 * mass of 10. It keeps Weapon's default throw, and both constructors forward unchanged.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;

using IXNOLIX.Engine.Story;
using System;

namespace IXNOLIX.Engine.Actors.Weapons
{
    public class BowlingBall : Weapon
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
                return WeaponType.BowlingBall;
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
                // Given directly as 200, slightly below Baseball's 204.
                return 200;
            }
        }
        public override Int32 GroundFriction256
        {
            get
            {
                // 0.94 * 256 = 240.64, which the cast truncates to 240, below Baseball's 254.
                return (int)(0.94 * 0x100);
            }
        }
        public override int Mass
        {
            get
            {
                // Of the weapons here, only this one overrides Mass.
                return 10;
            }
        }

        public BowlingBall(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
        }

        public BowlingBall(Position position, AnimationSet animationSet)
            : base(position, animationSet)
        {
        }
    }
}
