/*
 * Wraps a System.IO.Ports.SerialPort for talking to instrument hardware. hwPortConfig holds the
 * port settings (default 19200 baud, 8 data bits, no parity, one stop bit) and can save them to or
 * load them from an INI file. hwPortTran keeps a stack of int command codes and a run state. On
 * every serial DataReceived event hwPort reads up to 4096 bytes, offers a copy to its own
 * DataReceived handlers, and appends the bytes to the receive hwStream unless a handler marks them
 * Handled. Outgoing bytes go through Send, where a lock serializes writes and optionally waits
 * SendInterval milliseconds after the previous write. Open failures are recorded in an Exception2
 * that ErrorCode and ErrorMessage expose.
 */
using System;
using System.IO.Ports;
using System.ComponentModel;
using telvenia.collections.concurrent;
using telvenia.util;

namespace telvenia.io
{
    /// <summary>
    /// 仪表端口配置;
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced), Browsable(false)]
    public class hwPortConfig
    {
        /// <summary>
        /// Port name, or an empty string when the machine reports no serial ports.
        /// </summary>
        private String m_port;
        private int m_rate;
        private Parity m_parity;
        private int m_databits;
        private StopBits m_stopbits;

        /// <summary>
        /// 构造方法;
        /// </summary>
        public hwPortConfig() 
        {
            // The default is the first name returned by SerialPort.GetPortNames, taken in whatever
            // order the system lists them.
            m_port = this.GetDefaultPort();
            m_rate = 19200;
            m_parity = Parity.None;
            m_stopbits = StopBits.One;
            m_databits = 8;
        }
        /// <summary>
        /// 释放资源;
        /// </summary>
        public void Dispose() { }

        /// <summary>
        /// 获取或设置串口端口名称;
        /// </summary>
        public String PortName
        {
            get { return m_port; }
            set
            {
                // Null or empty names are ignored, so the previous name is kept.
                if (!string.IsNullOrEmpty(value))
                {
                    m_port = value;
                }
            }
        }
        /// <summary>
        /// 获取或设置端口的波特率;
        /// </summary>
        public int Rate
        {
            get { return m_rate; }
            set
            {
                // No validation is done here; an unsupported baud rate only fails later, when
                // SerialPort applies it in hwPort.OpenCore.
                m_rate = value;
            }
        }
        /// <summary>
        /// 获取或设置输入和输出缓冲区的奇偶校验和错误协议。
        /// </summary>
        public Parity Parity
        {
            get { return m_parity; }
            set
            {
                m_parity = value;
            }
        }
        /// <summary>
        /// 获取或设置标准数据位，大于等于5小于等于8;
        /// </summary>
        public int DataBits
        {
            get { return m_databits; }
            set
            {
                // Values outside 5..8 are ignored. Example: setting 9 leaves the previous value, 8
                // by default, in place.
                if( (value < 5) || (value > 8) )
                {
                    return;
                }
                m_databits = value;
            }
        }
        /// <summary>
        /// 获取或设置每个已传输字节的标准停止位数。
        /// </summary>
        public StopBits StopBits
        {
            get { return m_stopbits; }
            set
            {
                m_stopbits = value;
            }
        }
        /// <summary>
        /// 获取此对象的副本;
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced), Browsable(false)]
        public hwPortConfig Clone()
        {
            // The new instance first runs the constructor, which enumerates the system's ports.
            // Its fields are then overwritten directly, bypassing the setters, so even an empty
            // port name is copied as it is.
            hwPortConfig copy = new hwPortConfig();
            copy.m_port = m_port;
            copy.m_rate = m_rate;
            copy.m_parity = m_parity;
            copy.m_databits = m_databits;
            copy.m_stopbits = m_stopbits;

            return copy;
        }
        /// <summary>
        /// 将此对象的数据设置到另一对象中;
        /// </summary>
        /// <param name="_obj">一个hwPortConfig对象;</param>
        [EditorBrowsable(EditorBrowsableState.Advanced), Browsable(false)]
        public void CopyTo(hwPortConfig _obj)
        {
            // Goes through the target's setters, so an empty port name or an out-of-range data bit
            // count leaves the target's value unchanged.
            _obj.PortName = m_port;
            _obj.Rate = m_rate;
            _obj.Parity = m_parity;
            _obj.DataBits = m_databits;
            _obj.StopBits = m_stopbits;
        }
        /// <summary>
        /// 获取默认的端口名称;
        /// </summary>
        private string GetDefaultPort()
        {
            String[] ports = SerialPort.GetPortNames();
            // With no ports present the default name is an empty string, so hwPort.OpenCore fails
            // its existence check until a real name is set.
            if ((ports == null) || (ports.Length == 0))
            {
                ports = null;
                return string.Empty;
            }
            return ports[0];
        }
        /// <summary>
        /// 一次性设置端串口端口属性; _parity 通常为 Parity.None;
        /// </summary>
        public void Set(string _portName, int _rate, Parity _parity)
        {
            // Null or empty names keep the current port; rate and parity are always applied.
            if (!string.IsNullOrEmpty(_portName))
            {
                PortName = _portName;
            }
            this.Rate = _rate;
            this.Parity = _parity;
        }
        /// <summary>
        /// 一次性设置端串口端口属性;
        /// </summary>
        public void Set(string _portName, int _rate, Parity _parity, int _dataBits, StopBits _stopBits)
        {
            if (!string.IsNullOrEmpty(_portName))
            {
                PortName = _portName;
            }
            this.Rate = _rate;
            this.Parity = _parity;
            // Assigned through the setter, so a value outside 5..8 is dropped silently.
            this.DataBits = _dataBits;
            this.StopBits = _stopBits;
        }
        /// <summary>
        /// 将此对象的当前数据保存到apppath/option/myport.ini;
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced), Browsable(false)]
        public void Save()
        {
            // The path depends on the process working directory, which can differ from the folder
            // the program was started from. The option folder is created when it is missing.
            string path = System.Environment.CurrentDirectory + "\\option";
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }
            path = path + "\\myport.ini";
            this.Save(path);
        }
        /// <summary>
        /// 将此对象的当前数据保存到一指定的ini格式的文件中;
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced), Browsable(false)]
        public void Save(string _filename)
        {
            IniStream ini = new IniStream();
            ini.Write("port", "name", m_port);
            ini.Write("port", "rate", m_rate.ToString());
            // Enums are stored as their integer values. Example: Parity.Even is saved as 2 and
            // StopBits.One as 1, and Load converts them back with Enum.IsDefined checks.
            ini.Write("port", "parity", ((int)m_parity).ToString("d"));
            ini.Write("port", "databits", m_databits.ToString());
            ini.Write("port", "stopbits", ((int)m_stopbits).ToString("d"));

            // All five keys go into the section "port" of the given file.
            ini.Save(_filename);
            ini.Dispose();
            ini = null;
        }
        /// <summary>
        /// 从路径 apppath/option/myport.ini 所表示的文件中读取数据并设置此对象;
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced), Browsable(false)]
        public void Load()
        {
            this.Load(System.Environment.CurrentDirectory + "\\option\\myport.ini");
        }
        /// <summary>
        /// 从一指定ini格式的文件中读取数据并设置此对象;
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced), Browsable(false)]
        public void Load(string _filename)
        {
            // A missing file leaves every setting as it was.
            if (!System.IO.File.Exists(_filename))
            {
                return;
            }
            string port;
            int rate;
            int parity;
            int databits;
            int stopbits;
            IniStream ini = new IniStream();
            ini.Open(_filename);
            port = ini.Read("port", "name");
            // The fallbacks 19200, 0, 8 and 1 give 19200 baud, Parity.None, 8 data bits and
            // StopBits.One when a key is absent.
            rate = ini.ReadInt32("port", "rate", 19200);
            parity = ini.ReadInt32("port", "parity", 0);
            databits = ini.ReadInt32("port", "databits", 8);
            stopbits = ini.ReadInt32("port", "stopbits", 1);
            ini.Dispose();
            ini = null;

            // Values are stored directly rather than through the setters, each with its own check
            // below.
            m_port = port;
            if (string.IsNullOrEmpty(m_port))
            {
                // An empty or absent name falls back to the first system port, or stays empty if
                // there is none.
                m_port = GetDefaultPort();
            }
            m_rate = rate;
            // Undefined parity numbers, such as 7, keep the current parity.
            if (Enum.IsDefined(typeof(Parity), parity))
            {
                m_parity = (Parity)parity;
            }
            // Out-of-range data bits keep the current value, the same rule as the DataBits setter.
            if ((databits >= 5) && (databits <= 8))
            {
                m_databits = databits;
            }
            // Undefined stop-bit numbers keep the current setting.
            if (Enum.IsDefined(typeof(StopBits), stopbits))
            {
                m_stopbits = (StopBits)stopbits;
            }
        }
        /// <summary>
        /// 输出字符串，格式为：端口名称, 波特率, 奇偶校验, 数据位, 停止位;
        /// </summary>
        public override string ToString()
        {
            // Example output: "COM1, 19200, None, 8, One", with the enums printed by name.
            return string.Format("{0}, {1}, {2}, {3}, {4}",
                PortName, Rate, Parity, DataBits, StopBits);
        }
    }

    /// <summary>
    /// 提供对仪表类硬件通信端口的指令传输的访问权限的类;
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
    public class hwPortTran
    {
        /// <summary>
        /// Pending command codes. Peek, Check and Remove all work on the top entry.
        /// </summary>
        private AsyncStack<int> m_trans;
        /// <summary>
        /// Run state, read and set through RunState; hwPort.RunState forwards to it.
        /// </summary>
        private AsyncState m_runState;
        /// <summary>
        /// 初始化实例;
        /// </summary>
        internal hwPortTran( )
        {
            m_trans = new AsyncStack<int>();
            m_runState = new AsyncState( );
        }
        /// <summary>
        /// 获取或设置一个值指示运行状态;
        /// </summary>
        public State RunState
        {
            get { return m_runState.Value; }
            set { m_runState.Set(value); }
        }
        /// <summary>
        /// 增加一个指令;
        /// </summary>
        public void Add(int _value)
        {
            m_trans.Add(_value);
        }
        /// <summary>
        /// 同退出一个指令;
        /// </summary>
        public void Remove()
        {
            int value = 0;
            // The popped value is discarded. On an empty stack nothing happens.
            m_trans.TryPop(out value);
        }
        /// <summary>
        /// 清除所有指令;
        /// </summary>
        public void RemoveAll()
        {
            m_trans.Clear();
        }
        /// <summary>
        /// 校验栈顶的指令是否为指定的字符;
        /// </summary>
        /// <param name="_tran">指令字符; </param>
        public bool Check(int _tran)
        {
            // Because Peek returns 0 for an empty stack, Check(0) is true when no command is
            // pending.
            if( Peek() == _tran )
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 返回位于栈顶部的对象，但不将其移除;
        /// </summary>
        public int Peek()
        {
            // Returns 0 both for an empty stack and for a stored 0; callers cannot tell the two
            // apart.
            int val = 0;
            if (m_trans.TryPeek(out val))
            {
                return val;
            }
            return 0;
        }
    }

    /// <summary>
    /// 表示为串口提供数据; 此对象在串口成功接收到数据时抛出;
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
    public class hwPortDataEventArgs : EventArgs
    {
        /// <summary>
        /// 数据;
        /// </summary>
        public byte[] Data
        {
            get;
            private set;
        }
        /// <summary>
        /// 数据长度;
        /// </summary>
        public int DataLength
        {
            get;
            private set;
        }
        /// <summary>
        /// 获取或设置一个值，指示本事件是否已经被处理;
        /// 若为true，端口将不会自动接收数据处理，需要外部接收;
        /// 默认值为false;
        /// </summary>
        public bool Handled
        {
            get;
            set;
        }
        /// <summary>
        /// 获取或设置与此事件关联的应用程序定义的对象;
        /// </summary>
        public object Tag
        {
            get;
            set;
        }
        /// <summary>
        /// 构造方法;
        /// </summary>
        /// <param name="_data">一个操作数据;</param>
        internal hwPortDataEventArgs(byte[] _data)
        {
            // Handlers get their own copy of the received bytes, sized to the exact count read.
            this.Data = _data;
            // A null array is reported as length 0.
            this.DataLength = _data != null ? _data.Length : 0;

            // False means hwPort also appends the bytes to its receive buffer after the handlers
            // return; a handler sets it to true to keep them out.
            this.Handled = false;
            this.Tag = null;
        }
    }
    
    /// <summary>
    /// 表示为串口提供数据; 此对象在串口关闭或打开成功时抛出;
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
    public class hwPortStateEventArgs
    {
        /// <summary>
        /// 获取状态; true为打开状态;
        /// </summary>
        public bool State
        {
            get;
            private set;
        }
        /// <summary>
        /// 构造方法;
        /// </summary>
        /// <param name="_state">新状态;</param>
        internal hwPortStateEventArgs(bool _state)
        {
            // True after a successful open, false after Close.
            this.State = _state;
        }
    }
    /// <summary>
    /// 提供对仪表类硬件通信端口的访问权限的类;
    /// </summary>
    public class hwPort 
    {
        /// <summary>
        /// 存储有限异常的信息的异常类;
        /// </summary>
        private telvenia.util.Exception2 m_excep;

        #region field

        /// <summary>
        /// 描述要附加到此端口的流;
        /// </summary>
        private hwStream m_bswrite;
        /// <summary>
        /// 描述要附加到此端口的流;
        /// </summary>
        private hwStream m_bsread;
        /// <summary>
        /// 端口对象;
        /// </summary>
        private SerialPort m_port;
        /// <summary>
        /// 端口配置;
        /// </summary>
        private hwPortConfig m_portconfig;
        /// <summary>
        /// 字节顺序;
        /// </summary>
        private telvenia.util.Endian m_endian;
        /// <summary>
        /// 端口的传输控制;
        /// </summary>
        private hwPortTran m_tran;
        /// <summary>
        /// 接收数据的缓冲区;
        /// </summary>
        private byte[] m_buffRece;
        /// <summary>
        /// 接收的最大字节数;
        /// </summary>
        private const int RECEIVE_BUFFER_LENGTH = 4096;

        #endregion

        #region error

        /// <summary>
        /// 获取有限异常的错误信息; 一般为返回不成功才调用;
        /// </summary>
        public string ErrorMessage
        {
            // Message of the recorded error. OpenCore clears the record before each open attempt.
            get { return m_excep.Message; }
        }
        /// <summary>
        /// 获取有限异常的错误代号,成功操作后,本属性一定是 0;
        /// </summary>
        public int ErrorCode
        {
            // Code of the recorded error. OpenCore records failures with code 1.
            get { return m_excep.Code; }
        }
        /// <summary>
        /// 追加产生的有限异常的信息; - 使用上一个操作有限异常;
        /// </summary>
        protected void ThrowErr()
        {
            m_excep.Add();
        }
        /// <summary>
        /// 追加产生的有限异常的信息;
        /// </summary>
        protected void ThrowErr(int _code, string _message)
        {
            m_excep.Add(_code, _message);
        }

        #endregion

        /// <summary>
        /// 表示将处理收到数据的方法;
        /// </summary>
        [Description("接收到数据时抛出的事件;")]
        public event DataReceivedEventHandler DataReceived;
        /// <summary>
        /// Runs for each SerialPort.DataReceived event, which SerialPort raises on a secondary
        /// thread, so the DataReceived handlers here run on that thread too.
        /// </summary>
        private void ReceiveDataCore()
        {
            try
            {
                // BytesToRead counts the bytes waiting in the driver's input buffer.
                int readCount = m_port.BytesToRead;
                if (readCount == 0)
                {
                    return;
                }

                //防止读取数据长度超出缓存大小;
                if (readCount > RECEIVE_BUFFER_LENGTH)
                {
                    // At most 4096 bytes are taken per event. Example: with 5000 pending, 4096 are
                    // read and the other 904 wait for the next event or a Receive call.
                    readCount = RECEIVE_BUFFER_LENGTH;
                }
                // SerialPort.Read can return fewer bytes than asked, so the actual count replaces
                // the requested one.
                readCount = m_port.Read(m_buffRece, 0, readCount);

                //接收的数据发送到对应的连接对象;
                if (DataReceived != null)
                {
                    //一次性接收的数据需要作为缓存数据;
                    byte[] data = new byte[readCount];
                    System.Buffer.BlockCopy(m_buffRece, 0, data, 0, readCount);
                    hwPortDataEventArgs e = new hwPortDataEventArgs(data);

                    // Handlers run synchronously here, before anything goes into the receive
                    // buffer.
                    DataReceived(this, e);

                    //如果接收到的数据没有被处理，存储在缓存中;
                    if (!e.Handled)
                    {
                        // Appends from the shared scratch array rather than the copy, which holds
                        // the same bytes.
                        m_bsread.Write(m_buffRece, 0, readCount);
                    }
                }
                else
                {
                    // With no subscribers, every received byte goes into the receive buffer.
                    m_bsread.Write(m_buffRece, 0, readCount);
                }
            }
            catch { }
        }

        /// <summary>
        /// 表示将处理端口关闭或者打开的方法;
        /// </summary>
        [Description("端口打开或关闭时抛出的事件;")]
        public event PortStateChangedEventHandler PortStateChanged;


        /// <summary>
        /// 获取此台机器所有端口的端口名称字符串数组;
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced), Browsable(false)]
        public static string[] GetPorts()
        {
            return SerialPort.GetPortNames();
        }
        /// <summary>
        /// 获取该仪表设备支持的波特率;
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced), Browsable(false)]
        public static int[] GetRates()
        {
            // Fixed list returned as given; it does not query the hardware.
            int[] rates = { 300, 600, 1200, 2400, 4800, 9600, 19200, 38400, 57600, 64000, 76800, 128000, 115200, 256000 };
            return rates;
        }


        /// <summary>
        /// 构造方法;
        /// </summary>
        public hwPort( ) : this(1024 * 16, 1024 * 16)
        {
        }
        /// <summary>
        /// Time of the last completed write, used by Send to space writes. It starts at
        /// construction time, so a send made within SendInterval of construction also waits.
        /// </summary>
        private DateTime m_lastSendTime = DateTime.Now;
        /// <summary>
        /// Serializes Send, so the interval check, the write and the timestamp update act as one
        /// step across threads.
        /// </summary>
        private object m_asyncSendLock = new object();

        /// <summary>
        /// 构造方法;
        /// </summary>
        /// <param name="_writeBufferSize">发送数据缓冲区的初始容量;</param>
        /// <param name="_readBufferSize">接收数据缓冲区的初始容量;</param>
        public hwPort( int _writeBufferSize, int _readBufferSize )
        {
            //初始化缓存;
            if (_readBufferSize >= 128 && _readBufferSize <= ( 1024 * 1024 * 1))
            {
                // Sizes outside 128 bytes to 1 MiB fall back to 16 KiB. Example: hwPort(64,
                // 2000000) gets 16384 bytes for both buffers.
                m_bsread = new hwStream(_readBufferSize);
            }
            else
            {
                m_bsread = new hwStream(1024 * 16);
            }

            if (_writeBufferSize >= 128 && _writeBufferSize <= (1024 * 1024))
            {
                m_bswrite = new hwStream(_writeBufferSize);
            }
            else
            {
                m_bswrite = new hwStream(1024 * 16);
            }

            // Scratch array reused by every receive event; its length caps each read at 4096
            // bytes.
            m_buffRece = new byte[hwPort.RECEIVE_BUFFER_LENGTH];
            // Both buffers start little-endian; the Endian setter keeps them in step afterwards.
            m_endian = Endian.Little;
            m_bswrite.Endian = m_endian;
            m_bsread.Endian = m_endian;

            m_port = new SerialPort();
            // Subscribing here makes incoming data flow into ReceiveDataCore without any polling.
            m_port.DataReceived += new SerialDataReceivedEventHandler(m_port_DataReceived);

            m_portconfig = new hwPortConfig();
            m_excep = new Exception2();
            m_tran = new hwPortTran();
            // Zero disables the wait between sends.
            this.SendInterval = 0;
        }
        /// <summary>
        /// 获取仪表端口的传输控制类对象;
        /// </summary>
        public hwPortTran Trans
        {
            get { return this.m_tran; }
        }
        private void m_port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Only forwards to ReceiveDataCore.
            this.ReceiveDataCore();
        }

        /// <summary>
        /// 释放非托管资源;
        /// </summary>
        public void Dispose()
        {
            //关闭端口;
            Close();

            // Close runs first, so PortStateChanged fires if the port was open. Both buffers are
            // then disposed and set to null.
            m_bsread.Dispose();
            m_bsread = null;
            m_bswrite.Dispose();
            m_bswrite = null;
        }
        private bool PortIsExist(string _portname)
        {
            // Null or empty names count as absent.
            if (string.IsNullOrEmpty(_portname))
            {
                return false;
            }
            String[] ports = SerialPort.GetPortNames();
            foreach (String item in ports)
            {
                // Ordinal, case-sensitive match. Example: "com1" does not match a system name
                // "COM1".
                if (item == _portname)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 打开端口;
        /// </summary>
        public bool Open()
        {
            // An already open port returns true without applying any changed config.
            if (m_port.IsOpen)
            {
                return true;
            }

            // Uses the stored config, which callers may have edited through PortConfig.
            return OpenCore(m_portconfig);
        }
        /// <summary>
        /// 打开端口;
        /// </summary>
        public bool Open(string _portname, int _rate, Parity _parity)
        {
            // Closes any open port first so the new settings take effect on the next open.
            Close();

            // Goes through the config setters, so an empty name keeps the previous one and invalid
            // data bits are dropped.
            m_portconfig.PortName = _portname;
            m_portconfig.Rate = _rate;
            m_portconfig.Parity = _parity;
            // This overload always uses 8 data bits and one stop bit.
            m_portconfig.DataBits = 8;
            m_portconfig.StopBits = StopBits.One;
            return OpenCore(m_portconfig);
        }
        /// <summary>
        /// 打开端口;
        /// </summary>
        /// <param name="_portname">端口名称; </param>
        /// <param name="_rate">波特率; 600，1200，2400，4800，9600，115200</param>
        /// <param name="_parity">奇偶校验码; Parity</param>
        /// <param name="_databits">数据位; 5,6,7,8</param>
        /// <param name="_stopbits">停止位; StopBits.OnePointFive, StopBits.Two, StopBits.One, StopBits.None</param>
        public bool Open(string _portname, int _rate, Parity _parity, int _databits, StopBits _stopbits)
        {
            Close();

            m_portconfig.PortName = _portname;
            m_portconfig.Rate = _rate;
            m_portconfig.Parity = _parity;
            m_portconfig.DataBits = _databits;
            m_portconfig.StopBits = _stopbits;
            return OpenCore(m_portconfig);
        }

        /// <summary>
        /// 打开端口的核心;
        /// </summary>
        private bool OpenCore(hwPortConfig _config)
        {
            // A name missing from the system list returns false without touching the error record,
            // so ErrorCode still holds whatever it held before.
            if (!PortIsExist(_config.PortName))
            {
                return false;
            }

            m_excep.Clear();
            try
            {
                // Every setting is copied onto the SerialPort before Open, so the port opens with
                // the full config.
                m_port.PortName = _config.PortName;
                m_port.BaudRate = _config.Rate;
                m_port.Parity = _config.Parity;
                m_port.DataBits = _config.DataBits;
                m_port.StopBits = _config.StopBits;
                m_port.Open();
                if (PortStateChanged != null)
                {
                    // Raised before returning, so handlers see the port already open.
                    PortStateChanged(new hwPortStateEventArgs(true));
                }
                return m_port.IsOpen;
            }
            catch (Exception ex) 
            {
                // Any failure from the settings or from Open, such as a port in use, is recorded
                // with code 1 and returns false.
                ThrowErr(1, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 关闭端口;
        /// </summary>
        public void Close()
        {
            // Closing a port that is already closed does nothing and raises no event.
            if (!m_port.IsOpen)
            {
                return;
            }
            m_port.Close();
            if (PortStateChanged != null)
            {
                PortStateChanged(new hwPortStateEventArgs(false));
            }
        }
        
        /// <summary>
        /// 获取端口状态;
        /// </summary>
        public bool IsOpen
        {
            get { return m_port.IsOpen; }
        }
        /// <summary>
        /// 获取或设置端口运行状态; 指定端口是否处于调度状态( 暂停, 运行, 正在监视 );
        /// </summary>
        public State RunState
        {
            get { return m_tran.RunState; }
            set { m_tran.RunState = value; }
        }
        /// <summary>
        /// 获取或设置字节顺序;默认值为 Endian.Little; 此项设置会影响传输的
        /// 效率(2011.1.15);
        /// </summary>
        public Endian Endian
        {
            get { return m_endian; }
            set
            {
                // Values that are not defined members of the enum are ignored.
                if ( !Enum.IsDefined(typeof(Endian), value) )
                {
                    return;
                }
                m_endian = value;
                // Both buffers take the new order, so values written to and read from them are
                // encoded the same way.
                m_bsread.Endian = m_endian;
                m_bswrite.Endian = m_endian;
            }
        }

        /// <summary>
        /// 所有端口配置;
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Advanced)]
        public hwPortConfig PortConfig
        {
            get { return m_portconfig; }
        }
        /// <summary>
        /// 获取端口名称;
        /// </summary>
        public String PortName
        {
            // Reports the stored config, which can differ from the open port's live settings if
            // PortConfig was changed after opening; the same holds for the getters below.
            get { return m_portconfig.PortName; }
        }
        /// <summary>
        /// 获取波特率;
        /// </summary>
        public int Rate
        {
            get { return m_portconfig.Rate; }
        }
        /// <summary>
        /// 获取奇偶校验码;
        /// </summary>
        public Parity Parity
        {
            get { return m_portconfig.Parity; }
        }
        /// <summary>
        /// 获取数据位; 5,6,7,8;
        /// </summary>
        public int DataBits
        {
            get { return m_portconfig.DataBits; }
        }
        /// <summary>
        /// 获取停止位; StopBits.OnePointFive, StopBits.Two, StopBits.One, StopBits.None;
        /// </summary>
        public StopBits StopBits
        {
            get { return m_portconfig.StopBits; }
        }
        /// <summary>
        /// 放弃缓存数据，收发缓存都会被清空;
        /// </summary>
        public void Discard()
        {
            // Clears the local receive and send buffers and the driver's input and output buffers.
            // The two SerialPort discard calls require the port to be open.
            m_bsread.Clear();
            m_bswrite.Clear();
            m_port.DiscardInBuffer();
            m_port.DiscardOutBuffer();
        }
        /// <summary>
        /// 放弃接收缓存数据;
        /// </summary>
        public void DiscardReceiveBuffer()
        {
            // Clears received bytes in the local buffer and in the driver.
            m_bsread.Clear();
            m_port.DiscardInBuffer();
        }
        /// <summary>
        /// 放弃发送缓存数据;
        /// </summary>
        public void DiscardSendBuffer()
        {
            // Clears the local send buffer and any bytes the driver has not yet sent.
            m_bswrite.Clear();
            m_port.DiscardOutBuffer();
        }
        /// <summary>
        /// 获取或设置2次发送的间隔;
        /// 仅仅为调用 SendAsync Send Send(byte[]) 方法发送数据控制作用,
        /// 对调用 port.Port 的 write 方法无效; 单位是(毫秒);
        /// 使用该值可以防止因发送过快,导致没有接收到上一条指令的响应,
        /// 而产生连续的指令丢失;
        /// 当仪表运行较慢或要求通信准确性时可设置该值;
        /// 默认为0,即不插入等待;
        /// </summary>
        public int SendInterval { get; set; }

        /// <summary>
        /// 获取发送数据缓冲区中的字节数;
        /// </summary>
        public int SendBufferCount
        {
            get { return m_bswrite.Count; }
        }
        /// <summary>
        /// 获取发送数据与此端口相关的字节缓冲;
        /// </summary>
        public BufferStream SendBuffer
        {
            // Callers fill this buffer and then call Send() to transmit its contents.
            get { return m_bswrite; }
        }

        /// <summary>
        /// 启动线程发送指定字节数组的字节;
        /// </summary>
        public void SendAsync(byte[] _data)
        {
            // Null or empty arrays start no thread.
            if( _data == null || _data.Length == 0 )
            {
                return;
            }
            // A foreground thread is used, so a pending send keeps the process alive until it
            // finishes. Ordering between several SendAsync calls is not guaranteed, but the lock
            // in Send keeps each write whole and applies the interval. A failed write (the port
            // closed, for example) is kept in ErrorCode and ErrorMessage.
            System.Threading.Thread th = new System.Threading.Thread(delegate()
            {
                try
                {
                    Send(_data, 0, _data.Length);
                }
                catch (Exception ex)
                {
                    m_excep.Add(ex.Message);
                }
            });
            th.IsBackground = false;
            th.Start();
        }
        /// <summary>
        /// 通过指定的端口发送数据;
        /// </summary>
        /// <param name="_data">一个字节数组;</param>
        public void Send(byte[] _data)
        {
            // Null or empty arrays return without a write.
            if( _data == null || _data.Length == 0 )
            {
                return;
            }
            Send(_data, 0, _data.Length);
        }
        /// <summary>
        /// 通过指定的端口发送数据;
        /// </summary>
        /// <param name="_data">一个字节数组;</param>
        /// <param name="_index">_data 中发送开始处的从零开始的字节偏移量;</param>
        /// <param name="_count">要发送的字节数;</param>
        public void Send(byte[] _data, int _index, int _count)
        {
            // Only the array is checked; _index and _count go to SerialPort.Write as they are.
            if( _data == null || _data.Length == 0 )
            {
                return;
            }

            lock (m_asyncSendLock)
            {
                //如果连续发送2条指令的时间间隔小于一定的值,就插入等待,
                //防止两条指令的响应缓冲区产生混淆;
                if (SendInterval > 0)
                {
                    // Example: with SendInterval 100 and the last write 30 ms ago, waitTime is 70
                    // and the thread sleeps 70 ms; after 150 ms it is -50 and there is no wait.
                    int waitTime = SendInterval - Convert.ToInt32((DateTime.Now - m_lastSendTime).TotalMilliseconds);
                    if (waitTime > 0)
                    {
                        System.Threading.Thread.Sleep(waitTime);
                    }
                }

                // Exceptions from Write, such as a closed port, propagate to the caller; the lock
                // is still released and the timestamp is not updated.
                m_port.Write(_data, _index, _count);

                // The interval is measured from the end of this write, not from its start.
                m_lastSendTime = DateTime.Now;
            }
        }
        /// <summary>
        /// 通过指定的端口发送数据;
        /// </summary>
        public void Send()
        {
            if( m_bswrite.Count == 0 )
            {
                return;
            }
            // Sends the bytes from 0 to Count of the buffer's backing array. The buffer is not
            // cleared here, so calling Send again resends the same bytes until Discard or
            // DiscardSendBuffer.
            Send(m_bswrite.BaseBuffer, 0, m_bswrite.Count);
        }

        /// <summary>
        /// 获取读取缓冲区中的字节数;
        /// </summary>
        public int ReceiveBufferCount
        {
            // Bytes waiting in the receive buffer, filled by the receive event or by Receive().
            get { return m_bsread.Count; }
        }
        /// <summary>
        /// 获取读取缓冲区中的字节数;
        /// </summary>
        public int ReceivedBytes
        {
            // Same value as ReceiveBufferCount.
            get { return m_bsread.Count; }
        }
        /// <summary>
        /// 获取接收数据与此端口相关的字节缓冲;
        /// </summary>
        public BufferStream ReceiveBuffer
        {
            get { return m_bsread; }
        }
        /// <summary>
        /// 读取端口缓冲区中的数据;
        /// </summary>
        /// <returns>返回读取到的字节数; 端口未打开时返回0;</returns>
        public Int32 Receive()
        {
            if (!m_port.IsOpen)
            {
                return 0;
            }

            // Reads everything the driver holds at this moment, without the 4096-byte cap used by
            // the event path.
            Int32 readDataLength = m_port.BytesToRead;
            if (readDataLength > 0)
            {
                //将数据从互操作端口对象中读取到内存中;
                Int32 count = m_bsread.Count;
                // The buffer may stop growing at its largest size, so the change in Count, not
                // BytesToRead, is returned. Example: Count 10 with 20 pending that all fit gives
                // 30 - 10 = 20.
                m_bsread.ReceiveFrom(m_port, readDataLength);
                readDataLength = m_bsread.Count - count;
            }
            // Returns 0 when nothing was pending.
            return readDataLength;
        }
        /// <summary>
        /// 等待端口数据,直到接收缓冲区中有一定个数的字节;
        /// </summary>
        /// <param name="_count">至少要接收的字节数; </param>
        /// <param name="_times">最长等待时间;</param>
        public void Receive(int _count, int _times)
        {
            if (!m_port.IsOpen)
            {
                return;
            }

            // Only waits: it does not read the port itself and relies on the DataReceived event
            // filling the receive buffer meanwhile. The buffer count is checked every 30 ms.
            int tick = TimeAssist.GetElapseTicks(0);
            int elapsedTicks = 0;

            // Returns at once if the buffer already holds _count bytes or if _times is not
            // positive. No result is returned, so callers check ReceiveBufferCount afterwards.
            while (elapsedTicks < _times && m_bsread.Count < _count)
            {
                System.Threading.Thread.Sleep(30);
                elapsedTicks = TimeAssist.GetElapseTicks(tick);
            }
        }
    }
}
