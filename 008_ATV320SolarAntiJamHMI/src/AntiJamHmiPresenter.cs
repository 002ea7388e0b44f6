using System;
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;
using ATV320SolarAntiJamHMI.AntiJam;
using System.Collections.ObjectModel;
using PritaRia;

namespace ATV320SolarAntiJamHMI
{
    public class AntiJamHmiPresenter : HMIPresenter
    {
        /// <summary>
        /// Typed reference to the panel handed to the base constructor, kept so panel-specific
        /// update methods can be called without a cast.
        /// </summary>
        private AntiJamHMIPanel _antiJamHmiPanel;

        /// <summary>
        /// Initializes a new instance of the <see cref="AntiJamHmiPresenter"/> class.
        /// </summary>
        /// <param name="panelId">The panel Id.</param>
        /// <param name="antiJamHMIPanel">The hmi panel.</param>
        public AntiJamHmiPresenter(string panelId, AntiJamHMIPanel antiJamHMIPanel) : base(panelId, antiJamHMIPanel)
        {
            _antiJamHmiPanel = antiJamHMIPanel;
        }

        /// <summary>
        /// Notifies the async request finish.
        /// </summary>
        /// <param name="responseMessages">The response messages.</param>
        protected override void NotifyAsyncRequestFinish(UiResponseMessage[] responseMessages)
        {
        }

        /// <summary>
        /// Sets the messages from external into HMI panel
        /// </summary>
        /// <param name="eventMessages">UiEventMessage containing event of whole project.So filter the messages 
        /// related to this panel only and call the panel messages.</param>
        public override void SetMessagesFromExternal(UiEventMessage[] eventMessages)
        {
            // Messages for the whole project arrive here; only EventInfo items are passed on, and
            // the switch below ignores unknown ids, so other panels' events are dropped silently.
            for (int i = 0; i < eventMessages.Length; i++)
            {
                if (eventMessages[i] is EventInfo)
                {
                    EventInfo info = eventMessages[i] as EventInfo;
                    SetEventInfoIdValue(info.InfoId, info.Value);
                }
            }
        }

        private void SetEventInfoIdValue(string infoId, object newValue)
        {
            // Both control ids carry the same payload type; an id not listed here, or a payload of another
            // type, is ignored without an error.
            switch (infoId)
            {
                case "SetControlValue":
                    SketchViewSetControlInfo sketchControlInfo = newValue as SketchViewSetControlInfo;
                    if (sketchControlInfo != null)
                        _antiJamHmiPanel.SetControlValue(sketchControlInfo);
                    break;
                case "UpdateGatingOff":
                    SketchViewSetControlInfo gatingOffInfo = newValue as SketchViewSetControlInfo;
                    if (gatingOffInfo != null)
                    {
                        _antiJamHmiPanel.UpdateGatingOffStatus(gatingOffInfo);
                    }
                    break;
                case "SetAutotuneEnabled":
                    if (newValue is bool)
                        _antiJamHmiPanel.SetAutotuneEnabled((bool)newValue);
                    break;

            }
        }

        /// <summary>
        /// To perform action requested from dll
        /// </summary>
        /// <param name="actionId">Action name to be performed</param>
        /// <param name="arguments">Arguments for that particular action</param>
        /// <returns>returns object</returns>
        public object SendPerformActionRequest(string actionId, object arguments)
        {
            // The request is tagged with this presenter's panelId so the host can route the reply
            // back to this panel.
            PerformActionRqst request = new PerformActionRqst(panelId)
            {
                ActionId = actionId,
                Arguments = arguments
            };
            UiResponseMessage[] resMessages = base.SendRequestsSync(new UiRequestMessage[] { request });
            // Only a reply of exactly one element is used; any other count, a null array or a
            // reply of another type makes this method return null, so null cannot tell a failed
            // call from a null Result.
            if (resMessages != null && resMessages.Length == 1)
            {
                if (resMessages[0] is PerformActionRspExt)
                {
                    PerformActionRspExt info = resMessages[0] as PerformActionRspExt;
                    return info.Result;
                }
            }
            return null;
        }

        /// <summary>
        /// To set value from HMI to GUI
        /// </summary>
        /// <param name="infoId">Info name to be written</param>
        /// <param name="arguments">Arguments for that particular info</param>
        /// <returns>returns object</returns>
        public object SendSetInfoRequest(string infoId, object arguments)
        {
            SetInfoRqst request = new SetInfoRqst(panelId)
            {
                InfoId = infoId,
                Value = arguments
            };
            UiResponseMessage[] resMessages = base.SendRequestsSync(new UiRequestMessage[] { request });
            // Unlike SendPerformActionRequest, a reply with more than one element is accepted and
            // only the first is examined.
            if (resMessages != null && resMessages.Length > 0)
            {
                if (resMessages[0] is SetInfoRsp)
                {
                    SetInfoRsp info = resMessages[0] as SetInfoRsp;
                    // The bool Success comes back boxed as object; null means no usable reply
                    // arrived, which callers must handle separately from false.
                    return info.Success;
                }
            }
            return null;
        }

        /// <summary>
        /// To get GUI data values from GUI into HMI 
        /// </summary>
        /// <param name="infoId">Info name</param>
        /// <returns>returns object value</returns>
        public object SendGetInfoRequest(string infoId)
        {
            GetInfoRqst request = new GetInfoRqst(panelId)
            {
                InfoId = infoId
            };
            // Blocks the calling thread until the host answers, so calling this on the UI thread
            // holds the panel until the reply arrives.
            UiResponseMessage[] resMessages = base.SendRequestsSync(new UiRequestMessage[] { request });
            if (resMessages != null && resMessages.Length > 0)
            {
                if (resMessages[0] is GetInfoRsp)
                {
                    GetInfoRsp info = resMessages[0] as GetInfoRsp;
                    // A null return means either the host sent a null Value or no GetInfoRsp came
                    // back; the two cases cannot be told apart here.
                    return info.Value;
                }
            }
            return null;
        }
    }
    /// <summary>
    /// Marked Serializable so the payload can travel inside event messages; the nullable bools let
    /// a sender leave visibility, mandatory and tooltip state unset rather than forcing false.
    /// </summary>
    [Serializable]
    public class SketchViewSetControlInfo
    {
        public string Id { get; set; }
        public string ParameterCode { get; set; }
        public string LongLabel { get; set; }
        public bool IsDirectMode { get; set; }
        public bool ModifiedFs { get; set; }
        public bool ModifiedCv { get; set; }
        public bool SafetyValidated { get; set; }
        public bool SafetyValidating { get; set; }
        public Collection<string> EnumItems { get; set; }
        public bool ValueControlEnabled { get; set; }
        public object Value { get; set; }
        public object MinValue { get; set; }
        public object MaxValue { get; set; }
        public ValueControlType ValueControlType { get; set; }
        public object IPAddressInfo { get; set; }
        public bool? ValueControlVisible { get; set; }
        public bool? ValueControlMandatory { get; set; }
        public object MandatoryValueTooltip { get; set; }
        public object ToolTipInfoMessage { get; set; }
        public bool? ShowinfoToolTip { get; set; }
    }
}
