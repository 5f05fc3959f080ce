/*
 * Numbers every option explicitly from 0 to 19 with no gaps.
 */
namespace JalvaRel.Data.CommonDataModel
{
    public enum TransportMessageOption
    {
        None = 0,
        CurrentDataset = 1,
        ServerConfigurationRequest = 2,
        ServerConfigurationSet = 3,
        GetStatus = 4,
        DatasetByTime = 5,
        GetDatasetsByDevice = 6,
        QueryResults = 7,
        StructureGet = 8,
        StructureSet = 9,
        PendingBinary = 10,
        UserGet = 11,
        UserSet = 12,
        ArchiveRequest = 13,
        StreamManagement = 14,
        RealtimeConfigGet = 15,
        RealtimeConfigSet = 16,
        LocalFile = 17,
        ScheduleConfigRead = 18,
        /// <summary>
        /// A member added after this one without an initializer gets 20. One inserted between
        /// others without a number would repeat its successor's value.
        /// </summary>
        EquipmentConfigurationRequest = 19
    }
}
