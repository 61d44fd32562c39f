using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Common.GlobalInput
{
    /// <summary>
    /// Keyboard and mouse as read by Update once per frame. The previous frame's keyboard is kept,
    /// so a key "went down" only on the frame it was pressed.
    /// </summary>
    public static class Input
    {
        static KeyboardState keyboard, lastKeyboard;
        static MouseState mouse;

        public static void Update()
        {
            lastKeyboard = keyboard;
            keyboard = Keyboard.GetState();
            mouse = Mouse.GetState();
        }

        public static bool Control => keyboard.IsKeyDown(Keys.LeftControl) || keyboard.IsKeyDown(Keys.RightControl);
        static bool Shift => keyboard.IsKeyDown(Keys.LeftShift) || keyboard.IsKeyDown(Keys.RightShift);
        static bool Alt => keyboard.IsKeyDown(Keys.LeftAlt) || keyboard.IsKeyDown(Keys.RightAlt);

        static Modifiers HeldModifiers =>
            (Control ? Modifiers.Control : Modifiers.None) | (Shift ? Modifiers.Shift : Modifiers.None) | (Alt ? Modifiers.Alt : Modifiers.None);

        public static bool KeyWentDown(Keys key)
        {
            return keyboard.IsKeyDown(key) && lastKeyboard.IsKeyUp(key);
        }

        /// <summary>
        /// The held modifiers must be exactly these, so Alt+S does not also fire a plain S key.
        /// </summary>
        public static bool KeyWentDown(Keys key, Modifiers modifiers)
        {
            return KeyWentDown(key) && HeldModifiers == modifiers;
        }

        public static Point MousePosition => mouse.Position;

        public static bool IsLeftMouseDown => mouse.LeftButton == ButtonState.Pressed;
    }
}
