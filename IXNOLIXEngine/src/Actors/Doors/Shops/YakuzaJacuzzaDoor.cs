/*
 * Opens only after dark until act 3: OpenDuringDay is false, so daytime makes CanOpen false and
 * ShopDoor.Update moves an idle door to ClosedState.
 */
using Pixel3D.Animations;
using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Doors.Shops
{
	internal class YakuzaJacuzzaDoor : ShopDoor
	{
		
		public YakuzaJacuzzaDoor (AnimationSet animationSet) : base(animationSet)
        {
        }


        public YakuzaJacuzzaDoor(Thing thing, UpdateContext updateContext)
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
