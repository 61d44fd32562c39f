using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Helpers
{
    public static class AnimationSetExtensions
    {
        /// <summary>
        /// This is not a fast operation. Use sparingly.
        /// </summary>
        public static AnimationPlayer ToAnimationPlayer( this AnimationSet set, params string[] tags )
        {
            // If no animation matches the tags, this returns a default AnimationPlayer rather than
            // throwing, so callers must check for it.
            Animation animation = set[new TagSet( tags )];

            if ( animation == null )
                return default( AnimationPlayer );

            return new AnimationPlayer( animation );
        }

        /// <summary>
        /// This is not a fast operation. Use sparingly.
        /// </summary>
        public static AnimationPlayer ToAnimationPlayerSingleTag( this AnimationSet set, string tag )
        {
            // Looks up one tag directly without building a TagSet.
            Animation animation = set[tag];

            if ( animation == null )
                return default( AnimationPlayer );

            return new AnimationPlayer( animation );
        }
    }
}
