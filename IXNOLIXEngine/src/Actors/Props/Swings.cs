/*
 * A swing prop that swings left or right when hit, depending on the attacker's facing, and during
 * the swing strikes other actors its sprite overlaps. Each hit state shifts the prop on entry. It
 * shifts the prop back either when its animation finishes, just before returning to idle, or
 * through UndoHitOffset when a new hit starts from the previous hit state. hitByContinuousEffect
 * holds the attacker and every actor struck during the current swing, and it is emptied on idle.
 */
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;
using System.Collections.Generic;

namespace IXNOLIX.Engine.Actors.Props
{
    public class Swings : Prop
    {
        /// <summary>
        /// Shared by OnHit, TryHitSomething and State_Idle_BeginState. Any actor in this list is
        /// skipped until the swing returns to idle.
        /// </summary>
        private readonly List<Actor> hitByContinuousEffect = new List<Actor>();
        public Swings(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
            SetState<IdleState>(updateContext);
        }
        private class HitLeftState : StateProvider.State
        {
        }
        private class HitRightState : StateProvider.State
        {
        }

        public override bool JigglesWhenHit
        {
            get
            {
                return false;
            }
        }
        public override void OnHit(UpdateContext updateContext, Actor attacker)
        {
            hitByContinuousEffect.Add(attacker);
            if (attacker.facingLeft)
                SetState<HitLeftState>(updateContext);
            else
                SetState<HitRightState>(updateContext);
        }

        #region States


        private void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetAnimation(TagSet.Empty, updateContext);
            hitByContinuousEffect.Clear();
        }


        private void State_HitLeft_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // The previous hit state's offset is removed first, so a new hit taken mid-swing does
            // not stack displacements.
            UndoHitOffset(previousState);
            SetAnimation(new TagSet(Symbols.HitLeft), updateContext);

            // The left offset is -1/-7. It is undone by the +1/+7 when the animation finishes, or
            // by UndoHitOffset.
            position.X -= 1;
            position.Y -= 7;
        }

        private void State_HitLeft_Update(UpdateContext updateContext)
        {


            TryHitSomething(updateContext);

            if (currentAnimation.Done)
            {
                position.X += 1;
                position.Y += 7;
                SetState<IdleState>(updateContext);
            }
        }


        private void State_HitRight_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            UndoHitOffset(previousState);
            SetAnimation(new TagSet(Symbols.HitRight), updateContext);

            position.X += 6;
            position.Y -= 7;
        }

        private void State_HitRight_Update(UpdateContext updateContext)
        {
            TryHitSomething(updateContext);

            if (currentAnimation.Done)
            {
                position.X -= 6;
                position.Y += 7;
                SetState<IdleState>(updateContext);
            }
        }

        /// <summary>
        /// Reverses the entry offset of whichever hit state is being left. For example, a right hit
        /// during a left swing first adds +1/+7 here, then the right entry adds +6/-7, for a net
        /// +6/-7 from rest.
        /// </summary>
        private void UndoHitOffset(StateProvider.State state)
        {
            if (state is HitLeftState)
            {
                position.X += 1;
                position.Y += 7;
            }
            else if (state is HitRightState)
            {
                position.X -= 6;
                position.Y += 7;
            }
        }

        #endregion
        /// <summary>
        /// Strikes with the current frame's alpha mask. Each other actor that is in its own Z
        /// attack range of the swing and not yet listed takes impact if it is hittable and the
        /// masks collide. A colliding Character is knocked down only when its current state is not
        /// Character.IAmDowned, so a character already lying down is left alone.
        /// </summary>
        private void TryHitSomething(UpdateContext updateContext)
        {
            TransformedMaskData attackMask = GetAlphaMask();

            foreach (var actor in updateContext.GameState.actors)
            {
                if (actor != this &&
                    actor.IsInAttackZRangeOf(this) &&
                    !hitByContinuousEffect.Contains(actor))
                {
                    TransformedMaskData hitMask = actor.GetMask(Symbols.Hit);

                    IHittable hittable = actor as IHittable;
                    if (hittable != null && attackMask.CollidesWith(hitMask))
                    {
                        hitByContinuousEffect.Add(actor);


                        hittable.TryTakeImpact(updateContext, CurrentFrame.triggers, attackMask, hitMask, this, 1, true);
                    }

                    Character character = actor as Character;
                    if (character != null &&
                        !(character.CurrentState is Character.IAmDowned)
                        && attackMask.CollidesWith(hitMask))
                    {
                        hitByContinuousEffect.Add(character);



                        character.KnockDown(updateContext, this);

                    }


                }
            }
        }
    }
}
