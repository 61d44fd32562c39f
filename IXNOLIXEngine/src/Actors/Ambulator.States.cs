namespace IXNOLIX.Engine.Actors
{
    public abstract partial class Ambulator
    {
        /// <summary>
        /// A fall tick with an ordinary fall's gravity: -102 after a user jump, else -40.
        /// </summary>
        protected void FallingTick(UpdateContext updateContext)
        {
            FallingTick(updateContext, didUserJump ? -102 : -40);
        }

        public interface ICantBeGrabbed
        {
        }

        /// <summary>
        /// Marks states in which the controller's input is not acted on.
        /// </summary>
        public interface ICantRespondToOutsideInput
        {
        }

        /// <summary>
        /// Marks states in which attacks pass through the actor.
        /// </summary>
        public interface ICantBeHit
        {
        }

        /// <summary>
        /// Marks states in which hits land but do no damage.
        /// </summary>
        public interface ICantBeHurt
        {
        }

        /// <summary>
        /// Marks states of an actor standing on another actor.
        /// </summary>
        public interface IAmOnSomeone
        {
        }

        /// <summary>
        /// Marks states in which others may land on and stand on this actor.
        /// </summary>
        public interface ICanBeJumpedOn
        {
        }

        /// <summary>
        /// Marks states in which the AI may turn the actor.
        /// </summary>
        public interface IAiCanChangeFacing
        {
        }

        public interface IAmLanding
        {
        }

        public interface IAmClimbing
        {
        }
    }
}
