using System.Windows.Forms;

namespace NortaVex
{
    /// <summary>
    /// 记录表格
    /// </summary>
    public class RowMergeView : DataGridView
    {
    }
}
