/*
 * Night-only shop door: OpenDuringDay returns false, so before act 3 CanOpen fails in daytime and
 * an idle door closes; at night it opens as usual.
 */
using Pixel3D.Animations;
using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Doors.Shops
{
	internal class OstubashRecordsDoor : ShopDoor
	{
		
		public OstubashRecordsDoor (AnimationSet animationSet) : base(animationSet)
        {
        }

        public OstubashRecordsDoor(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
        }

        public override bool OpenDuringDay
        {
            get
            {
                return false;
            }
        }
	}
}
