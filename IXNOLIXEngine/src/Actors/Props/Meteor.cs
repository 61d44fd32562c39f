/*
 * A hazard actor that strikes, on every update after the base update, any actor whose hit mask
 * overlaps its Attack mask. Hittable actors take impact and characters are electrocuted.
 * hitByContinuousEffect stops the meteor from striking the same actor again. A character leaves
 * that list once it is back in Ambulator.IdleState, so it can be hit again after it recovers.
 */
using System.Collections.Generic;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;
using Serialization;

namespace IXNOLIX.Engine.Actors.Props
{   
    public class Meteor : Actor, IGate
    {

        private readonly List<Actor> hitByContinuousEffect = new List<Actor>();

        public Meteor(AnimationSet animationSet)
            : base(animationSet)
        {

        }

        public Meteor(IXNOLIX.Engine.Levels.Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {

        }

        /// <summary>
        /// The depth test is half open on the far side. With Z = 10, physicsStartZ = 0 and
        /// physicsEndZ = 8, actors at Z 10 through 17 are in range.
        /// </summary>
        public override bool IsInAttackZRangeOf(Actor actor)
        {
            return actor.position.Z >= position.Z + animationSet.physicsStartZ
                && actor.position.Z < position.Z + animationSet.physicsEndZ;
        }

        public override void Update(UpdateContext updateContext)
        {
            base.Update(updateContext);
            TryHitSomething(updateContext);
            // Only Characters are ever removed here, so any other hittable actor stays in the list
            // for as long as the meteor exists.
            foreach(Actor actor in updateContext.GameState.actors)
            {
                Character character = actor as Character;
                if(character != null && character.CurrentState is Ambulator.IdleState)
                {
                    hitByContinuousEffect.Remove(actor);
                }
            }
        }
        
        private void TryHitSomething(UpdateContext updateContext)
        {
            // The strike area is the current frame's Attack mask, not the whole sprite's alpha.
            TransformedMaskData attackMask = GetMask(Symbols.Attack);

            foreach (var actor in updateContext.GameState.actors)
            {
                if (actor != this &&
                    IsInAttackZRangeOf(actor) &&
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
                    if (character != null && attackMask.CollidesWith(hitMask))
                    {
                        hitByContinuousEffect.Add(character);

                        character.Electrocuted(updateContext, this);

                    }


                }
            }
        }
    }
}
