/*
 * A breakable arcade cabinet prop that plays an ambient sound until it is broken. The constructor
 * builds that sound from the cue of the animation set's default animation. Once IsBroken is true,
 * the AmbientSound getter returns null, so the cabinet reports no sound while it stays on screen
 * and shakes. Each hit and the final break play their own world cues.
 */
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Destructibles
{
	public class ArcadeGame : Prop, IAmbientSoundSource
	{
		AmbientSound ambientSound;

		public ArcadeGame(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
		{
			var arcadeCue = updateContext.Definitions.GetCue(animationSet.DefaultAnimation.cue, this);

			// Uses sound index 0 of the cue, along with the cue's radius, volume, pitch and pan.
			AmbientSound = new AmbientSound(updateContext.Definitions.GetSound(arcadeCue, 0), arcadeCue.radius, arcadeCue.volume, arcadeCue.pitch, arcadeCue.pan);
		}

		public override short StartingStamina
		{
			get { return 10; }
		}

		public override bool IsBreakable
		{
			get { return true; }
		}

		public override bool DisappearsWhenBroken
		{
			get { return false; }
		}

		public override bool ShakeWhenBreaking
		{
			get { return true; }
		}

		public override void OnHit(UpdateContext updateContext, Actor attacker)
		{
			updateContext.PlayCueWorld(CueName.CabinetImpactSound, this);
		}

		public override void OnBroken(UpdateContext updateContext)
		{
			base.OnBroken(updateContext);
			updateContext.PlayCueWorld(CueName.CabinetBreakSound, this);
		}

		#region IAmbientSoundSource Members

		public AmbientSound AmbientSound
		{
			get
			{
				// The stored sound is kept, and only the getter hides it once the prop is broken.
				if (IsBroken)
					return null;
				return ambientSound;
			}
			set { ambientSound = value; }
		}

		Position IAmbientSoundSource.Position
		{
			get { return position; }
		}

		bool IAmbientSoundSource.FacingLeft
		{
			get { return facingLeft; }
		}

		AnimationSet IAmbientSoundSource.AnimationSet
		{
			get { return animationSet; }
		}

		#endregion
	}
}
