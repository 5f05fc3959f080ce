using System;

namespace PDUnit.Communication
{
    public class ServerInfoEventArgs : EventArgs
    {
        public ServerInfoEventArgs(ServerInfo info)
        {
            Info = info;
        }

        public ServerInfo Info { get; }
    }
}
