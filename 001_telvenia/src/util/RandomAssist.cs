/*
 * Draws random integers and doubles from one shared Random guarded by a lock.
 */
using System;

namespace telvenia.util
{
    /// <summary>
    /// 随机数，上下限都包含在内
    /// </summary>
    public static class RandomAssist
    {
        private static readonly Random m_random = new Random();

        public static int GetInt32(int _min, int _max)
        {
            lock (m_random)
            {
                // Long arithmetic avoids overflow; for 1..6 the range is 6, and NextDouble, being
                // below 1, truncates to 0..5, giving 1..6.
                return (int)(_min + (long)(m_random.NextDouble() * ((long)_max - _min + 1)));
            }
        }

        public static double GetDouble(double _min, double _max)
        {
            lock (m_random)
            {
                return _min + m_random.NextDouble() * (_max - _min);
            }
        }
    }
}
