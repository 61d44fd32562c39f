/*
 * The Conditional attribute drops calls to both reporters unless DEVELOPER is defined, and the
 * bodies are empty.
 */
using System.Diagnostics;
using Pixel3D.Animations;

namespace IXNOLIX.Engine
{
    public static class MissingAudio
    {
        [Conditional("DEVELOPER")]
        public static void ReportMissingCue(string name, object debugContext)
        {
        }
        [Conditional("DEVELOPER")]
        public static void ReportExpectedCue(string context, AnimationSet animationSet, Animation animation = null, int frame = -1)
        {
        }
    }
}
