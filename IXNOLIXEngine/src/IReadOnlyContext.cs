using Common;
using IXNOLIX.Engine.LocalData;

namespace IXNOLIX.Engine
{
	/// <summary>
	/// What menus and other local code may read of the current update: the definitions, the
	/// language, the four players' input and the game state. UpdateContext is one during
	/// simulation, LocalContext outside it.
	/// </summary>
	public interface IReadOnlyContext
	{
		Definitions Definitions { get; }
		Language Language { get; }
		IXNOLIXGameState GameState { get; }
		PlayerInput[] AllPlayerInputs { get; }

		bool TryGetLocalSettings(out LocalSettings localSettings);
		bool TryGetAchievementTracker(out AchievementTracker achievementTracker);
	}
}
