namespace JalvaRel.BLE.Mapping
{
    /// <summary>
    /// An input of a calculated signal: the address of the signal it reads.
    /// </summary>
    public class CalcIn
    {
        public ushort Address { get; set; }

        public CalcIn Clone()
        {
            return new CalcIn { Address = Address };
        }
    }
}
