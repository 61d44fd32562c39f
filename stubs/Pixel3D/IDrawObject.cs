// Stand-in for the Pixel3D engine's IDrawObject: something a SortedDrawList draws, once per tag it was added with.

using Pixel3D.Animations;

namespace Pixel3D.Sorting
{
    public interface IDrawObject
    {
        void Draw(DrawContext drawContext, int tag, IDrawSmoothProvider sp);
    }
}
