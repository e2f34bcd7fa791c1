/*
 * Stores named values of any type in a dictionary and reads them back converted to a requested
 * type. Each typed getter reads through the indexer, which gives null for a missing key. It
 * returns its default when that value is null or when the System.Convert call throws, so these
 * getters do not throw for a missing or unconvertible value. GetBytes and GetChars do no
 * conversion and return only values stored with exactly that array type.
 */
using System;
using System.Collections.Generic;

namespace telvenia.collections {

    public class KeyValues: IDisposable {

        #region private fields

            private Dictionary<string, object> m_items;

        #endregion

        public KeyValues() {
            m_items = new Dictionary<string, object>();
        }

        #region IDispose

            /// <summary>
            /// Later calls to any member dereference the null dictionary, so the instance must not
            /// be used after Dispose.
            /// </summary>
            public void Dispose() {

                if (m_items != null) {
                    m_items.Clear();
                    m_items = null;
                }
            }

        #endregion

        #region public properties

            /// <summary>
            /// 获取此实例中元素对的数量；
            /// </summary>
            public int Count {
                get { return m_items.Count; }
            }

            /// <summary>
            /// 获取或设置此实例中指定键的值；
            /// </summary>
            public object this[string _key] {
                // A missing key, or a null or empty key, gives null, the same result as a key
                // stored with a null value.
                get {
                    if (ContainsKey( _key )) {
                        return m_items[_key];
                    }
                    else {
                        return null;
                    }
                }
                // Storing null is accepted; the getters then treat the key as missing and return
                // their defaults.
                set {
                    if (ContainsKey( _key )) {
                        m_items[_key] = value;
                    }
                    else {
                        m_items.Add( _key, value );
                    }
                }
            }

        #endregion

        /// <summary>
        /// 确定此实作是否包含指定的关键字；
        /// </summary>
        public bool ContainsKey( string _key ) {
            // A null or empty key is reported absent before the dictionary is asked, so
            // Dictionary.ContainsKey never receives null and cannot throw ArgumentNullException.
            if (string.IsNullOrEmpty( _key )) {
                return false;
            }
            return m_items.ContainsKey( _key );
        }

        /// <summary>
        /// 从当前实例中移除所有元素；
        /// </summary>
        public void Clear() {
            m_items.Clear();
        }

        #region methods of get value with specified type

            /// <summary>
            /// 检索键的基本类型的值；
            /// </summary>
            public bool GetBoolean( string _key ) {
                return GetBoolean( _key, false );
            }

            /// <summary>
            /// 检索键的基本类型的值；
            /// </summary>
            public bool GetBoolean( string _key, bool _defaultValue ) {
                // A string must read "True" or "False", in any case. A string such as "1" throws
                // FormatException and yields the default, while a numeric 1 converts to true.
                object obj = this[_key];
                if (obj == null) {
                    return _defaultValue;
                }

                try {
                    return Convert.ToBoolean( obj );
                }
                catch {
                    return _defaultValue;
                }
            }

            /// <summary>
            /// 检索键的基本类型的值；
            /// </summary>
            public byte GetByte( string _key ) {
                return GetByte( _key, 0 );
            }

            /// <summary>
            /// 检索键的基本类型的值；
            /// </summary>
            public byte GetByte( string _key, byte _defaultValue ) {
                object obj = this[_key];
                if (obj == null) {
                    return _defaultValue;
                }

                try {
                    // Values outside 0..255, such as 300 or "300", throw OverflowException and
                    // fall back to the default.
                    return Convert.ToByte( obj );
                }
                catch {
                    return _defaultValue;
                }
            }

            /// <summary>
            /// 检索键的基本类型的值；
            /// </summary>
            public short GetInt16( string _key ) {
                return GetInt16( _key, 0 );
            }

            /// <summary>
            /// 检索键的基本类型的值；
            /// </summary>
            public short GetInt16( string _key, short _defaultValue ) {
                object obj = this[_key];
                if (obj == null) {
                    return _defaultValue;
                }

                try {
                    // The range is -32768..32767, so a stored 40000 gives the default.
                    return Convert.ToInt16( obj );
                }
                catch {
                    return _defaultValue;
                }
            }

            /// <summary>
            /// 检索键的基本类型的值；
            /// </summary>
            public ushort GetUInt16( string _key ) {
                return GetUInt16( _key, 0 );
            }

            /// <summary>
            /// 检索键的基本类型的值；
            /// </summary>
            public ushort GetUInt16( string _key, ushort _defaultValue ) {
                object obj = this[_key];
                if (obj == null) {
                    return _defaultValue;
                }

                try {
                    // Negative numbers such as -1 overflow here and yield the default rather than
                    // wrapping.
                    return Convert.ToUInt16( obj );
                }
                catch {
                    return _defaultValue;
                }
            }

            /// <summary>
            /// 检索键的基本类型的值；
            /// </summary>
            public int GetInt32( string _key ) {
                return GetInt32( _key, 0 );
            }

            /// <summary>
            /// 检索键的基本类型的值；
            /// </summary>
            public int GetInt32( string _key, int _defaultValue ) {
                object obj = this[_key];
                if (obj == null) {
                    return _defaultValue;
                }

                try {
                    // Floating-point values are rounded to the nearest integer, halves to the even
                    // one, so 12.7 gives 13 and 12.5 gives 12. The string "12.7" fails to parse
                    // and gives the default.
                    return Convert.ToInt32( obj );
                }
                catch {
                    return _defaultValue;
                }
            }

            /// <summary>
            /// 检索键的基本类型的值；
            /// </summary>
            public uint GetUInt32( string _key ) {
                return GetUInt32( _key, 0 );
            }

            /// <summary>
            /// 检索键的基本类型的值；
            /// </summary>
            public uint GetUInt32( string _key, uint _defaultValue ) {
                object obj = this[_key];
                if (obj == null) {
                    return _defaultValue;
                }

                try {
                    // Strings are parsed with the current culture's number format; text that is
                    // not a whole number in range gives the default.
                    return Convert.ToUInt32( obj );
                }
                catch {
                    return _defaultValue;
                }
            }

            /// <summary>
            /// 检索键的基本类型的值；
            /// </summary>
            public long GetInt64( string _key ) {
                return GetInt64( _key, 0 );
            }

            /// <summary>
            /// 检索键的基本类型的值；
            /// </summary>
            public long GetInt64( string _key, long _defaultValue ) {
                object obj = this[_key];
                if (obj == null) {
                    return _defaultValue;
                }

                try {
                    // A stored 2.5 becomes 2 and 3.5 becomes 4, by the same halves-to-even rule as
                    // GetInt32.
                    return Convert.ToInt64( obj );
                }
                catch {
                    return _defaultValue;
                }
            }

            /// <summary>
            /// 检索键的基本类型的值；
            /// </summary>
            public ulong GetUInt64( string _key ) {
                return GetUInt64( _key, 0 );
            }

            /// <summary>
            /// 检索键的基本类型的值；
            /// </summary>
            public ulong GetUInt64( string _key, ulong _defaultValue ) {
                object obj = this[_key];
                if (obj == null) {
                    return _defaultValue;
                }

                try {
                    // A negative value such as -5 of any signed type overflows and returns the
                    // default.
                    return Convert.ToUInt64( obj );
                }
                catch {
                    return _defaultValue;
                }
            }

            /// <summary>
            /// 检索键的基本类型的值；
            /// </summary>
            public float GetSingle( string _key ) {
                return GetSingle( _key, 0 );
            }

            /// <summary>
            /// 检索键的基本类型的值；
            /// </summary>
            public float GetSingle( string _key, float _defaultValue ) {
                object obj = this[_key];
                if (obj == null) {
                    return _defaultValue;
                }

                try {
                    // Numeric values are narrowed to float, so a stored double may lose precision
                    // instead of falling back to the default.
                    return Convert.ToSingle( obj );
                }
                catch {
                    return _defaultValue;
                }
            }

            /// <summary>
            /// 检索键的基本类型的值；
            /// </summary>
            public double GetDouble( string _key ) {
                return GetDouble( _key, 0 );
            }

            /// <summary>
            /// 检索键的基本类型的值；
            /// </summary>
            public double GetDouble( string _key, double _defaultValue ) {
                object obj = this[_key];
                if (obj == null) {
                    return _defaultValue;
                }

                try {
                    // true converts to 1 and false to 0. Strings use the current culture, so "1,5"
                    // reads as 1.5 only where the comma is the decimal separator.
                    return Convert.ToDouble( obj );
                }
                catch {
                    return _defaultValue;
                }
            }

            /// <summary>
            /// 检索键的基本类型的值；
            /// </summary>
            public decimal GetDecimal( string _key ) {
                return GetDecimal( _key, decimal.Zero );
            }

            /// <summary>
            /// 检索键的基本类型的值；
            /// </summary>
            public decimal GetDecimal( string _key, decimal _defaultValue ) {
                object obj = this[_key];
                if (obj == null) {
                    return _defaultValue;
                }

                try {
                    // A double NaN or infinity cannot be held in a decimal and throws
                    // OverflowException, which gives the default.
                    return Convert.ToDecimal( obj );
                }
                catch {
                    return _defaultValue;
                }
            }

            /// <summary>
            /// 检索键的基本类型的值；
            /// </summary>
            public DateTime GetDateTime( string _key ) {
                // The default equals DateTime.MinValue.
                return GetDateTime( _key, new DateTime( 1, 1, 1 ) );
            }

            /// <summary>
            /// 检索键的基本类型的值；
            /// </summary>
            public DateTime GetDateTime( string _key, DateTime _defaultValue ) {
                object obj = this[_key];
                if (obj == null) {
                    return _defaultValue;
                }

                try {
                    // Strings are parsed with the current culture. Numeric values cannot become a
                    // DateTime; they throw InvalidCastException and give the default.
                    return Convert.ToDateTime( obj );
                }
                catch {
                    return _defaultValue;
                }
            }

            /// <summary>
            /// 检索键的基本类型的值；
            /// </summary>
            public byte[] GetBytes( string _key ) {

                object obj = this[_key];
                if (obj == null) {
                    return null;
                }

                // The stored array itself is returned, not a copy, so changes the caller makes are
                // seen by later reads. A string or any other type gives null.
                if (obj is byte[]) {
                    return (byte[])obj;
                }
                else {
                    return null;
                }
            }

            /// <summary>
            /// 检索键的基本类型的值；
            /// </summary>
            public char[] GetChars( string _key ) {

                object obj = this[_key];
                if (obj == null) {
                    return null;
                }

                // Same rule as GetBytes: a string value is not turned into a char array and gives
                // null.
                if (obj is char[]) {
                    return (char[])obj;
                }
                else {
                    return null;
                }
            }

        #endregion

        /// <summary>
        /// 获取包含当前 Dictionary(Of TKey, TValue) 实例中的键的数组；
        /// </summary>
        public string[] Keys {
            get {
                // Copies the keys into a new array on each call; an empty store gives a
                // zero-length array, not null.
                if (m_items.Count >= 1) {

                    Dictionary<string, object>.KeyCollection keys = m_items.Keys;
                    string[] result = new string[m_items.Count];
                    keys.CopyTo( result, 0 );

                    return result;
                }
                else {
                    return new string[0];
                }
            }
        }

    }
}
