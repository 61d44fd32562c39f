/*
 * Names four soda kinds, numbered 0 to 3 in declaration order.
 */
namespace IXNOLIX.Engine.Story
{
	public enum SodaType
	{
		Green,
		Red,
		Purple,
		Orange,
	}
}
