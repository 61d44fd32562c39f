/*
 * Supplies the Blaive weapon's fixed tuning to the Weapons.Weapon base: its category, type, spin,
 * bounce and friction figures, and a default throw, with both constructors forwarding unchanged.
 */
using System;

using IXNOLIX.Engine.Levels;
using Pixel3D.Physics;
using Common;
using Galaxy.Api;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Actors
{
    /// <summary>
    /// Declared in IXNOLIX.Engine.Actors rather than the Weapons namespace, so Weapon and
    /// WeaponCategory are reached through the Weapons qualifier.
    /// </summary>
    public class Blaive : Weapons.Weapon
    {
        public override Weapons.WeaponCategory Category { get { return  Weapons.WeaponCategory.MartialArts; } }
        public override WeaponType Type { get { return  WeaponType.Blaive; } }
        public override int Rotation256PerFrame { get { return  700; } }
        /// <summary>
        /// 204 equals Boomerang's (int)(0.8f * 256.0f), which truncates 204.8, so both bounce
        /// alike.
        /// </summary>
        public override int CoefficientOfRestitution256 { get { return  204; } }
        public override int GroundFriction256 { get { return  200; } }

        public Blaive(IXNOLIX.Engine.Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
        public Blaive(Pixel3D.Position position, AnimationSet animationSet) : base(position, animationSet) { }

        /// <summary>
        /// Same 1536 pitch as Boomerang, above the 1200 used by Bat, BrassKnuckles and Crowbar.
        /// </summary>
        public override ThrowInfo GetDefaultThrow() { return ThrowInfo.Pitch(1536); }
    }
}
