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
            this.tabMain = new System.Windows.Forms.TabControl();
            this.tabTest = new System.Windows.Forms.TabPage();
            this.tabRecords = new System.Windows.Forms.TabPage();
            this.lblLoginUser = new Sunny.UI.UILabel();
            this.lblStatus = new Sunny.UI.UILabel();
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
            this.lblRecentResults = new Sunny.UI.UILabel();
            this.BQ1 = new Sunny.UI.UITextBox();
            this.BQ2 = new Sunny.UI.UITextBox();
            this.BQ3 = new Sunny.UI.UITextBox();
            this.BQ4 = new Sunny.UI.UITextBox();
            this.BQ5 = new Sunny.UI.UITextBox();
            this.BQ6 = new Sunny.UI.UITextBox();
            this.btnWritePlan = new Sunny.UI.UIButton();
            this.btnContinuousTest = new Sunny.UI.UIButton();
            this.btnStopTest = new Sunny.UI.UIButton();
            this.btnSaveRecord = new Sunny.UI.UIButton();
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
            this.dtpQueryStart = new Sunny.UI.UIDatetimePicker();
            this.dtpQueryEnd = new Sunny.UI.UIDatetimePicker();
            this.txtQueryBar = new Sunny.UI.UITextBox();
            this.lblQueryStart = new Sunny.UI.UILabel();
            this.lblQueryEnd = new Sunny.UI.UILabel();
            this.lblQueryBar = new Sunny.UI.UILabel();
            this.btnQuery = new Sunny.UI.UIButton();
            this.btnExport = new Sunny.UI.UIButton();
            this.panelAdmin = new System.Windows.Forms.TableLayoutPanel();
            this.btnDeleteRecords = new Sunny.UI.UIButton();
            this.btnAdminPassword = new Sunny.UI.UIButton();
            this.btnOperatorPassword = new Sunny.UI.UIButton();
            this.btnAdminAuthorize = new Sunny.UI.UIButton();
            this.lblTestCountTitle = new Sunny.UI.UILabel();
            this.lblTestCount = new Sunny.UI.UILabel();
            this.lblFailCountTitle = new Sunny.UI.UILabel();
            this.lblFailCount = new Sunny.UI.UILabel();
            this.lblFailRateTitle = new Sunny.UI.UILabel();
            this.lblFailRate = new Sunny.UI.UILabel();
            this.gridRecords = new NortaVex.RowMergeView();
            this.gridRecordDetails = new NortaVex.RowMergeView();
            this.pollTimer = new System.Windows.Forms.Timer(this.components);
            this.timer3 = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.AGrid_TScheme)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridRecords)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridRecordDetails)).BeginInit();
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
            // lblRecentResults
            // 
            this.lblRecentResults.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.lblRecentResults.Location = new System.Drawing.Point(610, 10);
            this.lblRecentResults.Size = new System.Drawing.Size(200, 24);
            this.lblRecentResults.Name = "lblRecentResults";
            this.lblRecentResults.Text = "最近结果:";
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
            // btnWritePlan
            // 
            this.btnWritePlan.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.btnWritePlan.Location = new System.Drawing.Point(610, 120);
            this.btnWritePlan.Size = new System.Drawing.Size(100, 35);
            this.btnWritePlan.Name = "btnWritePlan";
            this.btnWritePlan.Text = "写入方案";
            this.btnWritePlan.Click += new System.EventHandler(this.btnWritePlan_Click);
            // 
            // btnContinuousTest
            // 
            this.btnContinuousTest.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.btnContinuousTest.Location = new System.Drawing.Point(720, 120);
            this.btnContinuousTest.Size = new System.Drawing.Size(100, 35);
            this.btnContinuousTest.Name = "btnContinuousTest";
            this.btnContinuousTest.Text = "连续测试";
            this.btnContinuousTest.Enabled = false;
            this.btnContinuousTest.Click += new System.EventHandler(this.btnContinuousTest_Click);
            // 
            // btnStopTest
            // 
            this.btnStopTest.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.btnStopTest.Location = new System.Drawing.Point(830, 120);
            this.btnStopTest.Size = new System.Drawing.Size(100, 35);
            this.btnStopTest.Name = "btnStopTest";
            this.btnStopTest.Text = "停止测试";
            this.btnStopTest.Enabled = false;
            this.btnStopTest.Click += new System.EventHandler(this.btnStopTest_Click);
            // 
            // btnSaveRecord
            // 
            this.btnSaveRecord.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.btnSaveRecord.Location = new System.Drawing.Point(940, 120);
            this.btnSaveRecord.Size = new System.Drawing.Size(100, 35);
            this.btnSaveRecord.Name = "btnSaveRecord";
            this.btnSaveRecord.Text = "保存记录";
            this.btnSaveRecord.Click += new System.EventHandler(this.btnSaveRecord_Click);
            // 
            // lblStatus
            // 
            this.lblStatus.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Bold);
            this.lblStatus.ForeColor = System.Drawing.Color.Blue;
            this.lblStatus.Location = new System.Drawing.Point(610, 170);
            this.lblStatus.Size = new System.Drawing.Size(540, 30);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Text = "";
            // 
            // lblLoginUser
            // 
            this.lblLoginUser.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.lblLoginUser.Location = new System.Drawing.Point(610, 210);
            this.lblLoginUser.Size = new System.Drawing.Size(300, 24);
            this.lblLoginUser.Name = "lblLoginUser";
            this.lblLoginUser.Text = "登录用户:";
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
            // lblQueryStart
            // 
            this.lblQueryStart.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.lblQueryStart.Location = new System.Drawing.Point(10, 13);
            this.lblQueryStart.Size = new System.Drawing.Size(70, 24);
            this.lblQueryStart.Name = "lblQueryStart";
            this.lblQueryStart.Text = "开始日期:";
            // 
            // dtpQueryStart
            // 
            this.dtpQueryStart.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.dtpQueryStart.Location = new System.Drawing.Point(85, 10);
            this.dtpQueryStart.Size = new System.Drawing.Size(130, 29);
            this.dtpQueryStart.Name = "dtpQueryStart";
            this.dtpQueryStart.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            // 
            // lblQueryEnd
            // 
            this.lblQueryEnd.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.lblQueryEnd.Location = new System.Drawing.Point(225, 13);
            this.lblQueryEnd.Size = new System.Drawing.Size(70, 24);
            this.lblQueryEnd.Name = "lblQueryEnd";
            this.lblQueryEnd.Text = "结束日期:";
            // 
            // dtpQueryEnd
            // 
            this.dtpQueryEnd.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.dtpQueryEnd.Location = new System.Drawing.Point(300, 10);
            this.dtpQueryEnd.Size = new System.Drawing.Size(130, 29);
            this.dtpQueryEnd.Name = "dtpQueryEnd";
            this.dtpQueryEnd.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            // 
            // lblQueryBar
            // 
            this.lblQueryBar.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.lblQueryBar.Location = new System.Drawing.Point(440, 13);
            this.lblQueryBar.Size = new System.Drawing.Size(70, 24);
            this.lblQueryBar.Name = "lblQueryBar";
            this.lblQueryBar.Text = "产品条码:";
            // 
            // txtQueryBar
            // 
            this.txtQueryBar.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.txtQueryBar.Location = new System.Drawing.Point(515, 10);
            this.txtQueryBar.Size = new System.Drawing.Size(160, 29);
            this.txtQueryBar.Name = "txtQueryBar";
            // 
            // btnQuery
            // 
            this.btnQuery.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.btnQuery.Location = new System.Drawing.Point(690, 7);
            this.btnQuery.Size = new System.Drawing.Size(80, 35);
            this.btnQuery.Name = "btnQuery";
            this.btnQuery.Text = "查询";
            this.btnQuery.Click += new System.EventHandler(this.btnQuery_Click);
            // 
            // btnExport
            // 
            this.btnExport.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.btnExport.Location = new System.Drawing.Point(780, 7);
            this.btnExport.Size = new System.Drawing.Size(80, 35);
            this.btnExport.Name = "btnExport";
            this.btnExport.Text = "导出";
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // btnDeleteRecords
            // 
            this.btnDeleteRecords.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.btnDeleteRecords.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnDeleteRecords.Name = "btnDeleteRecords";
            this.btnDeleteRecords.Text = "删除记录";
            this.btnDeleteRecords.Click += new System.EventHandler(this.btnDeleteRecords_Click);
            // 
            // btnAdminPassword
            // 
            this.btnAdminPassword.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.btnAdminPassword.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnAdminPassword.Name = "btnAdminPassword";
            this.btnAdminPassword.Text = "修改管理员密码";
            this.btnAdminPassword.Click += new System.EventHandler(this.btnAdminPassword_Click);
            // 
            // btnOperatorPassword
            // 
            this.btnOperatorPassword.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.btnOperatorPassword.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnOperatorPassword.Name = "btnOperatorPassword";
            this.btnOperatorPassword.Text = "修改操作员密码";
            this.btnOperatorPassword.Click += new System.EventHandler(this.btnOperatorPassword_Click);
            // 
            // panelAdmin
            // 
            this.panelAdmin.ColumnCount = 3;
            this.panelAdmin.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.3F));
            this.panelAdmin.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.3F));
            this.panelAdmin.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.3F));
            this.panelAdmin.Controls.Add(this.btnDeleteRecords, 0, 0);
            this.panelAdmin.Controls.Add(this.btnAdminPassword, 1, 0);
            this.panelAdmin.Controls.Add(this.btnOperatorPassword, 2, 0);
            this.panelAdmin.Enabled = false;
            this.panelAdmin.Location = new System.Drawing.Point(560, 48);
            this.panelAdmin.Size = new System.Drawing.Size(400, 40);
            this.panelAdmin.Name = "panelAdmin";
            this.panelAdmin.RowCount = 1;
            // 
            // btnAdminAuthorize
            // 
            this.btnAdminAuthorize.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.btnAdminAuthorize.Location = new System.Drawing.Point(970, 50);
            this.btnAdminAuthorize.Size = new System.Drawing.Size(120, 35);
            this.btnAdminAuthorize.Name = "btnAdminAuthorize";
            this.btnAdminAuthorize.Text = "管理员授权";
            this.btnAdminAuthorize.Click += new System.EventHandler(this.btnAdminAuthorize_Click);
            // 
            // lblTestCountTitle
            // 
            this.lblTestCountTitle.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.lblTestCountTitle.Location = new System.Drawing.Point(10, 55);
            this.lblTestCountTitle.Size = new System.Drawing.Size(80, 24);
            this.lblTestCountTitle.Name = "lblTestCountTitle";
            this.lblTestCountTitle.Text = "测试数量:";
            // 
            // lblTestCount
            // 
            this.lblTestCount.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.lblTestCount.Location = new System.Drawing.Point(90, 55);
            this.lblTestCount.Size = new System.Drawing.Size(80, 24);
            this.lblTestCount.Name = "lblTestCount";
            this.lblTestCount.Text = "0";
            // 
            // lblFailCountTitle
            // 
            this.lblFailCountTitle.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.lblFailCountTitle.Location = new System.Drawing.Point(170, 55);
            this.lblFailCountTitle.Size = new System.Drawing.Size(80, 24);
            this.lblFailCountTitle.Name = "lblFailCountTitle";
            this.lblFailCountTitle.Text = "不合格数:";
            // 
            // lblFailCount
            // 
            this.lblFailCount.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.lblFailCount.Location = new System.Drawing.Point(250, 55);
            this.lblFailCount.Size = new System.Drawing.Size(80, 24);
            this.lblFailCount.Name = "lblFailCount";
            this.lblFailCount.Text = "0";
            // 
            // lblFailRateTitle
            // 
            this.lblFailRateTitle.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.lblFailRateTitle.Location = new System.Drawing.Point(330, 55);
            this.lblFailRateTitle.Size = new System.Drawing.Size(100, 24);
            this.lblFailRateTitle.Name = "lblFailRateTitle";
            this.lblFailRateTitle.Text = "不合格率(%):";
            // 
            // lblFailRate
            // 
            this.lblFailRate.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.lblFailRate.Location = new System.Drawing.Point(430, 55);
            this.lblFailRate.Size = new System.Drawing.Size(80, 24);
            this.lblFailRate.Name = "lblFailRate";
            this.lblFailRate.Text = "0.00";
            // 
            // gridRecords
            // 
            this.gridRecords.AllowUserToAddRows = false;
            this.gridRecords.ReadOnly = true;
            this.gridRecords.Location = new System.Drawing.Point(10, 90);
            this.gridRecords.Size = new System.Drawing.Size(1160, 300);
            this.gridRecords.Name = "gridRecords";
            this.gridRecords.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gridRecords.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.gridRecords_CellDoubleClick);
            // 
            // gridRecordDetails
            // 
            this.gridRecordDetails.AllowUserToAddRows = false;
            this.gridRecordDetails.ReadOnly = true;
            this.gridRecordDetails.Location = new System.Drawing.Point(10, 400);
            this.gridRecordDetails.Size = new System.Drawing.Size(1160, 270);
            this.gridRecordDetails.Name = "gridRecordDetails";
            // 
            // pollTimer
            // 
            this.pollTimer.Interval = 500;
            this.pollTimer.Tick += new System.EventHandler(this.pollTimer_Tick);
            // 
            // timer3
            // 
            this.timer3.Tick += new System.EventHandler(this.timer3_Tick);
            // 
            // tabTest
            // 
            this.tabTest.Controls.Add(this.lblLoginUser);
            this.tabTest.Controls.Add(this.lblStatus);
            this.tabTest.Controls.Add(this.lblAFCompany);
            this.tabTest.Controls.Add(this.AFCompany);
            this.tabTest.Controls.Add(this.lblAFOrder);
            this.tabTest.Controls.Add(this.AFOrder);
            this.tabTest.Controls.Add(this.lblAFProductName);
            this.tabTest.Controls.Add(this.AFProductName);
            this.tabTest.Controls.Add(this.lblAFProductNorm);
            this.tabTest.Controls.Add(this.AFProductNorm);
            this.tabTest.Controls.Add(this.lblAFProductBar);
            this.tabTest.Controls.Add(this.AFProductBar);
            this.tabTest.Controls.Add(this.lblAFUser);
            this.tabTest.Controls.Add(this.AFUser);
            this.tabTest.Controls.Add(this.lblAFInfo);
            this.tabTest.Controls.Add(this.AFInfo);
            this.tabTest.Controls.Add(this.lblAFFName);
            this.tabTest.Controls.Add(this.AFFName);
            this.tabTest.Controls.Add(this.lblAFFrequency);
            this.tabTest.Controls.Add(this.AFFrequency);
            this.tabTest.Controls.Add(this.lblAFFailType);
            this.tabTest.Controls.Add(this.AFFailType);
            this.tabTest.Controls.Add(this.lblAFTestType);
            this.tabTest.Controls.Add(this.AFTestType);
            this.tabTest.Controls.Add(this.lblAFCycle);
            this.tabTest.Controls.Add(this.AFCycle);
            this.tabTest.Controls.Add(this.lblRecentResults);
            this.tabTest.Controls.Add(this.BQ1);
            this.tabTest.Controls.Add(this.BQ2);
            this.tabTest.Controls.Add(this.BQ3);
            this.tabTest.Controls.Add(this.BQ4);
            this.tabTest.Controls.Add(this.BQ5);
            this.tabTest.Controls.Add(this.BQ6);
            this.tabTest.Controls.Add(this.btnWritePlan);
            this.tabTest.Controls.Add(this.btnContinuousTest);
            this.tabTest.Controls.Add(this.btnStopTest);
            this.tabTest.Controls.Add(this.btnSaveRecord);
            this.tabTest.Controls.Add(this.button1);
            this.tabTest.Controls.Add(this.uiButton3);
            this.tabTest.Controls.Add(this.AGrid_TScheme);
            this.tabTest.Name = "tabTest";
            this.tabTest.Text = "测试";
            // 
            // tabRecords
            // 
            this.tabRecords.Controls.Add(this.lblQueryStart);
            this.tabRecords.Controls.Add(this.dtpQueryStart);
            this.tabRecords.Controls.Add(this.lblQueryEnd);
            this.tabRecords.Controls.Add(this.dtpQueryEnd);
            this.tabRecords.Controls.Add(this.lblQueryBar);
            this.tabRecords.Controls.Add(this.txtQueryBar);
            this.tabRecords.Controls.Add(this.btnQuery);
            this.tabRecords.Controls.Add(this.btnExport);
            this.tabRecords.Controls.Add(this.panelAdmin);
            this.tabRecords.Controls.Add(this.btnAdminAuthorize);
            this.tabRecords.Controls.Add(this.lblTestCountTitle);
            this.tabRecords.Controls.Add(this.lblTestCount);
            this.tabRecords.Controls.Add(this.lblFailCountTitle);
            this.tabRecords.Controls.Add(this.lblFailCount);
            this.tabRecords.Controls.Add(this.lblFailRateTitle);
            this.tabRecords.Controls.Add(this.lblFailRate);
            this.tabRecords.Controls.Add(this.gridRecords);
            this.tabRecords.Controls.Add(this.gridRecordDetails);
            this.tabRecords.Name = "tabRecords";
            this.tabRecords.Text = "记录";
            // 
            // tabMain
            // 
            this.tabMain.Controls.Add(this.tabTest);
            this.tabMain.Controls.Add(this.tabRecords);
            this.tabMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabMain.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.tabMain.Name = "tabMain";
            // 
            // Form2
            // 
            this.ClientSize = new System.Drawing.Size(1190, 720);
            this.Controls.Add(this.tabMain);
            this.Name = "Form2";
            this.Text = "安全性能综合测试系统";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form2_FormClosed);
            this.Load += new System.EventHandler(this.Form2_Load);
            ((System.ComponentModel.ISupportInitialize)(this.AGrid_TScheme)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridRecords)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridRecordDetails)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        internal System.Windows.Forms.TabControl tabMain;
        internal System.Windows.Forms.TabPage tabTest;
        internal System.Windows.Forms.TabPage tabRecords;
        internal Sunny.UI.UILabel lblLoginUser;
        internal Sunny.UI.UILabel lblStatus;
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
        internal Sunny.UI.UILabel lblRecentResults;
        private Sunny.UI.UITextBox BQ1;
        private Sunny.UI.UITextBox BQ2;
        private Sunny.UI.UITextBox BQ3;
        private Sunny.UI.UITextBox BQ4;
        private Sunny.UI.UITextBox BQ5;
        private Sunny.UI.UITextBox BQ6;
        internal Sunny.UI.UIButton btnWritePlan;
        internal Sunny.UI.UIButton btnContinuousTest;
        internal Sunny.UI.UIButton btnStopTest;
        internal Sunny.UI.UIButton btnSaveRecord;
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
        internal Sunny.UI.UIDatetimePicker dtpQueryStart;
        internal Sunny.UI.UIDatetimePicker dtpQueryEnd;
        internal Sunny.UI.UITextBox txtQueryBar;
        internal Sunny.UI.UILabel lblQueryStart;
        internal Sunny.UI.UILabel lblQueryEnd;
        internal Sunny.UI.UILabel lblQueryBar;
        internal Sunny.UI.UIButton btnQuery;
        internal Sunny.UI.UIButton btnExport;
        internal System.Windows.Forms.TableLayoutPanel panelAdmin;
        internal Sunny.UI.UIButton btnDeleteRecords;
        internal Sunny.UI.UIButton btnAdminPassword;
        internal Sunny.UI.UIButton btnOperatorPassword;
        internal Sunny.UI.UIButton btnAdminAuthorize;
        internal Sunny.UI.UILabel lblTestCountTitle;
        internal Sunny.UI.UILabel lblTestCount;
        internal Sunny.UI.UILabel lblFailCountTitle;
        internal Sunny.UI.UILabel lblFailCount;
        internal Sunny.UI.UILabel lblFailRateTitle;
        internal Sunny.UI.UILabel lblFailRate;
        internal NortaVex.RowMergeView gridRecords;
        internal NortaVex.RowMergeView gridRecordDetails;
        internal System.Windows.Forms.Timer pollTimer;
        internal System.Windows.Forms.Timer timer3;
    }
}
