using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using YamlDotNet.Serialization;

namespace IXNOLIX.Engine.LocalData
{
	public enum InputProfileType
	{
		/// <summary>Shipped with the game; read-only in the menus.</summary>
		Default,
		/// <summary>Made by the player.</summary>
		Custom,
	}

	/// <summary>
	/// The keyboard key that presses a button.
	/// </summary>
	public struct PlayerButtonAndKey
	{
		public PlayerButton Key { get; set; }
		public Keys Value { get; set; }
	}

	/// <summary>
	/// The gamepad button that presses a button.
	/// </summary>
	public struct PlayerButtonAndButton
	{
		public PlayerButton Key { get; set; }
		public Buttons Value { get; set; }
	}

	/// <summary>
	/// Keys for the four players sharing the keyboard: KeyboardMap[player][PlayerButton].
	/// </summary>
	public class KeyboardProfile
	{
		public string Name { get; set; }
		public InputProfileType Type { get; set; }
		public PlayerButtonAndKey[][] KeyboardMap { get; set; }

		public KeyboardProfile Copy()
		{
			var copy = new KeyboardProfile { Name = Name, Type = Type, KeyboardMap = new PlayerButtonAndKey[KeyboardMap.Length][] };
			for (int i = 0; i < KeyboardMap.Length; i++)
				copy.KeyboardMap[i] = (PlayerButtonAndKey[])KeyboardMap[i].Clone();
			return copy;
		}
	}

	/// <summary>
	/// Buttons of one gamepad: GamePadMap[PlayerButton].
	/// </summary>
	public class GamePadProfile
	{
		public string Name { get; set; }
		public InputProfileType Type { get; set; }
		public PlayerButtonAndButton[] GamePadMap { get; set; }

		public GamePadProfile Copy()
		{
			return new GamePadProfile { Name = Name, Type = Type, GamePadMap = (PlayerButtonAndButton[])GamePadMap.Clone() };
		}
	}

	/// <summary>
	/// The input profiles and which one each gamepad and the keyboard uses, kept as YAML in the
	/// settings folder. The defaults: one gamepad profile, and four keyboard profiles ("Default
	/// 1P" to "4P") in which player N gets the main (arrow keys) layout.
	/// </summary>
	public class InputBindings
	{
		private static readonly string BindingsFilePath = Path.Combine(LocalSettings.GetPlatformSettingsDir(), "bindings.yaml");

		/// <summary>
		/// The editable buttons, Left (0) to Back (14); the mapping menus list them in this order.
		/// </summary>
		private const int ButtonCount = (int)PlayerButton.Back + 1;

		/// <summary>
		/// Four key layouts that share no key, one per player on the keyboard; the first is the
		/// main one.
		/// </summary>
		private static readonly Keys[][] DefaultKeys =
		{
			new[] { Keys.Left, Keys.Right, Keys.Up, Keys.Down, Keys.Space, Keys.N, Keys.M, Keys.OemComma, Keys.OemPeriod, Keys.OemQuestion, Keys.B, Keys.H, Keys.G, Keys.Enter, Keys.Escape },
			new[] { Keys.A, Keys.D, Keys.W, Keys.S, Keys.Q, Keys.E, Keys.Z, Keys.X, Keys.C, Keys.V, Keys.R, Keys.F, Keys.T, Keys.D1, Keys.D2 },
			new[] { Keys.J, Keys.L, Keys.I, Keys.K, Keys.U, Keys.O, Keys.Y, Keys.P, Keys.OemSemicolon, Keys.OemQuotes, Keys.OemOpenBrackets, Keys.OemCloseBrackets, Keys.OemBackslash, Keys.D7, Keys.D8 },
			new[] { Keys.NumPad4, Keys.NumPad6, Keys.NumPad8, Keys.NumPad5, Keys.NumPad0, Keys.NumPad7, Keys.NumPad9, Keys.NumPad1, Keys.NumPad3, Keys.Add, Keys.Subtract, Keys.Multiply, Keys.Divide, Keys.D9, Keys.D0 },
		};

		private static readonly Buttons[] DefaultButtons =
		{
			Buttons.DPadLeft, Buttons.DPadRight, Buttons.DPadUp, Buttons.DPadDown,
			Buttons.A, Buttons.Y, Buttons.X, Buttons.B,
			Buttons.RightShoulder, Buttons.LeftShoulder, Buttons.RightTrigger, Buttons.LeftTrigger, Buttons.RightStick,
			Buttons.Start, Buttons.Back,
		};

		public List<GamePadProfile> GamePadProfiles { get; set; } = new List<GamePadProfile>();
		public List<KeyboardProfile> KeyboardProfiles { get; set; } = new List<KeyboardProfile>();
		public int[] GamePadProfileIndices { get; set; } = new int[4];
		public int KeyboardProfileIndex { get; set; }

		public InputBindings()
		{
			var gamePad = CreateNewGamePadProfile();
			gamePad.Type = InputProfileType.Default;
			GamePadProfiles.Add(gamePad);

			for (int mainPlayer = 0; mainPlayer < 4; mainPlayer++)
			{
				var keyboard = new KeyboardProfile { Type = InputProfileType.Default, KeyboardMap = new PlayerButtonAndKey[4][] };
				for (int p = 0; p < 4; p++)
					keyboard.KeyboardMap[p] = KeyMap(DefaultKeys[(p - mainPlayer + 4) % 4]);
				KeyboardProfiles.Add(keyboard);
			}
		}

		/// <summary>
		/// A custom profile, starting from the default buttons.
		/// </summary>
		public static GamePadProfile CreateNewGamePadProfile()
		{
			var map = new PlayerButtonAndButton[ButtonCount];
			for (int i = 0; i < map.Length; i++)
				map[i] = new PlayerButtonAndButton { Key = (PlayerButton)i, Value = DefaultButtons[i] };
			return new GamePadProfile { Type = InputProfileType.Custom, GamePadMap = map };
		}

		/// <summary>
		/// A custom profile, starting from the default keys of "Default 1P".
		/// </summary>
		public static KeyboardProfile CreateNewKeyboardProfile()
		{
			var keyboard = new KeyboardProfile { Type = InputProfileType.Custom, KeyboardMap = new PlayerButtonAndKey[4][] };
			for (int p = 0; p < 4; p++)
				keyboard.KeyboardMap[p] = KeyMap(DefaultKeys[p]);
			return keyboard;
		}

		private static PlayerButtonAndKey[] KeyMap(Keys[] keys)
		{
			var map = new PlayerButtonAndKey[ButtonCount];
			for (int i = 0; i < map.Length; i++)
				map[i] = new PlayerButtonAndKey { Key = (PlayerButton)i, Value = keys[i] };
			return map;
		}

		/// <summary>
		/// Writes the named YAML resource of the assembly (the starting program when null) to the
		/// bindings file; without such a resource the built-in defaults are written.
		/// </summary>
		public static void ExtractDefaultBindingsFromAssembly(Assembly assembly, string resourceName)
		{
			assembly ??= Assembly.GetEntryAssembly();
			using (Stream resource = assembly?.GetManifestResourceStream(resourceName))
			{
				if (resource == null)
				{
					new InputBindings().WriteToFileAndSync();
					return;
				}
				using (FileStream file = File.Create(BindingsFilePath))
					resource.CopyTo(file);
			}
		}

		/// <summary>
		/// The saved bindings, or the defaults when none are saved.
		/// </summary>
		public static InputBindings ReadFromFileAndSync()
		{
			if (!File.Exists(BindingsFilePath))
				return new InputBindings();

			var deserializer = new DeserializerBuilder().Build();
			using (var reader = new StreamReader(BindingsFilePath))
			{
				// Each property read from the file replaces the default the constructor set.
				var bindings = deserializer.Deserialize<InputBindings>(reader);
				return bindings ?? new InputBindings();
			}
		}

		public void WriteToFileAndSync()
		{
			var serializer = new SerializerBuilder().Build();
			using (var writer = new StreamWriter(BindingsFilePath))
				serializer.Serialize(writer, this);
		}
	}
}
