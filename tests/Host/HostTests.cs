/*
 * Exercises host-side services of the drive model through HostSetup: the file encoder that maps
 * attributes to 16-bit little-endian words, the hide-or-show service, the IOC connection wrapper,
 * the ParamsAddresses slot table, the safety-parameter list and how the command service base class
 * resolves its devices. Each test creates its own HostSetup, so attribute values and link state do
 * not carry between tests. Content builds a file layout from attribute paths in their given order,
 * where a null path leaves an unmapped word.
 */
using System;
using System.Linq;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using ATV320DriveV1DeviceServices.Commands;
using ATV320DriveV1DeviceServices.Common;
using DD.SysDev.Architecture;
using Host;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Files;
using ParametersManager.Valorizations.Parameters;
using Xunit;

namespace Tests.Host
{
    public class HostTests
    {
        /// <summary>
        /// A and B are two word-sized attributes, reused as the slots of a two-word file layout.
        /// </summary>
        private const string A = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#ParameterSwitchingSet|ATB#ActiveSet";
        private const string B = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#ProtectionStates|PRM#oldCOD|ATB#value";
        /// <summary>
        /// Prefix completed with DowngradedCom or DowngradedMode to reach the communication-mode
        /// flags.
        /// </summary>
        private const string Mode = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#";

        private static IAttribute Attribute(HostSetup host, string path)
        {
            return (IAttribute)host.GetElement(path);
        }

        private static IFileContent Content(HostSetup host, params string[] paths)
        {
            // A null path yields a null entry, which the encoder writes as a zero word.
            return new FileContent("File", paths.Select(p => p == null ? null : Attribute(host, p)));
        }

        [Fact]
        public void Encoder_EncodesEachAttributeAsALittleEndianWord_AndAGapAsZero()
        {
            HostSetup host = HostSetup.Create();
            Attribute(host, A).ChangeFromString(null, "4660");
            Attribute(host, B).ChangeFromString(null, "513");

            // Worked example: 4660 is 0x1234, written low byte first as 0x34, 0x12; the null slot
            // gives 0, 0; 513 is 0x0201, giving 0x01, 0x02.
            byte[] data = host.FileEncoder.EncodeContent(Content(host, A, null, B));

            Assert.Equal(new byte[] { 0x34, 0x12, 0, 0, 0x01, 0x02 }, data);
        }

        [Fact]
        public void Encoder_WritesWordsIntoAttributes_WhenLengthsMatch()
        {
            HostSetup host = HostSetup.Create();
            IFileContent content = Content(host, A, B);
            // Bytes 0x34, 0x12 decode to 4660, and 0x78, 0x56 decode to 0x5678 = 22136; four bytes
            // match two attributes exactly, so CanWriteData accepts them.
            byte[] data = { 0x34, 0x12, 0x78, 0x56 };

            Assert.True(host.FileEncoder.CanWriteData(content, data));
            host.FileEncoder.WriteInFile(content, data);

            Assert.Equal("4660", Attribute(host, A).AsString());
            Assert.Equal("22136", Attribute(host, B).AsString());
        }

        [Fact]
        public void Encoder_WritesSignedWordsIntoInt16Attributes()
        {
            HostSetup host = HostSetup.Create();
            const string Rfr = "MDL#DeviceParameters|CFG#RAM|PRM#RFR|ATB#Value", Frh = "MDL#DeviceParameters|CFG#RAM|PRM#FRH|ATB#Value";

            // 0xFFF6 read as a signed 16-bit word is -10; 0x000C is 12.
            host.FileEncoder.WriteInFile(Content(host, Rfr, Frh), new byte[] { 0xF6, 0xFF, 0x0C, 0x00 });

            Assert.Equal(("-10", "12"), (Attribute(host, Rfr).AsString(), Attribute(host, Frh).AsString()));
        }

        /// <summary>
        /// Two attributes need 4 bytes; the cases show that 6 bytes pass only in DRIVE_SUP and 2
        /// bytes only in DRIVE_LESS, both with DowngradedCom on. Zero bytes, an odd 3 bytes and the
        /// other modes are refused.
        /// </summary>
        [Theory]
        [InlineData(false, "DRIVE_SUP", 6, false)]
        [InlineData(true, "DRIVE_SUP", 6, true)]
        [InlineData(true, "DRIVE_SUP", 2, false)]
        [InlineData(true, "DRIVE_LESS", 2, true)]
        [InlineData(true, "DRIVE_LESS", 6, false)]
        [InlineData(true, "DRIVE_LESS", 0, false)]
        [InlineData(true, "DRIVE_LESS", 3, false)]
        [InlineData(true, "DOWNLOAD_ONLY", 2, false)]
        [InlineData(true, "NONE", 6, false)]
        public void Encoder_AcceptsAnotherLengthOnlyInTheDowngradedModeThatAllowsIt(bool downgraded, string mode, int length, bool accepted)
        {
            HostSetup host = HostSetup.Create();
            Attribute(host, Mode + "DowngradedCom|ATB#value").ChangeFrom(null, downgraded);
            Attribute(host, Mode + "DowngradedMode|ATB#value").ChangeFromString(null, mode);

            Assert.Equal(accepted, host.FileEncoder.CanWriteData(Content(host, A, B), new byte[length]));
        }

        [Fact]
        public void Encoder_WritesShorterDataIntoTheFirstAttributesOnly()
        {
            HostSetup host = HostSetup.Create();
            Attribute(host, B).ChangeFromString(null, "7");

            // Two bytes fill only A, with 0x0011 = 17; B keeps the 7 written earlier.
            host.FileEncoder.WriteInFile(Content(host, A, B), new byte[] { 0x11, 0x00 });

            Assert.Equal("17", Attribute(host, A).AsString());
            Assert.Equal("7", Attribute(host, B).AsString());
        }

        [Fact]
        public void HideOrShowService_ListsFunctionsToHideAtInitialisationOnly()
        {
            HostSetup host = HostSetup.Create();

            // The phase decides the answer: initialisation lists the labels and the function ids
            // to hide, while running returns two empty arrays.
            object[] initialisation = host.ExecuteService("GetFunctionsIdToHideOrShow", FdtDtmContextPhase.INITIALISATION);
            object[] running = host.ExecuteService("GetFunctionsIdToHideOrShow", FdtDtmContextPhase.RUNNING);

            Assert.Contains("Factory Settings", (string[])initialisation[0]);
            Assert.Equal(new[] { "SetFactorySettings", "SetMacroConfigurations" }, (string[])initialisation[1]);
            Assert.Empty((string[])running[0]);
            Assert.Empty((string[])running[1]);
        }

        [Fact]
        public void IOCConnection_ConnectsAndDisconnectsOverTheDriveLink()
        {
            HostSetup host = HostSetup.Create();
            var connection = new IOCConnection(host.Drive, host.Drive.ProtocolsManager);

            Assert.True(connection.Connect());
            Assert.Equal(host.DriveLink.LocalAddress, connection.LocalAddress);
            Assert.True(host.Protocols.IsConnected);
            // The second Disconnect must cause no error and must leave the local address reset to
            // 0.
            connection.Disconnect();
            connection.Disconnect();

            Assert.Equal(0, connection.LocalAddress);
            Assert.False(host.Protocols.IsConnected);
            Assert.False(connection.ErrorOccured);
            Assert.Equal(true, connection.OperationResult[0]);
        }

        [Fact]
        public void IOCConnection_AccumulatesErrorsUntilReset()
        {
            HostSetup host = HostSetup.Create();
            var connection = new IOCConnection(host.Drive, host.Drive.ProtocolsManager);
            // Each failure appends a line to OperationResult[1]: first an inactive protocol, then
            // an unreachable link, then CheckError on a result whose inner array has one element
            // against an expected size of 2.
            host.Protocols.ActiveProtocol = "MODBUS";
            Assert.False(connection.Connect());
            host.Protocols.ActiveProtocol = "IOC";
            host.DriveLink.Reachable = false;
            Assert.False(connection.Connect());
            Assert.False(connection.CheckError(new object[] { true, new object[1] }, "Read failed", 2));

            Assert.True(connection.ErrorOccured);
            Assert.Equal(false, connection.OperationResult[0]);
            Assert.Equal(string.Join(Environment.NewLine, "Connection failed (unknwon error)",
                "Connection failed (device not responding)", "Read failed (bad result size)"), connection.OperationResult[1]);

            // Reset clears both the error flag and the accumulated message text.
            connection.Reset();
            Assert.False(connection.ErrorOccured);
            Assert.Null(connection.OperationResult[1]);
        }

        [Fact]
        public void ParamsAddresses_ReusesAFreedSlotAndGrowsOnlyWithoutMaximum()
        {
            HostSetup host = HostSetup.Create();
            var configuration = (ParametersManager.Valorizations.Configurations.IConfiguration)host.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates");
            IParameter[] p = configuration.GetParameters().Take(3).ToArray();
            // No maximum is given, so the table may grow. Removing p[0] frees slot 0, which the
            // next add reuses (12 replaces 10); a further add with no free slot appends 13.
            var growing = new ParamsAddresses(new ushort[] { 10, 11 }, new[] { p[0], p[1] });

            Assert.True(growing.RemoveOneParam(p[0]));
            Assert.False(growing.RemoveOneParam(p[0]));
            Assert.True(growing.AddOneParameterIfPossible(p[2], 12));
            Assert.Equal(new ushort[] { 12, 11 }, growing.Addresses);
            Assert.Same(p[2], growing.GetParameter(0));
            Assert.True(growing.AddOneParameterIfPossible(p[0], 13));
            Assert.Equal(new ushort[] { 12, 11, 13 }, growing.Addresses);

            // A maximum of 1 with its only slot taken: the add is refused and the addresses stay
            // unchanged.
            var bounded = new ParamsAddresses(new ushort[] { 10 }, new[] { p[0] }, 1);
            Assert.False(bounded.AddOneParameterIfPossible(p[1], 11));
            Assert.Equal(new ushort[] { 10 }, bounded.Addresses);
        }

        [Fact]
        public void SafetyParameters_HoldsTheParametersOfTheDriveSafetyGroup()
        {
            HostSetup host = HostSetup.Create();

            Assert.Equal(new[] { "SFTY" }, new SafetyParameters(host.Kernel).Parameters.Select(p => p.Id));
        }

        /// <summary>
        /// Exposes the protected DeviceBrick and SystemDevice resolutions so the test can compare
        /// them with the host's devices.
        /// </summary>
        private class ProbeService : CommandBaseATV320Service
        {
            public ProbeService(IArchitectureElement owner) : base("Probe", owner) { }
            public DeviceBrick Device { get { return DeviceBrick; } }
            public SystemDeviceBrick System { get { return SystemDevice; } }
            protected override object[] DoExecute(params object[] arguments) { return null; }
        }

        [Fact]
        public void CommandBaseATV320Service_ResolvesItsDeviceAndTheParentSystemDeviceOnly()
        {
            HostSetup host = HostSetup.Create();
            // A service on the drive sees the drive and its parent system device; a service on the
            // system device sees itself as the device and gets null as its system device.
            var onDrive = new ProbeService(host.Drive);
            var onSystem = new ProbeService(host.SystemDevice);

            Assert.Same(host.Drive, onDrive.Device);
            Assert.Same(host.SystemDevice, onDrive.System);
            Assert.Same(host.SystemDevice, onSystem.Device);
            Assert.Null(onSystem.System);
        }
    }
}
