/*
 * A password dialog whose CheckData reads the Comm section of Config.ini and branches on the
 * form's Text caption. In the two change modes it checks the old password against the stored admin
 * or guest value and, on a match, overwrites that value with the Hash of the new password. In the
 * authorization mode it only checks the typed password against the admin value.
 */
using System;
using IniFile;
using DesEncrypt;

namespace NortaVex
{
    public partial class FEdit : Sunny.UI.UIEditForm
    {
        public FEdit()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Returns true only when the old-password box matches the stored value for the current
        /// mode. Empty input, a wrong password or any exception shows a warning and returns false.
        /// </summary>
        protected override bool CheckData()
        {
            try
            {
                if (string.IsNullOrEmpty(this.pass_old.Text))
                {
                    Sunny.UI.UIMessageBox.ShowWarning("请输入旧密码。");
                    return false;
                }
                // A new password is required only in the two change modes, because authorization
                // checks the old-password box alone.
                if (string.IsNullOrEmpty(this.pass_new.Text) && (this.Text == "修改管理员密码" || this.Text == "修改操作员密码"))
                {
                    Sunny.UI.UIMessageBox.ShowWarning("请输入新密码。");
                    return false;
                }
                // The path comes from the process working directory, so the file that is read
                // depends on where the program was started.
                IniFile.IniFile config = new IniFile.IniFile(System.Environment.CurrentDirectory + @"\Config.ini");
                if (this.Text == "修改管理员密码")
                {
                    // A missing key reads as an empty string, which is then passed to Check as the
                    // stored value.
                    string pass = config.ReadString("Comm", "admin", "");
                    if( DesEncrypt.DesEncrypt.Check(this.pass_old.Text, pass))
                    {
                        config.WriteString("Comm", "admin",DesEncrypt.DesEncrypt.Hash(this.pass_new.Text));
                        return true;
                    }
                    else
                    {
                        Sunny.UI.UIMessageBox.ShowWarning("旧密码输入错误,请重新输入。");
                        return false;
                    }
                }
                   
                else if(this.Text == "修改操作员密码")
                {
                    string pass = config.ReadString("Comm", "guest","");
                    if (DesEncrypt.DesEncrypt.Check(this.pass_old.Text, pass))
                    {
                        config.WriteString("Comm", "guest" ,DesEncrypt.DesEncrypt.Hash(this.pass_new.Text));

                        return true;
                    }
                    else
                    {
                        Sunny.UI.UIMessageBox.ShowWarning("旧密码输入错误,请重新输入。");
                        return false;
                    }
                }
                else if(this.Text == "管理员授权")
                {
                    string pass = config.ReadString("Comm", "admin", "");
                    if (DesEncrypt.DesEncrypt.Check(this.pass_old.Text, pass))
                    {
                        return true;
                    }
                    else
                    {
                        Sunny.UI.UIMessageBox.ShowWarning("密码输入错误,请重新输入。");
                        return false;
                    }
                }
                // Any other caption, including the designer default "密码修改", is rejected here
                // without a message.
                return false;
            }
            catch
            {
                Sunny.UI.UIMessageBox.ShowWarning("请重新输入密码;");
                return false;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {

        }
    }
}
