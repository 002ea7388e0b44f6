/*
 * ValidateChecksum must accept a temporary file only when one of the listed SHA-256 digests
 * matches it, and must reject the file for a null list or once the file is deleted.
 * ValidateThirdPartyDll must pass while no Ionic.Zip.dll sits beside the validator's assembly, and
 * fail once a file of that name with other content is placed there.
 */
using System.IO;
using System.Security.Cryptography;
using DllCheckSumManager;
using Xunit;

namespace Tests.DllCheckSumManager
{
    public class ValidateDllCheckSumTests
    {
        [Fact]
        public void ValidateChecksum_AcceptsOnlyAFileMatchingOneDigest()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "drive library");
            byte[] digest;
            using (var sha = SHA256.Create()) digest = sha.ComputeHash(File.ReadAllBytes(path));
            byte[] wrong = (byte[])digest.Clone();
            // Flipping the lowest bit of the first byte gives a digest that differs from the true
            // one by one bit.
            wrong[0] ^= 1;
            var check = new ValidateDllCheckSum();
            Assert.True(check.ValidateChecksum(path, new[] { wrong, digest }));
            Assert.False(check.ValidateChecksum(path, new[] { wrong, new byte[0] }));
            Assert.False(check.ValidateChecksum(path, null));
            // Once the file is gone, even the matching digest is refused.
            File.Delete(path);
            Assert.False(check.ValidateChecksum(path, new[] { digest }));
        }

        [Fact]
        public void ValidateThirdPartyDll_RefusesAListedDllWithAnotherDigest()
        {
            string dir = Path.GetDirectoryName(typeof(ValidateDllCheckSum).Assembly.Location);
            string fake = Path.Combine(dir, "Ionic.Zip.dll");
            // Removes any leftover copy, so the first call runs with no such file present.
            File.Delete(fake);
            var check = new ValidateDllCheckSum();
            Assert.True(check.ValidateThirdPartyDll());
            File.WriteAllText(fake, "not the genuine library");
            try { Assert.False(check.ValidateThirdPartyDll()); }
            finally { File.Delete(fake); }
        }
    }
}
