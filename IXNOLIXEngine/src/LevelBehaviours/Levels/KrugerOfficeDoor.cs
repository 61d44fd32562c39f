/*
 * A door whose opening depends on the level: inside the keycard office level it opens only once
 * the players hold the keycard, and anywhere else it always opens.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	class KrugerOfficeDoor : Door
	{
        public KrugerOfficeDoor(AnimationSet animationSet) : base(animationSet) { }
        public KrugerOfficeDoor(Engine.Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

		public override bool CanOpen(UpdateContext updateContext)
		{
			// The as-cast yields null for any other level type or when no level behaviour is set.
			KrugerOfficeLevel level = updateContext.GameState.currentLevelBehaviour as KrugerOfficeLevel;

			if (level != null)
				return level.playersHaveKeycard;

			return true;
		}

	}
}
