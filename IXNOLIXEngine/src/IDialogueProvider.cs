namespace IXNOLIX.Engine
{
	/// <summary>
	/// Types out dialogue lines over time: DialogueManager for the story's conversations,
	/// SimpleDialogueManager for the one-line news ticker.
	/// </summary>
	public interface IDialogueProvider
	{
		void Tick(UpdateContext updateContext, byte typeSpeed);
		void Clear();
		void Add(Dialogue dialogue);
	}

	/// <summary>
	/// A level behaviour that keeps the dialogue going when it becomes the current level.
	/// </summary>
	public interface IRetainDialogue
	{
	}
}
