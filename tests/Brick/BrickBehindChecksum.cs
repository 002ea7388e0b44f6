using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ATV320ParametersManager;
using Host;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using Tests.Support;

namespace Tests.Brick
{
    /// <summary>
    /// Starts the host as the start does, but puts into the brick's DicoGpByConfId, before its models load,
    /// the interpreters of RAM and RAM_TMP started behind the checksum (the brick's pretreatments skip the
    /// configurations already present). Their database is the stand-in table (stubs/native/ATV320Database.txt).
    /// </summary>
    public static class BrickBehindChecksum
    {
        /// <param name="beforeModels">Runs first on the brick before its models load (e.g. to change the topology the host holds).</param>
        public static HostSetup Start(Action<ATV320ParametersManagerBrick> beforeModels = null)
        {
            return HostSetup.Create(brick =>
            {
                beforeModels?.Invoke(brick);
                // the list the brick hands its interpreters (filled by its pretreatments)
                var monitored = (List<string>)typeof(ATV320ParametersManagerBrick).GetField("monitoredParameters", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(brick);
                foreach (string configuration in new[] { "RAM", "RAM_TMP" })
                {
                    ATV320Interpreter.ATV320Interpreter interpreter = InterpreterBehindChecksum.Start(brick.Kernel);
                    interpreter.SetMonitoredParameters(monitored);
                    brick.DicoGpByConfId[configuration] = new ATV320ParametersManagerBrick.struct_GP
                    {
                        ps3Interpreter = interpreter,
                        dicoParamMnemoByAttValue = new Dictionary<IAttribute, string>(),
                        dicoParamByMnemo = new Dictionary<string, IParameter>()
                    };
                }
            });
        }
    }
}
