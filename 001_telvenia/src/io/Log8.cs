/*
 * Gives the whole application one shared log through static members that forward every read, write
 * and call to a single LogStream instance, which is initialised before first use. Settings such as
 * LogFileName, Encoding and Enable therefore apply process-wide. ErrorCode and ErrorMessage report
 * the state of that same instance.
 */
using System.Text;

namespace telvenia.io
{
    /// <summary>
    /// 全局性质的log类。简化应用程序写日志。
    /// </summary>
    public static class Log8
    {
        /// <summary>
        /// 错误代码。
        /// </summary>
        public static int ErrorCode
        {
            get
            {
                return m_log.ErrorCode;
            }
        }
        /// <summary>
        /// 错误消息。
        /// </summary>
        public static string ErrorMessage
        {
            get
            {
                return m_log.ErrorMessage;
            }
        }
        /// <summary>
        /// 记录时间的时间格式。
        /// </summary>
        public static string TimeFormat
        {
            get
            {
                return m_log.TimeFormat;
            }
            // The value is passed straight to the shared LogStream with no check here.
            set
            {
                m_log.TimeFormat = value;
            }
        }
        /// <summary>
        /// 编码。
        /// </summary>
        public static Encoding Encoding
        {
            get
            {
                return m_log.Encoding;
            }
            set
            {
                m_log.Encoding = value;
            }
        }
        /// <summary>
        ///日志日志名。注：当写入数据时没有打开日志文件
        ///则根据此文件名打开日志文件，文件存在则在文件尾
        ///追加，不存在则创建。
        /// </summary>
        public static string LogFileName
        {
            get
            {
                return m_log.LogFileName;
            }
            set
            {
                m_log.LogFileName = value;
            }
        }
        /// <summary>
        /// 启用日志。日志文件必须存在，或设置了LogFileName属性。
        /// </summary>
        public static bool Enable
        {
            get
            {
                return m_log.Enable;
            }
            // This changes the shared instance, so disabling logging here affects every caller of
            // Log8.
            set
            {
                m_log.Enable = value;
            }
        }
        /// <summary>
        /// 写入一行日志。如果没有打开日志文件，且设置了日志名称，则打开日志文件。
        /// </summary>
        /// <param name="_message"></param>
        public static void WriteLog(string _message)
        {
            m_log.WriteLog(_message);
        }
        /// <summary>
        /// This array overload passes the lines to the same LogStream as the single-line form.
        /// </summary>
        public static void WriteLog(string[] _lines)
        {
            m_log.WriteLog(_lines);
        }

        #region private field

        /// <summary>
        /// log流。
        /// </summary>
        static LogStream m_log = new LogStream();
        #endregion
    }
}
