/*
 * A breakable box with one stamina that only HarrierBullet attackers can damage: any other
 * attacker makes it jiggle, while bullet hits go on to the normal Prop impact handling.
 */
using System.Collections.Generic;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Props
{
    public class BrownBox : Prop
    {
        public override bool IsBreakable => true;

        public sealed override short StartingStamina => 1;

        public BrownBox(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
        }

        public BrownBox(AnimationSet animationSet) : base(animationSet)
        {
        }

        /// <summary>
        /// Empty override, so the base OnHit reaction is not run for this box.
        /// </summary>
        public override void OnHit(UpdateContext updateContext, Actor attacker)
        {
        }

        public override bool TryTakeImpact(UpdateContext updateContext, List<string> triggers, TransformedMaskData attackMask, TransformedMaskData hitMask, Actor attacker, short damage, bool shouldBump)
        {
            // The type test is false for null, so a null attacker also jiggles and returns false
            // without reaching the base.
            if (!(attacker is HarrierBullet))
            {
                Jiggle();
                return false;
            }

            return base.TryTakeImpact(updateContext, triggers, attackMask, hitMask, attacker, damage, shouldBump);
        }
    }
}
