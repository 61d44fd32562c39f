using Common;
using IXNOLIX.Engine;
using System.Collections.Generic;
using System.IO;

namespace IXNOLIX.Engine.AI
{
    // This is the thing a character has. Characters will, in the future,
    // receive an instance of Personality at runtime via a function (such as
    // GetPersonality as defined) - the function is given a Personality list
    // as addition to other information (such as what difficulty the game is
    // being played on). A character would memorize this personality under changing
    // circumstances, so that it's consistent (e.g., Hideki would consistently flip out,
    // or Saeko would consistently get meaner), until the next function call.
    public class PersonalityCollection
    {
        /// <summary>
        /// Holds no personalities, so GetPersonality on it always returns
        /// Personality.DefaultPersonality.
        /// </summary>
        private static PersonalityCollection _empty = new PersonalityCollection("Empty", null);
        public static PersonalityCollection Empty
        {
            get
            {
                return _empty;
            }
        }

        public readonly List<Personality> personalities = new List<Personality>();

        public readonly string name;

        /// <summary>
        /// Takes every value from source, including abstract entries and those carried over from a
        /// shared source. Abstract ones are kept but never chosen by GetPersonality. A null source
        /// gives an empty collection.
        /// </summary>
        public PersonalityCollection(string name, Dictionary<string, Personality> source)
        {
            this.name = name;
            if (source != null)
            {
                foreach (var e in source)
                {
                    personalities.Add(e.Value);
                }
            }
        }

        // used when stacking personalites between difficulties
        // Can pass in fromDefinitions = true here and should always be given a MoveTable
        public static Dictionary<string, Personality> Read(Dictionary<string, Personality> sharedSource,
            StreamReader stream, MoveTable moveTable, bool fromDefinitions,
            List<string> errors, ref bool foundError)
        {
            var lines = new List<string>();
            string line = null;

            while ((line = stream.ReadLine()) != null)
            {
                lines.Add(line);
            }

            var tokenizedLines = Tokenizer.Tokenize(lines.ToArray(), errors, ref foundError);
            // The owner name of the move table becomes the expected Traits name; without a table
            // it is null.
            return Read(sharedSource, tokenizedLines, moveTable != null ? moveTable.ownerName : null,
                moveTable, fromDefinitions, errors, ref foundError);
        }

        // used when reading baked personalities from header strings
        // Can pass in fromDefinitions = true here and should always be given a MoveTable
        public static Dictionary<string, Personality> Read(Dictionary<string, Personality> sharedSource,
            List<string[]> tokenizedLines, string expectedName, MoveTable moveTable, bool fromDefinitions,
            List<string> errors, ref bool foundError)
        {
            Dictionary<string, Personality> personalities;
            
            // The shared source is copied so that definitions added here never reach the caller's
            // dictionary. The result still holds the shared entries, and Copy and Import can name
            // them.
            if (sharedSource != null)
                personalities = new Dictionary<string, Personality>(sharedSource);
            else
                personalities = new Dictionary<string, Personality>();

            HashSet<string> validMoveNames = null;

            if (moveTable != null)
            {
                validMoveNames = new HashSet<string>();
                for (int i = 0; i < moveTable.count; i++)
                {
                    validMoveNames.Add(moveTable.internalName[i]);
                }
            }

            bool beginRead = false;
            for (int j = 0; j < tokenizedLines.Count; j++)
            {
                var tokens = tokenizedLines[j];
                string cmd;

                if (tokens.Length == 0)
                    continue;

                cmd = tokens[0];

                // A matching Traits line only checks the name; it changes nothing.
                if (cmd == "Traits")
                {
                    if (tokens.Length != 2)
                    {
                        errors.Add("ERROR: Specified Traits without a single name, expected \"Traits " + expectedName + "\", at line " + j + ".");
                        foundError = true;
                        continue;
                    }
                    if (tokens[1] != expectedName)
                    {
                        errors.Add("ERROR: Specified \"Traits " + tokens[1] + "\", expected \"Traits " + expectedName + "\", at line " + j + ".");
                        foundError = true;
                        continue;
                    }
                }
                else if (cmd == "BeginPersonality")
                {
                    if (tokens.Length != 2)
                    {
                        errors.Add("ERROR: BeginPersonality requires a single name, at line " + j + ".");
                        foundError = true;
                        // Marks a body that is skipped rather than parsed. The branch below drops
                        // its lines silently instead of reporting each one as an invalid command,
                        // until the next well-formed BeginPersonality.
                        beginRead = true;
                    }
                    else
                    {
                        beginRead = false;
                        // Read starts after the BeginPersonality line and leaves j on
                        // EndPersonality, which the loop's j++ then steps past.
                        ++j;
                        Personality newPersonality = new Personality(tokens[1], fromDefinitions);
                        newPersonality.Read(personalities, validMoveNames, tokenizedLines, ref j, errors, ref foundError);
                        // Dictionary.Add throws ArgumentException if the name already exists,
                        // including a name that came from the shared source.
                        personalities.Add(tokens[1], newPersonality);
                    }
                }
                else if (cmd == "Import")
                {
                    if (tokens.Length != 2 && tokens.Length != 3)
                    {
                        errors.Add("ERROR: Import requires one or two names, at line " + j + ".");
                        foundError = true;
                        continue;
                    }

                    Personality toImport;
                    if (personalities.TryGetValue(tokens[1], out toImport))
                    {
                        // With expectedName E and source S, the entry is named "E [S]", so
                        // importing the same source twice throws on Add. CopyFrom does not copy
                        // isAbstract, so importing an abstract personality yields one that can be
                        // chosen.
                        var importedName = expectedName + " [" + tokens[1] + "]";
                        Personality newPersonality = new Personality(importedName, fromDefinitions);
                        newPersonality.CopyFrom(toImport);
                        
                        if (tokens.Length == 3)
                        {
                            Personality moveWeightsImport;
                            // When the second name is unknown, nothing is added.
                            if (personalities.TryGetValue(tokens[2], out moveWeightsImport))
                            {
                                newPersonality.CopyMoveWeightsFrom(moveWeightsImport);
                                personalities.Add(importedName, newPersonality);
                            }
                            else
                            {
                                errors.Add("ERROR: Cannot Import move weights from unknown personality \"" + tokens[2] + "\", at line " + j + ".");
                                foundError = true;
                            }
                        }
                        else
                        {
                            personalities.Add(importedName, newPersonality);
                        }
                    }
                    else
                    {
                        errors.Add("ERROR: Cannot Import from unknown personality \"" + tokens[1] + "\", at line " + j + ".");
                        foundError = true;
                    }
                }
                else if (beginRead && foundError)
                {
                    // do nothing; we've got an error in the Personality parsing,
                    // so don't throw error for unknown command
                }
                else
                {
                    errors.Add("ERROR: Invalid command \"" + tokens[0] + "\" at line " + j + ".");
                    foundError = true;
                }
            }

            return personalities;
        }

        // This function takes the list and figures out which Personality is valid
        // for the current gamestate (i.e., which difficulty settings are we on?),
        // then randomly selects one of those with equal chance.
        public Personality GetPersonality(UpdateContext updateContext)
        {
            // Two passes over the list choose uniformly among the valid entries. For example, with
            // three valid entries and Next() returning 7, chosenIndex is 1, which selects the
            // second valid one.
            var difficulty = updateContext.GameState.Difficulty;
            int count = 0;

            foreach (var p in personalities)
            {
                if (p.ValidFor(difficulty))
                {
                    ++count;
                }
            }

            if (count == 0)
            {
                return Personality.DefaultPersonality;
            }

            int chosenIndex = updateContext.random.Next() % count;
            foreach (var p in personalities)
            {
                if (p.ValidFor(difficulty))
                {
                    if (chosenIndex == 0)
                        return p;
                    --chosenIndex;
                }
            }

            // should never happen
            return Personality.DefaultPersonality;
        }

        /// <summary>
        /// Matches the first entry with exactly this name, regardless of difficulty or isAbstract.
        /// Returns null, not the default personality, when nothing matches. updateContext is not
        /// used.
        /// </summary>
        public Personality GetNamedPersonality(UpdateContext updateContext, string name)
        {
            foreach (var p in personalities)
            {
                if (p.name == name)
                {
                    return p;
                }
            }

            return null;
        }
    }
}
