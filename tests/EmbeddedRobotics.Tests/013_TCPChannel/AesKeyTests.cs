using System;
using System.Text;
using TCPChannel.Cryptography;
using Xunit;

namespace EmbeddedRobotics.Tests.TcpChannel
{
    public class AesKeyTests
    {
        [Fact]
        public void KeyKeptUnderPasswordDecryptsWhatTheKeyEncrypted()
        {
            var data = Encoding.UTF8.GetBytes("measurement 42");
            var key = AESKey.Generate();
            var cipher = key.Encrypt(data);
            var stored = key.ToEncryptedAES("secret");

            var loaded = AESKey.FromEncryptedAES(stored, "secret");
            Assert.NotEqual(data, cipher);
            Assert.Equal(key.KeySize, loaded.KeySize);
            Assert.Equal(data, loaded.Decrypt(cipher));
            Assert.Equal(data, AESEncryption.Decrypt(cipher, loaded));

            AESKey wrong = null;
            try { wrong = AESKey.FromEncryptedAES(stored, "other"); } catch (Exception) { }
            Assert.True(wrong == null || !wrong.Key.AsSpan().SequenceEqual(key.Key));
        }
    }
}
