/*
 * Declares the handler signature for events that carry a CommunicationInterfaceEventArgs.
 */
namespace PDUnit.Communication
{
    public delegate void CommunicationInterfaceEventHandler(object sender, CommunicationInterfaceEventArgs e);
}
