/*
 * Runs a boss body as a state machine. It stays hidden until Reveal starts the entrance; the
 * entrance plays its animation and theme music, shakes the screen on a trigger, and then settles
 * into Idle. The first time Idle begins, the body spawns a head actor and keeps it in `head`,
 * which the attack methods depend on. From Idle it picks an attack at most once per 180 frames,
 * based on which side of the body the players stand. For a punch or ground pound it spawns an arm,
 * and it always puts the head and the body into matching states. Every attack state returns to
 * Idle when its animation finishes, and Defeated hands off to the level behaviour before
 * destroying the body.
 */
using Pixel3D.Animations;
using System;
using System.Collections.Generic;
using IXNOLIX.Engine.LevelBehaviours.Levels;
using IXNOLIX.Engine.Navigation;


namespace IXNOLIX.Engine.Actors.Bosses.FinalForm
{
	public sealed class FinalFormBody : Actor, IHaveAName
	{
        /// <summary>
        /// Created once, on the first entry to Idle, and reused after that; FireLaserMouth and
        /// FireLasers dereference it without checking, so they must only run after Idle has begun.
        /// </summary>
        private FinalFormHead head;
        /// <summary>
        /// Starts at -1 to mean no attack yet. Otherwise it holds the frame counter at which the
        /// body last left Idle for an attack.
        /// </summary>
        private int lastAttackStartedAt = -1;

        #region Constructors
        public FinalFormBody(AnimationSet animationSet)
            : base(animationSet)
        {
        }

        /// <summary>
        /// Actors built from level data start hidden. The name is read as an uppercase string from
        /// the tag set made of the doctorD behaviour and the Name symbol.
        /// </summary>
        public FinalFormBody(Levels.Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
            this.SetState<HiddenState>(updateContext);
            this.Name = updateContext.GetSingleStringUppercase(new Pixel3D.TagSet(updateContext.Definitions.doctorD.behaviour, IXNOLIX.Engine.Symbols.Name));
        }
        #endregion Constructors
        public string Name { get; set; }


        public void Reveal(UpdateContext updateContext)
        {
            // Starting the entrance is the only way shown out of the hidden state.
            this.SetState<EntranceState>(updateContext);
        }

        public override void Update(UpdateContext updateContext)
        {
            // Facing is reset to right every frame before the base update runs, so the body never
            // keeps a left facing set elsewhere.
            this.facingLeft = false;
            base.Update(updateContext);
        }

		#region Hidden State
		public class HiddenState : StateProvider.State
		{
		}
		
        private void State_Hidden_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimation(new Pixel3D.TagSet(Symbols.Hidden), updateContext);
        }
        
		private void State_Hidden_Update(UpdateContext updateContext)
		{
		}
		#endregion Hidden State
		
		#region Entrance State
		public class EntranceState : StateProvider.State
		{
		}
		
		private void State_Entrance_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			this.SetAnimation(new Pixel3D.TagSet(Symbols.Entrance), updateContext);
            // The theme is chosen from this body's own animation set.
            updateContext.GameState.SetMusicToCharacterTheme(updateContext, this.animationSet, true, this);
		}
		
		private void State_Entrance_Update(UpdateContext updateContext)
		{
			if (this.currentAnimation.Done)
            {
                this.SetState<IdleState>(updateContext);
			}
		}

        private void State_Entrance_AnimationTriggers(System.Collections.Generic.List<String> triggers, UpdateContext updateContext)
        {
            // Only the Shake trigger in the entrance animation has an effect here.
            if (triggers.Contains(Symbols.Shake))
            {
                updateContext.GroundThumpScreenShake();
            }
        }
		#endregion Entrance State

		#region Idle State
		public class IdleState : StateProvider.State
		{
		}
		
		private void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
            // The head is spawned only once. The body shifts 2 left, and the head is placed 3
            // right of the shifted X, at Y 50 and the same Z. For example, a body at X 100 moves
            // to 98 and the head goes to X 101.
            if (this.head == null)
            {
                this.position.X -= 2;
                this.head = new FinalFormHead(updateContext.Definitions.doctorDFinalFormHead);
                this.head.vulnerable = true;
                this.head.SetHealth(updateContext);
                this.head.position = new Pixel3D.Position(this.position.X + 3, 50, this.position.Z);
                updateContext.Spawn(this.head);
            }
			this.SetAnimation(new Pixel3D.TagSet(Symbols.Idle), updateContext);
		}
		
		private void State_Idle_Update(UpdateContext updateContext)
		{
            // No attack is chosen while the level is running a scenario step, meaning any value
            // other than -1.
            if (updateContext.GameState.currentLevelBehaviour.currentScenarioStep != -1)
            {
                return;
            }
            // Attacks are allowed immediately the first time, then only once 180 frames have
            // passed since the last one started.
            if (this.lastAttackStartedAt == -1 || updateContext.TimeElapsed(this.lastAttackStartedAt, 180))
            {

                bool leftTarget = false;
                bool rightTarget = false;
                // A player at exactly the body's X counts as a left target; all others count as
                // right.
                foreach (Character character in updateContext.players)
                {
                    if (character.position.X <= this.position.X)
                    {
                        leftTarget = true;
                    }
                    else
                    {
                        rightTarget = true;
                    }
                }
                // When players stand on both sides, a coin flip clears the left target, so right
                // is picked about half the time.
                if (leftTarget)
                {
                    if (rightTarget && updateContext.random.NextBoolean())
                    {
                        leftTarget = false;
                    }
                }
                // The left punch needs an opponent inside the LeftPunch region. The arm gets a
                // back reference to this body and a fixed world position, not one relative to the
                // body.
                if (leftTarget && NavigationHelpers.IsAnyOpponentInRegion(updateContext, Team.Evil, IXNOLIX.Engine.Symbols.LeftPunch))
                {
                    FinalFormArm arm = new FinalFormArm(updateContext.Definitions.doctorDFinalFormArm);
                    arm.body = this;
                    arm.position = new Pixel3D.Position(-125, 200, 0);
                    arm.SetState<FinalFormArm.LeftPunchState>(updateContext);
                    updateContext.Spawn(arm);
                    this.head.SetState<FinalFormHead.LeftPunchState>(updateContext, true);
                    this.SetState<LeftPunchState>(updateContext);
                }
                else if (rightTarget && NavigationHelpers.IsAnyOpponentInRegion(updateContext, Team.Evil, IXNOLIX.Engine.Symbols.GroundPound))
                {
                    // The ground pound arm spawns at the same X and Y as the punch arm but at Z
                    // -4.
                    FinalFormArm arm = new FinalFormArm(updateContext.Definitions.doctorDFinalFormArm);
                    arm.body = this;
                    arm.position = new Pixel3D.Position(-125, 200, -4);
                    arm.SetState<FinalFormArm.GroundPoundState>(updateContext);
                    updateContext.Spawn(arm);
                    this.head.SetState<FinalFormHead.GroundPoundState>(updateContext, true);
                    this.SetState<GroundPoundState>(updateContext);
                }
                else if (!rightTarget && !leftTarget && NavigationHelpers.IsAnyOpponentInRegion(updateContext, Team.Evil, IXNOLIX.Engine.Symbols.LaserMouth))
                {
                    // Both flags can only be false when the players list is empty, because any
                    // player sets one side and the coin flip only clears left when right is set.
                    this.FireLaserMouth(updateContext);
                }
                else
                {
                    // This is also reached when a side was chosen but nobody is in that side's
                    // region.
                    this.MaybeFireLasers(updateContext);
                }
                // An attack has started once the body has left Idle; the cooldown runs from here.
                if (!(this.CurrentState is IdleState))
                {
                    // This only happens when the state actually changed. If MaybeFireLasers
                    // returned without attacking, the cooldown is not restarted and the choice is
                    // retried on the next frame.
                    this.lastAttackStartedAt = updateContext.GameState.frameCounter;
                }
            }
		}
        /// <summary>
        /// Aims at the alive opponent closest to the head. With no such opponent, or one being
        /// knocked down, it uses the mouth laser. An opponent who can't respond gets a roll of 0 to
        /// 3: 0 or 1 fires the mouth laser, 2 fires lasers, and 3 does nothing. Any other opponent
        /// gets lasers.
        /// </summary>
        public void MaybeFireLasers(UpdateContext updateContext)
        {
            if (this.head == null)
            {
                return;
            }
            Character character = NavigationHelpers.GetClosestAliveOpponent(this, this.head.position, Team.Evil, updateContext, true);
            if (character == null)
            {
                this.FireLaserMouth(updateContext);
            }
            else if (character.CurrentState is Character.IAmBeingKnockedDown)
            {
                this.FireLaserMouth(updateContext);
            }
            else if (character.CurrentState is Ambulator.ICantRespondToOutsideInput)
            {
                switch (updateContext.random.Next(0, 4))
                {
                    case 0:
                    case 1:
                        this.FireLaserMouth(updateContext);
                        break;
                    case 2:
                        this.FireLasers(updateContext);
                        break;
                    default:
                        return;
                }
            }
            else
            {
                this.FireLasers(updateContext);
            }
        }

        private void FireLaserMouth(UpdateContext updateContext)
        {
            this.head.SetState<FinalFormHead.LaserMouthState>(updateContext, false);
            this.SetState<LaserMouthState>(updateContext);
        }

        private void FireLasers(UpdateContext updateContext)
        {
            this.head.FireLasers(updateContext);
            this.SetState<LaserState>(updateContext);
        }
		#endregion Idle State

		#region Defeated State
		public class DefeatedState : StateProvider.State
		{
		}
		
		private void State_Defeated_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
            // The music stops as soon as defeat begins, before the animation plays.
            updateContext.GameState.SetMusicToOff();
			this.SetAnimation(new Pixel3D.TagSet(Symbols.Defeated), updateContext);
		}
		
		private void State_Defeated_Update(UpdateContext updateContext)
		{
			if (this.currentAnimation.Done)
			{
                // The trap, voice lines, camera release, unlock and countdown only happen on the
                // UndergroundBaseFinalForm level; on any other level the body is just destroyed.
                UndergroundBaseFinalForm levelBehaviour = updateContext.GameState.currentLevelBehaviour as UndergroundBaseFinalForm;
                if (levelBehaviour != null)
                {
                    levelBehaviour.OpenTrap(updateContext);
                    levelBehaviour.CueLinesToRandomPlayers(updateContext, new Pixel3D.TagSet(Symbols.DoctorDDefeated), null);
                    levelBehaviour.cameraTarget = null;
                    updateContext.GameState.UnlockForEveryone(CharacterType.DoctorD);
                    // This sets the start so that start plus TimeUntilBaseExplodes minus the
                    // current frame equals the remaining time. For example, frame 5000, 600 frames
                    // remaining and 1800 total give a start of 3800, leaving 600 frames; the
                    // result is clamped to at least 0.
                    updateContext.GameState.storyProgress.baseDestructStartedAt = Math.Max(0, updateContext.GameState.frameCounter + levelBehaviour.baseDestructTimeRemaining - Story.StoryProgress.TimeUntilBaseExplodes);
                }
				updateContext.Destroy(this);
			}
		}
		#endregion Defeated State

		#region Hit State
		public class HitState : StateProvider.State
		{
		}
		
		private void State_Hit_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
            // Being hit removes every arm and ground pound actor in the game state, which cancels
            // any attack in progress.
            foreach (Actor actor in updateContext.GameState.actors)
            {
                if (actor is FinalFormArm)
                {
                    updateContext.Destroy(actor);
                }
                if (actor is FinalFormGroundPound)
                {
                    updateContext.Destroy(actor);
                }
            }
            this.SetAnimation(new Pixel3D.TagSet(Symbols.Hit), updateContext);
		}
		
		private void State_Hit_Update(UpdateContext updateContext)
		{
			if (this.currentAnimation.Done)
			{
                // After a hit the body goes straight into a mouth laser, but the head's state is
                // left as it was.
                this.SetState<LaserMouthState>(updateContext);
			}
		}
		#endregion Hit State

		#region LaserMouth State
		public class LaserMouthState : StateProvider.State
		{
		}
		
		private void State_LaserMouth_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			this.SetAnimation(new Pixel3D.TagSet(Symbols.LaserMouth), updateContext);
		}
		
		private void State_LaserMouth_Update(UpdateContext updateContext)
		{
			if (this.currentAnimation.Done)
			{
                this.SetState<IdleState>(updateContext);
			}
		}
		#endregion LaserMouth State

		#region GroundPound State
		public class GroundPoundState : StateProvider.State
		{
		}
		
		private void State_GroundPound_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			this.SetAnimation(new Pixel3D.TagSet(Symbols.GroundPound), updateContext);
		}
		
		private void State_GroundPound_Update(UpdateContext updateContext)
		{
			if (this.currentAnimation.Done)
			{
                this.SetState<IdleState>(updateContext);
			}
		}
		#endregion GroundPound State

        #region LeftPunch State
		public class LeftPunchState : StateProvider.State
        {
        }

        private void State_LeftPunch_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.position.X += 0;
            this.SetAnimation(new Pixel3D.TagSet(Symbols.LeftPunch), updateContext);
        }

        private void State_LeftPunch_Update(UpdateContext updateContext)
        {
            if (this.currentAnimation.Done)
            {
                this.position.X += 0;
                this.SetState<IdleState>(updateContext);
            }
        }
        #endregion LeftPunch State

		#region  Laser State
		public class LaserState : StateProvider.State
		{
		}
		
		private void State_Laser_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			this.SetAnimation(new Pixel3D.TagSet(Symbols.Laser), updateContext);
		}
		
		private void State_Laser_Update(UpdateContext updateContext)
		{
			if (this.currentAnimation.Done)
			{
                this.SetState<IdleState>(updateContext);
			}
		}
		#endregion  Laser State

        /// <summary>
        /// Raises the head's hit count by HitsPerPlayer, but never above BaseHits plus 4 times
        /// HitsPerPlayer and never above 255. It never lowers the count. For example, with base 10,
        /// 3 per player and a current 16, the new value is min(22, 19) = 19; with a current 25 it
        /// stays 25.
        /// </summary>
        public void PlayerDidJoin(UpdateContext updateContext)
        {
            if (this.head != null)
            {
                byte hitsPerPlayer = this.head.HitsPerPlayer;
                byte baseHits = this.head.BaseHits;
                this.head.hitsBeforeBreaking = (byte)Math.Min(byte.MaxValue, Math.Max((int)this.head.hitsBeforeBreaking, Math.Min(baseHits + hitsPerPlayer * 4, this.head.hitsBeforeBreaking + hitsPerPlayer)));
            }
        }
	}
}
