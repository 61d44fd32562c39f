// Stand-in for the Pixel3D engine's CharacterPhysicsInfo: the box a character occupies for physics.

using Pixel3D.Animations;

namespace Pixel3D.Physics
{
    public struct CharacterPhysicsInfo
    {
        public int startX;
        public int endX;
        public int height;
        public object owner;
        /// <summary>The highest step the character walks up without it counting as a wall.</summary>
        public int stairStepMaxHeight;

        public CharacterPhysicsInfo(AnimationSet animationSet, object owner = null)
        {
            startX = animationSet.physicsStartX;
            endX = animationSet.physicsEndX;
            height = animationSet.physicsHeight;
            this.owner = owner;
            stairStepMaxHeight = 6;
        }
    }
}
