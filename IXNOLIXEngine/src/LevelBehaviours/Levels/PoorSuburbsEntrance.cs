/*
 * Marks a FlatironsEast suburbs entrance as an outdoor street level in Act One content, with no
 * other behaviour.
 */
using IXNOLIX.Engine;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	class PoorSuburbsEntrance : LevelBehaviour, IAmActOneContent
	{
		public override MapDistrict District
		{
			get { return MapDistrict.FlatironsEast; }
		}

		public override bool IsOutdoors
		{
			get { return true; }
		}

		public override bool IsStreet
		{
			get { return true; }
		}
	}
}
