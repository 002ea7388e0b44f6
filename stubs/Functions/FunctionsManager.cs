// Stand-in for the host frame's functions manager (DD.FM, DD.FM.Architecture): the user functions of the
// function module (enabled/disabled, states such as labels or visibility), message boxes and the complex
// dialog boxes the frame shows by panel id. A console host has no user at a message box: the message is
// printed, kept in LastMessage, and answered with MessageAnswer.
using System;
using System.Collections.Generic;
using ArchitectureLayer.Architecture;

namespace DD.FM
{
    public enum MsgIco
    {
        Error,
        warning,
        MSG_ICO_INFORMATION,
        Confirmation
    }

    public enum MsgStyle
    {
        OK,
        okOnly = OK,
        Application,
        MSG_S_SCREEN
    }

    public enum MsgBt
    {
        MSG_BT_NONE,
        OK,
        Ok = OK,
        MsgBtYes,
        MsgBtNo
    }

    /// <summary>What a message box shows: title, icon, style/buttons and default button.</summary>
    public class MsgConf
    {
        public string title;
        public MsgIco iconType;
        public MsgStyle buttonsList;
        public MsgBt defaultButton;

        public MsgConf() { }

        public MsgConf(MsgIco iconType, MsgStyle buttonsList, MsgBt defaultButton, string title)
        {
            this.iconType = iconType;
            this.buttonsList = buttonsList;
            this.defaultButton = defaultButton;
            this.title = title;
        }
    }
}

namespace DD.FM.Architecture
{
    using DD.FM;

    public class FunctionsManagerBrick : ArchitectureElement
    {
        private readonly Dictionary<string, bool> enabledFunctions = new Dictionary<string, bool>();
        private readonly Dictionary<string, string> functionStates = new Dictionary<string, string>();
        private readonly Dictionary<string, Func<bool, object[], object[]>> dialogBoxes = new Dictionary<string, Func<bool, object[], object[]>>();

        /// <summary>The answer given to message boxes.</summary>
        public MsgBt MessageAnswer { get; set; } = MsgBt.OK;

        /// <summary>The last message box shown (configuration and lines).</summary>
        public Tuple<MsgConf, List<string>> LastMessage { get; private set; }

        public void EnableFunctions(params string[] functionIds)
        {
            foreach (string id in functionIds) enabledFunctions[id] = true;
        }

        public void DisableFunctions(params string[] functionIds)
        {
            foreach (string id in functionIds) enabledFunctions[id] = false;
        }

        /// <summary>True unless the function was disabled.</summary>
        public bool IsFunctionEnabled(string functionId)
        {
            bool enabled;
            return !enabledFunctions.TryGetValue(functionId, out enabled) || enabled;
        }

        public void ChangeFunctionState(string functionModelId, string functionId, string stateId, string value)
        {
            functionStates[functionModelId + "|" + functionId + "|" + stateId] = value;
        }

        public string GetFunctionState(string functionModelId, string functionId, string stateId)
        {
            string value;
            return functionStates.TryGetValue(functionModelId + "|" + functionId + "|" + stateId, out value) ? value : null;
        }

        public MsgBt DisplayMessageDialogBox(MsgConf message, List<string> lines)
        {
            LastMessage = Tuple.Create(message, lines);
            Console.WriteLine("[Message " + message.iconType + "] " + message.title + ": " + string.Join(" / ", lines ?? new List<string>()));
            return MessageAnswer;
        }

        /// <summary>Registers the dialog box shown under a panel id: (border, user data) -> result array.</summary>
        public void RegisterDialogBox(string panelId, Func<bool, object[], object[]> show)
        {
            dialogBoxes[panelId] = show;
        }

        public object[] DisplayComplexDialogBox(string panelId, params object[] userData)
        {
            return ShowDialogBox(panelId, true, userData);
        }

        public object[] DisplayComplexDialogBoxNoBorder(string panelId, params object[] userData)
        {
            return ShowDialogBox(panelId, false, userData);
        }

        public object[] DisplayModalDialogBox(string panelId, bool border, params object[] userData)
        {
            return ShowDialogBox(panelId, border, userData);
        }

        /// <summary>An unregistered panel id is printed with its data and gives an empty result.</summary>
        private object[] ShowDialogBox(string panelId, bool border, object[] userData)
        {
            Func<bool, object[], object[]> show;
            if (dialogBoxes.TryGetValue(panelId, out show))
                return show(border, userData);
            Console.WriteLine("[Dialog " + panelId + "] " + string.Join(", ", Array.ConvertAll(userData ?? new object[0], o => Convert.ToString(o))));
            return new object[0];
        }
    }
}

namespace DD.FM.Architecture.SafetyParams { internal static class HostNamespaceMarker { } }
namespace DD.FM.Services { internal static class HostNamespaceMarker { } }
namespace DD.FM.Services.Base { internal static class HostNamespaceMarker { } }
