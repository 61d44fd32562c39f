/*
 * Builds chained move sequences (combos) in a MoveTable, one step per call. Each Sequence call
 * looks for an entry that already follows this sequencer's prior move with the same state,
 * filtered flags and input pair. If one is found it is reused, otherwise a new entry is added
 * through the builder. Either way the call returns a new sequencer whose priorMoveIndex is that
 * entry, so chained calls form a tree in which sequences with a common prefix share their early
 * entries. The struct is immutable: AddFlags and Sequence return new values and leave the original
 * unchanged.
 */
using fwd.rollback;
using IXNOLIX.Engine.Actors;

namespace IXNOLIX.Engine
{
    public struct MoveSequencer<T> where T : StateProvider
    {
        /// <summary>
        /// Only these bits of a stored move's flags are compared with moveFlags. Bits that
        /// MoveTable.Add sets by itself, such as HasMoveCondition, therefore do not stop a match.
        /// </summary>
        public const MoveFlags validSequencerFlags = MoveFlags.Grounded | MoveFlags.Airborne | MoveFlags.Weapon | MoveFlags.Running | MoveFlags.GrappleFront | MoveFlags.GrappleBack | MoveFlags.FullNelson | MoveFlags.AltMove | MoveFlags.CurrentAnimationDone | MoveFlags.IsOnGround | MoveFlags.IsInAir;
        public readonly MoveTableBuilder<T> moveTableBuilder;
        public readonly MoveFlags moveFlags;
        /// <summary>
        /// 255 means no prior move, so this is the start of a sequence.
        /// </summary>
        public readonly byte priorMoveIndex;
        public MoveSequencer(MoveTableBuilder<T> moveTableBuilder, MoveFlags moveFlags, byte priorMoveIndex = 255)
        {
            this.moveTableBuilder = moveTableBuilder;
            this.moveFlags = moveFlags;
            this.priorMoveIndex = priorMoveIndex;
        }

        public MoveSequencer<T> AddFlags(MoveFlags addFlags)
        {
            return new MoveSequencer<T>(moveTableBuilder, this.moveFlags | addFlags, this.priorMoveIndex);
        }

        public MoveSequencer<T> Sequence<TState>(InputState previousInput, InputState currentInput)
            where TState : IXNOLIX.Engine.StateProvider.State, new()
        {
            var moveTable = this.moveTableBuilder.moveTable;

            var state = StateProvider.GetState<T, TState>();

            // With a prior move at index p, only entries above p are searched, because children
            // are always added after their parent. With no prior move the search starts at -1 and
            // covers the whole table. For example, with prior 3 and count 10, indices 9 down to 4
            // are checked.
            var searchStart = this.priorMoveIndex != 255 ? this.priorMoveIndex : -1;
            for (var i = moveTable.count - 1; i > searchStart; i--)
            {
                // States are compared by reference, so a match requires GetState to return the
                // same object for this T and TState pair.
                if (moveTable.priorMoveIndex[i] == this.priorMoveIndex &&
                    (moveTable.flags[i] & validSequencerFlags) == this.moveFlags &&
                    object.ReferenceEquals(moveTable.states[i], state) && 
                    moveTable.input[i].previousInput == previousInput &&
                    moveTable.input[i].currentInput == currentInput)
                {
                    // The entry's index becomes the prior move of the returned sequencer, so the
                    // next Sequence call extends this chain.
                    return new MoveSequencer<T>(moveTableBuilder, this.moveFlags, (byte)i);
                }
            }

            // This goes through the builder rather than straight to the table, so the builder's
            // built-in flags are also added to the stored entry.
            var addedIndex = this.moveTableBuilder.Add<TState>(this.moveFlags, previousInput, currentInput, this.priorMoveIndex);
            return new MoveSequencer<T>(moveTableBuilder, this.moveFlags, (byte)addedIndex);
        }
        /// <summary>
        /// Overloads with no previous input pass 0 for it. PlayerButton overloads convert each
        /// button with AsInput before matching.
        /// </summary>
        public MoveSequencer<T> Sequence<TState>(InputState currentInput)
            where TState : IXNOLIX.Engine.StateProvider.State, new()
        {
            return this.Sequence<TState>((InputState)0, currentInput);
        }
        public MoveSequencer<T> Sequence<TState>(PlayerButton previousInput, PlayerButton currentInput)
            where TState : IXNOLIX.Engine.StateProvider.State, new()
        {
            return this.Sequence<TState>(previousInput.AsInput(), currentInput.AsInput());
        }
        public MoveSequencer<T> Sequence<TState>(PlayerButton currentInput)
            where TState : IXNOLIX.Engine.StateProvider.State, new()
        {
            return this.Sequence<TState>((InputState)0, currentInput.AsInput());
        }
    }
}
