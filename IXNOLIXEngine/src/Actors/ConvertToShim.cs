/*
 * An Actor subclass that adds no members of its own; both constructors pass their arguments
 * unchanged to Actor's constructors.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;
using YamlDotNet.Serialization;

namespace IXNOLIX.Engine.Actors {
    public class ConvertToShim : Actor {
        public ConvertToShim(AnimationSet animationSet) : base(animationSet) {}
        public ConvertToShim(Thing thing, UpdateContext updateContext) : base(thing, updateContext) {}
    }
}
