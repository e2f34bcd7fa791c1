using System.ComponentModel;
using System.Collections.Generic;

namespace telvenia.compiler
{
    /// <summary>
    /// HexConst 的编译表达式数据块。
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class HexConst : HexBase
    {
        /// <summary>
        /// A constant block; its bytes are built once and reused until Add changes the block or the
        /// owner's Endian changes.
        /// </summary>
        List<string> m_items;
        byte[] m_data;
        BitCompiler m_compiler;

        internal HexConst(string _expression, HexExpression _expr)
            : base(_expression, _expr)
        {
            m_items = new List<string>();
            m_compiler = new BitCompiler();
        }

        internal void Add(string _expression)
        {
            m_items.Add(_expression);
            // Clearing the cache makes the next build recompile the block.
            if (m_data != null)
            {
                m_data = null;
            }
        }

        protected override byte[] CompileExpression()
        {
            if (m_data == null || m_compiler.Endian != Endian)
            {
                m_compiler.Endian = Endian;
                m_data = m_compiler.GetBytes(Expression);
            }
            return m_data;
        }
    }
}
