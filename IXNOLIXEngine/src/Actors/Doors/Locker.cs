/*
 * Locker door that the player cannot open but that is forced open after protoDefeated, until
 * lastCutscenePlayed is set. Callers drive it through three public methods, each switching to one
 * private state that sets a tagged animation. Entering the exploding state creates a looping
 * engine sound once and exposes it through IAmbientSoundSource. When the explode animation fires
 * its ThrowRelease trigger, that sound is dropped, baseDestructStartedAt is reset to -1 and any
 * level rumble is stopped.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Levels;
using System;
using System.Collections.Generic;
using System.Linq;
namespace IXNOLIX.Engine.Actors.Doors
{
	public class Locker : Door, IAmInterestingToTheCamera, IAmbientSoundSource
	{
		private class OpenAndEmptyState : StateProvider.State
		{
		}
		private class ExplodingState : StateProvider.State
		{
		}
		private class ExplodeState : StateProvider.State
		{
		}
		/// <summary>
		/// Stays null until the exploding state begins; the ambient source reports whatever this
		/// holds, so null means no sound.
		/// </summary>
		private AmbientSound elevatorAmbientSound;
		AmbientSound IAmbientSoundSource.AmbientSound
		{
			get
			{
				return this.elevatorAmbientSound;
			}
		}
		Position IAmbientSoundSource.Position
		{
			get
			{
				return this.position;
			}
		}
		bool IAmbientSoundSource.FacingLeft
		{
			get
			{
				// The sound source gives a fixed facing and a null AnimationSet, so only the
				// locker's position describes it.
				return false;
			}
		}
		AnimationSet IAmbientSoundSource.AnimationSet
		{
			get
			{
				return null;
			}
		}
		public Locker(AnimationSet animationSet) : base(animationSet)
		{
		}
		public Locker(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
		{
		}
		public override bool CanOpen(UpdateContext updateContext)
		{
			return false;
		}
		/// <summary>
		/// Forces the door open even though CanOpen refuses, but only between protoDefeated and
		/// lastCutscenePlayed.
		/// </summary>
		public override bool DemandOpen(UpdateContext updateContext)
		{
			return updateContext.GameState.storyProgress.protoDefeated && !updateContext.GameState.storyProgress.lastCutscenePlayed;
		}
		public void Exploding(UpdateContext updateContext)
		{
			this.SetState<Locker.ExplodingState>(updateContext, false);
		}
		public void Explode(UpdateContext updateContext)
		{
			this.SetState<Locker.ExplodeState>(updateContext, false);
		}
		public void SetAsOpenAndEmpty(UpdateContext updateContext)
		{
			this.SetState<Locker.OpenAndEmptyState>(updateContext, false);
		}
		private void State_OpenAndEmpty_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			this.SetAnimation(new TagSet(new string[]
			{
				Symbols.OpenAndEmpty
			}), updateContext);
		}
		private void State_OpenAndEmpty_Update(UpdateContext updateContext)
		{
		}
		private void State_Exploding_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			this.SetAnimation(new TagSet(new string[]
			{
				Symbols.Exploding
			}), updateContext);
			// The null check means entering this state again keeps the existing sound and does not
			// build a second one.
			if (this.elevatorAmbientSound == null)
			{
				Cue cue = updateContext.Definitions.GetCue(CueName.EngineLoopSound, this);
				SafeSoundEffect sound = updateContext.Definitions.GetSound(cue, 0);
				// Volume, pitch and pan come from the cue; the sound is the first one in the cue.
				this.elevatorAmbientSound = new AmbientSound(sound, 300, cue.volume, cue.pitch, cue.pan);
			}
		}
		private void State_Exploding_Update(UpdateContext updateContext)
		{
		}
		private void State_Explode_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			this.SetAnimation(new TagSet(new string[]
			{
				Symbols.Explode
			}), updateContext);
		}
		private void State_Explode_Update(UpdateContext updateContext)
		{
		}
		private void State_Explode_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
		{
			// The reset waits for this animation trigger, not for state entry, so the sound and
			// rumble last until that frame of the explode animation.
			if (triggers.Contains(Symbols.ThrowRelease))
			{
				this.elevatorAmbientSound = null;
				updateContext.GameState.storyProgress.baseDestructStartedAt = -1;
				// Rumble is only reset when the current level behaviour implements IRumbleLevel;
				// other levels are left as they are.
				IRumbleLevel rumbleLevel = updateContext.GameState.currentLevelBehaviour as IRumbleLevel;
				if (rumbleLevel != null)
				{
					rumbleLevel.Rumble = 0f;
				}
			}
		}
	}
}
