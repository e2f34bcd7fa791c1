// Stand-in for the SunnyUI library (Sunny.UI): a small WinForms replacement with only the members this project calls.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Sunny.UI
{
    /// <summary>Plain base form.</summary>
    public class UIForm : Form
    {
    }

    /// <summary>
    /// Login window: a title across the top and, on the right half, a white panel with the
    /// subtitle, user and password boxes, an error tip and the login and cancel buttons.
    /// </summary>
    public class UILoginForm : UIForm
    {
        public enum UILoginImage
        {
            Login1,
            Login2,
            Login3,
            Login4,
            Login5,
            Login6
        }

        public Label lblTitle;
        public Label lblSubText;
        public Label lblErrorTip;
        public TextBox txtUser;
        public TextBox txtPassword;
        public Button btnLogin;
        public Button btnCancel;
        protected Panel pnlInput;

        public event EventHandler ButtonLoginClick;

        public UILoginForm()
        {
            SuspendLayout();
            ClientSize = new Size(750, 450);
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            BackgroundImageLayout = ImageLayout.Stretch;

            lblTitle = new Label
            {
                Name = "lblTitle",
                Location = new Point(20, 20),
                Size = new Size(710, 60),
                Font = new Font(Font.FontFamily, 24F, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleCenter,
                BackColor = Color.Transparent,
                Text = "Login"
            };

            pnlInput = new Panel
            {
                Name = "pnlInput",
                Location = new Point(400, 110),
                Size = new Size(320, 300),
                BackColor = Color.White,
                BorderStyle = BorderStyle.FixedSingle
            };
            lblSubText = new Label
            {
                Name = "lblSubText",
                Location = new Point(15, 10),
                Size = new Size(290, 40),
                TextAlign = ContentAlignment.MiddleCenter
            };
            var lblUser = new Label { Text = "用户名:", Location = new Point(15, 63), Size = new Size(70, 24), TextAlign = ContentAlignment.MiddleRight };
            txtUser = new TextBox { Name = "txtUser", Location = new Point(90, 63), Size = new Size(210, 24), TabIndex = 0 };
            var lblPassword = new Label { Text = "密码:", Location = new Point(15, 103), Size = new Size(70, 24), TextAlign = ContentAlignment.MiddleRight };
            txtPassword = new TextBox { Name = "txtPassword", Location = new Point(90, 103), Size = new Size(210, 24), PasswordChar = '*', TabIndex = 1 };
            txtPassword.KeyDown += TxtPassword_KeyDown;
            lblErrorTip = new Label
            {
                Name = "lblErrorTip",
                Location = new Point(15, 140),
                Size = new Size(290, 40),
                ForeColor = Color.Red,
                TextAlign = ContentAlignment.MiddleCenter,
                Visible = false
            };
            btnLogin = new Button { Name = "btnLogin", Text = "登录", Location = new Point(90, 200), Size = new Size(100, 35), TabIndex = 2 };
            btnLogin.Click += (s, e) => OnButtonLoginClick(EventArgs.Empty);
            btnCancel = new Button { Name = "btnCancel", Text = "取消", Location = new Point(200, 200), Size = new Size(100, 35), TabIndex = 3 };
            btnCancel.Click += (s, e) => Close();
            pnlInput.Controls.AddRange(new Control[] { lblSubText, lblUser, txtUser, lblPassword, txtPassword, lblErrorTip, btnLogin, btnCancel });

            Controls.Add(pnlInput);
            Controls.Add(lblTitle);
            ResumeLayout(false);
        }

        public string UserName
        {
            get { return txtUser.Text; }
            set { txtUser.Text = value; }
        }

        public string Password
        {
            get { return txtPassword.Text; }
            set { txtPassword.Text = value; }
        }

        public string Title
        {
            get { return lblTitle.Text; }
            set { lblTitle.Text = value; }
        }

        public string SubText
        {
            get { return lblSubText.Text; }
            set { lblSubText.Text = value; }
        }

        /// <summary>Picture choice of the real library; stored only.</summary>
        public UILoginImage LoginImage { get; set; }

        /// <summary>Shows the text in the red tip label of the input panel.</summary>
        public void ShowErrorTip(string text)
        {
            lblErrorTip.Text = text;
            lblErrorTip.Visible = true;
        }

        protected virtual void OnButtonLoginClick(EventArgs e)
        {
            ButtonLoginClick?.Invoke(this, e);
        }

        private void TxtPassword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                e.Handled = true;
                e.SuppressKeyPress = true;
                btnLogin.PerformClick();
            }
        }
    }

    /// <summary>
    /// Edit dialog with OK and Cancel in a bottom panel. OK sets DialogResult.OK only when
    /// CheckData() returns true; Cancel sets DialogResult.Cancel.
    /// </summary>
    public class UIEditForm : UIForm
    {
        public Panel pnlBtm;
        public UIButton btnOK;
        public UIButton btnCancel;

        public UIEditForm()
        {
            SuspendLayout();
            ClientSize = new Size(400, 260);
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;

            pnlBtm = new Panel { Name = "pnlBtm", Dock = DockStyle.Bottom, Height = 55 };
            btnOK = new UIButton { Name = "btnOK", Text = "确定", Location = new Point(155, 12), Size = new Size(100, 35), TabIndex = 0 };
            btnOK.Click += BtnOK_Click;
            btnCancel = new UIButton { Name = "btnCancel", Text = "取消", Location = new Point(270, 12), Size = new Size(100, 35), TabIndex = 1 };
            btnCancel.Click += BtnCancel_Click;
            pnlBtm.Controls.Add(btnOK);
            pnlBtm.Controls.Add(btnCancel);
            Controls.Add(pnlBtm);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ResumeLayout(false);
        }

        public bool IsOK => DialogResult == DialogResult.OK;

        /// <summary>Validates the input before OK closes the dialog; true by default.</summary>
        protected virtual bool CheckData()
        {
            return true;
        }

        private void BtnOK_Click(object sender, EventArgs e)
        {
            if (CheckData())
            {
                DialogResult = DialogResult.OK;
            }
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
    }
}
