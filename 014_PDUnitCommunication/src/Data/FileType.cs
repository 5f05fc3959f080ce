/*
 * Tells a plain file (0) from a directory (1) by numeric code.
 */
namespace PDUnit.Communication.Data
{
    public enum FileType
    {
        File = 0,
        Directory = 1,
    }
}
