/*
 * Story or arena mode; DiscoveryData advertises it as one byte.
 */
namespace IXNOLIX.Engine
{
	public enum GameType
	{
		Story,
		Arena,
	}
}
