/*
 * Cop characters that neither jump on heads nor can be jumped on, play idle while talking, and
 * register a resisting-arrest crime when a player defeats them.
 */
using IXNOLIX.Engine.Story;
using Common;
using Pixel3D.Animations;
using Pixel3D;
using IXNOLIX.Engine.Levels;
using Pixel3D.Physics;

namespace IXNOLIX.Engine.Actors.Cops
{
	public abstract class Cop : Character
	{
		#region Overrides of Character

		protected override bool CanJumpOnHeads
		{
			get
			{
				return false;
			}
		}

		protected override bool CanHeadBeJumpedOn
		{
			get
			{
				return false;
			}
		}

		#endregion

		protected Cop(AnimationSet animationSet)
			: base(animationSet)
		{
		}

		protected Cop(Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{
		}

		private void State_Talking_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// Talking reuses the idle animation.
			SetAnimation(new TagSet(Symbols.Idle), updateContext);
		}

		private void State_Defeated_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// The base defeat handling runs first, before any crime is recorded.
			base.State_Defeated_BeginState(updateContext, previousState);

			// Only a good-team player that is not ragdolled counts as the one who defeated the
			// cop.
			if (this.lastDamageSource != null && this.lastDamageSource.team == Team.Good && this.lastDamageSource.IsPlayer &&
			!this.lastDamageSource.ragdoll)
			{
				updateContext.GameState.RegisterCrime(updateContext, this, WantedFor.ResistingArrest);
			}
		}
	}
}
