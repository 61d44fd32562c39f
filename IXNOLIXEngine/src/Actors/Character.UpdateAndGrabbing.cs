using System.Collections.Generic;
using System;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine.Actors.OG;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Controllers;
using System.Linq;
using static IXNOLIX.Engine.StateProvider;
using Microsoft.Xna.Framework;
using IXNOLIX.Engine.Actors.HideoutSwag;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Actors
{
	/// <summary>
	/// A character is a mortal that's also ambulatory.
	/// Characters have both mortality and mobility.
	/// </summary>
	public abstract partial class Character : MortalHost, IHaveAName, ICanHoldThings
    {
        public override void Update(UpdateContext updateContext)
        {
            // The physics-damage flag survives only while the character is downed, in physics or
            // being knocked down.
            if (!(CurrentState is IAmDowned) && !(CurrentState is PhysicsState) && !(CurrentState is IAmBeingKnockedDown))
            {
                this.tookPhysicsDamage = false;
            }

			// combat fatigue
			if (CurrentState is IAmAttacking || CurrentState is IAmGrabbing)
			{
				// Attacking or grabbing clears all fatigue at once.
				this.framesOutOfControl = 0;
			}
			else if (CurrentState is ICantRespondToOutsideInput)
			{
				// Fatigue only builds while the character is both out of control and exposed. It
				// does not build in unhittable, unhurtable, ungrabbable, full-nelson or riding
				// states.
				if (!(CurrentState is Ambulator.ICantBeHit || CurrentState is Ambulator.ICantBeHurt || CurrentState is ICantBeGrabbed || CurrentState is IAmBeingFullNelsoned || CurrentState is Ambulator.IAmOnSomeone))
				{
					this.framesOutOfControl++;
				}
			}
			else
			{
				// A value above 2880 is clamped on this frame without decaying. Decay by
				// damageProtectionCooldown starts on the next frame and never goes below 0.
				if (this.framesOutOfControl > 2880)
				{
					this.framesOutOfControl = 2880;
				}
				else if (this.framesOutOfControl < damageProtectionCooldown)
				{
					this.framesOutOfControl = 0;
				}
				else
				{
					this.framesOutOfControl -= damageProtectionCooldown;
				}
			}

			// Physics runs before the hit-stop check, so it keeps running during an impact freeze.
			// Everything below it is skipped while impactTimer is positive, including the suspend
			// timer, the combo window, run input, movement and attachments.
			this.PhysicsUpdate(updateContext);

    		// Deliberate not updating timers here
    		if (this.impactTimer > 0)
    		{
    			this.impactTimer--;
    			return;
    		}

    		if (this.suspendTimer > 0)
    		{
    			this.suspendTimer--;
    		}

			UpdateBoringMoveTimer();

			if (!this.HasNoHealth && !IsInvincible(updateContext, 180))
			{
				StopBlinking();
			}

			base.Update(updateContext);

			DefeatedCleanupFailSafe(updateContext);

			EnergyRecoveryTick(updateContext, this);

			if (this.IsPlayer)
			{
				PlayerController pc = (PlayerController)this.controller;
				// The combo count is capped at 99 and resets whenever the hit window reaches 0.
				if (pc.comboHitCounter > 99)
				{
					pc.comboHitCounter = 99;
				}
				if (pc.comboHitWindowCounter > 0)
				{
					pc.comboHitWindowCounter--;
				}
				if (pc.comboHitWindowCounter == 0)
				{
					pc.comboHitCounter = 0;
				}
			}

			if (this.IsPlayer && this.OnGround)
			{
				// The second tap of a double tap must come within 14 frames of the first. The
				// timer is set to 15 and is decremented before the input test, so it reads 0 on
				// frame 15. Taps and timer countdown happen only on the ground.
				if (runPendingTimer > 0)
				{
					runPendingTimer--;
				}

				if (updateContext.input.WentDown(PlayerButton.Right))
				{
					// While running, a tap toward the opposite direction drops back to walking. A
					// tap in the running direction does nothing.
					if (this.didRun)
					{
						if (this.runDirection != PlayerButton.Right && !(this.CurrentState is ICantRespondToOutsideInput || this.CurrentState is IAmGrabbing))
						{
							this.SetState<Ambulator.WalkingState>(updateContext, false);
						}
					}
					else
					{
						if (this.CanRun && this.runDirection == PlayerButton.Right && this.runPendingTimer > 0)
						{
							if (!(this.CurrentState is GrabCharacterState || this.CurrentState is ICantRespondToOutsideInput || this.CurrentState is IAmAttacking))
							{
								this.SetState<Ambulator.RunningState>(updateContext, false);
							}
						}
						else
						{
							this.runPendingTimer = 0;
						}

						// Any tap that does not start a run re-arms the window toward this
						// direction. A left tap followed by a right tap therefore never runs.
						this.runDirection = PlayerButton.Right;
						this.runPendingTimer = 15;
					}
				}
				if (updateContext.input.WentDown(PlayerButton.Left))
				{
					if (this.didRun)
					{
						if (this.runDirection != PlayerButton.Left && !(this.CurrentState is ICantRespondToOutsideInput || this.CurrentState is IAmGrabbing))
						{
							this.SetState<Ambulator.WalkingState>(updateContext, false);
						}
					}
					else
					{
						if (this.CanRun && this.runDirection == PlayerButton.Left && this.runPendingTimer > 0)
						{
							if (!(this.CurrentState is GrabCharacterState || this.CurrentState is ICantRespondToOutsideInput || this.CurrentState is IAmAttacking))
							{
								this.SetState<Ambulator.RunningState>(updateContext, false);
							}
						}
						else
						{
							this.runPendingTimer = 0;
						}

						this.runDirection = PlayerButton.Left;
						this.runPendingTimer = 15;
					}
				}
			}

			// movement
			Pixel3D.Position positionDelta = this.currentAnimation.PositionDeltaThisTick();
			// Animation deltas are authored facing right and are mirrored by DirectionX.
			positionDelta.X = positionDelta.X * this.DirectionX;
			
			// Extract some X bump
			positionDelta.X += ExtractSomeBumpX();
			positionDelta.X += UpdateAndGetSlideXDelta(ref slideX, OnGround);

			if (currentAnimation.animation.preventDropMotion && positionDelta.X != 0)
			{
				// do the drop test manually!
				CharacterPhysicsInfo physInfo = new CharacterPhysicsInfo(animationSet, this);

				// Dropping off a ledge is tested by hand. The character is probed one pixel at a
				// time over the wanted move plus its own physics width. The move is then cut back
				// to the last pixel before the ground drops by more than stairStepMaxHeight.
				int width = animationSet.physicsEndX - animationSet.physicsStartX;

				int wantedDelta = positionDelta.X;
				int sign = Math.Sign(wantedDelta);

				// pretend to be "you, but you take a step forward (no move motion)" and then see if it's breaking your Y so you need to roll those coins back
				// we do this by measure size of "current position + width in movement direction"
				int allowedDelta = wantedDelta + (sign * width);
				int currentDelta = 0;
				int groundHeightHere = CharacterPhysics.GroundHeight(ref physInfo, updateContext.physics, position, false);
				while (currentDelta != allowedDelta)
				{
					currentDelta += sign;
					int groundHeightAhead = CharacterPhysics.GroundHeight(ref physInfo, updateContext.physics, position + new Position(currentDelta, 0, 0), false);

					// The ground height is carried forward each pixel, so stairs and gradual
					// slopes are followed. Only a single step down steeper than the stair limit
					// counts as a drop.
					if (groundHeightAhead < groundHeightHere - physInfo.stairStepMaxHeight)
					{
						break;
					}

					groundHeightHere = groundHeightAhead;
				}

				// Taking the width back off leaves only the part of the move before the drop. For
				// example, with width 10 and a wanted move of +2, a drop found at probe 11 gives
				// 1, and a drop at probe 5 gives -5, which the sign check turns into 0. A move
				// never reverses and never goes past the edge.
				currentDelta -= sign * width;
				if (Math.Sign(currentDelta) != Math.Sign(sign))
				{
					currentDelta = 0;
				}

				positionDelta.X = currentDelta;
			}

			// (prevents a null-deref in animation state) don't move if you're held or deferredAttachments
			if (positionDelta != Position.Zero && !updateContext.deferredAttachments.ContainsKey(this))
			{
				CharacterPhysicsInfo info = new CharacterPhysicsInfo(this.animationSet, this);
				CharacterPhysics.TryMove(ref info, updateContext.physics, positionDelta, this.currentAnimation.CurrentFrame.SnapToGround, ref this.position, false);
				this.RecalculateOnGround(updateContext);

				// split move fall test
				IAmASplitMoveFall fall = CurrentState as IAmASplitMoveFall;
				if (fall != null)
				{
					AnimationPlayer startingAnimation = this.currentAnimation;

					if (OnGround)
					{
						// The landing state comes from the fall's own symbol, with the generic
						// landing as the default.
						StateProvider.State landingState = this.GetStateBySymbol(fall.LandingSymbol);
						if (landingState == null)
						{
							this.SetState<Ambulator.LandingState>(updateContext, false);
						}
						else
						{
							this._DirectlySetState(landingState, updateContext, false);
						}
					}

					// When landing swaps the animation, the new animation's first delta is applied
					// in the same tick. The landing then loses no frame of motion. Bump, slide and
					// the drop test are not reapplied.
					if (startingAnimation != this.currentAnimation)
					{
						Position newPositionDelta = this.currentAnimation.PositionDeltaThisTick();
						newPositionDelta.X = newPositionDelta.X * DirectionX;
						if (newPositionDelta != Position.Zero)
						{
							CharacterPhysics.TryMove(ref info, updateContext.physics, newPositionDelta, this.currentAnimation.CurrentFrame.SnapToGround, ref this.position, false);
							this.RecalculateOnGround(updateContext);
						}
					}
				}
			}

			// "update attachment state" - used to belong to the base Update
			this.UpdateAttachmentState(updateContext);

			// head jump test
			this.TryHeadJump(updateContext);

			FlashTick(updateContext);

			// achievements management
			AchievementsPollingTick(updateContext);
		}

		private void AchievementsPollingTick(UpdateContext updateContext)
		{
			if (updateContext.achievementTracker == null)
			{
				return;
			}

			if (lastDamageSource == null)
			{
				return;
			}

			// While a player-damaged character is hurt or knocked down in the air, the juggle is
			// reported every frame. Any other frame ends it.
			bool reset = (this.CurrentState is IAmBeingHurt || this.CurrentState is IAmBeingKnockedDown) && !OnGround;

			if (reset)
			{
				updateContext.achievementTracker.RegisterJugglingEnemyThisFrame(lastDamageSource.GetPlayerIndex());
			}
			else
			{
				updateContext.achievementTracker.RegisterJugglingEnemyEnded(lastDamageSource.GetPlayerIndex());
			}
		}

		private void TryHeadJump(UpdateContext updateContext)
		{
			if (this.CanHeadBeJumpedOn && this.HeldActor == null && CurrentState is ICanBeJumpedOn)
			{
				// figure out the Y range that could be headjumpable; we will test it every frame
				int myHeight = this.position.ToWorldZero.Y + this.animationSet.physicsHeight;
				// The head band is the top 4 pixels of the physics height. For example, with Y 0
				// and physicsHeight 40 the band is 37 to 40.
				Range myHeadRange = new Range(myHeight - 3, myHeight + 1 /* exclusive */);

				// cache if we've reached our own slot in the array, because if so we need a certain update behavior
				bool positionUpdated = false;
				foreach (Actor actor in updateContext.GameState.actors)
				{
					if (object.ReferenceEquals(actor, this))
					{
						positionUpdated = true;
					}
					else
					{
						Character character = actor as Character;
						if (character != null && character.CanJumpOnHeads && !(character.CurrentState is ICantRespondToOutsideInput || character.CurrentState is IAmBeingKnockedDown || character.CurrentState is IAmAttacking)
							&& !((character is ICanAcroCircus) && (((ICanAcroCircus)character).IsInAcroCircus)))
						{
							// Checks that character is jumping, is not dead, is in vicinity, and the height falls in our "zone"
							if (character.IncomingConnection is Character == false && !character.OnGround && character.velocityY.Velocity256 < 0 && character.position.X >= this.position.X + this.animationSet.physicsStartX - 4
								&& (character.position.X < this.position.X + this.animationSet.physicsEndX + 4) && character.IsInAttackZRangeOf(this))
							{
								// what Y will this character pass through? we calculate a range because we only test once
								int characterYPosition = character.position.ToWorldZero.Y;
								Range characterYRange;
								// The jumper's Y is tested as the span it covers in one tick
								// rather than a single point, so a fast fall cannot skip over the
								// 4-pixel band. Jumpers reached after this actor in the list and
								// jumpers reached before it build the span differently.
								if (positionUpdated)
								{
									characterYRange = new Range(characterYPosition, characterYPosition - character.velocityY.WholeVelocity + 1 /* exclusive, because we will not include the top element if we overlap it on the bottom. */);
								}
								else
								{
									// the character has not had their position updated in this method since the list allows us access to them before they are updated
									PackedVelocity velocityCopy = character.velocityY;
									int previousCharacterYPosition = velocityCopy.Update(characterYPosition, -102) /* works on a copy, so stored state is not affected */;
									characterYRange = new Range(previousCharacterYPosition, characterYPosition + 1 /* exclusive */);
								}

								if (Range.Overlaps(myHeadRange, characterYRange)) // the further below `character` is than `this`, the higher the `sample height` will be, so intuitively this matches the collision we want
								{
									// headjump into this character
									AcquireHoldOn(updateContext, character);
									// Whether this actor was itself standing on someone is
									// captured before SetState<StandingState> overwrites the
									// state, so the stack can be restored afterwards.
									bool standingOnTopOfAlly = this.CurrentState is StandingOnSomeoneState;
									character.SetState<Character.StandingOnSomeoneState>(updateContext, false);
									this.SetState<StandingState>(updateContext, false);
									if (standingOnTopOfAlly)
									{
										SetState<Character.StandingOnSomeoneState>(updateContext, false);
									}
									else
									{
										ReplaceWithGeneralStateOrJump(updateContext); // should put us in the ambulator double jump state
									}
								}
							}
						}
					}
				}
			}
		}

		private void UpdateAttachmentState(UpdateContext updateContext)
		{
			Character heldChar = this.HeldActor as Character;
			if (heldChar != null)
			{
				OutgoingAttachment oa = this.currentAnimation.CurrentFrame.outgoingAttachments[Symbols.HoldingCharacter];
				// If the current frame has no holding attachment, the held actor is not
				// repositioned this tick.
				if (oa != null)
				{
					heldChar.SetAttachedPosition(this, oa);
					// The movement step in Update skips any actor listed in deferredAttachments,
					// so a held actor does not also move under its own animation.
					updateContext.deferredAttachments[heldChar] = new DeferredAttachment() { owner = this, outgoingAttachment = oa };
				}
			}
			
			Weapon heldWeap = this.HeldActor as Weapon;
			if (heldWeap != null)
			{
				OutgoingAttachment oa = this.currentAnimation.CurrentFrame.outgoingAttachments[Symbols.HoldingProp];
				if (oa != null)
				{
					heldWeap.facingLeft = facingLeft;
					bool flip = !(this.facingLeft == heldWeap.facingLeft);
					TagSet ts = oa.targetAnimationContext.MaybeFlip(flip);
					if (this.StateMethods.AddVictimContextTo != null)
					{
						ts = this.StateMethods.AddVictimContextTo.Invoke(this, ts, updateContext);
					}
					heldWeap.SetAnimation(ts, updateContext);
					heldWeap.SetAttachedPosition(this, oa);
					updateContext.deferredAttachments[heldWeap] = new DeferredAttachment() { owner = this, outgoingAttachment = oa };
				}
			}
		}

		protected static bool GrabMoveCondition(Character self, StateProvider.State unused, UpdateContext updateContext, bool moveSelection)
		{
			// A grab is refused while blocking, while already grabbing, or while holding anything.
			if (self.CurrentState is IBlockHits || self.CurrentState is GrabCharacterState)
			{
				return false;
			}

			// Can't "grab" if you are carrying something already
			if (self.HeldActor != null)
			{
				return false;
			}

			return true;
		}

		protected static void GrabAction(Character self, UpdateContext updateContext)
		{
			self.GrabWeaponOrCharacter(updateContext);
		}

        protected virtual void GrabWeaponOrCharacter(UpdateContext updateContext)
        {
			// Find something to grab
			// Always check for weapons first; only grab characters if there are no weapons to grab...
			if (this.TryGrabWeapon(updateContext, false))
			{
				this.SetState<PickUpWeaponState>(updateContext, false);
				return;
			}
			else
			{
                this.GrabCharacter(updateContext);
			}
        }

        protected void GrabCharacter(UpdateContext updateContext)
        {
            // Grabbing a character needs the grabber to be on the ground. Otherwise the call does
            // nothing.
            if (OnGround)
            {
                SetState<GrabCharacterState>(updateContext, false);
            }
        }

		protected bool TryGrabWeapon(UpdateContext updateContext, bool heavyOnly)
		{
			// Always try to grab with our hands; this is a generic attempt
			OutgoingAttachmentView oav = GetOutgoingAttachment(Symbols.GrabLight, null /* back */, updateContext.trackOA);

			// Alternatively, people with swords (the same width) can grab humans who are in the air (upside-down) differently
			OutgoingAttachmentView oav_swordA = GetOutgoingAttachment(Symbols.GrabLight, null, updateContext.trackOA);

			OutgoingAttachmentView oav_swordB = GetOutgoingAttachment(Symbols.GrabLight, Symbols.FaceUp, updateContext.trackOA);
			OutgoingAttachmentView oav_swordC = GetOutgoingAttachment(Symbols.GrabLight, Symbols.FaceDown, updateContext.trackOA);

			int bestDistance = int.MaxValue;
			Actor bestActor = null;
			// Lower GrabPriorities values are preferred. Any candidate whose value is above the
			// best found so far is ignored, whatever its distance.
			GrabPriorities bestPriority = GrabPriorities.Last;

			foreach (Actor actor in updateContext.GameState.actors)
			{
				if (!object.ReferenceEquals(actor, this) && actor.IncomingConnection == null)
				{
					Weapon asWeapon = actor as Weapon;
					Character asCharacter = actor as Character;
					MilkCrate asMilkCrate = actor as MilkCrate;
					SnowPile asSnowPile = actor as SnowPile;
					RubblePile asRubblePile = actor as RubblePile;
					SuitRack asSuitRack = actor as SuitRack;

					// Obtain entity priority
					GrabPriorities currentEntity;
					if (asWeapon != null)
					{
						currentEntity = asWeapon.IsHeavy ? GrabPriorities.HeavyWeapon : GrabPriorities.LightWeapon;
					}
					else if (asCharacter != null)
					{
						currentEntity = GrabPriorities.DownedEnemy;
					}
					else if (asMilkCrate != null)
					{
						currentEntity = GrabPriorities.Milk;
					}
					else if (asSnowPile != null)
					{
						currentEntity = GrabPriorities.Snow;
					}
					else if (asRubblePile != null)
					{
						currentEntity = GrabPriorities.Rubble;
					}

					// Hat not picked-up yet
					else if (asSuitRack != null && updateContext.GameState.storyProgress.suitParts.HasFlag(SuitParts.All))
					{
						currentEntity = GrabPriorities.Hat;
					}

					// No valid entities to interact with
					else
					{
						continue;
					}

					// Compare priority
					if (currentEntity <= bestPriority)
					{
						if (heavyOnly)
						{
							// heavyOnly skips characters and light weapons only. Crates, piles and
							// the suit rack still qualify.
							if (asCharacter != null)
							{
								continue;
							}
							else if (asWeapon != null && !asWeapon.IsHeavy)
							{
								continue;
							}
						}

						// Ensure that entity is not held and is picked-up (if character)
						if (asCharacter != null && (!(asCharacter.CurrentState is IAmDowned) || asCharacter.IsDefeated))
						{
							continue;
						}

						// Skip anything we are standing on
						bool standingOnActor = false;
						foreach (Actor selfOnPile in updateContext.physics.GetStackChildren(actor))
						{
							if (object.ReferenceEquals(selfOnPile, this))
							{
								standingOnActor = true;
								break;
							}
						}
						if (standingOnActor)
						{
							continue;
						}

						// Obtain a priority modifier
						int priorityModifier = (currentEntity < bestPriority) ? int.MaxValue : bestDistance;
						
						// Radius-search range selection
						bool quickGrabCondition;

						// Within one priority, priorityModifier is the best distance so far, so a
						// candidate must be closer to win. A strictly better priority starts at
						// int.MaxValue, so any in-range hit wins and the fallback boxes in
						// GrabRangeHelper are allowed.
						if (asWeapon != null && asWeapon.IsHeavy)
						{
							// Attempt to test only from our body-anim to other object's detection range
							quickGrabCondition = GrabRangeHelper(actor, ref oav_swordA, ref priorityModifier, Character.GrabRangeFlags.Default, updateContext.trackIA);
						}
						else if (asCharacter != null)
						{
							// Attempt to test only from our sword-anim to other bodies' detection range
							quickGrabCondition = GrabRangeHelper(actor, ref oav_swordB, ref priorityModifier, Character.GrabRangeFlags.Default, updateContext.trackIA)
												|| GrabRangeHelper(actor, ref oav_swordC, ref priorityModifier, Character.GrabRangeFlags.Default, updateContext.trackIA);
						}
						else
						{
							// Attempt to test only from body to other object's detection animation range
							quickGrabCondition = GrabRangeHelper(actor, ref oav, ref priorityModifier, Character.GrabRangeFlags.Default, updateContext.trackIA);
						}
						
						// Radius-search
						if (quickGrabCondition)
						{
							// Current candidate for closest entity is closest or enum is of "higher purpose"
							bestDistance = priorityModifier;
							bestPriority = currentEntity;
							bestActor = actor;
						}
					}
				}
			}

			// If something was picked up
			if (bestActor != null)
			{
				// Crates, piles and the rack hand out a newly spawned weapon at this character's
				// position. The source actor itself is not removed here.
				if (bestActor is MilkCrate)
				{
					bestActor = Weapon.Create(updateContext, WeaponType.Milk, position);
					updateContext.Spawn(bestActor);
				}
				else if (bestActor is SnowPile)
				{
					bestActor = Weapon.Create(updateContext, WeaponType.Snowball, position);
					updateContext.Spawn(bestActor);
				}
				else if (bestActor is RubblePile)
				{
					bestActor = Weapon.Create(updateContext, WeaponType.Rock, position);
					updateContext.Spawn(bestActor);
				}
				else if (bestActor is SuitRack)
				{
					// Set hat as missing
					SuitRack hat = (SuitRack)bestActor;
					// Clearing the hat bit makes suitParts no longer match All, so the rack cannot
					// be grabbed again until the bit is restored.
					updateContext.GameState.storyProgress.suitParts &= ~SuitParts.Hat;
					hat.SetState<SuitRack.IdleState>(updateContext, true);

					// Create a replacement weapon
					bestActor = Weapon.Create(updateContext, WeaponType.Hat, position);
					updateContext.Spawn(bestActor);
				}

				AcquireHoldOn(updateContext, bestActor);

				// apply downed pickup overheal
				Character downedEnemy = bestActor as Character;
				if (downedEnemy != null && downedEnemy.downedStartedAt == -1)
				{
					// -1 marks no overheal yet, so a downed character gets it once. The start is
					// pushed into the future. For example, at frame 1000 with a 120-frame downed
					// duration it becomes 1120.
					downedEnemy.downedStartedAt = updateContext.GameState.frameCounter + downedEnemy.GetDownedDuration(updateContext);
				}

				return true;
			}
			else
			{
				return false;
			}
		}

        protected Character TryGrabCharacter(UpdateContext updateContext, bool allowDownedGrabs = false, bool downedGrabsOnly = false)
        {
			Character target = FindGrabCharacter(updateContext, Symbols.GrabCharacter, Symbols.Back, allowDownedGrabs, downedGrabsOnly);
			if (target != null)
			{
				// Character properly grabbed opponent
				AcquireHoldOn(updateContext, target);
				// The target is held and put into the grabbed state before it drops its items.
				target.SetState<GrabbedState>(updateContext, false);

				// Drop everything that the opponent is holding
				target.DropEverything(updateContext, 1, 1);

				return target;
			}
			else
			{
				return null;
			}
        }

		protected bool TryToSnatchWeapon(UpdateContext updateContext)
		{
			// Apply snatch stat requirements to players, do not apply this to the AI
			if (IsPlayer)
			{
				PlayerController pc = (PlayerController)this.controller;
				// Both stats must be at least 50. AI-controlled characters skip this check.
				if (pc.agility < 50 || pc.weapon < 50)
				{
					return false;
				}
			}

			// Test weapons in-mid-air in specified range
			OutgoingAttachmentView oav = GetOutgoingAttachment(Symbols.GrabCharacter, Symbols.Back, updateContext.trackOA);
			if (oav.IsValid)
			{
				foreach (Actor actor in updateContext.GameState.actors)
				{
					Weapon weapon = actor as Weapon;
					if (weapon != null && !weapon.OnGround(updateContext) && weapon.owner == null)
					{
						// The weapon is tested at its next-tick X and Y and its current Z. The
						// first weapon that matches is taken, not the closest one.
						int proximityX = weapon.velocityX.Update(weapon.position.X);
						int proximityY = weapon.velocityY.Update(weapon.position.Y);
						Position potentialWeaponOffset = new Position(proximityX, proximityY, weapon.position.Z);

						if (oav.attachRange.Contains(potentialWeaponOffset))
						{
							// Properly grabbed the weapon
							AcquireHoldOn(updateContext, weapon);
							this.SetState<SnatchWeaponState>(updateContext, false);
							weapon.SetState<PhysicsActor.IdleState>(updateContext, false);
							weapon.BecomeHeld(this, updateContext);

							if (this.IsPlayer && updateContext.achievementTracker != null)
							{
								updateContext.achievementTracker.RegisterSnatchThrownWeaponInMidAir(this.GetPlayerIndex());
							}
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Tries to grab a downed character from a standing position.
		/// </summary>
		/// <param name="updateContext">Filtering context that can help resolve entity position.</param>
		/// <param name="animationContext">Context to determine if the character is far enough to grab another player.</param>
		/// <param name="attachmentContext">Context to determine the actual grab attachment.</param>
		/// <param name="allowDownedGrabs">Enables also to take into account when a enemy is reviving itself.</param>
		/// <returns>A character in grabbable state, otherwise null.</returns>
		protected Character FindGrabCharacter(UpdateContext updateContext, string animationContext, string attachmentContext, bool allowDownedGrabs = false, bool downedGrabsOnly = false, GrabRangeFlags flags = GrabRangeFlags.Default)
		{
			return this.FindGrabCharacterWithFacing(updateContext, animationContext, attachmentContext, false, false, allowDownedGrabs, downedGrabsOnly, flags);
		}

		/// <summary>
		/// Tries to grab a downed character from a standing position.
		/// </summary>
		/// <param name="updateContext">Filtering context that can help resolve entity position.</param>
		/// <param name="animationContext">Context to determine if the character is far enough to grab another player.</param>
		/// <param name="attachmentContext">Context to determine the actual grab attachment.</param>
		/// <param name="onlyFaceUp">Face up downed characters only.</param>
		/// <param name="onlyFaceDown">Face down downed characters only.</param>
		/// <param name="allowDownedGrabs">Enables also to take into account when a enemy is reviving itself.</param>
		/// <returns>A character in grabbable state, otherwise null.</returns>
		protected Character FindGrabCharacterWithFacing(UpdateContext updateContext, string animationContext, string attachmentContext, bool onlyFaceUp, bool onlyFaceDown, bool allowDownedGrabs = false, bool downedGrabsOnly = false, GrabRangeFlags flags = GrabRangeFlags.Default)
		{
			// Grab the attached animation range from your character... then try to predict the exact colisions
			OutgoingAttachmentView oav = GetOutgoingAttachment(animationContext, attachmentContext, updateContext.trackOA);
			int bestDistance = int.MaxValue;
			Character bestCharacter = null;

			foreach (Actor actor in updateContext.GameState.actors)
			{
				if (actor is Character && (actor as Character).IsTargetFor(this, updateContext))
				{
					Character character = (Character)actor;
					bool isDown = (character.CurrentState is IAmDowned);

					if (!downedGrabsOnly || isDown)
					{
						// allowDownedGrabs lets a downed character be grabbed even when its state
						// refuses grabs.
						if (!(character.CurrentState is ICantBeGrabbed) || (allowDownedGrabs && isDown))
						{
							if (!onlyFaceUp || (character.CurrentState is IAmFaceUp))
							{
								if (!onlyFaceDown || (character.CurrentState is IAmFaceDown))
								{
									// Characters already attached to someone this tick are
									// skipped.
									if (!updateContext.deferredAttachments.ContainsKey(character))
									{
										if (GrabRangeHelper(character, ref oav, ref bestDistance, flags, updateContext.trackIA))
										{
											bestCharacter = character;
										}
									}
								}
							}
						}
					}
				}
			}

			return bestCharacter;
		}

		/// <summary>
		/// A helper method to determine whether the attachment range can hit this actor. Provides hints
		/// for optimizing precision vs performance.
		/// </summary>
		/// <param name="tryGrab">Entity to check for colision.</param>
		/// <param name="oa">Attachment animation info.</param>
		/// <param name="bestDistanceSquared">Previous lowest colision/grabbing distance.</param>
		/// <param name="flags">Entity search rules.</param>
		/// <param name="trackIA">Tracker for incoming attachment attempts.</param>
		protected static bool GrabRangeHelper(Actor tryGrab, ref OutgoingAttachmentView oa, ref int bestDistanceSquared, GrabRangeFlags flags, List<IncomingAttachmentAttempt> trackIA)
		{
			Position ia;
			if ((flags & GrabRangeFlags.Attachment) != 0 && tryGrab.GetIncomingAttachment(ref oa, out ia, trackIA))
			{
				if (oa.attachRange.Contains(ia) && Position.Closer(ref oa.position, ref ia, ref bestDistanceSquared))
				{
					return true;
				}
			}

			// The fallback box tests run only while no attachment-based hit has set a distance. A
			// fallback hit returns true but leaves the distance at int.MaxValue, so among several
			// fallback-only candidates the last one reached wins.
			if (bestDistanceSquared == int.MaxValue)
			{
				if ((flags & GrabRangeFlags.Physics) != 0)
				{
					// The X and Z ends are inclusive and at least one pixel wide. The box covers Y
					// 0 to 12 above the actor's position.
					AABB hitBox = new AABB(tryGrab.animationSet.physicsStartX,
										   Math.Max(tryGrab.animationSet.physicsStartX, tryGrab.animationSet.physicsEndX - 1),
										   0, 12,
										   tryGrab.animationSet.physicsStartZ,
										   Math.Max(tryGrab.animationSet.physicsStartZ, tryGrab.animationSet.physicsEndZ - 1));
					hitBox += tryGrab.position;
					if (oa.attachRange.Intersects(hitBox))
					{
						return true;
					}
				}

				if ((flags & (GrabRangeFlags.DownedHead | GrabRangeFlags.DownedFeet)) != 0 && tryGrab is Character && tryGrab.CurrentState is IAmDowned && tryGrab.CurrentState is IHaveHeadDirection)
				{
					bool headOnLeft = ((IHaveHeadDirection)tryGrab.CurrentState).HeadOnLeft;

					if ((flags & GrabRangeFlags.DownedHead) != 0)
					{
						// These are fixed one-pixel-wide columns. The head box and the foot box
						// flip under opposite conditions, so they always sit on opposite sides of
						// the body.
						AABB headBox = new AABB(17, 17, 2, 4, 0, 0);
						if (headOnLeft != tryGrab.facingLeft)
						{
							headBox.FlipXInPlace();
						}
						headBox += tryGrab.position;
						if (oa.attachRange.Intersects(headBox))
						{
							return true;
						}
					}

					if ((flags & GrabRangeFlags.DownedFeet) != 0)
					{
						AABB footBox = new AABB(15, 15, 2, 4, 0, 0);
						if (headOnLeft == tryGrab.facingLeft)
						{
							footBox.FlipXInPlace();
						}
						footBox += tryGrab.position;
						if (oa.attachRange.Intersects(footBox))
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		private int ExtractSomeBumpX()
		{
			// At most 2 pixels of bump are applied per tick. For example, a pending bump of 7
			// drains as 2, 2, 2, 1.
			int bump = IntegerExtensions.Clamp(this.bumpXPending, -2, 2);
			this.bumpXPending -= bump;
			return bump;
		}

		/// <summary>
		/// Moves the character along the X axis, for wallhits. If the character most recently moved
		/// in the opposite direction, those effects are cancelled before moving.
		/// </summary>
		public void BumpX(UpdateContext updateContext, int xAmount)
		{
			// can your opposing pulses cancel out?
			if (Math.Sign(this.bumpXPending) != Math.Sign(xAmount))
			{
				// Math.Sign(0) is 0, so a zero xAmount discards any pending bump. A first bump
				// from zero also passes through here harmlessly.
				this.bumpXPending = 0;
			}

			this.bumpXPending += xAmount;
		}

		public void StartSlideFrom(int runSpeed256)
		{
			// The slide only speeds up, in the facing direction. A faster slide already under way
			// is kept.
			if (facingLeft)
			{
				if (slideX.Velocity256 > -runSpeed256)
				{
					slideX.Velocity256 = -runSpeed256;
				}
			}
			else
			{
				if (slideX.Velocity256 < runSpeed256)
				{
					slideX.Velocity256 = runSpeed256;
				}
			}
		}

		/// <param name="onGround">
		/// This method won't use the normal onGround because it's obtained from RecalculateOnGround,
		/// which is non-deterministic if we're authority or rewinding.
		/// </param>
		public static int UpdateAndGetSlideXDelta(ref PackedVelocity slideX, bool onGround)
		{
			// The slide decays by 222/256 per tick on the ground and 240/256 in the air. For
			// example, 512 on the ground becomes about 444, 385, 334, 289, 250, 216 and then 186.
			// That value still moves the character this tick and is then zeroed, because it is
			// below 200.
			slideX.Scale256(onGround ? 222 : 240);
			int slideXDelta = slideX.Update(0);
			if (Math.Abs(slideX.Velocity256) < 200) // send v=0 once it's in the uncanny valley for damage state exiting
				slideX.Reset();
			return slideXDelta;
		}

		public bool IsTargetFor(Ambulator ambulator, UpdateContext updateContext)
		{
			Character asCharacter = ambulator as Character;
			if (asCharacter != null && asCharacter.grabbedBy != null)
			{
				// A grabbed attacker is judged as its grabber. This follows the whole grabbedBy
				// chain, so a character is never a target for whoever is holding the attacker.
				return IsTargetFor(asCharacter.grabbedBy, updateContext);
			}

			// a character is not a target for themselves
			if (ambulator == this)
			{
				return false;
			}

			// not a target for dead characters
			if (this.IsDefeated)
			{
				return false;
			}

			// Can't be a target if you can't be hit or are still invincible
			if (this.CurrentState is ICantBeHit || this.IsInvincible(updateContext, 180))
			{
				return false;
			}

			Team other = ambulator.team;

			// Friendly fire makes a Good-team player a target only for another player-controlled
			// Good-team member. Good-team AI is unaffected.
			if (updateContext.GameState.friendlyFire && this.team == Team.Good && other == Team.Good && this.controller is PlayerController && ambulator.controller is PlayerController)
			{
				return true;
			}

			if ((updateContext.GameState.friendlyFire && this.team == Team.Arena1 && other == Team.Arena1) ||
				(updateContext.GameState.friendlyFire && this.team == Team.Arena2 && other == Team.Arena2) ||
				(updateContext.GameState.friendlyFire && this.team == Team.Arena3 && other == Team.Arena3) ||
				(updateContext.GameState.friendlyFire && this.team == Team.Arena4 && other == Team.Arena4))
			{
				return true;
			}

			// The attacker's team comes first.
			return TeamHelpers.WillDamage(other, this.team);
		}

		private bool CouldAttackHitWithCriteriaFunction(StateProvider.State state, UpdateContext updateContext, Func<Character, bool> criteriaFunction)
		{
			// look through the animation and see if this state will have its HITBOX collide with a target or combo target
			// return true if it will or can't be determined, false if it definitely won't

			Rectangle attackMask = Rectangle.Empty;
			bool found = false;

			while (!found)
			{
				// If the state has no symbol, or the split-move chain leads to a missing state,
				// the answer is true. The check errs on the side of "might hit".
				IHaveSymbol symbol = state as IHaveSymbol;
				if (symbol == null)
				{
					// not one we recognize, whatever
					return true;
				}

				TagSet attackAnimationTags = new TagSet(symbol.Symbol);
				attackAnimationTags = this.AddContextTo(attackAnimationTags);
				Animation attackAnim = this.animationSet[attackAnimationTags];
				// The attack position is predicted by adding each frame's delta from the current
				// position, mirrored when facing left. Targets are tested at their current hit
				// masks.
				Position rogueCursor = this.position;
				attackMask = Rectangle.Empty;

				// try to find a frame with a matching trigger and mask
				for (int frameIndex = 0; frameIndex < attackAnim.FrameCount; frameIndex++)
				{
					AnimationFrame frame = attackAnim.Frames[frameIndex];
					Position positionDelta = frame.positionDelta;
					if (this.facingLeft) positionDelta.X = -positionDelta.X;
					rogueCursor += positionDelta;

					Mask mask;
					if (frame.triggers != null && frame.triggers.Contains(Symbols.Attack) && frame.masks.TryGetBestValue(Symbols.Attack, out mask))
					{
						// if this state were to update immediately, that would be the hit rectangle...
						TransformedMaskData transformed = mask.GetTransformedMaskData(rogueCursor, this.facingLeft);
						attackMask = transformed.Bounds;
						found = true;
						break;
					}
				}

				if (found)
				{
					break;
				}

				// check splitmove starting
				if (state is IAmASplitMoveStart)
				{
					state = this.GetStateBySymbol(((IAmASplitMoveStart)state).FallingSymbol);
				}
				// check splitmove falling
				else if (state is IAmASplitMoveFall)
				{
					state = this.GetStateBySymbol(((IAmASplitMoveFall)state).LandingSymbol);
				}
				else
				{
					// couldn't find? return true because we think it might?
					return true;
				}
			}

			foreach (Actor actor in updateContext.GameState.actors)
			{
				Character target = actor as Character;
				if (target != null && !object.ReferenceEquals(this, target) /* relative positions arent good enough to say something is nearby if it is us */)
				{
					if (Math.Abs(target.position.X - this.position.X) <= 100 && Math.Abs(target.position.Y - this.position.Y) <= 100 && target.IsInAttackZRangeOf(this) && criteriaFunction(target))
					{
						// got a nearby target; now test if our swing would connect with it
						if (target.IsDefeated == false && target.IsTargetFor(this, updateContext))
						{
							Rectangle targetMask = target.GetMask(Symbols.Hit).Bounds;
							if (attackMask.Intersects(targetMask))
							{
								return true;
							}
						}
					}
				}
			}

			// the weapon just won't touch anyone
			return false;
		}

		/// <summary>
		/// Checks if any downed enemy is nearby the state's attack hitbox attempt zone.
		/// </summary>
		/// <param name="state">State to iterate.</param>
		/// <param name="updateContext">Tool to filter entities given a point.</param>
		/// <returns>Whether any downed character (foe or not) is nearby.</returns>
		protected bool CouldAttackHitADownedCharacter(StateProvider.State state, UpdateContext updateContext)
		{
			return this.CouldAttackHitWithCriteriaFunction(state, updateContext, DownedCharacterCriteriaFunction);
		}

		/// <summary>
		/// From <see cref="CouldAttackHitADownedCharacter(StateProvider.State, UpdateContext)"/>
		/// </summary>
		protected bool CouldAttackHitAVulnerableCharacter(StateProvider.State state, UpdateContext updateContext)
		{
			return this.CouldAttackHitWithCriteriaFunction(state, updateContext, VulnerableCharacterCriteriaFunction);
		}

		/// <summary>
		/// Predicts if a search range sent from ourselves would collide with something before sending the
		/// message.
		/// </summary>
		/// <param name="updateContext">Tool to filter entities given a point.</param>
		/// <returns>Whether any downed character (foe or not) is directly above us.</returns>
		protected bool IsOverADownedCharacter(UpdateContext updateContext)
		{
			int startX = this.position.X + this.animationSet.physicsStartX;
			int endX = this.position.X + this.animationSet.physicsEndX;

			foreach (Actor actor in updateContext.GameState.actors)
			{
				Character target = actor as Character;
				if (target != null && !object.ReferenceEquals(this, target) /* relative positions arent good enough to say something is nearby if it is us */)
				{
					// Any downed target no higher than 5 pixels above this one counts. There is no
					// lower bound on Y, and only the X spans are compared.
					if (target.position.Y <= this.position.Y + 5 /* give a little more liberty */ && target.IsInAttackZRangeOf(this) && target.CurrentState is IAmDowned && target.IsDefeated == false && target.IsTargetFor(this, updateContext))
					{
						// got a nearby target; now test if our swing would connect with it
						Rectangle targetMask = target.GetMask(Symbols.Hit).Bounds;
						if (targetMask.X < endX && targetMask.X + targetMask.Width > startX)
						{
							return true;
						}
					}
				}
			}

			// the weapon just won't touch anyone
			return false;
		}

		protected bool NearbyDownedCharacters(UpdateContext updateContext)
		{
			foreach (Actor actor in updateContext.GameState.actors)
			{
				Character character = actor as Character;
				if (character != null && !object.ReferenceEquals(this, character) /* relative positions arent good enough to say something is nearby if it is us */)
				{
					if (Math.Abs(character.position.X - this.position.X) <= 100 && Math.Abs(character.position.Y - this.position.Y) <= 100)
					{
						if (character.IsInAttackZRangeOf(this) && character.CurrentState is IAmDowned && character.IsDefeated == false && character.IsTargetFor(this, updateContext))
						{
							return true;
						}
					}
				}
			}

			// the weapon just won't touch anyone
			return false;
		}

		protected override bool TryReplaceWithDoubleJump(UpdateContext updateContext)
		{
			Weapon heldWeapon = this.HeldActor as Weapon;
			// Carrying a heavy weapon or a character rules out the double jump and clears the
			// double-jump flag.
			if (heldWeapon != null && heldWeapon.IsHeld && heldWeapon.IsHeavy)
			{
				this.didDoubleJump = false;
				return false;
			}

			Character heldChar = this.HeldActor as Character;
			if (heldChar != null)
			{
				this.didDoubleJump = false;
				return false;
			}

			return base.TryReplaceWithDoubleJump(updateContext);
		}
	}
}
