/*
 * Event data passed to the three delegates declared below: it carries a Node and lets handlers
 * report back through Handled, Cancel and Tag. SortMode, also defined here, is read by
 * Item.CompareTo. Ascending is 0, so an unset SortMode sorts ascending.
 */
using System;
using System.ComponentModel;

namespace telvenia.collections {
    /// <summary>
    /// 表示与Node相关的事件参数；
    /// </summary>
    [Browsable( false ), Description( "表示与Node相关的事件参数；" )]
    [EditorBrowsable( EditorBrowsableState.Advanced ), ]
    public class NodeEventArgs: EventArgs {

        public Node Node { get; private set; }

        public bool Handled { get; set; }

        public bool Cancel { get; set; }

        public object Tag { get; set; }

        /// <summary>
        /// Only this assembly and subclasses can create it, and Cancel keeps its default false.
        /// </summary>
        protected internal NodeEventArgs( Node _node ) {
            this.Node = _node;
            this.Handled = false;
            this.Tag = null;
        }
    }
}

namespace telvenia.collections {
    public delegate void NodeAddedEventHandler( object sender, NodeEventArgs e );

    public delegate void NodeUpdatedEventHandler( object sender, NodeEventArgs e );

    public delegate void NodeRemovingEventHandler( object sender, NodeEventArgs e );

    /// <summary>
    /// 排序方向
    /// </summary>
    public enum SortMode {
        Ascending = 0,
        Descending,
    }
}
