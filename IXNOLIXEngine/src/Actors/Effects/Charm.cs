/*
 * Shows an emote bubble that follows an owner actor, with the animation chosen by CharmType,
 * through three states. Appear plays the bubble's appear animation; Idle shows the charm's own
 * animation until its duration runs out or the owner leaves the actor list; Disappear plays out
 * and then destroys the bubble. Each update copies the owner's facing and, unless forcedPosition
 * is set, moves the bubble to a point derived from the owner's physics bounds. Surprise and
 * Talking bubbles are asymmetric: instead of being mirrored when drawn, they use animations tagged
 * Reverse when facing left.
 */
using System;
using Pixel3D;
using Pixel3D.Animations;
using Microsoft.Xna.Framework;
using IXNOLIX.Engine.Actors.NPCs;
using StateProvider = IXNOLIX.Engine.StateProvider;

namespace IXNOLIX.Engine.Actors.Effects
{
    public class Charm : Actor
    {
        public Actor owner;
        private CharmType charmType;
        /// <summary>
        /// Frame counter value taken at creation; together with charmDuration it decides when Idle
        /// moves to Disappear.
        /// </summary>
        private int charmStarted;
        private int charmDuration;
        /// <summary>
        /// When set, the bubble stops following the owner each update and is registered with
        /// physics as a mover.
        /// </summary>
        public bool forcedPosition;

        public Charm(AnimationSet animationSet) : base(animationSet) { }

        public Charm(Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
            this.SetState<AppearState>(updateContext, false);
        }

        public override void RegisterPhysics(UpdateContext updateContext)
        {
            if (forcedPosition)
            {
                //Add IMover 
                updateContext.physics.AddMover(this, animationSet, true, true, true, true);
            }

            base.RegisterPhysics(updateContext);
        }

        /// <summary>
        /// durationTicks defaults to 5 * 60 = 300; the start time is read from the game state's
        /// frame counter after the Appear state has been set.
        /// </summary>
        public static Charm Create(UpdateContext updateContext, Actor owner, CharmType charmType, int durationTicks = 5 * 60)
        {
            AnimationSet animationSet = updateContext.GameState.definitions.charms;
            Charm charm = new Charm(animationSet)
            {
                position = GetRelativePosition(owner),
                owner = owner,
                facingLeft = owner.facingLeft,
                charmType = charmType,
                charmDuration = durationTicks
            };
            charm.SetState<AppearState>(updateContext, false);
            charm.charmStarted = updateContext.GameState.frameCounter;
            return charm;
        }

        public override void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
        {
            currentAnimation.CurrentFrame.Draw(
                drawContext,
                GetRenderPosition(sp),
                !IsAsymmetric && facingLeft
            );
        }

        public override void Update(UpdateContext updateContext)
        {
            Character charOwner = owner as Character;
            // If a Character owner enters a state that can't respond to outside input, the bubble
            // is destroyed at once and skips Disappear; entrance, talking and being-full-nelsoned
            // states are exempt, so the bubble stays up during them.
            if (charOwner != null && charOwner.CurrentState is Ambulator.ICantRespondToOutsideInput && !(charOwner.CurrentState is Character.EntranceState) && !(charOwner.CurrentState is MortalHost.TalkingState) && !(charOwner.CurrentState is Character.IAmBeingFullNelsoned))
            {
                updateContext.Destroy(this);
                return;
            }

            base.Update(updateContext);
            facingLeft = owner.facingLeft;
            if (!forcedPosition)
            {
            position = GetRelativePosition(owner);
            }
            // Asymmetric bubbles re-pick their idle animation each update so that the Reverse tag
            // follows the owner's current facing.
            if (IsAsymmetric && CurrentState is IdleState)
            {
                SetCharmAnimation(updateContext);
            }
        }

        private bool IsAsymmetric
        {
            get
            {
                return charmType == CharmType.Surprise || charmType == CharmType.Talking;
            }
        }

        private static Position GetRelativePosition(Actor owner)
        {
            // offset is the negative of the physics width when physicsStartX is below physicsEndX.
            // With start -10 and end 10 it is -20, so a left-facing owner at X 100 gets the bubble
            // at X 80 and a right-facing one gets it at X 120; both are raised by physicsHeight in
            // Y.
            int offset = (owner.animationSet.physicsStartX - owner.animationSet.physicsEndX);
            return new Position(
                owner.position.X + (owner.facingLeft ? offset : -offset),
                owner.position.Y + owner.animationSet.physicsHeight,
                owner.position.Z);
        }

        #region Appear

        void State_Appear_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            TagSet tagSet;
            if (IsAsymmetric && facingLeft)
            {
                tagSet = new TagSet(
                Symbols.Bubble, Symbols.Appear, Symbols.Reverse);
            }
            else
            {
                tagSet = new TagSet(
                Symbols.Bubble, Symbols.Appear);
            }
           
            SetAnimation(tagSet, updateContext);
        }

        void State_Appear_Update(UpdateContext updateContext)
        {
            if (currentAnimation.Done)
            {
                // Idle starts only after the appear animation finishes, so the idle animation
                // never cuts it short.
                this.SetState<IdleState>(updateContext, false);
            }
        }

        class AppearState : StateProvider.State { }
#endregion

        #region Idle

        void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            SetCharmAnimation(updateContext);
        }

        private void SetCharmAnimation(UpdateContext updateContext)
        {
            TagSet tagSet;
            switch (charmType)
            {
                case CharmType.Happy:
                    tagSet = new TagSet(Symbols.Bubble, Symbols.Happy);
                    break;
                case CharmType.Sad:
                    tagSet = new TagSet(Symbols.Bubble, Symbols.Sad);
                    break;
                case CharmType.Indifferent:
                    tagSet = new TagSet(Symbols.Bubble, Symbols.Indifferent);
                    break;
                case CharmType.Love:
                    tagSet = new TagSet(Symbols.Bubble, Symbols.Love);
                    break;
                case CharmType.Shock:
                    tagSet = new TagSet(Symbols.Bubble, Symbols.Shock);
                    break;
                case CharmType.Silent:
                    tagSet = new TagSet(Symbols.Bubble, Symbols.Silent);
                    break;
                case CharmType.Surprise:
                    if (facingLeft)
                        tagSet = new TagSet(Symbols.Bubble, Symbols.Surprise, Symbols.Reverse);
                    else
                    {
                        tagSet = new TagSet(Symbols.Bubble, Symbols.Surprise);
                    }
                    break;
                case CharmType.Talking:
                    if (facingLeft)
                        tagSet = new TagSet(Symbols.Bubble, Symbols.Talking, Symbols.Reverse);
                    else
                    {
                        tagSet = new TagSet(Symbols.Bubble, Symbols.Talking);
                    }
                    break;
                case CharmType.Exclamation:
                case CharmType.Fear:
                case CharmType.Music:
                case CharmType.Star:
                case CharmType.OhNo:
                case CharmType.Upbeat:
                case CharmType.Sonix:
                case CharmType.TepidMoon:
                case CharmType.HolySymbol:
                case CharmType.BossFight:
                case CharmType.MushroomBomb:
                case CharmType.MasterWords:
                case CharmType.MasterMushrooms:
                case CharmType.HighconFistGift1:
                case CharmType.HighconFistGift3:
                    // These bubbles are tagged with the charm's own name.
                    tagSet = new TagSet(Symbols.Bubble, charmType.ToString());
                    break;
                default:
                    // Any CharmType value not listed above throws ArgumentOutOfRangeException when
                    // the idle animation is chosen.
                    throw new ArgumentOutOfRangeException();
            }
            SetAnimation(tagSet, updateContext);
        }

        void State_Idle_Update(UpdateContext updateContext)
        {
            // Because && binds tighter than ||, the owner check only applies when owner is
            // non-null; with a null owner, only the duration can end the charm.
            if (updateContext.TimeElapsed(charmStarted, charmDuration)  // Charm duration ends
                || owner != null && !updateContext.GameState.actors.Contains(owner))   // Or owner has died.
            {
                this.SetState<DisappearState>(updateContext, false);
            }
        }

        class IdleState : StateProvider.State { }
#endregion

        #region Disappear

        void State_Disappear_BeginState(UpdateContext updateContext, StateProvider.State previousState)
        {
            TagSet tagSet;
            if (IsAsymmetric && facingLeft)
            {
                tagSet = new TagSet(
                Symbols.Bubble, Symbols.Disappear, Symbols.Reverse);
            }
            else
            {
                tagSet = new TagSet(
                Symbols.Bubble, Symbols.Disappear);
            }
            SetAnimation(tagSet, updateContext);
        }

        void State_Disappear_Update(UpdateContext updateContext)
        {
            if (currentAnimation.Done)
            {
                // Destruction waits for the disappear animation, except on the early-destroy path
                // in Update.
                updateContext.Destroy(this);
            }
        }

        public class DisappearState : StateProvider.State
        {
        }
        #endregion
    }
}
