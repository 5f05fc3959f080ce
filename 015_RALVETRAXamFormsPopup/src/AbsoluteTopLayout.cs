/*
 * An absolute layout whose BringToFront call is passed on to a handler that the caller assigns.
 */
using System;
using Xamarin.Forms;

namespace RALVETRA.XamForms.Popup
{
    public class AbsoluteTopLayout : AbsoluteLayout
    {
        #region PROPERTIES

        public Action BringToFrontHandler { get; set; }

        public AbsoluteTopLayout()
        {
        }

        #endregion PROPERTIES

        public void BringToFront()
        {
            // Does nothing while no handler is assigned.
            BringToFrontHandler?.Invoke();
        }
    }
}
