/*
 * Checks the hashing, encoding and encryption helpers with known answers and round trips,
 * including how each reports empty, null or broken input. Md5Abc and Sha1Abc are the expected
 * digests of "abc", shared by several tests. Hex turns bytes into the same upper-case form with no
 * separators that the helpers return. The failure conventions differ by helper: some give an empty
 * string and others give null.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using telvenia.security;
using telvenia.util;
using Xunit;
using Aes = telvenia.security.Aes;

namespace telvenia.Tests
{
    public class SecurityTests
    {
        const string Md5Abc = "900150983CD24FB0D6963F7D28E17F72", Sha1Abc = "A9993E364706816ABA3E25717850C26C9CD0D89D";

        static string Hex(byte[] b) { return BitConverter.ToString(b).Replace("-", ""); }

        [Fact]
        public void Md5AndSha1OfAbc()
        {
            // The string and byte-array forms of each digest must agree for the same input.
            Assert.Equal(Md5Abc, Md5.CalcMd5HexString("abc"));
            Assert.Equal(Md5Abc, Hex(Md5.CalcMd5("abc")));
            Assert.Equal(Sha1Abc, Sha1.CalcSha1HexString("abc"));
            Assert.Equal(Sha1Abc, Hex(Sha1.CalcSha1("abc")));
        }

        [Theory]
        [InlineData(CodePage.GB2312)]
        [InlineData(CodePage.UNICODE)]
        [InlineData(CodePage.UTF8)]
        public void DigestsHashTheBytesOfTheirCodePage(CodePage page)
        {
            // The expected digests come from the framework's MD5 and SHA1 over the bytes of the
            // chosen code page. Each helper must therefore encode with that page before hashing.
            byte[] b = Encoding.GetEncoding((int)page).GetBytes("中文");
            using (var md5 = MD5.Create())
            using (var sha = SHA1.Create())
            {
                Assert.Equal(Hex(md5.ComputeHash(b)), Md5.CalcMd5HexString("中文", page));
                Assert.Equal(md5.ComputeHash(b), Md5.CalcMd5("中文", page));
                Assert.Equal(Hex(sha.ComputeHash(b)), Sha1.CalcSha1HexString("中文", page));
                Assert.Equal(sha.ComputeHash(b), Sha1.CalcSha1("中文", page));
            }
        }

        [Fact]
        public void DigestsOfFilesStreamsAndNothing()
        {
            string file = Path.Combine(Path.GetTempPath(), "dig-" + System.Guid.NewGuid().ToString("N"));
            File.WriteAllBytes(file, Encoding.ASCII.GetBytes("abc"));
            try
            {
                Assert.Equal(Md5Abc, Md5.CalcMd5HexStringFromFile(file));
                Assert.Equal(Sha1Abc, Sha1.CalcSha1HexStringFromFile(file));
            }
            finally { File.Delete(file); }
            Assert.Equal(Sha1Abc, Sha1.CalcSha1HexStringFromStream(new MemoryStream(Encoding.ASCII.GetBytes("abc"))));
            // The file was deleted above, so the file helper gives "" for a missing file rather
            // than throwing. An empty stream also gives "". An empty string gives null from
            // CalcMd5, and an empty byte array gives null from CalcSha1HexString.
            Assert.Equal("", Md5.CalcMd5HexStringFromFile(file));
            Assert.Equal("", Md5.CalcMd5HexStringFromStream(new MemoryStream()));
            Assert.Null(Md5.CalcMd5(""));
            Assert.Null(Sha1.CalcSha1HexString(new byte[0]));
        }

        [Theory]
        [InlineData("AB", CodePage.UNICODE, "QQBCAA==")]
        [InlineData("AB", CodePage.GB2312, "QUI=")]
        [InlineData("中", CodePage.GB2312, "1tA=")]
        public void Base64OverItsCodePage(string text, CodePage page, string b64)
        {
            // UNICODE stores two bytes per character, so "AB" encodes longer than in GB2312, and
            // decoding must use the same page to get the text back.
            Assert.Equal(b64, Base64.EncryptString(text, page));
            Assert.Equal(text, Base64.DecryptString(b64, page));
        }

        [Fact]
        public void Base64DefaultsToUnicodeAndSwallowsBadInput()
        {
            Assert.Equal("AB", Base64.DecryptString(Base64.EncryptString("AB")));
            // Input that is not valid Base64 decodes to "" instead of throwing.
            Assert.Equal("", Base64.DecryptString("not base64!"));
        }

        [Fact]
        public void Base64FRoundTrip()
        {
            // In the default form the output ends with "==", and it decodes back to the mixed
            // Latin and CJK text.
            string enc = Base64F.EncryptStr("Hello 你好");
            Assert.EndsWith("==", enc);
            Assert.Equal("Hello 你好", Base64F.DecryptStr(enc));
        }

        [Fact]
        public void Base64FIsRandomisedAndChecked()
        {
            // Twenty encodings of the same text are made with the second argument false, and at
            // least two must differ.
            string[] encs = Enumerable.Range(0, 20).Select(i => Base64F.EncryptStr("abc", false)).ToArray();
            Assert.True(encs.Distinct().Count() > 1);
            foreach (string enc in encs)
            {
                Assert.False(enc.EndsWith("="));
                Assert.Equal("abc", Base64F.DecryptStr(enc));
                char c = enc[1] == 'A' ? 'B' : 'A';   // alters the first byte only: checksum fails
                Assert.Equal("", Base64F.DecryptStr(enc[0] + c.ToString() + enc.Substring(2)));
            }
            // Empty input encodes to "==" alone, and "==" decodes back to "".
            Assert.Equal("==", Base64F.EncryptStr(""));
            Assert.Equal("", Base64F.DecryptStr("=="));
        }

        [Fact]
        public void EncipherRoundTripKeepsCharacters32To125()
        {
            // The first eleven characters differ from the plain text, so the text is not passed
            // through.
            string enc = Encipher.EncryptString("Hello World");
            Assert.NotEqual("Hello World", enc.Substring(0, 11));
            Assert.Equal("Hello World", Encipher.DecryptString(enc));
            // A tilde, CJK characters and control characters lie outside 32 to 125 and must all
            // survive the round trip.
            Assert.Equal("a~b", Encipher.DecryptString(Encipher.EncryptString("a~b")));
            Assert.Equal("中文\r\n\t~", Encipher.DecryptString(Encipher.EncryptString("中文\r\n\t~")));
            Assert.Equal("Hello World", Encipher.DecryptString("Xu||!0g!$|tP"));   // made before characters outside 32..125 were kept
            // A one-character string decodes to itself.
            Assert.Equal("x", Encipher.DecryptString("x"));
        }

        [Fact]
        public void EncipherV2RoundTrip()
        {
            // A plain ASCII string survives the round trip.
            Assert.Equal("Hello", EncipherV2.DecryptStr(EncipherV2.EncryptStr("Hello")));
            Assert.Equal("啊a", EncipherV2.DecryptStr(EncipherV2.EncryptStr("啊a")));   // GB2312 B0 A1: A1 next to a filler byte is no GB2312 character
            Assert.Equal("中文ab", EncipherV2.DecryptStr("b\u8B0CUB1Wo\u8852k' H\u8750E\u81448fabbA"));   // made by the GB2312 form
        }

        [Fact]
        public void EncipherV2BytesHexAndLimits()
        {
            byte[] wide = EncipherV2.Encrypt("中a", 1, 30, false);   // max 30 wraps to 14
            Assert.Equal(15 * 3, wide.Length);
            Assert.Equal("中a", EncipherV2.Decrypt(wide));
            Assert.Equal(5 * 2, EncipherV2.Encrypt("ab", -1, 2, false).Length);   // max below 4 becomes 4
            // With the last argument true, EncryptStr gives hex text. Bits.GetHex turns it back
            // into the bytes Decrypt takes.
            Assert.Equal("中", EncipherV2.Decrypt(Bits.GetHex(EncipherV2.EncryptStr("中", 2, 6, true))));
            // An empty string encrypts to null, and decrypting null gives "".
            Assert.Null(EncipherV2.Encrypt(""));
            Assert.Equal("", EncipherV2.Decrypt(null));
            // A minimum above the maximum throws rather than being adjusted.
            Assert.Throws<ArgumentOutOfRangeException>(() => EncipherV2.Encrypt("ab", 10, 5, true));
        }

        [Fact]
        public void EncipherPwdKnownAnswerAndCompare()
        {
            // With the seed 0x0102, the hex starts with 02 01, the seed's bytes low byte first,
            // followed by bytes that depend on the password.
            Assert.Equal("0201606664", EncipherPwd.Encipher("abc", 0x0102));
            string hex = EncipherPwd.Encipher("abc");
            Assert.True(EncipherPwd.ComparePwd("abc", hex));
            Assert.False(EncipherPwd.ComparePwd("abd", hex));
            // Dashes and spaces between the hex pairs are ignored when comparing.
            Assert.True(EncipherPwd.ComparePwd("abc", "02-01 60-66-64"));
            // A string too short to hold any password bytes fails, and so does one with characters
            // that are not hex.
            Assert.False(EncipherPwd.ComparePwd("abc", "0201"));
            Assert.False(EncipherPwd.ComparePwd("abc", "zz01606664"));
            Assert.True(EncipherPwd.CheckPwdStr("Abcdef1!"));   // default 8..32
            Assert.False(EncipherPwd.CheckPwdStr("Ab1!"));
        }

        [Theory]
        [InlineData("Ab1!", true)]
        [InlineData("ab1!", false)]      // no upper case
        [InlineData("AB1!", false)]      // no lower case
        [InlineData("Abc!", false)]      // no digit
        [InlineData("Abc1", false)]      // no symbol
        [InlineData("Ab 1!", false)]     // white space
        [InlineData("Ab1", false)]       // too short
        [InlineData("Ab1!Ab1!A", false)] // too long
        [InlineData("", false)]
        public void EncipherPwdPolicy(string pwd, bool ok)
        {
            // A password passes only with an upper-case letter, a lower-case letter, a digit and a
            // symbol, no white space, and a length from min to max inclusive.
            Assert.Equal(ok, EncipherPwd.CheckPwdStr(pwd, 4, 8));
            // A maximum below the minimum fails every password, including ones that pass above.
            Assert.False(EncipherPwd.CheckPwdStr(pwd, 9, 8));   // max below min
        }

        [Fact]
        public void AesRoundTripWithBuiltInKey()
        {
            // A five-character input gives a 32-character result with the built-in key, and it
            // decrypts back.
            string enc = Aes.EncryptString("hello");
            Assert.Equal(32, enc.Length);
            Assert.Equal("hello", Aes.DecryptString(enc));
            string encUnicode = Aes.EncryptString("你好", CodePage.UNICODE);
            Assert.Equal("你好", Aes.DecryptString(encUnicode, CodePage.UNICODE));
            // A different code page gives different plain bytes, so the two results differ.
            Assert.NotEqual(encUnicode, Aes.EncryptString("你好"));
            // An empty array gives null.
            Assert.Null(Aes.EncryptData(new byte[0]));
        }

        [Fact]
        public void AesKnownAnswerWithExplicitKey()
        {
            // FIPS-197 appendix C.1 (AES-128)
            byte[] key = Bits.GetHex("000102030405060708090a0b0c0d0e0f"), plain = Bits.GetHex("00112233445566778899aabbccddeeff");
            byte[] enc = Aes.EncryptData(plain, key, CipherMode.ECB, PaddingMode.None);
            Assert.Equal("69C4E0D86A7B0430D8CDB78070B4C55A", Hex(enc));
            Assert.Equal(plain, Aes.DecryptData(enc, key, CipherMode.ECB, PaddingMode.None));
            // The overloads with only a key use their own default mode and padding, and must round
            // trip.
            Assert.Equal(plain, Aes.DecryptData(Aes.EncryptData(plain, key), key));
        }

        [Fact]
        public void RsaRoundTripWithBuiltInKeyPair()
        {
            // The built-in key pair both encrypts and decrypts, so no key is passed in.
            string enc = Rsa.EncryptString("hello 你好");
            Assert.Equal("hello 你好", Rsa.DecryptString(enc));
            Assert.NotEqual(enc, Rsa.EncryptString("hello 你好"));   // random PKCS#1 padding
            // Both directions must use the same code page to get the text back.
            Assert.Equal("hi", Rsa.DecryptString(Rsa.EncryptString("hi", CodePage.UNICODE), CodePage.UNICODE));
            byte[] encData = Rsa.EncryptData(new byte[] { 1, 2, 3 });
            Assert.Equal(256, encData.Length);   // 2048-bit key
            Assert.Equal(new byte[] { 1, 2, 3 }, Rsa.DecryptData(encData));
        }

        [Fact]
        public void RsaFailureGivesNull()
        {
            Assert.Null(Rsa.EncryptData(new byte[300]));   // longer than one block
            // Null input also gives null rather than throwing.
            Assert.Null(Rsa.EncryptData(null));
        }
    }
}
