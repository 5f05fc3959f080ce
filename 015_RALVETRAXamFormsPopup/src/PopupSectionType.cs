/*
 * Names the parts of a popup, with NotSet as the zero default.
 */
using System;

namespace RALVETRA.XamForms.Popup
{
    [Flags]
    public enum PopupSectionType
    {
        NotSet,
        Border,
        Backdrop,
        Header,
        Body,
        Footer
    }
}
