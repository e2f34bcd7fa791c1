/*
 * Holds an INI-style document in memory as groups of key/value items, and moves it to and from a
 * text file. Every Open overload ends in LoadFileInternal. That method clears the groups, reads
 * the file line by line, starts a group at each valid [name] line and passes the lines after it to
 * ReadItem. Write and the typed Read methods look a group up by key, then an item by key, in the
 * shared GroupCollection. Save writes all groups back and stores the path in m_file, so the
 * parameterless Save can reuse it. When AllowEscape is set, values are unescaped on load and
 * escaped on save.
 */
using System;
using System.Text;
using System.IO;

using telvenia.collections;
using telvenia.util;

namespace telvenia.io
{
    public class IniStream : IDisposable
    {
        /// <summary>
        /// Encoding used by Save when writing; LoadFileInternal replaces it with the reader's
        /// CurrentEncoding when their code pages differ.
        /// </summary>
        private Encoding m_encoding;
        /// <summary>
        /// Path last opened or saved; null at first and after Clear, in which case Save() writes
        /// nothing.
        /// </summary>
        private string m_file;
        private GroupCollection m_groups;
        /// <summary>
        /// Only LineFeed.Less suppresses the blank line that Save writes between groups.
        /// </summary>
        private LineFeed m_lineFeed;
        /// <summary>
        /// When true, Save indents items and pads keys so the '=' signs line up; when false, it
        /// writes bare key=value lines.
        /// </summary>
        private bool m_spacePadding;

        public IniStream()
        {
            m_file = null;
            m_groups = new GroupCollection();
            m_encoding = Encoding.Unicode;
            m_spacePadding = true;
            m_lineFeed = LineFeed.Default;
            this.AllowEscape = true;
        }

        /// <summary>
        /// A second call finds m_groups null and does nothing; after disposal the groups and
        /// encoding are null, so the instance can no longer be used.
        /// </summary>
        public void Dispose()
        {
            if (m_groups != null)
            {
                m_groups.Dispose();
                m_groups = null;
                m_encoding = null;
            }
        }

        public GroupCollection Groups
        {
            get
            {
                return m_groups;
            }
        }

        /// <summary>
        /// 准备读取或缓存文件时使用的编码
        /// </summary>
        public Encoding Encoding
        {
            get
            {
                return m_encoding;
            }
            set
            {
                m_encoding = value;
            }
        }

        /// <summary>
        /// Setting an unknown code page throws from Encoding.GetEncoding, and the getter throws
        /// while m_encoding is null.
        /// </summary>
        public int EncodingCodePage
        {
            get
            {
                return m_encoding.CodePage;
            }
            set
            {
                m_encoding = Encoding.GetEncoding(value);
            }
        }

        public LineFeed LineFeed
        {
            get
            {
                return m_lineFeed;
            }
            set
            {
                m_lineFeed = value;
            }
        }

        public bool SpacePadding
        {
            get
            {
                return m_spacePadding;
            }
            set
            {
                m_spacePadding = value;
            }
        }

        /// <summary>
        /// 是否允许转义，默认true
        /// </summary>
        public bool AllowEscape { get; set; }

        /// <summary>
        /// Creates the group when it is missing, then appends the item or overwrites the text of
        /// the item that IndexOfKey finds. A group made here gets String.Empty as its text, while
        /// ReadGroup uses the key.
        /// </summary>
        public void Write(string _groupkey, string _itemkey, string _value)
        {
            int gi = m_groups.IndexOfKey(_groupkey);
            if (gi < 0)
            {
                this.m_groups.Add(0, _groupkey, String.Empty);
                // The new group is taken to be the last one in the collection.
                gi = m_groups.Count - 1;
            }
            int ii = m_groups[gi].Items.IndexOfKey(_itemkey);
            if (ii < 0)
            {
                this.m_groups[gi].Items.Add(0, _itemkey, _value);
            }
            else
            {
                m_groups[gi].Items[ii].Text = _value;
            }
        }

        /// <summary>
        /// Returns String.Empty both for a missing group or item and for an item whose text is
        /// empty, so callers cannot tell these cases apart.
        /// </summary>
        public string Read(string _groupkey, string _itemkey)
        {
            int gi = m_groups.IndexOfKey(_groupkey);
            if (gi < 0)
            {
                return String.Empty;
            }
            int ii = m_groups[gi].Items.IndexOfKey(_itemkey);
            if (ii >= 0)
            {
                return m_groups[gi].Items[ii].Text;
            }
            return String.Empty;
        }

        /// <summary>
        /// The default applies only when the group or item is missing. An item that exists but
        /// holds text such as "yes" or "" makes Convert.ToBoolean throw FormatException; "True" and
        /// "false" are accepted in any case.
        /// </summary>
        public bool ReadBoolean(string _groupkey, string _itemkey, bool _default)
        {
            int gi = m_groups.IndexOfKey(_groupkey);
            if (gi < 0)
            {
                return _default;
            }
            int ii = m_groups[gi].Items.IndexOfKey(_itemkey);
            if (ii >= 0)
            {
                return Convert.ToBoolean(m_groups[gi].Items[ii].Text);
            }
            return _default;
        }

        /// <summary>
        /// Text outside 0 to 255, such as "300", throws OverflowException rather than returning the
        /// default.
        /// </summary>
        public byte ReadByte(string _groupkey, string _itemkey, byte _default)
        {
            int gi = m_groups.IndexOfKey(_groupkey);
            if (gi < 0)
            {
                return _default;
            }
            int ii = m_groups[gi].Items.IndexOfKey(_itemkey);
            if (ii >= 0)
            {
                return Convert.ToByte(m_groups[gi].Items[ii].Text);
            }
            return _default;
        }

        /// <summary>
        /// Parsed with the current culture; non-numeric text throws FormatException.
        /// </summary>
        public int ReadInt32(string _groupkey, string _itemkey, int _default)
        {
            int gi = m_groups.IndexOfKey(_groupkey);
            if (gi < 0)
            {
                return _default;
            }
            int ii = m_groups[gi].Items.IndexOfKey(_itemkey);
            if (ii >= 0)
            {
                return Convert.ToInt32(m_groups[gi].Items[ii].Text);
            }
            return _default;
        }

        /// <summary>
        /// Base-16 text without sign, such as "FF", gives 255, and "0x1F" gives 31. "FFFFFFFF"
        /// gives -1 because the text is read as a two's-complement bit pattern.
        /// </summary>
        public int ReadHexInt32(string _groupkey, string _itemkey, int _default)
        {
            int gi = m_groups.IndexOfKey(_groupkey);
            if (gi < 0)
            {
                return _default;
            }
            int ii = m_groups[gi].Items.IndexOfKey(_itemkey);
            if (ii >= 0)
            {
                return Convert.ToInt32(m_groups[gi].Items[ii].Text, 16);
            }
            return _default;
        }

        public long ReadInt64(string _groupkey, string _itemkey, long _default)
        {
            int gi = m_groups.IndexOfKey(_groupkey);
            if (gi < 0)
            {
                return _default;
            }
            int ii = m_groups[gi].Items.IndexOfKey(_itemkey);
            if (ii >= 0)
            {
                return Convert.ToInt64(m_groups[gi].Items[ii].Text);
            }
            return _default;
        }

        /// <summary>
        /// Same base-16 rules as ReadHexInt32 but on 64 bits, so sixteen F digits give -1.
        /// </summary>
        public long ReadHexInt64(string _groupkey, string _itemkey, long _default)
        {
            int gi = m_groups.IndexOfKey(_groupkey);
            if (gi < 0)
            {
                return _default;
            }
            int ii = m_groups[gi].Items.IndexOfKey(_itemkey);
            if (ii >= 0)
            {
                return Convert.ToInt64(m_groups[gi].Items[ii].Text, 16);
            }
            return _default;
        }

        /// <summary>
        /// Parsed with the current culture's number format, so the same text can give different
        /// values on machines set to different cultures.
        /// </summary>
        public decimal ReadDecimal(string _groupkey, string _itemkey, decimal _default)
        {
            int gi = m_groups.IndexOfKey(_groupkey);
            if (gi < 0)
            {
                return _default;
            }
            int ii = m_groups[gi].Items.IndexOfKey(_itemkey);
            if (ii >= 0)
            {
                return Convert.ToDecimal(m_groups[gi].Items[ii].Text);
            }
            return _default;
        }

        /// <summary>
        /// Date text is also read with the current culture, so the stored format has to match the
        /// reading machine's settings.
        /// </summary>
        public DateTime ReadDateTime(string _groupkey, string _itemkey, DateTime _default)
        {
            int gi = m_groups.IndexOfKey(_groupkey);
            if (gi < 0)
            {
                return _default;
            }
            int ii = m_groups[gi].Items.IndexOfKey(_itemkey);
            if (ii >= 0)
            {
                return Convert.ToDateTime(m_groups[gi].Items[ii].Text);
            }
            return _default;
        }


        /// <summary>
        /// 保存到当前文件，该文件必须已经被载入或保存过。
        /// </summary>
        public void Save()
        {
            // Passes m_file, which Open and Save(string) set; a null path makes Save(string)
            // return without writing.
            this.Save(m_file);
        }

        /// <summary>
        /// 保存到指定文件
        /// </summary>
        /// <param name="_file">指定保存的文件名</param>
        public void Save(string _file)
        {
            // A null or empty path writes nothing and leaves m_file unchanged.
            if (String.IsNullOrEmpty(_file))
            {
                return;
            }
            // Stored before writing, so a later Save() reuses this path even if the writing below
            // throws.
            m_file = _file;

            // The writer below opens in append mode, so without this delete the old content would
            // stay in front of the new.
            if (File.Exists(_file))
            {
                File.Delete(_file);
            }
            // One width, the largest key length measured with StringHelper.GB2312.GetByteCount
            // rather than in characters, pads keys in every group, so alignment holds across the
            // whole file.
            int keyLength = 0, maxKeyLength = 0;
            for (int i = 0; i < m_groups.Count; i++)
            {
                for (int j = 0; j < m_groups[i].Items.Count; j++)
                {
                    keyLength = StringHelper.GB2312.GetByteCount(m_groups[i].Items[j].Key);
                    if (maxKeyLength < keyLength)
                    {
                        maxKeyLength = keyLength;
                    }
                }
            }
            StreamWriter fsw = new StreamWriter(_file, true, m_encoding);
            for (int i = 0; i < m_groups.Count; i++)
            {
                // The separator line goes only between groups, never before the first one.
                if (i > 0)
                {
                    switch (this.m_lineFeed)
                    {
                        case LineFeed.Less:
                            {
                                break;
                            }
                        default:
                            {
                                fsw.WriteLine();
                                break;
                            }
                    }
                }
                // Group keys are written as they are; only item values pass through escaping.
                fsw.WriteLine("[" + m_groups[i].Key + "]");
                for (int j = 0; j < m_groups[i].Items.Count; j++)
                {
                    fsw.WriteLine(GetLineStr(m_groups[i].Items[j], maxKeyLength));
                }
            }
            fsw.Close();
            fsw.Dispose();
            fsw = null;
        }


        /// <summary>
        /// Builds one item line. With SpacePadding it is four spaces, the key padded by
        /// StringHelper.PaddingRight to the shared width, " = " and the value; without it,
        /// key=value. Only the value is escaped.
        /// </summary>
        private string GetLineStr(Item _item, int _paddingLength)
        {
            string key = _item.Key;
            string txt = _item.Text;
            if (AllowEscape)
            {
                txt = StringHelper.GetEscapeString(txt);
            }
            string resultstr;
            if (m_spacePadding)
            {
                resultstr = "    " + StringHelper.PaddingRight(key, _paddingLength) + " = " + txt;
            }
            else
            {
                resultstr = _item.Key + "=" + txt;
            }
            return resultstr;
        }


        /// <summary>
        /// 清除所有内容，如果需要，你需要重新载入
        /// </summary>
        public void Clear()
        {
            // Forgetting the path means Save() writes nothing until Open or Save(string) supplies
            // a new one; encoding and format settings are kept.
            m_file = null;
            m_groups.Clear();
        }

        /// <summary>
        /// 在没有确定编码方式的情况下，可以打开该文件。
        /// 默认的读取方式是以UTF16（Unicode）文件格式读取，
        /// 当读取失败后，文件会以ANSI(936)读取。
        /// </summary>
        /// <param name="_file"></param>
        public void Open(string _file)
        {
            // A null encoding lets FileHelper.OpenTextFile decide how the file is read.
            this.LoadFileInternal(_file, null);
        }

        /// <summary>
        /// 打开文件，并使用指定的编码。
        /// </summary>
        /// <param name="_file"></param>
        /// <param name="_pagecode">编码代码页</param>
        public void Open(string _file, int _pagecode)
        {
            Encoding encode;
            // An invalid or unsupported code page is swallowed and becomes null, which gives the
            // same handling as Open(string).
            try
            {
                encode = Encoding.GetEncoding(_pagecode);
            }
            catch
            {
                encode = null;
            }
            this.LoadFileInternal(_file, encode);
        }

        /// <summary>
        /// 打开文件，并使用指定的编码
        /// </summary>
        /// <param name="_file">文件名</param>
        /// <param name="_encoding">编码方式</param>
        public void Open(string _file, Encoding _encoding)
        {
            this.LoadFileInternal(_file, _encoding);
        }

        /// <summary>
        /// Groups are cleared before any check, so an empty path or a missing file leaves an empty
        /// document. A missing file still sets m_file, so a later Save() creates it.
        /// </summary>
        internal void LoadFileInternal(string _file, Encoding _encoding)
        {
            m_groups.Clear();
            if (string.IsNullOrEmpty(_file))
            {
                return;
            }
            m_file = _file;

            if (!File.Exists(_file))
            {
                return;
            }
            StreamReader sr;
            // If the reader cannot be created with the given encoding, for example because the
            // file is locked, the method returns with no groups loaded.
            if (_encoding == null)
            {
                sr = FileHelper.OpenTextFile(_file);
            }
            else
            {
                try
                {
                    sr = new StreamReader(_file, _encoding);
                }
                catch
                {
                    sr = null;
                }
            }
            if (sr == null)
            {
                return;
            }
            string line;
            int cgIndex = -1;
            while (!sr.EndOfStream)
            {
                line = sr.ReadLine();
                // Lines that are empty or hold only whitespace are skipped.
                if (System.Text.RegularExpressions.Regex.IsMatch(line, @"^\s*$"))
                {
                    continue;
                }
                else if (System.Text.RegularExpressions.Regex.IsMatch(line, @"^\s*\[[\w\d\-_. ]+\]\s*$"))
                {
                    // A line is a header only when the bracketed name consists of word characters,
                    // '-', '.' and spaces. "[main]" opens a group, but "[a:b]" is passed to
                    // ReadItem, which ignores it.
                    cgIndex = this.ReadGroup(line);
                    continue;
                }
                // Lines before the first valid header have no group and are dropped.
                if (cgIndex < 0)
                {
                    continue;
                }
                this.ReadItem(cgIndex, line);
            }
            // StreamReader may switch to an encoding named by a byte order mark, so this takes
            // what was actually used. The next Save then writes with the encoding found or given
            // at load.
            if (m_encoding == null || (sr.CurrentEncoding != null && m_encoding.CodePage != sr.CurrentEncoding.CodePage))
            {
                m_encoding = sr.CurrentEncoding;
            }
            sr.Close();
            sr.Dispose();
            sr = null;
        }


        /// <summary>
        /// Brackets are removed after trimming, so "  [ main ]  " gives the key " main " with inner
        /// spaces kept. A repeated header returns the existing index, so items from both sections
        /// merge into one group.
        /// </summary>
        private int ReadGroup(string _line)
        {
            string groupKey = _line.Trim();
            groupKey = groupKey.Substring(1, groupKey.Length - 2);
            int groupIndex = m_groups.IndexOfKey(groupKey);
            if (groupIndex < 0)
            {
                m_groups.Add(0, groupKey, groupKey);
                groupIndex = m_groups.Count - 1;
            }
            return groupIndex;
        }

        private void ReadItem(int _groupIndex, string _line)
        {
            if (String.IsNullOrEmpty(_line))
            {
                return;
            }
            // The key must be word characters, '-', '.' or spaces. Lines not shaped like key=value,
            // such as comments, are ignored.
            if (!System.Text.RegularExpressions.Regex.IsMatch(_line, @"^\s*[\w\d\-_. ]+\s*=\s*.*$"))
            {
                return;
            }
            string key, value;
            // Splits at the first '=', so "url = a=b" gives key "url" and value "a=b"; both sides
            // are trimmed.
            int i = _line.IndexOf('=');
            key = _line.Substring(0, i).Trim();
            i++;
            value = _line.Substring(i, _line.Length - i).Trim();
            if (this.AllowEscape)
            {
                // Done only when AllowEscape is set, as the counterpart to the escaping in
                // GetLineStr.
                value = StringHelper.GetUnescapeString(value);
            }
            // Items are appended even when the key already exists, so duplicates are kept; Read
            // and Write act on whichever one IndexOfKey returns.
            m_groups[_groupIndex].Items.Add(0, key, value);
        }
    }
}
