namespace NortaVex
{
    partial class Form2
    {
        /// <summary>
        /// 设计器所需的变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region 组件设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.uiLabel22 = new Sunny.UI.UILabel();
            this.uiLabel23 = new Sunny.UI.UILabel();
            this.lblAFCompany = new Sunny.UI.UILabel();
            this.AFCompany = new Sunny.UI.UITextBox();
            this.lblAFOrder = new Sunny.UI.UILabel();
            this.AFOrder = new Sunny.UI.UITextBox();
            this.lblAFProductName = new Sunny.UI.UILabel();
            this.AFProductName = new Sunny.UI.UITextBox();
            this.lblAFProductNorm = new Sunny.UI.UILabel();
            this.AFProductNorm = new Sunny.UI.UITextBox();
            this.lblAFProductBar = new Sunny.UI.UILabel();
            this.AFProductBar = new Sunny.UI.UITextBox();
            this.lblAFUser = new Sunny.UI.UILabel();
            this.AFUser = new Sunny.UI.UITextBox();
            this.lblAFInfo = new Sunny.UI.UILabel();
            this.AFInfo = new Sunny.UI.UITextBox();
            this.lblAFFName = new Sunny.UI.UILabel();
            this.AFFName = new Sunny.UI.UIComboBox();
            this.lblAFFrequency = new Sunny.UI.UILabel();
            this.AFFrequency = new Sunny.UI.UITextBox();
            this.lblAFFailType = new Sunny.UI.UILabel();
            this.AFFailType = new Sunny.UI.UITextBox();
            this.lblAFTestType = new Sunny.UI.UILabel();
            this.AFTestType = new Sunny.UI.UITextBox();
            this.lblAFCycle = new Sunny.UI.UILabel();
            this.AFCycle = new Sunny.UI.UITextBox();
            this.uiLabel21 = new Sunny.UI.UILabel();
            this.BQ1 = new Sunny.UI.UITextBox();
            this.BQ2 = new Sunny.UI.UITextBox();
            this.BQ3 = new Sunny.UI.UITextBox();
            this.BQ4 = new Sunny.UI.UITextBox();
            this.BQ5 = new Sunny.UI.UITextBox();
            this.BQ6 = new Sunny.UI.UITextBox();
            this.uiButton21 = new Sunny.UI.UIButton();
            this.uiButton13 = new Sunny.UI.UIButton();
            this.uiButton12 = new Sunny.UI.UIButton();
            this.uiButton10 = new Sunny.UI.UIButton();
            this.button1 = new System.Windows.Forms.Button();
            this.uiButton3 = new Sunny.UI.UIButton();
            this.AGrid_TScheme = new Sunny.UI.UIDataGridView();
            this.AFNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AFGroup = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AFProject = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AFTestTimer = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AFParameter = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AFRLower = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AFRUpper = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AFRResult = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AFRUnit = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AFTimer = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AFModel = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AFCLower = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AFCUpper = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AFCResult = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AFPLower = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AFPUpper = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AFPResult = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AFFLower = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AFFUpper = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AFFResult = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AFResult = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uiDatetimePicker1 = new Sunny.UI.UIDatetimePicker();
            this.uiDatetimePicker2 = new Sunny.UI.UIDatetimePicker();
            this.uiTextBox3 = new Sunny.UI.UITextBox();
            this.uiLabel1 = new Sunny.UI.UILabel();
            this.uiLabel2 = new Sunny.UI.UILabel();
            this.uiLabel3 = new Sunny.UI.UILabel();
            this.uiButton22 = new Sunny.UI.UIButton();
            this.uiButton14 = new Sunny.UI.UIButton();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.uiButton23 = new Sunny.UI.UIButton();
            this.uiButton1 = new Sunny.UI.UIButton();
            this.uiButton2 = new Sunny.UI.UIButton();
            this.uiButton4 = new Sunny.UI.UIButton();
            this.uiLabel24 = new Sunny.UI.UILabel();
            this.uiLabel25 = new Sunny.UI.UILabel();
            this.uiLabel27 = new Sunny.UI.UILabel();
            this.uiLabel26 = new Sunny.UI.UILabel();
            this.uiLabel29 = new Sunny.UI.UILabel();
            this.uiLabel28 = new Sunny.UI.UILabel();
            this.rowMergeView2 = new NortaVex.RowMergeView();
            this.rowMergeView1 = new NortaVex.RowMergeView();
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            this.timer3 = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.AGrid_TScheme)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rowMergeView2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rowMergeView1)).BeginInit();
            this.SuspendLayout();
            // 
            // lblAFCompany
            // 
            this.lblAFCompany.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.lblAFCompany.Location = new System.Drawing.Point(10, 13);
            this.lblAFCompany.Size = new System.Drawing.Size(80, 24);
            this.lblAFCompany.Name = "lblAFCompany";
            this.lblAFCompany.Text = "公司名称:";
            this.lblAFCompany.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // AFCompany
            // 
            this.AFCompany.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.AFCompany.Location = new System.Drawing.Point(95, 10);
            this.AFCompany.Size = new System.Drawing.Size(190, 29);
            this.AFCompany.Name = "AFCompany";
            // 
            // lblAFOrder
            // 
            this.lblAFOrder.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.lblAFOrder.Location = new System.Drawing.Point(10, 47);
            this.lblAFOrder.Size = new System.Drawing.Size(80, 24);
            this.lblAFOrder.Name = "lblAFOrder";
            this.lblAFOrder.Text = "订单号:";
            this.lblAFOrder.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // AFOrder
            // 
            this.AFOrder.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.AFOrder.Location = new System.Drawing.Point(95, 44);
            this.AFOrder.Size = new System.Drawing.Size(190, 29);
            this.AFOrder.Name = "AFOrder";
            // 
            // lblAFProductName
            // 
            this.lblAFProductName.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.lblAFProductName.Location = new System.Drawing.Point(10, 81);
            this.lblAFProductName.Size = new System.Drawing.Size(80, 24);
            this.lblAFProductName.Name = "lblAFProductName";
            this.lblAFProductName.Text = "产品名称:";
            this.lblAFProductName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // AFProductName
            // 
            this.AFProductName.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.AFProductName.Location = new System.Drawing.Point(95, 78);
            this.AFProductName.Size = new System.Drawing.Size(190, 29);
            this.AFProductName.Name = "AFProductName";
            // 
            // lblAFProductNorm
            // 
            this.lblAFProductNorm.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.lblAFProductNorm.Location = new System.Drawing.Point(10, 115);
            this.lblAFProductNorm.Size = new System.Drawing.Size(80, 24);
            this.lblAFProductNorm.Name = "lblAFProductNorm";
            this.lblAFProductNorm.Text = "产品规格:";
            this.lblAFProductNorm.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // AFProductNorm
            // 
            this.AFProductNorm.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.AFProductNorm.Location = new System.Drawing.Point(95, 112);
            this.AFProductNorm.Size = new System.Drawing.Size(190, 29);
            this.AFProductNorm.Name = "AFProductNorm";
            // 
            // lblAFProductBar
            // 
            this.lblAFProductBar.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.lblAFProductBar.Location = new System.Drawing.Point(10, 149);
            this.lblAFProductBar.Size = new System.Drawing.Size(80, 24);
            this.lblAFProductBar.Name = "lblAFProductBar";
            this.lblAFProductBar.Text = "产品条码:";
            this.lblAFProductBar.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // AFProductBar
            // 
            this.AFProductBar.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.AFProductBar.Location = new System.Drawing.Point(95, 146);
            this.AFProductBar.Size = new System.Drawing.Size(190, 29);
            this.AFProductBar.Name = "AFProductBar";
            // 
            // lblAFUser
            // 
            this.lblAFUser.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.lblAFUser.Location = new System.Drawing.Point(10, 183);
            this.lblAFUser.Size = new System.Drawing.Size(80, 24);
            this.lblAFUser.Name = "lblAFUser";
            this.lblAFUser.Text = "测试员:";
            this.lblAFUser.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // AFUser
            // 
            this.AFUser.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.AFUser.Location = new System.Drawing.Point(95, 180);
            this.AFUser.Size = new System.Drawing.Size(190, 29);
            this.AFUser.Name = "AFUser";
            // 
            // lblAFInfo
            // 
            this.lblAFInfo.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.lblAFInfo.Location = new System.Drawing.Point(10, 217);
            this.lblAFInfo.Size = new System.Drawing.Size(80, 24);
            this.lblAFInfo.Name = "lblAFInfo";
            this.lblAFInfo.Text = "备注:";
            this.lblAFInfo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // AFInfo
            // 
            this.AFInfo.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.AFInfo.Location = new System.Drawing.Point(95, 214);
            this.AFInfo.Size = new System.Drawing.Size(190, 29);
            this.AFInfo.Name = "AFInfo";
            // 
            // lblAFFName
            // 
            this.lblAFFName.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.lblAFFName.Location = new System.Drawing.Point(310, 13);
            this.lblAFFName.Size = new System.Drawing.Size(80, 24);
            this.lblAFFName.Name = "lblAFFName";
            this.lblAFFName.Text = "测试方案:";
            this.lblAFFName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // AFFName
            // 
            this.AFFName.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.AFFName.Location = new System.Drawing.Point(395, 10);
            this.AFFName.Size = new System.Drawing.Size(190, 29);
            this.AFFName.Name = "AFFName";
            this.AFFName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.AFFName.SelectedIndexChanged += new System.EventHandler(this.AFFName_SelectedIndexChanged);
            // 
            // lblAFFrequency
            // 
            this.lblAFFrequency.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.lblAFFrequency.Location = new System.Drawing.Point(310, 47);
            this.lblAFFrequency.Size = new System.Drawing.Size(80, 24);
            this.lblAFFrequency.Name = "lblAFFrequency";
            this.lblAFFrequency.Text = "测试频率:";
            this.lblAFFrequency.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // AFFrequency
            // 
            this.AFFrequency.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.AFFrequency.Location = new System.Drawing.Point(395, 44);
            this.AFFrequency.Size = new System.Drawing.Size(190, 29);
            this.AFFrequency.Name = "AFFrequency";
            // 
            // lblAFFailType
            // 
            this.lblAFFailType.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.lblAFFailType.Location = new System.Drawing.Point(310, 81);
            this.lblAFFailType.Size = new System.Drawing.Size(80, 24);
            this.lblAFFailType.Name = "lblAFFailType";
            this.lblAFFailType.Text = "遇到失败:";
            this.lblAFFailType.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // AFFailType
            // 
            this.AFFailType.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.AFFailType.Location = new System.Drawing.Point(395, 78);
            this.AFFailType.Size = new System.Drawing.Size(190, 29);
            this.AFFailType.Name = "AFFailType";
            // 
            // lblAFTestType
            // 
            this.lblAFTestType.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.lblAFTestType.Location = new System.Drawing.Point(310, 115);
            this.lblAFTestType.Size = new System.Drawing.Size(80, 24);
            this.lblAFTestType.Name = "lblAFTestType";
            this.lblAFTestType.Text = "器具类型:";
            this.lblAFTestType.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // AFTestType
            // 
            this.AFTestType.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.AFTestType.Location = new System.Drawing.Point(395, 112);
            this.AFTestType.Size = new System.Drawing.Size(190, 29);
            this.AFTestType.Name = "AFTestType";
            // 
            // lblAFCycle
            // 
            this.lblAFCycle.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.lblAFCycle.Location = new System.Drawing.Point(310, 149);
            this.lblAFCycle.Size = new System.Drawing.Size(80, 24);
            this.lblAFCycle.Name = "lblAFCycle";
            this.lblAFCycle.Text = "循环:";
            this.lblAFCycle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // AFCycle
            // 
            this.AFCycle.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.AFCycle.Location = new System.Drawing.Point(395, 146);
            this.AFCycle.Size = new System.Drawing.Size(190, 29);
            this.AFCycle.Name = "AFCycle";
            // 
            // uiLabel21
            // 
            this.uiLabel21.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.uiLabel21.Location = new System.Drawing.Point(610, 10);
            this.uiLabel21.Size = new System.Drawing.Size(200, 24);
            this.uiLabel21.Name = "uiLabel21";
            this.uiLabel21.Text = "最近结果:";
            // 
            // BQ1
            // 
            this.BQ1.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.BQ1.Location = new System.Drawing.Point(610, 40);
            this.BQ1.Size = new System.Drawing.Size(90, 29);
            this.BQ1.Name = "BQ1";
            this.BQ1.ReadOnly = true;
            // 
            // BQ2
            // 
            this.BQ2.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.BQ2.Location = new System.Drawing.Point(705, 40);
            this.BQ2.Size = new System.Drawing.Size(90, 29);
            this.BQ2.Name = "BQ2";
            this.BQ2.ReadOnly = true;
            // 
            // BQ3
            // 
            this.BQ3.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.BQ3.Location = new System.Drawing.Point(800, 40);
            this.BQ3.Size = new System.Drawing.Size(90, 29);
            this.BQ3.Name = "BQ3";
            this.BQ3.ReadOnly = true;
            // 
            // BQ4
            // 
            this.BQ4.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.BQ4.Location = new System.Drawing.Point(610, 74);
            this.BQ4.Size = new System.Drawing.Size(90, 29);
            this.BQ4.Name = "BQ4";
            this.BQ4.ReadOnly = true;
            // 
            // BQ5
            // 
            this.BQ5.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.BQ5.Location = new System.Drawing.Point(705, 74);
            this.BQ5.Size = new System.Drawing.Size(90, 29);
            this.BQ5.Name = "BQ5";
            this.BQ5.ReadOnly = true;
            // 
            // BQ6
            // 
            this.BQ6.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.BQ6.Location = new System.Drawing.Point(800, 74);
            this.BQ6.Size = new System.Drawing.Size(90, 29);
            this.BQ6.Name = "BQ6";
            this.BQ6.ReadOnly = true;
            // 
            // uiButton21
            // 
            this.uiButton21.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.uiButton21.Location = new System.Drawing.Point(610, 120);
            this.uiButton21.Size = new System.Drawing.Size(100, 35);
            this.uiButton21.Name = "uiButton21";
            this.uiButton21.Text = "写入方案";
            this.uiButton21.Click += new System.EventHandler(this.uiButton21_Click);
            // 
            // uiButton13
            // 
            this.uiButton13.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.uiButton13.Location = new System.Drawing.Point(720, 120);
            this.uiButton13.Size = new System.Drawing.Size(100, 35);
            this.uiButton13.Name = "uiButton13";
            this.uiButton13.Text = "连续测试";
            this.uiButton13.Enabled = false;
            this.uiButton13.Click += new System.EventHandler(this.uiButton13_Click);
            // 
            // uiButton12
            // 
            this.uiButton12.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.uiButton12.Location = new System.Drawing.Point(830, 120);
            this.uiButton12.Size = new System.Drawing.Size(100, 35);
            this.uiButton12.Name = "uiButton12";
            this.uiButton12.Text = "停止测试";
            this.uiButton12.Enabled = false;
            this.uiButton12.Click += new System.EventHandler(this.uiButton12_Click);
            // 
            // uiButton10
            // 
            this.uiButton10.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.uiButton10.Location = new System.Drawing.Point(940, 120);
            this.uiButton10.Size = new System.Drawing.Size(100, 35);
            this.uiButton10.Name = "uiButton10";
            this.uiButton10.Text = "保存记录";
            this.uiButton10.Click += new System.EventHandler(this.uiButton10_Click);
            // 
            // uiLabel23
            // 
            this.uiLabel23.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Bold);
            this.uiLabel23.ForeColor = System.Drawing.Color.Blue;
            this.uiLabel23.Location = new System.Drawing.Point(610, 170);
            this.uiLabel23.Size = new System.Drawing.Size(540, 30);
            this.uiLabel23.Name = "uiLabel23";
            this.uiLabel23.Text = "";
            // 
            // uiLabel22
            // 
            this.uiLabel22.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.uiLabel22.Location = new System.Drawing.Point(610, 210);
            this.uiLabel22.Size = new System.Drawing.Size(300, 24);
            this.uiLabel22.Name = "uiLabel22";
            this.uiLabel22.Text = "登录用户:";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(1000, 210);
            this.button1.Size = new System.Drawing.Size(75, 25);
            this.button1.Name = "button1";
            this.button1.Text = "button1";
            this.button1.Visible = false;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // uiButton3
            // 
            this.uiButton3.Location = new System.Drawing.Point(1080, 210);
            this.uiButton3.Size = new System.Drawing.Size(75, 25);
            this.uiButton3.Name = "uiButton3";
            this.uiButton3.Text = "uiButton3";
            this.uiButton3.Visible = false;
            this.uiButton3.Click += new System.EventHandler(this.uiButton3_Click);
            // 
            // AFNumber
            // 
            this.AFNumber.DataPropertyName = "FNumber";
            this.AFNumber.HeaderText = "序号";
            this.AFNumber.Name = "AFNumber";
            this.AFNumber.Width = 45;
            // 
            // AFGroup
            // 
            this.AFGroup.DataPropertyName = "FGroup";
            this.AFGroup.HeaderText = "组号";
            this.AFGroup.Name = "AFGroup";
            this.AFGroup.Width = 45;
            // 
            // AFProject
            // 
            this.AFProject.DataPropertyName = "FProject";
            this.AFProject.HeaderText = "测试项目";
            this.AFProject.Name = "AFProject";
            this.AFProject.Width = 80;
            // 
            // AFTestTimer
            // 
            this.AFTestTimer.DataPropertyName = "FTestTimer";
            this.AFTestTimer.HeaderText = "测试时间";
            this.AFTestTimer.Name = "AFTestTimer";
            this.AFTestTimer.Width = 130;
            // 
            // AFParameter
            // 
            this.AFParameter.DataPropertyName = "FParameter";
            this.AFParameter.HeaderText = "测试参数";
            this.AFParameter.Name = "AFParameter";
            this.AFParameter.Width = 65;
            // 
            // AFRLower
            // 
            this.AFRLower.DataPropertyName = "FRLower";
            this.AFRLower.HeaderText = "结果下限";
            this.AFRLower.Name = "AFRLower";
            this.AFRLower.Width = 65;
            // 
            // AFRUpper
            // 
            this.AFRUpper.DataPropertyName = "FRUpper";
            this.AFRUpper.HeaderText = "结果上限";
            this.AFRUpper.Name = "AFRUpper";
            this.AFRUpper.Width = 65;
            // 
            // AFRResult
            // 
            this.AFRResult.DataPropertyName = "FRResult";
            this.AFRResult.HeaderText = "参数结果";
            this.AFRResult.Name = "AFRResult";
            this.AFRResult.Width = 65;
            // 
            // AFRUnit
            // 
            this.AFRUnit.DataPropertyName = "FRUnit";
            this.AFRUnit.HeaderText = "参数单位";
            this.AFRUnit.Name = "AFRUnit";
            this.AFRUnit.Width = 65;
            // 
            // AFTimer
            // 
            this.AFTimer.DataPropertyName = "FTimer";
            this.AFTimer.HeaderText = "运行时间";
            this.AFTimer.Name = "AFTimer";
            this.AFTimer.Width = 65;
            // 
            // AFModel
            // 
            this.AFModel.DataPropertyName = "FModel";
            this.AFModel.HeaderText = "运行模式";
            this.AFModel.Name = "AFModel";
            this.AFModel.Width = 65;
            // 
            // AFCLower
            // 
            this.AFCLower.DataPropertyName = "FCLower";
            this.AFCLower.HeaderText = "电流下限";
            this.AFCLower.Name = "AFCLower";
            this.AFCLower.Width = 65;
            // 
            // AFCUpper
            // 
            this.AFCUpper.DataPropertyName = "FCUpper";
            this.AFCUpper.HeaderText = "电流上限";
            this.AFCUpper.Name = "AFCUpper";
            this.AFCUpper.Width = 65;
            // 
            // AFCResult
            // 
            this.AFCResult.DataPropertyName = "FCResult";
            this.AFCResult.HeaderText = "电流结果";
            this.AFCResult.Name = "AFCResult";
            this.AFCResult.Width = 65;
            // 
            // AFPLower
            // 
            this.AFPLower.DataPropertyName = "FPLower";
            this.AFPLower.HeaderText = "功率下限";
            this.AFPLower.Name = "AFPLower";
            this.AFPLower.Width = 65;
            // 
            // AFPUpper
            // 
            this.AFPUpper.DataPropertyName = "FPUpper";
            this.AFPUpper.HeaderText = "功率上限";
            this.AFPUpper.Name = "AFPUpper";
            this.AFPUpper.Width = 65;
            // 
            // AFPResult
            // 
            this.AFPResult.DataPropertyName = "FPResult";
            this.AFPResult.HeaderText = "功率结果";
            this.AFPResult.Name = "AFPResult";
            this.AFPResult.Width = 65;
            // 
            // AFFLower
            // 
            this.AFFLower.DataPropertyName = "FFLower";
            this.AFFLower.HeaderText = "因数下限";
            this.AFFLower.Name = "AFFLower";
            this.AFFLower.Width = 65;
            // 
            // AFFUpper
            // 
            this.AFFUpper.DataPropertyName = "FFUpper";
            this.AFFUpper.HeaderText = "因数上限";
            this.AFFUpper.Name = "AFFUpper";
            this.AFFUpper.Width = 65;
            // 
            // AFFResult
            // 
            this.AFFResult.DataPropertyName = "FFResult";
            this.AFFResult.HeaderText = "因数结果";
            this.AFFResult.Name = "AFFResult";
            this.AFFResult.Width = 65;
            // 
            // AFResult
            // 
            this.AFResult.DataPropertyName = "FResult";
            this.AFResult.HeaderText = "测试结果";
            this.AFResult.Name = "AFResult";
            this.AFResult.Width = 65;
            // 
            // AGrid_TScheme
            // 
            this.AGrid_TScheme.AllowUserToAddRows = false;
            this.AGrid_TScheme.AllowUserToDeleteRows = false;
            this.AGrid_TScheme.AutoGenerateColumns = false;
            this.AGrid_TScheme.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.AFNumber,
            this.AFGroup,
            this.AFProject,
            this.AFTestTimer,
            this.AFParameter,
            this.AFRLower,
            this.AFRUpper,
            this.AFRResult,
            this.AFRUnit,
            this.AFTimer,
            this.AFModel,
            this.AFCLower,
            this.AFCUpper,
            this.AFCResult,
            this.AFPLower,
            this.AFPUpper,
            this.AFPResult,
            this.AFFLower,
            this.AFFUpper,
            this.AFFResult,
            this.AFResult});
            this.AGrid_TScheme.Location = new System.Drawing.Point(10, 250);
            this.AGrid_TScheme.Size = new System.Drawing.Size(1160, 420);
            this.AGrid_TScheme.Name = "AGrid_TScheme";
            this.AGrid_TScheme.RowHeadersVisible = false;
            // 
            // uiLabel1
            // 
            this.uiLabel1.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.uiLabel1.Location = new System.Drawing.Point(10, 13);
            this.uiLabel1.Size = new System.Drawing.Size(70, 24);
            this.uiLabel1.Name = "uiLabel1";
            this.uiLabel1.Text = "开始日期:";
            // 
            // uiDatetimePicker1
            // 
            this.uiDatetimePicker1.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.uiDatetimePicker1.Location = new System.Drawing.Point(85, 10);
            this.uiDatetimePicker1.Size = new System.Drawing.Size(130, 29);
            this.uiDatetimePicker1.Name = "uiDatetimePicker1";
            this.uiDatetimePicker1.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            // 
            // uiLabel2
            // 
            this.uiLabel2.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.uiLabel2.Location = new System.Drawing.Point(225, 13);
            this.uiLabel2.Size = new System.Drawing.Size(70, 24);
            this.uiLabel2.Name = "uiLabel2";
            this.uiLabel2.Text = "结束日期:";
            // 
            // uiDatetimePicker2
            // 
            this.uiDatetimePicker2.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.uiDatetimePicker2.Location = new System.Drawing.Point(300, 10);
            this.uiDatetimePicker2.Size = new System.Drawing.Size(130, 29);
            this.uiDatetimePicker2.Name = "uiDatetimePicker2";
            this.uiDatetimePicker2.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            // 
            // uiLabel3
            // 
            this.uiLabel3.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.uiLabel3.Location = new System.Drawing.Point(440, 13);
            this.uiLabel3.Size = new System.Drawing.Size(70, 24);
            this.uiLabel3.Name = "uiLabel3";
            this.uiLabel3.Text = "产品条码:";
            // 
            // uiTextBox3
            // 
            this.uiTextBox3.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.uiTextBox3.Location = new System.Drawing.Point(515, 10);
            this.uiTextBox3.Size = new System.Drawing.Size(160, 29);
            this.uiTextBox3.Name = "uiTextBox3";
            // 
            // uiButton22
            // 
            this.uiButton22.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.uiButton22.Location = new System.Drawing.Point(690, 7);
            this.uiButton22.Size = new System.Drawing.Size(80, 35);
            this.uiButton22.Name = "uiButton22";
            this.uiButton22.Text = "查询";
            this.uiButton22.Click += new System.EventHandler(this.uiButton22_Click);
            // 
            // uiButton14
            // 
            this.uiButton14.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.uiButton14.Location = new System.Drawing.Point(780, 7);
            this.uiButton14.Size = new System.Drawing.Size(80, 35);
            this.uiButton14.Name = "uiButton14";
            this.uiButton14.Text = "导出";
            this.uiButton14.Click += new System.EventHandler(this.uiButton14_Click);
            // 
            // uiButton23
            // 
            this.uiButton23.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.uiButton23.Dock = System.Windows.Forms.DockStyle.Fill;
            this.uiButton23.Name = "uiButton23";
            this.uiButton23.Text = "删除记录";
            this.uiButton23.Click += new System.EventHandler(this.uiButton23_Click);
            // 
            // uiButton1
            // 
            this.uiButton1.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.uiButton1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.uiButton1.Name = "uiButton1";
            this.uiButton1.Text = "修改管理员密码";
            this.uiButton1.Click += new System.EventHandler(this.uiButton1_Click);
            // 
            // uiButton2
            // 
            this.uiButton2.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.uiButton2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.uiButton2.Name = "uiButton2";
            this.uiButton2.Text = "修改操作员密码";
            this.uiButton2.Click += new System.EventHandler(this.uiButton2_Click);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 3;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.3F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.3F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.3F));
            this.tableLayoutPanel2.Controls.Add(this.uiButton23, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.uiButton1, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.uiButton2, 2, 0);
            this.tableLayoutPanel2.Enabled = false;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(560, 48);
            this.tableLayoutPanel2.Size = new System.Drawing.Size(400, 40);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            // 
            // uiButton4
            // 
            this.uiButton4.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.uiButton4.Location = new System.Drawing.Point(970, 50);
            this.uiButton4.Size = new System.Drawing.Size(120, 35);
            this.uiButton4.Name = "uiButton4";
            this.uiButton4.Text = "管理员授权";
            this.uiButton4.Click += new System.EventHandler(this.uiButton4_Click);
            // 
            // uiLabel24
            // 
            this.uiLabel24.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.uiLabel24.Location = new System.Drawing.Point(10, 55);
            this.uiLabel24.Size = new System.Drawing.Size(80, 24);
            this.uiLabel24.Name = "uiLabel24";
            this.uiLabel24.Text = "测试数量:";
            // 
            // uiLabel25
            // 
            this.uiLabel25.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.uiLabel25.Location = new System.Drawing.Point(90, 55);
            this.uiLabel25.Size = new System.Drawing.Size(80, 24);
            this.uiLabel25.Name = "uiLabel25";
            this.uiLabel25.Text = "0";
            // 
            // uiLabel27
            // 
            this.uiLabel27.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.uiLabel27.Location = new System.Drawing.Point(170, 55);
            this.uiLabel27.Size = new System.Drawing.Size(80, 24);
            this.uiLabel27.Name = "uiLabel27";
            this.uiLabel27.Text = "不合格数:";
            // 
            // uiLabel26
            // 
            this.uiLabel26.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.uiLabel26.Location = new System.Drawing.Point(250, 55);
            this.uiLabel26.Size = new System.Drawing.Size(80, 24);
            this.uiLabel26.Name = "uiLabel26";
            this.uiLabel26.Text = "0";
            // 
            // uiLabel29
            // 
            this.uiLabel29.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.uiLabel29.Location = new System.Drawing.Point(330, 55);
            this.uiLabel29.Size = new System.Drawing.Size(100, 24);
            this.uiLabel29.Name = "uiLabel29";
            this.uiLabel29.Text = "不合格率(%):";
            // 
            // uiLabel28
            // 
            this.uiLabel28.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.uiLabel28.Location = new System.Drawing.Point(430, 55);
            this.uiLabel28.Size = new System.Drawing.Size(80, 24);
            this.uiLabel28.Name = "uiLabel28";
            this.uiLabel28.Text = "0.00";
            // 
            // rowMergeView2
            // 
            this.rowMergeView2.AllowUserToAddRows = false;
            this.rowMergeView2.ReadOnly = true;
            this.rowMergeView2.Location = new System.Drawing.Point(10, 90);
            this.rowMergeView2.Size = new System.Drawing.Size(1160, 300);
            this.rowMergeView2.Name = "rowMergeView2";
            this.rowMergeView2.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.rowMergeView2.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.rowMergeView2_CellDoubleClick);
            // 
            // rowMergeView1
            // 
            this.rowMergeView1.AllowUserToAddRows = false;
            this.rowMergeView1.ReadOnly = true;
            this.rowMergeView1.Location = new System.Drawing.Point(10, 400);
            this.rowMergeView1.Size = new System.Drawing.Size(1160, 270);
            this.rowMergeView1.Name = "rowMergeView1";
            // 
            // timer2
            // 
            this.timer2.Interval = 500;
            this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
            // 
            // timer3
            // 
            this.timer3.Tick += new System.EventHandler(this.timer3_Tick);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.uiLabel22);
            this.tabPage1.Controls.Add(this.uiLabel23);
            this.tabPage1.Controls.Add(this.lblAFCompany);
            this.tabPage1.Controls.Add(this.AFCompany);
            this.tabPage1.Controls.Add(this.lblAFOrder);
            this.tabPage1.Controls.Add(this.AFOrder);
            this.tabPage1.Controls.Add(this.lblAFProductName);
            this.tabPage1.Controls.Add(this.AFProductName);
            this.tabPage1.Controls.Add(this.lblAFProductNorm);
            this.tabPage1.Controls.Add(this.AFProductNorm);
            this.tabPage1.Controls.Add(this.lblAFProductBar);
            this.tabPage1.Controls.Add(this.AFProductBar);
            this.tabPage1.Controls.Add(this.lblAFUser);
            this.tabPage1.Controls.Add(this.AFUser);
            this.tabPage1.Controls.Add(this.lblAFInfo);
            this.tabPage1.Controls.Add(this.AFInfo);
            this.tabPage1.Controls.Add(this.lblAFFName);
            this.tabPage1.Controls.Add(this.AFFName);
            this.tabPage1.Controls.Add(this.lblAFFrequency);
            this.tabPage1.Controls.Add(this.AFFrequency);
            this.tabPage1.Controls.Add(this.lblAFFailType);
            this.tabPage1.Controls.Add(this.AFFailType);
            this.tabPage1.Controls.Add(this.lblAFTestType);
            this.tabPage1.Controls.Add(this.AFTestType);
            this.tabPage1.Controls.Add(this.lblAFCycle);
            this.tabPage1.Controls.Add(this.AFCycle);
            this.tabPage1.Controls.Add(this.uiLabel21);
            this.tabPage1.Controls.Add(this.BQ1);
            this.tabPage1.Controls.Add(this.BQ2);
            this.tabPage1.Controls.Add(this.BQ3);
            this.tabPage1.Controls.Add(this.BQ4);
            this.tabPage1.Controls.Add(this.BQ5);
            this.tabPage1.Controls.Add(this.BQ6);
            this.tabPage1.Controls.Add(this.uiButton21);
            this.tabPage1.Controls.Add(this.uiButton13);
            this.tabPage1.Controls.Add(this.uiButton12);
            this.tabPage1.Controls.Add(this.uiButton10);
            this.tabPage1.Controls.Add(this.button1);
            this.tabPage1.Controls.Add(this.uiButton3);
            this.tabPage1.Controls.Add(this.AGrid_TScheme);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Text = "测试";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.uiLabel1);
            this.tabPage2.Controls.Add(this.uiDatetimePicker1);
            this.tabPage2.Controls.Add(this.uiLabel2);
            this.tabPage2.Controls.Add(this.uiDatetimePicker2);
            this.tabPage2.Controls.Add(this.uiLabel3);
            this.tabPage2.Controls.Add(this.uiTextBox3);
            this.tabPage2.Controls.Add(this.uiButton22);
            this.tabPage2.Controls.Add(this.uiButton14);
            this.tabPage2.Controls.Add(this.tableLayoutPanel2);
            this.tabPage2.Controls.Add(this.uiButton4);
            this.tabPage2.Controls.Add(this.uiLabel24);
            this.tabPage2.Controls.Add(this.uiLabel25);
            this.tabPage2.Controls.Add(this.uiLabel27);
            this.tabPage2.Controls.Add(this.uiLabel26);
            this.tabPage2.Controls.Add(this.uiLabel29);
            this.tabPage2.Controls.Add(this.uiLabel28);
            this.tabPage2.Controls.Add(this.rowMergeView2);
            this.tabPage2.Controls.Add(this.rowMergeView1);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Text = "记录";
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.tabControl1.Name = "tabControl1";
            // 
            // Form2
            // 
            this.ClientSize = new System.Drawing.Size(1190, 720);
            this.Controls.Add(this.tabControl1);
            this.Name = "Form2";
            this.Text = "安全性能综合测试系统";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form2_FormClosed);
            this.Load += new System.EventHandler(this.Form2_Load);
            ((System.ComponentModel.ISupportInitialize)(this.AGrid_TScheme)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rowMergeView2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rowMergeView1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        internal System.Windows.Forms.TabControl tabControl1;
        internal System.Windows.Forms.TabPage tabPage1;
        internal System.Windows.Forms.TabPage tabPage2;
        internal Sunny.UI.UILabel uiLabel22;
        internal Sunny.UI.UILabel uiLabel23;
        internal Sunny.UI.UILabel lblAFCompany;
        internal Sunny.UI.UITextBox AFCompany;
        internal Sunny.UI.UILabel lblAFOrder;
        internal Sunny.UI.UITextBox AFOrder;
        internal Sunny.UI.UILabel lblAFProductName;
        internal Sunny.UI.UITextBox AFProductName;
        internal Sunny.UI.UILabel lblAFProductNorm;
        internal Sunny.UI.UITextBox AFProductNorm;
        internal Sunny.UI.UILabel lblAFProductBar;
        internal Sunny.UI.UITextBox AFProductBar;
        internal Sunny.UI.UILabel lblAFUser;
        internal Sunny.UI.UITextBox AFUser;
        internal Sunny.UI.UILabel lblAFInfo;
        internal Sunny.UI.UITextBox AFInfo;
        internal Sunny.UI.UILabel lblAFFName;
        internal Sunny.UI.UIComboBox AFFName;
        internal Sunny.UI.UILabel lblAFFrequency;
        internal Sunny.UI.UITextBox AFFrequency;
        internal Sunny.UI.UILabel lblAFFailType;
        internal Sunny.UI.UITextBox AFFailType;
        internal Sunny.UI.UILabel lblAFTestType;
        internal Sunny.UI.UITextBox AFTestType;
        internal Sunny.UI.UILabel lblAFCycle;
        internal Sunny.UI.UITextBox AFCycle;
        internal Sunny.UI.UILabel uiLabel21;
        private Sunny.UI.UITextBox BQ1;
        private Sunny.UI.UITextBox BQ2;
        private Sunny.UI.UITextBox BQ3;
        private Sunny.UI.UITextBox BQ4;
        private Sunny.UI.UITextBox BQ5;
        private Sunny.UI.UITextBox BQ6;
        internal Sunny.UI.UIButton uiButton21;
        internal Sunny.UI.UIButton uiButton13;
        internal Sunny.UI.UIButton uiButton12;
        internal Sunny.UI.UIButton uiButton10;
        internal System.Windows.Forms.Button button1;
        internal Sunny.UI.UIButton uiButton3;
        internal Sunny.UI.UIDataGridView AGrid_TScheme;
        private System.Windows.Forms.DataGridViewTextBoxColumn AFNumber;
        private System.Windows.Forms.DataGridViewTextBoxColumn AFGroup;
        private System.Windows.Forms.DataGridViewTextBoxColumn AFProject;
        private System.Windows.Forms.DataGridViewTextBoxColumn AFTestTimer;
        private System.Windows.Forms.DataGridViewTextBoxColumn AFParameter;
        private System.Windows.Forms.DataGridViewTextBoxColumn AFRLower;
        private System.Windows.Forms.DataGridViewTextBoxColumn AFRUpper;
        private System.Windows.Forms.DataGridViewTextBoxColumn AFRResult;
        private System.Windows.Forms.DataGridViewTextBoxColumn AFRUnit;
        private System.Windows.Forms.DataGridViewTextBoxColumn AFTimer;
        private System.Windows.Forms.DataGridViewTextBoxColumn AFModel;
        private System.Windows.Forms.DataGridViewTextBoxColumn AFCLower;
        private System.Windows.Forms.DataGridViewTextBoxColumn AFCUpper;
        private System.Windows.Forms.DataGridViewTextBoxColumn AFCResult;
        private System.Windows.Forms.DataGridViewTextBoxColumn AFPLower;
        private System.Windows.Forms.DataGridViewTextBoxColumn AFPUpper;
        private System.Windows.Forms.DataGridViewTextBoxColumn AFPResult;
        private System.Windows.Forms.DataGridViewTextBoxColumn AFFLower;
        private System.Windows.Forms.DataGridViewTextBoxColumn AFFUpper;
        private System.Windows.Forms.DataGridViewTextBoxColumn AFFResult;
        private System.Windows.Forms.DataGridViewTextBoxColumn AFResult;
        internal Sunny.UI.UIDatetimePicker uiDatetimePicker1;
        internal Sunny.UI.UIDatetimePicker uiDatetimePicker2;
        internal Sunny.UI.UITextBox uiTextBox3;
        internal Sunny.UI.UILabel uiLabel1;
        internal Sunny.UI.UILabel uiLabel2;
        internal Sunny.UI.UILabel uiLabel3;
        internal Sunny.UI.UIButton uiButton22;
        internal Sunny.UI.UIButton uiButton14;
        internal System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        internal Sunny.UI.UIButton uiButton23;
        internal Sunny.UI.UIButton uiButton1;
        internal Sunny.UI.UIButton uiButton2;
        internal Sunny.UI.UIButton uiButton4;
        internal Sunny.UI.UILabel uiLabel24;
        internal Sunny.UI.UILabel uiLabel25;
        internal Sunny.UI.UILabel uiLabel27;
        internal Sunny.UI.UILabel uiLabel26;
        internal Sunny.UI.UILabel uiLabel29;
        internal Sunny.UI.UILabel uiLabel28;
        internal NortaVex.RowMergeView rowMergeView2;
        internal NortaVex.RowMergeView rowMergeView1;
        internal System.Windows.Forms.Timer timer2;
        internal System.Windows.Forms.Timer timer3;
    }
}
