/*
 * Citizen that stands in a Special state, falling to the ground like Sito, until attacked. While
 * the story flag whippled is unset, an attack may trigger one coin drop per Whipple. A large 5000
 * drop sets whippled and wanted level Two for Mugging. A smaller drop leaves the wanted level
 * alone. Once whippled is set, attacks go to the base handling.
 */
using Pixel3D;
using Pixel3D.Animations;

using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Actors.NPCs.Backers
{
    public class Whipple : Citizen
    {
        public Whipple(Thing thing, UpdateContext updateContext)
            : base (thing, updateContext)
        {
            this.SetState<SpecialState>(updateContext);
        }

        private class SpecialState : State { }
        private void State_Special_BeginState(UpdateContext updateContext, State previousState)
        {
            this.SetAnimation(TagSet.Empty, updateContext);
        }

        private void State_Special_Update(UpdateContext updateContext)
        {
            this.MoveTryFallToGround(updateContext);
        }

        public override void RegisterAttack(UpdateContext updateContext, Actor attacker, bool canDropCoins = true)
        {
            IXNOLIXGameState gameState = updateContext.GameState;

            // After any Whipple has paid out the large drop, all Whipples fall back to the base
            // attack handling.
            if (gameState.storyProgress.whippled == true)
            {
                base.RegisterAttack(updateContext, attacker, canDropCoins);
                return;
            }

            // droppedCoins keeps each Whipple to one drop. Later attacks skip straight to the
            // crime check.
            if (canDropCoins && this.droppedCoins == false)
            {
                if (updateContext.random.NextBoolean(5))
                {
                    Money.SpawnMoneyExplosion(5000, updateContext, this.position, WantedFor.Mugging, false);
                    // Only this branch sets story flags; the smaller branch below leaves the
                    // wanted level alone.
                    gameState.storyProgress.whippled = true;
                    gameState.storyProgress.wantedLevel = WantedLevel.Two;
                    gameState.storyProgress.wantedFor = WantedFor.Mugging;
                    this.droppedCoins = true;
                }
                else if (updateContext.random.NextBoolean(25))
                {
                    // A third roll picks the ceiling. Next(0, max) then gives 0 to 99, or 0 to 999
                    // on a successful roll.
                    int max = updateContext.random.NextBoolean(5) ? 1000 : 100;
                    int amt = updateContext.random.Next(0, max);

                    // And never raise wanted.
                    Money.SpawnMoneyExplosion(amt, updateContext, this.position, WantedFor.Mugging, false);
                    this.droppedCoins = true;
                }
            }

            // Until whippled is set, every attack reaches this check, whether or not coins
            // dropped.
            if (ShouldRegisterCrime(attacker))
                updateContext.GameState.RegisterCrime(updateContext, this, WantedFor.Harassment);
        }
    }
}
