/*
 * Turns text into Base64 DES ciphertext and back, and passwords into salted PBKDF2 strings. Check
 * accepts either form: a value with the pbkdf2 prefix is rehashed with its own salt, and anything
 * else is decrypted and compared as text.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace DesEncrypt
{
    /// <summary>
    /// DES 加密和解密文字（UTF-8），密文为 Base64，可以保存在 INI 文件中；口令只保存加盐散列。
    /// </summary>
    public static class DesEncrypt
    {
        private static readonly byte[] m_key = Encoding.ASCII.GetBytes("NvDes#08");

        public static string Encrypt(string _text)
        {
            byte[] data = Encoding.UTF8.GetBytes(_text);
            // DES.Create defaults to CBC with PKCS7 padding; m_key serves as both key and IV, and
            // Decrypt must use the same pair.
            using (DES des = DES.Create())
            using (ICryptoTransform tr = des.CreateEncryptor(m_key, m_key))
            {
                return Convert.ToBase64String(tr.TransformFinalBlock(data, 0, data.Length));
            }
        }

        private const string HashPrefix = "pbkdf2:";

        /// <summary>
        /// 口令的加盐散列（PBKDF2-SHA256，10000 次），可以保存在 INI 文件中，无法还原出口令。
        /// </summary>
        public static string Hash(string _text)
        {
            byte[] salt = new byte[16];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(salt);
            }
            // Base64 never contains a colon, so the stored form prefix:salt:hash splits into
            // exactly three parts; the random salt makes two hashes of one password differ, so
            // compare them with Check.
            return HashPrefix + Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(Derive(_text, salt));
        }

        /// <summary>
        /// 检查口令是否与保存的值相符：散列值用其中的盐重新计算后比较，较早文件中的 DES 密文解密后比较。
        /// </summary>
        public static bool Check(string _text, string _stored)
        {
            if (!_stored.StartsWith(HashPrefix))
            {
                return _text == Decrypt(_stored);
            }
            string[] parts = _stored.Split(':');
            byte[] expected = Convert.FromBase64String(parts[2]);
            byte[] actual = Derive(_text, Convert.FromBase64String(parts[1]));
            // Starting from the length difference and OR-ing in every byte difference makes diff
            // zero only for equal arrays, without stopping at the first mismatch.
            int diff = expected.Length ^ actual.Length;
            for (int i = 0; i < expected.Length && i < actual.Length; i++)
            {
                diff |= expected[i] ^ actual[i];
            }
            return diff == 0;
        }

        private static byte[] Derive(string _text, byte[] _salt)
        {
            using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(_text, _salt, 10000, HashAlgorithmName.SHA256))
            {
                // Changing the iteration count, algorithm or 32-byte length would stop every
                // stored hash from matching.
                return kdf.GetBytes(32);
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
