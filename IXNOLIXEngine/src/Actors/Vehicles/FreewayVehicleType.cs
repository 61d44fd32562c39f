namespace IXNOLIX.Engine.Actors.Vehicles
{
	/// <summary>
	/// FreewayVehicle draws versus-mode vehicles from 0..4 and the others from 5..10.
	/// </summary>
	public enum FreewayVehicleType
	{
		Bronco,
		FoodTruck,
		DeliveryTruck,
		MilitaryTruck,
		SemiTruck,

		Junk,
		MiniBus,
		StationWagon,
		MidSize,
		Fancy,
		FutureCar,
	}
}
