// Stand-in for the host frame's GUI presenter framework: the UI message classes (KernelInterfaces.Techno,
// UIMessagesLibrary.UISpecificMessages), the panel base (GUILibraryInterfaces.BaseClassContainer), the HMI and
// business presenter bases with the frame's routing between them and the linker (GUILibraryInterfaces.UIPresenter),
// and ScopeGUI.DeviceParameter. Routing: HMIPresenter.SendRequestsSync -> FunctionalBusinessPresenter.TreatCurrentRequest;
// FunctionalBusinessPresenter.NotifyHMIEventOccured -> HMIPresenter.SetMessagesFromExternal; Linker.RegisterLink ->
// NotificationLinkedDataHasChanged whenever the linked model attribute (or property) changes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ArchitectureLayer.Architecture;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace KernelInterfaces.Techno
{
    /// <summary>A message between a panel's HMI presenter and its business presenter, tagged with the panel id.</summary>
    public abstract class UiMessage
    {
        protected UiMessage(string panelId) { PanelId = panelId; }
        public string PanelId { get; private set; }
    }

    public abstract class UiRequestMessage : UiMessage
    {
        protected UiRequestMessage(string panelId) : base(panelId) { }
    }

    public abstract class UiResponseMessage : UiMessage
    {
        protected UiResponseMessage(string panelId) : base(panelId) { }
    }

    public abstract class UiEventMessage : UiMessage
    {
        protected UiEventMessage(string panelId) : base(panelId) { }
    }
}

namespace UIMessagesLibrary.UISpecificMessages
{
    public class PerformActionRqst : UiRequestMessage
    {
        public PerformActionRqst(string panelId) : base(panelId) { }
        public string ActionId { get; set; }
        public object Arguments { get; set; }
    }

    public class PerformActionRspExt : UiResponseMessage
    {
        public PerformActionRspExt(string panelId) : base(panelId) { }
        public bool Success { get; set; }
        public object Result { get; set; }
    }

    public class SetInfoRqst : UiRequestMessage
    {
        public SetInfoRqst(string panelId) : base(panelId) { }
        public string InfoId { get; set; }
        public object Value { get; set; }
    }

    public class SetInfoRsp : UiResponseMessage
    {
        public SetInfoRsp(string panelId) : base(panelId) { }
        public string InfoId { get; set; }
        public bool Success { get; set; }
    }

    public class GetInfoRqst : UiRequestMessage
    {
        public GetInfoRqst(string panelId) : base(panelId) { }
        public string InfoId { get; set; }
    }

    public class GetInfoRsp : UiResponseMessage
    {
        public GetInfoRsp(string panelId) : base(panelId) { }
        public string InfoId { get; set; }
        public object Value { get; set; }
    }

    public class EventInfo : UiEventMessage
    {
        public EventInfo(string panelId) : base(panelId) { }
        public string InfoId { get; set; }
        public object Value { get; set; }
    }
}

namespace GUILibraryInterfaces.BaseClassContainer
{
    /// <summary>Base of the frame's panels: a plain WinForms user control.</summary>
    public class BasePanel : UserControl
    {
    }
}

namespace GUILibraryInterfaces.UIPresenter
{
    using GUILibraryInterfaces.BaseClassContainer;

    /// <summary>Presenter on the panel's side: sends requests to the business presenter and receives its events.</summary>
    public abstract class HMIPresenter
    {
        protected string panelId;

        protected HMIPresenter(string panelId, BasePanel panel)
        {
            this.panelId = panelId;
            Panel = panel;
        }

        public BasePanel Panel { get; private set; }

        /// <summary>The business presenter the frame routed this panel to.</summary>
        public FunctionalBusinessPresenter BusinessPresenter { get; internal set; }

        /// <summary>Hands each request to the business presenter and returns its answers, in order; null when not routed.</summary>
        protected UiResponseMessage[] SendRequestsSync(UiRequestMessage[] requests)
        {
            if (BusinessPresenter == null || requests == null)
            {
                return null;
            }
            return requests.Select(r => BusinessPresenter.TreatCurrentRequest(r)).ToArray();
        }

        protected abstract void NotifyAsyncRequestFinish(UiResponseMessage[] responseMessages);

        public abstract void SetMessagesFromExternal(UiEventMessage[] eventMessages);
    }

    /// <summary>Presenter on the model's side: answers the HMI's requests, notifies it of events, links model data.</summary>
    public abstract class FunctionalBusinessPresenter
    {
        protected IKernel kernel;
        protected string panelId;
        private Linker linker;

        /// <summary>Raised for each event the presenter sends to the HMI (the frame routes it to the HMI presenters).</summary>
        public event Action<UiEventMessage> HMIEventOccured;

        public IKernel Kernel
        {
            get { return kernel; }
            set { kernel = value; }
        }

        public Linker Linker
        {
            get { return linker ?? (linker = new Linker(this)); }
        }

        public virtual bool InitializePresenter(string id)
        {
            panelId = id;
            return true;
        }

        public virtual bool ReleasePresenter()
        {
            return true;
        }

        /// <summary>Drops every link.</summary>
        public virtual void Unload()
        {
            Linker.UnregisterAll();
        }

        public abstract UiResponseMessage TreatCurrentRequest(UiRequestMessage request);

        public virtual void NotificationLinkedDataHasChanged(object objectId, object newValue)
        {
        }

        protected void NotifyHMIEventOccured(UiEventMessage eventMessage)
        {
            HMIEventOccured?.Invoke(eventMessage);
        }
    }

    /// <summary>The frame's routing between a panel's two presenters.</summary>
    public static class PresentersRouting
    {
        /// <summary>Gives the business presenter the kernel and the panel id, and routes requests and events both ways.</summary>
        public static void Connect(IKernel kernel, HMIPresenter hmiPresenter, FunctionalBusinessPresenter businessPresenter, string panelId)
        {
            businessPresenter.Kernel = kernel;
            businessPresenter.InitializePresenter(panelId);
            hmiPresenter.BusinessPresenter = businessPresenter;
            businessPresenter.HMIEventOccured += message => hmiPresenter.SetMessagesFromExternal(new[] { message });
        }
    }

    /// <summary>
    /// Links an object id to a model datum given as "[…|]PMId|MDL#…|ATB#…[|PPT#…]": the segment before "MDL#" names the
    /// parameters manager (its id in the elements provider), the rest is the path in it. When the attribute changes, the
    /// owner's NotificationLinkedDataHasChanged gets the object id and the new value.
    /// </summary>
    public class Linker
    {
        private readonly FunctionalBusinessPresenter owner;
        private readonly List<Tuple<IAttribute, IAttributeValueChangedHandler>> links = new List<Tuple<IAttribute, IAttributeValueChangedHandler>>();

        public Linker(FunctionalBusinessPresenter owner)
        {
            this.owner = owner;
        }

        /// <summary>Returns false when the path does not name an attribute.</summary>
        public bool RegisterLink(object objectId, string globalDataPath)
        {
            IAttribute attribute = Resolve(globalDataPath);
            if (attribute == null)
            {
                return false;
            }
            IAttributeValueChangedHandler handler = (sender, changed) => owner.NotificationLinkedDataHasChanged(objectId, changed.AsObject());
            attribute.ValueChanged += handler;
            links.Add(Tuple.Create(attribute, handler));
            return true;
        }

        public void UnregisterAll()
        {
            foreach (var link in links)
            {
                link.Item1.ValueChanged -= link.Item2;
            }
            links.Clear();
        }

        private IAttribute Resolve(string globalDataPath)
        {
            if (string.IsNullOrEmpty(globalDataPath) || owner.Kernel == null)
            {
                return null;
            }
            string[] segments = globalDataPath.Split('|');
            int model = Array.FindIndex(segments, s => s.StartsWith("MDL#", StringComparison.Ordinal));
            if (model < 1)
            {
                return null;
            }
            ParametersManagerBrick brick = owner.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(segments[model - 1]);
            if (brick == null)
            {
                return null;
            }
            return brick.GetElement(string.Join("|", segments.Skip(model))) as IAttribute;
        }
    }
}

namespace ScopeGUI
{
    /// <summary>A parameter shown by the frame's scope (the business presenter keeps a list of them).</summary>
    public class DeviceParameter
    {
    }
}
