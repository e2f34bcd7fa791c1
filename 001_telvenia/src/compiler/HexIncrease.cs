/*
 * Produces a stepping numeric value each time it is compiled, parsed from a token such as
 * %incr(start,end,step,type). The constructor reads the bounds, step and type letter. It leaves
 * the item empty, returning no bytes, when the token has the wrong number of parts, the step is
 * zero or the type is unknown. The first compile emits the start value; each later compile adds
 * the step and wraps at the bounds. The type letter selects a 1- to 4-byte integer, a float, a
 * double, or a two-byte whole-and-hundredths pair.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using telvenia.util;
using System.Text.RegularExpressions;

namespace telvenia.compiler
{
    /// <summary>
    /// HexIncrease 的编译表达式数据块。
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class HexIncrease : HexBase
    {
        /// <summary>
        /// The value emitted by the next compile.
        /// </summary>
        double m_value;
        double m_minValue;
        double m_maxValue;
        double m_step;
        char m_dataType;
        /// <summary>
        /// Counts compiles so the first one emits the start value unchanged.
        /// </summary>
        int m_compileTimes;
        /// <summary>
        /// Stays true until every argument parses; while true, CompileExpression returns null.
        /// </summary>
        bool m_isEmpty;

        internal HexIncrease(string _expression, HexExpression _expr)
            : base(_expression, _expr)
        {
            m_isEmpty = true;
            m_compileTimes = 0;
            m_dataType = '\0';

            // "%incr(1,10,1,2)" splits into "%incr", "1", "10", "1", "2" and a trailing empty
            // string: six parts.
            string[] expressionArray = Regex.Split(_expression, @"[\(|\)\(|\)|,]+");

            if (expressionArray == null || expressionArray.Length != 6)
            {
                return;
            }

            // An empty or unparsable bound counts as 0.
            m_minValue = ParseVal(expressionArray[1], 0, 0);
            // The start value is taken before any swap, so "%incr(10,1,1,1)" starts at 10 with the
            // range 1 to 10.
            m_value = m_minValue;
            m_maxValue = ParseVal(expressionArray[2], 0, 0);
            if (m_maxValue < m_minValue)
            {
                double num = m_minValue;
                m_minValue = m_maxValue;
                m_maxValue = num;
            }
            // A start of 0 becomes 1.
            if (m_value == 0)
            {
                m_value = 1;
            }
            // An empty step defaults to 1; an unparsable step gives 0, which leaves the item
            // empty.
            m_step = ParseVal(expressionArray[3], 1, 0);
            if (m_step == 0)
            {
                return;
            }
            if ("1234dft".Contains(expressionArray[4]))
            {
                m_dataType = expressionArray[4][0];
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
            // For example, "%incr(0,0,1,1)" emits 1, 2, …, 255, then wraps to 0; a negative step
            // that drops below the minimum wraps to the maximum.
            if (m_compileTimes >= 1)
            {
                m_value += m_step;
                if (m_value > m_maxValue)
                {
                    m_value = m_minValue;
                }
                else if (m_value < m_minValue)
                {
                    m_value = m_maxValue;
                }
            }
            m_compileTimes++;
            byte[] buff = null;

            if (m_dataType >= '1' && m_dataType <= '4')
            {
                // Convert.ToInt32 rounds the value, and the first n bytes are kept; on a
                // little-endian machine these are the low bytes. For example, 258 with type 2
                // gives 02 01, or 01 02 for Big.
                buff = BitConverter.GetBytes(Convert.ToInt32(m_value));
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
                // Float and double bytes are left in BitConverter's machine order; Endian is not
                // applied.
                buff = BitConverter.GetBytes(Convert.ToSingle(m_value));
            }
            else if (m_dataType == 'd')
            {
                buff = BitConverter.GetBytes(m_value);
            }
            else if (m_dataType == 't')
            {
                // Splits the value into a whole part and hundredths: 12.5 gives the bytes 12 and
                // 50.
                int dataInt = Convert.ToInt32(Math.Floor(m_value));
                int dataSub = Convert.ToInt32(Math.Floor((m_value - dataInt) * 100));
                buff = new byte[] { (byte)dataInt, (byte)dataSub };
            }
            return buff;
        }
    }
}
