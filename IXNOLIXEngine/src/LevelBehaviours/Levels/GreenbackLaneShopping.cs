/*
 * Plays the same Proto camera sequence as GreenbackLane, without the Cynotro roll. The first time
 * a Proto actor is found, BeforeUpdate requests the ProtoAppeared scenario. Its steps aim the
 * camera at Proto, wait on WaitFor(90), then clear the camera and return None.
 */
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Actors.Heroes;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;
using Pixel3D;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	class GreenbackLaneShopping : LevelBehaviour, IAmActOneContent
	{
		enum Scenarios : sbyte
		{
			None = -1,
			ProtoAppeared = 0,
		}

		bool protoAppeared = false;

		public override MapDistrict District { get { return MapDistrict.SticksvilleWest; } }
		public override bool IsOutdoors { get { return true; } }
		public override bool IsStreet { get { return true; } }
		public override bool IsOnProtoPath { get { return true; } }

		public override void BeforeUpdate(UpdateContext updateContext)
		{
			base.BeforeUpdate(updateContext);

			// proto patrol
			if (!protoAppeared)
			{
				Proto proto = GetActor<Proto>(updateContext, true);
				if (proto != null)
				{
					// Latched so a Proto that stays in the level does not request the scenario
					// again.
					SetScenarioIfNotStarted(updateContext, (sbyte)Scenarios.ProtoAppeared);
					protoAppeared = true;
				}
			}
		}

		public override sbyte ScenarioTick(UpdateContext updateContext)
		{
			if (currentScenarioStep >= (sbyte)Scenarios.ProtoAppeared)
				return ProtoAppeared(updateContext);

			return (sbyte)Scenarios.None;
		}

		public sbyte ProtoAppeared(UpdateContext updateContext)
		{
			Character firstPlayer = GetFirstPlayer(updateContext);
			if (firstPlayer == null)
				return (sbyte)Scenarios.None;
			Proto proto = GetActor<Proto>(updateContext, true);
			// Clearing cameraTarget here keeps the camera from staying on an actor that is no
			// longer found.
			if (proto == null) // should never happen, but just in case
			{
				cameraTarget = null;
				return (sbyte)Scenarios.None;
			}

			switch (currentScenarioStep)
			{
				case 0:
				cameraTarget = proto;
				return (sbyte)1;

				case 1:
				if (!WaitFor(90))
					return (sbyte)1;

				break;

			}
			// Finish and reset
			cameraTarget = null;
			return (sbyte)Scenarios.None;
		}
	}
}
