/*
 * A heavy sports weapon that overrides only the category, type and heavy flag. Both constructors
 * forward unchanged to Weapon: one takes a level Thing with an UpdateContext, the other a position
 * and an animation set.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;

using IXNOLIX.Engine.Story;
using System;

namespace IXNOLIX.Engine.Actors.Weapons
{
    public class Barbell : Weapon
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
                return WeaponType.Barbell;
            }
        }
        /// <summary>
        /// Reports true, as Crate does; Baseball and BowlingBall keep the base value.
        /// </summary>
        public override bool IsHeavy
        {
            get
            {
                return true;
            }
        }

        public Barbell(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
        }

        public Barbell(Position position, AnimationSet animationSet)
            : base(position, animationSet)
        {
        }
    }
}
