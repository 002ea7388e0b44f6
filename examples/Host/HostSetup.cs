using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security;
using ATV320ParametersManager;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using DD.FM.Architecture;
using DD.ProtMgr.Architecture;
using DD.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Files;

namespace Host
{
    /// <summary>
    /// Does the host frame's part: creates the kernel of domain "ATV320" and registers, under the ids the
    /// project's code looks up, the system device, the drive device, the function module, their parameter
    /// managers with their models, the protocol manager over the stand-in drive, the file encoder and the
    /// device services (created from their type names, as the frame does from the modules' configuration).
    /// </summary>
    public class HostSetup
    {
        public const string DomainId = "ATV320";
        public const string SystemDeviceId = "ATV320#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice";
        public const string SystemDevicePMId = "ATV320#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel";
        public const string SystemExtraDataPMId = "ATV320#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        public const string DriveDeviceId = "ATV320#DEV#Drive#DeviceModule.DD.Device";
        public const string DrivePMId = "ATV320#DEV#Drive#DeviceModule.CD.ParameterModel";
        public const string DriveExtraDataPMId = "ATV320#DEV#Drive#DeviceModule.CD.ExtraData.ParameterModel";
        public const string FunctionsManagerId = "ATV320#FunctionModule#FunctionModule.DD.UserFunctions";
        public const string FunctionModulePMId = "ATV320#FunctionModule#FunctionModule.CD.ParameterModel";
        public const string FileEncoderId = "ATV320#DEV#Drive#DeviceModule.DD.FileEncoder";

        /// <summary>Services of the drive device: service class, assembly.</summary>
        private static readonly string[] DriveDeviceServices =
        {
            "ATV320DriveV1DeviceServices.Common.ATV320GetFunctionsIdToHideOrShow, ATV320DriveV1DeviceServices",
            "DD.SysDev.Services.AutotuneManager, Stubs",
        };

        public Kernel Kernel { get; private set; }
        public SystemDeviceBrick SystemDevice { get; private set; }
        public DeviceBrick Drive { get; private set; }
        public FunctionsManagerBrick Functions { get; private set; }
        public ProtocolsManagerBrick Protocols { get; private set; }
        public StandInDrive DriveLink { get; private set; }
        public FileEncoder FileEncoder { get; private set; }
        public ATV320ParametersManagerBrick DriveParameters { get; private set; }

        /// <summary>Why the drive's models were refused (the checksum of the drive library), null when they loaded.</summary>
        public SecurityException DriveModelsRefusal { get; private set; }

        /// <summary>Builds the host; beforeDriveModels runs on the drive's parameter manager just before its models load.</summary>
        public static HostSetup Create(Action<ATV320ParametersManagerBrick> beforeDriveModels = null)
        {
            var host = new HostSetup();
            host.Build(beforeDriveModels);
            return host;
        }

        private void Build(Action<ATV320ParametersManagerBrick> beforeDriveModels)
        {
            Kernel = new Kernel(DomainId);
            DriveLink = new StandInDrive();
            Protocols = new ProtocolsManagerBrick(DriveLink);

            Functions = new FunctionsManagerBrick();
            Kernel.ElementsProvider.AddElement(FunctionsManagerId, Functions);
            AddParametersManager(FunctionModulePMId, new ParametersManagerBrick(), "data/DriveFunctions.xml");

            ParametersManagerBrick topology = AddParametersManager(SystemDevicePMId, new ParametersManagerBrick(), "data/Topology.xml");
            ParametersManagerBrick environment = AddParametersManager(SystemExtraDataPMId, new ParametersManagerBrick(), "data/Environment.xml", "data/ExtraDataPM.xml");
            SystemDevice = new SystemDeviceBrick
            {
                ParametersManager = topology.parameterManagerPort,
                ExtraDataParametersManager = environment.parameterManagerPort,
                ProtocolsManager = Protocols,
                FunctionManager = Functions
            };
            Kernel.ElementsProvider.AddElement(SystemDeviceId, SystemDevice);

            // The drive's parameter manager (006) is configured before the drive device exists; it loads its models
            // once the device is in place, since it looks the device up.
            DriveParameters = new ATV320ParametersManagerBrick();
            Kernel.ElementsProvider.AddElement(DrivePMId, DriveParameters);
            DriveParameters.LoadConfiguration(@"data\ATV320\ATV320ParametersManager\CD.PS3PM.Config.xml");
            ParametersManagerBrick driveExtraData = AddParametersManager(DriveExtraDataPMId, new ParametersManagerBrick(), "data/ExtraDataPM.xml");
            Drive = new DeviceBrick
            {
                ParametersManager = DriveParameters.parameterManagerPort,
                ExtraDataParametersManager = driveExtraData.parameterManagerPort,
                FunctionManager = Functions
            };
            Kernel.ElementsProvider.AddElement(DriveDeviceId, Drive);
            SystemDevice.AddSubDevice(Drive);
            beforeDriveModels?.Invoke(DriveParameters);
            try
            {
                DriveParameters.LoadModelsFromFiles(DriveParameters.ModelFiles, null);
            }
            catch (SecurityException refusal)
            {
                // The drive library failed its checksum: the frame reports it and goes on without the drive's models.
                DriveModelsRefusal = refusal;
                Console.WriteLine("[Drive parameters] refused: " + refusal.Message);
            }

            FileEncoder = new Params16bitsEncoders.Params16bitsEncoders();
            Kernel.ElementsProvider.AddElement(FileEncoderId, FileEncoder);

            foreach (string service in DriveDeviceServices) AddDeviceService(Drive, service);
            ProtectionAndSystemSetup.Register(this);

            if (DriveModelsRefusal == null) SystemDevice.ApplyTopology(false);
        }

        private ParametersManagerBrick AddParametersManager(string id, ParametersManagerBrick manager, params string[] modelFiles)
        {
            Kernel.ElementsProvider.AddElement(id, manager);
            if (modelFiles.Length > 0) manager.LoadModelsFromFiles(modelFiles, null);
            return manager;
        }

        /// <summary>Creates a service from its type name with its owner device and registers it on the device.</summary>
        internal static void AddDeviceService(DeviceBrick owner, string typeName)
        {
            Type type = Type.GetType(typeName, true);
            var service = (SynchronousService)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { owner }, null);
            owner.AddSynchronousDeviceService(service);
        }

        /// <summary>The devices in the tree: the system device, then its sub-devices.</summary>
        public IEnumerable<IDeviceBrick> Devices()
        {
            yield return SystemDevice;
            foreach (IDeviceBrick device in SystemDevice.SubDevices.Values) yield return device;
        }

        /// <summary>Runs a service as the frame does: on the device that owns it; null when no device owns it.</summary>
        public object[] ExecuteService(string serviceId, params object[] arguments)
        {
            foreach (IDeviceBrick device in Devices())
                if (device.SynchronousServiceExists(serviceId))
                    return device.ExecuteSynchronousDeviceService(serviceId, arguments);
            return null;
        }

        /// <summary>The element at a model path, looked up in every parameter manager.</summary>
        public object GetElement(string path)
        {
            foreach (ParametersManagerBrick manager in Kernel.ElementsProvider.GetElements<ParametersManagerBrick>())
            {
                object element = manager.GetElement(path);
                if (element != null) return element;
            }
            return null;
        }
    }
}
