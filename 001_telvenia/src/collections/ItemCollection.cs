/*
 * Ordered list of Item objects with lookups by key, ID, exact text or substring, plus range
 * copies, moves and sorting. Unlike GroupCollection, it accepts the same instance more than once
 * and passes insert indexes straight to the list. Searches return -1, null or an empty array when
 * nothing matches. An item held both here and in another collection is reset when this one is
 * cleared or disposed.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using telvenia.util;

namespace telvenia.collections {

    [Browsable( false ), EditorBrowsable( EditorBrowsableState.Advanced )]
    public class ItemCollection: IDisposable, IEnumerable {

        #region private fields

            private List< Item > m_items;

        #endregion

        #region ctor

            public ItemCollection() {
                m_items = new List< Item >();
            }

        #endregion

        #region IDispose

            /// <summary>
            /// The null check makes a second Dispose a no-op; other members used afterwards
            /// dereference the null list.
            /// </summary>
            public void Dispose() {

                if (m_items != null) {
                    Clear();
                    m_items = null;
                }
            }

        #endregion

        #region public properties of this, Count

            /// <summary>
            /// 集合中的节点总数；
            /// </summary>
            public int Count {
                get { return m_items.Count; }
            }

            /// <summary>
            /// 按索引访问集合中的节点；
            /// </summary>
            public Item this[int _index] {
                // Indexes outside 0..Count-1 give null instead of throwing.
                get {
                    if ((_index >= 0) && (_index < m_items.Count)) {
                        return m_items[_index];
                    }
                    else {
                        return null;
                    }
                }
            }

            /// <summary>
            /// 按指定的key访问节点；
            /// </summary>
            public Item this[string _key] {
                // Returns the first item whose Key equals _key ordinally; a null, empty or unknown
                // key gives null.
                get {
                    int index = IndexOfKey( _key, 0 );
                    if ((index >= 0) && (index < m_items.Count)) {
                        return m_items[index];
                    }
                    else {
                        return null;
                    }
                }
            }

        #endregion

        #region methods of search

            /// <summary>
            /// 判断是否存在指定key的节点；true存在；false不存在；
            /// </summary>
            public bool ContainsKey( string _key ) {

                int index = IndexOfKey( _key, 0 );
                return (index >= 0);
            }

            /// <summary>
            /// 获取指定节点在集合中的索引；
            /// </summary>
            public int IndexOf( Item _item ) {
                // Matching goes through Item.Equals, that is by Guid, so a clone of a stored item
                // is not found and a null argument gives -1.
                return m_items.FindIndex( value => value.Equals(_item) );
            }

            /// <summary>
            /// 根据节点的Key查找索引；默认从0开始；
            /// </summary>
            public int IndexOfKey( string _key ) {
                return IndexOfKey( _key, 0 );
            }

            /// <summary>
            /// A negative start is raised to 0, not turned into -1 as in GroupCollection. A start
            /// above Count makes List.FindIndex throw ArgumentOutOfRangeException.
            /// </summary>
            public int IndexOfKey( string _key, int _startIndex ) {

                if (string.IsNullOrEmpty( _key )) {
                    return -1;
                }

                if (_startIndex < 0) {
                    _startIndex = 0;
                }

                return m_items.FindIndex( _startIndex, value => value.Key == _key );
            }

            public int FindIndex( Predicate<Item> _match ) {
                return m_items.FindIndex( _match );
            }

            public int FindIndex( int _startIndex, Predicate<Item> _match ) {
                return m_items.FindIndex( _startIndex, _match );
            }

            public Item Find( Predicate<Item> _match ) {
                return m_items.Find( _match );
            }

            /// <summary>
            /// 根据节点的ID，查找节点；
            /// </summary>
            public Item FindByID( int _id ) {
                return m_items.Find( value => value.ID == _id );
            }

            /// <summary>
            /// 根据节点的标签，查找节点；
            /// </summary>
            public Item FindByText( string _text ) {
                // Uses ==, an ordinal case-sensitive match, while the overloads below use the
                // culture-aware string.Compare.
                return m_items.Find( value => value.Text == _text );
            }

            public Item FindByText( string _text, bool _ignoreCase ) {
                return m_items.Find( value => string.Compare( value.Text, _text, _ignoreCase ) == 0 );
            }

            /// <summary>
            /// A null or empty text gives null here, whereas the two shorter overloads search for
            /// it as given.
            /// </summary>
            public Item FindByText( string _text, bool _ignoreCase, int _startIndex ) {

                if (string.IsNullOrEmpty( _text )) {
                    return null;
                }
                else {
                    for (int i = _startIndex; i < m_items.Count; i++) {
                        if (string.Compare( m_items[i].Text, _text, _ignoreCase ) == 0) {
                            return m_items[i];
                        }
                    }

                    return null;
                }
            }

            public void ForEach( Action<Item> _action ) {
                m_items.ForEach( _action );
            }

            /// <summary>
            /// Substring test on the item's Text. With _ignoreCase the Text is lowercased here, and
            /// the caller must pass a pattern that is already lowercased, as Match and MatchAll do.
            /// </summary>
            private bool IsMatch( string _str, bool _ignoreCase, Item _item ) {
                string text = _ignoreCase ? _item.Text.ToLower() : _item.Text;
                return text.Contains( _str );
            }

            /// <summary>
            /// 根据节点的标签模糊匹配，默认忽略大小写；
            /// </summary>
            public Item Match( string _str ) {
                return Match( _str, true, 0 );
            }

            /// <summary>
            /// 根据节点的标签模糊匹配；
            /// </summary>
            /// <param name="_ignoreCase">是否忽略大小写；</param>
            public Item Match( string _str, bool _ignoreCase ) {
                return Match( _str, _ignoreCase, 0 );
            }

            /// <summary>
            /// 根据节点的标签模糊匹配；
            /// </summary>
            /// <param name="_ignoreCase">是否忽略大小写；</param>
            /// <param name="_startIndex">查找的开始索引；</param>
            public Item Match( string _str, bool _ignoreCase, int _startIndex ) {

                // Without this check an empty pattern would be contained in every Text and the
                // first item would be returned.
                if (string.IsNullOrEmpty( _str )) {
                    return null;
                }

                if (_startIndex < 0) _startIndex = 0;

                // The pattern is lowercased once instead of in every IsMatch call. Example: "AB"
                // with case ignored finds an item whose Text is "xaby".
                string match = _ignoreCase ? _str.ToLower() : _str;

                for (int i = _startIndex; i < m_items.Count; i++) {
                    if (IsMatch( match, _ignoreCase, m_items[i] )) {
                        return m_items[i];
                    }
                }

                return null;
            }

            /// <summary>
            /// 根据节点的标签模糊匹配，忽略大小写；
            /// </summary>
            public Item[] MatchAll( string _str ) {
                return MatchAll( _str, true );
            }

            /// <summary>
            /// 根据节点的标签模糊匹配；
            /// </summary>
            /// <param name="_ignoreCase">是否忽略大小写；</param>
            public Item[] MatchAll( string _str, bool _ignoreCase ) {

                // An empty pattern gives null, while no match gives an empty array, so callers
                // must test for both.
                if (string.IsNullOrEmpty( _str )) {
                    return null;
                }

                List<Item> items = new List<Item>();

                string match = _ignoreCase ? _str.ToLower() : _str;

                for (int i = 0; i < m_items.Count; i++) {
                    if (IsMatch( match, _ignoreCase, m_items[i] )) {
                        items.Add( m_items[i] );
                    }
                }

                return items.ToArray();
            }

            /// <summary>
            /// 将集合中的节点复制到数组中；
            /// </summary>
            public Item[] ToArray() {
                return m_items.ToArray();
            }

            /// <summary>
            /// 克隆节点集合；
            /// </summary>
            public ItemCollection Clone() {
                // The cloned items get new Guids, so IndexOf and Remove on the copy do not find
                // the original items.
                ItemCollection col = new ItemCollection();
                // The items are cloned too, since Clear and Dispose dispose the items they hold.
                col.AddRange( m_items.ConvertAll( value => (Item)value.Clone() ).ToArray() );
                return col;
            }

            /// <summary>
            /// 将集合中的节点复制到数组中；
            /// </summary>
            public void CopyTo( Item[] _array, int _arrayIndex ) {
                CopyTo( _array, _arrayIndex, 0, this.Count );
            }

            /// <summary>
            /// 将集合中的节点复制到数组中；
            /// </summary>
            public void CopyTo( Item[] _array ) {
                CopyTo( _array, 0, 0, this.Count );
            }

            /// <summary>
            /// 将集合中的节点复制到数组中；
            /// </summary>
            public void CopyTo( Item[] _array, int _arrayIndex, int _count ) {
                CopyTo( _array, _arrayIndex, 0, _count );
            }

            /// <summary>
            /// 将集合中的节点复制到数组中；
            /// </summary>
            public void CopyTo( Item[] _array, int _arrayIndex, int _index, int _count ) {

                // A null array, a source start at or past Count, or a target start at or past the
                // array's end copies nothing. Negative starts are raised to 0 only after these
                // checks.
                if (_array == null) {
                    return;
                }
                if (_index >= m_items.Count) {
                    return;
                }
                if (_arrayIndex >= _array.Length) {
                    return;
                }

                if (_index < 0) {
                    _index = 0;
                }
                if (_arrayIndex < 0) {
                    _arrayIndex = 0;
                }

                // Example: 5 items, an array of length 3, CopyTo(array, 1, 2, 10). The array cuts
                // the count to 3 - 1 = 2, it stays 2 against the 5 - 2 = 3 items left, and items 2
                // and 3 land in array[1] and array[2].
                if (_count > _array.Length - _arrayIndex) _count = _array.Length - _arrayIndex;
                if (_count > this.Count - _index) {
                    _count = this.Count - _index;
                }

                m_items.CopyTo( _index, _array, _arrayIndex, _count );
            }

        #endregion

        #region methods of AddCore, InsertCore, MoveCore

            /// <summary>
            /// 添加节点；
            /// </summary>
            private void AddCore( Item _item ) {
                m_items.Add( _item );
            }

            /// <summary>
            /// 在指定的位置插入节点；
            /// </summary>
            private void InsertCore( int _index, Item _item ) {
                m_items.Insert( _index, _item );
            }

            /// <summary>
            /// 移动节点到指定的位置；
            /// </summary>
            private bool MoveCore( int _index, int _destIndex ) {

                // Both indexes must lie in 0..Count-1 and differ; otherwise nothing moves and
                // false is returned.
                if (_index < 0 || _index >= m_items.Count) {
                    return false;
                }

                if (_destIndex < 0 || _destIndex >= m_items.Count) {
                    return false;
                }

                if (_index == _destIndex) {
                    return false;
                }

                Item item = m_items[_index];

                // Removing the item first shifts the later items left, so a forward move targets
                // one slot lower, and the item always ends up before the item that was at
                // _destIndex. Example: A B C D, moving 0 to 3 sets dest to 2 and gives B C A D.
                if (_index < _destIndex) {
                    _destIndex--;
                }

                m_items.RemoveAt( _index );
                m_items.Insert( _destIndex, item );
                return true;
            }

        #endregion

        #region methods of Add

            /// <summary>
            /// 添加节点；
            /// </summary>
            public void Add( Item _item ) {
                if (_item != null) {
                    AddCore( _item );
                }
            }

            /// <summary>
            /// 为集合添加节点；
            /// </summary>
            public void Add( string _text ) {
                // Items added from text alone get ID 0 and an empty key, whereas GroupCollection
                // uses key "0".
                Add( 0, "", _text );
            }

            /// <summary>
            /// 为集合添加节点；
            /// </summary>
            public void Add( int _id, string _text ) {
                Add( _id, _id.ToString(), _text );
            }

            /// <summary>
            /// 为集合添加节点；
            /// </summary>
            public void Add( string _key, string _text ) {
                Add( 0, _key, _text );
            }

            public void Add( int _id, string _key, string _text ) {
                AddCore( new Item( _id, _key, _text ) );
            }

            /// <summary>
            /// 添加节点数组中的所有节点；
            /// </summary>
            public void AddRange( string[] _values ) {

                if (_values == null || _values.Length == 0) {
                    return;
                }

                foreach (string value in _values) {
                    AddCore( new Item( 0, "", value ) );
                }
            }

            /// <summary>
            /// 添加节点数组中的所有节点；
            /// </summary>
            public void AddRange( Item[] _items ) {

                // The array's elements are added as they are, without the per-item null check that
                // Add(Item) makes.
                if (_items == null || _items.Length == 0) {
                    return;
                }

                this.m_items.AddRange( _items );
            }

        #endregion

        #region methods of Insert...

            /// <summary>
            /// List.Insert gets the index unchanged, so only 0..Count is accepted and any other
            /// value throws ArgumentOutOfRangeException, while GroupCollection.Insert appends
            /// instead.
            /// </summary>
            public void Insert( int _index, Item _item ) {

                if (_item != null) {
                    InsertCore( _index, _item );
                }
            }

            public void Insert( int _index, int _id, string _text ) {
                Insert( _index, _id, _id.ToString(), _text );
            }

            public void Insert( int _index, string _key, string _text ) {
                Insert( _index, 0, _key, _text );
            }

            public void Insert( int _index, int _id, string _key, string _text ) {
                InsertCore( _index, new Item( _id, _key, _text ) );
            }

            public void Insert( int _index, string _text ) {
                InsertCore( _index, new Item( 0, "", _text ) );
            }

        #endregion

        #region methods of Remove...

            /// <summary>
            /// An item not in the collection gives index -1, which RemoveAt ignores. Removed items
            /// are not disposed, unlike those dropped by Clear.
            /// </summary>
            public void Remove( Item _item ) {
                RemoveAt( IndexOf( _item ) );
            }

            public void Remove( string _key ) {
                RemoveAt( IndexOfKey( _key ) );
            }

            public void RemoveAt( int _index ) {
                if ((_index >= 0) && (_index < m_items.Count)) {
                    m_items.RemoveAt( _index );
                }
            }

            /// <summary>
            /// The count is cut to the items after _index; with 4 items, RemoveRange(1, 9) removes
            /// indexes 1 to 3.
            /// </summary>
            public void RemoveRange( int _index, int _count ) {

                if (_index < 0 || _index >= m_items.Count) {
                    return;
                }

                int len = m_items.Count - _index;
                if (len > _count) len = _count;

                m_items.RemoveRange( _index, len );
            }

            /// <summary>
            /// Disposing resets each item's ID, Key, Text, Value and Tag before the list is
            /// emptied. A Group's Dispose also clears its own items, so nested groups are reset all
            /// the way down.
            /// </summary>
            public void Clear() {
                m_items.ForEach( value => value.Dispose() );
                m_items.Clear();
            }

        #endregion

        #region methods of sort

            /// <summary>
            /// 按节点的文本排序，升序；
            /// </summary>
            public void Sort() {
                Sort( true );
            }

            /// <summary>
            /// 对节点集合进行排序；
            /// </summary>
            public void Sort( bool _ascending ) {

                if (_ascending) {
                    SortCore( SortMode.Ascending );
                }
                else {
                    SortCore( SortMode.Descending );
                }
            }

            /// <summary>
            /// 排序；
            /// </summary>
            private void SortCore( SortMode _mode ) {

                // All items get the same mode first because List.Sort calls CompareTo on whichever
                // item it holds, and CompareTo reads that item's own SortMode.
                for (int i = 0; i < m_items.Count; i++) {
                    m_items[i].SortMode = _mode;
                }

                m_items.Sort();
            }

        #endregion

        #region public methods show IEunmerable mmebers

            /// <summary>
            /// 返回集合的枚举器；
            /// </summary>
            public IEnumerator GetEnumerator() {
                // The list's enumerator throws InvalidOperationException if the collection changes
                // during a foreach.
                return m_items.GetEnumerator();
            }

        #endregion
    }
}
