using System;
using System.Reflection;
using ArchitectureLayer.Services;
using DD.SysDev.Architecture;
using GUILibraryInterfaces.DialogBox;

namespace Host
{
    /// <summary>
    /// Joins parts 007 and 011 to the start as the frame does: their services on their owner devices
    /// (created from their type names) and their dialog boxes in the functions manager under their
    /// panel ids.
    /// </summary>
    public static class ProtectionAndSystemSetup
    {
        /// <summary>Services of the drive device: service class, assembly.</summary>
        private static readonly string[] DriveDeviceServices =
        {
            "ATV320Protection.ATV320ProtectionRelock, ATV320Protection",
            "ATV320Protection.ATV320ProtectionTransferRights, ATV320Protection",
        };

        /// <summary>Services of the system device: service class, assembly.</summary>
        private static readonly string[] SystemDeviceServices =
        {
            "ATV320SystemServices.Common.CheckCompatibilityData, ATV320SystemServices",
            "ATV320SystemServices.Common.GetCompatibilityData, ATV320SystemServices",
        };

        /// <summary>Dialog boxes: panel id, class, assembly.</summary>
        public static readonly string[][] DialogBoxes =
        {
            new[] { "TransferRightWhenPasswordDefinedDialogBox", "ATV320Protection.TransferRightWhenPasswordDefinedDialogBox, ATV320Protection" },
            new[] { "TransferRightWhenPasswordNotDefinedDialogBox", "ATV320Protection.TransferRightWhenPasswordNotDefinedDialogBox, ATV320Protection" },
            new[] { "DriveInFaultAskToContinueDialogBox", "ATV320SystemServices.Common.DriveInFaultDialogBox.DriveInFaultAskToContinueDialogBox, ATV320SystemServices" },
            new[] { "ForwardCompatLoaderFile", "ATV320SystemServices.src.Loader.ForwardCompatLoaderFile, ATV320SystemServices" },
            new[] { "SetTopoBookOrCompact", "ATV320SystemServices.src.Loader.SetTopoBookOrCompact, ATV320SystemServices" },
        };

        /// <summary>The services of 007 and 011 on their devices and the dialog boxes in the functions manager.</summary>
        public static void Register(HostSetup host)
        {
            foreach (string service in DriveDeviceServices) HostSetup.AddDeviceService(host.Drive, service);
            foreach (string service in SystemDeviceServices) HostSetup.AddDeviceService(host.SystemDevice, service);
            foreach (string[] dialogBox in DialogBoxes)
            {
                string panelId = dialogBox[0];
                Type type = Type.GetType(dialogBox[1], true);
                host.Functions.RegisterDialogBox(panelId, (border, userData) =>
                    PSDialogBoxGeneric.Show((PSDialogBoxGeneric)Activator.CreateInstance(type), panelId, userData, border));
            }
        }

        /// <summary>
        /// The data the frame gives a dialog box when the start shows it by id: the system device
        /// to SetTopoBookOrCompact, the file version to ForwardCompatLoaderFile, the rights (upload,
        /// download) to the transfer-right boxes.
        /// </summary>
        public static object[] DialogData(HostSetup host, string panelId, string[] args)
        {
            switch (panelId)
            {
                case "SetTopoBookOrCompact":
                    return new object[] { host.SystemDevice };
                case "ForwardCompatLoaderFile":
                    return new object[] { args.Length > 0 ? args[0] : "" };
                case "TransferRightWhenPasswordDefinedDialogBox":
                case "TransferRightWhenPasswordNotDefinedDialogBox":
                    return new object[] { new ATV320Protection.TransferRights(
                        args.Length > 0 ? short.Parse(args[0]) : (short)0, args.Length > 1 ? short.Parse(args[1]) : (short)0) };
            }
            return args;
        }

    }
}
