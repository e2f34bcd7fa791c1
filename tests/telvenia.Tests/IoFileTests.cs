/*
 * Exercises the telvenia.io file helpers against real files in throwaway temp folders: versioned
 * files with a 512-byte header, the typed FileStream, backslash path splitting, size text, ranged
 * stream reads, bulk delete and listing, and shared-access opens. IoTemp gives each test its own
 * folder and tries to remove it afterwards, so tests do not see each other's files. Its indexer
 * also builds paths into subfolders that some helpers must create themselves. Parallel test runs
 * are turned off for the whole assembly.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using telvenia.io;
using Xunit;
using TFileStream = telvenia.io.FileStream;

// One test at a time: many tests wait on background threads, timers and serial ports, which
// Mono's thread pool starts late under parallel load, and libgdiplus is not thread-safe.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace telvenia.Tests
{
    /// <summary>A unique folder under the temp path, removed on Dispose.</summary>
    internal sealed class IoTemp : IDisposable
    {
        /// <summary>
        /// A new Guid for each instance keeps folders from colliding with each other or with
        /// leftovers; the N format gives 32 hex digits with no dashes.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "tvio_" + Guid.NewGuid().ToString("N"));
        public IoTemp() { Directory.CreateDirectory(Dir); }
        /// <summary>
        /// Joins a name onto Dir without checking that it exists; names may hold '/' subfolders, as
        /// in "sub/data.bin".
        /// </summary>
        public string this[string name] => Path.Combine(Dir, name);
        /// <summary>
        /// Deletes the whole tree; an IOException, such as one from a file still held open, is
        /// swallowed so cleanup does not fail the test.
        /// </summary>
        public void Dispose() { try { Directory.Delete(Dir, true); } catch (IOException) { } }
    }

    public class IoFileTests
    {
        [Fact]
        public void VersionedFileWritesHeaderAndReadsBack()
        {
            using (var t = new IoTemp())
            {
                string f = t["sub/data.bin"];
                // The sub folder does not exist yet, so CreateFileStream has to create it; 77 is
                // the id written into the header and 3 the version that ReadFileVersion later
                // returns.
                TFileStream fs = FileHelper.CreateFileStream(f, 77, 3);
                Assert.NotNull(fs.BaseStream);
                fs.Write(42);
                fs.Write("hé");
                fs.Close();

                // 512 bytes of header, 4 for the int 42, and the remaining 8 for the two-character
                // string.
                Assert.Equal(512 + 4 + 4 + 4, new FileInfo(f).Length);
                // One byte short of the 512-byte header.
                File.WriteAllBytes(t["short"], new byte[511]);
                Assert.Equal(3, FileHelper.ReadFileVersion(f, 77));
                // The error codes by case: -4 when the id differs, -3 when the file is shorter
                // than the header, -2 when the file is missing, -1 when the path is empty.
                Assert.Equal(-4, FileHelper.ReadFileVersion(f, 78));
                Assert.Equal(-3, FileHelper.ReadFileVersion(t["short"], 77));
                Assert.Equal(-2, FileHelper.ReadFileVersion(t["missing"], 77));
                Assert.Equal(-1, FileHelper.ReadFileVersion("", 77));
                // With the wrong id, OpenFileStream returns null instead of a stream.
                Assert.Null(FileHelper.OpenFileStream(f, 78));

                fs = FileHelper.OpenFileStream(f, 77);
                Assert.False(fs.CanWrite);
                // The payload starts after the 512-byte header, so the reads begin there.
                fs.Position = 512;
                Assert.Equal(42, fs.ReadInt32());
                Assert.Equal("hé", fs.ReadString());
                fs.Close();
            }
        }

        [Fact]
        public void FileStreamTypedValuesAndSeeking()
        {
            using (var t = new IoTemp())
            {
                var fs = new TFileStream();
                Assert.True(fs.Open(t["v.bin"]));
                var when = new DateTime(2024, 2, 29, 13, 5, 7, DateTimeKind.Utc);
                fs.Write(1.25m); fs.Write(when); fs.Write((string)null);
                // A decimal takes 16 bytes, a DateTime 8, and a null string 4. The string is
                // stored as just a length with no characters, and it reads back as the empty
                // string.
                Assert.Equal(16 + 8 + 4, fs.Length);
                fs.SeekToFirst();
                Assert.Equal(1.25m, fs.ReadDecimal());
                Assert.Equal(when, fs.ReadDateTime());
                Assert.Equal("", fs.ReadString());

                // Skip and SeekTo clamp. A move before the start stops at 0, and a move past the
                // end stops at Length.
                fs.Skip(-1000);
                Assert.Equal(0, fs.Position);
                fs.SeekTo(fs.Length + 10);
                Assert.Equal(fs.Length, fs.Position);
                fs.Close();
                Assert.False(fs.IsOpen);

                // Passing false opens only an existing file and does not truncate it. The int
                // lands inside the 28 bytes already there, so the size stays 28.
                Assert.False(fs.Open(t["none.bin"], false));
                Assert.True(fs.Open(t["v.bin"], false));
                fs.Write(7);
                fs.Close();
                Assert.Equal(28, new FileInfo(t["v.bin"]).Length);
            }
        }

        /// <summary>
        /// Splitting is done on backslashes, whatever the host's separator. From the rows: the bare
        /// name stops at the first dot ("a.b.txt" gives "a"), and the extension starts at the last
        /// dot. A trailing dot gives no extension, and a trailing backslash gives an empty name.
        /// The root is the drive prefix (c:\ or C:), and it is empty when there is no drive.
        /// </summary>
        [Theory]
        [InlineData("c:\\d\\a.b.txt", "a.b.txt", "a", "c:\\d", ".txt", "c:\\")]
        [InlineData("x\\a.tar.gz", "a.tar.gz", "a", "x", ".gz", "")]
        [InlineData("a.txt", "a.txt", "a", "", ".txt", "")]
        [InlineData("c:\\d\\", "", "", "c:\\d", "", "c:\\")]
        [InlineData("\\a", "a", "a", "", "", "")]
        [InlineData("C:a.", "C:a.", "C:a", "", "", "C:")]
        public void PathPartsSplitOnBackslash(string path, string name, string bare, string folder, string ext, string root)
        {
            Assert.Equal(name, FileHelper.GetFileName(path));
            Assert.Equal(bare, FileHelper.GetFileName(path, false));
            Assert.Equal(folder, FileHelper.GetFilePath(path));
            Assert.Equal(ext, FileHelper.GetFileExt(path));
            Assert.Equal(root, FileHelper.GetRootPath(path));
        }

        [Fact]
        public void NextNameInsertsACounter()
        {
            // A _1 counter goes before the extension, the optional second argument replaces that
            // extension, and an empty path stays empty.
            Assert.Equal("d:\\x\\a_1.txt", FileHelper.GetFileNextName("d:\\x\\a.txt"));
            Assert.Equal("d:\\x\\a_1.bak", FileHelper.GetFileNextName("d:\\x\\a.txt", "bak"));
            Assert.Equal("", FileHelper.GetFileNextName(""));
        }

        /// <summary>
        /// Each unit step divides by 1024. So 1536 / 1024 = 1.5 gives "1.5 K", and whole results
        /// such as 1048576 / 1024 / 1024 = 1 show no decimals.
        /// </summary>
        [Theory]
        [InlineData(0L, "0 B")]
        [InlineData(1023L, "1023 B")]
        [InlineData(1536L, "1.5 K")]
        [InlineData(1048576L, "1 M")]
        [InlineData(1073741824L, "1 G")]
        [InlineData(1099511627776L, "1 T")]
        public void FileSizeTextUsesBinaryUnits(long size, string text)
        {
            Assert.Equal(text, FileHelper.GetFileSizeStr(size));
        }

        /// <summary>
        /// From the rows: count 0 reads to the end (position 40 gives the 60 bytes 40..99), and a
        /// negative position counts as 0. A position at the end returns null rather than an empty
        /// array. In every case the stream's Position is back at 7 afterwards.
        /// </summary>
        [Theory]
        [InlineData(40, 0, 60)]
        [InlineData(40, 10, 10)]
        [InlineData(-5, 0, 100)]
        [InlineData(100, 0, -1)]
        public void ReadFileTakesARangeAndKeepsThePosition(int pos, int count, int expected)
        {
            var ms = new MemoryStream(Enumerable.Range(0, 100).Select(i => (byte)i).ToArray());
            ms.Position = 7;
            byte[] got = FileHelper.ReadFile(ms, pos, count);
            if (expected < 0)
                Assert.Null(got);
            else
                Assert.Equal(Enumerable.Range(Math.Max(pos, 0), expected).Select(i => (byte)i), got);
            Assert.Equal(7, ms.Position);
        }

        [Fact]
        public void DeleteFilesAndFoldersRemoveEveryMatch()
        {
            using (var t = new IoTemp())
            {
                foreach (var name in new[] { "a.tmp", "b.tmp", "c.tmp", "keep.txt" })
                    File.WriteAllText(t[name], name);
                // Only the three .tmp files match; keep.txt is left.
                Assert.True(FileHelper.DeleteFiles(t.Dir, "*.tmp", SearchOption.TopDirectoryOnly));
                Assert.Equal(new[] { t["keep.txt"] }, Directory.GetFiles(t.Dir));

                // The all-files pattern deletes files only, never the folder itself.
                Directory.CreateDirectory(t["sub/deep"]);
                File.WriteAllText(t["sub/a"], "");
                File.WriteAllText(t["sub/deep/b.x"], "");
                // Top level only, so sub/a goes and sub/deep/b.x stays.
                Assert.True(FileHelper.DeleteFiles(t["sub"], "*.*", SearchOption.TopDirectoryOnly));
                Assert.Equal(new[] { t["sub/deep/b.x"] }, Directory.GetFiles(t["sub"], "*", SearchOption.AllDirectories));
                // An empty pattern with AllDirectories removes every file in the tree but leaves
                // the folders.
                Assert.True(FileHelper.DeleteFiles(t["sub"], "", SearchOption.AllDirectories));
                Assert.True(Directory.Exists(t["sub/deep"]));
                Assert.Empty(Directory.GetFiles(t["sub"], "*", SearchOption.AllDirectories));
                Directory.Delete(t["sub"], true);

                foreach (var name in new[] { "e1", "e2", "full/x" })
                    Directory.CreateDirectory(t[name]);
                // t.Dir holds keep.txt, and full holds only the empty folder x, so a subfolder
                // alone is enough to make a folder non-empty.
                Assert.False(FileHelper.IsEmptyFolder(t.Dir));
                Assert.True(FileHelper.IsEmptyFolder(t["e1"]));
                Assert.False(FileHelper.IsEmptyFolder(t["full"]));

                // With true, only the empty folders e1 and e2 go, while full, which holds x,
                // stays. With false, every subfolder goes, and the file in the top folder is kept.
                Assert.True(FileHelper.DeleteFolders(t.Dir, true));
                Assert.Equal(new[] { t["full"] }, Directory.GetDirectories(t.Dir));
                Assert.True(FileHelper.DeleteFolders(t.Dir, false));
                Assert.Empty(Directory.GetDirectories(t.Dir));
                Assert.True(File.Exists(t["keep.txt"]));
            }
        }

        [Fact]
        public void OpenFileUsesTheAccessAsked()
        {
            using (var t = new IoTemp())
            {
                // The first handle below allows only other readers, so FileHelper.OpenFile can get
                // through only by opening for reading as asked; a write open would clash with that
                // handle.
                File.WriteAllText(t["r.txt"], "x");
                // Another reader that shares only Read still lets a read-only open through.
                using (new System.IO.FileStream(t["r.txt"], FileMode.Open, FileAccess.Read, FileShare.Read))
                using (var fs = FileHelper.OpenFile(t["r.txt"], FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    Assert.NotNull(fs);
                    Assert.False(fs.CanWrite);
                }
            }
        }

        [Fact]
        public void ListingMatchesSuffixesAndRecurses()
        {
            using (var t = new IoTemp())
            {
                foreach (var name in new[] { "a", "a/b", "c" })
                    Directory.CreateDirectory(t[name]);
                foreach (var name in new[] { "1.txt", "2.LOG", "3.bin", "a/b/4.txt" })
                    File.WriteAllText(t[name], "");
                // Patterns are split on ';' and match case-insensitively (2.LOG matches *.log).
                // With AllDirectories they reach a/b/4.txt. Results are full paths, so the test
                // reduces them to names and sorts them.
                Assert.Equal(new[] { "1.txt", "2.LOG", "4.txt" },
                    FileHelper.GetFiles(t.Dir, "*.txt;*.log", SearchOption.AllDirectories).Select(Path.GetFileName).OrderBy(s => s));
                // Nested folders are listed too: b comes from a/b.
                Assert.Equal(new[] { "a", "b", "c" },
                    FileHelper.GetFolders(t.Dir, "*", SearchOption.AllDirectories).Select(Path.GetFileName).OrderBy(s => s));
            }
        }
    }
}
