using System;
using Xunit;

namespace Breezer.Tests
{
    public class CryptographyTests
    {
        [Fact]
        public void EncryptThenDecryptGivesTheWordBackOnlyWithThePassword()
        {
            string crypted = SSTCryptographer.Encrypt("loop", "secret");
            Assert.NotEqual("loop", crypted);
            Assert.Equal("loop", SSTCryptographer.Decrypt(crypted, "secret"));
            string other;
            try { other = SSTCryptographer.Decrypt(crypted, "another"); }
            catch (Exception) { other = null; }
            Assert.NotEqual("loop", other);
        }
    }
}
