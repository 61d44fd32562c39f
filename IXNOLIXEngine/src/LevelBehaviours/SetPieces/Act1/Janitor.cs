/*
 * Janitor is a plain public Actor. Its constructors only forward to the base, and it overrides
 * nothing.
 */
using Pixel3D.Animations;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine.LevelBehaviours.SetPieces.Act1
{
    public class Janitor : Actor
    {
        public Janitor(AnimationSet animationSet) : base(animationSet) {}
        public Janitor(Thing thing, UpdateContext updateContext) : base(thing, updateContext) {}
    }
}
