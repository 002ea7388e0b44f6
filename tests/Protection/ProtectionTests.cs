/*
 * Runs protection services against a started host and checks the register values they leave on the
 * drive link. Address reads a parameter's mbAddress attribute under RAM, so each test reads and
 * writes the same register the service uses. BrickBehindChecksum.Start gives each test its own
 * host. DialogDriver works the transfer-right service's dialog through a callback while the
 * service call waits.
 */
using System.Windows.Forms;
using ATV320Protection;
using GUILibraryInterfaces.DialogBox;
using Host;
using ParametersManager.Valorizations.Attributes;
using Tests.Brick;
using Tests.SystemServices;
using Xunit;

namespace Tests.Protection
{
    /// <summary>Part 007 run as the start joins it: services on the drive device over the stand-in drive's registers.</summary>
    public class ProtectionTests
    {
        private const string Ram = "MDL#DeviceParameters|CFG#RAM|PRM#";
        private const string ProtectionLevel = "MDL#DeviceParameters|CFG#DeviceProtection|PRM#DeviceProtectionPrm|ATB#Value";

        private static uint Address(HostSetup host, string mnemo)
        {
            // mbAddress is stored as text; parsing it as ushort throws for a value outside
            // 0..65535.
            return ushort.Parse(((IAttribute)host.GetElement(Ram + mnemo + "|ATB#mbAddress")).AsString());
        }

        /// <summary>Code 1 goes to COD on Level1 and to COD2 otherwise, then CMI gets 2.</summary>
        [Theory]
        [InlineData("Level1", "COD", "COD2")]
        [InlineData("Level2", "COD2", "COD")]
        public void Relock_writes_code_1_at_the_level_then_CMI(string level, string written, string untouched)
        {
            HostSetup host = BrickBehindChecksum.Start();
            ((IAttribute)host.GetElement(ProtectionLevel)).ChangeFromString(null, level);

            Assert.Equal(new object[] { true }, host.ExecuteService("ATV320ProtectionRelock"));
            // Registers start at 0, so the untouched code register still reading 0 shows that only
            // one code register was written.
            Assert.Equal(1, host.DriveLink.Read(Address(host, written)));
            Assert.Equal(0, host.DriveLink.Read(Address(host, untouched)));
            Assert.Equal(2, host.DriveLink.Read(Address(host, "CMI")));
        }

        [Fact]
        public void Relock_reports_false_when_the_drive_does_not_answer()
        {
            HostSetup host = BrickBehindChecksum.Start();
            host.DriveLink.Reachable = false;
            // An unreachable link makes the service return false rather than throw.
            Assert.Equal(new object[] { false }, host.ExecuteService("ATV320ProtectionRelock"));
        }

        /// <summary>
        /// The rights read from the drive are shown in the box for the password state; OK writes the
        /// edited rights back and confirms, Cancel writes nothing.
        /// </summary>
        [Theory]
        [InlineData("COD", (ushort)1234, "TransferRightWhenPasswordDefinedDialogBox", true)]
        [InlineData("COD2", (ushort)77, "TransferRightWhenPasswordDefinedDialogBox", true)]
        [InlineData("COD", (ushort)0, "TransferRightWhenPasswordNotDefinedDialogBox", true)]
        [InlineData("COD", (ushort)0, "TransferRightWhenPasswordNotDefinedDialogBox", false)]
        public void TransferRightService_reads_shows_and_writes_the_rights(string codeParameter, ushort code, string panelId, bool ok)
        {
            HostSetup host = BrickBehindChecksum.Start();
            // The drive is seeded before the call: a non-zero code selects the password-defined
            // dialog and 0 the other one, while ULR 1 and DLR 2 are the rights expected in the
            // combo boxes.
            host.DriveLink.Write(Address(host, codeParameter), code);
            host.DriveLink.Write(Address(host, "ULR"), 1);
            host.DriveLink.Write(Address(host, "DLR"), 2);
            int shownUpload = -1, shownDownload = -1;

            PSDialogBoxGeneric box;
            object[] result = DialogDriver.Run(b =>
                {
                    ComboBox upload = DialogDriver.Find<ComboBox>(b, "cbUpload"), download = DialogDriver.Find<ComboBox>(b, "cbDownload");
                    shownUpload = upload.SelectedIndex;
                    shownDownload = download.SelectedIndex;
                    // Both selections change to 0 and 3 before the button press, so a write-back
                    // shows on the registers.
                    upload.SelectedIndex = 0;
                    download.SelectedIndex = 3;
                    DialogDriver.Press(ok ? "buttonOK" : "buttonCancel")(b);
                },
                () => host.ExecuteService("TransferRightService"), out box);

            // The service returns true for both OK and Cancel; only the registers and the
            // confirmation message differ.
            Assert.Equal(new object[] { true }, result);
            Assert.Equal(panelId, box.PanelId);
            Assert.Equal(new[] { 1, 2 }, new[] { shownUpload, shownDownload });
            Assert.Equal(ok ? new[] { 0, 3 } : new[] { 1, 2 }, new int[] { host.DriveLink.Read(Address(host, "ULR")), host.DriveLink.Read(Address(host, "DLR")) });
            // Cancel leaves LastMessage null, so the null-conditional yields null.
            Assert.Equal(ok ? "Transfer rights" : null, host.Functions.LastMessage?.Item1.title);
        }
    }
}
