using fwd.rollback;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using IXNOLIX.Engine;
using IXNOLIX.Engine.LocalData;
using IXNOLIX.Screens;

namespace IXNOLIX
{
    /// <summary>
    /// Reads the keyboard and the four game pads through the bindings in the local settings.
    /// </summary>
    public static class InputMapping
    {
        /// <summary>
        /// Player N gets row N of the active keyboard profile and game pad N through its own
        /// profile. While the window has lost the focus every player holds only LostFocus; while a
        /// pure local screen is open, the player it serves (all, if it serves no one) holds only
        /// InLocalUI, as that input belongs to the screen.
        /// </summary>
        public static MultiInputState GetMultiInputState(LocalSettings localSettings, bool lostFocus, LocalScreen localScreen)
        {
            InputBindings bindings = localSettings.inputBindings;
            KeyboardProfile keyboardProfile = bindings.KeyboardProfiles[bindings.KeyboardProfileIndex];
            KeyboardState keyboard = Keyboard.GetState();

            MultiInputState result = new MultiInputState();
            for (int i = 0; i < 4; i++)
            {
                InputState input = InputState.None;
                foreach (PlayerButtonAndKey binding in keyboardProfile.KeyboardMap[i])
                {
                    if (keyboard.IsKeyDown(binding.Value))
                        input |= binding.Key.AsInput();
                }

                GamePadState gamePad = GamePad.GetState((PlayerIndex)i);
                foreach (PlayerButtonAndButton binding in bindings.GamePadProfiles[bindings.GamePadProfileIndices[i]].GamePadMap)
                {
                    if (gamePad.IsButtonDown(binding.Value))
                        input |= binding.Key.AsInput();
                }

                if (lostFocus)
                    input = PlayerButton.LostFocus.AsInput();
                else if (localScreen != null && (localScreen.ControllingPlayer == null || (int)localScreen.ControllingPlayer == i))
                    input = PlayerButton.InLocalUI.AsInput();

                result[i] = input;
            }
            return result;
        }
    }
}
