/*
 * Defines a zombie character with two modes, chosen by whether it has a controller. Placed zombies
 * take damage and, on death, go through downed, get-up and crouching states, then exit and are
 * destroyed. Arena zombies have no controller, are on the Hazard team and exit whenever hit. After
 * the entrance animation they shamble toward the closest living opponent and bite when close. A
 * boredom counter rises while they are far from a target or fail to move, and reaching the
 * threshold sends them to the exit state. Attack updates reset boredom, and a static move table
 * maps Punch and Kick to bite and vomit.
 */
using IXNOLIX.Engine;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Levels;
using Pixel3D;
using Pixel3D.Animations;
using System;
using System.Collections.Generic;

namespace IXNOLIX.Engine.Actors.Gangs
{
    // Zombies are defined in explicitly placed Things as well as Arenas.
    // They're pretty similar, but while in an Arena they act more like hazards, e.g.
    // They do not have Controllers.
    public class Zombie : Character, IDontSpeak
    {
        public override CharacterType Type { get { return CharacterType.Zombie; } }

        /// <summary>
        /// Arena zombies are recognised only by having no controller; CreateForArena clears it,
        /// while Create builds through the factory with a controller type.
        /// </summary>
        public bool IsArenaZombie { get { return controller == null; } }

        /// <summary>
        /// Arena zombies cannot climb, jump or run; no zombie can double jump.
        /// </summary>
        public override bool CanClimb { get { return !IsArenaZombie; } }
        public override bool CanJump { get { return !IsArenaZombie; } }
        public override bool CanRun { get { return !IsArenaZombie; } }
        public override bool CanDoubleJump { get { return false; } }

        /// <summary>
        /// Frame counter value when the downed state first began; -1 means unset, so re-entering
        /// the downed state keeps the original start and the later timers measure from it.
        /// </summary>
        private int zombieDeathStartedAt = -1;
        /// <summary>
        /// Starts at 255 so the first blocked step while wandering counts as long after the last
        /// turn and flips direction instead of exiting; it counts up to 255 each shambling update
        /// and resets to 0 on a turn.
        /// </summary>
        private byte framesSinceChangingDirection = byte.MaxValue;
        // If a zombie nearby doesn't move in this much time, it will execute an
        // anticlimactic exit.
        private const byte DieOfBoredomThreshold = 120;
        // The range at which a zombie will start attacking
        private const int AttackRange = 3;
        /// <summary>
        /// Saturating counter raised by Bored and cleared by NotBored; at DieOfBoredomThreshold
        /// (120) the zombie exits.
        /// </summary>
        private byte boredom;
        /// <summary>
        /// Frames left in chase mode: set to 60 whenever an opponent is in proximity range and
        /// counted down every shambling update, so chasing continues for up to 60 frames after
        /// proximity is lost.
        /// </summary>
        private byte zombieChaseTimer;

        /// <summary>
        /// Shared by all zombies; GetMoveTable returns it and SetupMoveTable fills it through the
        /// builder's out parameter.
        /// </summary>
        private static MoveTable moveTable;
        public Zombie(AnimationSet animationSet) : base(animationSet) { }
        public Zombie(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

        /// <summary>
        /// Builds an unnamed zombie through the character factory with the given controller type
        /// and team and the zombie definitions, then starts its entrance.
        /// </summary>
        public static Zombie Create(UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
        {
            Zombie zombieObject = CharacterFactory.Character<Zombie>(
                updateContext,
                position,
                NamingType.None,
                controllerType,
                team,
                updateContext.GameState.definitions.zombie
            );
            zombieObject.SetState<EntranceState>(updateContext);
            return zombieObject;
        }

        /// <summary>
        /// Builds a hazard zombie straight from the definitions with random facing, one stamina and
        /// no controller, so IsArenaZombie stays true for its whole life.
        /// </summary>
        public static Zombie CreateForArena(UpdateContext updateContext, Position position)
        {
            Zombie zombie = new Zombie(updateContext.Definitions.zombie);
            zombie.team = Team.Hazard;
            zombie.position = position;
            zombie.facingLeft = updateContext.random.NextBoolean();

            zombie.stamina = 1;
            // Clearing the controller is what every arena-specific branch tests.
            zombie.controller = null;
            zombie.SetState<EntranceState>(updateContext);
            return zombie;
        }

        public override MoveTable GetMoveTable()
        {
            return moveTable;
        }

        /// <summary>
        /// Adds the standard moves, then a grounded sequence of Bite on Punch and Vomit on Kick,
        /// and maps both buttons to Bite while grappling.
        /// </summary>
        private static MoveTable SetupMoveTable()
        {
            MoveTableBuilder<Zombie> builder = new MoveTableBuilder<Zombie>(out moveTable);
            MoveTableAddStandardMoves(builder);
            // Vomit and Bite, sequenced
            MoveSequencer<Zombie> sequencer = builder.CreateSequencer(MoveFlags.Grounded, byte.MaxValue);
            sequencer.Sequence<BiteState>(PlayerButton.Punch);
            sequencer.Sequence<VomitState>(PlayerButton.Kick);

            builder.Add<BiteState>(MoveFlags.GrappleBoth, PlayerButton.Punch);
            builder.Add<BiteState>(MoveFlags.GrappleBoth, PlayerButton.Kick);
            return moveTable;
        }

        public override bool TryTakeDamage(UpdateContext updateContext, bool hitHead, bool hitHeavy, short damage, int bumpX, Actor hitBy, List<string> triggers = null)
        {
            // Only vanilla zombies created by Things take damage;
            // arena zombies do a light exit each time they're hit.
            if (IsArenaZombie)
            {
                SetState<ExitState>(updateContext);
                // Runs after the state change, so the cue is read from the animation current at
                // that point.
                updateContext.PlayCueWorld(currentAnimation.animation.cue, this);
                // False reports that no damage was taken.
                return false;
            }
            return base.TryTakeDamage(updateContext, hitHead, hitHeavy, damage, bumpX, hitBy, triggers);
        }

        public override CharacterMoveRate GetMoveRate()
        {
            return SlowWithHeavyWeaponMoveRate;
        }

        void State_DefeatedCleanup_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
        }

        /// <summary>
        /// Replaces the base death handling: a dead zombie enters the downed state, which leads
        /// through get-up and crouching to the exit and destruction.
        /// </summary>
        protected override void AfterDeath(UpdateContext updateContext)
        {
            SetState<ZombieDeathDownedState>(updateContext);
            return;
        }

        public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
        {
            // If we're far enough into exiting, don't cast shadows.
            if ((CurrentState is ExitState) && currentAnimation.frame > 8) return;

            // Register facingLeft since we're using a pre-baked shadow
            shadowCasterList.AddShadowCaster(definitions.characterShadow.shadowLayers, definitions.characterShadow.cachedShadowBounds, animationSet.physicsStartX, animationSet.physicsEndX, GetRenderPosition(sp), CurrentFrame.shadowOffset, facingLeft);
        }

        /// <summary>
        /// The three death states reject outside input, hits and grabs, so the death sequence
        /// cannot be interrupted.
        /// </summary>
        class ZombieDeathDownedState : StateProvider.State, ICantRespondToOutsideInput, ICantBeHit, ICantBeGrabbed {}
        /// <summary>
        /// Clears any red flash and records the start frame only once.
        /// </summary>
        void State_ZombieDeathDowned_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            redFlashFrames = 0;
            if (zombieDeathStartedAt == -1)
            {
                zombieDeathStartedAt = updateContext.GameState.frameCounter;
            }
        }
        void State_ZombieDeathDowned_Update(UpdateContext updateContext)
        {
            // Moves on once the downed animation is done and 120 frames have passed since the
            // death began.
            if (currentAnimation.Done && updateContext.TimeElapsed(zombieDeathStartedAt, DieOfBoredomThreshold))
            {
                SetState<ZombieDeathGetUpState>(updateContext);
            }
        }

        class ZombieDeathGetUpState : StateProvider.State, ICantRespondToOutsideInput, ICantBeHit, ICantBeGrabbed {}
        void State_ZombieDeathGetUp_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.GetUp), updateContext);
        }
        void State_ZombieDeathGetUp_Update(UpdateContext updateContext)
        {
            // Uses the same start frame as the downed state, so if 120 frames had already passed
            // when getting up began, it moves on as soon as the get-up animation ends.
            if (currentAnimation.Done && updateContext.TimeElapsed(zombieDeathStartedAt, DieOfBoredomThreshold))
            {
                SetState<ZombieDeathCrouchingState>(updateContext);
            }

        }

        class ZombieDeathCrouchingState : StateProvider.State, ICantRespondToOutsideInput, ICantBeHit, ICantBeGrabbed {}
        void State_ZombieDeathCrouching_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // The crouch reuses the landing animation.
            SetAnimation(new TagSet(Symbols.Land), updateContext);
        }
        void State_ZombieDeathCrouching_Update(UpdateContext updateContext)
        {
            if (currentAnimation.Done)
            {
                // The exit state destroys the zombie when its own animation finishes.
                SetState<ExitState>(updateContext);
                updateContext.PlayCueWorld(currentAnimation.animation.cue, this);
            }
        }

        private void Bored()
        {
            // Saturates at 255 so repeated boredom cannot wrap back to zero.
            if (boredom < byte.MaxValue) boredom++;
        }
        private void NotBored()
        {
            boredom = 0;
        }

        /// <summary>
        /// Returns true after switching to exit so callers stop their update at once.
        /// </summary>
        private bool TryReplaceWithDieOfBoredom(UpdateContext updateContext)
        {
            if (boredom >= DieOfBoredomThreshold)
            {
                SetState<ExitState>(updateContext);
                return true;
            }
            return false;
        }

        class ShamblingState : StateProvider.State {}
        void State_Shambling_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.Shamble), updateContext);
        }
        /// <summary>
        /// Every update ticks the turn and chase timers and checks boredom; targeting and movement
        /// run only on even duty frames whose animation frame has no Walk trigger, while falling to
        /// the ground runs every update.
        /// </summary>
        void State_Shambling_Update(UpdateContext updateContext)
        {
            if (framesSinceChangingDirection < byte.MaxValue) framesSinceChangingDirection++;

            if (zombieChaseTimer > 0) zombieChaseTimer--;

            // Boredom is checked before targeting, so a zombie at 120 exits even with an opponent
            // beside it.
            if (TryReplaceWithDieOfBoredom(updateContext)) return;

            //If this zombie has no WALK frame in its current animation frame...
            if (CurrentFrame.triggers == null || ! CurrentFrame.triggers.Contains(Symbols.Walk))
            {
                //If happening on an even frame...
                if (updateContext.DutyCycle(2))
                {
                    //Try find a viable target to chase
                    Character closestOpponent = NavigationHelpers.GetClosestAliveOpponent(this, updateContext);

                    // No opponents were acceptable, or the arena has been won: despawn (light)
                    if (closestOpponent == null || (updateContext.GameState.currentLevelBehaviour.arenaState != null && updateContext.GameState.currentLevelBehaviour.arenaState.winningTeamIndex > -1))
                    {
                        SetState<ExitState>(updateContext);
                        return;
                    }

                    // We need this to check whether the zombie moved after locomotion
                    Position previousPosition = position;

                    // Getting close?
                    int dist = Position.DistanceSquared(closestOpponent.position, previousPosition);
                    // Compares squared distances: AttackRange 3 times 20 gives 60 units, a
                    // threshold of 3600; an opponent 50 away (2500) starts a chase, one 70 away
                    // (4900) adds boredom instead.
                    bool canProximityChase = dist < AttackRange*AttackRange*(20*20);

                    if (canProximityChase)
                    {
                        zombieChaseTimer = 60;
                    }
                    else
                    {
                        Bored();
                    }

                    // Chase mode holds while the timer is nonzero; otherwise the zombie wanders
                    // along its facing.
                    if (zombieChaseTimer != 0)
                    {
                        // If we can bite, do that instead of any chasing.
                        if (TryReplaceWithBite(updateContext, closestOpponent)) return;

                        int dx = closestOpponent.position.X - position.X;
                        int dz = closestOpponent.position.Z - position.Z;
                        int signDx = Math.Sign(dx);
                        int signDz = Math.Sign(dz);

                        // Zombies can only move on Z every so often, based on how many multiples of Dz go into Dx
                        if (dz != 0)
                        {
                            // Example: dx 12 and dz 4 give 3, so Z steps happen only on frames
                            // divisible by 3; when dz is larger than dx the quotient is 0 and Z
                            // steps happen every frame.
                            int timesDzGoesIntoDx = Math.Abs(dx) / Math.Abs(dz);
                            if (timesDzGoesIntoDx != 0 && updateContext.GameState.frameCounter % timesDzGoesIntoDx != 0)
                            {
                                signDz = 0;
                            }
                        }

                        MoveHorizontalWallSlide(updateContext, signDx, signDz);

                        // face the X axis motion
                        SetFacingFromMotion(signDx);
                        // if the zombie remained in place, try moving on the Z axis alone
                        if (position == previousPosition)
                        {
                            // With no Z step planned, the zombie steps toward the Y centre of the
                            // walkable bounds, compared against its Z, to get around the obstacle.
                            if (signDz == 0)
                            {
                                if (position.Z > updateContext.GameState.currentLevel.Walkable.Bounds.Center.Y) signDz = -1;
                                else signDz = 1;
                            }
                            MoveHorizontalWallSlide(updateContext, 0, signDz);
                        }

                        // We did our best
                        if (position == previousPosition) Bored();
                    }
                    else
                    {
                        // Wandering walks straight along the facing; a blocked step turns the
                        // zombie around, or makes it exit if it turned fewer than 30 updates ago,
                        // so a zombie boxed in on both sides leaves instead of turning back and
                        // forth.
                        MoveTryHorizontal(updateContext, DirectionX, 0);
                        if (position.X == previousPosition.X)
                        {
                            if (framesSinceChangingDirection < 30)
                            {
                                SetState<ExitState>(updateContext);
                                return;
                            }
                            facingLeft = ! facingLeft;
                            framesSinceChangingDirection = 0;
                        }
                    }
                }
            }
            // Runs every update, including non-duty frames and frames with a Walk trigger.
            MoveTryFallToGround(updateContext);
        }
        /// <summary>
        /// Walking and running reuse the shamble animation.
        /// </summary>
        protected void State_Walking_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.Shamble), updateContext);
        }
        protected void State_Running_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.Shamble), updateContext);
        }
        /// <summary>
        /// Placed zombies use the base idle; arena zombies use an idle, empty-handed animation.
        /// </summary>
        protected void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            if (! IsArenaZombie) base.State_Idle_BeginState(updateContext, previousState);
            else SetAnimation(new TagSet(Symbols.Idle, Symbols.HoldingNothing), updateContext);
        }
        /// <summary>
        /// Arena idle adds boredom every update, so an idle arena zombie exits within 120 updates
        /// unless a bite resets the counter.
        /// </summary>
        protected void State_Idle_Update(UpdateContext updateContext)
        {
            if (! IsArenaZombie)
            {
                base.State_Idle_Update(updateContext);
                return;
            }
            // If we're being driven by an arena, rely on boredom to make these good enough.
            Bored();
            if (TryReplaceWithDieOfBoredom(updateContext)) return;

            Character closestOpponent = NavigationHelpers.GetClosestAliveOpponent(this, updateContext);
            if (closestOpponent != null && TryReplaceWithBite(updateContext, closestOpponent))
            {
                return;
            }

            MoveTryFallToGround(updateContext);
        }

        /// <summary>
        /// The exit cannot be grabbed, hit or hurt, so nothing interrupts it before destruction.
        /// </summary>
        class ExitState : StateProvider.State, ICantBeGrabbed, ICantBeHit, ICantBeHurt {}
        void State_Entrance_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.Entrance), updateContext);
            // Only placed zombies play the entrance cue.
            if (! IsArenaZombie) updateContext.PlayCueWorld(currentAnimation.animation.cue, this);
        }
        void State_Entrance_Update(UpdateContext updateContext)
        {
            if (currentAnimation.Done)
            {
                // Arena zombies begin shambling; placed zombies hand off to the general state
                // selection.
                if (IsArenaZombie) SetState<ShamblingState>(updateContext);
                else ReplaceWithGeneralStateOrJump(updateContext);
                return;
            }
        }

        void State_Exit_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.Exit), updateContext);
        }
        void State_Exit_Update(UpdateContext updateContext)
        {
            if (currentAnimation.Done)
            {
                updateContext.Destroy(this);
                return;
            }
        }

        /// <summary>
        /// Bites only when the victim is at most 5 away vertically, under 3 away on X, in attack Z
        /// range, and neither downed nor being knocked down; dx 2 with dy 5 qualifies, dx 3 does
        /// not.
        /// </summary>
        private bool TryReplaceWithBite(UpdateContext updateContext, Actor victim)
        {
            int dx = Math.Abs(victim.position.X - position.X);
            int dy = Math.Abs(victim.position.Y - position.Y);

            if (dy <= 5 && dx < AttackRange && victim.IsInAttackZRangeOf(this))
            {
                if (victim.CurrentState is IAmDowned || victim.CurrentState is IAmBeingKnockedDown) return false;
                SetState<BiteState>(updateContext);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs the shared attack update, then holds boredom at zero; arena zombies return to
        /// shambling once the animation ends.
        /// </summary>
        private void State_Bite_Update(UpdateContext updateContext)
        {
            State_Attack_Update(updateContext);

            // This keeps zombies unbored while they attack.
            NotBored();

            if (IsArenaZombie && currentAnimation.Done) SetState<ShamblingState>(updateContext);
        }

        /// <summary>
        /// Same flow as the bite update, for the vomit attack.
        /// </summary>
        private void State_Vomit_Update(UpdateContext updateContext)
        {
            State_Attack_Update(updateContext);

            // This keeps zombies unbored while they attack.
            NotBored();

            if (IsArenaZombie && currentAnimation.Done) SetState<ShamblingState>(updateContext);
        }

        /// <summary>
        /// Bite and vomit differ only in their animation symbol; both deal base damage 5.
        /// </summary>
        class BiteState : AttackState
        {
            public override string Symbol { get { return Symbols.Bite; } }
            public override byte BaseDamage { get { return 5; } }
        }
        class VomitState : AttackState
        {
            public override string Symbol { get { return Symbols.Vomit; } }
            public override byte BaseDamage { get { return 5; } }
        }
    }
}
