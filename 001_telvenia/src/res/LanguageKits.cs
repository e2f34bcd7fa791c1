/*
 * Translates Windows Forms captions using a key-to-text table loaded from an INI-style file read
 * by IniStream. Load flattens every group of the file into one table of upper-cased keys. ApplyTo,
 * ApplyOpenForms and ApplyToStrip then walk forms, controls, tab pages and tool strip items. Each
 * allowed item's caption is either looked up whole when written as "=%KEY%", or split at
 * punctuation with each piece looked up separately. The first caption seen for each item is
 * cached, so later passes translate from that cached caption and not from text written by an
 * earlier pass.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using telvenia.io;

namespace telvenia.res
{
    /// <summary>
    /// LanguageKits
    /// 用来载入已加载外部文件的语言包, 并将文字对应到多国语言文本
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public class LanguageKits
    {
        /// <summary>
        /// Caption each control or tool strip item had on its first visit. Later passes start from
        /// this cached caption instead of the already translated text, so applying a second
        /// language after loading a new file still finds its keys.
        /// </summary>
        private Dictionary<object, string> m_controls;
        /// <summary>
        /// Items whose first caption was empty or "?". HandleItemProtected returns at once for them
        /// on every later pass, even if their text has changed since.
        /// </summary>
        private HashSet<object> m_excludeds;
        /// <summary>
        /// Upper-cased resource key mapped to its translated text; filled by AddCore and read by
        /// GetLangaugeText.
        /// </summary>
        private Dictionary<string, string> m_items;
        /// <summary>
        /// Characters at which SplitText cuts a caption; each one becomes a separate piece, so it
        /// can be looked up or left as it is.
        /// </summary>
        private char[] m_splitChars = "=:()[]{}".ToCharArray();
        /// <summary>
        /// Characters that GetResKey turns into '_' when it builds a key from a caption piece.
        /// </summary>
        private char[] m_escapeChars = " .=-/\\*&^%".ToCharArray();

        public LanguageKits()
        {
            m_items = new Dictionary<string, string>();
            m_controls = new Dictionary<object, string>();
            m_excludeds = new HashSet<object>();
            // With this default, a later entry with an equal key in the same file overwrites the
            // earlier text.
            this.ReplaceOnKeyExist = true;
        }

        public LanguageKits(string _file) : this()
        {
            Load(_file);
        }

        public bool ReplaceOnKeyExist { get; set; }

        public void Load(string _file)
        {
            LoadCore(_file);
        }

        private void LoadCore(string _file)
        {
            // A missing or empty path returns before m_items is cleared, so the language already
            // loaded stays in effect.
            if (string.IsNullOrEmpty(_file) || System.IO.File.Exists(_file) == false)
                return;

            m_items.Clear();
            var _stream = new IniStream();
            _stream.Open(_file);

            // Group names take no part in the keys, so equal keys in different groups collide and
            // AddCore decides which text wins.
            for (int _i = 0; _i < _stream.Groups.Count; _i++)
            {
                var _group = _stream.Groups[_i];
                for (int _j = 0; _j < _group.Items.Count; _j++)
                {
                    AddCore(_group.Items[_j].Key, _group.Items[_j].Text);
                }
            }

            _stream.Dispose();
            _stream = null;
        }

        private void AddCore(string _key, string _text)
        {
            // Entries with an empty key or empty text are dropped, so a lookup for them returns
            // empty and the caption is left unchanged.
            if (string.IsNullOrEmpty(_key) || string.IsNullOrEmpty(_text))
                return;

            // Keys are stored upper-cased and GetLangaugeText upper-cases its argument too, which
            // makes lookups case-insensitive.
            _key = _key.ToUpper();
            if (m_items.ContainsKey(_key) == false)
            {
                m_items.Add(_key, _text);
            }
            else
            {
                if (this.ReplaceOnKeyExist)
                {
                    m_items[_key] = _text;
                }
            }
        }

        /// <summary>
        /// Builds a lookup key from a caption piece by trimming it, turning escape characters into
        /// '_' and upper-casing ASCII a to z. For example " Save As..." becomes "SAVE_AS___". Empty
        /// or whitespace-only input gives an empty key, which GetLangaugeText answers with an empty
        /// string.
        /// </summary>
        private string GetResKey(string _text)
        {
            if (string.IsNullOrWhiteSpace(_text))
                return string.Empty;
            _text = _text.Trim();
            var _chars = _text.ToCharArray();
            for (int i = 0; i < _chars.Length; i++)
            {
                if (m_escapeChars.Contains(_chars[i]))
                {
                    _chars[i] = '_';
                }
                else if (_chars[i] >= 'a' && _chars[i] <= 'z')
                {
                    _chars[i] = (char)(_chars[i] - 32);
                }
            }
            return new string(_chars);
        }

        private string GetLanguageTextCore(string _key)
        {
            if (m_items.ContainsKey(_key))
            {
                return m_items[_key];
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns an empty string both for a null or empty key and for an unknown key, so callers
        /// treat empty as "no translation".
        /// </summary>
        public string GetLangaugeText(string _key)
        {
            if (string.IsNullOrEmpty(_key))
                return string.Empty;
            _key = _key.ToUpper();
            if (m_items.ContainsKey(_key))
            {
                return m_items[_key];
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The translated text is used as a format string, with placeholders such as "{0}" filled
        /// from _args. An unknown key yields an empty format string, so the result is empty
        /// whatever the arguments are.
        /// </summary>
        public string GetValue(string _key, params string[] _args)
        {
            string _value = GetLangaugeText(_key);
            _value = string.Format(_value, _args);
            return _value;
        }

        /// <summary>
        /// Each open form is walked together with all of its child controls.
        /// </summary>
        public void ApplyOpenForms()
        {
            foreach (var _form in System.Windows.Forms.Application.OpenForms)
            {
                ApplyTo(_form as Control);
            }
        }

        /// <summary>
        /// Only the top-level items are listed here; their drop-down children are reached through
        /// the recursion in HandleToolStripProtected.
        /// </summary>
        public void ApplyToStrip(ToolStrip _strip)
        {
            foreach (var _item in _strip.Items)
            {
                HandleToolStripProtected(_item as ToolStripItem);
            }
        }
        
        /// <summary>
        /// Drop-down children are visited whether or not the item itself passed the type checks and
        /// was translated.
        /// </summary>
        protected void HandleToolStripProtected(ToolStripItem _item)
        {
            if (IsExcludeControlType(_item) == false)
            {
                if (IsAllowControlType(_item))
                {
                    HandleItemProtected(_item);
                }
            }

            if (_item is ToolStripDropDownItem)
            {
                var _dropDown = (ToolStripDropDownItem)_item;
                foreach (var _childItem in _dropDown.DropDownItems)
                {
                    HandleToolStripProtected(_childItem as ToolStripItem);
                }
            }
        }

        public void ApplyTo(Control _control)
        {
            HandleControlProtected(_control, true);
        }

        public void ApplyTo(Control _control, bool _searchAllChilds)
        {
            HandleControlProtected(_control, _searchAllChilds);
        }

        /// <summary>
        /// TabControl and ToolStrip are tested first and return early. Because of this they are
        /// walked completely even when _searchAllChilds is false, and the TabControl's own Text
        /// never reaches HandleItemProtected.
        /// </summary>
        protected virtual void HandleControlProtected(Control _control, bool _searchAllChilds)
        {
            if (_control is TabControl)
            {
                HandleTabControlCore(_control);
                return;
            }

            if (_control is ToolStrip)
            {
                ApplyToStrip(_control as ToolStrip);
                return;
            }

            if (IsExcludeControlType(_control) == false)
            {
                if (IsAllowControlType(_control))
                {
                    HandleItemProtected(_control);
                }
            }

            if (_searchAllChilds == false)
                return;

            foreach (var _childControl in _control.Controls)
            {
                if (_childControl is ToolStrip)
                {
                    ApplyToStrip(_childControl as ToolStrip);
                    continue;
                }
                HandleControlProtected(_childControl as Control, true);
            }
        }

        /// <summary>
        /// Translates every tab page together with all of its children.
        /// </summary>
        private void HandleTabControlCore(Control _control)
        {
            if (_control == null || _control is TabControl == false)
                return;

            var _tab = _control as TabControl;
            for (int i = 0; i < _tab.TabPages.Count; i++)
            {
                HandleControlProtected(_tab.TabPages[i], true);
            }
        }

        /// <summary>
        /// On the first visit this stores the item's caption in m_controls, or marks the item as
        /// excluded. Every later visit reuses the stored caption.
        /// </summary>
        protected void HandleItemProtected(object _control)
        {
            if (m_excludeds.Contains(_control))
                return;

            string _text = null;
            if (m_controls.ContainsKey(_control))
            {
                _text = m_controls[_control];
            }
            else
            {
                _text = GetControlText(_control);

                // An empty caption or "?" is recorded as excluded, so the item is never read again
                // on later passes.
                if (string.IsNullOrEmpty(_text) || _text == "?")
                {
                    m_excludeds.Add(_control);
                    return;
                }

                m_controls.Add(_control, _text);
            }

            // Any exception during lookup or assignment is swallowed, and that item is simply left
            // untranslated.
            try
            {
                // A caption of the form "=%KEY%" names its key directly. For "=%abc%",
                // Substring(2, 6 - 3) gives "abc", which is looked up upper-cased like every key.
                if (Regex.IsMatch(_text, @"=%[a-z0-9]{1,32}%", RegexOptions.IgnoreCase))
                {
                    _text = _text.Substring(2, _text.Length - 3);
                    _text = this.GetLangaugeText(_text);
                    UpdateControlText(_control, _text);
                }
                else
                {
                    // For "File(F)" the pieces are "File", "(", "F" and ")", and "File" is looked
                    // up as "FILE". Pieces with no translation keep their original text, and
                    // Concat joins everything back together, so the punctuation survives.
                    string[] _items = SplitText(_text);
                    for (int i = 0; i < _items.Length; i++)
                    {
                        string _value = this.GetLangaugeText(GetResKey(_items[i]));
                        if (string.IsNullOrEmpty(_value) == false)
                        {
                            _items[i] = _value;
                        }
                    }
                    UpdateControlText(_control, string.Concat(_items));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Keeps each split character as a piece of its own and never produces empty pieces, so
        /// joining the result gives back the input exactly. For example "A=B" gives "A", "=", "B",
        /// and "((" gives "(", "(".
        /// </summary>
        protected virtual string[] SplitText(string _text)
        {
            var _pieces = new List<string>();
            var _pieceChars = new List<char>();
            foreach (var _char in _text)
            {
                if (m_splitChars.Contains(_char))
                {
                    if (_pieceChars.Count > 0)
                    {
                        _pieces.Add(new string(_pieceChars.ToArray()));
                        _pieceChars.Clear();
                    }
                    _pieces.Add(_char.ToString());
                    continue;
                }
                _pieceChars.Add(_char);
            }

            if (_pieceChars.Count > 0)
            {
                _pieces.Add(new string(_pieceChars.ToArray()));
                _pieceChars.Clear();
            }
            return _pieces.ToArray();
        }

        /// <summary>
        /// Only these types are translated; a subclass can override this to add more. Form is
        /// included, so window titles are translated as well.
        /// </summary>
        protected virtual bool IsAllowControlType(object _control)
        {
            if (_control is Form)
                return true;
            if (_control is Label)
                return true;
            if (_control is Button)
                return true;
            if (_control is CheckBox)
                return true;
            if (_control is RadioButton)
                return true;
            if (_control is GroupBox)
                return true;
            if (_control is TabControl)
                return true;
            if (_control is TabPage)
                return true;
            if (_control is ToolStripItem)
                return true;
            return false;
        }

        /// <summary>
        /// Checked before IsAllowControlType, so exclusion wins when a type matches both lists.
        /// </summary>
        protected virtual bool IsExcludeControlType(object _control)
        {
            if (_control is TextBox)
                return true;
            if (_control is RichTextBox)
                return true;
            if (_control is ToolStripControlHost)
                return true;
            return false;
        }

        /// <summary>
        /// Any other type returns empty, which HandleItemProtected then records as excluded.
        /// </summary>
        protected virtual string GetControlText(object _control)
        {
            if (_control is Control)
            {
                return (_control as Control).Text;
            }
            else if (_control is ToolStripItem)
            {
                return ((ToolStripItem)_control).Text;
            }
            else if (_control is TabPage)
            {
                return ((TabPage)_control).Text;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Empty text is ignored, so an "=%KEY%" caption with no translation keeps its current
        /// text.
        /// </summary>
        protected virtual void UpdateControlText(object _control, string _text)
        {
            if (string.IsNullOrEmpty(_text))
                return;
            if (_control is Control)
            {
                (_control as Control).Text = _text;
            }
            else if (_control is ToolStripItem)
            {
                (_control as ToolStripItem).Text = _text;
            }
            else if (_control is TabPage)
            {
                (_control as TabPage).Text = _text;
            }
        }
    }

    /// <summary>
    /// Pairs an original text with its replacement; both values can be set only through the
    /// constructor.
    /// </summary>
    struct StrResItem
    {
        internal string OriginalText { get; private set; }
        internal string NewText { get; private set; }

        internal StrResItem(string _oriText, string _newText)
        {
            this.OriginalText = _oriText;
            this.NewText = _newText;
        }
    }
}
