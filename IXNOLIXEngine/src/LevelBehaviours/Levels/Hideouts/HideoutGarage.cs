/*
 * Runs the garage hideout: it replays the adopted cats, litter, cat toys, poster and robot from
 * story progress, and it limits which weapons can be stored or spawned here. BeginLevel reads
 * story progress, spawns the cats through CatStore and then picks one outcome from the cat count:
 * a plain toy, a dirty or filthy litter box, or a cat sword that the cats guard. SpawnThing and
 * the stored-weapon hooks keep a second DoubleBat or cat sword from appearing. BeforeUpdate sends
 * guarding cats back to idle once a player holds the sword.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.HideoutSwag;
using IXNOLIX.Engine.Actors.NPCs.Animals;
using IXNOLIX.Engine.Actors.Weapons;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Levels;
using IXNOLIX.Engine.LevelBehaviours;
using IXNOLIX.Engine.LevelBehaviours.Levels.Shops;
using IXNOLIX.Engine.Navigation;
using IXNOLIX.Engine.Story;

namespace IXNOLIX.Engine.LevelBehaviours.Levels.Hideouts
{
    internal class HideoutGarage : HideoutBehaviour, IAmActOneContent
    {
        /// <summary>
        /// Percent chance that one cat is handed the chosen toy when the cats are not guarding a
        /// sword.
        /// </summary>
        private const int CatToyPercentChance = 20;
        /// <summary>
        /// Chance that the five-cat case picks a fresh cat sword, used only when no cat sword
        /// already exists.
        /// </summary>
        private const int CatSwordPercentChance = 100;

        /// <summary>
        /// Set only by AboutToLoadStoredWeapon and read by CatSwordAlreadyExists; nothing in this
        /// class sets it back to false.
        /// </summary>
        private bool swordWasStoredHere;

        public override MapDistrict District { get { return MapDistrict.SticksvilleCentral; } }

        /// <summary>
        /// The DoubleBat placement is skipped by returning null instead of calling base when a
        /// DoubleBat is already an actor, is held by a player, or is stored for the current level,
        /// so only one exists; every other Thing goes to base.
        /// </summary>
        public override Actor SpawnThing(Thing thing, UpdateContext updateContext)
        {
            if (thing.Behaviour == Symbols.DoubleBat)
            {
                foreach (var actor in updateContext.GameState.actors)
                    if (actor is Actors.DoubleBat)
                        return null;
                foreach (var player in updateContext.players)
                    if (player.HeldActor is Actors.DoubleBat)
                        return null;
                List<StoredWeapon> storedWeapons;
                if (updateContext.GameState.storyProgress.storedWeapons.TryGetValue(updateContext.GameState.currentLevel, out storedWeapons))
                    foreach (var item in storedWeapons)
                        if (item.type == WeaponType.DoubleBat)
                            return null;
            }
            return base.SpawnThing(thing, updateContext);
        }

        /// <summary>
        /// Vetoes loading a stored cat sword while a player already holds one; when the load goes
        /// ahead, it records that the sword came from storage so BeginLevel will not place another.
        /// </summary>
        public override bool AboutToLoadStoredWeapon(UpdateContext updateContext, WeaponType weaponType)
        {
            if (weaponType == WeaponType.CatSword)
            {
                foreach (var player in updateContext.players)
                    if (player.HeldActor is CatSword)
                        return false;
                swordWasStoredHere = true;
            }
            return true;
        }

        public override bool AboutToSaveStoredWeapon(UpdateContext updateContext, WeaponType weaponType)
        {
            // Disallow storing yarn or mice here because the cats will break.

            if (weaponType == WeaponType.Yarn || weaponType == WeaponType.Mouse)
                return false;

            if (weaponType == WeaponType.CatSword && AlreadyStoringCatSword(updateContext))
                return false;

            return true;
        }

        /// <summary>
        /// Searches the stored-weapon lists of every level, not just this one, so the game never
        /// stores more than one cat sword in total.
        /// </summary>
        private static bool AlreadyStoringCatSword(UpdateContext updateContext)
        {
            foreach (var list in updateContext.GameState.storyProgress.storedWeapons.Values)
            {
                foreach (var item in list)
                {
                    if (item.type == WeaponType.CatSword)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True if a cat sword was loaded from storage here, is stored in any level, or is held by
        /// any player; BeginLevel uses it to avoid creating a second sword.
        /// </summary>
        private bool CatSwordAlreadyExists(UpdateContext updateContext)
        {
            if (swordWasStoredHere)
                return true;
            if (AlreadyStoringCatSword(updateContext))
                return true;
            foreach (var player in updateContext.players)
                if (player.HeldActor is CatSword)
                    return true;
            return false;
        }

        public override void BeginLevel(UpdateContext updateContext, Level previousLevel, string targetSpawn)
        {
            // Base setup runs first so the level's actors, including the poster, litter and cat
            // sword placement, exist before they are looked up below.
            base.BeginLevel(updateContext, previousLevel, targetSpawn);

            bool posterUnlocked = updateContext.GameState.storyProgress.posterUnlocked;

            AdoptedCats adoptedCats = updateContext.GameState.storyProgress.adoptedCats;

            RoboParts roboParts = updateContext.GameState.storyProgress.roboParts;

            // The entrance lines play only on the first visit, and the flag is set even when no
            // living player is found to speak them.
            if (!updateContext.GameState.storyProgress.arrivedAtHideoutGarage)
            {
                Actors.Character character = GetRandomAlivePlayer(updateContext);

                if (character != null)
                    CueLines(updateContext, character, new TagSet(Symbols.HideoutGarage, Symbols.Entrance));

                updateContext.GameState.storyProgress.arrivedAtHideoutGarage = true;
            }

            if (posterUnlocked)
            {
                var poster = GetActor<Poster>(updateContext);
                if (poster != null)
                {
                    poster.visible = true;
                    poster.active = true;
                }
            }

            // Each adopted cat is one bit in the AdoptedCats flags, so the cat count is the number
            // of set bits; for example, three set bits give 3.
            var catCount = ((int)adoptedCats).CountBitsSet();

            var litter = GetActor<Litter>(updateContext);

            // The cats must be spawned before the loops below, which find them by scanning
            // GameState.actors.
            CatStore.SpawnCats(updateContext, adoptedCats, true);

            // Yarn is the default, so a count of 0 or any count the switch doesn't list keeps
            // yarn.
            var catToyType = WeaponType.Yarn;

            switch (catCount)
            {
                case 1:
                case 2:
                    catToyType = WeaponType.Yarn;
                    break;
                case 3:
                case 4:
                    litter.SetAnimationSingleTag(Symbols.LitterDirty, updateContext);
                    // With three or four cats, the toy is a coin flip between a mouse and yarn.
                    catToyType = updateContext.random.NextBoolean() ? WeaponType.Mouse : WeaponType.Yarn;
                    break;
                case 5:
                    litter.SetAnimationSingleTag(Symbols.LitterFilthy, updateContext);
                    // With five cats, a sword is only a candidate when none exists yet; otherwise
                    // the toy falls back to a mouse or yarn coin flip.
                    var catSwordAlreadyExists = CatSwordAlreadyExists(updateContext);
                    catToyType = !catSwordAlreadyExists && updateContext.random.NextBoolean(CatSwordPercentChance) ? WeaponType.CatSword : (updateContext.random.NextBoolean() ? WeaponType.Mouse : WeaponType.Yarn);
                    if (catSwordAlreadyExists || catToyType != WeaponType.CatSword)
                        // Destroy our old sword placement unless the cats are guarding a fresh sword here.
                        updateContext.Destroy(GetStoryCatSword(updateContext));
                    break;
            }
            // With no cats, the litter box is removed.
            if (catCount == 0)
                updateContext.Destroy(litter);
            if (catCount < 5)
                // This cat sword placement isn't a "story" sword, so get rid of it. The sword may have been dropped or purchased in this level.
                updateContext.Destroy(GetStoryCatSword(updateContext));

            // With a fresh sword, every cat is moved to its own named position in the level and
            // put into ExcalipurrState to guard it, instead of getting a toy.
            if (catToyType == WeaponType.CatSword)
            {
                foreach (var actor in updateContext.GameState.actors)
                {
                    var cat = actor as Cat;

                    if (cat != null)
                    {
                        if (cat is Bigby)
                            cat.position = updateContext.GameState.currentLevel.positions[Symbols.Bigby][0].position;
                        else if (cat is Caramel)
                            cat.position = updateContext.GameState.currentLevel.positions[Symbols.Caramel][0].position;
                        else if (cat is Skye)
                            cat.position = updateContext.GameState.currentLevel.positions[Symbols.Skye][0].position;
                        else if (cat is Fizzy)
                            cat.position = updateContext.GameState.currentLevel.positions[Symbols.Fizzy][0].position;
                        else if (cat is Steve)
                            cat.position = updateContext.GameState.currentLevel.positions[Symbols.Steve][0].position;

                        // The position was written directly, so the cat is told it was moved from
                        // outside before its state changes.
                        cat.PositionWasSetExternally(updateContext: updateContext);
                        cat.SetState<Cat.ExcalipurrState>(updateContext);
                    }
                }
            }
            else if (catCount > 0 && updateContext.random.NextBoolean(CatToyPercentChance))
            {
                int i = 0;
                int o = updateContext.random.Next() % catCount + 1;
                foreach (var actor in updateContext.GameState.actors)
                {
                    var cat = actor as Cat;

                    if (cat != null)
                    {
                        i++;
                        if (i == o)
                        {
                            // The toy is spawned at the cat's position, and the hold is then set
                            // from both sides: the cat acquires it and the toy becomes held by the
                            // cat.
                            var toy = Weapon.Create(updateContext, catToyType, cat.position);
                            updateContext.Spawn(toy);
                            cat.AcquireHoldOn(updateContext, toy);
                            toy.BecomeHeld(cat, updateContext);
                        }
                    }
                }
            }

            // The robot stays hidden until at least one robot part is collected; then it shows
            // with the saved parts and restarts in IdleState.
            if (roboParts != RoboParts.None)
            {
                foreach (var actor in updateContext.GameState.actors)
                {
                    var robo = actor as Robo;

                    if (robo != null)
                    {
                        robo.visible = true;
                        robo.active = true;
                        robo.parts = roboParts;
                        robo.SetState<Robo.IdleState>(updateContext);
                    }
                }
            }

            LevelBehaviour.BeginLevelSpawnCleanup(updateContext);
        }

        /// <summary>
        /// Takes the first CatSword in the actor list that nobody holds, which is the sword placed
        /// in the level; it returns null when there is none.
        /// </summary>
        private static CatSword GetStoryCatSword(IReadOnlyContext updateContext)
        {
            foreach (var actor in updateContext.GameState.actors)
            {
                var sword = actor as CatSword;
                if (sword != null && !sword.IsHeld)
                    return sword;
            }
            return null;
        }

        public override void BeforeUpdate(UpdateContext updateContext)
        {
            base.BeforeUpdate(updateContext);

            // We perform this cleanup here because it doesn't matter if we see one or two frames of crazy excalipurring cats; it won't have any affect on the story or save.
            foreach (var player in updateContext.players)
                if (player.HeldActor is CatSword)
                    foreach (var actor in updateContext.GameState.actors)
                    {
                        var cat = actor as Cat;
                        if (cat != null)
                        {
                            if (cat.CurrentState is Cat.ExcalipurrState)
                                cat.SetState<Actors.Ambulator.IdleState>(updateContext);
                        }
                    }
        }
    }
}
