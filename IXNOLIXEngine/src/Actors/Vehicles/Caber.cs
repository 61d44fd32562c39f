/*
 * Caber is an actor that survives pits, registers as a physics mover and casts no shadow.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.LevelBehaviours;
using IXNOLIX.Engine.Story;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace IXNOLIX.Engine.Actors.Vehicles
{
	public class Caber : Actor, ISurvivePits
	{
		public Caber(AnimationSet animationSet) : base(animationSet) { }
		public Caber(Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

		/// <summary>
		/// The mover replaces base physics registration entirely; base.RegisterPhysics is never
		/// called.
		/// </summary>
		public override void RegisterPhysics(UpdateContext updateContext)
		{
			updateContext.physics.AddMover(this, animationSet, true, true, true, true);
		}

		/// <summary>
		/// Returning without registering anything means no shadow is drawn for this actor.
		/// </summary>
		public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
		{
			return;
		}
	}
}
