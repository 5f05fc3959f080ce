/*
 * Wraps the MultipurposeDataset passed at construction and exposes it, read-only, as Source on a
 * BaseModel.
 */
using netExtensionLib.Dataset;
using System.Xml.Serialization;

namespace JalvaRel.Wdm.DataModel
{
    public class HostDeviceSettings : BaseModel
    {
        public HostDeviceSettings(MultipurposeDataset dataset)
        {
            Source = dataset;
        }

        public MultipurposeDataset Source { get; }
    }
}
