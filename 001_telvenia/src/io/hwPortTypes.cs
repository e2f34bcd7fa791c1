using System;

namespace telvenia.io
{
    /// <summary>
    /// 串口数据的处理方式：Default 由 DataReceived 触发 ReceiveData 事件；Command 为发送命令并同步读取应答，不触发事件
    /// </summary>
    public enum hwPortDataProcessMode
    {
        Default = 0,
        Command,
    }

    /// <summary>
    /// 收到数据；处理者可以设置 e.Handled 取走数据
    /// </summary>
    public delegate void DataReceivedEventHandler(object sender, hwPortDataEventArgs e);

    /// <summary>
    /// 串口打开或关闭
    /// </summary>
    public delegate void PortStateChangedEventHandler(hwPortStateEventArgs e);

    /// <summary>
    /// 收到应答数据
    /// </summary>
    public delegate void hwPortReceivedDataEventHandler(hwPortReceiveDataEventArgs e);

    /// <summary>
    /// INI 分组之间的空行：Less 不加空行，其它值在每个分组前加一个空行
    /// </summary>
    public enum LineFeed
    {
        Default = 0,
        Less,
    }
}
