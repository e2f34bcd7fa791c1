/*
 * A lock-guarded last-in, first-out stack built on List<T>, whose last element is the top. Add and
 * AddRange push at the end. TryPop removes and returns the last element, and TryPeek only reads
 * it; both return false with default(T) when the stack is empty.
 */
using System;
using System.Collections.Generic;

namespace telvenia.collections.concurrent
{
    public class AsyncStack<T> : IDisposable
    {
        private List<T> m_items;

        private object m_syncObj = new object();

        public AsyncStack()
        {
            m_items = new List<T>();
        }
        /// <summary>
        /// Only pre-sizes the list; Count still starts at 0.
        /// </summary>
        public AsyncStack(int _capacity) {
            m_items = new List<T>(_capacity);
        }
        /// <summary>
        /// Empties the stack; the instance can still be used afterwards.
        /// </summary>
        public void Dispose()
        {
            this.RemoveAll();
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
            this.RemoveAll();
        }
        public void RemoveAll()
        {
            lock (m_syncObj)
            {
                m_items.Clear();
            }
        }

        public void Add(T _item)
        {
            lock (m_syncObj)
            {
                m_items.Add(_item);
            }
        }
        public void AddRange(T[] _items, int _index, int _count) {
            if (_items == null || _items.Length == 0) {
                return;
            }
            if (_index < 0)
                _index = 0;
            // The range is clamped: a negative index becomes 0, and a negative or oversized count
            // becomes everything from the index on. Example: with 5 items, index 2 and count 10,
            // count becomes 3 and items[2..4] are pushed, leaving items[4] on top. Index 7 gives a
            // count of -2, so the loop adds nothing.
            int count = _items.Length - _index;
            if (_count < 0 || _count > count)
            {
                _count = count;
            }
            if (_count == 0) {
                return;
            }
            lock (m_syncObj)
            {
                // The whole range is pushed under one lock, so another thread cannot interleave
                // its own pushes within it.
                for (int i = _index; i < _index + _count; i++) {
                    m_items.Add(_items[i]);
                }
            }
        }

        public bool TryPop(out T _value)
        {
            lock (m_syncObj)
            {
                if (m_items.Count > 0)
                {
                    // The last list element is the top, so popping it never shifts the other
                    // items.
                    int index = m_items.Count - 1;
                    _value = m_items[index];
                    m_items.RemoveAt(index);
                    return true;
                }
                _value = default(T);
                return false;
            }
        }
        public bool TryPeek(out T _value)
        {
            lock (m_syncObj)
            {
                if (m_items.Count > 0)
                {
                    int index = m_items.Count - 1;
                    _value = m_items[index];
                    return true;
                }
                _value = default(T);
                return false;
            }
        }
    }
}
