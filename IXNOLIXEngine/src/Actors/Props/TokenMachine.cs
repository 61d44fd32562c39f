/*
 * Breakable prop that holds a random money stash. Every hit plays a hit animation and scatters a
 * random part of the remaining stash as a robbery-tagged money explosion. When the attacker
 * qualifies, the hit is also registered as vandalism and reported to the achievement tracker with
 * the prop's tags. The hit state returns to idle when its animation finishes.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Actors.Props
{
    public class TokenMachine : Prop
    {
        /// <summary>
        /// Money still left in the machine; it is drawn at construction and reduced on every hit.
        /// </summary>
        int money;
        /// <summary>
        /// Tag string read from the placed thing and passed only to the achievement tracker.
        /// </summary>
        private readonly string tags;

        public TokenMachine(AnimationSet animationSet) : base(animationSet) { }

        public TokenMachine(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
            money = updateContext.random.Next(0,500);
            tags = thing.properties.GetString(Symbols.Tags);
            SetState<IdleState>(updateContext);
        }
        
        public override void OnHit(UpdateContext updateContext, Actor attacker)
        {
            base.OnHit(updateContext, attacker);
            Hit(updateContext);
            if (Citizen.ShouldRegisterCrime(attacker))
            {
                updateContext.GameState.RegisterCrime(updateContext, this, WantedFor.Vandalism);
                if (updateContext.achievementTracker != null)
                {
                    // The tracker can be absent, so achievement reporting is skipped when it is
                    // null.
                    updateContext.achievementTracker.RegisterCoinObjectImpact(attacker.GetPlayerIndex(), this.tags);
                }
            }
        }

        void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(TagSet.Empty, updateContext);
        }

        void State_Idle_Update(UpdateContext updateContext)
        {

        }

        public void Hit(UpdateContext updateContext)
        {
            SetState<HitState>(updateContext);
        }

        void State_Hit_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.Hit), updateContext);

            // A random share of what remains is paid out, so later hits pay from a smaller stash.
            int amount = updateContext.random.Next(0, money);
            // The payout appears 18 units up and 10 units forward in Z from the machine.
            var spawnPosition = new Position(position.X, position.Y + 18, position.Z);
            spawnPosition.Z += 10;
            Money.SpawnMoneyExplosion(amount, updateContext, spawnPosition, WantedFor.Robbery);
            money -= amount;
        }

        void State_Hit_Update(UpdateContext updateContext)
        {
            if (currentAnimation.Done)
            {
                SetState<IdleState>(updateContext);
            }
        }

        class HitState : StateProvider.State
        {}
    }
}
