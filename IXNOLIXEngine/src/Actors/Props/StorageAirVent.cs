/*
 * A breakable vent prop that takes damage only from a crowbar, either the crowbar weapon itself or
 * one held by the attacking character. Any other impact plays a hit sound, jiggles the prop and
 * returns false. In the RiverCityHighStorage1 level, such an impact also asks the level behaviour
 * to try a vent hint for the character responsible. Once broken, the base break handling runs and
 * then storageAirVentDestroyed is set in the story progress. The attack Z check uses the absolute
 * Z distance against the physics height.
 */
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.LevelBehaviours.Levels;
using IXNOLIX.Engine.Story;
using System.Collections.Generic;

namespace IXNOLIX.Engine.Actors.Props
{
    public class StorageAirVent : Prop
    {
        public override bool IsBreakable
        {
            get
            {
                return true;
            }
        }

        public override bool ShakeWhenBreaking
        {
            get
            {
                return true;
            }
        }

        public override bool DisappearsWhenBroken
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// quite a hack to fix the air vent being normally == to actor.position.Z
        /// which causes problems with some collision checks (player attacking)
        /// ..."problems" means they have to brute-force all possible z-values :(
        /// simplest is to check for Abs dist, and attack with the crowbar to break it
        /// </summary>
        public override bool IsInAttackZRangeOf(Actor actor)
        {
            // For example, with a physics height of 20 and the vent at Z 10, actors at Z -9
            // through 29 are in range; the comparison is strict, so a distance of exactly 20 is
            // out.
            return System.Math.Abs(actor.position.Z - this.position.Z) < animationSet.physicsHeight;
        }

        /// <summary>
        /// Sealed, so subclasses cannot change the starting stamina of 40.
        /// </summary>
        public sealed override short StartingStamina
        {
            get
            {
                return 40;
            }
        }

        public StorageAirVent(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
        public StorageAirVent(AnimationSet animationSet) : base(animationSet) { }

        public override bool TryTakeImpact(UpdateContext updateContext, List<string> triggers, TransformedMaskData attackMask, TransformedMaskData hitMask, Actor attacker, short damage, bool shouldBump)
        {
            Weapon weapon = attacker as Weapon;
            // A crowbar weapon hitting the vent directly goes through the normal base impact path
            // and returns its result.
            if (weapon is Crowbar) { return base.TryTakeImpact(updateContext, triggers, attackMask, hitMask, attacker, damage, shouldBump); }
            Character character = attacker as Character;
            // A character swinging a held crowbar counts the same; the is check is false for null,
            // so an empty-handed character falls through.
            if (character != null && character.HeldActor is Crowbar) { return base.TryTakeImpact(updateContext, triggers, attackMask, hitMask, attacker, damage, shouldBump); }

            // The cast yields null in any other level, which skips the hint step entirely.
            RiverCityHighStorage1 levelBehaviour = updateContext.GameState.currentLevelBehaviour as RiverCityHighStorage1;
            if (levelBehaviour != null)
            {
                if (character != null)
                {
                    levelBehaviour.TryToTriggerVentHint(updateContext, character);
                }
                else if (weapon != null && weapon.owner is Character)
                {
                    levelBehaviour.TryToTriggerVentHint(updateContext, (Character)weapon.owner);
                }
            }
            updateContext.PlayCueWorld(CueName.CharacterObjectHitSound, this);
            Jiggle();
            // Every non-crowbar path ends here with false, unlike the crowbar paths, which return
            // whatever the base reports.
            return false;
        }

        public override void OnBroken(UpdateContext updateContext)
        {
            // The base break handling runs first, and the story flag is set after it.
            base.OnBroken(updateContext);

            updateContext.GameState.storyProgress.storageAirVentDestroyed = true;
        }
    }
}
