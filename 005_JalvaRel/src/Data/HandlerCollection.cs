/*
 * Thread-safe bag of handlers. The lookup returns a DeviceType match or null, and with duplicate
 * types the bag's unordered enumeration decides which one is returned.
 */
using System.Collections.Concurrent;
using System.Linq;

namespace JalvaRel.Data
{
    public class HandlerCollection : ConcurrentBag<IBasicSignalHandler>
    {
        public IBasicSignalHandler GetHandlerByType(string deviceType)
        {
            return this.FirstOrDefault(i => i.DeviceType == deviceType);
        }
    }
}
