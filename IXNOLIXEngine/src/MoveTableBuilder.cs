/*
 * Offers a typed front end for filling a MoveTable with moves for states of provider type T. Each
 * Add overload looks up the state instance, fills in a default previous input or converts buttons
 * to inputs, and ORs in the builder's built-in flags before calling MoveTable.Add. The builder is
 * a struct but holds a reference to the table, so copies (including those kept inside
 * MoveSequencers and alt-move builders) all write to the same table. CreateSequencer starts a
 * chained sequence, and CreateAltMoveBuilder gives a builder that tags every move it adds as an
 * alt move.
 */
using System;
using fwd.rollback;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine
{
    public struct MoveTableBuilder<T> where T : StateProvider
    {
        public MoveTable moveTable;
        /// <summary>
        /// These flags are ORed into the flags of every move added through this builder: 0 for a
        /// normal builder, AltMove for one made by CreateAltMoveBuilder.
        /// </summary>
        MoveFlags buildInFlags;

        public MoveTableBuilder(out MoveTable moveTable)
        {
            // The out parameter gives the caller the same table the builder fills, so the table
            // can be returned from SetupMoveTable once building is done.
            this.moveTable = moveTable = new MoveTable();
            this.buildInFlags = 0;
        }

        public static void Create(out MoveTable moveTable, out MoveTableBuilder<T> builder)
        {
            builder = new MoveTableBuilder<T>(out moveTable);
        }

        /// <summary>
        /// With the default of 255 the sequence starts at the root; passing an existing index
        /// continues a chain from that move.
        /// </summary>
        public MoveSequencer<T> CreateSequencer(MoveFlags moveFlags, byte priorMoveIndex = 255)
        {
            return new MoveSequencer<T>(this, moveFlags, priorMoveIndex);
        }

        public MoveTableBuilder<T> CreateAltMoveBuilder()
        {
            // The flag is set on the shared table when an alt builder is requested, even if no alt
            // moves are ever added through it.
            this.moveTable.hasAltMoves = true;
            // Only the table reference is copied, so alt moves go into the same arrays as normal
            // moves and are told apart by the AltMove bit.
            return new MoveTableBuilder<T>()
            {
                moveTable = this.moveTable,
                buildInFlags = MoveFlags.AltMove
            };
        }

        #region Add Move machinery
        public int Add<TState>(MoveFlags flags,
            InputState previousInput,
            InputState currentInput,
            byte priorMoveIndex = 255,
            Type fromState = null,
            Character.MethodTable.MoveConditionDelegate condition = null,
            Character.MethodTable.MoveFindVictimsDelegate findVictims = null) where TState : IXNOLIX.Engine.StateProvider.State, new()
        {
            // Every Add overload passes a charge time of 0 and no stateless action. Only
            // AddChargeMove and AddStatelessAction set those.
            return this.moveTable.Add(
                    state: StateProvider.GetState<T, TState>(),
                    currentInput: currentInput,
                    previousInput: previousInput,
                    priorMoveIndex: priorMoveIndex,
                    flags: flags | this.buildInFlags,
                    fromState: fromState,
                    moveCondition: condition,
                    moveFindVictims: findVictims,
                    chargeFrames: default(int),
                    statelessAction: null
                );
        }
        public int Add<TState>(MoveFlags flags,
            InputState currentInput,
            byte priorMoveIndex = 255,
            Type fromState = null,
            Character.MethodTable.MoveConditionDelegate condition = null,
            Character.MethodTable.MoveFindVictimsDelegate findVictims = null) where TState : IXNOLIX.Engine.StateProvider.State, new()
        {
            // Without a previous input this overload stores 0, which means the move is triggered
            // by the current input alone.
            return this.moveTable.Add(
                    state: StateProvider.GetState<T, TState>(),
                    currentInput: currentInput,
                    previousInput: (InputState)0,
                    priorMoveIndex: priorMoveIndex,
                    flags: flags | this.buildInFlags,
                    fromState: fromState,
                    moveCondition: condition,
                    moveFindVictims: findVictims,
                    chargeFrames: default(int),
                    statelessAction: null
                );
        }
        public int Add<TState>(MoveFlags flags,
            PlayerButton currentInput,
            byte priorMoveIndex = 255,
            Type fromState = null,
            Character.MethodTable.MoveConditionDelegate condition = null,
            Character.MethodTable.MoveFindVictimsDelegate findVictims = null
            )
            where TState : IXNOLIX.Engine.StateProvider.State, new()
        {
            // A PlayerButton is converted with AsInput, so button-based moves are stored in the
            // same InputState form as input-based ones.
            return this.moveTable.Add(
                    state: StateProvider.GetState<T, TState>(),
                    currentInput: currentInput.AsInput(),
                    previousInput: (InputState)0,
                    priorMoveIndex: priorMoveIndex,
                    flags: flags | this.buildInFlags,
                    fromState: fromState,
                    moveCondition: condition,
                    moveFindVictims: findVictims,
                    chargeFrames: default(int),
                    statelessAction: null
                );
        }
        public int Add<TState>(MoveFlags flags,
            PlayerButton previousInput, PlayerButton currentInput,
            byte priorMoveIndex = 255,
            Type fromState = null,
            Character.MethodTable.MoveConditionDelegate condition = null,
            Character.MethodTable.MoveFindVictimsDelegate findVictims = null)
            where TState : IXNOLIX.Engine.StateProvider.State, new()
        {
            return this.moveTable.Add(
                    state: StateProvider.GetState<T, TState>(),
                    currentInput: currentInput.AsInput(),
                    previousInput: previousInput.AsInput(),
                    priorMoveIndex: priorMoveIndex,
                    flags: flags | this.buildInFlags,
                    fromState: fromState,
                    moveCondition: condition,
                    moveFindVictims: findVictims,
                    statelessAction: null,
                    chargeFrames: default(int)
                );
        }

        /// <summary>
        /// The state passed is null, so MoveTable.Add skips all state-derived data, and the move's
        /// name comes from the delegate's method name.
        /// </summary>
        public int AddStatelessAction(StatelessActionDelegate statelessAction, 
            MoveFlags flags,
            InputState previousInput, InputState currentInput,
            byte priorMoveIndex = 255,
            Type fromState = null,
            Character.MethodTable.MoveConditionDelegate moveCondition = null,
            Character.MethodTable.MoveFindVictimsDelegate moveFindVictims = null)
        {
            return this.moveTable.Add(
                state: null,
                currentInput: currentInput,
                previousInput: previousInput,
                priorMoveIndex: priorMoveIndex,
                flags: flags | this.buildInFlags,
                fromState: fromState,
                moveCondition: moveCondition,
                moveFindVictims: moveFindVictims,
                chargeFrames: default(int),
                statelessAction: statelessAction);
        }

        public int AddChargeMove<TState>(MoveFlags flags,
            PlayerButton playerButton, int chargeFrames)
            where TState : IXNOLIX.Engine.StateProvider.State, new()
        {
            // Only Punch and Kick can be charged. Any other button returns -1 and adds nothing, so
            // callers must not use the result as an index without checking it.
            if (playerButton == PlayerButton.Punch)
                flags |= MoveFlags.PunchCharge;
            else if (playerButton == PlayerButton.Kick)
                flags |= MoveFlags.KickCharge;
            else
                return -1;

            // A charge move always starts a sequence (prior 255) and has no previous input. Its
            // charge flag makes MoveTable.Add update that button's min and max charge frames and
            // store chargeFrames in ExtraData.
            return this.moveTable.Add(
                state: StateProvider.GetState<T, TState>(),
                currentInput: playerButton.AsInput(),
                previousInput: default(InputState),
                flags: flags | this.buildInFlags,
                priorMoveIndex: 255,
                chargeFrames: chargeFrames,
                fromState: null,
                moveCondition: null,
                moveFindVictims: null,
                statelessAction: null);
        }
        #endregion
    }
}
