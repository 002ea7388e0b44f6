namespace ATV320DriveV1DeviceServices.Commands
{
    /// <summary>
    /// Helper of the ATV320 command services: one instance per service (see
    /// CommandBaseATV320Service.ServiceTool). No service of this assembly calls a member of it yet.
    /// </summary>
    public class CommandATV320ServiceTool
    {
    }
}
