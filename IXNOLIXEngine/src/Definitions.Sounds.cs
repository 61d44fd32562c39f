/*
 * Holds part of Definitions: localized default names for character types, a reverse lookup from a
 * level object to its key, one-time loading of many animation sets into fields, and resolution of
 * sound cues. Sound lookup happens in two steps. GetCue turns a name into a Cue: null for a blank
 * name, the missingCue sentinel for an unknown one. GetSound or LocalGetSoundForMusicCue then
 * turns that cue into a SafeSoundEffect through soundBank, keyed by file path. Both null and
 * missingCue give a null sound, so a cue result can be passed straight on. LoadSoundEffects is
 * static and only reads the header of the audio package.
 */
using Common;
using Path = System.IO.Path;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Levels;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using IXNOLIX.Engine.Audio;
using System.IO;
using IXNOLIX.Engine.OggVorbis;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine
{
    [Serialization.SerializationRoot]
    public partial class Definitions
    {
        /// <summary>
        /// Returns the name for a character type in the given language. It builds a TagSet from the
        /// character's own symbol plus Symbols.Name, sometimes with Symbols.Gang, and passes it to
        /// GetSingleStringUppercase along with the language. The string comes from that call, not
        /// from the enum name.
        /// </summary>
        public string DefaultUserNameFor(CharacterType characterType, Language language)
        {
            // Each case returns directly, so the switch needs no break statements. Adding a
            // CharacterType value without a case here sends it to the default branch rather than
            // failing at compile time.
            switch (characterType)
            {
                case CharacterType.Alex:
                    return GetSingleStringUppercase(new TagSet(Symbols.Alex, Symbols.Name), language);
                case CharacterType.Bruno:
                    return GetSingleStringUppercase(new TagSet(Symbols.Bruno, Symbols.Name), language);
                case CharacterType.Chris:
                    return GetSingleStringUppercase(new TagSet(Symbols.Chris, Symbols.Name), language);
                case CharacterType.Glen:
                    return GetSingleStringUppercase(new TagSet(Symbols.Glen, Symbols.Name), language);
                case CharacterType.Kunio:
                    return GetSingleStringUppercase(new TagSet(Symbols.Kunio, Symbols.Name), language);
                case CharacterType.Mike:
                    return GetSingleStringUppercase(new TagSet(Symbols.Mike, Symbols.Name), language);
                case CharacterType.Paul:
                    return GetSingleStringUppercase(new TagSet(Symbols.Paul, Symbols.Name), language);
                case CharacterType.Provie:
                    return GetSingleStringUppercase(new TagSet(Symbols.Provie, Symbols.Name), language);
                case CharacterType.Riki:
                    return GetSingleStringUppercase(new TagSet(Symbols.Riki, Symbols.Name), language);
                case CharacterType.Rudy:
                    return GetSingleStringUppercase(new TagSet(Symbols.Rudy, Symbols.Name), language);
                case CharacterType.Ryan:
                    return GetSingleStringUppercase(new TagSet(Symbols.Ryan, Symbols.Name), language);
                case CharacterType.Wes:
                    return GetSingleStringUppercase(new TagSet(Symbols.Wes, Symbols.Name), language);
                // From Agent through Warlock the TagSet has three symbols, adding Symbols.Gang.
                // Cases from Abobo onward go back to the two-symbol form. A tag set that differs
                // by one symbol can resolve to a different string, so keep the Gang tag where it
                // is.
                case CharacterType.Agent:
                    return GetSingleStringUppercase(new TagSet(Symbols.Agent, Symbols.Name, Symbols.Gang), language);
                // Danny, Dallaria, John, Lawrence, Kevin, Mel and Derrick (seven cases) all build
                // the identical TagSet of Symbols.Backer, Symbols.Name and Symbols.Gang. For any
                // one language they return the same name; giving one of them its own name means
                // changing its TagSet here.
                case CharacterType.Danny:
                    return GetSingleStringUppercase(new TagSet(Symbols.Backer, Symbols.Name, Symbols.Gang), language);
                case CharacterType.Dallaria:
                    return GetSingleStringUppercase(new TagSet(Symbols.Backer, Symbols.Name, Symbols.Gang), language);
                case CharacterType.John:
                    return GetSingleStringUppercase(new TagSet(Symbols.Backer, Symbols.Name, Symbols.Gang), language);
                case CharacterType.Lawrence:
                    return GetSingleStringUppercase(new TagSet(Symbols.Backer, Symbols.Name, Symbols.Gang), language);
                case CharacterType.Kevin:
                    return GetSingleStringUppercase(new TagSet(Symbols.Backer, Symbols.Name, Symbols.Gang), language);
                case CharacterType.Mel:
                    return GetSingleStringUppercase(new TagSet(Symbols.Backer, Symbols.Name, Symbols.Gang), language);
                case CharacterType.Derrick:
                    return GetSingleStringUppercase(new TagSet(Symbols.Backer, Symbols.Name, Symbols.Gang), language);
                case CharacterType.Bomber:
                    return GetSingleStringUppercase(new TagSet(Symbols.Bomber, Symbols.Name, Symbols.Gang), language);
                case CharacterType.Luchador:
                    return GetSingleStringUppercase(new TagSet(Symbols.Luchador, Symbols.Name, Symbols.Gang), language);
                case CharacterType.Nerd:
                    return GetSingleStringUppercase(new TagSet(Symbols.Nerd, Symbols.Name, Symbols.Gang), language);
                case CharacterType.RichKid:
                    return GetSingleStringUppercase(new TagSet(Symbols.RichKid, Symbols.Name, Symbols.Gang), language);
                case CharacterType.Roid:
                    return GetSingleStringUppercase(new TagSet(Symbols.Roid, Symbols.Name, Symbols.Gang), language);
                case CharacterType.Vixen:
                    return GetSingleStringUppercase(new TagSet(Symbols.Vixen, Symbols.Name, Symbols.Gang), language);
                case CharacterType.Squid:
                    return GetSingleStringUppercase(new TagSet(Symbols.Squid, Symbols.Name, Symbols.Gang), language);
                case CharacterType.Cowboy:
                    return GetSingleStringUppercase(new TagSet(Symbols.Cowboy, Symbols.Name, Symbols.Gang), language);
                case CharacterType.Plague:
                    return GetSingleStringUppercase(new TagSet(Symbols.Plague, Symbols.Name, Symbols.Gang), language);
                case CharacterType.Thug:
                    return GetSingleStringUppercase(new TagSet(Symbols.Thug, Symbols.Name, Symbols.Gang), language);
                case CharacterType.Warlock:
                    return GetSingleStringUppercase(new TagSet(Symbols.Warlock, Symbols.Name, Symbols.Gang), language);
                case CharacterType.Abobo:
                    return GetSingleStringUppercase(new TagSet(Symbols.Abobo, Symbols.Name), language);
                case CharacterType.Ivan:
                    return GetSingleStringUppercase(new TagSet(Symbols.Ivan, Symbols.Name), language);
                case CharacterType.Otis:
                    return GetSingleStringUppercase(new TagSet(Symbols.Otis, Symbols.Name), language);
                case CharacterType.Tex:
                    return GetSingleStringUppercase(new TagSet(Symbols.Tex, Symbols.Name), language);
                case CharacterType.Andy:
                    return GetSingleStringUppercase(new TagSet(Symbols.Andy, Symbols.Name), language);
                case CharacterType.Randy:
                    return GetSingleStringUppercase(new TagSet(Symbols.Randy, Symbols.Name), language);
                case CharacterType.Simon:
                    return GetSingleStringUppercase(new TagSet(Symbols.Simon, Symbols.Name), language);
                case CharacterType.Adam:
                    return GetSingleStringUppercase(new TagSet(Symbols.Adam, Symbols.Name), language);
                case CharacterType.Alexis:
                    return GetSingleStringUppercase(new TagSet(Symbols.Alexis, Symbols.Name), language);
                case CharacterType.Calvin:
                    return GetSingleStringUppercase(new TagSet(Symbols.Calvin, Symbols.Name), language);
                case CharacterType.Coach:
                    return GetSingleStringUppercase(new TagSet(Symbols.Coach, Symbols.Name), language);
                case CharacterType.DoctorD:
                    return GetSingleStringUppercase(new TagSet(Symbols.DoctorD, Symbols.Name), language);
                case CharacterType.Ether:
                    return GetSingleStringUppercase(new TagSet(Symbols.Ether, Symbols.Name), language);
                case CharacterType.Me:
                    return GetSingleStringUppercase(new TagSet(Symbols.Me, Symbols.Name), language);
                case CharacterType.PinkBee:
                    return GetSingleStringUppercase(new TagSet(Symbols.PinkBee, Symbols.Name), language);
                case CharacterType.PurpleBee:
                    return GetSingleStringUppercase(new TagSet(Symbols.PurpleBee, Symbols.Name), language);
                case CharacterType.Proto:
                    return GetSingleStringUppercase(new TagSet(Symbols.Proto, Symbols.Name), language);
                case CharacterType.Slick:
                    return GetSingleStringUppercase(new TagSet(Symbols.Slick, Symbols.Name), language);
                case CharacterType.FistCop:
                    return GetSingleStringUppercase(new TagSet(Symbols.FistCop, Symbols.Name), language);
                case CharacterType.BatonCop:
                    return GetSingleStringUppercase(new TagSet(Symbols.BatonCop, Symbols.Name), language);
                case CharacterType.GasCop:
                    return GetSingleStringUppercase(new TagSet(Symbols.GasCop, Symbols.Name), language);
                case CharacterType.ShieldCop:
                    return GetSingleStringUppercase(new TagSet(Symbols.ShieldCop, Symbols.Name), language);
                case CharacterType.Dummy:
                    return GetSingleStringUppercase(new TagSet(Symbols.Dummy, Symbols.Name), language);
                case CharacterType.Zombie:
                    return GetSingleStringUppercase(new TagSet(Symbols.Zombie, Symbols.Name), language);
                case CharacterType.Sentinel:
                    return GetSingleStringUppercase(new TagSet(Symbols.Sentinel, Symbols.Name), language);
                // Reached for every CharacterType with no case above. It returns the unknownName
                // field as is, without a language lookup or uppercasing.
                default:
                    return unknownName;
            }
        }

        /// <summary>
        /// Finds the key of a level by object identity, not by Equals. A level that is equal to a
        /// stored one but is a separate instance is not found. The scan is linear over all entries
        /// in levels. If one instance is stored under several keys, the first match in enumeration
        /// order wins.
        /// </summary>
        public string GetKeyForLevel(Level level)
        {
            foreach (var kvp in this.levels)
            {
                // ReferenceEquals also matches when both sides are null, so a null level returns
                // the key of the first entry whose value is null, if any.
                if (ReferenceEquals(kvp.Value, level))
                {
                    return kvp.Key;
                }
            }
            // Thrown only after every entry has been checked without an identity match. Callers
            // that may pass a level built outside these definitions must be ready for it.
            throw new ArgumentException("this level is not in definitions by reference");
        }

        /// <summary>
        /// Loads each AnimationSet by a relative asset path and stores it in a field, one
        /// assignment per asset. Steps run in order, so if one Load throws, every field after it
        /// keeps its previous value. Field names and asset file names do not always match, so
        /// search by path, not by field name, when changing an asset.
        /// </summary>
        void LoadActorAnimations(IXNOLIX.Engine.AssetManagement.IAssetProvider assetManager)
        {
            // Each Load call is made directly here, so adding an asset means adding both a field
            // and its load line.
            citizenFemaleAfro = assetManager.Load<AnimationSet>(@"Citizens\FemaleAfro");
            citizenFemaleHijab = assetManager.Load<AnimationSet>(@"Citizens\FemaleHijab");
            citizenFemaleBlonde = assetManager.Load<AnimationSet>(@"Citizens\FemaleBlonde");
            citizenFemaleBlackHair = assetManager.Load<AnimationSet>(@"Citizens\FemaleBlackHair");
            citizenFemaleBusiness1 = assetManager.Load<AnimationSet>(@"Citizens\FemaleBusiness1");
            citizenMaleBusiness2 = assetManager.Load<AnimationSet>(@"Citizens\MaleBusiness2");
            citizenMaleBusiness1 = assetManager.Load<AnimationSet>(@"Citizens\MaleBusiness1");
            citizenMaleConstruction1 = assetManager.Load<AnimationSet>(@"Citizens\MaleConstruction1");
            citizenMaleConstruction2 = assetManager.Load<AnimationSet>(@"Citizens\MaleConstruction2");
            citizenMaleRedHead = assetManager.Load<AnimationSet>(@"Citizens\MaleRedHead");
            citizenMaleRedRinger = assetManager.Load<AnimationSet>(@"Citizens\MaleRedRinger");
            citizenMaleGreenRinger = assetManager.Load<AnimationSet>(@"Citizens\MaleGreenRinger");
            citizenMaleDelivery = assetManager.Load<AnimationSet>(@"Citizens\MaleDelivery");
            citizenMaleBaseballPlayer2 = assetManager.Load<AnimationSet>(@"Citizens\MaleBaseballPlayer2");
            citizenMaleBaseballPlayer1 = assetManager.Load<AnimationSet>(@"Citizens\MaleBaseballPlayer1");

            // These ten fields take Patron01 to Patron10 by position. Which citizen field gets
            // which file rests only on these lines, so swapping two paths swaps the animations
            // without any error.
            citizenQuatelor = assetManager.Load<AnimationSet>(@"Citizens\Backers\Patron01");
            citizenTelretor = assetManager.Load<AnimationSet>(@"Citizens\Backers\Patron02");
            citizenKime = assetManager.Load<AnimationSet>(@"Citizens\Backers\Patron03");
            citizenLeslie = assetManager.Load<AnimationSet>(@"Citizens\Backers\Patron04");
            citizenMark = assetManager.Load<AnimationSet>(@"Citizens\Backers\Patron05");
            citizenNick = assetManager.Load<AnimationSet>(@"Citizens\Backers\Patron06");
            citizenSam = assetManager.Load<AnimationSet>(@"Citizens\Backers\Patron07");
            citizenSito = assetManager.Load<AnimationSet>(@"Citizens\Backers\Patron08");
            citizenWhipple = assetManager.Load<AnimationSet>(@"Citizens\Backers\Patron09");
            citizenWilson = assetManager.Load<AnimationSet>(@"Citizens\Backers\Patron10");

            squirrel = assetManager.Load<AnimationSet>(@"Animals\Squirrel");
            catBigby = assetManager.Load<AnimationSet>(@"Animals\Bigby");
            catCaramel = assetManager.Load<AnimationSet>(@"Animals\Caramel");
            catFizzy = assetManager.Load<AnimationSet>(@"Animals\Fizzy");
            catSkye = assetManager.Load<AnimationSet>(@"Animals\Skye");
            catSteve = assetManager.Load<AnimationSet>(@"Animals\Steve");

            // Asset paths mix name styles, such as lowercase with hyphens here and in the gate
            // below, and spaces in the tire heightmap path. They are passed to Load exactly as
            // written.
            subwayDoor = assetManager.Load<AnimationSet>(@"Doors\subway-door");

            roxy = assetManager.Load<AnimationSet>(@"Actors\Roxy");
            zombie = assetManager.Load<AnimationSet>(@"Actors\zombie");
            airHockeySide = assetManager.Load<AnimationSet>(@"Actors\AirHockeySide");
            keycard = assetManager.Load<AnimationSet>(@"Actors\Keycard");
            hiddenBook = assetManager.Load<AnimationSet>(@"Actors\HiddenBook");

            puppy = assetManager.Load<AnimationSet>(@"Animals\Puppy");
            merv = assetManager.Load<AnimationSet>(@"Bosses\Merv");
            flashbackEntranceGateHalfOpen = assetManager.Load<AnimationSet>(@"Doors\OG-RCHS-entrance-gate-half-open");
            kim = assetManager.Load<AnimationSet>(@"Teachers\Kim");
            cyclist = assetManager.Load<AnimationSet>(@"Actors\Cyclist");
            satMagicUi = assetManager.Load<AnimationSet>(@"UI\sat-magic");

            snowPile = assetManager.Load<AnimationSet>(@"Actors\SnowPile");
            rubblePile = assetManager.Load<AnimationSet>(@"Actors\RubblePile");

            cloneTubes = assetManager.Load<AnimationSet>(@"Actors\CloneTubes");
            cloneTube = assetManager.Load<AnimationSet>(@"Actors\CloneTube");

            tombstone = assetManager.Load<AnimationSet>(@"Actors\Tombstone");

            flamingMook = assetManager.Load<AnimationSet>(@"Actors\FlamingMook");

            tireAltHeightmap = assetManager.Load<AnimationSet>(@"Weapons\Tire Alt Heightmap");
            squadCar = assetManager.Load<AnimationSet>(@"Vehicles\SquadCar");
            squadCarLeft = assetManager.Load<AnimationSet>(@"Vehicles\SquadCarLeft");
            caber = assetManager.Load<AnimationSet>(@"Vehicles\Caber");
            harrier = assetManager.Load<AnimationSet>(@"Vehicles\Harrier");
            helicopter = assetManager.Load<AnimationSet>(@"Vehicles\Helicopter");

            // harrierBullet sits in the Actors folder, not Projectiles, while the harrier itself
            // is under Vehicles.
            harrierBullet = assetManager.Load<AnimationSet>(@"Actors\HarrierBullet");

            weaponBat = assetManager.Load<AnimationSet>(@"Weapons\Bat");
            weaponPipe = assetManager.Load<AnimationSet>(@"Weapons\Pipe");
            weaponBaseball = assetManager.Load<AnimationSet>(@"Weapons\Baseball");
            weaponTrashCan = assetManager.Load<AnimationSet>(@"Weapons\TrashCan");
            weaponRock = assetManager.Load<AnimationSet>(@"Weapons\Rock");
            weaponCrate = assetManager.Load<AnimationSet>(@"Weapons\Crate");
            weaponTire = assetManager.Load<AnimationSet>(@"Weapons\Tire");
            weaponIceBlock = assetManager.Load<AnimationSet>(@"Weapons\IceBlock");
            weaponBrassKnuckles = assetManager.Load<AnimationSet>(@"Weapons\BrassKnuckles");
            weaponWrench = assetManager.Load<AnimationSet>(@"Weapons\Wrench");
            weaponFishBowl = assetManager.Load<AnimationSet>(@"Weapons\FishBowl");
            weaponBlaive = assetManager.Load<AnimationSet>(@"Weapons\Blaive");
            weaponWhip = assetManager.Load<AnimationSet>(@"Weapons\Whip");
            weaponBoomerang = assetManager.Load<AnimationSet>(@"Weapons\Boomerang");
            weaponFish = assetManager.Load<AnimationSet>(@"Weapons\Fish");
            weaponRake = assetManager.Load<AnimationSet>(@"Weapons\Rake");
            weaponExerciseBall = assetManager.Load<AnimationSet>(@"Weapons\ExerciseBall");
            weaponBowlingBall = assetManager.Load<AnimationSet>(@"Weapons\BowlingBall");
            weaponBarbell = assetManager.Load<AnimationSet>(@"Weapons\Barbell");
            weaponStick = assetManager.Load<AnimationSet>(@"Weapons\Stick");
            weaponGolfClub = assetManager.Load<AnimationSet>(@"Weapons\GolfClub");
            weaponFootball = assetManager.Load<AnimationSet>(@"Weapons\Football");
            weaponCrowbar = assetManager.Load<AnimationSet>(@"Weapons\Crowbar");
            weaponDodgeball = assetManager.Load<AnimationSet>(@"Weapons\Dodgeball");
            weaponSteelChair = assetManager.Load<AnimationSet>(@"Weapons\SteelChair");
            weaponBasketball = assetManager.Load<AnimationSet>(@"Weapons\Basketball");
            weaponSnowball = assetManager.Load<AnimationSet>(@"Weapons\Snowball");
            weaponHat = assetManager.Load<AnimationSet>(@"Weapons\Hat");
            weaponMilk = assetManager.Load<AnimationSet>(@"Weapons\Milk");
            weaponYarn = assetManager.Load<AnimationSet>(@"Weapons\Yarn");
            weaponMouse = assetManager.Load<AnimationSet>(@"Weapons\Mouse");
            weaponCatSword = assetManager.Load<AnimationSet>(@"Weapons\CatSword");
            weaponDoubleBat = assetManager.Load<AnimationSet>(@"Weapons\DoubleBat");
            weaponGoldTrashCan = assetManager.Load<AnimationSet>(@"Weapons\GoldTrashCan");
            weaponMorningStar = assetManager.Load<AnimationSet>(@"Weapons\MorningStar");
            // weaponCompactDisc loads the file named CD, one of several places where the field
            // name differs from the asset name.
            weaponCompactDisc = assetManager.Load<AnimationSet>(@"Weapons\CD");

            cherub = assetManager.Load<AnimationSet>(@"Actors\Cherub");
            hadouglen = assetManager.Load<AnimationSet>(@"Actors\Hadouglen");

            nitrogen = assetManager.Load<AnimationSet>(@"Actors\Nitrogen");
            nitrogenVictim = assetManager.Load<AnimationSet>(@"Actors\NitrogenVictim");
            xenoAcid = assetManager.Load<AnimationSet>(@"Actors\XenoAcid");
            xenoAcidPuddle = assetManager.Load<AnimationSet>(@"Actors\XenoAcidPuddle");
            propane = assetManager.Load<AnimationSet>(@"Actors\Propane");
            poop = assetManager.Load<AnimationSet>(@"Actors\Poop");
            poopPile = assetManager.Load<AnimationSet>(@"Actors\PoopPile");

            koken = assetManager.Load<AnimationSet>(@"Projectiles\Koken");
            soda = assetManager.Load<AnimationSet>(@"Actors\Soda");
            // coin loads Actors\Money, and bill below loads Actors\Bill.
            coin = assetManager.Load<AnimationSet>(@"Actors\Money");
            bill = assetManager.Load<AnimationSet>(@"Actors\Bill");
            gasGrenade = assetManager.Load<AnimationSet>(@"Projectiles\GasGrenade");
            catBall = assetManager.Load<AnimationSet>(@"Projectiles\CatBall");
            catProjectile = assetManager.Load<AnimationSet>(@"Projectiles\CatProjectile");
            tweeky = assetManager.Load<AnimationSet>(@"Projectiles\Tweeky");
            gasCloud = assetManager.Load<AnimationSet>(@"Projectiles\GasCloud");

            mcMan = assetManager.Load<AnimationSet>(@"Projectiles\McMan");
            mcManBolt = assetManager.Load<AnimationSet>(@"Projectiles\McManBolt");

            roboAttack = assetManager.Load<AnimationSet>(@"Projectiles\RoboAttack");
            roboGrenade = assetManager.Load<AnimationSet>(@"Projectiles\RoboGrenade");

            skullFountain = assetManager.Load<AnimationSet>(@"Projectiles\SkullFountain");

            satMagicSequenceA = assetManager.Load<AnimationSet>(@"Projectiles\SatMagicSequenceA");
            satMagicSequenceB = assetManager.Load<AnimationSet>(@"Projectiles\SatMagicSequenceB");
            vortexRune = assetManager.Load<AnimationSet>(@"Projectiles\VortexRune");
            dodgeBallSpike = assetManager.Load<AnimationSet>(@"Projectiles\DodgeBallSpike");

            rocketCut = assetManager.Load<AnimationSet>(@"Projectiles\RocketCut");
            nexusPortal = assetManager.Load<AnimationSet>(@"Projectiles\NexusPortal");
            wrath = assetManager.Load<AnimationSet>(@"Projectiles\Wrath");

            // The names cross over: laserBulletFromTurret loads LaserBulletFire, and
            // laserBulletFromCloneGun loads the plain LaserBullet asset.
            laserBulletFromTurret = assetManager.Load<AnimationSet>(@"Projectiles\LaserBulletFire");
            laserBulletFromCloneGun = assetManager.Load<AnimationSet>(@"Projectiles\LaserBullet");
            shockWave = assetManager.Load<AnimationSet>(@"Projectiles\Shockwave");
            finalFormExplosion = assetManager.Load<AnimationSet>(@"Projectiles\FinalFormExplosion");

            // ultimateFury loads Projectiles\Fury.
            ultimateFury = assetManager.Load<AnimationSet>(@"Projectiles\Fury");

            slab = assetManager.Load<AnimationSet>(@"Projectiles\Slab");
            geiger = assetManager.Load<AnimationSet>(@"Projectiles\Geiger");

            fireBlast = assetManager.Load<AnimationSet>(@"Projectiles\FireBlast");

            glitchOrbUpper = assetManager.Load<AnimationSet>(@"Projectiles\GlitchOrbUpper");
            glitchOrbStraight = assetManager.Load<AnimationSet>(@"Projectiles\GlitchOrbStraight");

            rocketBoom = assetManager.Load<AnimationSet>(@"Projectiles\RocketBoom");
            geyser = assetManager.Load<AnimationSet>(@"Projectiles\Geyser");
            fart = assetManager.Load<AnimationSet>(@"Projectiles\Fart");

            demonSphere = assetManager.Load<AnimationSet>(@"Projectiles\DemonSphere");

            catLobProjectile = assetManager.Load<AnimationSet>(@"Projectiles\CatLob");

            gangUpProjectileIvan = assetManager.Load<AnimationSet>(@"Projectiles\GangUpIvan");
            gangUpProjectileTex = assetManager.Load<AnimationSet>(@"Projectiles\GangUpTex");
            // gangUpProjectileRocco loads GangUpRocco, alongside the Ivan, Tex and Otis variants.
            gangUpProjectileRocco = assetManager.Load<AnimationSet>(@"Projectiles\GangUpRocco");
            gangUpProjectileOtis = assetManager.Load<AnimationSet>(@"Projectiles\GangUpOtis");

            thunderClap = assetManager.Load<AnimationSet>(@"Projectiles\ThunderClap");
            shred = assetManager.Load<AnimationSet>(@"Projectiles\Shred");
            darkRainbow = assetManager.Load<AnimationSet>(@"Projectiles\DarkRainbow");
            elephantStomp = assetManager.Load<AnimationSet>(@"Projectiles\ElephantStomp");
            elephantTusk = assetManager.Load<AnimationSet>(@"Projectiles\ElephantTusk");
            burp = assetManager.Load<AnimationSet>(@"Projectiles\Burp");

            // effects is loaded from the root with no folder prefix, unlike every other path in
            // this method.
            effects = assetManager.Load<AnimationSet>(@"effects");

            blueCar = assetManager.Load<AnimationSet>(@"Vehicles\BlueCar");
            foodTruck = assetManager.Load<AnimationSet>(@"Vehicles\FoodTruck");
            deliveryTruck = assetManager.Load<AnimationSet>(@"Vehicles\DeliveryTruck");
            semiTruck = assetManager.Load<AnimationSet>(@"Vehicles\SemiTruck");
            militaryTruck = assetManager.Load<AnimationSet>(@"Vehicles\MilitaryTruck");
            bronco = assetManager.Load<AnimationSet>(@"Vehicles\Bronco");
            junk = assetManager.Load<AnimationSet>(@"Vehicles\Junk");
            minibus = assetManager.Load<AnimationSet>(@"Vehicles\MiniBus");
            stationWagon = assetManager.Load<AnimationSet>(@"Vehicles\StationWagon");
            midSize = assetManager.Load<AnimationSet>(@"Vehicles\MidSize");
            fancy = assetManager.Load<AnimationSet>(@"Vehicles\Fancy");
            futureCar = assetManager.Load<AnimationSet>(@"Vehicles\FutureCar");

            // A new list is created on each call, so calling the method again replaces the user
            // props instead of appending duplicates. The list order is the order of the three Add
            // calls below.
            userProps = new List<AnimationSet>();
            userProps.Add(assetManager.Load<AnimationSet>(@"User Props\Bronco Green"));
            userProps.Add(assetManager.Load<AnimationSet>(@"User Props\Dumpster"));
            userProps.Add(assetManager.Load<AnimationSet>(@"User Props\Porta Potty"));
        }

        //This gets the sound of a given cue within the seletion provided within the cue. If no valid sound is found, null is returned.
        public SafeSoundEffect GetSound(Cue cue, int index = 0)
        {
            // Handles the two no-cue results of GetCue before anything is indexed. A null cue
            // returns null instead of throwing, and the missingCue sentinel returns null without
            // touching its sounds.
            if (cue == null || ReferenceEquals(missingCue, cue))
            {
                return null;
            }
            // index defaults to 0 and is not checked against the cue's sound count here. Callers
            // asking for other entries must keep it in range; LocalGetSoundForMusicCue checks
            // SoundCount before using 0.
            string filepath = cue.sounds[index].path;
            // A null path also ends the lookup early, before soundBank is queried with a null key.
            if (filepath == null)
            {
                //this cue has no sounds.
                return null;
            }

            // Receives the bank entry from TryGetValue below.
            SafeSoundEffect loadedSound;

            // soundBank is keyed by the sound's file path, not by the cue name. For example, if
            // cue.sounds[0].path is a path that soundBank holds, that effect is returned. Two cues
            // that name the same path share one SafeSoundEffect.
            if (soundBank.TryGetValue(filepath, out loadedSound))
            {
                return loadedSound;
            }
            // A path missing from soundBank gives null, the same result as a missing cue or a null
            // path. Callers cannot tell the three cases apart from the return value.
            return null;
        }

        /// <summary>
        /// Always asks for the first sound of the cue. It returns null for a null cue, the
        /// missingCue sentinel, or a cue whose SoundCount is 0. The SoundCount check guards index 0
        /// before GetSound reads cue.sounds[0].
        /// </summary>
        public SafeSoundEffect LocalGetSoundForMusicCue(Cue cue)
        {
            SafeSoundEffect soundEffect = null;
            // The null and missingCue checks repeat what GetSound does; the extra step here is the
            // SoundCount > 0 test. The cue != null test comes before cue.SoundCount, so a null cue
            // cannot reach the property.
            if (!ReferenceEquals(cue, missingCue) && cue != null && cue.SoundCount > 0)
            {
                // Any other result, including null for a path not in soundBank, comes straight
                // from GetSound.
                soundEffect = GetSound(cue, 0);
            }
            return soundEffect;
        }

        /// <summary>
        /// Static, so it uses no Definitions instance state and can be called before one exists. It
        /// returns the result of ReadAudioPackage.ReadHeader, so only the package header is read
        /// here.
        /// </summary>
        static OggVorbis.ReadAudioPackage.Result LoadSoundEffects()
        {
            // The package path is built from AppDomain.CurrentDomain.BaseDirectory, the
            // application's base folder, rather than the current working directory. Changing the
            // working directory does not change which audio.ixnolix file is read.
            string packagePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "audio.ixnolix");
            return ReadAudioPackage.ReadHeader(packagePath);
        }

        /// <summary>
        /// Resolves a cue name in three ways: null for a null, empty or whitespace-only name, the
        /// stored Cue for a name found in cues, and the missingCue sentinel for any other name. For
        /// example, "   " gives null, while a non-blank name not in cues gives missingCue. Both
        /// make GetSound return null, so the result can go straight to it.
        /// </summary>
        public Cue GetCue(string name, object debugContext)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return null;
            }
            Cue cue;
            // An exact lookup in the cues dictionary; no trimming or other change is made to name
            // before the lookup.
            if (cues.TryGetValue(name, out cue))
            {
                return cue;
            }
            // Returns the shared missingCue instance rather than null. GetSound and
            // LocalGetSoundForMusicCue recognize it with ReferenceEquals, so it has to be this
            // same object.
            return this.missingCue;
        }
    }
}
