/*
 * Keycard is a pickup that is spawned in mid-air and plays a cue when it lands. When a player
 * collects it, it sets playersHaveKeycard on the current level behaviour if that behaviour is a
 * KrugerOfficeLevel, plays a cue and removes itself.
 */
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.LevelBehaviours.Levels;
using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.Actors.Props
{
	public class Keycard : Pickup
	{
		public Keycard(AnimationSet animationSet) : base(animationSet) { }
		public Keycard(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

		public static Keycard Create(UpdateContext updateContext, Position position)
		{
			// The keycard faces right and is launched by SendFlying, so it arrives airborne rather
			// than resting at the given position.
			var k = new Keycard(updateContext.Definitions.keycard);
			k.position = position;
			k.facingLeft = false;
			k.SendFlying(updateContext);
			return k;
		}

		protected override void OnHitGround(UpdateContext updateContext)
		{
			updateContext.PlayCueWorld(CueName.LevelUpSound, this);
		}

		protected override void PlayerDidPickUp(UpdateContext updateContext, Character player)
		{
			// On any other level the pickup still plays its cue and is destroyed, but no flag is
			// set.
			var levelBehaviour = updateContext.GameState.currentLevelBehaviour as KrugerOfficeLevel;
			if (levelBehaviour != null) levelBehaviour.playersHaveKeycard = true;

			updateContext.PlayCueWorld(CueName.NavPositiveSound, this);
			updateContext.Destroy(this);
		}
	}
}
