/*
 * Builds actors and characters for a level from one or more animation sets. Most builders pick one
 * set at random, create the instance, give it a random facing and the given position, then set its
 * state, team, name and controller as the kind requires. Bosses and combat characters share
 * BuildCombatController, which also sets stamina and energy and works out which moves the AI may
 * use. Names come from tag lookups on the update context, either the canonical name for a
 * behaviour or a random one chosen by gender and behaviour.
 */
using System;
using IXNOLIX.Engine.Actors.Bosses;
using IXNOLIX.Engine.Actors.Cops;
using IXNOLIX.Engine.Actors.NPCs;
using IXNOLIX.Engine.Controllers;

namespace IXNOLIX.Engine.Actors
{
    public static class CharacterFactory
    {
        /// <summary>
        /// Generic builder for any Actor. The type must have a constructor taking a single
        /// AnimationSet, since it is created through reflection. Only facing and position are set
        /// here; no state, team or controller.
        /// </summary>
        public static T Actor<T>(UpdateContext updateContext, Pixel3D.Position position,
            params Pixel3D.Animations.AnimationSet[] animationSets) where T : Actor
        {
            var animationSet = animationSets[updateContext.random.Next(0, animationSets.Length)];
            T actor = (T)Activator.CreateInstance(typeof(T), new object[] { animationSet });
            actor.facingLeft = updateContext.random.NextBoolean();
            actor.position = position;
            return actor;
        }

        public static T Kingpin<T>(UpdateContext updateContext, Pixel3D.Position position,
            params Pixel3D.Animations.AnimationSet[] animationSets) where T : Kingpin
        {
            // Kingpins always use the first set, so any further sets passed in are ignored and no
            // random draw is made for the set.
            var animationSet = animationSets[0];
            T character = (T)Activator.CreateInstance(typeof(T), new object[] { animationSet });
            character.facingLeft = updateContext.random.NextBoolean();
            character.position = position;
            character.SetState<Ambulator.IdleState>(updateContext, false);

            // Kingpins follow along on the players' side rather than fighting.
            character.controller = new TagAlongController();
            character.team = Team.TagAlong;

            // Only the three named kingpin types get a name here; any other Kingpin subtype keeps
            // whatever Name its constructor gave it.
            if (character is OldIvan)
            {
                character.Name = updateContext.GetSingleStringUppercase(new Pixel3D.TagSet(Symbols.OldIvan, Symbols.Name));

            }
            else if (character is OldTex)
            {
                character.Name = updateContext.GetSingleStringUppercase(new Pixel3D.TagSet(Symbols.OldTex, Symbols.Name));

            }
            else if (character is OldRocko)
            {
                character.Name = updateContext.GetSingleStringUppercase(new Pixel3D.TagSet(Symbols.OldRocko, Symbols.Name));

            }
            return character;
        }
        public static T Boss<T>(UpdateContext updateContext, Pixel3D.Position position, Team team = Team.Evil,
            params Pixel3D.Animations.AnimationSet[] animationSets) where T : Character
        {
            var animationSet = animationSets[updateContext.random.Next(0, animationSets.Length)];
            T character = (T)Activator.CreateInstance(typeof(T), new object[] { animationSet });
            character.facingLeft = updateContext.random.NextBoolean();
            character.position = position;
            character.SetState<Ambulator.IdleState>(updateContext, false);
            // BuildCombatController already stores the controller on the character, so this
            // assignment sets the same object again.
            character.controller = BuildCombatController(updateContext, character);
            character.team = team;

            character.isABoss = true;

            // Entrance replaces the idle state set above, so the boss starts by playing its
            // entrance.
            character.SetState<Character.EntranceState>(updateContext, false);
            character.Name = updateContext.GetSingleStringUppercase(new Pixel3D.TagSet(character.animationSet.behaviour, Symbols.Name));
            RPG.SetEnemyStaminaAndEnergy(updateContext, character);

            character.asABossIHaveNotDamagedAnyPlayers = true;

            var protoBoss = character as Proto;
            if (protoBoss != null)
            {
                // Only a Proto boss registers the start of its fight with the game state; other
                // bosses skip this.
                updateContext.GameState.RegisterStartProtoBossFight();
            }

            // The music switches to the boss's theme, chosen from the boss and the same set it was
            // built from.
            updateContext.GameState.SetMusicToCharacterTheme(updateContext, character, animationSet);

            return character;
        }


        public static T Character<T>(UpdateContext updateContext, Pixel3D.Position position,
            NamingType namingType, ControllerType controllerType, Team team,
            params Pixel3D.Animations.AnimationSet[] animationSets)
            where T : Character
        {

            var animationSet = animationSets[updateContext.random.Next(0, animationSets.Length)];
            // Unlike the other builders, this one goes through CreateCharacterCache instead of
            // reflection. The cast through object lets the cached result be converted to T, and it
            // throws if the created character is not a T.
            T character = (T)(object)CreateCharacterCache.CreateCharacter(animationSet);
            character.facingLeft = updateContext.random.NextBoolean();
            character.position = position;
            character.team = team;


            // Unknown enum values throw rather than leaving the name silently unset.
            switch (namingType)
            {
                case NamingType.None: // skips this
                    break;
                case NamingType.Random:
                    character.Name = AssignName(updateContext, character);
                    break;
                case NamingType.Canonical:
                    character.Name = updateContext.GetSingleStringUppercase(new Pixel3D.TagSet(character.animationSet.behaviour, Symbols.Name));
                    break;
                default:
                    throw new ArgumentOutOfRangeException("namingType", namingType, null);
            }

            // Stamina and energy are set here, and the Combat branch below sets them once more
            // inside BuildCombatController.
            character.SetState<Ambulator.IdleState>(updateContext, false);
            RPG.SetEnemyStaminaAndEnergy(updateContext, character);

            switch (controllerType)
            {
                // None leaves whatever controller the constructor set.
                case ControllerType.None:
                    break;
                case ControllerType.Docile:
                    character.controller = new DocileController(character);
                    break;
                case ControllerType.Civilian:
                    character.controller = new CivilianController();
                    break;
                case ControllerType.Combat:
                    character.controller = BuildCombatController(updateContext, character);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("controllerType", controllerType, null);
            }
            return character;
        }

        /// <summary>
        /// Creates the combat controller, attaches it to owner itself and sets stamina and energy,
        /// then decides which moves the AI may use.
        /// </summary>
        public static CombatController BuildCombatController(UpdateContext updateContext, Character owner)
        {
            var combatController = new CombatController(updateContext, owner);
            owner.controller = combatController;
            RPG.SetEnemyStaminaAndEnergy(updateContext, owner);

            var behaviour = owner.Type;
            if (behaviour.IsHero())
            {
                // A hero AI gets the union of the move unlocks from every player whose unlock
                // collection has that hero, so it can use any move at least one player has
                // unlocked. For example, flags 0b0101 and 0b0011 give 0b0111. With no such player
                // the flags stay 0.
                combatController.UnlockFlags = 0;
                foreach (Character character in updateContext.GameState.GetAllPlayers(true))
                {
                    var playerController = (PlayerController)character.controller;
                    var hero = playerController.unlockCollection.GetHeroIfUnlockedAndHasData(behaviour);
                    if (hero != null)
                    {
                        combatController.UnlockFlags |= hero.moveUnlockFlags;
                    }
                }
            }
            else
            {
                // Non-hero characters get all bits set, so every move counts as unlocked.
                combatController.UnlockFlags = uint.MaxValue;
            }
            return combatController;
        }

        public static T Citizen<T>(UpdateContext updateContext, Pixel3D.Position position, params Pixel3D.Animations.AnimationSet[] animationSets) where T : Citizen
        {
            var animationSet = animationSets[updateContext.random.Next(0, animationSets.Length)];

            // Citizens are built from a Levels.Thing that carries the chosen set, the position and
            // a random facing. The type needs a constructor taking the thing and the update
            // context.
            var thing = new Levels.Thing(animationSet, position, updateContext.random.NextBoolean());

            T character = (T)Activator.CreateInstance(typeof(T), new object[] { thing, updateContext });
            // AssignName already stores the name on the character; this assignment just writes the
            // returned value back.
            character.Name = AssignName<T>(updateContext, character);
            return character;
        }
        public static Proto ProtoInStoryMode(UpdateContext updateContext, Pixel3D.Position position)
        {
            // Story-mode Proto is built directly from the fixed proto definition with no random
            // pick. It follows along on the players' side and is named from the Proto tag alone.
            var character = new Proto(updateContext.Definitions.proto);
            character.facingLeft = updateContext.random.NextBoolean();
            character.position = position;
            character.SetState<Ambulator.IdleState>(updateContext, false);
            character.controller = new TagAlongController();
            character.team = Team.TagAlong;

            character.Name = updateContext.GetSingleStringUppercase(Symbols.Proto);
            return character;
        }

        public static string AssignName<T>(UpdateContext updateContext, T speaker) where T : MortalHost, IHaveAName
        {
            // Every Cop draws from the shared cop name pool whatever its animation set; other
            // speakers use their set's behaviour tag.
            var behaviour = speaker is Cop ? Symbols.Cop : speaker.animationSet.behaviour;
            // The random name is looked up from a tag set made of the name tag, Female or Male
            // depending on whether the speaker implements IAmFemale, and the behaviour.
            speaker.Name = updateContext.GetRandomStringUppercase(new Pixel3D.TagSet(Symbols.Name, speaker is IAmFemale ? Symbols.Female : Symbols.Male, behaviour));
            return speaker.Name;
        }
    }
}
