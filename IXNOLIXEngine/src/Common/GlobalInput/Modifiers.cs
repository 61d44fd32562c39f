using System;

namespace Common.GlobalInput
{
	/// <summary>
	/// Modifier keys that must be held with a developer hotkey.
	/// </summary>
	[Flags]
	public enum Modifiers
	{
		None = 0,
		Control = 1 << 0,
		Alt = 1 << 1,
		Shift = 1 << 2,

		Ctrl = Control,
	}
}
