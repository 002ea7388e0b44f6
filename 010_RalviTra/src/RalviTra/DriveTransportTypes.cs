/*
 * Groups the enums and plain structs that describe drive transport services: service identifiers,
 * response and per-item result codes, and the records returned when reading, writing or describing
 * parameters and objects, opening or querying sessions, and executing services. The multi-item
 * results each pair an overall eResponseCode and eServiceResult with an array of per-item entries.
 * None of the types has methods; they only carry values.
 */
namespace RalviTra
{
    public class DriveTransportTypes
    {
        /// <summary>
        /// Implicit numbering makes Resp_OK through Resp_InvSvcId equal 0 to 3, so only the
        /// decryption codes below sit in the high range.
        /// </summary>
        public enum eResponseCode
        {
            Resp_OK,
            Resp_InvLng,
            Resp_InvSessId,
            Resp_InvSvcId,
            /// <summary>
            /// Explicitly 0x81 (129), which restarts the running count for the next member.
            /// </summary>
            Svc_DecryptErr = 0x81,
            /// <summary>
            /// Takes the value after Svc_DecryptErr, so it is 0x82 (130); inserting a member
            /// between them would shift it.
            /// </summary>
            Svc_DecryptIncst
        }

        /// <summary>
        /// Outcome of an executed service: a one-byte specific result, a data length and byte
        /// section, the transport response code and a status from eServiceStatusResult.
        /// </summary>
        public struct ExecuteServiceResult
        {
            public byte specificServiceResult;
            /// <summary>
            /// The length is stored beside specificDataSection, and nothing here ties it to that
            /// array's actual Length.
            /// </summary>
            public ushort speicifcDataLength;
            public byte[] specificDataSection;
            public DriveTransportTypes.eResponseCode responseCode;
            public DriveTransportTypes.eServiceStatusResult serviceStatus;
        }

        /// <summary>
        /// A default instance has responseCode Resp_OK and Error SESSION_OK, because both enums
        /// start at zero.
        /// </summary>
        public struct GetSessionInfoServiceResult
        {
            public DriveTransportTypes.eResponseCode responseCode;
            public DriveTransportTypes.eSessionResult Error;
            public byte SessionCount;
            public bool oldestSession;
        }

        /// <summary>
        /// Carries two error fields, a raw byte Error and a typed eSessionResult sessionError;
        /// TimeOut is a ushort, so 0 to 65535.
        /// </summary>
        public struct OpenSessionServiceResult
        {
            public byte Error;
            public DriveTransportTypes.eSessionResult sessionError;
            public DriveTransportTypes.eResponseCode responseCode;
            public DriveTransportTypes.eServiceResult serviceResult;
            public byte SessionId;
            public ushort TimeOut;
        }

        /// <summary>
        /// Description of one parameter: a 16-bit address, and value, default, min and max as
        /// unsigned 32-bit numbers beside a separate signed flag, plus mutability, visibility, unit
        /// and the lookup result.
        /// </summary>
        public struct ParamDesc
        {
            public ushort address;
            public string code;
            public uint defaultValue;
            public byte dot;
            public uint max;
            public uint min;
            public DriveTransportTypes.eMutable mutable;
            public byte[] possibleValue;
            public DriveTransportTypes.eGetParamDesc result;
            public bool signed;
            public DriveTransportTypes.eType type;
            public string unit;
            public uint value;
            public bool visible;
        }

        public struct ParamDescServiceResult
        {
            public DriveTransportTypes.eResponseCode responseCode;
            public DriveTransportTypes.eServiceResult serviceResult;
            public DriveTransportTypes.ParamDesc[] tParamDesc;
        }

        /// <summary>
        /// One object's read outcome; length is a ushort kept separately from the value bytes.
        /// </summary>
        public struct ReadObjectResult
        {
            public ushort length;
            public DriveTransportTypes.eReadWriteObj result;
            public byte[] value;
        }

        public struct ReadObjectServiceResult
        {
            public DriveTransportTypes.ReadObjectResult[] objectResults;
            public DriveTransportTypes.eResponseCode responseCode;
            public DriveTransportTypes.eServiceResult serviceResult;
        }

        /// <summary>
        /// The value is always carried as a uint, whichever eType is reported.
        /// </summary>
        public struct ReadParamResult
        {
            public DriveTransportTypes.eReadWriteParam result;
            public DriveTransportTypes.eType type;
            public uint value;
        }

        public struct ReadParamsServiceResult
        {
            public DriveTransportTypes.ReadParamResult[] paramsResult;
            public DriveTransportTypes.eResponseCode responseCode;
            public DriveTransportTypes.eServiceResult serviceResult;
        }

        public struct Requester
        {
            public byte accessLevel;
            public byte deviceType;
            public byte familyType;
        }

        /// <summary>
        /// Five independent flags; nothing here stops several being set together.
        /// </summary>
        public struct WriteCommandArgs
        {
            public bool RunCommand;
            public bool FaultResetCommand;
            public bool CoastToStopCommand;
            public bool PreHeatingCommand;
            public bool SecondMotorSelectionCommand;
        }

        public struct WriteObjectResult
        {
            public DriveTransportTypes.eReadWriteObj result;
        }

        public struct WriteObjectServiceResult
        {
            public DriveTransportTypes.WriteObjectResult[] objectResults;
            public DriveTransportTypes.eResponseCode responseCode;
            public DriveTransportTypes.eServiceResult serviceResult;
        }

        /// <summary>
        /// Per-write argument pairing a raw uint value with its eType.
        /// </summary>
        public struct WriteParamArgs
        {
            public DriveTransportTypes.eType type;
            public uint value;
        }

        /// <summary>
        /// Unlike ReadParamsServiceResult, each entry is only an eReadWriteParam status, with no
        /// value or type.
        /// </summary>
        public struct WriteParamsServiceResult
        {
            public DriveTransportTypes.eReadWriteParam[] paramsResult;
            public DriveTransportTypes.eResponseCode responseCode;
            public DriveTransportTypes.eServiceResult serviceResult;
        }

        public enum eGetParamDesc
        {
            Desc_OK,
            Desc_KO,
            Desc_InvPrm
        }

        public enum eMutable
        {
            Never,
            GatingOff,
            Always
        }

        /// <summary>
        /// Obj_OK is the zero value, so a default-initialized ReadObjectResult or WriteObjectResult
        /// reads as success.
        /// </summary>
        public enum eReadWriteObj
        {
            Obj_OK,
            Obj_KO,
            Obj_AccFail,
            InvObj
        }

        /// <summary>
        /// Param_OK is the zero value, so default entries report success.
        /// </summary>
        public enum eReadWriteParam
        {
            Param_OK,
            Param_KO,
            InvParam
        }

        /// <summary>
        /// Every member is explicit, from ReadParam = 1 to GetServiceStatus = 12, so reordering
        /// them keeps their values.
        /// </summary>
        public enum eServiceId
        {
            ReadParam = 1,
            WriteParam = 2,
            ParamDesc = 3,
            ReadObjects = 4,
            WriteObjects = 5,
            FastFileRead = 6,
            OpenSession = 7,
            CloseSession = 8,
            HeartBeat = 9,
            GetSessionInfo = 10,
            ExecuteService = 11,
            GetServiceStatus = 12
        }

        public enum eServiceResult
        {
            Svc_OK,
            Svc_InvObjCnt,
            Svc_InvLng
        }

        /// <summary>
        /// Implicit values run from STS_RDY = 0 to STS_NOTEXIST = 6.
        /// </summary>
        public enum eServiceStatusResult
        {
            STS_RDY,
            STS_OK,
            STS_KO,
            STS_ERROR,
            STS_InProgress,
            STS_Busy,
            STS_NOTEXIST
        }

        public enum eSessionResult
        {
            SESSION_OK,
            SESSION_FAIL,
            SESSION_REQID
        }

        /// <summary>
        /// List16 = 0, Num16 = 1, Num32 = 2, Register16 = 3; the WriteParamArgs struct in the
        /// DriveTransportTypes namespace uses this same enum.
        /// </summary>
        public enum eType
        {
            List16,
            Num16,
            Num32,
            Register16
        }
    }
}
