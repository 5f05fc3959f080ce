using PDUnit.Communication.Data;
using System;

namespace PDUnit.Communication.Data
{
    /// <summary>
    /// Delegate for the <see cref="StreamEventArgs"/>.
    /// </summary>
    public delegate void StreamEventHandler(object sender, StreamEventArgs e);
}
