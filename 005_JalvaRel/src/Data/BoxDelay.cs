/*
 * Value struct holding one byte array; a default instance's array is null.
 */
namespace JalvaRel.Data {
    public struct BoxDelay {
        public byte[] Delays;
    }
}
