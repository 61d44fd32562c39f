/*
 * Tells whether a move's flags require being in the air: either the IsInAir bit is set or the
 * category bits equal exactly Airborne.
 */
namespace IXNOLIX.Engine
{
    public static class MoveFlagsExtensions
    {
        public static bool RequiresAir(this MoveFlags flags)
        {
            return (flags & MoveFlags.IsInAir) != 0 ||
                   (flags & MoveFlags.CategoriesHoldingNothing) == MoveFlags.Airborne;
        }
    }
}
