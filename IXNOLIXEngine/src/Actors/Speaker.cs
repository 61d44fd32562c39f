/*
 * Static helpers that turn text into Dialogue entries on the game's DialogueManager. The public
 * SayLine overloads work out the displayed name from the speaker or a prefix, then pass through a
 * private SayLine to AddStoryDialogue. AddStoryDialogue fills in pronoun, player-name and
 * unlocked-player-name tokens from the subject and game state. SayRandomLine picks a line by tags,
 * and the combat helpers pick tag sets for fleeing, taunting, being trapped, winning or losing.
 * Most combat helpers share SayCombatLine's checks, but Lost has its own multi-line path for some
 * bosses.
 */
using Common;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Actors.NPCs;

namespace IXNOLIX.Engine.Actors
{
    /// <summary>
    /// Used to add to the dialogue stack.
    /// </summary>
    public static class Speaker
    {
        /// <summary>
        /// Writes a line to the dialogue manager by the given actor.
        /// </summary>
        /// <param name="ignoreIfLastLineSpoken">if set to <c>false</c>, the line will always be spoken even if the
        /// last spoken line was the same.</param>
        /// <param name="nameIsInLine">if set to <c>true</c> the speaker is in the line and doesn't need to be 
        /// prepended to the output line.</param>
        /// <param name="expires">if set to <c>true</c> the dialogue expires after a time defined in the dialogue manager class.</param>
        /// <param name="resets">if set to <c>true</c> then the dialogue manager's stack is cleared before adding the new dialogue</param>
        /// <param name="addCharm">if set to <c>true</c> manipulation charm icons will be added to the line defined in definitions.txt</param>
        /// <param name="addQuotes">if set to <c>true</c> [add quotes].</param>
        public static void SayLine(Definitions definitions, Language language, DialogueManager dialogue, IXNOLIXGameState gameState, Actor speaker,
            string line,
            string suffix = null,
            bool ignoreIfLastLineSpoken = true,
            bool nameIsInLine = false,
            bool expires = true,
            bool resets = false,
            bool addPeriod = false,
            bool addCharm = false,
            Actor subject = null,
            string prefix = null,
            bool addQuotes = false)
        {
            // The name stays empty for speakers that do not implement IHaveAName, including a null
            // speaker.
            string name = string.Empty;

            if (speaker is IHaveAName)
                name = ((IHaveAName)speaker).Name;

            // A non-blank prefix replaces even a real name, so a speaker with a name plus prefix
            // "Guard" shows "Guard"; a whitespace-only prefix is ignored.
            if (!string.IsNullOrWhiteSpace(prefix))
                name = prefix;

            SayLine(definitions, language, dialogue, gameState, speaker, subject, line, suffix, ignoreIfLastLineSpoken, nameIsInLine, expires, resets, addPeriod, addCharm, name,
                addQuotes);
        }

        /// <summary>
        /// Same as the overload above, but definitions, language, dialogue manager and game state
        /// all come from the update context.
        /// </summary>
        public static void SayLine(UpdateContext updateContext, Actor speaker,
            string line,
            string suffix = null,
            bool ignoreIfLastLineSpoken = true,
            bool nameIsInLine = false,
            bool expires = true,
            bool resets = false,
            bool addPeriod = false,
            bool addCharm = false,
            Actor subject = null,
            string prefix = null,
            bool addQuotes = false)
        {
            string name = string.Empty;

            if (speaker is IHaveAName)
            {
                name = ((IHaveAName) speaker).Name;
            }

            if (!string.IsNullOrWhiteSpace(prefix))
            {
                name = prefix;
            }

            SayLine(updateContext.Definitions, updateContext.GameState.language, updateContext.GameState.dialogue, updateContext.GameState, speaker, subject, line, suffix, ignoreIfLastLineSpoken, nameIsInLine, expires, resets, addPeriod, addCharm,
                name, addQuotes);
        }

        /// <summary>
        /// Speaks a tag-chosen line with no suffix, no period, no charm and the name shown
        /// separately; resetWhenSpoken maps to resets and speakingTo to subject.
        /// </summary>
        public static void SayRandomLine(UpdateContext updateContext, Actor speaker,
            TagSet lineTags,
            bool ignoreIfLastLineSpoken = true,
            bool resetWhenSpoken = false,
            bool expires = true,
            Actor speakingTo = null,
            string prefix = null,
            bool addQuotes = false)
        {
            // If this yields null, AddStoryDialogue adds nothing and also skips any reset.
            string line = updateContext.GetRandomString(lineTags);

            SayLine(updateContext, speaker,
                line,
                null,
                ignoreIfLastLineSpoken,
                expires: expires,
                resets: resetWhenSpoken,
                subject: speakingTo,
                prefix: prefix,
                addQuotes: addQuotes);
        }

        /// <summary>
        /// Forwards to AddStoryDialogue with identical arguments; note that subject comes before
        /// line here, unlike in the public overloads.
        /// </summary>
        static void SayLine(Definitions definitions, Language language, DialogueManager dialogue, IXNOLIXGameState gameState, Actor speaker, Actor subject, string line, string suffix,
            bool ignoreIfLastLineSpoken, bool nameIsInLine, bool expires, bool resets, bool addPeriod, bool addCharm, string name, bool addQuotes)
        {
			AddStoryDialogue(definitions, language, dialogue, gameState, speaker, subject, line, suffix, ignoreIfLastLineSpoken, nameIsInLine, expires, resets, addPeriod, addCharm, name,
				addQuotes);
        }

        static void AddStoryDialogue(Definitions definitions, Language language, DialogueManager dialogue, IXNOLIXGameState gameState, Actor speaker, Actor subject, string line, string suffix,
            bool ignoreIfLastLineSpoken, bool nameIsInLine, bool expires, bool resets, bool addPeriod, bool addCharm, string name, bool addQuotes)
        {
            // Clearing the stack for resets happens inside this check, so a null line neither
            // clears nor adds.
            if (line != null)
            {
                if (resets)
                    dialogue.Clear();

                // Pronoun tokens are replaced only when a subject is given; without one they stay
                // in the line as written.
                if (subject != null)
                {
                    // Subjects implementing IAmFemale get the Her/She strings, and all others get
                    // His, Him, He or the capitalised He.
                    var isFemale = subject is IAmFemale;
                    if (line.Contains(LocalizationTokens.HisHerToken))
                    {
                        line = line.Replace(LocalizationTokens.HisHerToken,
                            definitions.GetSingleString(isFemale ? new TagSet(Symbols.Her) : new TagSet(Symbols.His), language));
                    }
                    if (line.Contains(LocalizationTokens.HimHerToken))
                    {
                        line = line.Replace(LocalizationTokens.HimHerToken,
                            definitions.GetSingleString(isFemale ? new TagSet(Symbols.Her) : new TagSet(Symbols.Him), language));
                    }
                    if (line.Contains(LocalizationTokens.HeSheCapsToken))
                    {
                        line = line.Replace(LocalizationTokens.HeSheCapsToken,
                            definitions.GetSingleString(isFemale ? new TagSet(Symbols.SheCaps) : new TagSet(Symbols.HeCaps), language));
                    }
                    if (line.Contains(LocalizationTokens.HeSheToken))
                    {
                        line = line.Replace(LocalizationTokens.HeSheToken,
                            definitions.GetSingleString(isFemale ? new TagSet(Symbols.She) : new TagSet(Symbols.He), language));
                    }
                }
                var hasName = subject as IHaveAName;
                // The player-name token takes the subject's own name and is left in place when the
                // subject has no name.
                if (hasName != null && line.Contains(LocalizationTokens.PlayerNameToken))
                {
                    line = line.Replace(LocalizationTokens.PlayerNameToken, hasName.Name);
                }

                // unlocked player names
                while (line.Contains(LocalizationTokens.UnlockedPlayerNameTokenStart))
                {
                    // The offset points just past the start token, so the name is read from there
                    // up to the end token.
                    var nameStart = line.IndexOf(LocalizationTokens.UnlockedPlayerNameTokenStart, System.StringComparison.Ordinal) + LocalizationTokens.UnlockedPlayerNameTokenStart.Length;
                    if (nameStart > -1)
                    {
                        var nameEnd = line.IndexOf(LocalizationTokens.UnlockedPlayerNameTokenEnd, nameStart, System.StringComparison.Ordinal);
                        var tokenLength = nameEnd - nameStart;
                        var tokenName = line.Substring(nameStart, tokenLength);
                        var fullToken = LocalizationTokens.UnlockedPlayerNameTokenStart + tokenName + LocalizationTokens.UnlockedPlayerNameTokenEnd;

                        var characterType = CharacterType.None;
                        // Enum values from Alex through Balto are compared by name ignoring case,
                        // so a token name "alex" maps to CharacterType.Alex.
                        for (var t = CharacterType.Alex; t <= CharacterType.Balto; t++)
                        {
                            if (System.StringComparer.OrdinalIgnoreCase.Compare(t.ToString(), tokenName) == 0)
                            {
                                characterType = t;
                                break;
                            }
                        }
                        if (characterType != CharacterType.None)
                        {
                            string toSubstitute = null;
                            // play the character name in game if the player has been converted to a clone
                            var players = gameState.GetAllPlayers(true);
                            foreach (var player in players)
                            {
                                // The first player of the matching type supplies its name, even
                                // when that player is not the speaker.
                                if (player.Type == characterType)
                                {
                                    toSubstitute = player.Name;
                                    break;
                                }
                            }

                            if (toSubstitute == null)
                            {
                                // When no player has that type, the game state's custom name for
                                // the type is used.
                                toSubstitute = gameState.GetCustomName(characterType);
                            }
                            // Replace removes every copy of this exact token, so each pass of the
                            // while loop consumes one distinct token name.
                            line = line.Replace(fullToken, toSubstitute);
                        }
                        else
                        {
                            // name not unlocked
                            line = line.Replace(fullToken, definitions.unknownName);
                        }
                    }
                }
                
                // Only display data is stored; subject and resets were already used above and are
                // not kept on the entry.
                dialogue.Add(new Dialogue
                {
                    name = name,
                    line = line,
                    suffix = suffix,
                    ignoreIfLineLastSpoken = ignoreIfLastLineSpoken,
                    actor = speaker,
                    nameIsInLine = nameIsInLine,
                    expires = expires,
                    addPeriod = addPeriod,
                    addCharm = addCharm,
                    addQuotes = addQuotes,
                });
            }
        }

        public static void Sentence(UpdateContext updateContext, string line,  string prefix = null, string suffix = null,
	        bool addPeriod = true,
	        bool expires = true,
	        bool centered = false,
	        Actor subject = null)
        {
            // Passes no speaker, so the name is empty unless a prefix is given; nameIsInLine is
            // true, and ignoreIfLastLineSpoken is false, so a repeated sentence is added again.
            SayLine(updateContext, null, line, ignoreIfLastLineSpoken: false, nameIsInLine: true, addPeriod: addPeriod, expires: expires, suffix: suffix, prefix: prefix, subject: subject);
        }

        public static void Flee(UpdateContext updateContext, Character speaker, Character subject = null)
        {
            // Each of the four helpers here passes the same flags: skip a repeat, no reset,
            // expiring; only the tag set differs.
            SayCombatLine(updateContext, speaker, subject, Definitions.FleeTags, true, false, true);
        }

        public static void Winning(UpdateContext updateContext, Character speaker, Character subject = null)
        {
            SayCombatLine(updateContext, speaker, subject, Definitions.TauntTags, true, false, true);
        }

        public static void Losing(UpdateContext updateContext, Character speaker, Character subject = null)
        {
            SayCombatLine(updateContext, speaker, subject, Definitions.TrappedTags, true, false, true);
        }

        public static void Won(UpdateContext updateContext, Character speaker, Character subject)
        {
            SayCombatLine(updateContext, speaker, subject, Definitions.VictoryTags, true, false, true);
        }

        public static void Lost(UpdateContext updateContext, Character speaker, Character subject)
        {
            TagSet phraseTags = new TagSet(Symbols.Hurt);
            // The speaker's pending lines are cleared first, so the defeat line is not queued
            // behind older chatter.
            updateContext.GameState.dialogue.Clear(speaker);
            // A boss beaten before gets Vanquished added to the Hurt tags.
            if (speaker.IsBoss && speaker.IsPreviouslyDefeatedBoss(updateContext))
                phraseTags = new TagSet(phraseTags, Symbols.Vanquished);

            // Bosses that are not hero allies take the multi-line path below, which skips
            // SayCombatLine's clone, silent-speaker and talking-boss checks.
            var isMultiBossHack = speaker.IsBoss && !(speaker is IAmHeroAlly);

            if (!isMultiBossHack)
            {
                SayCombatLine(updateContext, speaker, subject, phraseTags, true, false, true);
                return;
            }

            // --- MULTIBOSS HACK ---
            // special characters who say multiple dialogue lines upon falling back.
            var speakerTypeName = speaker.GetType().Name;
            // The speaker's runtime class name is added as a tag, so each such boss gets its own
            // set of defeat lines.
            phraseTags = new TagSet(phraseTags, speakerTypeName);

            // Only the first phrase clears the stack; every later phrase is added after it, so all
            // of the boss's lines are queued.
            var clearPrev = true;
            StringList phrases = updateContext.GetStrings(phraseTags);
            foreach (var s in phrases)
            {
                SayLine(updateContext, speaker, s, ignoreIfLastLineSpoken: false, expires: true, resets: clearPrev, subject: subject, addQuotes: true);
                clearPrev = false;
            }
        }

        static void SayCombatLine(UpdateContext updateContext, Character speaker, Actor subject, TagSet phraseTags, bool ignoreIfLastLineSpoken,
            bool resetWhenSpoken, bool expires)
        {
            // Clones and IDontSpeak speakers never produce combat lines.
            if (speaker.IsClone || speaker is IDontSpeak)
                return;

            var speakerTypeName = speaker.GetType().Name;
            // Nothing is said while the dialogue manager reports bosses talking.
            if (updateContext.GameState.dialogue.BossesAreTalking)
                return;

            // On a NextBoolean(60) roll, the speaker's class name is added to the tags to try a
            // line specific to its type.
            if (updateContext.random.NextBoolean(60))
            {
                var typeSpecific = new TagSet(phraseTags, speakerTypeName);
                // The type-specific set is used only with more than one string; with zero or one
                // string the general tags stay in use.
                if (updateContext.Definitions.GetStringCount(typeSpecific, updateContext.GameState.language) > 1)
                    phraseTags = typeSpecific;
            }
            // Combat lines always get quotes and never a prefix, and the subject is passed along
            // for pronoun and name tokens.
            SayRandomLine(updateContext, speaker, phraseTags, ignoreIfLastLineSpoken, resetWhenSpoken, expires, subject, null, true);
            
        }
    }
}
