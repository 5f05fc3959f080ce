/*
 * Finds a matrix's frequency table through its collection's device by channel, returning null when
 * any link is missing.
 */
namespace JalvaRel.Data
{
    public static class PdMatrixTools
    {
        public static FrequencyTable GetFrequencyTable(this IPdMatrix matrix)
        {
            var tables = matrix?.Owner?.Owner?.FrequencyTables;
            if (tables != null && tables.Items.TryGetValue(matrix.Channel, out var table))
                return table;
            return null;
        }
    }
}
