using System.IO.Ports;

namespace SerialPortclass
{
    /// <summary>
    /// 与测试仪通讯的串口，主窗体载入时按 Config.ini 打开
    /// </summary>
    public static class SPClass
    {
        public static SerialPort serialPort = new SerialPort();
    }
}
