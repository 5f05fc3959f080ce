namespace JalvaRel.Data
{
    /// <summary>
    /// Синхронизация между устройствами
    /// </summary>
    public enum InterdeviceSync : short
    {
        /// <summary>
        /// Stored as a short.
        /// </summary>
        None = 0,
        GPS = 1,
        FiberOptic = 2,
    }
}
