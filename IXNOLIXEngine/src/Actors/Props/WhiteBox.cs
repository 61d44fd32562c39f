/*
 * Defines a breakable prop with a stamina of 1 that only HarrierBullet attackers can damage. OnHit
 * does nothing. TryTakeImpact hands bullet hits to the base Prop handling, and for every other
 * attacker it just jiggles the box.
 */
using System.Collections.Generic;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors.Projectiles;

namespace IXNOLIX.Engine.Actors.Props {
    public class WhiteBox : Prop {
        public override bool IsBreakable => true;

        public sealed override short StartingStamina => 1;

        public WhiteBox(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
        public WhiteBox(Pixel3D.Animations.AnimationSet animationSet) : base(animationSet) { }

        public override void OnHit(UpdateContext updateContext, Actor attacker) { }
        public override bool TryTakeImpact(UpdateContext updateContext
                                            , List<string> triggers
                                            , Pixel3D.TransformedMaskData attackMask
                                            , Pixel3D.TransformedMaskData hitMask
                                            , Actor attacker
                                            , short damage
                                            , bool shouldBump) {

            // Example: a HarrierBullet hit passes every argument to the base and returns its
            // result, so one point of damage can break the box; a punch from any other actor calls
            // Jiggle and returns false.
            if (attacker is HarrierBullet) return base.TryTakeImpact(updateContext, triggers, attackMask, hitMask, attacker, damage, shouldBump);
            else { Jiggle(); return false; }                                                                           
        }
       
    }
}
