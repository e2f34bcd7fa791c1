/*
 * Known-answer tests for the util helpers. They cover hex parsing and formatting, the checksum
 * modes, bit and byte conversions, BCD dates and numbers, string width and escaping helpers,
 * validators, plane geometry, integer division rounding, date arithmetic and formatting, and
 * counter-based id generators. Most inputs are chosen so the expected value can be worked out by
 * hand. Others pin down edge cases: empty input, out-of-range offsets, invalid digits, and values
 * that overflow or wrap.
 */
using System;
using System.Drawing;
using System.Linq;
using telvenia.security;
using telvenia.util;
using Xunit;
using static telvenia.util.Bits;
using static telvenia.util.TimeAssist;
using BCD = telvenia.util.BcdConverter;
using SH = telvenia.util.StringHelper;

namespace telvenia.Tests
{
    public class UtilTests
    {
        /// <summary>
        /// The two bytes 0x3A and 0x21 give checksums that are easy to work out by hand. For
        /// example, their XOR is 0x1B and their sum is 0x5B.
        /// </summary>
        static readonly byte[] D = { 0x3A, 0x21 };
        static byte[] B(params byte[] b) => b;

        [Fact]
        public void BitsHexAndBitsKnownAnswers()
        {
            // The odd digit count leaves a final "3", which becomes its own byte 0x03.
            Assert.Equal(B(0x1B, 0x03), GetHex("1B3"));
            // Tokens are split on the separator. In the comma case, the empty token between the
            // two commas yields no byte.
            Assert.Equal(B(0x0A, 0x1B), SpliteHex("A 1B"));
            Assert.Equal(B(0x0A, 0xFF), SpliteHex("0A,,1FF,FF", ','));
            // Eight bits are shown, with a space before each group of four, so 5 becomes " 0000
            // 0101".
            Assert.Equal(" 0000 0101", GetBits(5L, 8, 4));
            Assert.Equal(0x5Bu, GetBcc(D, BccMode.HLAdd));
        }

        [Fact]
        public void BitsHexParsingAndFormatting()
        {
            Assert.Equal(B(0xA1, 0xB2), SpliteHex("A1B2C"));   // a lone last digit is dropped
            Assert.Equal(B(0xA1, 0xB2, 0x0C), GetHex("a1b2c"));
            byte[] b = { 1, 2, 0xAB };
            Assert.Equal("01 02 AB", GetHexString(b, ' '));
            Assert.Equal("02-AB", GetHexString(b, 1, 5, '-'));
            // A start index equal to the array length yields an empty string and does not throw.
            Assert.Equal("", GetHexString(b, 3, 1, '-'));
            // Widths of 0 print all 64 bits with no grouping. 2^63 gives a 1 followed by 63 zeros.
            Assert.Equal("1" + new string('0', 63), GetBits(ulong.MaxValue / 2 + 1, 0, 0));
        }

        [Theory]
        [InlineData(BccMode.Xor, 0x1Bu)]
        [InlineData(BccMode.Add, 0x5Bu)]
        [InlineData(BccMode.SUM1, 0x5Bu)]
        [InlineData(BccMode.HAdd, 5u)]
        [InlineData(BccMode.LAdd32, 11u)]
        [InlineData(BccMode.HLAdd16, 0x050Bu)]
        [InlineData(BccMode.HLAdd32, 0x0005000Bu)]
        public void GetBccModes(BccMode mode, uint bcc)
        {
            // For D, the high nibbles 3 and 2 sum to 5 and the low nibbles A and 1 sum to 11. The
            // HL modes pack the two sums together, as 0x050B in 16 bits and 0x0005000B in 32 bits.
            Assert.Equal(bcc, GetBcc(D, mode));
        }

        [Fact]
        public void GetBccCrcModesAndBadRanges()
        {
            byte[] data = System.Text.Encoding.ASCII.GetBytes("x123456789");
            // The range from offset 1 with length 9 skips the leading "x" and checks only the nine
            // digits. Both CRC16 modes give the same value here.
            Assert.Equal(0x4B37u, GetBcc(data, 1, 9, BccMode.CRC16));
            Assert.Equal(0x4B37u, GetBcc(data, 1, 9, BccMode.CRC16R));
            Assert.Equal(0x37u, GetBcc(data, 1, 9, BccMode.CRC8));   // the low byte, as BufferStream writes it
            // With no mode given, the result equals the XOR value 0x1B.
            Assert.Equal(0x1Bu, GetBcc(D));
            // A negative offset, a zero length and a range running past the end all give 0 instead
            // of throwing.
            Assert.Equal(0u, GetBcc(data, -1, 2, BccMode.Add));
            Assert.Equal(0u, GetBcc(data, 0, 0, BccMode.Add));
            Assert.Equal(0u, GetBcc(data, 9, 2, BccMode.Add));
        }

        [Fact]
        public void BitsBytesBitFlagsAndConversions()
        {
            Assert.Equal(B(0xD6, 0xD0), Bits.GetBytes("中", 936));
            // The test expects a code page of -5 to fall back to UTF-16, so "A" becomes the two
            // bytes 0x41 and 0x00.
            Assert.Equal(B(0x41, 0), Bits.GetBytes("A", -5));   // unknown code page: UTF-16
            Assert.Equal(-12.345m, GetDecimal(Bits.GetBytes(-12.345m), 0));
            // An all-zero buffer decodes to 0m.
            Assert.Equal(0m, GetDecimal(new byte[15], 0));
            // Bit indexes start at 0: 5 is binary 101, so bit 2 is set and bit 1 is clear. Index
            // 32 lies outside an int, so it reports false even for -1.
            Assert.True(CheckBits(5, 2));
            Assert.False(CheckBits(5, 1));
            Assert.False(CheckBits(-1, 32));
            // The first flag is bit 0, so true, false, true gives binary 101, which is 5.
            Assert.Equal(5, JoinInt32(true, false, true));
            // Setting only the 64th flag sets the sign bit, so the result is negative.
            Assert.True(JoinInt64(Enumerable.Repeat(false, 63).Concat(new[] { true }).ToArray()) < 0);
            byte[] f = new byte[4];
            // The arguments are start index, count and value: two bytes from index 1 are set to 7.
            Fill(f, 1, 2, 7);
            Assert.Equal(B(0, 7, 7, 0), f);
            // The test expects Compare to be true when the first array begins with all of the
            // second, and false when the first is shorter.
            Assert.True(Compare(B(1, 2, 3), B(1, 2)));
            Assert.False(Compare(B(1), B(1, 2)));
            Assert.Equal(31, Bits.ToInt32("0x1F"));
            Assert.Equal(-1, Bits.ToInt16("0XFFFF"));
            // Parsing requires the 0x or 0X prefix. "0XFFFF" wraps to -1 as a 16-bit value.
            Assert.Throws<FormatException>(() => Bits.ToInt32("1F"));
            Assert.True(IsEndian(BitConverter.IsLittleEndian ? Endian.Little : Endian.Big));
        }

        [Fact]
        public void BcdDateTimeKnownAnswers()
        {
            var t = new DateTime(2024, 3, 15, 10, 45, 30);
            // The long form writes the century byte and no weekday. The short form drops the
            // century and adds a weekday byte, 0x05 for this Friday.
            byte[] longForm = BCD.GetBCD(t, true, false);
            Assert.Equal(B(0x20, 0x24, 0x03, 0x15, 0x10, 0x45, 0x30), longForm);
            Assert.Equal(t, BCD.ToDateTime(longForm, 0, true, false));
            byte[] shortForm = BCD.GetBCD(t, false, true);
            Assert.Equal(B(0x24, 0x03, 0x15, 0x05, 0x10, 0x45, 0x30), shortForm);
            Assert.Equal(t, BCD.ToDateTime(shortForm, 0, false, true));
            // "123" is padded on the left to four digits. Passing true pads on the right instead.
            Assert.Equal(B(0x01, 0x23), BCD.GetBCD("123", 2));
            Assert.Equal(t.Date, BCD.ToDate(longForm, 0, true));
            // The date part of the result falls back to 2000-01-01.
            Assert.Equal(new DateTime(2000, 1, 1, 10, 45, 30), BCD.ToTime(longForm, 4));
        }

        [Fact]
        public void BcdPaddingTrimmingAndClamping()
        {
            Assert.Equal(B(0x12, 0x30), BCD.GetBCD("123", 2, true));
            // Only the last four digits fit in two bytes. A length of 0 sizes the output to the
            // digits, padding "12345" to 01 23 45.
            Assert.Equal(B(0x23, 0x45), BCD.GetBCD("12345", 2));
            Assert.Equal(B(0x01, 0x23, 0x45), BCD.GetBCD("12345", 0));
            Assert.Empty(BCD.GetBCD("", 0));
            // A byte with a non-decimal nibble, such as 0x3A or 0xFF, reads as "00".
            Assert.Equal("001200", BCD.FromBCD(B(0x00, 0x12, 0x3A)));
            // With true, whole leading zero bytes are dropped.
            Assert.Equal("0500", BCD.FromBCD(B(0, 0, 0x05, 0xFF), true));
            // A range that runs past the end of the array returns "".
            Assert.Equal("", BCD.FromBCD(new byte[2], 1, 2));
            Assert.Equal(123, BCD.ToInt32(B(0x01, 0x23), 0, 2));
            // Non-digits are dropped and leading zeros are trimmed. With true, each non-digit
            // becomes "0" instead, so "1A2" becomes "102".
            Assert.Equal("12", BCD.TrimBCD("00A12", false));
            Assert.Equal("102", BCD.TrimBCD("1A2", true));
            Assert.Equal(0x47, BCD.GetBCD((byte)47));
            Assert.Equal(47, BCD.ToByte((byte)0x47));
            // month 13 becomes 1, day 30 of February becomes 1, hour 25 becomes 0
            var bad = B(0x24, 0x13, 0x30, 0x25, 0x00, 0x00);
            Assert.Equal(new DateTime(2024, 1, 30), BCD.ToDateTime(bad, 0, false, false));
            Assert.Equal(new DateTime(2024, 2, 1), BCD.ToDate(B(0x24, 0x02, 0x30), 0, false));
        }

        [Fact]
        public void StringHelperKnownAnswers()
        {
            Assert.Equal("Ａ１　！", SH.GetDBString("A1 !"));
            Assert.Equal("a%20b%3dc%23", SH.GetEscapeString("a b=c#"));
            Assert.Equal("a b=c#", SH.GetUnescapeString("a%20b%3dc%23"));
            // The wide character counts as two columns, so a width of 3 splits the text into "ab",
            // then the wide character with "c", then "d".
            Assert.Equal(new[] { "ab", "中c", "d" }, SH.GetLines("ab中cd", 3));
            // The wide character plus "a" fill three of the four columns, so one 0x2E byte is
            // appended.
            Assert.Equal("中a.", SH.PaddingRight("中a", 4, 0x2E));
        }

        [Fact]
        public void StringHelperWidthsEscapesAndSplits()
        {
            // "a" plus the wide character would need three columns. Only "a" fits in two, and the
            // spare column is padded.
            Assert.Equal("a.", SH.PaddingRight("a中", 2, 0x2E));   // half a character is padded
            Assert.Equal("00a", SH.PaddingLeft("a", 3, 0x30));
            Assert.Equal(".a", SH.PaddingLeft("中a", 2, 0x2E));
            Assert.Equal("100%25", SH.GetEscapeString("100%", "#"));
            // Malformed escapes, such as "%4 " and "%zz", are left as they are.
            Assert.Equal("%4 %zz", SH.GetUnescapeString("%4 %zz"));
            // Both CRLF and a lone LF end a line, so "a\r\n\nb" yields an empty middle line.
            Assert.Equal(new[] { "a", "", "b" }, SH.GetLines("a\r\n\nb", 5));
            // The newline is dropped, and the wide character does not fit in the remaining width.
            Assert.Equal("ab", SH.GetSubString("a\nb中", 3));
            Assert.Equal(new[] { "ab", "cd", "e" }, SH.Split("abcde", 2));
            Assert.Equal("abc", SH.Remove("a-b_c", "-_"));
            // The emoji has no equivalent in GB2312, so it cannot come back unchanged.
            Assert.NotEqual("\U0001F600", SH.EncodingConvert("\U0001F600", CodePage.GB2312));
        }

        [Theory]
        [InlineData("192.168.1.255", true)]
        [InlineData("256.1.1.1", false)]
        [InlineData("1.2.3.", false)]
        [InlineData("", true)]
        public void StringHelperIsIpv4(string s, bool ok) { Assert.Equal(ok, SH.IsIpv4(s)); }

        [Fact]
        public void StringHelperValidators()
        {
            Assert.True(SH.IsMobile("13812345678"));
            Assert.True(SH.IsPhone("010-12345678"));
            Assert.True(SH.IsInteger("42", false, 1, 50));
            Assert.False(SH.IsInteger("51", false, 1, 50));
            Assert.True(SH.IsPassword("Ab1!", 4, 8, false, false, true, true, true, true, true));
            // The only difference from the line above is the space, which makes the password
            // invalid.
            Assert.False(SH.IsPassword("Ab1 !", 4, 8, false, false, true, true, true, true, true));
            Assert.False(SH.IsMatch("abx", 1, 3, "xyz"));
        }

        [Fact]
        public void MathExKnownAnswers()
        {
            // An angle of 90 moves the point toward larger Y. Paired with the -90 result below for
            // a point above the start, this shows angles follow screen coordinates, where Y grows
            // downward.
            Assert.Equal(new Point(0, 10), MathEx.CalcPoint(new Point(0, 0), 90, 10));
            // The point sits 3 units above the segment, and its foot falls inside the segment, so
            // the result is the perpendicular distance.
            Assert.Equal(3, MathEx.P2LDistance(new Point(5, 3), new Point(0, 0), new Point(10, 0)), 6);
            // The corners can come in any order. The result spans from the smaller to the larger
            // of each coordinate.
            Assert.Equal(new Rectangle(2, 5, 8, 3), MathEx.Rectangle(new Point(10, 5), new Point(2, 8)));
        }

        [Fact]
        public void MathExGeometryBranches()
        {
            PointF p = MathEx.CalcPointF(new PointF(1, 1), 180, 10);
            Assert.Equal(new PointF(-9, 1), new PointF((float)Math.Round(p.X, 4), (float)Math.Round(p.Y, 4)));
            Assert.Equal(5, MathEx.P2PDistance(0, 0, 3, 4));
            // When the point lies past an end of the segment, the distance is measured to that
            // endpoint. For example, (13,4) to (10,0) is the 3-4-5 triangle.
            Assert.Equal(5, MathEx.P2LDistance(0, 5, 0, 0, 10, 0), 6);     // beyond the start
            Assert.Equal(5, MathEx.P2LDistance(13f, 4f, 0, 0, 10, 0), 6);  // beyond the end
            Assert.Equal(0, MathEx.P2LDistance(10, 0, 0, 0, 10, 0));
            Assert.Equal(5, MathEx.P2LDistance(3, 4, 0, 0, 0, 0), 6);      // zero-length segment
            Assert.Equal(new RectangleF(2, 5, 8, 3), MathEx.Rectangle(new PointF(10, 8), new PointF(2, 5)));
            Assert.Equal(0, MathEx.CalcAngle(new PointF(0, 0), new PointF(10, 0)), 6);
            Assert.Equal(180, MathEx.CalcAngle(new PointF(0, 0), new PointF(-10, 0)), 6);
            Assert.Equal(90, MathEx.CalcAngle(new PointF(0, 0), new PointF(0, 10)), 6);
            Assert.Equal(-90, MathEx.CalcAngle(new PointF(0, 0), new PointF(0, -10)), 6);  // above the start
            // This round trip shows that the angle from CalcAngle, fed back into CalcPoint with
            // length 5, rebuilds (3,-4).
            Assert.Equal(new Point(3, -4), MathEx.CalcPoint(new Point(0, 0), MathEx.CalcAngle(new PointF(0, 0), new PointF(3, -4)), 5));
            using (var r = new Region(new Rectangle(0, 0, 10, 10)))
            {
                Assert.True(MathEx.InRegion(5, 5, r));
                Assert.False(MathEx.InRegion(15, 5, r));
            }
            // A null region gives false instead of throwing.
            Assert.False(MathEx.InRegion(1, 1, null));
        }

        [Theory]
        [InlineData(7, 2, 4, 3)]
        [InlineData(-7, 2, -3, -4)]
        [InlineData(7, -2, -3, -4)]
        [InlineData(-7, -2, 4, 3)]
        [InlineData(6, -3, -2, -2)]
        public void DivisionCeilingAndFloor(int a, int b, int ceiling, int floor)
        {
            Assert.Equal(ceiling, MathEx.DivisionCeiling(a, b));
            Assert.Equal(floor, MathEx.DivisionFloor(a, b));
            Assert.Equal(ceiling, MathEx.DivisionCeiling((long)a, b));
            Assert.Equal(floor, MathEx.DivisionFloor((long)a, b));
        }

        [Fact]
        public void DivisionByZeroThrows()
        {
            Assert.Throws<DivideByZeroException>(() => MathEx.DivisionCeiling(1, 0));
        }

        [Fact]
        public void TimeAssistKnownAnswers()
        {
            Assert.Equal("01:01:01", GetTimeString(3661));
            Assert.Equal("61:40", GetTimeString(3700, "mm:ss"));
            // January 31 to February 1 counts as one month, so the count follows calendar
            // boundaries, not full elapsed months.
            Assert.Equal(1, Diff(new DateTime(2024, 1, 31), new DateTime(2024, 2, 1), DateInterval.Month));
            // The timestamp is in milliseconds: one day is 86,400,000.
            Assert.Equal(86400000, ToTimeStamp(new DateTime(1970, 1, 2)));
            Assert.Equal(842085, TimeAssist.GetInt32(new DateTime(2024, 3, 5), DateParts.Date));
            // The date and time digits are packed as yyyyMMddHHmmss in decimal.
            Assert.Equal(20240305060708, GetSeconds(new DateTime(2024, 3, 5, 6, 7, 8)));
        }

        [Fact]
        public void TimeAssistPackingAndFormatting()
        {
            var d = new DateTime(2024, 3, 5, 6, 7, 8);
            Assert.Equal(d.Date, GetDateTime(842085, DateParts.Date));
            // 6*3600 + 7*60 + 8 = 22028, the seconds into the day. Unpacking this value gives back
            // the time on day 1 of year 1.
            Assert.Equal(22028, TimeAssist.GetInt32(d, DateParts.Time));
            Assert.Equal(new DateTime(1, 1, 1, 6, 7, 8), GetDateTime(22028, DateParts.Time));
            // 90061 seconds is one day plus 1:01:01. The default format puts the day count in
            // front.
            Assert.Equal("1天 01:01:01", GetTimeString(90061));
            Assert.Equal("1:1:1", GetTimeString(3661, "H:M:S"));
            // Hours are not wrapped into days in this format, so 90061 seconds shows as 25 hours.
            Assert.Equal("25:1:1", GetTimeString(90061, "hour:minute:second"));
            // The sign of -65 is dropped, and minutes and seconds print without padding.
            Assert.Equal("1:5", GetMinutesString(-65));
            Assert.Equal("星期二", GetWeekString(d));
            // The 600 ms fraction raises the count by a whole second, giving 86401 for one day.
            Assert.Equal(86401, GetCenturySeconds(new DateTime(2000, 1, 2, 0, 0, 0, 600)));
            // FromTimeStamp returns local time, so it is converted to UTC before the comparison.
            Assert.Equal(new DateTime(1970, 1, 2), FromTimeStamp(86400000).ToUniversalTime());
            Assert.Equal(3, GetElapseDays(DateTime.Now.AddDays(-3)));
            Assert.InRange(GetElapseTicks(Environment.TickCount - 100), 100, 10000);
        }

        [Theory]
        [InlineData(DateInterval.Year, "2023-12-31", "2024-01-01", 1)]
        [InlineData(DateInterval.Quarter, "2024-03-31", "2024-04-01", 1)]
        [InlineData(DateInterval.Day, "2024-01-01", "2024-01-02 23:00", 1)]
        [InlineData(DateInterval.Week, "2024-01-01", "2024-01-14", 1)]
        [InlineData(DateInterval.Second, "2024-01-01", "2024-01-01 00:00:01.9", 1)]
        [InlineData(DateInterval.MilliSecond, "2024-01-01", "2024-01-01 00:00:01", 1000)]
        [InlineData((DateInterval)99, "2024-01-01", "2025-01-01", 0)]
        public void TimeAssistDiff(DateInterval unit, string a, string b, long diff)
        {
            Assert.Equal(diff, Diff(DateTime.Parse(a), DateTime.Parse(b), unit));
        }

        [Fact]
        public void GuidGeneratorsCount()
        {
            var g = new telvenia.util.Guid();
            string day = DateTime.Now.ToString("yyyyMMdd");
            // Each call bumps a per-day counter, padded to the requested width.
            Assert.Equal(day + "0001", g.GetDayGuid(4));
            Assert.Equal(day + "0002", g.GetDayGuid(4));
            // The seeded counter moves to 123 and keeps all three digits, even though the
            // requested width is 2.
            Assert.Equal(DateTime.Now.Year + "123", new telvenia.util.Guid(122).GetYearGuid(2));
            // Incrementing from int.MaxValue wraps to int.MinValue.
            Assert.Equal(int.MinValue, new telvenia.util.Guid(int.MaxValue).GetInt32());

            long first = telvenia.collections.Guid.GetInt64();
            Assert.True(telvenia.collections.Guid.GetInt32() > first);
            // Each key keeps its own counter that starts at 1, so a fresh key gives 1 and then 2.
            Assert.Equal(1L, telvenia.collections.Guid.GetInt64(70001));
            Assert.Equal(2L, telvenia.collections.Guid.GetInt64(70001));
            long low = telvenia.collections.Guid.GetInt64(5);   // keys below 65536 share 65536
            Assert.Equal(low + 1, telvenia.collections.Guid.GetInt64(65536));
        }
    }
}
