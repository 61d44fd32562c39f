namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    using Microsoft.Xna.Framework;
    using Pixel3D;
    using Pixel3D.SourceExpressions;
    using IXNOLIX.Engine;
    using IXNOLIX.Engine.Actors.Bosses;
    using IXNOLIX.Engine.Actors.EnemyHosts;
    using IXNOLIX.Engine.Actors.Heroes;
    using IXNOLIX.Engine.Actors.Projectiles;
    using IXNOLIX.Engine.Actors.Weapons;
    using IXNOLIX.Engine.Collectibles;
    using IXNOLIX.Engine.Levels;
    using IXNOLIX.Engine.LocalData;
    using IXNOLIX.Engine.Navigation;
    using IXNOLIX.Engine.Services.Controls;
    using IXNOLIX.Engine.Services.Multiplayer;
    using IXNOLIX.Engine.Story;
    using IXNOLIX.Engine.Controllers;
    using IXNOLIX.Engine.Actors.Effects;
    using IXNOLIX.Engine.Actors;
    using IXNOLIX.Engine.Actors.Personas;
    using Microsoft.Xna.Framework.Graphics;
    using IXNOLIX.Engine.Customizations;
    using IXNOLIX.Engine.Library;
    using IXNOLIX.Engine.Services.Multiplayer.Players;
    using IXNOLIX.Engine.Levels.NavInfo.GraphFinding;
    using IXNOLIX.Engine.Actors.Enemies;
    using Pixel3D.Animations;
    using IXNOLIX.Engine.Actors.Heroes.Retired;
    using IXNOLIX.Engine.Services.Graphics;
    using Pixel3D.Physics;
    using Pixel3D.Audio;
    using IXNOLIX.Engine.Levels.NavInfo;
    using IXNOLIX.Engine.Actors.Bosses.Misc;
    using IXNOLIX.Engine.Accessories;
    using IXNOLIX.Engine.Levels.NavInfo.MorphNodes;
    using Pixel3D.Common;
    
    /// <summary>
    /// The outdoor forest level. It sets only its district and the outdoors flag and adds no story
    /// scripting. Everything else comes unchanged from LevelBehaviour.
    /// </summary>
    internal class ForestA : LevelBehaviour, IAmActTwoContent
    {
        public override MapDistrict District
        {
            get
            {
                return MapDistrict.ForestWest;
            }
        }
        
        /// <summary>
        /// Reported as outdoors, unlike the CyndisHouse hideout level, which returns false.
        /// </summary>
        public override bool IsOutdoors
        {
            get
            {
                return true;
            }
        }
    }
}
