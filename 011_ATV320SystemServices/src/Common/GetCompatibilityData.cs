/*
 * Builds a compatibility string from drive identification attributes and returns it as the only
 * element of the result array. Each id is read from its Drive_ attribute under the current drive
 * configuration and parsed with a shared UInt16 conversion attribute. Its hex form is cut to four
 * characters, and a fixed 12-character block is inserted after the fifth field. The conversion
 * attribute is created lazily on the first execution, before any helper runs, and is then reused.
 * With sixteen ids the result is 76 characters long, in the order listed in DoExecute.
 */
using System;
using ArchitectureLayer.Services;
using ParametersManager.Architecture;
using DD.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Descriptors.DataTypes;

namespace ATV320SystemServices.Common
{
    [Serializable]
    public class GetCompatibilityData : SynchronousService
    {
        #region Constant(s)

        /// <summary>
        /// Data ids are appended to this prefix to address each identification attribute.
        /// </summary>
        private const string PATH_PREFIX = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_";

        #endregion Constant(s)


        #region Member(s)

        private SystemDeviceBrick systemDevice = null;

        private IParametersManagerPort topologyPM = null;

        /// <summary>
        /// Shared scratch attribute; every helper overwrites its value, so conversions must run one
        /// at a time.
        /// </summary>
        private UInt16Attribute uInt16AttributeForConversion = null;

        #endregion Member(s)


        #region Constructor(s)

        /// <summary>
        /// The owner stored by the base class must be a SystemDeviceBrick or the cast throws; its
        /// parameters manager is captured once.
        /// </summary>
        public GetCompatibilityData(IServiceOwner serviceOwner)
            : base("GetCompatibilityData", serviceOwner)
        {
            this.systemDevice = (SystemDeviceBrick)base.owner;
            this.topologyPM = this.systemDevice.ParametersManager;

            return;
        }

        #endregion Constructor(s)


        #region Public Methods

        protected override object[] DoExecute(params object[] arguments)
        {
            // Created on first execution and reused afterwards. If the Topology model has no
            // UInt16 type it stays null, and creation is tried again on the next call.
            if (this.uInt16AttributeForConversion == null)
            {
                UInt16Type uInt16Type = this.topologyPM.GetModelDescriptor("Topology").GetDataType("UInt16") as UInt16Type;
                if (uInt16Type != null)
                {
                    // Initialized to "0" and given the range reported by the UInt16 type.
                    this.uInt16AttributeForConversion = (UInt16Attribute)uInt16Type.InstantiateAttribute("forConversionPurpose", false, 0.ToString());
                    this.uInt16AttributeForConversion.UpdateRange(uInt16Type.GetRange());
                }
            }

            String s = "";

            s += this.GetASCIIStringFromDataId("NCV");
            s += this.GetASCIIStringFromDataId("VCAL");
            s += this.GetASCIIStringFromDataId("C1CT");
            s += this.GetASCIIStringFromDataId("PWVU");
            s += this.GetASCIIStringFromDataId("CTVU");

            // Fixed 12-character block placed between the CTVU and SPN fields.
            s += this.GetASCIIStringFromPN012();

            s += this.GetASCIIStringFromDataId("SPN");
            s += this.GetASCIIStringFromDataId("SFE1");
            s += this.GetASCIIStringFromDataId("SFE2");
            s += this.GetASCIIStringFromDataId("SFE3");
            s += this.GetASCIIStringFromDataId("SFE4");

            // VGP and VFDC are read through the generic Drive_ lookup like the other ids.
            s += this.GetASCIIStringFromDataId("VGP");
            s += this.GetASCIIStringFromDataId("VFDC");

            s += this.GetASCIIStringFromDataId("O1CT");
            s += this.GetASCIIStringFromDataId("O1CG");

            s += this.GetASCIIStringFromDataId("BNVD");
            s += this.GetASCIIStringFromDataId("CTVD");

            return new object[] { s };
        }

        #endregion Public Methods


        #region Private Methods

        /// <summary>
        /// Derives a version field from the first entry of DeviceModuleToLoad. For example,
        /// data\Drive.V3 loses its prefix to "3", is stored one lower as 2, and is padded to "0002"
        /// if AsHexString gives "2". A parsed 0 is kept as 0, and a missing or non-list attribute
        /// or unparsable text yields "0000".
        /// </summary>
        private string GetASCIIStringFromVGP()
        {
            string input = "0000";
            ListOfStringsAttribute listOfStringsAttribute = this.topologyPM.GetAttribute("MDL#Topology|CFG#System_Current|CFG#Drive_Current|ATB#DeviceModuleToLoad") as ListOfStringsAttribute;
            if (listOfStringsAttribute != null)
            {
                String modelVersionText = ((String)listOfStringsAttribute.AsList()[0]).Replace("data\\Drive.V", "");
                if (this.uInt16AttributeForConversion.ChangeFromString(null, modelVersionText))
                {
                    UInt16 modelVersion = (UInt16)this.uInt16AttributeForConversion.AsObject();
                    if (modelVersion > 0)
                    {
                        this.uInt16AttributeForConversion.ChangeFrom(null, modelVersion - 1);
                    }
                    input += this.uInt16AttributeForConversion.AsHexString();
                    input = input.Substring(input.Length - 4);
                }
            }
            return input;
        }

        private string GetASCIIStringFromVFD()
        {
            return this.GetASCIIStringFromVGP();
        }

        private string GetASCIIStringFromPN012()
        {
            return "415456333200";
        }

        /// <summary>
        /// Prepends "0000" and keeps the last four characters, so hex "1A" becomes "001A"; when
        /// parsing fails the result is "0000".
        /// </summary>
        private string GetASCIIStringFromDataId(String dataId)
        {
            string result = "0000";

            String buildPath = PATH_PREFIX + dataId;
            String value = this.topologyPM.GetAttribute(buildPath).AsString();
            if (this.uInt16AttributeForConversion.ChangeFromString(null, value))
            {
                result += this.uInt16AttributeForConversion.AsHexString();
            }
            result = result.Substring(result.Length - 4);
            return result;
        }

        #endregion Private Methods
    }
}
