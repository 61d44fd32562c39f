/*
 * Fills in GameplaySettingsMenu's hooks for language, typing speed and friendly fire, editing the
 * base class's pending fields and writing them to LocalSettings. Leaving is refused while any of
 * the three differs from its stored value, and Apply and Reset both save the settings file.
 */
using System;
using Common;
using Pixel3D;
using IXNOLIX.Engine.LocalData;

namespace IXNOLIX.Engine.UI.Options
{
    public class LocalGameplaySettingsMenu : GameplaySettingsMenu, IDrawableGameMenuHost, IGameMenuHost, IAbandonChanges, ISubMenu
    {

        public LocalGameplaySettingsMenu(GameMenu parent, OptionsMenu optionsMenu, Language language, TypingSpeed typeSpeed, bool friendlyFire) :
            base(parent, optionsMenu, language, typeSpeed, friendlyFire)
        {

        }

        /// <summary>
        /// Dirty when language, typing speed or friendly fire differs from LocalSettings: it plays
        /// the negative cue and stays. Otherwise it leaves through AbandonChanges; with no settings
        /// it returns true without leaving.
        /// </summary>
        protected override bool TryAbandonChanges(IReadOnlyContext context, IAudioPlayer audioPlayer)
        {
            LocalSettings localSettings;
            if (context.TryGetLocalSettings(out localSettings))
            {
                IsDirty = typeSpeed != localSettings.typeSpeed || language != localSettings.language || friendlyFire != localSettings.friendlyFire;

                if (IsDirty)
                {
                    audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
                    return false;
                }
                AbandonChanges();
            }
            return true;
        }

        /// <summary>
        /// LanguageExtensions writes the stepped language straight into the field, and its result
        /// is passed on.
        /// </summary>
        protected override bool NextLanguage()
        {
            return LanguageExtensions.NextLanguage(this.language, out this.language);
        }

        protected override bool PreviousLanguage()
        {
            return LanguageExtensions.PreviousLanguage(this.language, out this.language);
        }

        /// <summary>
        /// Cycles Slow, Medium, Fast and back to Slow; any other value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        protected override bool IncreaseTypeSpeed()
        {
            switch (typeSpeed)
            {
                case TypingSpeed.Slow:
                    typeSpeed = TypingSpeed.Medium;
                    break;
                
                case TypingSpeed.Medium:
                     typeSpeed = TypingSpeed.Fast;
                     break;
                
                case TypingSpeed.Fast:
                     typeSpeed = TypingSpeed.Slow;
                     break;
                
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return true;
        }

        /// <summary>
        /// Runs the reverse cycle: Fast to Medium to Slow to Fast.
        /// </summary>
        protected override bool DecreaseTypeSpeed()
        {
            switch (typeSpeed)
            {
                case TypingSpeed.Slow:
                    typeSpeed = TypingSpeed.Fast;
                    break;
                
                case TypingSpeed.Medium:
                    typeSpeed = TypingSpeed.Slow;
                     break;
                
                case TypingSpeed.Fast:
                    typeSpeed = TypingSpeed.Medium;
                     break;
                
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return true;
        }

        protected override bool ToggleFriendlyFire()
        {
            friendlyFire = !friendlyFire;
            return true;
        }

        /// <summary>
        /// Only the three gameplay values are copied before the file is saved.
        /// </summary>
        protected override void ApplyChanges(IReadOnlyContext context)
        {
            LocalSettings localSettings;
            if (!context.TryGetLocalSettings(out localSettings))
            {
                return;
            }

            localSettings.language = language;
            localSettings.typeSpeed = typeSpeed;
            localSettings.friendlyFire = friendlyFire;
            localSettings.WriteToFile();
        }

        /// <summary>
        /// Sets both the stored and pending speed to Medium and friendly fire to off, so the rows
        /// match the file; the language is left unchanged.
        /// </summary>
        protected override void ResetToDefaults(IReadOnlyContext context)
        {
            LocalSettings localSettings;
            if (!context.TryGetLocalSettings(out localSettings))
            {
                return;
            }

            localSettings.typeSpeed = typeSpeed = TypingSpeed.Medium;
            localSettings.friendlyFire = friendlyFire = false;
            localSettings.WriteToFile();
        }
    }
}
