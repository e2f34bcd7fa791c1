// Stand-in for the SunnyUI library (Sunny.UI): a small WinForms replacement with only the members this project calls.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Sunny.UI
{
    /// <summary>Colour themes. Only Blue is used; this stand-in does not restyle anything.</summary>
    public enum UIStyle
    {
        Blue
    }

    /// <summary>Localised captions shared by the dialogs.</summary>
    public static class UILocalize
    {
        public static string AskTitle { get; set; } = "提示";
        public static string WarningTitle { get; set; } = "警告";
        public static string OK { get; set; } = "确定";
        public static string Cancel { get; set; } = "取消";
    }

    public class UILabel : Label
    {
    }

    public class UIButton : Button
    {
    }

    public class UIComboBox : ComboBox
    {
    }

    public class UIDatetimePicker : DateTimePicker
    {
    }

    public class UIDataGridView : DataGridView
    {
    }

    /// <summary>
    /// A text box inside a padded user control. Text, PasswordChar, ReadOnly and TextAlignment
    /// act on the inner box; Watermark shows as a hint while the box is empty and not focused.
    /// The remaining designer properties are only stored.
    /// </summary>
    public class UITextBox : UserControl
    {
        private readonly TextBox edit = new TextBox();
        private readonly Label hint = new Label();
        private ContentAlignment textAlignment = ContentAlignment.MiddleLeft;

        public UITextBox()
        {
            edit.BorderStyle = BorderStyle.FixedSingle;
            edit.Dock = DockStyle.Fill;
            edit.TextChanged += (s, e) => { UpdateHint(); OnTextChanged(e); };
            edit.GotFocus += (s, e) => UpdateHint();
            edit.LostFocus += (s, e) => UpdateHint();
            hint.AutoSize = false;
            hint.Visible = false;
            hint.ForeColor = Color.Gray;
            hint.BackColor = SystemColors.Window;
            hint.TextAlign = ContentAlignment.MiddleLeft;
            hint.Click += (s, e) => edit.Focus();
            Controls.Add(hint);
            Controls.Add(edit);
            Size = new Size(150, 29);
        }

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get { return edit.Text; }
            set { edit.Text = value; }
        }

        public char PasswordChar
        {
            get { return edit.PasswordChar; }
            set { edit.PasswordChar = value; }
        }

        public bool ReadOnly
        {
            get { return edit.ReadOnly; }
            set { edit.ReadOnly = value; }
        }

        public ContentAlignment TextAlignment
        {
            get { return textAlignment; }
            set
            {
                textAlignment = value;
                string name = value.ToString();
                edit.TextAlign = name.EndsWith("Center") ? HorizontalAlignment.Center
                    : name.EndsWith("Right") ? HorizontalAlignment.Right : HorizontalAlignment.Left;
            }
        }

        public string Watermark
        {
            get { return hint.Text; }
            set { hint.Text = value; UpdateHint(); }
        }

        public Color WatermarkColor
        {
            get { return hint.ForeColor; }
            set { hint.ForeColor = value; }
        }

        public int ButtonSymbol { get; set; }

        public int Symbol { get; set; }

        public Color FillColor2 { get; set; }

        public double Maximum { get; set; } = double.MaxValue;

        public double Minimum { get; set; } = double.MinValue;

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            // The hint covers the inner box's client area, leaving its border visible.
            hint.Bounds = new Rectangle(edit.Left + 2, edit.Top + 1, Math.Max(0, edit.Width - 4), Math.Max(0, edit.Height - 2));
        }

        private void UpdateHint()
        {
            bool show = edit.TextLength == 0 && !edit.Focused && !string.IsNullOrEmpty(hint.Text);
            hint.Visible = show;
            if (show)
            {
                hint.BringToFront();
            }
        }
    }
}
