using System;

namespace TCPChannel.IO
{
    public delegate void ReadData(IPort sender, byte[] buffer);

    public delegate void ChangeActive(IPort sender);

    public delegate void Error(IPort sender, Exception e);

    public delegate void ClientStateChange(IPort sender, IPort client);
}
