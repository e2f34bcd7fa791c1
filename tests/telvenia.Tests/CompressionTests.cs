using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using telvenia.compression;
using telvenia.util;
using Xunit;

namespace telvenia.Tests
{
    // The archives build paths with "\\", as on Windows; on Mono they need MONO_IOMAP=all (set by CI).
    public class CompressionTests
    {
        sealed class Dir : IDisposable
        {
            public readonly string Root = Path.GetTempPath() + "tv8z_" + System.Guid.NewGuid().ToString("N");
            public Dir()
            {
                Assert.True(Path.DirectorySeparatorChar == '\\' || Environment.GetEnvironmentVariable("MONO_IOMAP") == "all",
                    "the archive tests need MONO_IOMAP=all on Mono");
                Directory.CreateDirectory(Root);
            }
            public string this[string rel] { get { return Root + "\\" + rel.Replace('/', '\\'); } }
            public string Put(string rel, byte[] data)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(this[rel]));
                File.WriteAllBytes(this[rel], data);
                return this[rel];
            }
            public void Dispose() { Directory.Delete(Root, true); }
        }

        static byte[] Text(string s, int times) { return Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat(s, times))); }
        static byte[] Noise(int n) { var b = new byte[n]; new Random(n).NextBytes(b); return b; }
        static void Same(string expected, string actual) { Assert.Equal(File.ReadAllBytes(expected), File.ReadAllBytes(actual)); }

        // a.txt and b.bin (noise, so it is stored, not deflated), plus src/f/c.txt and src/f/sub/e.txt.
        static string[] MakeSources(Dir d)
        {
            d.Put("src/f/c.txt", Text("c", 10));
            d.Put("src/f/sub/e.txt", Text("e", 20));
            return new[] { d.Put("src/a.txt", Text("hello", 1000)), d.Put("src/b.bin", Noise(3000)) };
        }

        [Fact]
        public void GZip_PacksFilesAndFolderAndExtractsThemUnchanged()
        {
            using (var d = new Dir())
            {
                string[] ab = MakeSources(d);
                var when = new DateTime(2021, 5, 6, 7, 8, 9);
                File.SetLastWriteTime(ab[0], when);
                var z = new GZip();
                z.Open(d["z.gz"]);
                z.AddFiles(ab);
                z.WaitForCompleted();
                z.AddFolder(d["src/f"]);
                z.WaitForCompleted();
                Assert.Equal(4, z.FileCount);
                Assert.True(z.GetFileCompressLength(0) < 5000);
                z.Close();

                z.Open(d["z.gz"]);
                Assert.Equal(4, z.FileCount);
                Assert.Equal(when, z.GetFileInfo(0).ModifyTime);
                z.ExtractAll(d["out"]);
                z.WaitForCompleted();
                z.Dispose();
                Same(ab[0], d["out/a.txt"]);
                Same(ab[1], d["out/b.bin"]);
                Same(d["src/f/c.txt"], d["out/f/c.txt"]);
                Same(d["src/f/sub/e.txt"], d["out/f/sub/e.txt"]);
            }
        }

        [Theory]
        [InlineData(true, true, "f\\c.txt|f\\sub\\e.txt")]
        [InlineData(false, true, "c.txt|sub\\e.txt")]
        [InlineData(true, false, "f\\c.txt")]
        [InlineData(false, false, "c.txt")]
        public void GZip_AddFolderNamesEntriesByFolderNameAndDepth(bool keepName, bool recursive, string names)
        {
            using (var d = new Dir())
            {
                MakeSources(d);
                var z = new GZip();
                z.Open(d["z.gz"]);
                z.AddFolder(d["src/f"], keepName, recursive);
                z.WaitForCompleted();
                var got = Enumerable.Range(0, z.FileCount).Select(i => z.GetFileName(i).Replace('/', '\\')).OrderBy(s => s);
                Assert.Equal(names, string.Join("|", got));
                z.Dispose();
            }
        }

        [Fact]
        public void GZip_ExtractFileRestoresAPacketJustUnder8MiB()
        {
            using (var d = new Dir())
            {
                string big = d.Put("big.bin", Text("0123456789abcdef", 512 * 1024).Take((8 << 20) - 100).ToArray());
                var z = new GZip();
                z.Open(d["z.gz"]);
                z.AddFiles(big);
                z.WaitForCompleted();
                z.ExtractFile("big.bin", d["out"]);
                z.WaitForCompleted();
                z.Dispose();
                Same(big, d["out/big.bin"]);
            }
        }

        [Fact]
        public void GZip_NewArchiveAfterCloseCountsOnlyItsOwnFiles()
        {
            using (var d = new Dir())
            {
                string[] ab = MakeSources(d);
                var z = new GZip();
                z.Open(d["one.gz"]);
                z.AddFiles(ab[0]);
                z.WaitForCompleted();
                z.Close();
                z.Open(d["two.gz"]);
                z.AddFiles(ab[1]);
                z.WaitForCompleted();
                z.Close();
                z.Open(d["two.gz"]);
                Assert.Equal(1, z.FileCount);
                Assert.Equal("b.bin", z.GetFileName(0));
                z.Dispose();
            }
        }

        [Fact]
        public void GZip_MissingSourceIsCountedFailedAndTheRestIsAdded()
        {
            using (var d = new Dir())
            {
                string[] ab = MakeSources(d);
                var z = new GZip();
                z.Open(d["z.gz"]);
                z.AddFiles(new[] { d["nope.txt"], ab[0] });
                z.WaitForCompleted();
                Assert.Equal(1, z.CompressResult.FailedCount);
                Assert.Equal(1, z.CompressResult.SuccessCount);
                Assert.Equal(1, z.FileCount);
                z.Dispose();
            }
        }

        [Theory]
        [InlineData(false, "old")]
        [InlineData(true, "c")]
        public void GZip_ExtractReplacesExistingFileOnlyWhenAsked(bool replace, string expected)
        {
            using (var d = new Dir())
            {
                MakeSources(d);
                string old = d.Put("out/c.txt", Encoding.ASCII.GetBytes("old"));
                var z = new GZip();
                z.Open(d["z.gz"]);
                z.AddFiles(d["src/f/c.txt"]);
                z.WaitForCompleted();
                z.ExtractAll(d["out"], replace);
                z.WaitForCompleted();
                z.Dispose();
                Assert.StartsWith(expected, File.ReadAllText(old));
            }
        }

        // Posts run inline, so the events arrive in order on the worker and the last one ends the operation.
        sealed class Inline : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) { d(state); }
        }

        static ProcessFileEventArgs Run(GZip2 z, Action start)
        {
            ProcessFileEventArgs last = null;
            var done = new ManualResetEventSlim();
            Action<ProcessFileEventArgs> fin = e => { if (e.State == State.Completed || e.State == State.Aborted) { last = e; done.Set(); } };
            AddFileListEventHandler h1 = (s, e) => fin(e);
            CompressFileListEventHandler h2 = (s, e) => fin(e);
            ExtractFileListEventHandler h3 = (s, e) => fin(e);
            z.ReportingAddFileProgress += h1;
            z.ReportingCompressFileProgress += h2;
            z.ReportingExtractFileProgress += h3;
            var old = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new Inline());
            try { start(); } finally { SynchronizationContext.SetSynchronizationContext(old); }
            Assert.True(done.Wait(20000), "the operation did not finish");
            z.ReportingAddFileProgress -= h1;
            z.ReportingCompressFileProgress -= h2;
            z.ReportingExtractFileProgress -= h3;
            return last;
        }

        [Fact]
        public void GZip2_PacksAFolderWithProgressAndExtractsFilesAndTimes()
        {
            using (var d = new Dir())
            {
                MakeSources(d);
                string[] rel = { "f/c.txt", "f/sub/e.txt" };
                var when = new DateTime(2020, 1, 2, 3, 4, 5);
                File.SetLastWriteTime(d["src/f/c.txt"], when);
                var z = new GZip2 { ReportingProgressInternal = 0 };
                int added = 0, packed = 0;
                z.ReportingAddFileProgress += (s, e) => added = Math.Max(added, e.FileCount);
                z.ReportingCompressFileProgress += (s, e) => { if (e.State == State.Running) packed++; };
                z.Open(d["z.gz"]);
                Run(z, () => z.AddFolder(d["src/f"], true, true));
                Run(z, () => z.Compress());
                Assert.Equal(2, added);
                Assert.Equal(2, packed);
                z.Close();

                z.Open(d["z.gz"]);
                Assert.Equal(2, z.FileCount);
                var names = Enumerable.Range(0, 2).Select(i => z.GetFileInfo(i).FullName.Replace('/', '\\').TrimStart('\\')).OrderBy(s => s);
                Assert.Equal(new[] { "f\\c.txt", "f\\sub\\e.txt" }, names);
                Assert.Equal(State.Completed, Run(z, () => z.ExtractAll(d["out"])).State);
                z.Dispose();
                foreach (string r in rel) Same(d["src/" + r], d["out/" + r]);
                Assert.Equal(when, File.GetLastWriteTime(d["out/f/c.txt"]));
            }
        }

        [Fact]
        public void GZip2_CompressToWritesTheAddedFilesToTheTargetArchive()
        {
            using (var d = new Dir())
            {
                string[] ab = MakeSources(d);
                var z = new GZip2();
                z.Open(d["first.gz"]);
                Run(z, () => z.AddFiles(ab));
                Run(z, () => z.CompressTo(d["second.gz"]));
                Assert.False(z.IsBusy);
                Assert.Equal(2, z.FileCount);
                Assert.Equal("b.bin", z.GetFileName(1));
                z.Close();
                z.Open(d["second.gz"]);
                Assert.Equal(2, z.FileCount);
                z.Dispose();
            }
        }

        [Fact]
        public void GZip2_ExtractFilesTakesOnlyTheNamedEntries()
        {
            using (var d = new Dir())
            {
                string[] ab = MakeSources(d);
                var z = new GZip2();
                z.Open(d["z.gz"]);
                Run(z, () => z.AddFiles(ab));
                Run(z, () => z.Compress());
                Run(z, () => z.ExtractFiles(new[] { "B.BIN", "none" }, d["out"]));
                z.Dispose();
                Same(ab[1], d["out/b.bin"]);
                Assert.False(File.Exists(d["out/a.txt"]));
            }
        }

        // out/a.txt is a folder, so writing a.txt fails; b.bin comes after it.
        [Theory]
        [InlineData(Operate.Default, 1, State.Completed, true)]
        [InlineData(Operate.Skip, 1, State.Completed, true)]
        [InlineData(Operate.Abort, 0, State.Aborted, false)]
        public void GZip2_ExtractErrorFollowsOperateOnError(Operate op, int errors, State final, bool restExtracted)
        {
            using (var d = new Dir())
            {
                string[] ab = MakeSources(d);
                Directory.CreateDirectory(d["out/a.txt"]);
                var z = new GZip2 { OperateOnError = op };
                z.Open(d["z.gz"]);
                Run(z, () => z.AddFiles(ab));
                Run(z, () => z.Compress());
                var seen = new System.Collections.Generic.List<ProcessFileErrorEventArgs>();
                z.ExtractError += (s, e) => seen.Add(e);
                Assert.Equal(final, Run(z, () => z.ExtractAll(d["out"])).State);
                Assert.Equal(errors, seen.Count);
                Assert.All(seen, e => Assert.EndsWith("a.txt", e.File));
                Assert.NotEqual(0, z.ErrorCode);
                Assert.Equal(restExtracted, File.Exists(d["out/b.bin"]));
                z.Dispose();
            }
        }
    }
}
