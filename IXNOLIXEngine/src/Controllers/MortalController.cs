/*
 * Abstract controller that holds a settable respawn position and leaves producing each tick's
 * input to subclasses.
 */
using fwd.rollback;
using Pixel3D;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine.Controllers
{
	public abstract class MortalController : IController, ICanRespawn
	{
		public Position LastSafeRespawnPosition { get; set; }

		public abstract InputState Update(UpdateContext updateContext, Ambulator ambulator, InputState lastInput);
	}
}
