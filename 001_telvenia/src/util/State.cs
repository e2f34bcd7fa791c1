using System;

namespace telvenia.util
{
    /// <summary>
    /// 工作状态。*Request 为调用者的请求，由工作者确认后转为对应状态；Any 在 TimerOnce 中表示重新开始。
    /// </summary>
    public enum State
    {
        None = 0,
        Any,
        Running,
        PauseRequest,
        Paused,
        StopRequest,
        Stopped,
        AbortRequest,
        Aborted,
        ExitRequest,
        Completed,
        Failed,
    }

    /// <summary>
    /// 字节顺序：Little（小的优先）或Big（大的优先）
    /// </summary>
    public enum Endian
    {
        Little = 0,
        Big,
    }

    /// <summary>
    /// 文字编码，值为 Windows 代码页编号
    /// </summary>
    public enum CodePage
    {
        GB2312 = 936,
        UNICODE = 1200,
        UTF8 = 65001,
    }

    /// <summary>
    /// 计时器状态；Reset 为重新计时的请求
    /// </summary>
    public enum TimerRunState
    {
        None = 0,
        Running,
        Paused,
        Stopped,
        Reset,
    }

    /// <summary>
    /// 计时器事件
    /// </summary>
    public delegate void ElapsedEventHandler(object sender, TimerEventArgs e);
}
