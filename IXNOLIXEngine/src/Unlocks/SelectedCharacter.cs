/*
 * Stores a character type and skin index and converts between that pair and an AnimationSet
 * through Definitions.
 */
using System;
using Pixel3D.Animations;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine.Unlocks
{
    public struct SelectedCharacter
    {
        public CharacterType characterType;
        public byte skinIndex;

        /// <summary>
        /// Type 0 and values from _COUNT upward are invalid, so a default-constructed value is
        /// never Valid.
        /// </summary>
        public bool Valid => this.characterType > 0 && this.characterType < CharacterType._COUNT;

        public AnimationSet GetAnimationSet(Definitions definitions)
        {
            return definitions.GetAnimationSet(this.characterType, new UnsanitizedSkinIndex((int)this.skinIndex));
        }

        public SelectedCharacter(Definitions definitions, AnimationSet animationSet)
        {
            this.characterType = definitions.GetCharacterType(animationSet);

            var skins = definitions.GetAnimationSetsIfMany(this.characterType);
            // Array.IndexOf gives -1 when the set is not among the skins, and Math.Max turns that
            // into skin 0. A type with no skin array also gets 0.
            this.skinIndex = (byte)(skins != null ? Math.Max(0, Array.IndexOf(skins, animationSet)) : 0);
        }

        public SelectedCharacter(CharacterType characterType)
        {
            this.characterType = characterType;
            this.skinIndex = 0;
        }
    }
}
