/*
 * Teleport portals for a throw on one victim. Create builds an exit portal at the requested
 * position and returns it without spawning it. It also spawns an enter portal at a raised random
 * spawn point. The exit portal's state checks each update whether the victim's hit mask overlaps
 * its own and, on the first overlap, puts the victim into NexusThrowVictimState. The enter portal
 * only plays its animation. Each portal destroys itself when its animation finishes.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.AI;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Actors;
using static IXNOLIX.Engine.StateProvider;

namespace IXNOLIX.Engine.Actors.Projectiles
{
    public class NexusPortal : Actor, ISpecialProjectile
    {
        /// <summary>
        /// The only character the hit test will act on. Create sets it on both portals, but only
        /// the exit portal's state runs the test.
        /// </summary>
        public Character victim;
        /// <summary>
        /// Actors this portal has already thrown. It is checked before the mask test, so an overlap
        /// lasting several frames puts the victim into the throw state only once.
        /// </summary>
        readonly List<Actor> hitByContinuousEffect = new List<Actor>();

        /// <summary>
        /// Only the exit portal gets an owner; the enter portal leaves it null.
        /// </summary>
        private Character owner;
        public Character Owner { get { return owner; } }

        public NexusPortal(AnimationSet animationSet)
            : base(animationSet)
        {
        }

        public NexusPortal(Levels.Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
        }

        public static NexusPortal Create(UpdateContext updateContext, Character owner, Character victim,
            Position exitPosition)
        {
            AnimationSet animationSet = updateContext.GameState.definitions.nexusPortal;

            //	Create the exit portal immediately:
            NexusPortal exitPortal = new NexusPortal(animationSet)
            {
                position = exitPosition,
                facingLeft = victim.facingLeft,
                victim = victim,
                owner = owner
            };
            // The exit portal is returned, not spawned, so the caller must spawn it.
            exitPortal.SetState<ExitState>(updateContext);

            //	Create the entering portal later, just before the target teleports:
            NexusPortal enterPortal = new NexusPortal(animationSet)
            {
                victim = victim,
            };

            //	Choose a raised position for the entering portal:
            CharacterPhysicsInfo cpi = new CharacterPhysicsInfo(animationSet);
            // Searching with 75 extra height asks for a spot with room for the portal once it is
            // lifted 75 above the ground found.
            cpi.height += 75;
            if (SpawnHelpers.TryGetRandomSpawnPosition(updateContext, out enterPortal.position, ref cpi, PreferSpawnHeight.High))
            {
                enterPortal.position.Y += 75;
            }
            else
            {
                // The extra height is removed for the fallback. The portal is raised only if a
                // ground test starting 75 above the fallback spot returns below 10000, which
                // counts as ground found. For example, a fallback at Y 0 with ground found from Y
                // 75 puts the portal at Y 75.
                cpi.height -= 75;
                enterPortal.position = SpawnHelpers.GetSpawnPositionFailSafe(updateContext);
                if (CharacterPhysics.GroundHeight(ref cpi, updateContext.physics, enterPortal.position + new Position(0, 75, 0), false) < 10000)
                    enterPortal.position.Y += 75;
            }

            enterPortal.SetState<EnterState>(updateContext);
            // Unlike the exit portal, the enter portal is spawned here.
            updateContext.Spawn(enterPortal);

            return exitPortal;
        }

        public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
        {
            //	The portals are flat. They don't cast a ShadowCaster.
        }

        /// <summary>
        /// Walks every actor and throws the first one that is not this portal, not already thrown,
        /// within attack Z range, not marked Invincible on its current frame, a Character, the
        /// victim itself, and overlapping this portal's hit mask. Returns whether a throw began.
        /// </summary>
        bool TryHitSomething(UpdateContext updateContext)
        {
            TransformedMaskData myHits = GetOwnMask(Symbols.Hit);

            foreach (Actor a in updateContext.GameState.actors)
            {
                if (ReferenceEquals(this, a))
                    continue;

                if (hitByContinuousEffect.Contains(a))
                    continue;

                if (!a.IsInAttackZRangeOf(this))
                    continue;

                // A frame may have no trigger list, so null is checked before Contains.
                if (a.CurrentFrame.triggers != null &&
                    a.CurrentFrame.triggers.Contains(Symbols.Invincible))
                    continue;

                Character character = a as Character;
                if (character == null)
                    continue;

                if (!ReferenceEquals(character, victim))
                    continue;

                TransformedMaskData hits = a.GetMask(Symbols.Hit);
                if (!myHits.CollidesWith(hits))
                    continue;

                //	Victim begins the throw state:
                hitByContinuousEffect.Add(character);

                // Returns straight after the throw. Only the victim can pass the checks, so at
                // most one actor is thrown per call.
                character.SetState<Character.NexusThrowVictimState>(updateContext);
                return true;
            }

            return false;
        }

        #region Exit
        private class ExitState : State
        {
            public ExitState() { }
        }

        void State_Exit_BeginState(UpdateContext updateContext, State previousState)
        {
            // The empty tag set selects the portal's untagged animation.
            SetAnimation(TagSet.Empty, updateContext);
        }

        void State_Exit_Update(UpdateContext updateContext)
        {
            TryHitSomething(updateContext);

            // The exit portal lasts only as long as its animation and is destroyed when it ends,
            // whether or not the victim was ever hit.
            if (currentAnimation.Done)
            {
                updateContext.Destroy(this);
            }
        }
        #endregion

        #region Enter
        public class EnterState : State
        {
            public EnterState() { }
        }

        void State_Enter_BeginState(UpdateContext updateContext, State previousState)
        {
            SetAnimation(new TagSet(Symbols.NexusThrowEnter), updateContext);
        }

        void State_Enter_Update(UpdateContext updateContext)
        {
            // The enter portal does no hit testing; it just plays its NexusThrowEnter animation
            // and then removes itself.
            if (currentAnimation.Done)
            {
                updateContext.Destroy(this);
            }
        }
        #endregion
    }
}
