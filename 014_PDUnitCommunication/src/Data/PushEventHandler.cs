using PDUnit.Communication.Data;
using System;

namespace PDUnit.Communication.Data
{
    /// <summary>
    /// Delegate for the <see cref="PushEventArgs"/>.
    /// </summary>
    public delegate void PushEventHandler(object sender, PushEventArgs e);
}
