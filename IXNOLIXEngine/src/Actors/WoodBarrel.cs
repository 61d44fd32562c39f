/*
 * Defines a breakable prop with 40 starting stamina, constructible from a level thing or an
 * animation set.
 */
namespace IXNOLIX.Engine.Actors
{
    using Pixel3D.Animations;
    using IXNOLIX.Engine.Levels;

    public class WoodBarrel : Prop
    {
        public override bool IsBreakable => true;

        /// <summary>
        /// Sealed, so subclasses cannot change the 40.
        /// </summary>
        public override sealed short StartingStamina => 40;

        public WoodBarrel(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
        }

        public WoodBarrel(AnimationSet animationSet) : base(animationSet)
        {
        }
    }
}
