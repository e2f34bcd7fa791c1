/*
 * Hands out numbers from separate counters, one per int key, held in a static dictionary shared by
 * all callers in the process. Each counter starts at 1, and GetValue reads it under a lock,
 * returns it and stores the next value. Item takes its Guid from the GUID_ITEMBASE counter with an
 * int.MaxValue limit.
 */
using System;
using System.Collections.Generic;

namespace telvenia.collections {

    public class Guid {

        internal const int GUID_DEFAULT = 0;
        internal const int GUID_ITEMBASE = 11;
        internal const int GUID_NODEBASE = 21;
        private const int GUID_APPLICATION = 8388607;

        internal static Dictionary< int, long > m_guids;

        private static readonly object s_syncObj = new object();

        static Guid() {
            m_guids = new Dictionary< int,long >();
            m_guids.Add( GUID_DEFAULT, 1 ); // 从1开始
        }

        internal static long Value {
            get { return GetValue( GUID_DEFAULT, long.MaxValue ); }
        }

        internal static long GetValue( int _key ) {
            return GetValue( _key, long.MaxValue );
        }

        /// <summary>
        /// At _maxValue the returned value is negated and counting goes on from there, and 0 is
        /// skipped. Example with int.MaxValue: 2147483647 yields -2147483647, the stored next value
        /// is -2147483646, and after -1 the next call returns 1 again.
        /// </summary>
        internal static long GetValue( int _key, long _maxValue ) {

            long guid = 0;
            object syncObj = s_syncObj;

            lock (syncObj) {

                if (! m_guids.ContainsKey( _key )) {
                    m_guids.Add( _key, 1 );
                }

                guid = m_guids[_key];
                
                if (guid >= _maxValue) {
                    guid *= -1; // 可以循环使用；
                }

                if (guid == 0) {
                    guid = 1;
                }

                m_guids[_key] = guid + 1;
            }

            return guid;
        }

        #region public methods

            public static long GetInt64() {
                return GetValue( GUID_APPLICATION );
            }

            /// <summary>
            /// Keys are clamped into 65536..131072, so keys 5 and 100 both use the counter of key
            /// 65536.
            /// </summary>
            public static long GetInt64( int _key ) {

                if (_key < 65536) {
                    _key = 65536;
                }
                else if (_key > 131072) {
                    _key = 131072;
                }

                return GetValue( _key );
            }

            public static int GetInt32( int _key ) {
                return (int)GetInt64( _key );
            }

            public static int GetInt32() {
                return (int)GetValue( GUID_APPLICATION );
            }

        #endregion
    }
}
