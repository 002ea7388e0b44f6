/*
 * Checks the parameter interpreter against a loaded model: type and range queries,
 * displayed-to-raw conversions, writes with range and dependency checks, factory reset,
 * consistency switching, modified-parameter tracking and release. Start goes through
 * InterpreterBehindChecksum with a fresh Kernel, so every test begins from the model's defaults
 * (ACC 30, HSP 500, LSP maximum 500). HSP and LSP form the dependency under test: LSP's maximum
 * follows HSP, and a write to HSP reports both as modified.
 */
using System;
using System.Collections.Generic;
using ArchitectureLayer.Architecture;
using ATV320Interpreter;
using Tests.Support;
using Xunit;
using T = ATV320Interpreter.Parameter.enumType;

namespace Tests.Interpreter
{
    public class ATV320InterpreterTests
    {
        static ATV320Interpreter.ATV320Interpreter Start() => InterpreterBehindChecksum.Start(new Kernel());

        [Fact]
        public void InitializePam_IsRefusedByTheChecksumWithStandInLibraries()
        {
            var interpreter = new ATV320Interpreter.ATV320Interpreter(new Kernel());
            // Calling InitializePam directly is refused by the checksum, and no mnemonics are
            // loaded.
            Assert.False(interpreter.InitializePam("ATV320Database.txt", 0, 0, 0, 0, 0, 0, 0, 0, 0, "ATV320", 0, 0, 0, 0, 0, 0, 0));
            Assert.Empty(interpreter.getParametersMnemo());

            // a library handle left by an earlier load does not pass the check either
            typeof(ATV320Interpreter.ATV320Interpreter).GetField("wrapperDllHandle", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(interpreter, new IntPtr(1));
            Assert.False(interpreter.InitializePam("ATV320Database.txt", 0, 0, 0, 0, 0, 0, 0, 0, 0, "ATV320", 0, 0, 0, 0, 0, 0, 0));
            Assert.Empty(interpreter.getParametersMnemo());
        }

        [Fact]
        public void LoadedModel_AnswersTypeValuesRangeDecimalsUnitAndLabels()
        {
            var i = Start();
            Assert.Contains("ACC", i.getParametersMnemo());
            // An unknown mnemonic reports UNKNOWN_TYPE rather than throwing.
            Assert.Equal(new[] { T.NUMERICAL_TYPE, T.LIST_TYPE, T.MIXED_TYPE, T.REGISTER_TYPE, T.UNKNOWN_TYPE },
                new[] { i.getParameterType("ACC"), i.getParameterType("TCC"), i.getParameterType("TLS"), i.getParameterType("BRH0"), i.getParameterType("NOPE") });
            // ACC holds raw 30 with one decimal, so it is displayed as 3, and the raw maximum 9999
            // is displayed as 999.9.
            Assert.Equal((30, 30, 0, 9999, 1u), (i.GetParameterCurrentValue("ACC"), i.GetParameterDefaultValue("ACC"),
                i.GetNumericalParameterMinValue("ACC"), i.GetNumericalParameterMaxValue("ACC"), i.GetParameterNumberOfDecimal("ACC")));
            Assert.Equal(("S_0_1", "HZ_0_1", ""), (i.getParameterUnitId("ACC"), i.GetParameterUnitName("HSP"), i.GetParameterUnitName("TCC")));
            // LSP's maximum is 500 because it follows HSP's current value of 500.
            Assert.Equal((0, 5990, 500), (i.GetNumericalParameterMinValue("HSP"), i.GetNumericalParameterMaxValue("HSP"), i.GetNumericalParameterMaxValue("LSP")));
            // List values map raw codes to labels, and the keys need not be contiguous (CFG uses
            // 0, 1 and 5).
            Assert.Equal(new Dictionary<int, string> { { 0, "2C" }, { 1, "3C" } }, i.GetParameterPossibleValues("TCC"));
            Assert.Equal(new Dictionary<int, string> { { 0, "STS" }, { 1, "HDG" }, { 5, "PNF" } }, i.GetParameterPossibleValues("CFG"));
            Assert.Equal(("TCC", "CFG"), (i.GetParameterPossibleValuesDicoName("TCC"), i.GetParameterPossibleValuesDicoName("CFG")));
            Assert.Equal(new Dictionary<int, string> { { 0, "NO" } }, i.GetParameterPossibleValues("TLS"));
            Assert.True(i.IsParameterSigned("OFS") && i.GetNumericalParameterMinValue("OFS") == -32768);
            Assert.Equal(("3", "999.9", "0", "3"), (i.GetParameterDisplayedCurrentValue("ACC"), i.GetParameterDisplayedMaxValue("ACC"),
                i.GetParameterDisplayedMinValue("ACC"), i.GetParameterDisplayedDefaultValue("ACC")));
            // For a list parameter, the displayed value of raw 1 is the number itself, while
            // asking for its displayed minimum throws.
            Assert.Equal("1", i.GetParameterDisplayedValue("TCC", 1));
            Assert.Throws<Exception>(() => i.GetParameterDisplayedMinValue("TCC"));
        }

        [Fact]
        public void Conversions_ScaleByTheDecimalsAndRoundToEven()
        {
            var i = Start();
            // One decimal turns "12.5" into 125; COS scales by 100, so "0.85" becomes 85; OFS
            // takes no scaling.
            Assert.Equal((125, 85, 7), (i.TransformDisplayedValueToRealValue("ACC", "12.5"), i.TransformDisplayedValueToRealValue("COS", "0.85"),
                i.TransformDisplayedValueToRealValue("OFS", "7")));
            // 12.55 scales to 125.5 and 12.45 to 124.5; rounding half to even gives 126 and 124.
            Assert.Equal((126, 124), (i.TransformDisplayedValueToRealValue("ACC", "12.55"), i.TransformDisplayedValueToRealValue("ACC", "12.45")));
            Assert.Equal(("12.5", "0.85", "-3"), (i.TransformRealValueToDisplayedValue("ACC", 125), i.TransformRealValueToDisplayedValue("COS", 85),
                i.TransformRealValueToDisplayedValue("OFS", -3)));
            // Non-numeric text throws FormatException instead of returning a value.
            Assert.Throws<FormatException>(() => i.TransformDisplayedValueToRealValue("ACC", "fast"));
        }

        [Fact]
        public void Write_RawAndDisplayed_RefreshesTheParametersItChanged()
        {
            var i = Start();
            // Writing HSP 400 also lowers LSP's maximum to 400, so both appear in the modified
            // list.
            Assert.True(i.SetParameterCurrentValue("HSP", 400));
            Assert.Equal(new List<string> { "HSP", "LSP" }, i.GetParametersThatHaveBeenModified());
            Assert.Equal((400, 400), (i.GetParameterCurrentValue("HSP"), i.GetNumericalParameterMaxValue("LSP")));
            Assert.False(i.SetParameterCurrentValue("HSP", 400));           // same value: nothing written
            Assert.False(i.SetParameterCurrentValue("ACC", 10000));         // out of range: refused
            Assert.False(i.SetParameterCurrentValue("LSP", 401));           // above HSP: refused
            Assert.True(i.SetParameterDispCurrentValue("ACC", "12.5"));
            Assert.True(i.SetParameterDispCurrentValue("TCC", "3C"));
            // TLS is mixed: numeric text "2.5" scales to raw 25, while the list label "NO" writes
            // 0.
            Assert.True(i.SetParameterDispCurrentValue("TLS", "2.5"));
            Assert.Equal((125, 1, 25), (i.GetParameterCurrentValue("ACC"), i.GetParameterCurrentValue("TCC"), i.GetParameterCurrentValue("TLS")));
            Assert.True(i.SetParameterDispCurrentValue("TLS", "NO"));
            Assert.Equal(0, i.GetParameterCurrentValue("TLS"));
            // An unknown label throws ArgumentException, whereas an out-of-list raw value only
            // returns false.
            Assert.Throws<ArgumentException>(() => i.SetParameterDispCurrentValue("TCC", "4C"));
            Assert.False(i.SetParameterCurrentValue("CFG", 3));             // not a list value
        }

        [Fact]
        public void Write_ClampsSignedAndUnsignedValuesTo16Bits()
        {
            var i = Start();
            // OFS is signed and clamps to -32768..32767; BRH0 is unsigned and clamps at 65535.
            Assert.True(i.SetParameterCurrentValue("OFS", 40000));
            Assert.Equal(32767, i.GetParameterCurrentValue("OFS"));
            Assert.True(i.SetParameterCurrentValue("OFS", -40000));
            Assert.Equal(-32768, i.GetParameterCurrentValue("OFS"));
            Assert.True(i.SetParameterCurrentValue("OFS", -5));
            Assert.Equal(-5, i.GetParameterCurrentValue("OFS"));
            Assert.True(i.SetParameterCurrentValue("BRH0", 70000));
            Assert.Equal(65535, i.GetParameterCurrentValue("BRH0"));
            Assert.False(i.SetParameterCurrentValue("BRH0", -1));           // wraps to the cached 65535
        }

        [Fact]
        public void FactoryReset_RestoresDefaultsAndRanges()
        {
            var i = Start();
            i.SetParameterCurrentValue("HSP", 300);
            i.SetParameterCurrentValue("ACC", 100);
            // Reset restores HSP 500 and ACC 30, and LSP's maximum follows HSP back to 500.
            Assert.True(i.ResetToFactorySettings());
            Assert.Equal((500, 30, 500), (i.GetParameterCurrentValue("HSP"), i.GetParameterCurrentValue("ACC"), i.GetNumericalParameterMaxValue("LSP")));
        }

        [Fact]
        public void ConsistencyOff_LetsDependentValuesCross_AndOnPullsThemBack()
        {
            var i = Start();
            // LSP 300 sets a floor for HSP while consistency is on.
            Assert.True(i.SetParameterCurrentValue("LSP", 300));
            Assert.True(i.DisableConsistency() && i.ConsistencyDisabled);
            Assert.True(i.SetParameterCurrentValue("HSP", 200));            // below LSP: accepted while off
            // Re-enabling reports HSP and LSP as modified; refreshing them pulls LSP down to HSP's
            // 200.
            Assert.True(i.EnableConsistency());
            Assert.False(i.ConsistencyDisabled);
            Assert.Equal(new List<string> { "HSP", "LSP" }, i.GetParametersThatHaveBeenModified());
            i.UpdateModifiedParameterProperties(new List<string> { "LSP", "HSP" });
            Assert.Equal((200, 200), (i.GetParameterCurrentValue("LSP"), i.GetParameterCurrentValue("HSP")));
            Assert.False(i.SetParameterCurrentValue("HSP", 100));           // below LSP: refused while on
            Assert.True(i.DisableConsistencyChecks() && i.EnableConsistencyChecks());
        }

        [Fact]
        public void ModifiedTracking_ListsChangedParametersOnceAndMonitoredOnesStayCached()
        {
            var i = Start();
            // The list is cleared first so only the HSP write and its dependent LSP are reported;
            // the second call returns empty because the first one reset the list.
            i.ResetModifiedParameterStatus();
            i.SetParameterCurrentValue("HSP", 450);
            Assert.Equal(new List<string> { "HSP", "LSP" }, i.GetModifiedParametersAndReset());
            Assert.Empty(i.GetModifiedParametersAndReset());

            i.SetMonitoredParameters(new List<string> { "ITH" });
            Assert.True(i.SetParameterCurrentValue("ITH", 9000));           // monitored: cached, not written
            Assert.Equal(9000, i.GetParameterCurrentValue("ITH"));
            // Refreshing a monitored parameter keeps the cached 9000.
            i.UpdateModifiedParameterProperties(new List<string> { "ITH" });
            Assert.Equal(9000, i.GetParameterCurrentValue("ITH"));
        }

        [Fact]
        public void FinalizePam_ReleasesTheInstance()
        {
            var i = Start();
            // After FinalizePam, calls that need the instance fail, and reads return the last
            // cached ACC of 30.
            i.FinalizePam();
            Assert.False(i.DisableConsistency());
            Assert.False(i.SetParameterCurrentValue("ACC", 40));
            Assert.Equal(30, i.GetParameterCurrentValue("ACC"));
        }
    }
}
