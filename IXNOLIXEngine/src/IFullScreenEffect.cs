using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine
{
	/// <summary>
	/// Something that draws over the whole screen after the world, while it is the game state's
	/// fullScreenEffect.
	/// </summary>
	public interface IFullScreenEffect
	{
		void DrawFullScreenEffect(Camera camera, CustomDrawContext context, IXNOLIXGameState readOnlyGameState, IDrawSmoothProvider sp);
	}
}
