/*
 * Describes one drive parameter: its mnemonic, four classification enums, range, default and
 * current value, unit, decimal count, sign, and a table from codes to labels for list values. Each
 * setter from MaxValue to PossibleValuesDicoName stores the new value only when it differs from
 * the old one, and then sets ParameterModifiedStatus. The flag therefore means that at least one
 * tracked field changed since a caller last cleared it. No code in the class ever clears it, and
 * the mnemonic and enum properties do not touch it.
 */
using System.Collections.Generic;
namespace ATV320Interpreter
{
	public class Parameter
	{
        /// <summary>
        /// Only the tracked setters set this to true; it goes back to false only when outside code
        /// assigns false.
        /// </summary>
        public bool ParameterModifiedStatus { set; get; }
        public string Mnemo
        {
            get { return m_sMnemo; }
            // Stores the raw value and passes it to PS3Mnemo, which trims it, so " AB " stays as
            // is here but becomes "AB" there. A null value is stored here first, and then Trim
            // throws NullReferenceException in the PS3Mnemo setter. Assigning PS3Mnemo directly
            // afterwards lets the two properties differ.
            set
            {
                m_sMnemo = value;
                PS3Mnemo = value;
            }
        }
        public string PS3Mnemo {
            get { return m_sPS3Mnemo; }
            set { m_sPS3Mnemo = value.Trim(); } //Cleanup parameter name avoid trailing spaces
        }

        /// <summary>
        /// The enum members take the default ordinals from 0 upwards, so casting the integer 0
        /// gives UNKNOWN_TYPE and 5 gives MULTIPLE_LIST_TYPE.
        /// </summary>
        public enum enumType { 
				   UNKNOWN_TYPE,
				   NUMERICAL_TYPE,
				   LIST_TYPE,
				   MIXED_TYPE,
				   REGISTER_TYPE,
				   MULTIPLE_LIST_TYPE
				 };
		public enumType Type { set; get; }
		public enum enumSafetyType {
					UNKNOWN_SAFETY_TYPE,
					MONITORING_SAFETY_TYPE,
					SETTING_SAFETY_TYPE,
					CONFIG_SAFETY_TYPE,
					COMMAND_SAFETY_TYPE,
					IDENT_SAFETY_TYPE 
					};
		public enumSafetyType SafetyType { set; get; }
		public enum enumStorageType {
					 RAM_STORAGE_TYPE,
					 EEPCUSTOMER_STORAGE_TYPE,
					 EEPPOWER_STORAGE_TYPE,
					 EEPCTRL_STORAGE_TYPE
					 };
		public enumStorageType StorageType { set; get; }
		public enum enumValueType {
					 SHORT_VALUE_TYPE,
					 UNSIGNED_SHORT_VALUE_TYPE
					 };
		public enumValueType ValueType { set; get; }
        int m_iMaxValue;
        public int MaxValue
        {
            set 
            {
                // Integer fields start at 0, so assigning 0 on a new instance leaves the flag
                // false. MinValue, DefaultValue, CurrentValue, NbDecimal and IsSigned, which
                // starts at false, work the same way.
                if(m_iMaxValue != value)
                {
                    ParameterModifiedStatus = true;
                    m_iMaxValue = value;
                }
            }
            get 
            {
                return m_iMaxValue;
            }

        }
        int m_iMinValue;
        public int MinValue 
        {
            set
            {
                if (m_iMinValue != value)
                {
                    ParameterModifiedStatus = true;
                    m_iMinValue = value;
                }
            }
            get 
            { 
                return m_iMinValue;
            }
        }
        int m_iDefaultValue;
        public int DefaultValue 
        {
            set
            {
                if (m_iDefaultValue != value)
                {
                    ParameterModifiedStatus = true;
                    m_iDefaultValue = value;
                }
            }
            get 
            {
                return m_iDefaultValue;
            }
        }
        int m_iCurrentValue;
        public int CurrentValue
        {
            set
            {
                if (m_iCurrentValue != value)
                {
                    ParameterModifiedStatus = true;
                    m_iCurrentValue = value;
                }
            }
            get
            {
                return m_iCurrentValue;
            }
        }
        string m_sUnitName ="";
        public string UnitName
        {
            set
            {
                // The string != compares text, not references. Because m_sUnitName starts as "",
                // assigning "" does not set the flag, but assigning null does.
                if (m_sUnitName != value)
                {
                    ParameterModifiedStatus = true;
                    m_sUnitName = value;
                }
            }
            get
            {
                return m_sUnitName;
            }
        }
        uint m_uiNbDecimal;
        public uint NbDecimal
        {
            set
            {
                if (m_uiNbDecimal != value)
                {
                    ParameterModifiedStatus = true;
                    m_uiNbDecimal = value;
                }
            }
            get
            {
                return m_uiNbDecimal;
            }
        }
        bool m_bIsSigned;
        public bool IsSigned
        {
            set
            {
                if (m_bIsSigned != value)
                {
                    ParameterModifiedStatus = true;
                    m_bIsSigned = value;
                }
            }
            get
            {
                return m_bIsSigned;
            }
        }
        Dictionary<int,string> m_dicoPossibleValues;
        public Dictionary<int,string> PossibleValues 
        {
            set
            {
                // Dictionaries are compared by reference. Assigning a different dictionary with
                // identical entries sets the flag, while adding entries to the dictionary already
                // held does not.
                if (m_dicoPossibleValues != value)
                {
                    ParameterModifiedStatus = true;
                    m_dicoPossibleValues = value;
                }
            }
            get 
            {
                return m_dicoPossibleValues;
            }
        }
        string m_sPossibleValuesDicoName;
        public string PossibleValuesDicoName
        {
            set
            {
                // This field starts as null, so the first assignment of any non-null string,
                // including "", sets the flag.
                if (m_sPossibleValuesDicoName != value)
                {
                    ParameterModifiedStatus = true;
                    m_sPossibleValuesDicoName = value;
                }
            }
            get
            {
                return m_sPossibleValuesDicoName;
            }
        }
        /// <summary>
        /// Mnemo returns "" before it is first set, whereas PossibleValues and
        /// PossibleValuesDicoName return null.
        /// </summary>
        string m_sMnemo = "";
        string m_sPS3Mnemo = "" ;
    }
}
