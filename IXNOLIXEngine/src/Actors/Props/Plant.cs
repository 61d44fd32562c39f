/*
 * A breakable plant with one stamina that only HarrierBullet attackers can damage; any other
 * attacker makes it jiggle, and the impact returns false without reaching the base Prop handling.
 */
using System.Collections.Generic;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Props
{
    public class Plant : Prop
    {
        public override bool IsBreakable => true;

        public sealed override short StartingStamina => 1;

        public Plant(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
        }

        public Plant(AnimationSet animationSet) : base(animationSet)
        {
        }

        /// <summary>
        /// Empty override, so the base OnHit is not run for plants.
        /// </summary>
        public override void OnHit(UpdateContext updateContext, Actor attacker)
        {
        }

        public override bool TryTakeImpact(UpdateContext updateContext, List<string> triggers, TransformedMaskData attackMask, TransformedMaskData hitMask, Actor attacker, short damage, bool shouldBump)
        {
            // Null attackers also fail this type test and take the jiggle path.
            if (!(attacker is HarrierBullet))
            {
                Jiggle();
                return false;
            }

            return base.TryTakeImpact(updateContext, triggers, attackMask, hitMask, attacker, damage, shouldBump);
        }
    }
}
