/*
 * Manages one protocol connection to a device and collects errors into a two-slot result array:
 * element 0 is a success flag, element 1 the newline-joined error messages. Connect asks the
 * protocols manager port to connect only when IOC is the active protocol, and stores the local
 * address it returns; Disconnect releases that address. CheckError inspects each protocol call's
 * result array and passes failures to AppendError, so OperationResult reflects every failure since
 * construction or the last Reset.
 */
using DD.ProtMgr.Architecture;
using DD.SysDev.Architecture;
using System;
using System.Collections;
using System.Collections.Generic;

namespace ATV320DriveV1DeviceServices.Common
{
    public class IOCConnection
    {
        private const string IOC_ID = "IOC";

        protected readonly IDeviceBrick deviceToUpload;

        protected readonly IProtocolsManagerPort protocolsManager;

        /// <summary>
        /// 0 means not connected; Disconnect does nothing while it is 0.
        /// </summary>
        protected byte localAddress;

        protected object[] operationResult;

        private bool errorOccured;

        #region Constants

        public const byte CFGTRF_OK = 0x00;

        public const byte CFGTRF_NOTOK = 0x01;

        public const byte CFGTRF_CHECKCOMPAT_WARNING_FACTORYSETTING = 0x02;

        public const byte CFGTRF_CHECKCOMPAT_INCOMPATIBLE_SIZEOFDATA = 0x03;

        public const byte CFGTRF_CHECKCOMPAT_INCOMPATIBLE_DATA = 0x04;

        public const byte CFGTRF_ABORTED = 0x05;

        #endregion

        public IOCConnection(IDeviceBrick deviceToUpload, IProtocolsManagerPort protocolsManager)
        {
            this.protocolsManager = protocolsManager;
            this.deviceToUpload = deviceToUpload;
            // Starts as {true, null}: success with no messages.
            operationResult = new object[2];
            operationResult[0] = true;
            // The destination defaults to device address 1.
            DestinationAddress = 1;
        }

        public byte LocalAddress
        {
            get
            {
                return localAddress;
            }
        }

        public object[] OperationResult
        {
            get { return operationResult; }
        }

        public bool ErrorOccured
        {
            get { return errorOccured; }
        }

        public byte DestinationAddress
        {
            get;
            set;
        }

        public bool Connect()
        {
            // When IOC is not the active protocol, result stays null. CheckError then records
            // "Connection failed (unknwon error)" and Connect returns false.
            localAddress = 0;
            object[] result = null;

            // MDI05033100 => only for service with IOC protocol OR for Gateway and Embedded mode => device address already set
            if (protocolsManager.GetActiveProtocol() == IOC_ID)
            {
                result = protocolsManager.Connect();
            }

            bool ok = CheckError(result, "Connection failed");
            if (ok)
            {
                // result[1] must be a boxed byte holding the local address assigned by the port.
                localAddress = (byte)result[1];
            }

            return ok;
        }

        public void Disconnect()
        {
            if (localAddress != 0)
            {
                // Address 0 is passed to the port, and localAddress is reset even if the
                // disconnect reports an error.
                object[] result = protocolsManager.Disconnect((byte)0);
                CheckError(result, "Disconnection failed");
                localAddress = 0;
            }
        }

        public static string PrintArray(IEnumerable arrayToPrint)
        {
            // Formats a possibly nested enumerable as bracketed, semicolon-separated text; a null
            // input gives an empty string. For example, {1, "a", {2, 3}} gives [1;a;[2;3]].
            string arrayToString = "";
            if (arrayToPrint != null)
            {
                arrayToString += "[";
                foreach (object element in arrayToPrint)
                {
                    // The separator is added once the text holds more than the opening bracket, so
                    // a leading empty string adds none: {"", "b"} gives [b].
                    if (arrayToString.Length > 1)
                    {
                        arrayToString += ";";
                    }
                    // Strings are tested first so they are written whole rather than enumerated as
                    // characters.
                    if (element is string)
                    {
                        arrayToString += (string)element;
                    }
                    else if (typeof(IEnumerable).IsInstanceOfType(element))
                    {
                        arrayToString += PrintArray((IEnumerable)element);
                    }
                    else
                    {
                        arrayToString += element == null ? "null" : element.ToString();
                    }
                }
                arrayToString += "]";
            }

            return arrayToString;
        }

        /// <summary>
        /// Checks if throwed result is not containing error. This method appends the detected error (if found
        /// in result) to the current throwed service result.
        /// </summary>
        public bool CheckError(object[] result, string errorPrefix)
        {
            return CheckError(result, errorPrefix, -1);
        }

        public bool CheckError(object[] result, string errorPrefix, int expectedResultSize)
        {
            // A byte 0 or a bool true in element 0 means success. Any other type there is taken as
            // success, an empty array passes, and a null array fails with this default message.
            object error = "unknwon error";
            bool ok = true;

            if (result != null)
            {
                // OK, result exists : check error
                if (result.Length != 0)
                {
                    // checks error
                    if (result[0] is byte)
                    {
                        // error
                        if ((byte)result[0] != 0)
                        {
                            ok = false;
                        }
                    }
                    else if (result[0] is bool)
                    {
                        ok = (bool)result[0];
                    }

                    // checks result
                    if (ok)
                    {
                        // With expectedResultSize other than -1, a nested object[] in element 1
                        // that is shorter than that size turns success into failure; {(byte)0, new
                        // object[3]} with size 7 fails with "bad result size".
                        if (result.Length > 1 && result[1] is object[])
                        {
                            ICollection subresults = result[1] as ICollection;
                            if (expectedResultSize != -1 && (subresults == null || subresults.Count < expectedResultSize))
                            {
                                // return result in returned table is not available (list void or list size below expectations e.g. generally 7 param => return handling
                                ok = false;
                                error = "bad result size";
                            }
                        }
                    }
                    // error has occured => get error cause if possible
                    else if (result.Length > 1 && result[1] != null)
                    {
                        // On failure, element 1, when present, supplies the message text instead
                        // of the default.
                        error = result[1];
                    }
                }
            }
            else
            {
                ok = false;
            }

            // in all cases error is appended
            if (!ok)
            {
                AppendError(errorPrefix + " (" + (error != null ? error.ToString() : null) + ")");
            }
            return ok;
        }

        /// <summary>
        /// Appends the error to the service throwed result
        /// </summary>
        public void AppendError(string messageToAppend)
        {
            // Each call marks the operation failed and adds its text on a new line after any
            // earlier messages.
            errorOccured = true;
            operationResult[0] = false;

            if (operationResult[1] == null)
            {
                operationResult[1] = messageToAppend;
            }
            else
            {
                operationResult[1] = (string)operationResult[1] + Environment.NewLine + messageToAppend;
            }
        }

        /// <summary>
        /// Resets current service internal result (initialises it to an "empty" result)
        /// </summary>
        public void Reset()
        {
            // A new array is created, so an array obtained earlier from OperationResult keeps its
            // old contents.
            operationResult = new object[2];
            operationResult[0] = true;
            errorOccured = false;
        }
    }
   
}
