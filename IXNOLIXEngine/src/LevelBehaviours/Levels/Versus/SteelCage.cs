/*
 * Runs a versus stage built around a wrestling ring. BeginLevel caches the ring actor. Each update
 * after the base update, a true result from the ring's shake tick plays a rope sound, bounces
 * every ropes actor and bounces the ring. AmbulatorTryBounceOffRopes tests whether a moving
 * actor's front edge has reached the ring's rope mask on the side it faces. If it has, that side's
 * ropes bounce and the method returns true.
 */
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.Props;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Levels.Versus
{
    class SteelCage : VersusLevel
    {
        WrestlingRing ring;

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            base.BeginLevel(updateContext, previousLevel, targetSpawn);

            // The ring is looked up once per level start; BeforeUpdate skips the shake logic if
            // none was found.
            ring = GetActor<WrestlingRing>(updateContext);
        }

        public override void BeforeUpdate(UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);

            if (ring != null && ring.ShakeTick(updateContext))
            {
                updateContext.PlayCueWorld(CueName.RopeBounceSound, ring);
                
                // Every actor that is WrestlingRingRopes bounces, whichever side it is on.
                foreach (var actor in updateContext.GameState.actors)
                {
                     var ropes = actor as WrestlingRingRopes;
                     if (ropes != null)
                     {
                         ropes.BounceRopes(updateContext, actor);
                     }
                }

                ring.Bounce(updateContext);
            }
        }

        /// <summary>
        /// The front edge is the physics start X when facing left and physics end X minus 1 when
        /// facing right. For an actor at X 100 with physicsEndX 12, the right-facing edge is 111.
        /// That point is looked up with its Z in the ring's XZ mask for the matching run direction,
        /// and points outside the mask read as false. This method uses ring without a null check,
        /// so BeginLevel must have found one.
        /// </summary>
        public bool AmbulatorTryBounceOffRopes(UpdateContext updateContext, Ambulator ambulator)
        {
            if (ambulator.facingLeft)
            {
                int frontX = ambulator.position.X + ambulator.animationSet.physicsStartX;
                var shape = ring.GetWrestlingRingSurfaceMaskXZ(new TagSet(new[] { Symbols.RunLeft }));
                if (shape.GetOrDefault(frontX, ambulator.position.Z, false))
                {
                    var ropes2 = GetActor<WrestlingRingRopesLeft>(updateContext);
                    ropes2.BounceRopes(updateContext, ambulator);
                    updateContext.PlayCueWorld(CueName.RopeBounceSound, ropes2);

                    return true;
                }
            }
            else
            {
                int frontX = ambulator.position.X + ambulator.animationSet.physicsEndX - 1;
                var shape = ring.GetWrestlingRingSurfaceMaskXZ(new TagSet(new[] { Symbols.RunRight }));
                if (shape.GetOrDefault(frontX, ambulator.position.Z, false))
                {
                    var ropes2 = GetActor<WrestlingRingRopesRight>(updateContext);
                    ropes2.BounceRopes(updateContext, ambulator);
                    updateContext.PlayCueWorld(CueName.RopeBounceSound, ropes2);

                    return true;
                }
            }

            return false;
        }
    }
}
