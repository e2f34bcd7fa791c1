/*
 * Exercises the two archive classes end to end against real files in a separate temp folder for
 * each test. The constructor writes the source files. Most tests pack some of them into an
 * archive, reopen it, extract into an out folder and compare the bytes with the sources. GZip
 * calls are followed by WaitForCompleted before any result is read. GZip2 calls go through Run,
 * which installs an inline SynchronizationContext and waits for the Completed or Aborted progress
 * event. V1 hand-writes an old-layout archive so both classes can be checked on it, and Dispose
 * deletes the whole temp folder.
 */
using System;
using System.Collections.Generic;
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
    public class CompressionTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder; the "N"
        /// format gives 32 hex digits with no dashes.
        /// </summary>
        readonly string root = Path.GetTempPath() + "tv8z_" + System.Guid.NewGuid().ToString("N");
        readonly string a, b; // src/a.txt, and src/b.bin (noise, so it is stored, not deflated)

        public CompressionTests()
        {
            // Checked in the constructor, so every test fails at once with this message instead of
            // on a path deep inside the library.
            Assert.True(Path.DirectorySeparatorChar == '\\' || Environment.GetEnvironmentVariable("MONO_IOMAP") == "all",
                "the archive tests need MONO_IOMAP=all on Mono");
            Put("src/f/c.txt", Text("c", 10));
            Put("src/f/sub/e.txt", Text("e", 20));
            // Seeded with 1, so the 3000 noise bytes are the same on every run.
            var noise = new byte[3000];
            new Random(1).NextBytes(noise);
            // "hello" repeated 1000 times is 5000 bytes of highly repetitive text, so it deflates
            // far below its size, which the first test checks.
            a = Put("src/a.txt", Text("hello", 1000));
            b = Put("src/b.bin", noise);
        }
        /// <summary>
        /// A recursive delete removes sources, archives and output folders together.
        /// </summary>
        public void Dispose() { Directory.Delete(root, true); }

        /// <summary>
        /// Turns "src/f/c.txt" into root + "\src\f\c.txt"; every path the tests hand to the
        /// archives goes through here, so all of them use backslashes.
        /// </summary>
        string P(string rel) { return root + "\\" + rel.Replace('/', '\\'); }
        string Put(string rel, byte[] data)
        {
            // Parent folders are created first so nested names such as "src/f/sub/e.txt" can be
            // written.
            Directory.CreateDirectory(Path.GetDirectoryName(P(rel)));
            File.WriteAllBytes(P(rel), data);
            return P(rel);
        }
        static byte[] Text(string s, int times) { return Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat(s, times))); }
        /// <summary>
        /// Compares whole file contents byte for byte, not sizes or times.
        /// </summary>
        static void Same(string expected, string actual) { Assert.Equal(File.ReadAllBytes(expected), File.ReadAllBytes(actual)); }

        // A version 1 archive as older releases wrote it: a.txt stored in one packet.
        string V1(string zip)
        {
            byte[] raw = File.ReadAllBytes(a);
            // The last argument 1 writes the file as a version 1 archive.
            var v1 = telvenia.io.FileHelper.WriteFileVersion(P(zip), 0x1A300020, 1);
            // In order, the record holds an int 1, the entry name, the length twice as longs, a
            // long 0, an int 1, the length as an int, false, and then the raw bytes; these types
            // and this order are what the archives read back.
            v1.Write(1);
            v1.Write("a.txt");
            v1.Write((long)raw.Length);
            v1.Write((long)raw.Length);
            v1.Write((long)0);
            v1.Write(1);
            v1.Write(raw.Length);
            v1.Write(false);
            v1.Write(raw);
            v1.Close();
            return P(zip);
        }

        /// <summary>
        /// Leaves the archive open, so callers must Close or Dispose it; WaitForCompleted makes
        /// sure the files are in before anything is read back.
        /// </summary>
        GZip Pack(string zip, params string[] files)
        {
            var z = new GZip();
            z.Open(P(zip));
            z.AddFiles(files);
            z.WaitForCompleted();
            return z;
        }

        [Fact]
        public void GZip_PacksFilesAndFolderAndExtractsThemUnchanged()
        {
            var when = new DateTime(2021, 5, 6, 7, 8, 9);
            // Set before packing, so the time stored in the entry can be compared after reopening.
            File.SetLastWriteTime(a, when);
            GZip z = Pack("z.gz", a, b);
            // AddFolder with its defaults keeps the folder name and recurses, which is why the
            // entries extract to out/f and out/f/sub.
            z.AddFolder(P("src/f"));
            z.WaitForCompleted();
            Assert.Equal(4, z.FileCount);
            // Entry 0 is a.txt, 5000 bytes raw, so a smaller stored length shows it was deflated.
            Assert.True(z.GetFileCompressLength(0) < 5000);
            z.Close();

            // Reopening after Close reads the count and the times from the file itself rather than
            // from memory.
            z.Open(P("z.gz"));
            Assert.Equal(4, z.FileCount);
            Assert.Equal(when, z.GetFileInfo(0).ModifyTime);
            z.ExtractAll(P("out"));
            z.WaitForCompleted();
            z.Dispose();
            Same(a, P("out/a.txt"));
            Same(b, P("out/b.bin"));
            Same(P("src/f/c.txt"), P("out/f/c.txt"));
            Same(P("src/f/sub/e.txt"), P("out/f/sub/e.txt"));
        }

        [Theory]
        [InlineData(true, true, "f\\c.txt|f\\sub\\e.txt")]
        [InlineData(false, true, "c.txt|sub\\e.txt")]
        [InlineData(true, false, "f\\c.txt")]
        [InlineData(false, false, "c.txt")]
        public void GZip_AddFolderNamesEntriesByFolderNameAndDepth(bool keepName, bool recursive, string names)
        {
            GZip z = Pack("z.gz");
            z.AddFolder(P("src/f"), keepName, recursive);
            z.WaitForCompleted();
            // Separators are unified and the names sorted, so the check does not depend on the
            // separator the archive stores or on the order folders are walked.
            var got = Enumerable.Range(0, z.FileCount).Select(i => z.GetFileName(i).Replace('/', '\\')).OrderBy(s => s);
            Assert.Equal(names, string.Join("|", got));
            z.Dispose();
        }

        [Fact]
        public void GZip_ExtractFileRestoresAPacketJustUnder8MiB()
        {
            // 16 bytes times 524288 is 8 MiB; taking (8 << 20) - 100 = 8388508 bytes leaves the
            // file 100 bytes under 8 MiB.
            string big = Put("big.bin", Text("0123456789abcdef", 512 * 1024).Take((8 << 20) - 100).ToArray());
            GZip z = Pack("z.gz", big);
            z.ExtractFile("big.bin", P("out"));
            z.WaitForCompleted();
            z.Dispose();
            Same(big, P("out/big.bin"));
        }

        [Fact]
        public void GZip_NewArchiveAfterCloseCountsItsOwnFilesAndSkipsMissingOnes()
        {
            GZip z = Pack("one.gz", a);
            z.Close();
            z.Open(P("two.gz"));
            // nope.txt was never written, so one of the two files fails.
            z.AddFiles(new[] { P("nope.txt"), b });
            z.WaitForCompleted();
            // The counts cover only this archive's batch; a.txt, packed into one.gz, is not
            // counted.
            Assert.Equal(new[] { 1, 1 }, new[] { z.CompressResult.FailedCount, z.CompressResult.SuccessCount });
            z.Close();
            z.Open(P("two.gz"));
            Assert.Equal(1, z.FileCount);
            Assert.Equal("b.bin", z.GetFileName(0));
            z.Dispose();
        }

        [Theory]
        [InlineData(false, "old")]
        [InlineData(true, "c")]
        public void GZip_ExtractReplacesExistingFileOnlyWhenAsked(bool replace, string expected)
        {
            string old = Put("out/c.txt", Encoding.ASCII.GetBytes("old"));
            GZip z = Pack("z.gz", P("src/f/c.txt"));
            // out/c.txt already holds "old"; with replace false it must be left alone, with true
            // it becomes ten "c" characters.
            z.ExtractAll(P("out"), replace);
            z.WaitForCompleted();
            z.Dispose();
            Assert.StartsWith(expected, File.ReadAllText(old));
        }

        // A damaged deflated packet (its gzip magic overwritten) unpacks to nothing: the extraction fails.
        [Fact]
        public void GZip_ExtractOfADamagedPacketFails()
        {
            GZip z = Pack("z.gz", a);
            z.Close();
            byte[] data = File.ReadAllBytes(P("z.gz"));
            // Range(512, Length - 514) tries offsets 512 to Length - 3, so data[i + 2] stays in
            // bounds; 0x1F 0x8B is the gzip header and 8 its deflate method byte, and a match
            // before offset 512 is not taken.
            int at = Enumerable.Range(512, data.Length - 514).First(i => data[i] == 0x1F && data[i + 1] == 0x8B && data[i + 2] == 8);
            // Zeroing only the first magic byte is enough to spoil the packet.
            data[at] = 0;
            File.WriteAllBytes(P("z.gz"), data);
            z.Open(P("z.gz"));
            z.ExtractAll(P("out"));
            z.WaitForCompleted();
            Assert.Equal(new[] { 1, 0 }, new[] { z.CompressResult.FailedCount, z.CompressResult.SuccessCount });
            z.Dispose();
        }

        // A folder that is not there starts nothing, so there is nothing to wait for.
        [Fact]
        public void GZip_WaitForCompletedReturnsWhenNothingWasStarted()
        {
            var z = new GZip();
            z.Open(P("z.gz"));
            z.AddFolder(P("missing"));
            // Runs on another task with a 20 s limit, so a hang fails the test instead of blocking
            // the run.
            Assert.True(System.Threading.Tasks.Task.Run(() => z.WaitForCompleted()).Wait(20000), "WaitForCompleted hung");
            Assert.Equal(0, z.FileCount);
            z.Dispose();
        }

        // Files are not added to a version 1 archive, whose records have another layout; it still extracts.
        [Fact]
        public void GZip_Version1ArchiveTakesNoNewFilesAndStillExtracts()
        {
            GZip z = new GZip();
            z.Open(V1("v1.gz"));
            // Expected to be refused: one failure and no success.
            z.AddFiles(b);
            z.WaitForCompleted();
            Assert.Equal(new[] { 1, 0 }, new[] { z.CompressResult.FailedCount, z.CompressResult.SuccessCount });
            z.Close();
            // Reopened to show that the refused add left the archive with its single entry.
            z.Open(P("v1.gz"));
            Assert.Equal(1, z.FileCount);
            z.ExtractAll(P("out"));
            z.WaitForCompleted();
            z.Dispose();
            Same(a, P("out/a.txt"));
        }

        // Posts run inline, so the events arrive in order on the worker and the last one ends the operation.
        sealed class Inline : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) { d(state); }
        }

        /// <summary>
        /// Returns the last Completed or Aborted event from any of the three progress events;
        /// events in other states are ignored.
        /// </summary>
        static ProcessFileEventArgs Run(GZip2 z, Action start)
        {
            ProcessFileEventArgs last = null;
            Action<ProcessFileEventArgs> keepFinal = e => { if (e.State == State.Completed || e.State == State.Aborted) last = e; };
            z.ReportingAddFileProgress += (s, e) => keepFinal(e);
            z.ReportingCompressFileProgress += (s, e) => keepFinal(e);
            z.ReportingExtractFileProgress += (s, e) => keepFinal(e);
            // The current context is saved so the finally can restore it even if start throws;
            // Inline is in place only while start runs.
            var old = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new Inline());
            try { start(); } finally { SynchronizationContext.SetSynchronizationContext(old); }
            // Waits up to 20 s, so an operation that never ends fails the test rather than hanging
            // it.
            Assert.True(SpinWait.SpinUntil(() => last != null, 20000), "the operation did not finish");
            return last;
        }

        GZip2 Pack2(GZip2 z)
        {
            z.Open(P("z.gz"));
            // Two separate Run calls, so Compress starts only after the add has finished.
            Run(z, () => z.AddFiles(new[] { a, b }));
            Run(z, () => z.Compress());
            return z;
        }

        [Fact]
        public void GZip2_PacksAFolderWithProgressAndExtractsFilesAndTimes()
        {
            var when = new DateTime(2020, 1, 2, 3, 4, 5);
            File.SetLastWriteTime(P("src/f/c.txt"), when);
            var z = new GZip2 { ReportingProgressInternal = 0 };
            int added = 0, packed = 0;
            z.ReportingAddFileProgress += (s, e) => added = Math.Max(added, e.FileCount);
            z.ReportingCompressFileProgress += (s, e) => { if (e.State == State.Running) packed++; };
            z.Open(P("z.gz"));
            Run(z, () => z.AddFolder(P("src/f"), true, true));
            Run(z, () => z.Compress());
            // Two files come from the folder, so the largest FileCount seen while adding must be
            // 2, and exactly two Running compress events must arrive.
            Assert.Equal(new[] { 2, 2 }, new[] { added, packed });
            z.Close();

            z.Open(P("z.gz"));
            Assert.Equal(2, z.FileCount);
            // Leading separators are trimmed and the rest unified, so the names compare as
            // "f\c.txt" and "f\sub\e.txt" whatever form the entries use.
            var names = Enumerable.Range(0, 2).Select(i => z.GetFileInfo(i).FullName.Replace('/', '\\').TrimStart('\\')).OrderBy(s => s);
            Assert.Equal(new[] { "f\\c.txt", "f\\sub\\e.txt" }, names);
            Assert.Equal(State.Completed, Run(z, () => z.ExtractAll(P("out"))).State);
            z.Dispose();
            Same(P("src/f/c.txt"), P("out/f/c.txt"));
            Same(P("src/f/sub/e.txt"), P("out/f/sub/e.txt"));
            // Shows the stored modification time is put back on the extracted file.
            Assert.Equal(when, File.GetLastWriteTime(P("out/f/c.txt")));
        }

        [Fact]
        public void GZip2_CompressToWritesTheAddedFilesToTheTargetArchive()
        {
            var z = new GZip2();
            z.Open(P("first.gz"));
            Run(z, () => z.AddFiles(new[] { a, b }));
            Run(z, () => z.CompressTo(P("second.gz")));
            // Run returns only after the final event, and by then IsBusy must already be false.
            Assert.False(z.IsBusy);
            Assert.Equal(2, z.FileCount);
            Assert.Equal("b.bin", z.GetFileName(1));
            z.Close();
            z.Open(P("second.gz"));
            Assert.Equal(2, z.FileCount);
            z.Dispose();
        }

        [Fact]
        public void GZip2_ExtractFilesTakesOnlyTheNamedEntries()
        {
            GZip2 z = Pack2(new GZip2());
            // "B.BIN" still finds b.bin, so names match without regard to case; "none" matches
            // nothing.
            Run(z, () => z.ExtractFiles(new[] { "B.BIN", "none" }, P("out")));
            z.Dispose();
            Same(b, P("out/b.bin"));
            Assert.False(File.Exists(P("out/a.txt")));
        }

        // Each call sets IsBusy and only the finished worker clears it, so polling it is enough.
        [Fact]
        public void GZip2_IsBusyCanBeWaitedOnBetweenCalls()
        {
            var z = new GZip2();
            Action wait = () => Assert.True(SpinWait.SpinUntil(() => !z.IsBusy, 20000), "still busy");
            // Twenty rounds, each with its own archive and output names and started without Run,
            // so only IsBusy tells when a step is done.
            for (int i = 0; i < 20; i++)
            {
                z.Open(P(i + ".gz"));
                z.AddFolder(P("src/f"), true);
                wait();
                z.Compress();
                wait();
                z.Close();
                z.Open(P(i + ".gz"));
                z.ExtractAll(P("out" + i));
                wait();
                Same(P("src/f/c.txt"), P("out" + i + "/f/c.txt"));
                Same(P("src/f/sub/e.txt"), P("out" + i + "/f/sub/e.txt"));
            }
            z.Dispose();
        }

        [Fact]
        public void GZip2_CompressPacksEachAddedFileOnce()
        {
            var z = new GZip2();
            z.Open(P("z.gz"));
            foreach (string f in new[] { a, b })
            {
                // Each round adds one file and compresses; the check below expects a.txt only
                // once, so the second Compress does not pack a.txt again.
                Run(z, () => z.AddFile(f));
                Run(z, () => z.Compress());
            }
            z.Close();
            z.Open(P("z.gz"));
            Assert.Equal(new[] { "a.txt", "b.bin" }, Enumerable.Range(0, z.FileCount).Select(z.GetFileName));
            z.Dispose();
        }

        // A missing file is reported by IsExist; a worker that throws (null list) raises ExtractError and
        // sets ErrorCode; a version 1 archive (name, lengths, packets) extracts under the entry's name.
        [Fact]
        public void GZip2_MissingFilesWorkerErrorsAndVersion1Archives()
        {
            // A GZipFile made for a path that does not exist.
            Assert.False(new GZipFile(P("nope.txt")).IsExist);

            var z = new GZip2();
            z.Open(P("z.gz"));
            var seen = new List<ProcessFileErrorEventArgs>();
            z.ExtractError += (s, e) => seen.Add(e);
            var old = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new Inline());
            // AddFiles(null) makes the worker throw; the inline context is in place only for the
            // starting call, as in Run.
            try { z.AddFiles(null); } finally { SynchronizationContext.SetSynchronizationContext(old); }
            Assert.True(SpinWait.SpinUntil(() => seen.Count > 0, 20000), "no error was reported");
            Assert.NotEqual(0, z.ErrorCode);
            // The worker has ended after the error, so ErrorCode is set and IsBusy is cleared.
            Assert.False(z.IsBusy);
            z.Close();

            // The same object reads a version 1 archive after closing the failed one.
            z.Open(V1("v1.gz"));
            Assert.Equal(1, z.FileCount);
            Assert.Equal(State.Completed, Run(z, () => z.ExtractAll(P("out"))).State);
            z.Dispose();
            Same(a, P("out/a.txt"));
        }

        // out/a.txt is a folder, so writing a.txt fails; b.bin comes after it.
        [Theory]
        [InlineData(Operate.Default, 1, State.Completed, true)]
        [InlineData(Operate.Skip, 1, State.Completed, true)]
        [InlineData(Operate.Abort, 0, State.Aborted, false)]
        public void GZip2_ExtractErrorFollowsOperateOnError(Operate op, int errors, State final, bool restExtracted)
        {
            // A folder named a.txt occupies the path the entry must be written to.
            Directory.CreateDirectory(P("out/a.txt"));
            GZip2 z = Pack2(new GZip2 { OperateOnError = op });
            var seen = new List<ProcessFileErrorEventArgs>();
            z.ExtractError += (s, e) => seen.Add(e);
            // With Default or Skip, one error is raised and extraction goes on to b.bin; with
            // Abort, the run ends Aborted, no ExtractError is seen and b.bin is not written.
            // ErrorCode is set in every case.
            Assert.Equal(final, Run(z, () => z.ExtractAll(P("out"))).State);
            Assert.Equal(errors, seen.Count);
            Assert.All(seen, e => Assert.EndsWith("a.txt", e.File));
            Assert.NotEqual(0, z.ErrorCode);
            Assert.Equal(restExtracted, File.Exists(P("out/b.bin")));
            z.Dispose();
        }
    }
}
