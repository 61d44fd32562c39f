/*
 * Places office level A in the Merville Central district and tags it as act-two content; all other
 * behaviour comes from KrugerOfficeLevel.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using static IXNOLIX.Engine.Actors.Character;
using IXNOLIX.Engine.Actors.Heroes;
using static IXNOLIX.Engine.Actors.MortalHost;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Actors.Obstacles;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Actors.Vehicles;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;
using fwd.rollback;
using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.LevelBehaviours.Levels {
  /// <summary>
  /// Its only override is District, the same as KrugerOfficeB.
  /// </summary>
  class KrugerOfficeA : KrugerOfficeLevel, IAmActTwoContent {
    public override MapDistrict District { get {
      return MapDistrict.MervilleCentral;
    } }
  }
}
