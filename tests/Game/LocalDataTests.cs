/*
 * Tests that the engine's local data (settings, input bindings and save games) reads back with the
 * values it was written with. Each test runs inside fixture.InNewDirectory, and its first reads
 * expect no files yet. Unreadable files are also planted: a bad settings file must throw and be
 * moved aside, and a bad save must be skipped by the save list. The last test builds a running
 * game state, sets the act 1 conditions, swaps player 0 to a hero and gives it money, then checks
 * what the story's auto save wrote.
 */
using System;
using System.IO;
using System.Linq;
using Common;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.LocalData;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.Unlocks;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// The xUnit "Game" collection shares one GameFixture among its test classes, and xUnit does
    /// not run tests of one collection in parallel.
    /// </summary>
    [Collection("Game")]
    public class LocalDataTests
    {
        /// <summary>
        /// The shared fixture supplies the definitions, new game states and the directory wrapper
        /// used by every test here.
        /// </summary>
        readonly GameFixture fixture;
        public LocalDataTests(GameFixture fixture) { this.fixture = fixture; }

        /// <summary>
        /// With no settings file there are no settings to read; what is written reads back; a file
        /// that cannot be read throws, and is moved aside as the start does with it.
        /// </summary>
        [Fact]
        public void SettingsRoundTripAndABadFileIsMovedAside()
        {
            fixture.InNewDirectory(() =>
            {
                // Before anything is written, reading answers null rather than a default settings
                // object.
                Assert.Null(LocalSettings.ReadFromFile(null));

                // Every field the tuple compare below reads is set here, so each one is checked
                // through a write and a read.
                var settings = new LocalSettings(null)
                {
                    musicVolume = 0.25f, sfxVolume = 0.5f, typeSpeed = TypingSpeed.Fast, displayDamage = true, friendlyFire = true,
                    retrosity = true, isFullScreen = false, screenWidth = 1280, screenHeight = 720, language = Language.JaJp,
                    playerName = "Tester", rumble = false,
                };
                settings.WriteToFile();
                var back = LocalSettings.ReadFromFile(null);
                Assert.Equal((0.25f, 0.5f, TypingSpeed.Fast, true, true, true, false, 1280, 720, Language.JaJp, "Tester", false),
                    (back.musicVolume, back.sfxVolume, back.typeSpeed, back.displayDamage, back.friendlyFire, back.retrosity, back.isFullScreen,
                     back.screenWidth, back.screenHeight, back.language, back.playerName, back.rumble));

                // Three arbitrary bytes replace the good file, so the next read throws instead of
                // answering null.
                File.WriteAllBytes("settings.dat", new byte[] { 1, 2, 3 });
                var error = Assert.ThrowsAny<Exception>(() => LocalSettings.ReadFromFile(null));
                // WriteBadFile gets the read error; afterwards settings.dat must be gone and
                // exactly one settings-bad-*.dat file must exist, so reading again answers null as
                // it does with no file.
                LocalSettings.WriteBadFile(error);
                Assert.False(File.Exists("settings.dat"));
                Assert.Single(Directory.GetFiles(".", "settings-bad-*.dat"));
                Assert.Null(LocalSettings.ReadFromFile(null));
            });
        }

        /// <summary>
        /// Without a bindings file the default profiles stand; a new keyboard profile with a key
        /// changed, and the profiles chosen, read back.
        /// </summary>
        [Fact]
        public void InputBindingsRoundTrip()
        {
            fixture.InNewDirectory(() =>
            {
                // With no bindings file, reading still yields at least one keyboard and one game
                // pad profile.
                var bindings = InputBindings.ReadFromFileAndSync();
                Assert.NotEmpty(bindings.KeyboardProfiles);
                Assert.NotEmpty(bindings.GamePadProfiles);
                // The count before the add becomes the index of the new profile, which is chosen
                // below and checked after the read.
                int profiles = bindings.KeyboardProfiles.Count;

                var mine = InputBindings.CreateNewKeyboardProfile();
                mine.Name = "Mine";
                // The map is indexed by the player button cast to int; F5 is read back from the
                // same slot.
                mine.KeyboardMap[0][(int)PlayerButton.Jump].Value = Keys.F5;
                bindings.KeyboardProfiles.Add(mine);
                bindings.KeyboardProfileIndex = profiles;
                bindings.GamePadProfileIndices[2] = 0;
                bindings.WriteToFileAndSync();

                var back = InputBindings.ReadFromFileAndSync();
                Assert.Equal(profiles + 1, back.KeyboardProfiles.Count);
                Assert.Equal(profiles, back.KeyboardProfileIndex);
                Assert.Equal("Mine", back.KeyboardProfiles[profiles].Name);
                Assert.Equal(Keys.F5, back.KeyboardProfiles[profiles].KeyboardMap[0][(int)PlayerButton.Jump].Value);
            });
        }

        /// <summary>
        /// A save game with its story progress and a hero's progress is written to the saves
        /// folder and read back; the list of saves skips files that cannot be read.
        /// </summary>
        [Fact]
        public void SaveGameAndStoryProgressRoundTrip()
        {
            fixture.InNewDirectory(() =>
            {
                var definitions = fixture.Definitions;
                // The language given here is checked on the preview read back.
                var save = SaveGame.NewGame(definitions, Language.ZhCn, beta: false, exclusiveKunioRiki: false);
                var level = definitions.levels["levels\\rchs-level-1"];
                save.storyProgress.lastLevel = level;
                save.storyProgress.lastLevelTargetSpawn = "RCHSGym";
                save.storyProgress.aboboDefeated = true;
                // Assert.Equal compares the stored weapon lists item by item, so the read weapon
                // must equal the written one by StoredWeapon's own equality.
                save.storyProgress.storedWeapons.Add(level, new System.Collections.Generic.List<StoredWeapon> { new StoredWeapon(WeaponType.Bat, new Pixel3D.Position(1, 2, 3), true) });
                var hero = save.unlocks.GetHeroIfUnlockedLazyCreate(CharacterType.Alex);
                hero.Xp = 1234;
                hero.UnlockMove(3);
                save.selectedCharacters[0] = new SelectedCharacter(CharacterType.Alex);
                // Twelve custom names with only index 3 set, so the null entries must be written
                // and read without losing the one name.
                save.customNames = Enumerable.Range(0, 12).Select(i => i == 3 ? "Name3" : null).ToArray();

                save.RoundTripCheck(definitions);
                save.WriteToFile(definitions);
                Assert.True(File.Exists(Path.Combine(SaveGame.GetSavesDirectory(), save.filename)));

                // A three byte file beside the good save; Assert.Single shows the listing drops it
                // and still returns the good save.
                File.WriteAllBytes(Path.Combine(SaveGame.GetSavesDirectory(), "savegame0.sav"), new byte[] { 1, 2, 3 });
                var back = Assert.Single(SaveGame.LoadSaveGamePreviews(definitions));
                Assert.Equal(save.filename, back.filename);
                Assert.Equal(Language.ZhCn, back.language);
                Assert.Same(level, back.storyProgress.lastLevel);
                Assert.Equal("RCHSGym", back.storyProgress.lastLevelTargetSpawn);
                Assert.True(back.storyProgress.aboboDefeated);
                Assert.Equal(save.storyProgress.storedWeapons[level], back.storyProgress.storedWeapons[level]);
                Assert.Equal("Name3", back.customNames[3]);
                Assert.Equal(CharacterType.Alex, back.selectedCharacters[0].characterType);
                var heroBack = back.unlocks.GetHeroIfUnlockedAndHasData(CharacterType.Alex);
                Assert.Equal(1234, heroBack.Xp);
                // Move 3 was unlocked and move 4 was not, so unlocking one move must not mark
                // another.
                Assert.True(heroBack.IsMoveUnlocked(3));
                Assert.False(heroBack.IsMoveUnlocked(4));
            });
        }

        /// <summary>
        /// The story's auto save writes the play where the story says to resume: the resume point,
        /// the story flags, the players and their hero's money. In act 0 only Kunio and Riki can
        /// be played; a hero asked for joins once act 1 has begun.
        /// </summary>
        [Fact]
        public void PlayIsSavedLocallyAndReadBack()
        {
            fixture.InNewDirectory(() =>
            {
                var definitions = fixture.Definitions;
                var gsm = fixture.NewGameState(GameFixture.QuietLevel, CharacterType.Alex);
                var uc = gsm.updateContext;
                // Alex was asked for, but in act 0 the player is given Kunio or Riki instead.
                Assert.Contains(uc.players[0].Type, new[] { CharacterType.Kunio, CharacterType.Riki });

                uc.TryGetLocalSettings(out LocalSettings settings);
                // Only after the act 1 conditions are set does removing and re-adding player 0
                // with the save's unlocks give Alex.
                gsm.GameState.storyProgress.SetAct1Conditions();
                gsm.LocalRemovePlayer(0);
                gsm.LocalAddPlayer(0, settings.currentSave.unlocks, CharacterType.Alex, 0);
                var player = uc.players[0];
                Assert.Equal(CharacterType.Alex, player.Type);
                GameFixture.Run(gsm, 60);
                ((IXNOLIX.Engine.Controllers.PlayerController)player.controller).SetMoney(1234);

                // The update context is refilled from the game state, with no input, before the
                // auto save reads it.
                gsm.GameState.FillUpdateContextNoInput(uc, true);
                SaveGame.AutoSaveLocallyAfterSavingRudy(uc, gsm.GameState, definitions);

                var back = Assert.Single(SaveGame.LoadSaveGamePreviews(definitions));
                // The test set none of these three story values itself: the resume level, its
                // spawn and Ivan's defeat are read back as the story state gave them.
                Assert.Same(definitions.levels["levels\\rchs-gym"], back.storyProgress.lastLevel);
                Assert.Equal("RCHSLobby", back.storyProgress.lastLevelTargetSpawn);
                Assert.True(back.storyProgress.ivanDefeated);
                Assert.Equal(CharacterType.Alex, back.selectedCharacters[0].characterType);
                var hero = back.unlocks.GetHeroIfUnlockedAndHasData(CharacterType.Alex);
                // The 1234 set on the controller is saved as the money of the hero's one backpack.
                Assert.Equal(1234, Assert.Single(hero.backpacks).money);
            });
        }
    }
}
