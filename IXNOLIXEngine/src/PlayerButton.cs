namespace IXNOLIX.Engine
{
	/// <summary>
	/// Button N is bit N of fwd.rollback's InputState (see PlayerButtonExtensions.AsInput), so the
	/// order is the input's bit layout: Left and Right are bits 0 and 1, Up and Down 2 and 3.
	/// Special and Select are the game's names for the Next and Previous buttons.
	/// </summary>
	public enum PlayerButton
	{
		Left,
		Right,
		Up,
		Down,
		Jump,
		Grab,
		Punch,
		Kick,
		Next,
		Previous,
		Block,
		Use,
		Taunt,
		Start,
		Back,
		InLocalUI,
		LostFocus,

		Special = Next,
		Select = Previous,
	}
}
