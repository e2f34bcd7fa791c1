using System;
using System.Linq;
using System.Text;
using telvenia.util;
using telvenia.compiler;

namespace telvenia.io
{
    /// <summary>
    /// 提供仪表类硬件通信流的缓冲读写的功能的类；
    /// </summary>
    public class hwStream : BufferStream
    {
        private BitCompiler m_compiler;
    
        /// <summary>
        /// 初始化类的新实例并设置其容量；
        /// </summary>
        /// <param name="_capacity">此流所能容纳的最大字节数；</param>
        public hwStream(int _capacity) : base(_capacity)
        {
            m_compiler = new BitCompiler();
        }

        /// <summary>
        /// 从端口读取并将其写入内存中；
        /// </summary>
        /// <param name="_adapter">端口对象；</param>
        public void ReceiveFrom(System.IO.Ports.SerialPort _adapter)
        {
            // Everything pending on the port is read straight into the buffer after its current
            // Count, as the overload with a count reads that many.
            this.ReceiveFrom(_adapter, _adapter.BytesToRead);
        }
        /// <summary>
        /// 从端口读取并将其写入内存中；
        /// </summary>
        /// <param name="_adapter">端口对象；</param>
        /// <param name="_count">要读取的字节数；</param>
        public void ReceiveFrom(System.IO.Ports.SerialPort _adapter, int _count)
        {
            // The buffer grows for the bytes; past its largest size the rest stays on the port.
            this.Capacity = this.Count + _count;
            if (_count > this.FreeLength)
                _count = this.FreeLength;
            // Count grows by the value returned from SerialPort.Read, which can be smaller than
            // the number requested.
            this.AddVirtualBytes(_adapter.Read(this.BaseBuffer, this.Count, _count));
        }

        /// <summary>
        /// 将指定的表达式写入数据缓冲区;
        /// </summary>
        /// <param name="_expression">表达式; </param>
        public void WriteExpression(string _expression)
        {
            // The expression compiler takes this stream's byte order on every call, so changing
            // Endian later still applies to the next expression.
            m_compiler.Endian = this.Endian;
            byte[] data = m_compiler.GetBytes(_expression);
            // A null result means the expression or hex text produced no bytes, and nothing is
            // written.
            if( data == null )
            {
                return;
            }
            Write(data);
        }
        /// <summary>
        /// 将指定的16进制字符串写入数据缓冲区;
        /// </summary>
        /// <param name="_hexValues">16进制字符串; </param>
        /// <param name="_separatorChar">分割该16进制字符串的分割符; </param>
        public void WriteHexBytes( string _hexValues, char _separatorChar ) 
        {
            byte[] data = Bits.SpliteHex(_hexValues, _separatorChar);
            if( data == null )
            {
                return;
            }
            Write(data);
        }
        
    }
}
