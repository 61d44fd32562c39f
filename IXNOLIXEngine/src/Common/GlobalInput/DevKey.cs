/*
 * Collects developer hotkeys and builds an on-screen help text from them. Each frame, StartFrame
 * clears the list. Toggle and WentDown then test their key only when its mode is active, and they
 * record it for help only while ShowHelp is set. GenerateHelpText formats whatever was recorded,
 * followed by fixed sections for the loop recorder and the mode keys. The help therefore shows the
 * keys of the current frame only if StartFrame ran before those calls and GenerateHelpText ran
 * after them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework.Input;
using Keys = Microsoft.Xna.Framework.Input.Keys;

namespace Common.GlobalInput
{
    public static class DevKey
    {
        /// <summary>
        /// One help entry. value is optional extra text printed in parentheses after the name, such
        /// as "on" or "off" for toggles.
        /// </summary>
        private struct KeyInfo
        {
            public DevModes mode;
            public Keys key;
            public Modifiers modifiers;
            public string name;
            public string value;
        }

        /// <summary>
        /// Shared per-frame list. It is filled only while ShowHelp is true and is emptied only by
        /// StartFrame, so skipping StartFrame makes entries pile up and repeat in the help.
        /// </summary>
        private static List<KeyInfo> collectedKeys = new List<KeyInfo>();
        private static StringBuilder helpText = new StringBuilder();

        public static bool ShowHelp { get; set; }

        public static void StartFrame()
        {
            collectedKeys.Clear();
        }

        private static void AddKey(
            DevModes mode,
            Keys key,
            Modifiers modifiers,
            string name,
            string value = null)
        {
            collectedKeys.Add(new KeyInfo
            {
                mode = mode,
                key = key,
                modifiers = modifiers,
                name = name,
                value = value
            });
        }

        /// <summary>
        /// Reuses one static StringBuilder, so the returned builder is overwritten by the next call
        /// and should not be kept.
        /// </summary>
        public static StringBuilder GenerateHelpText()
        {
            helpText.Clear();
            helpText.Append("Current Mode = ");
            helpText.AppendLine(DevMode.Current.ToString());

            // Starting at None means entries whose mode is None print without a leading separator.
            // Each later change of mode prints one dashed line before its group.
            DevModes lastMode = DevModes.None;
            // Sorting by mode first keeps every mode's keys together, so the separator logic above
            // prints exactly one line per group.
            foreach (KeyInfo key in collectedKeys.OrderBy(ki => ki.mode).ThenBy(ki => ki.key).ThenBy(ki => ki.modifiers))
            {
                if (lastMode != key.mode)
                {
                    lastMode = key.mode;
                    helpText.AppendLine("-----------------------------");
                }

                // Prefixes always come in the order Ctrl, Alt, Shift. For example, Control|Shift
                // on a key named "R" with name "Reload" gives "[Ctrl]+[Shift]+[R]: Reload".
                if ((key.modifiers & Modifiers.Control) != Modifiers.None)
                {
                    helpText.Append("[Ctrl]+");
                }

                if ((key.modifiers & Modifiers.Alt) != Modifiers.None)
                {
                    helpText.Append("[Alt]+");
                }

                if ((key.modifiers & Modifiers.Shift) != Modifiers.None)
                {
                    helpText.Append("[Shift]+");
                }
                
                helpText.Append("[");
                // The display name is looked up by the key enum's integer value.
                helpText.Append(KeyNames.names[(int)key.key]);
                helpText.Append("]: ");
                helpText.Append(key.name);

                if (key.value != null)
                {
                    helpText.Append(" (");
                    helpText.Append(key.value);
                    helpText.Append(")");
                }


                helpText.AppendLine();
            }

            // The sections below are fixed text and do not depend on the registered keys.
            helpText.AppendLine();
            helpText.AppendLine("Loop Recorder:");
            helpText.AppendLine("-----------------------------");
            helpText.AppendLine("[Ctrl]+[0-9]: Record loop slot");
            helpText.AppendLine("[Ctrl]+[Shift]+[0-9]: Record snapshot (no input)");
            helpText.AppendLine("[0-9]: Select loop slot");
            helpText.AppendLine("[\\]: Load and play loop slot");
            helpText.AppendLine("[Backspace]: Stop all playing and recording loops");

            helpText.AppendLine();
            helpText.AppendLine();
            helpText.AppendLine("MODES:");
            helpText.AppendLine("---------");
            helpText.AppendLine("F1: None");
            helpText.AppendLine("F2: Network");
            helpText.AppendLine("F3: Gameplay");
            helpText.AppendLine("F4: Display");
            helpText.AppendLine("F5: Simple Editor");
            helpText.AppendLine("F6: Story");
            helpText.AppendLine("F7: AI");
            helpText.AppendLine("(Press again to toggle help)");
            return helpText;
        }

        /// <summary>
        /// Active when mode is None, which is always active, or when mode shares any flag with
        /// DevMode.Current. The help records the value as it was before this frame's press flips
        /// it.
        /// </summary>
        public static void Toggle(DevModes mode, Keys key, Modifiers modifiers, string name, ref bool value)
        {
            if (mode == DevModes.None || (DevMode.Current & mode) != DevModes.None)
            {
                if (ShowHelp)
                {
                    AddKey(mode, key, modifiers, name, value ? "on" : "off");
                }

                if (Input.KeyWentDown(key, modifiers))
                {
                    value = !value;
                }
            }
        }

        public static void Toggle(DevModes mode, Keys key, string name, ref bool value)
        {
            Toggle(mode, key, Modifiers.None, name, ref value);
        }

        /// <summary>
        /// Returns false without recording a help entry when the mode is inactive. When active, the
        /// help entry is added whether or not the key was pressed.
        /// </summary>
        public static bool WentDown(DevModes mode, Keys key, Modifiers modifiers, string name, string value = null)
        {
            if (mode == DevModes.None || (DevMode.Current & mode) != DevModes.None)
            {
                if (ShowHelp)
                {
                    AddKey(mode, key, modifiers, name, value);
                }

                return Input.KeyWentDown(key, modifiers);
            }
            return false;
        }

        public static bool WentDown(DevModes mode, Keys key, string name, string value=null)
        {
            return WentDown(mode, key, Modifiers.None, name, value);
        }
    }
}
