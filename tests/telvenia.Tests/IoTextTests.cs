/*
 * Tests the text writer, the text reader and the log stream against files in a temporary folder
 * from IoTemp, which each test's using block disposes at its end. The writer and reader tests
 * compare the raw bytes on disk, which pins down the byte order mark and the code page in use. The
 * log tests never read the file once. They poll it through WaitForLines, so they still pass if the
 * log lines land after WriteLog returns.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using telvenia.io;
using Xunit;
using TTextReader = telvenia.io.TextReader;
using TTextWriter = telvenia.io.TextWriter;

namespace telvenia.Tests
{
    public class IoTextTests
    {
        [Fact]
        public void WriterAppendsUnderOneBomAndReaderReadsItBack()
        {
            using (var t = new IoTemp())
            {
                string f = t["log/a.txt"];
                // The default writer writes UTF-16 little-endian, as the FF FE prefix and the
                // two-byte characters in the expected bytes below show.
                var w = new TTextWriter();
                Assert.True(w.Open(f));
                w.Write("A");
                w.Close();
                // Reopening the same file appends. The expected bytes hold a single FF FE prefix
                // followed by both characters, so the second Open adds no second prefix.
                Assert.True(w.Open(f));
                w.Write("B");
                w.Close();
                Assert.Equal(new byte[] { 0xFF, 0xFE, 0x41, 0, 0x42, 0 }, File.ReadAllBytes(f));

                var r = new TTextReader();
                Assert.True(r.Open(f));
                // The reader picks code page 1200, UTF-16 little-endian, from the prefix rather
                // than being told.
                Assert.Equal(1200, r.Encoding.CodePage);
                Assert.Equal("AB", r.ReadLine());
                // After the last line EndOfStream is true, and a further ReadLine gives an empty
                // string rather than null.
                Assert.True(r.EndOfStream());
                Assert.Equal("", r.ReadLine());
                r.Close();

                // This writer uses code page 936 and is opened with true and null. The expected
                // bytes afterwards hold only the new line, so none of the earlier UTF-16 content
                // survives this open.
                w = new TTextWriter(936);
                Assert.True(w.Open(f, true, null));
                w.WriteLine("中");
                w.Close();
                // The file holds exactly the two bytes the test expects for the character in code
                // page 936, then Environment.NewLine as ASCII, with no prefix.
                Assert.Equal(new byte[] { 0xD6, 0xD0 }.Concat(Encoding.ASCII.GetBytes(Environment.NewLine)), File.ReadAllBytes(f));
                // A path that cannot be opened, such as a folder, gives false.
                Assert.False(w.Open(t.Dir));
            }
        }

        /// <summary>
        /// Each case writes the same text in one code page and adds the encoding's preamble only
        /// when bom is true. The reader, ReadTextFile and ReadFileEncoding must all recover it. The
        /// 936 case has no prefix, so the encoding must be found from the bytes alone.
        /// </summary>
        [Theory]
        [InlineData(1200, true)]
        [InlineData(65001, true)]
        [InlineData(936, false)]
        public void ReadersDetectTheEncoding(int codePage, bool bom)
        {
            using (var t = new IoTemp())
            {
                Encoding encoding = Encoding.GetEncoding(codePage);
                byte[] body = encoding.GetBytes("中文\nxyz");
                File.WriteAllBytes(t["r.txt"], bom ? encoding.GetPreamble().Concat(body).ToArray() : body);
                var r = new TTextReader();
                Assert.True(r.Open(t["r.txt"]));
                // ReadLine splits at the bare \n. ReadToEnd then returns the rest with no trailing
                // newline added.
                Assert.Equal("中文", r.ReadLine());
                Assert.Equal("xyz", r.ReadToEnd());
                r.Close();
                Assert.Equal("中文\nxyz", FileHelper.ReadTextFile(t["r.txt"]));
                Assert.Equal(codePage, FileHelper.ReadFileEncoding(t["r.txt"]).CodePage);
                // After Close, a missing file makes Open return false instead of throwing.
                Assert.False(r.Open(t["missing.txt"]));
            }
        }

        /// <summary>
        /// Polls up to 100 times until the file holds at least count lines, and returns whatever
        /// the last complete read found, which may be fewer lines or none. Any IOException, from a
        /// missing or locked file, is swallowed and the loop retries.
        /// </summary>
        static string[] WaitForLines(string file, int count)
        {
            string[] lines = new string[0];
            // Thread.Sleep sits in the iterator part, so each attempt is followed by a 50 ms pause
            // before the condition is tested again, about five seconds in all.
            for (int i = 0; i < 100 && lines.Length < count; i++, Thread.Sleep(50))
                // FileShare.ReadWrite: Mono refuses the writer's open while a reader that shares
                // only Read holds the file.
                try
                {
                    var read = new System.Collections.Generic.List<string>();
                    using (var r = new StreamReader(new System.IO.FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                        for (string line; (line = r.ReadLine()) != null; ) read.Add(line);
                    // lines is replaced only after a whole read succeeds, so a failed attempt
                    // keeps the previous result.
                    lines = read.ToArray();
                }
                catch (IOException) { }
            return lines;
        }

        [Fact]
        public void LogStreamWritesStampedAndIndentedLinesToTheDayFile()
        {
            using (var t = new IoTemp())
            {
                // {date} in LogFileName becomes the current date in yyyy_MM_dd form, as the path
                // built on the next line expects.
                var log = new LogStream { LogFileName = t["log_{date}.txt"] };
                log.WriteLog("a\nb");
                string[] lines = WaitForLines(t["log_" + DateTime.Now.ToString("yyyy_MM_dd") + ".txt"], 2);
                Assert.Equal(2, lines.Length);
                // The first line of a message gets a time stamp and a space. The second line gets
                // nine spaces in place of the eight-character stamp and its separator, so the
                // message text stays aligned.
                Assert.Matches(@"^\d\d:\d\d:\d\d a$", lines[0]);
                Assert.Equal(new string(' ', 9) + "b", lines[1]);
            }
        }

        [Fact]
        public void LogOptionsStampEachLineOrNoneAndDisable()
        {
            using (var t = new IoTemp())
            {
                // TimeFormat "mm" makes the stamp two digits wide.
                var log = new LogStream { LogFileName = t["l1.txt"], TimeFormat = "mm" };
                // Each array element is stamped as its own line, except the whitespace-only
                // element, which is written unchanged.
                log.WriteLog(new[] { "x", " ", "y" });
                string[] lines = WaitForLines(t["l1.txt"], 3);
                Assert.Matches(@"^\d\d x$", lines[0]);
                Assert.Equal(" ", lines[1]);
                Assert.Matches(@"^\d\d y$", lines[2]);

                // With Enable false nothing is written. The check that l2.txt is missing comes
                // last, after waiting for l3.txt, so the disabled log had as long to appear.
                log = new LogStream { LogFileName = t["l2.txt"], Enable = false };
                log.WriteLog("off");
                // Log8 is configured through static members. With TimeFormat null the lines carry
                // neither a stamp nor an indent.
                Log8.LogFileName = t["l3.txt"];
                Log8.TimeFormat = null;
                Log8.WriteLog("p\nq");
                Assert.Equal(new[] { "p", "q" }, WaitForLines(t["l3.txt"], 2));
                Assert.False(File.Exists(t["l2.txt"]));
            }
        }
    }
}
