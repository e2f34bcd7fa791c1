/*
 * Abstract base for expression objects: it keeps the expression text and the owning HexExpression,
 * whose Endian it exposes, and leaves byte production to CompileExpression, which returns null
 * here.
 */
using System.ComponentModel;
using telvenia.io;
using telvenia.util;

namespace telvenia.compiler {
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class HexBase {

        public string Expression { get; private set; }

        private HexExpression m_expr;

        protected HexBase(string _expression, HexExpression _expr) {
            this.Expression = _expression;
            m_expr = _expr;
        }

        protected Endian Endian {
            get { return m_expr.Endian; }
        }

        /// <summary>
        /// Compile discards the bytes; GetBytes and WriteTo call CompileExpression again each time.
        /// </summary>
        public void Compile() {
            this.CompileExpression();
        }

        protected virtual byte[] CompileExpression() {
            return null;
        }

        public byte[] GetBytes() {
            return this.CompileExpression();
        }

        internal void WriteTo(BufferStream _stream) {
            byte[] _bs = this.CompileExpression();
            // Every non-empty result is written, a single byte included.
            if(_bs != null && _bs.Length > 0)
                _stream.Write(_bs);
        }
    }
}
