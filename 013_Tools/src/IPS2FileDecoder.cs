/*
 * Declares a start/stop state enum and a decoder contract for checking, decoding and
 * error-reporting on files.
 */
using System;

namespace Tools
{
    public enum State
    {
        Start,
        Stop
    }
}

namespace Tools.Decoders
{
    public interface IPS2FileDecoder
    {
        bool CanDecodePS2File(string filePath, out String deviceType);
        String DecodePS2File(string filePath);
        String GetLastError();
    }
}
