/*
 * A login form that reads the stored admin and guest password values from Config.ini and checks
 * the typed user name and password against them. On a match it opens Form2, labelled with the
 * role, with panelAdmin enabled only for admin. On load, the title is replaced by the SoftwareName
 * setting.
 */
using System;
using System.Windows.Forms;
using IniFile;
using Sunny.UI;
using DesEncrypt;

namespace NortaVex
{
    public partial class FLogin : UILoginForm
    {
        public FLogin()
        {
            InitializeComponent();
        }

        private void FLogin_ButtonLoginClick(object sender, EventArgs e)
        {
            // Any exception, such as an unreadable config, is swallowed, so the user gets no
            // feedback and the form stays open.
            try
            {
                IniFile.IniFile config = new IniFile.IniFile(System.Environment.CurrentDirectory + @"\Config.ini");
                string adminPassword = config.ReadString("Comm", "admin", "");
                string guestPassword = config.ReadString("Comm", "guest", "");

                // Only the exact names "admin" and "guest" can succeed, and each is checked only
                // against its own stored value.
                if (this.UserName == "admin" && DesEncrypt.DesEncrypt.Check(this.Password, adminPassword))
                {
                    Form2 main_form = new Form2();
                    main_form.Show();
                    main_form.lblLoginUser.Text = "登录用户:管理员";
                    main_form.panelAdmin.Enabled = true;
                    // The login form is hidden rather than closed once Form2 is shown.
                    this.Hide();
                }
                else if (this.UserName == "guest" && DesEncrypt.DesEncrypt.Check(this.Password, guestPassword))
                {
                    Form2 main_form = new Form2();
                    main_form.Show();
                    main_form.lblLoginUser.Text = "登录用户:操作员";
                    main_form.panelAdmin.Enabled = false;
                    this.Hide();
                }
                else
                {
                    // A failure is reported twice, once as a modal warning and once as the form's
                    // inline error tip.
                    Sunny.UI.UIMessageBox.ShowWarning("用户名或者密码错误。");
                    ShowErrorTip("用户名或者密码错误。");
                }
            }
            catch
            {

            }

        }

        private void FLogin_Load(object sender, EventArgs e)
        {
            IniFile.IniFile config = new IniFile.IniFile(System.Environment.CurrentDirectory + @"\Config.ini");
            // If SoftwareName is missing, the title becomes empty and replaces the designer's
            // title text.
            this.lblTitle.Text = config.ReadString("Comm", "SoftwareName", "");
        }
    }
}
