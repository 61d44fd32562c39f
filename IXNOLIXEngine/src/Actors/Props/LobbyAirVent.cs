/*
 * A breakable vent with ten stamina that only counts attackers within its physics depth; when
 * broken, it sets the lobby's teleport delay and records the break in story progress.
 */
using IXNOLIX.Engine.Levels;
using Pixel3D.Animations;
using IXNOLIX.Engine.LevelBehaviours.Levels;

namespace IXNOLIX.Engine.Actors.Props
{
    public class LobbyAirVent : Prop, IAmInterestingToTheCamera
    {
        public override bool IsBreakable => true;
        public override bool ShakeWhenBreaking => true;

        public override bool DisappearsWhenBroken => true;

        public override bool IsInAttackZRangeOf(Actor actor)
        {
            // Half-open range: at Z 100 with physicsStartZ 0 and physicsEndZ 20, an actor at Z 100
            // qualifies but one at 120 does not.
            return actor.position.Z >= position.Z + animationSet.physicsStartZ && actor.position.Z < position.Z + animationSet.physicsEndZ;
        }

        public sealed override short StartingStamina => 10;

        public LobbyAirVent(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
        }

        public LobbyAirVent(AnimationSet animationSet) : base(animationSet)
        {
        }

        public override void OnBroken(UpdateContext updateContext)
        {
            // Base breaking runs first; the cast below throws unless the current level behaviour
            // is RiverCityHighLobby.
            base.OnBroken(updateContext);

            ((RiverCityHighLobby)updateContext.GameState.currentLevelBehaviour).teleportDelay = 60;
            updateContext.GameState.storyProgress.lobbyAirVentDestroyed = true;
        }
    }
}
