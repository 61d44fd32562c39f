/*
 * Marks a Merville Central level with the IAmActTwoContent and IDontReportCrime markers,
 * overriding only its district.
 */
using Pixel3D;
using Microsoft.Xna.Framework;

using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Controllers;

using IXNOLIX.Engine.Actors.Heroes;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    internal class KrugerHallwayA : LevelBehaviour, IAmActTwoContent, IDontReportCrime
    {
        public override MapDistrict District
        {
            get { return MapDistrict.MervilleCentral; }
        }
    }
}
