/*
 * A hittable, named NPC that starts idle and reacts to hits. A hit frees it if it is tied up and
 * makes it angry otherwise. Each hit also flashes it red and plays an impact cue. Being freed
 * records the frame and cues dialogue keyed by the concrete subclass. Once the level reports all
 * dialogue finished, it leaves by flashing white for ten frames and then destroys itself. Update
 * counts down both flash counters, and Draw turns them into a tint.
 */
using System;
using System.Collections.Generic;

using fwd.rollback;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;

using Microsoft.Xna.Framework;

namespace IXNOLIX.Engine.Actors.NPCs {
	public class Teacher : Actor, IHittable, IHaveAName {
		#region States
		public class TalkingState : StateProvider.State { }
		public class IdleState : StateProvider.State { }
		public class AngryState : StateProvider.State { }

		public class TiedUpState : StateProvider.State { }
		public class LeavingState : StateProvider.State { }
		public class FreedState : StateProvider.State { }

		void State_Talking_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			this.SetAnimation(Symbols.Talking, updateContext);
		}
		void State_Talking_Update(UpdateContext updateContext) {
		}

		void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			this.SetAnimation(Symbols.Idle, updateContext);
		}
		void State_Idle_Update(UpdateContext updateContext) {
		}

		void State_Angry_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			this.SetAnimation(Symbols.Angry, updateContext);
			Speaker.SayRandomLine(updateContext, this, new TagSet(Symbols.Teacher, Symbols.Angry));
		}
		void State_Angry_Update(UpdateContext updateContext) {
		}

		void State_TiedUp_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			this.SetAnimation(Symbols.TiedUp, updateContext);
		}
		void State_TiedUp_Update(UpdateContext updateContext) {
		}

		/// <summary>
		/// Stays -1 until the Teacher is freed; any other value is the frame counter when
		/// FreedState began, and Update checks it to start leaving.
		/// </summary>
		int freedStartedAt = -1;
		void State_Leaving_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			// Leaving lasts as long as the white flash: ten frames counted down in Update, then
			// the Teacher is destroyed.
			whiteFlashFrames = 10;
		}
		void State_Leaving_Update(UpdateContext updateContext) {
			if(whiteFlashFrames == 0)
				updateContext.Destroy(this);
		}

		void State_Freed_BeginState(UpdateContext updateContext, StateProvider.State previousState) {
			this.freedStartedAt = updateContext.GameState.frameCounter;

			// The key includes the runtime type name, so each subclass such as Kim or Davis can
			// have its own freed lines.
			LevelBehaviour.CueLines(updateContext, this, new TagSet(Symbols.Teacher, Symbols.Freed, GetType().Name));

			this.SetAnimation(Symbols.Freed, updateContext);
		}

		void State_Freed_Update(UpdateContext updateContext) {

		}

		#endregion

		/// <summary>
		/// Frames of white tint left; set to 10 on leaving and counted down in Update.
		/// </summary>
		public byte whiteFlashFrames;
		/// <summary>While this is more than 0, the sprite of this Teacher will be rendered with a red tint on it. The red
		/// tint reduces by one everyframe this is more than 0 until it hit 0</summary>
		protected byte redFlashFrames;


		public Teacher(AnimationSet animationSet) : base(animationSet) { }
		public Teacher(Thing thing, UpdateContext updateContext) : base(thing, updateContext) {
			this.SetState<IdleState>(updateContext);
		}

		public override void Update(UpdateContext updateContext) {
			base.Update(updateContext);
			// Both counters stop at zero, so the bytes never wrap below it.
			if(whiteFlashFrames > 0)
				whiteFlashFrames--;
			if(redFlashFrames > 0)
				redFlashFrames--;

			// Leaving needs both a freeing and finished dialogue, so a freed Teacher stays until
			// every line is done.
			if(this.freedStartedAt > -1 &&
			updateContext.GameState.currentLevelBehaviour.FinishedAllDialogue(updateContext))
				this.SetState<LeavingState>(updateContext);
		}

		public Color GetSelfColor() {
			// Red wins over white when both counters are running; for example, a hit while leaving
			// shows red for its 8 frames.
			if(this.redFlashFrames != 0)
				return new Color(255, 0, 0, 0);
			if(this.whiteFlashFrames != 0)
				return new Color(255, 255, 255, 0);
			return Color.White;
		}

		public override void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp) {
			var self = GetSelfColor();
			this.currentAnimation.CurrentFrame.Draw(drawContext, this.GetRenderPosition(sp), this.facingLeft, self);
		}

		public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp) {
			shadowCasterList.AddShadowCaster(definitions.characterShadow.shadowLayers, definitions.characterShadow.cachedShadowBounds,
				this.animationSet.physicsStartX, this.animationSet.physicsEndX, this.GetRenderPosition(sp),
				this.CurrentFrame.shadowOffset, facingLeft);
		}

		/// <summary>
		/// Freed Teachers are no longer targets; every other state, Leaving included, still is.
		/// </summary>
		public bool IsTargetFor(Actor actor, UpdateContext updateContext) { return !(CurrentState is FreedState); }
		public bool TryTakeImpact(UpdateContext updateContext, List<string> triggers, TransformedMaskData attackMask,
		TransformedMaskData hitMask,
		Actor attacker, short damage, bool shouldBump) {
			// A hit on a tied-up Teacher frees it; a hit in any other state, even an already freed
			// one, makes it angry.
			if(CurrentState is TiedUpState) {
				this.SetState<FreedState>(updateContext);
			} else {
				this.SetState<AngryState>(updateContext);
			}
			this.redFlashFrames = 8;
			// Uses the animation set's cue unless that cue is null, empty or whitespace, in which
			// case the default impact sound plays.
			updateContext.PlayCueWorld(!String.IsNullOrWhiteSpace(this.animationSet.cue) ? this.animationSet.cue : CueName.DefaultImpactSound, this);
			// Always reports the impact as taken.
			return true;
		}
		public string Name { get; set; }
	}
}
