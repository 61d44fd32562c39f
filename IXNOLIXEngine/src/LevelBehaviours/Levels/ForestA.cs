/*
 * Declares the western forest level as an outdoor level in the ForestWest district, with no scenes
 * or spawning changes of its own.
 */
namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    using Microsoft.Xna.Framework;
    using Pixel3D;
    using IXNOLIX.Engine;
    using IXNOLIX.Engine.Actors.Bosses;
    using IXNOLIX.Engine.Actors.Heroes;
    using IXNOLIX.Engine.Actors.Projectiles;
    using IXNOLIX.Engine.Actors.Weapons;
    using IXNOLIX.Engine.Levels;
    using IXNOLIX.Engine.LocalData;
    using IXNOLIX.Engine.Navigation;
    using IXNOLIX.Engine.Story;
    using IXNOLIX.Engine.Controllers;
    using IXNOLIX.Engine.Actors.Effects;
    using IXNOLIX.Engine.Actors;
    using Microsoft.Xna.Framework.Graphics;
    using Pixel3D.Animations;
    using Pixel3D.Physics;
    
    /// <summary>
    /// Only the district and outdoor answers are overridden. Everything else comes from
    /// LevelBehaviour unchanged.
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
        
        public override bool IsOutdoors
        {
            get
            {
                return true;
            }
        }
    }
}
