using System;
using System.Security.Cryptography;
using System.Text;

namespace DesEncrypt
{
    /// <summary>
    /// DES 加密和解密文字（UTF-8），密文为 Base64，可以保存在 INI 文件中。
    /// </summary>
    public static class DesEncrypt
    {
        private static readonly byte[] m_key = Encoding.ASCII.GetBytes("NvDes#08");

        public static string Encrypt(string _text)
        {
            byte[] data = Encoding.UTF8.GetBytes(_text);
            using (DES des = DES.Create())
            using (ICryptoTransform tr = des.CreateEncryptor(m_key, m_key))
            {
                return Convert.ToBase64String(tr.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>
        /// 密文无效时抛出异常
        /// </summary>
        public static string Decrypt(string _text)
        {
            byte[] data = Convert.FromBase64String(_text);
            using (DES des = DES.Create())
            using (ICryptoTransform tr = des.CreateDecryptor(m_key, m_key))
            {
                return Encoding.UTF8.GetString(tr.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
