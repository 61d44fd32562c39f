/*
 * An actor type adding no behaviour; both constructors only forward to Actor.
 */
using IXNOLIX.Engine.Actors;
namespace IXNOLIX.Engine.LevelBehaviours.SetPieces.Act1
{
	class PipeBlocker : Actor
	{
        public PipeBlocker(Pixel3D.Animations.AnimationSet animationSet) : base(animationSet) { }
        public PipeBlocker(Engine.Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
	}
}
