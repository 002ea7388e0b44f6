using System;
using System.Collections.Generic;
using ParametersManager.Valorizations.Files;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace Params16bitsEncoders
{
    #region Class Params16bitsEncoders
    /// <summary>
    /// Class in charge of encoding/decoding parameters on 16bit
    /// </summary>
    public class Params16bitsEncoders : FileEncoder
    {
        const string EXTRADATAPM = "ATV320#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        const string DOWNGRADEDCOMPATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedCom|ATB#value";
        const string DOWNGRADEDMODEPATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedMode|ATB#value";
        const string _DRIVE_LESS_MODE = "DRIVE_LESS";
        const string _DOWNLOAD_ONLY_MODE = "DOWNLOAD_ONLY";
        const string _DRIVE_SUP_MODE = "DRIVE_SUP";
        const string _NONE_MODE = "NONE";

        /// <summary>
        /// Get the value of the setting DowngradedCom
        /// </summary>
        /// <param name="envPm"></param>
        /// <returns></returns>
        bool DowngradedCom(ParametersManagerBrick envPm)
        {
            return ((IAttribute)envPm.GetElement(DOWNGRADEDCOMPATH)).AsBoolean();
        }

        /// <summary>
        /// Get the value of the setting DowngradedMode
        /// </summary>
        /// <param name="envPm"></param>
        /// <returns></returns>
        string DowngradedMode(ParametersManagerBrick envPm)
        {
            return ((IAttribute)envPm.GetElement(DOWNGRADEDMODEPATH)).AsString();
        }

        /// <summary>
        /// This method encode byte array for a file
        /// </summary>
        /// <param name="fileToEncode">Represents the file to encode</param>
        /// <returns>The byte array after encoding</returns>
        public override byte[] EncodeContent(IFileContent fileToEncode)
        {
            IList<FileContentElement> fileContent = fileToEncode.GetContent();
            // Output is always two bytes per element, in content order.
            byte[] dataToWrite = new byte[fileContent.Count * 2];
            int count = 0;

            foreach (FileContentElement element in fileContent)
            {
                IAttribute atb = element.GetAttribute();
                // Parameters without an attribute are written as two zero bytes so later
                // parameters keep their offsets.
                byte[] AttributeValue = new byte[2];

                if (atb != null)
                {
                    AttributeValue = atb.AsBytes();
                }

                // Only the first two bytes of the attribute value are kept. AsBytes must return at
                // least two bytes.
                dataToWrite[count] = AttributeValue[0];
                dataToWrite[count + 1] = AttributeValue[1];
                count = count + 2;
            }

            return dataToWrite;
        }

        /// <summary>
        /// The method checks if the binary content can be written on the device file
        /// </summary>
        /// <param name="fileToWriteOn">The file as defined on the device</param>
        /// <param name="fileData">The binary representation of the file</param>
        /// <returns>True if the content can be written, false otherwise</returns>
        public override bool CanWriteData(IFileContent fileToWriteOn, byte[] fileData)
        {
            bool bReturn = false;
            IList<FileContentElement> fileContent = fileToWriteOn.GetContent();


            // Each parameter takes exactly two bytes, so empty or odd-length data is always
            // rejected.
            if (fileData.Length != 0 && (fileData.Length % 2) == 0)
            {
                if ((fileData.Length / 2) == fileContent.Count)
                {
                    bReturn = true;
                }
                else
                {
                    // The lengths differ, so the data is accepted only in downgraded
                    // communication, depending on the mode.
                    ParametersManagerBrick envPm = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(EXTRADATAPM);
                    if (DowngradedCom(envPm))
                    {
                        string downgradedMode = DowngradedMode(envPm);

                        switch (downgradedMode)
                        {
                            // The device sent more parameters than the file defines; the extra
                            // ones are ignored on write.
                            case _DRIVE_SUP_MODE:
                                if ((fileData.Length / 2) >= fileContent.Count)
                                    bReturn = true;
                                break;
                            // The device sent fewer parameters than the file defines.
                            case _DRIVE_LESS_MODE:
                                if ((fileData.Length / 2) <= fileContent.Count)
                                    bReturn = true;
                                break;
                            // DOWNLOAD_ONLY and unknown modes never accept a length mismatch.
                            case _DOWNLOAD_ONLY_MODE:
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            return bReturn;
        }

        /// <summary>
        /// The method write the binary content interpreted in the current file
        /// </summary>
        /// <param name="fileToEncode">The file as defined on the device</param>
        /// <param name="fileData">The binary representation of the file</param>
        public override void WriteInFile(IFileContent fileToEncode, byte[] fileData)
        {
            // Expects data already accepted by CanWriteData: not empty and of even length. The
            // first pair is read before any length check.
            IList<FileContentElement> fileContent = fileToEncode.GetContent();
            IAttribute atb;
            int count = 0;
            int actualParam = 0;

            foreach (FileContentElement element in fileContent)
            {
                atb = element.GetAttribute();
                // Parameters are stored little-endian: the low byte comes first and the high byte
                // second, so bytes 0x34, 0x12 give 0x1234.
                ushort NewData = (ushort)((fileData[count + 1] << 8) | fileData[count]);

                if ((atb != null) && !NewData.Equals(atb.AsObject()))
                {
                    atb.ChangeFrom(this, NewData);
                }
                count = count + 2;
                actualParam++;

                // The loop stops once no full byte pair is left. With shorter data from DRIVE_LESS
                // mode, the remaining parameters keep their values. For example, 6 bytes and 4
                // parameters update only the first three. With longer data from DRIVE_SUP mode,
                // the extra trailing bytes are ignored because the loop ends with the parameter
                // list.
                if ((count + 2) > fileData.Length)
                    break;
            }
        }
    }
    #endregion
}
