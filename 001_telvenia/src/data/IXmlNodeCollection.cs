using System;
using System.Collections.Generic;
using System.Linq;

namespace telvenia.data {
    /// <summary>
    /// 子节点集合
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    [System.ComponentModel.Browsable(false)]
    public class IXmlNodeCollection {
        /// <summary>
        /// Keys are not unique; Add never checks for an existing key, and lookups return the first
        /// match.
        /// </summary>
        private List<IXmlNode> m_items;

        /// <summary>
        /// 构造子节点集合
        /// </summary>
        public IXmlNodeCollection() {
            m_items = new List<IXmlNode>();
        }

        /// <summary>
        /// 释放子节点集合
        /// </summary>
        public void Dispose() {
            // Children are disposed before the list is dropped, so no node outlives its
            // collection.
            Clear();
            // Any member call after Dispose throws, since the list is null.
            m_items = null;
        }

        /// <summary>
        /// 数量
        /// </summary>
        public int Count { get { return m_items.Count; } }

        /// <summary>
        /// 获取子节点
        /// </summary>
        /// <param name="_index"></param>
        /// <returns></returns>
        public IXmlNode this[int _index] {
            get {
                // Out-of-range indexes give null rather than an exception, so callers must check
                // the result.
                if (_index >= 0 && _index < m_items.Count) { return m_items[_index]; }
                return null;
            }
        }

        /// <summary>
        /// 获取子节点
        /// </summary>
        /// <param name="_key"></param>
        /// <returns></returns>
        public IXmlNode this[string _key] {
            get {
                int index = this.IndexOf(_key);
                // Key lookup is case-insensitive, so "Name" and "name" find the same node.
                if (index >= 0) { return m_items[index]; }
                return null;
            }
        }

        /// <summary>
        /// 是否已经存在
        /// </summary>
        /// <param name="_key"></param>
        /// <returns></returns>
        public bool Contains(string _key) {
            int index = this.IndexOf(_key);
            if (index >= 0) { return true; }
            return false;
        }

        /// <summary>
        /// 查找子配置项
        /// </summary>
        /// <param name="_key"></param>
        /// <returns></returns>
        public int IndexOf(string _key) {
            for (int i = 0; i < m_items.Count; i++) {
                // Case-insensitive compare; with duplicate keys only the earliest entry is ever
                // found.
                if (string.Compare(m_items[i].Key, _key, true) == 0) { return i; }
            }
            return -1;
        }

        /// <summary>
        /// 添加新的子配置项
        /// </summary>
        /// <param name="_item"></param>
        public void Add(IXmlNode _item) {
            // The node is stored as given; a null or already owned node is not rejected.
            m_items.Add(_item);
        }

        /// <summary>
        /// 添加新的子配置项，返回新的子配置项
        /// </summary>
        /// <param name="_key"></param>
        /// <param name="_value"></param>
        /// <returns></returns>
        public IXmlNode Add(string _key, string _value) {
            return this.Add(_key, _value, "");
        }

        /// <summary>
        /// 添加新的子配置项，返回新的子配置项
        /// </summary>
        /// <param name="_key"></param>
        /// <param name="_value"></param>
        /// <param name="_description"></param>
        /// <returns></returns>
        public IXmlNode Add(string _key, string _value, string _description) {
            IXmlNode item = new IXmlNode(_key, _value, _description);
            m_items.Add(item);
            return item;
        }

        /// <summary>
        /// 删除子节点，同时释放子节点
        /// </summary>
        /// <param name="_key"></param>
        public void Remove(string _key) {
            int index = this.IndexOf(_key);
            if (index >= 0) {
                // The removed node is disposed before leaving the list, so callers must not keep
                // references to it.
                m_items[index].Dispose();
                m_items.RemoveAt(index);
            }
        }

        /// <summary>
        /// 删除子节点，同时释放子节点
        /// </summary>
        /// <param name="_index"></param>
        public void RemoveAt(int _index) {
            // Invalid indexes are ignored without error.
            if (_index >= 0 && _index < m_items.Count) {
                m_items[_index].Dispose();
                m_items.RemoveAt(_index);
            }
        }

        /// <summary>
        /// 清空
        /// </summary>
        public void Clear() {
            // Every child is disposed, not just detached.
            for (int i = 0; i < m_items.Count; i++) { m_items[i].Dispose(); }
            m_items.Clear();
        }//func-end
    }//cls-end
}
