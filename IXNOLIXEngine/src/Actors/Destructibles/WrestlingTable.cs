/*
 * Breakable table that adds nothing to the shared BreakableTable rules.
 */
using Pixel3D;
using Pixel3D.Animations;
using Pixel3D.Sorting;
using IXNOLIX.Engine.Levels;
namespace IXNOLIX.Engine.Actors.Destructibles
{
	public class WrestlingTable : BreakableTable
	{
		public WrestlingTable(Thing thing, UpdateContext updateContext) : base(thing, updateContext)
		{
		}
	}
}
