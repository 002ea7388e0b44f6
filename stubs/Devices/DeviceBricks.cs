// Stand-in for the host frame's system-device framework (DD.SysDev.Architecture, DD.SysDev.*): device bricks
// with their ports (parameter managers, protocol manager, functions manager), the device tree (parent and
// sub-devices), synchronous device services by id, and the system device that applies the topology.
using System;
using System.Collections.Generic;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using DD.FM.Architecture;
using DD.ProtMgr.Architecture;
using global::ParametersManager.Architecture;

namespace DD.SysDev.Architecture
{
    public delegate void TopologyApplied();

    public interface IDeviceBrick : IArchitectureElement
    {
        IParametersManagerPort ParametersManager { get; }
        IParametersManagerPort ExtraDataParametersManager { get; }
        IDeviceBrick ParentDevice { get; }
        IProtocolsManagerPort ProtocolsManager { get; }
        bool SynchronousServiceExists(string serviceId);
        object[] ExecuteSynchronousDeviceService(string serviceId, params object[] arguments);
    }

    /// <summary>What a device offers about the system it belongs to.</summary>
    public interface ISystemDevice : IDeviceBrick
    {
        bool IsTopologyInitialized { get; }
        bool IsLoadingTranslations { get; }
        event TopologyApplied TopologyApplied;
    }

    public class DeviceBrick : ArchitectureElement, IDeviceBrick, ISystemDevice, IServiceOwner
    {
        private readonly Dictionary<string, SynchronousService> services = new Dictionary<string, SynchronousService>();
        private IProtocolsManagerPort protocolsManager;
        private TopologyApplied topologyApplied;

        public IParametersManagerPort ParametersManager { get; set; }

        public IParametersManagerPort ExtraDataParametersManager { get; set; }

        public IParametersManagerPort extraDataParametersManager
        {
            get { return ExtraDataParametersManager; }
        }

        public FunctionsManagerBrick FunctionManager { get; set; }

        public FunctionsManagerBrick functionManager
        {
            get { return FunctionManager; }
        }

        public IDeviceBrick ParentDevice { get; private set; }

        public Dictionary<string, IDeviceBrick> SubDevices { get; } = new Dictionary<string, IDeviceBrick>();

        /// <summary>The device's own protocol manager, else its parent's.</summary>
        public IProtocolsManagerPort ProtocolsManager
        {
            get { return protocolsManager ?? ParentDevice?.ProtocolsManager; }
            set { protocolsManager = value; }
        }

        public void AddSubDevice(DeviceBrick subDevice)
        {
            subDevice.ParentDevice = this;
            SubDevices[subDevice.Id] = subDevice;
        }

        public void AddSynchronousDeviceService(SynchronousService service)
        {
            services[service.Id] = service;
        }

        public bool SynchronousServiceExists(string serviceId)
        {
            return services.ContainsKey(serviceId);
        }

        /// <summary>Runs the service registered on this device; an unknown id throws.</summary>
        public object[] ExecuteSynchronousDeviceService(string serviceId, params object[] arguments)
        {
            SynchronousService service;
            if (!services.TryGetValue(serviceId, out service))
                throw new InvalidOperationException("No service '" + serviceId + "' on device " + Id);
            return service.Execute(arguments);
        }

        /// <summary>A device in a system follows its system device's topology.</summary>
        public virtual bool IsTopologyInitialized
        {
            get { return (ParentDevice as ISystemDevice)?.IsTopologyInitialized ?? false; }
        }

        public bool IsLoadingTranslations { get; set; }

        public event TopologyApplied TopologyApplied
        {
            add { topologyApplied += value; }
            remove { topologyApplied -= value; }
        }

        protected void OnTopologyApplied()
        {
            topologyApplied?.Invoke();
        }
    }

    /// <summary>The system device: root of the device tree; applying the topology (re)initialises it and tells the subscribers.</summary>
    public class SystemDeviceBrick : DeviceBrick
    {
        private bool topologyInitialized;

        public bool ModeChangingBetweenStandardAndExpert { get; set; }

        public override bool IsTopologyInitialized
        {
            get { return topologyInitialized; }
        }

        /// <summary>Applies the topology to the device tree; subscribers run while it is not yet initialised.</summary>
        public void ApplyTopology(bool askConfirmation)
        {
            topologyInitialized = false;
            OnTopologyApplied();
            ModeChangingBetweenStandardAndExpert = false;
            topologyInitialized = true;
        }
    }
}

namespace DD.SysDev.System
{
    public enum CompatibilityTestResult
    {
        Ok
    }
}

namespace DD.SysDev { internal static class HostNamespaceMarker { } }
namespace DD.SysDev.Architecture.Interfaces { internal static class HostNamespaceMarker { } }
namespace DD.SysDev.Device { internal static class HostNamespaceMarker { } }
namespace DD.SysDev.Kernel { internal static class HostNamespaceMarker { } }
namespace DD.SysDev.Kernel.Enums { internal static class HostNamespaceMarker { } }
namespace DD.SysDev.Kernel.Interfaces { internal static class HostNamespaceMarker { } }
namespace DD.SysDev.ParametersManager.ArchitectureLayer { internal static class HostNamespaceMarker { } }
namespace DD.SysDev.Services { internal static class HostNamespaceMarker { } }
namespace DD.SysDev.Services.Base { internal static class HostNamespaceMarker { } }
namespace DD.SysDev.Services.Calculated { internal static class HostNamespaceMarker { } }
