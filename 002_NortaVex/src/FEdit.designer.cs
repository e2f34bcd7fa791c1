namespace NortaVex
{
    partial class FEdit
    {
        /// <summary>
        /// 设计器所需的变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// 密码类型
        /// </summary>
        public Sunny.UI.UITextBox pass_old;
        /// <summary>
        /// 密码类型
        /// </summary>
        public Sunny.UI.UITextBox pass_new;
        public Sunny.UI.UILabel lblNewPassword;

        public Sunny.UI.UILabel lblOldPassword;
        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.pass_old = new Sunny.UI.UITextBox();
            this.lblOldPassword = new Sunny.UI.UILabel();
            this.lblNewPassword = new Sunny.UI.UILabel();
            this.pass_new = new Sunny.UI.UITextBox();
            this.pnlBtm.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlBtm
            // 
            this.pnlBtm.Location = new System.Drawing.Point(1, 201);
            this.pnlBtm.Size = new System.Drawing.Size(392, 55);
            this.pnlBtm.TabIndex = 7;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(264, 12);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(149, 12);
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // pass_old
            // 
            this.pass_old.ButtonSymbol = 61761;
            this.pass_old.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.pass_old.FillColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(243)))), ((int)(((byte)(255)))));
            this.pass_old.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.pass_old.Location = new System.Drawing.Point(135, 86);
            this.pass_old.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.pass_old.Maximum = 2147483647D;
            this.pass_old.Minimum = -2147483648D;
            this.pass_old.MinimumSize = new System.Drawing.Size(1, 16);
            this.pass_old.Name = "pass_old";
            this.pass_old.Padding = new System.Windows.Forms.Padding(5);
            this.pass_old.PasswordChar = '*';
            this.pass_old.Size = new System.Drawing.Size(170, 29);
            this.pass_old.Symbol = 61475;
            this.pass_old.TabIndex = 0;
            this.pass_old.TextAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.pass_old.Watermark = "请输入旧密码";
            this.pass_old.WatermarkColor = System.Drawing.Color.Black;
            // 
            // lblOldPassword
            // 
            this.lblOldPassword.AutoSize = true;
            this.lblOldPassword.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.lblOldPassword.Location = new System.Drawing.Point(69, 90);
            this.lblOldPassword.Name = "lblOldPassword";
            this.lblOldPassword.Size = new System.Drawing.Size(62, 21);
            this.lblOldPassword.TabIndex = 4;
            this.lblOldPassword.Text = "旧密码:";
            this.lblOldPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblNewPassword
            // 
            this.lblNewPassword.AutoSize = true;
            this.lblNewPassword.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.lblNewPassword.Location = new System.Drawing.Point(69, 130);
            this.lblNewPassword.Name = "lblNewPassword";
            this.lblNewPassword.Size = new System.Drawing.Size(62, 21);
            this.lblNewPassword.TabIndex = 6;
            this.lblNewPassword.Text = "新密码:";
            this.lblNewPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pass_new
            // 
            this.pass_new.ButtonSymbol = 61761;
            this.pass_new.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.pass_new.FillColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(243)))), ((int)(((byte)(255)))));
            this.pass_new.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.pass_new.Location = new System.Drawing.Point(135, 125);
            this.pass_new.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.pass_new.Maximum = 2147483647D;
            this.pass_new.Minimum = -2147483648D;
            this.pass_new.MinimumSize = new System.Drawing.Size(1, 16);
            this.pass_new.Name = "pass_new";
            this.pass_new.Padding = new System.Windows.Forms.Padding(5);
            this.pass_new.PasswordChar = '*';
            this.pass_new.Size = new System.Drawing.Size(170, 29);
            this.pass_new.Symbol = 61475;
            this.pass_new.TabIndex = 16;
            this.pass_new.TextAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.pass_new.Watermark = "请输入旧密码";
            this.pass_new.WatermarkColor = System.Drawing.Color.Black;
            // 
            // FEdit
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(394, 259);
            this.Controls.Add(this.pass_new);
            this.Controls.Add(this.lblNewPassword);
            this.Controls.Add(this.pass_old);
            this.Controls.Add(this.lblOldPassword);
            this.Name = "FEdit";
            this.Text = "密码修改";
            this.Controls.SetChildIndex(this.pnlBtm, 0);
            this.Controls.SetChildIndex(this.lblOldPassword, 0);
            this.Controls.SetChildIndex(this.pass_old, 0);
            this.Controls.SetChildIndex(this.lblNewPassword, 0);
            this.Controls.SetChildIndex(this.pass_new, 0);
            this.pnlBtm.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
