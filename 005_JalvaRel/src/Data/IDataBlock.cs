/*
 * A typed raw byte block from a data set, with a flag for archived content.
 */
namespace JalvaRel.Data
{
    public interface IDataBlock
    {
        int Type { get; }

        byte[] Data { get; }

        byte[] GetData();

        bool IsArchived { get; }
    }
}
