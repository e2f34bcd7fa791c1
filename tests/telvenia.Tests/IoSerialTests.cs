/*
 * Drives the serial classes hwPort, hwStream and hwSerialPort over a socat pseudo-terminal pair.
 * The library side opens /dev/ttyUSB57, a symlink to one end, and the test reads, writes and
 * echoes on the other end through IoSerialPair.Peer. The pair is an xUnit class fixture, made once
 * and shared by every test in IoSerialTests, so each test's constructor discards leftover input
 * before it starts. Tests cover sending and receiving, send spacing, timeouts that hold Command
 * mode, error codes, refused arguments, and replies delivered by callback or event. A separate
 * pair on /dev/ttyUSB58 is torn down mid-test to make a write fail.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using telvenia.io;
using Xunit;

namespace telvenia.Tests
{
    /// <summary>
    /// A socat pseudo-terminal pair: the library opens one end through the listed name
    /// /dev/ttyUSB57 (a symlink), the test talks to the other end through Peer.
    /// </summary>
    public sealed class IoSerialPair : IDisposable
    {
        public const string Port = "/dev/ttyUSB57";
        /// <summary>
        /// Direct libc calls make and remove the device-name symlink; their return codes are not
        /// checked.
        /// </summary>
        [DllImport("libc")] static extern int symlink(string target, string link);
        [DllImport("libc")] static extern int unlink(string path);
        /// <summary>
        /// Prefix for the two pty links that socat makes, with a and b appended.
        /// </summary>
        readonly string m_linkPrefix = Path.Combine(Path.GetTempPath(), "tvio_" + Guid.NewGuid().ToString("N"));
        readonly Process m_socat;
        public SerialPort Peer;

        public IoSerialPair()
        {
            // Fails early when the ptyshim library is not preloaded.
            if (!(Environment.GetEnvironmentVariable("LD_PRELOAD") ?? "").Contains("ptyshim"))
                throw new InvalidOperationException("Serial tests need LD_PRELOAD=<root>/stubs/ptyshim.so (see tests/run.sh)");
            // With -d -d, socat logs to stderr. The asynchronous read below keeps that redirected
            // pipe drained.
            m_socat = Process.Start(new ProcessStartInfo("socat", "-d -d pty,raw,echo=0,link=" + m_linkPrefix + "a pty,raw,echo=0,link=" + m_linkPrefix + "b")
            { UseShellExecute = false, RedirectStandardError = true });
            m_socat.BeginErrorReadLine();
            try
            {
                // Waits up to 5 s for both links to appear before using them.
                if (!IoSerialTests.WaitFor(() => File.Exists(m_linkPrefix + "a") && File.Exists(m_linkPrefix + "b"), 5000))
                    throw new InvalidOperationException("socat did not make the pseudo-terminal pair");
                // Removes a link left by an earlier run, since symlink fails when the name already
                // exists.
                unlink(Port);
                symlink(m_linkPrefix + "a", Port);
                // A short ReadTimeout makes each Read return or throw quickly, so the polling loop
                // in Read stays responsive.
                Peer = new SerialPort(m_linkPrefix + "b", 9600) { ReadTimeout = 100 };
                Peer.Open();
            }
            catch (Exception e)
            {
                // Kills socat and removes the links before rethrowing with a hint about the
                // preload.
                Dispose();
                throw new InvalidOperationException("No pseudo-terminal pair (is ptyshim.so preloaded?): " + e.Message, e);
            }
        }

        /// <summary>Reads up to n bytes from the peer, waiting at most 3 s.</summary>
        public byte[] Read(int n)
        {
            var buf = new byte[n];
            int got = 0;
            var sw = Stopwatch.StartNew();
            // Keeps reading until n bytes arrive or 3 s pass; each attempt waits at most the 100
            // ms ReadTimeout, and a timeout just loops. On timeout fewer than n bytes come back,
            // which the callers' asserts then catch.
            while (got < n && sw.ElapsedMilliseconds < 3000)
                try { got += Peer.Read(buf, got, n - got); } catch (TimeoutException) { }
            return buf.Take(got).ToArray();
        }

        /// <summary>Runs act while the peer echoes what it receives.</summary>
        public T WithEcho<T>(Func<T> act)
        {
            bool stop = false;
            var echo = new Thread(() =>
            {
                var buf = new byte[256];
                // Volatile reads make the stop flag, set by the finally block on another thread,
                // visible here.
                while (!Volatile.Read(ref stop))
                {
                    // Never waits inside Peer.Read: under Mono on a pty it can outlast ReadTimeout.
                    int n = Math.Min(Peer.BytesToRead, buf.Length);
                    // With nothing waiting, the thread sleeps 5 ms rather than spinning.
                    if (n == 0) Thread.Sleep(5);
                    else try { Peer.Write(buf, 0, Peer.Read(buf, 0, n)); } catch (TimeoutException) { }
                }
            });
            echo.Start();
            // The flag is raised and the thread joined even when act throws; an echo thread still
            // running after 2 s fails the test.
            try { return act(); }
            finally { Volatile.Write(ref stop, true); Assert.True(echo.Join(2000), "the echo thread did not end"); }
        }

        public void Dispose()
        {
            // Kill throws InvalidOperationException if the process is already gone; that exception
            // is ignored.
            try { if (!m_socat.HasExited) m_socat.Kill(); } catch (InvalidOperationException) { }
            // Unlinks the device link and both pty links; unlink on a missing name just returns an
            // error that is not checked.
            foreach (string link in new[] { Port, m_linkPrefix + "a", m_linkPrefix + "b" })
                unlink(link);
            try { Peer?.Close(); } catch (IOException) { }
        }
    }

    public class IoSerialTests : IClassFixture<IoSerialPair>
    {
        const string Port = IoSerialPair.Port;
        readonly IoSerialPair m_pair;

        public IoSerialTests(IoSerialPair pair)
        {
            m_pair = pair;
            // A short pause lets bytes still in flight from the previous test arrive, so
            // DiscardInBuffer removes them as well.
            Thread.Sleep(50);
            pair.Peer.DiscardInBuffer();
        }

        /// <summary>
        /// Polls done every 20 ms. It returns true as soon as done holds, or false once more than
        /// ms milliseconds pass without it.
        /// </summary>
        internal static bool WaitFor(Func<bool> done, int ms = 3000)
        {
            var sw = Stopwatch.StartNew();
            while (!done())
            {
                if (sw.ElapsedMilliseconds > ms) return false;
                Thread.Sleep(20);
            }
            return true;
        }

        [Fact]
        public void HwPortSendsAndReceivesOnTheListedPort()
        {
            var port = new hwPort();
            var states = new List<bool>();
            // Each open adds true and each close adds false; the expected list is checked at the
            // end.
            port.PortStateChanged += e => states.Add(e.State);
            // GetPorts lists the symlinked name, which is why the fixture links it under /dev.
            Assert.Contains(Port, hwPort.GetPorts());
            Assert.True(port.Open(Port, 9600, Parity.None));
            Assert.Equal(0, port.ErrorCode);

            m_pair.Peer.Write(new byte[] { 1, 2 }, 0, 2);
            // Receive is polled to move bytes from the port into ReceiveBuffer until both have
            // arrived.
            Assert.True(WaitFor(() => port.Receive() >= 0 && port.ReceiveBufferCount >= 2));
            Assert.Equal(new byte[] { 1, 2 }, port.ReceiveBuffer.ReadAll());
            port.DiscardReceiveBuffer();
            Assert.Equal(0, port.ReceiveBufferCount);

            port.Send(new byte[] { 3, 4 });
            Assert.Equal(new byte[] { 3, 4 }, m_pair.Read(2));
            // The short 0x0605 goes out low byte first, as 5 then 6.
            port.SendBuffer.Write((short)0x0605);
            port.SendInterval = 300;
            var sw = Stopwatch.StartNew();
            port.Send();
            // With SendInterval 300, Send waits before writing; the 200 ms bound leaves room for
            // timer slack.
            Assert.True(sw.ElapsedMilliseconds >= 200, "SendInterval: " + sw.ElapsedMilliseconds);
            Assert.Equal(new byte[] { 5, 6 }, m_pair.Read(2));
            port.SendAsync(new byte[] { 7 });
            Assert.Equal(new byte[] { 7 }, m_pair.Read(1));

            port.Close();
            // A closed port receives nothing and reports 0.
            Assert.Equal(0, port.Receive());
            // A send on the closed port fails on its own thread and is recorded, not thrown there.
            port.SendAsync(new byte[] { 8 });
            Assert.True(WaitFor(() => port.ErrorCode != 0), "SendAsync on the closed port");
            // Only one open and one close happened; the failed SendAsync added no state change.
            Assert.Equal(new[] { true, false }, states);
            port.Dispose();
        }

        // hwStream keeps only the bytes Read delivers, and grows for more than it has room for.
        [Fact]
        public void HwStreamReceivesWhatThePortDelivers()
        {
            using (var sp = new SerialPort(Port, 9600) { ReadTimeout = 2000 })
            {
                sp.Open();
                sp.DiscardInBuffer();
                // Starts with room for 512 bytes.
                var hs = new hwStream(512);
                m_pair.Peer.Write(new byte[] { 1, 2 }, 0, 2);
                Assert.True(WaitFor(() => sp.BytesToRead >= 2));
                // Asks for 5 bytes, but only 2 are there, and only those 2 are kept.
                hs.ReceiveFrom(sp, 5);
                Assert.Equal(new byte[] { 1, 2 }, hs.ReadAll());

                byte[] big = Enumerable.Range(0, 600).Select(i => (byte)i).ToArray();
                m_pair.Peer.Write(big, 0, big.Length);
                Assert.True(WaitFor(() => sp.BytesToRead >= 600));
                // The 600 bytes exceed the 510 still free, so the stream must grow. ReadAll does
                // not consume, so this call returns the first two bytes again ahead of the 600 new
                // ones.
                hs.ReceiveFrom(sp);
                Assert.Equal(new byte[] { 1, 2 }.Concat(big).ToArray(), hs.ReadAll());
            }
        }

        [Fact]
        public void HwPortOpenChecksNameAndSettings()
        {
            var port = new hwPort();
            var states = new List<bool>();
            port.PortStateChanged += e => states.Add(e.State);
            // A missing device and a rate of 0 are both refused; the second failure leaves
            // ErrorCode 1 and a message.
            Assert.False(port.Open("/dev/ttyUSB_not_there", 9600, Parity.None));
            Assert.False(port.Open(Port, 0, Parity.None));
            Assert.Equal(1, port.ErrorCode);
            Assert.NotEmpty(port.ErrorMessage);

            port.PortConfig.Set(Port, 4800, Parity.Even, 7, StopBits.Two);
            // Open with no arguments uses the settings in PortConfig.
            Assert.True(port.Open());
            Assert.Equal("4800 Even 7 Two", string.Join(" ", port.Rate, port.Parity, port.DataBits, port.StopBits));
            // Opening again while open closes the port and reopens it with the new settings, and
            // data bits go back to 8; hence the four state changes.
            Assert.True(port.Open(Port, 9600, Parity.None));
            Assert.Equal(8, port.DataBits);
            port.Dispose();
            Assert.Equal(new[] { true, false, true, false }, states);
        }

        [Fact]
        public void SerialSendAndReceiveGetsTheReply()
        {
            var sp = new hwSerialPort { SendInterval = 0, ReceiveTimeOut = 2000 };
            Assert.True(sp.Open(Port, 9600, Parity.None));
            // The peer echoes the 8 bytes back; %crc16% in the hex text is replaced by the two
            // bytes 0x84 0x0A.
            Assert.Equal(new byte[] { 1, 3, 0, 0, 0, 1, 0x84, 0x0A }, m_pair.WithEcho(() => sp.SendAndReceive("01 03 00 00 00 01 %crc16%", 8)));
            sp.Close();
        }

        // While it waits for the reply, the port is in Command mode, so the DataReceived handler
        // (which discards or hands off input in Default mode) leaves the reply alone.
        [Fact]
        public async Task SerialSendAndReceiveHoldsCommandModeUntilTimeout()
        {
            var sp = new hwSerialPort { SendInterval = 0, ReceiveTimeOut = 400 };
            Assert.True(sp.Open(Port, 9600, Parity.None));
            var sw = Stopwatch.StartNew();
            // LongRunning gives the call its own thread instead of waiting for a late thread-pool
            // start.
            var call = Task.Factory.StartNew(() => sp.SendAndReceive(new byte[] { 9 }, 4), TaskCreationOptions.LongRunning);
            // Polling stops if the call ends first, so an early return fails the assert rather
            // than waiting out 3 s.
            bool sawCommand = WaitFor(() => sp.DataProcessMode == hwPortDataProcessMode.Command || call.IsCompleted);
            Assert.True(sawCommand && sp.DataProcessMode == hwPortDataProcessMode.Command);
            Assert.Empty(await call);
            // This bound is the 400 ms ReceiveTimeOut less 50 ms for timer slack.
            Assert.True(sw.ElapsedMilliseconds >= 350);
            Assert.Equal(hwPortDataProcessMode.Default, sp.DataProcessMode);
            // The byte went out even though no reply came.
            Assert.Equal(new byte[] { 9 }, m_pair.Read(1));
            sp.Close();
        }

        // Read waits in Command mode too, so the DataReceived handler leaves the bytes to it.
        [Fact]
        public async Task SerialReadHoldsCommandModeUntilTimeout()
        {
            var sp = new hwSerialPort { SendInterval = 0 };
            Assert.True(sp.Open(Port, 9600, Parity.None));
            var call = Task.Factory.StartNew(() => sp.Read(4, 400), TaskCreationOptions.LongRunning);
            bool sawCommand = WaitFor(() => sp.DataProcessMode == hwPortDataProcessMode.Command || call.IsCompleted);
            Assert.True(sawCommand && sp.DataProcessMode == hwPortDataProcessMode.Command);
            Assert.Empty(await call);
            Assert.Equal(hwPortDataProcessMode.Default, sp.DataProcessMode);
            sp.Close();
        }

        // Two sends in a row (most often within the same millisecond) are SendInterval apart.
        [Fact]
        public void SerialKeepsSendIntervalBetweenBackToBackSends()
        {
            var sp = new hwSerialPort { SendInterval = 0 };
            Assert.True(sp.Open(Port, 9600, Parity.None));
            Assert.True(sp.Send(new byte[] { 1 })); // compiles the path, so the next two are quick
            sp.SendInterval = 300;
            Assert.True(sp.Send(new byte[] { 2 }));
            var sw = Stopwatch.StartNew();
            Assert.True(sp.Send(new byte[] { 3 }));
            // The third send waits out the rest of the 300 ms since the second; the 250 ms bound
            // allows for slack.
            Assert.True(sw.ElapsedMilliseconds >= 250, "gap: " + sw.ElapsedMilliseconds);
            Assert.Equal(new byte[] { 1, 2, 3 }, m_pair.Read(3));
            sp.Close();
        }

        // A write that fails (the far end of the line is gone, so Mono times out) leaves the port in
        // Default mode.
        [Fact]
        public void SerialFailedWriteRestoresDefaultMode()
        {
            const string port = "/dev/ttyUSB58";
            string peer = Path.Combine(Path.GetTempPath(), "tvio_" + Guid.NewGuid().ToString("N"));
            // A second pair whose far end the test can kill without touching the shared fixture.
            var socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + port + " pty,raw,echo=0,link=" + peer) { UseShellExecute = false });
            var sp = new hwSerialPort { SendInterval = 0 };
            try
            {
                Assert.True(WaitFor(() => File.Exists(port) && File.Exists(peer), 5000));
                Assert.True(sp.Open(port, 9600, Parity.None));
                // Killing socat removes the far end while the port stays open on the library side.
                socat.Kill();
                Assert.True(socat.WaitForExit(5000));
                // The write then times out, and the TimeoutException comes out of SendAndReceive.
                Assert.Throws<TimeoutException>(() => sp.SendAndReceive(new byte[] { 1 }, 1));
                Assert.Equal(hwPortDataProcessMode.Default, sp.DataProcessMode);
            }
            finally
            {
                // Closes the port and removes both links even when an assert fails.
                sp.Close();
                if (!socat.HasExited) socat.Kill();
                File.Delete(port);
                File.Delete(peer);
            }
        }

        [Fact]
        public void SerialSendsTextAndReadsWhatArrives()
        {
            var sp = new hwSerialPort { SendInterval = 0 };
            Assert.True(sp.Open(Port, 9600, Parity.None));
            Assert.True(sp.SendText("中"));
            // One Chinese character arrives as two bytes, so the text is sent in a double-byte
            // code page, not UTF-8.
            Assert.Equal(new byte[] { 0xD6, 0xD0 }, m_pair.Read(2));
            Assert.True(sp.AsyncSend(new byte[] { 1, 2, 3 }, 1, 5));
            // Of the three bytes, only 2 and 3 reach the peer.
            Assert.Equal(new byte[] { 2, 3 }, m_pair.Read(2));

            m_pair.Peer.Write(new byte[] { 4, 5, 6 }, 0, 3);
            Assert.Equal(new byte[] { 4, 5, 6 }, sp.Read(3, 2000));
            var sw = Stopwatch.StartNew();
            // Nothing arrives, so Read returns an empty array after about its 200 ms timeout.
            Assert.Empty(sp.Read(1, 200));
            Assert.True(sw.ElapsedMilliseconds >= 150);
            sp.Close();
        }

        [Fact]
        public void SerialRefusesBadPortsRatesAndClosedUse()
        {
            var sp = new hwSerialPort();
            // A missing device and an unsupported rate of 50 are refused.
            Assert.False(sp.Open("/dev/ttyUSB_not_there", 9600, Parity.None));
            Assert.False(sp.Open(Port, 50, Parity.None));
            // On a port that never opened, sends return false and reads return null.
            Assert.False(sp.Send(new byte[] { 1 }));
            Assert.Null(sp.SendAndReceive(new byte[] { 1 }, 1));
            Assert.Null(sp.Read(1, 100));
            Assert.False(sp.AsyncSend(new byte[] { 1 }, 1, e => { }));
            // An expression that compiles to no bytes is refused like empty data.
            Assert.True(sp.Open(Port, 9600, Parity.None));
            Assert.False(sp.Send(" "));
            Assert.Null(sp.SendAndReceive(" ", 1));
            Assert.False(sp.AsyncSend(" "));
            sp.Close();
        }

        // AsyncSend waits for the reply on its own thread and hands it to the callback, or, with
        // no callback, to the ReceiveData event.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SerialAsyncSendDeliversTheReply(bool callback)
        {
            var sp = new hwSerialPort { SendInterval = 0, ReceiveTimeOut = 2000 };
            Assert.True(sp.Open(Port, 9600, Parity.None));
            hwPortReceiveDataEventArgs got = null;
            var done = new ManualResetEventSlim();
            hwPortReceivedDataEventHandler handler = e => { got = e; done.Set(); };
            if (!callback) sp.ReceiveData += handler;
            // The echo sends the two bytes back, and done waits up to 3 s for the callback or
            // event.
            Assert.True(m_pair.WithEcho(() => sp.AsyncSend(new byte[] { 0x11, 0x22 }, 2, callback ? handler : null) && done.Wait(3000)));
            // Data holds the reply, and SendData holds what was sent.
            Assert.Equal(new byte[] { 0x11, 0x22 }, got.Data);
            Assert.Equal(new byte[] { 0x11, 0x22 }, got.SendData);
            // Command mode may end after the handler runs, so the test polls for Default instead
            // of checking once.
            Assert.True(WaitFor(() => sp.DataProcessMode == hwPortDataProcessMode.Default));
            sp.Close();
        }
    }
}
