/*
 * Drives an ambulator purely from its own navigator each tick, with no move preference;
 * IHasNavigator exposes that navigator so other code can give it goals.
 */
using Pixel3D.Animations;
using fwd.rollback;
using IXNOLIX.Engine.Actors;
using IXNOLIX.Engine.Audio;
using IXNOLIX.Engine.Controllers;
using IXNOLIX.Engine.Navigation;

namespace IXNOLIX.Engine.AI
{
    internal class NavigationTestController : IController, IHasNavigator
    {
        public readonly Navigator navigator = new Navigator();

        Navigator IHasNavigator.GetNavigator()
        {
            return this.navigator;
        }

        public InputState Update(UpdateContext updateContext, Ambulator owner, InputState lastInput)
        {
            return this.navigator.Update(updateContext, owner, lastInput, MovePreference.None);
        }
    }
}
