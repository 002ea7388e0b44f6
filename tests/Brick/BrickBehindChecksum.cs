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
    /// configurations already present). Their database is the stand-in table plus the DeviceParameters rows
    /// it lacks (ExtraRows, same format).
    /// </summary>
    public static class BrickBehindChecksum
    {
        /// <summary>Rows of the 006 DeviceParameters model that stubs/native/ATV320Database.txt does not hold.</summary>
        public const string ExtraRows = @"VCAL;1;5;0;0;0;-;0;65535;0;
O1CT;1;5;0;0;0;-;0;65535;0;
O1CG;1;5;0;0;0;-;0;65535;0;
CTVU;1;5;0;0;0;-;0;65535;0;
C1CT;1;5;0;0;0;-;0;65535;0;
PWVU;1;5;0;0;0;-;0;65535;0;
SPN;1;5;0;0;0;-;0;65535;0;
SFE1;1;5;0;0;0;-;0;65535;0;
SFE2;1;5;0;0;0;-;0;65535;0;
SFE3;1;5;0;0;0;-;0;65535;0;
SFE4;1;5;0;0;0;-;0;65535;0;
PWT;1;5;0;0;0;-;0;65535;0;
PRT;1;5;0;0;0;-;0;65535;0;
EBHT;1;5;0;0;0;-;0;65535;0;
SFTY;1;1;0;0;0;-;0;1;0;
CNFS;2;3;0;0;0;;0;3;1;NO,CNF0,CNF1,CNF2
PCD;4;3;1;0;0;-;0;65535;0;
CGTY;2;3;1;0;0;;0;1;0;OEM,CUS
CNF1;2;3;1;0;0;;0;131;0;0=NO,129=LI1,130=LI2,131=LI3
CNF2;2;3;1;0;0;;0;131;0;0=NO,129=LI1,130=LI2,131=LI3
CHM;2;3;1;0;0;;0;131;0;0=NO,129=LI1,130=LI2,131=LI3
MPTS;1;3;1;0;0;-;0;100;0;
UNS;1;2;2;0;0;-;100;480;400;
RFR;1;1;0;1;1;HZ;-5990;5990;0;
FRH;1;1;0;1;1;HZ;-5990;5990;0;
FTD;1;2;1;0;1;HZ;0;5990;500;
F2D;1;2;1;0;1;HZ;0;5990;500;
IL1R;4;1;0;0;0;-;0;65535;0;
CMD;4;4;0;0;0;-;0;65535;0;
CMD1;4;4;0;0;0;-;0;65535;0;
CMD2;4;4;0;0;0;-;0;65535;0;
CMD3;4;4;0;0;0;-;0;65535;0;
CMD4;4;4;0;0;0;-;0;65535;0;
AP25;1;3;1;0;0;-;0;2;0;
CHA1;2;3;1;0;0;;0;225;0;0=NO,129=LI1,130=LI2,131=LI3,160=FTA,161=F2A,209=CD01,225=C101
CHA2;2;3;1;0;0;;0;225;0;0=NO,129=LI1,130=LI2,131=LI3,160=FTA,161=F2A,209=CD01,225=C101
BRH;4;3;1;0;0;-;0;65535;0;
BRH1;4;3;1;0;0;-;0;65535;0;
BRH2;4;3;1;0;0;-;0;65535;0;
AD01;1;3;1;0;0;-;0;65535;0;
S101;1;3;1;0;0;-;0;65535;0;
S201;1;3;1;0;0;-;0;65535;0;
S301;1;3;1;0;0;-;0;65535;0;
TDC1;1;2;1;0;0;-;0;9999;0;
MBO1;1;2;1;0;0;-;0;9999;0;
LFT;2;1;1;0;0;;0;16;0;0=NOF,9=OCF,16=OHF";

        private static readonly Lazy<string> database = new Lazy<string>(() =>
        {
            string[] table = File.ReadAllLines(InterpreterBehindChecksum.DefaultDatabase);
            var present = new HashSet<string>(table.Where(l => l.Length > 0 && l[0] != '#').Select(l => l.Split(';')[0].Trim()));
            string path = Path.Combine(Path.GetTempPath(), "ATV320Database.Brick." + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllLines(path, table.Concat(ExtraRows.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && !present.Contains(l.Split(';')[0]))));
            return path;
        });

        public static HostSetup Start()
        {
            return HostSetup.Create(brick =>
            {
                // the list the brick hands its interpreters (filled by its pretreatments)
                var monitored = (List<string>)typeof(ATV320ParametersManagerBrick).GetField("monitoredParameters", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(brick);
                foreach (string configuration in new[] { "RAM", "RAM_TMP" })
                {
                    ATV320Interpreter.ATV320Interpreter interpreter = InterpreterBehindChecksum.Start(brick.Kernel, database.Value);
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
