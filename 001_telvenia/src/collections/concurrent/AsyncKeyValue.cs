/*
 * Wraps a Dictionary<TKey, TValue> so that each call runs under one private lock, for sharing a
 * map between threads. Add inserts only new keys, Update inserts or overwrites, and GetByKey reads
 * without throwing. GetItems copies the values out, so callers can iterate without holding the
 * lock.
 */
using System.Collections.Generic;

namespace telvenia.collections.concurrent
{
    public class AsyncKeyValue<TKey, TValue>
    {
        private Dictionary<TKey, TValue> m_items;
        private object m_syncObj = new object();
        public AsyncKeyValue()
        {
            m_items = new Dictionary<TKey, TValue>();
        }
        /// <summary>
        /// Only empties the map; the instance stays usable.
        /// </summary>
        public void Dispose()
        {
            RemoveAll();
        }

        public int Count
        {
            get
            {
                lock (m_syncObj)
                {
                    return m_items.Count;
                }
            }
        }
        public void Clear()
        {
            RemoveAll();
        }

        public bool Add(TKey _key, TValue _value)
        {
            lock (m_syncObj)
            {
                // Returns false and keeps the old value when the key exists. A null key throws
                // from Dictionary.
                if (!m_items.ContainsKey(_key))
                {
                    m_items.Add(_key, _value);
                    return true;
                }
                return false;
            }
        }
        public void Update(TKey _key, TValue _value)
        {
            lock (m_syncObj)
            {
                // Inserts when the key is absent and overwrites otherwise, so it never fails for
                // an existing key.
                if (m_items.ContainsKey(_key))
                {
                    m_items[_key] = _value;
                }
                else
                {
                    m_items.Add(_key, _value);
                }
            }
        }
        public bool GetByKey(TKey _key, out TValue _item)
        {
            lock (m_syncObj)
            {
                // The lookup and the read happen under the same lock, so the entry cannot be
                // removed in between. A miss leaves _item at default(TValue).
                if (m_items.ContainsKey(_key))
                {
                    _item = m_items[_key];
                    return true;
                }
                _item = default(TValue);
                return false;
            }
        }
        public TValue[] GetItems()
        {
            lock (m_syncObj)
            {
                // Copies values only, in Dictionary enumeration order; the snapshot does not
                // change with later updates.
                if (m_items.Count == 0)
                {
                    return new TValue[0];
                }
                TValue[] ret = new TValue[m_items.Count];
                int i = 0;
                foreach (var item in m_items)
                {
                    ret[i] = item.Value;
                    i++;
                }
                return ret;
            }
        }
        public void RemoveByKey(TKey _key)
        {
            lock (m_syncObj)
            {
                // A missing key is ignored.
                if (m_items.ContainsKey(_key))
                {
                    m_items.Remove(_key);
                }
            }
        }
        public void RemoveAll()
        {
            lock (m_syncObj)
            {
                m_items.Clear();
            }
        }
        public bool ContainsKey(TKey _key)
        {
            lock (m_syncObj)
            {
                return m_items.ContainsKey(_key);
            }
        }
    }
}
