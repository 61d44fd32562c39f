/*
 * A projectile that plays its in-air animation while idle. Once it enters its hit state it lasts 8
 * more hit updates before destroying itself, and it is drawn with a zero-alpha white color for
 * that whole time.
 */
using Microsoft.Xna.Framework;
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;
using static IXNOLIX.Engine.Actors.Projectiles.Projectile;

namespace IXNOLIX.Engine.Actors.Projectiles
{
    public class CatProjectile : Projectile, ISpecialProjectile
    {
        /// <summary>
        /// Hit updates left before the projectile is destroyed; set to 8 when the hit state begins.
        /// </summary>
        private byte expireCountDown;

        public CatProjectile(UpdateContext updateContext, Actor owner, StateProvider.State damageSource, int offsetX, int offsetY) : base(updateContext.Definitions.catProjectile, owner, damageSource, updateContext, offsetX, offsetY)
        {
        }

        public override void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
        {
            var mask = CurrentState is HitState ? new Color(255, 255, 255, 0) : Color.White;
            currentAnimation.CurrentFrame.Draw(drawContext, this.GetRenderPosition(sp), facingLeft, mask);
        }

        protected void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimationSingleTag(Symbols.InAir, updateContext);
        }

        private void State_Hit_BeginState(UpdateContext updateContext, State previousState)
        {
            expireCountDown = 8;
        }

        /// <summary>
        /// The begin hook sets 8 and each call decrements before testing, so the 8th hit update
        /// reaches 0 and destroys the projectile. The earlier hit updates still run the base idle
        /// update.
        /// </summary>
        private void State_Hit_Update(UpdateContext updateContext)
        {
            if (expireCountDown > 0)
            {
                expireCountDown--;
            }

            if (expireCountDown == 0)
            {
                updateContext.Destroy(this);
                return;
            }

            base.State_Idle_Update(updateContext);
        }
    }
}
