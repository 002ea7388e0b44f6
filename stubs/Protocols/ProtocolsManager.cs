// Stand-in for the host frame's protocol manager (DD.ProtMgr.Architecture, ProtocolsManager.*,
// ArchitectureLayer.CommunicationInterfaces): the device bricks talk to the drive through it. Here the drive
// is a stand-in: a table of 16-bit registers by address; writes change it, reads return it.
using System;
using System.Collections.Generic;

namespace DD.ProtMgr.Architecture
{
    public interface IProtocolsManagerPort
    {
        bool LockProtocol();
        void ReleaseProtocolLock();
        string GetActiveProtocol();
        object[] Connect();
        object[] Disconnect(byte address);
        object[] ExecuteCommunicationService(string serviceId, object[] arguments);
    }

    /// <summary>The drive at the end of the link: 16-bit registers by address.</summary>
    public class StandInDrive
    {
        public Dictionary<uint, ushort> Registers { get; } = new Dictionary<uint, ushort>();

        /// <summary>False when the drive does not answer (unplugged).</summary>
        public bool Reachable { get; set; } = true;

        /// <summary>Local address the drive gives to a connecting client.</summary>
        public byte LocalAddress { get; set; } = 0xF8;

        public ushort Read(uint address)
        {
            ushort value;
            Registers.TryGetValue(address, out value);
            return value;
        }

        public void Write(uint address, ushort value)
        {
            Registers[address] = value;
        }
    }

    /// <summary>
    /// Protocol manager over a stand-in drive. Results follow the frame's form { status, data }:
    /// connect/disconnect give a byte status (0 = ok) then the local address or the error text; communication
    /// services give a bool then the data. Other communication services may be added by id.
    /// </summary>
    public class ProtocolsManagerBrick : IProtocolsManagerPort
    {
        private readonly Dictionary<string, Func<object[], object[]>> services = new Dictionary<string, Func<object[], object[]>>();
        private bool locked;
        private byte connectedAddress;

        public ProtocolsManagerBrick(StandInDrive drive)
        {
            Drive = drive;
            services["IocWriteObject"] = WriteObject;
            services["IocReadObject"] = ReadObject;
        }

        public StandInDrive Drive { get; }

        /// <summary>Id of the active protocol ("IOC", "MODBUS", ...).</summary>
        public string ActiveProtocol { get; set; } = "IOC";

        public bool IsConnected
        {
            get { return connectedAddress != 0; }
        }

        public void AddCommunicationService(string serviceId, Func<object[], object[]> service)
        {
            services[serviceId] = service;
        }

        public bool LockProtocol()
        {
            if (locked) return false;
            locked = true;
            return true;
        }

        public void ReleaseProtocolLock()
        {
            locked = false;
        }

        public string GetActiveProtocol()
        {
            return ActiveProtocol;
        }

        public object[] Connect()
        {
            if (!Drive.Reachable)
                return new object[] { (byte)1, "device not responding" };
            connectedAddress = Drive.LocalAddress;
            return new object[] { (byte)0, connectedAddress };
        }

        public object[] Disconnect(byte address)
        {
            if (connectedAddress == 0)
                return new object[] { (byte)1, "not connected" };
            connectedAddress = 0;
            return new object[] { (byte)0 };
        }

        public object[] ExecuteCommunicationService(string serviceId, object[] arguments)
        {
            Func<object[], object[]> service;
            if (!services.TryGetValue(serviceId, out service))
                return new object[] { false, "unknown communication service " + serviceId };
            if (!Drive.Reachable)
                return new object[] { false, "device not responding" };
            return service(arguments);
        }

        /// <summary>{ address, count, bytes (high byte first, 2 a register), destination, port, action } -> { true, null }.</summary>
        private object[] WriteObject(object[] arguments)
        {
            uint address = Convert.ToUInt32(arguments[0]);
            int count = Convert.ToInt32(arguments[1]);
            byte[] data = (byte[])arguments[2];
            if (data == null || data.Length < count * 2)
                return new object[] { false, "bad data length" };
            for (int i = 0; i < count; i++)
                Drive.Write(address + (uint)i, (ushort)((data[2 * i] << 8) | data[2 * i + 1]));
            return new object[] { true, null };
        }

        /// <summary>{ address, count, destination, port, action } -> { true, bytes (high byte first) }.</summary>
        private object[] ReadObject(object[] arguments)
        {
            uint address = Convert.ToUInt32(arguments[0]);
            int count = Convert.ToInt32(arguments[1]);
            byte[] data = new byte[count * 2];
            for (int i = 0; i < count; i++)
            {
                ushort value = Drive.Read(address + (uint)i);
                data[2 * i] = (byte)(value >> 8);
                data[2 * i + 1] = (byte)value;
            }
            return new object[] { true, data };
        }
    }
}

namespace ProtocolsManager { internal static class HostNamespaceMarker { } }
namespace ProtocolsManager.CommunicationServices { internal static class HostNamespaceMarker { } }
namespace ArchitectureLayer.CommunicationInterfaces { internal static class HostNamespaceMarker { } }
namespace KernelInterfaces.ExchangeProtocols.Parameter { internal static class HostNamespaceMarker { } }
