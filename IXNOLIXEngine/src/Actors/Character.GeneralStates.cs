/*
 * Holds the per-state hooks of Character's state machine: BeginState, Update, EndState,
 * AnimationTriggers and MoveCondition methods named State_<State>_<Hook>, plus the helpers they
 * share. Most hurt, held and downed states follow one pattern: they count fresh button presses in
 * moveTaps or escapeTaps and compare them with GetEscapeTaps, or they stamp a frameCounter value
 * (grabbedStartedAt, stunnedStarted, downedStartedAt) and wait on TimeElapsed. They then hand off
 * through ReplaceWithGeneralStateOrJump or SetGeneralStateAfterDamage. Grabs link two characters,
 * the holder through HeldActor and the held one through grabbedBy, so each release calls
 * ReleaseHoldOn and then gives both sides a new state. EndState hooks clear the counters so the
 * next entry starts from zero.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Fixed = System.Int64;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Actors.Weapons;

namespace IXNOLIX.Engine.Actors
{
  public abstract partial class Character : MortalHost, IHaveAName, ICanHoldThings
  {
    #region Methods

    /// <summary>
    /// Chooses where to go when an action ends. A jump is tried first, so if a jump succeeds it
    /// wins over a held Block. Block comes next, and the general state is the fallback.
    /// </summary>
    public override void ReplaceWithGeneralStateOrJump(UpdateContext updateContext)
    {
      if (CanJump && TryReplaceWithJump(updateContext))
        return;

      if (CanBlock && updateContext.input.IsDown(PlayerButton.Block))
      {
        // This path returns without running the new state's Update this frame, unlike the
        // general-state path below.
        this.SetState<BlockState>(updateContext, false);
        return;
      }

      GoToGeneralState(updateContext);
      //unfortunately we have to do this.Update because we've already moved past the step where everything is updated
      StateMethods.Update(this, updateContext);
    }
    #endregion

    #region Talking
    void State_Talking_BeginState(UpdateContext updateContext, StateProvider.State previousState)
    {
      // Talking first settles the character onto the ground and only then plays the stand
      // animation.
      MoveTryFallToGround( updateContext );
      SetAnimation(new TagSet(Symbols.Stand), updateContext);
    }
    #endregion

      #region Running
    protected void State_Running_BeginState(UpdateContext updateContext, StateProvider.State previousState)
    {
      // didRun is read elsewhere in this class: GrabJumping uses it to decide whether movement
      // keeps following input, and the hurt states call ForceWalk when it is set.
      didRun = true;

      // jumpToRun is true only when running starts straight out of a landing.
      jumpToRun = previousState is Ambulator.LandingState;

      SetAnimation(new TagSet(Symbols.Run), updateContext);
    }
      #endregion

    #region Jumping
    protected void State_Jumping_BeginState(UpdateContext updateContext, StateProvider.State previousState)
    {
      // Runs the base jump setup and then breaks any grab holding this character, so a jumping
      // character is not left held. Finally it faces the direction of horizontal input.
      base.State_Jumping_BeginState(updateContext, previousState);
      ForceGrabbedEscape(updateContext);
      Point move = updateContext.input.GetSimpleMovement();
      ApplyInputFacing(updateContext, move.X);      
    }
    #endregion
    #region SnatchWeapon
    TagSet State_SnatchWeapon_AddVictimContextTo( TagSet tagSet, UpdateContext updateContext )
    {
      // Adds the Grabbed tag only when the held actor is a Weapon. For anything else, including
      // null, the tag set is returned unchanged.
      Weapon weapon = HeldActor as Weapon;
      if ( weapon != null)
      {
        return new TagSet( tagSet, Symbols.Grabbed );
      }
      return tagSet;
    }
    #endregion

    /// <summary>
    /// Hides the base property. It casts the current state's methodTable to this class's
    /// MethodTable, and the cast throws if the table is of another type.
    /// </summary>
    public new MethodTable StateMethods
    {
      get { return (MethodTable)CurrentState.methodTable; }
    }

    #region Bounce
    void State_Bounce_BeginState(UpdateContext updateContext, StateProvider.State previousState)
    {
      // bounceFaceUp picks between the face-up and face-down bounce animations. Because EndState
      // sets it to true, a later bounce plays face up.
      TagSet tagSet = new TagSet(Symbols.Bounce, bounceFaceUp ? Symbols.FaceUp : Symbols.FaceDown);
      ResetAnimation(tagSet, updateContext);
    }
    void State_Bounce_Update(UpdateContext updateContext)
    {
      // Gravity applies only while nobody holds the character. A held character stays where the
      // holder puts it.
      if (grabbedBy == null)
      {
        MoveTryFallToGround(updateContext);
      }

      // The bounce ends only when the animation is done and the character is either grounded or
      // held. It then settles into FaceUp or FaceDown according to bounceFaceUp.
      if (OnGround || grabbedBy != null)
      {
        if (currentAnimation.Done)
        {
          if (bounceFaceUp)
          {
            this.SetState<FaceUpState>(updateContext);
          }
          else
          {
            this.SetState<FaceDownState>(updateContext);
          }
        }
      }
    }
    void State_Bounce_EndState(UpdateContext updateContext, StateProvider.State nextState)
    {
      // We set FaceUp on our first bounce, so that
      // our second bounce will be into a FaceUp state.
      bounceFaceUp = true;
    }
    #endregion

    #region Grabbed
    protected void State_Grabbed_BeginState(UpdateContext updateContext, StateProvider.State previousState)
    {
      // Stamps the frame the grab began. Update measures the grab timeout from this value.
      grabbedStartedAt = updateContext.GameState.frameCounter;

      SetAnimation(new TagSet(Symbols.Grabbed), updateContext);
    }

    void State_Grabbed_Update(UpdateContext updateContext)
    {
      if (grabbedBy == null)
      {
        // With no grabber, the victim leaves only when pendingHitDamage differs from -999.
        // Otherwise it stays Grabbed for this frame.
        if (pendingHitDamage != -999)
        {
          ReplaceWithGeneralStateOrJump(updateContext);
          return;
        }
        // just stay here for a frame I guess?
      }
      else
      {
        Character grabber = grabbedBy;

        if (grabber != null)
        {
          // Keeps the victim at the grabber's Z so the two stay in the same depth plane.
          position.Z = grabber.position.Z;
        }

        // Each frame with any new button press adds one tap, so mashing builds toward
        // GetEscapeTaps.
        if (updateContext.input.AnythingWentDown())
        {
          moveTaps++;
        }
        // Once the taps reach the threshold, the timeout branch below is no longer checked. So
        // while the grabber is in an attacking state, neither release path runs and the victim
        // stays held.
        if (grabber != null && moveTaps >= GetEscapeTaps(updateContext))
        {
          if (!(grabber.CurrentState is IAmAttacking))
          {
            grabber.ReleaseHoldOn(updateContext, this);
            // Both sides enter GrappleEscapeState, and the victim ends up facing the opposite way
            // to the grabber.
            grabber.SetState<GrappleEscapeState>(updateContext, true);
            this.SetState<GrappleEscapeState>(updateContext);
            TrackEscapes(updateContext);
            facingLeft = !grabber.facingLeft;
          }
        }
        else if (updateContext.TimeElapsed(grabbedStartedAt, GetGrabDuration(updateContext, grabbedBy)))
        {
          // Timeout, release back to something sort of interesting.
          if (grabber != null && !(grabber.CurrentState is IAmAttacking))
          {
            // On timeout the grabber is released first, then the grabber and the victim each pick
            // their own general state or jump. An attacking grabber blocks this path as well.
            grabber.ReleaseHoldOn(updateContext, this);
            grabber.ReplaceWithGeneralStateOrJump(updateContext);
            ReplaceWithGeneralStateOrJump(updateContext);
          }
        }
      }
    }
    void State_Grabbed_EndState(UpdateContext updateContext, StateProvider.State nextState)
    {
      // Clears the mash count so the next grab starts from zero.
      moveTaps = 0;
    }
    #endregion

    #region PassiveGrabbed
    protected void State_PassiveGrabbed_BeginState(UpdateContext updateContext, StateProvider.State previousState)
    {
      // Sets the grab animation without its cues and jumps straight to the last frame, so the held
      // pose appears at once instead of replaying.
      SetAnimationNoCues(new TagSet(Symbols.Grabbed), updateContext);
      currentAnimation.frame = currentAnimation.animation.FrameCount - 1;
    }
    #endregion

    #region Stunned

    public void Stun(UpdateContext updateContext)
    {
      this.SetState<StunnedState>(updateContext);
    }

    void State_Stunned_BeginState(UpdateContext updateContext, StateProvider.State previousState)
    {
      // Stunning drops anything held and clears the taps. It sets stunnedStarted to -1, meaning
      // the recovery timer has not started yet.
      DropEverything(updateContext);

      moveTaps = 0;
      stunnedStarted = -1;

      SetAnimation(new TagSet(Symbols.Stunned), updateContext);
    }

    void State_Stunned_Update(UpdateContext updateContext)
    {
      MoveTryFallToGround(updateContext);
      
      if (currentAnimation.Done && stunnedStarted == -1)      //Stunned just means that you'll drop anything you're holding and recover in x number of frames.
      {
        // The timer starts on the first frame the stun animation is finished. Until then
        // stunnedStarted stays -1.
        stunnedStarted = updateContext.GameState.frameCounter;
      }
      if (updateContext.input.AnythingWentDown())
      {
        moveTaps++;
      }
      // Mashing out records an escape through TrackEscapes. Recovering by timeout does not.
      if (moveTaps >= GetEscapeTaps(updateContext))
      {
        ReplaceWithGeneralStateOrJump(updateContext);
        TrackEscapes(updateContext);
      }
      else
      {
        int stunDuration = GetStunnedDuration(updateContext);
        if (updateContext.TimeElapsed(stunnedStarted, stunDuration) )
        {
          ReplaceWithGeneralStateOrJump(updateContext);
        }
      }
    }
    void State_Stunned_EndState(UpdateContext updateContext, StateProvider.State nextState)
    {
      moveTaps = 0;
    }
    #endregion


    #region PauseStunned
    void State_PauseStunned_BeginState(UpdateContext updateContext, StateProvider.State previousState)
    {
      // PauseStunned uses the same drop and animation as Stunned but has no tap count or timer. In
      // this file its only way out is TryReplaceWithFall.
      DropEverything(updateContext);

      SetAnimation(new TagSet(Symbols.Stunned), updateContext);
    }

    void State_PauseStunned_Update(UpdateContext updateContext)
    {
      MoveTryFallToGround(updateContext);
      TryReplaceWithFall(updateContext);
    }
    #endregion

    #region Downed
    /// <summary>
    /// We do not set a Symbols.Downed, because Downed is the virtual inherited state that will never appear directly on this object.
    /// Instead, FaceUp and FaceDown symbols will be set.
    /// </summary>
    protected virtual void State_Downed_Update(UpdateContext updateContext)
    {
      // For a player, the willpower check runs before WillDie is read. The cast assumes a player's
      // controller is a PlayerController.
      if (IsPlayer)
      {
        PlayerController control = (PlayerController)controller;
        control.WillpowerCheck(updateContext, this);
      }

      if (WillDie)
      {
        // A dying character goes to the defeated state matching its pose: face down if it is in
        // FaceDownState, otherwise the default.
        if (CurrentState is FaceDownState)
          this.SetState<DefeatedFaceDownState>(updateContext);
        else
          this.SetState<DefeatedState>(updateContext);
      }
      else
      {
        // While held by a grabber that is attacking, the downed character acts as a weapon, using
        // the triggers of the grabber's current frame.
        if (grabbedBy != null && grabbedBy.CurrentState is IAmAttacking)
        {
          this.TryHitSomethingAsWeapon(updateContext, grabbedBy.CurrentFrame.triggers, true);
        }
        
        // Two separate counters are kept: any new press counts toward getting up (moveTaps), and
        // only Jump presses count toward an evasive roll (escapeTaps).
        if (updateContext.input.AnythingWentDown())
        {
          moveTaps++;
        }

        if (updateContext.input.WentDown(PlayerButton.Jump))
        {
          escapeTaps++;
        }

        if (grabbedBy == null)
        {
          MoveTryFallToGround(updateContext);
        }
        if (OnGround || grabbedBy != null)
        {
          // The roll needs CanEvasiveRoll and enough Jump presses. A grabber is released first; an
          // idle grabber has its idle state set again, and then the grabber moves to its general
          // state.
          if ( CanEvasiveRoll && escapeTaps >= GetEscapeTaps(updateContext))
          {
            if (grabbedBy != null)
            {
              Character grabber = grabbedBy;
              grabber.ReleaseHoldOn(updateContext, this);
              if ( grabber.CurrentState is Ambulator.IdleState)
              {
                grabber.SetState<Ambulator.IdleState>(updateContext, true);
              }
              grabber.GoToGeneralState(updateContext);
            }

            this.SetState<DownedEscapeState>(updateContext);
            // Holding Left while facing left, or Right while facing right, flips the facing. For
            // example, if facingLeft is true and Left is held, facingLeft becomes false.
            if (updateContext.input.IsDown(PlayerButton.Left) && facingLeft == true)
            {
              facingLeft = !facingLeft;
            }
            else if (updateContext.input.IsDown(PlayerButton.Right) && facingLeft == false)
            {
              facingLeft = !facingLeft;      
            }
          }
          // This runs even after the roll state has been set this frame, so if moveTaps also meets
          // the threshold, GetUpState replaces the roll.
          TryEscapeDowned(updateContext);
        }
      }
    }

    void TryEscapeDowned(UpdateContext updateContext)
    {
      // The character gets up either after enough presses or once the downed duration has passed
      // since downedStartedAt.
      if (moveTaps >= GetEscapeTaps(updateContext))
      {
        this.SetState<GetUpState>(updateContext);
      }
      else
      {
        if (updateContext.TimeElapsed(downedStartedAt, GetDownedDuration(updateContext)))
        {
          this.SetState<GetUpState>(updateContext);
        }
      }
    }
    void State_Downed_EndState(UpdateContext updateContext, StateProvider.State nextState)
    {
      // Clears both counters so the next time the character is downed, counting starts fresh.
      moveTaps = 0;
      escapeTaps = 0;
    }
    #endregion

    #region PassiveFaceUp
    void State_PassiveFaceUp_BeginState(UpdateContext updateContext, StateProvider.State previousState)
    {
      // The passive variant skips the animation and runs only the shared setup.
      FaceUpSetups(updateContext);
    }
    #endregion

    #region FaceUp
    void State_FaceUp_BeginState(UpdateContext updateContext, StateProvider.State previousState)
    {
      SetAnimation(new TagSet(Symbols.FaceUp), updateContext);
      FaceUpSetups(updateContext);
    }

    void FaceUpSetups(UpdateContext updateContext)
    {
      // -1 means the timer is unset, so only the first entry stamps it. A cycle such as FaceUpHurt
      // back to FaceUp therefore keeps the original start frame. GetUp resets the value to -1.
      if (downedStartedAt == -1)
      {
        downedStartedAt = updateContext.GameState.frameCounter;
      }

      if (IsPlayer)
      {
        PlayerController control = (PlayerController)controller;
        control.WillpowerCheck(updateContext, this);
      }

      if (WillDie)
      {
        if (CurrentState is FaceDownState)
          this.SetState<DefeatedFaceDownState>(updateContext);
        else
          this.SetState<DefeatedState>(updateContext);
      }
      else
      {
        TryEscapeDowned(updateContext);
      }
    }
    #endregion

    #region PassiveFaceDown
    void State_PassiveFaceDown_BeginState(UpdateContext updateContext, StateProvider.State previousState)
    {
      FaceDownSetups(updateContext);
    }
    #endregion

    #region FaceDown
    void State_FaceDown_BeginState(UpdateContext updateContext, StateProvider.State previousState)
    {
      SetAnimation(new TagSet(Symbols.FaceDown), updateContext);
      FaceDownSetups(updateContext);
    }

    /// <summary>
    /// The face-down counterpart of FaceUpSetups: the same timer stamp, willpower check, death
    /// choice and escape attempt.
    /// </summary>
    void FaceDownSetups(UpdateContext updateContext)
    {
      if (downedStartedAt == -1)
      {
        downedStartedAt = updateContext.GameState.frameCounter;
      }

      if (IsPlayer)
      {
        PlayerController control = (PlayerController)controller;
        control.WillpowerCheck(updateContext, this);
      }

      if(WillDie)
      {
        if( CurrentState is FaceDownState )
          this.SetState<DefeatedFaceDownState>(updateContext);
        else
          this.SetState<DefeatedState>(updateContext);
      }
      else
      {
        TryEscapeDowned(updateContext);
      }
    }
    #endregion

    #region FaceUpHurt
    void State_FaceUpHurt_BeginState(UpdateContext updateContext, StateProvider.State previousState)
    {

      bool setHeavyHit = false;
      Weapon weapon = lastHitBy as Weapon;

      // The heavy hurt variant plays only when the last hit came from a weapon whose IsHeavy is
      // true.
      if( weapon != null && weapon.IsHeavy )
      {
        setHeavyHit = true;
      }
      if(setHeavyHit)
      {
        SetAnimation(new TagSet(Symbols.TakeDamage, Symbols.FaceUp, Symbols.Heavy), updateContext);
      }
      else
      {
        SetAnimation(new TagSet(Symbols.TakeDamage, Symbols.FaceUp), updateContext);
      }

    }
    void State_FaceUpHurt_Update(UpdateContext updateContext)
    {
      // Runs the full downed logic first, so presses, death and escapes still work during the hurt
      // animation. After that the state falls back to FaceUp once the animation is done.
      State_Downed_Update(updateContext);
      if (currentAnimation.Done)
      {
        this.SetState<FaceUpState>(updateContext);
      }
    }
    #endregion

    #region FaceDownHurt
    void State_FaceDownHurt_BeginState(UpdateContext updateContext, StateProvider.State previousState)
    {
      bool setHeavyHit = false;
      Weapon weapon = lastHitBy as Weapon;
      // Face down, the heavy variant has two triggers: a heavy weapon, or a hit from a Character
      // that was not on the ground at that moment.
      if (weapon != null)
      {
        if (weapon.IsHeavy)
        {
          setHeavyHit = true;
        }
      }
      else
      {
        Character victim = lastHitBy as Character;
        if (victim != null && victim.OnGround == false)
        {
          setHeavyHit = true;
        }
      }

      if(setHeavyHit)
      {
        SetAnimation(new TagSet(Symbols.TakeDamage, Symbols.FaceDown, Symbols.Heavy), updateContext);
      }
      else
      {
        SetAnimation(new TagSet(Symbols.TakeDamage, Symbols.FaceDown), updateContext);
      }

    }
    void State_FaceDownHurt_Update(UpdateContext updateContext)
    {
      // Same pattern as FaceUpHurt: downed logic first, then back to FaceDown when the animation
      // ends.
      State_Downed_Update(updateContext);
      if (currentAnimation.Done)
      {
        this.SetState<FaceDownState>(updateContext);
      }
    }
    #endregion

    #region Mounted
    void State_Mounted_Update(UpdateContext updateContext)
    {
      // Mounted repeats the willpower and death checks. The face-down test here uses the
      // IAmFaceDown interface rather than FaceDownState.
      if (IsPlayer)
      {
        PlayerController control = (PlayerController)controller;
        control.WillpowerCheck(updateContext, this);
      }

      if (WillDie)
      {
        if (CurrentState is IAmFaceDown)
          this.SetState<DefeatedFaceDownState>(updateContext);
        else
          this.SetState<DefeatedState>(updateContext);
        // On death the defeated state is set first. Then the grabber is released and sent to its
        // general state or a jump, and the victim faces the opposite way to it.
        if (grabbedBy != null)
        {
          Character grabber = grabbedBy;
          facingLeft = !grabber.facingLeft;
          grabber.ReleaseHoldOn(updateContext, this);
          grabber.ReplaceWithGeneralStateOrJump(updateContext);
        }
      }
      else
      {
        if (updateContext.input.AnythingWentDown())
        {
          // Unlike Downed, any new press counts toward escapeTaps here.
          escapeTaps++;
        }

        if (grabbedBy == null)
        {
          MoveTryFallToGround(updateContext);
        }
        if (OnGround || grabbedBy != null)
        {
          if (escapeTaps >= GetEscapeTaps(updateContext))
          {
            // Breaking free puts this character in MountEscapeState and the released grabber into
            // StandingHurtState. The facing flip that follows matches the one in Downed.
            this.SetState<MountEscapeState>(updateContext);
            if (grabbedBy != null)
            {
              Character grabber = grabbedBy;
              grabber.ReleaseHoldOn(updateContext, this);
              grabber.SetState<StandingHurtState>(updateContext);
            }
            if (updateContext.input.IsDown(PlayerButton.Left) && facingLeft == true)
            {
              facingLeft = !facingLeft;
            }
            else if (updateContext.input.IsDown(PlayerButton.Right) && facingLeft == false)
            {
              facingLeft = !facingLeft;
            }
          }
        }
      }
    }
    #endregion

    #region MountedFaceUp
    void State_MountedFaceUp_BeginState(UpdateContext updateContext, StateProvider.State previousState)
    {
      // The mounted pose variants only set the matching animation. The update logic comes from
      // State_Mounted_Update.
      SetAnimation(new TagSet(Symbols.FaceUp), updateContext);
    }
    #endregion

    #region MountedFaceDown
    void State_MountedFaceDown_BeginState(UpdateContext updateContext, StateProvider.State previousState)
    {
      SetAnimation(new TagSet(Symbols.FaceDown), updateContext);
    }
    #endregion

    #region HitFaceUp
    void State_HitFaceUp_BeginState(UpdateContext updateContext, StateProvider.State previousState)
    {
      SetAnimation(new TagSet(Symbols.TakeDamage, Symbols.FaceUp), updateContext);
    }
    void State_HitFaceUp_Update(UpdateContext updateContext)
    {
      // When the hit animation ends, the character returns to the mounted face-up pose.
      if (currentAnimation.Done)
      {
        this.SetState<MountedFaceUpState>(updateContext);
      }
    }
    #endregion

    #region HitFaceDown
    void State_HitFaceDown_BeginState(UpdateContext updateContext, StateProvider.State previousState)
    {
      SetAnimation(new TagSet(Symbols.TakeDamage, Symbols.FaceDown), updateContext);
    }
    void State_HitFaceDown_Update(UpdateContext updateContext)
    {
      // When the hit animation ends, the character returns to the mounted face-down pose.
      if (currentAnimation.Done)
      {
        this.SetState<MountedFaceDownState>(updateContext);
      }
    }
    #endregion

    #region GetUp
    void State_GetUp_BeginState(UpdateContext updateContext, StateProvider.State previousState)
    {
      // Clears the downed timer so the next time the character is knocked down, a new start frame
      // is stamped.
      downedStartedAt = -1;

      // Looks up one fixed tag set for the animation instead of calling SetAnimation.
      // AnimationDidChange is therefore called by hand after SetWithoutRestart.
      Animation animation = animationSet[new TagSet(Symbols.GetUp, Symbols.HoldingNothing, Symbols.OnGround)];

      currentAnimation.SetWithoutRestart(animation);

      AnimationDidChange(updateContext);
    }

    void State_GetUp_Update(UpdateContext updateContext)
    {
      if (grabbedBy == null)
      {
        MoveTryFallToGround(updateContext);
      }

      // When getting up finishes: a held character moves to StandingOnSomeone, an airborne one to
      // Falling, and otherwise to Crouching. Crouching then picks a state by stamina.
      if (currentAnimation.Done)
      {
        if (grabbedBy != null)
        {
          // move to SoG state now that we're up
          this.SetState<StandingOnSomeoneState>(updateContext);
        }
        else if (!OnGround)
        {// fell while getting up
          this.SetState<Ambulator.FallingState>(updateContext);
        }
        else
        {
          this.SetState<Ambulator.CrouchingState>(updateContext);
        }
      }
    }
    #endregion
    #region GetUpFromThrow
    void State_GetUpFromThrow_BeginState(UpdateContext updateContext, StateProvider.State previousState)
    {
      SetAnimation(new TagSet(Symbols.GetUp, Symbols.Throw), updateContext);
    }
    #endregion
    
    #region GrabFail
    void State_GrabFail_BeginState(UpdateContext updateContext, StateProvider.State previousState)
    {
      SetAnimation(new TagSet(Symbols.GrabFail), updateContext);
    }

    void State_GrabFail_Update(UpdateContext updateContext)
    {
      // Gravity applies after the transition check, so it still runs on the frame the state is
      // replaced.
      if (currentAnimation.Done)
      {
        ReplaceWithGeneralStateOrJump(updateContext);
      }
      MoveTryFallToGround(updateContext);
    }
    #endregion

    #region PassiveGrabCharacter
    protected void State_PassiveGrabCharacter_BeginState(UpdateContext updateContext, StateProvider.State previousState)
    {
      // EarlyOutAndTryGoToMove may take over. Otherwise the grab animation is set without
      // restarting and shown at its last frame.
      if( EarlyOutAndTryGoToMove( updateContext ) )
      {
        return;
      }

      Animation animation = animationSet[new TagSet(Symbols.GrabCharacter)];
      currentAnimation.SetWithoutRestart(animation);
      // We want to skip to the end, initially.
      currentAnimation.frame = currentAnimation.animation.FrameCount - 1;
    }
    /// <summary>
    /// Empty, so grab triggers in the animation have no effect in the passive state.
    /// </summary>
    void State_PassiveGrabCharacter_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
    {
    }
    #endregion

    #region GrabCharacter
    void State_GrabCharacter_BeginState(UpdateContext updateContext, StateProvider.State previousState)
    {
      ForceWalk();

      SetAnimation(new TagSet(Symbols.GrabCharacter), updateContext);
    }

    protected void State_GrabCharacter_Update(UpdateContext updateContext)
    {
      Character victim = HeldActor as Character;
      bool becauseFell = false;

      // A fall is detected by comparing Y before and after the fall step; any change in Y counts
      // as falling.
      int oldY = position.Y;
      MoveTryFallToGround(updateContext);
      if( oldY != position.Y )
      {
        becauseFell = true;
      }

      // There is no return after the grab jump, so the release check below still runs in the same
      // frame.
      if ( CanGrabJump && victim != null && updateContext.input.WentDown(PlayerButton.Jump) )
      {
        this.SetState<GrabJumpingState>(updateContext);
      }

      // Releases on a fall or a Block press. The grabber and any victim then each go to their
      // general state or a jump.
      if (becauseFell || (victim != null && updateContext.input.WentDown(PlayerButton.Block)))
      {
        ForceWalk();
        ReleaseHoldOn( updateContext, victim );
        ReplaceWithGeneralStateOrJump( updateContext );
        if ( victim != null )
        {
          victim.ReplaceWithGeneralStateOrJump( updateContext );
        }
      }
    }
    
    protected void State_GrabCharacter_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
    {
      // When the grab trigger fires: a successful grab calls EarlyOutAndTryGoToMove. If no
      // character was grabbed, a weapon snatch is tried, and only if that also fails does GrabFail
      // follow.
      if (triggers.Contains(Symbols.GrabCharacter))
      {
        Character potential = TryGrabCharacter(updateContext);
        if (potential != null)
        {
          EarlyOutAndTryGoToMove( updateContext );
        }
        else if( !TryToSnatchWeapon(updateContext))
        {
          this.SetState<GrabFailState>(updateContext);
        }
      }
    }

    void State_GrabCharacter_EndState(UpdateContext updateContext, StateProvider.State nextState)
    {

    }
    #endregion

    #region GrabJumping
    protected void State_GrabJumping_BeginState(UpdateContext updateContext, StateProvider.State previousState)
    {
      // Calls the base jump setup directly, not this class's State_Jumping_BeginState. That avoids
      // ForceGrabbedEscape and the input facing it adds.
      base.State_Jumping_BeginState(updateContext, previousState);
      SetAnimation(new TagSet(Symbols.GrabCharacter, Symbols.InAir), updateContext);
    }

    protected void State_GrabJumping_Update(UpdateContext updateContext)
    {
      Character victim = HeldActor as Character;
      if (victim == null)
      { // then what's happened is that they broke off the grab via blocking before the grab animation
        // started - which is lovely. Drop to Falling.
        this.SetState<Ambulator.FallingState>(updateContext);
        return;
      }

      Point currentConversion = updateContext.input.GetSimpleMovement();
      // While jumpTakeInputTimer is below 3, movement follows the current input and the timer
      // counts up once per update.
      if ( jumpTakeInputTimer < 3 )
      {
        movement = currentConversion;
        jumpTakeInputTimer++;
      }
      
      // go weak on the initial move input of the jump if the character didn't run into it
      if (!didRun)
      {
        movement = currentConversion;
      }

      MoveHorizontalByInput( updateContext, movement, true );
      // On landing the land sound plays, the victim becomes PassiveGrabbed and the holder
      // PassiveGrabCharacter, which shows the last frame of the grab.
      if (MoveTryFallToGround(updateContext, -46))
      {
        updateContext.PlayCueWorld(CueName.JumpLandSound, this);
        LandingSetups( updateContext );
        victim.SetState<PassiveGrabbedState>(updateContext);
        this.SetState<PassiveGrabCharacterState>(updateContext);
        return;
      }
      else
      {
        // The jump keeps rising while Jump is held or upward velocity is above
        // JumpThresholdVelocity256.
        bool stillJumping = (updateContext.input.IsDown(PlayerButton.Jump) || velocityY.Velocity256 > JumpThresholdVelocity256);
        // When the rise stops, any remaining upward velocity is cleared, cutting the jump short,
        // and the state becomes GrabFalling.
        if (velocityY.Velocity256 <= 0 || !stillJumping)
        {
          if (velocityY.Velocity256 > 0)
          {
            velocityY.Reset();
          }
          this.SetState<GrabFallingState>(updateContext);
        }
      }

      // This runs even after a switch to GrabFalling this frame. It uses GoToGeneralState rather
      // than ReplaceWithGeneralStateOrJump for both sides.
      if ( updateContext.input.WentDown(PlayerButton.Block))
      {
        ForceWalk();
        ReleaseHoldOn( updateContext, victim );
        GoToGeneralState( updateContext );
        victim.GoToGeneralState(updateContext);
      }
    }

    #region GrabFalling
    protected void State_GrabFalling_BeginState(UpdateContext updateContext, StateProvider.State previousState)
    {
      // Records the height the fall starts from, before handing on to the shared falling update
      // below.
      fallingFromY = position.Y;
      SetAnimation(new TagSet(Symbols.GrabCharacter, Symbols.InAir), updateContext);
    }

    protected void State_GrabFalling_Update(UpdateContext updateContext)
    {
      // A double jump is tried first. Otherwise the ordinary falling update runs.
      if (TryReplaceWithDoubleJump(updateContext))
        return;

      State_Falling_Update(updateContext);
    }
    #endregion
    #endregion

    #region SnatchWeapon
    void State_SnatchWeapon_BeginState(UpdateContext updateContext, StateProvider.State previousState)
    {
      // Restarts the snatch animation; the state returns to the general state or a jump once it
      // finishes.
      ResetAnimation(new TagSet(Symbols.SnatchWeapon), updateContext);
    }

    void State_SnatchWeapon_Update(UpdateContext updateContext)
    {
      if (currentAnimation.Done)
      {
        ReplaceWithGeneralStateOrJump(updateContext);
      }
    }
    #endregion


    #region RunningBlock
    protected void State_RunningBlock_BeginState(UpdateContext updateContext, StateProvider.State previousState)
    {
      // Drops out of running, then starts a slide at the run slide velocity, so a running block
      // skids.
      ForceWalk();

      SetAnimation(new TagSet(Symbols.Block), updateContext);
      StartSlideFrom(GetMoveRate().GetRunSlideVelocity256());
    }
    #endregion
    #region Block
    bool State_Block_MoveCondition(StateProvider.State state, UpdateContext updateContext, bool moveSelection)
    {
      // Block can only be entered while CanBlock holds.
      return CanBlock;
    }
    protected void State_Block_BeginState(UpdateContext updateContext, StateProvider.State previousState)
    {
      ForceWalk();

      SetAnimation(new TagSet(Symbols.Block), updateContext);
    }
    void State_Block_EndState(UpdateContext updateContext, StateProvider.State nextState)
    {
      // Leaving Block plays the block animation reversed.
      SetAnimation(new TagSet(Symbols.Block, Symbols.Reverse), updateContext);
    }
    void State_Block_Update(UpdateContext updateContext)
    {
      // Falling and jumping are checked before the block input, so either one ends the block
      // first.
      MoveTryFallToGround(updateContext);
      if( TryReplaceWithJump(updateContext))
        return;
      if( TryReplaceWithFall(updateContext))
        return;

      if (CanBlock && updateContext.input.IsDown(PlayerButton.Block))
      {
        // Allow turning around while blocking.
        if (updateContext.input.WentDown(PlayerButton.Left) && facingLeft == false)
          facingLeft = true;
        if (updateContext.input.WentDown(PlayerButton.Right) && facingLeft == true)
          facingLeft = false;
        return;
      }

      ReplaceWithGeneralStateOrJump(updateContext);
    }
    #endregion

    #region Standing
    void State_Standing_BeginState(UpdateContext updateContext, StateProvider.State previousState)
    {
      // A character holding something uses Idle tags; an empty-handed one uses Stand.
      TagSet tagSet = (HeldActor != null) ? new TagSet(Symbols.Idle) : new TagSet(Symbols.Stand);
      ResetAnimation(tagSet, updateContext);
    }
    void State_Standing_Update(UpdateContext updateContext)
    {
      MoveTryFallToGround(updateContext);
    }
    #endregion

    #region StandingOnSomeone
    protected void State_StandingOnSomeone_BeginState(UpdateContext updateContext, StateProvider.State previousState)
    {

      didDoubleJump = false;

      // OnGround is forced false because the character stands on another character rather than on
      // the ground. Update repeats this every frame.
      OnGround = false;

      TagSet HeldActorSpecificState;
      Weapon weapon = HeldActor as Weapon;
      
      // The animation depends on what is held: a weapon picks a heavy or light item pose, a held
      // character counts as a heavy item, and nothing gives a plain stand.
      if (weapon != null)
      {
        HeldActorSpecificState = new TagSet(Symbols.Idle, Symbols.OnGround, (weapon.IsHeavy) ? Symbols.HoldingHeavyItem : Symbols.HoldingLightItem);
      }
      else
      {
        Character victim = HeldActor as Character;
        if (victim != null)
        {
          HeldActorSpecificState = new TagSet(Symbols.Idle, Symbols.OnGround, Symbols.HoldingHeavyItem);
        }
        else
          HeldActorSpecificState = new TagSet(Symbols.Stand, Symbols.OnGround, Symbols.HoldingNothing);
      }
      Animation animation = animationSet[HeldActorSpecificState];

      // Assigns a new AnimationPlayer directly rather than going through SetAnimation.
      currentAnimation = new AnimationPlayer(animation);
    }

    void State_StandingOnSomeone_Update(UpdateContext updateContext)
    {
      OnGround = false;
      Point move = updateContext.input.GetSimpleMovement();
      ApplyInputFacing(updateContext, move.X);
      
      if(TryReplaceWithJump(updateContext))
        return;

      // If the character underneath is no longer held, this character is knocked down.
      if (grabbedBy == null)
      {
        KnockDown(updateContext, null);
      }
    }
    #endregion

    #region StandingHurtHeavy
    protected void State_StandingHurtHeavy_BeginState(UpdateContext updateContext, StateProvider.State previousState)
    {
      // If damage is being sponged, the state hands off at once and the rest of the setup is
      // skipped.
      if (MaybeProtectFromDamageSponge( updateContext, previousState ))
      {
        return;
      }
      if (didRun)
      {
        ForceWalk();
      }

      DropEverything(updateContext);

      TagSet tagSet;
      // pendingHitBehind selects the Back variant of the heavy hit.
      if (pendingHitBehind == true)
      {
        tagSet = new TagSet(Symbols.HitHeavy, Symbols.Back);
      }
      else
      {
        tagSet = new TagSet(Symbols.HitHeavy);
      }

      ResetAnimation(tagSet, updateContext);
    }
    #endregion

    #region StandingHurt
    protected void State_StandingHurt_BeginState(UpdateContext updateContext, StateProvider.State previousState)
    {
      if (MaybeProtectFromDamageSponge(updateContext, previousState))
      {
        return;
      }
      if(didRun)
      {
        ForceWalk();
      }

      DropEverything(updateContext);

      SelectStandingHurtAnimation(updateContext);
    }

    void SelectStandingHurtAnimation(UpdateContext updateContext)
    {
      TagSet tagSet;
      // Tried in order: a weapon hit is heavy; a hit from a character holding another character is
      // heavy; a head hit at or above GetHeavyDamageThreshold is heavy. A lighter head hit picks
      // one of two variants at random, and everything else gets plain TakeDamage.
      if (lastHitBy is Weapon)
      {
        if (pendingHitBehind)
          tagSet = new TagSet(Symbols.HitHeavy, Symbols.Back);
        else
          tagSet = new TagSet(Symbols.HitHeavy);
      }
      else if (lastHitBy is Character && ((Character)lastHitBy).HeldActor is Character)
      {
        // hit with enemy. improves the look of "big hits".
        if (pendingHitBehind)
          tagSet = new TagSet(Symbols.HitHeavy, Symbols.Back);
        else
          tagSet = new TagSet(Symbols.HitHeavy);
      }
      else
      {
        if (pendingHitOnHead)
        {
          // For example, with a threshold of 8, a head hit of 10 gives HitHeavy (Back if from
          // behind), while a head hit of 5 gives one of the head variants.
          if (pendingHitDamage >= GetHeavyDamageThreshold(updateContext))
          {
            if (pendingHitBehind)
              tagSet = new TagSet(Symbols.HitHeavy, Symbols.Back);
            else
              tagSet = new TagSet(Symbols.HitHeavy);
          }
          else
          {
            // perhaps either medium hurt variation
            if (updateContext.random.NextBoolean())
              tagSet = new TagSet(Symbols.TakeDamage, Symbols.Head, Symbols.Medium);
            else
              tagSet = new TagSet(Symbols.TakeDamage, Symbols.Head);
          }
        }
        else
        { // just TakeDamage
          tagSet = new TagSet(Symbols.TakeDamage);
        }
      }

      ResetAnimation(tagSet, updateContext);
    }
    
    void State_StandingHurt_Update(UpdateContext updateContext)
    {
      // Gravity applies during the hurt animation. When it ends, stamina decides the next state.
      MoveTryFallToGround(updateContext);
      if (currentAnimation.Done)
      {
        SetGeneralStateAfterDamage(updateContext);
      }
    }

    bool MaybeProtectFromDamageSponge( UpdateContext updateContext, StateProvider.State previousState )
    {
      if (previousState is IAmBeingHurt)                  // track previously taken damage to sponge it, the reason they (used to) flicker in tired/winded states
      { // to _sponge_ damage, ie. the stamina has already been depleted from their stacked hurt states but they're still using the hurt state to show they just got hit
        // Returns true only when the previous state was a hurt state and stamina is at or below
        // either threshold. The caller then skips its own animation.
        if (stamina <= GetWindedThreshold(updateContext) || stamina <= GetTiredThreshold(updateContext))
        {
          SetGeneralStateAfterDamage(updateContext);
          return true;
        }
      }
      return false;
    }
    #endregion

    #region Crouching
    void State_Crouching_Update(UpdateContext updateContext)
    {
      MoveTryFallToGround(updateContext);
      if(TryReplaceWithFall(updateContext))
        return;
      // When the crouch ends, the state is picked by stamina. This is the final step after GetUp
      // on the ground.
      if (currentAnimation.Done)
      {
        SetGeneralStateAfterDamage(updateContext);
      }
    }
    #endregion

    void SetGeneralStateAfterDamage(UpdateContext updateContext)
    {
      // Winded is checked before Tired. With thresholds of 20 and 50, stamina 15 gives Winded, 35
      // gives Tired, and 60 gives the general state.
      if (stamina <= GetWindedThreshold(updateContext))
      {
        this.SetState<WindedState>(updateContext);
      }
      else if (stamina <= GetTiredThreshold(updateContext))
      {
        this.SetState<TiredState>(updateContext);
      }
      else
      {
        ReplaceWithGeneralStateOrJump(updateContext);
      }
    }

    #region InAirHurt
    void State_InAirHurt_BeginState(UpdateContext updateContext, StateProvider.State previousState)
    {
      if (didRun)
      {
        ForceWalk();
      }

      // An airborne hit drops everything, breaks any grab holding this character, and knocks it
      // down with lastHitBy as the source.
      DropEverything(updateContext);

      ForceGrabbedEscape( updateContext );

      KnockDown(updateContext, lastHitBy);
    }

    void ForceGrabbedEscape( UpdateContext updateContext )
    {
      // Does nothing unless this character is held.
      if (grabbedBy == null)
      {
        return;
      }
      // update and move to standing state
      Character grabber = grabbedBy;
      
      // The grabber is saved first, so the calls after the release use the saved reference, not
      // grabbedBy.
      grabbedBy.ReleaseHoldOn(updateContext, this);

      // The grabber goes to Standing first. It then moves to StandingOnSomeone if its
      // IncomingConnection is a Character, or otherwise to its general state or a jump.
      grabber.SetState<StandingState>(updateContext);
      if (grabber.IncomingConnection is Character)
      {
        grabber.SetState<StandingOnSomeoneState>(updateContext);
      }
      else
      {
        grabber.ReplaceWithGeneralStateOrJump(updateContext);
      }
    }
    #endregion
  }
}
