/*
 * OpenAtNight is overridden to false, so while the clock says night and the act is below 3 the
 * door cannot open; days match ShopDoor.
 */
using Pixel3D.Animations;
using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Doors.Shops
{
	internal class FineASuitDoor : ShopDoor
	{
		
		public FineASuitDoor (AnimationSet animationSet) : base(animationSet)
        {
        }


        public FineASuitDoor(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
        }

        public override bool OpenAtNight
        {
            get { return false; }
        }
	}
}
