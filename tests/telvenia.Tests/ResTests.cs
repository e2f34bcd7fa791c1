/*
 * Tests the language kits, which translate control and menu captions from INI files, and the
 * resource store. The constructor makes a fresh folder for each test instance, and xUnit calls
 * Dispose afterwards, which deletes the folder with everything in it. Ini writes each file as
 * UTF-16, so the kits must read Unicode INI files.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using telvenia.res;
using telvenia.resource;
using Xunit;

namespace telvenia.Tests
{
    public class ResTests : IDisposable
    {
        /// <summary>
        /// A GUID in the folder name keeps repeated or parallel runs from sharing files.
        /// </summary>
        readonly string m_dir = Path.Combine(Path.GetTempPath(), "tv_res_" + Guid.NewGuid().ToString("N"));

        public ResTests() { Directory.CreateDirectory(m_dir); }

        public void Dispose() { Directory.Delete(m_dir, true); }

        /// <summary>
        /// Returns the full path so it can be passed straight to LanguageKits or Load.
        /// </summary>
        string Ini(string _name, string _text)
        {
            string file = Path.Combine(m_dir, _name);
            File.WriteAllText(file, _text, Encoding.Unicode);
            return file;
        }

        // ---- LanguageKits ----

        [Fact]
        public void ButtonCaptionIsTranslated()
        {
            var kits = new LanguageKits(Ini("de.ini", "[lang]\r\nSave = Speichern\r\nGreet = Hallo {0}\r\n"));
            var form = new Form();
            var button = new Button { Text = "Save(S)" };
            form.Controls.Add(button);
            kits.ApplyTo(form);
            // Only the caption before the "(S)" suffix is translated, and the suffix is kept.
            Assert.Equal("Speichern(S)", button.Text);
            Assert.Equal("Speichern", kits.GetLangaugeText("Save"));
            // Keys match regardless of case, so "greet" finds Greet, and GetValue fills {0} with
            // its argument. An unknown key gives "" rather than null.
            Assert.Equal("Hallo Bob", kits.GetValue("greet", "Bob"));
            Assert.Equal("", kits.GetLangaugeText("Load"));
        }

        [Fact]
        public void CaptionsMenusAndExclusionsFollowTheRules()
        {
            // Keys from every section are used: Save comes from [a] and Open_File from [b].
            var kits = new LanguageKits(Ini("de.ini", "[a]\r\nSave = Speichern\r\n[b]\r\nOpen_File = Datei oeffnen\r\n"));
            var form = new Form { Text = "?" };
            var key = new Label { Text = "=%save%" };
            var text = new TextBox { Text = "Save" };
            var panel = new Panel();
            var nested = new Label { Text = "Open file" };
            panel.Controls.Add(nested);
            var menu = new MenuStrip();
            var top = new ToolStripMenuItem("Save");
            var sub = new ToolStripMenuItem("Open file...");
            top.DropDownItems.Add(sub);
            menu.Items.Add(top);
            form.Controls.AddRange(new Control[] { key, text, panel, menu });

            // With false, the "=%save%" marker is left as it is. With the default, the marker is
            // replaced by that key's translation.
            kits.ApplyTo(form, false);
            Assert.Equal("=%save%", key.Text);
            kits.ApplyTo(form);
            // The form caption and the TextBox text are left untouched. The label nested in the
            // panel is translated, with the space in "Open file" matching the underscore in
            // Open_File. Menu items, including drop-down items, are translated, but "Open file..."
            // has no key matching the dots.
            Assert.Equal(new[] { "?", "Speichern", "Save", "Datei oeffnen", "Speichern", "Open file..." },
                new[] { form.Text, key.Text, text.Text, nested.Text, top.Text, sub.Text });

            // After loading fr.ini, the nested label shows "Open file" again, so captions are
            // translated from the original text remembered on an earlier apply. The new set has no
            // Open_File, and "Open file..." now matches Open_File___.
            kits.Load(Ini("fr.ini", "[fr]\r\nSave = Enregistrer\r\nOpen_File___ = Ouvrir...\r\n"));
            kits.ApplyTo(form);
            Assert.Equal(new[] { "Enregistrer", "Open file", "Enregistrer", "Ouvrir..." },
                new[] { key.Text, nested.Text, top.Text, sub.Text });
        }

        // ---- ResData ----

        [Fact]
        public void ResDataHandsOutIdsAndKeepsWorkingAfterClear()
        {
            // Ids count up from 1 across strings and images, whatever group argument is given,
            // even a group that does not exist. Clear starts the count again.
            var res = new ResData();
            Assert.Equal(1, res.AddString("a", "x"));
            Assert.Equal(2, res.AddImage("b", new Bitmap(2, 2), "no such group"));
            Assert.Equal(3, res.AddString("c", "y", "1"));
            res.Clear();
            Assert.Equal(1, res.AddString("a", "x"));
        }

        [Fact]
        public void ImageItemDataIsPng()
        {
            var bmp = new Bitmap(2, 1);
            bmp.SetPixel(1, 0, Color.Red);
            // Data encodes the image as PNG. The test checks the signature bytes and a red pixel
            // read back. Without an image, Data is null.
            byte[] data = new ImageItem { Image = bmp }.Data;
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, new[] { data[0], data[1], data[2], data[3] });
            using (var back = new Bitmap(new MemoryStream(data)))
                Assert.Equal(Color.Red.ToArgb(), back.GetPixel(1, 0).ToArgb());
            Assert.Null(new ImageItem().Data);
        }
    }
}
