using System;

namespace IXNOLIX.Engine
{
    /// <summary>
    /// The MethodTable field a state method fills; the same word ends a State_X_Kind method name.
    /// </summary>
    public enum StateMethodType
    {
        BeginState,
        Update,
        EndState,
        AnimationTriggers,
        MoveCondition,
        MoveFindVictims,
        MovePrediction,
        AddVictimContextTo,
    }

    /// <summary>
    /// Binds a method to a state and kind explicitly, whatever the method is called.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class StateMethodAttribute : Attribute
    {
        public readonly Type state;
        public readonly StateMethodType type;

        public StateMethodAttribute(Type state, StateMethodType type)
        {
            this.state = state;
            this.type = type;
        }
    }

    /// <summary>
    /// Marks the static SetupMoveTable method that MoveTable.SetupCharacterMoveTables calls.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MoveTableSetupAttribute : Attribute
    {
    }
}
