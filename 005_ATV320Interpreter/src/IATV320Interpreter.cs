/*
 * Declares the contract for reading and writing named parameters, each addressed by a mnemonic
 * string, with raw values carried as int and displayed forms as strings. Setup goes through
 * InitializePam, which takes a library path and a set of 16-bit values, and FinalizePam has no
 * result. The same contract also holds modified-parameter tracking, a monitored-parameter list and
 * consistency switching.
 */
using System;
using System.Collections.Generic;

namespace ATV320Interpreter
{
    #region public interface IATV320Interpreter
    public interface IATV320Interpreter
    {	
        /// <summary>
        /// The bool return is the only declared outcome; no exception or error value is part of the
        /// signature.
        /// </summary>
        bool InitializePam(string gpDllPath, UInt16 ncvValue, UInt16 vcalValue, UInt16 spnValue, UInt16 SFE1Value, UInt16 SFE2Value, UInt16 SFE3Value, UInt16 SFE4Value, UInt16 PWVUValue, UInt16 C1CTValue, string ProductName, UInt16 pn0Value, UInt16 pn1Value, UInt16 pn2Value, UInt16 o1ctValue, UInt16 o1cgValue, UInt16 ctvuValue, UInt16 prtValue);
        void FinalizePam();
        bool SetParameterCurrentValue(string sMnemo, int value);
        void UpdateModifiedParameterProperties(List<string> mnemoOfParamToUpdate);
        Parameter.enumType getParameterType(string sMnemo);
        int GetParameterCurrentValue(string sMnemo);
        int GetParameterDefaultValue(string sMnemo);
        bool ResetToFactorySettings();
        int GetNumericalParameterMinValue(string sMnemo);
        int GetNumericalParameterMaxValue(string sMnemo);
        uint GetParameterNumberOfDecimal(string sMnemo);
        Dictionary<int, string> GetParameterPossibleValues(string sMnemo);
        List<string> GetParametersThatHaveBeenModified();
        List<string> GetModifiedParametersAndReset();
        void ResetModifiedParameterStatus();
        string GetParameterDisplayedCurrentValue(string sMnemo);
        string GetParameterDisplayedDefaultValue(string sMnemo);
        /// <summary>
        /// Unlike the two members above, this one formats a caller-supplied raw value rather than a
        /// stored one.
        /// </summary>
        string GetParameterDisplayedValue(string sMnemo, int curValue);
        string GetParameterDisplayedMaxValue(string sMnemo);
        string GetParameterDisplayedMinValue(string sMnemo);
        bool SetParameterDispCurrentValue(string sMnemo, string sValue);
        string getParameterUnitId(string sMnemo); 
        /// <summary>
        /// Works in the opposite direction to the next member: string form to int here, int to
        /// string there.
        /// </summary>
        int TransformDisplayedValueToRealValue(string sMnemo, string sDispValue);
        string TransformRealValueToDisplayedValue(string sMnemo, int iRealValue);
        void SetMonitoredParameters(List<string> monitoredParameters);
        bool DisableConsistency();
        bool EnableConsistency();
        /// <summary>
        /// Read-only here; only the two methods above are declared to act on consistency.
        /// </summary>
        bool ConsistencyDisabled { get; }
        bool IsNumericalType(string sMnemo);
        bool IsParameterSigned(string sMnemo);
    }
    #endregion
}
