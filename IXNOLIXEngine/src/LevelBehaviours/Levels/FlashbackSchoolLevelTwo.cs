/*
 * Runs the school flashback level that brings Tex in as a boss. Once the level is cleared and
 * story progress says Tex should appear, BeforeUpdate waits for a player within 100 on X of the
 * "Tex" position. Then it spawns Tex and starts the TexBossFight scenario. ScenarioTick drives
 * TexBossFight step by step: a short wait, a one-time Tex tutorial popup, bats for unarmed
 * players, a one-time weapon tutorial, Tex's lines and finally the boss fight. Tex gets empty
 * input for the whole scenario, and interrupting him jumps straight to the fight.
 */
namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
    using System;
    using Microsoft.Xna.Framework;
    using Pixel3D;
    using Pixel3D.Animations;
    using IXNOLIX.Engine.Actors;
    using IXNOLIX.Engine.Actors.OG;
    using IXNOLIX.Engine.Controllers;
    using IXNOLIX.Engine.Levels;
    using IXNOLIX.Engine.Story;
    using IXNOLIX.Engine.Unlocks;

    // The player must first take on Tex.

    internal class FlashbackSchoolLevelTwo : FlashbackLevel, IAmActZeroContent
    {
        public override int FlashbackAiEffectHeight { get { return 100; } }

        /// <summary>
        /// Set when Tex is spawned; it keeps BeforeUpdate from spawning him again, and it tells
        /// TexBossFight to look him up.
        /// </summary>
        private bool texAppeared;

        #region Update routine

        /// <summary>
        /// Checks every tick, after base.BeforeUpdate, until Tex has spawned.
        /// </summary>
        public override void BeforeUpdate(UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);

            if (this.texAppeared == false && LevelIsCleared(updateContext))
            {
                if (updateContext.GameState.storyProgress.ShouldTexAppear)
                {
                    if (this.texAppeared == false)
                    {
                        // time to tell the other player the boss is here!
                        updateContext.GameState.SetMusicToCharacterTheme(updateContext, updateContext.Definitions.tex, true, this);

                        var bossPosition = updateContext.GameState.currentLevel.positions["Tex"][0].position;

                        foreach (var player in updateContext.players)
                        {
                            // Distance is measured on X only, from player.position.ToWorldZero.
                            // For example, X 450 against a Tex position at X 520 gives 70, which
                            // is under 100, so Tex spawns.
                            var pos = player.position.ToWorldZero;
                            var dist = Math.Abs(pos.X - bossPosition.X);

                            if (dist < 100)
                            {
                                var tex = Tex.CreateBoss(updateContext, bossPosition, Team.Evil);
                                updateContext.GameState.actors.Add(tex);

                                this.SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.TexBossFight);
                                this.texAppeared = true;
                                // The break stops a second nearby player from spawning another Tex
                                // in the same tick.
                                break;
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region OG Scenarios

        private enum Scenarios : sbyte
        {
            None = -1,
            TexBossFight = 0,
        }

        public override bool IsInStoryMode(UpdateContext updateContext, IController controller, Ambulator owner)
        {
            return owner is Tex && this.currentScenarioStep != -1;
        }

        /// <summary>
        /// Tex is handed InputState.None on every tick he is under story control; any other owner
        /// goes to the base rule.
        /// </summary>
        public override bool GetStoryModeControl(UpdateContext updateContext, IController controller, Ambulator owner, fwd.rollback.InputState lastInputState, out fwd.rollback.InputState nextInputState)
        {
            if (owner is Tex)
            {
                nextInputState = fwd.rollback.InputState.None;
                return true;
            }

            return base.GetStoryModeControl(updateContext, controller, owner, lastInputState, out nextInputState);
        }

        public override sbyte ScenarioTick(UpdateContext updateContext)
        {
            if (this.currentScenarioStep >= 0)
                return this.TexBossFight(updateContext);

            return -1;
        }

        /// <summary>
        /// Steps: 0 waits, 1 and 2 show the Tex tutorial, 3 arms players, 4 waits, 5 and 6 show the
        /// weapon tutorial, 7 cues Tex's lines, and 8 starts the fight when the lines end.
        /// </summary>
        public sbyte TexBossFight(UpdateContext updateContext)
        {
            var player = GetFirstPlayer(updateContext);
            if (player == null)
                return -1;

            Tex tex = null;
            // Tex is looked up only after he has spawned; if he spawned but is now gone, the
            // scenario ends.
            if (this.texAppeared)
            {
                // Get a copy of the boss object.
                // If there's no boss, or he just released us, then:
                tex = GetActor<Tex>(updateContext, true);
                if (tex == null)
                    return -1;

                // we want to make sure the boss stays
                // facing the correct way after the dialogue
                FacingHelper.FaceBestCombatTarget(tex, updateContext);

                // Check if the player has interrupted me early!
                if (WasInterrupted<Tex>(tex, updateContext))
                {
                    // An interruption at any step skips the remaining tutorials and dialogue and
                    // starts the fight.
                    FightHelper.StartBossFight(this, tex, updateContext);
                    return -1;
                }
            }

            switch (currentScenarioStep)
            {
                // Tex slides in
                case (sbyte)Scenarios.TexBossFight:
                    cameraTarget = tex;
                    if (this.WaitFor(30))
                    {
                        return 1;
                    }
                    return 0;

                // Tex tutorial
                case 1:
                    // The popup goes to the first player's controller only, and only while
                    // firstTimeTexTutorial is false; otherwise step 2 is skipped.
                    if (!updateContext.GameState.storyProgress.firstTimeTexTutorial)
                    {
                        PlayerController playerController = (PlayerController)player.controller;
                        this.PopUp(updateContext, playerController.playerIndex, Symbols.TexTutorial, null);
                        return 2;
                    }
                    else
                    {
                        return 3;
                    }
                // wait until the popup is off
                case 2:
                    // Holds here while a popup is open; the tutorial flag is set only after it
                    // closes.
                    if (this.popupMenu != null)
                        return 2;

                    // Popup is now off
                    updateContext.GameState.storyProgress.firstTimeTexTutorial = true;

                    return 3;
                case 3:
                    // Give the player a weapon if he's unarmed
                    foreach (var character in updateContext.players)
                    {
                        // Every player with empty hands gets a bat; armed players keep what they
                        // hold.
                        if (character.HeldActor == null)
                        {
                            character.EquipWeapon(updateContext, WeaponType.Bat, true);
                        }
                    }

                    return 4;
                case 4:
                    // Wait for a bit
                    if (this.WaitFor(60))
                        return 5;

                    return 4;
                case 5:
                    // Weapon tutorial
                    if (!updateContext.GameState.storyProgress.firstTimeWeaponTutorial)
                    {
                        PlayerController playerController = (PlayerController)player.controller;
                        this.PopUp(updateContext, playerController.playerIndex, Symbols.WeaponTutorial, null);
                        return 6;
                    }
                    else
                    {
                        return 7;
                    }

                case 6:
                    // wait until the popup is off
                    if (this.popupMenu != null)
                        return 6;

                    // Popup is now off
                    updateContext.GameState.storyProgress.firstTimeWeaponTutorial = true;

                    return 7;

                case 7:
                    // Play dialogue + Fight!
                    if (tex != null)
                    {
                        // If Tex was beaten before in story progress, he speaks CurtainCall lines;
                        // otherwise he speaks Entrance lines.
                        if (updateContext.GameState.storyProgress.texDefeated)
                        {
                            LevelBehaviour.CueLines<Tex>(updateContext, tex, new TagSet(Symbols.Tex, Symbols.CurtainCall), null, true);
                        }
                        else
                        {
                            LevelBehaviour.CueLines<Tex>(updateContext, tex, new TagSet(Symbols.Tex, Symbols.Entrance), null, true);
                        }
                    }

                    return 8;
                case 8:
                    if (FinishedMyDialogue(tex, updateContext))
                    {
                        FightHelper.StartBossFight(this, tex, updateContext);
                        return -1;
                    }
                    return 8;
            }

            return -1;
        }

        #endregion
    }
}
