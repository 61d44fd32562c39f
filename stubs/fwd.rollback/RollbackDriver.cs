// Stand-in for fwd.rollback (the rollback netcode library): local play, where every frame is simulated once and
// never rolled back or predicted.
namespace fwd.rollback
{
	public class RollbackDriver
	{
		readonly IGameState game;
		int frame;

		public RollbackDriver(IGameState game)
		{
			this.game = game;
		}

		public void Update(MultiInputState input)
		{
			game.BeforeRollbackAwareFrame(frame, false);
			game.Update(input, true);
			game.AfterRollbackAwareFrame();
			frame++;
		}
	}
}
