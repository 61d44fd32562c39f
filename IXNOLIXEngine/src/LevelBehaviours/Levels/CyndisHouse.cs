/*
 * Runs the story scenes in Cyndi's house and adjusts which actors appear there. BeginLevel records
 * whether a player brought milk and sets up William and OldCyndi from saved story flags. Each
 * tick, BeforeUpdate uses those flags to choose one of three scenes, adds Alex and Ryan if they
 * are absent, and requests that scene. ScenarioTick then sends the current step number to the
 * method that owns that step's band of ten. Each scene method returns the step to run next,
 * returns its own step to keep waiting, or returns -1 to end. The last step of each scene writes
 * the story flag that stops BeforeUpdate from choosing that scene again.
 */
namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    using System.IO;
    using Microsoft.Xna.Framework;
    using Pixel3D;
    using IXNOLIX.Engine;
    using IXNOLIX.Engine.Actors.Bosses;
    using IXNOLIX.Engine.Actors.Heroes;
    using IXNOLIX.Engine.Actors.Projectiles;
    using IXNOLIX.Engine.Actors.Weapons;
    using IXNOLIX.Engine.Levels;
    using IXNOLIX.Engine.LocalData;
    using IXNOLIX.Engine.Navigation;
    using IXNOLIX.Engine.Story;
    using IXNOLIX.Engine.Controllers;
    using IXNOLIX.Engine.Actors.Effects;
    using IXNOLIX.Engine.Actors;
    using Microsoft.Xna.Framework.Graphics;
    using Pixel3D.Animations;
    using Pixel3D.Physics;
    
    internal class CyndisHouse : HideoutBehaviour, IAmActTwoContent
    {
        /// <summary>
        /// Set in BeginLevel when any player enters the level holding Milk, and never cleared
        /// afterwards. BeforeUpdate needs this to be true before it will choose the milk scene.
        /// </summary>
        private bool hadMilkOnLevelEntry;
        /// <summary>
        /// Set on every tick in which CyndiMilk gets past its actor lookups. It keeps BeforeUpdate
        /// from requesting the milk scene again during this visit. If a lookup fails first, the
        /// flag stays false and the scene can be requested again on the next tick.
        /// </summary>
        private bool cyndiMilkTriggered;
        /// <summary>
        /// Set at the very start of CyndiClonePlot, before any lookup. Unlike the milk flag, it
        /// therefore blocks a new request even if that scene ends early because an actor is
        /// missing.
        /// </summary>
        private bool cyndiCloneTriggered;
        
        /// <summary>
        /// Each value is the first step of one scene, and each scene owns the ten step numbers from
        /// that value up. For example, 10 to 19 belong to CyndiMilk. None (-1) is what ScenarioTick
        /// returns when the step falls outside every band.
        /// </summary>
        private enum Scenarios : sbyte
        {
            None = -1,
            CyndiFirstTime = 0,
            CyndiMilk = 10,
            CyndiClonePlot = 20,
        }
        
        public override MapDistrict District
        {
            get
            {
                return MapDistrict.RollingwoodWest;
            }
        }
        
        /// <summary>
        /// The house is an indoor level, unlike the forest level, which reports true.
        /// </summary>
        public override bool IsOutdoors
        {
            get
            {
                return false;
            }
        }
        
        /// <summary>
        /// Runs the base setup first, then records whether anyone brought milk, and then applies
        /// the story state to the two resident actors. The spawn cleanup call comes last, after any
        /// Destroy has been requested.
        /// </summary>
        public override void BeginLevel(IXNOLIX.Engine.UpdateContext updateContext, IXNOLIX.Engine.Levels.Level previousLevel, string targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);
            // Every player is checked, so a single milk carrier in a multiplayer game is enough to
            // set the flag.
            foreach (IXNOLIX.Engine.Actors.Character player in updateContext.players)                
            {
                if ((player.HeldActor is IXNOLIX.Engine.Actors.Weapons.Milk))
                {
                    this.hadMilkOnLevelEntry = true;
                }
            }
            IXNOLIX.Engine.LevelBehaviours.Levels.OldCyndi oldCyndi = GetActor<IXNOLIX.Engine.LevelBehaviours.Levels.OldCyndi>(updateContext);
            IXNOLIX.Engine.LevelBehaviours.Levels.William william = GetActor<IXNOLIX.Engine.LevelBehaviours.Levels.William>(updateContext);
            // Once the act-three clone scene has finished, later visits start with William already
            // in DefeatedState and OldCyndi facing left. This keeps the scene from replaying in a
            // fresh state.
            if (updateContext.GameState.storyProgress.arrivedAtCyndisHouseInAct3)
            {
                william.SetState<IXNOLIX.Engine.LevelBehaviours.Levels.William.DefeatedState>(updateContext);
                if ((oldCyndi != null))
                {
                    oldCyndi.facingLeft = true;
                }
            }
            // After the game has been won, OldCyndi is removed from the house entirely.
            // FlashInAlexAndRyanIfNeeded also skips Alex in that case.
            if (((oldCyndi != null) 
                        && updateContext.GameState.storyProgress.WonTheGame))
            {
                updateContext.Destroy(oldCyndi);
            }
            IXNOLIX.Engine.Levels.LevelBehaviour.BeginLevelSpawnCleanup(updateContext);
        }
        
        /// <summary>
        /// Decides every tick which scene, if any, should be requested, and calls
        /// FlashInAlexAndRyanIfNeeded just before each request. The milk scene is checked first,
        /// the act-two first visit second and the act-three clone scene last, so at most one is
        /// requested per tick.
        /// </summary>
        public override void BeforeUpdate(IXNOLIX.Engine.UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);
            // True only on an act-two visit before the first-visit scene has finished.
            bool act2IntroNotYetStarted = ((updateContext.GameState.storyProgress.Act == 2) 
                        && !updateContext.GameState.storyProgress.arrivedAtCyndisHouse);
            // This does not check the act. It is true once the first visit has happened, or on any
            // visit outside act two, provided that milk is still undelivered and a player brought
            // milk this visit.
            bool act2IntroAlreadyDone = ((!(act2IntroNotYetStarted) 
                        && (!updateContext.GameState.storyProgress.deliveredMilk && this.hadMilkOnLevelEntry)));
            // Despite its name, this condition selects the clone scene. It is true in act three
            // until that scene has set arrivedAtCyndisHouseInAct3.
            bool cyndiMilkNotYetStarted = ((updateContext.GameState.storyProgress.Act == 3) 
                        && !updateContext.GameState.storyProgress.arrivedAtCyndisHouseInAct3);
            // Example: a player arrives in act two for the first time holding milk.
            // act2IntroNotYetStarted is true, so the first-visit scene runs. When it ends it sets
            // arrivedAtCyndisHouse, so on the next tick act2IntroAlreadyDone becomes true and the
            // milk scene is requested.
            if ((act2IntroAlreadyDone && !this.cyndiMilkTriggered))
            {
                CyndisHouse.FlashInAlexAndRyanIfNeeded(updateContext);
                this.SetScenarioIfNotStarted(updateContext, ((sbyte)(Scenarios.CyndiMilk)));
            }
            else
            {
                if (act2IntroNotYetStarted)
                {
                    CyndisHouse.FlashInAlexAndRyanIfNeeded(updateContext);
                    this.SetScenarioIfNotStarted(updateContext, ((sbyte)(Scenarios.CyndiFirstTime)));
                }
                else
                {
                    if ((cyndiMilkNotYetStarted && !this.cyndiCloneTriggered))
                    {
                        CyndisHouse.FlashInAlexAndRyanIfNeeded(updateContext);
                        this.SetScenarioIfNotStarted(updateContext, ((sbyte)(Scenarios.CyndiClonePlot)));
                    }
                }
            }
        }
        
        /// <summary>
        /// Sends the current step to the method that owns its band: 0 to 9 go to CyndiFirstTime, 10
        /// to 19 to CyndiMilk, and 20 to 29 to CyndiClonePlot. The chosen method's return value is
        /// passed straight back as the next step.
        /// </summary>
        public override sbyte ScenarioTick(IXNOLIX.Engine.UpdateContext updateContext)
        {
            if (((this.currentScenarioStep >= 0) 
                        && (this.currentScenarioStep < ((sbyte)(Scenarios.CyndiMilk)))))
            {
                return this.CyndiFirstTime(updateContext);
            }
            else
            {
                if (((this.currentScenarioStep >= ((sbyte)(Scenarios.CyndiMilk))) 
                            && (this.currentScenarioStep < ((sbyte)(Scenarios.CyndiClonePlot)))))
                {
                    return this.CyndiMilk(updateContext);
                }
                else
                {
                    // 30 is the end of the clone scene's ten-step band, since no scene value
                    // follows it.
                    if (((this.currentScenarioStep >= ((sbyte)(Scenarios.CyndiClonePlot))) 
                                && (this.currentScenarioStep < 30)))
                    {
                        return this.CyndiClonePlot(updateContext);
                    }
                    else
                    {
                        // Any step outside the three bands, including negative ones, makes
                        // ScenarioTick report None instead of calling a scene method.
                        return ((sbyte)(Scenarios.None));
                    }
                }
            }
        }
        
        /// <summary>
        /// After the first-visit scene has set arrivedAtCyndisHouse, any level thing whose
        /// animation set's behaviour name equals the FishBowl class name is left unspawned. All
        /// other things go to the base behaviour.
        /// </summary>
        public override IXNOLIX.Engine.Actors.Actor SpawnThing(IXNOLIX.Engine.Levels.Thing thing, IXNOLIX.Engine.UpdateContext updateContext)
        {
            if ((updateContext.GameState.storyProgress.arrivedAtCyndisHouse 
                        && (thing.AnimationSet.behaviour == typeof(IXNOLIX.Engine.Actors.Weapons.FishBowl).Name)))
            {
                return null;
            }
            else
            {
                return base.SpawnThing(thing, updateContext);
            }
        }
        
        /// <summary>
        /// Clears the Alex and Ryan unlock bits from the mask and keeps every other bit. Example: a
        /// mask holding the Alex, Ryan and one other character bit comes back with only that other
        /// bit set.
        /// </summary>
        protected override ulong GnomeFilter(ulong gnomeBits)
        {
            return gnomeBits & ~IXNOLIX.Engine.Actors.CharacterTypeExtensions.GetUnlockBit(IXNOLIX.Engine.Actors.CharacterType.Alex) & ~IXNOLIX.Engine.Actors.CharacterTypeExtensions.GetUnlockBit(IXNOLIX.Engine.Actors.CharacterType.Ryan);            
        }
        
        /// <summary>
        /// The first-visit scene, covering steps 0 to 9. It needs William, OldCyndi, a first
        /// player, Alex and Ryan on every tick. If any of them is missing, the scene ends with -1
        /// before arrivedAtCyndisHouse is set, so BeforeUpdate can request the scene again later.
        /// </summary>
        public sbyte CyndiFirstTime(IXNOLIX.Engine.UpdateContext updateContext)
        {
            IXNOLIX.Engine.LevelBehaviours.Levels.William william = GetActor<IXNOLIX.Engine.LevelBehaviours.Levels.William>(updateContext);
            if ((william == null))
            {
                return -1;
            }
            IXNOLIX.Engine.LevelBehaviours.Levels.OldCyndi oldCyndi = GetActor<IXNOLIX.Engine.LevelBehaviours.Levels.OldCyndi>(updateContext);
            if ((oldCyndi == null))
            {
                return -1;
            }
            IXNOLIX.Engine.Actors.Character character = IXNOLIX.Engine.Levels.LevelBehaviour.GetFirstPlayer(updateContext);
            if ((character == null))
            {
                return -1;
            }
            IXNOLIX.Engine.Actors.Heroes.Alex alex = GetActor<IXNOLIX.Engine.Actors.Heroes.Alex>(updateContext, false);
            if ((alex == null))
            {
                return -1;
            }
            IXNOLIX.Engine.Actors.Heroes.Ryan ryan = GetActor<IXNOLIX.Engine.Actors.Heroes.Ryan>(updateContext, false);
            if ((ryan == null))
            {
                return -1;
            }
            // Most cases queue dialogue and move on at once. The next case then waits for that
            // dialogue to finish, returning its own step until it has.
            switch (this.currentScenarioStep)
            {
                    // Step 0: OldCyndi and William turn to face each other, and each shows a
                    // MasterWords charm.
                    case ((sbyte)(((int)(Scenarios.CyndiFirstTime)))):
                    {
                        IXNOLIX.Engine.Navigation.NavigationHelpers.Face(oldCyndi, william);
                        oldCyndi.SpawnCharm(updateContext, IXNOLIX.Engine.Actors.CharmType.MasterWords);
                        william.SpawnCharm(updateContext, IXNOLIX.Engine.Actors.CharmType.MasterWords);
                        IXNOLIX.Engine.Navigation.NavigationHelpers.Face(william, oldCyndi);
                        return ((sbyte)(((int)(Scenarios.CyndiFirstTime)) + 1));
                    }
                // Step 1 repeats the move orders on every tick until both heroes have reached
                // their named arrival positions. Only then do both turn to face OldCyndi.
                case ((sbyte)(((int)(Scenarios.CyndiFirstTime)) + 1)):
                    {
                        IXNOLIX.Engine.Controllers.StoryController alexController = this.GetStoryControllerFor(alex);
                        alexController.MoveTo(updateContext, alex, IXNOLIX.Engine.Symbols.AlexArrive);
                        IXNOLIX.Engine.Controllers.StoryController ryanController = this.GetStoryControllerFor(ryan);
                        ryanController.MoveTo(updateContext, ryan, IXNOLIX.Engine.Symbols.RyanArrive);
                        if ((!alexController.DidArriveGuaranteed(updateContext, alex) 
                                    || !ryanController.DidArriveGuaranteed(updateContext, ryan)))
                        {
                            return ((sbyte)(((int)(Scenarios.CyndiFirstTime)) + 1));
                        }
                        IXNOLIX.Engine.Navigation.NavigationHelpers.Face(alex, oldCyndi);
                        IXNOLIX.Engine.Navigation.NavigationHelpers.Face(ryan, oldCyndi);
                        return ((sbyte)(((int)(Scenarios.CyndiFirstTime)) + 2));
                    }
                // Step 2 does nothing and moves on, adding a one-tick pause before the camera and
                // dialogue start.
                case ((sbyte)(((int)(Scenarios.CyndiFirstTime)) + 2)):
                    {
                        return ((sbyte)(((int)(Scenarios.CyndiFirstTime)) + 3));
                    }
                // Step 3: the camera follows OldCyndi, and the opening Alex and Cyndi lines are
                // queued.
                case ((sbyte)(((int)(Scenarios.CyndiFirstTime)) + 3)):
                    {
                        this.cameraTarget = oldCyndi;
                        IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.Actors.Heroes.Alex>(updateContext, alex, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiFirstTime, IXNOLIX.Engine.Symbols.Alex, IXNOLIX.Engine.Symbols.One), oldCyndi, true);
                        IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.LevelBehaviours.Levels.OldCyndi>(updateContext, oldCyndi, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiFirstTime, IXNOLIX.Engine.Symbols.Cyndi, IXNOLIX.Engine.Symbols.One), alex, true);
                        return ((sbyte)(((int)(Scenarios.CyndiFirstTime)) + 4));
                    }
                // Step 4: once all dialogue is done, William's first line is queued and he enters
                // TalkingState.
                case ((sbyte)(((int)(Scenarios.CyndiFirstTime)) + 4)):
                    {
                        if (this.FinishedAllDialogue(updateContext))
                        {
                            IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.LevelBehaviours.Levels.William>(updateContext, william, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiFirstTime, IXNOLIX.Engine.Symbols.William, IXNOLIX.Engine.Symbols.One), alex, true);
                            william.SetState<IXNOLIX.Engine.LevelBehaviours.Levels.William.TalkingState>(updateContext);
                            return ((sbyte)(((int)(Scenarios.CyndiFirstTime)) + 5));
                        }
                        return ((sbyte)(((int)(Scenarios.CyndiFirstTime)) + 4));
                    }
                // Step 5 puts William back to idle and queues a four-line exchange between Ryan
                // and Cyndi.
                case ((sbyte)(((int)(Scenarios.CyndiFirstTime)) + 5)):
                    {
                        if (this.FinishedAllDialogue(updateContext))
                        {
                            william.SetState<IXNOLIX.Engine.LevelBehaviours.Levels.William.IdleState>(updateContext);
                            IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.Actors.Heroes.Ryan>(updateContext, ryan, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiFirstTime, IXNOLIX.Engine.Symbols.Ryan, IXNOLIX.Engine.Symbols.One), oldCyndi, true);
                            IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.LevelBehaviours.Levels.OldCyndi>(updateContext, oldCyndi, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiFirstTime, IXNOLIX.Engine.Symbols.Cyndi, IXNOLIX.Engine.Symbols.Two), ryan, true);
                            IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.Actors.Heroes.Ryan>(updateContext, ryan, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiFirstTime, IXNOLIX.Engine.Symbols.Ryan, IXNOLIX.Engine.Symbols.Two), ryan, true);
                            IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.LevelBehaviours.Levels.OldCyndi>(updateContext, oldCyndi, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiFirstTime, IXNOLIX.Engine.Symbols.Cyndi, IXNOLIX.Engine.Symbols.Three), ryan, true);
                            return ((sbyte)(((int)(Scenarios.CyndiFirstTime)) + 6));
                        }
                        return ((sbyte)(((int)(Scenarios.CyndiFirstTime)) + 5));
                    }
                // Step 6 waits only for Ryan's own dialogue, not for all dialogue, so the player
                // lines can queue while Cyndi's last line from step 5 may still be running.
                case ((sbyte)(((int)(Scenarios.CyndiFirstTime)) + 6)):
                    {
                        if (IXNOLIX.Engine.Levels.LevelBehaviour.FinishedMyDialogue(ryan, updateContext))
                        {
                            IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.Actors.Character>(updateContext, character, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiFirstTime, IXNOLIX.Engine.Symbols.Player, IXNOLIX.Engine.Symbols.One), oldCyndi, true);
                            IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.LevelBehaviours.Levels.OldCyndi>(updateContext, oldCyndi, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiFirstTime, IXNOLIX.Engine.Symbols.Cyndi, IXNOLIX.Engine.Symbols.Four), character, true);
                            IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.Actors.Character>(updateContext, character, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiFirstTime, IXNOLIX.Engine.Symbols.Player, IXNOLIX.Engine.Symbols.Two), oldCyndi, true);
                            IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.LevelBehaviours.Levels.OldCyndi>(updateContext, oldCyndi, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiFirstTime, IXNOLIX.Engine.Symbols.Cyndi, IXNOLIX.Engine.Symbols.Five), character, true);
                            // One line in this exchange goes to randomly chosen players, not only
                            // to the first player.
                            this.CueLinesToRandomPlayers(updateContext, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiFirstTime, IXNOLIX.Engine.Symbols.Player, IXNOLIX.Engine.Symbols.Three), oldCyndi, true);
                            IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.LevelBehaviours.Levels.OldCyndi>(updateContext, oldCyndi, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiFirstTime, IXNOLIX.Engine.Symbols.Cyndi, IXNOLIX.Engine.Symbols.Six), character, true);
                            IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.LevelBehaviours.Levels.OldCyndi>(updateContext, oldCyndi, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiFirstTime, IXNOLIX.Engine.Symbols.Cyndi, IXNOLIX.Engine.Symbols.Seven), character, true);
                            return ((sbyte)(((int)(Scenarios.CyndiFirstTime)) + 7));
                        }
                        return ((sbyte)(((int)(Scenarios.CyndiFirstTime)) + 6));
                    }
                case ((sbyte)(((int)(Scenarios.CyndiFirstTime)) + 7)):
                    {
                        if (this.FinishedAllDialogue(updateContext))
                        {
                            IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.LevelBehaviours.Levels.William>(updateContext, william, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiFirstTime, IXNOLIX.Engine.Symbols.William, IXNOLIX.Engine.Symbols.Two), character, true);
                            william.SetState<IXNOLIX.Engine.LevelBehaviours.Levels.William.TalkingState>(updateContext);
                            return ((sbyte)(((int)(Scenarios.CyndiFirstTime)) + 8));
                        }
                        return ((sbyte)(((int)(Scenarios.CyndiFirstTime)) + 7));
                    }
                // Step 8 waits for William's second line to finish, then breaks out to the shared
                // ending. Step 9 matches no case and goes straight to that ending.
                case ((sbyte)(((int)(Scenarios.CyndiFirstTime)) + 8)):
                    {
                        if (!this.FinishedAllDialogue(updateContext))
                        {
                            return ((sbyte)(((int)(Scenarios.CyndiFirstTime)) + 8));
                        }
                        break;
                    }
            }
            // The ending releases the camera, leaves William burping and sets
            // arrivedAtCyndisHouse. That flag stops BeforeUpdate from requesting this scene again
            // and lets SpawnThing drop the fish bowl.
            this.cameraTarget = null;
            william.SetState<William.BurpingState>(updateContext);
            updateContext.GameState.storyProgress.arrivedAtCyndisHouse = true;
            return -1;
        }
        
        /// <summary>
        /// The milk-delivery scene, covering steps 10 to 19. It needs the same five actors as the
        /// first visit, and it looks up the milk carrier again on every tick. It ends by setting
        /// the story flags, unlocking Alexis and autosaving.
        /// </summary>
        public sbyte CyndiMilk(IXNOLIX.Engine.UpdateContext updateContext)
        {
            IXNOLIX.Engine.LevelBehaviours.Levels.William william = GetActor<IXNOLIX.Engine.LevelBehaviours.Levels.William>(updateContext);
            if ((william == null))
            {
                return -1;
            }
            IXNOLIX.Engine.LevelBehaviours.Levels.OldCyndi oldCyndi = GetActor<IXNOLIX.Engine.LevelBehaviours.Levels.OldCyndi>(updateContext);
            if ((oldCyndi == null))
            {
                return -1;
            }
            IXNOLIX.Engine.Actors.Heroes.Alex alex = GetActor<IXNOLIX.Engine.Actors.Heroes.Alex>(updateContext, false);
            if ((alex == null))
            {
                return -1;
            }
            IXNOLIX.Engine.Actors.Heroes.Ryan ryan = GetActor<IXNOLIX.Engine.Actors.Heroes.Ryan>(updateContext, false);
            if ((ryan == null))
            {
                return -1;
            }
            IXNOLIX.Engine.Actors.Character character = IXNOLIX.Engine.Levels.LevelBehaviour.GetFirstPlayer(updateContext);
            if ((character == null))
            {
                return -1;
            }
            // Set only after all five lookups succeed, so a scene that ends early here can still
            // be requested again.
            this.cyndiMilkTriggered = true;
            // Only the first player found holding Milk is used, even if more than one player
            // carries it.
            IXNOLIX.Engine.Actors.Character characterHoldingMilk = null;
            foreach (IXNOLIX.Engine.Actors.Character player in updateContext.players)                
            {
                if ((player.HeldActor is IXNOLIX.Engine.Actors.Weapons.Milk))
                {
                    characterHoldingMilk = player;
                    break;
                }
            }
            switch (this.currentScenarioStep)
            {
                    case ((sbyte)(Scenarios.CyndiMilk)):
                    {
                        IXNOLIX.Engine.Controllers.StoryController alexController = this.GetStoryControllerFor(alex);
                        alexController.MoveTo(updateContext, alex, IXNOLIX.Engine.Symbols.AlexArrive);
                        IXNOLIX.Engine.Controllers.StoryController ryanController = this.GetStoryControllerFor(ryan);
                        ryanController.MoveTo(updateContext, ryan, IXNOLIX.Engine.Symbols.RyanArrive);
                        if ((!alexController.DidArriveGuaranteed(updateContext, alex) 
                                    || !ryanController.DidArriveGuaranteed(updateContext, ryan)))
                        {
                            return ((sbyte)(Scenarios.CyndiMilk));
                        }
                        IXNOLIX.Engine.Navigation.NavigationHelpers.Face(alex, oldCyndi);
                        IXNOLIX.Engine.Navigation.NavigationHelpers.Face(ryan, oldCyndi);
                        return ((sbyte)(((int)(Scenarios.CyndiMilk)) + 1));
                    }
                case ((sbyte)(((int)(Scenarios.CyndiMilk)) + 1)):
                    {
                        // Step 11 checks who holds the milk. With no carrier, Cyndi turns angry
                        // and says her no-milk line. With a carrier, that player speaks first. The
                        // scene goes on to step 12 in both cases.
                        if ((characterHoldingMilk == null))
                        {
                            oldCyndi.SetState<OldCyndi.AngryState>(updateContext);
                            IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.LevelBehaviours.Levels.OldCyndi>(updateContext, oldCyndi, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiMilk, IXNOLIX.Engine.Symbols.Cyndi, IXNOLIX.Engine.Symbols.NoMilk), character, true);
                        }
                        else
                        {
                            IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.Actors.Character>(updateContext, character, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiMilk, IXNOLIX.Engine.Symbols.Player, IXNOLIX.Engine.Symbols.One), oldCyndi, true);
                        }
                        return ((sbyte)(((int)(Scenarios.CyndiMilk)) + 2));
                    }
                case ((sbyte)(((int)(Scenarios.CyndiMilk)) + 2)):
                    {
                        // Step 12 places a milk weapon at the first position tagged Milk, makes it
                        // flash white for 4 frames and plays a level-up cue. If nobody holds milk,
                        // an existing Milk actor is reused, and a new one is created only when
                        // none exists.
                        if (this.FinishedAllDialogue(updateContext))
                        {
                            IXNOLIX.Engine.Actors.Weapons.Weapon spawnedMilk = null;
                            if ((characterHoldingMilk == null))
                            {
                                // The first Milk actor in the level's actor list wins. The loop
                                // variable is reassigned on every pass, so after a pass with no
                                // match spawnedMilk is null.
                                foreach (IXNOLIX.Engine.Actors.Actor actorToSkip in updateContext.GameState.actors)                                
                                {
                                    spawnedMilk = (actorToSkip as IXNOLIX.Engine.Actors.Weapons.Milk);
                                    if ((spawnedMilk != null))
                                    {
                                        spawnedMilk.position = updateContext.GameState.currentLevel.positions[IXNOLIX.Engine.Symbols.Milk][0].position;
                                        spawnedMilk.whiteFlashFrames = 4;
                                        updateContext.PlayCueWorld(IXNOLIX.Engine.CueName.LevelUpSound, spawnedMilk);
                                        break;
                                    }
                                }
                                if ((spawnedMilk == null))
                                {
                                    spawnedMilk = IXNOLIX.Engine.Actors.Weapons.Weapon.Create(updateContext, IXNOLIX.Engine.Story.WeaponType.Milk, updateContext.GameState.currentLevel.positions[IXNOLIX.Engine.Symbols.Milk][0].position);
                                    spawnedMilk.whiteFlashFrames = 4;
                                    updateContext.PlayCueWorld(IXNOLIX.Engine.CueName.LevelUpSound, spawnedMilk);
                                    updateContext.Spawn(spawnedMilk);
                                }
                            }
                            else
                            {
                                // The carrier lets go of the weapon before it is moved, and is
                                // then forced back to the idle state.
                                spawnedMilk = (characterHoldingMilk.HeldActor as IXNOLIX.Engine.Actors.Weapons.Weapon);
                                if ((spawnedMilk != null))
                                {
                                    characterHoldingMilk.ReleaseHoldOn(updateContext, spawnedMilk);
                                    spawnedMilk.position = updateContext.GameState.currentLevel.positions[IXNOLIX.Engine.Symbols.Milk][0].position;
                                    spawnedMilk.whiteFlashFrames = 4;
                                    updateContext.PlayCueWorld(IXNOLIX.Engine.CueName.LevelUpSound, spawnedMilk);
                                    characterHoldingMilk.SetState<IXNOLIX.Engine.Actors.Ambulator.IdleState>(updateContext, true);
                                }
                            }
                            // If no milk weapon could be obtained, William burps and the scene
                            // ends without setting deliveredMilk.
                            if ((spawnedMilk == null))
                            {
                                william.SetState<William.BurpingState>(updateContext);
                                return -1;
                            }
                            IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.LevelBehaviours.Levels.OldCyndi>(updateContext, oldCyndi, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiMilk, IXNOLIX.Engine.Symbols.Cyndi, IXNOLIX.Engine.Symbols.One), character, true);
                            IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.Actors.Character>(updateContext, character, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiMilk, IXNOLIX.Engine.Symbols.Player, IXNOLIX.Engine.Symbols.Two), oldCyndi, true);
                            IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.LevelBehaviours.Levels.OldCyndi>(updateContext, oldCyndi, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiMilk, IXNOLIX.Engine.Symbols.Cyndi, IXNOLIX.Engine.Symbols.Two), character, true);
                            return ((sbyte)(((int)(Scenarios.CyndiMilk)) + 3));
                        }
                        return ((sbyte)(((int)(Scenarios.CyndiMilk)) + 2));
                    }
                case ((sbyte)(((int)(Scenarios.CyndiMilk)) + 3)):
                    {
                        if (this.FinishedAllDialogue(updateContext))
                        {
                            // Step 13: after the milk dialogue, a docile, civilian-team Alexis is
                            // created at the first position tagged Alexis and marked normal.
                            Pixel3D.Position spawnPosition = updateContext.GameState.currentLevel.positions[IXNOLIX.Engine.Symbols.Alexis][0].position;
                            IXNOLIX.Engine.Actors.Bosses.Alexis alexisToSpawn = IXNOLIX.Engine.Actors.Bosses.Alexis.Create(updateContext, spawnPosition, IXNOLIX.Engine.Actors.ControllerType.Docile, IXNOLIX.Engine.Actors.Team.Civilian);
                            alexisToSpawn.normal = true;
                            updateContext.Spawn(alexisToSpawn);
                            return ((sbyte)(((int)(Scenarios.CyndiMilk)) + 4));
                        }
                        return ((sbyte)(((int)(Scenarios.CyndiMilk)) + 3));
                    }
                case ((sbyte)(((int)(Scenarios.CyndiMilk)) + 4)):
                    {
                        // Step 14 keeps returning its own step until an Alexis can be found. It
                        // then walks her to the AlexisArrive position and waits for her to arrive.
                        IXNOLIX.Engine.Actors.Bosses.Alexis alexis = GetActor<IXNOLIX.Engine.Actors.Bosses.Alexis>(updateContext);
                        if ((alexis == null))
                        {
                            return ((sbyte)(((int)(Scenarios.CyndiMilk)) + 4));
                        }
                        IXNOLIX.Engine.Controllers.StoryController alexisController = this.GetStoryControllerFor(alexis);
                        Pixel3D.Position spawnPosition = updateContext.GameState.currentLevel.positions[IXNOLIX.Engine.Symbols.AlexisArrive][0].position;
                        alexisController.MoveTo(updateContext, alexis, spawnPosition);
                        if (!alexisController.DidArriveGuaranteed(updateContext, alexis))
                        {
                            return ((sbyte)(((int)(Scenarios.CyndiMilk)) + 4));
                        }
                        return ((sbyte)(((int)(Scenarios.CyndiMilk)) + 5));
                    }
                case ((sbyte)(((int)(Scenarios.CyndiMilk)) + 5)):
                    {
                        // Step 15 turns Alexis and Cyndi to face each other, sets Alexis angry and
                        // queues their exchange with the player.
                        IXNOLIX.Engine.Actors.Bosses.Alexis alexis = GetActor<IXNOLIX.Engine.Actors.Bosses.Alexis>(updateContext);
                        IXNOLIX.Engine.Navigation.NavigationHelpers.Face(alexis, oldCyndi);
                        alexis.SetState<Alexis.AngryState>(updateContext);
                        IXNOLIX.Engine.Navigation.NavigationHelpers.Face(oldCyndi, alexis);
                        IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.Actors.Bosses.Alexis>(updateContext, alexis, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiMilk, IXNOLIX.Engine.Symbols.Alexis, IXNOLIX.Engine.Symbols.One), oldCyndi, true);
                        IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.Actors.Character>(updateContext, character, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiMilk, IXNOLIX.Engine.Symbols.Player, IXNOLIX.Engine.Symbols.Three), alexis, true);
                        IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.LevelBehaviours.Levels.OldCyndi>(updateContext, oldCyndi, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiMilk, IXNOLIX.Engine.Symbols.Cyndi, IXNOLIX.Engine.Symbols.Three), alexis, true);
                        return ((sbyte)(((int)(Scenarios.CyndiMilk)) + 6));
                    }
                case ((sbyte)(((int)(Scenarios.CyndiMilk)) + 6)):
                    {
                        if (this.FinishedAllDialogue(updateContext))
                        {
                            IXNOLIX.Engine.Actors.Bosses.Alexis alexis = GetActor<IXNOLIX.Engine.Actors.Bosses.Alexis>(updateContext);
                            alexis.SetState<IXNOLIX.Engine.Actors.Bosses.Alexis.SmileState>(updateContext);
                            // Alexis's display name is replaced by the uppercase string for the
                            // Alexis name tag in the current game language.
                            alexis.Name = updateContext.Definitions.GetSingleStringUppercase(new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.Alexis, IXNOLIX.Engine.Symbols.Name), updateContext.GameState.language);
                            IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.Actors.Bosses.Alexis>(updateContext, alexis, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiMilk, IXNOLIX.Engine.Symbols.Alexis, IXNOLIX.Engine.Symbols.Two), null, true);
                            IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.Actors.Heroes.Ryan>(updateContext, ryan, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiMilk, IXNOLIX.Engine.Symbols.Ryan, IXNOLIX.Engine.Symbols.One), oldCyndi, true);
                            IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.Actors.Heroes.Alex>(updateContext, alex, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiMilk, IXNOLIX.Engine.Symbols.Alex, IXNOLIX.Engine.Symbols.One), alexis, true);
                            IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.Actors.Character>(updateContext, character, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiMilk, IXNOLIX.Engine.Symbols.Player, IXNOLIX.Engine.Symbols.Four), oldCyndi, true);
                            IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.LevelBehaviours.Levels.OldCyndi>(updateContext, oldCyndi, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiMilk, IXNOLIX.Engine.Symbols.Cyndi, IXNOLIX.Engine.Symbols.Four), null, true);
                            IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.Actors.Bosses.Alexis>(updateContext, alexis, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiMilk, IXNOLIX.Engine.Symbols.Alexis, IXNOLIX.Engine.Symbols.Three), null, true);
                            return ((sbyte)(((int)(Scenarios.CyndiMilk)) + 7));
                        }
                        return ((sbyte)(((int)(Scenarios.CyndiMilk)) + 6));
                    }
                // Step 17 waits for the last lines, then breaks out to the shared ending. Steps 18
                // and 19 match no case and go straight to it.
                case ((sbyte)(((int)(Scenarios.CyndiMilk)) + 7)):
                    {
                        if (!this.FinishedAllDialogue(updateContext))
                        {
                            return ((sbyte)(((int)(Scenarios.CyndiMilk)) + 7));
                        }
                        break;
                    }
            }
            // The story flags and the Alexis unlock are written before the autosave call, so the
            // save includes them. deliveredMilk also makes act2IntroAlreadyDone false from then
            // on.
            updateContext.GameState.storyProgress.alexisDefeated = true;
            updateContext.GameState.UnlockForEveryone(IXNOLIX.Engine.Actors.CharacterType.Alexis);
            updateContext.GameState.storyProgress.deliveredMilk = true;
            william.SetState<William.BurpingState>(updateContext);
            IXNOLIX.Engine.LocalData.SaveGame.AutoSaveLocallyAfterMilkQuest(updateContext, updateContext.GameState, updateContext.Definitions);
            return -1;
        }
        
        /// <summary>
        /// Adds Alex and Ryan to the level's actor list if no actor of that type is present. This
        /// gives the scene methods the two heroes they need. Alex is skipped once the game has been
        /// won, but Ryan is always checked.
        /// </summary>
        private static void FlashInAlexAndRyanIfNeeded(IXNOLIX.Engine.UpdateContext updateContext)
        {
            if (!updateContext.GameState.storyProgress.WonTheGame)
            {
                bool noAlex = true;
                foreach (IXNOLIX.Engine.Actors.Actor actorToSkip in updateContext.GameState.actors)
                {
                    if ((actorToSkip is IXNOLIX.Engine.Actors.Heroes.Alex))
                    {
                        noAlex = false;
                        break;
                    }
                }
                if (noAlex)
                {
                    // Both heroes use the fail-safe spawn lookup with no reference actor and a
                    // preference for low height. They start in FlashInState.
                    Pixel3D.Position spawnPos = IXNOLIX.Engine.Navigation.SpawnHelpers.GetSpawnPositionFailSafe(updateContext, null, IXNOLIX.Engine.Navigation.PreferSpawnHeight.Low);
                    // Alex is created with a combat controller, while Ryan is created docile. Both
                    // join the good team.
                    IXNOLIX.Engine.Actors.Heroes.Alex newAlex = IXNOLIX.Engine.Actors.Heroes.Alex.Create(updateContext, spawnPos, IXNOLIX.Engine.Actors.ControllerType.Combat, IXNOLIX.Engine.Actors.Team.Good);
                    newAlex.SetState<IXNOLIX.Engine.Actors.MortalHost.FlashInState>(updateContext);
                    // The new hero is added straight to GameState.actors, not through
                    // updateContext.Spawn. This means the Ryan check below already sees this list
                    // as changed.
                    updateContext.GameState.actors.Add(newAlex);
                }
            }
            bool noRyan = true;
            foreach (IXNOLIX.Engine.Actors.Actor actorToSkip in updateContext.GameState.actors)
            {
                if ((actorToSkip is IXNOLIX.Engine.Actors.Heroes.Ryan))
                {
                    noRyan = false;
                    break;
                }
            }
            if (noRyan)
            {
                Pixel3D.Position spawnPos = IXNOLIX.Engine.Navigation.SpawnHelpers.GetSpawnPositionFailSafe(updateContext, null, IXNOLIX.Engine.Navigation.PreferSpawnHeight.Low);
                IXNOLIX.Engine.Actors.Heroes.Ryan newRyan = IXNOLIX.Engine.Actors.Heroes.Ryan.Create(updateContext, spawnPos, IXNOLIX.Engine.Actors.ControllerType.Docile, IXNOLIX.Engine.Actors.Team.Good);
                newRyan.SetState<IXNOLIX.Engine.Actors.MortalHost.FlashInState>(updateContext);
                updateContext.GameState.actors.Add(newRyan);
            }
        }
        
        /// <summary>
        /// The act-three scene, covering steps 20 to 29. Its flag is set before the lookups, and
        /// any missing actor ends it with -1. The scene ends by setting arrivedAtCyndisHouseInAct3,
        /// which BeginLevel and BeforeUpdate both read.
        /// </summary>
        public sbyte CyndiClonePlot(IXNOLIX.Engine.UpdateContext updateContext)
        {
            this.cyndiCloneTriggered = true;
            IXNOLIX.Engine.LevelBehaviours.Levels.William william = GetActor<IXNOLIX.Engine.LevelBehaviours.Levels.William>(updateContext);
            if ((william == null))
            {
                return -1;
            }
            IXNOLIX.Engine.LevelBehaviours.Levels.OldCyndi oldCyndi = GetActor<IXNOLIX.Engine.LevelBehaviours.Levels.OldCyndi>(updateContext);
            if ((oldCyndi == null))
            {
                return -1;
            }
            IXNOLIX.Engine.Actors.Character character = IXNOLIX.Engine.Levels.LevelBehaviour.GetFirstPlayer(updateContext);
            if ((character == null))
            {
                return -1;
            }
            IXNOLIX.Engine.Actors.Heroes.Alex alex = GetActor<IXNOLIX.Engine.Actors.Heroes.Alex>(updateContext, false);
            if ((alex == null))
            {
                return -1;
            }
            IXNOLIX.Engine.Actors.Heroes.Ryan ryan = GetActor<IXNOLIX.Engine.Actors.Heroes.Ryan>(updateContext, false);
            if ((ryan == null))
            {
                return -1;
            }
            // After the first step, Cyndi turns toward the nearest player on every tick. William
            // does the same except while he is in ExplodeState, so his explosion keeps its facing.
            if ((this.currentScenarioStep > ((sbyte)(Scenarios.CyndiClonePlot))))
            {
                IXNOLIX.Engine.FacingHelper.FaceClosestPlayerForStory(oldCyndi, updateContext);
                if (!(william.CurrentState is IXNOLIX.Engine.LevelBehaviours.Levels.William.ExplodeState))
                {
                    IXNOLIX.Engine.FacingHelper.FaceClosestPlayerForStory(william, updateContext);
                }
            }
            switch (this.currentScenarioStep)
            {
                    // Step 20 is the same greeting as step 0, but it also points the camera at
                    // OldCyndi at once.
                    case ((sbyte)(Scenarios.CyndiClonePlot)):
                    {
                        IXNOLIX.Engine.Navigation.NavigationHelpers.Face(oldCyndi, william);
                        oldCyndi.SpawnCharm(updateContext, IXNOLIX.Engine.Actors.CharmType.MasterWords);
                        william.SpawnCharm(updateContext, IXNOLIX.Engine.Actors.CharmType.MasterWords);
                        IXNOLIX.Engine.Navigation.NavigationHelpers.Face(william, oldCyndi);
                        this.cameraTarget = oldCyndi;
                        return ((sbyte)(((int)(Scenarios.CyndiClonePlot)) + 1));
                    }
                case ((sbyte)(((int)(Scenarios.CyndiClonePlot)) + 1)):
                    {
                        IXNOLIX.Engine.Controllers.StoryController alexController = this.GetStoryControllerFor(alex);
                        alexController.MoveTo(updateContext, alex, IXNOLIX.Engine.Symbols.AlexArrive);
                        IXNOLIX.Engine.Controllers.StoryController ryanController = this.GetStoryControllerFor(ryan);
                        ryanController.MoveTo(updateContext, ryan, IXNOLIX.Engine.Symbols.RyanArrive);
                        if ((!alexController.DidArriveGuaranteed(updateContext, alex) 
                                    || !ryanController.DidArriveGuaranteed(updateContext, ryan)))
                        {
                            return ((sbyte)(((int)(Scenarios.CyndiClonePlot)) + 1));
                        }
                        IXNOLIX.Engine.Navigation.NavigationHelpers.Face(alex, oldCyndi);
                        IXNOLIX.Engine.Navigation.NavigationHelpers.Face(ryan, oldCyndi);
                        return ((sbyte)(((int)(Scenarios.CyndiClonePlot)) + 2));
                    }
                case ((sbyte)(((int)(Scenarios.CyndiClonePlot)) + 2)):
                    {
                        // Step 22 keeps returning its own step until WaitFor(120) reports true.
                        if (this.WaitFor(120))
                        {
                            return ((sbyte)(((int)(Scenarios.CyndiClonePlot)) + 3));
                        }
                        return ((sbyte)(((int)(Scenarios.CyndiClonePlot)) + 2));
                    }
                case ((sbyte)(((int)(Scenarios.CyndiClonePlot)) + 3)):
                    {
                        IXNOLIX.Engine.FacingHelper.FaceClosestPlayerForStory(oldCyndi, updateContext);
                        IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.Actors.Character>(updateContext, character, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiClonePlot, IXNOLIX.Engine.Symbols.Player, IXNOLIX.Engine.Symbols.One), oldCyndi, true);
                        IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.LevelBehaviours.Levels.OldCyndi>(updateContext, oldCyndi, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiClonePlot, IXNOLIX.Engine.Symbols.Cyndi, IXNOLIX.Engine.Symbols.One), character, true);
                        IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.Actors.Character>(updateContext, character, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiClonePlot, IXNOLIX.Engine.Symbols.Player, IXNOLIX.Engine.Symbols.Two), oldCyndi, true);
                        IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.LevelBehaviours.Levels.OldCyndi>(updateContext, oldCyndi, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiClonePlot, IXNOLIX.Engine.Symbols.Cyndi, IXNOLIX.Engine.Symbols.Two), character, true);
                        IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.Actors.Character>(updateContext, character, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiClonePlot, IXNOLIX.Engine.Symbols.Player, IXNOLIX.Engine.Symbols.Three), oldCyndi, true);
                        IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.LevelBehaviours.Levels.OldCyndi>(updateContext, oldCyndi, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiClonePlot, IXNOLIX.Engine.Symbols.Cyndi, IXNOLIX.Engine.Symbols.Three), character, true);
                        IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.Actors.Character>(updateContext, character, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiClonePlot, IXNOLIX.Engine.Symbols.Player, IXNOLIX.Engine.Symbols.Four), oldCyndi, true);
                        IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.LevelBehaviours.Levels.OldCyndi>(updateContext, oldCyndi, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiClonePlot, IXNOLIX.Engine.Symbols.Cyndi, IXNOLIX.Engine.Symbols.Four), character, true);
                        // The easter-egg flag stays on while the eight lines of step 23 play, and
                        // step 24 clears it.
                        william.easterEggActive = true;
                        return ((sbyte)(((int)(Scenarios.CyndiClonePlot)) + 4));
                    }
                case ((sbyte)(((int)(Scenarios.CyndiClonePlot)) + 4)):
                    {
                        if (this.FinishedAllDialogue(updateContext))
                        {
                            // Every player gets a MushroomBomb charm. Alex and Ryan get one only
                            // when they are not players, so a hero controlled by a player does not
                            // get a second charm.
                            foreach (IXNOLIX.Engine.Actors.Character player in updateContext.players)                            
                            {
                                player.SpawnCharm(updateContext, IXNOLIX.Engine.Actors.CharmType.MushroomBomb);
                            }
                            if (!alex.IsPlayer)
                            {
                                alex.SpawnCharm(updateContext, IXNOLIX.Engine.Actors.CharmType.MushroomBomb);
                            }
                            if (!ryan.IsPlayer)
                            {
                                ryan.SpawnCharm(updateContext, IXNOLIX.Engine.Actors.CharmType.MushroomBomb);
                            }
                            this.cameraTarget = william;
                            william.easterEggActive = false;
                            william.SetState<IXNOLIX.Engine.LevelBehaviours.Levels.William.ExplodeState>(updateContext);
                            return ((sbyte)(((int)(Scenarios.CyndiClonePlot)) + 5));
                        }
                        return ((sbyte)(((int)(Scenarios.CyndiClonePlot)) + 4));
                    }
                case ((sbyte)(((int)(Scenarios.CyndiClonePlot)) + 5)):
                    {
                        // Step 25 holds until William's current animation, the explosion, is done.
                        // It then clears the mushroom charms.
                        if (william.currentAnimation.Done)
                        {
                            foreach (IXNOLIX.Engine.Actors.Character player in updateContext.players)                            
                            {
                                player.DismissCharms(updateContext);
                            }
                            if (!ryan.IsPlayer)
                            {
                                ryan.DismissCharms(updateContext);
                            }
                            // Alex gets a NoCharm charm instead of a dismissal. Unlike Ryan, Alex
                            // is not checked for being a player here.
                            alex.SpawnCharm(updateContext, IXNOLIX.Engine.Actors.CharmType.NoCharm);
                            IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.LevelBehaviours.Levels.OldCyndi>(updateContext, oldCyndi, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiClonePlot, IXNOLIX.Engine.Symbols.Cyndi, IXNOLIX.Engine.Symbols.Five), character, true);
                            // The final argument here is false only when the first player is Alex.
                            IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.Actors.Character>(updateContext, character, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiClonePlot, IXNOLIX.Engine.Symbols.Player, IXNOLIX.Engine.Symbols.Five), oldCyndi, !(character is IXNOLIX.Engine.Actors.Heroes.Alex));
                            IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.LevelBehaviours.Levels.OldCyndi>(updateContext, oldCyndi, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiClonePlot, IXNOLIX.Engine.Symbols.Cyndi, IXNOLIX.Engine.Symbols.Six), character, true);
                            return ((sbyte)(((int)(Scenarios.CyndiClonePlot)) + 6));
                        }
                        return ((sbyte)(((int)(Scenarios.CyndiClonePlot)) + 5));
                    }
                case ((sbyte)(((int)(Scenarios.CyndiClonePlot)) + 6)):
                    {
                        if (this.FinishedAllDialogue(updateContext))
                        {
                            character.SpawnCharm(updateContext, IXNOLIX.Engine.Actors.CharmType.MasterMushrooms);
                            // The player's sixth line is cued with false as its last argument,
                            // unlike the true used for most lines.
                            IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.Actors.Character>(updateContext, character, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiClonePlot, IXNOLIX.Engine.Symbols.Player, IXNOLIX.Engine.Symbols.Six), oldCyndi, false);
                            IXNOLIX.Engine.Levels.LevelBehaviour.CueLines<IXNOLIX.Engine.LevelBehaviours.Levels.OldCyndi>(updateContext, oldCyndi, new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.CyndiClonePlot, IXNOLIX.Engine.Symbols.Cyndi, IXNOLIX.Engine.Symbols.Seven), character, true);
                            return ((sbyte)(((int)(Scenarios.CyndiClonePlot)) + 7));
                        }
                        return ((sbyte)(((int)(Scenarios.CyndiClonePlot)) + 6));
                    }
                case ((sbyte)(((int)(Scenarios.CyndiClonePlot)) + 7)):
                    {
                        if (!this.FinishedAllDialogue(updateContext))
                        {
                            return ((sbyte)(((int)(Scenarios.CyndiClonePlot)) + 7));
                        }
                        break;
                    }
            }
            // Clearing the camera and setting the act-three flag finishes the scene. On later
            // visits BeginLevel starts William in DefeatedState, and BeforeUpdate no longer
            // chooses this scene.
            this.cameraTarget = null;
            updateContext.GameState.storyProgress.arrivedAtCyndisHouseInAct3 = true;
            return -1;
        }
    }
}
