/*
 * Sets a position's Y to its sector's minimum ground height and returns the changed copy.
 */
using Pixel3D;

namespace IXNOLIX.Engine.Levels
{
    public static class LevelNavigationExtensions
    {
        public static Position ClampHeightTo(this Position position, LevelNavigation navigation)
        {
            position.Y = navigation.SectorMinimumHeightForPosition(position.X, position.Z);
            return position;
        }
    }
}
