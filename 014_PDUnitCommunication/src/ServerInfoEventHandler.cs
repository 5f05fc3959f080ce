namespace PDUnit.Communication
{
    /// <summary>
    /// Delegate for <see cref="ServerInfoEventArgs"/> signature.
    /// </summary>
    public delegate void ServerInfoEventHandler(object sender, ServerInfoEventArgs e);
}
