/*
 * Drives a Puppy toward puppy.goalPosition. Every frame the goal is refreshed on the private
 * Navigator, and its update becomes the returned input state.
 */
using Microsoft.Xna.Framework;

using Pixel3D;

using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Actors.NPCs.Animals;

namespace IXNOLIX.Engine.Controllers
{
	class PuppyController : MortalController
	{
		readonly Navigator navigator = new Navigator();
		
		public override fwd.rollback.InputState Update (UpdateContext updateContext, Ambulator owner, fwd.rollback.InputState lastInput)
		{
			var puppy = (Puppy)owner;
			// Setting the goal every frame means a change to goalPosition takes effect on the next
			// update.
			navigator.SetGoal (updateContext, owner, puppy.goalPosition);
			var navUpdate = navigator.Update ( updateContext, owner, lastInput, MovePreference.None);
			return navUpdate;
		}
	}
}
