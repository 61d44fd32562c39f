using Pixel3D;
using IXNOLIX.Engine.Levels;


namespace IXNOLIX.Engine.Actors.NPCs {
	public class Kooch : Teacher {
		/// <summary>
		/// The display name is the uppercased string tagged Kooch and Name.
		/// </summary>
		public Kooch(Thing thing, UpdateContext updateContext) : base(thing, updateContext) {
			this.Name = updateContext.GetSingleStringUppercase(new TagSet(Symbols.Kooch, Symbols.Name));
		}
	}
}
