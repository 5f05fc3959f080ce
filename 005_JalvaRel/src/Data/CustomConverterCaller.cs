/*
 * Tells a converter plugin whether it runs on one data set or on a group.
 */
namespace JalvaRel.Data
{
    public enum CustomConverterCaller
    {
        SingleDataSet = 0,
        DataSetGroup = 1,
    }
}
