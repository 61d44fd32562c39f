// Stand-in for the Pixel3D engine's CharacterPhysics: moving a character's box over the world's ground.

using System;

namespace Pixel3D.Physics
{
    public static class CharacterPhysics
    {
        /// <summary>The ground under the box that the character stands on or can step up to.</summary>
        public static int GroundHeight(ref CharacterPhysicsInfo cpi, WorldPhysics physics, Position position, bool staticOnly = false)
        {
            return physics.GetGroundHeightInXRange(position.X + cpi.startX, position.X + cpi.endX, position.Z, position.Y, position.Y + cpi.stairStepMaxHeight, cpi.owner, staticOnly);
        }

        /// <summary>The highest ground under the box, however high.</summary>
        public static int TopmostGroundHeight(ref CharacterPhysicsInfo cpi, WorldPhysics physics, int x, int z, bool staticOnly)
        {
            return physics.GetGroundHeightInXRange(x + cpi.startX, x + cpi.endX, z, int.MaxValue, int.MaxValue, cpi.owner, staticOnly);
        }

        /// <summary>The highest ground under the box whose top is below endY.</summary>
        public static int LowestValidGroundHeight(ref CharacterPhysicsInfo cpi, WorldPhysics physics, int x, int z, int startY, int endY, bool staticOnly = false)
        {
            return physics.GetGroundHeightInXRange(x + cpi.startX, x + cpi.endX, z, startY, endY - 1, cpi.owner, staticOnly);
        }

        /// <summary>The level's own ground under the box, leaving out everything placed on it.</summary>
        public static int LevelOnlyFlatGround(ref CharacterPhysicsInfo cpi, WorldPhysics physics, int x, int z)
        {
            int best = int.MinValue;
            for (int i = x + cpi.startX; i < x + cpi.endX; i++)
            {
                best = Math.Max(best, physics.GetLevelHeightAt(i, z));
            }
            return best == int.MinValue ? physics.GetLevelHeightAt(x, z) : best;
        }

        public static bool OnGround(ref CharacterPhysicsInfo cpi, WorldPhysics physics, Position position)
        {
            return position.Y <= GroundHeight(ref cpi, physics, position);
        }

        /// <summary>
        /// Moves one unit at a time. Ground more than a stair step above the feet (any ground above
        /// them when airborne) is a wall: the move stops before it and this returns true. On the
        /// ground, steps up are climbed.
        /// </summary>
        public static bool TryMoveHorizontalDidHitWall(ref CharacterPhysicsInfo cpi, WorldPhysics physics, int deltaX, int deltaZ, bool onGround, ref Position position, bool staticOnly = false)
        {
            int stepX = Math.Sign(deltaX);
            int stepZ = Math.Sign(deltaZ);
            int climb = onGround ? cpi.stairStepMaxHeight : 0;
            while (deltaX != 0 || deltaZ != 0)
            {
                Position next = new Position(position.X + (deltaX != 0 ? stepX : 0), position.Y, position.Z + (deltaZ != 0 ? stepZ : 0));
                int ground = physics.GetGroundHeightInXRange(next.X + cpi.startX, next.X + cpi.endX, next.Z, next.Y, int.MaxValue, cpi.owner, staticOnly);
                if (ground > position.Y + climb)
                {
                    return true;
                }
                if (onGround && ground > next.Y)
                {
                    next.Y = ground;
                }
                position = next;
                deltaX -= deltaX != 0 ? stepX : 0;
                deltaZ -= deltaZ != 0 ? stepZ : 0;
            }
            return false;
        }

        /// <summary>With moveThroughSolids, moves the whole delta whatever is in the way and hits no wall.</summary>
        public static bool TryMoveHorizontalDidHitWall(ref CharacterPhysicsInfo cpi, WorldPhysics physics, int deltaX, int deltaZ, ref Position position, bool moveThroughSolids)
        {
            if (!moveThroughSolids)
            {
                return TryMoveHorizontalDidHitWall(ref cpi, physics, deltaX, deltaZ, OnGround(ref cpi, physics, position), ref position);
            }
            position.X += deltaX;
            position.Z += deltaZ;
            return false;
        }

        /// <summary>Up stops under a ceiling; down stops on the ground.</summary>
        public static void TryMoveVertical(ref CharacterPhysicsInfo cpi, WorldPhysics physics, int deltaY, ref Position position, bool staticOnly = false)
        {
            if (deltaY > 0)
            {
                int head = position.Y + cpi.height;
                int ceiling = physics.GetCeilingHeightInXRange(position.X + cpi.startX, position.X + cpi.endX, position.Z, head, head + deltaY + 1, cpi.owner, staticOnly);
                position.Y = Math.Min(position.Y + deltaY, ceiling == int.MaxValue ? int.MaxValue : ceiling - cpi.height);
            }
            else if (deltaY < 0)
            {
                position.Y = Math.Max(position.Y + deltaY, GroundHeight(ref cpi, physics, position, staticOnly));
            }
        }

        /// <summary>Moves by delta, X and Z first; snapToGround then puts the feet on the ground.</summary>
        public static void TryMove(ref CharacterPhysicsInfo cpi, WorldPhysics physics, Position delta, bool snapToGround, ref Position position, bool staticOnly = false)
        {
            bool onGround = position.Y <= GroundHeight(ref cpi, physics, position, staticOnly);
            TryMoveHorizontalDidHitWall(ref cpi, physics, delta.X, 0, onGround, ref position, staticOnly);
            TryMoveHorizontalDidHitWall(ref cpi, physics, 0, delta.Z, onGround, ref position, staticOnly);
            TryMoveVertical(ref cpi, physics, delta.Y, ref position, staticOnly);
            if (snapToGround)
            {
                position.Y = GroundHeight(ref cpi, physics, position, staticOnly);
            }
        }

        /// <summary>
        /// Walks like a lemming: up stair steps, and with snapToGround down onto lower ground too.
        /// A wall stops the axis it blocks. The direction arguments give the way the character faces.
        /// Returns true when the position changed.
        /// </summary>
        public static bool DoLemmingsMotion(ref CharacterPhysicsInfo cpi, WorldPhysics physics, int directionX, int directionZ, int deltaX, int deltaZ, bool snapToGround, bool onGround, ref Position position)
        {
            Position start = position;
            bool grounded = onGround || snapToGround;
            TryMoveHorizontalDidHitWall(ref cpi, physics, deltaX, 0, grounded, ref position);
            TryMoveHorizontalDidHitWall(ref cpi, physics, 0, deltaZ, grounded, ref position);
            if (snapToGround)
            {
                position.Y = GroundHeight(ref cpi, physics, position);
            }
            return position != start;
        }
    }
}
