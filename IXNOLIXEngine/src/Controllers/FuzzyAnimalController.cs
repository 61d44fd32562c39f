/*
 * Steers a FuzzyAnimal toward its goalPosition. Each Update sets the goal again on this
 * controller's own Navigator and returns the input that Navigator produces, with no movement
 * preference.
 */
using Microsoft.Xna.Framework;

using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine.Actors.Cops;

using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Navigation;
using YamlDotNet.Serialization;
using IXNOLIX.Engine.Actors.NPCs.Animals;
namespace IXNOLIX.Engine.Controllers
{
	class FuzzyAnimalController : MortalController
	{
		readonly Navigator navigator = new Navigator();
		
		public override fwd.rollback.InputState Update (UpdateContext updateContext, Ambulator owner, fwd.rollback.InputState lastInput)
		{
			// This is a direct cast, so an owner that is not a FuzzyAnimal throws
			// InvalidCastException.
			var self = (FuzzyAnimal)owner;
			navigator.SetGoal (updateContext, owner, self.goalPosition);
			var navUpdate = navigator.Update ( updateContext, owner, lastInput, MovePreference.None);
			return navUpdate;
		}
	}
}
