/*
 * Declares one empty class, which C# makes internal because it has no access modifier.
 */
namespace ATV320SafetyMonitoringModel
{
    class MonitoredSafetyParameterModel
    {
    }
}
