using PDUnit.Communication.Data;

namespace PDUnit.Communication.Data
{
    /// <summary>
    /// The <see cref="StreamReceiverEventArgs"/> signature delegate.
    /// </summary>
    public delegate void StreamReceiverEventHandler(object sender, StreamReceiverEventArgs e);
}
