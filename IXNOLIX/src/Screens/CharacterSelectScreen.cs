/*
 * A GameScreen that only stores the GameType given at construction, read-only afterwards.
 */
using IXNOLIX.Engine;

namespace IXNOLIX.Screens
{
	public class CharacterSelectScreen : GameScreen
	{
		public GameType GameType { get; private set; }

		public CharacterSelectScreen( GameType gameType )
		{
			GameType = gameType;
		}
	}
}
