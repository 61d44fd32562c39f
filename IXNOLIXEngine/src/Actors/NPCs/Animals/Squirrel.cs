/*
 * A jumping, running animal built on FuzzyAnimal that cannot climb or double jump. It prefers to
 * run and shows its run animation even while in the walking state.
 */
using Pixel3D.Animations;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.Actors.NPCs.Animals
{
	public sealed class Squirrel : FuzzyAnimal
	{
		public override bool CanDoubleJump { get { return false; } }
		public override bool CanRun { get { return true; } }
		public override bool CanClimb { get { return false; } }
		public override bool CanJump { get { return true; } }

		public override MovePreference GetMovePreference()
		{
			return MovePreference.Run;
		}

		public Squirrel(AnimationSet animationSet) : base(animationSet) { }
		public Squirrel(IXNOLIX.Engine.Levels.Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

		/// <summary>
		/// Walking reuses the Run animation tag, so walking looks the same as running.
		/// </summary>
		private void State_Walking_BeginState(UpdateContext updateContext, StateProvider.State previousState)
		{
			this.SetAnimationSingleTag(Symbols.Run, updateContext);
		}
	}
}
