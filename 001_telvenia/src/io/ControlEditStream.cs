/*
 * Saves the values of a Windows Forms control tree to a file as name/value string pairs, and later
 * writes them back into controls with matching names. SaveFormContent walks the tree with
 * GetControlContent, which collects entries into the shared m_data dictionary through AddItemCore.
 * It then writes a count and the pairs, starting at byte 512 of a file created with type_id and
 * version 1. LoadFormContent reads the pairs back into m_data with ReadVer1 and then walks the
 * tree with SetControlContent. Both public methods clear m_data first, so each call works only on
 * its own entries, and neither can be called after Dispose because m_data is then null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace telvenia.io
{
    /// <summary>
    /// 编辑状态流
    /// </summary>
    public class ControlEditStream
    {
        private const int type_id = 437395505;

        private Dictionary<string, string> m_data;
        public ControlEditStream()
        {
            m_data = new Dictionary<string, string>();
        }

        public void Dispose()
        {
            if (m_data != null)
            {
                m_data.Clear();
                m_data = null;
            }
        }
        public bool SaveFormContent(string _file, Control _control)
        {
            m_data.Clear();
            if (string.IsNullOrEmpty(_file) || _control == null ||
                _control.IsDisposed || _control.Disposing)
            {
                return false;
            }
            GetControlContent(_control);
            FileStream fs = FileHelper.CreateFileStream(_file, type_id, 1);
            if (fs == null)
            {
                return false;
            }
            // The first 512 bytes are left before the entries, and ReadVer1 seeks to the same
            // offset, so the two must change together.
            fs.Position = 512;
            // 写数据个数
            fs.Write(m_data.Count);
            foreach (var item in m_data)
            {
                fs.Write(item.Key);
                fs.Write(item.Value);
            }

            fs.Close();
            fs = null;
            return true;
        }

        /// <summary>
        /// Recognised input controls are saved as leaves and their children are not visited. Any
        /// other control is saved only if the GetControlEditText hook returns non-null; otherwise
        /// the walk descends into its children in Controls order.
        /// </summary>
        private void GetControlContent(Control _control)
        {
            if (_control is TextBox || _control is MaskedTextBox)
            {
                AddItemCore(_control.Name, _control.Text);
            }
            else if (_control is ComboBox)
            {
                AddItemCore(_control.Name, _control.Text);
            }
            else if (_control is NumericUpDown)
            {
                AddItemCore(_control.Name, _control.Text);
            }
            else if (_control is DateTimePicker)
            {
                AddItemCore(_control.Name, _control.Text);
            }
            else if (_control is RadioButton)
            {
                // Checked is stored with bool.ToString(), as "True" or "False", which
                // Convert.ToBoolean parses back on load.
                AddItemCore(_control.Name, ((RadioButton)_control).Checked.ToString());
            }
            else if (_control is CheckBox)
            {
                AddItemCore(_control.Name, ((CheckBox)_control).Checked.ToString());
            }
            else
            {
                // Only whether the hook returns null matters here; the value saved is the
                // control's own Text, not the string the hook returned.
                if (GetControlEditText(_control) != null)
                {
                    AddItemCore(_control.Name, _control.Text);
                }
                else
                {
                    for (int nIndex = 0; nIndex < _control.Controls.Count; ++nIndex)
                    {
                        GetControlContent(_control.Controls[nIndex]);
                    }
                }
            }
        }
        private void AddItemCore(string _name, string _value)
        {
            if (string.IsNullOrEmpty(_name))
                return;
            // Duplicate names keep the first value. With two TextBoxes both named "txtName" in
            // different panels, only the one reached first is stored, and on load both receive
            // that value because SetCtlText matches by name alone.
            if (m_data.ContainsKey(_name))
                return;
            m_data.Add(_name, _value);
        }
        /// <summary>
        /// 检查是否为某个控件，如果是，则返回控件当前的Text
        /// 如果返回空表示没有处理。
        /// </summary>
        /// <param name="_ctl"></param>
        /// <returns></returns>
        protected virtual string GetControlEditText(Control _ctl)
        {
            return null;
        }

        public bool LoadFormContent(string _file, Control _control)
        {
            m_data.Clear();
            if (string.IsNullOrEmpty(_file) || _control == null ||
                _control.IsDisposed || _control.Disposing)
            {
                return false;
            }
            FileStream fs = FileHelper.OpenFileStream(_file, type_id);
            if (fs == null)
            {
                return false;
            }

            // Only version 1 is read. For any other version m_data stays empty, no control is
            // changed, and the method still returns true.
            if (FileHelper.ReadFileVersion(fs, type_id) == 1)
            {
                ReadVer1(fs);
            }

            fs.Close();
            fs = null;
            SetControlContent(_control);
            return true;
        }
        private void ReadVer1(FileStream _fs)
        {
            _fs.Position = 512;
            int count = _fs.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string key = _fs.ReadString();
                string value = _fs.ReadString();
                // Add throws on a repeated key; files written by SaveFormContent have unique keys
                // because AddItemCore skips duplicates.
                m_data.Add(key, value);
            }
        }
        private void SetControlContent(Control _control)
        {
            // A control that was set is treated as a leaf and its children are left alone.
            // Otherwise, including when its name is absent from m_data, its children are visited.
            if (SetCtlText(_control) == true)
            {
                // do nothing.
            }
            else
            {
                for (int nIndex = 0; nIndex < _control.Controls.Count; ++nIndex)
                {
                    SetControlContent(_control.Controls[nIndex]);
                }
            }
        }
        /// <summary>
        /// Returns false for unnamed controls, for names not in m_data, and for unrecognised types
        /// that the SetControlEditText hook declines, so the caller then recurses into their
        /// children.
        /// </summary>
        private bool SetCtlText(Control _ctl)
        {
            if (string.IsNullOrWhiteSpace(_ctl.Name))
                return false;
            if (!m_data.ContainsKey(_ctl.Name))
                return false;
            string value = this.m_data[_ctl.Name];
            bool handled = true;
            if (_ctl is TextBox || _ctl is ComboBox || _ctl is NumericUpDown || _ctl is MaskedTextBox)
            {
                _ctl.Text = value;
            }
            else if (_ctl is DateTimePicker)
            {
                _ctl.Text = value;
            }
            else if (_ctl is RadioButton)
            {
                ((RadioButton)_ctl).Checked = Convert.ToBoolean(value);
            }
            else if (_ctl is CheckBox)
            {
                ((CheckBox)_ctl).Checked = Convert.ToBoolean(value);
            }
            else
            {
                handled = SetControlEditText(_ctl, value);
            }
            return handled;

        }
        /// <summary>
        /// Subclasses override this to apply a saved value to controls the built-in checks don't
        /// recognise; returning true stops recursion into that control's children.
        /// </summary>
        protected virtual bool SetControlEditText(Control _ctl, string _text)
        {
            return false;
        }
    }
}
