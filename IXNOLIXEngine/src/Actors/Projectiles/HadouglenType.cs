/*
 * Names three Hadouglen variants: Regular is 0, Ex is 1 and Proto is 2.
 */
namespace IXNOLIX.Engine.Actors.Projectiles
{
	public enum HadouglenType
	{
		Regular,
		Ex,
		Proto,
	}
}
