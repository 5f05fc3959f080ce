using System;
using System.Collections.Generic;
using PDUnit.Communication;

namespace PDUnit
{
    /// <summary>
    /// Frames cut from one chunk of bytes the device sent.
    /// </summary>
    public class FremeReceicedEventArgs : EventArgs
    {
        public FremeReceicedEventArgs(List<Frame> frames)
        {
            Frames = frames;
        }

        public List<Frame> Frames { get; }
    }
}
