// Stand-in for fwd.rollback (the rollback netcode library): the input bits of one player for one frame.
using System;

namespace fwd.rollback
{
	/// <summary>
	/// One bit per button, bit N being the game's PlayerButton N (PlayerButtonExtensions.AsInput is 1 &lt;&lt; button).
	/// </summary>
	[Flags]
	public enum InputState : uint
	{
		None = 0,
		Left = 1u << 0,
		Right = 1u << 1,
		Up = 1u << 2,
		Down = 1u << 3,
		Jump = 1u << 4,
		Grab = 1u << 5,
		Punch = 1u << 6,
		Kick = 1u << 7,
		Next = 1u << 8,
		Previous = 1u << 9,
		Block = 1u << 10,
		Use = 1u << 11,
		Taunt = 1u << 12,
		Start = 1u << 13,
		Back = 1u << 14,
		InLocalUI = 1u << 15,
		LostFocus = 1u << 16,
	}
}
