using System.Collections.Generic;
using Common;
using Steamworks;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine.Story
{
    [System.Diagnostics.DebuggerDisplay("{characterType}:{drawTag}")]
    public class MoveInfo
    {

        /// <summary>
        /// Equality uses drawTag, characterType and unlockIndex and ignores category, so moves that
        /// differ only in category count as the same.
        /// </summary>
        private sealed class DrawTagCharacterTypeMoveIndexEqualityComparer : IEqualityComparer<MoveInfo>
        {
            #region IEqualityComparer implementation
            public bool Equals(MoveInfo x, MoveInfo y)
            {
                if (ReferenceEquals(x, y)) return true;
                if (ReferenceEquals(x, null)) return false;
                if (ReferenceEquals(y, null)) return false;
                // Objects of different runtime types never compare equal, even when their fields
                // match.
                if (x.GetType() != y.GetType()) return false;
                return Equals(x.drawTag, y.drawTag) && x.characterType == y.characterType && x.unlockIndex == y.unlockIndex;
            }

            public int GetHashCode(MoveInfo obj)
            {
                unchecked
                {
                    // A null drawTag hashes as 0. The 397 multiplier mixes the fields, and
                    // unchecked lets the product wrap instead of throwing.
                    var hashCode = (obj.drawTag != null ? obj.drawTag.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (int)obj.characterType;
                    hashCode = (hashCode * 397) ^ obj.unlockIndex;
                    return hashCode;
                }
            }
            #endregion
        }

        /// <summary>
        /// One shared comparer instance, since it holds no state.
        /// </summary>
        readonly static IEqualityComparer<MoveInfo> MoveInfoComparerInstance
            = new DrawTagCharacterTypeMoveIndexEqualityComparer();
        public static IEqualityComparer<MoveInfo> MoveInfoComparer
        {
            get { return MoveInfoComparerInstance; }
        }

        /// <summary>
        /// maps to draw/animation tag elements of the move
        /// </summary>
        public Pixel3D.TagSet drawTag;

        /// <summary>
        /// Used to help drive behavior for UI. e.g. which move Panzer does
        /// </summary>
        public CharacterType characterType;

        /// <summary>
        /// defines the move script
        /// </summary>
        public MoveListCategory category;
        /// <summary>
        /// adressees the move directly in the Unlock definitions, for itemization/crafting
        /// </summary>
        public int unlockIndex;

    }
}
