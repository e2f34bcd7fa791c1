// Stands in for the Modbus library that the NortaVex program names (using Modbus;), which no
// package registry serves. Only what the program uses is here.
using System;

namespace Modbus
{
    /// <summary>
    /// Thrown when the slave answers a request with a Modbus exception reply (function code with
    /// the 0x80 bit set). <see cref="SlaveExceptionCode"/> is the code it sent, e.g. 2 for an
    /// illegal data address.
    /// </summary>
    public class SlaveException : Exception
    {
        internal SlaveException(byte slaveAddress, byte functionCode, byte exceptionCode)
            : base(string.Format("Slave {0} answered function 0x{1:X2} with exception code {2} ({3}).",
                slaveAddress, functionCode, exceptionCode, Describe(exceptionCode)))
        {
            SlaveExceptionCode = exceptionCode;
        }

        /// <summary>The exception code from the slave's reply.</summary>
        public byte SlaveExceptionCode { get; private set; }

        private static string Describe(byte code)
        {
            switch (code)
            {
                case 1: return "illegal function";
                case 2: return "illegal data address";
                case 3: return "illegal data value";
                case 4: return "slave device failure";
                case 5: return "acknowledge";
                case 6: return "slave device busy";
                default: return "unknown";
            }
        }
    }
}
