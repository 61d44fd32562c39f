using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours
{
	/// <summary>
	/// A pit level whose pit is water: whatever reaches the bottom makes a splash (the night
	/// splash after dark) before the usual pit handling deals with it.
	/// </summary>
	public abstract class WaterHazardLevelBehaviour : LevelBehaviour
	{
		/// <summary>
		/// Actors that survive pits, and characters already defeated there, make no splash.
		/// </summary>
		public override void AfterUpdate(UpdateContext updateContext)
		{
			if (updateContext.GameState.currentLevel.isAPitLevel)
			{
				bool night = updateContext.GameState.storyProgress.clock.IsNight;
				foreach (Actor actor in updateContext.GameState.actors)
				{
					if (actor.position.Y != 0 || actor is ISurvivePits || (actor is Character character && character.IsDefeated))
						continue;

					if (night)
						updateContext.Spawn(NightSplash.Create(updateContext, actor, 0, 0));
					else
						updateContext.Spawn(DaySplash.Create(updateContext, actor, 0, 0));
				}
			}

			base.AfterUpdate(updateContext);
		}
	}
}
