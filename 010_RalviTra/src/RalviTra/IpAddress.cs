using System.Collections.Generic;

namespace RalviTra
{
    /// <summary>
    /// Serializable so the whole address, with its flags, can be stored or copied.
    /// </summary>
    [System.Serializable()]
    public class IpAddress
    {
        #region Fields
        string ipValue;
        List<string> paramCodes;
        List<string> paramValues;
        /// <summary>
        /// An address is valid only with exactly four parts; lists of any other length are treated
        /// as absent.
        /// </summary>
        private const int Count = 4;
        #endregion

        #region Properties
        public bool IsModified { get; set; }
        public bool IsModifiedCv { get; set; }
        public string IP
        {
            get
            {
                return ipValue;
            }
            set
            {
                ipValue = value;
                List<string> ipParts = new List<string>();
                string[] ipChunks = this.ipValue.Split('.');
                ipParts.AddRange(ipChunks);
                IpValues = ipParts;
            }
        }
        public List<string> IpCodes
        {
            get
            {
                // A list not holding exactly four codes reads as null, not as a short list.
                if (paramCodes != null && paramCodes.Count == Count)
                    return paramCodes;
                return null;
            }
            set { paramCodes = value; }
        }
        public List<string> IpValues
        {
            get
            {
                if (paramValues != null && paramValues.Count == Count)
                    return paramValues;
                return null;
            }
            set
            {
                paramValues = value;
                // The string is rebuilt only from four parts; any other list is stored but leaves
                // IP as it was.
                if (paramValues != null && paramValues.Count == Count)
                {
                    ipValue = string.Format(paramValues[0] + "." + paramValues[1] + "." + paramValues[2] + "." + paramValues[3]);
                }
            }
        }
        #endregion

        #region Constructor
        public IpAddress()
        {
        }

        /// <summary>
        /// The string is assigned through IP, so IpValues holds its parts.
        /// </summary>
        public IpAddress(string addr)
        {
            IP = addr;
        }
        public IpAddress(string A, string B, string C, string D)
        {
            ipValue = string.Format(A + "." + B + "." + C + "." + D);
            paramValues = new List<string> { A, B, C, D };
        }
        #endregion
        #region Methods
        /// <summary>
        /// For 4 params an IpMaster
        /// </summary>
        /// <param name="index"> the index of the param</param>
        /// <returns>the code of the param with the given index</returns>
        public string ParamCodeByIndex(int index)
        {
            // Codes are expected to be set before calling; a list of fewer than index+1 entries
            // throws rather than returning null.
            switch (index)
            {
                case (0):
                    {
                        if (paramCodes != null && paramCodes[0] != null)
                            return paramCodes[0];
                    }
                    break;
                case (1):
                    {
                        if (paramCodes != null && paramCodes[1] != null)
                            return paramCodes[1];
                    }
                    break;
                case (2):
                    {
                        if (paramCodes != null && paramCodes[2] != null)
                            return paramCodes[2];
                    }
                    break;
                case (3):
                    {
                        if (paramCodes != null && paramCodes[3] != null)
                            return paramCodes[3];
                    }
                    break;
                default:
                    break;
            }
            return null;
        }
        /// <summary>
        /// For 4 params an IpMaster
        /// </summary>
        /// <param name="code"> the code of the param</param>
        /// <returns>the index of the param with the given code</returns>
        public int ParamIndexByCode(string code)
        {
            // Returns -1 when the code is absent or the code list is not exactly four long.
            if (paramCodes != null && this.paramCodes.Count == Count && this.paramCodes.Contains(code))
                return paramCodes.IndexOf(code);
            return -1;
        }
        /// <summary>
        /// For 4 params an IpMaster
        /// </summary>
        /// <param name="index"> the index of the param</param>
        /// <returns>the value of the param with the given index</returns>
        public string ParamValueByIndex(int index)
        {
            switch (index)
            {
                case (0):
                    {
                        if (paramValues != null && paramValues[0] != null)
                            return paramValues[0];
                    }
                    break;
                case (1):
                    {
                        if (paramValues != null && paramValues[1] != null)
                            return paramValues[1];
                    }
                    break;
                case (2):
                    {
                        if (paramValues != null && paramValues[2] != null)
                            return paramValues[2];
                    }
                    break;
                case (3):
                    {
                        if (paramValues != null && paramValues[3] != null)
                            return paramValues[3];
                    }
                    break;
                default:
                    break;
            }
            return null;
        }
        /// <summary>
        /// For 4 params an IpMaster
        /// </summary>
        /// <param name="code"> the code of the param</param>
        /// <returns>the value of the param with the given code</returns>
        public string ParamValueByCode(string code)
        {
            if (paramCodes != null && this.paramCodes.Contains(code))
            {
                int index = paramCodes.IndexOf(code);
                // The index comes from the code list, so the two lists must be aligned part for
                // part.
                if (paramValues != null && paramValues.Count == Count)
                    return paramValues[index];
            }
            return null;
        }
        /// <summary>
        /// For 4 params an IpMaster
        /// update the IpAddress at a specific index and return the entire ipAddress string
        /// </summary>
        /// <param name="indexOfChangedCode">index of the ip component (0-3)</param>
        /// <param name="changedValue">new value of IP</param>
        /// <returns>the entire ipAddress string</returns>
        public string UpdateIpAddress(int indexOfChangedCode, byte changedValue)
        {
            // Needs both the string and the value list already set with four parts, and an index
            // from 0 to 3; otherwise this throws.
            string[] ipChunks = ipValue.Split('.');
            // A byte keeps each part within 0 to 255.
            ipChunks[indexOfChangedCode] = changedValue.ToString();
            paramValues[indexOfChangedCode] = changedValue.ToString();
            ipValue = string.Join(".", ipChunks);
            return ipValue;

        }
        /// <summary>
        /// For 4 params an IpMaster
        /// update the IpAddress at a specific Code and return the entire ipAddress string
        /// </summary>
        /// <param name="code"> the code of the param that is changed</param>
        /// <param name="changedValue">new value of IP addr component</param>
        /// <returns>the entire ipAddress string</returns>
        public string UpdateIpAddress(string code, string changedValue)
        {
            // An unknown code gives -1 and the method returns null without changing anything.
            int index = ParamIndexByCode(code);
            if (index >= 0 && index < Count)
            {
                // The string value is stored as given, with no range check.
                paramValues[index] = changedValue;
                string[] ipChunks = ipValue.Split('.');
                ipChunks[index] = changedValue;
                ipValue = string.Join(".", ipChunks);
                return ipValue;
            }
            return null;
        }
        #endregion
    }
}
