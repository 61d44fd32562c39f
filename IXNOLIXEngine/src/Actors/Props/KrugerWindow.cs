/*
 * A window prop that only reacts to HarrierBullet attackers: others make it jiggle, while a bullet
 * hit forces a break and then passes on to the normal Prop impact handling.
 */
using System.Collections.Generic;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Props
{
    public class KrugerWindow : Prop
    {
        public KrugerWindow(AnimationSet animationSet) : base(animationSet)
        {
        }

        public KrugerWindow(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
        }

        /// <summary>
        /// Breaking comes through the explicit ForceBreak call in TryTakeImpact, not through this
        /// flag.
        /// </summary>
        public override bool IsBreakable => false;
        public override bool DisappearsWhenBroken => true;

        public override void OnHit(UpdateContext updateContext, Actor attacker)
        {
        }

        public override bool TryTakeImpact(UpdateContext updateContext, List<string> triggers, TransformedMaskData attackMask, TransformedMaskData hitMask, Actor attacker, short damage, bool shouldBump)
        {
            if (!(attacker is HarrierBullet))
            {
                Jiggle();
                return false;
            }

            // ForceBreak runs before the base impact call on every bullet hit, whatever the
            // damage.
            ForceBreak(updateContext);

            return base.TryTakeImpact(updateContext, triggers, attackMask, hitMask, attacker, damage, shouldBump);
        }
    }
}
