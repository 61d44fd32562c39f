/*
 * Declares a prop that can never be broken and starts with one stamina; both constructors pass
 * straight to the Prop base with no extra setup.
 */
using Microsoft.Xna.Framework;
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Props
{
    public class AirBlower : Prop
    {
        public override bool IsBreakable => false;

        public sealed override short StartingStamina => 1;

        public AirBlower(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
        }

        public AirBlower(AnimationSet animationSet) : base(animationSet)
        {
        }
    }
}
