/*
 * Plain data pair holding a parameter's eType and raw uint value.
 */
namespace DriveTransportTypes
{
    public struct WriteParamArgs
    {
        public RalviTra.DriveTransportTypes.eType type;
        public uint value;
    }
}
