/*
 * Handles how a Character reacts to being hit, defeated and removed, and how its own attack frames
 * land hits on other actors. TryTakeDamage first records pendingHitBehind, pendingHitOnHead,
 * pendingHitDamage and lastHitBy. It then either blocks, pushing the attacker back and draining
 * energy, or lets the hit through: SelectDamageState picks a hurt state and TakeDamage lowers
 * stamina, possibly calling KnockDown. Defeated states cue dialogue through CueDefeatedDialogue or
 * PlayerDeath and move to DefeatedCleanupState, whose update calls Kill, then AfterDeath and
 * AwardDefeat. TryHitSomething scans every actor against the current Attack mask and uses
 * hitByContinuousEffect so each target is hit only once per attack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Pixel3D.Animations;
using Pixel3D.Physics;
using SerializeXNATypes;
using IXNOLIX.Engine.Story;
using Pixel3D;
using IXNOLIX.Engine.Unlocks;
using Steamworks;
using IXNOLIX.Engine.Actors.NPCs;

namespace IXNOLIX.Engine.Actors
{
    //
    // Our character base-class
    //
    public abstract partial class Character : MortalHost, IHaveAName, Weapons.ICanHoldThings
    {
        #region Update Loop

        /// <summary>
        /// Moves a character that has allDead and blinkForever set but is outside
        /// DefeatedCleanupState toward removal. Bosses and players are killed only once their
        /// dialogue has finished. While it is still running they are put into DefeatedCleanupState
        /// on frames where DutyCycle(30) is true, and that state's update later calls Kill. Any
        /// other character is killed at once, with lastHitBy passed as the attacker.
        /// </summary>
        public void DefeatedCleanupFailSafe(UpdateContext updateContext)
        {
            if(allDead && blinkForever  && !(CurrentState is DefeatedCleanupState))
            {
                if(IsBoss || IsPlayer)
                {
                    if (updateContext.GameState.dialogue.FinishedMyDialogue(this))
                    {
                        Kill(updateContext, lastHitBy);
                    }
                    else if(updateContext.DutyCycle(30))
                    {
                        SetState<DefeatedCleanupState>(updateContext, false);
                    }
                }
                else
                {
                    Kill(updateContext, lastHitBy);
                }
            }
        }

        //
        // Our hook for taking damage.
        //
        // hitBy can be an attack (Wrecker knockdown!) or else just an object the player is bumping into
        //  (or an object on a collision course with this character).
        //
        public virtual bool TryTakeDamage(UpdateContext updateContext, bool hitHead, bool hitHeavy, short damage, int bumpX, Actor hitBy, List<string> triggers = null)
        {
            // Starts as the direct hitter cast to Character, so it is null for projectiles,
            // effects and other non-character actors; a weapon's owner replaces it below.
            Character attackingCharacter = hitBy as Character;
            // Once framesOutOfControl passes 180, damage is floored at 1, so a hit that would deal
            // nothing still costs a point: damage 0 becomes 1, damage 5 stays 5.
            if (framesOutOfControl > 180)
            {
                //
                // We basically lose any ability to tank hits very early on when knocked over/in the air...
                //
                damage = Math.Max((short)1, damage);
            }

            // The weapon checked here is the one doing this hit. When that weapon has an owner,
            // the owner becomes the attacker for the block and pushback rules.
            if (hitBy is Weapons.Weapon hitByWeapon && hitByWeapon.owner != null)
            {
                var weaponOwner = hitByWeapon.owner;
                // An owner that is not a Character leaves attackingCharacter null, so block
                // pushback and combo resets below are skipped for that hit.
                attackingCharacter = weaponOwner as Character;
            }

            int direction;
            // A character in a nitrogen victim state is only nudged: +1 when both face the same
            // way, otherwise -1. It then returns false, so no damage is taken, no state changes
            // and lastHitBy is not updated.
            if (CurrentState is NitrogenVictimState || CurrentState is NitrogenVictimBounceState)
            {
                direction = (this.facingLeft == hitBy.facingLeft ? 1 : -1);
                this.BumpX(updateContext, direction);
                return false;
            }

            // Only a Character hitter gets a direction from its animation. The -1/0/1 from
            // GuessAttackDirectionFromAnimation is multiplied by DirectionX to turn it into a
            // world direction. A result of 0 falls back to comparing positions.
            int dir = 0;
            if(hitBy is Character)
            {
                dir = GuessAttackDirectionFromAnimation(hitBy.CurrentFrame) * hitBy.DirectionX;
            }

            // Poor-man's style permanence: we copy this into a field so that the
            //  state does not need to detect it...
            if (dir < 0)
                pendingHitBehind = this.facingLeft;
            else if (dir > 0)
                pendingHitBehind = !this.facingLeft;
            else
                pendingHitBehind = (position.X > hitBy.position.X) != this.facingLeft; // lol
            // These pending fields carry the hit to later steps: pendingHitDamage is what
            // TakeDamage receives and is zeroed by a block, and pendingHitBehind is read again by
            // the defeated begin-states to set facing.
            pendingHitOnHead = hitHead;
            pendingHitDamage = damage;
            // Also resolves lastDamageSource, which AwardDefeat, PlayerDeath and the snowball
            // achievement read later.
            SetLastHitBy(hitBy);

            // Each following line can only clear blocked, never set it. A hit is blocked only if
            // CanBlock holds, the hitter allows blocking, it is not a gas cloud, the attacker is
            // not in an IBreakBlocks state, the hit is not from behind, and the current state is
            // IBlockHits.
            bool blocked = CanBlock;

            if (hitBy is Effects.CombatEffect ce)
                blocked &= ce.CanBeBlocked;

            if (hitBy is Projectiles.Bomb bomb)
                blocked &= bomb.CanBeBlocked;


            blocked &= !(hitBy is Projectiles.GasCloud);
            blocked &= attackingCharacter == null || !(attackingCharacter.CurrentState is IBreakBlocks);

            blocked &= !pendingHitBehind;

            blocked &= CurrentState is IBlockHits;

            // A blocked hit returns false and never reaches SelectDamageState or TakeDamage;
            // stamina is untouched.
            if (blocked)
            {
                //
                // do custom effects
                //
                if (attackingCharacter == null)
                {
                    // With no attacking character, a blockable effect or bomb records this
                    // character in its own hitByContinuousEffect list. TryHitSomething uses the
                    // same kind of list to skip actors already hit.
                    if (hitBy is Effects.CombatEffect effect)
                        if (effect.CanBeBlocked)
                            effect.hitByContinuousEffect.Add(this);

                    if(hitBy is Projectiles.Bomb desertBomb)
                        if (desertBomb.CanBeBlocked)
                            desertBomb.hitByContinuousEffect.Add(this);
                }
                else
                {
                    // This part involves sending pushback stuff...
                    if (!(CurrentState is IAmBeingFullNelsoned))
                    {
                        // The attacker is pushed back opposite to the incoming bumpX, except while
                        // this character is being full-nelsoned.
                        attackingCharacter.BumpX(updateContext, -bumpX);
                    }

                    // A player whose attack is blocked loses the combo count and its window.
                    if (attackingCharacter.IsPlayer)
                    {
                        ((IXNOLIX.Engine.Controllers.PlayerController)attackingCharacter.controller).comboHitCounter = 0;
                        ((IXNOLIX.Engine.Controllers.PlayerController)attackingCharacter.controller).comboHitWindowCounter = 0;
                    }
                    // Putting this character in the attacker's list also makes the attacker's
                    // TryHitSomething skip it for the rest of that attack.
                    attackingCharacter.hitByContinuousEffect.Add(this); // The state should react to blocking an attack
                }

                // The blocked hit's cost is charged through AbsorbDamage below instead of as
                // stamina damage.
                pendingHitDamage = 0;

                // In story mode, on a player's first block with story progress present and
                // firstTimeBlockPush unset, this shows the block-push interruption and pop-up. The
                // flag is not set here.
                if (updateContext.GameState.currentLevelBehaviour.IsArena == false && IsPlayer && updateContext.GameState.storyProgress != null && updateContext.GameState.storyProgress.firstTimeBlockPush == false)
                {
                    DoInterruptionBlockPush(updateContext);
                    updateContext.GameState.currentLevelBehaviour.BlockPushPopUp(updateContext, ((IXNOLIX.Engine.Controllers.PlayerController)this.controller).playerIndex);
                }

                // A block made from FullNelsonState costs nothing.
                if (!(CurrentState is FullNelsonState))
                {
                    AbsorbDamage(damage);
                }

                // When energy reaches 0 right after absorbing, the character becomes fatigued and
                // energy is refilled to the maximum at once, so the bar is not left empty.
                if (energy == 0)
                {
                    this.SetState<FatiguedState>(updateContext, false);
                    energy = RPG.GetMaxEnergy(updateContext.GameState, this);
                    // The energy pop-up uses the same story-mode, player and first-time gate as
                    // the block-push pop-up above.
                    if (updateContext.GameState.currentLevelBehaviour.IsArena == false && IsPlayer && updateContext.GameState.storyProgress != null && updateContext.GameState.storyProgress.firstTimeEnergy == false)
                    {
                        updateContext.GameState.currentLevelBehaviour.EnergyPopUp(updateContext, ((IXNOLIX.Engine.Controllers.PlayerController)this.controller).playerIndex);
                    }
                }

                return false;
            }

            //
            // early-state work:
            //

            if (!(CurrentState is IAmDowned) && !(CurrentState is IAmBeingFullNelsoned) && !(CurrentState is IAmGettingUp))
            {
                // bumpBack is 2 toward the back of the character: +2 when facing left, -2 when
                // facing right. It is added to the hit's push, so bumpX 3 while facing left gives
                // a bump of 5.
                int bumpBack = (this.facingLeft ? 2 : -2);

                this.BumpX(updateContext, bumpX + bumpBack);

                // A hit from behind turns the victim to face it. Weapon hits, hits from the
                // character holding this one, and hits whose triggers carry ClearEffect or
                // ClearEffectNoImpact leave facing as it was.
                if (!(hitBy is Weapons.Weapon))
                {
                    if (attackingCharacter == null || attackingCharacter.HeldActor != this)
                    {
                        if (triggers == null || (triggers.Contains(Symbols.ClearEffectNoImpact) == false && triggers.Contains(Symbols.ClearEffect) == false))
                        {
                            if (pendingHitBehind)
                            {
                                this.facingLeft = !this.facingLeft;
                            }
                        }
                    }
                }
                
                if (attackingCharacter != null)
                {
                    // The physics move runs on a copy of the position, so this character does not
                    // move here. If the copy moved, nothing blocked that way, and the attacker is
                    // bumped by the same bumpBack.
                    Position position = this.position;
                    var characterPhysicsInfo = new CharacterPhysicsInfo(this.animationSet, this);
                    CharacterPhysics.TryMoveHorizontalDidHitWall(
                        ref characterPhysicsInfo,
                        updateContext.physics,
                        bumpBack,
                        0,
                        this.OnGround,
                        ref position,
                        false);
                    if (position.X != this.position.X)
                    {
                        attackingCharacter.BumpX(updateContext, bumpBack);
                    }
                }
            }

            // cool mess:
            State previousState = CurrentState;
            // The hurt state is chosen before damage is applied, so TakeDamage's knockdown check
            // sees the new state. previousState is kept so the checks below still see the state at
            // the moment of the hit.
            SelectDamageState(updateContext, hitHeavy);
            // This becomes knockDownOnDefeat: reaching zero stamina knocks down only if the victim
            // was IAmVulnerable, the attacker is in a special attack, or the hit came from a
            // weapon. The && binds tighter than the ||.
            bool wasAttacking = previousState is IAmVulnerable || attackingCharacter != null && attackingCharacter.CurrentState is IAmASpecialAttack || lastHitBy is Weapons.Weapon;

            // This tests the state from before the hit, since SelectDamageState may already have
            // replaced it.
            if(!(previousState is Ambulator.ICantBeHurt))
                TakeDamage(updateContext, pendingHitDamage, lastHitBy, wasAttacking);

            pendingHitDamage = 0;
            pendingHitOnHead = false;

            // Resets the recorded punch and kick press times to -1 after any hit that gets
            // through.
            lastPunchButtonTime = -1;
            lastKickButtonTime = -1;

            return true;
        }

        /// <summary>
        /// Classifies an attack frame as forward (1), backward (-1) or unclear (0) from its Attack
        /// mask bounds, shifted by the frame's position delta. This assumes the frame has an Attack
        /// mask.
        /// </summary>
        public static int GuessAttackDirectionFromAnimation(AnimationFrame frame)
        {
            Microsoft.Xna.Framework.Rectangle attackbox = (frame.masks[Symbols.Attack].Bounds).Add(frame.positionDelta.ToWorldZero);
            // A box starting at 0 or later lies entirely in front, and one whose exclusive Right
            // is at most 1 lies entirely behind.
            if (attackbox.Left >= 0)
            {
                return 1;
            }
            else if(attackbox.Right <= 1)
            {
                return -1;
            }
            else
            {
                // A box that straddles the origin is judged by which side reaches farther by more
                // than half again. Integer math applies: X=-10, Right=5 gives left 10 and right 4,
                // and 10 > 4*3/2=6 returns -1. X=-4, Right=6 gives 4 and 5, and neither 4 > 7 nor
                // 5 > 6 holds, so it returns 0.
                int magnitudeLeft = -attackbox.X;
                int magnitudeRight = attackbox.Right - 1;
                if (magnitudeLeft > magnitudeRight * 3/2)
                {
                    return -1;
                }
                else if(magnitudeRight > magnitudeLeft * 3/2)
                {
                    return 1;
                }
            }


            return 0;
        }

        /// <summary>
        /// Determines the state which must replace the current state in order to effect the 'damage response'
        /// to whatever damage we just took (or, if we are in the air, the air stun response). Current state
        /// can be any 'worthless' state such as falling or standing, but usually it is an attack.
        /// Called just before we take damage.
        /// </summary>
        private void SelectDamageState(UpdateContext updateContext, bool hitHeavy)
        {
            // A flex-press victim keeps its state; TakeDamage still runs afterwards.
            if (CurrentState is FlexPressVictimState)
            {
                return;
            }

            // Any full-nelson victim state is replaced by FullNelsonHurtState, including
            // FullNelsonHurtState itself.
            if (CurrentState is FullNelsonGrabbedState || CurrentState is FullNelsonHurtState)
            {
                SetState<FullNelsonHurtState>(updateContext, true);
            }
            else if (CurrentState is GrabbedState)
            {
                // Only react when hit by someone other than whoever is holding us: the holder
                //  lets go and we go to a damage state.
                if (lastHitBy != grabbedBy)
                {
                    // re-do grab hurt for nitrogen release
                    if (grabbedBy != null)
                    {
                        // When someone other than the holder lands the hit, the holder is forced
                        // to IdleState and drops everything. A hit from the holder changes nothing
                        // here.
                        grabbedBy.SetState<IdleState>(updateContext, true);
                        grabbedBy.DropEverything(updateContext);
                    }

                    if (!hitHeavy)
                    {
                        SetState<StandingHurtState>(updateContext, true);
                    }
                    else
                    {
                        SetState<StandingHurtHeavyState>(updateContext, true);
                    }
                }

            }
            // Handle ground states:
            else if (OnGround && !(CurrentState is IAmOnSomeone) && !(CurrentState is IAmBeingKnockedDown))
            {
                // Handle hurting in defeated states which, being vulnerable, are the only time
                //  you are not invincible for 30 odd frames :/
                if (CurrentState is DefeatedState) // includes DefeatedCleanupState, which we are in if we're already defeated :c
                {
                    // Defeated states call the hurt begin-state functions directly instead of
                    // SetState, so CurrentState stays the defeated state. Only the hurt begin
                    // logic runs and the animation is rewound to its first tick and frame.
                    if (CurrentState is DefeatedFaceDownState)
                    {
                        State_FaceDownHurt_BeginState(updateContext, null);
                        currentAnimation.tick = currentAnimation.frame = 0;
                    }
                    else
                    {
                        State_FaceUpHurt_BeginState(updateContext, null);
                        currentAnimation.tick = currentAnimation.frame = 0;
                    }
                }
                else if (CurrentState is IAmDowned || CurrentState is IAmGettingUp) // First bit will be (Rolling + Get up) sub-states...
                {
                    // A getting-up character takes the face-up hurt. A downed state that is
                    // neither face-up nor face-down gets no new state.
                    if (CurrentState is FaceUpState || CurrentState is IAmGettingUp)
                    {
                        SetState<FaceUpHurtState>(updateContext, false);
                    }
                    else if (CurrentState is FaceDownState)
                    {
                        SetState<FaceDownHurtState>(updateContext, false);
                    }
                }
                else
                {
                    // Standing characters on the ground check lazy-hit protection before choosing
                    // a light or heavy standing hurt.
                    if(ShouldProtectFromLazyHits(updateContext))
                    {
                        ProtectFromLazyHits(updateContext);
                    }
                    else if (!hitHeavy)
                    {
                        SetState<StandingHurtState>(updateContext, true);
                    }
                    else
                    {
                        SetState<StandingHurtHeavyState>(updateContext, true);
                    }
                }
            }
            else
            {
                // This branch covers being in the air, standing on someone, or already being
                // knocked down, and all of these use InAirHurtState unless lazy-hit protection
                // applies.
                if (ShouldProtectFromLazyHits(updateContext))
                {
                    ProtectFromLazyHits(updateContext);
                }
                else
                {
                    SetState<InAirHurtState>(updateContext, true);
                }
            }
        }

        //
        // Applies damage to stamina, records it and knocks us down when it runs out.
        //
        public virtual void TakeDamage(UpdateContext updateContext, short damage, Actor attacker, bool knockDownOnDefeat)
        {
            // Invulnerable states and the zeroDamage game setting record a zero DamageEvent and
            // stop. lastHitBy is not updated, and no knockdown or drops can follow.
            if (CurrentState is Ambulator.ICantBeHurt || updateContext.GameState.zeroDamage)
            {
                updateContext.GameState.damageEvents.Add(new DamageEvent(this, 0));
                return;
            }

            SetLastHitBy(attacker);

            short damageTaken;
            // Damage is clamped to the remaining stamina so stamina never goes below zero. With
            // stamina 3 and damage 5, damageTaken is 3 and stamina ends at 0.
            if (stamina >= damage)
                damageTaken = damage;
            else
                damageTaken = stamina;

            stamina -= damageTaken;
            TrackDamageTaken(updateContext, damageTaken);

            // Zero-damage hits are still passed to TrackDamageTaken but create no DamageEvent.
            if (damageTaken > 0)
            {
                updateContext.GameState.damageEvents.Add(new DamageEvent(this, damageTaken));
                updateContext.GameState.RegisterTakeDamage();
            }

            // Only a Character attacker is credited with damage dealt here. A weapon or projectile
            // attacker does not credit its owner in this method.
            if (attacker is Character attackingCharacter)
            {
                attackingCharacter.TrackDamageDealt(updateContext, damageTaken);
            }

            // When a player takes damage, the asABossIHaveNotDamagedAnyPlayers flag on the
            // resolved damage source is cleared.
            if (IsPlayer && lastDamageSource != null)
            {
                lastDamageSource.asABossIHaveNotDamagedAnyPlayers = false;
            }

            // A knockdown needs knockDownOnDefeat and stamina of exactly 0. It is also skipped
            // when the character is already flying, being knocked down or downed.
            if (knockDownOnDefeat && stamina == 0 && !(CurrentState is FlyingState) && !(CurrentState is IAmBeingKnockedDown) && !(CurrentState is IAmDowned))
            {
                KnockDown(updateContext, attacker);
            }

            // Arena drops: enemies sometimes leave food behind when hit
            var levelBehaviour = updateContext.GameState.currentLevelBehaviour;
            // Food can drop only from non-players in an arena whose modifiers include Drops, and
            // only when random.NextBoolean(5) comes up true.
            if (!IsPlayer && levelBehaviour.IsArena && levelBehaviour.arenaState.modifiers.HasValue && levelBehaviour.arenaState.modifiers.Value.HasFlag(ArenaModifiers.Drops) && updateContext.GameState.random.NextBoolean(5))
            {
                Food.SpawnRandomFoodItem(updateContext, position);
            }
        }

        protected void State_HitWall_BeginState(UpdateContext updateContext, State previousState)
        {
            // Begins the wall-hit reaction by forcing a walk, dropping held items with arguments 2
            // and 2, and restarting the animation on the HitWall tag.
            ForceWalk();
            DropEverything(updateContext, 2, 2);
            ResetAnimation(new TagSet(Symbols.HitWall), updateContext);
        }

        void State_HitWallLand_Update(UpdateContext updateContext)
        {
            // This cast requires CurrentState to be a SplitLandState, or it throws
            // InvalidCastException.
            var landState = (SplitLandState)CurrentState;
            // stop M.code from us not moving during non-landing sub-state:
            if (landState.ApplyGravity && this.grabbedBy == null)
                MoveTryFallToGround(updateContext);

            // Being held counts as landed. When the landing animation finishes, bounceFaceUp picks
            // FaceUpState or FaceDownState.
            if (OnGround || this.grabbedBy != null)
            {
                if (currentAnimation.Done)
                {
                    if (bounceFaceUp)
                    {
                        this.SetState<FaceUpState>(updateContext, false);
                        return;
                    }

                    this.SetState<FaceDownState>(updateContext, false);
                }
            }
        }

        /// <summary>
        /// Fatigue, entered when a block empties energy, starts exactly like Tired. Its update
        /// delegates to State_Tired_Update, so the same tap escape and timeout apply.
        /// </summary>
        private void State_Fatigued_BeginState(UpdateContext updateContext, State previousState)
        {
            moveTaps = 0;
            tiredOrWindedStartedAt = updateContext.GameState.frameCounter;
            this.SetAnimation(new TagSet(Symbols.Tired), updateContext);
            this.DropEverything(updateContext);
        }

        private void State_Fatigued_Update(UpdateContext updateContext)
        {
            State_Tired_Update(updateContext);
        }

        /// <summary>
        /// Tired state. Start recovery phase from taking a hit
        /// </summary>
        private void State_Tired_BeginState(UpdateContext updateContext, State previousState)
        {
            moveTaps = 0;
            tiredOrWindedStartedAt = updateContext.GameState.frameCounter;
            this.SetAnimation(new TagSet(Symbols.Tired), updateContext);
            this.DropEverything(updateContext);
        }

        /// <summary>
        /// Tired state. Count escape taps and recover once enough taps or time have passed
        /// </summary>
        private void State_Tired_Update(UpdateContext updateContext)
        {
            // Clears pendingJumpButton each frame so a jump pressed while tired does not carry
            // over.
            pendingJumpButton = false;
            if (CurrentState is TiredOnSomeoneState)
            {
                // Standing on someone while tired counts as not on the ground.
                OnGround = false;
            }
            if (this.grabbedBy == null)
            {

                MoveTryFallToGround(updateContext);
                // Falling is handled only while not held. If TryReplaceWithFall swaps the state,
                // the method returns so no taps are counted that frame.
                if (TryReplaceWithFall(updateContext))
                    return;
            }

            // Any new button press adds one tap. With an escape count of 5, the fifth press
            // recovers early and also records an escape.
            if (updateContext.input.AnythingWentDown())
            {
                moveTaps++;
            }
            if (moveTaps >= this.GetEscapeTaps(updateContext))
            {
                this.ReplaceWithGeneralStateOrJump(updateContext);
                TrackEscapes(updateContext);
            }
            else
            {
                // The timeout uses the same start frame as Winded. Recovering on someone goes to
                // StandingOnSomeoneState, and recovering by timeout records no escape.
                if (updateContext.TimeElapsed(tiredOrWindedStartedAt, GetTiredDuration(updateContext)))
                {
                    if (this.CurrentState is IAmOnSomeone)
                    {
                        this.SetState<StandingOnSomeoneState>(updateContext, false);
                    }
                    else
                    {
                        this.ReplaceWithGeneralStateOrJump(updateContext);
                    }
                }
            }
        }

        /// <summary>
        /// Tired state. Handle cleanup when finished with tired state
        /// </summary>
        private void State_Tired_EndState(UpdateContext updateContext, State nextState)
        {
            // Clears the taps so a later tired state starts counting from zero.
            moveTaps = 0;
        }

        public void ForceWinded(UpdateContext updateContext)
        {
            // Recomputes OnGround first so WindedState starts with current ground status.
            RecalculateOnGround(updateContext);
            this.SetState<WindedState>(updateContext, false);
        }

        /// <summary>
        /// Winded state. Start recover phase from winded. Usually caused by a player getting hit for no damage and/or blocking.
        /// </summary>
        private void State_Winded_BeginState(UpdateContext updateContext, State previousState)
        {
            // Shares tiredOrWindedStartedAt with Tired but never counts taps, so only time ends
            // it.
            tiredOrWindedStartedAt = updateContext.GameState.frameCounter;
            this.SetAnimation(new TagSet(Symbols.Winded), updateContext);
            this.DropEverything(updateContext);
        }

        /// <summary>
        /// Winded state. Similar to tired, but recovery only waits for the winded duration to pass.
        /// </summary>
        private void State_Winded_Update(UpdateContext updateContext)
        {
            pendingJumpButton = false;
            if (this.grabbedBy == null)
            {

                MoveTryFallToGround(updateContext);
                if (TryReplaceWithFall(updateContext))
                    return;
            }

            if (updateContext.TimeElapsed(tiredOrWindedStartedAt, this.GetWindedDuration(updateContext)))
            {
                this.ReplaceWithGeneralStateOrJump(updateContext);
            }
        }

        protected void State_Defeated_BeginState(UpdateContext updateContext, State previousState)
        {
            DropEverything(updateContext);

            // Uses pendingHitBehind from TryTakeDamage. The defeated character faces the same way
            // as the hitter, or simply turns around when no hitter is known.
            if(this.pendingHitBehind) // set in TryTakeDamage
            {
                this.facingLeft = this.lastHitBy != null ? this.lastHitBy.facingLeft : !this.facingLeft; // vital
            }

            CueDefeatedDialogue(updateContext);

            // A snowball finish credits the achievement to the resolved damage source's player
            // index.
            if(lastHitBy is Weapons.Snowball)
            {
                if(lastDamageSource != null)
                {
                    if(updateContext.achievementTracker != null)
                        updateContext.achievementTracker.RegisterSnowballDefeat(lastDamageSource.GetPlayerIndex());
                }
            }
        }

        void State_Defeated_Update(UpdateContext updateContext)
        {
            MoveTryFallToGround(updateContext);

            // Plays the death sound on the defeat animation's last frame and then hands off to the
            // cleanup state.
            if (currentAnimation.OnLastFrame)
            {
                updateContext.PlayCueWorld(CueName.DeathSound, this);
                this.SetState<DefeatedCleanupState>(updateContext, false);
            }
        }

        protected virtual void CueDefeatedDialogue(UpdateContext updateContext)
        {
            // Players go through PlayerDeath and others cue their losing line.
            // RegisterEndBossFight is called for every defeated character, players included.
            if(this.IsPlayer)
            {
                PlayerDeath(updateContext);
            }
            else
            {
                Speaker.Lost(updateContext, this, lastDamageSource);
            }

            updateContext.GameState.RegisterEndBossFight(this, updateContext);
        }

        private void PlayerDeath(UpdateContext updateContext)
        {
            // Everything after the dialogue clear is limited to story-mode rescues and death
            // pop-ups, gated on story progress existing and firstTimeDeath being unset.
            if (this.IsPlayer == false)
                return;
            updateContext.GameState.dialogue.Clear(this);
            if(updateContext.GameState.storyProgress != null && updateContext.GameState.storyProgress.firstTimeDeath == false)
            {
                IXNOLIX.Engine.Controllers.PlayerController playerController = (IXNOLIX.Engine.Controllers.PlayerController)controller;
                if (updateContext.GameState.currentLevelBehaviour.IsArena == false)
                {
                    if (updateContext.GameState.storyProgress.firstTimeStamina == false)
                    {
                        // On the first story-mode death, stamina comes back at half the maximum
                        // rounded up, at least 1. A maxStamina of 9 gives (9+1)/2 = 5, and a
                        // maxStamina of 0 gives 1. The player is set back to a downed state, and
                        // the early return skips the death line and cherub.
                        int playerStamina = (playerController.maxStamina + 1) / 2;
                        stamina = Math.Max((short)1, (short)(playerStamina));
                        updateContext.GameState.currentLevelBehaviour.StaminaPopUp(updateContext, playerController.playerIndex);
                        updateContext.GameState.storyProgress.firstTimeStamina = true;
                        if (CurrentState is DefeatedFaceDownState)
                        {
                            SetState<FaceDownState>(updateContext, false);
                        }
                        else
                        {
                            SetState<FaceUpState>(updateContext, false);
                        }
                        return;
                    }
                    else if (updateContext.GameState.storyProgress.firstTimeWillpower == false && playerController.willPower == 0)
                    {
                        // The second rescue applies only with willpower at 0. It restores 1
                        // stamina and 15 willpower, then returns the same way.
                        stamina = 1;
                        playerController.willPower = 15;
                        updateContext.GameState.currentLevelBehaviour.WillpowerPopUp(updateContext, playerController.playerIndex);
                        updateContext.GameState.storyProgress.firstTimeWillpower = true;
                        if (CurrentState is DefeatedFaceDownState)
                        {
                            SetState<FaceDownState>(updateContext, false);
                        }
                        else
                        {
                            SetState<FaceUpState>(updateContext, false);
                        }
                        return;
                    }
                }

                // Reached when no rescue applied, including every arena death that passes the gate
                // above.
                updateContext.GameState.currentLevelBehaviour.DeathPopUp(updateContext);
            }

            string reason = updateContext.GetRandomString(Symbols.LostAllPower);
            Speaker.SayLine(updateContext, this, reason, (string)null, false, true, true, false, false, false, this);

            // Spawn a cherub if needed
            if(!allDead)
            {
                // allDead makes the cherub spawn and unpause alert happen once per defeat. Respawn
                // clears it again.
                updateContext.Spawn(Effects.Cherub.Create(updateContext, this, GetState<CherubDamageState>()));
                updateContext.AlertUnpauseIfPlayer(this);
                allDead = true;
            }


        }

        

        /// <summary>
        /// Defeated Cleanup Initialize
        /// </summary>
        protected void State_DefeatedCleanup_BeginState(UpdateContext updateContext, State previousState)
        {
            // Keep blinking
            StartBlinkingForever();

            // Don't visually delete for 2 seconds or dialogue, whichever is longer
            walkFrameCounter = updateContext.GameState.frameCounter;
        }

        /// <summary>
        /// Cleanup after character when they are defeated. Delete them once their time or dialogue is over.
        /// </summary>
        protected void State_DefeatedCleanup_Update(UpdateContext updateContext)
        {
            // Move them to the ground
            MoveTryFallToGround(updateContext);

            // After some time, delete them
            if(IsBoss || IsPlayer)
            {
                // Bosses and players have no time limit here and are removed only after their
                // dialogue ends. Everyone else is killed 120 frames after cleanup began, measured
                // from the walkFrameCounter stored on entry.
                if (updateContext.GameState.dialogue.FinishedMyDialogue(this))
                {
                    Kill(updateContext, lastHitBy);
                }
            }
            else if (updateContext.TimeElapsed(walkFrameCounter, 120))
            {
                Kill(updateContext, lastHitBy);
            }
        }

        //
        // Sets us up for start of defeated anim. Result is defeated + face-down, with attacks thrown out
        //
        private void State_DefeatedInPit_BeginState(UpdateContext updateContext, State previousState)
        {
            // Pit defeat uses the same facing rule as normal defeat. Only players run PlayerDeath,
            // so non-players cue no losing line and register no boss-fight end.
            DropEverything(updateContext);

            if (this.pendingHitBehind) // (dis)orientation set in TryTakeDamage
            {
                this.facingLeft = this.lastHitBy != null ? this.lastHitBy.facingLeft : !this.facingLeft; // vital
            }

            if (IsPlayer)
            {
                PlayerDeath(updateContext);
            }

            updateContext.PlayCueWorld(CueName.DeathSound, this);


            // The pit achievement is registered through GetPlayerIndex for any character that
            // falls in, not only players.
            if (updateContext.achievementTracker != null)
                updateContext.achievementTracker.RegisterDiedInPit(GetPlayerIndex());
        }

        private void State_DefeatedInPit_Update(UpdateContext updateContext)
        {
            //force player fall into pit kill
            MoveTryFallToGround(updateContext);

            if(IsPlayer)
            {
                // Players stay in the pit state until their dialogue is finished.
                if (updateContext.GameState.dialogue.FinishedMyDialogue(this) == false)
                    return;
            }

            IXNOLIX.Engine.Controllers.PlayerController playerController = this.controller as IXNOLIX.Engine.Controllers.PlayerController;
            if(playerController != null)
            {
                // A character with a PlayerController loses half its money, rounded down by
                // integer division: 7 becomes 3. This happens in arenas too.
                playerController.SetMoney(playerController.Money / 2);
            }

            // Pit deaths destroy the character directly without Kill. No loot, XP, unlock or
            // CharacterWasDefeated notification follows.
            updateContext.Destroy(this);
        }

        // Removes the xact, enters the next level behaviour, ticks score.
        protected void Kill(UpdateContext updateContext, Actor attacker)
        {
            if (attacker is Character c)
            {
                // Only an Evil-team attacker gets a winning line.
                if (c.team == Team.Evil)
                {
                    Speaker.Won(updateContext, c, this);
                }
            }

            if (IsPlayer && !updateContext.GameState.currentLevelBehaviour.IsArena)
            {
                // If player in story mode, take 50% money:
                var playerController = (IXNOLIX.Engine.Controllers.PlayerController)this.controller;
                // Story-mode players lose half their money on death, rounded down.
                playerController.SetMoney(playerController.Money / 2);
            }

            if(IsBoss)
            {
                // For a boss, music returns to the level theme only if no FinalFormBody is outside
                // its DefeatedState and no boss Character is still undefeated. The first
                // undefeated boss found ends the scan.
                bool finalBossesAllFinished = true;
                foreach (var actor in updateContext.GameState.actors)
                {
                    if (actor is Bosses.FinalForm.FinalFormBody)
                    {
                        var check = (Bosses.FinalForm.FinalFormBody)actor;
                        if (!(check.CurrentState is Bosses.FinalForm.FinalFormBody.DefeatedState))
                            finalBossesAllFinished = false;
                    }

                    if (actor is Character ca && ca.IsBoss && !ca.IsDefeated)
                    {
                        finalBossesAllFinished = false;
                        break;
                    }
                }
                if (finalBossesAllFinished)
                    updateContext.GameState.SetMusicToLevelTheme(updateContext);
            }

            // AfterDeath destroys this character before AwardDefeat runs, and AwardDefeat still
            // reads its fields and resolved damage source.
            AfterDeath(updateContext);
            AwardDefeat(updateContext);
        }

        //
        // If last hit on us was not by another enemy, then they get nothing. Meh.
        //
        protected void AwardDefeat(UpdateContext updateContext)
        {
            // Nothing is awarded without a resolved damage source or inside an arena.
            if (lastDamageSource == null)
                return;

            if (updateContext.GameState.currentLevelBehaviour.IsArena == true)
                return;

            // Only defeating an Evil character gives rewards.
            if (this.team == Team.Evil)
            {
                if (lastDamageSource.team == Team.Good)
                {
                    var character = Type;
                    // defeated boss
                    if (UnlockCollection.MaskContains(63608946153224187ul, character))
                    {
                        updateContext.GameState.UnlockForEveryone(character);
                        updateContext.GameState.storyProgress.UpdateStoryProgressForDefeatedEnemy(this);
                    }
                }

                // If a enemy, award xp
                if (lastDamageSource.controller is IXNOLIX.Engine.Controllers.PlayerController controller)
                {
                   // XP goes to any finisher driven by a PlayerController, whatever its team.
                   controller.TryAddXp(updateContext, this.GetXpReward(updateContext,this), true);
                }
            }
        }

        protected virtual void AfterDeath(UpdateContext updateContext)
        {
            StopBlinking();

            // Arena deaths still call SpawnMoneyExplosion, but with a loot of 0.
            int moneyLoot = 0;
            if (updateContext.GameState.currentLevelBehaviour.IsArena == false)
            {
                moneyLoot = GetMoneyReward(updateContext);
            }

            Money.SpawnMoneyExplosion(moneyLoot, updateContext, position, Story.WantedFor.NotWanted, false);
            updateContext.Destroy(this);

            if (!updateContext.GameState.currentLevelBehaviour.IsArena)
            {
                if (IsPlayer)
                {
                    if (updateContext.achievementTracker != null)
                        updateContext.achievementTracker.RegisterPlayerDefeated(GetPlayerIndex());
                }
            }
            else
            {
                // In an arena a defeated player's special power and willpower are zeroed, and any
                // defeated character's energy is set to 0.
                if(IsPlayer)
                {
                    IXNOLIX.Engine.Controllers.PlayerController player = (IXNOLIX.Engine.Controllers.PlayerController)this.controller;
                    player.specialPower = 0;
                    player.willPower = 0;
                }
                this.energy = 0;
            }

            // The level behaviour is notified for every defeat that goes through Kill.
            updateContext.GameState.currentLevelBehaviour.CharacterWasDefeated(updateContext, this);
        }

        public void Respawn(UpdateContext updateContext)
        {
            // Restores stamina to the maximum and clears allDead, so a later PlayerDeath can spawn
            // a cherub again. Players also get full energy and special power; willpower is not
            // restored.
            stamina = GetMaxPower(updateContext.GameState);

            this.allDead = false;
            if(this.IsPlayer ==true)
            {
                IXNOLIX.Engine.Controllers.PlayerController player = (IXNOLIX.Engine.Controllers.PlayerController)this.controller;
                energy = player.maxEnergy;
                player.specialPower = player.maxSpecialPower;
            }
        }

        /// <summary>
        /// Resolves who gets credit for a hit. A Character credits itself, a weapon credits its
        /// owner (null if that owner is not a Character), and a special projectile credits its
        /// Owner. Effects, bombs and other actors leave no damage source.
        /// </summary>
        public void SetLastHitBy(Actor attacker)
        {
            this.lastHitBy = attacker;
            if(lastHitBy is Character characterAttacker)
            {
                this.lastDamageSource = characterAttacker;
            }
            else if(lastHitBy is Weapons.Weapon weaponAttacker)
            {
                var owner = weaponAttacker.owner;
                lastDamageSource = owner as Character;
            }
            else if(lastHitBy is Projectiles.ISpecialProjectile speacislProjectile)
            {
                this.lastDamageSource = speacislProjectile.Owner;
            }
            else
            {
                this.lastDamageSource = null;
            }
        }

        /// <summary>
        /// True only with a damage source and when the last hitter was either a Character in an
        /// IAmASpecialAttack state or a special projectile. Weapon hits and other actors give
        /// false.
        /// </summary>
        public bool WasHitBySpecialAttack()
        {
            if (lastDamageSource == null)
                return false;
            if (lastHitBy is Character lastHitByCharacter && lastHitByCharacter.CurrentState is IAmASpecialAttack == false)
                return false;
            if ((lastHitBy is Character ) == false && (lastHitBy is Projectiles.ISpecialProjectile) == false)
                return false;

            return true;
        }

        /// <summary>
        /// Clears both the combo count and its window for players; does nothing for non-players.
        /// </summary>
        public void CancelComboCounter(UpdateContext updateContext)
        {
            if (!IsPlayer)
                return;

            ((IXNOLIX.Engine.Controllers.PlayerController)controller).comboHitCounter = 0;
            ((IXNOLIX.Engine.Controllers.PlayerController)controller).comboHitWindowCounter = 0;
        }

        /// <summary>
        /// Adds one hit to the player's combo, reopens the combo window and records the landed
        /// combo.
        /// </summary>
        public void IncrementComboCounter(UpdateContext updateContext)
        {
            if (!IsPlayer)
                return;

            ((IXNOLIX.Engine.Controllers.PlayerController)controller).comboHitCounter++;
            ResetComboCounterWindow(updateContext);
            TrackCombosLanded(updateContext);
        }

        protected void ResetComboCounterWindow(UpdateContext updateContext)
        {
            if (!IsPlayer)
                return;

            ((IXNOLIX.Engine.Controllers.PlayerController)controller).comboHitWindowCounter = 180;
        }

        #endregion
        #region Normal hits

        /// <summary>
        /// Runs a normal hit check that also requires the alpha mask to overlap. After any hit it
        /// walks the whole hitByContinuousEffect list, so targets hit on earlier frames of the same
        /// attack are included too.
        /// </summary>
        protected bool TryHitSomethingInAir(UpdateContext updateContext, bool allowDownedHit = false)
        {
            bool hitSomething = TryHitSomething(updateContext, CurrentFrame.triggers, allowDownedHit, false, null, false, true);

            if(hitSomething)
            {
                foreach (Actor hitActor in this.hitByContinuousEffect)
                {
                    if(hitActor is Character character)
                    {
                        if(!character.OnGround)
                        {
                            // Airb attack: stack 'em up!
                            this.suspendTimer = Math.Max(character.suspendTimer, (byte)8);
                        }
                        else
                        {
                            // Against an airborne target, suspendTimer rises to at least 8.
                            // Against a grounded one, impactTimer does the same. Each time the
                            // value becomes the larger of the target's timer and 8, and every hit
                            // character's impactTimer is then set to 8.
                            this.impactTimer = Math.Max(character.impactTimer, (byte)8);  // kick something!
                        }
                        character.impactTimer = 8;
                    }
                }
            }

            return hitSomething;
        }

        /// <summary>
        /// Try doing attack on any actors damage and add to state
        /// </summary>
        /// <param name="updateContext">updateContext</param>
        /// <param name="triggers">animation triggers</param>
        /// <param name="allowDownedHit">Can also hit downed actors</param>
        /// <param name="downedHitOnly">Only target downaed actors</param>
        /// <param name="damage">Custom damage based on move</param>
        /// <param name="viableOnly">When enabled, only hits on characters count as a successful attack.</param>
        /// <param name="requireAlphaMask">When this is enabled the alpha sprite of the player and the alpha of the entity (usually the weapon) needs to overlap to register a damage.</param>
        /// <returns></returns>
        protected bool TryHitSomething(UpdateContext updateContext, List<string> triggers, bool allowDownedHit = false, bool downedHitOnly = false, short? damage = null, bool viableOnly = false, bool requireAlphaMask = false)
        {
            // Only frames whose triggers contain Attack can hit anything; otherwise it returns
            // false at once.
            if (triggers == null || !triggers.Contains(Symbols.Attack))
                return false;

            TransformedMaskData attacksMask = GetOwnMask(Symbols.Attack);
            TransformedMaskData transformedAlpha = GetAlphaMask();
            byte actorsHit = 0;
            byte charactersHit = 0;
            byte citizensHit = 0;
            // Without an explicit damage value, GetDamage supplies it. The value is passed on as a
            // byte.
            damage = damage ?? GetDamage(updateContext);

            foreach (Actor hitActor in updateContext.GameState.actors)
            {
                // Skips itself, actors outside attack Z range, actors already hit during this
                // attack, and actors whose current frame is Invincible.
                if (hitActor == this || hitActor.IsInAttackZRangeOf(this) == false || hitByContinuousEffect.Contains(hitActor))
                    continue;

                if (hitActor.CurrentFrame.triggers != null && hitActor.CurrentFrame.triggers.Contains(Symbols.Invincible))
                    continue;

                TransformedMaskData hitMask = hitActor.GetMask(Symbols.Hit);

                IHittable hittable = hitActor as IHittable;
                if(hittable != null)
                {
                    // An IHittable that rejects this attacker is skipped completely, including the
                    // Character and weapon checks below.
                    if (!hittable.IsTargetFor(this, updateContext))
                    {
                        continue;
                    }

                    if (attacksMask.CollidesWith(hitMask))
                    {
                        // The target is recorded before TryTakeImpact, so even a failed impact is
                        // not retried on later frames. Only a successful impact counts toward
                        // actorsHit and damage tracking.
                        hitByContinuousEffect.Add(hitActor);
                        if (hittable.TryTakeImpact(updateContext, triggers, attacksMask, hitMask, this, (byte)damage, true))
                        {
                            actorsHit++;
                            if (hittable is Citizen)
                            {
                                citizensHit++;
                            }

                            // Register hit (for dynamite)
                            hitByContinuousEffect.Add(hitActor);

                            TrackDamageDealt(updateContext, (byte)damage);
                        }
                    }
                }

                // An actor that is both IHittable and Character passes through both blocks.
                Character hitCharacter = hitActor as Character;
                if (hitCharacter != null)
                {
                    if (!hitCharacter.IsTargetFor(this, updateContext))
                        continue;

                    // Skips characters that are landing from a knockdown, applies the downed-only
                    // filter, and skips downed targets unless allowDownedHit is set.
                    if (hitCharacter.CurrentState is IAmBeingKnockedDown && hitCharacter.CurrentState is IAmLanding)
                        continue;

                    if (!(hitCharacter.CurrentState is IAmDowned) && downedHitOnly)
                        continue;

                    if (hitCharacter.CurrentState is IAmDowned && !allowDownedHit)
                        continue;

                    if (attacksMask.CollidesWith(hitMask))
                    {
                        if (requireAlphaMask == false || transformedAlpha.CollidesWith(hitMask))
                        {
                            // Hack to prevent pummel resets
                            if(this.boringMoveCounter >= 2 && this.boringMoveCounter > hitCharacter.boringMoveCounter && this.attackWasStartedFromPummelEscape)
                            {
                                // Only do pummel-reset prevention if short enough range that actually in escape range for players-
                                if (hitCharacter.CurrentState is IAmAttacking || hitCharacter.CurrentState is IAmGrabbing)
                                {
                                    // So! We have a boring move, we started this state from an idle escape, and the victim started an attack or a grab.
                                    // Move tip: do not hit!
                                    this.lastMoveHitButWasBoring = true;
                                    continue;
                                }
                            }
                            
                            // actorsHit counts the contact even when TryTakeImpact fails, for
                            // instance on a block. charactersHit counts only successful impacts,
                            // and viableOnly relies on that count.
                            actorsHit++;
                            hitByContinuousEffect.Add(hitCharacter);

                            // If held something, freeze it too (register hit on that object)
                            if (hitCharacter.HeldActor is Weapons.Weapon)
                            {
                                // Recording the victim's held weapon makes the skip at the top of
                                // the loop ignore it for the rest of this attack, so it is not
                                // struck separately.
                                hitByContinuousEffect.Add(hitCharacter.HeldActor);
                            }

                            if (hitCharacter.TryTakeImpact(updateContext, triggers, attacksMask, hitMask, this, (byte)damage, true))
                            {
                                // cool mess:
                                charactersHit++;
                            }
                        }
                    }
                }

                // Character attack weapon collision works slightly differently cause we need extra info when receiving damage and handling the animations
                if (hitActor is Weapons.Weapon weapon && attacksMask.CollidesWith(hitMask))
                {
                    // Any weapon whose Hit mask overlaps the attack is hit, with the alpha test
                    // when requireAlphaMask is set.
                    if (requireAlphaMask == false || transformedAlpha.CollidesWith(hitMask))
                    {
                        actorsHit++;
                        this.hitByContinuousEffect.Add(weapon);
                        weapon.TryTakeImpact(updateContext, this);
                    }
                }
            }

            if (actorsHit > 0)
            {
                // haveDoneDamage is set after any contact. The punch sound plays only when the
                // frame also carries the Punch trigger.
                haveDoneDamage = true;
                if (triggers.Contains(Symbols.Punch))
                {
                    updateContext.PlayCueWorld(CueName.PunchSound, this);
                }

                byte totalHitCharactersToReport = charactersHit;
                // Hitting any citizen zeros a player's combo and reports no characters at all. For
                // example, one enemy and one citizen give a combo of 0, while two enemies alone
                // add 2.
                if(citizensHit > 0)
                {
                    if (IsPlayer)
                    {
                        ((IXNOLIX.Engine.Controllers.PlayerController)controller).comboHitCounter = 0;
                    }
                    totalHitCharactersToReport = 0;
                }
                else if (IsPlayer)
                {
                    //comboHitCounter avoids registering as a player combo
                    ((IXNOLIX.Engine.Controllers.PlayerController)controller).comboHitCounter += totalHitCharactersToReport;
                }

                // The combo window reopens and landed combos are tracked only when at least one
                // character counts.
                if (totalHitCharactersToReport > 0)
                {
                    ResetComboCounterWindow(updateContext);

                    TrackCombosLanded(updateContext);
                }
            }

            // Without viableOnly any contact counts as success. With it, only successful impacts
            // on characters count.
            if(!viableOnly)
                return actorsHit > 0;
            else
                return charactersHit > 0;
        }

        #endregion
    }
}
