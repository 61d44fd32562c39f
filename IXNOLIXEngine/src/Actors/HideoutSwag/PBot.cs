/*
 * Declares a hideable actor type that adds no behaviour of its own and passes both construction
 * paths straight to HideableActor.
 */
using Pixel3D;
using Pixel3D.Animations;

using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.HideoutSwag
{
    public class PBot : HideableActor
    {
        public PBot(AnimationSet animationSet) : base(animationSet)
        { }

        public PBot(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        { }
    }
}
