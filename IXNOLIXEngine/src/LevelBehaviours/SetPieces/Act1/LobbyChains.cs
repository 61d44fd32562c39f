/*
 * Plain Actor that also implements IAmActOneContent, which adds no members here. Both constructors
 * only forward to Actor.
 */
using Pixel3D.Animations;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine.LevelBehaviours.SetPieces.Act1
{
    internal class LobbyChains : Actor, IAmActOneContent
    {
        public LobbyChains(AnimationSet animationSet) : base(animationSet) { }
        public LobbyChains(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
    }
}
