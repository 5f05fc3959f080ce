using JalvaRel.IO;
using System.Threading.Tasks;

namespace PDUnit.Views
{
    /// <summary>
    /// This interface adds destroy method to the browser page
    /// </summary>
    interface IBrowserPageDestroy : IBrowserPage
    {
        /// <summary>
        /// This method is called before BrowserPage View Model destroy
        /// </summary>
        /// <returns>bool value to cancel destroy if any required (unsaved files)</returns>
        Task<bool> Destroy();
    }
}
