/*
 * Protect and Unprotect both return their argument unchanged, so any value, null included,
 * round-trips.
 */
namespace TCPChannel.Cryptography
{
    public static class PasswordProtector
    {
        public static string Protect(string password)
        {
            return password;
        }

        public static string Unprotect(string data)
        {
            return data;
        }
    }
}
