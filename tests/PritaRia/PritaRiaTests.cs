/*
 * Tests the SketchviewUserControl value editor and its Utilities helpers in WinForms. The numeric
 * test hosts the control in a shown form and reaches its spin buttons and text box through All, a
 * depth-first walk of the control tree. It then checks the step events, validated-value tracking
 * and Escape handling. The other tests use the control or the helpers directly, without showing a
 * form.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PritaRia;
using Xunit;

namespace Tests.PritaRia
{
    public class PritaRiaTests
    {
        /// <summary>
        /// Yields each descendant, with a child before its own children, so OfType finds controls
        /// nested at any depth.
        /// </summary>
        private static IEnumerable<Control> All(Control root)
        {
            foreach (Control child in root.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                {
                    yield return grandChild;
                }
            }
        }

        [Fact]
        public void NumericControlStepsAndTracksTheValidatedValue()
        {
            using (Form form = new Form())
            {
                SketchviewUserControl control = new SketchviewUserControl { ValueControlType = ValueControlType.Numeric };
                form.Controls.Add(control);
                form.Show();
                control.Value = "12.5 Hz";
                List<string> steps = new List<string>();
                control.NumericIncremented += (s, e) => steps.Add("+" + e.Value);
                control.NumericDecremented += (s, e) => steps.Add("-" + e.Value);

                SpinEditControl spin = All(control).OfType<SpinEditControl>().Single();
                // Ordering by Top puts the upper button first, which raises NumericIncremented.
                Button[] buttons = All(spin).OfType<SpinEditExt>().Single().Controls.OfType<Button>().OrderBy(b => b.Top).ToArray();
                buttons[0].PerformClick();
                buttons[1].PerformClick();
                // Each event reports the control's current value, 12.5 Hz.
                Assert.Equal(new[] { "+12.5 Hz", "-12.5 Hz" }, steps);

                TextBox text = All(spin).OfType<TextBox>().Single();
                // Typing updates Value at once but marks the control as not validated until the
                // previous value is restored.
                text.Text = "13";
                Assert.Equal("13", control.Value);
                Assert.True(control.ControlNotValidated);
                spin.RestorePreviouslyValidatedValue();
                Assert.Equal("12.5 Hz", control.Value);
                Assert.False(control.ControlNotValidated);

                // Escape discards the edit: Validated sees the validated value, not the typed one.
                List<object> validated = new List<object>();
                control.Validated += (s, e) => validated.Add(control.Value);
                text.Text = "14";
                // OnKeyDown is protected, so reflection invokes it to simulate the Escape key.
                typeof(TextBox).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(text, new object[] { new KeyEventArgs(Keys.Escape) });
                // Distinct allows Validated to fire more than once, as long as it only ever sees
                // 12.5 Hz.
                Assert.Equal(new object[] { "12.5 Hz" }, validated.Distinct());
                Assert.Equal("12.5 Hz", control.Value);
            }
        }

        [Fact]
        public void ComboControlAtItsDefaultTypeHasItsComboBox()
        {
            SketchviewUserControl control = new SketchviewUserControl();
            Assert.Equal(ValueControlType.Combo, control.ValueControlType);
            control.EnumItems = new Collection<string> { "No", "Yes" };
            control.Value = "Yes";
            Assert.Equal(new[] { "No", "Yes" }, control.EnumItems);
            Assert.Equal("Yes", control.Value);
        }

        [Fact]
        public void HidingAndShowingTheLabelKeepsItsColumnWidth()
        {
            SketchviewUserControl control = new SketchviewUserControl { LabelWidth = 120 };
            // Hiding the long label leaves LabelWidth at 120; showing it sets 0, and showing it
            // twice must not lose the 120 that the next hide restores.
            control.HideLongLabel = true;
            Assert.Equal(120, control.LabelWidth);
            control.HideLongLabel = false;
            control.HideLongLabel = false;
            Assert.Equal(0, control.LabelWidth);
            control.HideLongLabel = true;
            Assert.Equal(120, control.LabelWidth);
        }

        [Fact]
        public void SxyzNamesAndIdsFollowTheSetNumber()
        {
            // Set 2 gives the prefix sb with 07 from AD07; set 3 with 12 gives SC12;
            // ParameterSet.A gives sa00 for XY07.
            Assert.Equal("sb07SketchviewUserControl", Utilities.BuildSxyzControlName((ParameterSet)2, "AD07"));
            Assert.Equal("SC12", Utilities.BuildSxyzParameterId((ParameterSet)3, 12));
            Assert.Equal("sa00SketchviewUserControl", Utilities.BuildSxyzControlName(ParameterSet.A, "XY07"));
        }

        [Fact]
        public void EnumItemsAreEqualOnlyInTheSameOrder()
        {
            Assert.True(Utilities.AreEnumItemsEqual(new Collection<string> { "No", "Yes" }, new Collection<string> { "No", "Yes" }));
            Assert.False(Utilities.AreEnumItemsEqual(new Collection<string> { "No", "Yes" }, new Collection<string> { "Yes", "No" }));
            // Two null collections compare as unequal.
            Assert.False(Utilities.AreEnumItemsEqual(null, null));
        }

        [Fact]
        public void ValueWithoutUnitKeepsTheFirstToken()
        {
            Assert.Equal("12.5", "12.5 Hz".GetValueWithoutUnit());
            // Null input gives an empty string rather than throwing.
            Assert.Equal(string.Empty, ((string)null).GetValueWithoutUnit());
        }
    }
}
