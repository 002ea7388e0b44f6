// Stand-in for the host's device GUI library (GUIDeviceLibrary.SafetyPopup): the safety popup a grid
// shows before a safety parameter is edited, and the SafetyParams bundle a presenter hands to the
// frame's safety warning dialog box. Plain WinForms.
using System;
using System.Drawing;
using System.Windows.Forms;
using DD.FM.Architecture.SafetyParams;

namespace GUIDeviceLibrary.SafetyPopup
{
    public enum ePopupButtonType { OK_CANCEL_ENABLED, OK_ENABLED }

    /// <summary>The texts of one safety message, as the safety warning dialog box shows them.</summary>
    public class SafetyParams
    {
        public enum eSafetyType { DANGER, WARNING, CAUTION, NOTICE }
        public enum ePopupButtonType { OK_CANCEL_ENABLED, OK_ENABLED }

        public SafetyParams(eSafetyType safetyType, string title, ePopupButtonType buttonType, string statementOfHazard,
            string statementOfAvoidance, string statementOfConsequence, string additionalText)
        {
            SafetyType = safetyType;
            Title = title;
            ButtonType = buttonType;
            StatementOfHazard = statementOfHazard;
            StatementOfAvoidance = statementOfAvoidance;
            StatementOfConsequence = statementOfConsequence;
        }

        public eSafetyType SafetyType { get; }
        public string Title { get; }
        public ePopupButtonType ButtonType { get; }
        public string StatementOfHazard { get; }
        public string StatementOfAvoidance { get; }
        public string StatementOfConsequence { get; }
    }

    /// <summary>Modal popup over one safety parameter: its category title and statements, OK (and Cancel).</summary>
    public class SafetyPopupWindow : Form
    {
        public Button OkButton { get; } = new Button { Text = "OK", DialogResult = DialogResult.OK };
        public Button CancelButtonControl { get; } = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };

        public SafetyPopupWindow(SafetyMessages.SafetyParameter parameter, ePopupButtonType buttonType)
            : this(parameter.Category != null ? parameter.Category.Type + ": " + parameter.Category.Title : parameter.Id,
                  parameter.StatementOfHazard, parameter.Category != null ? parameter.Category.StatementOfConsequence : "",
                  parameter.StatementOfAvoidance, buttonType)
        {
        }

        /// <summary>The popup over a SafetyParams bundle (the frame's safety warning dialog box).</summary>
        public SafetyPopupWindow(SafetyParams safetyParams)
            : this(safetyParams.SafetyType + ": " + safetyParams.Title, safetyParams.StatementOfHazard, safetyParams.StatementOfConsequence,
                  safetyParams.StatementOfAvoidance, safetyParams.ButtonType == SafetyParams.ePopupButtonType.OK_ENABLED
                      ? ePopupButtonType.OK_ENABLED : ePopupButtonType.OK_CANCEL_ENABLED)
        {
        }

        private SafetyPopupWindow(string title, string hazard, string consequence, string avoidance, ePopupButtonType buttonType)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 200);
            var text = new Label
            {
                Dock = DockStyle.Fill,
                Padding = new Padding(8),
                Text = hazard + Environment.NewLine + Environment.NewLine
                    + (string.IsNullOrEmpty(consequence) ? "" : consequence + Environment.NewLine + Environment.NewLine)
                    + avoidance,
            };
            var bar = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            if (buttonType == ePopupButtonType.OK_CANCEL_ENABLED)
                bar.Controls.Add(CancelButtonControl);
            bar.Controls.Add(OkButton);
            Controls.Add(text);
            Controls.Add(bar);
            AcceptButton = OkButton;
            CancelButton = buttonType == ePopupButtonType.OK_CANCEL_ENABLED ? CancelButtonControl : OkButton;
        }
    }
}
