// Stands in for the Modbus library that the NortaVex program names (using Modbus.Device;), which
// no package registry serves: a small Modbus RTU master of our own with only what the program
// uses. The CRC comes from telvenia.security.Crc.
using System;
using System.IO;
using System.IO.Ports;
using System.Threading.Tasks;
using telvenia.security;

namespace Modbus.Device
{
    /// <summary>
    /// Modbus RTU master on a serial port. One request is on the wire at a time; the answer is
    /// read synchronously with the port's ReadTimeout (the DataReceived event is not used, since
    /// it never fires under Mono).
    /// </summary>
    public class ModbusSerialMaster : IDisposable
    {
        private const byte ReadHoldingRegistersFunction = 0x03;
        private const byte WriteMultipleRegistersFunction = 0x10;

        private readonly SerialPort _port;
        private readonly object _sync = new object();
        private readonly ModbusTransport _transport;
        private bool _disposed;

        private ModbusSerialMaster(SerialPort port)
        {
            _port = port;
            _transport = new ModbusTransport(port);
        }

        /// <summary>Creates an RTU master on <paramref name="port"/>. The caller opens the port.</summary>
        public static ModbusSerialMaster CreateRtu(SerialPort port)
        {
            if (port == null) throw new ArgumentNullException("port");
            return new ModbusSerialMaster(port);
        }

        /// <summary>The transport; its timeouts are the serial port's timeouts.</summary>
        public ModbusTransport Transport
        {
            get { return _transport; }
        }

        /// <summary>
        /// Function 0x03: reads <paramref name="numberOfPoints"/> (1..125) holding registers from
        /// <paramref name="startAddress"/>. Throws TimeoutException when the answer does not come
        /// in time, IOException on a malformed answer or a bad CRC, SlaveException on an
        /// exception reply.
        /// </summary>
        public short[] ReadHoldingRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            if (numberOfPoints < 1 || numberOfPoints > 125)
                throw new ArgumentOutOfRangeException("numberOfPoints", "must be 1..125");

            byte[] request = new byte[8];
            request[0] = slaveAddress;
            request[1] = ReadHoldingRegistersFunction;
            PutUInt16(request, 2, startAddress);
            PutUInt16(request, 4, numberOfPoints);
            AppendCrc(request, 6);

            lock (_sync)
            {
                CheckDisposed();
                Send(request);
                byte[] answer = ReceiveAnswer(slaveAddress, ReadHoldingRegistersFunction, 5 + 2 * numberOfPoints);
                if (answer[2] != 2 * numberOfPoints)
                    throw new IOException(string.Format(
                        "Modbus answer carries {0} data bytes; expected {1}.", answer[2], 2 * numberOfPoints));

                short[] values = new short[numberOfPoints];
                for (int i = 0; i < numberOfPoints; i++)
                    values[i] = (short)((answer[3 + 2 * i] << 8) | answer[4 + 2 * i]);
                return values;
            }
        }

        /// <summary>Function 0x03 on a worker thread; see <see cref="ReadHoldingRegisters"/>.</summary>
        public Task<short[]> ReadHoldingRegistersAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return Task.Run(() => ReadHoldingRegisters(slaveAddress, startAddress, numberOfPoints));
        }

        /// <summary>
        /// Function 0x10: writes <paramref name="data"/> (1..123 registers) from
        /// <paramref name="startAddress"/>. Errors as for <see cref="ReadHoldingRegisters"/>.
        /// A write to slave address 0 (broadcast) expects no answer.
        /// </summary>
        public void WriteMultipleRegisters(byte slaveAddress, ushort startAddress, short[] data)
        {
            if (data == null) throw new ArgumentNullException("data");
            if (data.Length < 1 || data.Length > 123)
                throw new ArgumentOutOfRangeException("data", "must hold 1..123 registers");

            int count = data.Length;
            byte[] request = new byte[9 + 2 * count];
            request[0] = slaveAddress;
            request[1] = WriteMultipleRegistersFunction;
            PutUInt16(request, 2, startAddress);
            PutUInt16(request, 4, (ushort)count);
            request[6] = (byte)(2 * count);
            for (int i = 0; i < count; i++)
                PutUInt16(request, 7 + 2 * i, (ushort)data[i]);
            AppendCrc(request, 7 + 2 * count);

            lock (_sync)
            {
                CheckDisposed();
                Send(request);
                if (slaveAddress == 0) return;

                byte[] answer = ReceiveAnswer(slaveAddress, WriteMultipleRegistersFunction, 8);
                ushort echoedAddress = (ushort)((answer[2] << 8) | answer[3]);
                ushort echoedCount = (ushort)((answer[4] << 8) | answer[5]);
                if (echoedAddress != startAddress || echoedCount != count)
                    throw new IOException(string.Format(
                        "Modbus answer echoes address {0} x{1}; expected {2} x{3}.",
                        echoedAddress, echoedCount, startAddress, count));
            }
        }

        /// <summary>Marks the master as disposed. The serial port stays open: the caller owns it.</summary>
        public void Dispose()
        {
            lock (_sync)
            {
                _disposed = true;
            }
        }

        private void CheckDisposed()
        {
            if (_disposed) throw new ObjectDisposedException(GetType().Name);
        }

        private void Send(byte[] request)
        {
            // A late answer to an earlier request must not be taken for this one's.
            _port.DiscardInBuffer();
            _port.Write(request, 0, request.Length);
        }

        /// <summary>
        /// Reads one answer: <paramref name="normalLength"/> bytes for a normal answer, 5 for an
        /// exception answer. The third byte tells which, so the first three are read first.
        /// </summary>
        private byte[] ReceiveAnswer(byte slaveAddress, byte function, int normalLength)
        {
            byte[] head = new byte[3];
            ReadExactly(head, 0, 3);

            if (head[0] != slaveAddress)
                throw Malformed(string.Format("Modbus answer is from slave {0}; expected {1}.", head[0], slaveAddress));

            int length;
            if (head[1] == function) length = normalLength;
            else if (head[1] == (byte)(function | 0x80)) length = 5;
            else
                throw Malformed(string.Format("Modbus answer has function 0x{0:X2}; expected 0x{1:X2}.", head[1], function));

            byte[] answer = new byte[length];
            Buffer.BlockCopy(head, 0, answer, 0, 3);
            ReadExactly(answer, 3, length - 3);

            ushort crc = Crc.CalcCrc16(answer, 0, length - 2);
            if (answer[length - 2] != (byte)(crc & 0xFF) || answer[length - 1] != (byte)(crc >> 8))
                throw new IOException(string.Format(
                    "Modbus answer has a bad CRC: received {0:X2}{1:X2}, computed {2:X2}{3:X2} (low byte first).",
                    answer[length - 2], answer[length - 1], crc & 0xFF, crc >> 8));

            if (head[1] != function)
                throw new SlaveException(slaveAddress, function, answer[2]);
            return answer;
        }

        private IOException Malformed(string message)
        {
            // Whatever else follows belongs to the same bad answer.
            try { _port.DiscardInBuffer(); } catch (Exception) { }
            return new IOException(message);
        }

        /// <summary>Reads exactly <paramref name="count"/> bytes; SerialPort.Read throws TimeoutException after ReadTimeout.</summary>
        private void ReadExactly(byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                int n = _port.Read(buffer, offset, count);
                if (n <= 0) throw new TimeoutException("The Modbus answer did not arrive in time.");
                offset += n;
                count -= n;
            }
        }

        private static void PutUInt16(byte[] buffer, int offset, ushort value)
        {
            buffer[offset] = (byte)(value >> 8);
            buffer[offset + 1] = (byte)(value & 0xFF);
        }

        private static void AppendCrc(byte[] frame, int length)
        {
            ushort crc = Crc.CalcCrc16(frame, 0, length);
            frame[length] = (byte)(crc & 0xFF);
            frame[length + 1] = (byte)(crc >> 8);
        }
    }
}
