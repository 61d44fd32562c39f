/*
 * A shop door whose CanOpen requires story progress of act 2 or later on top of the shop door's
 * own check; it also reports false for HintWhenClosed and OpenDuringDay.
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

namespace IXNOLIX.Engine.Actors.Doors.Shops
{
    class MerlinsDoor : ShopDoor
    {
        public MerlinsDoor(AnimationSet animationSet) : base(animationSet)
        {
        }

        public MerlinsDoor(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
        }

        public override bool HintWhenClosed => false;
        public override bool OpenDuringDay => false;

        public override bool CanOpen(UpdateContext updateContext)
        {
            // The && short-circuits: below act 2 the result is false without calling base.CanOpen,
            // and from act 2 on, base.CanOpen decides.
            return updateContext.GameState.storyProgress.Act >= 2 && base.CanOpen(updateContext);
        }
    }
}
