// Stand-in for the Pixel3D engine's IHasDrawableFrame: a draw object that can say which frame it draws and where.

using Pixel3D.Animations;

namespace Pixel3D.Sorting
{
    public interface IHasDrawableFrame
    {
        DrawableFrame GetDrawableFrame();
    }

    public struct DrawableFrame
    {
        public AnimationFrame animationFrame;
        public Position position;
        public bool flipX;
    }
}
