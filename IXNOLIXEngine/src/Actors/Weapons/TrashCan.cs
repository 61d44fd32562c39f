/*
 * A heavy household weapon of type TrashCan.
 */
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Actors.Weapons
{
    public class TrashCan : Weapon
    {
        public override WeaponCategory Category
        {
            get
            {
                return WeaponCategory.Household;
            }
        }
        public override WeaponType Type
        {
            get { return WeaponType.TrashCan; }
        }
        public override bool IsHeavy
        {
            get
            {
                return true;
            }
        }

        public TrashCan(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
            // Only the level-placed constructor sets the empty-tag animation; the position-based
            // constructor sets no animation here.
            SetAnimation(TagSet.Empty, updateContext);
        }

        public TrashCan(Position position, AnimationSet animationSet)
            : base(position, animationSet)
        {
        }
    }
}
