/*
 * Group is an Item that also owns an ItemCollection, so a group has ID, Key and Text like any item
 * plus its own list of child items. Its indexers and FindByText overloads only forward to that
 * collection. Dispose tears down the children before resetting the group's own fields.
 */
using System.ComponentModel;

namespace telvenia.collections {
    [Browsable( false ), EditorBrowsable( EditorBrowsableState.Advanced )]
    public class Group: Item {

        #region private fields

            private ItemCollection m_items;

        #endregion

        #region ctor

            /// <summary>
            /// Constructors without an id give ID 0, and those without a key use "0" as the key,
            /// not the empty string Item itself uses.
            /// </summary>
            public Group()
                : this( 0, "0", "" ) {
            }

            public Group( string _text )
                : this( 0, "0", _text ) {
            }

            public Group( string _key, string _text )
                : this( 0, _key, _text ) {
            }

            public Group( int _id, string _text )
                : this( _id, _id.ToString(), _text ) {
            }

            public Group( int _id, string _key, string _text )
                : base( _id, _key, _text ) {

                m_items = new ItemCollection();
            }

        #endregion

        #region public methods

            /// <summary>
            /// 释放资源；
            /// </summary>
            public override void Dispose() {

                // Disposing the collection clears it, which disposes every child item, and a child
                // Group disposes its own children in turn. After this, Items is null and the
                // indexers and FindByText throw NullReferenceException.
                if (m_items != null) {
                    m_items.Dispose();
                    m_items = null;
                }

                base.Dispose();
            }

        #endregion

        #region public properties

            public ItemCollection Items {
                get { return m_items; }
            }

            public Item this[int _index] {
                get { return m_items[_index]; }
            }

            public Item this[string _key] {
                get { return m_items[_key]; }
            }

        #endregion

        #region FindBy..

            /// <summary>
            /// Case-sensitive by default, while GroupCollection.FindByText(string) ignores case.
            /// </summary>
            public Item FindByText( string _text ) {
                return m_items.FindByText( _text, false, 0 );
            }

            public Item FindByText( string _text, bool _ignoreCase ) {
                return m_items.FindByText( _text, _ignoreCase, 0 );
            }

            public Item FindByText( string _text, bool _ignoreCase, int _startIndex ) {
                return m_items.FindByText( _text, _ignoreCase, _startIndex );
            }

        #endregion

    }
}
