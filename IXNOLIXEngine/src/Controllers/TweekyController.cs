/*
 * Steers a Tweeky projectile toward its goalPosition. Each update resets this controller's own
 * Navigator goal and returns the navigator's input, so a moved goal is followed on the very next
 * tick.
 */
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Navigation;
using fwd.rollback;
using Common;
using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.Controllers
{
	internal class TweekyController : MortalController
	{
		readonly Navigator navigator = new Navigator();

		public override InputState Update(UpdateContext updateContext, Ambulator owner, InputState lastInput)
		{
			var o2 = (Actors.Projectiles.Tweeky)owner;
			navigator.SetGoal(updateContext, owner, o2.goalPosition);
			return navigator.Update(updateContext, owner, lastInput, MovePreference.None);
		}
	}
}
