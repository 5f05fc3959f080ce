using System;
using System.Threading.Tasks;

namespace JalvaRel.BLE.Gui
{
    /// <summary>Shows an error (a page's OutError) and completes when the user has seen it.</summary>
    public delegate Task AsyncErrorHandler(Exception exception);
}
