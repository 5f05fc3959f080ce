/*
 * Names the kinds of file list by explicit numeric codes, with 1 left unassigned.
 */
namespace PDUnit.Communication.Data
{
    public enum FileListType
    {
        Default = 0,
        Task = 2,
        MultiShare = 3,
    }
}
