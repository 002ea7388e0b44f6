/*
 * Runs the system services and complex dialog boxes of a freshly created host, reading and setting
 * drive identification attributes by path. Service tests call ExecuteService directly. Dialog
 * tests go through DialogDriver.Run, which plays the user as soon as a box is shown, and then
 * check the returned object array, the box itself and the attributes the box changed.
 */
using System.Linq;
using System.Windows.Forms;
using ATV320SystemServices.Common.DriveInFaultDialogBox;
using ATV320SystemServices.src.Loader;
using DD.SysDev.System;
using GUILibraryInterfaces.DialogBox;
using Host;
using ParametersManager.Valorizations.Attributes;
using Xunit;

namespace Tests.SystemServices
{
    /// <summary>Part 011 run as the start joins it: services on the system device, dialog boxes by panel id.</summary>
    public class SystemServicesTests
    {
        /// <summary>
        /// Paths are joined with '|' and end on the "ATB#Drive_" prefix, so an attribute id such as
        /// "SPN" is appended directly; this one reads the current configuration.
        /// </summary>
        private const string Identification = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_";
        /// <summary>
        /// Same path on the temporary system and drive configurations, which is where
        /// SetTopoBookOrCompact reads the reference and writes PWT.
        /// </summary>
        private const string TempIdentification = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_";

        /// <summary>
        /// Casts whatever the host returns for the path, so a path that names a non-attribute
        /// element fails here with an invalid cast.
        /// </summary>
        private static IAttribute Attribute(HostSetup host, string path)
        {
            return (IAttribute)host.GetElement(path);
        }

        [Fact]
        public void CheckCompatibilityData_answers_ok()
        {
            HostSetup host = HostSetup.Create();
            Assert.Equal(new object[] { CompatibilityTestResult.Ok }, host.ExecuteService("CheckCompatibilityData", "0004000200050001"));
        }

        /// <summary>Sixteen identification fields as 4 hex digits with the fixed block after CTVU; text that does not convert gives 0000.</summary>
        [Fact]
        public void GetCompatibilityData_builds_the_76_character_stamp()
        {
            // Three fields are set to cover the conversion cases: "300" converts to 012C, "65535"
            // to FFFF at the upper end of ushort, and "n/a" does not parse and becomes 0000.
            HostSetup host = HostSetup.Create();
            Attribute(host, Identification + "SPN").ChangeFromString(null, "300");
            Attribute(host, Identification + "CTVD").ChangeFromString(null, "65535");
            Attribute(host, Identification + "NCV").ChangeFromString(null, "n/a");
            string[] before = { "NCV", "VCAL", "C1CT", "PWVU", "CTVU" };
            string[] after = { "SPN", "SFE1", "SFE2", "SFE3", "SFE4", "VGP", "VFDC", "O1CT", "O1CG", "BNVD", "CTVD" };
            // Recomputes each field the way the stamp is expected to encode it, reading the
            // attribute back as text so that unset fields also match.
            string Field(string id)
            {
                ushort value;
                return ushort.TryParse(Attribute(host, Identification + id).AsString(), out value) ? value.ToString("X4") : "0000";
            }

            string stamp = (string)host.ExecuteService("GetCompatibilityData").Single();

            // 16 fields of 4 hex digits give 64 characters, and the 12-character fixed block
            // brings the total to 76.
            Assert.Equal(76, stamp.Length);
            Assert.Equal(string.Concat(before.Select(Field)) + "415456333200" + string.Concat(after.Select(Field)), stamp);
            // NCV is the first field and was set to "n/a", so the stamp opens with 0000.
            Assert.StartsWith("0000", stamp);
            // SPN follows 5 fields (20 characters) and the 12-character block, so it starts at
            // index 32; 300 is 0x12C.
            Assert.Equal("012C", stamp.Substring(32, 4));
            Assert.EndsWith("FFFF", stamp);
        }

        [Theory]
        [InlineData("btReset", DriveInFaultAskToContinueDialogBox.ResultDialogBox.ResetToFactorySettings)]
        [InlineData("btCancel", DriveInFaultAskToContinueDialogBox.ResultDialogBox.Cancel)]
        public void DriveInFault_gives_the_button_chosen(string button, DriveInFaultAskToContinueDialogBox.ResultDialogBox expected)
        {
            HostSetup host = HostSetup.Create();
            PSDialogBoxGeneric box;
            // The driver clicks the named button once the box is shown; the chosen enum value
            // comes back as the first element of the result array.
            object[] result = DialogDriver.Run(DialogDriver.Press(button),
                () => host.Functions.DisplayComplexDialogBox("DriveInFaultAskToContinueDialogBox", new object[0]), out box);
            Assert.Equal(expected, result[0]);
            Assert.Equal("Drive in fault", box.Title);
        }

        [Theory]
        [InlineData("buttonOK", DialogBoxResult.OK)]
        [InlineData(null, DialogBoxResult.Cancel)]
        public void ForwardCompat_shows_the_version_and_continues(string button, DialogBoxResult expected)
        {
            HostSetup host = HostSetup.Create();
            PSDialogBoxGeneric box;
            // With no button named, the user closes the box directly, which the null row expects
            // to report as Cancel.
            DialogDriver.Run(b => { if (button != null) DialogDriver.Press(button)(b); else b.CloseDialogBox(); },
                () => host.Functions.DisplayComplexDialogBox("ForwardCompatLoaderFile", "V3.4"), out box);
            var dialog = (ForwardCompatLoaderFile)box;
            Assert.Equal(expected, dialog.DialogBoxResult);
            Assert.Equal("Continue", dialog.CommandBar.buttonOK.Text);
            Assert.Equal("V3.4", DialogDriver.Find<Label>(box, "lblOldVersion").Text);
            // Checks for the trailing space so that the version is matched as a whole word inside
            // the sentence.
            Assert.Contains("version V3.4 ", DialogDriver.Find<Label>(box, "label4").Text);
        }

        /// <summary>
        /// The drive reference decides the choices left: M3C/S6C ends give Compact only besides W, a
        /// reference with 412 Solar only, others all but Solar. Result is [true, lsft, prt].
        /// </summary>
        [Theory]
        [InlineData("DRIVE-04M3C", new string[0], "rdAtv320Compact", "rdAtv320Compact rdAtv320W", (short)2, (short)255)]
        [InlineData("DRIVE-04S6C", new[] { "rdAtv320W" }, "rdAtv320W", "rdAtv320Compact rdAtv320W", (short)2, (short)253)]
        [InlineData("DRIVE-412N4", new string[0], "rdAtv320Solar", "rdAtv320Solar", (short)2, (short)255)]
        [InlineData("DRIVE-04M2B", new string[0], "rdAtv320Book", "rdAtv320Book rdAtv320Compact rdAtv320W", (short)3, (short)255)]
        [InlineData("DRIVE-04M2B", new[] { "rdAtv320W" }, "rdAtv320W", "rdAtv320Book rdAtv320Compact rdAtv320W", (short)2, (short)253)]
        [InlineData("DRIVE-04M2B", new[] { "rdAtv320W", "rdAtv320Compact" }, "rdAtv320Compact", "rdAtv320Book rdAtv320Compact rdAtv320W", (short)2, (short)255)]
        [InlineData("DRIVE-04M2B", new[] { "rdAtv320W", "rdAtv320Book" }, "rdAtv320Book", "rdAtv320Book rdAtv320Compact rdAtv320W", (short)3, (short)255)]
        public void SetTopoBookOrCompact_offers_the_forms_of_the_reference(string reference, string[] choices, string checkedButton, string enabled, short lsft, short prt)
        {
            HostSetup host = HostSetup.Create();
            // The reference drives which radio buttons are enabled and which is checked by
            // default. For example, DRIVE-04M3C with no choices leaves Compact checked, enables
            // only Compact and W, and returns [true, 2, 255].
            Attribute(host, TempIdentification + "Reference").ChangeFromString(null, reference);
            string[] states = null;
            PSDialogBoxGeneric box;
            object[] result = DialogDriver.Run(b =>
                {
                    // Radio buttons are checked in the listed order, so the last name in choices
                    // ends up checked; an empty array keeps the box's default.
                    DialogDriver.Press(choices)(b);
                    // Each entry is "*" when the button is checked, followed by the name when it
                    // is enabled. A checked but disabled button therefore gives "*", and a
                    // disabled unchecked one gives "".
                    states = new[] { "rdAtv320Book", "rdAtv320Compact", "rdAtv320W", "rdAtv320Solar" }
                        .Select(n => DialogDriver.Find<RadioButton>(b, n)).Select(r => (r.Checked ? "*" : "") + (r.Enabled ? r.Name : "")).ToArray();
                    DialogDriver.Press("buttonOK")(b);
                },
                () => host.Functions.DisplayComplexDialogBox("SetTopoBookOrCompact", host.SystemDevice), out box);

            // In the data rows, a checked Book gives lsft 3 and a checked W gives prt 253; every
            // other case keeps lsft 2 and prt 255.
            Assert.Equal(new object[] { true, lsft, prt }, result);
            Assert.Contains("*" + checkedButton, states);
            // Strips the marks and drops disabled entries, so the enabled names come out in the
            // fixed Book, Compact, W, Solar order.
            Assert.Equal(enabled, string.Join(" ", states.Where(s => s.Trim('*').Length > 0).Select(s => s.Trim('*'))));
            // PWT is written as 2 whatever form was chosen.
            Assert.Equal("2", Attribute(host, TempIdentification + "PWT").AsString());
        }

        [Fact]
        public void SetTopoBookOrCompact_no_leaves_the_result_empty()
        {
            HostSetup host = HostSetup.Create();
            PSDialogBoxGeneric box;
            // Cancel maps to DialogBoxResult.No on the standard box and leaves the first result
            // element null instead of true.
            object[] result = DialogDriver.Run(DialogDriver.Press("buttonCancel"),
                () => host.Functions.DisplayComplexDialogBox("SetTopoBookOrCompact", host.SystemDevice), out box);
            Assert.Equal(DialogBoxResult.No, ((PSDialogBoxStandard)box).DialogBoxResult);
            Assert.Null(result[0]);
        }
    }
}
