using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine.Levels
{
	/// <summary>
	/// A placed marker where a weapon may appear. LevelBehaviour turns some markers into weapons
	/// when the level begins and removes the rest.
	/// </summary>
	public class WeaponDrop : Actor
	{
		public WeaponDrop(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
		{
		}
	}
}
