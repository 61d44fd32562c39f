/*
 * Draws a character card's stat block as a column of ten localized stat abbreviations beside a
 * matching column of metered values. Two public overloads gather the numbers, one from a live
 * player character and its PlayerController and one from an Unlock, and both feed the private
 * DrawStats. The first seven stats are meters capped by LevelCaps for the character type and
 * level, while stamina, energy and special power are meters against maximums supplied by the
 * caller.
 */
using System;
using Common;
using Microsoft.Xna.Framework;
using Pixel3D;
using Pixel3D.Animations;
using IXNOLIX.Engine.Unlocks;
using static IXNOLIX.Engine.RPG;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine.UI.Helpers
{
	public static class CardDrawer
	{
        /// <summary>
        /// Reads live values, so stamina, energy and special power reflect the player's current
        /// state at draw time.
        /// </summary>
        public static void DrawCardStats(CustomDrawContext drawContext, Position cardPosition, IXNOLIX.Engine.Actors.Character player, Position namePosition, Position valuePosition)
        {
            var language = drawContext.localSettings.language;
            // The player's controller must be a PlayerController; any other controller type makes
            // this cast throw InvalidCastException.
            var character = (Controllers.PlayerController)player.controller;
            // Level, the seven rated stats and the three maximums come from the controller, while
            // current stamina, energy and special power come from the player actor itself.
            DrawStats(drawContext, language, player.Type, character.Level, character.attack, character.weapon,
                character.throwing, character.agility, character.defense, character.strength, character.willPower,
                player.stamina, player.energy, character.specialPower,
                character.maxStamina, character.maxEnergy, character.maxSpecialPower,
                namePosition, valuePosition);
        }
        /// <summary>
        /// Draws the same block from an unlock's stats rather than from a live character.
        /// </summary>
        public static void DrawCardStats(CustomDrawContext drawContext, Position cardPosition, CharacterType characterType, Unlock unlock, Position namePosition, Position valuePosition)
		{
			var language = drawContext.localSettings.language;
            // A null unlock draws nothing at all, not even the labels.
            if (unlock == null) {
                return;
            }

            // Stamina is drawn against MaxStamina, while the energy and special meters receive
            // MaxEnergy and MaxSpecial as both their current and maximum values.
            DrawStats(drawContext, language, characterType, unlock.Level, unlock.Attack, unlock.Weapon, unlock.Throwing, unlock.Agility, unlock.Defense, unlock.Strength,
                unlock.Willpower, unlock.Stamina, unlock.MaxEnergy, unlock.MaxSpecial, unlock.MaxStamina, unlock.MaxEnergy, unlock.MaxSpecial, namePosition, valuePosition);
		}

        /// <summary>
        /// Rows are spaced by lineSpacing (12 by default). Labels step by subtracting from
        /// namePosition.Y and go through ToDisplay, while values step by adding to valuePosition.Y
        /// and go to DrawMeteredStat as positions. For the defense row (index 4) with default
        /// spacing, the label sits at namePosition.Y - 48 and the meter at valuePosition.Y + 48.
        /// Label and value row order must match, or a label sits beside the wrong meter. Rated
        /// labels use Jasmine and the three resource labels ColumbiaBlue.
        /// </summary>
        static void DrawStats(CustomDrawContext drawContext, Common.Language language, CharacterType characterType, byte level,
            byte attack, byte weapon, byte throwing, byte agility, byte defense, byte strength,
            byte willPower, short stamina, short energy, short specialPower, 
            short maxPower, short maxEnergy, short maxSpecialPower,
            Position namePosition, Position valuePosition, int lineSpacing = 12)
        {
            // attack
            drawContext.DrawString(
                drawContext.defaultFont,
                drawContext.definitions.GetSingleString(Symbols.AttackAbbr, language),
                namePosition.ToDisplay,
                NESColors.Jasmine);

            // weapon
            drawContext.DrawString(
                drawContext.defaultFont,
                drawContext.definitions.GetSingleString(Symbols.WeaponAbbr, language),
                new Position(namePosition.X, namePosition.Y - lineSpacing, 0).ToDisplay,
                NESColors.Jasmine);

            // throwing
            drawContext.DrawString(
                drawContext.defaultFont,
                drawContext.definitions.GetSingleString(Symbols.ThrowingAbbr, language),
                new Position(namePosition.X, namePosition.Y - 2 * lineSpacing, 0).ToDisplay,
                NESColors.Jasmine);

            // agility
            drawContext.DrawString(
                drawContext.defaultFont,
                drawContext.definitions.GetSingleString(Symbols.AgilityAbbr, language),
                new Position(namePosition.X, namePosition.Y - 3 * lineSpacing, 0).ToDisplay,
                NESColors.Jasmine);

            // defense
            drawContext.DrawString(
                drawContext.defaultFont,
                drawContext.definitions.GetSingleString(Symbols.DefenseAbbr, language),
                new Position(namePosition.X, namePosition.Y - 4 * lineSpacing, 0).ToDisplay,
                NESColors.Jasmine);

            // strength
            drawContext.DrawString(
                drawContext.defaultFont,
                drawContext.definitions.GetSingleString(Symbols.StrengthAbbr, language),
                new Position(namePosition.X, namePosition.Y - 5 * lineSpacing, 0).ToDisplay,
                NESColors.Jasmine);

            // willpower
            drawContext.DrawString(
                drawContext.defaultFont,
                drawContext.definitions.GetSingleString(Symbols.WillpowerAbbr, language),
                new Position(namePosition.X, namePosition.Y - 6 * lineSpacing, 0).ToDisplay,
                NESColors.Jasmine);

            // stamina
            drawContext.DrawString(
                drawContext.defaultFont,
                drawContext.definitions.GetSingleString(Symbols.StaminaAbbr, language),
                new Position(namePosition.X, namePosition.Y - 7 * lineSpacing, 0).ToDisplay,
                NESColors.ColumbiaBlue);

            // energy
            drawContext.DrawString(
                drawContext.defaultFont,
                drawContext.definitions.GetSingleString(Symbols.EnergyAbbr, language),
                new Position(namePosition.X, namePosition.Y - 8 * lineSpacing, 0).ToDisplay,
                NESColors.ColumbiaBlue);

            // spirit
            drawContext.DrawString(
                drawContext.defaultFont,
                drawContext.definitions.GetSingleString(Symbols.SpecialAbbr, language),
                new Position(namePosition.X, namePosition.Y - 9 * lineSpacing, 0).ToDisplay,
                NESColors.ColumbiaBlue);

            // attack
            var attackPosition = valuePosition;
            // Each rated stat is measured against a cap that LevelCaps picks from this character
            // type and level, so changing either one changes that meter's maximum.
            drawContext.DrawMeteredStat(attack, LevelCaps.Attack(characterType, level), attackPosition);

            // weapon
            var weaponPosition = new Position(valuePosition.X, valuePosition.Y + lineSpacing, 0);
            drawContext.DrawMeteredStat(weapon, LevelCaps.Weapon(characterType, level), weaponPosition);

            // throwing
            var throwingPosition = new Position(valuePosition.X, valuePosition.Y + 2 * lineSpacing, 0);
            drawContext.DrawMeteredStat(throwing, LevelCaps.Throwing(characterType, level), throwingPosition);

            // agility
            var agilityPosition = new Position(valuePosition.X, valuePosition.Y + 3 * lineSpacing, 0);
            drawContext.DrawMeteredStat(agility, LevelCaps.Agility(characterType, level), agilityPosition);

            // defense
            var defensePosition = new Position(valuePosition.X, valuePosition.Y + 4 * lineSpacing, 0);
            drawContext.DrawMeteredStat(defense, LevelCaps.Defense(characterType, level), defensePosition);

            // strength
            var strengthPosition = new Position(valuePosition.X, valuePosition.Y + 5 * lineSpacing, 0);
            drawContext.DrawMeteredStat(strength, LevelCaps.Strength(characterType, level), strengthPosition);

            // willpower
            var willpowerPosition = new Position(valuePosition.X, valuePosition.Y + 6 * lineSpacing, 0);
            drawContext.DrawMeteredStat(willPower, LevelCaps.Willpower(characterType, level), willpowerPosition);

            // stamina
            var staminaPosition = new Position(valuePosition.X, valuePosition.Y + 7 * lineSpacing, 0);
            // The parameter named maxPower is the stamina maximum; the last three meters use
            // caller-supplied maximums instead of LevelCaps.
            drawContext.DrawMeteredStat(stamina, maxPower, staminaPosition);

            // energy
            var energyPosition = new Position(valuePosition.X, valuePosition.Y + 8 * lineSpacing, 0);
            drawContext.DrawMeteredStat(energy, maxEnergy, energyPosition);

            // spirit power
            var specialPowerPosition = new Position(valuePosition.X, valuePosition.Y + 9 * lineSpacing, 0);
            drawContext.DrawMeteredStat(specialPower, maxSpecialPower, specialPowerPosition);
        }
	}
}
