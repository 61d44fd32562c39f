/*
 * Defines a parking meter prop that holds a random amount of money. Each hit plays the hit
 * animation and spills a random part of the remaining money. If ShouldRegisterCrime accepts the
 * attacker, the hit also records vandalism and reports the impact to the achievement tracker.
 */
using Pixel3D;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Props
{
    public class ParkingMeter : Prop
    {
        int money;
        readonly string tags;

        public override bool JigglesWhenHit
        {
            get { return false; }
        }

        public ParkingMeter(Levels.Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
            money = updateContext.random.Next(0, 100);
            // The Tags property from the level thing is passed to the achievement tracker on a hit
            // that registers a crime.
            tags = thing.properties.GetString(Symbols.Tags);
            SetState<IdleState>(updateContext, false);
        }
        
        public override void OnHit(UpdateContext updateContext, Actor attacker)
        {
            base.OnHit(updateContext, attacker);

            SetState<HitState>(updateContext, false);

            // CRIME!! CRIME!!
            if (NPCs.Citizen.ShouldRegisterCrime(attacker))
            {
                updateContext.GameState.RegisterCrime(updateContext, this, Story.WantedFor.Vandalism);
                if (updateContext.achievementTracker != null)
                    updateContext.achievementTracker.RegisterCoinObjectImpact(attacker.GetPlayerIndex(), tags);
            }
        }

        private class HitState : StateProvider.State { }

        #region Hit state

        void State_Hit_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.Hit), updateContext);
            // Spills a random amount from Next(0, money): with 50 stored and a roll of 20, 20 is
            // spilled and 30 remains for later hits.
            int moneyOffset = updateContext.random.Next(0, money);
            Position pos = this.position;
            pos.Z-=2;
            Actors.Money.SpawnMoneyExplosion(moneyOffset, updateContext, pos, Story.WantedFor.Robbery, false);
            money -= moneyOffset;
        }

        void State_Hit_Update(UpdateContext updateContext)
        {
            if (currentAnimation.Done)
            {
                SetState<IdleState>(updateContext, false);
            }
        }
        #endregion
    }
}
