/*
 * Tracks one player's recent button presses so two-step commands can be recognised. Update runs
 * once per tick with the raw input, and it groups presses that land within 5 ticks of each other
 * into currentInput. An older group is pushed into previousInput. MatchPress compares those two
 * groups with a command's two button patterns. A match counts only while a press is pending and
 * fresh, and ConsumePress clears it so one press drives at most one command. The timer counts
 * ticks since the current group began; it stops at 40, and the next Update then wipes the history.
 */
using fwd.rollback;

namespace IXNOLIX.Engine
{
    public struct InputHistory
    {
        public InputState previousInput;
        public InputState currentInput;
        public byte timer;
        public bool pendingPress, replacement;

        /// <summary>
        /// True for the first 5 ticks after a press, until ConsumePress or an early release (which
        /// forces the timer to 5) turns it off.
        /// </summary>
        public bool AvailablePress
        {
            get
            {
                return pendingPress && timer < 5;
            }
        }

        internal void ConsumePress()
        {
            pendingPress = false;
            replacement = false;
        }

        /// <summary>
        /// Facing left mirrors both patterns with SwapLeftRight. A firstButtons of 0 means a
        /// one-step command, so previousInput is not checked. Both comparisons use the same mask,
        /// so bits outside it never decide a match.
        /// </summary>
        public bool MatchPress(InputState firstButtons, InputState secondButtons, bool facingLeft)
        {
            if (facingLeft)
            {
                firstButtons = firstButtons.SwapLeftRight();
                secondButtons = secondButtons.SwapLeftRight();
            }

            var mask = GetFilterMask(firstButtons, secondButtons);

            if (firstButtons == 0 || (previousInput & mask) == firstButtons)
            {
                if ((currentInput & mask) == secondButtons)
                {
                    return AvailablePress;
                }
            }

            return false;
        }

        /// <summary>
        /// Left and Right are dropped from the mask unless either pattern has bit 0 or bit 1 set;
        /// then both low bits come back. For example, bothButtons = 0x2 gives dirs = (0x2 | 0x1)
        /// &amp; 0x01 = 1 and dirMask = 0x3. All other buttons always stay in the mask.
        /// </summary>
        public static InputState GetFilterMask(InputState firstButtons, InputState secondButtons)
        {
            var bothButtons = firstButtons | secondButtons;
            var dirs = ((uint)bothButtons | ((uint)bothButtons >> 1)) & 0x01;
            var dirMask = (InputState)(dirs | (dirs << 1));
            var nonDirButtonMask = bothButtons & ~(InputState.Left | InputState.Right);
            var mask = (InputState)(~(InputState.Left | InputState.Right)) | dirMask | nonDirButtonMask;
            return mask;
        }

        public void Reset()
        {
            previousInput = 0;
            currentInput = 0;
            timer = 0;
            pendingPress = false;
            replacement = false;
        }

        public void Update(PlayerInput input)
        {
            // When the timer is already 40, this tick clears the history but leaves the timer at
            // 40, so the next press starts a fresh group at timer 0.
            if (timer < 40)
            {
                timer++;
            }
            else//the history has expired or was manually cleared, start new
            {
                currentInput = 0;
                previousInput = 0;
                pendingPress = false;
                replacement = false;
            }

            // XOR finds the bits that changed since last tick; the AND keeps those now down
            // (pressed) or those that were down (released).
            var pressedButtons = (input.current ^ input.last) & input.current;//newly pressed
            var releasedButtons = (input.current ^ input.last) & input.last;//newly released

            // Releasing a button of the current group early ends its window, so later presses
            // start a new group instead of joining this one.
            if ((releasedButtons & currentInput) != 0 && timer < 5)//if the buttons release that just started was pressed this tick, make sure it can't input another command by expiring it
            {
                timer = 5;
            }

            if (pressedButtons != 0)
            {
                if (currentInput == 0)//it's a new combo
                {
                    currentInput = pressedButtons;
                    timer = 0;
                }
                else if (timer < 5)//if a button is newly pressed shortly after the current input, then append them
                {
                    currentInput |= pressedButtons;
                    
                    // replacement marks that a press already consumed has been widened by more
                    // buttons.
                    if (!pendingPress)
                    {
                        replacement = true;
                    }
                }
                else
                {
                    previousInput = currentInput;
                    currentInput = pressedButtons;
                    timer = 0;
                }

                pendingPress = true;
            }
        }
    }
}
