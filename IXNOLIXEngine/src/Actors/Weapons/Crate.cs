/*
 * A heavy weapon in the Construction category rather than Sports. Like Barbell, it overrides only
 * the category, type and heavy flag, and both constructors forward unchanged to Weapon.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;

using IXNOLIX.Engine.Story;
using System;

namespace IXNOLIX.Engine.Actors.Weapons
{
    public class Crate : Weapon
    {
        public override WeaponCategory Category
        {
            get
            {
                return WeaponCategory.Construction;
            }
        }
        public override WeaponType Type
        {
            get
            {
                return WeaponType.Crate;
            }
        }
        /// <summary>
        /// True, matching Barbell.
        /// </summary>
        public override bool IsHeavy
        {
            get
            {
                return true;
            }
        }

        public Crate(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
        }

        public Crate(Position position, AnimationSet animationSet)
            : base(position, animationSet)
        {
        }
    }
}
