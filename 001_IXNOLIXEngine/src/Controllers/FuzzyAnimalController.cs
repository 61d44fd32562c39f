using Microsoft.Xna.Framework;

using Pixel3D;
using Pixel3D.Collisions;
using Pixel3D.Audio;
using Pixel3D.Combat;
using Pixel3D.Animations;
using Pixel3D.Physics;
using Pixel3D.Particles;
using Pixel3D.Serialization;
using IXNOLIX.Engine.Actors.Cops;
using Pixel3D.Network.Generic;
using Pixel3D.Logging.Actions;

using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Input;
using IXNOLIX.Engine.Navigation;
using YamlDotNet.Serialization;
using IXNOLIX.Engine.Actors.NPCs.Animals;
namespace IXNOLIX.Engine.Controllers
{
	class FuzzyAnimalController : MortalController
	{
		readonly Navigator navigator = new Navigator();
		
		/// <summary>
		/// The goal is set again every update, so a change to goalPosition takes effect on the next
		/// frame. The cast throws if the owner is not a FuzzyAnimal.
		/// </summary>
		public override fwd.rollback.InputState Update (UpdateContext updateContext, Ambulator owner, fwd.rollback.InputState lastInput)
		{
			var self = (FuzzyAnimal)owner;
			navigator.SetGoal (updateContext, owner, self.goalPosition);
			var navUpdate = navigator.Update ( updateContext, owner, lastInput, MovePreference.None);
			return navUpdate;
		}
	}
}
