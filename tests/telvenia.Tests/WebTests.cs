/*
 * Tests the HTTP helper and the file downloader against an HttpListener on a free local port. Each
 * test builds a server with a handler that shapes the response from the request number: a full
 * body, a partial body held at a gate, a 404, a chunked reply without a length, or a connection
 * that ends early. Results are awaited through events and wait handles with generous timeouts, and
 * temporary directories are deleted in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using telvenia.util;
using telvenia.web;
using Xunit;

namespace telvenia.Tests
{
    public class WebTests
    {
        /// <summary>
        /// Binding to port 0 makes the OS pick an unused port. The listener is then stopped so the
        /// port can be reused, though another process could take it first.
        /// </summary>
        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // An HttpListener on 127.0.0.1 that hands each request (with its 1-based number) to a handler.
        sealed class Server : IDisposable
        {
            readonly HttpListener m_listener = new HttpListener();
            public readonly string Url = "http://127.0.0.1:" + FreePort() + "/";
            int m_count;

            public Server(Action<HttpListenerContext, int> _handler)
            {
                m_listener.Prefixes.Add(Url);
                m_listener.Start();
                new Thread(() =>
                {
                    while (true)
                    {
                        HttpListenerContext c;
                        try { c = m_listener.GetContext(); } catch { return; }
                        // Requests are numbered from 1 in order of arrival, so handlers can treat
                        // the first, second and later requests differently.
                        int n = Interlocked.Increment(ref m_count);
                        ThreadPool.QueueUserWorkItem(_ =>
                        {
                            // Handler exceptions are swallowed, and the response is closed in
                            // every case, so a failing handler still ends the request.
                            try { _handler(c, n); } catch { }
                            try { c.Response.Close(); } catch { }
                        });
                    }
                }) { IsBackground = true }.Start();
            }

            /// <summary>
            /// Closing the listener makes GetContext throw, which ends the accept loop.
            /// </summary>
            public void Dispose() { m_listener.Close(); }
        }

        static void Send(HttpListenerContext c, byte[] data) { c.Response.OutputStream.Write(data, 0, data.Length); }

        static Server Echo()
        {
            return new Server((c, n) =>
            {
                if (c.Request.Url.AbsolutePath == "/missing") { c.Response.StatusCode = 404; return; }
                var body = new MemoryStream();
                c.Request.InputStream.CopyTo(body);
                // A GET returns "got " plus the path. Any other method echoes the request body
                // back.
                Send(c, c.Request.HttpMethod == "GET" ? System.Text.Encoding.UTF8.GetBytes("got " + c.Request.Url.AbsolutePath) : body.ToArray());
            });
        }

        // ---- HttpAssists ----

        [Fact]
        public void PostAndGetBodiesComeBack()
        {
            using (var s = Echo())
            {
                // The echo server returns the request bytes unchanged, so the non-ASCII text
                // matches only if posting and reading use the same encoding.
                Assert.Equal("héllo 你好", HttpAssists.SubmitPost(s.Url + "echo", "héllo 你好"));
                Assert.Equal("got /page", HttpAssists.RequestHttpGet(s.Url + "page"));
            }
            using (var s = new Server((c, n) => Send(c, System.Text.Encoding.UTF8.GetBytes(c.Request.ContentType))))
                Assert.Equal("application/x-www-form-urlencoded", HttpAssists.SubmitPost(s.Url, "a=1&b=2"));
        }

        [Fact]
        public void PostEncodesWithTheCodePageAndGetFailsQuietly()
        {
            using (var s = Echo())
            {
                // The body is sent as UTF-16, two bytes per character. The reply still comes back
                // as "A\0B\0", so the code page changes only the request body.
                Assert.Equal("A\0B\0", HttpAssists.SubmitPost(s.Url, "AB", CodePage.UNICODE));
                // A 404 and an unparsable URL both return "" instead of throwing.
                Assert.Equal("", HttpAssists.RequestHttpGet(s.Url + "missing"));
                Assert.Equal("", HttpAssists.RequestHttpGet("no url"));
            }
        }

        [Fact]
        public void PostReportsErrors()
        {
            using (var s = Echo())
            {
                Assert.Equal("", HttpAssists.SubmitPost(s.Url, ""));
                Assert.Equal(1, HttpAssists.LastErrorCode);
                Assert.Equal("", HttpAssists.SubmitPost("", "x"));
                Assert.Equal(1, HttpAssists.LastErrorCode);
                // Empty data and an empty URL both set error code 1. An unknown code page sets 11.
                Assert.Equal("", HttpAssists.SubmitPost(s.Url, "x", (CodePage)12345));
                Assert.Equal(11, HttpAssists.LastErrorCode);
            }
            // The port was just freed, so nothing listens there and the connection fails. That
            // sets code 255 and returns the error message as the result.
            string msg = HttpAssists.SubmitPost("http://127.0.0.1:" + FreePort() + "/", "x");
            Assert.Equal(255, HttpAssists.LastErrorCode);
            Assert.NotEmpty(msg);
            Assert.Equal(HttpAssists.LastErrorMessage, msg);
        }

        // ---- Ant ----

        static string TempDir()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "tv_ant_" + System.Guid.NewGuid().ToString("N"))).FullName;
        }

        [Fact]
        public async Task DownloadPausesResumesAndArrivesIdentical()
        {
            // The generated pattern varies across the data, so a misplaced or repeated block would
            // break the byte comparison at the end.
            byte[] data = Enumerable.Range(0, 100 * 1024).Select(i => (byte)(i * 7 + i / 251)).ToArray();
            var gate = new ManualResetEventSlim();
            var running = new ManualResetEventSlim();
            var paused = new ManualResetEventSlim();
            var done = new ManualResetEventSlim();
            DownloadEventArgs pauseArgs = null, doneArgs = null;
            string dir = TempDir(), file = Path.Combine(dir, "d.bin");
            using (var s = new Server((c, n) =>
            {
                c.Response.ContentLength64 = data.Length;
                // The first request receives the whole body. Later requests send 20 KB, flush, and
                // hold the rest until the gate opens, so the download is mid-transfer when the
                // pause is issued.
                if (n == 1) { Send(c, data); return; }
                c.Response.OutputStream.Write(data, 0, 20 * 1024);
                c.Response.OutputStream.Flush();
                gate.Wait(20000);
                c.Response.OutputStream.Write(data, 20 * 1024, data.Length - 20 * 1024);
            }))
            {
                var ant = new Ant();
                ant.DownloadProgressChanged += (o, e) =>
                {
                    if (e.State == State.Running) running.Set();
                    if (e.State == State.Paused) { pauseArgs = e; paused.Set(); }
                    if (e.State == State.Completed && e.Progress == 1d) { doneArgs = e; done.Set(); }
                };
                // Download returns an info object whose Code identifies the transfer in later
                // calls and events.
                DownloadFileInfo info = await Task.Run(() => ant.Download(s.Url + "f.bin", file));
                try
                {
                    Assert.NotNull(info);
                    Assert.True(running.Wait(20000));
                    ant.PauseDownload(info.Code);
                    gate.Set();
                    Assert.True(paused.Wait(20000));
                    // The pause must come before the last byte, and the Paused event must report
                    // the full length.
                    Assert.InRange(pauseArgs.Position, 0, data.Length - 1);
                    Assert.Equal(data.Length, pauseArgs.Length);
                    // While paused, the download must not complete within 1.5 s, even though the
                    // gate is now open.
                    Assert.False(done.Wait(1500));
                    ant.ResumeDownload(info.Code);
                    Assert.True(done.Wait(20000));
                    Assert.Equal(info.Code, doneArgs.Code);
                    // The resumed download must produce a file identical to the source data.
                    Assert.Equal(data, File.ReadAllBytes(file));
                }
                finally { Directory.Delete(dir, true); }
            }
        }

        [Fact]
        public async Task DownloadWithoutLengthFails()
        {
            var failed = new ManualResetEventSlim();
            DownloadEventArgs args = null;
            string dir = TempDir();
            // A chunked reply carries no Content-Length, which the downloader rejects.
            using (var s = new Server((c, n) => { c.Response.SendChunked = true; Send(c, new byte[10]); }))
            {
                var ant = new Ant();
                ant.DownloadFail += (o, e) => { args = e; failed.Set(); };
                DownloadFileInfo info = await Task.Run(() => ant.Download(s.Url + "f.bin", Path.Combine(dir, "d.bin")));
                try
                {
                    Assert.True(failed.Wait(20000));
                    Assert.Equal(info.Code, args.Code);
                    Assert.Equal(State.Failed, args.State);
                    failed.Reset();
                    // Download still returns an info object, and the failure arrives only through
                    // DownloadFail. A second attempt at the same file fails again.
                    Assert.NotNull(await Task.Run(() => ant.Download(s.Url + "f.bin", Path.Combine(dir, "d.bin"))));
                    Assert.True(failed.Wait(20000));
                }
                finally { Directory.Delete(dir, true); }
            }
        }

        [Fact]
        public async Task DownloadFailsWhenTheServerFailsMidway()
        {
            byte[] data = new byte[100 * 1024];
            var fails = new System.Collections.Concurrent.BlockingCollection<DownloadEventArgs>();
            string dir = TempDir();
            // 1 and 3 answer the length probe; 2 is a 404 for the data request, 4 closes after 10 KB of 100 KB.
            using (var s = new Server((c, n) =>
            {
                if (n == 2) { c.Response.StatusCode = 404; return; }
                // With KeepAlive off, the connection closes after each response, so the short 10
                // KB body ends the transfer early.
                c.Response.KeepAlive = false;
                c.Response.ContentLength64 = data.Length;
                c.Response.OutputStream.Write(data, 0, n == 4 ? 10 * 1024 : data.Length);
            }))
            {
                var ant = new Ant();
                ant.DownloadFail += (o, e) => fails.Add(e);
                try
                {
                    foreach (string name in new[] { "a.bin", "b.bin" })
                    {
                        DownloadFileInfo info = await Task.Run(() => ant.Download(s.Url + name, Path.Combine(dir, name)));
                        DownloadEventArgs args;
                        // Each file must raise exactly one failure event, carrying its own Code,
                        // within 30 s.
                        Assert.True(fails.TryTake(out args, 30000), name);
                        Assert.Equal(info.Code, args.Code);
                        Assert.Equal(State.Failed, args.State);
                    }
                }
                finally { Directory.Delete(dir, true); }
            }
        }

        [Fact]
        public void DownloadRefusesOtherSchemesAndUnwritablePaths()
        {
            string dir = TempDir();
            try
            {
                var ant = new Ant();
                // An https URL and a path in a missing directory both make Download return null
                // without starting a transfer.
                Assert.Null(ant.Download("https://127.0.0.1/f.bin", Path.Combine(dir, "a.bin")));
                Assert.Null(ant.Download("http://127.0.0.1/f.bin", Path.Combine(dir, "no", "such", "b.bin")));
            }
            finally { Directory.Delete(dir, true); }
        }
    }
}
