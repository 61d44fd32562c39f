/*
 * A boss prop that counts hits and that can be hurt only while clones are around. Each tick Update
 * makes it vulnerable exactly when any Character in the actors list is a clone. While it is not
 * vulnerable and the Duplicannon is not disabled, it loops an invincibility effect. OnHit enters
 * HitState, which ends by spawning seven explosions and returning to idle. Idle picks its look
 * from the remaining hits and moves to BrokenState at zero, which disables the Duplicannon and
 * records its defeat. An ambient computer sound is offered until it breaks.
 */
using Common;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors.Projectiles;
using IXNOLIX.Engine.Audio;

namespace IXNOLIX.Engine.Actors.Props
{
    public class Computer : BossProp, IAmbientSoundSource
    {
        public AnimationPlayer invincibilityPlayer;
        public bool invincible;
        protected AmbientSound computerAmbientSound;

        public override bool IsBreakable { get { return false; } }

        public override bool DisappearsWhenBroken { get { return false; } }

        public override bool JigglesWhenHit { get { return true; } }

        public override bool FlashesWhenHit { get { return false; } }

        public override byte BaseHits { get { return 15; } }

        public override byte HitsPerPlayer { get { return 15; } }

        public Computer(AnimationSet animationSet) : base(animationSet)
        {
        }

        public Computer(IXNOLIX.Engine.Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
            // The effect animation is ticked by Update only while invincible and drawn beside the
            // computer.
            this.invincibilityPlayer = new AnimationPlayer(updateContext.Definitions.effects[Symbols.Invincible]);

            // The field is still null in this constructor, so the sound is always built here from
            // the cue's volume, pitch and pan.
            if (this.computerAmbientSound == null)
            {
                Cue cue = updateContext.Definitions.GetCue(CueName.ComputerSound, this);
                SafeSoundEffect sound = updateContext.Definitions.GetSound(cue, 0);
                this.computerAmbientSound = new AmbientSound(sound, 100, cue.volume, cue.pitch, cue.pan);
            }
        }

        public override void Update(UpdateContext updateContext)
        {
            base.Update(updateContext);

            // The previous vulnerability is kept so a change can restart the effect.
            bool before = this.vulnerable;
            Duplicannon duplicannon = updateContext.GameState.currentLevelBehaviour.GetActor<Duplicannon>(updateContext, true);
            
            this.vulnerable = ClonesOnScreen(updateContext);

            // The Duplicannon from GetActor is read here without a null check.
            invincible = !vulnerable && !duplicannon.disabled;

            if (invincible)
            {
                // Example: when the last clone leaves, vulnerable goes from true to false and the
                // effect restarts at frame 0. The test is a change in vulnerability, so it also
                // runs on the false-to-true change, though the effect is not ticked then.
                if (before != vulnerable){
                invincibilityPlayer.tick = 0;
                invincibilityPlayer.frame = 0;
}
                invincibilityPlayer.Tick();
            }
        }

        public override void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
        {
            base.Draw(drawContext, tag, sp);

            if (invincible)
            {
                Position renderPosition = this.GetRenderPosition(sp);
                // The effect is drawn 12 units left of the render position.
                renderPosition.X -= 12;
                invincibilityPlayer.CurrentFrame.Draw(drawContext, renderPosition, facingLeft);
            }
        }

        public override void RegisterPhysics(UpdateContext updateContext)
        {
            // Physics are registered only when the animation set has a heightmap, and as a static
            // body.
            if (this.animationSet.Heightmap != null)
            {
                updateContext.physics.AddStatic(this, new HeightmapView(this.animationSet.Heightmap, this.position, this.facingLeft));
            }
        }

         public override void OnHit(UpdateContext updateContext, Actor attacker)
        {
            this.SetState<HitState>(updateContext);
            // Uses the animation set's cue when it has a non-blank one, and otherwise the default
            // impact sound.
            updateContext.PlayCueWorld(!string.IsNullOrWhiteSpace(this.animationSet.cue) ? this.animationSet.cue : CueName.DefaultImpactSound, this);
        }
        
        private void State_Idle_Update(UpdateContext updateContext)
        {
            if (this.hitsBeforeBreaking == 0)
            {
                this.SetState<BrokenState>(updateContext);
                return;
            }

            // Example: with maxHitsBeforeBreaking 30, 7 or fewer hits left shows HitHeavy, 8 to 14
            // shows Hit, and 15 or more shows Idle.
            if (this.hitsBeforeBreaking < Fixed65536.FromDivision(this.maxHitsBeforeBreaking, 4))
            {
                this.SetAnimation(new TagSet(Symbols.HitHeavy), updateContext);
            }
            else if (this.hitsBeforeBreaking < Fixed65536.FromDivision(this.maxHitsBeforeBreaking, 2))
            {
                this.SetAnimation(new TagSet(Symbols.Hit), updateContext);
            }
            else
            {
                this.SetAnimation(new TagSet(Symbols.Idle), updateContext);
            }
        }

        public class HitState : StateProvider.State { }

        private void State_Hit_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            this.SetAnimation(new TagSet(Symbols.Hit), updateContext);
        }

        private void State_Hit_Update(UpdateContext updateContext)
        {
            // The explosions are spawned once, on the last tick of the Hit loop, as the state
            // returns to idle.
            if (this.currentAnimation.OnLastTickOfCurrentLoop)
            {
                this.SetState<IdleState>(updateContext);

                // The line of explosions is centred 20 left and 1 behind the computer. The seven
                // sit 15 apart in X from -45 to 45, and the last argument runs 15, 10, 5, 0, 5,
                // 10, 15 from the outer ones to the centre.
                Position explosionPosition = new Position(this.position.X - 20, this.position.Y, this.position.Z - 1);

                updateContext.Spawn(new ComputerExplosion(updateContext, explosionPosition + new Position(-45, 0, 0), 15));
                updateContext.Spawn(new ComputerExplosion(updateContext, explosionPosition + new Position(-30, 0, 0), 10));
                updateContext.Spawn(new ComputerExplosion(updateContext, explosionPosition + new Position(-15, 0, 0), 5));
                updateContext.Spawn(new ComputerExplosion(updateContext, explosionPosition + new Position(0, 0, 0), 0));
                updateContext.Spawn(new ComputerExplosion(updateContext, explosionPosition + new Position(15, 0, 0), 5));
                updateContext.Spawn(new ComputerExplosion(updateContext, explosionPosition + new Position(30, 0, 0), 10));
                updateContext.Spawn(new ComputerExplosion(updateContext, explosionPosition + new Position(45, 0, 0), 15));
            }
        }

        private void State_Broken_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            // With the sound cleared, the ambient sound property returns null from now on.
            computerAmbientSound = null;
            this.SetAnimationSingleTag(Symbols.Breaking, updateContext);
            Duplicannon duplicannon = updateContext.GameState.currentLevelBehaviour.GetActor<Duplicannon>(updateContext, true);
            if (duplicannon != null)
            {
                // lastCloning is set to -1 at the same time as disabling the Duplicannon and
                // flagging it as defeated in story progress.
                duplicannon.disabled = true;
                duplicannon.lastCloning = -1;
                updateContext.GameState.storyProgress.duplicannonDefeated = true;
            }
        }

        private void State_Broken_Update(UpdateContext updateContext)
        {
        }

        public override bool TryTakeImpact(UpdateContext updateContext, System.Collections.Generic.List<string> triggers, TransformedMaskData attackMask, TransformedMaskData hitMask, Actor attacker, short damage, bool shouldBump)
        {
            // The computer's own explosions never count as hits.
            if (attacker is ComputerExplosion)
            {
                return false;
            }
            // While the Hit animation plays, further hits are blocked with a spark and refused, so
            // each accepted hit is separated by a full Hit animation.
            if (this.CurrentState is HitState)
            {
                BlockAndSpark(updateContext, attackMask, attacker);
                return false;
            }
            else
            {
                return base.HitBasedTryTakeImpact(updateContext, triggers, attackMask, hitMask, attacker, damage, shouldBump);
            }
        }

        /// <summary>
        /// Checks every actor in the game state, not only what is visible, and returns true on the
        /// first clone found.
        /// </summary>
        private static bool ClonesOnScreen(UpdateContext updateContext)
        {
            foreach (Actor actor in updateContext.GameState.actors)
            {
                Character character = actor as Character;
                if (character != null)
                {
                    if (character.IsClone)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

    
        AmbientSound IAmbientSoundSource.AmbientSound
        {
            get { return this.computerAmbientSound; }
        }

        Position IAmbientSoundSource.Position
        {
            get { return this.position; }
        }
        
        bool IAmbientSoundSource.FacingLeft
        {
            // The ambient sound is always treated as facing right and with no animation set.
            get { return false; }
        }

        AnimationSet IAmbientSoundSource.AnimationSet
        {
            get { return null; }
        }

    }
}
