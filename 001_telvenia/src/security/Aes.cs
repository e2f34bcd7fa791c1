/*
 * Encrypts and decrypts byte arrays in one shot with RijndaelManaged, and adds a hex-text form for
 * strings. The shorter byte overloads pass down to the four-argument methods, which default to the
 * built-in key, ECB mode and PKCS7 padding. The string methods encode the text, run the byte path
 * with the built-in key, and convert to or from hex through Bits, so both sides must use the same
 * code page.
 */
using System.Text;
using System.Security.Cryptography;
using telvenia.util;

namespace telvenia.security
{
    public static class Aes
    {
        /// <summary>
        /// The ASCII bytes of this literal are the key the short overloads use. Its byte length
        /// must be a key size Rijndael accepts, or setting Key throws.
        /// </summary>
        private static readonly byte[] DefaultKey = Encoding.ASCII.GetBytes("REPLACE_WITH_KEY");

        public static byte[] EncryptData(byte[] _data)
        {
            return EncryptData(_data, DefaultKey);
        }
        public static byte[] EncryptData(byte[] _data, byte[] _keys)
        {
            return EncryptData(_data, _keys, CipherMode.ECB, PaddingMode.PKCS7);
        }
        public static byte[] EncryptData(byte[] _data, byte[] _keys, CipherMode _cipherMode, PaddingMode _paddingMode)
        {
            // Null or empty input gives null, not an empty array.
            if (_data == null || _data.Length == 0) return null;
            RijndaelManaged rmc = new RijndaelManaged();
            rmc.Key = _keys;
            rmc.Mode = _cipherMode; // 加密方式
            rmc.Padding = _paddingMode; // 加密块值

            // 创建加密接口
            ICryptoTransform trans = rmc.CreateEncryptor();

            // The whole buffer goes through in a single final call. With PKCS7 the output is the
            // input rounded up to the next 16-byte block, so 20 bytes give 32 and 16 bytes also
            // give 32.
            byte[] enData = trans.TransformFinalBlock(_data, 0, _data.Length);

            trans.Dispose(); trans = null;
            rmc.Dispose(); rmc = null;

            return enData;
        }

        public static byte[] DecryptData(byte[] _data)
        {
            return DecryptData(_data, DefaultKey);
        }
        public static byte[] DecryptData(byte[] _data, byte[] _keys)
        {
            return DecryptData(_data, _keys, CipherMode.ECB, PaddingMode.PKCS7);
        }
        public static byte[] DecryptData(byte[] _data, byte[] _keys, CipherMode _cipherMode, PaddingMode _paddingMode)
        {
            if (_data == null || _data.Length == 0) return null;

            RijndaelManaged rmc = new RijndaelManaged();
            rmc.Key = _keys;
            rmc.Mode = _cipherMode; // 加密方式
            rmc.Padding = _paddingMode; // 加密块值

            ICryptoTransform trans = rmc.CreateDecryptor();
            // Ciphertext that is not a whole number of blocks, or has bad padding, throws a
            // CryptographicException here, and nothing catches it.
            byte[] outBytes = trans.TransformFinalBlock(_data, 0, _data.Length);

            trans.Dispose(); trans = null;
            rmc.Dispose(); rmc = null;

            return outBytes;
        }

        public static string EncryptString(string _value)
        {
            return EncryptString(_value, CodePage.GB2312);
        }
        public static string EncryptString(string _value, CodePage _codePage)
        {
            if (string.IsNullOrEmpty(_value)) return string.Empty;

            byte[] _data;
            // Any code page other than UNICODE, UTF8 included, encodes through GB2312.
            if (_codePage == CodePage.UNICODE)
            {
                _data = StringHelper.Unicode.GetBytes(_value);
            }
            else
            {
                _data = StringHelper.GB2312.GetBytes(_value);
            }

            // This always uses the built-in key, whatever code page was chosen.
            _data = EncryptData(_data);

            return Bits.GetHexString(_data);
        }

        public static string DecryptString(string _value)
        {
            return DecryptString(_value, CodePage.GB2312);
        }
        public static string DecryptString(string _value, CodePage _codePage)
        {
            if (string.IsNullOrEmpty(_value)) return string.Empty;

            // Parses the hex back into ciphertext bytes, decrypts them with the built-in key, and
            // reads the result with the same code page rule as EncryptString.
            byte[] _data = Bits.GetHex(_value);
            _data = DecryptData(_data);
            string outStr;
            if (_codePage == CodePage.UNICODE)
            {
                outStr = StringHelper.Unicode.GetString(_data);
            }
            else
            {
                outStr = StringHelper.GB2312.GetString(_data);
            }
            return outStr;
        }
    }
}
