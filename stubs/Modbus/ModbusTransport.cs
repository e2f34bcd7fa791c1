// Stands in for the Modbus library that the NortaVex program names (using Modbus;), which no
// package registry serves. Only what the program uses is here.
using System.IO.Ports;

namespace Modbus
{
    /// <summary>
    /// The transport of a <see cref="Device.ModbusSerialMaster"/>. Its timeouts are the timeouts
    /// of the serial port the master was created on (in milliseconds; SerialPort.InfiniteTimeout
    /// is -1), so setting them here sets them on the port.
    /// </summary>
    public class ModbusTransport
    {
        private readonly SerialPort _port;

        internal ModbusTransport(SerialPort port)
        {
            _port = port;
        }

        /// <summary>How long a read waits for the answer's bytes (SerialPort.ReadTimeout).</summary>
        public int ReadTimeout
        {
            get { return _port.ReadTimeout; }
            set { _port.ReadTimeout = value; }
        }

        /// <summary>How long a write of a request may take (SerialPort.WriteTimeout).</summary>
        public int WriteTimeout
        {
            get { return _port.WriteTimeout; }
            set { _port.WriteTimeout = value; }
        }
    }
}
