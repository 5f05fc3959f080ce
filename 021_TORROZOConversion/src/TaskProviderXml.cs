namespace TORROZO.Conversion
{
    /// <summary>
    /// The task source a TaskXml list came from or goes to.
    /// </summary>
    public enum TaskProviderXml : byte
    {
        TORROZO,
        Caldario,
        YPPD,
        Zhejiang,
        Crossplatform,
        CrossplatformFujian
    }
}
