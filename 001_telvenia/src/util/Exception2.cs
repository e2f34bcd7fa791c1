/*
 * Keeps one error code and message, overwritten by each Add call, where code 0 with an empty
 * message means success and Clear or Dispose restore that state.
 */
using System;

namespace telvenia.util
{
    /// <summary>
    /// 最后一个错误的代码和信息；代码 0 表示成功
    /// </summary>
    public class Exception2 : IDisposable
    {
        /// <summary>
        /// 只有信息的错误所用的代码
        /// </summary>
        public const int DEFAULT_CODE = -1;

        public int Code { get; private set; }
        public string Message { get; private set; }

        public Exception2()
        {
            Add();
        }

        /// <summary>
        /// 记录成功（代码 0，信息为空）
        /// </summary>
        public void Add()
        {
            Add(0, "");
        }

        public void Add(string _message)
        {
            // Message-only errors get DEFAULT_CODE, -1, so they are never confused with success.
            Add(DEFAULT_CODE, _message);
        }

        public void Add(int _code, string _message)
        {
            Code = _code;
            Message = _message;
        }

        public void Clear()
        {
            Add();
        }

        public void Dispose()
        {
            Clear();
        }
    }
}
