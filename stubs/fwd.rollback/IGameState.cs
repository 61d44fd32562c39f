// Stand-in for fwd.rollback (the rollback netcode library): what the rollback driver calls on the game.
namespace fwd.rollback
{
	public interface IGameState
	{
		void Update(MultiInputState input, bool firstTimeSimulated);

		void BeforeRollbackAwareFrame(int frame, bool startupPrediction);
		void AfterRollbackAwareFrame();
		void RollbackDriverDetach();

		void BeforePrediction();
		void AfterPrediction();
	}
}
