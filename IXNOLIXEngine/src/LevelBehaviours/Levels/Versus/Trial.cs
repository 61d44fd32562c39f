/*
 * Training arena that keeps up to five dummies. Each update counts the Dummy actors and, when
 * there are fewer than 5 and DutyCycle(180) fires, spawns one training dummy at a random
 * sky-preferring position if one is found.
 */
using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Gangs;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.LevelBehaviours.Levels.Versus
{
	internal class Trial : VersusLevel
	{
		/// <summary>
		/// Left empty so that no gang waves spawn here.
		/// </summary>
		public override void DynamicSpawnTick(UpdateContext updateContext)
		{
			// NOP
		}

		public override void BeforeUpdate(UpdateContext updateContext)
		{
			base.BeforeUpdate(updateContext);

			int dummiesAlive = 0;
			foreach (Actor a in updateContext.GameState.actors)
			{
				if (a is Dummy)
				{
					dummiesAlive++;
				}
			}

			if (dummiesAlive < 5 && updateContext.DutyCycle(180))
			{
				if (SpawnHelpers.TryGetRandomSpawnPosition(updateContext, out Position spawnPosition, PreferSpawnHeight.Sky))
				{
					Dummy newEnemy = Dummy.CreateForTraining(updateContext, spawnPosition);
					updateContext.Spawn(newEnemy);
				}
			}
		}
	}
}
