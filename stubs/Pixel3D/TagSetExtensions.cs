// Stand-in for the Pixel3D engine's string helper that turns one tag into a TagSet.

namespace Pixel3D
{
    public static class TagSetExtensions
    {
        public static TagSet AsSet(this string tag)
        {
            return new TagSet(tag);
        }
    }
}
