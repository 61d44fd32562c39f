/*
 * Acid bomb that explodes on touching the ground. While exploding it tries to hit something on
 * each update with the owner's projectile damage. When grounded, it leaves one acid puddle in
 * front of it at a fixed animation frame. It removes itself once the explosion animation ends.
 * Predict runs the shared Bomb prediction with the xenoAcid animation set.
 */
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Projectiles
{
    public class XenoAcid : Bomb, ISpecialProjectile
    {
	    public XenoAcid(UpdateContext updateContext, Character owner, StateProvider.State damageSource, int offsetX, int offsetY, int velocityX256, int velocityY256)
		    : base(updateContext.Definitions.xenoAcid, owner, damageSource, updateContext, offsetX, offsetY, velocityX256, velocityY256)
	    {
	    }

        /// <summary>
        /// Returns true, so this bomb does not wait to explode elsewhere once grounded.
        /// </summary>
        public override bool ExplodesOnGround
        {
            get { return true; }
        }


        public static unsafe void Predict(Definitions definitions, PredictionStart start, int groundY, int velocityX256, int velocityY256, byte* dangerBuffer, AimSetup* aim)
        {
            Predict(definitions.xenoAcid, true, start, groundY, velocityX256, velocityY256, dangerBuffer, aim);
        }

        private void State_Exploding_Update(UpdateContext updateContext)
        {
            TryHitSomething(updateContext, Owner.GetProjectileDamage(this, updateContext));
            // The tick == 0 check limits the spawn to the first update on frame 5, and onGround
            // means an explosion in mid-air leaves no puddle.
            if (onGround && currentAnimation.frame == 5 && currentAnimation.tick == 0)
            {
                // The puddle is offset 45 units along the facing; with DirectionX of -1 it lands
                // 45 units to the left.
                var puddle = XenoAcidPuddle.Create(updateContext, Owner, DamageSource, position + new Position(DirectionX * 45, 0, 0));
                updateContext.Spawn(puddle);
            }
            if (currentAnimation.Done)
                updateContext.Destroy(this);
        }
    }
}
