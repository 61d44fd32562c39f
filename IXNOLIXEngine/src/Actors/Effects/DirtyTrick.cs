/*
 * A combat effect played with the DirtyTrickEffect tag from the shared effects set. Unlike the
 * base update, it hits only characters, makes no hit attempt without an owner, and ends without
 * calling OnEffectCompleted.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Projectiles;

namespace IXNOLIX.Engine.Actors.Effects
{
    public class DirtyTrick : CombatEffect
    {
        public DirtyTrick(UpdateContext updateContext, Character owner, StateProvider.State damageSource, int offsetX, int offsetY) : base(updateContext.Definitions.effects, owner, damageSource, updateContext, Symbols.DirtyTrickEffect, offsetX, offsetY)
        {
        }

        public override void Update(UpdateContext updateContext)
        {
            TickAnimation(updateContext);
            if (currentAnimation.Done)
            {
                updateContext.Destroy(this);
                return;
            }
            if (Owner != null)
            {
                CombatFunctions.TryHitCharacter(this, updateContext, Owner, GetDamage(updateContext), hitByContinuousEffect);
            }
        }
    }
}
