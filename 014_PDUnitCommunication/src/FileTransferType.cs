/*
 * Names the file transfer targets by the explicit codes 0, 1 and 4.
 */
namespace PDUnit.Communication
{
    public enum FileTransferType
    {
        CPU = 0,
        Altera = 1,
        PFR = 4
    }
}
