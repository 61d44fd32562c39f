/*
 * Provides an abstract five-row gameplay settings page: language, typing speed, friendly fire,
 * apply changes and reset to defaults. It keeps working copies of the three values and draws them,
 * while subclasses decide how each value steps and how changes are applied, reset or abandoned.
 * SelectItemAt steps a value forward and CancelItemAt steps it back. A call with itemIndex -1
 * instead acts on the parent menu's current row. Position and size are borrowed from the owning
 * options menu.
 */
using System;
using Common;
using Microsoft.Xna.Framework;
using Pixel3D;

namespace IXNOLIX.Engine.UI.Options
{
    public abstract class GameplaySettingsMenu : ISubMenu
    {
        protected readonly GameMenu parent;
        protected readonly OptionsMenu optionsMenu;

        #region editable content

        /// <summary>
        /// Working copies seeded from the constructor. DrawItemAt reads them and the abstract step
        /// methods change them.
        /// </summary>
        protected Language language;
        protected TypingSpeed typeSpeed;
        protected bool friendlyFire;

        /// <summary>
        /// A false result from any of these step methods is returned unchanged by SelectItemAt or
        /// CancelItemAt.
        /// </summary>
        protected abstract bool ToggleFriendlyFire();

        protected abstract bool IncreaseTypeSpeed();

        protected abstract bool NextLanguage();

        protected abstract void ResetToDefaults(IReadOnlyContext context);

        protected abstract void ApplyChanges(IReadOnlyContext context);

        protected abstract bool DecreaseTypeSpeed();

        protected abstract bool PreviousLanguage();

        protected abstract bool TryAbandonChanges(IReadOnlyContext context, IAudioPlayer audioPlayer);

        #endregion

        #region ISubMenu

        public bool IsActive { get { return true; } }
        /// <summary>
        /// All geometry mirrors the owning options menu.
        /// </summary>
        public Pixel3D.Position Position { get { return optionsMenu.Position; } }
        public int Width { get { return optionsMenu.Width; } }
        public int Height { get { return optionsMenu.Height; } }
        public bool DeferLayout { get { return false; } }

        public bool ShouldDrawCaret(int itemIndex)
        {
            return true;
        }

        public void Update(IReadOnlyContext context, Definitions definitions)
        {
        }

        /// <summary>
        /// The five rows match cases 0 to 4 in DrawItemAt and the selection switches.
        /// </summary>
        public int ItemsPerPage { get { return 5; } }
        public int GetCount(Definitions definitions) { return 5; }
        public bool IsCircular { get { return false; } }
        public bool UseLeftRightNavigation { get { return false; } }
        public bool UseLeftRightSelection { get { return true; } }
        public bool UseDefaultPagingInput { get { return false; } }
        public TransitionDirection? Transition { get { return null; } }
        public bool HasBackground { get { return true; } }

        protected GameplaySettingsMenu(GameMenu parent, OptionsMenu optionsMenu, Language language, TypingSpeed typeSpeed, bool friendlyFire)
        {
            this.parent = parent;
            this.optionsMenu = optionsMenu;

            this.language = language;
            this.typeSpeed = typeSpeed;
            this.friendlyFire = friendlyFire;
        }

        public bool TryGetTitle(CustomDrawContext drawContext, out string title, out Color color)
        {
            var l = drawContext.localSettings.language;
            title = drawContext.definitions.GetSingleStringUppercase(Symbols.GameplaySettings, l);
            color = NESColors.ColumbiaBlue;
            return true;
        }

        /// <summary>
        /// Each row is drawn 19 above the incoming position, and itemPosition is then moved 15
        /// down, giving a 15-pixel row pitch. The returned position is the drawn text origin.
        /// </summary>
        public Pixel3D.Position DrawItemAt(int itemIndex, ref Pixel3D.Position itemPosition, Pixel3D.Position context, CustomDrawContext drawContext, bool blink)
        {
            var l = drawContext.localSettings.language;

            var drawStart = itemPosition;
            drawStart.Y -= 19;
            var white = NESColors.White;

            switch (itemIndex)
            {
                case 0:
                {
                    // The language enum name is used as the string key. The row then reads as the
                    // localized language label followed by that value.
                    var str = drawContext.definitions.GetSingleString(this.language.ToString(), l);
                    str = String.Format("{0} {1}", drawContext.definitions.GetSingleString(Symbols.Language, l), str);
                    drawContext.DrawString(drawContext.defaultFont, str, drawStart.ToDisplay, color: white);
                    break;
                }
                case 1:
                {
                    string str;
                    switch (this.typeSpeed)
                    {
                        case TypingSpeed.Slow:
                            str = drawContext.definitions.GetSingleString(Symbols.TypingSpeedSlow, l);
                            break;
                        case TypingSpeed.Medium:
                            str = drawContext.definitions.GetSingleString(Symbols.TypingSpeedMedium, l);
                            break;
                        case TypingSpeed.Fast:
                            str = drawContext.definitions.GetSingleString(Symbols.TypingSpeedFast, l);
                            break;
                        default:
                            // Any typing speed other than the three handled values throws while
                            // drawing.
                            throw new ArgumentOutOfRangeException();
                    }
                    drawContext.DrawString(drawContext.defaultFont, str, drawStart.ToDisplay, color: white);
                    break;
                }
                case 2:
                {
                    var sym = friendlyFire ? Symbols.FriendlyFireOn : Symbols.FriendlyFireOff;
                    var str = drawContext.definitions.GetSingleString(sym, l);
                    drawContext.DrawString(drawContext.defaultFont, str, drawStart.ToDisplay, color: white);
                    break;
                }
                case 3:
                {
                    var applyChangesString = drawContext.definitions.GetSingleString(Symbols.ApplyChanges, l);
                    // The action rows are drawn in the title colour, unlike the white value rows.
                    drawContext.DrawString(drawContext.defaultFont, applyChangesString, drawStart.ToDisplay, color: NESColors.ColumbiaBlue);
                    break;
                }
                case 4:
                {
                    var defaultsString = drawContext.definitions.GetSingleString(Symbols.ResetToDefaults, l);
                    drawContext.DrawString(drawContext.defaultFont, defaultsString, drawStart.ToDisplay, color: NESColors.ColumbiaBlue);
                    break;
                }
            }

            itemPosition.Y -= 15;

            return drawStart;
        }

        public void CustomInput(IReadOnlyContext context, IAudioPlayer audioPlayer, ILocalizationProvider loc, PlayerInput input, int playerIndex)
        {
        }

        public bool OnPreviousItem(IReadOnlyContext context, int previousIndex, IAudioPlayer audioPlayer)
        {
            return true;
        }

        public bool OnNextItem(IReadOnlyContext context, int previousIndex, IAudioPlayer audioPlayer)
        {
            return true;
        }

        public Rectangle? GetItemHitZone(Position start, int itemIndex)
        {
            return null;
        }

        public bool SelectItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions, IAudioPlayer audioPlayer, ILocalizationProvider loc, int playerIndex)
        {
            // An index of -1 means the action comes from the parent's current row. Row 3 applies
            // and row 4 resets. Any other row plays the negative cue and returns false. After
            // apply or reset, -1 matches no case below, so the method returns true.
            if (itemIndex == -1)
            {
                switch (parent.itemIndex)
                {
                    case 3:
                        ApplyChanges(context);
                        break;
                    case 4:
                        ResetToDefaults(context);
                        break;
                    default:
                        audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
                        return false;
                }
            }

            // Rows 3 and 4 have no case here, so a direct select on them returns true without
            // acting.
            switch (itemIndex)
            {
                    // language
                case 0:
                {
                    if (!NextLanguage())
                        return false;
                    break;
                }
                    // typing speed
                case 1:
                {
                    if (!IncreaseTypeSpeed())
                        return false;
                    break;
                }
                case 2:
                {
                    if (!ToggleFriendlyFire())
                        return false;
                    break;
                }
            }

            return true;
        }

        public bool CancelItemAt(int itemIndex, IReadOnlyContext context, Definitions definitions, IAudioPlayer audioPlayer, ILocalizationProvider loc, int playerIndex)
        {
            // An index of -1 attempts to abandon changes and returns false if that is refused.
            // Otherwise it matches no case below and returns true.
            if (itemIndex == -1)
            {
                if (!TryAbandonChanges(context, audioPlayer))
                    return false;
            }


            switch (itemIndex)
            {
                case 0:
                {
                    if (!PreviousLanguage())
                        return false;
                    break;
                }
                case 1:
                {
                    if (!DecreaseTypeSpeed())
                        return false;
                    break;
                }
                // Friendly fire is a two-way toggle, so stepping back toggles it just as select
                // does.
                case 2:
                {
                    if (!ToggleFriendlyFire())
                        return false;
                    break;
                }
            }

            return true;
        }

        /// <summary>
        /// Cleared by PreserveChanges. Nothing in this class sets it to true.
        /// </summary>
        public bool IsDirty { get; set; }

        /// <summary>
        /// Resets the parent menu, then places it on row 2 of the options menu and makes the
        /// options menu its host again.
        /// </summary>
        public void AbandonChanges()
        {
            this.parent.Reset();
            this.parent.itemIndex = (byte)2;
            this.parent.caretIndex = (byte)2;
            this.parent.host = optionsMenu;
        }

        public void PreserveChanges()
        {
            this.IsDirty = false;
        }

        /// <summary>
        /// The negative cue plays only when the abandon attempt succeeds.
        /// </summary>
        public void ExitToParentMenu(IReadOnlyContext context, IAudioPlayer audioPlayer)
        {
            if (TryAbandonChanges(context, audioPlayer))
            {
                audioPlayer.PlayCueGlobal(CueName.NavNegativeSound);
            }
        }

        #endregion
    }
}
