namespace PDUnit.Communication
{
    public enum RemoteServiceManagerCommandType
    {
        Restart = 0,
        ConfigUpdate = 1,
        ConfigRequest = 2,
        Log = 3,
        ServerMsg = 4,
        /// <summary>
        /// Ok and CommandError sit apart from the request codes 0 to 4.
        /// </summary>
        Ok = 200,
        CommandError = 255
    }

    public enum RemoteServiceManagerLogEntryType
    {
        Info = 0,
        Warning = 1,
        Alarm = 2
    }

    /// <summary>
    /// A command to a remote service, or its answer (Ok, CommandError), with its text.
    /// </summary>
    public class RemoteServiceManagerCommand
    {
        public RemoteServiceManagerCommandType Type { get; set; }

        public string Data { get; set; }
    }
}
