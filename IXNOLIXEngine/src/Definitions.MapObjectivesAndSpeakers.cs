/*
 * Builds the world-map objective markers and resolves map symbols, speaker names and HUD digit
 * frames. Each objective pairs a position on the world-map art with an optional dialogue speaker,
 * an optional pipHead actor set, dialogue tags and a visibility predicate over story-progress
 * flags, so the map can show only the markers that fit the current save. GetActivePosition and the
 * two symbol switches turn a level's behaviour or its MapDistrict into a world-map symbol, either
 * the exact spot or the whole district. GetRuntimeSpeakerName turns an animation set into a
 * display name, preferring a player's custom hero name over the localized uppercase string.
 * CacheDamageNumbers stores the first HUD frame for each digit from 0 to 9.
 */
using Pixel3D.Animations;
using System;
using System.Collections.Generic;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.LevelBehaviours;
using Serialization;
using IXNOLIX.Engine.UI;
using IXNOLIX.Engine.Story;
using Pixel3D;

namespace IXNOLIX.Engine {
    public partial class Definitions {

        /// <summary>
        /// Returns the objectives in the order listed, grouped by act; nothing here picks among
        /// them, so any entries whose isVisibleFunc is true at the same time are all candidates for
        /// display.
        /// </summary>
        private List<MapObjectiveData> LoadMapObjectives()
        {
            var result = new List<MapObjectiveData>();
            // Every position comes from the incoming attachments of frame 0 of the world map's
            // untagged animation, looked up by symbol, so a marker moves whenever that attachment
            // moves in the art.
            var map = this.worldMapScreen[TagSet.Empty].Frames[0].incomingAttachments;

            // Oldtown
            result.Add(new MapObjectiveData() {
                position = map[Symbols.ORE],
                flipX = true,
                dialogueSpeaker = null,
                pipHead = this.ivan,
                dialogueTags = new TagSet(Symbols.FlashbackOutro),
                isVisibleFunc = (sp) => { return sp.Act == 0 && sp.ShouldIvanAppear && !sp.ivanDefeated; }
            });
            // The Oldtown entries form a chain: each speaker is the previous entry's pipHead
            // (Ivan, then Otis, then Tex, then the twins), with tags that pair that character with
            // Hurt, and each entry hides once its own pipHead character is defeated.
            result.Add(new MapObjectiveData() {
                position = map[Symbols.ORE],
                flipX = true,
                dialogueSpeaker = this.ivan,
                pipHead = this.otis,
                dialogueTags = new TagSet(Symbols.Ivan, Symbols.Hurt),
                isVisibleFunc = (sp) => { return sp.Act == 0 && sp.ShouldOtisAppear && !sp.otisDefeated; }
            });
            result.Add(new MapObjectiveData() {
                position = map[Symbols.ORE],
                flipX = true,
                dialogueSpeaker = this.otis,
                pipHead = this.tex,
                dialogueTags = new TagSet(Symbols.Otis, Symbols.Hurt),
                isVisibleFunc = (sp) => { return sp.Act == 0 && sp.ShouldTexAppear && !sp.texDefeated; }
            });
            // The twin fight counts as open while either twin is still undefeated. For example, if
            // Randy is defeated but Andy is not, the marker stays; once both are defeated it
            // hides. Unlike its neighbours, this entry also requires texDefeated.
            result.Add(new MapObjectiveData() {
                position = map[Symbols.ORE],
                flipX = true,
                dialogueSpeaker = this.tex,
                pipHead = this.twin,
                dialogueTags = new TagSet(Symbols.Tex, Symbols.Hurt),
                isVisibleFunc = (sp) => { return sp.Act == 0 && sp.texDefeated && sp.ShouldTwinsAppear && (!sp.randyDefeated || !sp.andyDefeated); }
            });
            // The twins share one speaker set, so the dialogue tags name Randy rather than a
            // separate Andy line.
            result.Add(new MapObjectiveData() {
                position = map[Symbols.ORE],
                flipX = true,
                dialogueSpeaker = this.twin,
                pipHead = this.simon,
                dialogueTags = new TagSet(Symbols.Randy, Symbols.Hurt, Symbols.Two),
                isVisibleFunc = (sp) => { return sp.Act == 0 && sp.ShouldSimonAppear && !sp.simonDefeated; }
            });

            // Act 1
            result.Add(new MapObjectiveData() {
                position = map[Symbols.H1],
                flipX = false,
                dialogueSpeaker = null,
                pipHead = null,
                dialogueTags = new TagSet(Symbols.GetToClassTutorial),
                isVisibleFunc = (sp) => { return sp.Act == 1 && !sp.mervWarningCutscenePlayed; }
            });
            // The lobby hint only shows in the window after arrivedAtLobbyInEscapeMode is set and
            // before arrivedAtAutoShopInsideInAct1 is set.
            result.Add(new MapObjectiveData() {
                position = map[Symbols.X1],
                flipX = false,
                dialogueSpeaker = null,
                pipHead = null,
                dialogueTags = new TagSet(Symbols.LobbyHint),
                isVisibleFunc = (sp) => { return sp.Act == 1 && sp.arrivedAtLobbyInEscapeMode && !sp.arrivedAtAutoShopInsideInAct1; }
            });
            // From here on, most Act 1 entries need arrivedAtAutoShopInsideInAct1, so none of them
            // show until the auto-shop visit flag is set.
            result.Add(new MapObjectiveData() {
                position = map[Symbols.FIW],
                flipX = true,
                dialogueSpeaker = this.roxy,
                pipHead = this.purpleBee,
                dialogueTags = new TagSet(Symbols.Roxy, Symbols.MeetAlexAndRyan, Symbols.Two),
                isVisibleFunc = (sp) => { return sp.Act == 1 && sp.arrivedAtAutoShopInsideInAct1 && sp.ShouldPurpleBeeAppear && !sp.purpleBeeDefeatedInAlley; }
            });
            // Takes over from the previous entry: that one hides once purpleBeeDefeatedInAlley is
            // set, and this one needs that same flag, so the marker moves from FIW to OAW.
            result.Add(new MapObjectiveData() {
                position = map[Symbols.OAW],
                flipX = true,
                dialogueSpeaker = this.purpleBee,
                pipHead = this.pinkBee,
                dialogueTags = new TagSet(Symbols.PurpleBee, Symbols.Hurt),
                isVisibleFunc = (sp) => { return sp.Act == 1 && sp.arrivedAtAutoShopInsideInAct1 && sp.purpleBeeDefeatedInAlley && !sp.pinkBeeDefeatedInWarehouse; }
            });
            // Needs KingpinsAreAtLarge as well as the pink bee win, so it stays up for as long as
            // that property stays true and has no defeat flag of its own.
            result.Add(new MapObjectiveData() {
                position = map[Symbols.H5],
                flipX = false,
                dialogueSpeaker = this.alex,
                pipHead = null,
                dialogueTags = new TagSet(Symbols.PinkBee, Symbols.Hurt, Symbols.Alex),
                isVisibleFunc = (sp) => { return sp.Act == 1 && sp.arrivedAtAutoShopInsideInAct1 && sp.pinkBeeDefeatedInWarehouse && sp.KingpinsAreAtLarge; }
            });
            // Shares the FIW position with the Roxy entry above but is not gated on the auto-shop
            // visit; only ShouldCalvinAppear and calvinDefeated decide it.
            result.Add(new MapObjectiveData() {
                position = map[Symbols.FIW],
                flipX = true,
                dialogueSpeaker = this.roxy,
                pipHead = this.calvin,
                dialogueTags = new TagSet(Symbols.FindTheKingPins, Symbols.Roxy, Symbols.Arcade),
                isVisibleFunc = (sp) => { return sp.Act == 1 && sp.ShouldCalvinAppear & !sp.calvinDefeated; }
            });
            // The next three entries are one per kingpin, each at its own map spot (X2, STW, RCC).
            // All need KingpinsAreAtLarge plus that kingpin's own Should...Appear flag, and they
            // use the same tag pattern with a different kingpin symbol.
            result.Add(new MapObjectiveData() {
                position = map[Symbols.X2],
                flipX = false,
                dialogueSpeaker = this.roxy,
                pipHead = null,
                dialogueTags = new TagSet(Symbols.FindTheKingPins, Symbols.OldRocko, Symbols.Roxy, Symbols.Two),
                isVisibleFunc = (sp) => { return sp.Act == 1 && sp.KingpinsAreAtLarge && sp.ShouldOldRockoAppear; }
            });
            result.Add(new MapObjectiveData() {
                position = map[Symbols.STW],
                flipX = false,
                dialogueSpeaker = this.roxy,
                pipHead = null,
                dialogueTags = new TagSet(Symbols.FindTheKingPins, Symbols.OldTex, Symbols.Roxy, Symbols.Two),
                isVisibleFunc = (sp) => { return sp.Act == 1 && sp.KingpinsAreAtLarge & sp.ShouldOldTexAppear; }
            });
            result.Add(new MapObjectiveData() {
                position = map[Symbols.RCC],
                flipX = false,
                dialogueSpeaker = this.roxy,
                pipHead = null,
                dialogueTags = new TagSet(Symbols.FindTheKingPins, Symbols.OldIvan, Symbols.Roxy, Symbols.Two),
                isVisibleFunc = (sp) => { return sp.Act == 1 && sp.KingpinsAreAtLarge & sp.ShouldOldIvanAppear; }
            });
            // Another speaker chain: Old Ivan speaks with Coach as pipHead, then Coach speaks with
            // Ether, then Ether speaks with Slick. Each entry hides on the matching defeat flag.
            result.Add(new MapObjectiveData() {
                position = map[Symbols.RCW],
                flipX = true,
                dialogueSpeaker = this.oldIvan,
                pipHead = this.coach,
                dialogueTags = new TagSet(Symbols.OldIvan, Symbols.Caught, Symbols.Two),
                isVisibleFunc = (sp) => { return sp.Act == 1 && sp.arrivedAtAutoShopInsideInAct1 && sp.ShouldCoachAppear && !sp.coachDefeated; }
            });
            result.Add(new MapObjectiveData() {
                position = map[Symbols.RCE],
                flipX = true,
                dialogueSpeaker = this.coach,
                pipHead = this.ether,
                dialogueTags = new TagSet(Symbols.Coach, Symbols.Hurt),
                isVisibleFunc = (sp) => { return sp.Act == 1 && sp.arrivedAtAutoShopInsideInAct1 && sp.ShouldEtherAppear && !sp.etherDefeated; }
            });
            // Hides on either slickDefeatedCutscenePlayed or slickDefeatedOnRooftop, so setting
            // just one of the two flags is enough to close it.
            result.Add(new MapObjectiveData() {
                position = map[Symbols.ORE],
                flipX = true,
                dialogueSpeaker = this.ether,
                pipHead = this.slick,
                dialogueTags = new TagSet(Symbols.Ether, Symbols.Hurt, Symbols.Future),
                isVisibleFunc = (sp) => { return sp.Act == 1 && sp.arrivedAtAutoShopInsideInAct1 && sp.etherDefeated && !sp.slickDefeatedCutscenePlayed && !sp.slickDefeatedOnRooftop;  }
            });

            // act2
            result.Add(new MapObjectiveData() {
                position = map[Symbols.H5],
                flipX = false,
                dialogueSpeaker = null,
                pipHead = null,
                dialogueTags = new TagSet(Symbols.GoBackToAutoShopAfterSlick, Symbols.Two),
                isVisibleFunc = (sp) => { return sp.Act == 2 && !sp.arrivedAtAutoShopInsideInAct2; }
            });
            // Covers the stretch between arrivedAtAutoShopInsideInAct2 and arrivedAtCyndisHouse.
            // Together with the H5 entry above, which hides when the auto-shop flag is set, this
            // moves the marker from H5 to H4.
            result.Add(new MapObjectiveData() {
                position = map[Symbols.H4],
                flipX = false,
                dialogueSpeaker = this.ryan,
                pipHead = null,
                dialogueTags = new TagSet(Symbols.Ryan, Symbols.Act2Opener, Symbols.Four),
                isVisibleFunc = (sp) => { return sp.Act == 2 && sp.arrivedAtAutoShopInsideInAct2 && !sp.arrivedAtCyndisHouse; }
            });
            // Shown from arrivedAtCyndisHouse until deliveredMilk is set.
            result.Add(new MapObjectiveData() {
                position = map[Symbols.X3],
                flipX = false,
                dialogueSpeaker = this.oldCyndi,
                pipHead = null,
                dialogueTags = new TagSet(Symbols.CyndiFirstTime, Symbols.Cyndi, Symbols.Six),
                isVisibleFunc = (sp) => { return sp.Act == 2 && sp.arrivedAtCyndisHouse && !sp.deliveredMilk; }
            });
            // Gated only on Act 2 and BackerQuestIsActive, with no arrival or delivery flags, so
            // it follows that property alone.
            result.Add(new MapObjectiveData() {
                position = map[Symbols.ROC],
                flipX = false,
                dialogueSpeaker = this.oldCyndi,
                pipHead = null,
                dialogueTags = new TagSet(Symbols.CyndiMilk, Symbols.Cyndi, Symbols.Two),
                isVisibleFunc = (sp) => { return sp.Act == 2 && sp.BackerQuestIsActive; }
            });
            // There is no speaker, so the DogTags/Defeated tags carry the text while Derrick
            // appears only as the pipHead.
            result.Add(new MapObjectiveData() {
                position = map[Symbols.X4],
                flipX = true,
                dialogueSpeaker = null,
                pipHead = this.backerDerrick,
                dialogueTags = new TagSet(Symbols.DogTags, Symbols.Defeated),
                isVisibleFunc = (sp) => { return sp.Act == 2 && sp.ShouldDerrickAppear && !sp.backerDerrickDefeated; }
            });
            // Same X4 spot as the entry above. Derrick moves from pipHead to speaker and Adam
            // becomes the pipHead, following the chain pattern used in the earlier acts.
            result.Add(new MapObjectiveData() {
                position = map[Symbols.X4],
                flipX = true,
                dialogueSpeaker = this.backerDerrick,
                pipHead = this.adam,
                dialogueTags = new TagSet(Symbols.Derrick, Symbols.Hurt),
                isVisibleFunc = (sp) => { return sp.Act == 2 && sp.ShouldAdamAppear && !sp.adamDefeated; }
            });
            // Shown from adamDefeated until wesDefeated, at X5 and with no pipHead.
            result.Add(new MapObjectiveData() {
                position = map[Symbols.X5],
                flipX = false,
                dialogueSpeaker = this.adam,
                pipHead = null,
                dialogueTags = new TagSet(Symbols.Adam, Symbols.Hurt, Symbols.Two),
                isVisibleFunc = (sp) => { return sp.Act == 2 && sp.adamDefeated && !sp.wesDefeated; }
            });

            // Act 3
            result.Add(new MapObjectiveData() {
                position = map[Symbols.H5],
                flipX = false,
                dialogueSpeaker = null,
                pipHead = null,
                dialogueTags = new TagSet(Symbols.Act2Closer, Symbols.Player, Symbols.Three),
                isVisibleFunc = (sp) => { return sp.Act == 3 && !sp.arrivedAtAutoShopInsideInAct3; }
            });
            // Uses the same dialogue tags as the H5 entry above but a different gate: it shows
            // until arrivedAtCyndisHouseInAct3 is set rather than the auto-shop flag.
            result.Add(new MapObjectiveData() {
                position = map[Symbols.H4],
                flipX = false,
                dialogueSpeaker = null,
                pipHead = null,
                dialogueTags = new TagSet(Symbols.Act2Closer, Symbols.Player, Symbols.Three),
                isVisibleFunc = (sp) => { return sp.Act == 3 && !sp.arrivedAtCyndisHouseInAct3; }
            });
            result.Add(new MapObjectiveData() {
                position = map[Symbols.STW],
                flipX = false,
                dialogueSpeaker = this.roxy,
                pipHead = null,
                dialogueTags = new TagSet(Symbols.Roxy, Symbols.Act3Opener, Symbols.Two),
                isVisibleFunc = (sp) => { return sp.Act == 3 && sp.arrivedAtAutoShopInsideInAct3 && sp.ShouldMeAppear && !sp.meDefeated; }
            });
            // Shown once Cyndi's house has been reached in Act 3 while ShouldProtoAppear holds,
            // and hidden when followedProtoToSchool is set.
            result.Add(new MapObjectiveData() {
                position = map[Symbols.X2],
                flipX = false,
                dialogueSpeaker = this.oldCyndi,
                pipHead = null,
                dialogueTags = new TagSet(Symbols.CyndiClonePlot, Symbols.Cyndi, Symbols.Seven),
                isVisibleFunc = (sp) => { return sp.Act == 3 && sp.arrivedAtCyndisHouseInAct3 && sp.ShouldProtoAppear && !sp.followedProtoToSchool; }
            });
            // The last three entries share RCC. The Proto entry hides when protoDefeated is set,
            // and the Chris entry needs protoDefeated, so the marker content changes at that point
            // while the Slick entry runs on its own flags.
            result.Add(new MapObjectiveData() {
                position = map[Symbols.RCC],
                flipX = true,
                dialogueSpeaker = null,
                pipHead = this.proto,
                dialogueTags = new TagSet(Symbols.Proto, Symbols.Entrance, Symbols.One, Symbols.Player, Symbols.Single),
                isVisibleFunc = (sp) => { return sp.Act == 3 && sp.ShouldProtoAppearAgain && !sp.protoDefeated; }
            });
            // Slick is both speaker and pipHead, with SlickRedux tags that set this encounter
            // apart from the Act 1 Slick dialogue.
            result.Add(new MapObjectiveData() {
                position = map[Symbols.RCC],
                flipX = true,
                dialogueSpeaker = this.slick,
                pipHead = this.slick,
                dialogueTags = new TagSet(Symbols.SlickRedux, Symbols.Entrance, Symbols.One),
                isVisibleFunc = (sp) => { return sp.Act == 3 && sp.ShouldSlickAppearAgain && !sp.slickDefeatedAtFrontGate; }
            });
            // Stays visible from protoDefeated until arrivedAtUndergroundBase.
            result.Add(new MapObjectiveData() {
                position = map[Symbols.RCC],
                flipX = false,
                dialogueSpeaker = this.chris,
                pipHead = null,
                dialogueTags = new TagSet(Symbols.LockerScene, Symbols.Chris, Symbols.Two),
                isVisibleFunc = (sp) => { return sp.Act == 3 && sp.protoDefeated && !sp.arrivedAtUndergroundBase; }
            });

            // The caller gets a new list each time this runs; entries are never merged, even where
            // they share a position.
            return result;
        }

        /// <summary>
        /// Returns absolute symbol position from a <see cref="LevelBehaviours"/>;
        /// For example SubwayFreewayTunnel -> SS;
        /// </summary>
        public Position? GetActivePosition(LevelBehaviour levelBehaviour) {

            // Subway levels are matched by concrete type before the district switch, so each
            // subway maps to a station symbol instead of a district spot. For example,
            // SubwayArmyBase resolves to RollingwoodStationSymbol.
            string symbol;

            if (levelBehaviour is LevelBehaviours.Levels.Subways.SubwayFreewayTunnel)
                symbol = SticksvilleStationSymbol;
            else if (levelBehaviour is LevelBehaviours.Levels.Subways.SubwayArmyBase)
                symbol = RollingwoodStationSymbol;
            else if (levelBehaviour is LevelBehaviours.Levels.Subways.SubwayRichHill)
                symbol = MervilleStationSymbol;
            else if (levelBehaviour is LevelBehaviours.Levels.Subways.SubwayHealthClub)
                symbol = OakHillStationSymbol;
            else symbol = GetActivePositionSymbol(levelBehaviour);

            // Returns no position when the behaviour's district is Unknown or has no case in
            // GetActivePositionSymbol.
            if (symbol is null)
                return null;

            // The symbol is used twice: first to choose the world-map animation, then to read that
            // animation's frame-0 attachment of the same name as the map position.
            return this.worldMapScreen[symbol].Frames[0].incomingAttachments[symbol];
        }

        private static string GetActivePositionSymbol(LevelBehaviour levelBehaviour) {

            // Maps each sub-district to its own map-spot symbol. For example, RCHSEast gives RCE,
            // which is also the position used by the Coach objective.
            switch (levelBehaviour.District) {
                case MapDistrict.Unknown:           return null;
                // Flashback levels reuse the Old RCHS West spot, so a flashback and OldRCHSWest
                // resolve to the same map position.
                case MapDistrict.Flashback:         return Symbols.ORW;
                case MapDistrict.FlatironsWest:     return Symbols.FIW;
                case MapDistrict.FlatironsCentral:  return Symbols.FIC;
                case MapDistrict.FlatironsEast:     return Symbols.FIE;
                case MapDistrict.ForestWest:        return Symbols.FOW;
                case MapDistrict.ForestCentral:     return Symbols.FOC;
                case MapDistrict.ForestEast:        return Symbols.FOE;
                case MapDistrict.LittleTokyoWest:   return Symbols.LTW;
                case MapDistrict.LittleTokyoCentral:return Symbols.LTC;
                case MapDistrict.LittleTokyoEast:   return Symbols.LTE;
                case MapDistrict.MervilleWest:      return Symbols.MEW;
                case MapDistrict.MervilleCentral:   return Symbols.MEC;
                case MapDistrict.MervilleEast:      return Symbols.MEE;
                case MapDistrict.MervilleHarrier:   return Symbols.MEH;
                case MapDistrict.OakHillWest:       return Symbols.OAW;
                case MapDistrict.OakHillCentral:    return Symbols.OAC;
                case MapDistrict.OakHillEast:       return Symbols.OAE;
                case MapDistrict.OceanHeightsWest:  return Symbols.OHW;
                case MapDistrict.OceanHeightsCentral:return Symbols.OHC;
                case MapDistrict.OceanHeightsEast:  return Symbols.OHE;
                case MapDistrict.OldRCHSWest:       return Symbols.ORW;
                case MapDistrict.OldRCHSCentral:    return Symbols.ORC;
                case MapDistrict.OldRCHSEast:       return Symbols.ORE;
                case MapDistrict.RCHSWest:          return Symbols.RCW;
                case MapDistrict.RCHSCentral:       return Symbols.RCC;
                case MapDistrict.RCHSEast:          return Symbols.RCE;
                case MapDistrict.RollingwoodWest:   return Symbols.ROW;
                case MapDistrict.RollingwoodCentral:return Symbols.ROC;
                case MapDistrict.RollingwoodEast:   return Symbols.ROE;
                case MapDistrict.SticksvilleWest:   return Symbols.STW;
                case MapDistrict.SticksvilleCentral:return Symbols.STC;
                case MapDistrict.SticksvilleEast:   return Symbols.STE;
                // Any district value without a case gives null, the same as Unknown, and
                // GetActivePosition then returns null.
                default:                            return null;
            }
        }

        /// <summary>
        /// Returns absolute DISTRICT symbol from a <see cref="LevelBehaviours"/>;
        /// For example Flatirons West -> FlatironsDistrictSymbol
        /// </summary>
        public static string GetActiveDistrictSymbol(LevelBehaviour levelBehaviour) {

            // Collapses the West/Central/East sub-districts into one district symbol each. For
            // example, ForestCentral gives ForestDistrictSymbol.
            switch (levelBehaviour.District) {
                case MapDistrict.Unknown:           return null;
                // Flashback is grouped with the Old RCHS district, in line with its ORW position
                // mapping above.
                case MapDistrict.Flashback:         return OldRCHSDistrictSymbol;
                case MapDistrict.FlatironsWest:
                case MapDistrict.FlatironsCentral:
                case MapDistrict.FlatironsEast:     return FlatironsDistrictSymbol;
                case MapDistrict.ForestWest:
                case MapDistrict.ForestCentral:
                case MapDistrict.ForestEast:        return ForestDistrictSymbol;
                case MapDistrict.LittleTokyoWest:
                case MapDistrict.LittleTokyoCentral:
                case MapDistrict.LittleTokyoEast:   return LittleTokyoDistrictSymbol;
                case MapDistrict.MervilleWest:
                case MapDistrict.MervilleCentral:
                case MapDistrict.MervilleEast:
                // Merville has a fourth sub-district, Harrier, which belongs to the same district
                // symbol as the other three.
                case MapDistrict.MervilleHarrier:   return MervilleDistrictSymbol;
                case MapDistrict.OakHillWest:
                case MapDistrict.OakHillCentral:
                case MapDistrict.OakHillEast:       return OakHillDistrictSymbol;
                case MapDistrict.OceanHeightsWest:
                case MapDistrict.OceanHeightsCentral:
                case MapDistrict.OceanHeightsEast:  return OceanHeightsDistrictSymbol;
                case MapDistrict.OldRCHSWest:
                case MapDistrict.OldRCHSCentral:
                case MapDistrict.OldRCHSEast:       return OldRCHSDistrictSymbol;
                case MapDistrict.RCHSWest:
                case MapDistrict.RCHSCentral:
                case MapDistrict.RCHSEast:          return RCHSDistrictSymbol;
                case MapDistrict.RollingwoodWest:
                case MapDistrict.RollingwoodCentral:
                case MapDistrict.RollingwoodEast:   return RollingwoodDistrictSymbol;
                case MapDistrict.SticksvilleWest:
                case MapDistrict.SticksvilleCentral:
                case MapDistrict.SticksvilleEast:   return SticksvilleDistrictSymbol;
                default:                            return null;
            }
        }

        /// <summary>
        /// Returns localized name of the <see cref="animationSet"/> if possible. Might return null. 
        /// </summary>
        public string GetRuntimeSpeakerName(IReadOnlyContext updateContext, AnimationSet animationSet) {

            // A null animation set yields no name rather than throwing.
            if (animationSet is null)
                return null;

            string nameOverride = null;
            // The default lookup key is the set's behaviour symbol plus Name. For example, a
            // behaviour of Coach looks up the tags (Coach, Name).
            TagSet speakerName = new TagSet(animationSet.behaviour, Symbols.Name);

            // Semi-hackfix - characters from other places that have the same behaviour, but different localized uppercase names. (or a custom name!)
            if (animationSet.behaviour == Symbols.OldCyndi) {
                // Old Cyndi's name is read from the plain Cyndi key, so both forms show the same
                // localized name.
                speakerName = new TagSet(Symbols.Cyndi, Symbols.Name);
                nameOverride = null;
            }
            if (animationSet.behaviour == Symbols.Roxy) {
                speakerName = new TagSet(Symbols.Roxy, Symbols.Name);
                nameOverride = null;
            }
            else if (animationSet.behaviour == Symbols.Derrick) {
                // Derrick's name key adds Backer, so the lookup uses the three-tag (Backer,
                // Derrick, Name) entry instead of (Derrick, Name).
                speakerName = new TagSet(Symbols.Backer, Symbols.Derrick, Symbols.Name);
                nameOverride = null;
            }
            else if (animationSet.behaviour == Symbols.Kingpin) {
                // A Kingpin behaviour is shown under Old Ivan's localized name.
                speakerName = new TagSet(Symbols.OldIvan, Symbols.Name);
                nameOverride = null;
            }
            else {
                // Only behaviours that reach this branch can get a custom name, and only when
                // their character type counts as a hero.
                var charType = GetCharacterType(animationSet);
                if (charType.IsHero()) {
                    // The custom name comes from game state, so a player-chosen hero name replaces
                    // the localized one; if it is null, the fallback below still applies.
                    nameOverride = updateContext.GameState.GetCustomName(charType);
                }
            }

            // With no override, the name key is resolved as one uppercase string in the game
            // state's current language.
            return nameOverride ?? GetSingleStringUppercase(speakerName, updateContext.GameState.language);
        }

        // Cache the damage animation frames
        private void CacheDamageNumbers() {

            // Slot i holds frame 0 of the HUD animation tagged Damage plus the digit symbol for i,
            // so a damage digit can index this array directly. For example, digit 7 reads
            // damageNumbers[7], the D7 frame. The array must have at least ten slots.
            this.damageNumbers[0] = this.hud[new TagSet(Symbols.Damage, Symbols.D0)].Frames[0];
            this.damageNumbers[1] = this.hud[new TagSet(Symbols.Damage, Symbols.D1)].Frames[0];
            this.damageNumbers[2] = this.hud[new TagSet(Symbols.Damage, Symbols.D2)].Frames[0];
            this.damageNumbers[3] = this.hud[new TagSet(Symbols.Damage, Symbols.D3)].Frames[0];
            this.damageNumbers[4] = this.hud[new TagSet(Symbols.Damage, Symbols.D4)].Frames[0];
            this.damageNumbers[5] = this.hud[new TagSet(Symbols.Damage, Symbols.D5)].Frames[0];
            this.damageNumbers[6] = this.hud[new TagSet(Symbols.Damage, Symbols.D6)].Frames[0];
            this.damageNumbers[7] = this.hud[new TagSet(Symbols.Damage, Symbols.D7)].Frames[0];
            this.damageNumbers[8] = this.hud[new TagSet(Symbols.Damage, Symbols.D8)].Frames[0];
            this.damageNumbers[9] = this.hud[new TagSet(Symbols.Damage, Symbols.D9)].Frames[0];
        }
    }
}
