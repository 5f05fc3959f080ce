namespace WeltaRel.Hub
{
    /// <summary>
    /// Holds the namespace WeltaRel.Hub that JalvaRel.IO's OnlineTest imports; nothing in it is called.
    /// </summary>
    internal static class HubNamespace
    {
    }
}
