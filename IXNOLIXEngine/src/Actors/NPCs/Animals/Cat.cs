/*
 * Implements a walking, non-climbing cat that can carry one actor, shared by five named cats.
 * Initialize places the cat at a spawn point and starts it idle. Each update then runs the base
 * behaviour and re-poses a held weapon on the current frame's attachment point. Drawing uses one
 * sorted entry whose bounds include the held actor, which is drawn between the cat's layers.
 * Entering danger drops whatever is held, and attraction to a player depends on adoption and story
 * progress.
 */
using Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Levels;
using YamlDotNet.Serialization;

namespace IXNOLIX.Engine.Actors.NPCs.Animals
{
	public abstract class Cat : FuzzyAnimal, ICanHoldThings
	{
		protected Cat(AnimationSet animationSet) : base(animationSet)
		{
		}

		protected Cat(Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{
		}

		public override bool CanDoubleJump => false;

		public override bool CanRun => true;

		public override bool CanClimb => false;

		/// <summary>
		/// This is set only in Initialize, and it is false when the current level behaviour is the
		/// cat store, so cats there cannot jump.
		/// </summary>
		private bool canJump;

		public override bool CanJump => canJump;

		public override IXNOLIX.Engine.Navigation.MovePreference GetMovePreference()
		{
			return IXNOLIX.Engine.Navigation.MovePreference.Walk;
		}

		public Actor HeldActor
		{
			get;
			protected set;
		}

		/// <summary>
		/// Places the cat in the named spawn region at low height using the fail-safe lookup, sets
		/// it idle and picks a goal, then records level-dependent jump ability and adoption.
		/// </summary>
		public void Initialize(UpdateContext updateContext, string spawnRegion, bool isAdopted)
		{
			this.position = IXNOLIX.Engine.Navigation.SpawnHelpers.GetSpawnPositionFailSafe(
				updateContext,
				spawnRegion,
				IXNOLIX.Engine.Navigation.PreferSpawnHeight.Low,
				null,
				null,
				false);

			this.SetState<Ambulator.IdleState>(updateContext);
			this.SetGoalPosition(updateContext);

			this.canJump = !(updateContext.GameState.currentLevelBehaviour is IXNOLIX.Engine.LevelBehaviours.Levels.Shops.CatStore);
			this.adopted = isAdopted;
		}

		/// <summary>
		/// This is read only by IsAttractedTo; a cat that is not adopted is never attracted to a
		/// player unless that player is an animal whisperer.
		/// </summary>
		private bool adopted;

		/// <summary>
		/// Both tags are 0 because the cat adds a single sorted entry and draws its held actor
		/// inside that same pass, passing the shared tag.
		/// </summary>
		private const int drawTagOtherMain = 0;
		private const int drawTagSelf = 0;

		#region Update()

		public override void Update(UpdateContext updateContext)
		{
			base.Update(updateContext);
			// The held weapon is posed after the base update, using whatever frame the cat is on
			// at that point.
			UpdateAttachmentState(updateContext);
		}

		/// <summary>
		/// The held actor is reported as the outgoing link; the cat never reports an incoming one.
		/// </summary>
		public override Actor OutgoingConnection
		{
			get
			{
				return HeldActor;
			}
		}

		public override Actor IncomingConnection
		{
			get
			{
				return null;
			}
		}
		
		/// <summary>
		/// Only weapons are posed; for any other held actor, or when the frame's HoldingProp
		/// attachment is null, nothing changes this update.
		/// </summary>
		private void UpdateAttachmentState(UpdateContext updateContext)
		{
			if (HeldActor is Weapon)
			{
				OutgoingAttachment attach = this.currentAnimation.CurrentFrame.outgoingAttachments[Symbols.HoldingProp];
				if (attach != null)
				{
					Weapon wep = (Weapon)HeldActor;

					wep.facingLeft = facingLeft;

					bool flip = facingLeft != wep.facingLeft;

					TagSet tags = attach.targetAnimationContext.MaybeFlip(flip);
					wep.SetAnimation(tags, updateContext);
					wep.SetAttachedPosition(this, attach);

					// Each weapon gets one deferred entry per update context; a repeat call in the
					// same context keeps the first entry.
					if (!updateContext.deferredAttachments.ContainsKey(wep))
						updateContext.deferredAttachments.Add(wep, new DeferredAttachment { owner = this, outgoingAttachment = attach});
				}
			}
		}

		#endregion


		#region RegisterShadow

		public override void RegisterShadow(ShadowCasterList shadowCasterList, Definitions definitions, IDrawSmoothProvider sp)
		{
			shadowCasterList.AddShadowCaster(
				definitions.characterShadow.shadowLayers,
				definitions.characterShadow.cachedShadowBounds,
				animationSet.physicsStartX,
				animationSet.physicsEndX,
				this.GetRenderPosition(sp),
				CurrentFrame.shadowOffset,
				facingLeft);
		}
		#endregion

		private void State_Danger_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// Entering danger runs the base handling, then throws and releases any held actor.
			base.State_Danger_BeginState(updateContext, previousState);

			DropEverything(updateContext);
		}

		/// <summary>
		/// The sort bounds are widened to the held actor's world bounds, because Draw renders that
		/// actor inside the cat's own entry.
		/// </summary>
		public override void RegisterToDraw(Pixel3D.Sorting.SortedDrawList sortedDrawList, IXNOLIXGameState readOnlyGameState, Pixel3D.Sorting.ISortSmoothProvider sp)
		{
			Position wPos = GetRenderPosition(sp);
			Bounds wBounds = this.currentAnimation.animation.GetBoundsInWorld(wPos, facingLeft);

			if (HeldActor != null)
			{
				Position rPos2 = HeldActor.GetRenderPosition(sp);
				Bounds wBounds2 = HeldActor.currentAnimation.animation.GetBoundsInWorld(rPos2, HeldActor.facingLeft);
				wBounds = wBounds.Combine(wBounds2);
			}

			sortedDrawList.Add(this, drawTagSelf, wPos, facingLeft, this.animationSet, wBounds);
		}

		public override void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp)
		{
			Position rPos = GetRenderPosition(sp);
			bool drawPart = !BlinkOff;
			int fadeLevel = this.GetFadeLevel();

			if (fadeLevel > 0)
				drawContext.BeginFade(fadeLevel);

			Color c = GetSelfColor();

			int stage = tag;
			{
				if (stage == drawTagSelf)
				{
					if (drawPart)
						currentAnimation.CurrentFrame.DrawBeforeAttachment(drawContext, rPos, facingLeft, c);

					// hacky but works
					if (HeldActor != null && HeldActor.animationSet.Heightmap == null)
					{
						// While the cat is in a jumping or jump-falling state after a double jump,
						// the held actor is not drawn; otherwise a held actor with no heightmap is
						// drawn between the cat's layers.
						if (!didDoubleJump || !(CurrentState is Ambulator.JumpingState || CurrentState is Ambulator.JumpFallingState))
							HeldActor.Draw(drawContext, drawTagOtherMain, sp);
					}

					// After-attachment layers are skipped only when the held actor has a heightmap
					// and the frame allows layers above sorted attachees; BlinkOff suppresses both
					// of the cat's layers.
					if (drawPart && (HeldActor == null || HeldActor.animationSet.Heightmap == null || !currentAnimation.CurrentFrame.canDrawLayersAboveSortedAttachees))
						currentAnimation.CurrentFrame.DrawAfterAttachment(drawContext, rPos, facingLeft, c);
				}
			}

			if (fadeLevel > 0)
				drawContext.EndFade(fadeLevel);
		}



		// ################################################################  I T   H O L D S   T H I N G S

		public void AcquireHoldOn(UpdateContext updateContext, Actor actorToHold)
		{
			// Holding one actor replaces another: the previous one is released first, so a held
			// weapon leaves its held state.
			if (HeldActor != null) ReleaseHoldOn(updateContext, HeldActor);
			HeldActor = actorToHold;

			if (actorToHold is Weapon)
				((Weapon)actorToHold).SetOwner(this);
		}

		public void ReleaseHoldOn(UpdateContext updateContext, Actor actorToRelease)
		{
			if (actorToRelease is Weapon)
			{
				Weapon wep = (Weapon)actorToRelease;
				if (wep.CurrentState is Weapon.HeldState)
					wep.SetState<PhysicsActor.IdleState>(updateContext);
			}

			HeldActor = null;
		}

		/// <summary>
		/// Throws a held weapon with horizontal speed 256 times xScale, against the cat's
		/// DirectionX, and upward speed 256 times yScale; with the defaults and DirectionX 1 that
		/// is (-256, 256). Any held actor is then released.
		/// </summary>
		public void DropEverything(UpdateContext updateContext, int xScale = 1, int yScale = 1)
		{
			if (HeldActor != null)
			{
				if (HeldActor is Weapon)
				{
					((Weapon)HeldActor).hitByContinuousEffect.Add(this);
					((Weapon)HeldActor).Throw(updateContext, xScale * 256 * -this.DirectionX, yScale * 256);
				}
				ReleaseHoldOn(updateContext, HeldActor);
			}
		}

		// ################################################################  C A T   S T U F F
		protected override bool IsAttractedTo(UpdateContext updateContext, IXNOLIX.Engine.Actors.Actor actor)
		{
			// An animal whisperer always attracts; otherwise a player attracts only an adopted
			// cat, and only if the story marks the player animal-friendly or records no punched
			// animal.
			if (actor is IXNOLIX.Engine.Actors.Bosses.IAnimalWhisperer)
				return true;

			bool hitAnimal = updateContext.GameState.storyProgress.animalFriendly || !updateContext.GameState.storyProgress.punchedAnAnimal;
			return actor.IsPlayer && hitAnimal && adopted;
		}

		public class ExcalipurrState : StateProvider.State { public ExcalipurrState() { } }

		/// <summary>
		/// Plays the Pickup animation on entry; the state does nothing per update.
		/// </summary>
		protected void State_Excalipurr_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SetAnimation(new TagSet(Symbols.Pickup), updateContext);
		}

		void State_Excalipurr_Update(UpdateContext updateContext)
		{
		}
	}

	public sealed class Bigby : Cat
	{
		public Bigby(AnimationSet animationSet) : base(animationSet)
		{
		}

		public Bigby(Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{
		}
	}

	public sealed class Fizzy : Cat
	{
		public Fizzy(AnimationSet animationSet) : base(animationSet)
		{
		}

		public Fizzy(Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{
		}
	}

	public sealed class Skye : Cat
	{
		public Skye(AnimationSet animationSet) : base(animationSet)
		{
		}

		public Skye(Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{
		}
	}

	public sealed class Steve : Cat
	{
		public Steve(AnimationSet animationSet) : base(animationSet)
		{
		}

		public Steve(Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{
		}
	}

	public sealed class Caramel : Cat
	{
		public Caramel(AnimationSet animationSet)
			: base(animationSet)
		{
		}

		public Caramel(Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{
		}
	}
}
