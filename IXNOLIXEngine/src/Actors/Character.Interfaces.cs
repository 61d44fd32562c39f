namespace IXNOLIX.Engine.Actors
{
    /// <summary>
    /// Marker interfaces that states carry; code tests CurrentState against them.
    /// </summary>
    public abstract partial class Character
    {
        public interface IAmDowned
        {
        }

        /// <summary>
        /// The AI prefers other targets while the character is in such a state.
        /// </summary>
        public interface IWhenAiDeprioritiseTarget
        {
        }

        /// <summary>
        /// The AI drops the character as its target.
        /// </summary>
        public interface IWhenAiLoseTarget
        {
        }

        public interface IAmInvisibleToAi
        {
        }

        public interface IAmFaceUp
        {
        }

        public interface IAmFaceDown
        {
        }

        public interface IAmBeingKnockedDown
        {
        }

        public interface IAmBeingHurt
        {
        }

        public interface IAmBeingFullNelsoned
        {
        }

        public interface IAmGettingUp
        {
        }

        public interface IAmGrabbing
        {
        }

        public interface IAmVulnerable
        {
        }

        public interface IAmHiding
        {
        }

        public interface ICastNoShadow
        {
        }

        public interface IBlockHits
        {
        }

        /// <summary>
        /// Recovery of special power is paused.
        /// </summary>
        public interface ICantRecoverSpecial
        {
        }

        /// <summary>
        /// A character left in such a state is set back to a general state when it respawns.
        /// </summary>
        public interface INeedToResetAfterRespawning
        {
        }

        /// <summary>
        /// The character is not moved by others' pushing.
        /// </summary>
        public interface IDontMove
        {
        }

        /// <summary>
        /// Attack states left out of the move list shown to players.
        /// </summary>
        public interface IIgnoreMoveList
        {
        }

        public interface IAmAThrowingAttack
        {
        }

        /// <summary>
        /// Hits again on every frame change while the victim stays pinned.
        /// </summary>
        public interface IAmAPinnedAttack
        {
        }

        /// <summary>
        /// A state that hands over to a fall and then a land state (the Split... states).
        /// </summary>
        public interface IAmASplitMove
        {
        }

        public interface IAmASplitAttackStart : IAmAttacking, IAmASplitMoveStart
        {
        }

        public interface IAmASplitAttackFall : IAmAttacking, IAmASplitMoveFall
        {
        }

        /// <summary>
        /// From these states a block push can be done in the air.
        /// </summary>
        public interface ICanAirPush
        {
        }
    }
}

namespace IXNOLIX.Engine.Actors.Heroes
{
    public interface IAcrotacticsStates
    {
    }

    public interface IAcroVertical
    {
    }

    public interface IBrokenPropeller
    {
    }
}

namespace IXNOLIX.Engine.Actors.Bosses
{
    public interface IAmATackle
    {
    }

    public interface IWindmillCanRepeat
    {
    }
}
