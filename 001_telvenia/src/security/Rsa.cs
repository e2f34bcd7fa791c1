using System;
using System.Text;
using System.Security.Cryptography;
using telvenia.util;

namespace telvenia.security
{
    public static class Rsa
    {
        private static string KeyA = "RSA_PUBLIC_KEY_XML_PLACEHOLDER";
        private static string KeyB = "RSA_PRIVATE_KEY_XML_PLACEHOLDER";

        public static byte[] EncryptData(byte[] _data)
        {
            if (_data == null || _data.Length == 0) return null;

            byte[] outData = null;
            try
            {
                using (RSACryptoServiceProvider rcsp = new RSACryptoServiceProvider())
                {
                    rcsp.FromXmlString(KeyA);
                    outData = rcsp.Encrypt(_data, false);
                }
            }
            catch (CryptographicException ex)
            {
                Console.WriteLine(ex.Message);
                return null;
            }
            return outData;
        }
        public static byte[] DecryptData(byte[] _data)
        {
            if (_data == null || _data.Length == 0) return null;

            byte[] outData = null;
            try
            {

                using (RSACryptoServiceProvider rcsp = new RSACryptoServiceProvider())
                {
                    rcsp.FromXmlString(KeyB);
                    outData = rcsp.Decrypt(_data, false);
                }
            }
            catch (CryptographicException ex)
            {
                Console.WriteLine(ex.Message);
                return null;
            }
            return outData;
        }

        public static string EncryptString(string _value)
        {
            return EncryptString(_value, CodePage.GB2312);
        }
        public static string EncryptString(string _value, CodePage _codePage)
        {
            if (string.IsNullOrEmpty(_value)) return string.Empty;

            byte[] _data;
            if (_codePage == CodePage.UNICODE)
            {
                _data = StringHelper.Unicode.GetBytes(_value);
            }
            else
            {
                _data = StringHelper.GB2312.GetBytes(_value);
            }

            _data = EncryptData(_data);
            string outStr = Bits.GetHexString(_data);

            return outStr;
        }

        public static string DecryptString(string _value)
        {
            return DecryptString(_value, CodePage.GB2312);
        }
        public static string DecryptString(string _value, CodePage _codePage)
        {
            if (string.IsNullOrEmpty(_value)) return string.Empty;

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
