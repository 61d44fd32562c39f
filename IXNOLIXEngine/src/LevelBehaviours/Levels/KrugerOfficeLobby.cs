/*
 * Places the lobby level in the Merville Central district and tags it with IAmActTwoContent and
 * IDontReportCrime, adding nothing else to the base LevelBehaviour.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Heroes;
using static IXNOLIX.Engine.Actors.MortalHost;
using IXNOLIX.Engine.Actors.Obstacles;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.LevelBehaviours.Levels {
  class KrugerOfficeLobby : LevelBehaviour, IAmActTwoContent, IDontReportCrime {

    public override MapDistrict District { get {
      return MapDistrict.MervilleCentral;
    } }
  }
}
