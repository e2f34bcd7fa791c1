/*
 * Wraps one IniStream opened on the given file in the constructor. Reads fall back to the caller's
 * default, and each WriteString calls Save right after its Write, so every key written is saved on
 * its own.
 */
using telvenia.io;

namespace IniFile
{
    /// <summary>
    /// INI 配置文件，读写通过 telvenia.io.IniStream；每次写入后立即保存。
    /// </summary>
    public class IniFile
    {
        private readonly IniStream m_ini = new IniStream();

        public IniFile(string _file)
        {
            m_ini.Open(_file);
        }

        /// <summary>
        /// 读取字符串，没有该项或值为空时返回 _default
        /// </summary>
        public string ReadString(string _section, string _key, string _default)
        {
            string value = m_ini.Read(_section, _key);
            return string.IsNullOrEmpty(value) ? _default : value;
        }

        public void WriteString(string _section, string _key, string _value)
        {
            m_ini.Write(_section, _key, _value);
            m_ini.Save();
        }
    }
}
