/*
 * A shop keeper built from a level Thing that adds no behaviour of its own; both construction and
 * drawing pass straight through to ShopKeeper.
 */
using System.Xml.Serialization;
using Pixel3D.Animations;
using Microsoft.Xna.Framework;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine;
using Pixel3D.Sorting;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MathHelper = Microsoft.Xna.Framework.MathHelper;

namespace IXNOLIX.Engine.Actors.NPCs
{
    class MerlinsShopKeeper : ShopKeeper
    {
        public MerlinsShopKeeper(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

        public override void RegisterToDraw(SortedDrawList sortedDrawList, IXNOLIXGameState readOnlyGameState, ISortSmoothProvider sp)
        {
            // Drawing is registered exactly as ShopKeeper does it, with the same draw list, game
            // state and sort smoothing provider passed along unchanged.
            base.RegisterToDraw(sortedDrawList, readOnlyGameState, sp);
        }
    }
}
