using Microsoft.Xna.Framework;
using Pixel3D;

namespace IXNOLIX.Engine.UI
{
	/// <summary>
	/// What a GameMenu asks of the screen it drives: the items, how input moves over them, and how
	/// each item draws.
	/// </summary>
	public interface IGameMenuHost
	{
		int ItemsPerPage { get; }
		bool IsCircular { get; }
		bool UseLeftRightNavigation { get; }
		bool UseLeftRightSelection { get; }
		bool UseDefaultPagingInput { get; }
		TransitionDirection? Transition { get; }
		bool HasBackground { get; }

		int GetCount(Definitions definitions);
		void Update(IReadOnlyContext context, Definitions definitions);
		bool TryGetTitle(CustomDrawContext drawContext, out string title, out Color color);
		bool ShouldDrawCaret(int itemIndex);
		Position DrawItemAt(int itemIndex, ref Position itemPosition, Position offset, CustomDrawContext drawContext, bool blink);
		Rectangle? GetItemHitZone(Position start, int itemIndex);

		bool SelectItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions, IAudioPlayer audioPlayer, ILocalizationProvider loc, int playerIndex);
		bool CancelItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions, IAudioPlayer audioPlayer, ILocalizationProvider loc, int playerIndex);
		void CustomInput(IReadOnlyContext context, IAudioPlayer audioPlayer, ILocalizationProvider loc, PlayerInput input, int playerIndex);
		bool OnPreviousItem(IReadOnlyContext context, int previousIndex, IAudioPlayer audioPlayer);
		bool OnNextItem(IReadOnlyContext context, int previousIndex, IAudioPlayer audioPlayer);
	}

	/// <summary>
	/// A host that a DrawableGameMenu draws inside a window of its own position and size.
	/// </summary>
	public interface IDrawableGameMenuHost : IGameMenuHost
	{
		Position Position { get; }
		int Width { get; }
		int Height { get; }
		bool DeferLayout { get; }
	}

	/// <summary>
	/// A menu page that can be backed out of to the page that opened it.
	/// </summary>
	public interface ISubMenu
	{
		bool IsActive { get; }
		void ExitToParentMenu(IReadOnlyContext context, IAudioPlayer audioPlayer);
	}

	/// <summary>
	/// A settings page that holds edits not applied yet: once leaving it was refused (IsDirty), its
	/// player is asked whether to abandon them (AbandonChanges) or stay (PreserveChanges).
	/// </summary>
	public interface IAbandonChanges
	{
		bool IsDirty { get; set; }
		void AbandonChanges();
		void PreserveChanges();
	}

	/// <summary>
	/// A settings page with a "reset to defaults" row: picking it only sets IsWaitingToReset, and
	/// its player is asked before ResetToDefaults runs.
	/// </summary>
	public interface IResetToDefaults
	{
		bool IsWaitingToReset { get; set; }
		void ResetToDefaults(IReadOnlyContext context);
	}
}
