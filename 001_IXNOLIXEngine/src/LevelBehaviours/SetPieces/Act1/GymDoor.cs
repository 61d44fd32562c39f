using System.Xml.Serialization;
using Pixel3D.Audio;
using Pixel3D.Animations;
using IXNOLIX.Abilities.PlayerAbilities;
using IXNOLIX.Persistence;
using Pixel3D.Audio.Music;
using IXNOLIX.Abilities;
using IXNOLIX.Attachments;
using Microsoft.Xna.Framework;
using Pixel3D.Collisions;
using IXNOLIX.Engine.Artifacts;
using IXNOLIX.Engine.Events;
using IXNOLIX.Engine.Events.LayerRuntimes;
using IXNOLIX.Frames;
using IXNOLIX.LayerSurfaces;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Rendering;
using Pixel3D.Serialization;
using IXNOLIX.Engine;
using Pixel3D.Sorting;
using Pixel3D;
using Pixel3D.Regions;
using IXNOLIX.SpecialFX;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Zones;
using Pixel3D.Xna.Serialization;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D.Localization;
using Microsoft.Xna.Framework.Input;
using IXNOLIX.UI;
using IXNOLIX.Meta;
using IXNOLIX.Engine.Zones;
using IXNOLIX.Objects.Controllers;
using MathHelper = Microsoft.Xna.Framework.MathHelper;
using IXNOLIX.Objects.PowerUps;
using IXNOLIX.Abilities.Transformations;

namespace IXNOLIX.Engine.LevelBehaviours.SetPieces.Act1
{
    /// <summary>
    /// A door whose opening depends only on story progress, not on time of day.
    /// </summary>
    public class GymDoor : IXNOLIX.Engine.Actors.Door
    {
        public GymDoor(AnimationSet animationSet) : base(animationSet)
        { }

        public GymDoor(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

        /// <summary>
        /// Does not call base.CanOpen, so any conditions Door puts on opening do not apply here;
        /// the gangs turning hostile is the only requirement.
        /// </summary>
        public override bool CanOpen(UpdateContext updateContext)
        {
            return updateContext.GameState.storyProgress.GangsAreHostile;
        }
   } 
}
