// Stand-in for namespaces of the host frame's assemblies that the parts import but from which they use
// nothing (the frame's HMI, FDT, PS3, storage and dependency libraries): each holds only a marker type, since an
// empty namespace is not emitted into the assembly and the imports would not resolve.
namespace ArchitectureLayer.Dependency.Interface { internal static class HostNamespaceMarker { } }
namespace ArchitectureLayer.Functions { internal static class HostNamespaceMarker { } }
namespace DD.HMI { internal static class HostNamespaceMarker { } }
namespace DD.HMI.Services { internal static class HostNamespaceMarker { } }
namespace DD.PS3 { internal static class HostNamespaceMarker { } }
namespace DD.SM.FileSystem { internal static class HostNamespaceMarker { } }
namespace DD.SM.Services { internal static class HostNamespaceMarker { } }
namespace FDTHMI.Parameters.Enumerations { internal static class HostNamespaceMarker { } }
namespace FDTHMI.SysDev.Interfaces { internal static class HostNamespaceMarker { } }
namespace FunctionsManager.Functions { internal static class HostNamespaceMarker { } }
namespace FunctionsManager.Functions.Interfaces { internal static class HostNamespaceMarker { } }
namespace FunctionsManager.Property { internal static class HostNamespaceMarker { } }
namespace HMI.Bricks.SysDevExtraData { internal static class HostNamespaceMarker { } }
namespace HMI.SysDev.ParametersManager { internal static class HostNamespaceMarker { } }
namespace KernelInterfaces { internal static class HostNamespaceMarker { } }
namespace KernelInterfaces.Architecture { internal static class HostNamespaceMarker { } }
namespace OMEParametersManager { internal static class HostNamespaceMarker { } }
namespace ParameterQualifier.SysDev.Interfaces { internal static class HostNamespaceMarker { } }
namespace UIFDTHelper { internal static class HostNamespaceMarker { } }
namespace Zallanex.Configurations.Common.Resource { internal static class HostNamespaceMarker { } }
namespace schemacomponents { internal static class HostNamespaceMarker { } }
namespace SystemDevice { internal static class HostNamespaceMarker { } }
