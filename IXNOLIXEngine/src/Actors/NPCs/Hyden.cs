/*
 * Teacher variant whose Name is the single uppercased string found under the Hyden and Name tags.
 */
using Pixel3D;
using IXNOLIX.Engine.Levels;


namespace IXNOLIX.Engine.Actors.NPCs {
	public class Hyden : Teacher {
		public Hyden(Thing thing, UpdateContext updateContext) : base(thing, updateContext) {
			this.Name = updateContext.GetSingleStringUppercase(new TagSet(Symbols.Hyden, Symbols.Name));
		}
	}
}
