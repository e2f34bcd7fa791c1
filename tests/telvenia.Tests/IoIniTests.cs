/*
 * Covers IniStream end to end: writing groups and keys, the saved text layout and its escaping,
 * encoding detection on Open and reuse on Save, lenient parsing, and the save options. It also
 * covers hwPortConfig, which keeps its serial port settings in an ini file and falls back on bad
 * entries.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using telvenia.io;
using Xunit;

namespace telvenia.Tests
{
    public class IoIniTests
    {
        [Fact]
        public void WrittenValuesAreSavedPaddedEscapedAndReadBack()
        {
            using (var t = new IoTemp())
            {
                var ini = new IniStream();
                ini.Write("port", "name", "COM1");
                ini.Write("port", "rate", "9600");
                ini.Write("端口", "说明", "a b=c");
                ini.Save(t["a.ini"]);

                byte[] raw = File.ReadAllBytes(t["a.ini"]);
                // By default Save writes UTF-16 little-endian with its FF FE byte order mark. Keys
                // are indented by four spaces with " = ", and a blank line separates groups. A
                // space and '=' in a value are escaped as %20 and %3d.
                Assert.Equal(new byte[] { 0xFF, 0xFE }, raw.Take(2));
                string nl = Environment.NewLine;
                Assert.Equal("[port]" + nl + "    name = COM1" + nl + "    rate = 9600" + nl + nl + "[端口]" + nl + "    说明 = a%20b%3dc" + nl,
                    Encoding.Unicode.GetString(raw, 2, raw.Length - 2));

                var back = new IniStream();
                back.Open(t["a.ini"]);
                // Open turns the escapes back, and ReadInt32 parses the stored text.
                Assert.Equal(9600, back.ReadInt32("port", "rate", 0));
                Assert.Equal("a b=c", back.Read("端口", "说明"));
            }
        }

        // Open detects the encoding, keeps the first group, and Save writes the file back in it.
        [Theory]
        [InlineData(65001, true)]
        [InlineData(1200, true)]
        [InlineData(936, false)]
        public void OpenDetectsEncodingAndSaveKeepsIt(int codePage, bool bom)
        {
            using (var t = new IoTemp())
            {
                Encoding encoding = Encoding.GetEncoding(codePage);
                // Code page 936 is written without a preamble, so Open has no byte order mark to
                // go by. Save with no path writes back to the file that was opened, in the same
                // encoding, and adds a byte order mark only if there was one.
                byte[] body = encoding.GetBytes("[组]\nk=值\n[b]\nx=1\n");
                File.WriteAllBytes(t["e.ini"], bom ? encoding.GetPreamble().Concat(body).ToArray() : body);
                var ini = new IniStream();
                ini.Open(t["e.ini"]);
                Assert.Equal("值", ini.Read("组", "k"));
                Assert.Equal(2, ini.Groups.Count);
                ini.Write("b", "x", "2");
                ini.Save();

                byte[] raw = File.ReadAllBytes(t["e.ini"]);
                Assert.Equal(bom ? encoding.GetPreamble() : new byte[0], raw.Take(encoding.GetPreamble().Length));
                Assert.Contains("x = 2", encoding.GetString(raw));
                // Open also accepts a code page to read with.
                ini.Open(t["e.ini"], codePage);
                Assert.Equal("值", ini.Read("组", "k"));
            }
        }

        [Fact]
        public void ParsingSkipsStrayLinesMergesGroupsAndFallsBackToDefaults()
        {
            using (var t = new IoTemp())
            {
                // From the asserts: lines before the first group and the ';' line are dropped, and
                // spaces around keys, values and group headers are trimmed. The value is split at
                // the first '='. A second [g] adds to the first group rather than making a new
                // one, and %41 decodes to A.
                File.WriteAllText(t["p.ini"], "orphan=1\n; note\n[g]\n  a = b=c  \n\n  [h]  \nz=1F\n[g]\nd=%41\n", Encoding.Unicode);
                var ini = new IniStream();
                ini.Open(t["p.ini"]);
                Assert.Equal(new[] { "g", "h" }, new[] { ini.Groups[0].Key, ini.Groups[1].Key });
                Assert.Equal("b=c", ini.Read("g", "a"));
                Assert.Equal("A", ini.Read("g", "d"));
                Assert.Equal("", ini.Read("g", "orphan"));
                Assert.Equal("", ini.Read("g", "; note"));
                // The text 1F read as hex is 31; a missing key or group gives the default passed
                // in.
                Assert.Equal(31, ini.ReadHexInt32("h", "z", 0));
                Assert.Equal(7, ini.ReadInt32("h", "none", 7));
                Assert.Equal(7, ini.ReadInt32("none", "z", 7));
                // Escaping is applied when reading, so with it off the raw %41 comes back.
                ini.AllowEscape = false;
                ini.Open(t["p.ini"]);
                Assert.Equal("%41", ini.Read("g", "d"));
            }
        }

        [Fact]
        public void SaveOptionsDropPaddingBlankLinesAndEscaping()
        {
            using (var t = new IoTemp())
            {
                var ini = new IniStream { SpacePadding = false, LineFeed = LineFeed.Less, AllowEscape = false };
                ini.Write("a", "k", "x y");
                ini.Write("b", "long", "1");
                // Saving twice gives the same text, so each Save replaces the file. With padding
                // off there are no spaces around '=', LineFeed.Less drops the blank line between
                // groups, and the space in "x y" stays unescaped.
                ini.Save(t["o.ini"]);
                ini.Save(t["o.ini"]);
                string nl = Environment.NewLine;
                Assert.Equal("[a]" + nl + "k=x y" + nl + "[b]" + nl + "long=1" + nl, File.ReadAllText(t["o.ini"]));
            }
        }

        [Fact]
        public void NamesWithDotsAndSpacesReadBackAndAFailedSaveThrows()
        {
            using (var t = new IoTemp())
            {
                var ini = new IniStream();
                ini.Write("a", "k", "0");
                ini.Write("v1.0 x", "k.y z", "1");
                ini.Save(t["n.ini"]);
                var back = new IniStream();
                back.Open(t["n.ini"]);
                Assert.Equal(2, back.Groups.Count);
                Assert.Equal("v1.0 x", back.Groups[1].Key);
                Assert.Equal("1", back.Read("v1.0 x", "k.y z"));

                // The folder none does not exist; ThrowsAny also accepts subclasses such as
                // DirectoryNotFoundException.
                Assert.ThrowsAny<IOException>(() => ini.Save(t["none/n.ini"]));
            }
        }

        [Fact]
        public void PortConfigRoundTripsThroughIni()
        {
            using (var t = new IoTemp())
            {
                var c = new hwPortConfig();
                c.Set("COM7", 4800, System.IO.Ports.Parity.Even, 7, System.IO.Ports.StopBits.Two);
                // The 9 data bits do not survive the round trip: the loaded config shows 7.
                c.DataBits = 9;
                c.Save(t["port.ini"]);
                var loaded = new hwPortConfig();
                loaded.Load(t["port.ini"]);
                Assert.Equal("COM7, 4800, Even, 7, Two", loaded.ToString());

                // Rate and stop bits are absent from this file and come out as 19200 and One. The
                // out-of-range parity 9 and data bits 4 leave the Even and 7 from the previous
                // load.
                File.WriteAllText(t["bad.ini"], "[port]\nname=COM2\nparity=9\ndatabits=4\n", Encoding.Unicode);
                loaded.Load(t["bad.ini"]);
                Assert.Equal("COM2, 19200, Even, 7, One", loaded.ToString());
            }
        }
    }
}
