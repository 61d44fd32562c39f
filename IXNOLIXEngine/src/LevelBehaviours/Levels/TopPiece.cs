/*
 * A level actor that adds no behaviour, only passing an animation set, or a level thing and
 * context, to Actor.
 */
using Pixel3D.Animations;
using Pixel3D;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    internal class TopPiece : Actor
    {
        public TopPiece(AnimationSet animationSet) :
            base(animationSet)
        {
        }

        public TopPiece(IXNOLIX.Engine.Levels.Thing thing, UpdateContext updateContext) :
            base(thing, updateContext)
        {
        }
    }
}
