/*
 * Checks whether a file matches any of a set of accepted SHA-256 hashes. ValidateChecksum hashes
 * the whole file once, then walks the keys and stops at the first one equal to the digest byte for
 * byte.
 */
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace ATV320Interpreter
{
    internal class ChecksumValidator
    {
        public static bool ValidateChecksum(string dllPath, IEnumerable<byte[]> dKeys)
        {
            bool result = false;
            // A null, empty or nonexistent path returns false without opening anything; an empty
            // key list also ends false.
            if (!string.IsNullOrEmpty(dllPath) && File.Exists(dllPath))
            {
                using (SHA256 md = SHA256.Create())
                {
                    using (FileStream stream = File.OpenRead(dllPath))
                    {
                        byte[] asmchecksum = md.ComputeHash(stream);
                        foreach (byte[] key in dKeys)
                        {
                            // A null key or one of another length never matches, so the loop moves
                            // on.
                            if (SequenceEqual(key, asmchecksum, null))
                            {
                                result = true;
                                break;
                            }
                        }
                    }
                }
            }
            return result;
        }

        private static bool SequenceEqual(IEnumerable<byte> first, IEnumerable<byte> second, IEqualityComparer<byte> comparer)
        {
            // The caller passes null, so default byte equality is always used here.
            if (comparer == null)
            {
                comparer = EqualityComparer<byte>.Default;
            }
            if (first == null || second == null)
            {
                return false;
            }
            using (IEnumerator<byte> firstEnumerator = first.GetEnumerator())
            {
                using (IEnumerator<byte> secondEnumerator = second.GetEnumerator())
                {
                    while (firstEnumerator.MoveNext())
                    {
                        if (!secondEnumerator.MoveNext() || !comparer.Equals(firstEnumerator.Current, secondEnumerator.Current))
                        {
                            return false;
                        }
                    }
                    // Reached only when every element of first matched; a leftover element in
                    // second means, say, a 32-byte digest against a 31-byte key.
                    if (secondEnumerator.MoveNext())
                    {
                        return false;
                    }
                }
                return true;
            }
        }
    }
}
