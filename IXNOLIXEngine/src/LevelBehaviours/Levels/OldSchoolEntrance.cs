/*
 * Marks the old school entrance as an outdoor OldRCHSWest level in Act One content, inheriting
 * everything else from OldSchool.
 */
using Microsoft.Xna.Framework;
using IXNOLIX.Engine; 
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.LevelBehaviours.Levels
{
	class OldSchoolEntrance : OldSchool, IAmActOneContent
	{
        public override MapDistrict District
        {
			get { return MapDistrict.OldRCHSWest; }
		}

		public override bool IsOutdoors
		{
			get { return true; }
		}
		
		
	}
}
