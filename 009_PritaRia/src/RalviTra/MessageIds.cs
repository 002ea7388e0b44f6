namespace RalviTra
{
    /// <summary>
    /// Message identifiers.
    /// </summary>
    public class MessageIds
    {
        /// <summary>
        /// Actions id
        /// </summary>
        public static class Actions
        {
            /// <summary>
            /// GetStatus
            /// </summary>
            public const string GetActionAreaStatus = "GetActionAreaStatus";
            
            /// <summary>
            /// SetStatus
            /// </summary>
            public const string SetActionAreaStatus = "SetActionAreaStatus";

            /// <summary>
            /// SetActionVisibility
            /// </summary>
            public const string SetActionButtonsVisibility = "SetActionButtonsVisibility";

            /// <summary>
            /// DisplayInformationMessageWithButtons
            /// </summary>
            public const string DisplayInformationMessageWithButtons = "DisplayInformationMessageWithButtons";

            /// <summary>
            /// DisplayInformationMessage
            /// </summary>
            public const string DisplayInformationMessage = "DisplayInformationMessage";

            /// <summary>
            /// SetApplyActionState
            /// </summary>
            public const string SetApplyActionState = "SetApplyActionState";

            /// <summary>
            /// SetOkActionState
            /// </summary>
            public const string SetOkActionState = "SetOkActionState";

            /// <summary>
            /// SetCancelActionState
            /// </summary>
            public const string SetCancelActionState = "SetCancelActionState";

            /// <summary>
            /// GetInitialStateOfActions
            /// </summary>
            public const string GetInitialStateOfActions = "GetInitialStateOfActions";

            /// <summary>
            /// ExecuteGlobalAction
            /// </summary>
            public const string ExecuteGlobalAction = "ExecuteGlobalAction";
            
            /// <summary>
            /// OKActionService
            /// </summary>
            public const string OKActionService = "OKActionService";

            /// <summary>
            /// CancelActionService
            /// </summary>
            public const string CancelActionService = "CancelActionService";

            /// <summary>
            /// ApplyActionService
            /// </summary>
            public const string ApplyActionService = "ApplyActionService";

            /// <summary>
            /// HelpActionService
            /// </summary>
            public const string HelpActionService = "HelpActionService";

            /// <summary>
            /// IsMortorRunning
            /// </summary>
            public const string IsMortorRunning = "IsMortorRunning";

            /// <summary>
            /// GlobalActions
            /// </summary>
            public enum GlobalActions
            {
                /// <summary>
                /// None
                /// </summary>
                None,
                
                /// <summary>
                /// OK
                /// </summary>
                OK,
                
                /// <summary>
                /// Cancel
                /// </summary>
                Cancel,
                
                /// <summary>
                /// Apply
                /// </summary>
                Apply,
                
                /// <summary>
                /// Help
                /// </summary>
                Help
            }
        }
        
        /// <summary>
        /// Events
        /// </summary>
        public static class Event
        {
            /// <summary>
            /// SetControlValue
            /// </summary>
            public const string SetControlValue = "SetControlValue";

            ///<summary>
            /// SetAutotuneEnabled
            ///</summary>
            public const string SetAutotuneEnabled = "SetAutotuneEnabled";
            
            /// <summary>
            /// Highlightactiveparameter
            /// </summary>
            public const string HighlightActiveParameterSet = "HighlightActiveParameterSet";

            /// <summary>
            /// HighLightCmdAndRefParams
            /// </summary>
            public const string HighlightCmdAndRefParams = "HighlightCmdAndRefParams";

            /// <summary>
            /// SetOnline
            /// </summary>
            public const string SetOnline = "SetOnline";

            /// <summary>
            /// StartTrace
            /// </summary>
            public const string StartTrace = "StartTrace";

            /// <summary>
            /// DriveFamily
            /// </summary>
            public const string DriveFamily = "DriveFamily";
            
            /// <summary>
            /// GateOff
            /// </summary>
            public const string UpdateGatingOff = "UpdateGatingOff";
        }
        
        /// <summary>
        /// GetInfo
        /// </summary>
        public static class GetInfo
        {
            /// <summary>
            /// UserIsObserver
            /// </summary>
            public const string UserIsObserver = "UserIsObserver";

            /// <summary>
            /// GetSupportedSettingParameters
            /// </summary>
            public const string GetSupportedSettingParameters = "GetSupportedSettingParameters";

            /// <summary>
            /// Init Data
            /// </summary>
            public const string InitData = "InitData";

            /// <summary>
            /// PipeFillAccessible
            /// </summary>
            public const string PipeFillAccessible = "PipeFillAccessible";

            /// <summary>
            /// IsOnline
            /// </summary>
            public const string IsOnline = "IsOnline";
        }

        /// <summary>
        /// PerformAction
        /// </summary>
        public static class PerformAction
        {
            /// <summary>
            /// Initialize
            /// </summary>
            public const string Initialize = "Initialize";
            
            /// <summary>
            /// UnregisterLinker
            /// </summary>
            public const string UnregisterLinker = "UnregisterLinker";
            
            /// <summary>
            /// GetIncrementedEditModeValue
            /// </summary>
            public const string GetIncrementedEditModeValue = "GetIncrementedEditModeValue";
            
            /// <summary>
            /// GetDecrementedEditModeValue
            /// </summary>
            public const string GetDecrementedEditModeValue = "GetDecrementedEditModeValue";

            /// <summary>
            /// GetSafetyMessage
            /// </summary>
            public const string GetSafetyMessage = "GetSafetyMessage";

            /// <summary>
            /// GetEditModeValue
            /// </summary>
            public const string GetEditModeValue = "GetEditModeValue";

            /// <summary>
            /// ExecuteAutotune
            /// </summary>
            public const string ExecuteAutotune = "ExecuteAutotune";

            /// <summary>
            /// GetCurrentValue
            /// </summary>
            public const string GetCurrentValue = "GetCurrentValue";

            /// <summary>
            /// GetDisplayedValue
            /// </summary>
            public const string GetDisplayedValue = "GetDisplayedValue";
            
            /// <summary>
            /// GetEnumValueBycode
            /// </summary>
            public const string GetEnumValueBycode = "GetEnumValueBycode";
            
            /// <summary>
            /// Message Dialog
            /// </summary>
            public const string MessageDialog = "MessageDialogg";
            
            /// <summary>
            /// Display Information Message
            /// </summary>
            public const string DisplayInformationMessage = "DisplayInformationMessage";
            
            /// <summary>
            /// DisplayInformationMessage With Buttons
            /// </summary>
            public const string DisplayInformationMessageWithButtons = "DisplayInformationMessageWithButtons";

            /// <summary>
            /// Update value
            /// </summary>
            public const string UpdateValueToDrive = "UpdateValueToDrive";
            
            /// <summary>
            /// Default value
            /// </summary>
            public const string GetDefaultValue = "GetDefaultValue";
            
            /// <summary>
            /// Get Shortlabel
            /// </summary>
            public const string GetShortLabel = "GetShortLabel";
            
            /// <summary>
            /// Gets the maximum edit mode value.
            /// </summary>
            public const string GetMaximumEditModeValue = "GetMaximumEditModeValue";
            
            /// <summary>
            /// Gets the minimum edit mode value.
            /// </summary>
            public const string GetMinimumEditModeValue = "GetMinimumEditModeValue";
            
            /// <summary>
            /// Writes the edit mode value.
            /// </summary>
            public const string WriteEditModeValue = "WriteEditModeValue";

            /// <summary>
            /// Gets the assigned text.
            /// </summary>
            public const string GetAssignedParameterText = "GetAssignedParameterText";

            /// <summary>
            /// Gets the assigned address.
            /// </summary>
            public const string GetAssignedParameterAddress = "GetAssignedParameterAddress";

            /// <summary>
            /// Writes the parameters to device.
            /// </summary>
            public const string WriteParametersToDevice = "WriteParametersToDevice";

            /// <summary>
            /// Starts the monitoring service.
            /// </summary>
            public const string StartMonitoringService = "StartMonitoringService";

            /// <summary>
            /// Gets the code of enumeration.
            /// </summary>
            public const string GetCodeOfEnumeration = "GetCodeOfEnumeration";

            /// <summary>
            /// Gets the displayed value of code.
            /// </summary>
            public const string GetDisplayedValueOfCode = "GetDisplayedValueOfCode";

            /// <summary>
            /// Safety dialog.
            /// </summary>
            public const string SafetyDialog = "Safety_Dialog";

            /// <summary>
            /// Gets the backup val list.
            /// </summary>
            public const string GetBackupValList = "GetBackupValList";
            
            /// <summary>
            /// Selects the tree node.
            /// </summary>
            public const string SelectTreeNode = "SelectTreeNode";
            
            /// <summary>
            /// Adds the switching parameter.
            /// </summary>
            public const string AddSwitchingParameter = "AddSwitchingParameter";

            /// <summary>
            /// Removes switching parameter 
            /// </summary>
            public const string RemoveSwitchingParameter = "RemoveSwitchingParameter";

            /// <summary>
            /// Adding a switching parameter to user defined list
            /// </summary>
            public const string AddUserSwitchingParameter = "AddUserSwitchingParameter";

            /// <summary>
            /// Removing a switching parameter from user defined list
            /// </summary>
            public const string RemoveUserSwitchingParameter = "RemoveUserSwitchingParameter";

            /// <summary>
            /// DisplaySafetyDialogBox
            /// </summary>
            public const string DisplaySafetyDialogBox = "DisplaySafetyDialogBox";

            /// <summary>
            /// ShowDialog
            /// </summary>
            public const string ShowDialog = "ShowDialog";

            /// <summary>
            /// Activate Display Tab
            /// </summary>
            public const string ActivateDisplayTab = "ActivateDisplayTab";

            /// <summary>
            /// Activate Parameter Tab
            /// </summary>
            public const string ActivateParameterTab = "ActivateParameterTab";
            
            /// <summary>
            /// Activate Level Control Node
            /// </summary>
            public const string ActivateLevelControlNode = "ActivateLevelControlNode";
            
            /// <summary>
            /// Activate Pump Function Node
            /// </summary>
            public const string ActivatePumpFunctionNode = "ActivatePumpFunctionNode";
            
            /// <summary>
            /// Activate Pump Application Node
            /// </summary>
            public const string ActivatePumpApplicationNode = "ActivatePumpApplicationNode";

            /// <summary>
            /// Is Parameter Supported
            /// </summary>
            public const string IsParameterSupported = "IsParameterSupported";
        }
        
        /// <summary>
        /// SetInfo
        /// </summary>
        public static class SetInfo
        {
            /// <summary>
            /// MarkParameterValidatedStatusChanged
            /// </summary>
            public const string MarkParameterValidatedStatusChanged = "MarkParameterValidatedStatusChanged";

            /// <summary>
            /// RestorePreviouslyValidatedNumericValue
            /// </summary>
            public const string RestorePreviouslyValidatedNumericValue = "RestorePreviouslyValidatedNumericValue";

            /// <summary>
            /// IsApplyDiscard
            /// </summary>
            public const string IsApplyDiscard = "IsApplyDiscard";

            /// <summary>
            /// SET_GET_CB_STATUS
            /// </summary>
            public const string SET_GET_CB_STATUS = "SET_GET_CB_STATUS";
        }
    }
}
