// Stand-in for the Pixel3D engine's VoxelRenderer, the debug views' voxel renderer: a renderer is not rebuilt here,
// so it takes every plot and its texture stays blank.

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D.Animations;

namespace Pixel3D
{
    public class VoxelRenderer
    {
        readonly GraphicsDevice device;
        Rectangle extents;
        Texture2D texture;

        public int DepthBias;

        public VoxelRenderer(GraphicsDevice device, Rectangle displayBounds)
        {
            this.device = device;
            SetRenderExtentsAndClear(displayBounds, false);
        }

        public void SetRenderExtentsAndClear(Rectangle displayBounds, bool opaqueBackground)
        {
            extents = displayBounds;
        }

        /// <summary>Draw the texture with this origin through the camera to place it on the display bounds.</summary>
        public Vector2 TextureOrigin
        {
            get { return new Vector2(-extents.X, -extents.Y); }
        }

        public Texture2D ResolveTexture()
        {
            if (texture == null || texture.Width != extents.Width || texture.Height != extents.Height)
            {
                texture?.Dispose();
                texture = new Texture2D(device, extents.Width, extents.Height);
            }
            return texture;
        }

        public void DrawPixel(Position position, Color color, int depthOffset = 0) { }
        public void DrawLine(Position from, Position to, Color color) { }
        public void DrawLine(Position from, Position to, Color fromColor, Color toColor) { }
        public void DrawRectInside(Bounds bounds, int z, CubeCornerColors colors) { }
        public void DrawAABB(AABB box, CubeCornerColors colors) { }
        public void DrawHeightmapFlat(HeightmapView view, Color[] gradient) { }
        public void DrawHeightmapSolid(HeightmapView view, Color[] gradient) { }
        public void DrawMaskXZ(TransformedMaskData mask, int y, Color color) { }
        public void DrawWorldPhysicsXZRegion(WorldPhysics physics, MaskData mask, Color[] gradient) { }
        public void DrawMaskXZSolidRange(TransformedMaskData mask, int startY, int endY, Color[] gradient) { }
        public void DrawDepthSlice(AnimationSet animationSet, Position position, bool flipX, int ySlice, Color frontColor, Color backColor, Color sideColor) { }
        public void DrawMaskBlend(TransformedMaskData mask, Color maskColor, Color colorize) { }
    }
}
