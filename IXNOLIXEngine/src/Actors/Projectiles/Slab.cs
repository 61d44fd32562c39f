/*
 * An unblockable solid combat effect placed at an exact position. The sprite always faces right,
 * and a left-side slab selects its Left-tagged animation instead, while a right-side slab keeps
 * the default one. It casts no shadow.
 */
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using static IXNOLIX.Engine.StateProvider;
using IXNOLIX.Engine.Actors.Effects;

namespace IXNOLIX.Engine.Actors.Projectiles
{
    public class Slab : SolidCombatEffect, ISpecialProjectile
    {
        public override bool CanBeBlocked { get { return false; } }
        public Slab(UpdateContext updateContext, Character owner, State damageSource, bool isLeft, Position position)
            : base(updateContext.Definitions.slab, owner, damageSource)
        {
            // facingLeft stays false even for a left slab, so the slab's side comes only from the
            // Left animation tag and never from mirroring.
            facingLeft = false;
            this.position = position;

            if (isLeft)
                SetAnimationSingleTag(Symbols.Left, updateContext);
            else
                AnimationDidChange(updateContext);
        }

        public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
        {
            //	Don't bother casting the box as a shadow.
        }

    }
}
