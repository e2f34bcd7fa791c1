// Stand-in for the SunnyUI library (Sunny.UI): a small WinForms replacement with only the members this project calls.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Sunny.UI
{
    /// <summary>
    /// Small modal message window: a message label named "lblMessage", an OK button and, when
    /// asked for, a Cancel button. OK gives DialogResult.OK; Cancel or closing gives Cancel.
    /// </summary>
    public class UIMessageForm : Form
    {
        public Label lblMessage;
        public Button btnOK;
        public Button btnCancel;

        public UIMessageForm(string message, string title, bool showCancelButton)
        {
            SuspendLayout();
            Text = title;
            ClientSize = new Size(360, 160);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;

            lblMessage = new Label
            {
                Name = "lblMessage",
                Text = message,
                Location = new Point(15, 15),
                Size = new Size(330, 80),
                TextAlign = ContentAlignment.MiddleCenter
            };
            btnOK = new Button { Name = "btnOK", Text = "确定", Size = new Size(90, 32), DialogResult = DialogResult.OK, TabIndex = 0 };
            btnCancel = new Button { Name = "btnCancel", Text = "取消", Size = new Size(90, 32), DialogResult = DialogResult.Cancel, TabIndex = 1, Visible = showCancelButton };
            if (showCancelButton)
            {
                btnOK.Location = new Point(80, 110);
                btnCancel.Location = new Point(190, 110);
            }
            else
            {
                btnOK.Location = new Point(135, 110);
            }
            Controls.Add(lblMessage);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            AcceptButton = btnOK;
            CancelButton = showCancelButton ? btnCancel : btnOK;
            ResumeLayout(false);
        }

        public string Message => lblMessage.Text;
    }

    public static class UIMessageBox
    {
        /// <summary>Shows a modal warning with an OK button and waits until it is closed.</summary>
        public static void ShowWarning(string text)
        {
            using (var form = new UIMessageForm(text, UILocalize.WarningTitle, false))
            {
                form.ShowDialog();
            }
        }
    }

    public static class UIMessageDialog
    {
        /// <summary>
        /// Shows a modal question and returns true only when OK is clicked. Style and mask are
        /// ignored by this stand-in.
        /// </summary>
        public static bool ShowMessageDialog(string message, string title, bool showCancelButton, UIStyle style, bool showMask, bool topMost)
        {
            using (var form = new UIMessageForm(message, title, showCancelButton))
            {
                form.TopMost = topMost;
                return form.ShowDialog() == DialogResult.OK;
            }
        }
    }

    /// <summary>One non-modal, topmost "please wait" window at a time.</summary>
    public static class UIWaitFormService
    {
        private static Form waitForm;

        public static void ShowWaitForm(string desc)
        {
            if (waitForm == null || waitForm.IsDisposed)
            {
                waitForm = new Form
                {
                    Name = "UIWaitForm",
                    ClientSize = new Size(300, 80),
                    FormBorderStyle = FormBorderStyle.FixedToolWindow,
                    StartPosition = FormStartPosition.CenterScreen,
                    ControlBox = false,
                    ShowInTaskbar = false,
                    TopMost = true
                };
                waitForm.Controls.Add(new Label { Name = "lblDescription", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            }
            waitForm.Text = desc;
            waitForm.Controls[0].Text = desc;
            waitForm.Show();
            // Paint now: callers usually keep the UI thread busy until HideWaitForm.
            waitForm.Refresh();
        }

        public static void HideWaitForm()
        {
            Form form = waitForm;
            waitForm = null;
            if (form == null || form.IsDisposed)
            {
                return;
            }
            if (form.InvokeRequired)
            {
                form.Invoke(new Action(form.Close));
            }
            else
            {
                form.Close();
            }
        }
    }
}
