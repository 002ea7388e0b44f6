/*
 * Drives the anti-jam screen the way a user would. Each test builds a host, opens the window
 * through AntiJamSetup.CreateWindow and reaches each value control through the panel's
 * SketchControls, keyed by the name Utilities builds from a parameter code. User input is played
 * by invoking the controls' protected On… methods through reflection, so no real mouse or keyboard
 * is needed. Assertions read model attributes by path from the host, so a test checks both what
 * the control shows and what reached the model. Tests that need the drive link or its registers
 * start the host with BrickBehindChecksum.Start; the others use HostSetup.Create.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ATV320SolarAntiJamHMI;
using ATV320SolarAntiJamHMI.AntiJam;
using DD.FM;
using DD.SysDev.Services;
using GUIDeviceLibrary.SafetyPopup;
using Host;
using KernelInterfaces.Techno;
using ParametersManager.Valorizations.Attributes;
using PritaRia;
using RalviTra;
using UIMessagesLibrary.UISpecificMessages;
using Tests.Brick;
using Xunit;
using EventInfo = UIMessagesLibrary.UISpecificMessages.EventInfo;

namespace Tests.AntiJam
{
    /// <summary>The anti-jam screen (008/009/010), opened as the start's `show AntiJam` opens it.</summary>
    public class AntiJamTests
    {
        /// <summary>
        /// Prefix of a parameter in the RAM configuration: appending a code and an attribute gives
        /// a full path, e.g. Ram + "ACC|ATB#Value".
        /// </summary>
        private const string Ram = "MDL#DeviceParameters|CFG#RAM|PRM#";
        private const string States = "MDL#Environment|CFG#States|";
        /// <summary>
        /// Tests set this attribute to "YES" to put the screen online before actions that need a
        /// synchronised drive.
        /// </summary>
        private const string Synchronized = States + "CFG#ApplicativeStates|PRM#Synchronized|ATB#value";

        private static Form Open(HostSetup host)
        {
            // Show followed by one DoEvents pumps the pending window messages, so the controls
            // exist and are filled before any test looks them up.
            Form form = AntiJamSetup.CreateWindow(host);
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// Single throws when the form holds no panel or more than one, so a changed layout fails
        /// here rather than later.
        /// </summary>
        private static AntiJamHMIPanel Panel(Form form) => form.Controls.OfType<AntiJamHMIPanel>().Single();
        private static SketchviewUserControl Control(Form form, string code) => Panel(form).SketchControls[Utilities.BuildSketchviewControlName(code, "")];
        private static IAttribute Attribute(HostSetup host, string path) => (IAttribute)host.GetElement(path);

        /// <summary>
        /// Depth-first with each parent before its children, so First and Single below search every
        /// nested container.
        /// </summary>
        private static IEnumerable<Control> Descendants(Control control) =>
            control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));

        /// <summary>Raises a WinForms event through the control's own protected On… method.</summary>
        private static void Raise(Control control, string onMethod) =>
            control.GetType().GetMethod(onMethod, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new[] { typeof(EventArgs) }, null)
                .Invoke(control, new object[] { EventArgs.Empty });

        /// <summary>The user enters the control, types (or picks) a value and leaves it.</summary>
        private static void Edit(SketchviewUserControl control, string value)
        {
            // The first spin editor or combo box in tree order is taken as the value editor of the
            // control.
            Control inner = Descendants(control).First(c => c is SpinEditControl || c is ComboBox);
            // Enter is raised before the change so the sequence matches a user focusing, editing
            // and then leaving the field.
            Raise(inner, "OnEnter");
            if (inner is ComboBox)
            {
                ((ComboBox)inner).SelectedItem = value;
                // In WinForms, setting SelectedItem from code does not raise
                // SelectionChangeCommitted, so it is raised by hand to commit the pick.
                Raise(inner, "OnSelectionChangeCommitted");
            }
            else
            {
                // Raising Validated plays the user leaving the field, which commits the text typed
                // into the spin editor's inner text box.
                Descendants(inner).OfType<TextBox>().Single().Text = value;
                Raise(inner, "OnValidated");
            }
        }

        /// <summary>
        /// The up button is docked Top and the down button Fill; Single requires exactly one button
        /// of the given dock.
        /// </summary>
        private static void ClickSpin(SketchviewUserControl control, DockStyle button) =>
            Raise(Descendants(control).OfType<SpinEditExt>().Single().Controls.OfType<Button>().Single(b => b.Dock == button), "OnClick");

        private static List<EventInfo> RecordEvents(Form form)
        {
            var events = new List<EventInfo>();
            // Only events raised after this subscription are recorded; each message is cast to
            // EventInfo.
            Panel(form).Presenter.BusinessPresenter.HMIEventOccured += m => events.Add((EventInfo)m);
            return events;
        }

        /// <summary>
        /// Goes through the presenter's action dispatch by id and returns whatever the action
        /// returns, the same path the screen itself uses.
        /// </summary>
        private static object Action(Form form, string actionId, object arguments) =>
            Panel(form).Presenter.SendPerformActionRequest(actionId, arguments);

        [Fact]
        public void InitialisingTheScreenShowsLabelsValuesAndEnumItems()
        {
            HostSetup host = HostSetup.Create();
            using (Form form = Open(host))
            {
                SketchviewUserControl acc = Control(form, "ACC");
                // The label comes from the parameter's LongLabel and the value from its displayed
                // value, not from the stored one.
                Assert.Equal(Attribute(host, Ram + "ACC|ATB#LongLabel").AsString(), acc.LabelText);
                Assert.Equal(Attribute(host, Ram + "ACC|ATB#Value").AsDisplayedValue(), acc.Value);
                SketchviewUserControl cha1 = Control(form, "CHA1");
                Assert.Contains("LI2", cha1.EnumItems);
                Assert.Equal(Attribute(host, Ram + "CHA1|ATB#Value").AsDisplayedValue(), cha1.Value);
            }
        }

        /// <summary>
        /// A control value of 3.0 becomes 3.1 after one up click, then 3.0 and 2.9 after two down
        /// clicks; the model's displayed value keeps 3.0 throughout.
        /// </summary>
        [Fact]
        public void UpAndDownButtonsStepTheValueWithoutWritingIt()
        {
            HostSetup host = HostSetup.Create();
            using (Form form = Open(host))
            {
                SketchviewUserControl acc = Control(form, "ACC");
                IAttribute value = Attribute(host, Ram + "ACC|ATB#Value");
                string before = value.AsDisplayedValue();
                ClickSpin(acc, DockStyle.Top);
                Assert.Equal(decimal.Parse(before, CultureInfo.InvariantCulture) + 0.1m, decimal.Parse((string)acc.Value, CultureInfo.InvariantCulture));
                ClickSpin(acc, DockStyle.Fill);
                ClickSpin(acc, DockStyle.Fill);
                Assert.Equal(decimal.Parse(before, CultureInfo.InvariantCulture) - 0.1m, decimal.Parse((string)acc.Value, CultureInfo.InvariantCulture));
                Assert.Equal(before, value.AsDisplayedValue());
            }
        }

        [Fact]
        public void EditedNumericAndEnumValuesAreWrittenToTheModel()
        {
            HostSetup host = HostSetup.Create();
            using (Form form = Open(host))
            {
                Edit(Control(form, "ACC"), "5.5");
                // ACC stores ten times what is typed: 5.5 becomes 55. Leaving the field clears the
                // editing flag.
                Assert.Equal("55", Attribute(host, Ram + "ACC|ATB#Value").AsString());
                Assert.False(Attribute(host, Ram + "ACC|ATB#editing").AsBoolean());
                Edit(Control(form, "CHA1"), "LI2");
                Assert.Equal("LI2", Attribute(host, Ram + "CHA1|ATB#Value").AsString());
                Assert.Equal("LI2", Control(form, "CHA1").Value);
            }
        }

        [Fact]
        public void ASwitchingParameterEditIsWrittenToTheSetParameterOfItsADxxControlAndToTheParameter()
        {
            HostSetup host = HostSetup.Create();
            using (Form form = Open(host))
            {
                string ad01 = Utilities.BuildSketchviewControlName("AD01", "");
                string set1 = Utilities.BuildSxyzControlName(ParameterSet.A, ad01);
                // Registers AD01 and its parameter-set A control, bound to S101, so the
                // switching-parameter edit below has a set control to resolve.
                Panel(form).Presenter.SendSetInfoRequest("Initialize", new Dictionary<string, SketchViewSetControlInfo>
                {
                    [ad01] = new SketchViewSetControlInfo { Id = ad01, ParameterCode = "AD01", ValueControlType = ValueControlType.Numeric, Value = "" },
                    [set1] = new SketchViewSetControlInfo { Id = set1, ParameterCode = "S101", ValueControlType = ValueControlType.Numeric, Value = "" },
                });
                // The id ties this UNS edit to AD01's set 1, so the value 230 is written both to
                // S101 and to UNS.
                var edit = new SketchViewSetControlInfo { Id = "AD01_SwitchingParameter_Set1", ParameterCode = "UNS", ValueControlType = ValueControlType.Numeric, Value = "230" };
                Assert.Equal("230", Action(form, "WriteEditModeValue", new object[] { edit, false }));
                Assert.Equal("230", Attribute(host, Ram + "S101|ATB#Value").AsString());
                Assert.Equal("230", Attribute(host, Ram + "UNS|ATB#Value").AsString());
            }
        }

        [Fact]
        public void AnIpAddressIsWrittenOctetByOctetOnlyWhenItHasAnOctetForEachCode()
        {
            HostSetup host = HostSetup.Create();
            using (Form form = Open(host))
            {
                var presenter = (ATV320SolarAntiJamBusinessPresenter)Panel(form).Presenter.BusinessPresenter;
                // Four octets map in order to the four codes: first to O1CT, last to C1CT.
                var address = new IpAddress("0", "0", "0", "0") { IpCodes = new List<string> { "O1CT", "O1CG", "CTVU", "C1CT" } };
                var info = new SketchViewSetControlInfo { ValueControlType = ValueControlType.IpAddress, IPAddressInfo = address, Value = "192.168.1" };
                Assert.Equal("0.0.0.0", presenter.WriteEditModeValue(info, false, true));
                Assert.Equal("0", Attribute(host, Ram + "O1CT|ATB#Value").AsString());
                info.Value = "192.168.1.20";
                // With four octets each one is written to its code, e.g. 20 lands in C1CT.
                Assert.Equal("192.168.1.20", presenter.WriteEditModeValue(info, false, true));
                Assert.Equal("20", Attribute(host, Ram + "C1CT|ATB#Value").AsString());
            }
        }

        [Fact]
        public void ASafetyParameterIsEditedOnlyAfterTheUserConfirms()
        {
            HostSetup host = HostSetup.Create();
            using (Form form = Open(host))
            {
                var shown = new List<SafetyParams>();
                MsgBt answer = MsgBt.MsgBtNo;
                // The handler records the SafetyParams it receives and answers with the current
                // value of answer, which is read at each call, so setting answer later changes the
                // reply.
                host.Functions.RegisterDialogBox(AntiJamSetup.SafetyWarningDialogId, (border, data) =>
                {
                    shown.Add((SafetyParams)data[0]);
                    return new object[] { (int)answer };
                });
                IAttribute sfty = Attribute(host, Ram + "SFTY|ATB#Value");
                string before = sfty.AsString();
                // The user answers No: the dialog is shown once and SFTY keeps its old value.
                Edit(Control(form, "SFTY"), "7");
                Assert.Single(shown);
                Assert.Equal(before, sfty.AsString());

                answer = MsgBt.MsgBtYes;
                // With Yes the edit goes through; this edit and the ACC edit after it add one more
                // dialog, for two in total.
                Edit(Control(form, "SFTY"), "1");
                Assert.Equal("1", sfty.AsString());
                Edit(Control(form, "ACC"), "4.0");
                Assert.Equal(2, shown.Count);
            }
        }

        [Fact]
        public void EnumCodesAndDisplayedValuesConvertBothWays()
        {
            HostSetup host = HostSetup.Create();
            using (Form form = Open(host))
            {
                var info = new SketchViewSetControlInfo { ParameterCode = "CHA1", Value = "130" };
                // Code value 130 is displayed as the enum label LI2.
                Assert.Equal("LI2", Action(form, "GetDisplayedValueOfCode", info));
                info.Value = "li2";
                // The lowercase "li2" still gives LI2, so the lookup ignores case.
                Assert.Equal("LI2", Action(form, "GetCodeOfEnumeration", info));
            }
        }

        /// <summary>
        /// Found by its text; Single fails if no button, or more than one, reads "Autotune".
        /// </summary>
        private static Button AutotuneButton(Form form) => Descendants(form).OfType<Button>().Single(b => b.Text == "Autotune");

        [Fact]
        public void AutotuneRunsOnTheDriveAndIsEnabledOnlyWhenTheDriveIsReadyFromTheCommandPanel()
        {
            HostSetup host = BrickBehindChecksum.Start();
            string device = States + "CFG#DeviceStates|PRM#";
            // The command panel is made inactive before opening, so the button starts disabled.
            Attribute(host, device + "CmdPnlActive|ATB#value").ChangeFromString(null, "False");
            using (Form form = Open(host))
            {
                Assert.False(AutotuneButton(form).Enabled);
                // Each row holds a state path, a blocking value and a ready value. Setting the
                // blocking value alone disables the button and restoring the ready value enables
                // it again, so each condition blocks autotune on its own.
                foreach (string[] state in new[]
                {
                    new[] { device + "CmdPnlActive|ATB#value", "False", "True" },
                    new[] { device + "MotorRunning|ATB#value", "True", "False" },
                    new[] { device + "InFault|ATB#value", "True", "False" },
                    new[] { Ram + "HMIS|ATB#Value", "RUN", "RDY" },
                })
                {
                    Attribute(host, state[0]).ChangeFromString(null, state[1]);
                    Assert.False(AutotuneButton(form).Enabled);
                    Attribute(host, state[0]).ChangeFromString(null, state[2]);
                    Assert.True(AutotuneButton(form).Enabled);
                }

                // Autotune writes 1 to the drive register at TunAddress; once the drive stops
                // answering the same call returns false.
                Assert.True(Panel(form).ExecuteAutotune());
                Assert.Equal(1, host.DriveLink.Read(AutotuneManager.TunAddress));
                host.DriveLink.Reachable = false;
                Assert.False(Panel(form).ExecuteAutotune());
            }
        }

        [Fact]
        public void A16BitValueIsWrittenDirectlyToTheDriveOnlyWhenOnline()
        {
            HostSetup host = BrickBehindChecksum.Start();
            using (Form form = Open(host))
            {
                // Offline, the write returns null and register 9001 stays at 0.
                Assert.Null(Action(form, "UpdateValueToDrive", new object[] { "9001", "1234" }));
                Assert.Equal(0, host.DriveLink.Read(9001));

                Attribute(host, Synchronized).ChangeFromString(null, "YES");
                // Online, it returns true and the register holds 1234.
                Assert.Equal(true, Action(form, "UpdateValueToDrive", new object[] { "9001", "1234" }));
                Assert.Equal(1234, host.DriveLink.Read(9001));
                // 70000 is above 65535, the largest 16-bit value, so the write is refused with
                // null.
                Assert.Null(Action(form, "UpdateValueToDrive", new object[] { "9001", "70000" }));
            }
        }

        [Fact]
        public void AModelChangeReachesTheControl()
        {
            HostSetup host = HostSetup.Create();
            using (Form form = Open(host))
            {
                // Setting DEC from a displayed string shows that same string, 7.5, in the control.
                Attribute(host, Ram + "DEC|ATB#Value").ChangeFromDisplayedString(null, "7.5");
                Assert.Equal("7.5", Control(form, "DEC").Value);
                Attribute(host, Ram + "CHA1|ATB#Value").ChangeFromString(null, "LI3");
                Assert.Equal("LI3", Control(form, "CHA1").Value);
            }
        }

        [Fact]
        public void GatingOffDisablesTheControlAndEnablesItAgain()
        {
            HostSetup host = HostSetup.Create();
            using (Form form = Open(host))
            {
                // The ReadOnly property on ACC's value turns the control's value editor off when
                // true and back on when false.
                IAttribute readOnly = Attribute(host, Ram + "ACC|ATB#Value|PPT#ReadOnly");
                readOnly.ChangeFrom(null, true);
                Assert.False(Control(form, "ACC").ValueControlEnabled);
                readOnly.ChangeFrom(null, false);
                Assert.True(Control(form, "ACC").ValueControlEnabled);
            }
        }

        [Fact]
        public void ASynchronisationChangeTellsTheScreenWhetherActionButtonsShow()
        {
            HostSetup host = BrickBehindChecksum.Start();
            using (Form form = Open(host))
            {
                List<EventInfo> events = RecordEvents(form);
                Attribute(host, Synchronized).ChangeFromString(null, "YES");
                // Going online raises exactly two events, one of them SetActionButtonsVisibility
                // carrying false.
                EventInfo visibility = events.Single(e => e.InfoId == "SetActionButtonsVisibility");
                Assert.Equal(false, visibility.Value);
                Assert.Equal(2, events.Count);
            }
        }

        [Fact]
        public void IpAddressIsBuiltReadAndUpdatedByIndexAndByCode()
        {
            // Octets are indexed 0 to 3 in the order of IpCodes, so index 2 is IPA3 and IPA2 is
            // index 1.
            var address = new IpAddress("192", "168", "0", "10")
            {
                IpCodes = new List<string> { "IPA1", "IPA2", "IPA3", "IPA4" }
            };
            Assert.Equal("192.168.0.10", address.IP);
            Assert.Equal("IPA3", address.ParamCodeByIndex(2));
            Assert.Equal(1, address.ParamIndexByCode("IPA2"));
            Assert.Equal("10", address.ParamValueByCode("IPA4"));
            Assert.Equal("192.168.1.10", address.UpdateIpAddress(2, 1));
            Assert.Equal("10.168.1.10", address.UpdateIpAddress("IPA1", "10"));
            Assert.Equal("10", address.ParamValueByIndex(0));
            // An unknown code changes nothing: the update returns null and the index lookup gives
            // -1.
            Assert.Null(address.UpdateIpAddress("IPX", "1"));
            Assert.Equal(-1, address.ParamIndexByCode("IPX"));

            // The single-string constructor splits the dotted address into the same four octets,
            // so updates by code work on it as well.
            var typed = new IpAddress("192.168.0.10") { IpCodes = address.IpCodes };
            Assert.Equal("192.168.5.10", typed.UpdateIpAddress("IPA3", "5"));
            Assert.Equal("5", typed.ParamValueByCode("IPA3"));
        }
    }
}
