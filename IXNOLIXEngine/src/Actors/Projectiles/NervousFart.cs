/*
 * Runs an unblockable combat effect from the fart definition. Each frame it advances its animation
 * and destroys itself once the animation is done. Otherwise, while it still has an owner, it tries
 * to hit characters with its current damage.
 */
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Effects;

namespace IXNOLIX.Engine.Actors.Projectiles
{
	public class NervousFart : CombatEffect, ISpecialProjectile
    {
        public override bool CanBeBlocked
        { get { return false; } }

        public NervousFart(UpdateContext updateContext, Character owner, StateProvider.State damageSource, int offsetX, int offsetY)
            : base(updateContext.Definitions.fart, owner, damageSource, updateContext, offsetX, offsetY)
		{
		}

		#region Update
		public override void Update(UpdateContext updateContext)
		{
			this.TickAnimation(updateContext);
			if (this.currentAnimation.Done)
			{
				updateContext.Destroy(this);
                // Returning here stops a destroyed effect from making a hit on its last frame.
                return;
			}
            // With no owner the effect still animates out but hits nothing.
            if(this.Owner != null)
                CombatFunctions.TryHitCharacter(this, updateContext, this.Owner, GetDamage(updateContext), this.hitByContinuousEffect);
		}
		#endregion Update
	}
}
