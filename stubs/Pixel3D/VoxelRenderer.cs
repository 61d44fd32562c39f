// Stand-in for the Pixel3D engine's VoxelRenderer: plots debug voxels into a texture over the display bounds.

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D.Animations;

namespace Pixel3D
{
    /// <summary>
    /// A voxel at (X, Y, Z) lands on the display pixel (X, -(Y + Z)); of the voxels on one pixel the
    /// front one (lowest Z + DepthBias) shows. Blends are overlays and ignore depth.
    /// </summary>
    public class VoxelRenderer
    {
        readonly GraphicsDevice device;
        Rectangle extents;
        Color[] colors;
        int[] depths;
        Texture2D texture;

        public int DepthBias;

        public VoxelRenderer(GraphicsDevice device, Rectangle displayBounds)
        {
            this.device = device;
            SetRenderExtentsAndClear(displayBounds, false);
        }

        /// <summary>Covers the display bounds from now on, cleared to black or, by default, to transparent.</summary>
        public void SetRenderExtentsAndClear(Rectangle displayBounds, bool opaqueBackground)
        {
            extents = displayBounds;
            colors = new Color[extents.Width * extents.Height];
            depths = new int[colors.Length];
            Array.Fill(colors, opaqueBackground ? Color.Black : Color.Transparent);
            Array.Fill(depths, int.MaxValue);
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
                if (texture != null)
                {
                    texture.Dispose();
                }
                texture = new Texture2D(device, extents.Width, extents.Height);
            }
            texture.SetData(colors);
            return texture;
        }

        int PixelIndex(Position position)
        {
            int x = position.X - extents.X;
            int y = -(position.Y + position.Z) - extents.Y;
            return x < 0 || y < 0 || x >= extents.Width || y >= extents.Height ? -1 : y * extents.Width + x;
        }

        public void DrawPixel(Position position, Color color, int depthOffset = 0)
        {
            int index = PixelIndex(position);
            int depth = position.Z + DepthBias + depthOffset;
            if (index >= 0 && depth <= depths[index])
            {
                depths[index] = depth;
                colors[index] = color;
            }
        }

        void BlendPixel(Position position, Color color)
        {
            int index = PixelIndex(position);
            if (index >= 0)
            {
                colors[index] = new Color(color.ToVector4() + colors[index].ToVector4() * (1f - color.A / 255f));
            }
        }

        public void DrawLine(Position from, Position to, Color color)
        {
            DrawLine(from, to, color, color);
        }

        public void DrawLine(Position from, Position to, Color fromColor, Color toColor)
        {
            Position delta = to - from;
            int steps = Math.Max(Math.Abs(delta.X), Math.Max(Math.Abs(delta.Y), Math.Abs(delta.Z)));
            for (int i = 0; i <= steps; i++)
            {
                DrawPixel(steps == 0 ? from : from + delta * i / steps, Color.Lerp(fromColor, toColor, steps == 0 ? 0f : (float)i / steps));
            }
        }

        /// <summary>The outline just inside world-zero bounds, at depth z.</summary>
        public void DrawRectInside(Bounds bounds, int z, CubeCornerColors colors)
        {
            Position bottomLeft = new Position(bounds.startX, bounds.startY, z);
            Position bottomRight = new Position(bounds.endX - 1, bounds.startY, z);
            Position topLeft = new Position(bounds.startX, bounds.endY - 1, z);
            Position topRight = new Position(bounds.endX - 1, bounds.endY - 1, z);
            DrawLine(bottomLeft, bottomRight, colors.BottomFrontLeft, colors.BottomFrontRight);
            DrawLine(topLeft, topRight, colors.TopFrontLeft, colors.TopFrontRight);
            DrawLine(bottomLeft, topLeft, colors.BottomFrontLeft, colors.TopFrontLeft);
            DrawLine(bottomRight, topRight, colors.BottomFrontRight, colors.TopFrontRight);
        }

        /// <summary>The twelve edges of the box; its front is the low Z side.</summary>
        public void DrawAABB(AABB box, CubeCornerColors colors)
        {
            Position bfl = box.min, tbr = box.max;
            Position bfr = new Position(tbr.X, bfl.Y, bfl.Z), bbl = new Position(bfl.X, bfl.Y, tbr.Z), bbr = new Position(tbr.X, bfl.Y, tbr.Z);
            Position tfl = new Position(bfl.X, tbr.Y, bfl.Z), tfr = new Position(tbr.X, tbr.Y, bfl.Z), tbl = new Position(bfl.X, tbr.Y, tbr.Z);
            DrawLine(bfl, bfr, colors.BottomFrontLeft, colors.BottomFrontRight);
            DrawLine(bbl, bbr, colors.BottomBackLeft, colors.BottomBackRight);
            DrawLine(bfl, bbl, colors.BottomFrontLeft, colors.BottomBackLeft);
            DrawLine(bfr, bbr, colors.BottomFrontRight, colors.BottomBackRight);
            DrawLine(tfl, tfr, colors.TopFrontLeft, colors.TopFrontRight);
            DrawLine(tbl, tbr, colors.TopBackLeft, colors.TopBackRight);
            DrawLine(tfl, tbl, colors.TopFrontLeft, colors.TopBackLeft);
            DrawLine(tfr, tbr, colors.TopFrontRight, colors.TopBackRight);
            DrawLine(bfl, tfl, colors.BottomFrontLeft, colors.TopFrontLeft);
            DrawLine(bfr, tfr, colors.BottomFrontRight, colors.TopFrontRight);
            DrawLine(bbl, tbl, colors.BottomBackLeft, colors.TopBackLeft);
            DrawLine(bbr, tbr, colors.BottomBackRight, colors.TopBackRight);
        }

        /// <summary>Where the heightmap has ground, a pixel on the floor coloured by its height.</summary>
        public void DrawHeightmapFlat(HeightmapView view, Color[] gradient)
        {
            DrawHeightmap(view, gradient, false);
        }

        /// <summary>Where the heightmap has ground, a pixel on top of it coloured by its height.</summary>
        public void DrawHeightmapSolid(HeightmapView view, Color[] gradient)
        {
            DrawHeightmap(view, gradient, true);
        }

        void DrawHeightmap(HeightmapView view, Color[] gradient, bool atHeight)
        {
            Rectangle bounds = view.Bounds;
            for (int z = bounds.Top; z < bounds.Bottom; z++)
            {
                for (int x = bounds.Left; x < bounds.Right; x++)
                {
                    int height = view.GetHeightAt(x, z);
                    if (height != 0)
                    {
                        DrawPixel(new Position(x, atHeight ? height : 0, z), ColorGradientExtension.GetColorFromGradient(gradient, height));
                    }
                }
            }
        }

        /// <summary>Each set cell (x, z) of the mask, at height y.</summary>
        public void DrawMaskXZ(TransformedMaskData mask, int y, Color color)
        {
            Rectangle bounds = mask.Bounds;
            for (int z = bounds.Top; z < bounds.Bottom; z++)
            {
                for (int x = bounds.Left; x < bounds.Right; x++)
                {
                    if (mask.GetOrDefault(x, z, false))
                    {
                        DrawPixel(new Position(x, y, z), color);
                    }
                }
            }
        }

        /// <summary>Each set cell (x, z) of the mask, on the world's ground there, coloured by its height.</summary>
        public void DrawWorldPhysicsXZRegion(WorldPhysics physics, MaskData mask, Color[] gradient)
        {
            for (int z = mask.StartY; z < mask.EndY; z++)
            {
                for (int x = mask.StartX; x < mask.EndX; x++)
                {
                    if (mask[x, z])
                    {
                        int height = physics.GetGroundHeightAt(x, z);
                        DrawPixel(new Position(x, height, z), ColorGradientExtension.GetColorFromGradient(gradient, height));
                    }
                }
            }
        }

        /// <summary>Each set cell (x, z) of the mask as a column from startY up to endY (exclusive).</summary>
        public void DrawMaskXZSolidRange(TransformedMaskData mask, int startY, int endY, Color[] gradient)
        {
            Color bottom = ColorGradientExtension.GetColorFromGradient(gradient, startY);
            Color top = ColorGradientExtension.GetColorFromGradient(gradient, endY);
            Rectangle bounds = mask.Bounds;
            for (int z = bounds.Top; z < bounds.Bottom; z++)
            {
                for (int x = bounds.Left; x < bounds.Right; x++)
                {
                    if (mask.GetOrDefault(x, z, false))
                    {
                        DrawLine(new Position(x, startY, z), new Position(x, endY - 1, z), bottom, top);
                    }
                }
            }
        }

        /// <summary>
        /// Without art the set has no depth data: the slice ySlice above the position is the outline
        /// of its physics footprint, front edge, back edge and sides each in their colour.
        /// </summary>
        public void DrawDepthSlice(AnimationSet animationSet, Position position, bool flipX, int ySlice, Color frontColor, Color backColor, Color sideColor)
        {
            int startX = flipX ? -(animationSet.physicsEndX - 1) : animationSet.physicsStartX;
            int endX = flipX ? -animationSet.physicsStartX : animationSet.physicsEndX - 1;
            int y = position.Y + ySlice;
            Position frontLeft = new Position(position.X + startX, y, position.Z + animationSet.physicsStartZ);
            Position frontRight = new Position(position.X + endX, y, frontLeft.Z);
            Position backLeft = new Position(frontLeft.X, y, position.Z + animationSet.physicsEndZ - 1);
            Position backRight = new Position(frontRight.X, y, backLeft.Z);
            DrawLine(backLeft, backRight, backColor);
            DrawLine(frontLeft, backLeft, sideColor);
            DrawLine(frontRight, backRight, sideColor);
            DrawLine(frontLeft, frontRight, frontColor);
        }

        /// <summary>Over the mask's world-zero box: its set pixels in maskColor, the rest tinted with colorize.</summary>
        public void DrawMaskBlend(TransformedMaskData mask, Color maskColor, Color colorize)
        {
            Rectangle bounds = mask.Bounds;
            for (int y = bounds.Top; y < bounds.Bottom; y++)
            {
                for (int x = bounds.Left; x < bounds.Right; x++)
                {
                    BlendPixel(new Position(x, y, 0), mask.GetOrDefault(x, y, false) ? maskColor : colorize);
                }
            }
        }
    }
}
