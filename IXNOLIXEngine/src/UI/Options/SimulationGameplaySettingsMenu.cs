/*
 * A gameplay-settings screen whose edits go to the running game state instead of to local
 * settings. Language, typing speed and friendly fire are cycled on fields inherited from
 * GameplaySettingsMenu, and ApplyChanges writes them to context.GameState. Cancelling never asks
 * for confirmation, and reset writes its defaults straight to the game state.
 */
using System;
using Common;
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.LocalData;
using IXNOLIX.Engine.UI.Helpers;

namespace IXNOLIX.Engine.UI.Options
{
	/// <summary>
	/// Screen actually used in simulation. No changes are committed. Normal options cannot be changed either.
	/// </summary>
	public class SimulationGameplaySettingsMenu : GameplaySettingsMenu, IDrawableGameMenuHost, IGameMenuHost, IAbandonChanges, ISubMenu
	{
		public SimulationGameplaySettingsMenu(GameMenu parent, OptionsMenu optionsMenu, Language language, TypingSpeed typeSpeed, bool friendlyFire)
			: base(parent, optionsMenu, language, typeSpeed, friendlyFire)
		{
		}

		/// <summary>
		/// Always leaves at once, so edits that were not applied are dropped without a prompt.
		/// </summary>
		protected override bool TryAbandonChanges(IReadOnlyContext context, IAudioPlayer audioPlayer)
		{
			AbandonChanges();
			return true;
		}

		/// <summary>
		/// Delegates to LanguageExtensions, which writes the new value into the inherited language
		/// field and returns its bool result.
		/// </summary>
		protected override bool NextLanguage()
		{
			return LanguageExtensions.NextLanguage(language, out language);
		}

		protected override bool PreviousLanguage()
		{
			return LanguageExtensions.PreviousLanguage(language, out language);
		}

		/// <summary>
		/// Cycles Slow → Medium → Fast → Slow; any other enum value throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		protected override bool IncreaseTypeSpeed()
		{
			switch (typeSpeed) {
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
		/// Reverse cycle: Fast → Medium → Slow → Fast.
		/// </summary>
		protected override bool DecreaseTypeSpeed()
		{
			switch (typeSpeed) {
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

		protected override void ApplyChanges(IReadOnlyContext context)
		{
			// The values are written straight into the live game state; typeSpeed is stored as its
			// byte enum value.
			context.GameState.language = language;
			context.GameState.typeSpeed = (byte) typeSpeed;
			context.GameState.friendlyFire = friendlyFire;
		}

		/// <summary>
		/// Sets Medium speed and friendly fire off, and leaves language unchanged. The local
		/// typeSpeed and friendlyFire fields are updated too, so the screen matches.
		/// </summary>
		protected override void ResetToDefaults(IReadOnlyContext context)
		{
			context.GameState.typeSpeed = (byte) (typeSpeed = TypingSpeed.Medium);
			context.GameState.friendlyFire = (friendlyFire = false);
		}
	}
}
