/*
 * Reads the cue definitions package from beside the executable, wires ambient cue sounds into
 * level shims, loads every character animation set into fields and skin arrays, and maps an
 * animation set back to a byte index. LoadCues checks a raw magic header, then reads a
 * gzip-compressed body of name and cue pairs and numbers the cycling cues as it goes.
 * AttachAmbientCuesToLevelShims takes a cue dictionary of the shape LoadCues returns, and turns
 * each matching shim's ambient source into an AmbientSound built from a sound bank entry.
 * LoadCharacterAnimations fills the fields by asset key, and GetCharacterAnimationSetIndex
 * searches characterAnimationSets by reference.
 */
using System;
using System.Collections.Generic;
using Path = System.IO.Path;
using Microsoft.Xna.Framework;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.AssetManagement;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Levels;
using Common.Collections;
using System.IO;
using System.IO.Compression;
using Pixel3D;
using Pixel3D.Animations;

namespace IXNOLIX.Engine
{
    public partial class Definitions
    {
        /// <summary>
        /// Opens the package, checks its header byte by byte, then decompresses the rest and reads
        /// a count followed by that many name and cue records. Any failure, whether a missing file,
        /// a bad header or a truncated body, escapes as an exception and no partial result is
        /// returned.
        /// </summary>
        static LoadCuesResult LoadCues()
		{
			// LoadCuesResult is a struct, so it is declared without new and each field is assigned
			// below; C# requires every field to be assigned before the struct is returned.
			LoadCuesResult result;
			result.cues = new OrderedDictionary<string, Cue>();
			result.cuesWithIds = 0;
			// The path is built from the application base directory, not the current working
			// directory, so the package must sit next to the executable.
			string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cues.ixnolix");
			using (FileStream input = File.OpenRead(path))
			{
				// The magic bytes are read straight from the file stream, before any
				// decompression. ReadByte returns -1 at end of stream, and -1 never equals a byte
				// value, so a file shorter than the header also throws here.
				for (int i = 0; i < MagicNumbers.Cues.Length; i++)
				{
					if (input.ReadByte() != MagicNumbers.Cues[i])
					{
						throw new Exception("Cues package is corrupt");
					}
				}
				// The GZipStream starts wherever the header check left the file position, so the
				// compressed body must follow the magic bytes with nothing in between. Disposing
				// the BinaryReader also closes the GZipStream and, through it, the file stream.
				using (var reader = new BinaryReader(new GZipStream(input, CompressionMode.Decompress)))
				{
					// The entry count is a little-endian Int32. A count of zero or below skips the
					// loop and yields an empty dictionary.
					int num = reader.ReadInt32();
					for (int i = 0; i < num; i++)
					{
						// BinaryReader.ReadString reads a length-prefixed string, so the name must
						// be written with the matching BinaryWriter format.
						string text = reader.ReadString();
						// The Cue constructor reads its own fields through this context. It must
						// consume exactly one record's bytes, or the next ReadString starts in the
						// wrong place and every later entry is misread.
						CueDeserializeContext context = new CueDeserializeContext(reader);
						Cue cue = new Cue(context);
						result.cues.Add(text, cue);
						// Only Cycle and RandomCycle cues get an id, and the counter is
						// post-incremented, so ids run from zero in file order. Example: entries A
						// (Cycle), B (another type) and C (RandomCycle) give A.id = 0 and C.id =
						// 1, with cuesWithIds ending at 2. B's id is not set here.
						if (cue.type == CueType.Cycle || cue.type == CueType.RandomCycle)
						{
							cue.id = result.cuesWithIds++;
						}
					}
				}
			}
			return result;
		}
		
		/// <param name="soundBank">The sound bank to source cues from (for ambient sounds)</param>
		/// <param name="cues">The cues to use</param>
		/// <param name="levels">The levels to operate on</param>
		static void AttachAmbientCuesToLevelShims(OrderedDictionary<string, SafeSoundEffect> soundBank, OrderedDictionary<string, Cue> cues, OrderedDictionary<string, Level> levels)
		{
			// Visits every shim of every level, so each run touches the whole level set.
			foreach (var levelKvp in levels)
            {
                foreach (Shim shim in levelKvp.Value.shims)
                {
                    // Shims with a null, empty or whitespace-only source are skipped and keep
                    // whatever AmbientSound they already had.
                    if (!string.IsNullOrWhiteSpace(shim.ambientSoundSource))
                    {
						Cue cue;
						// If the named cue is missing or has no sounds, nothing is assigned. An
						// AmbientSound set earlier is left in place, not cleared.
						if (cues.TryGetValue(shim.ambientSoundSource, out cue) && cue.sounds.Count != 0)
						{
							// Only the first sound of the cue is used, looked up in the sound bank
							// by its path. The cue's radius, volume, pitch and pan go to the
							// AmbientSound unchanged, so other sounds in a multi-sound cue play no
							// part in ambience.
							shim.AmbientSound = new AmbientSound(soundBank[cue.sounds[0].path], cue.radius, cue.volume, cue.pitch, cue.pan);
						}
                    }
                }
            }
		}
        
        /// <summary>
        /// The level is looked up by this exact key string with a backslash, so it depends on the
        /// levels dictionary holding that key spelled the same way.
        /// </summary>
        public IXNOLIX.Engine.Levels.Level VeryBoringLevel { get { return this.levels["cutscenes\\connecting"]; } }

        /// <summary>
        /// Loads each set through the provider and stores it in a field, then groups the variants
        /// of a character into a skin array. Keys are passed exactly as written, some with
        /// backslashes and some with forward slashes. Each Load call runs in order, so an exception
        /// from one stops the rest, and fields after it keep their previous values.
        /// </summary>
        public void LoadCharacterAnimations(IAssetProvider assetManager)
        {
            // The shadow set is loaded on its own and belongs to no skin array.
            this.characterShadow = assetManager.Load<AnimationSet>("Character Shadow");

            this.alex = assetManager.Load<AnimationSet>("Heroes\\alex");
            this.alexBlue = assetManager.Load<AnimationSet>("Heroes\\alex-blue");
            this.alexGreen = assetManager.Load<AnimationSet>("Heroes\\alex-green");
            this.alexKhaki = assetManager.Load<AnimationSet>("Heroes\\alex-khaki");
            this.alexClone = assetManager.Load<AnimationSet>("Heroes\\alex-clone");
            // Each skin array puts the base set at index 0 and the colour variants after it. The
            // clone set loaded just above is kept only in its own field and is not part of the
            // array.
            this.alexSkins = new AnimationSet[] { this.alex, this.alexBlue, this.alexGreen, this.alexKhaki };
            this.ryan = assetManager.Load<AnimationSet>("Heroes\\ryan");
            this.ryanRed = assetManager.Load<AnimationSet>("Heroes\\ryan-red");
            this.ryanGreen = assetManager.Load<AnimationSet>("Heroes\\ryan-green");
            this.ryanPurple = assetManager.Load<AnimationSet>("Heroes\\ryan-purple");
            this.ryanClone = assetManager.Load<AnimationSet>("Heroes\\ryan-clone");
            this.ryanSkins = new AnimationSet[] { this.ryan, this.ryanRed, this.ryanGreen, this.ryanPurple };
            this.glen = assetManager.Load<AnimationSet>("Heroes\\glen");
            this.glenRed = assetManager.Load<AnimationSet>("Heroes\\glen-red");
            this.glenGreen = assetManager.Load<AnimationSet>("Heroes\\glen-green");
            this.glenBlack = assetManager.Load<AnimationSet>("Heroes\\glen-black");
            this.glenClone = assetManager.Load<AnimationSet>("Heroes\\glen-clone");
            this.glenSkins = new AnimationSet[] { this.glen, this.glenRed, this.glenGreen, this.glenBlack };
            this.paul = assetManager.Load<AnimationSet>("Heroes\\paul");
            this.paulPink = assetManager.Load<AnimationSet>("Heroes\\paul-pink");
            this.paulRed = assetManager.Load<AnimationSet>("Heroes\\paul-red");
            this.paulGreen = assetManager.Load<AnimationSet>("Heroes\\paul-green");
            this.paulClone = assetManager.Load<AnimationSet>("Heroes\\paul-clone");
            this.paulSkins = new AnimationSet[] { this.paul, this.paulPink, this.paulRed, this.paulGreen };
            this.provie = assetManager.Load<AnimationSet>("Heroes/provie");
            this.provieGreen = assetManager.Load<AnimationSet>("Heroes/provie-green");
            this.proviePink = assetManager.Load<AnimationSet>("Heroes/provie-pink");
            this.proviePurple = assetManager.Load<AnimationSet>("Heroes/provie-purple");
            this.provieClone = assetManager.Load<AnimationSet>("Heroes/provie-clone");
            this.provieSkins = new AnimationSet[] { this.provie, this.provieGreen, this.proviePink, this.proviePurple };
            this.bruno = assetManager.Load<AnimationSet>("Heroes/bruno");
            this.brunoRed = assetManager.Load<AnimationSet>("Heroes/bruno-red");
            this.brunoGreen = assetManager.Load<AnimationSet>("Heroes/bruno-green");
            this.brunoBlue = assetManager.Load<AnimationSet>("Heroes/bruno-blue");
            this.brunoPink = assetManager.Load<AnimationSet>("Heroes/bruno-pink");
            this.brunoClone = assetManager.Load<AnimationSet>("Heroes/bruno-clone");
            // This array has five entries, one more than most hero arrays, so code that indexes
            // skins must not assume a fixed count.
            this.brunoSkins = new AnimationSet[] { this.bruno, this.brunoRed, this.brunoGreen, this.brunoBlue, this.brunoPink };
            this.mike = assetManager.Load<AnimationSet>("Heroes/mike");
            this.mikeBlue = assetManager.Load<AnimationSet>("Heroes/mike-blue");
            this.mikeGreen = assetManager.Load<AnimationSet>("Heroes/mike-green");
            this.mikeGrey = assetManager.Load<AnimationSet>("Heroes/mike-grey");
            this.mikeClone = assetManager.Load<AnimationSet>("Heroes/mike-clone");
            this.mikeSkins = new AnimationSet[] { this.mike, this.mikeBlue, this.mikeGreen, this.mikeGrey };
            this.mikeFat = assetManager.Load<AnimationSet>("Heroes/mikefat");
            this.mikeFatBlue = assetManager.Load<AnimationSet>("Heroes/mikefat-blue");
            this.mikeFatGreen = assetManager.Load<AnimationSet>("Heroes/mikefat-green");
            this.mikeFatGrey = assetManager.Load<AnimationSet>("Heroes/mikefat-grey");
            this.mikeFatClone = assetManager.Load<AnimationSet>("Heroes/mikefat-clone");
            this.mikeFatSkins = new AnimationSet[] { this.mikeFat, this.mikeFatBlue, this.mikeFatGreen, this.mikeFatGrey };
            this.rudy = assetManager.Load<AnimationSet>("Heroes/rudy");
            this.rudyYellow = assetManager.Load<AnimationSet>("Heroes/rudy-yellow");
            this.rudyBlue = assetManager.Load<AnimationSet>("Heroes/rudy-blue");
            this.rudyGreen = assetManager.Load<AnimationSet>("Heroes/rudy-green");
            this.rudyClone = assetManager.Load<AnimationSet>("Heroes/rudy-clone");
            this.rudySkins = new AnimationSet[] { this.rudy, this.rudyYellow, this.rudyBlue, this.rudyGreen };
            this.wes = assetManager.Load<AnimationSet>("Heroes/wes");
            this.wesWhite = assetManager.Load<AnimationSet>("Heroes/wes-white");
            this.wesPurple = assetManager.Load<AnimationSet>("Heroes/wes-purple");
            this.wesGreen = assetManager.Load<AnimationSet>("Heroes/wes-green");
            this.wesClone = assetManager.Load<AnimationSet>("Heroes/wes-clone");
            this.wesSkins = new AnimationSet[] { this.wes, this.wesWhite, this.wesPurple, this.wesGreen };
            this.chris = assetManager.Load<AnimationSet>("Heroes/chris");
            this.chrisRed = assetManager.Load<AnimationSet>("Heroes/chris-red");
            this.chrisBrown = assetManager.Load<AnimationSet>("Heroes/chris-brown");
            this.chrisPurple = assetManager.Load<AnimationSet>("Heroes/chris-purple");
            this.chrisClone = assetManager.Load<AnimationSet>("Heroes/chris-clone");
            this.chrisSkins = new AnimationSet[] { this.chris, this.chrisRed, this.chrisBrown, this.chrisPurple };
            this.chrisAngry = assetManager.Load<AnimationSet>("Heroes/chrisangry");
            this.chrisAngryClone = assetManager.Load<AnimationSet>("Heroes/chrisangry-clone");
            // This array holds a single set, so index 0 is the only valid skin.
            this.chrisAngrySkins = new AnimationSet[] { this.chrisAngry };
            this.luchaBlue = assetManager.Load<AnimationSet>("Gangs\\lucha-blue");
            this.luchaRed = assetManager.Load<AnimationSet>("Gangs\\lucha-red");
            this.luchaGreen = assetManager.Load<AnimationSet>("Gangs\\lucha-green");
            this.luchaHefegrande = assetManager.Load<AnimationSet>("Gangs\\lucha-hefegrande");
            this.luchaElDebil = assetManager.Load<AnimationSet>("Gangs\\lucha-eldebil");
            this.luchaClone = assetManager.Load<AnimationSet>("Gangs\\lucha-clone");
            // Gang arrays have no separate base set. The first named variant sits at index 0, and
            // the clone is again left out.
            this.luchaSkins = new AnimationSet[] {
				this.luchaBlue,
				this.luchaRed,
				this.luchaGreen,
				this.luchaHefegrande,
				this.luchaElDebil };
			this.roidRick = assetManager.Load<AnimationSet>("Gangs\\roid-rick");
			this.roidTyrese = assetManager.Load<AnimationSet>("Gangs\\roid-tyrese");
			this.roidYoshi = assetManager.Load<AnimationSet>("Gangs\\roid-yoshi");
			this.roidBanner = assetManager.Load<AnimationSet>("Gangs\\roid-banner");
			this.roidButch = assetManager.Load<AnimationSet>("Gangs\\roid-butch");
			this.roidRodd = assetManager.Load<AnimationSet>("Gangs\\roid-rodd");
			this.roidClone = assetManager.Load<AnimationSet>("Gangs\\roid-clone");
			// Six entries. The trailing comma after the last element is allowed in C# and adds no
			// extra slot.
			this.roidSkins = new AnimationSet[] {
				this.roidRick,
				this.roidTyrese,
				this.roidYoshi,
				this.roidBanner,
				this.roidButch,
				this.roidRodd,
			};
			this.bomberDallas = assetManager.Load<AnimationSet>("Gangs\\bomber-dallas");
			this.bomberDarrel = assetManager.Load<AnimationSet>("Gangs\\bomber-darrel");
			this.bomberJohnny = assetManager.Load<AnimationSet>("Gangs\\bomber-johnny");
			this.bomberClyde = assetManager.Load<AnimationSet>("Gangs\\bomber-clyde");
			this.bomberShamus = assetManager.Load<AnimationSet>("Gangs\\bomber-shamus");
			this.bomberPike = assetManager.Load<AnimationSet>("Gangs\\bomber-pike");
			this.bomberClone = assetManager.Load<AnimationSet>("Gangs\\bomber-clone");
			this.bomberSkins = new AnimationSet[] {
				this.bomberDallas,
				this.bomberDarrel,
				this.bomberJohnny,
				this.bomberClyde,
				this.bomberShamus,
				this.bomberPike,
			};
			this.nerdDex = assetManager.Load<AnimationSet>("Gangs\\nerd-dex");
			this.nerdKumail = assetManager.Load<AnimationSet>("Gangs\\nerd-kumail");
			this.nerdTimmy = assetManager.Load<AnimationSet>("Gangs\\nerd-timmy");
			this.nerdErnie = assetManager.Load<AnimationSet>("Gangs\\nerd-ernie");
			this.nerdLewis = assetManager.Load<AnimationSet>("Gangs\\nerd-lewis");
			this.nerdLester = assetManager.Load<AnimationSet>("Gangs\\nerd-lester");
			this.nerdClone = assetManager.Load<AnimationSet>("Gangs\\nerd-clone");
			this.nerdSkins = new AnimationSet[] {
				this.nerdDex,
				this.nerdKumail,
				this.nerdTimmy,
				this.nerdErnie,
				this.nerdLewis,
				this.nerdLester,
			};
			this.richKidChaz = assetManager.Load<AnimationSet>("Gangs\\richkid-chaz");
			this.richKidDirk = assetManager.Load<AnimationSet>("Gangs\\richkid-dirk");
			this.richKidBrad = assetManager.Load<AnimationSet>("Gangs\\richkid-brad");
			this.richKidPierce = assetManager.Load<AnimationSet>("Gangs\\richkid-pierce");
			this.richKidDylan = assetManager.Load<AnimationSet>("Gangs\\richkid-dylan");
			this.richKidCarter = assetManager.Load<AnimationSet>("Gangs\\richkid-carter");
			this.richKidClone = assetManager.Load<AnimationSet>("Gangs\\richkid-clone");
			this.richKidSkins = new AnimationSet[] {
				this.richKidChaz,
				this.richKidDirk,
				this.richKidBrad,
				this.richKidPierce,
				this.richKidDylan,
				this.richKidCarter,
			};
			// The agent group loads no clone set, only its three variants.
			this.agentOne = assetManager.Load<AnimationSet>("Gangs\\agent-one");
			this.agentTwo = assetManager.Load<AnimationSet>("Gangs\\agent-two");
			this.agentThree = assetManager.Load<AnimationSet>("Gangs\\agent-three");
			this.agentSkins = new AnimationSet[] {
				this.agentOne,
				this.agentTwo,
				this.agentThree,
			};
			this.warlockDemitri = assetManager.Load<AnimationSet>("Gangs\\warlock-demitri");
			this.warlockDamien = assetManager.Load<AnimationSet>("Gangs\\warlock-damien");
			this.warlockAtticus = assetManager.Load<AnimationSet>("Gangs\\warlock-atticus");
			this.warlockSage = assetManager.Load<AnimationSet>("Gangs\\warlock-sage");
			this.warlockVirgil = assetManager.Load<AnimationSet>("Gangs\\warlock-virgil");
			this.warlockClone = assetManager.Load<AnimationSet>("Gangs\\warlock-clone");
			this.warlockSkins = new AnimationSet[] {
				this.warlockDemitri,
				this.warlockDamien,
				this.warlockAtticus,
				this.warlockSage,
				this.warlockVirgil,
			};
			this.vixenRowdy = assetManager.Load<AnimationSet>("Gangs\\vixen-rowdy");
			this.vixenFlo = assetManager.Load<AnimationSet>("Gangs\\vixen-flo");
			this.vixenHarley = assetManager.Load<AnimationSet>("Gangs\\vixen-harley");
			this.vixenJet = assetManager.Load<AnimationSet>("Gangs\\vixen-jet");
			this.vixenKarma = assetManager.Load<AnimationSet>("Gangs\\vixen-karma");
			this.vixenTrixie = assetManager.Load<AnimationSet>("Gangs\\vixen-trixie");
			this.vixenClone = assetManager.Load<AnimationSet>("Gangs\\vixen-clone");
			this.vixenSkins = new AnimationSet[] {
				this.vixenRowdy,
				this.vixenFlo,
				this.vixenHarley,
				this.vixenJet,
				this.vixenKarma,
				this.vixenTrixie,
			};
			// The fist, baton and gas cop groups each hold three sets in the same white, black,
			// asian order, so the same index selects the matching look across all three arrays.
			this.fistCopWhite = assetManager.Load<AnimationSet>("Gangs\\rcpd-white-no-baton");
			this.fistCopBlack = assetManager.Load<AnimationSet>("Gangs\\rcpd-black-no-baton");
			this.fistCopAsian = assetManager.Load<AnimationSet>("Gangs\\rcpd-asian-no-baton");
			this.fistCopSkins = new AnimationSet[] {
				this.fistCopWhite,
				this.fistCopBlack,
				this.fistCopAsian,
			};
			this.batonCopWhite = assetManager.Load<AnimationSet>("Gangs\\rcpd-white-baton");
			this.batonCopBlack = assetManager.Load<AnimationSet>("Gangs\\rcpd-black-baton");
			this.batonCopAsian = assetManager.Load<AnimationSet>("Gangs\\rcpd-asian-baton");
			this.batonCopSkins = new AnimationSet[] {
				this.batonCopWhite,
				this.batonCopBlack,
				this.batonCopAsian,
			};
			this.gasCopWhite = assetManager.Load<AnimationSet>("Gangs\\rcpd-white-gas");
			this.gasCopBlack = assetManager.Load<AnimationSet>("Gangs\\rcpd-black-gas");
			this.gasCopAsian = assetManager.Load<AnimationSet>("Gangs\\rcpd-asian-gas");
			this.gasCopSkins = new AnimationSet[] {
				this.gasCopWhite,
				this.gasCopBlack,
				this.gasCopAsian,
			};
			// Backer sets go into individual fields with no skin array. The backerMel field is
			// filled from the "backer-kit" key, so the key, not the field name, decides which
			// asset loads.
			this.backerDanny = assetManager.Load<AnimationSet>("Backers\\backer-danny");
			this.backerKevin = assetManager.Load<AnimationSet>("Backers\\backer-kevin");
			this.backerJohn = assetManager.Load<AnimationSet>("Backers\\backer-john");
			this.backerLawrence = assetManager.Load<AnimationSet>("Backers\\backer-lawrence");
			this.backerDallaria = assetManager.Load<AnimationSet>("Backers\\backer-dallaria");
			this.backerMel = assetManager.Load<AnimationSet>("Backers\\backer-kit");
			this.backerDerrick = assetManager.Load<AnimationSet>("Backers\\backer-derrick");
			// The three abobo variants form aboboSkins. The aboclone set stays in its own field,
			// outside the array.
			this.abobo = assetManager.Load<AnimationSet>("Bosses\\abobo");
			this.abogreen = assetManager.Load<AnimationSet>("Bosses\\abogreen");
			this.abobro = assetManager.Load<AnimationSet>("Bosses\\abobro");
			this.aboclone = assetManager.Load<AnimationSet>("Bosses\\aboclone");
			this.aboboSkins = new AnimationSet[] {
				this.abobo,
				this.abogreen,
				this.abobro,
			};
			this.ether = assetManager.Load<AnimationSet>("Bosses\\ether");
			this.adam = assetManager.Load<AnimationSet>("Bosses\\adam");
			this.alexis = assetManager.Load<AnimationSet>("Bosses\\alexis");
			this.calvin = assetManager.Load<AnimationSet>("Bosses\\calvin");
			this.coach = assetManager.Load<AnimationSet>("Bosses\\coach");
			this.me = assetManager.Load<AnimationSet>("Bosses\\me");
			this.slick = assetManager.Load<AnimationSet>("Bosses\\slick");
			this.doctorD = assetManager.Load<AnimationSet>("Bosses\\doctord");
			// The final-form head, arm, effects and laser are separate animation sets, each loaded
			// under its own key alongside the base doctord set.
			this.doctorDFinalFormHead = assetManager.Load<AnimationSet>("Bosses\\doctord-final-form-head");
			this.doctorDFinalFormArm = assetManager.Load<AnimationSet>("Bosses\\doctord-final-form-arm");
			this.doctorDFinalFormEffects = assetManager.Load<AnimationSet>("Bosses\\doctord-final-form-effects");
			this.doctorDFinalFormLaser = assetManager.Load<AnimationSet>("Bosses\\doctord-final-form-laser");
			this.proto = assetManager.Load<AnimationSet>("Bosses\\proto");
			this.purpleBee = assetManager.Load<AnimationSet>("Bosses\\purple-bee");
			this.pinkBee = assetManager.Load<AnimationSet>("Bosses\\pink-bee");
			// The sentinel fields take assets whose keys do not match the field names, and the
			// array keeps the blue, red, yellow, green field order.
			this.sentinelBlue = assetManager.Load<AnimationSet>("Bosses\\william");
			this.sentinelRed = assetManager.Load<AnimationSet>("Bosses\\james");
			this.sentinelYellow = assetManager.Load<AnimationSet>("Bosses\\santino");
			this.sentinelGreen = assetManager.Load<AnimationSet>("Bosses\\gustave");
			this.sentinelSkins = new AnimationSet[] {
				this.sentinelBlue,
				this.sentinelRed,
				this.sentinelYellow,
				this.sentinelGreen,
			};
			// Two thug variants make up thugSkins. thugClone is loaded but kept out of the array.
			this.thugGreen = assetManager.Load<AnimationSet>("Gangs\\thug-green");
			this.thugBrown = assetManager.Load<AnimationSet>("Gangs\\thug-brown");
			this.thugClone = assetManager.Load<AnimationSet>("Gangs\\thug-clone");
			this.thugSkins = new AnimationSet[] {
				this.thugGreen,
				this.thugBrown,
			};
			// These actor sets are loaded into single fields and grouped into no array.
			this.oldIvan = assetManager.Load<AnimationSet>("Actors\\OldIvan");
			this.oldRocko = assetManager.Load<AnimationSet>("Actors\\OldRocko");
			this.oldTex = assetManager.Load<AnimationSet>("Actors\\OldTex");
			this.oldCyndi = assetManager.Load<AnimationSet>("Actors\\OldCyndi");
			this.ogAlex = assetManager.Load<AnimationSet>("OG\\og-alex");
			this.ogRyan = assetManager.Load<AnimationSet>("OG\\og-ryan");
			this.ogKunio = assetManager.Load<AnimationSet>("OG\\og-kunio");
			this.ogRiki = assetManager.Load<AnimationSet>("OG\\og-riki");
			// Each OG array pairs two differently keyed sets, og-alex with og-kunio and og-ryan
			// with og-riki, so index 1 of each array selects the second set of that pair.
			this.ogAlexSkins = new AnimationSet[] {
				this.ogAlex,
				this.ogKunio,
			};
			this.ogRyanSkins = new AnimationSet[] {
				this.ogRyan,
				this.ogRiki,
			};
			this.otis = assetManager.Load<AnimationSet>("OG\\og-otis");
			this.ivan = assetManager.Load<AnimationSet>("OG\\og-ivan");
			// The simon field is filled from the "og-slick" key.
			this.simon = assetManager.Load<AnimationSet>("OG\\og-slick");
			this.tex = assetManager.Load<AnimationSet>("OG\\og-tex");
			this.twin = assetManager.Load<AnimationSet>("OG\\og-twin");
			this.squidAkbar = assetManager.Load<AnimationSet>("OG\\og-akbar-squid");
			this.squidMorty = assetManager.Load<AnimationSet>("OG\\og-morty-squid");
			this.squidShades = assetManager.Load<AnimationSet>("OG\\og-shades-squid");
			this.squidConan = assetManager.Load<AnimationSet>("OG\\og-conan-squid");
			this.squidJay = assetManager.Load<AnimationSet>("OG\\og-jay-squid");
			// The squid, cowboy and plague arrays share one order: Akbar, Morty, Shades, Conan,
			// Jay. The same index therefore picks the same variant across the three arrays.
			this.squidSkins = new AnimationSet[] {
				this.squidAkbar,
				this.squidMorty,
				this.squidShades,
				this.squidConan,
				this.squidJay,
			};
			this.cowboyAkbar = assetManager.Load<AnimationSet>("OG\\og-akbar-cowboy");
			this.cowboyMorty = assetManager.Load<AnimationSet>("OG\\og-morty-cowboy");
			this.cowboyShades = assetManager.Load<AnimationSet>("OG\\og-shades-cowboy");
			this.cowboyConan = assetManager.Load<AnimationSet>("OG\\og-conan-cowboy");
			this.cowboyJay = assetManager.Load<AnimationSet>("OG\\og-jay-cowboy");
			this.cowboySkins = new AnimationSet[] {
				this.cowboyAkbar,
				this.cowboyMorty,
				this.cowboyShades,
				this.cowboyConan,
				this.cowboyJay,
			};
			this.plagueAkbar = assetManager.Load<AnimationSet>("OG\\og-akbar-plague");
			this.plagueMorty = assetManager.Load<AnimationSet>("OG\\og-morty-plague");
			this.plagueShades = assetManager.Load<AnimationSet>("OG\\og-shades-plague");
			this.plagueConan = assetManager.Load<AnimationSet>("OG\\og-conan-plague");
			this.plagueJay = assetManager.Load<AnimationSet>("OG\\og-jay-plague");
			this.plagueSkins = new AnimationSet[] {
				this.plagueAkbar,
				this.plagueMorty,
				this.plagueShades,
				this.plagueConan,
				this.plagueJay,
			};
			// The last three sets are loaded into plain fields and grouped into no array.
			this.dummy = assetManager.Load<AnimationSet>("Gangs\\dummy");
			this.zombie = assetManager.Load<AnimationSet>("Actors\\Zombie");
			this.croc = assetManager.Load<AnimationSet>("Actors\\croc");
        }
        
        /// <summary>
        /// Searches characterAnimationSets from the start and returns the first position holding
        /// this exact instance, so the list order defines the index. The result is cast to byte, so
        /// an index above 255 wraps; position 300 would come back as 44.
        /// </summary>
        public byte GetCharacterAnimationSetIndex(AnimationSet animationSet)
        {
            for (int i = 0; i < this.characterAnimationSets.Count; i++)
            {
                // Both sides are cast to object so the test is reference identity and bypasses any
                // == overload. An equal but separately loaded copy of a set does not match.
                if ((object)this.characterAnimationSets[i] == (object)animationSet)
                {
                    return (byte)i;
                }
            }

            // A set that is not in the list also returns 0, so callers cannot tell it apart from a
            // match at the first position.
            return 0;
        }
    }
}
