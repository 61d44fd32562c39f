/*
 * Shared base for breakable tables: each one starts with 10 stamina, can be broken and disappears
 * when broken. It also limits which actors count as within attack range in depth to the table's
 * physics Z span.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;
using Pixel3D.Sorting;

namespace IXNOLIX.Engine.Actors.Destructibles
{
    public abstract class BreakableTable : Prop
    {
        protected BreakableTable(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
        }
        public override short StartingStamina
        {
            get
            {
                return 10;
            }
        }
        public override bool IsBreakable
        {
            get
            {
                return true;
            }
        }
        public override bool DisappearsWhenBroken
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// The range is half-open, from Z plus physicsStartZ up to but not including Z plus
        /// physicsEndZ; with Z 20, start 0 and end 12, actors at Z 20 to 31 match and Z 32 does
        /// not.
        /// </summary>
        public override bool IsInAttackZRangeOf(Actor actor)
        {
            return actor.position.Z >= this.position.Z + this.animationSet.physicsStartZ && actor.position.Z < this.position.Z + this.animationSet.physicsEndZ;
        }
    }
}
