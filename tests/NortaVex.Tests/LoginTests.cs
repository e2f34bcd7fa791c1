/*
 * Logs in through FLogin the way a user would and checks which user the main form shows, whether
 * the admin panel is enabled, and how password changes and admin authorisation read and write the
 * user entries in the test folder's Config.ini. Login and LoginRefused both create and show a
 * fresh FLogin on the current thread. Each test runs inside its own AppDir, so the settings it
 * changes are gone before the next test starts. Refusals are read from the message box that
 * Ui.OnModal catches while the login or edit dialog waits.
 */
using System.Linq;
using System.Windows.Forms;
using Sunny.UI;
using Xunit;

namespace NortaVex.Tests
{
    public class LoginTests
    {
        private static Form2 Login(string _user, string _password)
        {
            FLogin login = new FLogin();
            login.Show();
            login.UserName = _user;
            login.Password = _password;
            login.btnLogin.PerformClick();
            // SingleOrDefault gives null when the login opened no main form and throws if more
            // than one is open, so any earlier main form must be disposed first.
            return Application.OpenForms.OfType<Form2>().SingleOrDefault();
        }

        private static string LoginRefused(string _user, string _password)
        {
            FLogin login = new FLogin();
            login.Show();
            login.UserName = _user;
            login.Password = _password;
            string message = null;
            // The click blocks until the warning box closes, so the message is caught and the box
            // confirmed from the timer that OnModal starts beforehand.
            Ui.OnModal<UIMessageForm>(login.btnLogin.PerformClick, m => { message = m.Message; m.btnOK.PerformClick(); });
            Assert.Empty(Application.OpenForms.OfType<Form2>());
            return message;
        }

        [Theory]
        [InlineData("admin", "admin123", "登录用户:管理员", true)]
        [InlineData("guest", "guest123", "登录用户:操作员", false)]
        public void LoginOpensTheMainFormForTheUser(string _user, string _password, string _label, bool _admin)
        {
            using (new AppDir())
            {
                Form2 main = Login(_user, _password);
                Assert.Equal(_label, main.lblLoginUser.Text);
                Assert.Equal(_admin, main.panelAdmin.Enabled);
                // After a successful login the login form stays open but hidden.
                Assert.False(Application.OpenForms.OfType<FLogin>().Single().Visible);
            }
        }

        [Theory]
        [InlineData("admin", "guest123")]
        [InlineData("guest", "")]
        [InlineData("root", "admin123")]
        public void AWrongPasswordShowsTheWarning(string _user, string _password)
        {
            using (new AppDir())
            {
                Assert.Equal("用户名或者密码错误。", LoginRefused(_user, _password));
            }
        }

        [Fact]
        public void AChangedPasswordLogsInAndTheOldOneFails()
        {
            using (AppDir dir = new AppDir())
            {
                // A Config.ini written before passwords were hashed keeps working.
                dir.Config.WriteString("Comm", "admin", DesEncrypt.DesEncrypt.Encrypt("admin123"));
                Form2 main = Login("admin", "admin123");
                // The dialog's caption shows that the admin button opened the edit dialog for the
                // admin password.
                Ui.OnModal<FEdit>(() => Ui.Call(main, "btnAdminPassword_Click"), edit =>
                {
                    Assert.Equal("修改管理员密码", edit.Text);
                    edit.pass_old.Text = "admin123";
                    edit.pass_new.Text = "n3w-pass";
                    edit.btnOK.PerformClick();
                });
                string stored = dir.Config.ReadString("Comm", "admin", "");
                Assert.True(DesEncrypt.DesEncrypt.Check("n3w-pass", stored));
                // The new value passes Check but differs from a plain Encrypt of the same
                // password, so a password changed here is not stored in the older format written
                // above.
                Assert.NotEqual(DesEncrypt.DesEncrypt.Encrypt("n3w-pass"), stored);
                // Disposing the main form drops it from Application.OpenForms; otherwise Login's
                // SingleOrDefault and LoginRefused's Assert.Empty would see it.
                main.Dispose();

                Assert.Equal("用户名或者密码错误。", LoginRefused("admin", "admin123"));
                Assert.NotNull(Login("admin", "n3w-pass"));
            }
        }

        [Theory]
        [InlineData("", "x", "请输入旧密码。")]
        [InlineData("guest123", "", "请输入新密码。")]
        [InlineData("wrong", "x", "旧密码输入错误,请重新输入。")]
        public void APasswordChangeIsRefusedWithItsMessage(string _old, string _new, string _message)
        {
            using (AppDir dir = new AppDir())
            {
                string before = dir.Config.ReadString("Comm", "guest", "");
                Form2 main = Login("admin", "admin123");
                string message = null;
                // The operator button changes the guest entry, and guest123 is its current
                // password, so only the first two cases have a correct old password.
                Ui.OnModal<FEdit>(() => Ui.Call(main, "btnOperatorPassword_Click"), edit =>
                {
                    edit.pass_old.Text = _old;
                    edit.pass_new.Text = _new;
                    Ui.OnModal<UIMessageForm>(edit.btnOK.PerformClick, m => { message = m.Message; m.btnOK.PerformClick(); });
                    // A refused change keeps the dialog open, so Cancel is still needed to close
                    // it and let the outer click return.
                    Assert.True(edit.Visible);
                    edit.btnCancel.PerformClick();
                });
                Assert.Equal(_message, message);
                Assert.Equal(before, dir.Config.ReadString("Comm", "guest", ""));
            }
        }

        [Fact]
        public void AuthorisationWithTheAdminPasswordEnablesTheAdminPanel()
        {
            using (new AppDir())
            {
                Form2 main = Login("guest", "guest123");
                string message = null;
                Ui.OnModal<FEdit>(() => Ui.Call(main, "btnAdminAuthorize_Click"), edit =>
                {
                    Assert.Equal("管理员授权", edit.Text);
                    // The guest's own password does not authorise. Only the admin password enables
                    // the panel.
                    edit.pass_old.Text = "guest123";
                    Ui.OnModal<UIMessageForm>(edit.btnOK.PerformClick, m => { message = m.Message; m.btnOK.PerformClick(); });
                    edit.btnCancel.PerformClick();
                });
                Assert.Equal("密码输入错误,请重新输入。", message);
                Assert.False(main.panelAdmin.Enabled);

                Ui.OnModal<FEdit>(() => Ui.Call(main, "btnAdminAuthorize_Click"), edit =>
                {
                    edit.pass_old.Text = "admin123";
                    edit.btnOK.PerformClick();
                });
                Assert.True(main.panelAdmin.Enabled);
            }
        }
    }
}
