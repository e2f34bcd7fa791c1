/*
 * Checks how BitCompiler turns a text expression into bytes and how HexExpression produces a fresh
 * result on each build. Hex renders byte arrays as space-separated pairs, so expected values read
 * as hex. Builds calls GetHexString repeatedly on one expression, so counter blocks can be seen
 * stepping between builds. The checks cover checksum placeholders over the preceding bytes, sized
 * and padded values, comments and escapes, byte order, culture-independent decimals, and counters
 * that wrap within their bounds.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using telvenia.compiler;
using telvenia.util;
using Xunit;

namespace telvenia.Tests
{
    public class CompilerTests
    {
        private static string Hex(byte[] bytes)
        {
            // BitConverter.ToString gives "01-02"; swapping the dashes for spaces matches the
            // expected strings, and null stays null.
            return bytes == null ? null : BitConverter.ToString(bytes).Replace("-", " ");
        }

        private static string[] Builds(HexExpression expression, int times)
        {
            return Enumerable.Range(0, times).Select(_ => expression.GetHexString()).ToArray();
        }

        // ---- BitCompiler ----

        [Fact]
        public void BitCompilerCompilesHexWithChecksum()
        {
            // The XOR of 01, 02 and 03 is 00, appended after the data.
            Assert.Equal("01 02 03 00", Hex(new BitCompiler().GetBytes("01 02 03 %xor%")));
        }

        [Theory]
        [InlineData("31 32 33 34 35 36 37 38 39 %crc16%", false, "31 32 33 34 35 36 37 38 39 37 4B")]
        [InlineData("31 32 33 34 35 36 37 38 39 %crc16r%", false, "31 32 33 34 35 36 37 38 39 4B 37")]
        [InlineData("31 32 33 34 35 36 37 38 39 %crc16r%", true, "31 32 33 34 35 36 37 38 39 4B 37")]
        [InlineData("31 32 33 34 35 36 37 38 39 %crc16u%", true, "31 32 33 34 35 36 37 38 39 37 4B")]
        [InlineData("01 %xor% 02", false, "01 01 02")]          // covers only the bytes before it
        [InlineData("3A %sum1%", false, "3A 33 3A")]
        [InlineData("01 02 %add16%", true, "01 02 00 03")]
        public void BitCompilerChecksums(string expr, bool big, string expected)
        {
            var c = new BitCompiler { Endian = big ? Endian.Big : Endian.Little };
            // Byte order of the 16-bit results: %crc16r% gives 4B 37 in either endian, and
            // %crc16u% in big endian gives the same 37 4B that %crc16% gives in little endian. For
            // %add16%, the sum 01+02=3 is written big-endian as 00 03.
            Assert.Equal(expected, Hex(c.GetBytes(expr)));
        }

        [Theory]
        [InlineData("1F(4)", false, "1F 00 00 00")]
        [InlineData("1F(4)", true, "00 00 00 1F")]
        [InlineData("300r(2)", false, "2C 01")]
        [InlineData("300r", true, "01 2C")]                     // length from the value
        [InlineData("{AB}(u8 20)", false, "41 00 42 00 20 20 20 20")]
        [InlineData("{你A}", false, "C4 E3 41")]                // cp936 by default
        [InlineData("{ABC}(2)", false, "41 42")]
        [InlineData("[12345]", false, "01 23 45")]
        [InlineData("1.5", false, "00 00 C0 3F")]
        [InlineData("1.5r", false, "00 00 00 00 00 00 F8 3F")]
        [InlineData("%rnd(258,258,2)%", true, "01 02")]
        [InlineData("%rnd(5,5,*)%", false, "05")]
        [InlineData("%rnd(5,5,)%", false, "05")]               // empty kind: sized from max
        [InlineData("%rnd(258,258)%", true, "01 02")]          // no kind: the same
        public void BitCompilerValueTokens(string expr, bool big, string expected)
        {
            var c = new BitCompiler { Endian = big ? Endian.Big : Endian.Little };
            // Worked values: 300 is 0x012C, so two little-endian bytes are 2C 01. 1.5 as an IEEE
            // float is 0x3FC00000 and as a double 0x3FF8000000000000, each written low byte first.
            // "[12345]" packs two digits per byte, with a leading 0 for the odd digit.
            Assert.Equal(expected, Hex(c.GetBytes(expr)));
        }

        [Theory]
        [InlineData("01 FFFF", "01")]            // longer hex is not a token
        [InlineData("FFFF", "FF FF")]            // only a wholly failed expression is read as hex
        [InlineData("01 %foo% 02", "01 02")]     // unknown placeholder writes nothing
        [InlineData("01 %incr(1,3,1,1)%", "01")]
        [InlineData("01 02 // 03 04\n05 ; 06\r\n07", "01 02 05 07")]
        [InlineData("{A B}", "41 20 42")]        // no split inside braces
        [InlineData("01 \\ ; 02", "01")]          // an escaped space does not escape the ';' after it
        [InlineData("", "")]
        public void BitCompilerTokenRules(string expr, string expected)
        {
            // "//" and ";" each drop the rest of their line, with either "\n" or "\r\n" ending it,
            // so 01 02 // 03 04, 05 ; 06, 07 leaves 01 02 05 07.
            Assert.Equal(expected, Hex(new BitCompiler().GetBytes(expr)));
        }

        [Fact]
        public void BitCompilerNonIeeeAndBufferLimit()
        {
            // With UseIEEE off, the same float 1.5 comes out high byte first, as 3F C0 00 00.
            Assert.Equal("3F C0 00 00", Hex(new BitCompiler { UseIEEE = false }.GetBytes("1.5")));

            string many = string.Join(" ", Enumerable.Repeat("01", 600));
            Assert.Equal(512, new BitCompiler().GetBytes(many, 100).Length);   // buffer raised to 512, output cut
        }

        [Fact]
        public void BitCompilerDateFields()
        {
            DateTime now = DateTime.Now;
            byte[] bs = new BitCompiler().GetBytes("%longyear% %bcdmm% %yy%");
            Assert.Equal(now.Year, bs[0] + bs[1] * 256);
            // %bcdmm% writes the month's digits as hex, so month 12 becomes 0x12; %longyear% is
            // two bytes, low byte first, and %yy% is the plain year modulo 100.
            Assert.Equal(Convert.ToByte(now.Month.ToString(), 16), bs[2]);
            Assert.Equal(now.Year % 100, bs[3]);
        }

        [Fact]
        public void CompilerReadsDecimalsWithAPointInAnyCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // de-DE uses a comma as its decimal separator, so these pass only if "1.5" is read
                // with a point whatever the culture.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                Assert.Equal("00 00 C0 3F", Hex(new BitCompiler().GetBytes("1.5")));
                Assert.Equal("00 00 00 00 00 00 F8 3F", Hex(new BitCompiler().GetBytes("1.5r")));
                // The counter steps through 1, 1.5 and 2, written as whole part then hundredths:
                // 1.5 gives 01 32, 0x32 being 50.
                Assert.Equal("01 00,01 32,02 00", string.Join(",", Builds(new HexExpression("%incr(1,2,0.5,t)%"), 3)));
                Assert.Equal("00 00 00 00 00 00 F8 3F", new HexExpression("%rnd(1.5,1.5,d)%").GetHexString());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        // ---- HexExpression ----

        [Fact]
        public void HexExpressionStepsCounterOnEachBuild()
        {
            var expression = new HexExpression("01 02 %incr(1,3,1,1)%");
            // The counter gives 1, 2, 3 and wraps back to 1 on the fourth build.
            Assert.Equal(new[] { "01 02 01", "01 02 02", "01 02 03", "01 02 01" }, Builds(expression, 4));
        }

        [Theory]
        [InlineData("%incr(0,3,1,1)%", "01,02,03,00,01")]     // start 0 is lifted to 1
        [InlineData("%incr(1,3,-1,1)%", "01,03,02,01,03")]
        [InlineData("%incr(3,1,1,2)%", "03 00,01 00,02 00,03 00,01 00")]   // starts at the first bound
        [InlineData("%incr(1,2,0.5,t)%", "01 00,01 32,02 00,01 00,01 32")]
        [InlineData("%incr(1,3,0,1)%", ",,,,")]               // step 0: block stays empty
        [InlineData("%incr(1,3,1,x)%", ",,,,")]
        public void HexExpressionCounterRules(string expr, string expected)
        {
            // Traces: a step of -1 from 1 wraps to the upper bound 3, then gives 2, 1, 3. With the
            // bounds given as 3,1, the two-byte counter starts at 3 and then wraps to 1. A step of
            // 0 or a kind of "x" yields an empty build every time.
            Assert.Equal(expected, string.Join(",", Builds(new HexExpression(expr), 5)));
        }

        [Fact]
        public void HexExpressionChecksumsCoverEachBuild()
        {
            var expression = new HexExpression("AA %incr(1,3,1,1)% %xor%");
            // The XOR covers the counter byte as built: AA^01 = AB, and AA^02 = A8.
            Assert.Equal(new[] { "AA 01 AB", "AA 02 A8" }, Builds(expression, 2));

            byte yy = (byte)(DateTime.Now.Year % 100);
            // A one-byte sum over a single byte is that byte, so both bytes equal the year modulo
            // 100.
            Assert.Equal(new byte[] { yy, yy }, new HexExpression("%yy% %add%").GetBytes());
            Assert.Equal("01 02", new HexExpression("01 %foo% 02").GetHexString());
        }

        [Fact]
        public void HexExpressionEndianReachesEveryBlock()
        {
            var expression = new HexExpression("1F(2) %incr(258,258,1,2)% %rnd(772,772,2)% 31 32 %crc16u%");
            // In little endian, 1F(2) is 1F 00, 258 = 0x0102 gives 02 01 and 772 = 0x0304 gives 04
            // 03. Setting Big flips each block and changes the CRC over the altered bytes; setting
            // Little again restores the first result.
            Assert.Equal("1F 00 02 01 04 03 31 32 10 58", expression.GetHexString());
            expression.Endian = Endian.Big;
            Assert.Equal("00 1F 01 02 03 04 31 32 03 1B", expression.GetHexString());
            expression.Endian = Endian.Little;
            Assert.Equal("1F 00 02 01 04 03 31 32 10 58", expression.GetHexString());
        }

        [Fact]
        public void HexExpressionParsingAndRecompile()
        {
            var expression = new HexExpression("01 // 02\n%rnd(7,7,1)% ; 04\n%rnd(10,0,1)%");
            for (int i = 0; i < 20; i++)
            {
                byte[] bs = expression.GetBytes();
                Assert.Equal(3, bs.Length);
                Assert.Equal(new byte[] { 1, 7 }, bs.Take(2).ToArray());
                // Each of the 20 builds yields 01, the fixed 7 and a random byte; the // and ;
                // comments drop 02 and 04.
                Assert.InRange(bs[2], 0, 10);               // reversed bounds are swapped
            }

            expression.Compile("%incr(1,3,1,1)%");          // counters restart
            Assert.Equal(new[] { "01", "02" }, Builds(expression, 2));
            expression.Compile("");
            Assert.Empty(expression.GetBytes());

            Assert.Equal("01", new HexExpression("01 %rnd(0,10,)").GetHexString());   // empty type: empty block
            Assert.Equal("01", new HexExpression("01 \\ ; 02").GetHexString());     // escaped space, then a comment
        }
    }
}
