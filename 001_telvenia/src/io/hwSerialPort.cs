/*
 * Wraps a System.IO.Ports.SerialPort to send raw bytes, GB18030 text or BitCompiler expressions,
 * and to collect replies either on the caller's thread or on background threads. Every write
 * passes through WaitSendInterval under one lock, which spaces consecutive writes. Replies are
 * gathered into a shared 4096-byte buffer by polling BytesToRead every 50 ms, until enough bytes
 * arrive or the timeout runs out. DataProcessMode switches between raising ReceiveData for
 * unsolicited input (Default) and leaving input for a pending command's polling loop (Command).
 * hwPortCommand carries one request, and hwPortReceiveDataEventArgs carries the result to a
 * callback or the event.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Threading;
using System.IO.Ports;
using System.IO;
using telvenia.util;
using telvenia.compiler;


namespace telvenia.io {
    /// <summary>
    /// [ 设备通讯 ] - 串口
    /// </summary> 
    public class hwSerialPort {
        System.IO.Ports.SerialPort m_dev;
        BitCompiler m_comp;
        /// <summary>
        /// Accumulates reply bytes across polls. m_buffNum counts the valid bytes, and GetBuff
        /// copies them out and resets the count to zero.
        /// </summary>
        byte[] m_buff;
        int m_buffNum;
        Endian m_endian;
        /// <summary>
        /// Default reply timeout in ms (500 from the constructor). It is also copied into every
        /// hwPortCommand built by the AsyncSend and AsyncSendText overloads.
        /// </summary>
        int m_timeOut;
        /// <summary>
        /// Minimum gap in ms between consecutive writes, enforced by WaitSendInterval (300 from the
        /// constructor). A value of 0 or below disables the wait.
        /// </summary>
        int m_sendInterval;
        /// <summary>
        /// [通讯机制] - 数据接收事件
        /// </summary>
        public event hwPortReceivedDataEventHandler ReceiveData;
        /// <summary>
        /// [通讯机制] - 数据接收事件
        /// </summary>
        protected virtual void OnReceiveData() {
            // With no subscriber, the waiting bytes are discarded so they are not left in the
            // port's input buffer.
            if (ReceiveData != null){
                byte[] receivedData = ReceiveBytes();
                ReceiveData(new hwPortReceiveDataEventArgs(receivedData));
            } else {
                m_dev.DiscardInBuffer();//若无操作,则放弃
            }
        }

        /// <summary>
        /// [通讯机制] - 数据接收事件
        /// </summary>
        protected virtual void OnReceiveData(byte[] _receData , int _replyTimeOut , hwPortCommand _sendCmd) {
            if (ReceiveData != null) {
                ReceiveData(new hwPortReceiveDataEventArgs(_receData,_replyTimeOut,_sendCmd.Data));
            }
        }

        /// <summary>
        /// Serializes writes, command replies, Read, Close and the discard calls, so only one
        /// exchange uses the port and m_buff at a time.
        /// </summary>
        object m_lockObj = new object();

        /// <summary>
        /// Tick count of the last write, stored as uint. WaitSendInterval subtracts it from the
        /// current tick count to get the time since that write.
        /// </summary>
        uint m_sendTime = 0;//发送时间(绝对时间)
        /// <summary>
        /// 实例化 hwPort 对象
        /// </summary>
        public hwSerialPort() {
            m_dev = new System.IO.Ports.SerialPort();
            // SerialPort raises DataReceived on its own secondary thread, not on the thread that
            // opened or wrote to the port.
            m_dev.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(m_dev_DataReceived);
            m_comp = new BitCompiler();
            // The compiler and m_endian both start as little-endian, and the Endian setter keeps
            // them in step afterwards.
            m_comp.Endian = Endian.Little;
            m_endian = Endian.Little;

            m_timeOut = 500;
            m_sendInterval = 300;
            m_buff = new byte[4096];
            m_buffNum = 0;
            DataProcessMode = hwPortDataProcessMode.Default;
        }
        /// <summary>
        /// Bytes reach OnReceiveData only in Default mode. While a command holds Command mode,
        /// arrivals stay in the driver buffer for the polling loop to collect.
        /// </summary>
        private void m_dev_DataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e) {
            if (DataProcessMode == hwPortDataProcessMode.Default) {
                OnReceiveData();
            }
        }
        public bool IsOpen {
            get {
                return (m_dev == null ? false : m_dev.IsOpen);
            }
        }
        public bool IsDisposed {
            get {
                return (m_dev == null);
            }
        }
        /// <summary>
        /// 获取或者设置端点类型
        /// </summary>
        public Endian Endian {
            get {
                return m_endian;
            }
            set {
                if (m_endian != value) {
                    m_endian = value;
                    m_comp.Endian = value;
                }
            }
        }
        
        /// <summary>
        /// 获取或者设置接收数据的超时时间，单位毫秒(ms)
        /// </summary>
        public int ReceiveTimeOut {
            get {
                return m_timeOut;
            }
            set {
                // Values outside 1 to 3599999 ms are silently ignored, and the previous timeout
                // stays in place.
                if (value > 0 && value < 3600000)
                    m_timeOut = value;
            }
        }
        /// <summary>
        /// 获取当前的端口名称
        /// </summary>
        public string PortName {
            get {
                return m_dev.PortName;
            }
        }
        /// <summary>
        /// 获取当前的波特率
        /// </summary>
        public int BaudRate {
            get {
                return m_dev.BaudRate;
            }
        }
        /// <summary>
        /// 获取当前的校验位
        /// </summary>
        public Parity Parity {
            get {
                return m_dev.Parity;
            }
        }
        /// <summary>
        /// 获取或者设置数据处理模式
        /// </summary>
        public hwPortDataProcessMode DataProcessMode {
            get;
            set;
        }
        /// <summary>
        /// 获取或者设置发送数据的间隔，单位ms
        /// </summary>
        public int SendInterval {
            get {
                return m_sendInterval;
            }
            set {
                // Only the upper bound is checked. Zero or negative values are stored, and they
                // make WaitSendInterval skip its delay.
                if (value < 3600000)
                    m_sendInterval = value;
            }
        }
        /// <summary>
        /// 打开设备的接口
        /// </summary>
        /// <param name="_portName">端口名称</param>
        /// <param name="_rate">波特率</param>
        /// <param name="_parity">校验位</param>
        /// <returns>打开成功返回true</returns>
        public bool Open(string _portName , int _rate , Parity _parity) {
            return this.Open(_portName, _rate, _parity, StopBits.One, 8);
        }
        /// <summary>
        /// 打开设备的接口
        /// </summary>
        /// <param name="_portName">端口名称</param>
        /// <param name="_rate">波特率</param>
        /// <param name="_parity">校验位</param>
        /// <param name="_stopBits">停止位</param>
        /// <param name="_dataBits">数据位</param>
        /// <returns>打开成功返回true</returns>
        public bool Open(string _portName , int _rate , Parity _parity , StopBits _stopBits , int _dataBits) {
            // Any open port is closed first, so a failed Open leaves the instance closed rather
            // than still on the previous port.
            this.Close();
            if (!CheckPortName(_portName)) {
                return false;
            }
            // The name must already appear in GetPortNames, and the rate must lie in 100 to
            // 5120000, before any setting is applied to the device.
            if (_rate < 100 || _rate > 5120000) {
                return false;
            }
            // Exceptions from the property setters or from Open, such as a busy port, are turned
            // into a false result.
            try {
                m_dev.PortName = _portName;
                m_dev.BaudRate = _rate;
                m_dev.Parity = _parity;
                m_dev.DataBits = _dataBits;
                m_dev.StopBits = _stopBits;
                m_dev.Open();
                return m_dev.IsOpen;
            } catch {
                return false;
            }
        }
        /// <summary>
        /// 关闭当前已打开的端口
        /// </summary>
        public void Close() {
            lock (m_lockObj) {
                if (m_dev != null && m_dev.IsOpen) {
                    m_dev.Close();
                }
            }
        }
        /// <summary>
        /// 检查指定的端口名称是否有效
        /// </summary>
        /// <param name="_portName">端口名称</param>
        /// <returns>端口存在返回true</returns>
        public static bool CheckPortName(string _portName) {
            if (string.IsNullOrEmpty(_portName)) return false;
            string[] ports = System.IO.Ports.SerialPort.GetPortNames();
            foreach (string p in ports) {
                if (p == _portName) return true;
            }
            return false;
        }
        /// <summary>
        /// 获取扫描到的串口的列表
        /// </summary>
        /// <returns>串口名称列表</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [Browsable(false)]
        public static string[] GetPortNames() {
            return System.IO.Ports.SerialPort.GetPortNames();
        }
        /// <summary>
        /// 获取计算机扫描到的串口列表中，第一个作为默认值
        /// </summary>
        /// <returns>默认串口名称，无串口时返回空字符串</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [Browsable(false)]
        public static string GetDefaultPortName() {
            string[] ports = System.IO.Ports.SerialPort.GetPortNames();
            if (ports != null && ports.Length > 0) {
                return ports[0];
            }
            return string.Empty;
        }
        /// <summary>
        /// 获取计算机扫描到的串口列表中，存在提供的_defaultPortName，则以_defaultPortName为默认值
        /// </summary>
        /// <returns>默认串口名称，无串口时返回空字符串</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [Browsable(false)]
        public static string GetDefaultPortName(string _defaultPortName) {
            string[] ports = System.IO.Ports.SerialPort.GetPortNames();
            if (!string.IsNullOrEmpty(_defaultPortName)) {
                foreach (string p in ports) {
                    if (p == _defaultPortName)
                        return _defaultPortName;
                }
            }
            if (ports != null && ports.Length > 0) {
                return ports[0];
            }
            return string.Empty;
        }
        /// <summary>
        /// 获取支持的波特率集合
        /// </summary>
        /// <returns>波特率集合</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [Browsable(false)]
        public static int[] GetRates() {
            // This fixed list is offered for selection only. Open does not consult it and accepts
            // any rate inside its own range.
            int[] rates = new[] { 
                300,600,
                1200,
                2400,
                4800,
                9600,
                19200,
                38400,
                57600,
                64000,
                76800,
                128000,
                115200,
                256000,
                512000,
            };
            return rates;
        }
        
        /// <summary>
        /// 发送字节到端口
        /// </summary>
        /// <param name="_data">数据无效返回False。</param>
        /// <returns>端口未打开时返回False</returns>
        public bool Send(byte[] _data) {
            if (_data == null || _data.Length == 0) {
                return false;
            }
            return this.Send(_data, 0, _data.Length);
        }
        /// <summary>
        /// 发送字节到端口
        /// </summary>
        /// <param name="_data">数据无效返回False。</param>
        /// <param name="_index">数据无效返回False。</param>
        /// <param name="_count">数据无效返回False。</param>
        /// <returns>端口未打开时返回False</returns>
        public bool Send(byte[] _data , int _index , int _count) {
            if (_data == null || _data.Length == 0) {
                return false;
            }
            if (_index > _data.Length || _count <= 0) {
                return false;
            }
            if (!m_dev.IsOpen)
                return false;

            // A negative index is clamped to 0, and the count is cut to what remains. For example,
            // length 10, index 4 and count 20 sends 6 bytes.
            if (_index < 0) {
                _index = 0;
            }
            int cnt = _data.Length - _index;
            if (cnt > _count) {
                cnt = _count;
            }
            // Runs on the caller's thread and may sleep out the send interval while holding the
            // lock. A write exception reaches the caller.
            SendBytesCore(_data, _index, cnt);
            return true;
        }
        /// <summary>
        /// 发送字节到端口
        /// </summary>
        /// <param name="_expression">数据无效返回False。</param>
        /// <returns>端口未打开时返回False</returns>
        public bool Send(string _expression) {
            if (string.IsNullOrEmpty(_expression)) {
                return false;
            }
            // The expression is compiled by m_comp, whose Endian follows this instance's Endian
            // property.
            return this.Send(m_comp.GetBytes(_expression));
        }
        /// <summary>
        /// 将字符串发送到端口
        /// </summary>
        /// <param name="_content">要发送的字符串</param>
        /// <returns>端口未打开时返回False</returns>
        public bool SendText(string _content) {
            if (string.IsNullOrEmpty(_content)) {
                return false;
            }
            // Text is encoded with StringHelper.GB18030 before being written.
            byte[] cmd = StringHelper.GB18030.GetBytes(_content);
            return this.Send(cmd, 0, cmd.Length);
        }
        /// <summary>
        /// 发送字节到端口并接收指定长度的字节
        /// </summary>
        /// <param name="_data">要发送的数据</param>
        /// <param name="_receiveByteLength">期待接收的数据长度</param>
        /// <returns>端口未打开时返回null</returns>
        public byte[] SendAndReceive(byte[] _data , int _receiveByteLength) {
            if (_data == null || _data.Length == 0) {
                return null;
            }
            return this.SendAndReceive(_data, 0, _data.Length, _receiveByteLength);
        }
        /// <summary>
        /// 发送字节到端口，并同步接收响应的数据
        /// </summary>
        /// <param name="_data">要发送的数据</param>
        /// <param name="_index">要发送的数据的偏移位置</param>
        /// <param name="_count">要发送的数据的长度</param>
        /// <param name="_receiveByteLength">期待接收的数据长度</param>
        /// <returns>端口未打开时返回null</returns>
        public byte[] SendAndReceive(byte[] _data , int _index , int _count , int _receiveByteLength) {
            if (_data == null || _data.Length == 0) {
                return null;
            }
            if (_index > _data.Length || _count <= 0) {
                return null;
            }
            if (!m_dev.IsOpen)
                return null;

            if (_index < 0) {
                _index = 0;
            }
            int cnt = _data.Length - _index;
            if (cnt > _count) {
                cnt = _count;
            }
            // ReceiveTimeOut is the reply timeout. The returned array holds whatever was
            // collected, which can be shorter than requested after a timeout or longer if extra
            // bytes arrived by the last poll.
            return SendAndReceiveCore(_data, _index, cnt, _receiveByteLength,ReceiveTimeOut);
        }
        /// <summary>
        /// 发送字节到端口并接收指定长度的字节
        /// </summary>
        /// <param name="_expression">要发送的表达式</param>
        /// <param name="_receiveByteLength">期待接收的数据长度</param>
        /// <returns>端口未打开时返回null</returns>
        public byte[] SendAndReceive(string _expression , int _receiveByteLength) {
            if (string.IsNullOrEmpty(_expression)) {
                return null;
            }
            return this.SendAndReceive(m_comp.GetBytes(_expression), _receiveByteLength);
        }
        /// <summary>
        /// 发送字符串到端口并接收指定长度的字节
        /// </summary>
        /// <param name="_content">要发送的字符串</param>
        /// <param name="_receiveByteLength">期待接收的数据长度</param>
        /// <returns>端口未打开时返回null</returns>
        public byte[] SendTextAndReceive(string _content , int _receiveByteLength) {
            if (string.IsNullOrEmpty(_content)) {
                return null;
            }
            byte[] cmd = StringHelper.GB18030.GetBytes(_content);
            return this.SendAndReceive(cmd, 0, cmd.Length, _receiveByteLength);
        }
        /// <summary>
        /// 从端口中读取字节
        /// </summary>
        /// <param name="_byteLength">接收字节长度</param>
        /// <returns>端口未打开时返回null</returns>
        public byte[] Read(int _byteLength) {
            return this.Read(_byteLength, m_timeOut);
        }
        /// <summary>
        /// 从端口中读取字节
        /// </summary>
        /// <param name="_byteLength">接收字节长度</param>
        /// <param name="_timeOut">超时时间</param>
        /// <returns>端口未打开时返回null</returns>
        public byte[] Read(int _byteLength , int _timeOut) {
            lock (m_lockObj) {
                // Command mode stops the DataReceived handler from consuming bytes while ReadCore
                // polls. Default mode is restored after the read.
                DataProcessMode = hwPortDataProcessMode.Command;
                byte[] buff = ReadCore(_byteLength, _timeOut);
                DataProcessMode = hwPortDataProcessMode.Default;
                return buff;
            }
        }
        private byte[] ReadCore(int _byteLength , int _timeOut) {
            if (!m_dev.IsOpen)
                return null;
            // Polls every 50 ms and subtracts 50 from the budget each time, so a 500 ms timeout
            // gives about ten polls. The loop stops early once the buffer holds _byteLength bytes
            // or the port closes.
            while (_timeOut > 0) {
                if (!m_dev.IsOpen)
                    break;
                int num = ReceiveToBuff();
                if (num >= _byteLength)
                    break;
                _timeOut -= 50;
                Thread.Sleep(50);
            }
            // One more poll after the loop picks up bytes that arrived during the last sleep.
            // GetBuff then returns them and empties the buffer.
            ReceiveToBuff();
            return GetBuff();
        }

        /// <summary>
        /// 异步发送数据
        /// </summary>
        /// <param name="_data">要发送的数据</param>
        /// <returns>已开始发送返回true</returns>
        public bool AsyncSend(byte[] _data) {
            // Returns as soon as a background thread is started, not when the bytes have been
            // written.
            return AsyncSendBytesCore(_data , 0 , _data.Length);
        }
        /// <summary>
        /// 异步发送数据
        /// </summary>
        /// <param name="_data">要发送的数据</param>
        /// <param name="_index">要发送的数据的偏移位置</param>
        /// <param name="_count">要发送的数据的长度</param>
        /// <returns>已开始发送返回true</returns>
        public bool AsyncSend(byte[] _data , int _index , int _count) {
            return AsyncSendBytesCore(_data , _index , _count);
        }
        /// <summary>
        /// 异步发送数据
        /// </summary>
        /// <param name="_expression">要发送的表达式</param>
        /// <returns>已开始发送返回true</returns>
        public bool AsyncSend(string _expression) {
            if (string.IsNullOrEmpty(_expression)) {
                return false;
            }
            byte[] cmdBytes = m_comp.GetBytes(_expression);
            return AsyncSendBytesCore(cmdBytes , 0 , cmdBytes == null ? 0 : cmdBytes.Length);
        }
        /// <summary>
        /// 异步发送字符串
        /// </summary>
        /// <param name="_content">要发送的字符串</param>
        /// <returns>已开始发送返回true</returns>
        public bool AsyncSendText(string _content) {
            if (string.IsNullOrEmpty(_content)) {
                return false;
            }
            byte[] cmd = StringHelper.GB18030.GetBytes(_content);
            return AsyncSendBytesCore(cmd , 0 , cmd.Length); 
        }
        /// <summary>
        /// 异步发送数据并接收响应
        /// </summary>
        /// <param name="_data">要发送的数据</param>
        /// <param name="_replyByteLength">响应的字节长度</param>
        /// <param name="_callbackFunc">接收响应后的回调函数</param>
        /// <returns>已开始发送返回true</returns>
        public bool AsyncSend(byte[] _data , int _replyByteLength , hwPortReceivedDataEventHandler _callbackFunc) {
            // A count of int.MaxValue is cut down to the data length, so the whole array from
            // index 0 is sent.
            return this.AsyncSend(_data, 0, int.MaxValue, _replyByteLength, _callbackFunc);
        }
        /// <summary>
        /// 异步发送数据并接收响应
        /// </summary>
        /// <param name="_data">要发送的数据</param>
        /// <param name="_index">要发送的数据的偏移位置</param>
        /// <param name="_count">要发送的数据的长度</param>
        /// <param name="_replyByteLength">响应的字节长度</param>
        /// <param name="_callbackFunc">接收响应后的回调函数</param>
        /// <returns>已开始发送返回true</returns>
        public bool AsyncSend(byte[] _data , int _index , int _count , int _replyByteLength , hwPortReceivedDataEventHandler _callbackFunc) {
            if (_data == null || _data.Length == 0) {
                return false;
            }
            // Here an index equal to the length is rejected as well. The selected bytes are copied
            // into a new array, so later changes to _data do not alter the queued command.
            if (_index >= _data.Length || _count <= 0) {
                return false;
            }
            if (_index < 0) {
                _index = 0;
            }
            int cnt = _data.Length - _index;
            if (cnt > _count) {
                cnt = _count;
            }
            byte[] cmdBytes = new byte[cnt];
            Buffer.BlockCopy(_data, _index, cmdBytes, 0, cnt);
            // The command takes the current m_timeOut as its reply timeout. Later changes to
            // ReceiveTimeOut do not affect it.
            hwPortCommand cmd = new hwPortCommand(cmdBytes, _replyByteLength, m_timeOut);
            return this.AsyncSendCore(cmd, _callbackFunc);
        }
        /// <summary>
        /// 异步发送数据并接收响应
        /// </summary>
        /// <param name="_command">要发送的数据的定义</param>
        /// <param name="_callbackFunc">接收响应后的回调函数</param>
        /// <returns>已开始发送返回true</returns>
        public bool AsyncSend(hwPortCommand _command , hwPortReceivedDataEventHandler _callbackFunc) {
            return this.AsyncSendCore(_command, _callbackFunc);
        }
        /// <summary>
        /// 异步发送字符串模式命令--到端口并接收指定长度的字节
        /// </summary>
        /// <param name="_content">要发送的字符串</param>
        /// <param name="_replyByteLength">响应的字节长度</param>
        /// <param name="_callbackFunc">接收响应后的回调函数</param>
        /// <returns>端口未打开时返回False</returns>
        public bool AsyncSendText(string _content , int _replyByteLength , hwPortReceivedDataEventHandler _callbackFunc) {
            if (string.IsNullOrEmpty(_content)) {
                return false;
            }
            byte[] cmd = StringHelper.GB18030.GetBytes(_content);
            hwPortCommand pc = new hwPortCommand(cmd, _replyByteLength, m_timeOut);
            return this.AsyncSendCore(pc, _callbackFunc);
        }
        /// <summary>
        /// 异步发送表达式模式的命令--到端口并接收指定长度的字节
        /// </summary>
        /// <param name="_expression">要发送的表达式</param>
        /// <param name="_replyByteLength">响应的字节长度</param>
        /// <param name="_callbackFunc">接收响应后的回调函数</param>
        /// <returns>已开始发送返回true</returns>
        public bool AsyncSend(string _expression , int _replyByteLength , hwPortReceivedDataEventHandler _callbackFunc) {
            byte[] cmd = m_comp.GetBytes(_expression);
            if (cmd == null || cmd.Length == 0) {
                return false;
            } 
            hwPortCommand pc = new hwPortCommand(cmd, _replyByteLength, m_timeOut);
            return this.AsyncSendCore(pc, _callbackFunc);
        }
        /// <summary>
        /// 立即丢弃输入和输出缓冲区的数据
        /// </summary>
        public void Discard() {
            lock (m_lockObj) {
                if (m_dev != null && m_dev.IsOpen) {
                    m_dev.DiscardInBuffer();
                    m_dev.DiscardOutBuffer();
                }
            }
        }
        /// <summary>
        /// 立即丢弃输出缓冲区的数据
        /// </summary>
        public void DiscardOutBuffer() {
            lock (m_lockObj) {
                if (m_dev != null && m_dev.IsOpen) {
                    m_dev.DiscardOutBuffer();
                }
            }
        }
        /// <summary>
        /// 立即丢弃输入缓冲区的数据
        /// </summary>
        public void DiscardInBuffer() {
            lock (m_lockObj) {
                if (m_dev != null && m_dev.IsOpen) {
                    m_dev.DiscardInBuffer();
                }
            }
        }
        /// <summary>
        /// Each call starts its own background thread, and the threads contend for m_lockObj.
        /// Commands therefore run one at a time, but Monitor does not promise that they run in call
        /// order.
        /// </summary>
        private bool AsyncSendCore(hwPortCommand _command,hwPortReceivedDataEventHandler _callbackFunc) {
            if (!m_dev.IsOpen)
                return false;
            if (_command == null || _command.Data == null) {
                return false;
            }
            Thread th = new Thread(new ThreadStart(() => {
                SendCommandCore(_command, _callbackFunc);
            }));
            th.IsBackground = true;
            th.Start();
            return true;
        }
        private void SendCommandCore(hwPortCommand _command , hwPortReceivedDataEventHandler _callbackFunc) {
            lock (m_lockObj) {
                WaitSendInterval();
                if (m_dev == null || !m_dev.IsOpen)
                    return;
                // Stale input is dropped only when a reply is expected, so the collected bytes
                // start with this command's response.
                if (_command.ReceiveByteLength > 0) {
                    m_dev.DiscardInBuffer();
                }
                // Set before the write so the DataReceived handler cannot take the reply bytes
                // that follow.
                DataProcessMode = hwPortDataProcessMode.Command;
                try {
                    m_dev.Write(_command.Data , 0 , _command.Data.Length);
                } catch {//写入失败(如端口已关闭或超时)，恢复默认模式并放弃本次发送
                    DataProcessMode = hwPortDataProcessMode.Default;
                    return;
                }
                if (_command.ReceiveByteLength <= 0) {//没有预期返回字节
                    DataProcessMode = hwPortDataProcessMode.Default;
                    return;
                }
                // Elapsed time is measured from just after the write. The loop polls every 50 ms
                // until ReceiveByteLength bytes are collected or TimeOut ms pass; for example,
                // TimeOut 500 gives roughly ten polls.
                int start = Environment.TickCount;
                int tick = 0;
                // Resets the shared buffer so the reply is stored from offset 0.
                m_buffNum = 0;
                while (tick < _command.TimeOut) {
                        ReceiveToBuff();
                        if (m_buffNum >= _command.ReceiveByteLength) {
                            break;
                        }
                        Thread.Sleep(50);
                    tick = Environment.TickCount - start;
                }
                ReceiveToBuff();
                
                byte[] receivedData = GetBuff();
                // The callback or event runs on this background thread while m_lockObj is still
                // held and the mode is still Command. Other sends wait until the handler returns.
                if (_callbackFunc != null) {
                    _callbackFunc(new hwPortReceiveDataEventArgs(
                        receivedData,
                        Environment.TickCount - start,
                        _command.Data
                    ));
                } else {//如果没有注册回调函数，那么执行有参数的事件(以提供更多的内部参数，如发送参数和接收时间)
                    OnReceiveData(receivedData , Environment.TickCount - start , _command);
                }
                DataProcessMode = hwPortDataProcessMode.Default;
            }
        }
        /// <summary>
        /// Uses the same clamping rules as Send. The write then happens on a background thread, and
        /// any exception there is swallowed, so the true result means only that the thread started.
        /// </summary>
        private bool AsyncSendBytesCore(byte[] _data , int _index , int _count) {
            if (_data == null || _data.Length == 0) {
                return false;
            }
            if (_index > _data.Length || _count <= 0) {
                return false;
            }
            if (!m_dev.IsOpen)
                return false;

            if (_index < 0) {
                _index = 0;
            }
            int cnt = _data.Length - _index;
            if (cnt > _count) {
                cnt = _count;
            }
            Thread th = new Thread(new ThreadStart(() => {
                try {
                    SendBytesCore(_data, _index, cnt);
                } catch {//写入失败(如端口已关闭或超时)，放弃本次发送
                }
            }));
            th.IsBackground = true;
            th.Start();
            return true;
        }
        /// <summary>
        /// Send and AsyncSendBytesCore write through here without changing DataProcessMode, so any
        /// reply arrives through the ReceiveData event.
        /// </summary>
        private void SendBytesCore(byte[] _data , int _index , int _count) {
            lock (m_lockObj) {
                WaitSendInterval();
                if (m_dev == null || !m_dev.IsOpen)
                    return;
                m_dev.Write(_data, _index, _count);
            }
        }
        private byte[] SendAndReceiveCore(byte[] _data , int _index , int _count , 
            int _receiveByteLength, int _timeOut) {
            lock (m_lockObj) {
                WaitSendInterval();
                if (m_dev == null || !m_dev.IsOpen)
                    return null;
                byte[] buff;
                DataProcessMode = hwPortDataProcessMode.Command;
                try {
                    m_dev.Write(_data, _index, _count);
                } catch {//写入失败，恢复默认模式后交给调用者
                    DataProcessMode = hwPortDataProcessMode.Default;
                    throw;
                }
                // A non-positive reply length returns an empty array rather than null. A completed
                // write can therefore be told apart from a closed port.
                if (_receiveByteLength <= 0) {//没有预期返回字节
                    DataProcessMode = hwPortDataProcessMode.Default;
                    buff = new byte[0];
                    return buff;
                }
                buff = ReadCore(_receiveByteLength, _timeOut);
                DataProcessMode = hwPortDataProcessMode.Default;
                return buff;
            }
        }
        
        /// <summary>
        /// Reads every byte currently queued and trims the array to the count actually read.
        /// Returns an empty array when nothing is waiting.
        /// </summary>
        private byte[] ReceiveBytes() {
            byte[] buff;
            int count = m_dev.BytesToRead;
            if (m_dev.BytesToRead > 0) {
                buff = new byte[count];
                count = m_dev.Read(buff, 0, count);
                Array.Resize(ref buff, count);
            } else {
                buff = new byte[0];
            }                            
            return buff;
        }
        /// <summary>
        /// Appends the waiting bytes to m_buff only when the new total stays below 4096. Otherwise
        /// nothing is read on this pass and the bytes stay in the driver buffer. The return value
        /// is the running total, not the number just read.
        /// </summary>
        private int ReceiveToBuff() {
            int count = m_dev.BytesToRead;
            if (count > 0 && m_buffNum + count < m_buff.Length) {
                m_buffNum += m_dev.Read(m_buff, m_buffNum, count);
            }
            return m_buffNum;
        }
        /// <summary>
        /// Copies out the valid prefix and resets m_buffNum, so each set of collected bytes is
        /// handed out once.
        /// </summary>
        private byte[] GetBuff() {
            if (m_buffNum == 0)
                return new byte[0];

            byte[] buf = new byte[m_buffNum];
            Buffer.BlockCopy(m_buff, 0, buf, 0, m_buffNum);
            m_buffNum = 0;
            return buf;
        }
        /// <summary>
        /// Computes the ms since m_sendTime, caps that at one hour and sleeps for the rest of the
        /// interval. For example, an interval of 300 with 120 ms elapsed sleeps 180 ms, while 400
        /// ms elapsed does not sleep.
        /// </summary>
        private void WaitSendInterval() {
            if (m_sendInterval <= 0)
                return;
            uint tick = 0;
            tick = (uint)Environment.TickCount;
            if (tick >= m_sendTime) {
                tick = tick - m_sendTime;
            } else {
                // When TickCount has wrapped below m_sendTime, the elapsed time is counted up
                // through uint.MaxValue.
                tick = uint.MaxValue - m_sendTime + tick;
            }
            int delay;
            if (tick > 3600000) {
                delay = 3600000;
            } else {
                delay = (int)tick;
            }
            delay = m_sendInterval - delay;
            if (delay > 0) {
                Thread.Sleep(delay);
            }
            // The timestamp is taken after any sleep and just before the caller writes, so the gap
            // is measured between write starts.
            m_sendTime = (uint)Environment.TickCount;
        }
    }
    /// <summary>
    /// Describes one request for SendCommandCore: the bytes to write, how many reply bytes to wait
    /// for (0 or below means none) and the reply timeout in ms.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [Browsable(false)]
    public class hwPortCommand {
        /// <summary>
        /// 获取或者设置要发送的数据
        /// </summary>
        public byte[] Data {
            get;
            set;
        }
        /// <summary>
        /// 获取或者设置期望的响应长度
        /// </summary>
        public int ReceiveByteLength {
            get;
            set;
        }
        /// <summary>
        /// 获取或者设置接收超时时间
        /// </summary>
        public int TimeOut {
            get;
            set;
        }
        /// <summary>
        /// 实例化 PortCommand 类
        /// </summary>
        public hwPortCommand() : this(null, 0, 0) {

        }
        /// <summary>
        /// 实例化 PortCommand 类
        /// </summary>
        /// <param name="_data">要发送的数据</param>
        /// <param name="_receByteLength">期望的响应长度，如果值为0，则不需要等待数据响应。默认与长度无关的会话为0</param>
        /// <param name="_timeOut">接收超时时间</param>
        public hwPortCommand(byte[] _data , int _receByteLength , int _timeOut) {
            this.Data = _data;
            this.ReceiveByteLength = _receByteLength;
            this.TimeOut = _timeOut;
        }
    }

    /// <summary>
    /// 接收数据事件参数
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [Browsable(false)]
    public class hwPortReceiveDataEventArgs {
        /// <summary>
        /// 接收到的数据
        /// </summary>
        public byte[] Data {
            get;
            private set;
        }
        /// <summary>
        /// 接收到的数据的有效长度
        /// </summary>
        public int Length {
            get;
            private set;
        }
        /// <summary>
        /// 接收到的数据的子集
        /// </summary>
        public BufferStream Stream {
            get;
            private set;
        }
        /// <summary>
        /// 响应时间
        /// </summary>
        public int ResponseTime {
            get;
            private set;
        }
        /// <summary>
        /// 发送数据
        /// </summary>
        public byte[] SendData {
            get;
            private set;
        }
        /// <summary>
        /// Used for unsolicited data from DataReceived, where there is no response time or sent
        /// data.
        /// </summary>
        internal hwPortReceiveDataEventArgs(byte[] _data) : this(_data , 0 , null) {
        }
        /// <summary>
        /// Length mirrors Data.Length, or 0 for null. Stream is created only for non-empty data, so
        /// handlers get a null Stream for an empty reply.
        /// </summary>
        internal hwPortReceiveDataEventArgs(byte[] _receData , int _responseTime , byte[] _sendData) {
            this.Data = _receData;
            this.Length = (_receData == null ? 0 : _receData.Length);
            if (this.Length > 0) {
                this.Stream = new BufferStream(_receData);
            } else {
                this.Stream = null;
            }
            this.ResponseTime = _responseTime;
            this.SendData = _sendData;
        }
    }
}
