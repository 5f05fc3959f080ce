/*
 * Declares an exception whose parameterless constructor supplies a built-in message telling the
 * developer to place a hidden PopUpInitializer directly on the ContentPage. The other two
 * constructors pass a caller's message, and optionally an inner exception, straight to the base
 * Exception.
 */
using System;

namespace RALVETRA.XamForms.Popup
{
    /// <summary>
    /// Exception that will appear if the PopUp could'nt intercept the PopOver events
    /// </summary>
    public class PopUpNotInitializedException : Exception
    {
        /// <summary>
        /// The parts are joined with CRLF pairs, so the text keeps its paragraph breaks wherever it
        /// is shown verbatim.
        /// </summary>
        private const string ErrorMessage = "The TemplatedPicker could'nt get initialized!" +
                                            "\r\n\r\n" +
                                            "If the Picker is part of a dynamically loaded ressource - like in a ListView-Template - you need an empty invisble Picker on your the ContentPage!" +
                                            "\r\n" +
                                            "This invisible Picker is needed directly on the Page to intercept the appearing events correctly to be able to create an overlay on the Page." +
                                            "\r\n\r\n" +
                                            "Simply create a <PopUpInitializer IsVisible=\"False\" /> on directly your ContentPage to make an initialisation possible!\r\n";

        public PopUpNotInitializedException()
            : base(ErrorMessage)
        {
        }

        /// <summary>
        /// The built-in ErrorMessage is not used here; the caller's text replaces it entirely.
        /// </summary>
        public PopUpNotInitializedException(string message)
            : base(message)
        {
        }

        public PopUpNotInitializedException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
