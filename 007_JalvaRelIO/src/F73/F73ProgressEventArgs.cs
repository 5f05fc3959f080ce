/*
 * Event data carrying one progress value, fixed at construction because its setter is private.
 */
using System;

namespace JalvaRel.IO.F73
{
    public class F73ProgressEventArgs : EventArgs
    {
        public F73ProgressEventArgs(double progress)
        {
            Progress = progress;
        }

        public double Progress { get; private set; }
    }
}
