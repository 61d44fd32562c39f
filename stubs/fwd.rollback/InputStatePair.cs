// Stand-in for fwd.rollback (the rollback netcode library): a player's input on the previous and the current frame.
namespace fwd.rollback
{
	public struct InputStatePair
	{
		public InputState previousInput;
		public InputState currentInput;
	}
}
