namespace ATV320DriveV1DeviceServices.Commands
{
    /// <summary>
    /// Helper of the ATV320 command services: one instance per service (see
    /// CommandBaseATV320Service.ServiceTool).
    /// </summary>
    public class CommandATV320ServiceTool
    {
    }
}
