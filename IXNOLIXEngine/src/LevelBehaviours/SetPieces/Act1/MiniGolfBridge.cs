/*
 * Declares an actor type with no state or behaviour of its own; both constructors hand their
 * arguments to the Actor base unchanged.
 */
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine.LevelBehaviours.SetPieces.Act1
{
    public class MiniGolfBridge : Actor
    {
        public MiniGolfBridge(AnimationSet animationSet) : base(animationSet)
        {

        }

        /// <summary>
        /// The body is empty, so setup from a Thing comes entirely from the base constructor.
        /// </summary>
        public MiniGolfBridge(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
            
        }
    }
}
