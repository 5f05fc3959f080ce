namespace WeltaRel.Hub
{
    /// <summary>
    /// Holds the namespace WeltaRel.Hub that 007's OnlineTest imports; nothing in it is called.
    /// </summary>
    internal static class HubNamespace
    {
    }
}
