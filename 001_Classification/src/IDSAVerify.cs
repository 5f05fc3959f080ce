/*
 * Contract for checking a signature over a message with a given public key.
 */
namespace Classification
{
    public interface IDSAVerify
    {
        bool VerifyData(byte[] publickey, byte[] message, byte[] signature);
    }
}
