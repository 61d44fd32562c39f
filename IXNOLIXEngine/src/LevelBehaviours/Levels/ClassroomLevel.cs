/*
 * Classroom level behaviour built on RCHSLevel. The teacher greets the players, and enemies spawn,
 * only in the matching gang-hostility state. IsClassInSession decides at level start who stays in
 * the room. Angering the teacher starts a one-way sequence: goingToPrincipalsOffice blocks
 * teleporting, and the level warps on once the teacher finishes speaking. If the next level is the
 * office, it is told the principal is in.
 */
using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Levels;
using Pixel3D.Physics;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Cops;
using IXNOLIX.Engine.Actors.Vehicles;
using IXNOLIX.Engine.Controllers;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	abstract class ClassroomLevel : RCHSLevel, IAmActOneContent
	{
		/// <summary>
		/// override this, true if the kids should be here, false if they should be wandering the halls
		/// </summary>
		public abstract bool IsClassInSession(UpdateContext updateContext);

		/// <summary>
		/// Set in BeforeUpdate once the teacher is angry. Nothing here clears it.
		/// </summary>
		bool goingToPrincipalsOffice = false;

		/// <summary>
		/// Replaces the base tick with nothing, so this level never spawns enemies dynamically.
		/// </summary>
		public override void DynamicSpawnTick(UpdateContext updateContext)
		{
			// do nothing
		}

		protected override void SpawnEnemies(UpdateContext updateContext, string[] gangChoices, Rectangle? avoidRegion )
		{
			if(!updateContext.GameState.storyProgress.GangsAreHostile)
				return;
			
			base.SpawnEnemies( updateContext, gangChoices, avoidRegion );
		}

		protected override void BeginLevelStoryTriggers(UpdateContext updateContext)
		{
			base.BeginLevelStoryTriggers(updateContext);

			// Only while gangs are peaceful does the teacher switch to talking and say a random
			// entrance line.
			if(!updateContext.GameState.storyProgress.GangsAreHostile)
			{
				var teacher = GetActor<Teacher>(updateContext);
				teacher.SetState<Teacher.TalkingState>(updateContext);
				Speaker.SayRandomLine(updateContext, teacher, new TagSet ( Symbols.Teacher, Symbols.Entrance ) );
			}
		}

		public override void LevelWillChange(UpdateContext updateContext, LevelBehaviour nextLevelBehaviour)
		{
			base.LevelWillChange(updateContext, nextLevelBehaviour);

			// Only an office level as the destination gets principalInOffice set.
			var officeLevel = nextLevelBehaviour as RiverCityHighAbobosOffice;
			if(officeLevel!=null)
			{
				officeLevel.principalInOffice = true;
			}
		}

		public override bool PlayerWantsToTeleport ( Character player, Teleporter teleporter, UpdateContext updateContext )
		{
			if(goingToPrincipalsOffice)
				return false;

			return base.PlayerWantsToTeleport(player, teleporter, updateContext);
		}

		public override void BeforeUpdate(UpdateContext updateContext)
		{
			base.BeforeUpdate(updateContext);
		
			var teacher = GetActor<Teacher>(updateContext);

			// The warp check runs before the flag is set, so the earliest warp comes the frame
			// after the teacher turns angry.
			if(goingToPrincipalsOffice)
			{
				if(FinishedMyDialogue(teacher, updateContext))
				{
					WarpToNextLevel(updateContext);
				}
			}

			if(!goingToPrincipalsOffice)
			{
				if(teacher != null && teacher.CurrentState is Teacher.AngryState)
				{
					goingToPrincipalsOffice = true;

				}
			}
		}

		public override void BeginLevel ( UpdateContext updateContext, Level previousLevel, string targetSpawn )
		{
			base.BeginLevel ( updateContext, previousLevel, targetSpawn );

			// Out of session, every Student and Teacher is destroyed. In session, each Student is
			// destroyed on a coin flip from updateContext.random, which removes about half of them
			// on average.
			if (!IsClassInSession (updateContext)) 
            {
                //Pulls out teacher and students
                foreach (Actor actor in updateContext.GameState.actors)
                {
                    if(actor is Student || actor is Teacher)
                    {
                        updateContext.Destroy(actor);
                    }

                }
			}
            //pulls out half of the students
            if (IsClassInSession(updateContext))
            {
                foreach (Actor student in updateContext.GameState.actors)
                {
                    var s = student as Student;
                    if (s != null)
                    {
                        if (updateContext.random.NextBoolean())
                        {
                            updateContext.Destroy(student);
                        }
                    }


                }
            }

			BeginLevelSpawnCleanup ( updateContext );
		}
	}
}
