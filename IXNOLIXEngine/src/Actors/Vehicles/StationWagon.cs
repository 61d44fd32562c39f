/*
 * Declares eight freeway vehicle kinds as bare FreewayVehicle subclasses, grouped in one region.
 * Each class only forwards its two constructors, one from an AnimationSet and one from a level
 * Thing with an UpdateContext, so all behaviour comes from the base. FoodTruck is the single class
 * that changes anything, by overriding LeftEdge.
 */
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;
using Galaxy.Api;
using Pixel3D;

namespace IXNOLIX.Engine.Actors.Vehicles
{
    #region Freeway vehicles

    /// <summary>
    /// The AnimationSet constructor here takes no Position argument, unlike the weapon
    /// constructors.
    /// </summary>
    public class StationWagon : FreewayVehicle
    {
        public StationWagon(AnimationSet animationSet) : base(animationSet) { }
        public StationWagon(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
    }
    public class MidSize : FreewayVehicle
    {
        public MidSize(AnimationSet animationSet) : base( animationSet) { }
        public MidSize(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
    }
    public class Fancy : FreewayVehicle
    {
        public Fancy(AnimationSet animationSet) : base( animationSet) { }
        public Fancy(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
    }
    public class FutureCar : FreewayVehicle
    {
        public FutureCar(AnimationSet animationSet) : base( animationSet) { }
        public FutureCar(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
    }
    public class DeliveryTruck : FreewayVehicle
    {
        public DeliveryTruck(AnimationSet animationSet) : base( animationSet) { }
        public DeliveryTruck(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
    }
    public class FoodTruck : FreewayVehicle
    {
        public FoodTruck(AnimationSet animationSet) : base( animationSet) { }
        public FoodTruck(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }

        /// <summary>
        /// The only override among these vehicles; returns a fixed 5 in place of whatever
        /// FreewayVehicle otherwise supplies for LeftEdge.
        /// </summary>
        public override int LeftEdge { get { return  5; } }
    }
    public class MilitaryTruck : FreewayVehicle
    {
        public MilitaryTruck(AnimationSet animationSet) : base( animationSet) { }
        public MilitaryTruck(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
    }
    /// <summary>
    /// SemiTruck, the last in the region, adds nothing beyond the base constructors either.
    /// </summary>
    public class SemiTruck : FreewayVehicle
    {
          public SemiTruck(AnimationSet animationSet) : base( animationSet) { }
          public SemiTruck(Thing thing, UpdateContext updateContext) : base(thing, updateContext) { }
    }
    #endregion
}
