/*
 * Six weapon categories, with Undefined as the default value 0.
 */
namespace IXNOLIX.Engine.Actors.Weapons
{
	public enum WeaponCategory
	{
		Undefined,
		Sports,
		Nature,
		Household,
		Construction,
		MartialArts,
	}
}
