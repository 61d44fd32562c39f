/*
 * Shop door closed at night: OpenAtNight returns false, so before act 3 ShopDoor.CanOpen fails at
 * night and Update moves an idle door into ClosedState.
 */
using Pixel3D.Animations;
using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Doors.Shops
{
	internal class BookfaceDoor : ShopDoor
	{
		
		public BookfaceDoor (AnimationSet animationSet) : base(animationSet)
        {
        }

        public BookfaceDoor(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
        }

        public override bool OpenAtNight
        {
            get
            {
                return false;
            }
        }
	}
}
