/*
 * Rubble is a prop that blocks the way. It cannot be broken by ordinary hits and is removed only
 * when Clear forces it into the breaking state. Before registering its own physics, it excludes
 * collisions with nearby actors that sit at its far Z edge.
 */
using System;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.LevelBehaviours;
using IXNOLIX.Engine.Story;
using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.Actors.Props
{
	[YamlTypeMark("Rubble", typeof(Prop))]
	public class Rubble : Prop, IAmInterestingToTheCamera, IGate
	{
		#region public overrides
		public override bool IsBreakable
		{
			get { return false; }
		}

		public override bool DisappearsWhenBroken
		{
			get { return true; }
		}

		public sealed override short StartingStamina
		{
			get
			{
				return 1;
			}
		}
		#endregion

		public Rubble(Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
		public Rubble(AnimationSet animationSet) : base(animationSet) { }

		/// <summary>
		/// The only way out of this prop: IsBreakable is false, so the breaking state is entered
		/// directly here, and DisappearsWhenBroken then removes it.
		/// </summary>
		public void Clear(UpdateContext updateContext)
		{
			SetState<BreakingState>(updateContext);
		}

		public override void RegisterPhysics(UpdateContext updateContext)
		{
			foreach (Actor a in updateContext.GameState.actors)
			{
				if (ReferenceEquals(a, this)) continue;

				// The filter keeps actors within 40 units on X whose Z is within 1 of position.Z
				// plus physicsEndZ. For example, with Z 10 and physicsEndZ 5, an actor at Z 16
				// counts, but one at Z 17 does not.
				if (Math.Abs(position.X - a.position.X) > 40)
					continue;

				if (Math.Abs(a.position.Z - (position.Z + animationSet.physicsEndZ)) >= 2)
					continue;

				updateContext.physics.AddIgnoredPair(this, a);
			}

			base.RegisterPhysics(updateContext);
		}
	}
}
