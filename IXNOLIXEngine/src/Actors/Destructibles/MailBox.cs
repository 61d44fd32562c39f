/*
 * Breakable prop that starts with 15 stamina. It can be built from a level Thing or straight from
 * an AnimationSet, and keeps the base setting for disappearing when broken.
 */
using IXNOLIX.Engine.Levels;
using Pixel3D;
using Pixel3D.Sorting;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.Actors.Destructibles
{
    public sealed class MailBox : Prop
    {
        public MailBox(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
        }
        public MailBox(AnimationSet animationSet) : base(animationSet)
        {
        }

        public override short StartingStamina
        {
            get
            {
                return 15;
            }
        }

        public override bool IsBreakable
        {
            get
            {
                return true;
            }
        }
    }
}
