using fwd.rollback;
using Pixel3D;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.Controllers
{
    /// <summary>
    /// Gives an ambulator its input each frame, from a player or an AI.
    /// </summary>
    public interface IController
    {
        InputState Update(UpdateContext updateContext, Ambulator ambulator, InputState lastInput);
    }

    /// <summary>
    /// A controller that holds which moves are unlocked (bit i for unlock index i).
    /// </summary>
    public interface IMoveController
    {
        uint UnlockFlags { get; }

        bool IsMoveUnlocked(int moveIndex);
    }

    public interface IHasNavigator
    {
        Navigator GetNavigator();
    }

    /// <summary>
    /// A controller whose character is put back at the last safe position after falling out.
    /// </summary>
    public interface ICanRespawn
    {
        Position LastSafeRespawnPosition { get; set; }
    }
}
