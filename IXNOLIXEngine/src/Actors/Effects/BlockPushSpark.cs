/*
 * Creates a short-lived effect in front of a blocking character that shoves away the owner's
 * targets when it touches them. Each tick the spark advances its animation and checks every actor
 * for a hit. A character is pushed at most once, because pushed characters are remembered in
 * hitByContinuousEffect. When the spark animation ends, the spark clears that list, returns the
 * owner to BlockState and destroys itself.
 */
using System.Collections.Generic;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Audio;

namespace IXNOLIX.Engine.Actors.Effects
{
    public class BlockPushSpark : Actor
    {
        private Character owner;
        readonly List<Actor> hitByContinuousEffect = new List<Actor>();

        public BlockPushSpark(AnimationSet animationSet)
            : base(animationSet)
        {
        }

        public BlockPushSpark(Levels.Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
        }

        public static BlockPushSpark Create(UpdateContext updateContext, Character owner)
        {
            AnimationSet animationSet = updateContext.GameState.definitions.effects;
            // Places the spark 15 units ahead of the owner: with DirectionX of -1 and the owner at
            // X 100, the spark sits at X 85.
            Position pos = new Position(owner.position.X + 15 * owner.DirectionX, owner.position.Y, owner.position.Z);
            var effect = new BlockPushSpark(animationSet)
            {
                position = pos,
                owner = owner,
                facingLeft = owner.facingLeft
            };
            effect.SetState<SparkState>(updateContext, false);
            return effect;
        }


        public override void Update(UpdateContext updateContext)
        {
            base.Update(updateContext);

            TryHitSomething(updateContext);
        }



        private void TryHitSomething(UpdateContext updateContext)
        {
            TransformedMaskData ownMask = GetOwnMask(Symbols.Hit);
            foreach (Actor otherActor in updateContext.GameState.actors)
            {
                Character otherCharacter = otherActor as Character;
                // Skips anything that is not a Character, is not a target for the owner, or is
                // downed; the Z-range, already-pushed, invincible-frame and mask checks then
                // follow in that order.
                if (otherCharacter == null || !otherCharacter.IsTargetFor(owner, updateContext) || otherCharacter.CurrentState is Character.IAmDowned) continue;
                if (!otherCharacter.IsInAttackZRangeOf(this)) continue;
                if (hitByContinuousEffect.Contains(otherCharacter)) continue;

                if (otherActor.CurrentFrame.triggers != null && otherActor.CurrentFrame.triggers.Contains(Symbols.Invincible)) continue;

                TransformedMaskData otherMask = otherActor.GetMask(Symbols.Hit);
                if (!ownMask.CollidesWith(otherMask)) continue;

                // Other is Character, this all applies
                Hit(updateContext, otherCharacter);
            }
        }

        public void Hit(UpdateContext updateContext, Character otherCharacter)
        {
            // The push is 40 units in the owner's facing direction, for example -40 when
            // DirectionX is -1; recording the character keeps TryHitSomething from pushing it
            // again.
            int blockPushOffsetX = 40 * owner.DirectionX;
            otherCharacter.BumpX(updateContext, blockPushOffsetX);
            hitByContinuousEffect.Add(otherCharacter);
        }

        #region Spark state

        void State_Spark_BeginState(UpdateContext updateContext, State previousState)
        {
            SetAnimation(new TagSet(Symbols.BlockPushSpark), updateContext);

        }
        void State_Spark_Update(UpdateContext updateContext)
        {
            // Destroy self when done
            if (currentAnimation.Done)
            {
                hitByContinuousEffect.Clear();
                owner.SetState<Character.BlockState>(updateContext, false);
                updateContext.Destroy(this);
            }
        }

        private class SparkState : State { }
        #endregion
    }
}
