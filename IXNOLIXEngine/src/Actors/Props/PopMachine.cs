/*
 * A street drinks machine prop that holds a random coin stash and spills part of it on each hit.
 * OnHit enters HitState and may register vandalism; StateProvider binds the State_Hit_ methods by
 * name, so BeginState spills coins and Update returns to IdleState when the hit animation ends.
 */
using Pixel3D;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Props
{
    /// <summary>
    /// A drinks machine in the street. Like a parking meter, each hit spills part of the coins
    /// inside, and hitting it is vandalism.
    /// </summary>
    public class PopMachine : Prop
    {
        int money;
        readonly string tags;

        public PopMachine(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
            // Random.Next excludes its upper bound, so the stash starts between 0 and 199.
            money = updateContext.random.Next(0, 200);
            tags = thing.properties.GetString(Symbols.Tags);
            SetState<IdleState>(updateContext, false);
        }

        public override void OnHit(UpdateContext updateContext, Actor attacker)
        {
            base.OnHit(updateContext, attacker);

            SetState<HitState>(updateContext, false);

            if (NPCs.Citizen.ShouldRegisterCrime(attacker))
            {
                updateContext.GameState.RegisterCrime(updateContext, this, Story.WantedFor.Vandalism);
                if (updateContext.achievementTracker != null)
                    updateContext.achievementTracker.RegisterCoinObjectImpact(attacker.GetPlayerIndex(), tags);
            }
        }

        private class HitState : StateProvider.State { }

        void State_Hit_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.Hit), updateContext);
            // Next(0, money) spills less than the whole stash: a stash of 150 spills 0 to 149, and
            // a stash of 1 or 0 spills nothing.
            int amount = updateContext.random.Next(0, money);
            Money.SpawnMoneyExplosion(amount, updateContext, position, Story.WantedFor.Robbery, false);
            money -= amount;
        }

        void State_Hit_Update(UpdateContext updateContext)
        {
            if (currentAnimation.Done)
                SetState<IdleState>(updateContext, false);
        }
    }
}
