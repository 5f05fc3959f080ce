using JalvaRel.Engine.Prps;

namespace PrpsDX.ViewModels
{
    public static class PRPSBufferOnlineExtensions
    {
        public static PRPSBufferOnlineItem Get(this PRPSBufferOnline b, PrpsType t, int n = 10) => b.Get(t == PrpsType.Bipolar, n);
    }
}
