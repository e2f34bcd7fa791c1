/*
 * Encrypts with a built-in RSA public key and decrypts with the matching private key. Both keys
 * are XML strings that RSACryptoServiceProvider.FromXmlString loads into a new provider on every
 * call. The byte methods use PKCS#1 v1.5 padding and turn a CryptographicException into a console
 * message and a null result. The string methods encode the text, run the byte methods, and carry
 * the ciphertext as hex through Bits.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using telvenia.util;

namespace telvenia.security
{
    public static class Rsa
    {
        /// <summary>
        /// Holds only the modulus and exponent, which is enough to encrypt.
        /// </summary>
        private static string PublicKey = "<RSAKeyValue><Modulus>okxzPNRzr95KwAIE90ZM83feEP8F5zUpEAz/p9UuSDDQCqEo4eDclnok5y5734Yf+vXw27TW/DOK4R15EEmqZhDFYtvqLmXf4bO6vYBgheCzssyz1636FAEWiw52lF/h4j+9If5AOfx999uyHXmUT4NA5jin01MNc2azWrxxNAYSWjNkJfO1EqSCDg3ebKZgf2mGUZZVtNyYMnnNrksA4QdnjMPlH0SnM9TXsZaanpWK6/C3BJfAsVxB/BDiWasUW8SZIhd3nam5aEDLV6KBx3Srutf7WYUIxUpo46383hbZtNVmEtdBax/lUo0WNlGVZA0dJs8XdNi2zJ5myrVb6w==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
        /// <summary>
        /// Holds the same modulus and exponent plus the private parameters. DecryptData needs
        /// these, and it could not decrypt with the public string alone.
        /// </summary>
        private static string PrivateKey = "<RSAKeyValue><Modulus>okxzPNRzr95KwAIE90ZM83feEP8F5zUpEAz/p9UuSDDQCqEo4eDclnok5y5734Yf+vXw27TW/DOK4R15EEmqZhDFYtvqLmXf4bO6vYBgheCzssyz1636FAEWiw52lF/h4j+9If5AOfx999uyHXmUT4NA5jin01MNc2azWrxxNAYSWjNkJfO1EqSCDg3ebKZgf2mGUZZVtNyYMnnNrksA4QdnjMPlH0SnM9TXsZaanpWK6/C3BJfAsVxB/BDiWasUW8SZIhd3nam5aEDLV6KBx3Srutf7WYUIxUpo46383hbZtNVmEtdBax/lUo0WNlGVZA0dJs8XdNi2zJ5myrVb6w==</Modulus><Exponent>AQAB</Exponent><P>+feV/D4vr9mO2NvTWlO95Mze2UZnBeBe2qrHhuuWEcrFEBsi9Juykd6g2BdbtZ+/yCYUh1N5OlTaGblZO1tSX6Zl2xBmx5jDUVkylrfBGmyBdI06kWvMqg6zeXYS9H4IS6Gr0Uax4yH0d5mTBOm1KDiWD8NJ0HV/B0R9ScjMcRM=</P><Q>pjc1CgVWhvHuL66QdvfBSaNXExGnIvCBtPa4S9b2fOnbdktto3iVekuVzfef2OTBwPQq9B+797cIewrG/0hf5tPQycu2aw3v0QJpE4rJ/7onduDdfAsj3ma46wK3q2yI9DFKuL9RbUaaXuUGkztXSfGzeFuWMZj8O4jTwi+znMk=</Q><DP>IaIQijoLzItnTwJ086hk2o4+RdnVLtM7sAxegGbecFJqJXqhP2xboIjl921dJ5jxAwsso/C1VQXpuqBXw0bMVJZdChaw3ZZOYXmw9tqOnvGOkZIXGU354b/MokEi18bFcvez2Jq8gKUm8Zi2UWjouRq0BjbujZ/hkabDfNQJvgU=</DP><DQ>WttysreYRMuaV5YkgeOMVKRkxJextPei7ziuJUasFjv/KvqwQ9t2WhNXH+9sATOKdd8CW8+8//udNyT9Ai6dvZ+rUaN5Y6uKm8WlinkjUhZ/3AuvBk9QnBGqo0wo+huqAVGwdqyd5g3h9F1c6r5VSKZGZFQsFZB60FBK8KsCk4E=</DQ><InverseQ>XhyM/M8k4X2e8S1hvtJVpwZ+CIoVMJRfDuRR5zYbdO1ARdtsmop2q0C6i9dzkVCN0KLB12cyDoAZc/K9RKuQEUw8I+IyW6dykcBjm/xcC7bzjIOhjqY3uQRX3A5NYNN66naqE1RSPEHk1saOQ6yxG2fSwViWRpEjt72e1h7viG8=</InverseQ><D>jz/1Msq+NYt55NGjenH1d6vkOJIvrqxQSxd+C6/xAsz6w3cNs5kaekLjEZ4IvfkPfx3W8sVCQCZqPVobQhITMbU505ERuNQ4cGmHuL139JKpaXaegg7QPRncwO4KIdojcOQbVsan/8ZplPy30KZADpJmFQ4Kq06R/7q1MbBEJsqJzuB2hWVpYPppmZndrtZ+q8Y68HGOVchd80CBhdR5x9Eihuoe5USivzF+0+wQGXBxTpklX6RjDZFBH6/tB4PMjHoUEjPc7TInjoStl4Up9VYBrHx3RlcWjegDdCisIVFZynA/P59OCZrpQJCZRDsG5XRItVEETW7M9JldQU7FUQ==</D></RSAKeyValue>";

        public static byte[] EncryptData(byte[] _data)
        {
            if (_data == null || _data.Length == 0) return null;

            byte[] outData = null;
            try
            {
                using (RSACryptoServiceProvider rcsp = new RSACryptoServiceProvider())
                {
                    rcsp.FromXmlString(PublicKey);
                    // false selects PKCS#1 v1.5 padding. The data may be at most the modulus
                    // length in bytes minus 11, or the provider throws a CryptographicException
                    // that is caught below. The padding is random, so the same input gives
                    // different ciphertext on each call.
                    outData = rcsp.Encrypt(_data, false);
                }
            }
            catch (CryptographicException ex)
            {
                // Only CryptographicException is handled here; other exceptions reach the caller.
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
                    rcsp.FromXmlString(PrivateKey);
                    // The padding choice must match the false used in EncryptData, or decryption
                    // throws.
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
            // Any code page other than UNICODE, UTF8 included, encodes through GB2312, and
            // DecryptString must be given the same choice.
            if (_codePage == CodePage.UNICODE)
            {
                _data = StringHelper.Unicode.GetBytes(_value);
            }
            else
            {
                _data = StringHelper.GB2312.GetBytes(_value);
            }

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

            // Turns the hex text back into ciphertext bytes before they are decrypted with the
            // private key.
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
