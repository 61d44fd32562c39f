/*
 * Defines the table of difficulty tokens and Personality, a set of AI tuning values plus move
 * weights and difficulty flags. When the type first loads, reflection collects every public field
 * marked with the value attribute and emits two dynamic methods from them: one copies all those
 * fields between two instances, and one maps a command token to a field, parses its argument and
 * stores it. Read walks shared tokenized lines from an index it receives by reference. It handles
 * the structural commands itself and hands any other command to the generated parser. It stops on
 * EndPersonality and leaves the index on that line for the caller to step past. The damage and
 * delay getters adjust the stored values when the game state's HardMode is set.
 */
using Common;
using Common.Collections;
using Microsoft.Xna.Framework;
using IXNOLIX.Engine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace IXNOLIX.Engine
{
    public static class DifficultyExtensions
    {
        /// <summary>
        /// An entry's position here is the bit that UseInHour sets in difficultyFlags, and ValidFor
        /// shifts by the Difficulty enum's numeric value. The two agree only if each enum value
        /// equals the index of its token here.
        /// </summary>
        public static readonly string[] strings = new string[] {
            "0", "1", "2", "3", "4", "5", "6", "arenaEasy", "arenaNormal", "arenaHard", "arenaInsane" };
    }
}

namespace IXNOLIX.Engine.AI
{
    /// <summary>
    ///   <para>A collection of AI settings that are easily tweaked for describing
    /// different styles of AI behavior. A Personality is a single personality.</para>
    /// <para>Specific Personalites:</para>
    /// <list type="unordered">
    ///   <item>Set StartingStamina to 255 to start a character at full stamina.</item>
    ///   <item>Set FleeStaminaThreshold to 255 and DodgeChanceToFlee to a high value,
    /// like 220, to give a constant "fleeing" behavior.</item>
    /// </list>
    /// </summary>
    public class Personality
    {
        /// <summary>
        /// Marks the fields that take part in copying and in generated parsing. A marked field must
        /// be public, because the lookup uses GetFields with no binding flags. It must also be
        /// bool, byte or int, or building the parser throws NotImplementedException while the type
        /// initializes.
        /// </summary>
        [AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
        sealed class PersonalityValueAttribute : Attribute
        {
            public PersonalityValueAttribute()
            {
            }
        }

        /// <summary>
        /// GetNamedPersonality matches against this. Imported copies are named as the collection
        /// name followed by the source name in brackets.
        /// </summary>
        public string name;
        /// <summary>
        /// Set by the Abstract command. ValidFor rejects abstract personalities, so they can only
        /// act as sources for Copy or Import. CopyFrom does not copy this flag, so a copy of an
        /// abstract base is concrete unless it says Abstract itself.
        /// </summary>
        public bool isAbstract;
        public bool fromDefinitions;

        /// <summary>
        /// Bit i stands for DifficultyExtensions.strings[i], and 0 means valid on every difficulty.
        /// For example, "UseInHour 2 arenaHard" sets bits 2 and 9: 4 | 512 = 516.
        /// </summary>
        public int difficultyFlags;

        /// <summary>
        /// Maps a move name to a non-negative weight. MoveWeight sets single entries, and
        /// CopyMoveWeightsFrom replaces the whole dictionary.
        /// </summary>
        public OrderedDictionary<string, int> moveWeights = new OrderedDictionary<string, int>();

        // Behaviors
        [PersonalityValue]
        public int BaseDodgeSkipChance;

        /// <summary>
        /// TranslateDamage reads DamageLow, DamageMedium and DamageHigh to turn a damage level into
        /// an amount.
        /// </summary>
        [PersonalityValue]
        public byte DamageLow = 2;

        [PersonalityValue]
        public byte DamageMedium = 5;

        [PersonalityValue]
        public byte DamageHigh = 10;

        [PersonalityValue]
        public int StartingStamina = 78;

        [PersonalityValue]
        public int StartingEnergy = 115;

        [PersonalityValue]
        public byte DodgeChanceToWalk = 240;

        [PersonalityValue]
        public byte DodgeChanceToRun = 200;

        [PersonalityValue]
        public byte DodgeChanceToJumpInPlace = 240;

        [PersonalityValue]
        public byte DodgeChanceToJumpWalk = 240;

        [PersonalityValue]
        public byte DodgeChanceToJumpRun = 200;

        [PersonalityValue]
        public byte DodgeChanceToBlock = 200;

        [PersonalityValue]
        public byte DodgeChanceToDoMove = 240;

        [PersonalityValue]
        public byte DodgeChanceToFlail = 24;

        [PersonalityValue]
        public byte DodgeTirednessRate = 8;

        [PersonalityValue]
        public byte DodgeRecoveryDutyCycle = 30;

        [PersonalityValue]
        public byte DodgeRecoveryRate = 1;

        [PersonalityValue]
        public bool UseCombatDangerBuffer;

        [PersonalityValue]
        public byte DodgeReactionTime = 10;

        [PersonalityValue]
        public byte BlockHoldTime = 20;

        [PersonalityValue]
        public byte DodgeFlailTime = 20;

        [PersonalityValue]
        public int DodgeDelayReactionMin;

        [PersonalityValue]
        public int DodgeDelayReactionMax;

        [PersonalityValue]
        public byte StandingOnSomeoneJumpOffTime = 90;

        [PersonalityValue]
        public byte SomeoneStandingOnMeThrowTime = 25;

        [PersonalityValue]
        public bool SpecialAssumeHit;

        [PersonalityValue]
        public byte DownedEscapeChance = 128;

        [PersonalityValue]
        public byte FlyingWeaponAimPredictTime = 30;

        [PersonalityValue]
        public int AimExpand;

        [PersonalityValue]
        public byte MoveDelayTime = 15;

        [PersonalityValue]
        public byte SpecialMoveDelayTime = 5;

        [PersonalityValue]
        public byte NoMoveExpireTime = 20;

        [PersonalityValue]
        public byte RunningMoveBackUpDistance = 50;

        [PersonalityValue]
        public byte RunningMoveRunDistance = 42;

        [PersonalityValue]
        public int RunningMoveBackUpScale256 = 64;

        [PersonalityValue]
        public byte RunningMoveAimExpand;

        [PersonalityValue]
        public int RunningMoveNaturalScale256 = 256;

        [PersonalityValue]
        public int JumpMoveDelayTime;

        [PersonalityValue]
        public int JumpMoveScaleGround256 = 256;

        [PersonalityValue]
        public int JumpMoveScaleAir256 = 1024;

        [PersonalityValue]
        public int JumpMoveOffsetTime = -5;

        [PersonalityValue]
        public byte JumpMoveAimExpand;

        [PersonalityValue]
        public byte StartComboChance = 32;

        [PersonalityValue]
        public byte ContinueComboChance = 240;

        [PersonalityValue]
        public bool RestrictCombos;

        [PersonalityValue]
        public bool AllowSpecialTimeMoves = true;

        [PersonalityValue]
        public byte FleeStaminaThreshold = 10;

        [PersonalityValue]
        public byte FleeChance = 10;

        [PersonalityValue]
        public byte FleeWeaponChance = 64;

        [PersonalityValue]
        public byte FleeGroupChance = 64;

        [PersonalityValue]
        public byte WillBeSecondaryAttackerChance = 128;

        [PersonalityValue]
        public bool SecondaryAttackerAnySide;

        [PersonalityValue]
        public byte WillPickupWeaponsChance = 100;

        [PersonalityValue]
        public int WeaponPickupRange = 180;

        [PersonalityValue]
        public bool AlwaysWantsAWeapon;

        [PersonalityValue]
        public byte BackOffAfterMoves = 3;

        [PersonalityValue]
        public byte BackOffAfterMovesSecondary = 1;

        [PersonalityValue]
        public byte BackOffAvoidWeight = 100;

        [PersonalityValue]
        public byte BackOffSkipWeight;

        [PersonalityValue]
        public byte BackOffAvoidTime = 120;

        [PersonalityValue]
        public byte BackOffAvoidOffset = 100;

        [PersonalityValue]
        public byte BackOffRunBackWeight;

        [PersonalityValue]
        public byte BackOffRunBackTime = 120;

        [PersonalityValue]
        public byte BackOffRunBackOffset = 100;

        [PersonalityValue]
        public byte BackOffTurtleWeight = 50;

        [PersonalityValue]
        public byte BackOffTurtleTime = 180;

        [PersonalityValue]
        public byte DefaultOffset = 50;

        /// <summary>
        /// Holds every declared default, no move weights and flags of 0. The collection's
        /// GetPersonality returns this shared instance when no personality is valid for the current
        /// difficulty.
        /// </summary>
        public static readonly Personality _defaultPersonality = new Personality("Default Personality", true);
        public static Personality DefaultPersonality
        {
            get
            {
                return _defaultPersonality;
            }
        }

        /// <summary>
        /// Only the name and the flag are set here. Every marked value starts at its field
        /// initializer, and stays there until a Copy, CopyValues or value line changes it.
        /// </summary>
        public Personality(string name, bool fromDefinitions)
        {
            this.name = name;
            this.fromDefinitions = fromDefinitions;
        }

        // Damage level = 1, miss, barely noticeable
        // Damage level = 2..4 is "low" (default translation 2)
        // Damage level = 5..7 is "medium" (default translation 5)
        // Damage level = 8..10+ is "high" (default translation 10)
        // Damage level > = 20 is double "high"
        public int TranslateDamage(int damageLevel, UpdateContext updateContext)
        {
            // The code checks thresholds from highest to lowest. Levels 2 to 4 give DamageLow, 5
            // to 9 give DamageMedium, 10 to 19 give DamageHigh, and 20 or more give twice
            // DamageHigh. Level 1 gives 1, and zero or negative returns 0 before any HardMode
            // bonus. For example, with defaults, level 7 gives 5, or 7 in HardMode, and level 25
            // gives 20, or 22 in HardMode.
            int defaultDamage = 0;

            if (damageLevel >= 20)
            {
                defaultDamage = DamageHigh * 2;
            }
            else if (damageLevel >= 10)
            {
                defaultDamage = DamageHigh;
            }
            else if (damageLevel >= 5)
            {
                defaultDamage = DamageMedium;
            }
            else if (damageLevel >= 2)
            {
                defaultDamage = DamageLow;
            }
            else if (damageLevel >= 1)
            {
                defaultDamage = 1;
            }
            else
            {
                return 0;
            }

            // Are we in a special gamemode with increased damage?
            if (updateContext.GameState.HardMode)
                return defaultDamage + 2;

            return defaultDamage;
        }

        /// <summary>
        /// In HardMode the delay is cut by 4 and clamped at zero, so 15 becomes 11 and 3 becomes 0.
        /// The byte is promoted to int before subtracting, so it cannot wrap around.
        /// </summary>
        public int MoveDelayTimeScaled(UpdateContext updateContext)
        {
            // Are we in a special gamemode with increased damage?
            if (updateContext.GameState.HardMode)
                return Math.Max(0, MoveDelayTime - 4);

            return MoveDelayTime;
        }

        /// <summary>
        /// Follows the same HardMode rule as MoveDelayTimeScaled: the default 5 becomes 1, and
        /// anything below 4 becomes 0.
        /// </summary>
        public int SpecialMoveDelayTimeScaled(UpdateContext updateContext)
        {
            // Are we in a special gamemode with increased damage?
            if (updateContext.GameState.HardMode)
                return Math.Max(0, SpecialMoveDelayTime - 4);

            return SpecialMoveDelayTime;
        }

        /// <summary>
        /// JumpMoveDelayTime is an int and may be negative. A negative value comes back unchanged
        /// normally but becomes 0 in HardMode, because of the clamp.
        /// </summary>
        public int JumpMoveDelayTimeScaled(UpdateContext updateContext)
        {
            // Are we in a special gamemode with increased damage?
            if (updateContext.GameState.HardMode)
                return Math.Max(0, JumpMoveDelayTime - 4);

            return JumpMoveDelayTime;
        }

        /// <summary>
        /// Both generators call this. The parser generator materializes the result once, so its
        /// switch labels and its name-to-index map come from the same ordering.
        /// </summary>
        private static IEnumerable<FieldInfo> GetPersonalityValueFields()
        {
            return typeof(Personality).GetFields().Where(
                fi => fi.GetCustomAttributes(typeof(PersonalityValueAttribute), true).Length > 0);
        }

        delegate void CopyValuesDelegate(Personality to, Personality from);
        /// <summary>
        /// Built once during type initialization. Afterwards each call runs the emitted field
        /// assignments with no reflection.
        /// </summary>
        static CopyValuesDelegate CopyValues = GenerateCopyValuesMethod();
        /// <summary>
        /// Filled while the parser IL is emitted. The emitted code loads it with Ldsfld only when
        /// it runs, so it is complete by then.
        /// </summary>
        static Dictionary<string, int> fieldIndiciesForTryParseValueMethod;

        /// <summary>
        /// Emits to.field = from.field for each marked field only. name, isAbstract,
        /// fromDefinitions, difficultyFlags and moveWeights are not touched, which lets CopyValues
        /// keep the target's identity, flags and weights.
        /// </summary>
        private static CopyValuesDelegate GenerateCopyValuesMethod()
        {
            DynamicMethod dm = new DynamicMethod("DynamicCopyValuesMethod",
                typeof(void), new[] { typeof(Personality), typeof(Personality) },
                typeof(Personality)); // <-- give this method extra access to class
            ILGenerator il = dm.GetILGenerator();

            foreach (var fi in GetPersonalityValueFields())
            {
                il.Emit(OpCodes.Ldarg_0); // load this
                il.Emit(OpCodes.Ldarg_1); // load other
                il.Emit(OpCodes.Ldfld, fi);
                il.Emit(OpCodes.Stfld, fi); // self.fi = other.fi
            }

            il.Emit(OpCodes.Ret);

            return (CopyValuesDelegate)dm.CreateDelegate(typeof(CopyValuesDelegate));
        }

        delegate bool TryParseValueDelegate(Personality self, string[] tokens, int lineNumber,
            List<string> errors, ref bool foundError);
        static TryParseValueDelegate TryParseValue = GenerateTryParseValueMethod();

        /// <summary>
        /// The generated method looks up tokens[0] in fieldIndiciesForTryParseValueMethod. An
        /// unknown name returns false. A known name switches to that field's block, which calls the
        /// parser for the field's type, stores the result and returns true. It returns true even
        /// when the parser logged an error, so Read does not add a second "Invalid command"
        /// message.
        /// </summary>
        private static TryParseValueDelegate GenerateTryParseValueMethod()
        {
            DynamicMethod dm = new DynamicMethod("DynamicTryParseValueMethod",
                typeof(bool), new[] { typeof(Personality), typeof(string[]), typeof(int),
                                      typeof(List<string>), typeof(bool).MakeByRefType() },
                typeof(Personality)); // <-- give this method extra access to class
            ILGenerator il = dm.GetILGenerator();

            // The field array is fixed once here, so label i and map index i always refer to the
            // same field.
            var fields = GetPersonalityValueFields().ToArray();
            fieldIndiciesForTryParseValueMethod = new Dictionary<string, int>(fields.Length);

            // The map is private static, so its FieldInfo is fetched by name with NonPublic for
            // the Ldsfld below.
            var fieldIndicies = typeof(Personality).GetField(
                nameof(fieldIndiciesForTryParseValueMethod),
                BindingFlags.Static | BindingFlags.NonPublic);

            // The stack gets map, tokens[0] and the address of local zi, so TryGetValue can write
            // the index and leave its bool result. Callers only pass non-empty token arrays, so
            // tokens[0] exists.
            il.Emit(OpCodes.Ldsfld, fieldIndicies);
            il.Emit(OpCodes.Ldarg_1); // load tokens
            il.Emit(OpCodes.Ldc_I4_0);
            il.Emit(OpCodes.Ldelem_Ref); // load token at position 0
            var zi = il.DeclareLocal(typeof(int));
            il.Emit(OpCodes.Ldloca_S, zi);
            il.Emit(OpCodes.Callvirt, typeof(Dictionary<string, int>).GetMethod("TryGetValue", new[] { typeof(string), typeof(int).MakeByRefType() }));

            var labelDefault = il.DefineLabel();
            // A name that is not a marked field jumps to the default label, which returns false.
            il.Emit(OpCodes.Brfalse, labelDefault);

            var labels = new Label[fields.Length];
            for (int i = 0; i < labels.Length; i++)
            {
                labels[i] = il.DefineLabel();
            }

            // Loads zi, the only declared local. Switch jumps to labels[zi], and an index outside
            // the table falls through to the default branch.
            il.Emit(OpCodes.Ldloc_0);
            il.Emit(OpCodes.Switch, labels);
            il.Emit(OpCodes.Br, labelDefault);

            // The parsers are private static members, so they are looked up with NonPublic binding
            // flags.
            var parseBooleanMethod = typeof(Personality).GetMethod(nameof(ParseBoolean), BindingFlags.Static | BindingFlags.NonPublic);
            var parseByteMethod = typeof(Personality).GetMethod(nameof(ParseByte), BindingFlags.Static | BindingFlags.NonPublic);
            var parseInt32Method = typeof(Personality).GetMethod(nameof(ParseInt32), BindingFlags.Static | BindingFlags.NonPublic);

            for (int i = 0; i < fields.Length; i++)
            {
                il.MarkLabel(labels[i]);

                var fi = fields[i];
                fieldIndiciesForTryParseValueMethod.Add(fi.Name, i);

                // this goes on the stack first and stays under the call's arguments so Stfld can
                // use it. Argument 4 is the by-reference foundError, passed on unchanged so the
                // parser can set the caller's flag.
                il.Emit(OpCodes.Ldarg_0); // load this
                il.Emit(OpCodes.Ldarg_1); // load tokens
                il.Emit(OpCodes.Ldarg_2); // load lineNumber
                il.Emit(OpCodes.Ldarg_3); // load errors
                il.Emit(OpCodes.Ldarg_S, (byte)4); // load foundError

                if (fi.FieldType == typeof(bool))
                    il.Emit(OpCodes.Call, parseBooleanMethod);
                else if (fi.FieldType == typeof(byte))
                    il.Emit(OpCodes.Call, parseByteMethod);
                else if (fi.FieldType == typeof(int))
                    il.Emit(OpCodes.Call, parseInt32Method);
                else
                    throw new NotImplementedException();

                // A parser that fails returns 0 or false, and that value is still stored, so a bad
                // line overwrites the field's default.
                il.Emit(OpCodes.Stfld, fi); // self.fi = parse(tokens, ...)
                il.Emit(OpCodes.Ldc_I4_1);
                il.Emit(OpCodes.Ret);
            }

            il.MarkLabel(labelDefault);
            il.Emit(OpCodes.Ldc_I4_0);
            il.Emit(OpCodes.Ret);

            return (TryParseValueDelegate)dm.CreateDelegate(typeof(TryParseValueDelegate));
        }

        /// <summary>
        /// Copies difficulty flags, move weights and all marked values, but not name, isAbstract or
        /// fromDefinitions. Everything set before a Copy line is overwritten, so Copy belongs first
        /// in a block.
        /// </summary>
        public void CopyFrom(Personality other)
        {
            this.difficultyFlags = other.difficultyFlags;
            CopyMoveWeightsFrom(other);
            CopyValues(this, other);
        }
        public void CopyMoveWeightsFrom(Personality other)
        {
            // Replaces the dictionary with a new one built from the other's. Weights set earlier
            // on this personality are dropped, not merged.
            this.moveWeights = new OrderedDictionary<string, int>(other.moveWeights);
        }

        /// <summary>
        /// Example: a difficulty with value 2 gives check 4. Flags 516 contain bit 4, so the
        /// personality is valid. Flags 0 are valid on any difficulty, and an abstract personality
        /// is never valid.
        /// </summary>
        public bool ValidFor(Difficulty difficulty)
        {
            int check = 1 << (byte)difficulty;
            return !isAbstract && (difficultyFlags == 0 || (difficultyFlags & check) != 0);
        }

        /// <summary>
        /// On entry lineNumber is the first line after BeginPersonality. The personality is added
        /// to the dictionary only after this returns, so Copy can name only personalities defined
        /// or imported earlier, never itself. Lines apply in order, so later lines win over earlier
        /// ones.
        /// </summary>
        internal void Read(Dictionary<string, Personality> personalities, HashSet<String> validMoveNames, List<string[]> tokenizedLines,
            ref int lineNumber, List<string> errors, ref bool foundError)
        {
            while (lineNumber < tokenizedLines.Count)
            {
                var tokens = tokenizedLines[lineNumber];
                string cmd;

                if (tokens.Length == 0)
                {
                    ++lineNumber;
                    continue;
                }

                cmd = tokens[0];

                // The flag is set even when extra parameters make ZeroParameters log an error.
                if (cmd == "Abstract")
                {
                    isAbstract = true;
                    ZeroParameters(tokens, lineNumber, errors, ref foundError);
                }
                else if (cmd == "Copy")
                {
                    if (SingleParameter(tokens, lineNumber, errors, ref foundError))
                    {
                        Personality newPersonality;
                        if (personalities.TryGetValue(tokens[1], out newPersonality))
                        {
                            CopyFrom(newPersonality);
                        }
                        else
                        {
                            errors.Add("ERROR: Cannot Copy from unknown personality \"" + tokens[1] + "\", at line " + lineNumber + ".");
                            foundError = true;
                        }
                    }
                }
                else if (cmd == "CopyValues")
                {
                    if (SingleParameter(tokens, lineNumber, errors, ref foundError))
                    {
                        Personality newPersonality;
                        if (personalities.TryGetValue(tokens[1], out newPersonality))
                        {
                            CopyValues(this, newPersonality);
                        }
                        else
                        {
                            errors.Add("ERROR: Cannot CopyValues from unknown personality \"" + tokens[1] + "\", at line " + lineNumber + ".");
                            foundError = true;
                        }
                    }
                }
                else if (cmd == "CopyMoveWeights")
                {
                    if (SingleParameter(tokens, lineNumber, errors, ref foundError))
                    {
                        Personality newPersonality;
                        if (personalities.TryGetValue(tokens[1], out newPersonality))
                        {
                            CopyMoveWeightsFrom(newPersonality);
                        }
                        else
                        {
                            errors.Add("ERROR: Cannot CopyMoveWeights from unknown personality \"" + tokens[1] + "\", at line " + lineNumber + ".");
                            foundError = true;
                        }
                    }
                }
                else if (cmd == "UseInHour")
                {
                    // Each UseInHour replaces any flags set earlier, including flags brought in by
                    // Copy. With no parameters the flags stay 0, which means every difficulty.
                    difficultyFlags = 0; // resets difficulty flags list
                    for (int i = 1; i < tokens.Length; ++i)
                    {
                        var diffStr = tokens[i];
                        int idx = Array.IndexOf(DifficultyExtensions.strings, diffStr);
                        if (idx == -1)
                        {
                            errors.Add("WARNING: Unknown UseInHour parameter \"" + diffStr + "\", at line "
                                + lineNumber + ".");
                            // An unknown token is only a warning: it sets no bit and does not set
                            // foundError.
                            continue;
                        }
                        difficultyFlags |= (1 << idx);
                    }
                }
                else if (cmd == "MoveWeight")
                {
                    if (tokens.Length != 3)
                    {
                        errors.Add("ERROR: Specified MoveWeight with incorrect number of parameters, expected \"MoveWeight <move> <weight>\", at line " + lineNumber + ".");
                        foundError = true;
                    }
                    else
                    {
                        // A move missing from the move table only draws a warning and is still
                        // stored. With no move table, validMoveNames is null and nothing is
                        // checked.
                        if (validMoveNames != null && !validMoveNames.Contains(tokens[1]))
                        {
                            errors.Add("WARNING: Move \"" + tokens[1] + "\" is not a known move for this character, at line " + lineNumber + ".");
                        }

                        int i;
                        // Rejects non-numeric and negative weights, for example "-3". Zero is
                        // accepted.
                        if (!int.TryParse(tokens[2], out i) || i < 0)
                        {
                            errors.Add("ERROR: Invalid value for \"MoveWeight " + tokens[1] + "\", at line " + lineNumber + ".");
                            foundError = true;
                        }
                        else
                        {
                            // A repeated move name overwrites its earlier weight.
                            moveWeights[tokens[1]] = i;
                        }
                    }
                }
                else if (cmd == "EndPersonality")
                    return;
                else if (!TryParseValue(this, tokens, lineNumber, errors, ref foundError))
                {
                    // Reached only when tokens[0] names no command and no marked field. A known
                    // field with a bad argument has already been reported by its parser.
                    errors.Add("ERROR: Invalid command \"" + tokens[0] + "\" at line " + lineNumber + ".");
                    foundError = true;
                }

                // EndPersonality returns before this step, so the caller sees the index on the
                // EndPersonality line, and its own loop increment moves past it.
                ++lineNumber;
            }

            // The lines ran out before EndPersonality. lineNumber now equals the line count, so
            // the caller's loop ends too.
            errors.Add("ERROR: Expected EndPersonality at line " + lineNumber + ".");
            foundError = true;
        }

        /// <summary>
        /// True only for a command followed by exactly one argument. Otherwise it logs an error
        /// that names tokens[0].
        /// </summary>
        private static bool SingleParameter(string[] tokens, int lineNumber, List<string> errors, ref bool foundError)
        {
            if (tokens.Length != 2)
            {
                errors.Add("ERROR: Wrong number of parameters to " + tokens[0] + ", expected \"" + tokens[0] + " <parameter>\", at line " + lineNumber + ".");
                foundError = true;
                return false;
            }
            return true;
        }

        /// <summary>
        /// True only when the command has no arguments. Extra tokens log an error and set
        /// foundError.
        /// </summary>
        private static bool ZeroParameters(string[] tokens, int lineNumber, List<string> errors, ref bool foundError)
        {
            if (tokens.Length != 1)
            {
                errors.Add("ERROR: Wrong number of parameters to " + tokens[0] + ", expected zero parameters, at line " + lineNumber + ".");
                foundError = true;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only true, True, 1, false, False and 0 are accepted. Any other text, or the wrong number
        /// of arguments, returns false, and the generated parser stores that false into the field.
        /// </summary>
        static bool ParseBoolean(string[] tokens, int lineNumber,
            List<string> errors, ref bool foundError)
        {
            if (!SingleParameter(tokens, lineNumber, errors, ref foundError))
                return false;

            switch (tokens[1])
            {
                case "true":
                case "True":
                case "1":
                    return true;
                case "false":
                case "False":
                case "0":
                    return false;
                default:
                    errors.Add("ERROR: Invalid parameter \"" + tokens[1] + "\" for " + tokens[0] + " (expected \"true\" or \"false\"), at line " + lineNumber + ".");
                    foundError = true;
                    return false;
            }
        }

        /// <summary>
        /// byte.TryParse rejects negatives and values over 255. For example, "300" logs an error
        /// and the field is set to 0.
        /// </summary>
        static byte ParseByte(string[] tokens, int lineNumber,
            List<string> errors, ref bool foundError)
        {
            if (!SingleParameter(tokens, lineNumber, errors, ref foundError))
                return 0;

            byte b;
            if (!byte.TryParse(tokens[1], out b))
            {
                errors.Add("ERROR: Invalid parameter \"" + tokens[1] + "\" for " + tokens[0] + " (expected number between 0 and 255 inclusive), at line " + lineNumber + ".");
                foundError = true;
                return 0;
            }
            return b;
        }

        /// <summary>
        /// Accepts any value in the int range, including negatives such as the default
        /// JumpMoveOffsetTime of -5. A non-number or the wrong argument count stores 0.
        /// </summary>
        static int ParseInt32(string[] tokens, int lineNumber,
            List<string> errors, ref bool foundError)
        {
            if (!SingleParameter(tokens, lineNumber, errors, ref foundError))
                return 0;

            int i;
            if (!int.TryParse(tokens[1], out i))
            {
                errors.Add("ERROR: Invalid parameter \"" + tokens[1] + "\" for " + tokens[0] + ", at line " + lineNumber + ".");
                foundError = true;
                return 0;
            }
            return i;
        }
    }
}
