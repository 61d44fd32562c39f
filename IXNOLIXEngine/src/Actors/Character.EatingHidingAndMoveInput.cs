#region Using Directives

using System;
using System.Collections.Generic;
using Common;
using fwd.rollback;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.LevelBehaviours;
using IXNOLIX.Engine.Story;

#endregion



namespace IXNOLIX.Engine.Actors
{
    public abstract partial class Character : MortalHost, IHaveAName, ICanHoldThings
    {
        void State_BeforeEat_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            TagSet frameTags = new TagSet(Symbols.Takeout);
            this.SetAnimation(frameTags, updateContext);
        }

        void State_BeforeEat_Update(UpdateContext updateContext)
        {
            if (this.currentAnimation.Done)
            {
                this.SetState<EatState>(updateContext, false);
            }
        }

        void State_FakeEat_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            TagSet frameTags = new TagSet(Symbols.Eat);
            this.SetAnimation(frameTags, updateContext);
        }

        void State_FakeEat_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
        }

        void State_FakeEat_Update(UpdateContext updateContext)
        { 
        }

        void State_Eat_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // The cast throws if the controller is not a PlayerController.
            var pc = (PlayerController)this.controller;
            InventoryItem invItem = pc.GetSelectedInventoryItem(updateContext);
            // Weapon items skip the eat animation; they are consumed at once and the state is left
            // straight away.
            if (invItem.storedWeapon != null)
            {
                pc.ConsumeCurrentInventoryItem(updateContext, this);
                
                // In a shop, shopping is cancelled with the nearest shopkeeper instead of
                // returning to a general state.
                var shopBehaviour = updateContext.GameState.currentLevelBehaviour as ShopBehaviour;
                if (shopBehaviour != null)
                    shopBehaviour.CancelShopping(updateContext, this, shopBehaviour.GetClosestShopKeeper(updateContext));
                else 
                    ReplaceWithGeneralStateOrJump(updateContext);
            }
            else if (invItem.effectTag == null)
                this.SetAnimationSingleTag(Symbols.Eat, updateContext);
            else
                this.SetAnimation(new TagSet(Symbols.Eat, invItem.effectTag), updateContext);
        }

        void State_Eat_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            // Other items are consumed on the Eat trigger frame, not when the state begins.
            if (triggers.Contains(Symbols.Eat))
            {
                var pc = (PlayerController) this.controller;
                pc.ConsumeCurrentInventoryItem(updateContext, this);
            }

            if (triggers.Contains(Symbols.ThrowRelease))
            {
                // get spicy info
                OutgoingAttachment spicyBurp = currentAnimation.CurrentFrame.outgoingAttachments[Symbols.Spicy];
                // The attachment offset is mirrored when facing left.
                Position spicyBurpOffset = spicyBurp.position.MaybeFlipX(this.facingLeft);
                var spicyBurpProj = SpicyBurp.Create(
                    updateContext,
                    this,
                    this.position + spicyBurpOffset,
                    this.facingLeft);
                
                updateContext.Spawn(spicyBurpProj);
            }
        }

        void State_Eat_Update(UpdateContext updateContext)
        {
            if (this.currentAnimation.Done)
            {
                ReplaceWithGeneralStateOrJump(updateContext);
            }
        }

        protected void State_Entrance_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.Entrance), updateContext);
        }

        protected void State_Entrance_Update(UpdateContext updateContext)
        {
            // The character keeps falling to the ground during the entrance, then switches to
            // talking.
            MoveTryFallToGround(updateContext);

            if (this.currentAnimation.Done)
            {
                SetState<TalkingState>(updateContext, false);
            }
        }

        protected void State_Sauna_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            Animation saunaAnimation = this.animationSet[new TagSet(Symbols.Sauna)];

            // The sauna animation keeps its current playback position, so AnimationDidChange must
            // follow.
            this.currentAnimation.SetWithoutRestart(saunaAnimation);
            this.AnimationDidChange(updateContext);

            // The tracker can be null; when present, every player is credited.
            if (updateContext.achievementTracker != null)
            {
                foreach (Character player in updateContext.players)
                {
                    updateContext.achievementTracker.RegisterBumSeen(player.GetPlayerIndex(), this.Type);
                }
            }
        }

        void State_Sauna_Update(UpdateContext updateContext)
        {
        }

        void State_Sauna_EndState(UpdateContext updateContext, StateProvider.State nextState)
        {
        }
        
        void State_Hiding_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // Both connections are broken before hiding.
            ExternalBreakIncomingConnection(updateContext);
            ExternalBreakOutgoingConnection(updateContext);
        }

        void State_Hiding_Update(UpdateContext updateContext)
        {
            if (updateContext.input.WentDown(PlayerButton.Jump))
            {
                inputHistory.ConsumePress();
                CancelHiding(updateContext);
            }
        }

        public void CancelHiding(UpdateContext updateContext)
        {
            // This does nothing unless currently hiding.
            if (CurrentState is HidingState)
            {
                this.velocityX = new PackedVelocity(0);
                this.velocityZ = new PackedVelocity(-128);
                this.velocityY = PackedVelocity.ToReachHeight(25, -46);
                SetAnimation(new TagSet(Symbols.Rolling), updateContext);
                SetState<BallisticBarrelRollState>(updateContext, false);
            }
        }

        public void BecomeHidden(UpdateContext updateContext, Actor hidingPlace)
        {
            // A request to hide is ignored while in a PhysicsState.
            if (CurrentState is PhysicsState)
                return;
            SetState<HidingState>(updateContext, false);
        }

        void State_RoboAttack_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.OrderUp), updateContext);
        }

        void State_RoboAttack_Update(UpdateContext updateContext)
        {
            if (this.currentAnimation.Done)
            {
                // The projectile spawns 85 above the character on Y once OrderUp finishes.
                Position projPos = new Position(this.position.X, this.position.Y + 85, this.position.Z);
                RoboAttack robo = RoboAttack.Create(updateContext, this, this.GetState<RoboAttackState>(), projPos, facingLeft);
                updateContext.Spawn(robo);
                SetState<RoboAttackEndState>(updateContext, false);
            }
        }

        void State_RoboAttackEnd_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.OrderDown), updateContext);
        }

        void State_RoboAttackEnd_Update(UpdateContext updateContext)
        {
            if (this.currentAnimation.Done)
            {
                ReplaceWithGeneralStateOrJump(updateContext);
            }
        }

        #region STATE MOVES
        /// <summary>
        /// This is true with no IMoveController or for index -1. Otherwise it tests bit moveIndex
        /// of UnlockFlags; for example, index 3 tests mask 8. C# takes the shift count modulo 32,
        /// so meaningful indices are 0–31.
        /// </summary>
        public bool IsMoveUnlocked(int moveIndex)
        {
            var moveController = controller as IMoveController;
            return moveController == null || moveIndex == -1 || (int)(moveController.UnlockFlags & (uint)(1 << (moveIndex))) != 0;
        }

        protected override void AfterInputBeforeStateUpdate(UpdateContext updateContext)
        {
            // The timer counts down once per frame before input is checked, so Special moves stay
            // allowed only while it is above zero.
            if (specialTimer > 0)
                specialTimer--;

            // update the charge buttons:

            UpdateChargeButtonTimers(updateContext);

            // NOTE: this ordering defines whether to check inputs that come a frame after a move or which inputs cancel which others
            // it currently mean that a taunt will supercede a special: if that is not desired (i.e. for speed) this ordering
            // should be changed (because specialTime will be 0 when this method is invoked)
            inputHistory.Update(updateContext.input);
            TryGoToMoveFromUserInput(updateContext);
        }

        /// <summary>
        /// Early out of an action animation from user input and immediately set to the appropriate move (if it exists).
        /// Also returns whether the move occured or not.
        /// Also treates special moves as frames as having already "passed" when determining whether a special move can go except for as the last frame
        /// </summary>
        public bool EarlyOutAndTryGoToMove(UpdateContext updateContext)
        {
            // This is the ticks left in the current frame plus the delays of the current and every
            // later frame. For example, delay 4 and tick 1 with 10 in delays from the current
            // frame onward gives 3 + 10 = 13.
            int totalToAdvance = currentAnimation.CurrentFrame.delay - currentAnimation.tick;
            for (int i = currentAnimation.frame; i < currentAnimation.animation.FrameCount; i++)
                totalToAdvance += currentAnimation.animation.Frames[i].delay;

            // The total is clamped to 0–255 to fit the byte timer, which opens the Special move
            // window.
            specialTimer = (byte)Math.Min(Math.Max(0, totalToAdvance), 255);

            return TryGoToMoveFromUserInput(updateContext);
        }

        #region ButtonTimers
        protected static InputState Combine(PlayerButton button)
        {
            return button.AsInput();
        }

        protected static InputState Combine(PlayerButton button, PlayerButton button2)
        {
            return button.AsInput() | button2.AsInput();
        }

        protected static InputState Combine(PlayerButton button, PlayerButton button2, PlayerButton button3)
        {
            return button.AsInput() | button2.AsInput() | button3.AsInput();
        }

        protected static InputState Combine(PlayerButton button, PlayerButton button2, PlayerButton button3, PlayerButton button4)
        {
            return button.AsInput() | button2.AsInput() | button3.AsInput() | button4.AsInput();
        }

        protected static InputState Combine(PlayerButton button, PlayerButton button2, PlayerButton button3, PlayerButton button4, PlayerButton button5)
        {
            return button.AsInput() | button2.AsInput() | button3.AsInput() | button4.AsInput() | button5.AsInput();
        }

        protected virtual int ChargePunchTime
        {
            get { return 0;}
        }

        protected virtual int ChargeKickTime
        {
            get { return 0; }
        }

        public void UpdateChargeButtonTimers(UpdateContext updateContext)
        {
            if (updateContext.input.WentDown(PlayerButton.Punch))
                lastPunchButtonTime = updateContext.GameState.frameCounter;

            if (updateContext.input.WentDown(PlayerButton.Kick))
                lastKickButtonTime = updateContext.GameState.frameCounter;
        }

        public bool IsPunchCharged(UpdateContext updateContext, int frames)
        {
            // -1 means the button has not been pressed.
            if (lastPunchButtonTime == -1)
                return false;
            // WentUp is accepted, so the release frame still reads as charged.
            if (!updateContext.input.IsDown(PlayerButton.Punch) && !updateContext.input.WentUp(PlayerButton.Punch))
                return false;

            // For example, pressed at frame 200 with 30 frames gives true from frame 230 while the
            // button is held or just released.
            return updateContext.GameState.frameCounter >= lastPunchButtonTime + frames;
        }

        public bool IsPunchCharged(UpdateContext updateContext)
        {
            var frames = ChargePunchTime;

            return IsPunchCharged(updateContext, frames);
        }

        public bool DidPunchBecomeCharged(UpdateContext updateContext, int frames)
        {
            if (lastPunchButtonTime == -1)
                return false;
            if (!updateContext.input.IsDown(PlayerButton.Punch) && !updateContext.input.WentUp(PlayerButton.Punch))
                return false;

            // This is true only on the exact frame the charge completes, for example frame 230 for
            // a press at 200 and 30 frames.
            return updateContext.GameState.frameCounter == lastPunchButtonTime + frames;
        }

        public bool DidPunchBecomeCharged(UpdateContext updateContext)
        {
            var frames = ChargePunchTime;

            return DidPunchBecomeCharged(updateContext, frames);
        }

        public bool IsKickCharged(UpdateContext updateContext, int frames)
        {
            if (lastKickButtonTime == -1)
                return false;
            if (!updateContext.input.IsDown(PlayerButton.Kick) && !updateContext.input.WentUp(PlayerButton.Kick))
                return false;

            return updateContext.GameState.frameCounter >= lastKickButtonTime + frames;
        }

        public bool IsKickCharged(UpdateContext updateContext)
        {
            var frames = ChargeKickTime;

            return IsKickCharged(updateContext, frames);
        }

        public bool DidKickBecomeCharged(UpdateContext updateContext, int frames)
        {
            if (lastKickButtonTime == -1)
                return false;
            if (!updateContext.input.IsDown(PlayerButton.Kick) && !updateContext.input.WentUp(PlayerButton.Kick))
                return false;

            return updateContext.GameState.frameCounter == lastKickButtonTime + frames;
        }

        public bool DidKickBecomeCharged(UpdateContext updateContext)
        {
            var frames = ChargeKickTime;

            return DidKickBecomeCharged(updateContext, frames);
        }
        #endregion

        /// <summary>
        /// Determines whether there is a wall within maximumOffsetToWall in the direction faced;
        /// this uses the collision box, not the hurt box.
        /// </summary>
        protected bool TestSnapToWall(UpdateContext updateContext, int maximumOffsetToWall, out Position positionOnWall)
        {
            Position testPosition = position;

            CharacterPhysicsInfo cpi = new CharacterPhysicsInfo(this.animationSet, this);
            // This extends the reach by one in the direction given; for example, 10 becomes 11,
            // -10 becomes -11, and 0 stays 0.
            int maximumOffset = maximumOffsetToWall + Math.Sign(maximumOffsetToWall);

            if (CharacterPhysics.TryMoveHorizontalDidHitWall(ref cpi, updateContext.physics, maximumOffset, 0, this.currentAnimation.CurrentFrame.SnapToGround, ref testPosition))
            {
                positionOnWall = testPosition;
                return true;
            }

            // On a miss, the output is the unchanged position.
            positionOnWall = this.position; // could still be a wall but hiding place not there!
            return false;
        }

        #region Boring Moves
        /// <summary>
        /// Tells whether the last move used was known to be boring
        /// </summary>
        public bool IsLastMoveBoring
        {
            // This is true on the 1st, 4th, 7th… consecutive boring detection.
            get { return (boringMoveCounter % 3) == 1; }
        }
        // the networking seems fine as this is fully deterministic (doesn't use random) and does not rely on any networking specific stuff

        private void UpdateBoringMoveTimer()
        {
            if (this.boringMoveTimer > 0)
                this.boringMoveTimer -= 1;
            else
            {
                this.boringMoveCounter = 0;
                this.moveHistoryBuffer = 0;
            }
        }

        /// <summary>
        /// Calculates whether the move just set is boring based on the recent move history, sets the history, and updates various variables
        /// <para> Warning: This actually assumes the state was just set; should be called from GoTo probably. </para>
        /// </summary>
        private void UpdateBoringMoveStatus(MoveTable moveTable, byte i)
        {
            // Every move restarts a 124-frame window. When it runs out, UpdateBoringMoveTimer
            // clears the counter and the history.
            boringMoveTimer = 124;
            // cases where not boring:
            // the buffer is not full (so only one move has been done)
            // the last move hit (the player had to time it)
            // OR: boring limit is set to 0
            // this move is specificly set to never boring
            if ((moveHistoryBuffer & 3) == 0 || moveTable.boringLimit == 0 || moveTable.flags[i].HasFlag(MoveFlags.NeverBoring) || 
                    (!lastMoveHit && !lastMoveHitButWasBoring && !IsLastMoveBoring))
            {
                // The history restarts with only this move, in slot 1. This happens when the
                // history is empty, the limit is 0, or the move is NeverBoring. It also happens
                // when the previous move neither hit nor was flagged boring.
                moveHistory1 = i;
                moveHistory2 = byte.MaxValue;
                moveHistory3 = byte.MaxValue;
                moveHistoryBuffer = 1;
                boringMoveCounter = 0;
                return;
            }

            // identify which index this move had in moveHistory -- bottom three bits of moveHistoryBuffer have
            //                                                       which index the last move had in moveHistory
            //                                                     also, 00 means 1, 01 means 2, 10 means 3
            //                                                     and, the next two bits are the last move index and %4 is what to do count-wise
            int counterIndex = 0;
            bool usingStates = moveTable.states[i] != null;
            // Moves sharing one state object count as the same move, so different inputs for one
            // state share a slot. Stateless entries match by index only. byte.MaxValue marks an
            // unused slot.
            if (moveHistory1 == i || (usingStates && object.ReferenceEquals(moveTable.states[i], moveTable.states[moveHistory1]))) // i.e. from 0
                counterIndex = 1;
            else if (moveHistory2 == byte.MaxValue)
            {
                counterIndex = 2;
                moveHistory2 = i;
            }
            else if (moveHistory2 == i || (usingStates && object.ReferenceEquals(moveTable.states[i], moveTable.states[moveHistory2]))) // 1
                counterIndex = 2;
            else if (moveHistory3 == byte.MaxValue)
            {
                counterIndex = 3;
                moveHistory3 = i;
            }
            else if (moveHistory3 == i || (usingStates && object.ReferenceEquals(moveTable.states[i], moveTable.states[moveHistory3]))) // 2
                counterIndex = 3;
            else
            {
                // determine whether this move is a cancel or whether it is still a third move
                
                int i0 = (moveHistoryBuffer & 3);
                // result is a set of slots already seen, with bit n for slot n. It starts with the
                // newest move's slot, which is never 0 here because an empty history returned
                // above.
                uint result = 1u << i0;
                // This walks up to seven older entries, two bits at a time, and stops at the first
                // empty one.
                for (int i1 = 2; i1 < 16; i1 += 2) // invariant: i1 = (0: unknown) 2, 4, 6 or 8
                {
                    // find more recent move
                    int ii = ((moveHistoryBuffer >> i1) & 3);
                    if (ii == 0) // all done
                        break;
                    
                    bool found = (result & (1u << ii)) != 0;
                    if (!found)
                    {
                        result |= 1u << ii;
                        // 14 means bits 1–3 are set, so all three slots have been seen. The slot
                        // that completed the set is the least recently used one, and this move
                        // takes it over.
                        if (result == 14)
                        {
                            // cancel; delete older moves (should this be done when checking counter above??)
                            int ii1 = (int)(allUnlockFlags << i1);
                            moveHistoryBuffer = (ushort)(moveHistoryBuffer & ~ii1);
                            counterIndex = ii;
                            break;
                        }
                    }
                }

                // No full set was found, so this move takes a slot missing from result. result>>1
                // puts slot 1 at bit 0; for example, case 3 means slots 1 and 2 were seen, so slot
                // 3 is chosen. Value 7 cannot reach here because 14 breaks out above.
                if (counterIndex == 0)
                {
                    // dunno if this is proper 
                    switch (result >> 1)
                    {
                            case 1: // 0
                                counterIndex = 2;
                                moveHistory2 = i;
                                break;
                            case 2: // 1
                                counterIndex = 1;
                                moveHistory1 = i;
                                break;
                            case 3: // 0, 1
                                counterIndex = 3;
                                moveHistory3 = i;
                                break;
                            case 4: // 2
                                counterIndex = 1;
                                moveHistory1 = i;
                                break;
                            case 5: // 0, 2
                                counterIndex = 2;
                                moveHistory2 = i;
                                break;
                            case 6: // 1, 2
                                counterIndex = 1;
                                moveHistory1 = i;
                                break;
                    }
                }
                else switch (counterIndex)
                {
                        case 1:
                            moveHistory1 = i;
                            break;
                        case 2:
                            moveHistory2 = i;
                            break;
                        case 3:
                            moveHistory3 = i;
                            break;
                }
            }

            // Each move takes two bits, with the newest in the lowest bits. The ushort holds eight
            // moves, and the shift drops the oldest. Values 1–3 name a history slot and 0 means
            // empty. For example, slots 1, 2, 1 in turn give ((1<<2|2)<<2)|1 = 25.
            moveHistoryBuffer = (ushort)(moveHistoryBuffer << 2 | counterIndex);
            // Each of the three patterns is checked only when boringLimit is at least its level,
            // so a higher limit also enables the lower checks. Limit 1 flags the same slot three
            // times in a row (1,1,1). Limit 2 flags a pair repeated three times (1,2,1,2,1,2).
            // Limit 3 flags a three-move group repeated twice. Limit 4 compares the last three
            // moves with the moves four to six back, which catches a four-move cycle.
            if ((moveTable.boringLimit >= 1 && (moveHistoryBuffer & 3) == ((moveHistoryBuffer >> 2) & 3) && (moveHistoryBuffer & 3) == ((moveHistoryBuffer >> 4) & 3))
                    || (moveTable.boringLimit >= 2 && (moveHistoryBuffer & 15) == ((moveHistoryBuffer >> 4) & 15) && (moveHistoryBuffer & 15) == ((moveHistoryBuffer >> 8) & 15))
                    || (moveTable.boringLimit >= 3 && (moveHistoryBuffer & 63) == ((moveHistoryBuffer >> 6) & 63))
                    || (moveTable.boringLimit >= 4 && (moveHistoryBuffer & 63) == ((moveHistoryBuffer >> 8) & 63)))
            {
                // This counts consecutive boring moves; any move that is not boring resets it to
                // 0.
                boringMoveCounter++;
            }
            else
                boringMoveCounter = 0;
        }

        /// <summary>
        /// Adds the moves every character shares: eat, taunt, block, grab, weapon, push and grapple moves
        /// </summary>
        protected static void MoveTableAddStandardMoves<T>(MoveTableBuilder<T> moves) where T : StateProvider
        {
            // body

            moves.AddStatelessAction(EatAction, MoveFlags.Grounded | MoveFlags.AiSkip, (InputState)0, PlayerButton.Use.AsInput(), 255, null, EatMoveCondition, null);


            moves.Add<TauntAttemptState>(MoveFlags.Grounded | MoveFlags.AiSkip, PlayerButton.Taunt, 255, null, null, null);

            // block
            moves.Add<RunningBlockState>(MoveFlags.Running | MoveFlags.AiSkip, PlayerButton.Block, 255, null, null, null);
            moves.Add<BlockState>(MoveFlags.Grounded | MoveFlags.Weapon | MoveFlags.AiSkip, PlayerButton.Block, 255, null, null, null);

            // grab/pushing
            moves.AddStatelessAction(GrabAction, MoveFlags.Grounded | MoveFlags.Airborne | MoveFlags.Running | MoveFlags.AiSkip, (InputState)0, PlayerButton.Grab.AsInput(), 255, null, GrabMoveCondition, null);
            
            moves.Add<PutDownWeaponState>(MoveFlags.Weapon | MoveFlags.IsOnGround | MoveFlags.AiSkip, PlayerButton.Grab, 255, null, null, null);

            // holding weapon attack
            moves.Add<SwingWeaponState>(MoveFlags.Weapon, PlayerButton.Punch, 255, null, null, null);
            moves.Add<ThrowWeaponState>(MoveFlags.Weapon, PlayerButton.Kick, 255, null, null, null);

            // push/other
            moves.Add<BlockPushState>(MoveFlags.State | MoveFlags.Airborne | MoveFlags.AiSkip, PlayerButton.Grab, 255, typeof(ICanAirPush), null, null);
            // A grounded push is allowed only from BlockState.
            moves.Add<BlockPushState>(MoveFlags.Grounded | MoveFlags.AiSkip, PlayerButton.Grab, 255, typeof(BlockState), null, null);


			// grapple back:
			moves.Add<FullNelsonState>(MoveFlags.GrappleBack | MoveFlags.IsOnGround, PlayerButton.Grab, 255, null, null, null);

            // full nelson:
            moves.Add<ShoulderLiftState>(MoveFlags.FullNelson | MoveFlags.CurrentAnimationDone | MoveFlags.IsOnGround, Character.Combine(PlayerButton.Up, PlayerButton.Grab), 255, null, null, null);

        }

        public virtual bool UseAltMoves()
        {
            return false;
        }

        /// <summary>
        /// A player is attacking now if:
        /// 
        /// 'always'; is IAmAttacking and not AllowCancelling (actually this case isn't even really used?)  <para></para>
        /// 'essentially always'; is IiCantRespondToOutsideInput  
        ///   <para></para>
        /// 'sometimes'; is IAmAttacking and the current frame has the EarlyAttack trigger
        ///   <para></para>
        /// OR
        ///   <para></para>
        /// Is InAmGrabbing and still going to the attack part
        /// </summary>
        public bool IsActivlyAttacking()
        {
            // A grab counts as attacking only until its animation is done.
            return this.CurrentState is IAmAttacking ||
                   (this.CurrentState is IAmGrabbing && !currentAnimation.Done);
        }

        /// <summary>
        /// Returns the move types permitted now just by the player's move input
        /// This method may be overridden to fiddle with these results, for instance to allow Marcellus to block attack even when the IAmAttacking ClearToCancel is false
        /// Note: this method and GetCurrentMoveButtonTypes are ran once for each character before the state is updated for each character,
        /// and should not rely on anything that is not-network synchronized
        /// </summary>
        /// <param name="moveTable">The character's move table</param>
        /// <param name="predict">If true, predictive instead of strictly requireing what is the case, 
        /// whether to include whether the character is cancellable as a criteria (For instance, T.Bone);
        /// this should be used until move counting works predictively</param>
        public MoveFlags GetCurrentMoveTypes (MoveTable moveTable, bool predict = false)
        {
            var flags = (MoveFlags) 0;

            // note: the exact criteria of whether the player/ai is attacking right now throughout all aspects of this class
            // is done in this method
            bool isActicvlyAttacking = this.IsActivlyAttacking ();
            var attackState = this.CurrentState as IAmAttacking;
            var frame = currentAnimation.CurrentFrame;
            // A true value means the current attack does not allow cancelling. Standard moves are
            // then allowed only on an EarlyAttack frame or when predicting.
            bool attackStateClear = (isActicvlyAttacking && (attackState == null || !attackState.AllowCancelling)) || this.CurrentState is ICantRespondToOutsideInput;
            bool sometimesEarlyCancel = frame.triggers != null && frame.triggers.Contains(Symbols.EarlyAttack);
            if (!attackStateClear || sometimesEarlyCancel || predict)
                flags |= MoveFlags.Standard;

            // Special moves need the early-out window, or an active attack when predicting.
            if (specialTimer > 0 || (predict && isActicvlyAttacking))
                flags |= MoveFlags.Special;

            // generic charge move condition:
            if (flags != 0)
                flags |= MoveFlags.AnyCharge;

            if (moveTable.stateTypesForStateTypeMoves != null)
            {
                var stateType = CurrentState.GetType();
                foreach (var statetempl in moveTable.stateTypesForStateTypeMoves)
                {
                    // The State flag is set if the current state derives from any listed type; one
                    // match is enough.
                    if (statetempl.IsAssignableFrom(stateType))
                    {
                        flags |= MoveFlags.State;
                        break;
                    }
                }
            }

            return flags;
        }

        /// <summary>
        /// Returns the category the character is currently in; kind of releveant like used PastMoveTypes
        /// </summary>
        public MoveFlags GetCurrentMoveCategories()
        {
            // A held character is checked first; when that character is downed, getting up or on
            // someone, the category is Weapon.
            var heldCharacter = HeldActor as Character;
            if (heldCharacter != null)
            {
                // note: should include more states that are preventing as counting as grapple, but that's the idea
                if (heldCharacter.CurrentState is IAmOnSomeone || heldCharacter.CurrentState is IAmDowned ||
                    heldCharacter.CurrentState is IAmGettingUp)
                    return MoveFlags.Weapon;
                if (CurrentState is FullNelsonState)
                    return MoveFlags.FullNelson;
                // Characters facing opposite ways count as a front grapple.
                if (heldCharacter.facingLeft != this.facingLeft)
                    return MoveFlags.GrappleFront;
                return MoveFlags.GrappleBack;
            }

            if (HeldActor is Weapon)
                return MoveFlags.Weapon;
            if (!OnGround)
                return MoveFlags.Airborne;
            if (didRun)
                return MoveFlags.Running;
            return MoveFlags.Grounded;
        }

        public static MoveFlags LimitMoveCategoriesToCurrentlyLegal(MoveFlags flags, MoveFlags currentMoveCategories)
        {
            // Any grapple category widens to all three. For example, GrappleBack alone lets
            // GrappleFront and FullNelson moves through.
            if ((currentMoveCategories & (MoveFlags.GrappleFront | MoveFlags.GrappleBack | MoveFlags.FullNelson)) != 0)
                currentMoveCategories |= MoveFlags.GrappleFront | MoveFlags.GrappleBack | MoveFlags.FullNelson;
            if ((currentMoveCategories & MoveFlags.CategoriesHoldingNothing) != 0)
                currentMoveCategories |= MoveFlags.CategoriesHoldingNothing;
            
            return flags & currentMoveCategories;
        }

        public MoveFlags AiGetPotentialMoveCategories()
        {
            MoveFlags cat = GetCurrentMoveCategories();
            // NO GOOD: This would allow the AI to throw weapons that already had things thrown on them!
            if ((cat & MoveFlags.CategoriesHoldingNothing) != 0)
                cat |= MoveFlags.CategoriesHoldingNothing;
            return cat;
        }


        /// <summary>
        /// Gets the current of whether the animation is done (and thus other events can take play--
        /// common enough to warrant a fixed move flag), and whether the character is currntly on the ground.
        /// </summary>
        public MoveFlags GetCurrentFixedMoveConditions()
        {
            var conditions = (MoveFlags) 0;

            if (this.currentAnimation.Done)
                conditions |= MoveFlags.CurrentAnimationDone;
            if (OnGround)
                conditions |= MoveFlags.IsOnGround;
            else
                conditions |= MoveFlags.IsInAir;

            return conditions;
        }

        public MoveFlags LimitFixedMoveConditionsToCurrentlyLegal(MoveFlags flags, MoveFlags currentFixedMoveCategories)
        {
            // CurrentAnimationDone always passes, so a replacement snapshot taken before the
            // animation ended cannot block such moves.
            return flags & (currentFixedMoveCategories | MoveFlags.CurrentAnimationDone);
        }

        private bool TryGoToMoveFromUserInput(UpdateContext updateContext)
        {
            MoveTable moveTable = GetMoveTable();
            if (moveTable == null)
                return false;
            var pc = this.controller as PlayerController;
            var mc = this.controller as IMoveController;
            // A replacement is allowed only while the current state is still the one the last move
            // set, no damage has been done, and the special window is closed. In that case a new
            // press is judged against the conditions saved when that move started, so it can swap
            // in a different move.
            bool useReplacement = inputHistory.replacement && pc != null && ReferenceEquals(this.CurrentState, pc.moveReplacementReplacableState) && !this.haveDoneDamage && specialTimer == 0;
            // Charge types are masked out of the replacement snapshot, so a replacement never
            // matches a charge move.
            MoveFlags currentMoveTypes = useReplacement ? pc.moveReplacementFlags & MoveFlags.AllMoveTypesExceptCharge : this.GetCurrentMoveTypes(moveTable);

            // With no unconsumed press, only charge types remain; these fire on release rather
            // than on a press.
            if (!inputHistory.AvailablePress)
                currentMoveTypes &= ~MoveFlags.AllMoveTypesExceptCharge;

            if (currentMoveTypes == 0) // the common case
                return false;

            // I think this just prevents all the special cases in the next part from just getting applied
            // without even checking the move:
            
            int punchChargeTime = 0, kickChargeTime = 0;
            if ((currentMoveTypes & MoveFlags.PunchCharge) != 0)
            {
                // A charge needs the button released this frame and held for at least the table
                // minimum. For example, pressed at frame 100 and released at 130 gives 30, which
                // passes a minimum of 20. The time is assigned only when the earlier tests pass,
                // but in every other case the flag is removed.
                if (moveTable.minPunchChargeFrames == 0 || this.lastPunchButtonTime == -1  || !updateContext.input.WentUp(PlayerButton.Punch) || 
                    (punchChargeTime = updateContext.GameState.frameCounter - lastPunchButtonTime) < moveTable.minPunchChargeFrames)
                    currentMoveTypes &= ~MoveFlags.PunchCharge;
            }
            if ((currentMoveTypes & MoveFlags.KickCharge) != 0)
            {
                if (moveTable.minKickChargeFrames == 0 || this.lastKickButtonTime == -1 || !updateContext.input.WentUp(PlayerButton.Kick) ||
                    (kickChargeTime = updateContext.GameState.frameCounter - lastKickButtonTime) < moveTable.minKickChargeFrames)
                    currentMoveTypes &= ~MoveFlags.KickCharge;
            }

            if (currentMoveTypes == 0)
                return false;
            MoveFlags currentMoveCategories = GetCurrentMoveCategories();
            if (useReplacement)
                currentMoveCategories = LimitMoveCategoriesToCurrentlyLegal(pc.moveReplacementFlags & MoveFlags.AllCategoryFlags, currentMoveCategories);
            if (currentMoveCategories == 0)
                return false;

            MoveFlags currentFixedMoveConditions = GetCurrentFixedMoveConditions(); // things like IsOnGround or currentAnimationDone
            if (useReplacement)
                currentFixedMoveConditions = LimitFixedMoveConditionsToCurrentlyLegal(pc.moveReplacementFlags & MoveFlags.AllFixedConditions, currentFixedMoveConditions);

            // go through each move in order and return if one is found
            int moveIndex = useReplacement ? pc.moveReplacementPriorMoveIndex : this.priorMoveIndex;
            var prevState = useReplacement ? pc.moveReplacementFromState : CurrentState;
            byte specialPoints = 0;
            bool merlinSP = false;
            if (pc != null)
            {
                if (useReplacement)
                {
                    specialPoints = pc.moveReplacementSpecialPoints;
                    merlinSP = pc.moveReplacementMerlinSP;
                }
                else
                {
                    specialPoints = pc.specialPower;
                    merlinSP = specialPoints >= pc.maxSpecialPower && stamina <= pc.GetMerlinMoveThreshold(this);
                }
            }
            bool hasAltMoves = moveTable.hasAltMoves;
            bool useAltMoves = hasAltMoves && this.UseAltMoves();
            bool foundSpecialPointsPreventedMove = false;
            // The table is scanned from last to first, so moves added later win over earlier ones
            // with the same input.
            for (int i = moveTable.count - 1; i >= 0; i--)
            {
                MoveFlags thisFlags = moveTable.flags[i];
                // Every fixed condition the move lists must hold now; conditions it does not list
                // are ignored.
                if ((thisFlags & currentMoveTypes) != 0 && (thisFlags & currentMoveCategories) != 0 && (thisFlags & MoveFlags.AllFixedConditions) == (thisFlags & currentFixedMoveConditions))
                {
                    // use flags for tests that don't involve state:
                    // these tests are copied to predict:
                    if (!hasAltMoves || thisFlags.HasFlag(MoveFlags.AltMove) == useAltMoves)
                    {
                        // they must also not have earlyoutted:
                        if (moveTable.priorMoveIndex[i] == 255 || moveTable.priorMoveIndex[i] == moveIndex)
                        {
                            // checking charge time is copied to predict as well
                            // (this does allow the charge to be cut off at the very end and still pass)
                            if (!thisFlags.HasFlag(MoveFlags.PunchCharge) || punchChargeTime >= moveTable.extraData[i].chargeTime)
                            {
                                // (this does allow the charge to be cut off at the very end and still pass)
                                if (!thisFlags.HasFlag(MoveFlags.KickCharge) || kickChargeTime >= moveTable.extraData[i].chargeTime)
                                {

                                    // stuff including method conditions is informally copied; whenever conditions are made in the input
                                    // must change Move Flag somehow

                                    // note: the first two checks are for input stuff
                                    // if the right moves are pressed in the right order and
                                    // the character state is going from the proper state
                                    // i.e. no combos without the proper previous state

                                    // pressing the buttons in the correct order is not required for the jump bypass only:
                                    if (thisFlags.HasFlag(MoveFlags.AnyCharge) || inputHistory.MatchPress(
                                        moveTable.input[i].previousInput, moveTable.input[i].currentInput, facingLeft))
                                    {
                                        // these two conditions are also not checked on the prediction side
                                        if (mc == null || !thisFlags.HasFlag (MoveFlags.HasUnlockIndex) || mc.IsMoveUnlocked ((int)moveTable.unlockIndex[i]))
                                        {
                                            if (!thisFlags.HasFlag(MoveFlags.HasFromState) || moveTable.extraData[i].fromState.IsAssignableFrom(prevState.GetType()))
                                            {
                                                // note: move condition must be checked statisfied before find victims gets called so find victims can come
                                                // up with better things to do if the attack might be stopped
                                                if (!thisFlags.HasFlag(MoveFlags.HasMoveCondition) || moveTable.extraData[i].moveCondition(this, moveTable.states[i], updateContext, false))
                                                {
                                                    if (!thisFlags.HasFlag (MoveFlags.IsOverADownedCharacter) || IsOverADownedCharacter(updateContext))
                                                    {
                                                        if (!thisFlags.HasFlag (MoveFlags.CouldAttackHitADownedCharacter) || CouldAttackHitADownedCharacter(moveTable.states[i], updateContext))
                                                        {
                                                            if (thisFlags.HasFlag (MoveFlags.HasMoveFindVictims))
                                                            {
                                                                updateContext.moveVictimList.Clear();
                                                                moveTable.extraData[i].moveFindVictims(this, moveTable.states[i], updateContext, updateContext.moveVictimList);
                                                                // A move whose victim finder returns nobody is
                                                                // skipped and the scan goes on.
                                                                if (updateContext.moveVictimList.Count == 0)
                                                                    continue;
                                                            }
                                                            if (pc != null && thisFlags.HasFlag (MoveFlags.HasSpecialPoints))
                                                            {
                                                                // A cost of 255 requires merlinSP: full special
                                                                // power and stamina at or below the threshold.
                                                                // Otherwise the current points must reach the cost.
                                                                bool specialSatisfied = moveTable.specialPoints[i] != 255 ? specialPoints >= moveTable.specialPoints[i] : merlinSP;
                                                                // looking it up is kind of working around the methodtable system somewhat, but it is a place where it is allowed to fail now
                                                                if (!specialSatisfied)
                                                                {
                                                                    // This is remembered so the not-enough-power
                                                                    // response runs only if no other move matched in the
                                                                    // end.
                                                                    foundSpecialPointsPreventedMove = true;
                                                                    updateContext.moveVictimList.Clear();
                                                                    continue;
                                                                }
                                                            }

                                                            // During a replacement, power is first restored to
                                                            // the snapshot, which refunds the replaced move's
                                                            // cost before the new cost is taken.
                                                            if (useReplacement)
                                                                pc.specialPower = pc.moveReplacementSpecialPoints;
                                                            // note: (thisFlags & MoveFlags.HasSpecialPoints) != 0 implies pc != null but the generic analyzer does not know that
                                                            if (pc != null && thisFlags.HasFlag(MoveFlags.HasSpecialPoints))
                                                                pc.specialPower = moveTable.specialPoints[i] == 255 ? (byte)0 : (byte)(pc.specialPower - moveTable.specialPoints[i]);
                                                            // This must run before lastMoveHit and
                                                            // lastMoveHitButWasBoring are cleared, because it
                                                            // reads them for the previous move.
                                                            UpdateBoringMoveStatus(moveTable, (byte)i);
                                                            lastMoveHit = false;
                                                            lastMoveHitButWasBoring = false;

                                                            priorMoveIndex = (byte)i;
                                                            specialTimer = 0;

                                                            if ((inputHistory.currentInput & PlayerButton.Jump.AsInput()) != 0)
                                                                this.pendingJumpButton = false;
                                                            inputHistory.ConsumePress();

                                                            // go to move (finally!):
                                                            State newState;
                                                            if (thisFlags.HasFlag (MoveFlags.HasStatelessAction))
                                                            {
                                                                newState = null;
                                                                moveTable.extraData[i].statelessAction(this, updateContext);
                                                            }
                                                            else
                                                            {
                                                                newState = moveTable.states[i];
                                                                _DirectlySetState(newState, updateContext, true);
                                                            }

                                                            updateContext.moveVictimList.Clear();

                                                            if (pc != null)
                                                            {
                                                                if (!useReplacement)
                                                                {
                                                                    // The snapshot is written only for a fresh move, so
                                                                    // chained replacements keep judging against the
                                                                    // first move's starting conditions.
                                                                    pc.moveReplacementFlags = currentMoveTypes | currentMoveCategories | currentFixedMoveConditions;
                                                                    pc.moveReplacementFromState = prevState;
                                                                    pc.moveReplacementSpecialPoints = specialPoints;
                                                                    pc.moveReplacementMerlinSP = merlinSP;
                                                                    pc.moveReplacementPriorMoveIndex = moveIndex;
                                                                }
                                                                // A stateless action leaves no state to replace, so
                                                                // replacement is turned off after one.
                                                                pc.moveReplacementReplacableState = newState != null ? CurrentState : null;
                                                            }

                                                            return true;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // A replacement press that matched nothing is still consumed, so it is not retried
            // next frame.
            if (this.inputHistory.replacement)
                inputHistory.ConsumePress();
            if (foundSpecialPointsPreventedMove && pc != null)
                NotEnoughSpecialPower (updateContext, this);
            return false;
        }
        #endregion

        protected static void NotEnoughSpecialPower(UpdateContext updateContext, Character player)
        {
            var playercontroller = (PlayerController)player.controller;
            updateContext.PlayCueUI(CueName.NotEnoughSpecialSound, (int)playercontroller.playerIndex, false);
            if (!updateContext.GameState.currentLevelBehaviour.IsArena && updateContext.GameState.storyProgress != null && !updateContext.GameState.storyProgress.firstTimeSpecial)
            {
                // This refill happens only outside arenas while the story's firstTimeSpecial is
                // false, and it comes with a pop-up.
                playercontroller.specialPower = playercontroller.maxSpecialPower; // so you can actually keep doing moves
                updateContext.GameState.currentLevelBehaviour.SpecialPopUp(updateContext, playercontroller.playerIndex);
            }
        }
        #endregion
    }
}
