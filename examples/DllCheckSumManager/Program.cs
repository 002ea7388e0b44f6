// Example of part 012 (DllCheckSumManager): SHA-256 validation of a file and the third-party DLL check.
using System;
using System.IO;
using System.Security.Cryptography;
using DllCheckSumManager;

class Program
{
    static void Main(string[] args)
    {
        // With no argument the program hashes its own assembly file, so the correct digest is
        // known to the run.
        string path = args.Length > 0 ? args[0] : typeof(Program).Assembly.Location;
        byte[] digest;
        using (var sha = SHA256.Create())
        using (var stream = File.OpenRead(path))
            digest = sha.ComputeHash(stream);
        // The digest is cloned so that flipping every bit of its first byte leaves the true digest
        // untouched.
        byte[] wrong = (byte[])digest.Clone();
        // The copy now differs from the file's hash in exactly one byte, so it cannot match the
        // file.
        wrong[0] ^= 0xFF;

        var check = new ValidateDllCheckSum();
        Console.WriteLine("file: " + path);
        Console.WriteLine("SHA-256: " + BitConverter.ToString(digest).Replace("-", ""));
        Console.WriteLine("ValidateChecksum with its own digest: " + check.ValidateChecksum(path, new[] { digest }));
        Console.WriteLine("ValidateChecksum with a wrong digest: " + check.ValidateChecksum(path, new[] { wrong }));
        Console.WriteLine("ValidateThirdPartyDll beside " + Path.GetFileName(typeof(ValidateDllCheckSum).Assembly.Location) + ": " + check.ValidateThirdPartyDll());
    }
}
