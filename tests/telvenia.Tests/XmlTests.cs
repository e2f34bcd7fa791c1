/*
 * Exercises round trips of settings through XML and binary files for three APIs: path-keyed
 * IXmlData documents, IXmlOption objects saved from their properties, and typed IXmlCustomData
 * key/value sets. xUnit builds a new instance for each test, so every test gets its own temporary
 * folder from the constructor, and Dispose removes that folder. Flat strips whitespace between
 * tags, so expected XML can be compared regardless of indentation. UnderCommaCulture runs a body
 * under German number formatting. Most tests save, reload into a fresh instance and compare; some
 * corrupt or omit files to check that loading leaves the target unchanged.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using telvenia.data;
using telvenia.security;
using telvenia.util;
using Xunit;

namespace telvenia.Tests
{
    public class XmlTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each instance gets a distinct
        /// folder and parallel runs cannot share files.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "tv8x_" + System.Guid.NewGuid().ToString("N"));
        public XmlTests() { Directory.CreateDirectory(dir); }
        /// <summary>
        /// The recursive flag is needed because the folder still holds the test's files; a
        /// non-recursive delete throws on a non-empty directory.
        /// </summary>
        public void Dispose() { Directory.Delete(dir, true); }
        string F(string name) { return Path.Combine(dir, name); }
        /// <summary>
        /// Only whitespace between a '&gt;' and the next '&lt;' is removed: "&lt;a&gt;\n
        /// &lt;b&gt;" becomes "&lt;a&gt;&lt;b&gt;", while text content such as "x y" stays as it
        /// was.
        /// </summary>
        static string Flat(string file) { return Regex.Replace(File.ReadAllText(file), @">\s+<", "><"); }
        static void UnderCommaCulture(Action act)
        {
            // The old culture is restored in finally, so a failing assertion cannot leave de-DE
            // set on the thread for later code.
            var old = Thread.CurrentThread.CurrentCulture;
            // de-DE writes 1.5f as "1,5", which collides with comma-separated value lists, so
            // fractional values are checked under it.
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try { act(); }
            finally { Thread.CurrentThread.CurrentCulture = old; }
        }

        [Fact]
        public void IXmlData_SavesPathsAsElementsAndLoadsThemBack()
        {
            // The constructor argument becomes the root element name, as the expected XML shows.
            var saved = new IXmlData("Cfg");
            saved.Write("db/host", "localhost");
            saved.Write("db/port", 5432);
            saved.Write("ui/color", Color.Red);
            saved.SaveToFile(F("c.xml"));
            // Each slash-separated path becomes nested elements under shared parents, and
            // Color.Red is written as eight hex ARGB digits, FFFF0000.
            Assert.Equal("<Cfg><db><host>localhost</host><port>5432</port></db><ui><color>FFFF0000</color></ui></Cfg>", Flat(F("c.xml")));
            var loaded = new IXmlData("Cfg");
            Assert.True(loaded.Load(F("c.xml")));
            // The value was written with '/' but is read with '\\', so both separators are
            // expected to reach the same node.
            Assert.Equal("localhost", loaded.ReadString("db\\host"));
            Assert.Equal(5432, loaded.ReadInt32("db/port"));
            Assert.Equal(Color.Red.ToArgb(), loaded.ReadColor("ui/color").ToArgb());
        }

        [Fact]
        public void IXmlData_RoundTripsTypedValuesAndFallsBackOnMissingOrBadText()
        {
            var saved = new IXmlData();
            saved.Write("a/t", new DateTime(2024, 1, 2, 3, 4, 5));
            saved.Write("a/b", new byte[] { 1, 2 });
            saved.Write("a/r", new RectangleF(1.5f, 2, 3, 4));
            saved.Write("a/p", Point.Empty);
            saved.WriteIPv4("a/ip", "10.0.0.1", 80);
            // "1,x,3" is stored as plain text to check how numeric readers handle a malformed
            // list.
            saved.Write("a/bad", "1,x,3");
            saved.SaveToFile(F("d.xml"));
            var loaded = new IXmlData();
            Assert.True(loaded.Load(F("d.xml")));
            Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 5), loaded.ReadDateTime("a/t"));
            Assert.Equal(new byte[] { 1, 2 }, loaded.ReadBytes("a/b"));
            Assert.Equal(new RectangleF(1.5f, 2, 3, 4), loaded.ReadRectangleF("a/r"));
            Assert.Equal(Point.Empty, loaded.ReadPoint("a/p"));
            Assert.Equal(new IPEndPoint(IPAddress.Parse("10.0.0.1"), 80), loaded.ReadIPv4("a/ip"));
            // ReadIntArray is expected to skip the part it cannot parse, giving {1, 3}, while
            // ReadInt32 on the same text falls back to the supplied default 7.
            Assert.Equal(new[] { 1, 3 }, loaded.ReadIntArray("a/bad"));
            Assert.Equal(7, loaded.ReadInt32("a/bad", 7));
            // A path that was never written returns the supplied default.
            Assert.Equal(9, loaded.ReadInt32("a/none", 9));
            // Load reports failure by returning false, both for a missing file and for content
            // that is not XML.
            Assert.False(loaded.Load(F("none.xml")));
            File.WriteAllText(F("bad.xml"), "not xml");
            Assert.False(loaded.Load(F("bad.xml")));
        }

        [Fact]
        public void IXmlData_KeepsAttributesSkipsCommentsKeepsTheFileOnAFailedSaveAndFractionsUnderCommaCulture()
        {
            var saved = new IXmlData("Cfg");
            saved.Write("a/b", "1");
            ((IXmlNode)saved.Read("a")).AddAttrib("id", "7");
            saved.SaveToFile(F("e.xml"));
            // The attribute added to the intermediate node "a" is written next to its child
            // element.
            Assert.Equal("<Cfg><a id=\"7\"><b>1</b></a></Cfg>", Flat(F("e.xml")));
            // "bad key" contains a space and is not a valid XML element name, so the parameterless
            // save is expected to throw XmlException.
            saved.Write("bad key", "2");
            Assert.Throws<XmlException>(() => saved.SaveToFile());
            var loaded = new IXmlData("Cfg");
            // e.xml still loads with its attribute, so the failed save did not damage the file
            // written earlier.
            Assert.True(loaded.Load(F("e.xml")));
            Assert.Equal("7", ((IXmlNode)loaded.Read("a")).Attributes["id"].Text);

            // The comment node is dropped on load or save; the resaved file holds only the
            // element.
            File.WriteAllText(F("n.xml"), "<Cfg><!-- note --><a>1</a></Cfg>");
            var commented = new IXmlData("Cfg");
            Assert.True(commented.Load(F("n.xml")));
            commented.SaveToFile(F("n2.xml"));
            Assert.Equal("<Cfg><a>1</a></Cfg>", Flat(F("n2.xml")));

            UnderCommaCulture(() =>
            {
                var savedFractions = new IXmlData();
                savedFractions.Write("p", new PointF(1.5f, 2.25f));
                savedFractions.Write("s", new SizeF(3.5f, 4));
                savedFractions.Write("r", new RectangleF(1.5f, 2, 3.5f, 4));
                // A float array mixes a fraction with a whole number to check that both list
                // parsing and decimal parsing survive the comma culture.
                savedFractions.Write("f", new[] { 0.5f, 2 });
                savedFractions.SaveToFile(F("g.xml"));
                var loadedFractions = new IXmlData();
                Assert.True(loadedFractions.Load(F("g.xml")));
                Assert.Equal(new PointF(1.5f, 2.25f), loadedFractions.ReadPointF("p"));
                Assert.Equal(new SizeF(3.5f, 4), loadedFractions.ReadSizeF("s"));
                Assert.Equal(new RectangleF(1.5f, 2, 3.5f, 4), loadedFractions.ReadRectangleF("r"));
                Assert.Equal(new[] { 0.5f, 2 }, loadedFractions.ReadFloatArray("f"));
            });
        }

        /// <summary>
        /// The file constructor is expected to load the file immediately, since the test reads Port
        /// and Host right after construction.
        /// </summary>
        public class Opt : IXmlOption
        {
            public Opt() { }
            public Opt(string file) : base(file, true) { }
            public int Port { get; set; }
            public string Host { get; set; }
            /// <summary>
            /// Skip is excluded from writing, so its default "s" never appears in the saved XML.
            /// </summary>
            [IXmlIgnore(IXmlIgnoreAction.WriteFile)] public string Skip { get; set; } = "s";
        }

        [Fact]
        public void IXmlOption_SavesPropertiesAsXmlAndLoadsThemBack()
        {
            new Opt { Port = 80, Host = "h" }.SaveXml(F("o.xml"));
            // The root element is "Option", not the class name, and properties appear in
            // declaration order.
            Assert.Equal("<Option><Port>80</Port><Host>h</Host></Option>", Flat(F("o.xml")));
            var option = new Opt(F("o.xml"));
            Assert.Equal(80, option.Port);
            Assert.Equal("h", option.Host);
            option.Port = 81;
            // Save with no argument writes back to the file given to the constructor, as the
            // reload of 81 shows.
            option.Save();
            Assert.Equal(81, new Opt(F("o.xml")).Port);
        }

        public class Inner { public int X { get; set; } }

        public class Many
        {
            public DataTests.Level L { get; set; }
            public DateTime At { get; set; }
            public Rectangle R { get; set; }
            public Color C { get; set; }
            public Pen P { get; set; }
            public IPEndPoint E { get; set; }
            public byte[] Bytes { get; set; }
            /// <summary>
            /// Secret is expected in the XML as the Base64.EncryptString result using the Unicode
            /// code page, and as plain "hi" after loading.
            /// </summary>
            [IXmlEncrypt(Mode = IXmlEncryptMode.BASE64)] public string Secret { get; set; }
            /// <summary>
            /// Child has no setter, so loading must fill the existing Inner instance instead of
            /// replacing it; it is saved as a nested Child element.
            /// </summary>
            [IXmlChilds] public Inner Child { get; } = new Inner();
            /// <summary>
            /// NotSaved is left out of the file entirely, while NotLoaded is written but skipped on
            /// read; both come back as 0.
            /// </summary>
            [IXmlIgnore(IXmlIgnoreAction.WriteFile)] public int NotSaved { get; set; }
            [IXmlIgnore(IXmlIgnoreAction.ReadFile)] public int NotLoaded { get; set; }
        }

        [Fact]
        public void IXmlOption_RoundTripsEachTypeAndHonoursEncryptChildAndIgnore()
        {
            var saved = new Many
            {
                L = DataTests.Level.High, At = new DateTime(2024, 1, 2, 3, 4, 5), R = new Rectangle(1, 2, 3, 4),
                C = Color.FromArgb(1, 2, 3, 4), P = new Pen(Color.Blue, 2.5f), E = new IPEndPoint(IPAddress.Loopback, 8080),
                Bytes = new byte[] { 1, 0xFF }, Secret = "hi", NotSaved = 1, NotLoaded = 2,
            };
            saved.Child.X = 5;
            IXmlOption.SaveXmlObj(F("m.xml"), saved);
            string xml = Flat(F("m.xml"));
            // The byte array is written as uppercase hex, two digits per byte.
            Assert.Contains("<Bytes>01FF</Bytes>", xml);
            Assert.Contains("<Secret>" + Base64.EncryptString("hi", CodePage.UNICODE) + "</Secret>", xml);
            Assert.Contains("<Child><X>5</X></Child>", xml);
            Assert.DoesNotContain("NotSaved", xml);
            var loaded = new Many();
            IXmlOption.LoadXmlObj(F("m.xml"), loaded);
            // Colors are compared through ToArgb because Color equality also compares name and
            // known-color state, not only the channel values.
            Assert.Equal(new object[] { saved.L, saved.At, saved.R, saved.C.ToArgb(), saved.E, "hi", 5, 0, 0 },
                new object[] { loaded.L, loaded.At, loaded.R, loaded.C.ToArgb(), loaded.E, loaded.Secret, loaded.Child.X, loaded.NotSaved, loaded.NotLoaded });
            Assert.Equal(saved.Bytes, loaded.Bytes);
            // Pen has no value equality, so its color and width are compared instead.
            Assert.Equal(new object[] { Color.Blue.ToArgb(), 2.5f }, new object[] { loaded.P.Color.ToArgb(), loaded.P.Width });
        }

        public class Shapes
        {
            public bool Fail;
            public PointF P { get; set; }
            public SizeF S { get; set; }
            public RectangleF R { get; set; }
            public Font F { get; set; }
            public Pen Pen { get; set; }
            /// <summary>
            /// Setting Fail makes this getter throw, which forces a save to fail partway through
            /// the properties.
            /// </summary>
            public int Bad { get { if (Fail) throw new InvalidOperationException(); return 1; } set { } }
        }

        [Fact]
        public void IXmlOption_KeepsFractionsUnderCommaCultureAndTheOldFileWhenAGetterThrows()
        {
            UnderCommaCulture(() =>
            {
                var saved = new Shapes
                {
                    P = new PointF(1.5f, 2.25f), S = new SizeF(3.5f, 4), R = new RectangleF(1.5f, 2, 3.5f, 4),
                    F = new Font(FontFamily.GenericSansSerif, 10.5f, FontStyle.Bold), Pen = new Pen(Color.Blue, 1.5f),
                };
                IXmlOption.SaveXmlObj(F("s.xml"), saved);
                var loaded = new Shapes();
                IXmlOption.LoadXmlObj(F("s.xml"), loaded);
                // The null-conditional reads turn a missing Font or Pen into a failed comparison
                // rather than a NullReferenceException.
                Assert.Equal(new object[] { saved.P, saved.S, saved.R, 10.5f, FontStyle.Bold, 1.5f },
                    new object[] { loaded.P, loaded.S, loaded.R, loaded.F?.Size, loaded.F?.Style, loaded.Pen?.Width });
                saved.Fail = true;
                // The reload that follows must still find the original P, so a save that throws
                // must leave the existing s.xml as it was.
                Assert.ThrowsAny<Exception>(() => IXmlOption.SaveXmlObj(F("s.xml"), saved));
                var reloaded = new Shapes();
                IXmlOption.LoadXmlObj(F("s.xml"), reloaded);
                Assert.Equal(saved.P, reloaded.P);
            });
        }

        [Fact]
        public void IXmlOption_SaveFileWritesEachValueButNotIgnoredOnes()
        {
            new Opt { Port = 80, Host = "h" }.SaveFile(F("o.bin"));
            // ReadFileVersion is expected to return 1 for this file code.
            Assert.Equal(1, telvenia.io.FileHelper.ReadFileVersion(F("o.bin"), 0xF932));
            var fs = new telvenia.io.FileStream();
            fs.Open(F("o.bin"), false);
            // The saved values are expected to start at offset 512, each as a string that decrypts
            // from hex to the property text.
            fs.Position = 512;
            Assert.Equal("80", EncipherV2.Decrypt(Bits.GetHex(fs.ReadString())));
            Assert.Equal("h", EncipherV2.Decrypt(Bits.GetHex(fs.ReadString())));
            // Reaching the end right after Host shows that only Port and Host were stored and the
            // ignored Skip was not written.
            Assert.Equal(fs.Length, fs.Position);
            fs.Close();
        }

        [Fact]
        public void BinaryOptionFilesLoadBackAndForeignOrMissingFilesChangeNothing()
        {
            // Secret holds non-ASCII characters to check that Unicode text survives the binary
            // format.
            var saved = new Many
            {
                L = DataTests.Level.High, At = new DateTime(2024, 1, 2, 3, 4, 5), C = Color.FromArgb(1, 2, 3, 4),
                Bytes = new byte[] { 1, 0xFF }, Secret = "中文 hi", NotSaved = 1, NotLoaded = 2,
            };
            saved.Child.X = 5;
            Reflection.SaveBinaryObj(F("m.bin"), saved);
            var loaded = new Many();
            Reflection.LoadBinaryObj(F("m.bin"), loaded);
            Assert.Equal(new object[] { saved.L, saved.At, saved.C.ToArgb(), "中文 hi", 5, 0, 0 },
                new object[] { loaded.L, loaded.At, loaded.C.ToArgb(), loaded.Secret, loaded.Child.X, loaded.NotSaved, loaded.NotLoaded });
            Assert.Equal(saved.Bytes, loaded.Bytes);
            // Writes a copy under an "x"-prefixed name, so the original stays usable for the later
            // checks.
            Func<string, string> foreign = file =>
            {
                byte[] bytes = File.ReadAllBytes(F(file));
                bytes[132] ^= 1;   // another file code, the rest as it was
                File.WriteAllBytes(F("x" + file), bytes);
                return F("x" + file);
            };
            // NotSaved = 3 marks the object; loading a foreign or missing file must leave it at 3,
            // with L still at its default Low and Secret still null.
            var unchanged = new Many { NotSaved = 3 };
            IXmlOption.LoadBinaryObj(foreign("m.bin"), unchanged);
            IXmlOption.LoadBinaryObj(F("none.bin"), unchanged);
            Assert.Equal(new object[] { DataTests.Level.Low, null, 3 }, new object[] { unchanged.L, unchanged.Secret, unchanged.NotSaved });

            // Here false is paired with a .bin file, while the XML tests pass true with .xml
            // files.
            var c = new IXmlCustomData(F("c.bin"), false);
            c.Add("i", 5);
            c.Add("s", "x y");
            c.Add("b", new byte[] { 0x0A, 0x0B });
            c.Add("d", new DateTime(2024, 1, 2, 3, 4, 5));
            c.SaveFile();
            var r = new IXmlCustomData(F("c.bin"), false);
            Assert.Equal(new object[] { 5, "x y", new DateTime(2024, 1, 2, 3, 4, 5) }, new object[] { r.GetInt32("i"), r.GetString("s"), r.GetDateTime("d") });
            Assert.Equal(new byte[] { 0x0A, 0x0B }, r.GetBytes("b"));
            // A file whose code byte was changed loads no entries at all.
            Assert.False(new IXmlCustomData(foreign("c.bin"), false).ContainsKey("i"));
        }

        [Fact]
        public void IXmlCustomData_KeepsTypedValuesThroughXml()
        {
            var c = new IXmlCustomData();
            c.Add("i", 5);
            // Adding "i" again does not replace it; the saved XML still holds 5.
            c.Add("i", 6);
            c.Add("s", "x y");
            c.Add("b", new byte[] { 0x0A, 0x0B });
            c.Add("d", new DateTime(2024, 1, 2, 3, 4, 5));
            c.Add("p", new Point(1, -2));
            c.Add("e", DataTests.Level.High);
            c.SaveXml(F("c.xml"));
            // Each entry is expected to carry its CLR type name in a type attribute.
            Assert.Contains("<i type=\"System.Int32\">5</i>", Flat(F("c.xml")));
            var r = new IXmlCustomData(F("c.xml"), true);
            Assert.Equal(5, r.GetInt32("i"));
            // GetInt64 on an Int32 entry returns 0, so getters are expected to match the stored
            // type rather than convert it.
            Assert.Equal(0, r.GetInt64("i"));
            Assert.Equal("x y", r.GetString("s"));
            Assert.Equal(new byte[] { 0x0A, 0x0B }, r.GetBytes("b"));
            Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 5), r.GetDateTime("d"));
            Assert.Equal(new Point(1, -2), r.GetPoint("p"));
            // Reading the enum through the indexer is expected to return its name, "High", as a
            // string.
            Assert.Equal("High", r["e"]);
        }

        [Fact]
        public void IXmlCustomData_KeepsFractionsUnderCommaCulture()
        {
            UnderCommaCulture(() =>
            {
                var c = new IXmlCustomData();
                c.Add("p", new PointF(1.5f, 2.25f));
                c.Add("s", new SizeF(3.5f, 4));
                c.Add("r", new RectangleF(1.5f, 2, 3.5f, 4));
                c.Add("f", new Font(FontFamily.GenericSansSerif, 10.5f, FontStyle.Italic));
                c.Add("w", new Pen(Color.Red, 1.5f));
                c.SaveXml(F("f.xml"));
                var r = new IXmlCustomData(F("f.xml"), true);
                Assert.Equal(new PointF(1.5f, 2.25f), r.GetPointF("p"));
                Assert.Equal(new SizeF(3.5f, 4), r.GetSizeF("s"));
                Assert.Equal(new RectangleF(1.5f, 2, 3.5f, 4), r.GetRectF("r"));
                // Font size and style and pen width are compared because Font and Pen objects are
                // not compared by value.
                Assert.Equal(new object[] { 10.5f, FontStyle.Italic, 1.5f }, new object[] { r.GetFont("f")?.Size, r.GetFont("f")?.Style, r.GetPen("w")?.Width });
            });
        }
    }
}
