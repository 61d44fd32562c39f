/*
 * Defines an Act One street level in Sticksville Central that lies on Proto's path. The first time
 * a Proto actor is found, it starts a short scenario that points the camera at Proto, waits
 * WaitFor(90), and then releases the camera.
 */
using Pixel3D.Animations;
using Pixel3D;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.Unlocks;
using IXNOLIX.Engine.Actors.Bosses;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	class ConstructionStreet : LevelBehaviour, IAmActOneContent
	{
		public override MapDistrict District
		{
			get
			{
				return MapDistrict.SticksvilleCentral;
			}
		}

		public override bool IsOutdoors
		{
			get
			{
				return true;
			}
		}

		public override bool IsStreet
		{
			get
			{
				return true;
			}
		}

		public override bool IsOnProtoPath
		{
			get
			{
				return true;
			}
		}

		private enum Scenarios : sbyte
		{
			None = -1,
			ProtoAppeared
		}

		bool protoAppeared = false;

		public override void BeforeUpdate(UpdateContext updateContext)
		{
			base.BeforeUpdate(updateContext);

			// Checks on every update until a Proto is found, then starts the scenario only once.
			if (!protoAppeared)
			{
				var proto = GetActor<Proto>(updateContext);
				if (proto != null)
				{
					SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.ProtoAppeared);
					protoAppeared = true;
				}
			}
		}

		public override sbyte ScenarioTick(UpdateContext updateContext)
		{
			if (currentScenarioStep >= 0)
				return ProtoAppeared(updateContext);
			return -1;
		}

		public sbyte ProtoAppeared(UpdateContext updateContext)
		{
			var player = GetFirstPlayer(updateContext);
			if (player == null) return -1;
			var proto = GetActor<Proto>(updateContext);
			// If Proto is gone, the camera is released at once so it does not stay on a missing
			// target.
			if (proto == null) { cameraTarget = null; return -1; }

			switch (currentScenarioStep)
			{
				case 0:
					cameraTarget = proto;
					return 1;
				case 1:
					// Step 1 is held until WaitFor(90) completes.
					if (!WaitFor(90)) return 1;
					break;
			}
			// fall through
			cameraTarget = null;
			return -1;
		}
	}
}
