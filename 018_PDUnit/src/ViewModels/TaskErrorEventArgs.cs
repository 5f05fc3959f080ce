using System;

namespace PDUnit.ViewModels
{
    /// <summary>
    /// Error raised while a measurement task is processed.
    /// </summary>
    public class TaskErrorEventArgs : EventArgs
    {
        public TaskErrorEventArgs(Exception error)
        {
            Error = error;
        }

        public Exception Error { get; }
    }
}
