using System.Linq;

namespace PDUnit.Views
{
    /// <summary>
    /// This interface should be implemented by 
    /// pages on which false-values are processed
    /// </summary>
    interface IValueValidChecker
    {
        /// <summary>
        /// recommited values from controls 
        /// in the case of wrong settings
        /// </summary>
        void CommitValues();
    }
}
