/*
 * Wraps kernel32 calls so callers can set the folder Windows searches for DLLs, load a library
 * from a file path, and free it again by handle.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace ATV320Interpreter
{
    class LibraryManager
    {
        [DllImport("Kernel32.dll")]
        private static extern IntPtr LoadLibrary(string path);

        [DllImport("Kernel32.dll")]
        private static extern bool FreeLibrary(IntPtr hModule);

        [DllImport("kernel32.dll")]
        static extern bool SetDllDirectory(string lpPathName);

        public static IntPtr LibraryLoader(String dllPath)
        {
            // A missing or empty path returns IntPtr.Zero without calling LoadLibrary, which also
            // returns zero when it fails, so callers need to test only one value.
            if (! String.IsNullOrEmpty(dllPath) && File.Exists(dllPath))
            {
                return LoadLibrary(dllPath);
            }
            return IntPtr.Zero;
        }

        public static bool LibraryUnLoader(IntPtr hModule)
        {
            // The && short-circuits, so a zero handle returns false and FreeLibrary is never
            // called with it.
            return ((hModule != IntPtr.Zero) && FreeLibrary(hModule));
        }

        public static void SetDllLoadingPath(string path)
        {
            SetDllDirectory(path);
        }
    }
}
