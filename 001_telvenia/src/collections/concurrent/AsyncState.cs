/*
 * Holds a single telvenia.util.State value, starting at None, that several threads can read and
 * change. Every read and write takes the same private lock object. Because of that, the test and
 * the following assignment in SetWhenEqual and SetWhenNotEqual happen as one step that no other
 * call on this instance can interleave. Set always returns true, and the conditional setters
 * return whether they actually wrote.
 */
using System;

namespace telvenia.collections.concurrent
{
    public class AsyncState
    {
        /// <summary>
        /// Current state; it is only read or written while m_syncObj is held.
        /// </summary>
        private telvenia.util.State m_state;

        /// <summary>
        /// Private lock object, so outside code cannot lock on it and stall these methods.
        /// </summary>
        private Object m_syncObj;

        public AsyncState()
        {
            m_state = telvenia.util.State.None;
            m_syncObj = new Object();
        }

        public telvenia.util.State Get()
        {
            lock (m_syncObj)
            {
                return m_state;
            }
        }

        public telvenia.util.State Value { get { return Get(); } }

        /// <summary>
        /// Unconditional write that always returns true, so callers can treat it like the
        /// conditional setters.
        /// </summary>
        public bool Set(telvenia.util.State _newState)
        {
            lock (m_syncObj)
            {
                m_state = _newState;
            }
            return true;
        }

        /// <summary>
        /// Compare-and-set: writes only when the current state equals _equalState. With state
        /// Running, SetWhenEqual(Stopped, Running) sets Stopped and returns true, and repeating the
        /// same call returns false.
        /// </summary>
        public bool SetWhenEqual(telvenia.util.State _newState, telvenia.util.State _equalState)
        {
            bool res = false;
            lock (m_syncObj)
            {
                if (m_state == _equalState)
                {
                    m_state = _newState;
                    res = true;
                }
            }
            return res;
        }

        /// <summary>
        /// A null or empty list falls back to Set and returns true; otherwise it writes only if the
        /// current state matches any listed value.
        /// </summary>
        public bool SetWhenEqual(telvenia.util.State _newState, params telvenia.util.State[] _values)
        {
            if (_values == null || _values.Length == 0)
            {
                return Set(_newState);
            }

            bool res = false;
            lock (m_syncObj)
            {
                bool matched = false;
                foreach (var state in _values)
                {
                    if (m_state == state)
                    {
                        matched = true;
                        break;
                    }
                }
                if (matched)
                {
                    m_state = _newState;
                    res = true;
                }
            }
            return res;
        }

        /// <summary>
        /// Inverse of the list form of SetWhenEqual: it writes only when the current state matches
        /// none of the values. An empty list excludes nothing, so it writes.
        /// </summary>
        public bool SetWhenNotEqual(telvenia.util.State _newState, params telvenia.util.State[] _values)
        {
            if (_values == null || _values.Length == 0)
            {
                return Set(_newState);
            }

            bool res = false;
            lock (m_syncObj)
            {
                bool matched = false;
                foreach (var state in _values)
                {
                    if (m_state == state)
                    {
                        matched = true;
                        break;
                    }
                }
                if (!matched)
                {
                    m_state = _newState;
                    res = true;
                }
            }
            return res;
        }

        public bool CheckEqual(telvenia.util.State _state)
        {
            bool res = false;
            lock (m_syncObj)
            {
                res = (m_state == _state);
            }
            return res;
        }

        /// <summary>
        /// Same test as CheckEqual.
        /// </summary>
        public bool Check(telvenia.util.State _state)
        {
            bool res = false;
            lock (m_syncObj)
            {
                res = (m_state == _state);
            }
            return res;
        }

        /// <summary>
        /// Unlike the setters, a null or empty list yields false here.
        /// </summary>
        public bool CheckOr(params telvenia.util.State[] _values)
        {
            if (_values == null || _values.Length == 0)
            {
                return false;
            }

            bool res = false;
            lock (m_syncObj)
            {
                foreach (var state in _values)
                {
                    if (m_state == state)
                    {
                        res = true;
                        break;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Snapshot only; another thread may change the state right after this returns.
        /// </summary>
        public bool IsRunning { get { return Check(telvenia.util.State.Running); } }

        public bool IsStopped { get { return Check(telvenia.util.State.Stopped); } }
    }
}
