/*
 * Teacher with a scripted sequence. It walks left, then a punch whose animation ends by setting
 * hasAbobo, and walking resumes toward the right with the Abobo walk animation. Standing is a
 * still pose with no movement.
 */
using fwd.rollback;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;


namespace IXNOLIX.Engine.Actors.NPCs {
	public class Kim : Teacher, IAmInterestingToTheCamera {
		#region States
		public class WalkingState : StateProvider.State { }
		public class PunchState : StateProvider.State { }
		public class StandState : StateProvider.State { }

		void State_Walking_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			TagSet walkTag;
			// The walk animation is chosen only on entry, so hasAbobo must already be set when
			// WalkingState begins; PunchState sets it first.
			if(this.hasAbobo) {
				walkTag = new TagSet(Symbols.Walk, Symbols.Abobo);
			} else {
				walkTag = new TagSet(Symbols.Walk);
			}

			this.SetAnimation(walkTag, updateContext);
		}
		void State_Walking_Update(UpdateContext updateContext) {
			// One unit per update: leftward before the punch, rightward after it.
			if(!this.hasAbobo)
				this.position.X -= 1;
			else this.position.X += 1;
		}

		void State_Punch_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			this.SetAnimation(Symbols.Punch, updateContext);
			// The shift is applied once on entry, not on every frame.
			this.position.X -= 17;
		}
		void State_Punch_Update(UpdateContext updateContext) {
			if(this.currentAnimation.Done) {
				this.hasAbobo = true;
				this.SetState<WalkingState>(updateContext);
			}
		}
		void State_Stand_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			this.SetAnimation(Symbols.Stand, updateContext);
		}
		void State_Stand_Update(UpdateContext updateContext) { }


		#endregion
		/// <summary>
		/// Set in this class by the end of the punch; it flips both walk direction and walk
		/// animation.
		/// </summary>
		public bool hasAbobo;

		public Kim(AnimationSet animationSet) : base(animationSet) { }
		public Kim(Thing thing, UpdateContext updateContext) : base(thing, updateContext) {
			this.Name = updateContext.GetSingleStringUppercase(new TagSet(Symbols.Kim, Symbols.Name));
		}
	}
}
