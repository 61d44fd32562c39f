/*
 * A breakable prop that starts with one point of stamina. Both constructors pass straight to Prop,
 * so these two overridden values are all it adds.
 */
using Pixel3D.Animations;
using Pixel3D.Physics;

using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors
{
    public class SafetySign : Prop
    {
        public override bool IsBreakable
        {
            get
            {
                return true;
            }
        }

        public SafetySign(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
        }

        public SafetySign(AnimationSet animationSet)
            : base(animationSet)
        {
        }

        /// <summary>
        /// Sealed, so subclasses always start with 1.
        /// </summary>
        public sealed override short StartingStamina
        {
            get
            {
                return 1;
            }
        }
    }
}
