using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine.Audio
{
	/// <summary>
	/// Something in the world that keeps a looping sound going while it is near the camera.
	/// </summary>
	public interface IAmbientSoundSource
	{
		AmbientSound AmbientSound { get; }
		Position Position { get; }
		bool FacingLeft { get; }
		AnimationSet AnimationSet { get; }
	}
}
