/*
 * Store entry for a dojo move: it extends MoveInfo with IStoreItem's Price plus a move tag, an
 * index, a minimum level and an SP cost.
 */
using System;
using IXNOLIX.Engine.UI;

namespace IXNOLIX.Engine.Story
{
    public class DojoItem : MoveInfo, IStoreItem
    {
        public int Price { get; set; }
		public Pixel3D.TagSet moveTag;
        public Int32 index;
        public Byte minLevel;
        public Byte spCost;
    }
}
