using Microsoft.Xna.Framework.Graphics;

namespace IXNOLIX.Engine
{
    /// <summary>
    /// The shader that fades what is drawn; the draw context sets its parameters.
    /// </summary>
    public class FadeEffect : Effect
    {
        public FadeEffect(Effect cloneSource) : base(cloneSource)
        {
        }
    }
}
