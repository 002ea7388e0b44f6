/*
 * Drives the drive-parameters brick through attribute changes on a host started by
 * BrickBehindChecksum.Start and checks how its handlers respond: configuration mode and buttons,
 * gating-off read-only flags, parameter switching, group visibility, synchronisation effects, the
 * safety icon, topology application, BRH bit packing and user level. The host field is set when
 * each test instance is built, and xUnit builds a new instance for each fact, so every test starts
 * from its own host; one test replaces it with a host started from a modified topology. Elements
 * are reached by pipe-separated paths built from the constants and helpers below. Host services
 * that the brick calls are replaced by Recorder instances that log their arguments.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ArchitectureLayer.Services;
using ATV320ParametersManager;
using DD.SysDev.Architecture;
using Host;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using Tests.Brick;
using Xunit;

namespace Tests.Brick2
{
    /// <summary>
    /// The parameters-manager brick's (006) reactions: the handlers its pieces subscribe, run by changes made
    /// through the models of the start (HostSetup), behind the checksum (Tests.Brick.BrickBehindChecksum).
    /// </summary>
    public class BrickReactionsTests
    {
        /// <summary>
        /// Path prefix of a parameter in the RAM configuration of the DeviceParameters model;
        /// RamAttr appends the mnemonic, "|ATB#" and the attribute, so "ACC" gives
        /// ...|PRM#ACC|ATB#Value.
        /// </summary>
        const string Ram = "MDL#DeviceParameters|CFG#RAM|PRM#";
        /// <summary>
        /// Prefix shared by the two applicative-state attributes below and by the SwitchMode
        /// attribute of the expert-mode test.
        /// </summary>
        const string AppStates = "MDL#Environment|CFG#States|CFG#ApplicativeStates|";
        const string Synchronized = AppStates + "PRM#Synchronized|ATB#value";
        const string Connexion = AppStates + "PRM#ConnexionStatus|ATB#value";
        const string ConfMode = "MDL#DeviceParameters|CFG#ConfModeInfo|PRM#CONFMODE|ATB#Value";
        const string Icon = "MDL#Environment|CFG#DTMSynchroBar|PRM#Right_Area|ATB#icon.Path";
        /// <summary>
        /// Visibility of the RMPM monitoring group, held by the drive's extra-data parameters
        /// manager, so it is read through PMAttr rather than Attr.
        /// </summary>
        const string Rmpm = "MDL#ExtraDataPM|GRP#Monitoring|GRP#Monitoring.TVMonitoring|GRP#Monitoring.TVMonitoring.ATV320Node|GRP#Monitoring.TVMonitoring.DeviceParametersNode|GRP#Monitoring.TVMonitoring.RMPM|ATB#Visibility";

        /// <summary>
        /// Not readonly because the expert-mode test replaces it with a host started from a
        /// standard-mode topology.
        /// </summary>
        HostSetup host = BrickBehindChecksum.Start();

        ATV320ParametersManagerBrick Brick => host.DriveParameters;
        /// <summary>
        /// Interpreter placed under RAM by BrickBehindChecksum; tests read its current values to
        /// check that model edits reach it.
        /// </summary>
        ATV320Interpreter.IATV320Interpreter RamInterpreter => Brick.DicoGpByConfId["RAM"].ps3Interpreter;
        /// <summary>
        /// Resolves a full path through the host; the cast assumes the element there is an extended
        /// attribute.
        /// </summary>
        IExtendedAttribute Attr(string path) => (IExtendedAttribute)host.GetElement(path);
        IExtendedAttribute RamAttr(string mnemo, string attribute = "Value") => Attr(Ram + mnemo + "|ATB#" + attribute);
        IModel DeviceModel => Brick.GetModel("DeviceParameters");
        /// <summary>
        /// Looks up another parameters manager by its id and resolves the path inside it, for
        /// attributes outside the brick's own models.
        /// </summary>
        IAttribute PMAttr(string pmId, string path) => (IAttribute)host.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(pmId).GetElement(path);
        /// <summary>
        /// Reads one Status attribute, such as enabled or checked, of a drive function held by the
        /// function-module parameters manager.
        /// </summary>
        IAttribute Function(string function, string attribute) => host.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(HostSetup.FunctionModulePMId)
            .GetModel("DEV#DriveFunctions").GetConfiguration(function).GetParameter("Status").GetAttribute(attribute);
        /// <summary>
        /// Returns that attribute for configuration buttons 1, 2 and 3 in this order, so assertions
        /// compare arrays such as { "True", "False", "False" }.
        /// </summary>
        string[] ConfButtons(string attribute) => new[] { "Configuration1Service", "Configuration2Service", "Configuration3Service" }.Select(f => Function(f, attribute).AsString()).ToArray();

        /// <summary>Stands for a host service the brick calls (tabs panel, sub-device menus, control parameters): records the calls.</summary>
        class Recorder : SynchronousService
        {
            /// <summary>
            /// One entry per call, in call order, holding that call's arguments; for EnableTab the
            /// tests read c[0] as the device id, c[1] as the tab name and c[2] as the enabled flag.
            /// </summary>
            public readonly List<object[]> Calls = new List<object[]>();
            public Recorder(string id, IServiceOwner owner) : base(id, owner) { }
            /// <summary>
            /// Returns an empty result array for every call.
            /// </summary>
            protected override object[] DoExecute(params object[] arguments) { Calls.Add(arguments); return new object[0]; }
        }

        /// <summary>
        /// Registers a recorder owned by the system device under the given service id, so the
        /// brick's calls to that id land in it.
        /// </summary>
        Recorder Register(string id)
        {
            var recorder = new Recorder(id, host.SystemDevice);
            host.Kernel.ServicesManager.RegisterService(recorder);
            return recorder;
        }

        [Fact]
        public void ConfigurationMode_FollowsCnf1Cnf2Chm_AndTheConfigurationButtons()
        {
            // A logic input on CNF1 makes the configuration mode MULTI; adding one on CHM then
            // makes it MULTIMOTOR.
            RamAttr("CNF1").ChangeFrom(this, "LI1");
            Assert.Equal("MULTI", Attr(ConfMode).AsString());
            RamAttr("CHM").ChangeFrom(this, "LI2");
            Assert.Equal("MULTIMOTOR", Attr(ConfMode).AsString());

            // The buttons are disabled first so the assertions after ApplyTopology show that it
            // enables them again.
            foreach (string f in new[] { "Configuration1Service", "Configuration2Service", "Configuration3Service" }) Function(f, "enabled").ChangeFrom(this, false);
            host.SystemDevice.ApplyTopology(false);                                 // multi-configuration: buttons enabled, CNFS checked
            Assert.Equal(new[] { "True", "True", "True" }, ConfButtons("enabled"));
            Assert.Equal(new[] { "True", "False", "False" }, ConfButtons("checked"));

            // Clearing CHM goes back to MULTI; clearing CNF1 as well gives SINGLE, with CNFS reset
            // to CNF0.
            RamAttr("CHM").ChangeFrom(this, "NO");
            Assert.Equal("MULTI", Attr(ConfMode).AsString());
            RamAttr("CNF1").ChangeFrom(this, "NO");
            Assert.Equal(("SINGLE", "CNF0"), (Attr(ConfMode).AsString(), RamAttr("CNFS").AsString()));
            Assert.Equal(new[] { "False", "False", "False" }, ConfButtons("enabled"));   // offline, single: buttons off
        }

        [Fact]
        public void Cnfs_ActivatesTheConfiguration_WarnsOnline_AndRamEditsGoToTheSlotOfTheMode()
        {
            // Online, so activating a configuration shows the active-configuration message checked
            // below.
            Attr(Connexion).ChangeFrom(this, "ONLINE");
            RamAttr("CNF1").ChangeFrom(this, "LI1");                                // MULTI
            // Puts 77 into configuration 1's user slot, so switching CNFS to CNF1 can be seen
            // copying it into RAM and into the interpreter.
            Attr("MDL#DeviceParameters|CFG#Cfg1User|PRM#ACC|ATB#Value").ChangeFrom(this, 77);

            RamAttr("CNFS").ChangeFrom(this, "CNF1");
            Assert.Equal(("77", 77), (RamAttr("ACC").AsString(), RamInterpreter.GetParameterCurrentValue("ACC")));
            Assert.Equal("CNF1", Attr("MDL#DeviceParameters|CFG#ConfModeInfo|PRM#ActiveConf|ATB#Value").AsString());
            Assert.Equal(new[] { "False", "True", "False" }, ConfButtons("checked"));
            Assert.Equal("Active configuration", host.Functions.LastMessage.Item1.title);

            RamAttr("ACC").ChangeFrom(this, 88);                                    // user parameter: configuration 1 only
            // Value0 keeps its earlier value and only Value1, the slot of configuration 1, takes
            // 88.
            Assert.Equal(("30", "88"), (RamAttr("ACC", "Value0").AsString(), RamAttr("ACC", "Value1").AsString()));
            RamAttr("UNS").ChangeFrom(this, 300);                                   // motor parameter in MULTI: every configuration
            Assert.Equal(new[] { "300", "300", "300" }, new[] { "Value0", "Value1", "Value2" }.Select(v => RamAttr("UNS", v).AsString()));
            RamAttr("CHM").ChangeFrom(this, "LI2");                                 // MULTIMOTOR: the motor of configuration 1 only
            // With CNF1 active, only Value1 takes 250 and the other two slots keep 300.
            RamAttr("UNS").ChangeFrom(this, 250);
            Assert.Equal(new[] { "300", "250", "300" }, new[] { "Value0", "Value1", "Value2" }.Select(v => RamAttr("UNS", v).AsString()));
        }

        [Fact]
        public void GatingOff_MakesTheMutableParametersReadOnly_UnderLockUiAndTheStatusLabel()
        {
            // Collects every value the status label and LockUI take, to check their order around
            // the read-only pass.
            var labels = new List<string>();
            var lockUi = new List<string>();
            Attr("MDL#Environment|CFG#DTMStatusBar|PRM#CurrentOperation_Area|ATB#label.Text").ValueChanged += (s, a) => labels.Add(a.AsString());
            Attr("MDL#DeviceParameters|CFG#UIManagement|PRM#LockUI|ATB#Value").ValueChanged += (s, a) => lockUi.Add(a.AsString());
            var motorRunning = Attr("MDL#Environment|CFG#States|CFG#DeviceStates|PRM#MotorRunning|ATB#value");
            var injection = Attr("MDL#Environment|CFG#States|CFG#DeviceStates|PRM#CurrentInjection|ATB#value");

            // A running motor makes LSP read-only on both Value and DisplayedValue while HSP stays
            // writable; the label shows the progress text then clears, and LockUI goes True then
            // False.
            motorRunning.ChangeFrom(this, true);
            Assert.True(RamAttr("LSP").GetProperty("ReadOnly").AsBoolean());
            Assert.True(RamAttr("LSP", "DisplayedValue").GetProperty("ReadOnly").AsBoolean());
            Assert.False(RamAttr("HSP").GetProperty("ReadOnly")?.AsBoolean() ?? false);
            Assert.Equal(new[] { "Updating gating-off parameters...", "" }, labels);
            Assert.Equal(new[] { "True", "False" }, lockUi);

            // Either state alone keeps LSP read-only; it becomes writable only once the motor is
            // stopped and no current is injected.
            injection.ChangeFrom(this, true);
            motorRunning.ChangeFrom(this, false);                                   // still injecting current
            Assert.True(RamAttr("LSP").GetProperty("ReadOnly").AsBoolean());
            injection.ChangeFrom(this, false);
            Assert.False(RamAttr("LSP").GetProperty("ReadOnly").AsBoolean());
        }

        [Fact]
        public void ParameterSwitching_WritesTheActiveSetsValue_ToTheParameterOfTheModbusAddress()
        {
            var activeSet = Attr("MDL#Environment|CFG#ApplicativeStates|PRM#ParameterSwitchingSet|ATB#ActiveSet");
            RamAttr("AD01").ChangeFrom(this, 9001);                                 // ACC's Modbus address
            RamAttr("S101").ChangeFrom(this, 100);
            RamAttr("S201").ChangeFrom(this, 200);
            RamAttr("S301").ChangeFrom(this, 300);
            RamAttr("CHA1").ChangeFrom(this, "LI1");
            Assert.Equal(("0", "30"), (activeSet.AsString(), RamAttr("ACC").AsString()));   // not synchronised: no set

            Attr(Synchronized).ChangeFrom(this, "YES");                              // LI1 off: set 1
            Assert.Equal(("1", "100", 100), (activeSet.AsString(), RamAttr("ACC").AsString(), RamInterpreter.GetParameterCurrentValue("ACC")));
            // LI1 on selects set 2, so ACC takes S201's 200.
            RamAttr("IL1R").ChangeFrom(this, 1);                                    // LI1 on: set 2
            Assert.Equal(("2", "200"), (activeSet.AsString(), RamAttr("ACC").AsString()));
            RamAttr("CHA2").ChangeFrom(this, "CD01");
            // With CHA2 on command bit CD01, CMD 2 (binary 10) sets bit 1, and with LI1 still on
            // this selects set 3, so ACC takes S301's 300.
            RamAttr("CMD").ChangeFrom(this, 2);                                     // command bit 1 on: set 3
            Assert.Equal(("3", "300"), (activeSet.AsString(), RamAttr("ACC").AsString()));
        }

        [Fact]
        public void Ap25_ShowsTheTdcOrTheMboGroup_OnlyWhileSynchronised()
        {
            IGroup applicationMenu = DeviceModel.GetGroup("V0_MenuFonctionsApplicatives"), ioMenu = DeviceModel.GetGroup("V0_MenuInputOuput");
            IGroup settings = DeviceModel.GetGroup("ParametersListDataSources.TVPS3.Settings");
            IAttribute rmpm = PMAttr(HostSetup.DriveExtraDataPMId, Rmpm);
            // TDC counts as shown only while both the time-delay-control submenu and TDC1 in the
            // settings list are present; MBO likewise needs MBO1 in both lists.
            Func<bool> tdcShown = () => applicationMenu.GetSubgroups().Any(g => g.Id == "VV13_MenuTimeDelayControl") && settings.GetParametersByLocalId().ContainsKey("TDC1");
            Func<bool> mboShown = () => ioMenu.GetParametersByLocalId().ContainsKey("MBO1") && settings.GetParametersByLocalId().ContainsKey("MBO1");
            Assert.Equal((false, false), (tdcShown(), mboShown()));                  // removed when the topology was applied

            // AP25 chooses which group appears, but neither appears while unsynchronised.
            RamAttr("AP25").ChangeFrom(this, 1);
            Assert.Equal((false, false, false), (tdcShown(), mboShown(), rmpm.AsBoolean()));   // not synchronised
            Attr(Synchronized).ChangeFrom(this, "YES");
            // Value 1 shows TDC and makes RMPM visible; value 2 swaps to MBO and hides RMPM.
            Assert.Equal((true, false, true), (tdcShown(), mboShown(), rmpm.AsBoolean()));
            RamAttr("AP25").ChangeFrom(this, 2);
            Assert.Equal((false, true, false), (tdcShown(), mboShown(), rmpm.AsBoolean()));
            Assert.True(settings.GetParametersByLocalId().ContainsKey("DEC"));     // DEC stays in the settings list
            // Losing synchronisation removes both groups again.
            Attr(Synchronized).ChangeFrom(this, "NO");
            Assert.Equal((false, false), (tdcShown(), mboShown()));
        }

        [Fact]
        public void Synchronisation_LocksTabsAndFunctions_WarnsOfPersonalisation_AndRefreshesCalMenus()
        {
            // Recorders capture the brick's tab enabling and tab activation.
            Recorder enableTab = Register("DeviceView.TabsPanel.EnableTab"), activateTab = Register("DeviceView.TabsPanel.ActivateTab");
            // An option-board sub-device is registered under its element id and given a recording
            // CAL-menu service, so the brick's refreshes of the CAL security menus can be counted.
            var optionBoard = new DeviceBrick();
            host.Kernel.ElementsProvider.AddElement("ATV320#DEV#Drive$DEV#ATV320OB#DeviceModule.DD.Device", optionBoard);
            host.Drive.AddSubDevice(optionBoard);
            var calMenus = new Recorder("EnableDisableSecurityMenuForCAL", optionBoard);
            optionBoard.AddSynchronousDeviceService(calMenus);
            // These protection settings and PCD are set before synchronisation, and the
            // personalisation warning must not appear yet.
            Attr("MDL#DeviceParameters|CFG#DeviceProtection|PRM#DeviceProtectionPrm|ATB#ContinueInLockedMode").ChangeFrom(this, true);
            Attr("MDL#DeviceParameters|CFG#HMI_PROTECTED_PARAMETERS|PRM#HSP|ATB#Hidden").ChangeFrom(this, true);
            RamAttr("PCD").ChangeFrom(this, 0x200);
            Assert.NotEqual("Parameter personalization", host.Functions.LastMessage?.Item1.title);   // not synchronised yet

            Attr(Synchronized).ChangeFrom(this, "YES");
            // Synchronising disables seven tabs (third argument false), including the drive's
            // parameter-list tab, activates only the monitoring tab, disables the oscilloscope,
            // shows the personalisation message and refreshes the CAL menus once.
            Assert.Equal(7, enableTab.Calls.Count(c => (bool)c[2] == false));
            Assert.Contains(enableTab.Calls, c => (string)c[0] == "DEV#Drive" && (string)c[1] == "ParametersListTabPage");
            Assert.Equal("MonitoringTabPage", (string)activateTab.Calls.Single()[1]);
            Assert.False(host.Functions.IsFunctionEnabled("Oscilloscope"));
            Assert.Equal("Parameter personalization", host.Functions.LastMessage.Item1.title);
            Assert.Single(calMenus.Calls);

            // Desynchronising enables seven tabs again, re-enables the oscilloscope and clears
            // continue-in-locked-mode; together with the CAL access change it brings the CAL-menu
            // calls to three.
            Attr(Synchronized).ChangeFrom(this, "NO");
            Assert.Equal(7, enableTab.Calls.Count(c => (bool)c[2] == true));
            Assert.True(host.Functions.IsFunctionEnabled("Oscilloscope"));
            Assert.False(Attr("MDL#DeviceParameters|CFG#DeviceProtection|PRM#DeviceProtectionPrm|ATB#ContinueInLockedMode").AsBoolean());
            Attr("MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#ProtectionStates|ATB#AccessManagementCAL").ChangeFrom(this, "CAL");
            Assert.Equal(3, calMenus.Calls.Count);
        }

        [Fact]
        public void SwitchModeExpertOnly_TakesAStandardModeDriveToExpertThroughTheTopology()
        {
            // Attribute suffix of the standard-mode flag, used under both the new and the
            // temporary topology.
            const string StandardMode = "|PRM#Drive_Identification|ATB#Drive_IsStandardMode";
            // Replaces the per-test host with one whose new topology marks the drive as standard
            // mode before the models load.
            host = BrickBehindChecksum.Start(brick => ((IAttribute)brick.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(HostSetup.SystemDevicePMId)
                .GetElement("MDL#Topology|CFG#System_New|CFG#Drive_New" + StandardMode)).ChangeFrom(null, "YES"));
            Assert.Equal("true", host.Functions.GetFunctionState("SystemFunctions", "SelectPrintableData", "Status.hidden"));
            bool? modeChanging = null;
            // Captures the mode-changing flag at the moment the topology is applied.
            host.SystemDevice.TopologyApplied += () => modeChanging = host.SystemDevice.ModeChangingBetweenStandardAndExpert;

            // EXPERT_ONLY clears the standard-mode flag in the temporary topology and applies it,
            // and the topology reports a standard-to-expert change.
            Attr(AppStates + "ATB#SwitchMode").ChangeFrom(this, "EXPERT_ONLY");
            Assert.Equal("NO", PMAttr(HostSetup.SystemDevicePMId, "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp" + StandardMode).AsString());
            Assert.True(modeChanging);
            Assert.True(host.SystemDevice.IsTopologyInitialized);
        }

        [Fact]
        public void SafetyIcon_FollowsSftyAndTheConnection_AndGoingOfflineReenablesTheButtons()
        {
            // Compares only the icon's file name.
            Func<string> icon = () => Path.GetFileName(Attr(Icon).AsString());
            // The icon name combines SFTY (safe or unsafe) with the connection (online or
            // offline).
            RamAttr("SFTY").ChangeFrom(this, 1);
            Assert.Equal("safeOffline.png", icon());
            Attr(Connexion).ChangeFrom(this, "ONLINE");
            Assert.Equal("safeOnline.png", icon());
            RamAttr("SFTY").ChangeFrom(this, 0);
            Assert.Equal("unsafeOnline.png", icon());

            RamAttr("CNF1").ChangeFrom(this, "LI1");                                // MULTI
            host.SystemDevice.ApplyTopology(false);
            // Disables one button so that leaving online can be seen enabling it again.
            Function("Configuration2Service", "enabled").ChangeFrom(this, false);
            // DISTURBED counts as offline for the icon and enables all three buttons again.
            Attr(Connexion).ChangeFrom(this, "DISTURBED");
            Assert.Equal("unsafeOffline.png", icon());
            Assert.Equal(new[] { "True", "True", "True" }, ConfButtons("enabled"));
        }

        [Fact]
        public void Mpts_IsMirroredToTheEnvironment_AndTopologyAppliesTheOptimisedMotorParameters()
        {
            var environmentMpts = Attr("MDL#Environment|CFG#MotorReferenceMapping|PRM#MPTS|ATB#value");
            // A RAM edit of MPTS is copied to the Environment attribute.
            RamAttr("MPTS").ChangeFrom(this, 2);
            Assert.Equal("2", environmentMpts.AsString());

            environmentMpts.ChangeFromString(this, "1");                            // motor reference 1 of the drive reference matching the firmware ("*"),
                                                                                    // not of the earlier V2.9IEXX one of MotorReferenceMapping.xml
            host.SystemDevice.ApplyTopology(false);
            // Applying the topology writes MPTS and the selected motor reference's ACC, DEC and
            // UNS into RAM and into the interpreter.
            Assert.Equal(new[] { "1", "50", "50", "230" }, new[] { "MPTS", "ACC", "DEC", "UNS" }.Select(m => RamAttr(m).AsString()));
            Assert.Equal((50, 230), (RamInterpreter.GetParameterCurrentValue("ACC"), RamInterpreter.GetParameterCurrentValue("UNS")));
        }

        [Fact]
        public void BrhBits_ArePackedIntoBrh_AndBrhBackIntoTheBitsAndTheirUserFactoryValues()
        {
            // BRHn is bit n of BRH: BRH1 alone gives 2, then BRH0 adds 1 for 3.
            RamAttr("BRH1").ChangeFrom(this, "1");
            Assert.Equal(("2", 2), (RamAttr("BRH").AsString(), RamInterpreter.GetParameterCurrentValue("BRH")));
            RamAttr("BRH0").ChangeFrom(this, "1");
            Assert.Equal("3", RamAttr("BRH").AsString());

            RamAttr("BRH", "Value2").ChangeFrom(this, 4);                           // user factory values follow configuration 2 (OEM)
            // 5 is binary 101, so BRH0 and BRH2 become 1 and BRH1 0; the bits' user factory values
            // come from 4, binary 100, which leaves only BRH2 at 1.
            RamAttr("BRH").ChangeFrom(this, 5);
            Assert.Equal(new[] { "1", "0", "1" }, new[] { "BRH0", "BRH1", "BRH2" }.Select(m => RamAttr(m).AsString()));
            Assert.Equal(new[] { "0", "0", "1" }, new[] { "BRH0", "BRH1", "BRH2" }.Select(m => RamAttr(m, "UserFactoryValue").AsString()));
            Assert.Equal("4", RamAttr("BRH", "UserFactoryValue").AsString());
        }

        [Fact]
        public void UserLevel_DisablesOrEnablesTheMenuFunctions_UntilTheBrickIsReleased()
        {
            var userLevel = Attr("MDL#Environment|CFG#ProjectInformation|PRM#UserInformation|ATB#UserLevel");
            // Both the kernel user level and the UserLevel attribute change; Basic disables the
            // oscilloscope and scope-capture functions and Expert enables them again.
            host.Kernel.UserLevel = ArchitectureLayer.UserLevel.Basic;
            userLevel.ChangeFrom(this, "Basic");
            Assert.False(host.Functions.IsFunctionEnabled("Oscilloscope"));
            Assert.False(host.Functions.IsFunctionEnabled("ScopeCaptureDataService"));
            host.Kernel.UserLevel = ArchitectureLayer.UserLevel.Expert;
            userLevel.ChangeFrom(this, "Expert");
            Assert.True(host.Functions.IsFunctionEnabled("Oscilloscope"));

            // After Release, a change back to Basic leaves the oscilloscope enabled.
            Brick.Release();
            host.Kernel.UserLevel = ArchitectureLayer.UserLevel.Basic;
            userLevel.ChangeFrom(this, "Basic");
            Assert.True(host.Functions.IsFunctionEnabled("Oscilloscope"));          // the released brick no longer listens
        }

        [Fact]
        public void TopologyApplied_RefreshesIdentification_ConsistencyControlParametersAndGroups()
        {
            // Recorder for the control-parameters service, which the topology application calls
            // once.
            Recorder controlParameters = Register("SetCurrentControlParameters");
            ((IAttribute)PMAttr(HostSetup.SystemDevicePMId, "MDL#Topology|CFG#System_New|CFG#Drive_New|PRM#Drive_Identification|ATB#Drive_NCV")).ChangeFrom(this, "7");
            // The NCV of 7 in the new topology, the disabled consistency check and the visible
            // RMPM group are the states that applying the topology must copy or reset.
            Brick.DisableConsistency();
            IAttribute rmpm = PMAttr(HostSetup.DriveExtraDataPMId, Rmpm);
            rmpm.ChangeFrom(this, true);

            // Applying the topology copies NCV into RAM and RAM_TMP, turns range checking back on,
            // calls the control-parameters service once, hides RMPM and shows the topology-edit
            // function.
            host.SystemDevice.ApplyTopology(false);
            Assert.Equal(("7", "7"), (RamAttr("NCV").AsString(), Attr("MDL#DeviceParameters|CFG#RAM_TMP|PRM#NCV|ATB#Value").AsString()));
            Assert.True(RamAttr("ACC").Range.CheckRangeEnabled);                   // consistency on again
            Assert.Single(controlParameters.Calls);
            Assert.False(rmpm.AsBoolean());
            Assert.Equal("false", host.Functions.GetFunctionState("SystemFunctions", "EditTopologyDialog", "Status.hidden"));
        }
    }
}
