namespace NortaVex
{
    partial class FLogin
    {
        /// <summary>
        /// 设计器所需的变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FLogin));
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.Font = new System.Drawing.Font("微软雅黑", 26.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblTitle.Location = new System.Drawing.Point(44, 9);
            this.lblTitle.Size = new System.Drawing.Size(694, 58);
            this.lblTitle.Text = "安全性能综合测试系统 V1.0";
            // 
            // lblSubText
            // 
            this.lblSubText.Text = "请使用管理员账户或操作员账户登录";
            // 
            // FLogin
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.ClientSize = new System.Drawing.Size(750, 450);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.LoginImage = Sunny.UI.UILoginForm.UILoginImage.Login6;
            this.Name = "FLogin";
            this.SubText = "请使用管理员账户或操作员账户登录";
            this.Text = "用户登录";
            this.Title = "安全性能综合测试系统 V1.0";
            this.ButtonLoginClick += new System.EventHandler(this.FLogin_ButtonLoginClick);
            this.Load += new System.EventHandler(this.FLogin_Load);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
