/*
 * Background actor that, when built from a level Thing, shows one animation from its set, picked
 * at random, without restarting it.
 */
using fwd.rollback;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.NPCs {
	public class Student : Actor {
		public Student(AnimationSet animationSet) : base(animationSet) { }
		public Student(Thing thing, UpdateContext updateContext) : base(thing, updateContext) {
			this.ChooseStudentSkin(updateContext);
		}

		void ChooseStudentSkin(UpdateContext updateContext) {
			var num = this.animationSet.animations.Values.Count;
			Animation animation;
			// A random number from 0 up to the animation count is passed as the choice among
			// animations matching the empty tag set.
			this.animationSet.animations.TryGetBestValueChoice(TagSet.Empty, updateContext.random.Next(0, num), out animation);

			this.currentAnimation.SetWithoutRestart(animation);
		}
	}
}
