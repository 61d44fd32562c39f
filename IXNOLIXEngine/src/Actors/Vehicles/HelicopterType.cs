/*
 * Names three helicopter kinds: Police is 0, Military is 1 and RichKids is 2.
 */
namespace IXNOLIX.Engine.Actors.Vehicles
{
	public enum HelicopterType
	{
		Police,
		Military,
		RichKids,
	}
}
