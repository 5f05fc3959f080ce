namespace JalvaRel.Data
{
    /// <summary>
    /// Block type numbers of a device measurement (IDataBlock.Type) that are named in code.
    /// </summary>
    public static class DataBlockType
    {
        public const int TransportMatrix = 12;
    }
}
