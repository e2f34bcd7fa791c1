/*
 * Turns a text expression into one byte sequence. The constructor splits the text into tokens, and
 * each token becomes an item object chosen by its prefix. GetBytes or GetHexString then writes
 * every item's output, in order, into one reused BufferStream. Whitespace, newlines and comments
 * separate tokens, while brackets and backslash escapes keep spaces inside a token. Placeholder
 * items are compiled by the BitCompiler against the bytes already written, so their result depends
 * on the items before them. The byte order is stored on the BitCompiler, and changing it calls
 * Compile on every item.
 */
using System;
using System.Collections.Generic;
using telvenia.io;
using telvenia.util;

namespace telvenia.compiler
{
    public class HexExpression
    {
        /// <summary>
        /// Items in the order their tokens appear; output bytes follow this order.
        /// </summary>
        List<HexBase> m_items;
        /// <summary>
        /// Holds the byte order exposed by Endian and compiles placeholder tokens in GetQuoteBytes.
        /// </summary>
        BitCompiler m_compiler;

        /// <summary>
        /// Cleared at the start of every GetBytes or GetHexString call and read back at the end.
        /// </summary>
        BufferStream m_stream;

        internal int BufferSize { get { return m_stream.Capacity; } }

        /// <summary>
        /// 创建新的实例，可以编译多份数据表达式
        /// </summary>
        /// <param name="_expression">数据表达式</param>
        public HexExpression(string _expression)
            : this(_expression, 1024 * 1)
        {
        }

        /// <summary>
        /// 创建新的实例，可以编译多份数据表达式
        /// </summary>
        /// <param name="_expression">数据表达式。</param>
        /// <param name="_bufferSize">流缓冲区大小。</param>
        public HexExpression(string _expression, int _bufferSize)
        {
            // Clamps the size to the range 128 bytes to 100 MB: 64 becomes 128, 200 MB becomes 100
            // MB, and anything in between is kept.
            if (_bufferSize < 128)
            {
                _bufferSize = 128;
            }
            else if (_bufferSize > 100 * 1024 * 1024)
            {
                _bufferSize = 100 * 1024 * 1024;
            }

            m_items = new List<HexBase>();
            m_compiler = new BitCompiler();
            m_stream = new BufferStream(_bufferSize);
            // Parsing happens here, so the items exist before the first GetBytes call.
            SplitString(_expression);
        }

        /// <summary>
        /// 获取或设置编译大小端模式。默认为小端模式。
        /// </summary>
        public Endian Endian
        {
            get { return m_compiler.Endian; }
            set
            {
                // Items are recompiled only when the value really changes.
                if (m_compiler.Endian != value)
                {
                    m_compiler.Endian = value;
                    ChangeEndian();
                }
            }
        }

        private void ChangeEndian()
        {
            m_items.ForEach(item => item.Compile());
        }

        private void SplitString(string _expression)
        {
            m_items.Clear();

            // Null or empty text leaves the item list empty.
            if (string.IsNullOrEmpty(_expression)) { return; }

            // A token can never be longer than the whole input, so this array is always large
            // enough.
            char[] charArray = new char[_expression.Length];
            int index = 0;
            bool isEscape = false;
            bool inBracket = false;
            // Counts '/' characters seen outside brackets on the current line; a value of 2 or
            // more means the rest of the line is a comment.
            int commentFlag = 0;

            for (int i = 0, cnt = _expression.Length; i < cnt; i++)
            {
                char currentChar = _expression[i];

                // A line break ends the token and resets the comment, bracket and escape state, so
                // none of them carry into the next line.
                if (currentChar == '\r' || currentChar == '\n')
                {
                    commentFlag = 0;
                    inBracket = false;
                    isEscape = false;

                    if (index >= 1)
                    {
                        AddHexItem(new string(charArray, 0, index));
                        index = 0;
                    }
                    continue;
                }

                // 注释内容，忽略至行尾。
                if (commentFlag >= 2) { continue; }

                // 括号外未转义的空白字符作为分隔符。
                if (char.IsWhiteSpace(currentChar) && !inBracket && !isEscape)
                {
                    if (index >= 1)
                    {
                        AddHexItem(new string(charArray, 0, index));
                        index = 0;
                    }
                    continue;
                }

                // The escaped character is copied as is, so '\;' or '\/' become part of the token;
                // an escaped space is kept because the whitespace test above skips it when
                // isEscape is set.
                if (isEscape)
                {
                    isEscape = false;
                    charArray[index] = currentChar;
                    index++;
                }
                else if (currentChar == '\\')
                {
                    // The backslash itself is not copied.
                    isEscape = true;
                }
                else if (currentChar == '{' || currentChar == '(')
                {
                    // Inside brackets, whitespace, ';' and '/' stay in the token, so "%incr(1, 10,
                    // 1, 2)" is one token; brackets are not counted, so the first closing bracket
                    // ends the bracket state.
                    inBracket = true;
                    charArray[index] = currentChar;
                    index++;
                }
                else if (currentChar == '}' || currentChar == ')')
                {
                    inBracket = false;
                    charArray[index] = currentChar;
                    index++;
                }
                else if (currentChar == ';' && !inBracket)
                {
                    // ';' outside brackets ends the current token and ignores the rest of the
                    // line.
                    commentFlag = 2;

                    if (index >= 1)
                    {
                        AddHexItem(new string(charArray, 0, index));
                        index = 0;
                    }
                }
                else if (currentChar == '/' && !inBracket)
                {
                    // A single '/' is dropped; the second one on the line ends the token and
                    // starts a comment. For example, "0A//note" yields the token "0A".
                    commentFlag++;

                    if (commentFlag == 2 && index >= 1)
                    {
                        AddHexItem(new string(charArray, 0, index));
                        index = 0;
                    }
                }
                else
                {
                    charArray[index] = currentChar;
                    index++;
                }
            }

            // Flushes the last token when the input does not end with a line break.
            if (index >= 1)
            {
                AddHexItem(new string(charArray, 0, index));
                index = 0;
            }
        }

        private void AddHexItem(string _str)
        {
            // Whitespace-only tokens add no item.
            if (string.IsNullOrWhiteSpace(_str)) { return; }
            HexBase item;

            // "%incr" and "%rnd" are tested before the plain "%" prefix, otherwise they would
            // become placeholders; any token without '%' becomes a constant.
            if (_str.StartsWith("%incr"))
            {
                item = new HexIncrease(_str, this);
            }
            else if (_str.StartsWith("%rnd"))
            {
                item = new HexRandom(_str, this);
            }
            else if (_str.StartsWith("%"))
            {
                item = new HexQuote(_str, this);
            }
            else
            {
                item = new HexConst(_str, this);
            }
            m_items.Add(item);
        }

        public void Compile(string _expression)
        {
            // SplitString clears the list first, so the new expression replaces the old items.
            SplitString(_expression);
        }

        public byte[] GetBytes()
        {
            byte[] itemBytes;

            m_stream.Clear();

            m_items.ForEach(value =>
            {
                // Placeholders are built against the bytes written so far; a null result means the
                // item adds nothing.
                itemBytes = value is HexQuote ? GetQuoteBytes(value) : value.GetBytes();
                if (itemBytes != null)
                {
                    m_stream.Write(itemBytes);
                }
            });

            return m_stream.ReadAll();
        }

        /// <summary>
        /// A placeholder such as %xor% or %yy% is compiled behind the bytes built so far, so a
        /// checksum covers them; only its own bytes are returned, or null when it yields none.
        /// </summary>
        private byte[] GetQuoteBytes(HexBase _quote)
        {
            // The number of bytes already written by earlier items.
            int count = m_stream.Length;
            // Compiles the earlier bytes as hex text followed by the placeholder, with 512 bytes
            // of room beyond them for the placeholder's output.
            byte[] all = m_compiler.CompileTokens(m_stream.ToHexString() + " " + _quote.Expression, count + 512);
            // Only the part past the earlier bytes belongs to the placeholder. For example, with 3
            // bytes written and a 4-byte result, byte index 3 is returned; a result of 3 bytes or
            // fewer yields null.
            if (all == null || all.Length <= count) { return null; }
            byte[] quoteBytes = new byte[all.Length - count];
            Array.Copy(all, count, quoteBytes, 0, quoteBytes.Length);
            return quoteBytes;
        }

        public string GetHexString()
        {
            byte[] itemBytes;

            m_stream.Clear();

            m_items.ForEach(value =>
            {
                // Builds the same output as GetBytes but returns it as hex text.
                itemBytes = value is HexQuote ? GetQuoteBytes(value) : value.GetBytes();

                if (itemBytes != null)
                {
                    m_stream.Write(itemBytes);
                }
            });

            return m_stream.ToHexString();
        }
    }
}
