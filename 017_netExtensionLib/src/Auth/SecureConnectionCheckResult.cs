namespace netExtensionLib.Auth
{
    public class SecureConnectionCheckResult
    {
        /// <summary>
        /// True when the secure connection file exists.
        /// </summary>
        public bool IsSupported { get; set; }

        /// <summary>
        /// Null when no entry matched the user and password.
        /// </summary>
        public string ConnectionString { get; set; }
    }
}
