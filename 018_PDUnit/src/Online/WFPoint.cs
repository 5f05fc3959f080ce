namespace PDUnit.Online
{
    /// <summary>
    /// WF-точка на непрерывной осциллограмме
    /// </summary>
    public struct WFPoint
    {
        /// <summary>
        /// Фазовый угол на период, выраженный в диапазоне [0,15] * 65535
        /// (0 - начало периода, 65535 - конец периода)
        /// </summary>
        public ushort Phase;
        /// <summary>
        /// Мгновенное амплитудное значение
        /// </summary>
        public ushort Sin;
        /// <summary>
        /// Амплитудное значение
        /// </summary>
        public float Amp;
    }
}
