/*
 * Checks that ControlEditStream saves the values of a form's named controls to a versioned file
 * and puts them back, and that it refuses bad arguments and foreign files. It also checks that the
 * FileHelper dialogs return what a user would accept. A Windows Forms timer clicks each modal
 * dialog's accept button so the tests run unattended.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using telvenia.io;
using Xunit;

namespace telvenia.Tests
{
    public class IoFormTests
    {
        [Fact]
        public void FormInputIsSavedAndRestored()
        {
            using (var t = new IoTemp())
            using (var form = new Form())
            {
                var tb = new TextBox { Name = "tb", Text = "abc" };
                var cb = new CheckBox { Name = "cb", Checked = true };
                var panel = new Panel { Name = "panel" };
                var combo = new ComboBox { Name = "combo", Text = "中文" };
                var rb = new RadioButton { Name = "rb", Checked = true };
                var unnamed = new TextBox { Text = "lost" };
                // Controls inside the panel are saved too. The unnamed text box has no name to
                // store its value under, so its cleared text stays cleared after loading.
                panel.Controls.AddRange(new Control[] { combo, rb, unnamed });
                form.Controls.AddRange(new Control[] { tb, cb, panel });

                var s = new ControlEditStream();
                Assert.True(s.SaveFormContent(t["form/state.dat"], form));
                // The saved file carries the FileHelper versioned header, with version 1 under
                // this id.
                Assert.Equal(1, FileHelper.ReadFileVersion(t["form/state.dat"], 437395505));
                // Every value is cleared so the load below has to put each one back.
                tb.Text = ""; cb.Checked = false; combo.Text = ""; rb.Checked = false; unnamed.Text = "";
                Assert.True(new ControlEditStream().LoadFormContent(t["form/state.dat"], form));
                Assert.Equal("abc", tb.Text);
                Assert.True(cb.Checked);
                Assert.Equal("中文", combo.Text);
                Assert.True(rb.Checked);
                Assert.Equal("", unnamed.Text);
            }
        }

        [Fact]
        public void BadCallsAndForeignFilesFail()
        {
            using (var t = new IoTemp())
            using (var form = new Form())
            {
                var s = new ControlEditStream();
                Assert.False(s.SaveFormContent("", form));
                Assert.False(s.SaveFormContent(t["n.dat"], null));
                // 600 zero bytes: long enough for the header, but without the expected id.
                File.WriteAllBytes(t["other.dat"], new byte[600]);
                Assert.False(s.LoadFormContent(t["other.dat"], form));
                Assert.False(s.LoadFormContent(t["missing.dat"], form));
            }
        }

        /// <summary>Clicks the accept button of the next dialog shown on this thread.</summary>
        static Timer AcceptNextDialog()
        {
            // A Windows Forms timer ticks on this thread's message loop, which the modal dialog
            // keeps running while the Show call blocks.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (o, e) =>
            {
                // Iterates over a copy of OpenForms because clicking the accept button closes the
                // dialog and changes the collection during the loop. The timer stops first, so
                // only one dialog is accepted.
                foreach (Form f in new ArrayList(Application.OpenForms))
                    if (f.Modal && f.AcceptButton != null)
                    {
                        timer.Stop();
                        f.AcceptButton.PerformClick();
                    }
            };
            timer.Start();
            return timer;
        }

        [Fact]
        public void DialogsReturnTheChosenFileOrFolder()
        {
            using (var t = new IoTemp())
            {
                File.WriteAllText(t["a.txt"], "a");
                // The using block disposes the timer whether or not a dialog appeared.
                using (AcceptNextDialog())
                    Assert.Equal(t["a.txt"], FileHelper.ShowOpenFileDialog("Text|*.txt", t.Dir, "a.txt"));
                using (AcceptNextDialog())
                    Assert.Equal(new[] { t["a.txt"] }, FileHelper.ShowOpenFileDialog(null, t.Dir, "a.txt", true));
                using (AcceptNextDialog())
                    Assert.Equal(t["new.txt"], FileHelper.ShowSaveFileDialog(null, t.Dir, "new.txt"));
                using (AcceptNextDialog())
                    Assert.Equal(t.Dir, FileHelper.ShowFolderDialog("pick", false, t.Dir));
            }
        }
    }
}
