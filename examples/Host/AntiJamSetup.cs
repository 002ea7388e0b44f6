using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using ATV320SolarAntiJamHMI.AntiJam;
using DD.FM;
using GUIDeviceLibrary.SafetyPopup;
using GUILibraryInterfaces.UIPresenter;
using RalviTra;

namespace Host
{
    /// <summary>
    /// The frame's part for the anti-jam screen (008/009/010): the panel with its configuration, its HMI presenter,
    /// the business presenter on the drive's model and the routing between them; the safety warning dialog box
    /// the business presenter asks the functions manager for; and the direct parameter write ("WriteParamsNonCons")
    /// on the protocol manager, whose argument and result types live in 010.
    /// </summary>
    public static class AntiJamSetup
    {
        public const string PanelId = AntiJamHMIPanel.PanelId;
        public const string SafetyWarningDialogId = "SafetyWarningDialogId";

        /// <summary>The parameters the screen shows, with their kind of control.</summary>
        public static readonly string Configuration =
            "<AntiJamHMIPanel>" +
            "<Parameter code=\"ACC\" control=\"Numeric\"/>" +
            "<Parameter code=\"DEC\" control=\"Numeric\"/>" +
            "<Parameter code=\"CHA1\" control=\"Combo\"/>" +
            "<Parameter code=\"SFTY\" control=\"Numeric\"/>" +
            "</AntiJamHMIPanel>";

        private static void Register(HostSetup host)
        {
            host.Functions.RegisterDialogBox(SafetyWarningDialogId, (border, data) =>
            {
                using (var popup = new SafetyPopupWindow((SafetyParams)data[0]))
                {
                    if (!border) popup.FormBorderStyle = FormBorderStyle.None;
                    return new object[] { (int)(popup.ShowDialog() == DialogResult.OK ? MsgBt.MsgBtYes : MsgBt.MsgBtNo) };
                }
            });
            host.Protocols.AddCommunicationService("WriteParamsNonCons", arguments =>
            {
                var parameters = (Dictionary<ushort, DriveTransportTypes.WriteParamArgs>)arguments[0];
                foreach (var parameter in parameters)
                    host.DriveLink.Write(parameter.Key, (ushort)parameter.Value.value);
                return new object[] { true, parameters.Select(p => RalviTra.DriveTransportTypes.eReadWriteParam.Param_OK).ToArray() };
            });
        }

        /// <summary>The screen, routed to its business presenter and initialised on the drive's model.</summary>
        public static AntiJamHMIPanel Create(HostSetup host)
        {
            Register(host);
            var panel = new AntiJamHMIPanel { Dock = DockStyle.Fill };
            var configuration = new XmlDocument();
            configuration.LoadXml(Configuration);
            panel.SetConfiguration(configuration.DocumentElement);
            PresentersRouting.Connect(host.Kernel, panel.Presenter, new ATV320SolarAntiJamBusinessPresenter(), PanelId);
            panel.Initialize();
            return panel;
        }

        /// <summary>The window the start's `show AntiJam` runs.</summary>
        public static Form CreateWindow(HostSetup host)
        {
            var form = new Form { Text = PanelId, Width = 480, Height = 360 };
            form.Controls.Add(Create(host));
            return form;
        }
    }
}
