namespace JalvaRel.Engine.Prps
{
    /// <summary>
    /// Phase-resolved pulse histogram: PRPD[x, y] counts the pulses of phase column x (0..360
    /// degrees over MX columns) and amplitude row y (Min..Max over MY rows). MaxCount is the
    /// largest cell, so colours can be normalised without scanning the grid again.
    /// </summary>
    public class PRPDBufferOnlineItem
    {
        public PRPDBufferOnlineItem(int mx, int my, float min, float max)
        {
            MX = mx;
            MY = my;
            Min = min;
            Max = max;
            PRPD = new ushort[mx, my];
        }

        public int MX { get; }

        public int MY { get; }

        public float Min { get; }

        public float Max { get; }

        public ushort[,] PRPD { get; }

        public int MaxCount { get; set; }
    }
}
