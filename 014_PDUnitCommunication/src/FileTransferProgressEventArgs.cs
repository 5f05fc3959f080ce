using System;

namespace PDUnit.Communication
{
    /// <summary>
    /// Progress of a transfer, from 0 to 1.
    /// </summary>
    public class FileTransferProgressEventArgs : EventArgs
    {
        public FileTransferProgressEventArgs(double progress)
        {
            Progress = progress;
        }

        public double Progress { get; }
    }
}
