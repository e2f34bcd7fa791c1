/*
 * Wraps a HashSet<T> so that each operation runs under one private lock, giving threads a shared
 * set of distinct values. Single calls are atomic, but a sequence such as Contains followed by Add
 * is not. AddRange takes the lock once per item, so other threads can interleave with it. ToArray
 * returns a copy that stays valid after later changes.
 */
using System;
using System.Collections.Generic;

namespace telvenia.collections.concurrent
{
    public class AsyncHashset<T>
    {
        private HashSet<T> m_items;
        private object m_syncObj = new object();

        public AsyncHashset()
        {
            m_items = new HashSet<T>();
        }
        /// <summary>
        /// Only empties the set; the instance can still be used afterwards.
        /// </summary>
        public void Dispose()
        {
            RemoveAll();
        }

        public bool Add(T _value)
        {
            lock (m_syncObj)
            {
                // Returns false for a value already present, so duplicates are never stored.
                if (!m_items.Contains(_value))
                {
                    m_items.Add(_value);
                    return true;
                }
                return false;
            }
        }
        public void AddRange(T[] _values)
        {
            if (_values == null || _values.Length == 0)
            {
                return;
            }
            foreach (var item in _values)
            {
                this.Add(item);
            }
        }
        public T[] ToArray()
        {
            lock (m_syncObj)
            {
                // The copy follows HashSet enumeration order, not insertion order.
                if (m_items.Count == 0)
                {
                    return new T[0];
                }
                T[] ret = new T[m_items.Count];
                m_items.CopyTo(ret);
                return ret;
            }
        }
        public void Clear()
        {
            RemoveAll();
        }
        public int RemoveWhere(Predicate<T> _match)
        {
            // A null predicate returns -1, which callers can tell apart from a result of 0
            // removed.
            if (_match == null)
            {
                return -1;
            }

            lock (m_syncObj)
            {
                return m_items.RemoveWhere(_match);
            }
        }
        public void Remove(T _value)
        {
            lock (m_syncObj)
            {
                m_items.Remove(_value);
            }
        }
        public void RemoveAll()
        {
            lock (m_syncObj)
            {
                m_items.Clear();
            }
        }
        public void RemoveWith(IEnumerable<T> _values)
        {
            this.ExceptWith(_values);
        }
        public void ExceptWith(IEnumerable<T> _values)
        {
            if (_values == null)
            {
                return;
            }
            lock (m_syncObj)
            {
                // The argument is enumerated while the lock is held.
                m_items.ExceptWith(_values);
            }
        }

        public int Count
        {
            get
            {
                lock (m_syncObj)
                {
                    return this.m_items.Count;
                }
            }
        }
        public bool Contains(T _value)
        {
            lock (m_syncObj)
            {
                return m_items.Contains(_value);
            }
        }
        public bool IsOverlaps(IEnumerable<T> _values)
        {
            if (_values == null)
            {
                return false;
            }
            lock (m_syncObj)
            {
                // True when at least one value is in both collections.
                return m_items.Overlaps(_values);
            }
        }
    }
}
