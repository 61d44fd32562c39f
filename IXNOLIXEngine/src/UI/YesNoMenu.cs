/*
 * Confirmation menu whose choices use the Yes and No tag sets; all other behaviour comes from
 * ConfirmMenu.
 */
using Pixel3D;

namespace IXNOLIX.Engine.UI
{
    public class YesNoMenu : ConfirmMenu
    {
        #region CONSTANTS
        protected override TagSet AffirmativeTags => new TagSet(Symbols.Yes);
        protected override TagSet NegativeTags => new TagSet(Symbols.No);
        #endregion CONSTANTS

        public YesNoMenu(Position position) : base(position)
        { }
    }
}
