namespace JalvaRel.Vibration.Data
{
    /// <summary>
    /// Sensor measurement direction; V, P and O are the same letters the code uses, and 255 marks
    /// an unknown direction.
    /// </summary>
    public enum VDirection : byte
    {
        /// <summary>
        /// Вертикальное направление
        /// </summary>
        V = 0,

        /// <summary>
        /// Осевое направление
        /// </summary>
        P = 1,

        /// <summary>
        /// Поперечное направление
        /// </summary>
        O = 2,

        /// <summary>
        /// Значение не определено
        /// </summary>
        Undefined = 255,
    }
}
