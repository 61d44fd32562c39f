namespace IXNOLIX.Engine.Actors

{



    using System;

    using System.Linq;



    using Microsoft.Xna.Framework;

    using Microsoft.Xna.Framework.Graphics;

    using Pixel3D;

    using Pixel3D.Animations;


    using Pixel3D.Physics;


    using IXNOLIX.Engine.Controllers;

    using IXNOLIX.Engine.Unlocks;



    /// <summary>

    /// All human characters, playable characters are derived from this class.

    /// </summary>

    public abstract partial class Character : MortalHost, IHaveAName, Weapons.ICanHoldThings

    {

        /// <summary>
        /// Used as the divisor in UpdateRollingFrame: rotation256 is divided by this to get the
        /// rolling frame index, so rotation256 of 2100 gives frame 2. Adding exactly this value per
        /// update, as the forced-roll ballistic case does, moves the index on by one frame per
        /// update.
        /// </summary>
        public const int Rotation256PerFrame = 1020; // approximately 1.1*(180*256/40)  This works out to a 112.5 degree rotation per frame.

        public const int StandardMove = -1;



        /// <summary>
        /// The new modifier hides the inherited Type member, and abstract makes each concrete
        /// character report its own CharacterType. SetStatsForArena reads it to look up level caps.
        /// </summary>
        public new abstract CharacterType Type { get; }



        /// <summary>
        /// All 32 bits set, so a mask test against it matches every unlock flag.
        /// </summary>
        public const uint allUnlockFlags = 0xFFFFFFFFU;



        #region fields



        private const int drawTagOtherMain = 0;



        #region drawTagSelf



        private const int drawTagSelf = 0; // is self



        private const int drawTagHeldActor = 1;

        private const int drawTagFullNelsonHand = 3;

        private const int drawTagFood = 4;



        #endregion



        /// <summary>
        /// Set after the first hit damage applied on a wall or ground impact. Any later impact with
        /// positive pending damage is clamped to 1 point, so one throw cannot deal its full damage
        /// twice.
        /// </summary>
        private bool tookPhysicsDamage;

        /// <summary>
        /// Copied into a ThreeDVelocity at the start of DoPhysics and written back after each
        /// physics step. Because of this, the physics functions never touch the field directly.
        /// </summary>
        public PackedVelocity velocityX;

        public PackedVelocity velocityZ;

        /// <summary>
        /// Accumulated rolling angle in the same units as Rotation256PerFrame. It grows or shrinks
        /// by horizontal velocity each rolling update and may go negative, which UpdateRollingFrame
        /// wraps into a valid frame.
        /// </summary>
        protected int rotation256;



        private int electrocuteStarted;



        /// <summary>
        /// Together with the cooldown below it sets the upper bound: damageProtectionMaximum = 180
        /// + 60 * 45 = 2880, which fits in a ushort.
        /// </summary>
        public const ushort damageProtectionAfterFrames = 180;

        private const int damageProtectionCooldown = 45;

        private const ushort damageProtectionMaximum = damageProtectionAfterFrames + 60 * damageProtectionCooldown;

        protected bool groundPoundPunchCued;

        private int fullNelsonStarted;



        protected const byte DefaultMultiHitDelay = 8;



        #region status

        /// <summary>
        /// Set to the player's maxEnergy by SetStatsForArena. Stamina below is set the same way
        /// from maxStamina.
        /// </summary>
        public short energy;

        public short stamina;



        public bool isABoss;

        public bool asABossIHaveNotDamagedAnyPlayers;



        /// <summary>
        /// The character holding this one, or null. While it is non-null the landing states skip
        /// MoveTryFallToGround and treat being held as equal to touching the ground. KnockDown
        /// releases the hold unless the holder is in GrappledState.
        /// </summary>
        public Character grabbedBy;

        private ushort framesOutOfControl;

        private int bumpXPending;

        private const int MaxBumpXPerFrame = 2;



        public PackedVelocity slideX;



        private int grabbedStartedAt;



        private byte moveTaps;

        private byte escapeTaps;



        private int tiredOrWindedStartedAt;

        #endregion



        protected bool allDead;



        #region TakeDamage

        /// <summary>
        /// Queued details of the latest hit, read by the reaction states. pendingHitBehind picks
        /// the face-down or behind animations and the final FaceDown/FaceUp state; pendingHitDamage
        /// is applied when the body hits a wall or the ground.
        /// </summary>
        public bool pendingHitOnHead;

        public short pendingHitDamage;

        public bool pendingHitBehind;



        /// <summary>

        /// Who hit us. Throw this value away when this queued damage has been applied.

        /// </summary>

        public Actor lastHitBy;



        /// <summary>

        /// Who hurt us (could be indirect source such as a cannonball that bounced).

        /// </summary>

        public Character lastDamageSource;



        public byte impactTimer;

        #endregion



        public bool ragdoll;



        #region anything unrelated to run animation



        bool haveDoneDamage;



        /// <summary>

        /// When this flag set, move attacks can't continue or cancel into one another (including the first attack!)

        /// </summary>

        protected bool attackWasStartedFromPummelEscape;



        Character tauntingWith;



        #endregion



        #endregion



        #region metrics for story mode level complete evaluation and Ranking Fight Mode



        protected InputHistory inputHistory;



        public byte specialTimer;



        /// <summary>

        /// One bit per frame - what moves have I done this sequence.

        /// </summary>

        public ushort moveHistoryBuffer;



        public byte boringMoveCounter;



        public bool lastMoveHit = false; // Tracks if the last played move hit an opponent - used by PlayerController to determine if the combos have been landed successfully. Not reset on move dispatch.

        public bool lastMoveHitButWasBoring = false;

        public byte boringMoveTimer; // Counts down from 255 whenever player does attack_01 with no successful hit since the previous similar move. When not 0, player is penalised for repeating move.

        #endregion



        /// <summary>
        /// Each concrete character supplies its own table of moves.
        /// </summary>
        public abstract MoveTable GetMoveTable();



        #region SleepingGnome



        /// <summary>
        /// Two random draws in a fixed order, first the facing and then the face-up or face-down
        /// pose, give a resting character a random look. The matching Update does nothing, so the
        /// character stays in this pose until something else changes its state.
        /// </summary>
        private void State_SleepingGnome_BeginState(UpdateContext updateContext, StateProvider.State previousState)

        {

            this.facingLeft = updateContext.random.NextBoolean();

            this.SetAnimationSingleTag(updateContext.random.NextBoolean() ? Symbols.FaceUp : Symbols.FaceDown, updateContext);

        }



        private void State_SleepingGnome_Update(UpdateContext updateContext)

        {

        }

        #endregion



        /// <summary>
        /// Applies only to player-controlled characters. It rebuilds the controller's stats from
        /// the character type and the given level, resets XP and the backpack, and then fills
        /// stamina, energy and special power. The level is used directly as an index into the
        /// LevelToMax tables, so it must lie within their bounds.
        /// </summary>
        public void SetStatsForArena(Definitions definitions, byte level)

        {

            if (!this.IsPlayer) return;



            CharacterType ct = this.Type;

            var pc = (IXNOLIX.Engine.Controllers.PlayerController)this.controller;

            pc.attack = RPG.LevelCaps.Attack(ct, level);

            pc.weapon = RPG.LevelCaps.Weapon(ct, level);

            pc.throwing = RPG.LevelCaps.Throwing(ct, level);

            pc.agility = RPG.LevelCaps.Agility(ct, level);

            pc.defense = RPG.LevelCaps.Defense(ct, level);



            pc.strength = RPG.LevelCaps.Strength(ct, level);





            // The max values have to be written before the fill step at the end, which copies them
            // into the current pools.
            pc.maxStamina = RPG.LevelCaps.LevelToMaxPower[level];

            pc.maxEnergy = RPG.LevelCaps.LevelToMaxEnergy[level];

            pc.maxSpecialPower = RPG.LevelCaps.LevelToMaxSpecialPower[level];



            // XP is set to the amount for the level itself, so the character starts exactly at
            // that level with no progress toward the next one.
            pc.xp = RPG.GetXpForLevel(level);



            // empty backpack;

            pc.backpack = new Backpack();



            // Set power statuses to full.

            this.stamina = pc.maxStamina;

            this.energy = pc.maxEnergy;

            pc.specialPower = pc.maxSpecialPower;

        }



        /// <summary>
        /// Adds damage to this character's arena slot; outside arena levels it does nothing. The
        /// slot is the controller's playerIndex when a PlayerController drives the character,
        /// otherwise cpuPlayerIndex. An index of -1 means the character has no slot and nothing is
        /// recorded. The other Track methods below use the same lookup.
        /// </summary>
        public void TrackDamageDealt(UpdateContext updateContext, short damage)

        {

            if (!updateContext.GameState.currentLevelBehaviour.IsArena) return;

            var pc = this.controller as PlayerController;

            var playerIndex = pc == null ? this.cpuPlayerIndex : (sbyte)pc.playerIndex;

            if (playerIndex == -1) return;

            var arenaState = updateContext.GameState.currentLevelBehaviour.arenaState;

            arenaState.damageDealt[playerIndex] += damage;

        }



        /// <summary>
        /// Counts one per call into combosLanded, using the same arena and slot checks as
        /// TrackDamageDealt.
        /// </summary>
        private void TrackCombosLanded(UpdateContext updateContext)

        {

            // Called when attacker is about to apply next hit in combo. Entire combo counts for 1.



            if (!updateContext.GameState.currentLevelBehaviour.IsArena) return;

            var pc = this.controller as PlayerController;

            var playerIndex = pc == null ? this.cpuPlayerIndex : (sbyte)pc.playerIndex;

            if (playerIndex == -1) return;

            var arenaState = updateContext.GameState.currentLevelBehaviour.arenaState;

            arenaState.combosLanded[playerIndex] += 1;

        }



        /// <summary>
        /// Adds one to specialsLanded for this character's arena slot. Non-arena levels and slot -1
        /// are ignored.
        /// </summary>
        protected void TrackSpecialsLanded(UpdateContext updateContext)

        {

            if (!updateContext.GameState.currentLevelBehaviour.IsArena) return;

            var pc = this.controller as PlayerController;

            var playerIndex = pc == null ? this.cpuPlayerIndex : (sbyte)pc.playerIndex;

            if (playerIndex == -1) return;



            var arenaState = updateContext.GameState.currentLevelBehaviour.arenaState;

            arenaState.specialsLanded[playerIndex] += 1;

        }



        /// <summary>
        /// Called on the attacker, not the victim; KnockDown calls it when the attacker is a
        /// Character. It adds one to knockDowns for the attacker's slot.
        /// </summary>
        public void TrackKnockDowns(UpdateContext updateContext)

        {

            if (!updateContext.GameState.currentLevelBehaviour.IsArena) return;



            var pc = this.controller as PlayerController;

            var playerIndex = pc == null ? this.cpuPlayerIndex : (sbyte)pc.playerIndex;

            if (playerIndex == -1) return;



            var gs = updateContext.GameState.currentLevelBehaviour.arenaState;

            gs.knockDowns[playerIndex] += 1;

        }



        /// <summary>
        /// Adds one to blocks for this character's arena slot, with the same arena and slot -1
        /// guards.
        /// </summary>
        public void TrackBlocks(UpdateContext updateContext)

        {

            if (!updateContext.GameState.currentLevelBehaviour.IsArena) return;



            var pc = this.controller as PlayerController;

            var playerIndex = pc == null ? this.cpuPlayerIndex : (sbyte)pc.playerIndex;

            if (playerIndex == -1) return;



            var arenaState = updateContext.GameState.currentLevelBehaviour.arenaState;

            arenaState.blocks[playerIndex] += 1;

        }



        /// <summary>
        /// Adds damage to damageTaken for this character's slot. It is the receiving-side
        /// counterpart of TrackDamageDealt.
        /// </summary>
        public void TrackDamageTaken(UpdateContext updateContext, short damage)

        {

            if (!updateContext.GameState.currentLevelBehaviour.IsArena) return;



            var pc = this.controller as PlayerController;

            var playerIndex = pc == null ? this.cpuPlayerIndex : (sbyte)pc.playerIndex;

            if (playerIndex == -1) return;



            var arenaState = updateContext.GameState.currentLevelBehaviour.arenaState;

            arenaState.damageTaken[playerIndex] += damage;

        }



        /// <summary>

        /// Track willpower used in the arena.

        /// </summary>

        public void TrackWillpowerUsed(UpdateContext updateContext, byte willpower)

        {

            // The willpower byte is added into willpowerUsed for this character's slot.
            if (!updateContext.GameState.currentLevelBehaviour.IsArena) return;



            var pc = this.controller as PlayerController;

            var playerIndex = pc == null ? this.cpuPlayerIndex : (sbyte)pc.playerIndex;

            if (playerIndex == -1) return;



            var arenaState = updateContext.GameState.currentLevelBehaviour.arenaState;

            arenaState.willpowerUsed[playerIndex] += willpower;

        }



        /// <summary>
        /// Adds one to escapes for this character's arena slot. Non-arena levels and slot -1 are
        /// skipped.
        /// </summary>
        public void TrackEscapes(UpdateContext updateContext)

        {

            if (!updateContext.GameState.currentLevelBehaviour.IsArena) return;

        

            var pc = this.controller as PlayerController;

            var playerIndex = pc == null ? this.cpuPlayerIndex : (sbyte)pc.playerIndex;

            if (playerIndex == -1) return;



            var arenaState = updateContext.GameState.currentLevelBehaviour.arenaState;

            arenaState.escapes[playerIndex] += 1;

        }



        #region

        /// <summary>
        /// Entering idle resets the position part of all three velocities. A player that ran into
        /// idle with runToIdleSlideStop set gets one slide instead.
        /// </summary>
        protected void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)

        {

            SetAnimation(new TagSet(Symbols.Idle), updateContext);



            this.velocityX.PositionReset();

            this.velocityY.PositionReset();

            this.velocityZ.PositionReset();



            // IsPlayer is tested first, so the PlayerController conversion is only reached for
            // player characters. The flag is cleared right after the slide starts, so each
            // run-to-idle produces a single slide.
            if (this.IsPlayer && (this.controller as PlayerController).runToIdleSlideStop) 

            {

                this.StartSlideFrom(512);

                (this.controller as PlayerController).runToIdleSlideStop = false;

            }

        }

        #endregion



        #region StoryCrouching



        /// <summary>
        /// Pulls the character down to the ground while it shows the Land pose. The Update repeats
        /// the fall every frame, so a crouch that begins in the air still ends on the ground.
        /// </summary>
        private void State_StoryCrouching_BeginState(UpdateContext updateContext, StateProvider.State previousState)

        {

            this.MoveTryFallToGround(updateContext);

            this.SetAnimation(new TagSet(Symbols.Land), updateContext);

        }



        private void State_StoryCrouching_Update(UpdateContext updateContext)

        {

            this.MoveTryFallToGround(updateContext);

        }



        void State_StoryCrouching_EndState(UpdateContext updateContext, StateProvider.State previousState)

        {

        }

        #endregion



        /// <summary>
        /// Only a grounded character in PhysicsState is lifted. It is raised 10 units and marked
        /// airborne, so the next physics step makes it fall again.
        /// </summary>
        public virtual void BumpOnGroundShake(UpdateContext updateContext)

        {

            // Bump characters off the ground.

            if (this.OnGround && this.CurrentState is PhysicsState) // Try to not to bump characters that are laid out comically on the ground.

            {

                this.position.Y += 10;

                this.OnGround = false;

            }

        }



        /// <summary>

        /// When we're hit and flying, and hit a wall, go into wall state.

        /// </summary>

        protected bool OnHitWall(UpdateContext updateContext)

        {

            // Queued hit damage is paid on the first wall impact. If the body already took impact
            // damage earlier, the amount is cut to 1, and pendingHitDamage is zeroed so a second
            // wall contact deals nothing more.
            if (this.pendingHitDamage > 0)

            {

                if (this.tookPhysicsDamage) this.pendingHitDamage = 1;



                this.TakeDamage(updateContext, this.pendingHitDamage, this.lastHitBy, true);

                this.pendingHitDamage = 0;

                this.tookPhysicsDamage = true;

            }



            // Only a flying body reacts with a wall-hit state. Returning true tells DoPhysics that
            // the state has already changed.
            if (this.CurrentState is FlyingState)

            {

                // The parity of the current animation frame picks the reaction: even frames give
                // the face-first WallHitFaceState, odd frames the back-first WallHitState.
                if (this.currentAnimation.frame % 2 == 0)

                {

                    // Face me torwards the attacker.

                    if (this.lastHitBy.facingLeft)

                    {

                        // The two nested toggles end with facingLeft equal to the attacker's
                        // facingLeft.
                        if (!this.facingLeft)

                            this.facingLeft = !this.facingLeft;

                    }

                    else

                    {

                        if (this.facingLeft)

                            this.facingLeft = !this.facingLeft;

                    }



                    this.SetState<WallHitFaceState>(updateContext);

                }

                else

                {

                    // Face me away from the attacker.

                    if (this.lastHitBy.facingLeft)

                    {

                        // Here the toggles end with facingLeft opposite to the attacker's
                        // facingLeft.
                        if (this.facingLeft)

                            this.facingLeft = !this.facingLeft;

                    }

                    else

                    {

                        if (!this.facingLeft)

                            this.facingLeft = !this.facingLeft;

                    }



                    this.SetState<WallHitState>(updateContext);

                }



                return true;

            }



            return false;

        }



        /// <summary>
        /// Acts only when the current state's exact runtime type is the base State class; a
        /// subclass does not match. In that case the state is chosen from the current physics.
        /// </summary>
        public void PhysicsUpdate(UpdateContext updateContext)

        {

            if (this.CurrentState.GetType() == typeof(State))

            {

                // Character ain't updated the state. Double check for some physics :-)



                this.SetStateFromPhysics(updateContext);

            }

        }



        #region PhysicsState

        private void State_Physics_Update(UpdateContext updateContext)

        {

            // When DoPhysics returns true it has already switched state, so choosing a state from
            // physics again here would override that choice.
            if (this.DoPhysics(updateContext, false))

                return;



            this.SetStateFromPhysics(updateContext);

        }

        #endregion



        #region StoryBallistic



        /// <summary>
        /// Uses the gravity values stored on the story state. The handler never calls
        /// SetStateFromPhysics, so the character stays in this state until DoPhysics or outside
        /// code changes it.
        /// </summary>
        private void State_StoryBallistic_Update(UpdateContext updateContext)

        {

            this.TryHitAsRagDoll(updateContext);



            StoryBallisticState storyBallisticState = (StoryBallisticState)this.CurrentState;



            if (this.DoPhysics(updateContext, false, storyBallisticState.GravityUp, storyBallisticState.GravityDown))

                return;



            this.UpdateRollingFrame(this.velocityX.Velocity256);

        }

        #endregion



        #region BallisticState



        /// <summary>
        /// The ragdoll started here is ended in State_Ballistic_EndState, so every path out of the
        /// ballistic state closes it.
        /// </summary>
        private void State_Ballistic_BeginState(UpdateContext updateContext, StateProvider.State previousState)

        {

            this.StartRagDoll();

        }



        private void State_Ballistic_Update(UpdateContext updateContext)

        {

            BallisticState bs = (BallisticState)this.CurrentState;



            // Only a body that was thrown or knocked, not one that started the motion itself, is
            // checked for ragdoll hits.
            if (!bs.SelfInitiated)

                this.TryHitAsRagDoll(updateContext);



            if (this.DoPhysics(updateContext, false, bs.GravityUp, bs.GravityDown))

                return;



            // With ForceRoll the rotation advances by a fixed Rotation256PerFrame, so the rolling
            // animation steps about one frame per update whatever the actual speed.
            this.UpdateRollingFrame(!bs.ForceRoll ? this.velocityX.Velocity256 : Rotation256PerFrame);



            this.SetStateFromPhysics(updateContext);

        }



        void State_Ballistic_EndState(UpdateContext updateContext, StateProvider.State nextState)

        {

            this.EndRagDoll();



            this.ResetAttackState();

        }



        /// <summary>
        /// Reuses the ballistic entry, which starts the ragdoll, and then forces the Rolling
        /// animation for a cannonball victim.
        /// </summary>
        private void State_BallisticCannonballVictim_BeginState(UpdateContext updateContext, StateProvider.State previousState)

        {

            this.State_Ballistic_BeginState(updateContext, previousState);

            this.SetAnimation(new TagSet(Symbols.Rolling), updateContext);

        }

        #endregion



        /// <summary>
        /// Flying starts a ragdoll with the Rolling animation. The matching end handler resets the
        /// attack state and ends the ragdoll.
        /// </summary>
        private void State_Flying_BeginState(UpdateContext updateContext, StateProvider.State previousState)

        {

            this.StartRagDoll();

            this.SetAnimation(new TagSet(Symbols.Rolling), updateContext);

        }



        protected void State_Flying_Update(UpdateContext updateContext)

        {

            this.FlyingTick(updateContext);

        }



        private void State_Flying_EndState(UpdateContext updateContext, StateProvider.State nextState)

        {

            this.ResetAttackState();

            this.EndRagDoll();

        }



        /// <summary>
        /// DoPhysics is called with lockVertical set to true.
        /// </summary>
        protected void FlyingTick(UpdateContext updateContext, int gravity256Up = -51, int gravity256Down = -51)

        {

            this.TryHitAsRagDoll(updateContext);



            if (this.DoPhysics(updateContext, true))

                return;



            // When the horizontal speed falls below 200 in either direction, flight becomes
            // ballistic; for example, Velocity256 of -150 switches. SetStateFromPhysics then runs
            // and may replace that choice with landing or rolling if the body is on the ground.
            if (Math.Abs(this.velocityX.Velocity256) < 200)

                this.SetState<BallisticState>(updateContext);



            this.SetStateFromPhysics(updateContext);

        }



        #region Rolling



        /// <summary>
        /// UpdateRollingFrame(0) sets the frame from the existing rotation256 without adding any
        /// rotation, so rolling continues from the current angle.
        /// </summary>
        private void State_Rolling_BeginState(UpdateContext updateContext, StateProvider.State previousState)

        {

            this.SetAnimation(new TagSet(Symbols.Rolling), updateContext);

            this.UpdateRollingFrame(0);

        }



        private void State_Rolling_Update(UpdateContext updateContext)

        {

            if (this.DoPhysics(updateContext, false))

                return;



            this.UpdateRollingFrame(this.velocityX.Velocity256);

            this.SetStateFromPhysics(updateContext);

        }



        #endregion



        /// <summary>
        /// Adds the given amount to rotation256 and maps the total to a frame of the current
        /// animation. Resetting tick to 1 each call keeps the frame index driven by the rotation
        /// computed here.
        /// </summary>
        public void UpdateRollingFrame(int velocityX256ToAdd)

        {

            int rotation256PerFrame = Rotation256PerFrame;

            this.rotation256 += velocityX256ToAdd;



            this.currentAnimation.tick = 1;

            int frame = this.rotation256 / rotation256PerFrame;

            int count = this.currentAnimation.animation.FrameCount;

            // The double modulo wraps negative indices. C# division truncates toward zero, so
            // rotation256 of -1100 gives frame -1, and with 8 frames ((-1 % 8) + 8) % 8 = 7, the
            // last frame.
            this.currentAnimation.frame = ((frame % count) + count) % count;

        }



        /// <summary>
        /// Runs one physics step and returns true when it has already changed state, in which case
        /// the caller must stop its update. The vertical step runs first, and its ground result is
        /// fed into the horizontal step.
        /// </summary>
        public bool DoPhysics(UpdateContext updateContext, bool lockVertical, int gravityUp256 = -51, int gravityDown256 = -51)

        {

            CharacterPhysicsInfo characterPhysicsInfo = new CharacterPhysicsInfo(animationSet, this);

            // PackedVelocity values are copied into one ThreeDVelocity for the Motion calls and
            // copied back after each step. Without the write-back, any change made by the step
            // would be lost.
            ThreeDVelocity velocity = new ThreeDVelocity() { X = this.velocityX, Y = this.velocityY, Z = this.velocityZ };



            bool onGround = this.OnGround;

            MotionResult motionResult = Motion.PhysicsStepVertical(ref characterPhysicsInfo, ref this.position, ref velocity, ref onGround, 153, gravityUp256, gravityDown256, lockVertical, updateContext.physics, updateContext.GameState.currentLevel.isAPitLevel);

            this.OnGround = onGround;

            this.velocityX = velocity.X;

            this.velocityY = velocity.Y;

            this.velocityZ = velocity.Z;



            // A ceiling hit falls through to the horizontal step with no special handling.
            if (motionResult == MotionResult.HitCeiling)

            {

                // Ignore.

            }

            else if (motionResult == MotionResult.HitGround)

            {

                // Only a ballistic body that cannot bounce stops here. It comes to rest, then
                // either bounces as a victim or lands on its feet if it started the motion itself.
                // A bounce-capable ballistic body, or any other state, carries on to the
                // horizontal step.
                if (this.CurrentState is BallisticState && !(this.CurrentState as BallisticState).CanBounce)

                {

                    this.velocityX = this.velocityY = this.velocityZ = Pixel3D.PackedVelocity.Zero;



                    var bs = (this.CurrentState as BallisticState) ;

                    if (!bs.SelfInitiated)

                    {



                        // Queued damage is applied on landing only when the last hitter was a
                        // Character and some damage is pending. Positive damage is cut to 1 if
                        // impact damage was already taken.
                        if (this.lastHitBy is Actors.Character && this.pendingHitDamage != 0)

                        {

                            if (this.tookPhysicsDamage && this.pendingHitDamage > 0) this.pendingHitDamage = 1;



                            this.TakeDamage(updateContext, this.pendingHitDamage, this.lastHitBy, true);

                            this.tookPhysicsDamage = true;



                        }



                        this.SetState<BounceState>(updateContext);

                    }

                    else

                    {

                        // Set back to standard - as a standard movement - maybe my ground moved?

                        this.OnGround = true;

                        // OnGround is set before the switch, so the landing state starts grounded.
                        this.SetState<Ambulator.LandingState>(updateContext);

                    }



                    return true;

                }

            }

            else if (motionResult == MotionResult.HitBottomOfPit)

            {

                // We've entered what we earlier determined to be a pit, and with the 3D plane padding we'll fall a bit past the missing floor.

                return false;

            }



            // The horizontal step uses the onGround value produced by the vertical step above.
            MotionResult motionResult2 = Motion.PhysicsStepHorizontal(ref characterPhysicsInfo, ref this.position, ref velocity, onGround, 153, 100, updateContext.physics);

            this.velocityX = velocity.X;

            this.velocityY = velocity.Y;

            this.velocityZ = velocity.Z;



            // During movement we may hit something.



            if (motionResult2 == MotionResult.HitWall)

            {

                // A flying body turns into a wall-hit state, and DoPhysics returns at once.
                if (this.OnHitWall(updateContext))

                    return true;



                if (this.CurrentState is FlyingState)

                    this.SetState<BallisticState>(updateContext);

            }



            return false;

        }



        /// <summary>
        /// On the ground, zero horizontal velocity gives LandingState and any other value gives
        /// RollingState. In the air, the state becomes ballistic unless it is already flying or
        /// ballistic, so an active flight is not cut short.
        /// </summary>
        public void SetStateFromPhysics(UpdateContext updateContext)

        {

            if (this.OnGround)

            {

                if (this.velocityX.Velocity256 == 0)

                    this.SetState<Ambulator.LandingState>(updateContext);

                else

                    this.SetState<RollingState>(updateContext);

            }

            else if (!(this.CurrentState is FlyingState) && !(this.CurrentState is BallisticState))

                this.SetState<BallisticState>(updateContext);

        }



        #region KnockDown



        /// <summary>
        /// Anything held is dropped at the start of a knock-down. The FaceUp or FaceDown tag chosen
        /// from pendingHitBehind is used again by the fall and land animations.
        /// </summary>
        protected void State_KnockDown_BeginState(UpdateContext updateContext, StateProvider.State previousState)

        {

            this.DropEverything(updateContext);



            TagSet ts = new TagSet(

                Symbols.KnockDown,

                this.pendingHitBehind ? Symbols.FaceDown : Symbols.FaceUp

                );



            this.ResetAnimation(ts, updateContext);

        }



        protected void State_KnockDown_Update(UpdateContext updateContext)

        {

            // We can be hit while on the ground!

            if (!this.currentAnimation.Done)

                this.TryHitAsRagDoll(updateContext);



            // DoneOnce lets the next state start as soon as the animation has played through once.
            if (this.currentAnimation.DoneOnce)

                this.SetState<KnockDownFallState>(updateContext);

        }



        private void State_KnockDownFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)

        {

            // Vertical velocity is reset so the fall starts from rest.
            this.SetAnimation(new TagSet(Symbols.KnockDownFall, this.pendingHitBehind ? Symbols.FaceDown : Symbols.FaceUp), updateContext);

            this.velocityY.Reset();

            this.didUserJump = true;

        }



        private void State_KnockDownFall_Update(UpdateContext updateContext)

        {

            if (!this.currentAnimation.Done)

                this.TryHitAsRagDoll(updateContext);



            if (this.MoveTryFallToGround(updateContext))

                this.SetState<KnockDownLandState>(updateContext);

        }



        private void State_KnockDownLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)

        {

            if (!this.currentAnimation.Done)

                this.TryHitAsRagDoll(updateContext);



            var ts = new TagSet(

                Symbols.KnockDownLand,

                this.pendingHitBehind ? Symbols.FaceDown : Symbols.FaceUp

                );



            this.ResetAnimation(ts, updateContext);

        }



        private void State_KnockDownLand_Update(UpdateContext updateContext)

        {

            if (this.grabbedBy == null)

                this.MoveTryFallToGround(updateContext);



            // The final pose matches the tag chosen at the start: hit from behind ends FaceDown,
            // otherwise FaceUp.
            if ((this.OnGround || this.grabbedBy != null) && this.currentAnimation.DoneOnce)

                if (this.pendingHitBehind)

                    this.SetState<FaceDownState>(updateContext);

                else

                    this.SetState<FaceUpState>(updateContext);

        }



        private void State_KnockDownLand_EndState(UpdateContext updateContext, StateProvider.State nextState)

        {

            this.ResetAttackState();

            this.EndRagDoll();

        }



        /// <summary>
        /// Starts a knock-down from a hit by attacker, which may be null. A hit from behind turns
        /// the victim to face the attacker's direction, unless the attacker's state is a secondary
        /// attack that reverses after completing.
        /// </summary>
        public void KnockDown(UpdateContext updateContext, Actor attacker)

        {

            if (this.pendingHitBehind && attacker != null)

            {

                var secondaryAttack = attacker.CurrentState as IAmASecondaryAttack;

                if (secondaryAttack == null || !secondaryAttack.ReverseAfterCompleting)

                    this.facingLeft = attacker.facingLeft;

            }



            // Is the attacker still grabbing?

            if (this.grabbedBy != null &&

                !(this.grabbedBy.CurrentState is GrappledState))

                this.grabbedBy.ReleaseHoldOn(updateContext, this);



            Character c = attacker as Character;

            if (c != null)

                c.TrackKnockDowns(updateContext); // Just in case its an ActorDamageDirect.



            // The state change comes last, so the facing, the released hold and the statistics are
            // already settled when it begins.
            this.SetState<StandardKnockDownState>(updateContext);

        }

        #endregion



        /// <summary>
        /// Facing is flipped here and flipped back in State_TrippedLand_Update before FaceUp, so
        /// the trip does not change the final facing.
        /// </summary>
        private void State_Tripped_BeginState(UpdateContext updateContext, StateProvider.State previousState)

        {

            this.facingLeft = !this.facingLeft;

            TagSet ts = new TagSet(Symbols.Tripped);

            this.ResetAnimation(ts, updateContext);

        }



        protected void State_Tripped_Update(UpdateContext updateContext)

        {

            if (!this.currentAnimation.Done)

                this.TryHitAsRagDoll(updateContext);



            if (this.currentAnimation.Done)

                this.SetState<TrippedFallState>(updateContext);

        }



        private void State_TrippedFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)

        {

            this.SetAnimation(new TagSet(Symbols.TrippedFall), updateContext);

            this.velocityY.Reset();

            this.didUserJump = true;

        }



        private void State_TrippedFall_Update(UpdateContext updateContext)

        {

            if (!this.currentAnimation.Done)

                this.TryHitAsRagDoll(updateContext);



            // The ground check comes before this update's fall, so the switch to landing is
            // decided from where the previous fall left the body.
            if (this.OnGround)

                this.SetState<TrippedLandState>(updateContext);

            this.MoveTryFallToGround(updateContext);

        }



        private void State_TrippedLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)

        {

            this.ResetAnimation(new TagSet(Symbols.TrippedLand), updateContext);

        }



        private void State_TrippedLand_Update(UpdateContext updateContext)

        {

            // Unlike the other land states, this one checks for ragdoll hits every update, even
            // after the animation is done.
            this.TryHitAsRagDoll(updateContext);



            if (this.grabbedBy == null)

                this.MoveTryFallToGround(updateContext);



            if ((this.OnGround || this.grabbedBy != null) && this.currentAnimation.Done)

            {

                this.facingLeft = !this.facingLeft;

                this.SetState<FaceUpState>(updateContext);

            }

        }



        /// <summary>
        /// The clothesline chain runs Clotheslined, then ClotheslinedFall, then ClotheslinedLand,
        /// and always ends in FaceDownState.
        /// </summary>
        private void State_Clotheslined_BeginState(UpdateContext updateContext, StateProvider.State previousState)

        {

            TagSet ts = new TagSet(Symbols.Clotheslined);

            this.ResetAnimation(ts, updateContext);

        }



        private void State_Clotheslined_Update(UpdateContext updateContext)

        {

            if (!this.currentAnimation.Done)

                this.TryHitAsRagDoll(updateContext);



            if (this.currentAnimation.Done)

                this.SetState<ClotheslinedFallState>(updateContext);

        }



        private void State_ClotheslinedFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)

        {

            this.velocityY.Reset();

            this.didUserJump = true;

            TagSet ts = new TagSet(Symbols.ClotheslinedFall);

            this.ResetAnimation(ts, updateContext);

        }



        private void State_ClotheslinedFall_Update(UpdateContext updateContext)

        {

            if (!this.currentAnimation.Done)

                this.TryHitAsRagDoll(updateContext);



            if (this.OnGround)

                this.SetState<ClotheslinedLandState>(updateContext);

            this.MoveTryFallToGround(updateContext);

        }



        private void State_ClotheslinedLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)

        {

            // Vertical velocity is reset again on landing, so the land animation starts from rest.
            if (!this.currentAnimation.Done)

                this.TryHitAsRagDoll(updateContext);



            this.SetAnimation(new TagSet(Symbols.ClotheslinedLand), updateContext);

            this.velocityY.Reset();

            this.didUserJump = true;

        }



        private void State_ClotheslinedLand_Update(UpdateContext updateContext)

        {

            if (this.grabbedBy == null)

                this.MoveTryFallToGround(updateContext);



            if ((this.OnGround || this.grabbedBy != null) && this.currentAnimation.Done)

                this.SetState<FaceDownState>(updateContext);

        }



        /// <summary>
        /// Starts the BackFlip animation at frame 2, skipping its first two frames, for a flip that
        /// begins from a toss.
        /// </summary>
        private void State_BackFlipToss_BeginState(UpdateContext updateContext, StateProvider.State previousState)

        {

            this.didUserJump = false;



            this.ResetAnimation(new TagSet(Symbols.BackFlip), updateContext);

            this.currentAnimation.frame = 2;

        }



        private void State_BackFlipToss_Update(UpdateContext updateContext)

        {

            if (!this.currentAnimation.Done)

                this.TryHitAsRagDoll(updateContext);



            if (this.currentAnimation.Done)

            {

                if (!this.OnGround)

                    this.SetState<BackFlipFallState>(updateContext);

                else

                    this.SetState<BounceState>(updateContext);

            }

        }



        /// <summary>
        /// On updates where DutyCycle(2) holds, tick is lowered by one. The tick &gt; 1 guard keeps
        /// it from going below 1. Control then passes to the normal back-flip logic with the
        /// time-flux fall state.
        /// </summary>
        private void State_TimeFluxBackFlip_Update(UpdateContext updateContext)

        {

            if (this.currentAnimation.tick > 1 && updateContext.DutyCycle(2))

                this.currentAnimation.tick--;



            this.BackFlipTick<TimeFluxBackFlipFallState>(updateContext);

        }



        private void State_BackFlip_BeginState(UpdateContext updateContext, StateProvider.State previousState)

        {

            this.didUserJump = false;

            this.ResetAnimation(new TagSet(Symbols.BackFlip), updateContext);

        }



        private void State_BackFlip_Update(UpdateContext updateContext)

        {

            this.BackFlipTick<BackFlipFallState>(updateContext);

        }



        /// <summary>
        /// Shared back-flip step; T is the airborne state to enter when the animation finishes.
        /// </summary>
        private void BackFlipTick<T>(UpdateContext updateContext)

            where T: State, new()

        {

            if (!this.currentAnimation.Done)

                this.TryHitAsRagDoll(updateContext);



            // While velocityY is positive the body keeps moving through MoveTryFallToGround. Once
            // it is zero or lower it is reset, so the flip holds its height instead of falling
            // until the next state.
            if (this.velocityY.Velocity256 <= 0)

                this.velocityY.Reset();

            else

                this.MoveTryFallToGround(updateContext);



            if (this.currentAnimation.Done)

            {

                // Finishing in the air passes to the fall state T; finishing on the ground goes
                // straight to a bounce.
                if (!this.OnGround)

                    this.SetState<T>(updateContext);

                else

                    this.SetState<BounceState>(updateContext);

            }

        }



        private void State_TimeFluxBackFlipFall_Update(UpdateContext updateContext)

        {

            if (this.currentAnimation.tick > 1 && updateContext.DutyCycle(2))

                this.currentAnimation.tick--;



            this.State_BackFlipFall_Update(updateContext);

        }



        private void State_BackFlipFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)

        {

            this.ResetAnimation(new TagSet(Symbols.BackFlipFall), updateContext);

        }



        private void State_BackFlipFall_Update(UpdateContext updateContext)

        {

            if (!this.currentAnimation.Done)

                this.TryHitAsRagDoll(updateContext);



            // The frame > 0 guard means a landing can only count from the second frame on. When it
            // does, the bounce is made to end face up.
            if (this.currentAnimation.frame > 0 && this.MoveTryFallToGround(updateContext))

            {

                // Get off!

                this.bounceFaceUp = true;

                this.SetState<BounceState>(updateContext);

            }

        }



        private void State_BackFlipLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)

        {

            TagSet ts = new TagSet(Symbols.BackFlipLand);

            this.ResetAnimation(ts, updateContext);



        }



        private void State_BackFlipLand_Update(UpdateContext updateContext)

        {

            if (this.grabbedBy == null)

                this.MoveTryFallToGround(updateContext);



            // The same frame > 0 guard delays the switch to FaceDownState by at least one frame.
            if (this.currentAnimation.frame > 0 && (this.OnGround || this.grabbedBy != null))

                this.SetState<FaceDownState>(updateContext);

        }



        private void State_Twist_BeginState(UpdateContext updateContext, StateProvider.State previousState)

        {

            this.ResetAnimation(new TagSet(Symbols.Twist), updateContext);

            // Set on entry so that the bounce at the end of TwistFall ends face up.
            this.bounceFaceUp = true;

        }



        private void State_Twist_Update(UpdateContext updateContext)

        {

            if (!this.currentAnimation.Done)

                this.TryHitAsRagDoll(updateContext);



            if (this.currentAnimation.Done)

                this.SetState<TwistFallState>(updateContext);

        }



        private void State_TwistFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)

        {

            this.SetAnimation(new TagSet(Symbols.TwistFall), updateContext);

        }



        private void State_TwistFall_Update(UpdateContext updateContext)

        {

            if (!this.currentAnimation.Done)

                this.TryHitAsRagDoll(updateContext);



            this.MoveTryFallToGround(updateContext);



            if (this.OnGround)

                this.SetState<BounceState>(updateContext);

        }



        /// <summary>
        /// The facing flip here is not undone later; the spin always ends in FaceDownState.
        /// </summary>
        private void State_SpinningFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)

        {

            this.facingLeft = !this.facingLeft;

            TagSet ts = new TagSet(Symbols.SpinningFall);

            this.ResetAnimation(ts, updateContext);

        }



        private void State_SpinningFall_Update(UpdateContext updateContext)

        {

            if (!this.currentAnimation.Done)

                this.TryHitAsRagDoll(updateContext);



            if (this.grabbedBy == null)

                this.MoveTryFallToGround(updateContext);



            if ((this.OnGround || this.grabbedBy != null) && this.currentAnimation.Done)

                this.SetState<FaceDownState>(updateContext);

        }



        private void State_BlownBack_BeginState(UpdateContext updateContext, StateProvider.State previousState)

        {

            this.facingLeft = !this.facingLeft;

            // A hit from behind picks the Behind variants of both the blown-back and the landing
            // animations.
            TagSet ts = new TagSet(this.pendingHitBehind ? Symbols.BlownBackBehind : Symbols.BlownBack);

            this.ResetAnimation(ts, updateContext);

        }



        protected void State_BlownBack_Update(UpdateContext updateContext)

        {

            if (!this.currentAnimation.Done)

                this.TryHitAsRagDoll(updateContext);



            // Falling only starts once the blow-back animation is done, so the character stays in
            // place for the whole animation.
            if (this.currentAnimation.Done)

                if (this.MoveTryFallToGround(updateContext))

                    this.SetState<BlownBackLandState>(updateContext);

        }



        private void State_BlownBackLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)

        {

            TagSet ts = new TagSet(this.pendingHitBehind ? Symbols.BlownBackBehindLand : Symbols.BlownBackLand);

            this.ResetAnimation(ts, updateContext);

        }



        private void State_BlownBackLand_Update(UpdateContext updateContext)

        {

            if (!this.currentAnimation.Done)

                this.TryHitAsRagDoll(updateContext);



            if (this.grabbedBy == null)

                this.MoveTryFallToGround(updateContext);



            if ((this.OnGround || this.grabbedBy != null) && this.currentAnimation.Done)

            {

                // A frontal hit ends face down with facing flipped; a hit from behind ends face up
                // with facing unchanged.
                if (!this.pendingHitBehind)

                {

                    this.facingLeft = !this.facingLeft;

                    this.SetState<FaceDownState>(updateContext);

                }

                else

                    this.SetState<FaceUpState>(updateContext);



            }

        }



        protected void State_WallHitFace_BeginState(UpdateContext updateContext, StateProvider.State previousState)

        {

            this.ResetAnimation(new TagSet(Symbols.WallHitFace), updateContext);



            // Be sure to snap us to the ground.  Needed for 2D/3D bouncing.

            CharacterPhysicsInfo characterPhysicsInfo = new CharacterPhysicsInfo(animationSet, this);

            // The requested vertical move is -position.Y, so the target is height 0; for example,
            // at Y 14 it asks to move down 14.
            CharacterPhysics.TryMoveVertical(ref characterPhysicsInfo, updateContext.physics, -this.position.Y, ref this.position);

        }



        private void State_WallHitFaceFall_BeginState(UpdateContext updateContext, StateProvider.State previousState)

        {

            // The fall starts from zero vertical velocity, as the other fall states do.
            this.SetAnimation(new TagSet(Symbols.WallHitFaceFall), updateContext);

            this.velocityY.Reset();

            this.didUserJump = true;

        }



        private void State_WallHitFaceLand_BeginState(UpdateContext updateContext, StateProvider.State previousState)

        {

            // Only restarts the WallHitFaceLand animation.
            this.ResetAnimation(new TagSet(Symbols.WallHitFaceLand), updateContext);

        }



        protected void State_WallHit_BeginState(UpdateContext updateContext, StateProvider.State previousState)

        {

            // Mirrors State_WallHitFace_BeginState with the back-first animation, including the
            // same snap toward height 0.
            this.ResetAnimation(new TagSet(Symbols.WallHitBack), updateContext);



            // Be sure to snap us to the ground.  Needed for 2D/3D bouncing.

            CharacterPhysicsInfo characterPhysicsInfo = new CharacterPhysicsInfo(animationSet, this);

            CharacterPhysics.TryMoveVertical(ref characterPhysicsInfo, updateContext.physics, -this.position.Y, ref this.position);

        }

    }

}
