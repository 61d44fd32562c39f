namespace IXNOLIX.Engine.Actors.Doors
{
    using Pixel3D.Animations;
    using IXNOLIX.Engine.Levels;

    public class OldSchoolGymDoubleDoor : Door
    {
        public OldSchoolGymDoubleDoor(AnimationSet animationSet) : base(animationSet) { }

        /// <summary>
        /// Placement from level data; all setup is left to Door.
        /// </summary>
        public OldSchoolGymDoubleDoor(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

        /// <summary>
        /// Returns a value indicating whether this door may be opened. Currently tied to storyProgress.KingPinQuestComplete.
        /// </summary>
        /// <param name="updateContext">The current update context.</param>
        /// <returns>True or false.</returns>
        public override bool CanOpen(UpdateContext updateContext)
        {
            // Read fresh on every call with nothing cached, so the door unlocks as soon as the
            // quest flag is set.
            return updateContext.GameState.storyProgress.KingpinQuestComplete;
        }
    }
}
