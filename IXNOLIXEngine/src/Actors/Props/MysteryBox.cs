/*
 * A block that a player bumps from below. When a player's head meets the ceiling the box forms, it
 * plays its hit animation and drops either food or money above its top. The first hit records the
 * box's story flag and the frame number. From then on the box is drawn, and 360 frames later it
 * plays its disappear animation and destroys itself. A box whose flag is already in story progress
 * is destroyed as it is created.
 */
using System;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Actors.Props
{
    /// <summary>
    /// A box with a question mark on it that can have things inside it.
    /// </summary>
    public class MysteryBox : Actor
    {
        /// <summary>
        /// Parsed from the level's MysteryBox property. It stays at the enum default when the
        /// property is missing or does not parse.
        /// </summary>
        private readonly MysteryBoxes flag;
        private bool visible = true;
        /// <summary>
        /// Frame of the first hit, or -1 while the box has never been hit.
        /// </summary>
        private int activatedAt = -1;

        public MysteryBox(AnimationSet animationSet)
            : base(animationSet)
        {
        }

        public MysteryBox(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
            SetState<IdleState>(updateContext);

            string name = thing.properties.GetString(Symbols.MysteryBox);
            if (name != null && Enum.TryParse(name, out flag) &&
                updateContext.GameState.storyProgress.mysteryBoxes.HasFlag(flag))
            {
                updateContext.Destroy(this);
            }
        }

        public override void Update(UpdateContext updateContext)
        {
            base.Update(updateContext);
                     
            // The box stays hidden (see Draw) until its first hit sets activatedAt.
            visible = activatedAt != -1;

            if (visible && updateContext.TimeElapsed(activatedAt, 360))
                SetState<DisappearState>(updateContext);
        }

        public override void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
        {
            if (!visible)
                return;

            base.Draw(drawContext, tag, sp);
        }


        #region IdleState

        private class IdleState : State
        {
        }

        private void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(TagSet.Empty, updateContext);
        }

        private void State_Idle_Update(UpdateContext updateContext)
        {
            foreach (var chr in updateContext.players)
            {
                CharacterPhysicsInfo physicsInfo = new CharacterPhysicsInfo(
                    chr.animationSet,
                    chr);

                // The box must sit exactly at the ceiling height that the physics query returns
                // above this player's head. It must also be within the player's physics X span and
                // less than 2 units away in Z. For example, a player at X = 50 with a span of
                // -5..5 can trigger a box at X 45 to 55.
                int height = chr.position.Y + physicsInfo.height;
                int ceil = height + 1;
                int startX = chr.position.X + physicsInfo.startX;
                int endX = chr.position.X + physicsInfo.endX;

                ceil = updateContext.physics.GetCeilingHeightInXRange(startX, endX, chr.position.Z, height, ceil, physicsInfo.owner);

                if (position.Y == ceil && position.X >= startX && position.X <= endX && Math.Abs(position.Z - chr.position.Z) < 2)
                {
                    this.SetState<HitState>(updateContext);
                }
            }
        }

        #endregion

        #region HitState

        private class HitState : State
        {
        }

        private void State_Hit_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // Repeat hits replay the animation and drop more loot, but they keep the first
            // activation frame, so the 360-frame countdown does not restart.
            if (activatedAt == -1)
            {
                updateContext.GameState.storyProgress.mysteryBoxes |= flag;

                activatedAt = updateContext.GameState.frameCounter;
            }

            SetAnimation(new TagSet(Symbols.Hit), updateContext);

            Position newDropPos = position;
            newDropPos.Y += animationSet.physicsHeight + 5;
            if (updateContext.random.NextBoolean())
            {

                Food.SpawnRandomFoodItem(updateContext, newDropPos);

            }
            else
            {
                // Math.Max keeps the money amount at 1 or more.
                int moneyAmount = Math.Max(1, updateContext.random.Next(1, 100));
                Money.SpawnMoneyExplosion(moneyAmount, updateContext, newDropPos, WantedFor.NotWanted, false);
            }
        }

        private void State_Hit_Update(UpdateContext updateContext)
        {
            if (currentAnimation.Done)
            {
                SetState<IdleState>(updateContext);

            }
        }

        #endregion

        #region Disappear

        public class DisappearState : State
        {
        }

        private void State_Disappear_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(new TagSet(Symbols.Disappear), updateContext);
        }

        private void State_Disappear_Update(UpdateContext updateContext)
        {
            if (currentAnimation.Done)
            {
                updateContext.Destroy(this);
            }
        }

        #endregion

    }
}
