/*
 * Defines a police character whose punch throws a gas grenade instead of striking. Create spawns
 * it with the gas-cop skins, and the spawn constructor starts it idle; the shared static move
 * table binds the grounded punch to ThrowGrenadeState. While that state runs, its update keeps the
 * cop falling or settling to the ground and leaves the state when the animation ends. The
 * animation-trigger handler spawns the grenade at the frame's outgoing attachment when the
 * ThrowRelease trigger fires.
 */
using System.Collections.Generic;
using System.Linq;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;
using StateProvider = IXNOLIX.Engine.StateProvider;

namespace IXNOLIX.Engine.Actors.Cops
{
    public sealed class GasCop : Cop
    {
        private static MoveTable moveTable;

        public override CharacterType Type
        {
            get { return CharacterType.GasCop; }
        }
        
        /// <summary>
        /// Allow the added fields on this class to be deserialized.
        /// </summary>
        public GasCop(AnimationSet animationSet) : base(animationSet) { }

        /// <summary>
        /// Called when spawned (not when deserialized).
        /// </summary>
        public GasCop(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
            SetState<IdleState>(updateContext, false);
        }

        public static GasCop Create(
            UpdateContext updateContext, Position position, ControllerType controllerType, Team team)
        {
            GasCop cop = CharacterFactory.Character<GasCop>(
                updateContext,
                position,
                NamingType.Random,
                controllerType,
                team,
                updateContext.GameState.definitions.gasCopSkins);
            return cop;
        }

        public override MoveTable GetMoveTable()
        {
            return moveTable;
        }

        private static MoveTable SetupMoveTable()
        {
            MoveTableBuilder<GasCop> builder = new MoveTableBuilder<GasCop>(out moveTable);
            MoveTableAddStandardMoves(builder);

            builder.Add<ThrowGrenadeState>(MoveFlags.Grounded, PlayerButton.Punch, 255, null, null);

            return moveTable;
        }

        /// <summary>
        /// Unlike the baton cop's attack states, this one derives from the plain State and supplies
        /// its symbol through IHaveSymbol.
        /// </summary>
        private class ThrowGrenadeState : StateProvider.State, StateProvider.IHaveSymbol
        {
            public string Symbol { get { return Symbols.ThrowGrenade; } }
        }

        #region ThrowGrenade state

        private void State_ThrowGrenade_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.ThrowGrenade), updateContext);
        }

        private void State_ThrowGrenade_Update(UpdateContext updateContext)
        {
            // The throw can start or continue in the air: an airborne cop keeps falling, with -40
            // passed to FallingTick, and a grounded one tries to settle to the ground.
            if (!OnGround)
            {
                FallingTick(updateContext, -40);
            }
            else
            {
                MoveTryFallToGround(updateContext);
            }
            if (currentAnimation.Done)
            {
                // ReplaceWithGeneralStateOrJump picks the follow-up state once the throw animation
                // has finished.
                ReplaceWithGeneralStateOrJump(updateContext);
            }
        }

        void State_ThrowGrenade_AnimationTriggers(List<string> triggers, UpdateContext updateContext)
        {
            if (triggers.Contains(Symbols.ThrowRelease))
            {
                Position front =
                                    currentAnimation.CurrentFrame.outgoingAttachments.GetBaseFallback().position;
                // Speed 8 * 64 = 512 and height 12 * 64 = 768 are passed straight to the grenade;
                // a new grenade is spawned each time ThrowRelease appears in the frame's triggers.
                int speed = 8 * 64;
                int height = 12 * 64;
                GasGrenade grenade = new GasGrenade(updateContext, this, null, front.X, front.Y, speed, height);
                updateContext.Spawn(grenade);
            }
        }
        #endregion
    }
}
