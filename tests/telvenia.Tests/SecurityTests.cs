using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using telvenia.security;
using telvenia.util;
using Aes = telvenia.security.Aes;
using Xunit;

namespace telvenia.Tests
{
    public class SecurityTests
    {
        const string Md5Abc = "900150983CD24FB0D6963F7D28E17F72";
        const string Sha1Abc = "A9993E364706816ABA3E25717850C26C9CD0D89D";

        static string Hex(byte[] b) { return BitConverter.ToString(b).Replace("-", ""); }

        [Fact]
        public void Md5AndSha1OfAbc()
        {
            Assert.Equal(Md5Abc, Md5.CalcMd5HexString("abc"));
            Assert.Equal(Md5Abc, Hex(Md5.CalcMd5("abc")));
            Assert.Equal(Sha1Abc, Sha1.CalcSha1HexString("abc"));
            Assert.Equal(Sha1Abc, Hex(Sha1.CalcSha1("abc")));
        }

        [Fact]
        public void DigestsHashTheBytesOfTheirCodePage()
        {
            const string s = "中文";
            byte[] gb = StringHelper.GB2312.GetBytes(s), u16 = Encoding.Unicode.GetBytes(s), u8 = Encoding.UTF8.GetBytes(s);
            using (var md5 = MD5.Create())
            using (var sha = SHA1.Create())
            {
                Assert.Equal(Hex(md5.ComputeHash(gb)), Md5.CalcMd5HexString(s));
                Assert.Equal(Hex(md5.ComputeHash(u16)), Md5.CalcMd5HexString(s, CodePage.UNICODE));
                Assert.Equal(Hex(md5.ComputeHash(u8)), Md5.CalcMd5HexString(s, CodePage.UTF8));
                Assert.Equal(md5.ComputeHash(u8), Md5.CalcMd5(s, CodePage.UTF8));
                Assert.Equal(md5.ComputeHash(u16), Md5.CalcMd5(s, CodePage.UNICODE));
                Assert.Equal(Hex(sha.ComputeHash(gb)), Sha1.CalcSha1HexString(s));
                Assert.Equal(Hex(sha.ComputeHash(u16)), Sha1.CalcSha1HexString(s, CodePage.UNICODE));
                Assert.Equal(Hex(sha.ComputeHash(u8)), Sha1.CalcSha1HexString(s, CodePage.UTF8));
                Assert.Equal(sha.ComputeHash(u8), Sha1.CalcSha1(s, CodePage.UTF8));
                Assert.Equal(sha.ComputeHash(u16), Sha1.CalcSha1(s, CodePage.UNICODE));
            }
        }

        [Fact]
        public void EmptyInputGivesNullOrEmpty()
        {
            Assert.Null(Md5.CalcMd5(""));
            Assert.Null(Md5.CalcMd5HexString(new byte[0]));
            Assert.Null(Sha1.CalcSha1((byte[])null));
            Assert.Null(Sha1.CalcSha1HexString(""));
            Assert.Equal("", Md5.CalcMd5HexStringFromStream(new MemoryStream()));
            Assert.Equal("", Sha1.CalcSha1HexStringFromFile("/no/such/file.bin"));
        }

        [Fact]
        public void DigestsOfFilesAndStreams()
        {
            string dir = Path.Combine(Path.GetTempPath(), "dig-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string file = Path.Combine(dir, "abc.txt");
                File.WriteAllBytes(file, Encoding.ASCII.GetBytes("abc"));
                Assert.Equal(Md5Abc, Md5.CalcMd5HexStringFromFile(file));
                Assert.Equal(Sha1Abc, Sha1.CalcSha1HexStringFromFile(file));
                using (var ms = new MemoryStream(Encoding.ASCII.GetBytes("abc")))
                    Assert.Equal(Sha1Abc, Sha1.CalcSha1HexStringFromStream(ms));
            }
            finally { Directory.Delete(dir, true); }
        }

        [Theory]
        [InlineData("AB", CodePage.UNICODE, "QQBCAA==")]
        [InlineData("AB", CodePage.GB2312, "QUI=")]
        [InlineData("中", CodePage.GB2312, "1tA=")]
        public void Base64OverItsCodePage(string text, CodePage page, string b64)
        {
            Assert.Equal(b64, Base64.EncryptString(text, page));
            Assert.Equal(text, Base64.DecryptString(b64, page));
        }

        [Fact]
        public void Base64DefaultsToUnicodeAndSwallowsBadInput()
        {
            Assert.Equal("QQBCAA==", Base64.EncryptString("AB"));
            Assert.Equal("AB", Base64.DecryptString("QQBCAA=="));
            Assert.Equal("", Base64.DecryptString("not base64!"));
            Assert.Equal("", Base64.EncryptString(null));
        }

        [Fact]
        public void Base64FRoundTrip()
        {
            string enc = Base64F.EncryptStr("Hello 你好");
            Assert.EndsWith("==", enc);
            Assert.Equal("Hello 你好", Base64F.DecryptStr(enc));
        }

        [Fact]
        public void Base64FIsRandomisedAndChecked()
        {
            string[] encs = Enumerable.Range(0, 20).Select(i => Base64F.EncryptStr("abc", false)).ToArray();
            Assert.True(encs.Distinct().Count() > 1);
            foreach (string e in encs)
            {
                Assert.False(e.EndsWith("="));
                Assert.Equal("abc", Base64F.DecryptStr(e));
                // a changed character in the first data byte breaks the checksum
                char c = e[1] == 'A' ? 'B' : 'A';
                Assert.Equal("", Base64F.DecryptStr(e[0] + c.ToString() + e.Substring(2)));
            }
            Assert.Equal("==", Base64F.EncryptStr(""));
            Assert.Equal("", Base64F.DecryptStr("=="));
        }

        [Fact]
        public void EncipherRoundTrip()
        {
            string enc = Encipher.EncryptString("Hello World");
            Assert.Equal(12, enc.Length);
            Assert.NotEqual("Hello World", enc.Substring(0, 11));
            Assert.Equal("Hello World", Encipher.DecryptString(enc));
        }

        [Fact]
        public void EncipherKeepsOnlyCharacters32To125()
        {
            Assert.Equal("a b", Encipher.DecryptString(Encipher.EncryptString("a~b")));
            Assert.Equal("", Encipher.EncryptString(""));
            Assert.Equal("x", Encipher.DecryptString("x"));
        }

        [Fact]
        public void EncipherV2RoundTrip()
        {
            Assert.Equal("Hello", EncipherV2.DecryptStr(EncipherV2.EncryptStr("Hello")));
        }

        [Fact]
        public void EncipherV2BytesHexAndLimits()
        {
            Assert.Equal("中文abc", EncipherV2.Decrypt(EncipherV2.Encrypt("中文abc")));
            // _max above 24 wraps to 4..23; unshrunk data keeps (max+1) bytes per byte
            byte[] wide = EncipherV2.Encrypt("ab", 1, 30, false);
            Assert.Equal(15 * 2, wide.Length);
            Assert.Equal("ab", EncipherV2.Decrypt(wide));
            Assert.Equal(5 * 2, EncipherV2.Encrypt("ab", -1, 2, false).Length);
            Assert.Equal("中", EncipherV2.Decrypt(Bits.GetHex(EncipherV2.EncryptStr("中", 2, 6, true))));
            Assert.Null(EncipherV2.Encrypt(""));
            Assert.Equal("", EncipherV2.EncryptStr(""));
            Assert.Equal("", EncipherV2.Decrypt(null));
            Assert.Throws<ArgumentOutOfRangeException>(() => EncipherV2.Encrypt("ab", 10, 5, true));
        }

        [Fact]
        public void EncipherPwdKnownAnswerAndCompare()
        {
            Assert.Equal("0201606664", EncipherPwd.Encipher("abc", 0x0102));
            string hex = EncipherPwd.Encipher("abc");
            Assert.True(EncipherPwd.ComparePwd("abc", hex));
            Assert.False(EncipherPwd.ComparePwd("abd", hex));
            Assert.True(EncipherPwd.ComparePwd("abc", "02-01 60-66-64"));
            Assert.False(EncipherPwd.ComparePwd("abc", "0201"));
            Assert.False(EncipherPwd.ComparePwd("abc", "zz01606664"));
            Assert.False(EncipherPwd.ComparePwd("", hex));
            Assert.Equal("", EncipherPwd.Encipher("", 1));
        }

        [Theory]
        [InlineData("Abcdef1!", 8, 32, true)]
        [InlineData("abcdef1!", 8, 32, false)]   // no upper case
        [InlineData("ABCDEF1!", 8, 32, false)]   // no lower case
        [InlineData("Abcdefg!", 8, 32, false)]   // no digit
        [InlineData("Abcdefg1", 8, 32, false)]   // no symbol
        [InlineData("Abc def1!", 8, 32, false)]  // white space
        [InlineData("Ab1!", 8, 32, false)]       // too short
        [InlineData("Ab1!Ab1!Ab1!", 4, 8, false)] // too long
        [InlineData("Ab1!", 4, 8, true)]
        [InlineData("Ab1+", 4, 8, true)]         // a math symbol counts
        [InlineData("Abcdef1!", 9, 8, false)]    // max below min
        [InlineData("", 0, 0, false)]
        public void EncipherPwdPolicy(string pwd, int min, int max, bool ok)
        {
            Assert.Equal(ok, EncipherPwd.CheckPwdStr(pwd, min, max));
        }

        [Fact]
        public void EncipherPwdDefaultPolicyIs8To32()
        {
            Assert.True(EncipherPwd.CheckPwdStr("Abcdef1!"));
            Assert.False(EncipherPwd.CheckPwdStr("Ab1!"));
            Assert.False(EncipherPwd.CheckPwdStr("Abcdef1!" + new string('x', 25)));
        }

        [Fact]
        public void AesRoundTripWithBuiltInKey()
        {
            string enc = Aes.EncryptString("hello");
            Assert.Equal(32, enc.Length);
            Assert.Equal("hello", Aes.DecryptString(enc));
            string u = Aes.EncryptString("你好", CodePage.UNICODE);
            Assert.Equal("你好", Aes.DecryptString(u, CodePage.UNICODE));
            Assert.NotEqual(u, Aes.EncryptString("你好"));
            Assert.Equal("", Aes.EncryptString(""));
            Assert.Null(Aes.EncryptData(new byte[0]));
        }

        [Fact]
        public void AesKnownAnswerWithExplicitKey()
        {
            // FIPS-197 appendix C.1 (AES-128)
            byte[] key = Bits.GetHex("000102030405060708090a0b0c0d0e0f");
            byte[] plain = Bits.GetHex("00112233445566778899aabbccddeeff");
            byte[] enc = Aes.EncryptData(plain, key, CipherMode.ECB, PaddingMode.None);
            Assert.Equal("69C4E0D86A7B0430D8CDB78070B4C55A", Hex(enc));
            Assert.Equal(plain, Aes.DecryptData(enc, key, CipherMode.ECB, PaddingMode.None));
            // PKCS7 adds a whole block to a full block
            Assert.Equal(32, Aes.EncryptData(plain, key).Length);
            Assert.Equal(plain, Aes.DecryptData(Aes.EncryptData(plain, key), key));
        }

        [Fact]
        public void RsaRoundTripWithBuiltInKeyPair()
        {
            string enc = Rsa.EncryptString("hello 你好");
            Assert.Equal("hello 你好", Rsa.DecryptString(enc));
            Assert.NotEqual(enc, Rsa.EncryptString("hello 你好"));   // random PKCS#1 padding
            string u = Rsa.EncryptString("hi", CodePage.UNICODE);
            Assert.Equal("hi", Rsa.DecryptString(u, CodePage.UNICODE));
            byte[] data = { 1, 2, 3 };
            byte[] encData = Rsa.EncryptData(data);
            Assert.Equal(256, encData.Length);   // 2048-bit key
            Assert.Equal(data, Rsa.DecryptData(encData));
            Assert.Equal("", Rsa.EncryptString(""));
            Assert.Null(Rsa.EncryptData(null));
        }

        [Fact]
        public void RsaDataLongerThanOneBlockGivesNull()
        {
            Assert.Null(Rsa.EncryptData(new byte[300]));
        }
    }
}
