/*
 * Marks a FlatironsEast shopping level as outdoors, a street and holding a hidden book, in Act One
 * content, with no other behaviour.
 */
using IXNOLIX.Engine;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	class PoorShopping : LevelBehaviour, IAmActOneContent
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

		public override bool HasHiddenBook
		{
			get { return true; }
		}
	}
}
