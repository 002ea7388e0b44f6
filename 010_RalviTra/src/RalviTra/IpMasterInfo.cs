namespace RalviTra
{
    #region IPMaster setting info for logical layerand panel
    /// <summary>
    /// for logical part
    /// </summary>
    public class IpMasterInfo
    {
        //Contain ipAddress in the form of IpAddress(A,B,C,D) (4 Params)
        public const string IpMasterOneAddress = "IpMasterOneAddress";
        //Contain ipAddress in the form of IpAddress(A,B,C,D) (4 Params)
        public const string IpMasterTwoAddress = "IpMasterTwoAddress";
        //Contain ipAddress in the form of IpAddress(A,B,C,D) (4 Params)
        public const string IpMasterThreeAddress = "IpMasterThreeAddress";
        /// <summary>
        /// The stored key string starts with "IP" while the other keys use "Ip", so match it
        /// exactly.
        /// </summary>
        public const string IpMasterEnable = "IPMasterEnable";
        //update 1st Address
        public const string UPDATE_IP_MASTER_ONE_ADDRESS = "UpdateIpMasterOneAddress";
        //update 2nd Address
        public const string UPDATE_IP_MASTER_TWO_ADDRESS = "UpdateIpMasterTwoAddress";
        //update 3rd Address
        public const string UPDATE_IP_MASTER_THREE_ADDRESS = "UpdateIpMasterThreeAddress";
        public const string UPDATE_IP_MASTER_ENABLE = "UpdateIpMasterEnable";

        #region EVENT information on different params changes
        /// <summary>
        /// More decoupling between info used as model and View
        /// </summary>
        public class EventInfo
        {
            public const string IpMasterOneAddressChange = "IpMasterOneAddressChange";
            public const string IpMasterTwoAddressChange = "IpMasterTwoAddressChange";
            public const string IpMasterThreeAddressChange = "IpMasterThreeAddressChange";
            public const string IpMasterEnableChange = "IpMasterEnableChange";
            private string panelId;
            public EventInfo(string panelId)
            {
                this.panelId = panelId;
            }


        }
        #endregion
        /// <summary>
        /// Parameter codes for the four parts of each master address; A to D map to parts 0 to 3 in
        /// order.
        /// </summary>
        public class IpMasterAddressParameterName
        {
            public const string MasterOneA = "Master1IPAddress1";
            public const string MasterOneB = "Master1IPAddress2";
            public const string MasterOneC = "Master1IPAddress3";
            public const string MasterOneD = "Master1IPAddress4";
            public const string MasterTwoA = "Master2IPAddress1";
            public const string MasterTwoB = "Master2IPAddress2";
            public const string MasterTwoC = "Master2IPAddress3";
            public const string MasterTwoD = "Master2IPAddress4";
            public const string MasterThreeA = "Master3IPAddress1";
            public const string MasterThreeB = "Master3IPAddress2";
            public const string MasterThreeC = "Master3IPAddress3";
            public const string MasterThreeD = "Master3IPAddress4";
        }

        /// <summary>
        /// Selects one of the three master devices; the value is the zero-based master slot.
        /// </summary>
        public enum IpMasterEnum
        {
            IP_Master_1,//0
            IP_Master_2,//1
            IP_Master_3//2
        }
        /// <summary>
        /// Store the values that has been adjusted in the realtime panel!
        /// </summary>
        [System.Serializable()]
        public class IpMasterSettingsData
        {
            /// <summary>
            /// Two separate modified flags are kept; each is set and cleared on its own.
            /// </summary>
            public bool isDirectMode;
            public bool modifiedValueCv;
            public bool modifiedValueFs;
            public string uiControl;
            /// <summary>
            /// Held as object, so the reader must know which type each control stores.
            /// </summary>
            public object uiValue;
        }


    }
    #endregion
}
