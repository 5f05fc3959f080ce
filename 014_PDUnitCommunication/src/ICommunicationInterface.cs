/*
 * A disposable byte-level connection that writes raw byte arrays and raises events for received
 * data and errors. It also exposes its connection state, a Nagle no-delay switch and the attached
 * user.
 */
using System;
using PDUnit.Communication.Auth;

namespace PDUnit.Communication
{
    public interface ICommunicationInterface : IDisposable
    {
        bool NagleNoDelay { get; set; }
        void Write(byte[] data);
        event CommunicationInterfaceEventHandler DataReceived;
        event CommunicationErrorEventHandler Error;
        UserInfo UserInfo { get; set; }
        bool Connected { get; }
    }
}
