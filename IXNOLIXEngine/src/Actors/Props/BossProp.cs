/*
 * Base for boss props that break after a count of accepted hits rather than a health value.
 * SetHealth sets hitsBeforeBreaking from BaseHits plus HitsPerPlayer for each player,
 * PlayerDidJoin can raise it, and IsBroken reports when it reaches 0. HitBasedTryTakeImpact
 * decides whether an attack counts: rejected attacks spawn a block spark and play the block sound,
 * while accepted ones decrement the counter, record a damage event and call OnHit.
 */
using System;
using System.Collections.Generic;
using IXNOLIX.Engine.Actors.Effects;
using Pixel3D;
using Pixel3D.Animations;
using Microsoft.Xna.Framework;
using IXNOLIX.Engine.Actors.Weapons;

namespace IXNOLIX.Engine.Actors.Props
{
    public abstract class BossProp : Prop, IAmRagDollImmune
    {
        public byte maxHitsBeforeBreaking;
        public byte hitsBeforeBreaking;

        public bool vulnerable;

        protected BossProp(AnimationSet animationSet) : base(animationSet)
        {
        }

        protected BossProp(Levels.Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
            SetHealth(updateContext);
        }

        /// <summary>
        /// Zero remaining hits is the only broken condition.
        /// </summary>
        public override bool IsBroken { get { return hitsBeforeBreaking == 0; } }
        public abstract byte BaseHits { get; }
        public abstract byte HitsPerPlayer { get; }

        public void SetHealth(UpdateContext updateContext)
        {
            var playerCount = updateContext.GameState.GetAllPlayers(true).Count;
            var hitsPerPlayer = HitsPerPlayer;
            var baseHits = BaseHits;

            // The sum is capped at 255 before the byte cast, e.g. 15 + 5 × 2 players = 25.
            hitsBeforeBreaking = (byte)Math.Min(255, baseHits + hitsPerPlayer*playerCount);
        }

        public override bool IsTargetFor(Actor actor, UpdateContext updateContext)
        {
            var ambulator = actor as Ambulator;
            // By default only ambulators on Team.Good are targets; subclasses such as the head
            // replace this.
            if (ambulator == null)
                return false;

            return ambulator.team == Team.Good;
        }

        protected bool HitBasedTryTakeImpact(UpdateContext updateContext, List<string> triggers,
            TransformedMaskData attackMask, TransformedMaskData hitMask, Actor attacker, short damage, bool shouldBump)
        {
            // block starts as vulnerable and must stay true through every check below for the hit
            // to count.
            var block = vulnerable;

            if (block)
            {
                var ambulator = attacker as Ambulator;

                // The hit does not count when the attacker is an Evil or EvilButLazy ambulator, a
                // ragdolled character, or a weapon that is not held, or when the damage is exactly
                // 1.
                if (ambulator != null && (ambulator.team == Team.Evil || ambulator.team == Team.EvilButLazy))
                    block = false;
            }

            if (block)
            {
                var character = attacker as Character;

                if (character != null && character.ragdoll)
                    block = false;
            }

            if (block)
            {
                var weapon = attacker as Weapon;

                if (weapon != null && !weapon.IsHeld)
                    block = false;
            }

            if (block)
            {
                if (damage == 1)
                    block = false;
            }

            if (!block)
            {
                BlockAndSpark(updateContext, attackMask, attacker);
                return false;
            }

            // When the counter is already 0, no decrement happens, a damage event is still
            // recorded, and the method returns false.
            if (hitsBeforeBreaking > 0)
            {
                hitsBeforeBreaking--;

                if (IsBroken)
                {
                    // The breaking hit returns true before the damage event and OnHit, so the
                    // caller handles the defeat.
                    return true;
                }
            }

            updateContext.GameState.damageEvents.Add(new DamageEvent(this, damage));
            TryTakeImpact(updateContext, damage, attacker, attackMask);
            OnHit(updateContext, attacker);

            return !IsBroken;
        }

        protected void BlockAndSpark(UpdateContext updateContext, TransformedMaskData attackMask, Actor attacker)
        {
            var bounds = attackMask.Bounds;

            // The spark goes on the attack mask's leading edge for the attacker's facing, halfway
            // up the mask. Subtracting the prop's world zero turns these world coordinates into
            // offsets from this prop.
            var sparkX = attacker.facingLeft ? bounds.Left : bounds.Right - 1;
            var sparkY = (bounds.Top + bounds.Bottom) / 2;

            var worldZero = position.ToWorldZero;

            var spark = BlockSpark.Create(updateContext, this, sparkX - worldZero.X, sparkY - worldZero.Y);
            updateContext.Spawn(spark);
            updateContext.PlayCueWorld(CueName.BlockSound, this);
        }

        public void PlayerDidJoin(UpdateContext updateContext)
        {
            var hitsPerPlayer = HitsPerPlayer;
            var baseHits = BaseHits;

            // The new value is max(current, min(base + 4 × perPlayer, current + perPlayer)). With
            // head values 15 and 5: from 20 it becomes min(35, 25) = 25; from 33 it becomes
            // min(35, 38) = 35. The count never decreases.
            hitsBeforeBreaking = (byte) Math.Min(255, Math.Max(hitsBeforeBreaking, Math.Min(baseHits + hitsPerPlayer*4, hitsBeforeBreaking + hitsPerPlayer)));
        }
    }
}
