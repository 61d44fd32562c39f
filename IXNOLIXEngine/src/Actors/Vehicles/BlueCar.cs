/*
 * Parked car actor that picks a random animation from its set as its look. That happens both when
 * the car is placed from level data and when Create builds one from the blueCar definition at a
 * given position. Create does not spawn the car; it only returns it.
 */
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Physics;
using IXNOLIX.Engine.Levels;


namespace IXNOLIX.Engine.Actors.Vehicles
{
    public class BlueCar : Actor
    {
        public BlueCar(AnimationSet animationSet) : base(animationSet) { }

        public BlueCar(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        {
            ChooseSkin(updateContext);
        }

        void ChooseSkin(UpdateContext updateContext)
        {
            var animCount = animationSet.animations.Values.Count;
            Animation selectedAnimation;
            // A random index below the animation count is passed as the choice for the empty tag
            // set, so each animation in the set can be chosen.
            animationSet.animations.TryGetBestValueChoice(TagSet.Empty, updateContext.random.Next(0, animCount), out selectedAnimation);
            // The chosen animation is set without restarting it.
            currentAnimation.SetWithoutRestart(selectedAnimation);
        }

        public static Actor Create(UpdateContext updateContext, Position position)
        {
            var car = new BlueCar(updateContext.Definitions.blueCar);
            // The position is set before the skin is chosen, and the caller still has to spawn the
            // returned actor.
            car.position = position;
            car.ChooseSkin(updateContext);
            return car;
        }
    }
}
