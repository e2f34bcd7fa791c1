/*
 * Writes values into the byte buffer classes, compares the exact bytes produced and reads them
 * back. Cases covered: typed numbers and strings in either byte order, checksums appended by
 * WriteBCC and verified by Check, short or null input, growth past the starting capacity,
 * fixed-width strings, search and removal, saving to disk, and hwStream's expression syntax. Each
 * test builds its own BufferStream, and Hex turns space-separated hex text into the expected
 * arrays.
 */
using System;
using System.Linq;
using telvenia.io;
using telvenia.util;
using Xunit;

namespace telvenia.Tests
{
    public class IoBufferTests
    {
        /// <summary>
        /// Expects single spaces between hex bytes; each piece is parsed in base 16.
        /// </summary>
        static byte[] Hex(string s) => s.Split(' ').Select(h => Convert.ToByte(h, 16)).ToArray();

        [Fact]
        public void TypedBigEndianFrameWritesAndReadsBack()
        {
            // In Big mode the short and the int come out most significant byte first: 01 02, then
            // 01 02 03 04.
            var bs = new BufferStream { Endian = Endian.Big };
            bs.Write((short)0x0102);
            bs.Write(0x01020304);
            // The string takes a four-byte length of 4, then two bytes per character with the low
            // byte first, even in Big mode.
            bs.Write("AB");
            // WriteTinyString writes a one-byte length, here 2, followed by the encoded bytes.
            bs.WriteTinyString("中");
            // "2024" is packed two digits per byte into the 2 bytes asked for: 20 24.
            bs.WriteBCD("2024", 2);
            Assert.Equal(Hex("01 02 01 02 03 04 00 00 00 04 41 00 42 00 02 D6 D0 20 24"), bs.ReadAll());

            bs.Position = 0;
            Assert.Equal(0x0102, bs.ReadInt16());
            Assert.Equal(0x01020304, bs.ReadInt32());
            Assert.Equal("AB", bs.ReadString());
            Assert.Equal("中", bs.ReadTinyString());
            Assert.Equal("2024", bs.ReadBCD(2));
            // Every write is read back exactly, so the position ends at Count.
            Assert.Equal(bs.Count, bs.Position);
            bs.Write('中');
            // A char takes two bytes, so stepping back 2 lands on it.
            bs.Position -= 2;
            Assert.Equal('中', bs.ReadChar());
        }

        [Fact]
        public void Crc16IsAppendedLowByteFirst()
        {
            var bs = new BufferStream();
            bs.Write(Hex("01 02 03"));
            // Endian is left at its default here; the two checksum bytes follow the data.
            bs.WriteBCC(Bits.BccMode.CRC16);
            Assert.Equal(Hex("01 02 03 61 61"), bs.ReadAll());
        }

        // Every mode verifies the checksum it appends, on both byte orders, and a corrupted body fails.
        [Theory]
        [InlineData(Bits.BccMode.Xor, 1)] [InlineData(Bits.BccMode.Add, 1)] [InlineData(Bits.BccMode.Add16, 2)]
        [InlineData(Bits.BccMode.Add32, 4)] [InlineData(Bits.BccMode.HAdd, 1)] [InlineData(Bits.BccMode.HAdd16, 2)]
        [InlineData(Bits.BccMode.HAdd32, 4)] [InlineData(Bits.BccMode.LAdd, 1)] [InlineData(Bits.BccMode.LAdd16, 2)]
        [InlineData(Bits.BccMode.LAdd32, 4)] [InlineData(Bits.BccMode.HLAdd, 2)] [InlineData(Bits.BccMode.HLAdd16, 4)]
        [InlineData(Bits.BccMode.HLAdd32, 8)] [InlineData(Bits.BccMode.SUM1, 2)] [InlineData(Bits.BccMode.CRC8, 1)]
        [InlineData(Bits.BccMode.CRC16, 2)] [InlineData(Bits.BccMode.CRC16R, 2)]
        public void EachChecksumModeVerifiesWhatItWrites(Bits.BccMode mode, int width)
        {
            foreach (Endian endian in new[] { Endian.Little, Endian.Big })
            {
                var bs = new BufferStream { Endian = endian };
                bs.Write(Hex("A5 13 F0 07"));
                bs.WriteBCC(mode);
                // The appended checksum is exactly width bytes long, from 1 for Xor up to 8 for
                // HLAdd32.
                Assert.Equal(4 + width, bs.Count);
                Assert.True(bs.Check(0, 4, mode));
                // The last argument gives where the stored checksum sits: 4, where WriteBCC put
                // it, passes, and 5 fails.
                Assert.True(bs.Check(0, 4, mode, 4));
                Assert.False(bs.Check(0, 4, mode, 5));
                // 0x13 ^ 0x31 = 0x22 changes one body byte, and every mode must notice the change.
                bs.BaseBuffer[1] ^= 0x31;
                Assert.False(bs.Check(0, 4, mode));
            }
        }

        [Fact]
        public void NullStringsWriteAnEmptyString()
        {
            var bs = new BufferStream();
            bs.Write((string)null);
            bs.WriteBigString(null);
            // Each null string is written as four zero bytes, the same as an empty string, and
            // reads back as "" rather than null.
            Assert.Equal(new byte[8], bs.ReadAll());
            bs.Position = 0;
            Assert.Equal("", bs.ReadString());
            Assert.Equal("", bs.ReadBigString());
            Assert.Equal(8, bs.Position);
        }

        [Fact]
        public void ShortDataReadsDefaultsWithoutMoving()
        {
            var bs = new BufferStream(Hex("00 00 00 09 41"));
            bs.Endian = Endian.Big;
            // Six bytes are asked of five: ReadBytes gives null, ReadInt64 gives 0, and neither
            // moves the position.
            Assert.Null(bs.ReadBytes(6));
            Assert.Equal(0L, bs.ReadInt64());
            Assert.Equal(0, bs.Position);
            // The length prefix says 9 bytes but only 1 follows: the prefix is consumed, no text.
            Assert.Equal("", bs.ReadString());
            Assert.Equal(4, bs.Position);
        }

        [Fact]
        public void TypedWritesGrowTheBuffer()
        {
            // 512 is only a starting size; 200 ints need 800 bytes, so the buffer must grow.
            var bs = new BufferStream(512);
            for (int i = 0; i < 200; i++)
                bs.Write(i);
            Assert.Equal(800, bs.Count);
            Assert.True(bs.Capacity >= 800);
            // 796 = 199 × 4, the offset of the last int written.
            bs.Position = 796;
            Assert.Equal(199, bs.ReadInt32());
        }

        [Theory]
        [InlineData(Endian.Big, "01 02", 0x0102)]
        [InlineData(Endian.Little, "01 02", 0x0201)]
        [InlineData(Endian.Big, "01 02 03 04 05", 0x01020304)]
        public void ReadInt32OfLengthFollowsByteOrder(Endian endian, string hex, int expected)
        {
            var bs = new BufferStream(Hex(hex)) { Endian = endian };
            // With a length, ReadInt32 reads that many bytes in the buffer's byte order. 01 02 is
            // 0x0102 in Big and 0x0201 in Little. With five bytes the value equals the first four,
            // 0x01020304, yet the position still moves past all five.
            Assert.Equal(expected, bs.ReadInt32(bs.Count));
            Assert.Equal(bs.Count, bs.Position);
        }

        [Theory]
        [InlineData("ab", 4, 0x00, "61 62 00 00", "ab")]
        [InlineData("ab", 4, 0x20, "61 62 20 20", "ab  ")]
        [InlineData("abcdef", 4, 0x00, "61 62 63 64", "abcd")]
        [InlineData("", 3, 0x00, "00 00 00", "")]
        public void FixedStringsArePaddedOrCut(string s, int len, byte pad, string hex, string back)
        {
            var bs = new BufferStream();
            // The text is padded with the pad byte or cut to len bytes. Reading back drops 0x00
            // padding but keeps 0x20 padding, so "ab" padded with spaces returns "ab  ".
            bs.WriteFixedString(s, CodePage.GB2312, len, pad);
            Assert.Equal(Hex(hex), bs.ReadAll());
            bs.Position = 0;
            Assert.Equal(back, bs.ReadFixedString(len, CodePage.GB2312));
        }

        [Fact]
        public void FindMatchAndRemove()
        {
            var bs = new BufferStream(Hex("10 01 20 03 01 02 03 04"));
            // 01 also occurs at offset 1, but it is followed by 20, so the first full match is at
            // 4.
            Assert.Equal(4, bs.FindBytes(Hex("01 02 03")));
            // At offset 1 the bytes are 01 20 03. The third argument lets FF stand for any byte;
            // without it, the 20 fails the match.
            Assert.True(bs.IsMatch(Hex("01 FF 03"), 1, 0xFF));
            Assert.False(bs.IsMatch(Hex("01 FF 03"), 1));
            // At offset 6 the pattern would run past the end, which gives no match rather than an
            // exception.
            Assert.False(bs.IsMatch(Hex("03 04 05"), 6));
            Assert.Equal(6, bs.FindLast(0x03));
            // Removes the three bytes 01 20 03 starting at offset 1.
            bs.RemoveRange(1, 3);
            Assert.Equal(Hex("10 01 02 03 04"), bs.ReadAll());
            // RemoveBytes drops bytes from the front, here 10 01.
            bs.RemoveBytes(2);
            Assert.Equal(Hex("02 03 04"), bs.ReadAll());
        }

        [Fact]
        public void SaveToFileWritesTheDataOrThrows()
        {
            using (var t = new IoTemp())
            {
                var bs = new BufferStream(Hex("01 02"));
                bs.Save(t["b.bin"]);
                Assert.Equal(Hex("01 02"), System.IO.File.ReadAllBytes(t["b.bin"]));
                // Save does not create the missing "none" folder, and the failure surfaces as an
                // IOException.
                Assert.ThrowsAny<System.IO.IOException>(() => bs.Save(t["none/b.bin"]));
            }
        }

        [Fact]
        public void HwStreamWritesExpressionsAndHex()
        {
            var hs = new hwStream(512);
            // %xor% becomes the XOR of the bytes before it, 0xAA ^ 0x01 = 0xAB; WriteHexBytes
            // splits its text on the given separator.
            hs.WriteExpression("AA 01 %xor%");
            hs.WriteHexBytes("0B-0C", '-');
            Assert.Equal(Hex("AA 01 AB 0B 0C"), hs.ReadAll());
        }
    }
}
