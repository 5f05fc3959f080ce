/*
 * Declares the handler signature for events that carry a CommunicationErrorEventArgs.
 */
namespace PDUnit.Communication
{
    public delegate void CommunicationErrorEventHandler(object sender, CommunicationErrorEventArgs e);
}
