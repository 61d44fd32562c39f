/*
 * Gives the Boomerang weapon its Sports category, type, spin, bounce and friction constants and a
 * default throw, forwarding both constructors to Weapon unchanged.
 */
using System;
using IXNOLIX.Engine.Levels;
using Pixel3D.Physics;
using Common;
using Galaxy.Api;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Actors.Weapons
{
    public class Boomerang : Weapon
    {
        public override WeaponCategory Category { get { return WeaponCategory.Sports; } }
        public override WeaponType Type { get { return WeaponType.Boomerang; } }
        public override int Rotation256PerFrame { get { return 700; } }
        /// <summary>
        /// Restitution as a 1/256 fixed-point value: 0.8 * 256 = 204.8, truncated by the cast to
        /// 204.
        /// </summary>
        public override int CoefficientOfRestitution256 { get { return (int)(0.8f * 256.0f); } }
        /// <summary>
        /// 254 is higher than Blaive's 200.
        /// </summary>
        public override int GroundFriction256 { get { return 254; } }

        public Boomerang(IXNOLIX.Engine.Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
        public Boomerang(Pixel3D.Position position, AnimationSet animationSet) : base(position, animationSet) { }

        public override ThrowInfo GetDefaultThrow() { return ThrowInfo.Pitch(1536); }
    }
}
