// Stands in for the safety tester device that the NortaVex program drives over a serial port with
// Modbus RTU. It answers as slave SLAVEID (default 1) on PORT:
//
//     LD_PRELOAD=/full/path/ptyshim.so mono Tester.exe PORT [SLAVEID] [BAUD]
//
// PORT is usually one end of a socat pseudo-terminal pair (ptyshim.so lets Mono's SerialPort open
// it; see stubs/ptyshim.c). 9600 baud 8N1 unless BAUD is given. Functions 0x03 (read holding
// registers), 0x06 (write single register) and 0x10 (write multiple registers) on 300 registers;
// other addresses answer exception code 2. One line per request goes to stdout, e.g.
// "W 147 x1" or "R 150 x120" (a failed request ends in " E<code>"); other notes go to stderr.
//
// Register map (the program writes the same map; every value is the number x 10, rounded):
//   0..119   plan rows of the current group; row r (0..5) at r*20: +0 FNumber, +1 FParameter,
//            +2 FRLower, +3 FRUpper, +4 FTimer, +5 FModel, +6 FCLower, +7 FCUpper, +8 FPLower,
//            +9 FPUpper, +10 FFLower, +11 FFUpper
//   120..146 settings (122 host, 141 frequency, 142 fail type, 143 test type, 144 cycle,
//            146 language); 121 = group finished (1 once the group's measurement is done)
//   147      command: 1 starts the group, 2 stops it
//   150..269 results; row r at 150 + r*20: +0 R, +1 C, +2 P, +3 F (x 10), +4 1 pass / 2 fail
//
// A write of 1 to 147 sets 121 = 0 and, about one second after the answer went out, "measures"
// the group: each result is the middle of its row's window, (lower + upper) / 2, and the row
// passes when every result lies within its [lower, upper]. Then 121 = 1. A write of 2 to 147
// cancels a pending measurement and sets 121 = 0.
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using telvenia.security;

namespace Tester
{
    internal static class Program
    {
        private const int RegisterCount = 300;
        private const int FinishedRegister = 121;
        private const int CommandRegister = 147;
        private const int ResultBase = 150;
        private const int RowCount = 6;
        private const int RowStride = 20;
        private const long MeasureDelayMs = 1000;

        // How long the loop waits for bytes before it looks at the measurement deadline again.
        // A frame that stays incomplete for this long is dropped (Modbus RTU frames end with a
        // silence; a gap inside one means it was cut).
        private const int PollMs = 50;

        private static readonly short[] Registers = new short[RegisterCount];
        private static readonly Stopwatch Clock = Stopwatch.StartNew();
        private static long _measureAtMs = -1; // -1: no measurement pending

        private static SerialPort _port;
        private static byte _slaveId = 1;
        private static bool _broadcast; // the request being handled went to slave 0: no answer

        private static int Main(string[] args)
        {
            if (args.Length < 1 || args.Length > 3)
            {
                Console.Error.WriteLine("usage: mono Tester.exe PORT [SLAVEID] [BAUD]");
                return 2;
            }
            int baud = 9600;
            try
            {
                if (args.Length >= 2) _slaveId = byte.Parse(args[1]);
                if (args.Length >= 3) baud = int.Parse(args[2]);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Tester: bad argument: " + e.Message);
                return 2;
            }

            _port = new SerialPort(args[0], baud, Parity.None, 8, StopBits.One);
            _port.ReadTimeout = PollMs;
            _port.WriteTimeout = 2000;
            try
            {
                _port.Open();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Tester: cannot open " + args[0] + ": " + e.Message);
                return 1;
            }
            Console.Error.WriteLine(string.Format("Tester: slave {0} on {1}, {2} 8N1", _slaveId, args[0], baud));

            try
            {
                Run();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Tester: stopped: " + e.GetType().Name + ": " + e.Message);
                return 1;
            }
            return 0;
        }

        private static void Run()
        {
            byte[] buffer = new byte[512];
            int length = 0;
            byte[] chunk = new byte[256];

            while (true)
            {
                int n = 0;
                try
                {
                    n = _port.Read(chunk, 0, chunk.Length);
                }
                catch (TimeoutException)
                {
                }

                if (n > 0)
                {
                    if (length + n > buffer.Length)
                    {
                        Console.Error.WriteLine("Tester: dropped " + length + " bytes (no frame found)");
                        length = 0;
                        if (n > buffer.Length) n = 0;
                    }
                    Buffer.BlockCopy(chunk, 0, buffer, length, n);
                    length += n;
                    length = TakeFrames(buffer, length, false);
                }
                else if (length > 0)
                {
                    // Silence: what is left cannot grow into a frame any more.
                    length = TakeFrames(buffer, length, true);
                    if (length > 0)
                    {
                        Console.Error.WriteLine("Tester: dropped " + length + " bytes (incomplete frame)");
                        length = 0;
                    }
                }

                if (_measureAtMs >= 0 && Clock.ElapsedMilliseconds >= _measureAtMs)
                {
                    _measureAtMs = -1;
                    Measure();
                }
            }
        }

        /// <summary>
        /// Handles every complete frame at the start of the buffer and returns how many bytes are
        /// left. After a silence (<paramref name="gap"/>), a frame of an unknown function is taken
        /// to be everything received.
        /// </summary>
        private static int TakeFrames(byte[] buffer, int length, bool gap)
        {
            while (length >= 2)
            {
                int frameLength;
                switch (buffer[1])
                {
                    case 0x03:
                    case 0x06:
                        frameLength = 8;
                        break;
                    case 0x10:
                        if (length < 7) return length;
                        frameLength = 9 + buffer[6];
                        break;
                    default:
                        if (!gap) return length;
                        frameLength = length;
                        break;
                }
                if (length < frameLength) return length;

                ushort crc = Crc.CalcCrc16(buffer, 0, frameLength - 2);
                if (buffer[frameLength - 2] != (byte)(crc & 0xFF) || buffer[frameLength - 1] != (byte)(crc >> 8))
                {
                    // Nothing after a broken frame can be trusted to start a frame.
                    Console.Error.WriteLine("Tester: ignored " + length + " bytes (bad CRC)");
                    return 0;
                }

                byte[] frame = new byte[frameLength];
                Buffer.BlockCopy(buffer, 0, frame, 0, frameLength);
                Buffer.BlockCopy(buffer, frameLength, buffer, 0, length - frameLength);
                length -= frameLength;

                if (frame[0] == _slaveId || frame[0] == 0)
                    Handle(frame);
                else
                    Console.Error.WriteLine("Tester: ignored a frame for slave " + frame[0]);
            }
            return length;
        }

        private static void Handle(byte[] frame)
        {
            bool broadcast = frame[0] == 0;
            _broadcast = broadcast;
            byte function = frame[1];
            int address = frame.Length >= 6 ? (frame[2] << 8) | frame[3] : 0;
            int count = frame.Length >= 6 ? (frame[4] << 8) | frame[5] : 0;

            switch (function)
            {
                case 0x03:
                    {
                        if (broadcast) return;
                        if (count < 1 || count > 125) { Fail("R", address, count, function, 3); return; }
                        if (address + count > RegisterCount) { Fail("R", address, count, function, 2); return; }
                        byte[] answer = new byte[5 + 2 * count];
                        answer[0] = _slaveId;
                        answer[1] = function;
                        answer[2] = (byte)(2 * count);
                        for (int i = 0; i < count; i++)
                        {
                            answer[3 + 2 * i] = (byte)((ushort)Registers[address + i] >> 8);
                            answer[4 + 2 * i] = (byte)(Registers[address + i] & 0xFF);
                        }
                        Log("R", address, count, null);
                        Send(answer);
                        return;
                    }
                case 0x06:
                    {
                        // Here "count" is the value to write.
                        if (address >= RegisterCount) { Fail("W", address, 1, function, 2); return; }
                        Registers[address] = (short)count;
                        Log("W", address, 1, null);
                        AfterWrite(address, 1, () =>
                        {
                            if (!broadcast) Send(Echo(frame, 6));
                        });
                        return;
                    }
                case 0x10:
                    {
                        if (count < 1 || count > 123 || frame[6] != 2 * count) { Fail("W", address, count, function, 3); return; }
                        if (address + count > RegisterCount) { Fail("W", address, count, function, 2); return; }
                        for (int i = 0; i < count; i++)
                            Registers[address + i] = (short)((frame[7 + 2 * i] << 8) | frame[8 + 2 * i]);
                        Log("W", address, count, null);
                        AfterWrite(address, count, () =>
                        {
                            if (!broadcast) Send(Echo(frame, 6));
                        });
                        return;
                    }
                default:
                    Console.Out.WriteLine(string.Format("? function 0x{0:X2} E1", function));
                    Console.Out.Flush();
                    if (!broadcast) SendException(function, 1);
                    return;
            }
        }

        /// <summary>
        /// Acts on a write that covered the command register. The answer goes out first, then the
        /// measurement delay starts.
        /// </summary>
        private static void AfterWrite(int address, int count, Action answer)
        {
            bool command = address <= CommandRegister && CommandRegister < address + count;
            short value = Registers[CommandRegister];
            if (command && value == 1)
            {
                Registers[FinishedRegister] = 0;
                _measureAtMs = -1;
                answer();
                _measureAtMs = Clock.ElapsedMilliseconds + MeasureDelayMs;
            }
            else if (command && value == 2)
            {
                _measureAtMs = -1;
                Registers[FinishedRegister] = 0;
                answer();
            }
            else
            {
                answer();
            }
        }

        /// <summary>Fills the results of the six rows and sets the group-finished flag.</summary>
        private static void Measure()
        {
            for (int r = 0; r < RowCount; r++)
            {
                int row = r * RowStride;
                int result = ResultBase + r * RowStride;
                int[] lowers = { Registers[row + 2], Registers[row + 6], Registers[row + 8], Registers[row + 10] };
                int[] uppers = { Registers[row + 3], Registers[row + 7], Registers[row + 9], Registers[row + 11] };

                bool allZero = true;
                for (int k = 0; k < 4; k++)
                    if (lowers[k] != 0 || uppers[k] != 0) allZero = false;

                bool pass = true;
                for (int k = 0; k < 4; k++)
                {
                    int value = allZero ? 0 : (lowers[k] + uppers[k]) / 2;
                    Registers[result + k] = (short)value;
                    if (value < lowers[k] || value > uppers[k]) pass = false;
                }
                Registers[result + 4] = (short)(allZero || pass ? 1 : 2);
            }
            Registers[FinishedRegister] = 1;
        }

        private static byte[] Echo(byte[] frame, int length)
        {
            byte[] answer = new byte[length + 2];
            Buffer.BlockCopy(frame, 0, answer, 0, length);
            answer[0] = _slaveId;
            return answer;
        }

        private static void Fail(string kind, int address, int count, byte function, byte code)
        {
            Log(kind, address, count, "E" + code);
            if (!_broadcast) SendException(function, code);
        }

        private static void SendException(byte function, byte code)
        {
            Send(new byte[] { _slaveId, (byte)(function | 0x80), code, 0, 0 });
        }

        /// <summary>Puts the CRC into the last two bytes (low byte first) and sends the frame.</summary>
        private static void Send(byte[] answer)
        {
            ushort crc = Crc.CalcCrc16(answer, 0, answer.Length - 2);
            answer[answer.Length - 2] = (byte)(crc & 0xFF);
            answer[answer.Length - 1] = (byte)(crc >> 8);
            _port.Write(answer, 0, answer.Length);
        }

        private static void Log(string kind, int address, int count, string suffix)
        {
            Console.Out.WriteLine(kind + " " + address + " x" + count + (suffix == null ? "" : " " + suffix));
            Console.Out.Flush();
        }
    }
}
