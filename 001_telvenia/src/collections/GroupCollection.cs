/*
 * Keeps an ordered list of Group objects next to a dictionary keyed by each group's Guid. The list
 * provides index order, lookups and sorting, and the dictionary serves only to reject a group
 * instance that is already stored. Every add, insert and remove path updates both structures, so
 * they hold the same groups. Lookups by key, ID and text scan the list in order and return -1 or
 * null when nothing matches. Clear empties both structures without disposing the groups.
 */
using System;
using System.Collections;
using System.ComponentModel;
using telvenia.util;
using System.Collections.Generic;

namespace telvenia.collections {

    [Browsable( false ), EditorBrowsable( EditorBrowsableState.Advanced )]
    public class GroupCollection: IDisposable, IEnumerable {

        #region private fields

            /// <summary>
            /// Holds the groups in index order; this is what the indexers, searches, Sort and the
            /// enumerator see.
            /// </summary>
            private List< Group > m_items;

            /// <summary>
            /// Maps Guid to group so AddCore and InsertCore can find an instance that is already
            /// stored without scanning, so it must mirror m_items exactly.
            /// </summary>
            private Dictionary<long, Group> m_guids;

        #endregion

        #region ctor

            public GroupCollection() {
                m_items = new List< Group >();
                m_guids = new Dictionary<long, Group>();
            }

        #endregion

        #region IDispose

            /// <summary>
            /// Because the fields are set to null after Clear, a second Dispose finds m_items null
            /// and does nothing. Any other member used after Dispose dereferences the null list.
            /// </summary>
            public void Dispose() {

                if (m_items != null) {
                    Clear();

                    m_items = null;
                    m_guids = null;
                }
            }

        #endregion

        #region public properties

            public int Count {
                get { return m_items.Count; }
            }

            /// <summary>
            /// Indexes outside 0..Count-1, negative ones included, give null instead of an
            /// exception.
            /// </summary>
            public Group this[int _index] {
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
            /// Keys need not be unique: groups added with Add(string) all get key "0", and this
            /// indexer returns the first of them.
            /// </summary>
            public Group this[string _key] {
                get {
                    int index = IndexOfKey( _key );
                    if (index >= 0) {
                        return m_items[index];
                    }
                    else {
                        return null;
                    }
                }
            }

        #endregion

        #region methods of search

            public bool ContainsKey( string _key ) {

                int index = IndexOfKey( _key, 0 );
                return (index >= 0);
            }

            public bool ContainsID( int _id ) {

                int index = IndexOfID( _id, 0 );
                return (index >= 0);
            }

            public int IndexOfKey( string _key ) {
                return IndexOfKey( _key, 0 );
            }

            /// <summary>
            /// A null or empty key, or a negative start index, gives -1. Keys are compared with ==,
            /// so the match is ordinal and case-sensitive.
            /// </summary>
            public int IndexOfKey( string _key, int _startIndex ) {

                if (string.IsNullOrEmpty( _key ) || (_startIndex < 0)) {
                    return -1;
                }
                else {
                    for (int i = _startIndex; i < m_items.Count; i++) {
                        if (m_items[i].Key == _key) {
                            return i;
                        }
                    }

                    return -1;
                }
            }

            public int IndexOfID( int _id ) {
                return IndexOfID( _id, 0 );
            }

            /// <summary>
            /// A negative start gives -1, and a start at or past Count also ends with -1 because
            /// the loop never runs.
            /// </summary>
            public int IndexOfID( int _id, int _startIndex ) {

                if (_startIndex < 0) {
                    return -1;
                }
                else {
                    for (int i = _startIndex; i < m_items.Count; i++) {
                        if (m_items[i].ID == _id) {
                            return i;
                        }
                    }

                    return -1;
                }
            }

            /// <summary>
            /// RemoveCore uses this to find the list position of the same instance, because the
            /// dictionary stores no positions.
            /// </summary>
            private int IndexOfGuid( long _guid ) {
                for (int i = 0; i < m_items.Count; i++) {
                    if (m_items[i].Guid == _guid) {
                        return i;
                    }
                }
                return -1;
            }

            public Group FindByID( int _id ) {

                int index = IndexOfID( _id );

                if (index >= 0) {
                    return m_items[index];
                }
                else {
                    return null;
                }
            }

            public Group FindByText( string _text ) {
                return FindByText( _text, true, 0 );
            }

            public Group FindByText( string _text, bool _ignoreCase ) {
                return FindByText( _text, _ignoreCase, 0 );
            }

            /// <summary>
            /// Compares Text with string.Compare, which is culture-aware, and a null or empty text
            /// gives null. The shorter overloads start at 0 and by default ignore case.
            /// </summary>
            public Group FindByText( string _text, bool _ignoreCase, int _startIndex ) {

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

        #endregion

        #region methods of Add

            /// <summary>
            /// A group whose Guid is already present is skipped without notice, so adding the same
            /// instance twice keeps one copy, while distinct groups with equal keys or IDs are all
            /// added.
            /// </summary>
            private void AddCore( Group _item ) {

                if (m_guids.ContainsKey(_item.Guid)) {
                    return;
                }

                m_items.Add( _item );
                m_guids.Add( _item.Guid, _item );
            }

            /// <summary>
            /// Indexes from 0 to Count-1 insert before the group at that position, and any other
            /// value, including Count or a negative one, appends. Example: with 3 groups, Insert(7,
            /// g) puts g at index 3.
            /// </summary>
            private void InsertCore( int _index, Group _item ) {

                if (m_guids.ContainsKey(_item.Guid)) {
                    return;
                }

                m_guids.Add( _item.Guid, _item );

                if ((_index >= 0) && (_index < m_items.Count)) {
                    m_items.Insert( _index, _item );
                }
                else {
                    m_items.Add( _item );
                }
            }

            public void Add( Group _item ) {

                if (_item == null) {
                    return;
                }

                AddCore( _item );
            }

            /// <summary>
            /// Creates a group with ID 0 and key "0"; AddRange(string[]) does the same for each
            /// value.
            /// </summary>
            public void Add( string _text ) {
                AddCore( new Group( 0, "0", _text ) );
            }

            public void Add( int _id, string _text ) {
                AddCore( new Group( _id, _id.ToString(), _text ) );
            }

            public void Add( int _id, string _key, string _text ) {
                AddCore( new Group( _id, _key, _text ) );
            }

            public void AddRange( string[] _values ) {

                if ((_values == null) || (_values.Length == 0)) {
                    return;
                }

                foreach (string value in _values) {
                    AddCore( new Group( 0, "0", value ) );
                }
            }

            public void Insert( int _index, Group _item ) {

                if (_item == null) {
                    return;
                }

                InsertCore( _index, _item );
            }

            public void Insert( int _index, int _id, string _text ) {
                Insert( _index, _id, _id.ToString(), _text );
            }

            public void Insert( int _index, string _key, string _text ) {
                Insert( _index, 0, _key, _text );
            }

            public void Insert( int _index, int _id, string _key, string _text ) {
                InsertCore( _index, new Group( _id, _key, _text ) );
            }

            public void Insert( int _index, string _text ) {
                InsertCore( _index, new Group( 0, "0", _text ) );
            }

        #endregion

        #region methods of Remove...

            public void Remove( string _key ) {
                RemoveAt( IndexOfKey( _key ) );
            }

            /// <summary>
            /// The Guid is removed first, while m_items[_index] still refers to the group. Indexes
            /// outside the list are ignored.
            /// </summary>
            public void RemoveAt( int _index ) {
                if ((_index >= 0) && (_index < m_items.Count)) {
                    if (m_guids.ContainsKey( m_items[_index].Guid )) {
                        m_guids.Remove( m_items[_index].Guid );
                    }
                    m_items.RemoveAt( _index );
                }
            }

            /// <summary>
            /// The count is cut to the groups that follow _index. Example: with 5 groups,
            /// RemoveRange(3, 10) sets len to 2 and removes indexes 3 and 4. Each of those Guids
            /// leaves the dictionary before the list range is removed.
            /// </summary>
            public void RemoveRange( int _index, int _count ) {

                if ((_index < 0) || (_index >= m_items.Count)) {
                    return;
                }

                int len = m_items.Count - _index;
                if (len > _count) len = _count;

                int index = _index;
                for (int i = 0; i < len; i++) {
                    if (m_guids.ContainsKey( m_items[index].Guid )) {
                        m_guids.Remove( m_items[index].Guid );
                    }
                    index++;
                }

                m_items.RemoveRange( _index, len );
            }

            /// <summary>
            /// Removes by identity, through the Guid, not by key; a null item or one not in the
            /// collection changes nothing.
            /// </summary>
            internal void RemoveCore( Item _item ) {

                if (_item != null) {

                    if (m_guids.ContainsKey(_item.Guid)) {
                        m_guids.Remove( _item.Guid );
                    }

                    int index = IndexOfGuid( _item.Guid );
                    if (index >= 0) {
                        m_items.RemoveAt( index );
                    }
                }
            }

            /// <summary>
            /// Groups are only detached, not disposed, whereas ItemCollection.Clear disposes its
            /// items.
            /// </summary>
            public void Clear() {
                m_items.Clear();
                m_guids.Clear();
            }

        #endregion

        #region methods of sort

            public void Sort() {
                Sort( true );
            }

            public void Sort( bool _ascending ) {

                if (_ascending) {
                    SortCore( SortMode.Ascending );
                }
                else {
                    SortCore( SortMode.Descending );
                }
            }

            /// <summary>
            /// Every group gets the requested mode first. List.Sort calls Item.CompareTo on
            /// whichever group it holds, and that method reads the caller's own SortMode, so all
            /// groups must share one mode for a consistent order.
            /// </summary>
            private void SortCore( SortMode _mode ) {

                for (int i = 0; i < m_items.Count; i++) {
                    m_items[i].SortMode = _mode;
                }

                m_items.Sort();
            }

        #endregion

        #region public methods show IEunmerable members

            /// <summary>
            /// This is the list's own enumerator, so adding or removing groups during a foreach
            /// makes it throw InvalidOperationException.
            /// </summary>
            public IEnumerator GetEnumerator() {
                return m_items.GetEnumerator();
            }

        #endregion

    }
}
