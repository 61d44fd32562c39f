/*
 * Builds the vehicles that drive along the freeway. Create picks a vehicle type at random from one
 * of two ranges, depending on versus mode. It rerolls so the type differs from the previous one,
 * builds the matching subclass at the given position, and picks a random animation as its skin.
 * Subclasses may override the edge properties.
 */
using System;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.Vehicles
{
    public abstract class FreewayVehicle : Actor
    {
        /// <summary>
        /// Create assigns this only for the Junk, MiniBus, StationWagon, MidSize, Fancy and
        /// FutureCar branches. The other branches leave it at its default.
        /// </summary>
        public FreewayVehicleType type;

        protected FreewayVehicle(AnimationSet animationSet)
            : base(animationSet)
        {
        }

        protected FreewayVehicle(Thing thing, UpdateContext updateContext)
            : base(thing, updateContext)
        {
        }

        /// <summary>
        /// Draws a random index no greater than the number of animations and lets the animation set
        /// choose among untagged animations by that index. The current animation is swapped without
        /// restarting.
        /// </summary>
        void ChooseVehicleSkin(UpdateContext updateContext)
        {
            Int32 count = this.animationSet.animations.Values.Count;
            int randIndex = updateContext.random.Next(0, count);
            Animation randAnimation;
            animationSet.animations.TryGetBestValueChoice(TagSet.Empty, randIndex, out randAnimation);
            currentAnimation.SetWithoutRestart(randAnimation);
        }

        public override void RegisterPhysics(UpdateContext updateContext)
        {
            // Unlike the props, vehicles register as movers with all four flags set to true.
            updateContext.physics.AddMover(this, animationSet, true, true, true, true);
        }

        /// <summary>
        /// A caller-given thisType is kept unless it equals lastType, in which case it is rerolled
        /// like a random one.
        /// </summary>
        public static FreewayVehicle Create(UpdateContext updateContext, Position position, bool versusMode, FreewayVehicleType? thisType = null, FreewayVehicleType? lastType = null)
        {
            //Default Unowned Min & Max Values
            int minUnowned = 0;
            // Versus mode draws between 0 and 5. Otherwise the draw is between 5 and 11.
            int maxUnowned = 5;
            
            if (!versusMode)
            {
                //Default Owned Min & Max Values
                minUnowned = 5;
                maxUnowned = 11;
            }

            FreewayVehicle car;

            thisType = thisType ?? (FreewayVehicleType)updateContext.random.Next(minUnowned, maxUnowned);
            // The reroll only compares against lastType, so with lastType null the first draw is
            // kept.
            while (lastType != null && thisType == lastType)
                thisType = (FreewayVehicleType)updateContext.random.Next(minUnowned, maxUnowned);


            switch (thisType)
            {
                case FreewayVehicleType.Bronco:
                    car = new Bronco(updateContext.Definitions.bronco) { position = position };
                    break;
                case FreewayVehicleType.FoodTruck:
                    car = new FoodTruck(updateContext.Definitions.foodTruck) { position = position };
                    break;
                case FreewayVehicleType.DeliveryTruck:
                    car = new DeliveryTruck(updateContext.Definitions.deliveryTruck) { position = position };
                    break;
                case FreewayVehicleType.MilitaryTruck:
                    car = new MilitaryTruck(updateContext.Definitions.militaryTruck) { position = position };
                    break;
                case FreewayVehicleType.SemiTruck:
                    car = new SemiTruck(updateContext.Definitions.semiTruck) { position = position };
                    break;
                case FreewayVehicleType.Junk:
                    car = new Junk(updateContext.Definitions.junk){ position = position, type = (FreewayVehicleType)thisType };
                    break;
                case FreewayVehicleType.MiniBus:
                    car = new MiniBus(updateContext.Definitions.minibus) { position = position, type = (FreewayVehicleType)thisType };
                    break;
                case FreewayVehicleType.StationWagon:
                    car = new StationWagon(updateContext.Definitions.stationWagon) { position = position, type = (FreewayVehicleType)thisType };
                    break;
                case FreewayVehicleType.MidSize:
                    car = new MidSize(updateContext.Definitions.midSize) { position = position, type = (FreewayVehicleType)thisType };
                    break;
                case FreewayVehicleType.Fancy:
                    car = new Fancy(updateContext.Definitions.fancy) { position = position, type = (FreewayVehicleType)thisType };
                    break;
                case FreewayVehicleType.FutureCar:
                    // When the 25% roll fails, a StationWagon is built instead, but its type field
                    // still says FutureCar.
                    if (updateContext.random.NextBoolean(25)) //25% chance to spawn desired unowned future car
                        car = new FutureCar(updateContext.Definitions.futureCar) { position = position, type = (FreewayVehicleType)thisType };
                    else
                        car = new StationWagon(updateContext.Definitions.stationWagon) { position = position, type = (FreewayVehicleType)thisType };
                    break;
                default:
                    // Any type value outside the listed cases throws NotSupportedException.
                    throw new NotSupportedException();
            }

            // The skin is chosen after construction, so it comes from whichever animation set the
            // chosen subclass was given.
            car.ChooseVehicleSkin(updateContext);
            return car;
        }

        /// <summary>
        /// The base returns 0 for both edges. Subclasses override them where they need real
        /// extents.
        /// </summary>
        public virtual int RightEdge
        {
            get { return 0; }
        }

        public virtual int LeftEdge
        {
            get { return 0; }
        }
    }

    public class Bronco : FreewayVehicle
    {
        public Bronco(AnimationSet animationSet) : base(animationSet)
        { }

        public Bronco(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        { }
    }

    public class Junk : FreewayVehicle
    {
        public Junk(AnimationSet animationSet) : base(animationSet)
        { }

        public Junk(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        { }
    }

    public class MiniBus : FreewayVehicle
    {
        public MiniBus(AnimationSet animationSet) : base(animationSet)
        { }

        public MiniBus(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
        { }
    }
}
