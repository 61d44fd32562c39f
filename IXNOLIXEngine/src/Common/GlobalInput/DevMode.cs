/*
 * Tracks the active developer mode, starting at None; pressing a mode's key selects that mode, and
 * pressing it again toggles the help display.
 */
using Microsoft.Xna.Framework.Input;

namespace Common.GlobalInput
{
	public class DevMode
	{
		static DevMode()
		{
			Current = DevModes.None;
		}

		static public DevModes Current { get; set; }

		public static void Update()
		{
		}

		static void ModeKeyHelper(Keys key, DevModes mode)
		{
			if (Input.KeyWentDown(key))
			{
				if (Current == mode)
				{
					DevKey.ShowHelp = !DevKey.ShowHelp;
				}
				else
				{
					DevKey.ShowHelp = false;
				}
				Current = mode;
			}
		}
	}
}
