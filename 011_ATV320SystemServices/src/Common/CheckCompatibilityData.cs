/*
 * Provides a synchronous compatibility-check service and helpers that turn drive identification
 * data into 16-bit values. Executing the service returns CompatibilityTestResult.Ok in a
 * one-element array without reading any data. The helpers read attributes through the owner's
 * parameters manager. They parse the text through one shared conversion attribute, so they need
 * that field to be non-null and they overwrite its value on every call.
 */
using System;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using DD.SysDev.Architecture;
using DD.SysDev.System;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Descriptors.DataTypes;

namespace ATV320SystemServices.Common
{
    [Serializable]
    public class CheckCompatibilityData : SynchronousService
    {
        #region Constant(s)

        private const string COD_PATH = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#COD";
        /// <summary>
        /// Data ids are appended to this prefix, so "NCV" addresses the attribute ending in
        /// ATB#Drive_NCV.
        /// </summary>
        private const string PATH_PREFIX = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_";

        #endregion Constant(s)


        #region Private Members

        private SystemDeviceBrick systemDevice = null;

        private IParametersManagerPort topologyPM = null;

        /// <summary>
        /// Scratch attribute used only to parse and convert text; each helper overwrites its value,
        /// so conversions must not interleave.
        /// </summary>
        private UInt16Attribute uInt16AttributeForConversion = null;

        #endregion Private Members


        #region Constructors

        /// <summary>
        /// The owner is cast twice: to IServiceOwner for the base constructor, and from base.owner
        /// to SystemDeviceBrick; an owner of another type makes a cast throw InvalidCastException.
        /// </summary>
        public CheckCompatibilityData(IArchitectureElement serviceOwner)
            : base("CheckCompatibilityData", (IServiceOwner)serviceOwner)
        {
            this.systemDevice = (SystemDeviceBrick)base.owner;
            this.topologyPM = this.systemDevice.ParametersManager;

            return;
        }

        #endregion Constructors




        /// <summary>
        /// The result does not depend on the arguments or on any drive data.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            CompatibilityTestResult compatibilityTestResult = CompatibilityTestResult.Ok;

            return new object[] { compatibilityTestResult };
        }

        #region Private Methods

        /// <summary>
        /// Splits the buffer into ten consecutive 4-character hex fields, so "000A..." gives 10 as
        /// the first value. The buffer must hold at least 40 characters or Substring throws, and a
        /// field that fails to parse leaves 0 in its slot.
        /// </summary>
        private UInt16[] GetUShortsFromHexaBuffer(String compatibilityDataBuffer)
        {
            UInt16[] result = new UInt16[10];

            for (int i = 0; i < 10; i++)
            {
                String s = compatibilityDataBuffer.Substring(i * 4, 4);
                if (this.uInt16AttributeForConversion.ChangeFromHexString(null, s))
                {
                    result[i] = (UInt16)this.uInt16AttributeForConversion.AsObject();
                }
            }
            return result;
        }

        /// <summary>
        /// Reads the Drive_ attribute for dataId as text and parses it; returns 0 when parsing
        /// fails.
        /// </summary>
        private UInt16 GetUShortFromDataId(String dataId)
        {
            UInt16 result = 0;

            String buildPath = PATH_PREFIX + dataId;
            String value = this.topologyPM.GetAttribute(buildPath).AsString();
            if (this.uInt16AttributeForConversion.ChangeFromString(null, value))
            {
                result = (UInt16)this.uInt16AttributeForConversion.AsObject();
            }
            return result;
        }

        private UInt16 GetUShortFromVGP()
        {
            UInt16 result = 0;

            ListOfStringsAttribute listOfStringsAttribute = this.topologyPM.GetAttribute("MDL#Topology|CFG#System_Current|CFG#Drive_Current|ATB#DeviceModuleToLoad") as ListOfStringsAttribute;
            if (listOfStringsAttribute != null)
            {
                // Only the first list entry is used; removing the prefix leaves the version text,
                // so data\Drive.V5 becomes "5".
                String modelVersionText = ((String)listOfStringsAttribute.AsList()[0]).Replace("data\\Drive.V", "");
                if (this.uInt16AttributeForConversion.ChangeFromString(null, modelVersionText))
                {
                    UInt16 modelVersion = (UInt16)this.uInt16AttributeForConversion.AsObject();
                    // Versions above zero are stored one lower, so 5 yields 4 and a parsed 0 stays
                    // 0; a missing or non-list attribute or unparsable text leaves the result at
                    // 0.
                    if (modelVersion > 0)
                    {
                        this.uInt16AttributeForConversion.ChangeFrom(null, modelVersion - 1);
                    }
                    result += (UInt16)this.uInt16AttributeForConversion.AsObject();
                }
            }
            return result;
        }

        private UInt16 GetUShortFromVFD()
        {
            return this.GetUShortFromVGP();
        }

        #endregion Private Methods
    }
}
