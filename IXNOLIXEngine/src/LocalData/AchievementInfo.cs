/*
 * Plain data holder that pairs a ribbon with an achievement, each given as a TagSet and a symbol
 * string.
 */
using System;
using Pixel3D;
using Microsoft.Xna.Framework;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Controllers;
using Common;

namespace IXNOLIX.Engine.LocalData
{
    public class AchievementInfo
    {
        public TagSet ribbonTags;
        public TagSet achievementTags;

        public String ribbonSymbol;
        public String achievementSymbol;
    }
}
