/*
 * Defines hideout display actors: a plain poster, a robot and a suit rack, all gated by the active
 * and visible flags of their base. The robot and the rack each build their idle animation from a
 * tag set chosen by which part flags are set. The robot reads its own parts field and the rack
 * reads the suit parts stored in story progress. Each of the two skips physics registration when
 * its flags are empty.
 */
using System;
using Common;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.Actors.HideoutSwag
{
	public class Poster : HideableActor
	{
		public Poster(AnimationSet animationSet) : base(animationSet)
		{
		}

		public Poster(Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{
		}
	}

	public class Robo : HideableActor
	{
		public Robo(AnimationSet animationSet) : base(animationSet)
		{
		}

		public Robo(Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{
		}

		public IXNOLIX.Engine.Story.RoboParts parts;

		public override void RegisterPhysics(UpdateContext updateContext)
		{
			// With no parts there is no body to collide with; otherwise the base registration
			// still applies the active check.
			if (parts == RoboParts.None) return;
			base.RegisterPhysics(updateContext);
		}

		#region IdleState

		public class IdleState : StateProvider.State { public IdleState() { } }

		void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			// The array has one slot per set bit, filled in Legs, Arms, Torso, Head order; for
			// Legs|Head it holds two tags, Legs then Head.
			string[] tags = new string[((int)parts).CountBitsSet()];
			int index = 0;

			if ((parts & RoboParts.Legs) != RoboParts.None) tags[index++] = Symbols.Legs;
			if ((parts & RoboParts.Arms) != RoboParts.None) tags[index++] = Symbols.Arms;
			if ((parts & RoboParts.Torso) != RoboParts.None) tags[index++] = Symbols.Torso;
			if ((parts & RoboParts.Head) != RoboParts.None) tags[index++] = Symbols.Head;

			SetAnimation(new TagSet(tags), updateContext);
		}

		void State_Idle_Update(UpdateContext updateContext)
		{
		}

		#endregion
	}



	public class SuitRack : HideableActor
	{
		public SuitRack(AnimationSet animationSet) : base(animationSet)
		{
		}

		public SuitRack(Thing thing, UpdateContext updateContext)
			: base(thing, updateContext)
		{
		}

		public IXNOLIX.Engine.Story.SuitParts parts;

		public override void RegisterPhysics(UpdateContext updateContext)
		{
			// This reads story progress rather than the parts field, so the rack gets no physics
			// body until story progress records some suit part.
			if (updateContext.GameState.storyProgress.suitParts == SuitParts.None) return;
			base.RegisterPhysics(updateContext);
		}

		#region IdleState

		public class IdleState : StateProvider.State { public IdleState() { } }

		void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			SuitParts suitParts = updateContext.GameState.storyProgress.suitParts;
			
			// Tags follow the order Shoes, Pants, Tie, Jacket, Hat; for example, Pants|Hat gives a
			// two-tag set, Pants then Hat.
			string[] tags = new string[((int)suitParts).CountBitsSet()];
			int index = 0;

			if ((suitParts & SuitParts.Shoes) != SuitParts.None) tags[index++] = Symbols.Shoes;
			if ((suitParts & SuitParts.Pants) != SuitParts.None) tags[index++] = Symbols.Pants;
			if ((suitParts & SuitParts.Tie) != SuitParts.None) tags[index++] = Symbols.Tie;
			if ((suitParts & SuitParts.Jacket) != SuitParts.None) tags[index++] = Symbols.Jacket;
			if ((suitParts & SuitParts.Hat) != SuitParts.None) tags[index++] = Symbols.Hat;
			
			ResetAnimation(new TagSet(tags), updateContext);
		}

		void State_Idle_Update(UpdateContext updateContext)
		{
		}

		#endregion
	}
}
