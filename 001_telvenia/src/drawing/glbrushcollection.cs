using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;

namespace telvenia.drawing {
    /// <summary>
    /// 管理Brush物件，，由Brush建構子帶進來的必須不能dispose
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public class glBrushCollection {

        private IList<Brush> m_items;
        private IList<String> m_keys;
        // Brushes passed in through Add(String, Brush) stay the caller's and are never disposed here.
        private IList<Brush> m_callerItems;

        /// <summary>
        /// 初始化Brush管理物件
        /// </summary>
        public glBrushCollection() {
            m_items = new List<Brush>();
            m_keys = new List<String>();
            m_callerItems = new List<Brush>();
        }

        /// <summary>
        /// 釋放
        /// </summary>
        public void Dispose() {
            // After Dispose the lists are null, so any further member call throws
            // NullReferenceException.
            Clear();
            m_items = null;
            m_keys = null;
        }

        /// <summary>
        /// 數量
        /// </summary>
        public Int32 Count {
            get { return m_items.Count; }
        }

        /// <summary>
        /// 取得Brush
        /// </summary>
        /// <param name="_index"></param>
        /// <returns></returns>
        public Brush this[Int32 _index] {
            // An out-of-range index returns a new black brush instead of throwing. The collection
            // does not track it, so the caller must dispose it.
            get {
                if (_index >= 0 && _index < m_items.Count) {
                    return m_items[_index];
                }
                return new SolidBrush(Color.Black);
            }
        }

        /// <summary>
        /// 取得Brush
        /// </summary>
        /// <param name="_key"></param>
        /// <returns></returns>
        public Brush this[String _key] {
            get {
                // An unknown key returns a new, untracked black brush that the caller owns.
                Int32 index = m_keys.IndexOf(_key);
                if (index >= 0) {
                    return m_items[index];
                }
                return new SolidBrush(Color.Black);
            }
        }

        public Int32 IndexOf(String _key) {
            return m_keys.IndexOf(_key);
        }

        public Boolean Contains(String _key) {
            return m_keys.Contains(_key);
        }

        /// <summary>
        /// 新增Brush
        /// </summary>
        /// <param name="_key"></param>
        /// <param name="_brush"></param>
        public void Add(String _key, Brush _brush) {
            m_keys.Add(_key);
            m_items.Add(_brush);
            m_callerItems.Add(_brush);
        }

        /// <summary>
        /// 新增Brush
        /// </summary>
        /// <param name="_key"></param>
        /// <param name="_color"></param>
        public void Add(String _key, Color _color) {
            m_keys.Add(_key);
            m_items.Add(new SolidBrush(_color));
        }


        /// <summary>
        /// 新增Brush
        /// </summary>
        /// <param name="_key"></param>
        /// <param name="_argb"></param>
        public void Add(String _key, Int32 _argb) {
            m_keys.Add(_key);
            m_items.Add(new SolidBrush(Color.FromArgb(_argb)));
        }

        /// <summary>
        /// 移除Brush
        /// </summary>
        /// <param name="_index"></param>
        public void RemoveAt(Int32 _index) {
            if ((_index >= 0) && (_index < m_items.Count)) {
                m_keys.RemoveAt(_index);
                // Removing disposes the brush, unless the caller supplied it.
                if (!m_callerItems.Remove(m_items[_index])) {
                    m_items[_index].Dispose();
                }
                m_items.RemoveAt(_index);
            }
        }

        /// <summary>
        /// 移除Brush
        /// </summary>
        /// <param name="_key"></param>
        public void Remove(String _key) {

            Int32 index = m_keys.IndexOf(_key);
            if (index >= 0) {
                RemoveAt(index);
            }
        }

        /// <summary>
        /// 清除Brush
        /// </summary>
        public void Clear() {
            // Every brush the collection made is disposed; ones passed in from outside are kept.
            foreach (Brush brush in m_items) {
                if (!m_callerItems.Contains(brush)) {
                    brush.Dispose();
                }
            }
            m_items.Clear();
            m_keys.Clear();
            m_callerItems.Clear();
        }
    }
}
