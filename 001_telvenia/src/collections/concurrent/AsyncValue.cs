/*
 * Holds one value of any type behind a lock; Read and Get, and Set and Write, are pairs of
 * aliases. The conditional setters and checks compare using the stored value's own Equals inside
 * the lock, so test and write are one step. Unlike AsyncState, the setters do not report whether
 * they wrote.
 */
using System;

namespace telvenia.collections.concurrent
{
    public class AsyncValue<T>
    {
        private T m_value;
        private Object m_syncObj = new Object();
        public AsyncValue(T _value)
        {
            m_value = _value;
        }
        
        public T Read()
        {
            lock(m_syncObj)
            {
                return m_value;
            }
        }
        public T Get()
        {
            lock (m_syncObj)
            {
                return m_value;
            }
        }
        public void Set(T _value)
        {
            Write(_value);
        }
        public void Write(T _value)
        {
            lock (m_syncObj)
            {
                m_value = _value;
            }
        }

        /// <summary>
        /// Writes only when the stored value equals _condition. With 5 stored, SetWithEqual(7, 5)
        /// stores 7, and repeating the call changes nothing.
        /// </summary>
        public void SetWithEqual(T _value, T _condition)
        {
            lock(m_syncObj)
            {
                if (m_value.Equals(_condition))
                {
                    m_value = _value;
                }
            }
        }
        /// <summary>
        /// Writes only when the stored value differs from _condition.
        /// </summary>
        public void SetWithNotEqual(T _value, T _condition)
        {
            lock(m_syncObj)
            {
                if (!m_value.Equals(_condition))
                {
                    m_value = _value;
                }
            }
        }
        public bool Check(T _value)
        {
            lock (m_syncObj)
            {
                return (m_value.Equals(_value));
            }
        }
        /// <summary>
        /// True if the stored value equals any listed value; an empty array gives false.
        /// </summary>
        public bool CheckOr(params T[] _values)
        {
            lock (m_syncObj)
            {
                bool matched = false;
                foreach (var val in _values)
                {
                    if (m_value.Equals(val))
                    {
                        matched = true;
                        break;
                    }
                }
                return matched;
            }
        }
    }
}
