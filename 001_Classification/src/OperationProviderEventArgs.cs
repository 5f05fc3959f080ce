/*
 * Carries one read-only progress value to handlers of an operation event.
 */
using System;

namespace Classification
{
    public class OperationProviderEventArgs : EventArgs
    {
        public OperationProviderEventArgs(double progress)
        {
            Progress = progress;
        }

        public double Progress { get; }
    }
}
