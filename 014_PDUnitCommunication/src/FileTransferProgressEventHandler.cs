namespace PDUnit.Communication
{
    /// <summary>
    /// Delegate for <see cref="FileTransferProgressEventArgs"/> signature.
    /// </summary>
    public delegate void FileTransferProgressEventHandler(object state, FileTransferProgressEventArgs e);
}
