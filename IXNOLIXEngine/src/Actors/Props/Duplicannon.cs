/*
 * A prop that stays inert until Start is called, then alternates between an idle state and a
 * cloning state. Each entry into cloning plays the Cloning animation and spawns one clone tube
 * carrying four randomly picked hero clones on the evil team. When that animation finishes it
 * returns to idle. Idle re-enters cloning while enabled if the level counts as cleared, or once
 * 1200 has elapsed since lastCloning.
 */
namespace IXNOLIX.Engine.Actors.Props
{
	public class Duplicannon : Actor
	{
		

		protected class IdleState : StateProvider.State
		{ }

		protected class CloningState : StateProvider.State
		{ }

		/// <summary>
		/// Starts true, so the idle checks do nothing until Start clears it.
		/// </summary>
		public bool disabled = true;

		/// <summary>
		/// -1 means no timestamp; the timed re-clone in idle only fires once this holds another
		/// value.
		/// </summary>
		public int lastCloning = -1;


		public Duplicannon(Pixel3D.Animations.AnimationSet animationSet) : base(animationSet)
		{ }

		public Duplicannon(IXNOLIX.Engine.Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext)
		{ }



		private void State_Idle_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			this.SetAnimation(new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.Idle), updateContext);
		}

		private void State_Idle_Update(UpdateContext updateContext)
		{
			if (!disabled)
			{
				// Checked on every idle update, so while the level stays cleared the cannon goes
				// back into cloning each time it returns to idle.
				if (updateContext.GameState.currentLevelBehaviour.LevelIsCleared(updateContext))
				{
					this.SetState<CloningState>(updateContext);
				}
			}

			if (!disabled)
			{
				if (lastCloning > -1 && updateContext.TimeElapsed(lastCloning, 1200))
				{
					this.SetState<CloningState>(updateContext);
				}
			}
		}


		private void State_Cloning_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			this.SetAnimation(new Pixel3D.TagSet(IXNOLIX.Engine.Symbols.Cloning), updateContext);

			var a = new CloneTubes(updateContext.Definitions.cloneTubes);
			a.parent = this;
			// The tube is placed 50 units along X and 8 along Z from the cannon, at the same
			// height.
			a.position = new Pixel3D.Position(this.position.X + 50, this.position.Y, this.position.Z + 8);
			a.SetState<CloneTubes.IdleState>(updateContext);

			var hero1 = SpawnRandomHeroClone(updateContext);
			// Each clone is put in its riding state, given the tube's facing, and stored as a
			// passenger before UpdatePassengerAttachment positions it; all four use Symbols.One as
			// the attachment tag.
			hero1.SetState<Ambulator.RidingCloneTubeState>(updateContext);
			a.passenger1 = hero1;
			hero1.facingLeft = a.facingLeft;
			a.UpdatePassengerAttachment(updateContext, hero1, IXNOLIX.Engine.Symbols.One);

			var hero2 = SpawnRandomHeroClone(updateContext);
			hero2.SetState<Ambulator.RidingCloneTubeState>(updateContext);
			a.passenger2 = hero2;
			hero2.facingLeft = a.facingLeft;
			a.UpdatePassengerAttachment(updateContext, hero2, IXNOLIX.Engine.Symbols.One);

			var hero3 = SpawnRandomHeroClone(updateContext);
			hero3.SetState<Ambulator.RidingCloneTubeState>(updateContext);
			a.passenger3 = hero3;
			hero3.facingLeft = a.facingLeft;
			a.UpdatePassengerAttachment(updateContext, hero3, IXNOLIX.Engine.Symbols.One);

			var hero4 = SpawnRandomHeroClone(updateContext);
			hero4.SetState<Ambulator.RidingCloneTubeState>(updateContext);
			a.passenger4 = hero4;
			hero4.facingLeft = a.facingLeft;
			a.UpdatePassengerAttachment(updateContext, hero4, IXNOLIX.Engine.Symbols.One);

			// The tube is spawned only after all four passengers are set up.
			updateContext.Spawn(a);
		}

		Character SpawnRandomHeroClone(UpdateContext updateContext)
		{
			// Cases 0 to 9 each pick one hero; the closing return gives Alex for any other value.
			switch (updateContext.random.Next(0, 10))
			{
				case 0: return Heroes.Alex.CreateClone(updateContext, this.position, ControllerType.Combat, Team.Evil);
				case 1: return Heroes.Bruno.CreateClone(updateContext, this.position, ControllerType.Combat, Team.Evil);
				case 2: return Heroes.Chris.CreateClone(updateContext, this.position, ControllerType.Combat, Team.Evil);
				case 3: return Heroes.Glen.CreateClone(updateContext, this.position, ControllerType.Combat, Team.Evil);
				case 4: return Heroes.Mike.CreateClone(updateContext, this.position, ControllerType.Combat, Team.Evil);
				case 5: return Heroes.Paul.CreateClone(updateContext, this.position, ControllerType.Combat, Team.Evil);
				case 6: return Heroes.Provie.CreateClone(updateContext, this.position, ControllerType.Combat, Team.Evil);
				case 7: return Heroes.Rudy.CreateClone(updateContext, this.position, ControllerType.Combat, Team.Evil);
				case 8: return Heroes.Ryan.CreateClone(updateContext, this.position, ControllerType.Combat, Team.Evil);
				case 9: return Heroes.Wes.CreateClone(updateContext, this.position, ControllerType.Combat, Team.Evil);
			}

			return Heroes.Alex.CreateClone(updateContext, this.position, ControllerType.Combat, Team.Evil);
		}

		private void State_Cloning_Update(UpdateContext updateContext)
		{
			// Cloning lasts exactly as long as its animation.
			if (this.currentAnimation.Done)
			{
				this.SetState<IdleState>(updateContext);
			}
		}

		private void State_Cloning_EndState(UpdateContext updateContext, StateProvider.State nextState)
		{ }


		public void Start(UpdateContext updateContext)
		{
			// Entering cloning does not depend on disabled, which only gates the idle-state
			// checks.
			this.SetState<CloningState>(updateContext);
			this.disabled = false;
		}
	}
}
