/*
 * Exposes one shared handler collection, built once at type initialisation with an OvmHandler and
 * an OvmV2Handler. GetDefaultHandlers builds a separate new collection on each call.
 */
using JalvaRel.Data.OVM;
using JalvaRel.Data.OVMV2;

namespace JalvaRel.Data
{
    public static class SignalHandlers
    {
        private static readonly HandlerCollection items = GetDefaultHandlers();

        public static HandlerCollection GetDefaultHandlers()
        {
            return new HandlerCollection
            {
                new OvmHandler(),
                new OvmV2Handler()
            };
        }

        public static HandlerCollection Items => items;
    }
}
