/*
 * A civilian NPC driven by a CivilianController: it picks a wander target when placed, runs while
 * fleeing and walks otherwise. Any impact goes through RegisterAttack, which makes it flee and
 * may, once only, drop a random pile of money. It also reports a harassment crime when a good-team
 * player is behind the attack and enters a hit state with red flash, sound and animation. Falling
 * and jump-falling keep base behaviour but show the JumpUp animation.
 */
using System.Collections.Generic;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Story;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.Actors.NPCs
{
    public class Citizen : MortalHost, IHittable, IHaveAName
    {
        public class HitState : State { }
        public bool droppedCoins;
        public bool wasAttacked;
        public string Name { get; set; }

        public override bool CanClimb { get { return false; } }

        public override MovePreference GetMovePreference()
        {
            if (CurrentState is FleeState)
                return MovePreference.Run;
            return MovePreference.Walk;
        }

        /// <summary>
        /// Builds a citizen at position through CharacterFactory, passing fifteen appearance
        /// animation sets from the game definitions.
        /// </summary>
        public static Citizen Create(UpdateContext updateContext, Position position)
        {
            return CharacterFactory.Citizen<Citizen>(updateContext, position, new AnimationSet[]
            {
                updateContext.GameState.definitions.citizenFemaleAfro,
                updateContext.GameState.definitions.citizenFemaleBlackHair,
                updateContext.GameState.definitions.citizenFemaleBlonde,
                updateContext.GameState.definitions.citizenFemaleBusiness1,
                updateContext.GameState.definitions.citizenFemaleHijab,
                updateContext.GameState.definitions.citizenMaleBaseballPlayer1,
                updateContext.GameState.definitions.citizenMaleBaseballPlayer2,
                updateContext.GameState.definitions.citizenMaleBusiness1,
                updateContext.GameState.definitions.citizenMaleBusiness2,
                updateContext.GameState.definitions.citizenMaleConstruction1,
                updateContext.GameState.definitions.citizenMaleConstruction2,
                updateContext.GameState.definitions.citizenMaleDelivery,
                updateContext.GameState.definitions.citizenMaleRedRinger,
                updateContext.GameState.definitions.citizenMaleGreenRinger,
                updateContext.GameState.definitions.citizenMaleRedHead
            });
        }

        public Citizen(AnimationSet animationSet) : base(animationSet)
        {
        }

        public Citizen(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
            CivilianController civilianController = new CivilianController();
            this.controller = civilianController;
            SetState<IdleState>(updateContext);

            civilianController.SelectWanderTarget(updateContext, this);

        }

        public override void Update(UpdateContext updateContext)
        {
            base.Update(updateContext);

            if (!IsInvincible(updateContext, 180))
            {
                StopBlinking();
            }
        }

        public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
        {
            // Uses the set's own shadow layers when it has them, otherwise the shared character
            // shadow sized by this set's physics extents.
            if (animationSet.shadowLayers != null)
            {
                base.RegisterShadow(shadowCasterList, definitions, sp);
            }
            else
            {
                shadowCasterList.AddShadowCaster(definitions.characterShadow.shadowLayers, definitions.characterShadow.cachedShadowBounds, animationSet.physicsStartX, animationSet.physicsEndX, GetRenderPosition(sp), this.CurrentFrame.shadowOffset, facingLeft);
            }
        }

        public virtual void RegisterAttack(UpdateContext updateContext, Actor attacker, bool canDropCoins = true)
        {
            CivilianController civilianController = this.controller as CivilianController;
            if (civilianController != null)
            {
                civilianController.Flee(updateContext, this);
            }

            // droppedCoins limits the drop to once per citizen, even when the drawn count is zero;
            // canDropCoins lets a caller skip the chance entirely.
            if (canDropCoins && !droppedCoins && updateContext.random.NextBoolean(25))
            {
                // The limit is 1000 when the second roll succeeds and 100 otherwise; the count is
                // then drawn from 0 up to that limit.
                int limit = updateContext.random.NextBoolean(5) ? 1000 : 100;
                int count = updateContext.random.Next(0, limit);
                Money.SpawnMoneyExplosion(count, updateContext, position, WantedFor.Mugging);
                droppedCoins = true;
            }
            
            if(ShouldRegisterCrime(attacker))
            {
                updateContext.GameState.RegisterCrime(updateContext, this, WantedFor.Harassment);
            }

            // The hit state is entered on every attack, whether or not coins dropped or a crime
            // was registered.
            SetState<HitState>(updateContext);
        }

        /// <summary>
        /// A crime counts only when a good-team player is the attacker, directly as a Character or
        /// through a Weapon's owner. A Character attacker that is ragdolling never counts, weapon
        /// owners are not checked for ragdoll, and any other actor type returns false.
        /// </summary>
        public static bool ShouldRegisterCrime(Actor attacker)
        {
            // The Character cast succeeds only for characters, so weapons fall through to the
            // owner lookup.
            Ambulator amb = attacker as Character;
            if (amb == null)
            {
                Weapon weapon = attacker as Weapon;
                if (weapon != null)
                {
                    amb = weapon.owner;
                }
            }
            else if (((Character)amb).ragdoll)
            {
                return false;
            }

            if (amb != null && amb.team == Team.Good && amb.IsPlayer)
            {
                return true;
            }

            return false;
        }

        void State_Falling_BeginState(UpdateContext updateContext, State previousState)
        {
            // The base handler runs first, then its animation is replaced with JumpUp.
            base.State_Falling_BeginState(updateContext, previousState);
            SetAnimation(new TagSet(Symbols.JumpUp), updateContext);
        }

        void State_JumpFalling_BeginState(UpdateContext updateContext, State previousState)
        {
            // The base handler runs first, then its animation is replaced with JumpUp.
            base.State_JumpFalling_BeginState(updateContext, previousState);
            SetAnimation(new TagSet(Symbols.JumpUp), updateContext);
        }

        protected void State_Hit_BeginState(UpdateContext updateContext, State previousState)
        {
            redFlashFrames = 3;
            updateContext.PlayCueWorld(!string.IsNullOrWhiteSpace(animationSet.cue) ? animationSet.cue : CueName.DefaultImpactSound, this);
            SetAnimation(new TagSet(Symbols.Hit), updateContext);
        }

        void State_Hit_Update(UpdateContext updateContext)
        {
            // After the hit animation, a DocileController makes the citizen flee; with any other
            // controller it goes straight to the general state.
            if (currentAnimation.Done)
            {
                DocileController docileController = controller as DocileController;
                if (docileController != null)
                {
                    docileController.Flee(updateContext);
                }
                else
                {
                    GoToGeneralState(updateContext);
                }
            }
        }

        /// <summary>
        /// Citizens accept hits from any actor; subclasses may override.
        /// </summary>
        public virtual bool IsTargetFor(Actor actor, UpdateContext updateContext)
        {
            return true;
        }

        /// <summary>
        /// Damage, masks, triggers and shouldBump are ignored here; every impact counts as an
        /// attack with coin drops allowed and reports success.
        /// </summary>
        public virtual bool TryTakeImpact(UpdateContext updateContext, List<string> triggers, TransformedMaskData attackMask, TransformedMaskData hitMask, Actor attacker, short damage, bool shouldBump)
        {
            RegisterAttack(updateContext, attacker);
            return true;
        }
    }
}
