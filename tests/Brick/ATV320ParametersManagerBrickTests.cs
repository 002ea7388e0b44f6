/*
 * Checks the parameters-manager brick end to end through its host. xUnit creates a new class
 * instance for each test, so the field initializer starts a fresh host, and with it a fresh brick,
 * every time, and no edit carries over between tests. Tests change model attributes by path and
 * then read the RAM configuration's interpreter, dependent parameters, state attributes and flags
 * to see how far an edit reached. Further tests cover consistency switched off and on, the
 * factory-settings reset, save, fault-data persistence and release, after which the brick must
 * ignore model and environment changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using ATV320ParametersManager;
using Host;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using Xunit;

namespace Tests.Brick
{
    /// <summary>The parameters-manager brick (006): configuration, models, pretreatments, edits, save and release, run as the start joins it, behind the checksum.</summary>
    public class ATV320ParametersManagerBrickTests
    {
        /// <summary>
        /// Prefix of a RAM parameter: append a code and an attribute, as RamAttr does.
        /// </summary>
        const string Ram = "MDL#DeviceParameters|CFG#RAM|PRM#";

        readonly HostSetup host = BrickBehindChecksum.Start();

        ATV320ParametersManagerBrick Brick => host.DriveParameters;
        /// <summary>
        /// The RAM configuration's interpreter; tests compare its current values with the model's
        /// strings to check that both sides agree.
        /// </summary>
        ATV320Interpreter.IATV320Interpreter RamInterpreter => Brick.DicoGpByConfId["RAM"].ps3Interpreter;
        IExtendedAttribute Attr(string path) => (IExtendedAttribute)host.GetElement(path);
        /// <summary>
        /// The attribute defaults to Value, e.g. RamAttr("ACC") is the path Ram + "ACC|ATB#Value".
        /// </summary>
        IExtendedAttribute RamAttr(string mnemo, string attribute = "Value") => Attr(Ram + mnemo + "|ATB#" + attribute);

        [Fact]
        public void Start_WithTheStandInLibraries_IsRefusedByTheChecksum()
        {
            // A host built by HostSetup.Create has its drive models refused: the refusal is a
            // SecurityException and the last message shown is titled "Invalid File".
            HostSetup refused = HostSetup.Create();
            Assert.IsType<SecurityException>(refused.DriveModelsRefusal);
            Assert.Equal("Invalid File", refused.Functions.LastMessage.Item1.title);
        }

        [Fact]
        public void Pretreatments_FillIdentificationValuesUnitsAndMonitoredRanges()
        {
            Assert.Equal("4", RamAttr("NCV").AsString());                       // Drive_NCV of the topology
            // ACC stores 30 and displays 3, a factor of ten, with unit id S_0_1 and label s.
            Assert.Equal(("30", "3", "S_0_1", "s"), (RamAttr("ACC").AsString(), RamAttr("ACC", "DisplayedValue").AsString(),
                RamAttr("ACC", "UnitId").AsString(), RamAttr("ACC", "UnitLabel").AsString()));
            // LSP's displayed maximum is 50 while HSP holds 500, the same tenfold scale ACC shows.
            Assert.Equal(("50", "500"), (RamAttr("LSP", "DisplayedMaxValue").AsString(), RamAttr("HSP").AsString()));
            Assert.False(RamAttr("RFR").Range.CheckRangeEnabled);                // monitored: no range check
            Assert.True(RamAttr("ACC").Range.CheckRangeEnabled);
        }

        [Fact]
        public void Pretreatments_AndEdits_TakeAParameterWithoutUserFactoryValue()
        {
            // The first model file is copied to a temporary file with KEY's UserFactoryValue and
            // mbAddress attributes removed; the host reads the copy during Start, so it can be
            // deleted right after.
            string model = Path.GetTempFileName();
            HostSetup noUserFactory = BrickBehindChecksum.Start(brick =>
            {
                File.WriteAllText(model, File.ReadAllText(ParametersManagerBrick.ResolvePath(brick.ModelFiles[0]))
                    .Replace("<Attribute id=\"UserFactoryValue\" type=\"UInt16\" value=\"0\"/><Attribute id=\"mbAddress\" type=\"UInt16\" value=\"11003\"/>", ""));
                brick.ModelFiles[0] = model;
            });
            File.Delete(model);
            Assert.Null(noUserFactory.DriveModelsRefusal);
            var key = (IExtendedAttribute)noUserFactory.GetElement(Ram + "KEY|ATB#Value");
            Assert.Null(((IParameter)key.Parent).GetAttribute("UserFactoryValue"));
            // Without UserFactoryValue the start is not refused, and an edit of KEY to 5 still
            // reaches the interpreter.
            Assert.True(key.ChangeFrom(this, 5));
            Assert.Equal(5, noUserFactory.DriveParameters.DicoGpByConfId["RAM"].ps3Interpreter.GetParameterCurrentValue("KEY"));
        }

        [Fact]
        public void RamEdit_ReachesTheInterpreter_TheParametersItChanges_RamTmpAndDataSetState()
        {
            // Setting HSP to 300 reaches the interpreter, becomes LSP's maximum, fills
            // configuration 0's value and marks the data set VALID_MODIFIED.
            Assert.True(RamAttr("HSP").ChangeFrom(this, 300));
            Assert.Equal(300, RamInterpreter.GetParameterCurrentValue("HSP"));
            Assert.Equal("300", RamAttr("LSP", "MaxValue").AsString());         // LSP's bound follows HSP
            Assert.Equal("300", RamAttr("HSP", "Value0").AsString());          // configuration 0's value (SINGLE mode)
            Assert.Equal("VALID_MODIFIED", Attr("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DeviceConfigurationStatus|ATB#DataSetState.Value").AsString());

            // An ACC edit is also copied to RAM_TMP and sets the parameter's ModifiedFS flag.
            Assert.True(RamAttr("ACC").ChangeFrom(this, 45));
            Assert.Equal(45, RamInterpreter.GetParameterCurrentValue("ACC"));
            Assert.Equal("45", Attr("MDL#DeviceParameters|CFG#RAM_TMP|PRM#ACC|ATB#Value").AsString());
            Assert.True(RamAttr("ACC").GetProperty("ModifiedFS").AsBoolean());
        }

        [Fact]
        public void ConsistencyOff_LetsValuesCross_AndOn_PullsTheModelBack()
        {
            // LSP is raised to 300 first so the HSP edit below crosses it.
            RamAttr("LSP").ChangeFrom(this, 300);
            Assert.True(Brick.DisableConsistency());
            Assert.False(RamAttr("ACC").Range.CheckRangeEnabled);
            Assert.True(RamAttr("HSP").ChangeFrom(this, 200));                    // below LSP: accepted while off
            // Turning consistency back on pulls LSP down to HSP's 200, in the model and in the
            // interpreter alike.
            Assert.True(Brick.EnableConsistency());
            Assert.True(RamAttr("ACC").Range.CheckRangeEnabled);
            Assert.Equal(("200", 200), (RamAttr("LSP").AsString(), RamInterpreter.GetParameterCurrentValue("LSP")));
        }

        [Fact]
        public void ConsistencyOff_AWriteReachesTheInterpreterCache()
        {
            // With consistency off each write still reaches the interpreter; after turning it back
            // on, model and interpreter agree on the last value, 30.
            Assert.True(Brick.DisableConsistency());
            Assert.True(RamAttr("ACC").ChangeFrom(this, 50));
            Assert.Equal(50, RamInterpreter.GetParameterCurrentValue("ACC"));
            Assert.True(RamAttr("ACC").ChangeFrom(this, 30));
            Assert.True(Brick.EnableConsistency());
            Assert.Equal(("30", 30), (RamAttr("ACC").AsString(), RamInterpreter.GetParameterCurrentValue("ACC")));
        }

        [Fact]
        public void FactorySettingsOkButton_ResetsInterpreterModelAndHiddenParameters()
        {
            // ACC is moved off its default of 30 and HSP is hidden before the factory-settings OK
            // is pressed; the reset brings ACC back to 30 on both sides and unhides HSP.
            RamAttr("ACC").ChangeFrom(this, 80);
            Attr("MDL#DeviceParameters|CFG#HMI_PROTECTED_PARAMETERS|PRM#HSP|ATB#Hidden").ChangeFrom(this, true);
            Attr("MDL#Environment|CFG#ApplicativeStates|ATB#onOKOfFSButton").ChangeFrom(this, true);
            Assert.Equal((30, "30"), (RamInterpreter.GetParameterCurrentValue("ACC"), RamAttr("ACC").AsString()));
            Assert.False(Attr("MDL#DeviceParameters|CFG#HMI_PROTECTED_PARAMETERS|PRM#HSP|ATB#Hidden").AsBoolean());
        }

        [Fact]
        public void ValueConversionApi_ConvertsThroughTheInterpreterOfTheConfiguration()
        {
            // Conversion uses the configuration's interpreter: stored 125 displays as 12.5 and
            // back, and a non-numeric text gives null.
            Assert.Equal("12.5", Brick.TransformRealValueToDisplayedValue(RamAttr("ACC"), "125"));
            Assert.Equal("125", Brick.TransformDisplayedValueToRealValue(RamAttr("ACC"), "12.5"));
            Assert.Null(Brick.TransformDisplayedValueToRealValue(RamAttr("ACC"), "fast"));
            Assert.Equal("CNF1", Brick.TransformRealValueToDisplayedValue(RamAttr("CNFS"), "CNF1"));   // enum label: unchanged
            // An enum code gives its numeric value, 2 for CNF1; a code the parameter lacks gives
            // -1.
            Assert.Equal(2, Brick.GetNumericValueForEnumCode("CNF1", (IParameter)host.GetElement(Ram + "CNFS")));
            Assert.Equal(-1, Brick.GetNumericValueForEnumCode("CNF9", (IParameter)host.GetElement(Ram + "CNFS")));
        }

        [Fact]
        public void Save_ClearsModifiedSave_AndHoldsTheEditedValue()
        {
            // An edit sets ModifiedSave; SaveModelDatas clears it and returns text holding ACC's
            // path below the model with the value 45.
            RamAttr("ACC").ChangeFrom(this, 45);
            Assert.True(RamAttr("ACC").GetProperty("ModifiedSave").AsBoolean());
            string data = Brick.SaveModelDatas("DeviceParameters");
            Assert.False(RamAttr("ACC").GetProperty("ModifiedSave").AsBoolean());
            Assert.Contains("path=\"CFG#RAM|PRM#ACC|ATB#Value\" value=\"45\"", data);
        }

        [Fact]
        public void FaultDataPersistence_FollowsTheCheckbox_AndRequestsASave()
        {
            var events = new List<string>();
            host.Kernel.ServicesManager.EventNotified += (id, data) => events.Add(id + " " + data);
            var persist = Attr("MDL#ExtraDataPM|CFG#ErrorStaus|ATB#Persist");
            var lft = (IParameter)host.GetElement(Ram + "LFT");

            // Each change of Persist sets LFT.Persisted to match and sends a SaveRequest with
            // saveNow true, so two changes give two requests.
            persist.ChangeFrom(this, true);
            Assert.True(lft.Persisted);
            persist.ChangeFrom(this, false);
            Assert.False(lft.Persisted);
            Assert.Equal(2, events.FindAll(e => e == "SaveRequest <SaveRequest saveNow = \"true\"/>").Count);
        }

        [Fact]
        public void Releasing_FinalizesTheInterpreters()
        {
            var interpreter = RamInterpreter;
            // After Release the brick reports Released, and the former RAM interpreter refuses
            // DisableConsistency by returning false.
            Brick.Release();
            Assert.True(Brick.Released);
            Assert.False(interpreter.DisableConsistency());                      // no instance left
        }

        [Fact]
        public void Released_TheBrickNoLongerReactsToTheEnvironmentModelOrFrh()
        {
            const string Env = "MDL#Environment|CFG#States|";
            const string Icon = "MDL#Environment|CFG#DTMSynchroBar|PRM#Right_Area|ATB#icon.Path";
            string icon = Attr(Icon).AsString();
            IAttribute acc = RamAttr("ACC"), frh = RamAttr("FRH"), lspReadOnly = RamAttr("LSP").GetProperty("ReadOnly");
            // These edits set up a parameter set and an address for ACC, so that going online
            // after release would otherwise change the active set, ACC or the synchronisation
            // icon.
            RamAttr("AD01").ChangeFrom(this, 9001);                                 // ACC's Modbus address
            RamAttr("S101").ChangeFrom(this, 100);
            RamAttr("CHA1").ChangeFrom(this, "LI1");                                // set 1 once synchronised
            Brick.Release();

            // After release none of these changes has any effect: the active set stays 0, ACC
            // stays 30, the icon is unchanged, LSP is not made read-only, and range checks stay
            // on.
            Attr(Env + "CFG#ApplicativeStates|PRM#Synchronized|ATB#value").ChangeFrom(this, "YES");
            frh.ChangeFrom(this, 10);
            Attr(Env + "CFG#DeviceStates|PRM#CurrentInjection|ATB#value").ChangeFrom(this, true);
            Attr(Env + "CFG#DeviceStates|PRM#MotorRunning|ATB#value").ChangeFrom(this, true);
            Attr(Env + "CFG#ApplicativeStates|ATB#EditingMode").ChangeFrom(this, true);
            Attr(Env + "CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value").ChangeFrom(this, "ONLINE");
            Attr("MDL#Environment|CFG#ApplicativeStates|ATB#onOKOfFSButton").ChangeFrom(this, true);
            Assert.Equal(("0", "30", icon), (Attr("MDL#Environment|CFG#ApplicativeStates|PRM#ParameterSwitchingSet|ATB#ActiveSet").AsString(),
                acc.AsString(), Attr(Icon).AsString()));
            Assert.False(lspReadOnly.AsBoolean());                                  // no gating-off update
            Assert.True(acc.Range.CheckRangeEnabled);                               // no factory reset (it turns range checks off)

            const string StandardMode = "|PRM#Drive_Identification|ATB#Drive_IsStandardMode";
            // A second host has its drive marked as standard mode before start; once released,
            // switching to EXPERT_ONLY must not apply a topology.
            HostSetup standard = BrickBehindChecksum.Start(brick => ((IAttribute)brick.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(HostSetup.SystemDevicePMId)
                .GetElement("MDL#Topology|CFG#System_New|CFG#Drive_New" + StandardMode)).ChangeFrom(null, "YES"));
            standard.DriveParameters.Release();
            int topologyApplied = 0;
            standard.SystemDevice.TopologyApplied += () => topologyApplied++;
            ((IAttribute)standard.GetElement(Env + "CFG#ApplicativeStates|ATB#SwitchMode")).ChangeFrom(this, "EXPERT_ONLY");
            Assert.Equal(0, topologyApplied);                                        // no switch to expert
        }

        [Fact]
        public void DriveRanges_HoldInTheModelFromTheStart_SoBothSidesKeepTheirValue()
        {
            // Out-of-range values are refused with false: ACC 10000 and UNS 50 leave 30 and 400 in
            // both the model and the interpreter.
            Assert.False(RamAttr("ACC").ChangeFrom(this, 10000));
            Assert.False(RamAttr("UNS").ChangeFrom(this, 50));
            Assert.Equal(("30", 30, "400", 400), (RamAttr("ACC").AsString(), RamInterpreter.GetParameterCurrentValue("ACC"),
                RamAttr("UNS").AsString(), RamInterpreter.GetParameterCurrentValue("UNS")));
        }
    }
}
