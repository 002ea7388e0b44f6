/*
 * Checks files against expected SHA-256 digests. ValidateChecksum hashes one caller-given file and
 * accepts it if any candidate digest matches. ValidateThirdPartyDll hashes each file named in the
 * fixed table, looking in the executing assembly's directory, and compares it with that file's
 * single expected digest. Both compare byte sequences with the private SequenceEqual helper, and
 * the table is their only shared state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

namespace DllCheckSumManager
{
    public class ValidateDllCheckSum
    {
        #region Methods

        /// <summary>
        /// Returns true only when the file exists and its digest equals at least one entry of
        /// dKeys. A null or empty path, a missing file or no match returns false. Any exception,
        /// such as from a null dKeys, also returns false.
        /// </summary>
        public bool ValidateChecksum(string dllPath, IEnumerable<byte[]> dKeys)
        {
            var result = false;

            try
            {
                if (!string.IsNullOrEmpty(dllPath) && File.Exists(dllPath))
                    using (var sha256 = SHA256.Create())
                    {
                        using (var fileStream = File.OpenRead(dllPath))
                        {
                            var computedHashKey = sha256.ComputeHash(fileStream);
                            // check the sum of the files with the corresponding dKeys
                            foreach (var key in dKeys)
                            {
                                // A null comparer selects default byte equality, and a null key
                                // makes the helper return false, so the loop moves on to the next
                                // key.
                                if (SequenceEqual(key, computedHashKey, null))
                                {   
                                    result = true;
                                    // One match is enough, so the remaining keys are not compared.
                                    break;
                                }
                            }
                        }
                    }
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Starts at true and only ever clears it. A mismatch does not stop the loop, so every
        /// listed file is still hashed. Listed files absent from the directory are skipped and
        /// leave the result unchanged. Any exception returns false.
        /// </summary>
        public bool ValidateThirdPartyDll()
        {
            var result = true;
            try
            {
                // Table keys are resolved relative to this directory and joined with a backslash
                // separator.
                var assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                foreach (KeyValuePair<string, byte[]> dllHashKey in m_DigitallyUnsignedHashKeys)
                {
                    // Check the file exists or not
                    var filePath = assemblyPath + @"\" + dllHashKey.Key;
                    if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                        using (var sha256 = SHA256.Create())
                        {
                            using (var fileStream = File.OpenRead(filePath))
                            {
                                var computedHashKey = sha256.ComputeHash(fileStream);
                                // check the sum of the files with the corresponding dKeys
                                
                                if (!SequenceEqual(dllHashKey.Value, computedHashKey, null))
                                {
                                    result = false;
                                }
                            }
                        }
                }
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }

        #endregion

        #region Helper Method

        /// <summary>
        /// Walks both sequences in step and returns false at the first differing byte or if second
        /// ends first. Once first ends, they match only if second has also ended. For example, 32
        /// bytes against the same 32 bytes plus one more gives false. A null on either side gives
        /// false.
        /// </summary>
        private bool SequenceEqual(IEnumerable<byte> first, IEnumerable<byte> second, IEqualityComparer<byte> comparer)
        {
            var areIdentical = false;

            if (comparer == null)
                comparer = EqualityComparer<byte>.Default;

            if (first != null && second != null)
            {
                using (var enumerator = first.GetEnumerator())
                {
                    using (var enumerator2 = second.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            if (!enumerator2.MoveNext() || !comparer.Equals(enumerator.Current, enumerator2.Current))
                                return false;
                        }
                        areIdentical = !enumerator2.MoveNext();
                    }
                }
            }

            return areIdentical;
        }

        #endregion


        #region Private Data Members

        /// <summary>
        /// Maps each file name to the 32-byte SHA-256 digest its contents must produce.
        /// </summary>
        private readonly Dictionary<string, byte[]> m_DigitallyUnsignedHashKeys = new Dictionary<string, byte[]>()
        {
            
            { "Newtonsoft.Json.dll", new byte[] {0x81, 0x3F, 0x32, 0x21, 0xC1, 0x3B, 0x52, 0x78, 0x4A, 0x6F, 0xA8, 0xF0, 0xA1, 0x48, 0xE8, 0x29, 0xC4, 0xD8, 0xD1, 0xC8, 0x88, 0x6D, 0x0B, 0xD4, 0xD9, 0x78, 0x67, 0x61, 0x95, 0x94, 0x97, 0x11} },
            { "Ionic.Zip.dll", new byte[] {0x3B, 0x3E, 0x54, 0x16, 0x82, 0xE4, 0x8F, 0x3F, 0xD2, 0x87, 0x2F, 0x85, 0xA0, 0x62, 0x78, 0xDA, 0x2F, 0x3E, 0x78, 0x77, 0xEE, 0x95, 0x6D, 0xA8, 0x9B, 0x90, 0xD7, 0x32, 0xA1, 0xEA, 0xA0, 0xBD} },
            { "Jigfdt.fdt100.dll", new byte[] {0x71, 0x27, 0x95, 0xDD, 0x40, 0xA8, 0x58, 0x38, 0x5D, 0x01, 0x7B, 0xAA, 0x15, 0x88, 0xBF, 0x8E, 0xF0, 0xBA, 0x52, 0x33, 0x00, 0x94, 0x66, 0xA8, 0x4B, 0x98, 0x8E, 0x5D, 0x95, 0x84, 0x2E, 0x2B} }
        };

        #endregion
    }
}
