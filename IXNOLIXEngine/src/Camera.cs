using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D;

namespace IXNOLIX.Engine
{
    /// <summary>
    /// Maps the world onto the screen. The content area (ContentSize pixels of world) shows
    /// WorldTarget at ContentTargetInPixels; it is drawn at a whole-number zoom, centred in the
    /// viewport. Bounds named WorldZero are in world-zero coordinates (Position.ToWorldZero: X right,
    /// Y up the screen); display bounds and the ViewMatrix are in display coordinates
    /// (Position.ToDisplay: Y down the screen).
    /// </summary>
    public class Camera
    {
        /// <summary>
        /// The game's native content size.
        /// </summary>
        public const int NativeWidth = 360, NativeHeight = 224;

        /// <summary>
        /// Height of the strip along the bottom of the display where the HUD bar is drawn.
        /// </summary>
        public const int BottomBarHeight = 64;

        public Point ContentSize { get; private set; }
        /// <summary>
        /// Where WorldTarget shows, in pixels from the content's top-left corner (the centre unless set).
        /// </summary>
        public Point ContentTargetInPixels { get; set; }
        public Position WorldTarget { get; set; }
        public int RenderContentZoom { get; private set; }

        private Viewport viewport;

        public Camera() : this(NativeWidth, NativeHeight)
        {
        }

        public Camera(int contentWidth, int contentHeight)
        {
            ContentSize = new Point(contentWidth, contentHeight);
            ContentTargetInPixels = new Point(contentWidth / 2, contentHeight / 2);
            RenderContentZoom = 1;
        }

        /// <summary>
        /// The content is shown in the viewport at the largest whole zoom that fits (at least 1).
        /// </summary>
        public Viewport Viewport
        {
            get { return viewport; }
            set
            {
                viewport = value;
                RenderContentZoom = System.Math.Max(1, System.Math.Min(value.Width / ContentSize.X, value.Height / ContentSize.Y));
            }
        }

        public bool IsViewportValid
        {
            get { return Viewport.Width > 0 && Viewport.Height > 0; }
        }

        /// <summary>
        /// Takes the other camera's view (as a debug view does); this one never renders to a
        /// target of its own.
        /// </summary>
        public void CopyAndRemoveRenderTarget(Camera other)
        {
            ContentSize = other.ContentSize;
            ContentTargetInPixels = other.ContentTargetInPixels;
            WorldTarget = other.WorldTarget;
            viewport = other.viewport;
            RenderContentZoom = other.RenderContentZoom;
        }

        /// <summary>
        /// Screen pixels between the viewport's corner and the content's.
        /// </summary>
        private Point ContentOffsetInViewport
        {
            get
            {
                if (!IsViewportValid)
                    return Point.Zero;
                return new Point((Viewport.Width - ContentSize.X * RenderContentZoom) / 2, (Viewport.Height - ContentSize.Y * RenderContentZoom) / 2);
            }
        }

        /// <summary>
        /// The part of the world the content area shows.
        /// </summary>
        public Rectangle WorldZeroBounds
        {
            get
            {
                Point target = WorldTarget.ToWorldZero;
                return new Rectangle(target.X - ContentTargetInPixels.X, target.Y + ContentTargetInPixels.Y - ContentSize.Y, ContentSize.X, ContentSize.Y);
            }
        }

        /// <summary>
        /// The content area in display coordinates.
        /// </summary>
        private Rectangle ContentDisplayBounds
        {
            get { return WorldZeroBounds.FlipYNonIndexable(); }
        }

        /// <summary>
        /// The part of the world the whole viewport shows (the content area where there is no
        /// viewport).
        /// </summary>
        public Rectangle DisplayBounds
        {
            get
            {
                Rectangle content = ContentDisplayBounds;
                if (!IsViewportValid)
                    return content;
                Point offset = ContentOffsetInViewport;
                return new Rectangle(content.X - offset.X / RenderContentZoom, content.Y - offset.Y / RenderContentZoom,
                        Viewport.Width / RenderContentZoom, Viewport.Height / RenderContentZoom);
            }
        }

        public Rectangle BottomBarDisplayBounds
        {
            get
            {
                Rectangle display = DisplayBounds;
                return new Rectangle(display.X, display.Bottom - BottomBarHeight, display.Width, BottomBarHeight);
            }
        }

        /// <summary>
        /// Display coordinates to viewport pixels.
        /// </summary>
        public Matrix ViewMatrix
        {
            get
            {
                Rectangle content = ContentDisplayBounds;
                Point offset = ContentOffsetInViewport;
                return Matrix.CreateTranslation(-content.X, -content.Y, 0)
                        * Matrix.CreateScale(RenderContentZoom, RenderContentZoom, 1)
                        * Matrix.CreateTranslation(offset.X, offset.Y, 0);
            }
        }

        public Point ScreenToWorldZero(Point screen)
        {
            Rectangle content = ContentDisplayBounds;
            Point offset = ContentOffsetInViewport;
            return new Point(content.X + (screen.X - Viewport.X - offset.X) / RenderContentZoom, -(content.Y + (screen.Y - Viewport.Y - offset.Y) / RenderContentZoom));
        }

        /// <summary>
        /// How loud (the fade) a sound at the position is heard: 1 inside the content area, falling
        /// off to 0 at half the content width outside it.
        /// </summary>
        public float WorldToAudio(Position position)
        {
            Rectangle visible = WorldZeroBounds;
            Point p = position.ToWorldZero;
            int dx = System.Math.Max(0, System.Math.Max(visible.Left - p.X, p.X - (visible.Right - 1)));
            int dy = System.Math.Max(0, System.Math.Max(visible.Top - p.Y, p.Y - (visible.Bottom - 1)));
            float distance = (float)System.Math.Sqrt(dx * dx + dy * dy);
            return System.Math.Max(0f, 1f - distance / (ContentSize.X / 2f));
        }
    }
}
