/*
 * Citizen that carries a trash can. The first attack throws the can into play as a TrashCan weapon
 * and clears hasCan. Idle, jump, fall and land animations each add HoldingHeavyItem or
 * HoldingNothing depending on hasCan. The animations therefore switch to empty-handed versions the
 * next time one of those states begins after the can is gone.
 */
using Pixel3D;
using Pixel3D.Animations;

using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Actors.NPCs.Backers
{
    public class Nick : Citizen
    {
        /// <summary>
        /// Read by every BeginState below to pick the holding tag, and set to false by the first
        /// attack.
        /// </summary>
        public bool hasCan = true;

        public Nick(Thing thing, UpdateContext updateContext)
            : base (thing, updateContext)
        {
        }

        public override void RegisterAttack(UpdateContext updateContext, Actor attacker, bool canDropCoins = true)
        {
            // Always passes false for canDropCoins, whatever the caller asked, so the base attack
            // handling is told not to drop coins for Nick.
            base.RegisterAttack(updateContext, attacker, false);

            // spawn the can
            if (this.hasCan)
            {
                Weapon trashCan = Weapon.Create(updateContext, WeaponType.TrashCan, this.position);
                // Nick and the attacker are put in the can's hitByContinuousEffect list from the
                // start, so the can treats them as already hit.
                trashCan.hitByContinuousEffect.Add(this);
                trashCan.hitByContinuousEffect.Add(attacker);
                // Thrown away from the way Nick faces. With DirectionX 1, the arguments are -256
                // and 256.
                trashCan.ThrowNoOwner(updateContext, 256 * -this.DirectionX, 256);
                updateContext.Spawn(trashCan);
            }

            // Cleared after every attack, so only the first one spawns a can.
            this.hasCan = false;
        }

        private void State_Wander_BeginState(UpdateContext updateContext, State previousState)
        {
            TagSet tags = new TagSet(Symbols.Idle, this.hasCan ? Symbols.HoldingHeavyItem : Symbols.HoldingNothing);
            this.SetAnimation(tags, updateContext);
        }

        private void State_Jumping_BeginState(UpdateContext updateContext, State previousState)
        {
            base.State_Jumping_BeginState(updateContext, previousState);
            // Jumping, falling and jump-falling all use the JumpUp tag with the holding tag. Each
            // calls the base BeginState first so its animation choice is the one that stays.
            TagSet tags = new TagSet(Symbols.JumpUp, this.hasCan ? Symbols.HoldingHeavyItem : Symbols.HoldingNothing);
            this.SetAnimation(tags, updateContext);
        }

        private void State_Falling_BeginState(UpdateContext updateContext, State previousState)
        {
            base.State_Falling_BeginState(updateContext, previousState);
            TagSet tags = new TagSet(Symbols.JumpUp, this.hasCan ? Symbols.HoldingHeavyItem : Symbols.HoldingNothing);
            this.SetAnimation(tags, updateContext);
        }

        private void State_JumpFalling_BeginState(UpdateContext updateContext, State previousState)
        {
            base.State_JumpFalling_BeginState(updateContext, previousState);
            TagSet tags = new TagSet(Symbols.JumpUp, this.hasCan ? Symbols.HoldingHeavyItem : Symbols.HoldingNothing);
            this.SetAnimation(tags, updateContext);
        }

        protected override void State_Landing_BeginState(UpdateContext updateContext, State previousState)
        {
            base.State_Landing_BeginState(updateContext, previousState);
            // The override runs base landing logic, then replaces the animation with Land plus the
            // holding tag.
            TagSet tags = new TagSet(Symbols.Land, this.hasCan ? Symbols.HoldingHeavyItem : Symbols.HoldingNothing);
            this.SetAnimation(tags, updateContext);
        }
    }
}
