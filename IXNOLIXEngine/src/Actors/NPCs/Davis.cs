/*
 * Teacher variant whose Name is the single uppercased string found under the Davis and Name tags.
 */
using Pixel3D;
using IXNOLIX.Engine.Levels;

namespace IXNOLIX.Engine.Actors.NPCs {
	public class Davis : Teacher {
		public Davis(Thing thing, UpdateContext updateContext) : base(thing, updateContext) {
			this.Name = updateContext.GetSingleStringUppercase(new TagSet(Symbols.Davis, Symbols.Name));
		}
	}
}
