/*
 * A throwable weapon in the Nature category with the CatSword weapon type. It keeps the base
 * Weapon physics and overrides only its default throw.
 */
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;
using System;

namespace IXNOLIX.Engine.Actors.Weapons
{
    public class CatSword : Weapon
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
                return WeaponType.CatSword;
            }
        }

        public CatSword(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
        public CatSword(Position position, AnimationSet animationSet) : base(position, animationSet) { }

        /// <summary>
        /// The default throw is a pitch of 1536, the same value that Mouse and Yarn use.
        /// </summary>
        public override ThrowInfo GetDefaultThrow()
        {
            return ThrowInfo.Pitch(1536);
        }
    }
}
