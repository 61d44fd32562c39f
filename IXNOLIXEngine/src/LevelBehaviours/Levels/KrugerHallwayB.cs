/*
 * A Merville Central level carrying the IAmActTwoContent and IDontReportCrime markers; only the
 * district is overridden.
 */
using Pixel3D;
using Microsoft.Xna.Framework;

using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Controllers;


namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    internal class KrugerHallwayB : LevelBehaviour, IAmActTwoContent, IDontReportCrime
    {
        public override MapDistrict District
        {
            get { return MapDistrict.MervilleCentral; }
        }
    }
}
