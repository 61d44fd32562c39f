/*
 * Stores every move a character can perform as parallel arrays indexed by move number. Add fills
 * one slot in each array and derives extra flags from the state and the given options. It also
 * tracks charge-time bounds and a name for each move. Move tables are discovered once, by
 * reflection, from every Character type that declares a static non-public SetupMoveTable method.
 * They are registered in network order and looked up by type, with a fallback to the nearest
 * Character base type that has a table. MoveTableBuilder and MoveSequencer are the usual way
 * entries are added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using fwd.rollback;
using IXNOLIX.Engine.Actors;
using Serialization;

namespace IXNOLIX.Engine
{
    public class MoveTable
    {
        public string ownerName;
        /// <summary>
        /// Number of entries used. The arrays may be longer, and slots at or above count are
        /// unused.
        /// </summary>
        public int count;
        public StateProvider.State[] states;
        public MoveFlags[] flags;
        public InputStatePair[] input;
        public sbyte[] unlockIndex;
        public byte[] priorMoveIndex;
        public byte[] specialPoints;
        public ExtraData[] extraData;
        public string[] internalName;
        /// <summary>
        /// Zero means no charge move of that kind has been added yet. Add treats 0 as unset when
        /// updating these bounds.
        /// </summary>
        public int minKickChargeFrames, maxKickChargeFrames;
        public int minPunchChargeFrames, maxPunchChargeFrames;
        public bool hasAltMoves;
        public bool hasAiDodgeMoves;
        public List<Type> stateTypesForStateTypeMoves;

        public int Capacity
        {
            get
            {
                return this.states.Length;
            }
        }

        /// <summary>
        /// Every parallel array must be resized together so that one index still describes a single
        /// move across all of them.
        /// </summary>
        void Resize(int newCapacity)
        {
            Array.Resize(ref this.states, newCapacity);
            Array.Resize(ref this.flags, newCapacity);
            Array.Resize(ref this.input, newCapacity);
            Array.Resize(ref this.unlockIndex, newCapacity);
            Array.Resize(ref this.priorMoveIndex, newCapacity);
            Array.Resize(ref this.specialPoints, newCapacity);
            Array.Resize(ref this.extraData, newCapacity);
            Array.Resize(ref this.internalName, newCapacity);
        }

        /// <summary>
        /// Only entries whose flags include one of these bits get an ExtraData object; all other
        /// entries keep null in extraData.
        /// </summary>
        public const MoveFlags flagsForExtraData = MoveFlags.PunchCharge | MoveFlags.KickCharge | MoveFlags.HasFromState | MoveFlags.HasMoveCondition | MoveFlags.HasMoveFindVictims | MoveFlags.HasStatelessAction;

        public int Add(StateProvider.State state, MoveFlags flags,
            InputState previousInput, InputState currentInput,
            byte priorMoveIndex,
            Type fromState,
            Character.MethodTable.MoveConditionDelegate moveCondition, Character.MethodTable.MoveFindVictimsDelegate moveFindVictims,
            StatelessActionDelegate statelessAction,
            int chargeFrames)
        {
            // Capacity doubles when full: the default 8 grows to 16, then 32.
            if (this.count == this.Capacity)
                Resize(this.Capacity * 2);

            byte specialPoints = 0;
            sbyte unlockIndex = -1;
            bool canCancel = false;

            if (state != null)
            {
                // A non-null state is expected to carry a Character.MethodTable. A condition or
                // victim finder defined on that table replaces any delegate passed in.
                var methodTable = state.methodTable as Character.MethodTable;
                if (methodTable.MoveCondition != null)
                    moveCondition = methodTable.MoveCondition;
                if (methodTable.MoveFindVictims != null)
                    moveFindVictims = methodTable.MoveFindVictims;

                var specialAttack = state as Character.IAmASpecialAttack;
                if (specialAttack != null)
                    specialPoints = specialAttack.Points;

                var attack = state as Character.IAmAttacking;
                if (attack != null)
                    unlockIndex = (sbyte)attack.UnlockIndex;

                var cancellingAttack = state as Character.IAmACancellingAttack;
                if (cancellingAttack != null)
                    canCancel = cancellingAttack.CanCancel;
            }

            // Special points and unlock index already have their own arrays. These flags only
            // record that such a value is present, so readers can check the flag first.
            if (specialPoints != 0)
                flags |= MoveFlags.HasSpecialPoints;

            if (unlockIndex != -1)
                flags |= MoveFlags.HasUnlockIndex;

            if (fromState != null)
                flags |= MoveFlags.HasFromState;
            if (moveCondition != null)
                flags |= MoveFlags.HasMoveCondition;
            if (moveFindVictims != null)
                flags |= MoveFlags.HasMoveFindVictims;
            if (statelessAction != null)
                flags |= MoveFlags.HasStatelessAction;
            if ((flags & MoveFlags.AnyCharge) != 0)
            {
                if ((flags & MoveFlags.PunchCharge) != 0)
                {
                    // For example, punch charge moves added with 20 and then 10 frames leave min
                    // at 10 and max at 20.
                    if (minPunchChargeFrames == 0 || chargeFrames < minPunchChargeFrames)
                        minPunchChargeFrames = chargeFrames;
                    if (maxPunchChargeFrames == 0 || chargeFrames > maxPunchChargeFrames)
                        maxPunchChargeFrames = chargeFrames;
                }
                if ((flags & MoveFlags.KickCharge) != 0)
                {
                    if (minKickChargeFrames == 0 || chargeFrames < minKickChargeFrames)
                        minKickChargeFrames = chargeFrames;
                    if (maxKickChargeFrames == 0 || chargeFrames > maxKickChargeFrames)
                        maxKickChargeFrames = chargeFrames;
                }
            }
            // When the caller gives no move type, a move with a prior move is classed as Special
            // and one without as Standard. A cancelling attack also gets Special, so it may carry
            // both Standard and Special.
            if ((flags & MoveFlags.AllMoveTypes) == 0)
            {
                if (priorMoveIndex != 255)
                    flags |= MoveFlags.Special;
                else
                    flags |= MoveFlags.Standard;

                if (canCancel)
                    flags |= MoveFlags.Special;
            }

            if ((flags & MoveFlags.State) != 0)
            {
                // This list is created on first use, so it stays null for tables with no
                // State-type moves. The fromState type is appended for each such move, in the
                // order the moves are added.
                if (stateTypesForStateTypeMoves == null)
                    stateTypesForStateTypeMoves = new List<Type>();
                stateTypesForStateTypeMoves.Add(fromState);
            }

            var i = this.count;
            this.states[i] = state;
            this.flags[i] = flags;
            this.input[i].previousInput = previousInput;
            this.input[i].currentInput = currentInput;
            this.unlockIndex[i] = unlockIndex;
            this.priorMoveIndex[i] = priorMoveIndex;
            this.specialPoints[i] = specialPoints;

            if ((flags & flagsForExtraData) != 0)
            {
                this.extraData[i] = new ExtraData
                {
                    fromState = fromState,
                    moveCondition = moveCondition,
                    moveFindVictims = moveFindVictims,
                    statelessAction = statelessAction,
                    chargeTime = chargeFrames
                };
            }

            // The name is generated after the flags and extraData are stored, because
            // GenerateMoveName reads both by index.
            this.internalName[i] = GenerateMoveName(i);

            if ((flags & MoveFlags.AiDodge) != 0)
                hasAiDodgeMoves = true;
            // Count is raised only after every array slot has been filled, and the returned value
            // is the new entry's index.
            this.count++;
            return i;
        }

        public class ExtraData
        {
            public Type fromState;
            public Character.MethodTable.MoveConditionDelegate moveCondition;
            public Character.MethodTable.MoveFindVictimsDelegate moveFindVictims;
            public StatelessActionDelegate statelessAction;
            public int chargeTime;
        }

        public int boringLimit = int.MaxValue;

        public MoveTable(int capacity)
        {
            Resize(capacity);
        }

        public MoveTable()
            : this(8)
        {
        }

        public string GetMoveName(int i)
        {
            return this.internalName[i];
        }

        string GenerateMoveName(int i)
        {
            string name;

            // Stateless actions have no state object, so the delegate's method name is used
            // instead of a state type name.
            if ((this.flags[i] & MoveFlags.HasStatelessAction) != 0)
            {
                name = this.extraData[i].statelessAction.Method.Name;
            }
            else
            {
                name = CleanStateName(this.states[i].GetType().Name);
            }

            // Every character outside a-z, A-Z and 0-9 is removed. For example, a state type named
            // Jump_HighState becomes Jump_High and then JumpHigh.
            name = FilterCharacters(name);

            return name;
        }

        static Regex alphaNumericOnly = new Regex("[^a-zA-Z0-9]", RegexOptions.Compiled);
        static string FilterCharacters(string s)
        {
            return alphaNumericOnly.Replace(s, "");
        }

        static string CleanStateName(string s)
        {
            if (s.EndsWith("State"))
            {
                return s.Substring(0, s.Length - "State".Length);
            }
            return s;
        }

        /// <summary>
        /// This stays null until SetupCharacterMoveTables runs. Its non-null value also marks that
        /// setup has been done.
        /// </summary>
        static List<MoveTable> _allMoveTables;
        /// <summary>
        /// List of all MoveTables, in NetworkOrder.
        /// </summary>
        public static List<MoveTable> AllMoveTables
        {
            get
            {
                return _allMoveTables;
            }
        }

        static Dictionary<Type, MoveTable> _moveTableByType;
        public static MoveTable GetMoveTableForType(Type type)
        {
            // The loop walks up from the given type through base types while they are still
            // Characters. For example, if Derived extends Base, Base extends Character and only
            // Base registered a table, then a lookup for Derived returns Base's table.
            do
            {
                MoveTable moveTable;
                if (_moveTableByType.TryGetValue(type, out moveTable))
                    return moveTable;
                type = type.BaseType;
            }
            while (typeof(Character).IsAssignableFrom(type));
            // this can happen if we are trying to get a PlayerMoveTable for an AI nasty
            return null;
        }

        /// <summary>
        /// This discovers all the move tables
        /// </summary>
        public static void SetupCharacterMoveTables(Assembly[] assemblies)
        {
            // The atomic exchange lets only the first call do the setup; any later call throws,
            // even one that comes while the first is still running.
            if (Interlocked.CompareExchange(ref _allMoveTables, new List<MoveTable>(), null) != null)
                throw new InvalidOperationException("MoveTables were already setup");
            _moveTableByType = new Dictionary<Type, MoveTable>();

            var types =
                from a in assemblies
                from t in a.GetTypes()
                where typeof(Character).IsAssignableFrom(t)
                select t;

            // need to call the methods in network order for consistency..
            foreach (var type in types.NetworkOrder(t => t.FullName))
            {
                // GetMethod is called without FlattenHierarchy here, so only types that declare
                // SetupMoveTable themselves are registered. Subclasses that do not declare it are
                // resolved later through GetMoveTableForType.
                var setupMethod = type.GetMethod("SetupMoveTable", BindingFlags.Static | BindingFlags.NonPublic);
                if (setupMethod != null)
                {
                    // The method is invoked with no arguments and its return value is cast to
                    // MoveTable, so it must be parameterless and return a MoveTable.
                    var moveTable = (MoveTable)setupMethod.Invoke(null, null);
                    moveTable.ownerName = type.Name;
                    _allMoveTables.Add(moveTable);
                    _moveTableByType.Add(type, moveTable);
                }
            }
        }

        /// <summary>
        /// This uses the same discovery and ordering as SetupCharacterMoveTables but does not
        /// invoke anything. The names come out in the same order that AllMoveTables would have, and
        /// no setup is needed first.
        /// </summary>
        public static List<string> GetAllMoveTableNames(Assembly[] assemblies)
        {
            var result = new List<string>();

            var types =
                from a in assemblies
                from t in a.GetTypes()
                where typeof(Character).IsAssignableFrom(t)
                select t;

            // need to call the methods in network order for consistency..
            foreach (var type in types.NetworkOrder(t => t.FullName))
            {
                var setupMethod = type.GetMethod("SetupMoveTable", BindingFlags.Static | BindingFlags.NonPublic);
                if (setupMethod != null)
                    result.Add(type.Name);
            }

            return result;
        }

        /// <summary>
        /// Both custom serializer hooks throw InvalidOperationException, so a MoveTable cannot be
        /// written or read through this serialization path.
        /// </summary>
        [CustomSerializer]
        public static void Serialize(Serialization.Context.SerializeContext context, System.IO.BinaryWriter bw, MoveTable value)
        { throw new InvalidOperationException(); }
        [CustomSerializer]
        public static void Deserialize(Serialization.Context.DeserializeContext context, System.IO.BinaryReader br, MoveTable value)
        { throw new InvalidOperationException(); }
    }
}
