/*
 * Classifies AnimationSet instances into CharacterType values and maps character types back to
 * animation sets, skin lists, head animations and class tags. The Is* predicates test whether a
 * set belongs to one character's skin array, and a few also accept a lone extra set.
 * GetCharacterType chains those tests with direct == comparisons against single-set fields, in a
 * fixed order where the first match wins. The reverse methods switch on the type and read the same
 * arrays and fields, so both directions must be edited together when a character or skin is added.
 * The two directions do not always round-trip: several sets map to a type whose own lookup never
 * returns them.
 */
using System;
using System.Linq;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine
{
    public partial class Definitions
    {
        /// <summary>
        /// Tests the set against each group in order and returns on the first hit, so a set that
        /// appears in two lists is classified by whichever test comes first. A set that matches
        /// nothing falls through to the final line and is reported as Alex, so callers cannot tell
        /// an unknown set from a real Alex skin.
        /// </summary>
        public CharacterType GetCharacterType(AnimationSet animationSet)
        {
            // The twelve hero checks come first and are the same predicates IsHero uses, so any
            // hero skin resolves here before any other group is tried.
            if (IsAlex(animationSet)) return CharacterType.Alex;
            if (IsBruno(animationSet)) return CharacterType.Bruno;
            if (IsChris(animationSet)) return CharacterType.Chris;
            if (IsGlen(animationSet)) return CharacterType.Glen;
            if (IsKunio(animationSet)) return CharacterType.Kunio;
            if (IsMike(animationSet)) return CharacterType.Mike;
            if (IsPaul(animationSet)) return CharacterType.Paul;
            if (IsProvie(animationSet)) return CharacterType.Provie;
            if (IsRiki(animationSet)) return CharacterType.Riki;
            if (IsRudy(animationSet)) return CharacterType.Rudy;
            if (IsRyan(animationSet)) return CharacterType.Ryan;
            if (IsWes(animationSet)) return CharacterType.Wes;
            
            // Enemy types are matched by membership in their skin arrays, so every skin of a type
            // maps to that one type.
            if (IsWarlock(animationSet)) return CharacterType.Warlock;
            if (IsRichKid(animationSet)) return CharacterType.RichKid;
            if (IsNerd(animationSet)) return CharacterType.Nerd;
            if (IsRoid(animationSet)) return CharacterType.Roid;
            if (IsLuchador(animationSet)) return CharacterType.Luchador;
            if (IsBomber(animationSet)) return CharacterType.Bomber;
            if (IsVixen(animationSet)) return CharacterType.Vixen;
            if (IsAbobo(animationSet)) return CharacterType.Abobo;
            if (IsAgent(animationSet)) return CharacterType.Agent;
            if (IsSquid(animationSet)) return CharacterType.Squid;
            if (IsCowboy(animationSet)) return CharacterType.Cowboy;
            if (IsPlague(animationSet)) return CharacterType.Plague;
            if (IsThug(animationSet)) return CharacterType.Thug;
            
            // Each of these characters has a single set and is matched with ==. That is why they
            // have no Is* predicate, and why GetAnimationSet ignores the skin index for them.
            if (animationSet == backerDanny) return CharacterType.Danny;
            if (animationSet == backerLawrence) return CharacterType.Lawrence;
            if (animationSet == backerKevin) return CharacterType.Kevin;
            if (animationSet == backerDallaria) return CharacterType.Dallaria;
            if (animationSet == backerJohn) return CharacterType.John;
            if (animationSet == backerMel) return CharacterType.Mel;
            if (animationSet == backerDerrick) return CharacterType.Derrick;

            // Single-set special characters come next. Their fields are compared one by one, in
            // the same way as the characters in the block above.
            if (animationSet == adam) return CharacterType.Adam;
            if (animationSet == alexis) return CharacterType.Alexis;
            if (animationSet == purpleBee) return CharacterType.PurpleBee;
            if (animationSet == pinkBee) return CharacterType.PinkBee;
            if (animationSet == calvin) return CharacterType.Calvin;
            if (animationSet == coach) return CharacterType.Coach;
            if (animationSet == doctorD) return CharacterType.DoctorD;
            if (animationSet == ether) return CharacterType.Ether;
            if (animationSet == me) return CharacterType.Me;
            if (animationSet == proto) return CharacterType.Proto;
            if (animationSet == slick) return CharacterType.Slick;
            if (animationSet == ivan) return CharacterType.Ivan;
            if (animationSet == otis) return CharacterType.Otis;
            if (animationSet == tex) return CharacterType.Tex;
            // The shared twin set always resolves to Randy here. GetAnimationSet returns twin for
            // both Andy and Randy, so an Andy set that passes through this method comes back as
            // Randy.
            if (animationSet == twin) return CharacterType.Randy;
            if (animationSet == simon) return CharacterType.Simon;

            // IsClone gates the whole block, so a set outside every clone list skips all of these
            // comparisons. A clone resolves to the same CharacterType as the character it copies,
            // so the type alone cannot tell a clone from the original.
            if (IsClone(animationSet))
            {
                if (animationSet == alexClone) return CharacterType.Alex;
                if (animationSet == brunoClone) return CharacterType.Bruno;
                // Both the normal and the angry Chris clone map to Chris, which matches IsChris
                // accepting chrisAngry for the non-clone case.
                if (animationSet == chrisClone || animationSet == chrisAngryClone) return CharacterType.Chris;
                if (animationSet == glenClone) return CharacterType.Glen;
                // The fat Mike clone also maps to Mike, in the same way as IsMike accepting
                // mikeFatSkins.
                if (animationSet == mikeClone || animationSet == mikeFatClone) return CharacterType.Mike;
                if (animationSet == paulClone) return CharacterType.Paul;
                if (animationSet == provieClone) return CharacterType.Provie;
                if (animationSet == rudyClone) return CharacterType.Rudy;
                if (animationSet == ryanClone) return CharacterType.Ryan;
                if (animationSet == wesClone) return CharacterType.Wes;
                
                if (animationSet == warlockClone) return CharacterType.Warlock;
                if (animationSet == richKidClone) return CharacterType.RichKid;
                if (animationSet == nerdClone) return CharacterType.Nerd;
                if (animationSet == roidClone) return CharacterType.Roid;
                if (animationSet == luchaClone) return CharacterType.Luchador;
                if (animationSet == bomberClone) return CharacterType.Bomber;
                if (animationSet == vixenClone) return CharacterType.Vixen;
                if (animationSet == aboclone) return CharacterType.Abobo;
                if (animationSet == thugClone) return CharacterType.Thug;
                // Sentinels are part of IsClone, so this is the only place in the method where a
                // sentinel set can be recognised. It needs no clone-field comparison because
                // IsSentinel checks the whole sentinelSkins array.
                if (IsSentinel(animationSet)) return CharacterType.Sentinel;
            }

            // Cop types are checked after clones, so a set in both a clone list and a cop list
            // would resolve to the clone's type.
            if (IsFistCop(animationSet)) return CharacterType.FistCop;
            if (IsBatonCop(animationSet)) return CharacterType.BatonCop;
            if (IsGasCop(animationSet)) return CharacterType.GasCop;

            if (animationSet == zombie) return CharacterType.Zombie;
            if (animationSet == dummy) return CharacterType.Dummy;

            // Fallback for a set that matched no test above. It returns a valid hero type rather
            // than throwing or signalling that no match was found.
            return CharacterType.Alex;
        }
        
        /// <summary>
        /// True only for the twelve playable-hero groups checked at the top of GetCharacterType. It
        /// returns false for clones, Agent, backers and the special characters, even though some of
        /// them share class tags with heroes.
        /// </summary>
        public bool IsHero(AnimationSet animationSet)
        {
            return
                IsAlex(animationSet) ||
                IsBruno(animationSet) ||
                IsChris(animationSet) ||
                IsGlen(animationSet) ||
                IsKunio(animationSet) ||
                IsMike(animationSet) ||
                IsPaul(animationSet) ||
                IsProvie(animationSet) ||
                IsRiki(animationSet) ||
                IsRudy(animationSet) ||
                IsRyan(animationSet) ||
                IsWes(animationSet);
        }

        /// <summary>
        /// A set counts as a clone when it is a hero clone, an enemy clone or any sentinel skin.
        /// GetCharacterType relies on this union to decide whether to enter its clone block.
        /// </summary>
        public bool IsClone(AnimationSet animationSet)
        {
            return
                IsHeroClone(animationSet) ||
                IsEnemyClone(animationSet) ||
                IsSentinel(animationSet);
        }

        /// <summary>
        /// Lists exactly the enemy clone fields that GetCharacterType's clone block maps, from
        /// warlockClone through thugClone. A new enemy clone must be added both here and there, or
        /// it will never reach its mapping.
        /// </summary>
        public bool IsEnemyClone(AnimationSet animationSet)
        {
            return
                animationSet == warlockClone ||
                animationSet == richKidClone ||
                animationSet == nerdClone ||
                animationSet == roidClone ||
                animationSet == luchaClone ||
                animationSet == bomberClone ||
                animationSet == vixenClone ||
                animationSet == aboclone ||
                animationSet == thugClone;
        }

        /// <summary>
        /// Includes both chrisAngryClone and mikeFatClone. These variant clones still count as hero
        /// clones and map back to Chris and Mike.
        /// </summary>
        public bool IsHeroClone(AnimationSet animationSet)
        {
            return
                animationSet == alexClone ||
                animationSet == brunoClone ||
                animationSet == chrisClone ||
                animationSet == chrisAngryClone ||
                animationSet == glenClone ||
                animationSet == mikeClone ||
                animationSet == mikeFatClone ||
                animationSet == paulClone ||
                animationSet == provieClone ||
                animationSet == rudyClone ||
                animationSet == ryanClone ||
                animationSet == wesClone;
        }

        /// <summary>
        /// All the one-line predicates below test membership in one skin array with LINQ Contains.
        /// The cost is a linear scan of that array, and the result depends on how AnimationSet
        /// compares for equality.
        /// </summary>
        public bool IsSentinel(AnimationSet animationSet)
        {
            return sentinelSkins.Contains(animationSet);
        }

        public bool IsProvie(AnimationSet animationSet)
        {
            return provieSkins.Contains(animationSet);
        }

        public bool IsRyan(AnimationSet animationSet)
        {
            return ryanSkins.Contains(animationSet);
        }

        public bool IsPaul(AnimationSet animationSet)
        {
            return paulSkins.Contains(animationSet);
        }

        /// <summary>
        /// chrisAngry is accepted beside the regular skins but is not in chrisSkins.
        /// GetAnimationSet and GetAnimationSetsIfMany therefore never hand it out for
        /// CharacterType.Chris.
        /// </summary>
        public bool IsChris(AnimationSet animationSet)
        {
            return chrisSkins.Contains(animationSet) ||
                   animationSet == chrisAngry;
        }

        public bool IsRudy(AnimationSet animationSet)
        {
            return rudySkins.Contains(animationSet);
        }

        /// <summary>
        /// Both the regular and the fat skin arrays count as Mike. Only mikeSkins is used when
        /// picking or listing Mike skins, so the fat variants are recognised but never selected by
        /// index.
        /// </summary>
        public bool IsMike(AnimationSet animationSet)
        {
            return mikeSkins.Contains(animationSet) ||
                   mikeFatSkins.Contains(animationSet);
        }

        public bool IsWes(AnimationSet animationSet)
        {
            return wesSkins.Contains(animationSet);
        }

        public bool IsAlex(AnimationSet animationSet)
        {
            return alexSkins.Contains(animationSet);
        }

        public bool IsBruno(AnimationSet animationSet)
        {
            return brunoSkins.Contains(animationSet);
        }

        public bool IsGlen(AnimationSet animationSet)
        {
            return glenSkins.Contains(animationSet);
        }

        /// <summary>
        /// Riki is recognised through the ogRyanSkins array. GetAnimationSet and
        /// GetAnimationSetsIfMany read the same array for Riki.
        /// </summary>
        public bool IsRiki(AnimationSet animationSet)
        {
            return ogRyanSkins.Contains(animationSet);
        }

        /// <summary>
        /// Kunio is recognised through the ogAlexSkins array, which keeps it separate from the Alex
        /// type that uses alexSkins.
        /// </summary>
        public bool IsKunio(AnimationSet animationSet)
        {
            return ogAlexSkins.Contains(animationSet);
        }

        public bool IsRichKid(AnimationSet animationSet)
        {
            return richKidSkins.Contains(animationSet);
        }

        public bool IsWarlock(AnimationSet animationSet)
        {
            return warlockSkins.Contains(animationSet);
        }

        public bool IsBomber(AnimationSet animationSet)
        {
            return bomberSkins.Contains(animationSet);
        }

        public bool IsNerd(AnimationSet animationSet)
        {
            return nerdSkins.Contains(animationSet);
        }

        public bool IsVixen(AnimationSet animationSet)
        {
            return vixenSkins.Contains(animationSet);
        }

        public bool IsRoid(AnimationSet animationSet)
        {
            return roidSkins.Contains(animationSet);
        }

        public bool IsLuchador(AnimationSet animationSet)
        {
            return luchaSkins.Contains(animationSet);
        }

        public bool IsAbobo(AnimationSet animationSet)
        {
            return aboboSkins.Contains(animationSet);
        }

        /// <summary>
        /// Agent has its own skin array, and the reverse lookups index it, but IsHero does not
        /// include it.
        /// </summary>
        public bool IsAgent(AnimationSet animationSet)
        {
            return agentSkins.Contains(animationSet);
        }

        public bool IsSquid(AnimationSet animationSet)
        {
            return squidSkins.Contains(animationSet);
        }

        public bool IsCowboy(AnimationSet animationSet)
        {
            return cowboySkins.Contains(animationSet);
        }

        public bool IsPlague(AnimationSet animationSet)
        {
            return plagueSkins.Contains(animationSet);
        }

        public bool IsThug(AnimationSet animationSet)
        {
            return thugSkins.Contains(animationSet);
        }

        public bool IsFistCop(AnimationSet animationSet)
        {
            return fistCopSkins.Contains(animationSet);
        }

        public bool IsBatonCop(AnimationSet animationSet)
        {
            return batonCopSkins.Contains(animationSet);
        }

        public bool IsGasCop(AnimationSet animationSet)
        {
            return gasCopSkins.Contains(animationSet);
        }

        /// <summary>
        /// Returns one concrete set for a type. Multi-skin types pick a skin by index, while
        /// single-set types ignore the index. Types with no case, and any value outside the enum,
        /// fall to the default and get the dummy set.
        /// </summary>
        public AnimationSet GetAnimationSet(CharacterType characterType, UnsanitizedSkinIndex selectedSkinIndex)
        {
            switch (characterType) {
                // The index is wrapped with % so that any non-negative value selects a skin. With
                // three skins, index 7 gives 7 % 3 = 1, which is the second skin. If the index
                // field is signed, a negative value keeps its sign under C# %, for example -1 % 3
                // = -1, and the array access throws. An empty skin array makes an integer % divide
                // by zero.
                case CharacterType.Alex: return alexSkins[selectedSkinIndex.index % alexSkins.Length];
                case CharacterType.Bruno: return brunoSkins[selectedSkinIndex.index % brunoSkins.Length];
                case CharacterType.Chris: return chrisSkins[selectedSkinIndex.index % chrisSkins.Length];
                case CharacterType.Glen: return glenSkins[selectedSkinIndex.index % glenSkins.Length];
                // Kunio and Riki draw from the og skin arrays, which matches the arrays their Is*
                // predicates test.
                case CharacterType.Kunio: return ogAlexSkins[selectedSkinIndex.index % ogAlexSkins.Length];
                // Only mikeSkins is indexed here, so the wrap is relative to the regular Mike
                // skins alone.
                case CharacterType.Mike: return mikeSkins[selectedSkinIndex.index % mikeSkins.Length];
                case CharacterType.Paul: return paulSkins[selectedSkinIndex.index % paulSkins.Length];
                case CharacterType.Provie: return provieSkins[selectedSkinIndex.index % provieSkins.Length];
                case CharacterType.Riki: return ogRyanSkins[selectedSkinIndex.index % ogRyanSkins.Length];
                case CharacterType.Rudy: return rudySkins[selectedSkinIndex.index % rudySkins.Length];
                case CharacterType.Ryan: return ryanSkins[selectedSkinIndex.index % ryanSkins.Length];
                case CharacterType.Wes: return wesSkins[selectedSkinIndex.index % wesSkins.Length];
                
                case CharacterType.Agent: return agentSkins[selectedSkinIndex.index % agentSkins.Length];
                
                // Each backer has one set, so the skin index is never read for these cases.
                case CharacterType.Danny: return backerDanny;
                case CharacterType.Dallaria: return backerDallaria;
                case CharacterType.John: return backerJohn;
                case CharacterType.Lawrence: return backerLawrence;
                case CharacterType.Kevin: return backerKevin;
                case CharacterType.Mel: return backerMel;
                case CharacterType.Derrick: return backerDerrick;

                case CharacterType.Bomber: return bomberSkins[selectedSkinIndex.index % bomberSkins.Length];
                case CharacterType.Luchador: return luchaSkins[selectedSkinIndex.index % luchaSkins.Length];
                case CharacterType.Nerd: return nerdSkins[selectedSkinIndex.index % nerdSkins.Length];
                case CharacterType.RichKid: return richKidSkins[selectedSkinIndex.index % richKidSkins.Length];
                case CharacterType.Roid: return roidSkins[selectedSkinIndex.index % roidSkins.Length];
                case CharacterType.Vixen: return vixenSkins[selectedSkinIndex.index % vixenSkins.Length];
                case CharacterType.Thug: return thugSkins[selectedSkinIndex.index % thugSkins.Length];
                case CharacterType.Squid: return squidSkins[selectedSkinIndex.index % squidSkins.Length];
                case CharacterType.Cowboy: return cowboySkins[selectedSkinIndex.index % cowboySkins.Length];
                case CharacterType.Plague: return plagueSkins[selectedSkinIndex.index % plagueSkins.Length];
                case CharacterType.Warlock: return warlockSkins[selectedSkinIndex.index % warlockSkins.Length];
                case CharacterType.Abobo: return aboboSkins[selectedSkinIndex.index % aboboSkins.Length];

                case CharacterType.Adam: return adam;
                case CharacterType.Alexis: return alexis;
                // Andy and Randy share the twin set. This method gives both the same result, and
                // GetCharacterType maps that set back to Randy only.
                case CharacterType.Andy: return twin;
                case CharacterType.Calvin: return calvin;
                case CharacterType.Coach: return coach;
                case CharacterType.DoctorD: return doctorD;
                case CharacterType.Ether: return ether;
                case CharacterType.Ivan: return ivan;
                case CharacterType.Me: return me;
                case CharacterType.Otis: return otis;
                case CharacterType.PinkBee: return pinkBee;
                case CharacterType.PurpleBee: return purpleBee;
                case CharacterType.Randy: return twin;
                case CharacterType.Simon: return simon;
                case CharacterType.Slick: return slick;
                case CharacterType.Tex: return tex;
                case CharacterType.Proto: return proto;

                case CharacterType.FistCop: return fistCopSkins[selectedSkinIndex.index % fistCopSkins.Length];
                case CharacterType.BatonCop: return batonCopSkins[selectedSkinIndex.index % batonCopSkins.Length];
                case CharacterType.GasCop: return gasCopSkins[selectedSkinIndex.index % gasCopSkins.Length];
                // ShieldCop has no skin array of its own here and wraps its index over
                // fistCopSkins. A shield cop therefore gets the same set as a fist cop with the
                // same index.
                case CharacterType.ShieldCop: return fistCopSkins[selectedSkinIndex.index % fistCopSkins.Length];

                case CharacterType.Dummy: return dummy;
                case CharacterType.Zombie: return zombie;
                
                case CharacterType.Sentinel: return sentinelSkins[selectedSkinIndex.index % sentinelSkins.Length];
                
                // Unhandled types get the dummy set instead of throwing. GetCharacterClassTags
                // throws for types it does not list.
                default: return dummy;
            }
        }
        

        /// <summary>
        /// Returns the full skin array for types that pick a skin by index, and null for every type
        /// with a single set or no case. Callers must check for null before reading its length or
        /// items. The returned value is the same array instance that GetAnimationSet indexes, not a
        /// copy, so writing into it changes later lookups.
        /// </summary>
        public AnimationSet[] GetAnimationSetsIfMany(CharacterType characterType)
        {
            switch (characterType) {
                case CharacterType.Alex: return alexSkins;
                case CharacterType.Bruno: return brunoSkins;
                case CharacterType.Chris: return chrisSkins;
                case CharacterType.Glen: return glenSkins;
                // Lists only mikeSkins, matching GetAnimationSet, so fat Mike skins do not appear
                // among the choices.
                case CharacterType.Mike: return mikeSkins;
                case CharacterType.Paul: return paulSkins;
                case CharacterType.Provie: return provieSkins;
                case CharacterType.Rudy: return rudySkins;
                case CharacterType.Ryan: return ryanSkins;
                case CharacterType.Wes: return wesSkins;
                case CharacterType.Kunio: return ogAlexSkins;
                case CharacterType.Riki: return ogRyanSkins;
                
                case CharacterType.Agent: return agentSkins;
                
                case CharacterType.Bomber: return bomberSkins;
                case CharacterType.Luchador: return luchaSkins;
                case CharacterType.Nerd: return nerdSkins;
                case CharacterType.RichKid: return richKidSkins;
                case CharacterType.Roid: return roidSkins;
                case CharacterType.Vixen: return vixenSkins;
                case CharacterType.Thug: return thugSkins;
                case CharacterType.Squid: return squidSkins;
                case CharacterType.Cowboy: return cowboySkins;
                case CharacterType.Plague: return plagueSkins;
                case CharacterType.Warlock: return warlockSkins;
                case CharacterType.Abobo: return aboboSkins;
                
                case CharacterType.FistCop: return fistCopSkins;
                case CharacterType.BatonCop: return batonCopSkins;
                case CharacterType.GasCop: return gasCopSkins;
                // ShieldCop lists the fist cop skins, matching the array its GetAnimationSet case
                // indexes.
                case CharacterType.ShieldCop: return fistCopSkins;
                
                case CharacterType.Sentinel: return sentinelSkins;
                
                // Single-set characters such as backers, the special characters, Dummy and Zombie
                // land here.
                default: return null;
            }
        }
        
        /// <summary>
        /// Resolves the set through GetAnimationSet, so the skin index wraps the same way and
        /// unknown types fall back to the dummy set's head. It then reads the animation stored
        /// under the Head tag.
        /// </summary>
        public Animation GetCharacterHead(CharacterType characterType, UnsanitizedSkinIndex selectedSkinIndex)
        {
            AnimationSet animationSet = GetAnimationSet(characterType, selectedSkinIndex);
            // A new TagSet holding only the Head symbol is built on every call and used as the key
            // into the set's indexer.
            return animationSet[new TagSet(Symbols.Head)];
        }

        /// <summary>
        /// Returns a two-symbol tag set, Class plus one per-type symbol, built fresh on each call.
        /// Several types share a symbol, so the tag set alone does not identify a type. Any type
        /// not listed throws.
        /// </summary>
        public TagSet GetCharacterClassTags(CharacterType characterType)
        {
            switch (characterType) {
                case CharacterType.Alex: return new TagSet(Symbols.Class, Symbols.Alex);
                case CharacterType.Bruno: return new TagSet(Symbols.Class, Symbols.Bruno);
                case CharacterType.Chris: return new TagSet(Symbols.Class, Symbols.Chris);
                case CharacterType.Glen: return new TagSet(Symbols.Class, Symbols.Glen);
                // Kunio, Riki and many of the special and enemy types share the Original symbol,
                // so their class tags are identical.
                case CharacterType.Kunio: return new TagSet(Symbols.Class, Symbols.Original);
                case CharacterType.Mike: return new TagSet(Symbols.Class, Symbols.Mike);
                case CharacterType.Paul: return new TagSet(Symbols.Class, Symbols.Paul);
                case CharacterType.Provie: return new TagSet(Symbols.Class, Symbols.Provie);
                case CharacterType.Alexis: return new TagSet(Symbols.Class, Symbols.Alexis);
                case CharacterType.Riki: return new TagSet(Symbols.Class, Symbols.Original);
                case CharacterType.Rudy: return new TagSet(Symbols.Class, Symbols.Rudy);
                case CharacterType.Ryan: return new TagSet(Symbols.Class, Symbols.Ryan);
                case CharacterType.Wes: return new TagSet(Symbols.Class, Symbols.Wes);
                
                case CharacterType.Agent: return new TagSet(Symbols.Class, Symbols.Agent);
                
                // All seven backer types fall through to one shared Backer class tag.
                case CharacterType.Danny:
                case CharacterType.Dallaria:
                case CharacterType.John:
                case CharacterType.Lawrence:
                case CharacterType.Kevin:
                case CharacterType.Mel:
                case CharacterType.Derrick:
                    return new TagSet(Symbols.Class, Symbols.Backer);

                case CharacterType.Bomber: return new TagSet(Symbols.Class, Symbols.Bomber);
                case CharacterType.Luchador: return new TagSet(Symbols.Class, Symbols.Luchador);
                case CharacterType.Nerd: return new TagSet(Symbols.Class, Symbols.Nerd);
                case CharacterType.RichKid: return new TagSet(Symbols.Class, Symbols.RichKid);
                case CharacterType.Roid: return new TagSet(Symbols.Class, Symbols.Roid);
                case CharacterType.Vixen: return new TagSet(Symbols.Class, Symbols.Vixen);
                case CharacterType.Squid: return new TagSet(Symbols.Class, Symbols.Original);
                case CharacterType.Cowboy: return new TagSet(Symbols.Class, Symbols.Original);
                case CharacterType.Plague: return new TagSet(Symbols.Class, Symbols.Original);
                case CharacterType.Thug: return new TagSet(Symbols.Class, Symbols.Thug);
                case CharacterType.Warlock: return new TagSet(Symbols.Class, Symbols.Warlock);
                case CharacterType.Abobo: return new TagSet(Symbols.Class, Symbols.Abobo);

                // Adam is tagged with the Alex symbol. Anything keyed on the Alex class tag also
                // applies to Adam, even though GetCharacterType gives Adam his own type.
                case CharacterType.Adam: return new TagSet(Symbols.Class, Symbols.Alex);
                case CharacterType.Andy: return new TagSet(Symbols.Class, Symbols.Original);
                case CharacterType.Calvin: return new TagSet(Symbols.Class, Symbols.Calvin);
                case CharacterType.Coach: return new TagSet(Symbols.Class, Symbols.Coach);
                case CharacterType.DoctorD: return new TagSet(Symbols.Class, Symbols.DoctorD);
                case CharacterType.Ether: return new TagSet(Symbols.Class, Symbols.Ether);
                case CharacterType.Ivan: return new TagSet(Symbols.Class, Symbols.Original);
                case CharacterType.Me: return new TagSet(Symbols.Class, Symbols.Me);
                case CharacterType.Otis: return new TagSet(Symbols.Class, Symbols.Original);
                case CharacterType.PinkBee: return new TagSet(Symbols.Class, Symbols.PinkBee);
                case CharacterType.PurpleBee: return new TagSet(Symbols.Class, Symbols.PurpleBee);
                case CharacterType.Randy: return new TagSet(Symbols.Class, Symbols.Original);
                case CharacterType.Simon: return new TagSet(Symbols.Class, Symbols.Original);
                case CharacterType.Slick: return new TagSet(Symbols.Class, Symbols.Slick);
                case CharacterType.Tex: return new TagSet(Symbols.Class, Symbols.Original);

                // All four cop variants share the Cop symbol, which matches ShieldCop reusing fist
                // cop skins in the lookups above.
                case CharacterType.FistCop: return new TagSet(Symbols.Class, Symbols.Cop);
                case CharacterType.BatonCop: return new TagSet(Symbols.Class, Symbols.Cop);
                case CharacterType.GasCop: return new TagSet(Symbols.Class, Symbols.Cop);
                case CharacterType.ShieldCop: return new TagSet(Symbols.Class, Symbols.Cop);
                
                case CharacterType.Proto: return new TagSet(Symbols.Class, Symbols.Proto);

                case CharacterType.Dummy: return new TagSet(Symbols.Class, Symbols.Dummy);
                case CharacterType.Zombie: return new TagSet(Symbols.Class, Symbols.Zombie);

                case CharacterType.Sentinel: return new TagSet(Symbols.Class, Symbols.Sentinel);
                
                // Unlike GetAnimationSet's dummy fallback, an unlisted type raises
                // ArgumentOutOfRangeException here.
                default: throw new ArgumentOutOfRangeException();
            }
        }
        
        /// <summary>
        /// Reads the character's Type and passes it to the GetSymbol overload that takes that
        /// value.
        /// </summary>
        public string GetSymbol(Character character)
        {
            return GetSymbol(character.Type);
        }
    }
}
