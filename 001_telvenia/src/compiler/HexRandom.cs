/*
 * Produces a random numeric value on each compile, parsed from a token such as %rnd(min,max,type).
 * The constructor reads the bounds and the type letter. It leaves the item empty, returning no
 * bytes, when the part count is wrong or the type is not recognised. Every compile draws a new
 * value from RandomAssist within the bounds and encodes it as a 1- to 4-byte integer, a float, a
 * double, or a two-byte whole-and-fraction pair.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using telvenia.util;
using System.Text.RegularExpressions;

namespace telvenia.compiler
{
    /// <summary>
    /// HexRandom 的编译表达式数据块。
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class HexRandom : HexBase
    {
        double m_minValue;
        double m_maxValue;
        char m_dataType;
        /// <summary>
        /// Stays true until parsing succeeds; while true, CompileExpression returns null.
        /// </summary>
        bool m_isEmpty;

        internal HexRandom(string _expression, HexExpression _expr)
            : base(_expression, _expr)
        {
            m_isEmpty = true;
            m_dataType = '\0';

            string[] expressionArray = Regex.Split(_expression, @"[\(|\)\(|\)|,]+");

            // "%rnd(1,10,2)" splits into five parts, the last one empty. Six parts, the %incr
            // shape, are rejected, as are fewer than four.
            if (expressionArray == null || expressionArray.Length == 6 || expressionArray.Length < 4)
            {
                return;
            }

            // An empty or unparsable bound counts as 0; reversed bounds are swapped below.
            m_minValue = ParseVal(expressionArray[1], 0, 0);
            m_maxValue = ParseVal(expressionArray[2], 0, 0);
            if (m_maxValue < m_minValue)
            {
                double num = m_minValue;
                m_minValue = m_maxValue;
                m_maxValue = num;
            }
            // The type must be a non-empty substring of "1234dft"; a longer match such as "34" is
            // accepted, and its first character is used.
            if (expressionArray[3].Length > 0 && "1234dft".Contains(expressionArray[3]))
            {
                m_dataType = expressionArray[3][0];
            }
            else
            {
                return;
            }

            // When both bounds are 0, the upper bound becomes the largest value of the chosen
            // type.
            if (m_minValue == m_maxValue && m_maxValue == 0)
            {
                if (m_dataType == '1')
                {
                    m_maxValue = byte.MaxValue;
                }
                else if (m_dataType == '2')
                {
                    m_maxValue = Int16.MaxValue;
                }
                else if (m_dataType == '3')
                {
                    m_maxValue = 16777215;
                }
                else if (m_dataType == '4')
                {
                    m_maxValue = Int32.MaxValue;
                }
                else if (m_dataType == 'f')
                {
                    m_maxValue = Single.MaxValue;
                }
                else if (m_dataType == 'd')
                {
                    m_maxValue = Double.MaxValue;
                }
                else if (m_dataType == 't')
                {
                    m_maxValue = byte.MaxValue;
                }
            }

            m_isEmpty = false;
        }

        private double ParseVal(string _str, int _defaultValue, int _errorValue)
        {
            if (string.IsNullOrEmpty(_str))
            {
                return _defaultValue;
            }
            else
            {
                try
                {
                    return Convert.ToDouble(_str, CultureInfo.InvariantCulture);
                }
                catch
                {
                    return _errorValue;
                }
            }
        }

        protected override byte[] CompileExpression()
        {
            if (m_isEmpty) { return null; }
            byte[] buff = null;

            if (m_dataType >= '1' && m_dataType <= '4')
            {
                // The bounds are rounded to int before the draw. The first n bytes of the result
                // are kept, which are the low bytes on a little-endian machine, and they are
                // reversed for Big.
                buff = BitConverter.GetBytes(RandomAssist.GetInt32(Convert.ToInt32(m_minValue), Convert.ToInt32(m_maxValue)));
                int intLength = m_dataType - '0';
                byte[] lowBytes = new byte[intLength];
                Array.Copy(buff, 0, lowBytes, 0, intLength);
                buff = lowBytes;
                if (Endian == Endian.Big)
                {
                    Array.Reverse(buff);
                }
            }
            else if (m_dataType == 'f')
            {
                // A double is drawn and narrowed to float; float and double bytes ignore Endian.
                buff = BitConverter.GetBytes(Convert.ToSingle(RandomAssist.GetDouble(m_minValue, m_maxValue)));
            }
            else if (m_dataType == 'd')
            {
                buff = BitConverter.GetBytes(RandomAssist.GetDouble(m_minValue, m_maxValue));
            }
            else if (m_dataType == 't')
            {
                // The whole part is drawn from the bounds, and the second byte comes from a
                // separate draw over 0 to 99.
                int dataInt = RandomAssist.GetInt32(Convert.ToInt32(m_minValue), Convert.ToInt32(m_maxValue));
                int dataSub = RandomAssist.GetInt32(0, 99);
                buff = new byte[] { (byte)dataInt, (byte)dataSub };
            }

            return buff;
        }
    }
}
