namespace PDUnit.Communication.TORROZO
{
    /// <summary>
    /// Set by the user interface, polled by a running transfer: Abort stops it, Retry makes it
    /// reconnect and start over (the transfer clears Retry).
    /// </summary>
    public class CommCancellationToken
    {
        private volatile bool _abort;
        private volatile bool _retry;

        public bool Abort
        {
            get => _abort;
            set => _abort = value;
        }

        public bool Retry
        {
            get => _retry;
            set => _retry = value;
        }

        /// <summary>Called by a running transfer once per item it processes (progress).</summary>
        public System.Action ProcessCallback { get; set; }
    }
}
