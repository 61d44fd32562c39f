/*
 * Controller that ignores the ambulator and the previous input and always returns InputState.None.
 */
using IXNOLIX.Engine.Actors;
using fwd.rollback;

namespace IXNOLIX.Engine.Controllers
{
	public class NullController : IController
	{
		public InputState Update(UpdateContext updateContext, Ambulator ambulator, InputState lastInput)
		{
			return InputState.None;
		}
	}
}
