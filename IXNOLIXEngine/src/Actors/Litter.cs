/*
 * A Prop with no behaviour of its own; both constructors, from a level Thing or from an
 * AnimationSet, pass straight to Prop.
 */
using Pixel3D.Animations;
using Microsoft.Xna.Framework;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors.NPCs;
using Pixel3D;

namespace IXNOLIX.Engine.Actors
{
	public class Litter : Prop
	{
        public Litter (Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
        }

        public Litter (AnimationSet animationSet) : base(animationSet)
        {
        }


	}
}
