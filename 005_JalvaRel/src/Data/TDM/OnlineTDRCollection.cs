using System.Collections.Generic;

namespace JalvaRel.Data.TDM
{
    /// <summary>
    /// Reflectograms read from a device during monitoring, all with sample step Dt (ns).
    /// </summary>
    public class OnlineTDRCollection
    {
        public double Dt { get; set; }

        public List<OnlineTDR> Items { get; } = new List<OnlineTDR>();
    }
}
