/*
 * Contract for a source that loads the signal group template collection.
 */
using JalvaRel.BLE.Mapping;
using System.Collections.Concurrent;

namespace JalvaRel.BLE.Standard {
    public interface ITemplateManager {

        SignalGroupCollection LoadTemplates();
    }
}
