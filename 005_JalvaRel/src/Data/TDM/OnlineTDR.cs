namespace JalvaRel.Data.TDM
{
    /// <summary>
    /// One reflectogram window (Id) and its samples.
    /// </summary>
    public class OnlineTDR
    {
        private readonly OnlineTDRCollection _owner;

        public OnlineTDR(OnlineTDRCollection owner)
        {
            _owner = owner;
        }

        public byte Id { get; set; }

        public double[] TDR { get; set; }
    }
}
