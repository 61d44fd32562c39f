/*
 * A door whose opening depends only on story progress: it can open once the gangs have turned
 * hostile.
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

namespace IXNOLIX.Engine.LevelBehaviours.SetPieces.Act1
{
    public class GymDoor : IXNOLIX.Engine.Actors.Door
    {
        public GymDoor(AnimationSet animationSet) : base(animationSet)
        { }

        public GymDoor(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

        public override bool CanOpen(UpdateContext updateContext)
        {
            // Door's base CanOpen is not consulted here, so the answer is just the current
            // GangsAreHostile flag, read afresh on every call.
            return updateContext.GameState.storyProgress.GangsAreHostile;
        }
   } 
}
