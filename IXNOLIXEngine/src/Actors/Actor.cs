using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using Pixel3D.Sorting;
using IXNOLIX.Engine.Actors.Effects;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors
{
    /// <summary>
    /// Anything that lives in the world: a position, a facing, an animation set with the animation
    /// being played, and a state machine (see StateProvider). Update ticks the animation, passing
    /// its cue and triggers on, then runs the current state's Update.
    /// </summary>
    public abstract class Actor : StateProvider, IDrawObject
    {
        public Position position;
        public bool facingLeft;
        public AnimationSet animationSet;
        public AnimationPlayer currentAnimation;

        protected const int drawTag0 = 0;

        protected State currentState;

        protected Actor(AnimationSet animationSet)
        {
            this.animationSet = animationSet;
            this.currentAnimation = new AnimationPlayer(animationSet.DefaultAnimation);
            this.currentState = GetState(GetType(), typeof(State));
        }

        protected Actor(Thing thing, UpdateContext updateContext) : this(thing.AnimationSet)
        {
            this.position = thing.Position;
            this.facingLeft = thing.FacingLeft;
        }

        #region State machine

        /// <summary>
        /// The state's methods for this actor type, one delegate per kind; a kind the state has no
        /// method for does nothing.
        /// </summary>
        public class MethodTable
        {
            public delegate void BeginStateDelegate(Actor self, UpdateContext updateContext, State previousState);
            public delegate void UpdateDelegate(Actor self, UpdateContext updateContext);
            public delegate void EndStateDelegate(Actor self, UpdateContext updateContext, State nextState);
            public delegate void AnimationTriggersDelegate(Actor self, List<string> triggers, UpdateContext updateContext);

            public BeginStateDelegate BeginState;
            public UpdateDelegate Update;
            public EndStateDelegate EndState;
            public AnimationTriggersDelegate AnimationTriggers;
        }

        public State CurrentState
        {
            get { return currentState; }
        }

        public MethodTable StateMethods
        {
            get { return currentState.methodTable; }
        }

        /// <summary>
        /// Leaves the current state (its EndState) and enters T (its BeginState). Setting the state
        /// the actor is already in does nothing unless allowStateRestart.
        /// </summary>
        public void SetState<T>(UpdateContext updateContext, bool allowStateRestart = false) where T : State, new()
        {
            _DirectlySetState(GetState<T>(), updateContext, allowStateRestart);
        }

        public void _DirectlySetState(State nextState, UpdateContext updateContext, bool allowStateRestart = false)
        {
            if (ReferenceEquals(nextState, currentState) && !allowStateRestart)
                return;

            State previousState = currentState;
            previousState.methodTable.EndState(this, updateContext, nextState);
            currentState = nextState;
            nextState.methodTable.BeginState(this, updateContext, previousState);
        }

        #endregion

        #region Animation

        public AnimationFrame CurrentFrame
        {
            get { return currentAnimation.CurrentFrame; }
        }

        public int DirectionX
        {
            get { return facingLeft ? -1 : 1; }
        }

        /// <summary>
        /// Adds this actor's situation to an animation lookup; subclasses add their own tags.
        /// </summary>
        public virtual TagSet AddContextTo(TagSet tagSet)
        {
            return tagSet;
        }

        /// <summary>
        /// Plays the animation best matching the tags (with AddContextTo's context). The animation
        /// already playing is left running.
        /// </summary>
        public void SetAnimation(TagSet tagSet, UpdateContext updateContext)
        {
            Animation animation = animationSet[AddContextTo(tagSet)];
            if (!ReferenceEquals(animation, currentAnimation.animation))
            {
                currentAnimation = new AnimationPlayer(animation);
                AnimationDidChange(updateContext);
            }
        }

        public void SetAnimationSingleTag(string tag, UpdateContext updateContext)
        {
            SetAnimation(new TagSet(tag), updateContext);
        }

        /// <summary>
        /// As SetAnimation, without playing the first frame's cue.
        /// </summary>
        public void SetAnimationNoCues(TagSet tagSet, UpdateContext updateContext)
        {
            Animation animation = animationSet[AddContextTo(tagSet)];
            if (!ReferenceEquals(animation, currentAnimation.animation))
            {
                currentAnimation = new AnimationPlayer(animation);
                DoTriggersThisTick(updateContext);
            }
        }

        /// <summary>
        /// Plays the animation from its start even if it is the one already playing.
        /// </summary>
        public void ResetAnimation(TagSet tagSet, UpdateContext updateContext)
        {
            ResetAnimation(animationSet[AddContextTo(tagSet)], updateContext);
        }

        /// <summary>
        /// Plays an animation from anywhere (such as a shared effect set) from its start.
        /// </summary>
        public void ResetAnimation(Animation animation, UpdateContext updateContext)
        {
            currentAnimation = new AnimationPlayer(animation);
            AnimationDidChange(updateContext);
        }

        public void ResetAnimation(UpdateContext updateContext, string tag)
        {
            ResetAnimation(new TagSet(tag), updateContext);
        }

        /// <summary>
        /// Call after currentAnimation was changed directly: plays the cue and passes the triggers
        /// of the tick it now stands on.
        /// </summary>
        public void AnimationDidChange(UpdateContext updateContext)
        {
            string cue = currentAnimation.CueThisTick();
            if (!string.IsNullOrWhiteSpace(cue))
                updateContext.PlayCueWorld(cue, this);
            DoTriggersThisTick(updateContext);
        }

        private void DoTriggersThisTick(UpdateContext updateContext)
        {
            List<string> triggers = currentAnimation.TriggersThisTick();
            if (triggers != null)
                StateMethods.AnimationTriggers(this, triggers, updateContext);
        }

        /// <summary>
        /// Advances the animation one tick, then as AnimationDidChange.
        /// </summary>
        public void TickAnimation(UpdateContext updateContext)
        {
            currentAnimation.Tick();
            AnimationDidChange(updateContext);
        }

        /// <summary>
        /// Faces the way of the motion; returns true if the facing changed.
        /// </summary>
        public virtual bool SetFacingFromMotion(int motionX)
        {
            if (motionX == 0 || (motionX < 0) == facingLeft)
                return false;
            facingLeft = motionX < 0;
            return true;
        }

        #endregion

        #region Update and drawing

        public virtual void Update(UpdateContext updateContext)
        {
            TickAnimation(updateContext);
            StateMethods.Update(this, updateContext);
        }

        /// <summary>
        /// An actor whose set has a heightmap (a closed door, a gate) stands as static ground and
        /// walls for the others; the rest take no part in physics.
        /// </summary>
        public virtual void RegisterPhysics(UpdateContext updateContext)
        {
            if (animationSet.Heightmap != null)
                updateContext.physics.AddMover(this, animationSet, true);
        }

        public Position GetRenderPosition(IDrawSmoothProvider sp)
        {
            return sp == null ? position : position + sp.GetOffset(this);
        }

        public Position GetRenderPosition(ISortSmoothProvider sp)
        {
            return sp == null ? position : position + sp.GetOffset(this);
        }

        public virtual SmoothingIdentifiers GetSmoothingIdentifier()
        {
            return new SmoothingIdentifiers { id = int.MinValue };
        }

        public virtual void RegisterToDraw(SortedDrawList sortedDrawList, IXNOLIXGameState readOnlyGameState, ISortSmoothProvider sp)
        {
            Position renderPosition = GetRenderPosition(sp);
            sortedDrawList.Add(this, drawTag0, renderPosition, facingLeft, animationSet, currentAnimation.animation.GetBoundsInWorld(renderPosition, facingLeft));
        }

        public virtual void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
        {
            if (animationSet.shadowLayers != null)
                shadowCasterList.AddShadowCaster(animationSet.shadowLayers, animationSet.cachedShadowBounds, animationSet.physicsStartX, animationSet.physicsEndX, GetRenderPosition(sp), CurrentFrame.shadowOffset, facingLeft);
        }

        public virtual void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
        {
            CurrentFrame.Draw(drawContext, GetRenderPosition(sp), facingLeft);
        }

        #endregion

        #region Masks and physics

        /// <summary>
        /// An empty mask where the frame has no alpha mask (nothing drawn).
        /// </summary>
        public TransformedMaskData GetAlphaMask()
        {
            return Place(CurrentFrame.masks.GetBaseFallback());
        }

        /// <summary>
        /// The current frame's mask for the context, or the frame's alpha mask where it has none;
        /// an empty mask where it has neither.
        /// </summary>
        public TransformedMaskData GetMask(string context)
        {
            return Place(CurrentFrame.masks[context]);
        }

        private TransformedMaskData Place(Mask mask)
        {
            return mask != null ? mask.GetTransformedMaskData(position, facingLeft) : default(TransformedMaskData);
        }

        /// <summary>
        /// The current frame's mask for the context; an empty mask where the frame has none.
        /// </summary>
        public TransformedMaskData GetOwnMask(string context)
        {
            Mask mask;
            if (CurrentFrame.masks.TryGetBestValue(context, out mask))
                return mask.GetTransformedMaskData(position, facingLeft);
            return default(TransformedMaskData);
        }

        /// <summary>
        /// The current frame's mask for the context laid flat on the ground (X, Z) under this
        /// actor. The mask data is a copy, so it may be changed.
        /// </summary>
        public TransformedMaskData GetMaskXZ(TagSet maskContext)
        {
            Mask mask = CurrentFrame.masks[maskContext];
            if (mask == null)
                return default(TransformedMaskData);
            return new TransformedMaskData(mask.maskData.CopyWithNewBounds(mask.maskData.Bounds), facingLeft, new Point(position.X, position.Z));
        }

        /// <summary>
        /// Can an attack by the actor reach this one in Z? By default, when this actor stands within
        /// the attacker's physics depth; large targets override this with their own depth.
        /// </summary>
        public virtual bool IsInAttackZRangeOf(Actor actor)
        {
            return position.Z >= actor.position.Z + actor.animationSet.physicsStartZ
                && position.Z < actor.position.Z + actor.animationSet.physicsEndZ;
        }

        /// <summary>
        /// The height of the ground under this actor's physics footprint.
        /// </summary>
        public int GroundHeight(WorldPhysics physics)
        {
            var physicsInfo = new CharacterPhysicsInfo(animationSet, this);
            return CharacterPhysics.GroundHeight(ref physicsInfo, physics, position);
        }

        public void TryToKnockDown(UpdateContext updateContext, Actor attacker)
        {
            var character = this as Character;
            if (character != null)
                character.KnockDown(updateContext, attacker);
        }

        #endregion

        #region Players

        /// <summary>
        /// This actor as a player character, or null.
        /// </summary>
        public Character AsPlayer
        {
            get
            {
                var character = this as Character;
                return character != null && character.IsPlayer ? character : null;
            }
        }

        public bool IsPlayer
        {
            get { return AsPlayer != null; }
        }

        /// <summary>
        /// -1 for an actor that is not a player.
        /// </summary>
        public int GetPlayerIndex()
        {
            var player = AsPlayer;
            return player != null ? player.GetPlayerIndex() : -1;
        }

        public PlayerController GetPlayerController()
        {
            var ambulator = this as Ambulator;
            return ambulator != null ? ambulator.controller as PlayerController : null;
        }

        #endregion

        #region Connections (holding and being held)

        /// <summary>
        /// What holds this actor, or null.
        /// </summary>
        public virtual Actor IncomingConnection
        {
            get { return null; }
        }

        /// <summary>
        /// What this actor holds, or null.
        /// </summary>
        public virtual Actor OutgoingConnection
        {
            get { return null; }
        }

        /// <summary>
        /// Forget this side of the link to IncomingConnection.
        /// </summary>
        protected virtual void InternalBreakIncomingConnection(UpdateContext updateContext)
        {
        }

        /// <summary>
        /// Forget this side of the link to OutgoingConnection.
        /// </summary>
        protected virtual void InternalBreakOutgoingConnection(UpdateContext updateContext)
        {
        }

        /// <summary>
        /// Breaks the link to whatever holds this actor, on both sides.
        /// </summary>
        public void ExternalBreakIncomingConnection(UpdateContext updateContext)
        {
            Actor holder = IncomingConnection;
            if (holder != null)
            {
                holder.InternalBreakOutgoingConnection(updateContext);
                InternalBreakIncomingConnection(updateContext);
            }
        }

        /// <summary>
        /// Breaks the link to whatever this actor holds, on both sides.
        /// </summary>
        public void ExternalBreakOutgoingConnection(UpdateContext updateContext)
        {
            Actor held = OutgoingConnection;
            if (held != null)
            {
                held.InternalBreakIncomingConnection(updateContext);
                InternalBreakOutgoingConnection(updateContext);
            }
        }

        #endregion

        #region Attachments

        /// <summary>
        /// Where the first frame of the animation for animationContext would put its outgoing
        /// attachment attachmentContext, in the world. The attempt is added to track.
        /// </summary>
        public OutgoingAttachmentView GetOutgoingAttachment(string animationContext, string attachmentContext, List<OutgoingAttachmentAttempt> track)
        {
            Animation animation = animationSet[AddContextTo(new TagSet(animationContext))];
            OutgoingAttachment attachment = attachmentContext == null
                    ? animation.Frames[0].outgoingAttachments[TagSet.Empty]
                    : animation.Frames[0].outgoingAttachments[attachmentContext];
            var view = new OutgoingAttachmentView(attachment, position, facingLeft);
            if (track != null)
                track.Add(new OutgoingAttachmentAttempt(animation, view));
            return view;
        }

        /// <summary>
        /// Looks through the frames of the animation the attachment would put this actor in for
        /// the incoming attachment it names, and gives its world position. Each animation tried
        /// is added to track.
        /// </summary>
        public bool GetIncomingAttachment(ref OutgoingAttachmentView outgoingAttachmentView, out Position incomingAttachment, List<IncomingAttachmentAttempt> track)
        {
            incomingAttachment = default(Position);
            if (!outgoingAttachmentView.IsValid)
                return false;

            OutgoingAttachment attachment = outgoingAttachmentView.attachment;
            bool targetFacingLeft = outgoingAttachmentView.TargetFacingLeft(facingLeft);
            Animation animation = animationSet[AddContextTo(attachment.targetAnimationContext)];
            for (int i = 0; i < animation.FrameCount; i++)
            {
                Position offset;
                if (animation.Frames[i].incomingAttachments.TryGetBestValue(attachment.targetAttachmentContext, out offset))
                {
                    incomingAttachment = position + offset.MaybeFlipX(targetFacingLeft);
                    if (track != null)
                        track.Add(new IncomingAttachmentAttempt(outgoingAttachmentView, animation, incomingAttachment, outgoingAttachmentView.attachRange.Contains(incomingAttachment)));
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Places (and faces) this actor so that its current frame's incoming attachment sits on the
        /// owner's outgoing attachment point.
        /// </summary>
        public void SetAttachedPosition(Actor owner, OutgoingAttachment attachment)
        {
            var view = new OutgoingAttachmentView(attachment, owner.position, owner.facingLeft);
            facingLeft = view.TargetFacingLeft(facingLeft);
            Position incoming = CurrentFrame.incomingAttachments[attachment.targetAttachmentContext];
            position = view.position - incoming.MaybeFlipX(facingLeft);
        }

        #endregion

        #region Charms

        /// <summary>
        /// Shows a charm bubble over this actor, or at the given position.
        /// </summary>
        public void SpawnCharm(UpdateContext updateContext, CharmType charmType, Position? atPosition = null)
        {
            Charm charm = Charm.Create(updateContext, this, charmType);
            if (atPosition.HasValue)
            {
                charm.position = atPosition.Value;
                charm.forcedPosition = true;
            }
            updateContext.Spawn(charm);
        }

        /// <summary>
        /// Makes this actor's charm bubbles disappear.
        /// </summary>
        public void DismissCharms(UpdateContext updateContext)
        {
            foreach (Actor actor in updateContext.GameState.actors)
            {
                Charm charm = actor as Charm;
                if (charm != null && charm.owner == this)
                    charm.SetState<Charm.DisappearState>(updateContext);
            }
            foreach (Actor actor in updateContext.deferredSpawn)
            {
                Charm charm = actor as Charm;
                if (charm != null && charm.owner == this)
                    charm.SetState<Charm.DisappearState>(updateContext);
            }
        }

        #endregion
    }
}
