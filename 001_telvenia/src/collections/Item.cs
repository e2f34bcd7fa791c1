/*
 * Base element of the collections: an ID, Key and Text, free Value and Tag slots, and a Guid drawn
 * from a shared counter at construction that identifies the instance. Equality with another item
 * and the hash code go by that Guid. Ordering compares Text in the direction given by SortMode,
 * which the collections set on every item before sorting.
 */
using System;
using telvenia.util;

namespace telvenia.collections {
    public class Item: IComparable, IDisposable {

        #region ctor

            public Item()
                : this( 0, "", "" ) {
            }

            public Item( string _text )
                : this( 0, "", _text ) {
            }

            public Item( int _id, string _text )
                : this( _id, _id.ToString(), _text ) {
            }

            public Item( string _key, string _text )
                : this( 0, _key, _text ) {
            }

            /// <summary>
            /// The Guid comes from the GUID_ITEMBASE counter capped at int.MaxValue, so it fits the
            /// int that GetHashCode returns. With an id and no key, the key is the id's decimal
            /// text, so ID 5 gives key "5".
            /// </summary>
            public Item( int _id, string _key, string _text ) {

                Guid = collections.Guid.GetValue(collections.Guid.GUID_ITEMBASE, int.MaxValue);
                this.ID = _id;
                this.Key = _key;
                this.Text = _text;
                this.Tag = null;
                this.Value = null;
                this.SortMode = SortMode.Ascending;
            }

        #endregion

        #region public methods

            /// <summary>
            /// Resets only the public fields; Guid and SortMode are kept.
            /// </summary>
            public virtual void Dispose() {
                this.ID = 0;
                this.Key = string.Empty;
                this.Text = string.Empty;
                this.Value = null;
                this.Tag = null;
            }

            /// <summary>
            /// The copy is a new Item with a fresh Guid, so it does not Equal the original.
            /// SortMode is not copied, and Value and Tag end up referring to the same objects.
            /// </summary>
            public virtual object Clone() {
                Item item = new Item();
                CopyTo( item );
                return item;
            }

            public virtual void CopyTo( object _item ) {

                if ((_item != null) && (_item is Item)) {
                    Item item = _item as Item;
                    item.ID = this.ID;
                    item.Key = this.Key;
                    item.Text = this.Text;
                    item.Value = this.Value;
                    item.Tag = this.Tag;
                }
            }

            /// <summary>
            /// An int argument matches when it equals ID, and an Item matches when it has the same
            /// Guid, so two items with identical ID, Key and Text are still unequal.
            /// </summary>
            public override bool Equals( object obj ) {

                if (obj == null) {
                    return false;
                }

                if (obj is int) {
                    if (this.ID == ((int)obj)) {
                        return true;
                    }
                }

                if (obj != null && obj is Item) {
                    if (((Item)obj).Guid == this.Guid) {
                        return true;
                    }
                }

                return false;
            }

        #endregion

        #region protected internal properties

            protected internal SortMode SortMode { get; set; }

        #endregion

        #region interface IComparable members

            /// <summary>
            /// A null or non-Item argument gives -1. Text is compared culture-aware and
            /// case-sensitive, and the sign is flipped when this item's SortMode is Descending.
            /// </summary>
            public virtual int CompareTo( object obj ) {

                if ((obj == null) || (! (obj is Item))) {
                    return -1;
                }

                Item item = obj as Item;

                int result = String.Compare( this.Text, item.Text, false );

                if (this.SortMode == SortMode.Descending) {
                    result *= -1;
                }

                return result;
            }

        #endregion

        #region public properties

            public override int GetHashCode() {
                return (int)Guid;
            }

            protected internal long Guid { get; private set; }

            /// <summary>
            /// 节点的ID标识；
            /// </summary>
            public int ID { get; set; }

            /// <summary>
            /// 节点的键；此属性可以被扩展使用；
            /// </summary>
            public string Key { get; set; }

            /// <summary>
            /// 节点的标签；
            /// </summary>
            public virtual string Text { get; set; }

            /// <summary>
            /// 节点的值；它不会以任何形式显示；一般作为存储数据使用；
            /// </summary>
            public virtual object Value { get; set; }

            public object Tag { get; set; }

            public override string ToString() {
                return this.Text;
            }

        #endregion
    }
}
