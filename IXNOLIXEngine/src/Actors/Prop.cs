/*
 * Level object that reacts to hits: it jiggles for a few frames, may flash red, plays an impact
 * cue and, if breakable, spawns a hit spark and loses stamina. Stamina starts from
 * StartingStamina, replaced by the thing's "stamina" property when present. Once a breakable prop
 * reaches zero, Update moves it into BreakingState, which knocks down anything standing on it,
 * plays the breaking animation and then destroys the prop or settles into BrokenState. Jiggle and
 * flash are frame counters ticked in Update and read by Draw and GetSelfColor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;
using Pixel3D.Physics;

namespace IXNOLIX.Engine.Actors
{
    public class Prop : Actor, IHittable
    {
        #region fields

        /// <summary>
        /// Hit points for breakable props; damage is clamped so this never drops below zero, and
        /// zero means broken when IsBreakable.
        /// </summary>
        protected short stamina;

		/// <summary>
		/// True when the last attacker stood to the right; picks the spark edge, the jiggle
		/// direction and the facing used while breaking. Update resets it to true whenever no
		/// jiggle is running.
		/// </summary>
		protected bool attackFacingLeft;

        private byte redFlashFrames;

		public byte jiggleFrames;

        #endregion

        #region properties

        public virtual bool IsBreakable { get { return false; } }
        public virtual bool JigglesWhenHit { get { return true; } }
        public virtual bool FlashesWhenHit { get { return false; } }
        public virtual bool ShakeWhenBreaking { get { return false; } }
        public virtual bool DisappearsWhenBroken { get {return true;} }

        /// <summary>
        /// The base getter throws for breakable props, so breakable subclasses must override it;
        /// the constructor reaches it through SetStamina.
        /// </summary>
        public virtual short StartingStamina
        {
            get
            {
                if (IsBreakable)
                    throw new Exception("breakables must override this!");
                return 0;
            }
        }

        public virtual void OnHit(UpdateContext updateContext, Actor attacker)
        {
            // A hit on an already broken prop skips the impact sound and may only register a
            // vandalism crime, depending on the attacker.
            if (this.IsBroken)
            {
                if (NPCs.Citizen.ShouldRegisterCrime(attacker))
                {
                    updateContext.GameState.RegisterCrime(updateContext, this, WantedFor.Vandalism); //yikes
                }
                return;
            }

            updateContext.PlayCueWorld(!string.IsNullOrWhiteSpace(this.animationSet.cue) ? this.animationSet.cue : CueName.DefaultImpactSound, this);
        }

        public virtual int Depth
        {
            get { return 6; }
        }

        #endregion

        #region constructors

        public Prop(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
            this.SetState<IdleState>(updateContext, false);

            this.SetStamina(thing);
        }

        private void SetStamina(Thing thing)
        {
            // The map's byte property, when present, wins over StartingStamina, giving 0 to 255; a
            // value of 0 makes a breakable prop count as broken from the start.
            this.stamina = this.StartingStamina;

            byte? staminaProperty = thing.properties.GetByte("stamina");
            if (staminaProperty.HasValue)
                this.stamina = staminaProperty.Value;
        }

        public Prop(AnimationSet animationSet) : base(animationSet)
        {
        }

        #endregion

        public virtual bool IsBroken { get { return this.IsBreakable && this.stamina == 0; } }

        /// <summary>
        /// Stamina is zeroed first so OnHit sees a breakable prop as broken, then BreakingState is
        /// entered directly instead of waiting for Update.
        /// </summary>
        public virtual void ForceBreak(UpdateContext updateContext)
        {
            this.stamina = 0;
            this.OnHit(updateContext, null);
            this.SetState<BreakingState>(updateContext, false);
        }

        /// <summary>
        /// Unlike IsBroken, this ignores IsBreakable, so a non-breakable prop with stamina 0 also
        /// reports no health.
        /// </summary>
        public bool HasNoHealth { get { return this.stamina == 0; } }

        public override void RegisterPhysics(UpdateContext updateContext)
        {
            // A breaking prop no longer registers as a mover; props without a heightmap never
            // register at all.
            if (currentState is BreakingState) return;

            if (this.animationSet.Heightmap != null)
            {
                updateContext.physics.AddMover(this, this.animationSet, true, false, false, false);
            }
        }

        public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
        {
            // The shadow disappears once the breaking animation passes its first frame and stays
            // gone in BrokenState.
            if (CurrentState is BrokenState || (CurrentState is BreakingState && currentAnimation.frame > 0))
                return;
            base.RegisterShadow(shadowCasterList, definitions, sp);
        }

        public void Jiggle()
        {
            this.jiggleFrames = 4;
        }

        public void TryTakeImpact(UpdateContext updateContext, short damage, Actor attacker, TransformedMaskData attackMask)
        {
            if (this.IsBroken)
                return;

            //don't be affected by whoever's holding me
            var children = updateContext.physics.GetStackChildren(this);
            // If the prop has any stack child, a knocked-down Character attacker, or an attacker
            // that is one of those children, leaves the prop untouched; with no children the loop
            // does nothing.
            foreach (Actor childActor in children)
            {
                if ((attacker is Character && attacker.CurrentState is Character.IAmBeingKnockedDown) 
                    || attacker == childActor)
                    return;
            }

            if (this.JigglesWhenHit && !IsBroken)
            this.Jiggle();

            if (this.FlashesWhenHit)
                this.redFlashFrames = 8;

            this.OnHit(updateContext, attacker);

            if (!this.IsBreakable)
            {
                return;
            }

            // An attacker with larger X gives true, so the spark sits on the left edge of the
            // attack mask.
            this.attackFacingLeft = attacker.position.X > this.position.X;

            #region Spawn HitSparkEffect

            Microsoft.Xna.Framework.Rectangle attackMaskedBounds = attackMask.Bounds;
            // Spark X is the facing edge of the mask (Right minus 1, since Right is exclusive) and
            // Y is its vertical midpoint, e.g. Top 10 and Bottom 21 give 15; both are then made
            // relative to the prop's world zero.
            int sparkX = this.attackFacingLeft ? attackMaskedBounds.Left : attackMaskedBounds.Right - (1);
            int sparkY = (attackMaskedBounds.Top + attackMaskedBounds.Bottom) / 2;

            var zero = position.ToWorldZero;


            var hitSpark = HitSparkSmall.Create(updateContext, this, sparkX - zero.X, sparkY - zero.Y, this.attackFacingLeft);
            updateContext.Spawn(hitSpark);

            #endregion

            // A damage event is logged only while stamina remains and damage is positive.
            if (this.stamina > 0 && damage > 0)
            {
                updateContext.GameState.damageEvents.Add(new DamageEvent(this, damage));
            }

            // Damage is clamped to what is left: stamina 5 hit for 30 loses 5 and lands on 0,
            // making IsBroken true for Update to act on.
            if (this.stamina >0)
                this.stamina -= Math.Min(damage, this.stamina);
        }

        public override void Update(UpdateContext updateContext)
        {
            if (jiggleFrames > 0) jiggleFrames--;
			
			// fix attackFacingLeft angle to emulate old RCR.
			if (jiggleFrames == 0)
				attackFacingLeft = true;

            if (redFlashFrames > 0)
                redFlashFrames--;

            base.Update(updateContext);

            // Breaking starts here, on the update after stamina reaches zero, unless the prop is
            // already breaking or broken.
            if (this.IsBroken && !(this.currentState is BrokenState) && !(this.currentState is BreakingState))
            {
                OnBroken(updateContext);
            }
        }

        public virtual void OnBroken(UpdateContext updateContext)
        {
            this.SetState<BreakingState>(updateContext, false);
        }

        /// <summary>
        /// Called from Draw
        /// </summary>
        /// <returns></returns>
        public virtual Color GetSelfColor()
        {
            // Red with a zero alpha component for the 8 frames after a hit on a flashing prop;
            // otherwise plain white.
            if (this.redFlashFrames != 0)
                return new Color(255, 0, 0, 0);
            else
                return Color.White;
        }

        public override void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
        {
            Position renderPosition = this.GetRenderPosition(sp);
			if (jiggleFrames > 0) {
				// The jiggle shifts only the drawn image one pixel along X, toward -1 when
				// attackFacingLeft; the prop's position is unchanged.
				renderPosition += new Position (attackFacingLeft ? -1 : 1, 0, 0);
			}
				
            currentAnimation.CurrentFrame.Draw(drawContext, renderPosition, facingLeft, this.GetSelfColor());
        }

        public bool MoveTryHorizontal(UpdateContext updateContext, int x, int z)
        {
            var physicsInfo = new CharacterPhysicsInfo(this.animationSet, this);
            // Returns true when the move hit no wall; OnGround is recalculated either way.
            bool hitWall = CharacterPhysics.TryMoveHorizontalDidHitWall(ref physicsInfo, updateContext.physics
                , x, z, this.currentAnimation.CurrentFrame.SnapToGround, ref this.position, false);

            this.RecalculateOnGround(updateContext);

            return !hitWall;
        }

        #region OnGround

        public Boolean OnGround{get; protected set;}

        public void RecalculateOnGround(UpdateContext updateContext)
        {
            var physicsInfo = new CharacterPhysicsInfo(this.animationSet, this);
            this.OnGround = CharacterPhysics.OnGround(ref physicsInfo, updateContext.physics, this.position);
        }

        #endregion

        #region State_Idle

        protected class IdleState : State{}

        void State_Idle_BeginState(UpdateContext updateContext, State previousState)
        {
            SetAnimation(new TagSet(Symbols.Idle), updateContext);
        }

        protected void State_Idle_Update(UpdateContext updateContext)
        {
        }

        #endregion

        #region State_Breaking

        protected class BreakingState : State { }

        protected void State_Breaking_BeginState(UpdateContext updateContext, State previousState)
        {
            // Props that vanish first knock down anyone standing on them and turn to face
            // attackFacingLeft; props that stay keep their facing.
            if (this.DisappearsWhenBroken)
            {
                TryKnockDownStanders(this, updateContext);
            }
            if (this.DisappearsWhenBroken)
            {
                this.facingLeft = this.attackFacingLeft;
            }
            SetAnimationSingleTag(Symbols.Breaking, updateContext);
            // The breaking animation's own cue plays only when set; apart from that, the break
            // makes no sound beyond an optional screen shake.
            string soundCue = this.currentAnimation.animation.cue;
            if (!string.IsNullOrWhiteSpace(soundCue))
                updateContext.PlayCueWorld(soundCue, this);
            if (ShakeWhenBreaking)
                updateContext.ScreenShake();
        }

        public static void TryKnockDownStanders(Actor platform, UpdateContext updateContext)
        {
            // Nothing is knocked down while the platform has an incoming connection.
            if (platform.IncomingConnection != null)
                return;

            #region Spawn knockdown for any actors standing on it, knockdown may be recursive so this isn't the best

            var children = updateContext.physics.GetStackChildren(platform);
            foreach (Actor child in children)
            {
                child.TryToKnockDown(updateContext, platform);
            }

            #endregion
        }

        void State_Breaking_Update(UpdateContext updateContext)
        {
            if (currentAnimation.Done)
            {
                // When the breaking animation finishes, a disappearing prop is destroyed; any
                // other prop switches to BrokenState and keeps drawing without a shadow.
                if (DisappearsWhenBroken)
                {
                    updateContext.Destroy(this);
                }
                else
                    SetState<BrokenState>(updateContext, false);
            }
        }

        public class BrokenState : State
        {

        }
        
        protected void State_Broken_BeginState(UpdateContext updateContext, State previousState)
        {
            SetAnimation(new TagSet(Symbols.Broken), updateContext);
        }

        void State_Broken_Update(UpdateContext updateContext)
        {
        }

        #endregion

        #region IHittable Members

        public virtual bool IsTargetFor(Actor actor, UpdateContext updateContext)
        {
            return true;
        }

        public virtual bool TryTakeImpact(UpdateContext updateContext, List<string> triggers, TransformedMaskData attackMask, TransformedMaskData hitMask, Actor attacker, short damage, bool shouldBump)
        {
            this.TryTakeImpact(updateContext, damage, attacker, attackMask);
            this.OnHit(updateContext, attacker);
            // Returns false once the prop is broken, including on the hit that broke it.
            return !this.IsBroken; //i assume you'll never hit a broken object?
        }

        #endregion
    }
}
