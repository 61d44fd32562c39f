using Microsoft.Xna.Framework.Graphics;
using IXNOLIX.Engine;
using IXNOLIX.Engine.LocalData;

namespace IXNOLIX.Screens
{
	/// <summary>
	/// What the screens share: the definitions, this machine's settings, its audio and the default font.
	/// </summary>
	public class UIContext
	{
		public readonly Definitions definitions;
		public readonly LocalSettings localSettings;
		public readonly IAudioPlayer audioPlayer;
		public readonly SpriteFont defaultFont;

		public UIContext( Definitions definitions, LocalSettings localSettings, IAudioPlayer audioPlayer, SpriteFont defaultFont )
		{
			this.definitions = definitions;
			this.localSettings = localSettings;
			this.audioPlayer = audioPlayer;
			this.defaultFont = defaultFont;
		}
	}
}
