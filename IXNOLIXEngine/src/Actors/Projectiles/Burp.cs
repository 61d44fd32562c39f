/*
 * Lingering burp projectile that plays its opening animation, switches to a looping Idle, and
 * after about 180 ticks of idling explodes, removing itself when the explosion animation ends.
 * timer is -1 during the opening animation and counts ticks afterwards; it also gates the clearing
 * of hitByContinuousEffect at the end of each Idle loop.
 */
using Pixel3D;
using Pixel3D.Physics;
using Pixel3D.Animations;
using Microsoft.Xna.Framework;
using IXNOLIX.Engine.Actors.Effects;

namespace IXNOLIX.Engine.Actors.Projectiles
{
    public class Burp : SolidCombatEffect, ISpecialProjectile
    {
        #region Class members
        int timer = -1;

        #endregion

        #region Constructors
        public Burp(UpdateContext updateContext, Character owner, StateProvider.State damageSource, int offsetX, int offsetY)
            :
            base(updateContext.Definitions.burp, owner, damageSource, updateContext, offsetX, offsetY)
        {
        }
        #endregion

        #region Class members


        /// <summary>
        /// The shadow reuses the character shadow shape, spanning the burp's physics X extent.
        /// </summary>
        public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
        {
            Position drawPosition = GetRenderPosition(sp);

            shadowCasterList.AddShadowCaster(definitions.characterShadow.shadowLayers,
                definitions.characterShadow.cachedShadowBounds,
                animationSet.physicsStartX,
                animationSet.physicsEndX,
                drawPosition,
                CurrentFrame.shadowOffset,
                facingLeft);
        }

        public override void Update(UpdateContext updateContext)
        {
            base.Update(updateContext);

            // When the opening animation reaches its last tick, Idle starts and timer starts
            // counting; it is incremented in the same tick, so it reads 1 after the switch and
            // exceeds 180 on the 181st tick.
            if (timer == -1 && currentAnimation.OnLastTickOfCurrentLoop)
            {
                SetAnimationSingleTag(Symbols.Idle, updateContext);
                timer = 0;
            }

            if (timer > -1)
                timer++;

            if (timer > 180)
            {
                SetState<ExplodeState>(updateContext);
                return;
            }

            // At the end of each Idle loop the continuous-hit record is cleared, so targets
            // already hit can be hit again in the next loop.
            if (timer > -1 && currentAnimation.OnLastTickOfCurrentLoop)
            {
                hitByContinuousEffect.Clear();
            }
        }

        private class ExplodeState : State
        { }
        private void State_Explode_BeginState(UpdateContext updateContext, State previousState)
        {
            SetAnimation(new TagSet(Symbols.Explode), updateContext);
        }

        private void State_Explode_Update(UpdateContext updateContext)
        {
            // Removal waits for the explosion animation to finish.
            if (currentAnimation.Done)
            {
                updateContext.Destroy(this);
            }
        }
        #endregion
    }
}
