using System;
using fwd.rollback;
using Microsoft.Xna.Framework;
using IXNOLIX.Engine;
using IXNOLIX.Engine.UI;

namespace IXNOLIX.Screens.Modals
{
	/// <summary>
	/// Asks the player it serves a yes/no question of this machine, such as whether a settings page
	/// resets to its defaults: that player's input comes here until Yes or No is picked (cancel, or
	/// being dismissed, answers No), and the answer is handed to whoever asked.
	/// </summary>
	public class ConfirmModalScreen : LocalScreen, IAmAModalScreen
	{
		class Question : ModalMenu
		{
			readonly string messageTags;
			readonly Action<bool> answer;

			public Question( string messageTags, Action<bool> answer )
			{
				this.messageTags = messageTags;
				this.answer = answer;
			}

			public override string MessageTags { get { return messageTags; } }

			public override TransitionDirection OnConfirm( IReadOnlyContext context )
			{
				answer( true );
				return base.OnConfirm( context );
			}

			public override TransitionDirection OnCancel( IReadOnlyContext localContext )
			{
				answer( false );
				return base.OnCancel( localContext );
			}
		}

		private readonly DrawableGameMenu menu = new DrawableGameMenu();
		private readonly UpdateContext context;
		private readonly Action<bool> answer;

		public ConfirmModalScreen( UpdateContext context, string messageTags, Action<bool> answer )
		{
			this.context = context;
			this.answer = answer;
			menu.host = new Question( messageTags, Answer );
		}

		/// <summary>
		/// Only the first answer counts; the screen leaves with it.
		/// </summary>
		private void Answer( bool yes )
		{
			if ( IsExiting )
				return;
			IsExiting = true;
			answer( yes );
		}

		public void Dismiss()
		{
			Answer( false );
		}

		public override void HandleInput( GameMenu gameMenu, MultiInputState input, MultiInputState lastInput )
		{
			int player = (int)ControllingPlayer.Value;
			menu.InputForOne( context, context.Definitions, context, context, new PlayerInput( lastInput[player], input[player] ), player );
		}

		public override void Draw( DrawableGameMenu gameMenu, GameTime gameTime, Camera camera )
		{
			ScreenManager.drawContext.Begin( camera );
			menu.Draw( ScreenManager.drawContext );
			ScreenManager.drawContext.End();
		}
	}
}
