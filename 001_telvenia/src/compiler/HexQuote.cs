/*
 * Defines a HexBase subtype that adds no members beyond its constructor.
 */
using System.ComponentModel.Design;

namespace telvenia.compiler
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class HexQuote : HexBase
    {
        /// <summary>
        /// Internal, so only this assembly can create instances; both arguments pass unchanged to
        /// HexBase.
        /// </summary>
        internal HexQuote(string _expression, HexExpression _expr) : base(_expression, _expr) { }
    }
}
