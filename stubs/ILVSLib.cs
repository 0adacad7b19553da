// Stand-in for the outside library ILVSLib (tokens, numbers, messages, notifications, the dialog frame):
// only the members that exn's files call, written from their callers.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;

namespace ILVSLib
{
    public static class ilLIB
    {
        public static class AppFlags
        {
            public static bool Development;
        }

        /// <summary>
        /// Value of the token name in a "Key=Value;Key=Value" text, the key matched without regard to case; "" when absent
        /// </summary>
        public static string ReadToken(string name, string text, string sep = ";")
        {
            List<string> tokens = SplitTokens(text, sep);
            int i = FindToken(tokens, name);
            return i < 0 ? "" : tokens[i].Substring(tokens[i].IndexOf('=') + 1);
        }

        /// <summary>
        /// The text with the token name set to value: replaced where it stands, else appended
        /// </summary>
        public static string WriteToken(string name, string text, string value, string sep = ";")
        {
            List<string> tokens = SplitTokens(text, sep);
            int i = FindToken(tokens, name);
            if (i < 0)
                tokens.Add(name + "=" + value);
            else
                tokens[i] = name + "=" + value;
            return string.Join(sep, tokens);
        }

        private static List<string> SplitTokens(string text, string sep)
        {
            return (text ?? "").Split(new[] { sep }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        private static int FindToken(List<string> tokens, string name)
        {
            return tokens.FindIndex(t => t.IndexOf('=') > 0 &&
                string.Equals(t.Substring(0, t.IndexOf('=')).Trim(), name, StringComparison.OrdinalIgnoreCase));
        }

        public static int s2i(string text, int defaultValue)
        {
            return int.TryParse(text, out int res) ? res : defaultValue;
        }

        /// <summary>
        /// A number written in the current culture, written again in the invariant one
        /// </summary>
        public static string Num2Calc(string text)
        {
            return double.Parse(text, CultureInfo.CurrentCulture).ToString(CultureInfo.InvariantCulture);
        }

        public static void MsgBox(string text)
        {
            MessageBox.Show(text);
        }

        public static void MessageException(string text)
        {
            throw new Exception(text);
        }

        public static void InitializeApplication(bool interactive, string lang)
        {
            if (lang != "")
                Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(lang);
        }
    }

    public interface INotificationMessage
    {
    }

    public enum HostAppNotificationCode
    {
        InitializeAppUI,
        UIDone
    }

    public class HostAppNotificationMessage : INotificationMessage
    {
        public HostAppNotificationCode Code { get; set; }
    }

    public static class ilUIUtils
    {
        public static void AssignDataSource(GridControl grid, DataTable table)
        {
            grid.DataSource = table;
        }
    }

    /// <summary>
    /// Dialog frame: OK and Cancel in a panel at the bottom
    /// </summary>
    public class ilFormDialog : Form
    {
        protected PanelControl pcDialog = new PanelControl { Dock = DockStyle.Bottom };
        protected SimpleButton btnOk = new SimpleButton { Text = "OK", DialogResult = DialogResult.OK };
        protected SimpleButton btnCancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel };
        protected ToolTipController ttcCommon = new ToolTipController();

        public ilFormDialog(Guid layoutId)
        {
            pcDialog.Controls.Add(btnOk);
            pcDialog.Controls.Add(btnCancel);
            Controls.Add(pcDialog);
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        protected void AdjustStandardButtonsPositions(bool showOk, bool showCancel)
        {
            btnOk.Visible = showOk;
            btnCancel.Visible = showCancel;
            btnCancel.Location = new Point(pcDialog.Width - btnCancel.Width - 8, 8);
            btnOk.Location = new Point(btnCancel.Left - btnOk.Width - 8, 8);
            btnOk.Anchor = btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        }
    }
}

namespace ILVSLib.Datastores
{
    public enum SQLServerAuthenticationMode
    {
        NT,
        UserPass,
        WindowsAuthentication = NT,
        UsernameAndPassword = UserPass
    }
}
