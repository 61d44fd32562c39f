using System.Xml.Serialization;
using Pixel3D.Audio;
using Pixel3D.Animations;
using Pixel3D.Audio.Music;
using Microsoft.Xna.Framework;
using Pixel3D.Collisions;
using IXNOLIX.Engine.Levels;
using Pixel3D.Serialization;
using IXNOLIX.Engine;
using Pixel3D.Sorting;
using Pixel3D;
using Pixel3D.Regions;
using IXNOLIX.Engine.Actors;
using Pixel3D.Xna.Serialization;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D.Localization;
using Microsoft.Xna.Framework.Input;
using MathHelper = Microsoft.Xna.Framework.MathHelper;

namespace IXNOLIX.Engine.Actors.NPCs
{
    /// <summary>
    /// Merlin's shopkeeper behaves entirely as a ShopKeeper; only the type differs, so anything
    /// that checks for MerlinsShopKeeper can tell this keeper apart.
    /// </summary>
    class MerlinsShopKeeper : ShopKeeper
    {
        public MerlinsShopKeeper(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

        /// <summary>
        /// Drawing is unchanged from ShopKeeper; any extra registration must go before or after the
        /// base call so the keeper itself still gets drawn.
        /// </summary>
        public override void RegisterToDraw(SortedDrawList sortedDrawList, IXNOLIXGameState readOnlyGameState, ISortSmoothProvider sp)
        {
            base.RegisterToDraw(sortedDrawList, readOnlyGameState, sp);
        }
    }
}
