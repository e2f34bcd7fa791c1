/*
 * Shares a first-in, first-out buffer between threads: producers add whole arrays with
 * EnqueueRange and consumers take batches with Dequeue, while every access to the inner Queue goes
 * through a lock on one private object.
 */
using System;
using System.Collections.Generic;

namespace telvenia.collections.concurrent
{
    /// <summary>
    /// FIFO over a Queue, shared between producer and consumer threads.
    /// </summary>
    public class AsyncQueue<T> : IDisposable
    {
        private Queue<T> m_queue;

        private object m_syncObj = new object();

        public AsyncQueue()
        {
            m_queue = new Queue<T>();
        }
        public void Dispose()
        {
            lock (m_syncObj)
            {
                m_queue.Clear();
            }
        }

        public int Count
        {
            get
            {
                lock (m_syncObj)
                {
                    return m_queue.Count;
                }
            }
        }

        public void EnqueueRange(T[] _items)
        {
            if (_items == null || _items.Length == 0) {
                return;
            }
            // The whole batch is added under one lock, so a concurrent Dequeue sees either none or
            // all of it.
            lock (m_syncObj)
            {
                foreach (T item in _items)
                {
                    m_queue.Enqueue(item);
                }
            }
        }

        /// <summary>
        /// Removes and returns up to _maxCount items, oldest first.
        /// </summary>
        public T[] Dequeue(int _maxCount)
        {
            lock (m_syncObj)
            {
                // Clamps the batch size to the range 0 to Count; with 3 items queued, Dequeue(5)
                // returns 3 items and Dequeue(-1) returns an empty array.
                int n = Math.Max(0, Math.Min(_maxCount, m_queue.Count));
                T[] items = new T[n];
                for (int i = 0; i < n; i++)
                {
                    items[i] = m_queue.Dequeue();
                }
                return items;
            }
        }
    }
}
