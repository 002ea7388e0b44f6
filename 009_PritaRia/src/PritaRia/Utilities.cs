namespace PritaRia
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Valuecontroltypes
    /// </summary>
    public enum ValueControlType
    {
        /// <summary>
        /// combobox
        /// </summary>
        [Description("Combobox")]
        Combobox,

        /// <summary>
        /// Specifies a textbox value control type
        /// </summary>
        [Description("Textbox")]
        TextBox,

        /// <summary>
        /// Specifies a NumericUpDown value control type
        /// </summary>
        [Description("NumericUpDown")]
        NumericUpDown,

        /// <summary>
        /// A combo box, as the business presenter names it
        /// </summary>
        Combo = Combobox,

        /// <summary>
        /// An IP address, edited in a textbox
        /// </summary>
        IpAddress = TextBox,

        /// <summary>
        /// A numeric value, edited in a NumericUpDown
        /// </summary>
        Numeric = NumericUpDown
    }

    /// <summary>
    /// This enum represents the
    /// position of the label with respect to the value control
    /// </summary>
    public enum SketchviewUserControlType
    {
        /// <summary>
        /// Attach the left edge of the label to the left edge of the value control
        /// </summary>
        [Description("LabelLeft")]
        Unassigned,

        /// <summary>
        /// Attach the bottom edge of the label to the top edge of the value control, by default
        /// </summary>
        [Description("LabelUp")]
        LabelUp,

        /// <summary>
        ///  Attach the top edge of the label to the bottom edge of the value control
        /// </summary>
        [Description("LabelDown")]
        LabelDown
    }
     
    /// <summary>
    /// Usercontrol utilities class
    /// </summary>  
    public static class Utilities
    {
        #region Utilities      
        /// <summary>
        /// Gets the value without unit.
        /// </summary>
        /// <param name="numericText">The numeric text.</param>
        /// <returns>The value without unit.</returns>      
        public static string GetValueWithoutUnit(this string numericText)
        {
            if (string.IsNullOrEmpty(numericText))
            {
                return string.Empty;
            }

            string splittedvalue = string.Empty;
            // Only the first space-separated token is kept, so "12.5 Hz" gives "12.5"; a leading
            // space gives an empty result.
            string[] strValArray = numericText.Split(new char[] { ' ' });
            if (strValArray.Length > 0)
            {
                splittedvalue = strValArray[0];
            }

            return splittedvalue;
        }

        /// <summary>
        /// Builds the name of sketchview control for Sxyz parameters
        /// </summary>
        /// <param name="parameterSet">The parameter set.</param>
        /// <param name="adxxControlId">The ADxx control id.</param>
        /// <returns>the Sketchview control name</returns>
        public static string BuildSxyzControlName(ParameterSet parameterSet, string adxxControlId)
        {
            // An id with no parsable number is not rejected here; it yields number 0 and therefore
            // a name built from "00".
            int parameterNumber = Utilities.GetADxxParameterControlNumber(adxxControlId);
            return BuildSketchviewControlName(Utilities.BuildSxyzParameterId(parameterSet, parameterNumber));
        }

        /// <summary>
        /// Builds the name of sketchview control for a given code
        /// </summary>
        /// <param name="parameterId">The parameter id.</param>
        /// <returns> 
        /// the Sketchview control name
        /// </returns>
        private static string BuildSketchviewControlName(string parameterId)
        {
            return BuildSketchviewControlName(parameterId, string.Empty);
        }

        /// <summary>
        /// The name of the base control as defined in the xaml that has SketchView controls
        /// </summary>
        private const string SketchviewUserControlBaseName = "SketchviewUserControl";

        /// <summary>
        /// Builds the name of sketchview control for a given code and suffix
        /// </summary>
        /// <param name="parameterId">The parameter id.</param>
        /// <param name="suffix">The suffix.</param>
        /// <returns> 
        /// The Sketchview control name 
        /// </returns> 
        public static string BuildSketchviewControlName(string parameterId, string suffix)
        {
            string controlName = string.Empty;
            // A null id yields an empty name rather than throwing, while a null suffix formats as
            // empty.
            if (parameterId != null)
            {
                // Only the parameter id is lower-cased; the base name and suffix keep their case,
                // so "SA07" with suffix "X" gives "sa07SketchviewUserControlX".
                controlName = string.Format(CultureInfo.CurrentCulture, "{0}{1}{2}", parameterId.ToLowerInvariant(), SketchviewUserControlBaseName, suffix);
            }

            return controlName;
        }

        /// <summary>
        /// Gets the index of the ADxx control id.
        /// </summary>
        /// <param name="adxxControlId">The ADxx control id.</param>
        /// <returns>Parameter id</returns>
        public static int GetADxxParameterControlNumber(string adxxControlId)
        {
            // Only a leading "AD" or "ad" prefix matches; mixed case such as "Ad" fails, and a
            // null id throws here.
            Regex checkControlId = new Regex(@"^(AD|ad)(?<Index>\d+)", RegexOptions.Compiled);
            Match match = checkControlId.Match(adxxControlId);
            int parameterNumber;
            // The TryParse result is ignored, so a failed match or an overflowing number leaves
            // parameterNumber at 0; for example "AD07" gives 7 and "XY07" gives 0.
            int.TryParse(match.Groups["Index"].Value, NumberStyles.Integer, CultureInfo.CurrentCulture, out parameterNumber);
            return parameterNumber;
        }

        /// <summary>
        /// Builds the Sxyz parameter id.
        /// </summary>
        /// <param name="parameterSet">The parameter set.</param>
        /// <param name="parameterNumber">The parameter number.</param>
        /// <returns>Sxyz parameter</returns>
        public static string BuildSxyzParameterId(ParameterSet parameterSet, int parameterNumber)
        {
            // The set is formatted by its enum name and the number is padded to two digits, so a
            // set named A with number 7 gives "SA07"; numbers of 100 or more keep all their
            // digits.
            return string.Format(CultureInfo.InvariantCulture, "S{0}{1}", parameterSet, parameterNumber.ToString("d2", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// are the enum items equal
        /// </summary>
        /// <param name="oldEnumItems">The old enum items.</param>
        /// <param name="newEnumItems">The new enum items.</param>
        /// <returns><c>true</c> if both collections hold the same items in the same order; otherwise, <c>false</c>.</returns>
        public static bool AreEnumItemsEqual(Collection<string> oldEnumItems, Collection<string> newEnumItems)
        {     
            // Null on either side counts as unequal, even when both are null.
            if ((oldEnumItems == null || newEnumItems == null) || oldEnumItems.Count != newEnumItems.Count)
            {
                return false;
            }

            bool areEqual = true;
            for (int index = 0; index < oldEnumItems.Count; index++)
            {
                // The comparison is ordinal and case-sensitive, so the same items in a different
                // order or casing are treated as different.
                if (!string.Equals(oldEnumItems[index], newEnumItems[index]))
                {
                    areEqual = false;
                    break;
                }
            }
            
            return areEqual;
        }  
               
        #endregion
    }  
}
