using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours
{
	/// <summary>
	/// A level that plays a scene instead of a fight. Players wait in the teleporter, SetCutscene
	/// sets the scene up as the level begins, and once IsCutsceneDone holds (or a player skips a
	/// skippable scene with Jump or Punch) OnTeleport moves everyone on.
	/// </summary>
	public abstract class CutsceneBehaviour : LevelBehaviour
	{
		public virtual bool CanSkip { get { return true; } }

		public override bool NoPlayers { get { return true; } }

		protected abstract void SetCutscene(UpdateContext updateContext);

		/// <summary>
		/// By default the scene ends when the background animation and all dialogue have finished.
		/// </summary>
		protected virtual bool IsCutsceneDone(UpdateContext updateContext)
		{
			return updateContext.GameState.IsCutsceneDonePlaying && FinishedAllDialogue(updateContext);
		}

		public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
		{
			base.BeginLevel(updateContext, previousLevel, targetSpawn);
			SetCutscene(updateContext);
		}

		/// <summary>
		/// Nothing more happens while a level change is already pending.
		/// </summary>
		public override void BeforeUpdate(UpdateContext updateContext)
		{
			base.BeforeUpdate(updateContext);

			if (updateContext.GameState.HasPendingTeleport)
				return;

			if (IsCutsceneDone(updateContext) || (CanSkip && AnyPlayerSkipped(updateContext)))
				OnTeleport(updateContext);
		}

		static bool AnyPlayerSkipped(UpdateContext updateContext)
		{
			foreach (PlayerInput input in updateContext.AllPlayerInputs)
			{
				if (input.WentDown(PlayerButton.Jump) || input.WentDown(PlayerButton.Punch))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Sends everyone to the level named by the NextLevel property, at NextLevelSpawn or the
		/// default spawn. Without a NextLevel the current level is begun again.
		/// </summary>
		public virtual void OnTeleport(UpdateContext updateContext)
		{
			var properties = updateContext.GameState.currentLevel.properties;
			updateContext.GameState.Teleport(properties.GetString(Symbols.NextLevel), properties.GetString(Symbols.NextLevelSpawn) ?? Symbols.DefaultSpawn);
		}
	}
}
