/*
 * Runs a test station window that writes grouped test-scheme values to a Modbus RTU device over a
 * serial port, polls that device for status and results, and stores each finished run in SQLite.
 * Form2_Load must run first, because it creates dba, master and the static form2 reference that
 * the other methods rely on. A run starts in btnContinuousTest_Click, which writes the first six
 * grid rows and a start command. pollTimer_Tick then reads registers and passes them to
 * Com_UpdateUI. The shared flags Auto_Test and ReadType switch that loop between short status
 * reads and full result reads until every group is done, and then SaveRecord stores the run.
 * Separate handlers query, delete and export the stored records to an .xls workbook.
 */
using System;
using System.Collections.Generic;


using System.Data;

using System.Data.SQLite;

using System.IO;

using System.Threading.Tasks;

using Modbus;

using Modbus.Device;

using NPOI.HSSF.UserModel;

using NPOI.HSSF.Util;

using NPOI.SS.UserModel;

using NPOI.SS.Util;

using Sunny.UI;

using SerialPortclass;

using System.Windows.Forms;


namespace NortaVex
{
    public partial class Form2 : UIForm
    {
        private static string SqlText(string value)
        {
            // Doubles each single quote so that the value can sit inside a single-quoted SQL
            // literal, for example it's becomes it''s. A null value gives an empty string.
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Reads len holding registers through the shared master of the form held in the static
        /// form2, so Form2_Load must have run first. It returns null when the read throws, because
        /// the exception is swallowed and registers keeps its initial null.
        /// </summary>
        private static async Task<short[]> AcquireStatus(byte slaveID, ushort address, ushort len)
        {
            short[] registers = null;
            // The 2000 ms timeout is set on the shared transport, so it also applies to the other
            // reads and writes made through master.
            form2.master.Transport.ReadTimeout = 2000;//设置读取超时
            try
            {
                //如果遇到状态更新不上时,异步刷新，同步读取
                registers = await form2.master.ReadHoldingRegistersAsync(slaveID, address, len);
            }
            catch (Exception)
            {

            }
            // Callers must check for null before they use the array.
            return registers;
        }

        /// <summary>
        /// 按组进行测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnWritePlan_Click(object sender, EventArgs e)
        {
            // Any exception in this block, including a failed cycle conversion, ends in the catch.
            // There only btnWritePlan is re-enabled and polling stays off.
            try
            {
                // An empty scheme grid writes nothing and only changes the status text.
                if (AGrid_TScheme.Rows.Count > 0)
                {
                    // The buttons and polling are switched off before any register write, so that
                    // a timer tick cannot read from the device in the middle of a write.
                    btnWritePlan.Enabled = false;
                    btnContinuousTest.Enabled = false;
                    btnStopTest.Enabled = false;
                    pollTimer.Enabled = false;
                    pollTimer.Stop();

                    // Only the exact text "50" maps to 1. Any other frequency text, including an
                    // empty box, maps to 2. failType and testType follow the same two-way rule.
                    short frequency = (short)(AFFrequency.Text == "50" ? 1 : 2);
                    // Only the exact text 继续 maps to 1 and only 单相 maps to 1 for testType. Any
                    // other text maps to 2.
                    short failType = (short)(AFFailType.Text == "继续" ? 1 : 2);
                    short testType = (short)(AFTestType.Text == "单相" ? 1 : 2);

                    // Convert.ToInt16 throws on non-numeric text or a value outside -32768..32767.
                    // The catch below then leaves only btnWritePlan enabled.
                    short cycle = Convert.ToInt16(AFCycle.Text);

                    // A true result from WriteData ends the handler here. In that case the three
                    // buttons stay disabled and pollTimer stays stopped.
                    if (WriteData(0, 6)) return;

                    // The 27 registers are written from address 120, so settings[2] lands at 122,
                    // settings[21]..settings[24] at 141..144 and settings[26] at 146. Every slot not set here is
                    // written as zero.
                    short[] settings = new short[27];

                    // Slot 2 of this block is register 122, and slot 26 is register 146 (the
                    // language setting).
                    settings[2] = 1;//主机性质
                    settings[21] = frequency;
                    settings[22] = failType;
                    settings[23] = testType;
                    settings[24] = cycle;
                    settings[26] = 1;//写入语言 中文/英文
                    // ModbusWriteData returns true on failure, so a failed write leaves the
                    // buttons disabled and polling stopped, the same as a failed WriteData.
                    if (ModbusWriteData(120, settings)) return;

                    // btnWritePlan stays disabled from this point. Only the completion branch of
                    // Com_UpdateUI or the catch below enables it again.
                    lblStatus.Text = "数据已经写入";
                    // pollTimer polls only while Auto_Test is true. ReadType false selects the short
                    // 5-register status read.
                    Auto_Test = true;
                    ReadType = false;
                    // The 500 ms interval also resets the 2500 ms back-off that pollTimer_Tick
                    // sets after a failed read.
                    pollTimer.Interval = 500;
                    pollTimer.Enabled = true;
                    pollTimer.Start();

                    btnContinuousTest.Enabled = true;//数据写入时强制执行此步骤
                }
                else
                {
                    lblStatus.Text = "请先选择测试方案";
                }
            }
            catch (Exception)
            {
                // btnStopTest is disabled here as well, so after a failure the only way forward is
                // to write the plan again.
                pollTimer.Enabled = false;
                lblStatus.Text = "写入数据时异常,请检查";
                btnWritePlan.Enabled = true;
                btnStopTest.Enabled = false;
                btnContinuousTest.Enabled = false;
            }
        }

        private void timer3_Tick(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// 连续测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnContinuousTest_Click(object sender, EventArgs e)
        {
            // At least six rows are needed because the device takes one group of six rows at a
            // time.
            if (AGrid_TScheme.Rows.Count >= 6)//测试方案至少要有六行
            {
                for (int i = 0; i < AGrid_TScheme.Rows.Count; i++)
                {
                    // Clears the result columns and stamps each row with the current hour, with
                    // minutes and seconds at zero. Com_UpdateUI later overwrites the stamp with
                    // the full time for each tested row.
                    AGrid_TScheme.Rows[i].Cells["AFTestTimer"].Value = System.DateTime.Now.ToString("yyyy-MM-dd HH:00:00");
                    AGrid_TScheme.Rows[i].Cells["AFRResult"].Value = "";
                    AGrid_TScheme.Rows[i].Cells["AFCResult"].Value = "";
                    AGrid_TScheme.Rows[i].Cells["AFPResult"].Value = "";
                    AGrid_TScheme.Rows[i].Cells["AFFResult"].Value = "";
                    AGrid_TScheme.Rows[i].Cells["AFResult"].Value = "";
                }
                // Resets the overall result. Com_UpdateUI recomputes it only after the last group.
                FResult = "";
                Auto_Test = true;
                GroupNum = 1;//刚点击时将组数赋为1
                // Integer division decides how many groups are run. For example, 14 rows gives 2
                // groups, so rows 12 and 13 are never written or judged.
                GroupCount = AGrid_TScheme.Rows.Count / 6;
                ReadType = false;
                // Moves the binding position back to the first scheme row.
                this.AGrid_TScheme.BindingContext[AGrid_TScheme.DataSource].Position = 0;
                AGrid_TScheme.Refresh();
                // RecentResults keeps at most six entries. Once a seventh is added, the oldest is dropped, so
                // BQ1..BQ6 always show the newest six.
                RecentResults.Add("");
                // The empty entry added above is a placeholder for this run. Com_UpdateUI replaces
                // it with the final result and btnStopTest_Click removes it.
                int shown = 0;
                if (RecentResults.Count > 6)
                {
                    RecentResults.RemoveAt(0);
                    shown = 6;
                }
                else
                    shown = RecentResults.Count;

                for (int i = 0; i < shown; i++)
                {
                    // Looks up BQ1..BQ6 by name through reflection. This works only while they are
                    // non-public instance fields. If a field is not found, GetField returns null
                    // and the chained GetValue throws.
                    var BQ = this.GetType().GetField("BQ" + (i + 1).ToString(), System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                   .GetValue(this) as UITextBox;
                    BQ.Text = RecentResults[i].ToString();
                }

                // Reloads the highest stored serial, so that the increment in SaveRecord produces
                // the next free number even after a delete.
                FSerial_num = dba.ReadValue("select FSerial from TDataRecord order by FSerial desc limit 0,1");

                pollTimer.Enabled = false;//向单片机写入数据时强制关闭定时器,因为写数据过程中全程需要读取数据
                pollTimer.Stop();
                // Writes rows 0..5 to registers 0..119. The return value is not checked on this
                // path.
                WriteData(0, 6);//写入源数据
                pollTimer.Enabled = true;//写入完成后开定时器
                pollTimer.Start();

                lblStatus.Text = "正在测试第:" + GroupNum.ToString() + "组";
                // Register 121 is cleared first, then 1 is written to register 147 to start.
                // btnStopTest writes 2 to the same register to stop.
                if (ModbusWriteData(121, new short[1] { 0 })) return;
                // Together with the line above, this starts the first group: register 121 is
                // cleared so the device can set it to 1 again on completion, and then the start
                // command is written.
                if (ModbusWriteData(147, new short[1] { 1 })) return;
                lblStatus.Text = "正在测试第" + GroupNum.ToString() + "组:";
                btnContinuousTest.Enabled = false;
                btnStopTest.Enabled = true;
                // Restores the normal 500 ms rate in case an earlier failed read raised it to 2500
                // ms.
                pollTimer.Interval = 500;
                pollTimer.Enabled = true;

                // The scheme selector is locked while the test runs, because a new selection would
                // reload ATSchemeList under the running groups. Completion and stop both unlock
                // it.
                this.AFFName.Enabled = false;
            }
            else
            {
                lblStatus.Text = "测试方案里必须要有6行记录才能测试:";
            }
        }
        /// <summary>
        /// 停止测试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnStopTest_Click(object sender, EventArgs e)
        {
            // Removes the entry added when the test started. RemoveAt throws if RecentResults is empty.
            RecentResults.RemoveAt(RecentResults.Count - 1);
            // Auto_Test is not cleared here, so polling continues in the short status phase after
            // a stop.
            ReadType = false;
            btnContinuousTest.Enabled = true;
            btnStopTest.Enabled = false;
            AFFName.Enabled = true;
            // Writes the stop command (2) to register 147. A failed write is ignored and the
            // buttons are switched back in any case.
            ModbusWriteData(147, new short[1] { 2 });
            // Keeps the completion text if the run had already finished before stop was pressed.
            if (!lblStatus.Text.Contains("测试完成"))
                lblStatus.Text = "已经停止测试";
            UIWaitFormService.HideWaitForm();//只有完成了测试需要将正在测试的窗口关闭
        }

        private void pollTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // When Auto_Test is false, a tick only stops the timer. Com_UpdateUI sets the flag
                // to false after the last group.
                if (Auto_Test)//只有点击开始测试时才可以进行
                {
                    // A closed port skips the read without raising an error, so the timer keeps
                    // ticking until the port state or Auto_Test changes.
                    if (SPClass.serialPort.IsOpen)
                    {
                        short[] data = null;
                        if (!ReadType)
                        {
                            // In the status phase, 5 registers are read from 120. In the result
                            // phase (ReadType true), 120 registers are read from 150.
                            data = master.ReadHoldingRegisters(slaveId, 120, 5);
                        }
                        else
                        {
                            data = master.ReadHoldingRegisters(slaveId, 150, 120);
                        }
                        
                        // The Modbus read throws instead of returning null when it fails, so those
                        // failures land in the catch below.
                        if (data != null)
                        {
                            // Com_UpdateUI decides on the phase change, so one tick can switch
                            // ReadType and the next tick reads results.
                            Com_UpdateUI(data);
                        }
                    }
                    else
                    {
                        //串口关闭
                    }
                }
                else
                {
                    this.pollTimer.Stop();
                    this.pollTimer.Enabled = false;
                }

            }
            catch (Exception)
            {
                // Any failure in the read or in Com_UpdateUI slows polling to 2500 ms. Only
                // btnWritePlan_Click and btnContinuousTest_Click set it back to 500.
                pollTimer.Interval = 2500;
            }
        }

        private void btnSaveRecord_Click(object sender, EventArgs e)
        {
            SaveRecord();
        }

        private void SaveRecord()
        {
            // The variable is declared outside the try so that the catch can dispose a transaction
            // that has started.
            SQLiteTransaction trans = null;
            try
            {
                // The incremented serial is both the master row's FSerial and each detail row's
                // FID, which links the two tables. The master row is inserted inside the same
                // transaction as the detail rows, so a failure leaves neither behind.
                FSerial_num++;
                trans = dba.con.BeginTransaction();
                // The master row is built by string concatenation. Each text value goes through
                // SqlText so that quotes in the text do not end the literal early.
                dba.InsertTable(@"INSERT INTO TDataRecord (FSerial,FTimer,FInfo,FCompany,FOrder,FProductName,FProductNorm,FProductBar,FUser,FSchemeName,FFrequency,FFailType,FTestType,FCycle,FResult)VALUES (
                              '" + FSerial_num.ToString() + "','" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + @"',
                              '" + SqlText(AFInfo.Text) + "','" + SqlText(AFCompany.Text) + "','" + SqlText(AFOrder.Text) + "','" + SqlText(AFProductName.Text) + "','" + SqlText(AFProductNorm.Text) + "','" + SqlText(AFProductBar.Text) + "','" + SqlText(AFUser.Text) + @"',
                              '" + SqlText(AFFName.Text) + "','" + SqlText(AFFrequency.Text) + "','" + SqlText(AFFailType.Text) + "','" + SqlText(AFTestType.Text) + "','" + SqlText(AFCycle.Text) + "','" + SqlText(FResult) + "')");//测试方案主信息
                // One command object is reused for every detail row; its parameters are cleared
                // for each row. The rows are committed only after all rows succeed.
                dba.command.CommandText = @"INSERT INTO TDataRecordList (FID,FNumber,FGroup,FProject,FTestTimer,FParameter,FRLower,FRUpper,FRResult,FRUnit,FTimer,FModel,
            FCLower,FCUpper,FCResult,FPLower,FPUpper,FPResult,FFLower,FFUpper,FFResult,FResult)VALUES (@FID,@FNumber,@FGroup,@FProject,@FTestTimer,@FParameter,
            @FRLower,@FRUpper,@FRResult,@FRUnit,@FTimer,@FModel,
            @FCLower,@FCUpper,@FCResult,@FPLower,@FPUpper,@FPResult,@FFLower,@FFUpper,@FFResult,@FResult)";//方案明细信息

                // ATSchemeList is the table bound to AGrid_TScheme, so the detail rows carry the
                // scheme values and results that are shown in the grid.
                foreach (DataRow item in this.ATSchemeList.Rows)
                {
                    dba.command.Parameters.Clear();
                    // Each detail row stores the same FSerial_num as the master row, which is how
                    // SelectRecord, the details grid and the export find the details again.
                    dba.command.Parameters.AddWithValue("@FID", FSerial_num.ToString());
                    dba.command.Parameters.AddWithValue("@FNumber", item["FNumber"].ToString());
                    dba.command.Parameters.AddWithValue("@FGroup", item["FGroup"].ToString());
                    dba.command.Parameters.AddWithValue("@FProject", item["FProject"].ToString());
                    // An empty test time is replaced by the current time. Otherwise the value must
                    // be a DateTime, or the cast throws and the record is rolled back.
                    dba.command.Parameters.AddWithValue("@FTestTimer", item["FTestTimer"].ToString() == "" ? System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") : ((DateTime)item["FTestTimer"]).ToString("yyyy-MM-dd HH:mm:ss"));
                    dba.command.Parameters.AddWithValue("@FParameter", item["FParameter"].ToString());
                    dba.command.Parameters.AddWithValue("@FRLower", item["FRLower"].ToString());
                    dba.command.Parameters.AddWithValue("@FRUpper", item["FRUpper"].ToString());
                    dba.command.Parameters.AddWithValue("@FRResult", item["FRResult"].ToString());
                    dba.command.Parameters.AddWithValue("@FRUnit", item["FRUnit"].ToString());
                    dba.command.Parameters.AddWithValue("@FTimer", item["FTimer"].ToString());
                    dba.command.Parameters.AddWithValue("@FModel", item["FModel"].ToString());
                    dba.command.Parameters.AddWithValue("@FCLower", item["FCLower"].ToString());
                    dba.command.Parameters.AddWithValue("@FCUpper", item["FCUpper"].ToString());
                    dba.command.Parameters.AddWithValue("@FCResult", item["FCResult"].ToString());
                    dba.command.Parameters.AddWithValue("@FPLower", item["FPLower"].ToString());
                    dba.command.Parameters.AddWithValue("@FPUpper", item["FPUpper"].ToString());
                    dba.command.Parameters.AddWithValue("@FPResult", item["FPResult"].ToString());
                    dba.command.Parameters.AddWithValue("@FFLower", item["FFLower"].ToString());
                    dba.command.Parameters.AddWithValue("@FFUpper", item["FFUpper"].ToString());
                    dba.command.Parameters.AddWithValue("@FFResult", item["FFResult"].ToString());
                    dba.command.Parameters.AddWithValue("@FResult", item["FResult"].ToString());

                    dba.command.ExecuteNonQuery();
                }
                // The commit happens only after every detail row has been inserted. The dispose
                // afterwards releases the finished transaction.
                trans.Commit();
                trans.Dispose();
            }
            catch (Exception ex)
            {
                // Disposing the uncommitted transaction rolls back the master and detail rows. The
                // reused command cannot run again after a failed step, so it is replaced.
                trans?.Dispose();
                dba.command.Dispose();
                dba.command = dba.con.CreateCommand();
                // Undoes the increment so that the next save tries the same serial again.
                FSerial_num--;
                lblStatus.Text = "保存记录失败:" + ex.Message;
            }
        }

        private void SelectRecord()
        {
            float FTestNum, FResultNum;
            float failRate;

            // With no barcode, all records in the date range are shown. Otherwise the range is
            // also filtered by FProductBar.
            if (string.IsNullOrEmpty(txtQueryBar.Text))
            {
                // The range covers whole days, from 00:00:00 on the start date to 23:59:59 on the
                // end date. The text comparison works because SaveRecord writes FTimer as
                // yyyy-MM-dd HH:mm:ss, which sorts the same way as time.
                string sql = "SELECT * FROM TDataRecord where FTimer Between '" + string.Format("{0:yyyy-MM-dd 00:00:00}", dtpQueryStart.Value) + "'and '" + string.Format("{0:yyyy-MM-dd 23:59:59}", dtpQueryEnd.Value) + "' order by FSerial";
                TDataRecord = dba.ReadTable("TDataRecord", sql);
                gridRecords.DataSource = TDataRecord;
                dba.ReadTable("TDataRecord", sql);
            }
            else
            {
                string sql = "SELECT * FROM TDataRecord where FTimer Between '" + string.Format("{0:yyyy-MM-dd 00:00:00}", dtpQueryStart.Value) + "'and '" + string.Format("{0:yyyy-MM-dd 23:59:59}", dtpQueryEnd.Value) + "' and FProductBar='" + SqlText(txtQueryBar.Text) + "' order by FSerial";
                TDataRecord = dba.ReadTable("TDataRecord", sql);
                gridRecords.DataSource = TDataRecord;
            }

            FTestNum = TDataRecord.Rows.Count;
            // Counts the records whose overall result is 不合格.
            FResultNum = (int)TDataRecord.Compute("Count(FResult)", "FResult='不合格'");

            lblTestCount.Text = FTestNum.ToString();
            lblFailCount.Text = FResultNum.ToString();
            failRate = 0;
            // The division runs only when there is at least one failure, so FTestNum is at least 1
            // and 0/0 cannot occur. For example, 3 failures in 40 records gives 7.5, which is
            // shown as 7.50.
            if (FResultNum > 0)
                failRate = (FResultNum / FTestNum) * 100;
            else
                failRate = 0;

            lblFailRate.Text = failRate.ToString("n2");
        }

        private void btnQuery_Click(object sender, EventArgs e)
        {
            SelectRecord();
        }

        private void btnDeleteRecords_Click(object sender, EventArgs e)
        {
            // Nothing is deleted unless the user confirms the date range in the dialog.
            if (UIMessageDialog.ShowMessageDialog("请确认是否删除: [" + dtpQueryStart.Value.ToString("yyyy-MM-dd") + "]至[" +
                dtpQueryEnd.Value.ToString("yyyy-MM-dd") + "]" + "的记录,删除后无法恢复!",
                UILocalize.AskTitle, true, UIStyle.Blue, true, true))
            {
                if (string.IsNullOrEmpty(txtQueryBar.Text))
                {
                    // The detail rows are deleted first, because their subquery finds the FID
                    // values through the master rows in TDataRecord. If the master rows were
                    // deleted first, the subquery would match nothing and the details would stay.
                    dba.DeleteTable("delete from TDataRecordList where (FID) in (select FSerial from TDataRecord where FTimer Between '" + string.Format("{0:yyyy-MM-dd 00:00:00}", dtpQueryStart.Value) + "'and '" + string.Format("{0:yyyy-MM-dd 23:59:59}", dtpQueryEnd.Value) + "')");
                    dba.DeleteTable("delete from TDataRecord where FTimer Between '" + string.Format("{0:yyyy-MM-dd 00:00:00}", dtpQueryStart.Value) + "'and '" + string.Format("{0:yyyy-MM-dd 23:59:59}", dtpQueryEnd.Value) + "'");
                    dba.ExecuteZip();//执行压缩操作
                    // Requeries so that the grid and the counters show what is left.
                    SelectRecord();
                }
                else
                {
                    // Applies the same order as the branch above, with the barcode filter added to
                    // both statements.
                    dba.DeleteTable("delete from TDataRecordList where (FID) in (select FSerial from TDataRecord where FTimer Between '" + string.Format("{0:yyyy-MM-dd 00:00:00}", dtpQueryStart.Value) + "'and '" + string.Format("{0:yyyy-MM-dd 23:59:59}", dtpQueryEnd.Value) + "' and  FProductBar='" + SqlText(txtQueryBar.Text) + "' )");
                    dba.DeleteTable("delete from TDataRecord where FTimer Between '" + string.Format("{0:yyyy-MM-dd 00:00:00}", dtpQueryStart.Value) + "'and '" + string.Format("{0:yyyy-MM-dd 23:59:59}", dtpQueryEnd.Value) + "' and  FProductBar='" + SqlText(txtQueryBar.Text) + "' ");
                    dba.ExecuteZip();//执行压缩操作
                    SelectRecord();
                }
            }
        }

        private void gridRecords_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (gridRecords.CurrentRow != null)
            {
                // The grid row index is used directly as an index into TDataRecord.Rows, which
                // assumes the grid shows the table in its own row order.
                int Row_Index = gridRecords.CurrentRow.Index;
                if (Row_Index >= 0)
                {
                    if (gridRecords.Rows.Count > 0)
                    {
                        string FID = TDataRecord.Rows[Row_Index]["FSerial"].ToString();
                        if (!string.IsNullOrEmpty(FID))
                        {
                            // Shows the detail rows of the chosen record, ordered by group.
                            string sql = "SELECT * FROM TDataRecordList where FID='" + FID + "' order by FGroup";
                            TDataRecordList = dba.ReadTable("TDataRecordList", sql);
                            gridRecordDetails.DataSource = TDataRecordList;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// 创建excel文件模板，以便存储记录
        /// </summary>
        /// <param name="SavePath"></param>
        public void DataTabletoExcel(string SavePath)
        {
            // When the file already exists, nothing is written.
            if (File.Exists(SavePath))
            {
            }
            else
            {
                // HSSFWorkbook produces the binary .xls format that matches the export dialog's
                // filter.
                IWorkbook workbook = new HSSFWorkbook();
                // This pale blue solid fill is applied only to each record's merged info cell.
                ICellStyle cellStyle = workbook.CreateCellStyle();
                cellStyle.FillForegroundColor = HSSFColor.PaleBlue.Index;
                cellStyle.FillPattern = FillPattern.SolidForeground;
                //创建工作簿
                int rowIndex = 0; ISheet sheet; IRow rowtitle;
                // rowIndex is the next free sheet row. Each record uses one info row, an optional header
                // row plus detail rows, and two spacer rows.
                sheet = workbook.CreateSheet("sheet1");
                // Exports whatever TDataRecord holds from the last query, so the export follows
                // the current query filters.
                foreach (DataRow dr in TDataRecord.Rows)
                {
                    rowtitle = sheet.CreateRow(rowIndex);
                    
                    string info = "";
                    string FID = dr["FSerial"].ToString();
                    // The cast requires FTimer to load as a DateTime value. Any other type throws
                    // and ends the export.
                    info = info + "序号:" + FID + "  测试时间:" + ((DateTime)dr["FTimer"]).ToString("yyyy-MM-dd HH:mm:ss");
                    info = info + "  公司名称:" + dr["FCompany"].ToString() + "  订单号:" + dr["FOrder"].ToString() + "  产品名称:" + dr["FProductName"].ToString();
                    info = info + "  产品规格:" + dr["FProductNorm"].ToString() + "  产品条码:" + dr["FProductBar"].ToString() + "  测试员:" + dr["FUser"].ToString();
                    info = info + "  测试方案:" + dr["FSchemeName"].ToString() + "  测试频率:" + dr["FFrequency"].ToString() + "  遇到失败:" + dr["FFailType"].ToString();
                    info = info + "  器具类型:" + dr["FTestType"].ToString() + "  循环:" + dr["FCycle"].ToString() + "  测试结果:" + dr["FResult"].ToString();

                    // Merges columns 0..21, the width of the 22-column detail header, so the info
                    // text spans the whole record.
                    sheet.AddMergedRegion(new CellRangeAddress(rowIndex, rowIndex, 0, 21));
                    rowtitle.CreateCell(0).CellStyle = cellStyle;
                    rowtitle.Cells[0].SetCellValue(info);

                    if (!string.IsNullOrEmpty(FID))
                    {
                        string sql = "SELECT * FROM TDataRecordList where FID='" + FID + "' order by FGroup";
                        DataTable TList = dba.ReadTable("TDataRecordList", sql);
                        // A record without detail rows gets only its info row and the spacer.
                        if (TList.Rows.Count > 0)
                        {
                            rowIndex++;
                            rowtitle = sheet.CreateRow(rowIndex);
                            rowtitle.CreateCell(0).SetCellValue("序号");
                            rowtitle.CreateCell(1).SetCellValue("组号");
                            rowtitle.CreateCell(2).SetCellValue("测试项目");
                            rowtitle.CreateCell(3).SetCellValue("测试时间");
                            rowtitle.CreateCell(4).SetCellValue("测试参数");
                            rowtitle.CreateCell(5).SetCellValue("结果下限");
                            rowtitle.CreateCell(6).SetCellValue("结果上限");
                            rowtitle.CreateCell(7).SetCellValue("参数结果");
                            rowtitle.CreateCell(8).SetCellValue("参数单位");
                            rowtitle.CreateCell(9).SetCellValue("运行时间");
                            rowtitle.CreateCell(10).SetCellValue("运行模式");
                            rowtitle.CreateCell(11).SetCellValue("电流下限");
                            rowtitle.CreateCell(12).SetCellValue("电流上限");
                            rowtitle.CreateCell(13).SetCellValue("电流结果");
                            rowtitle.CreateCell(14).SetCellValue("功率下限");
                            rowtitle.CreateCell(15).SetCellValue("功率上限");
                            rowtitle.CreateCell(16).SetCellValue("功率结果");
                            rowtitle.CreateCell(17).SetCellValue("因数下限");
                            rowtitle.CreateCell(18).SetCellValue("因数上限");
                            rowtitle.CreateCell(19).SetCellValue("因数结果");
                            rowtitle.CreateCell(20).SetCellValue("测试结果");
                            rowtitle.CreateCell(21).SetCellValue("备注");

                            foreach (DataRow item in TList.Rows)
                            {
                                rowIndex++;
                                rowtitle = sheet.CreateRow(rowIndex);
                                // Table columns 2..22 go to cells 0..20, so the header labels
                                // above must follow the table's column order from index 2. Column
                                // 5 goes to the time column (cell 3). NPOI widths are in 1/256 of
                                // a character, so 5000 is about 19 characters and 2500 is about 9.
                                for (int column = 2; column < 23; column++)
                                {
                                    rowtitle.CreateCell(column - 2).SetCellValue(item[column].ToString());
                                    if (column == 5)
                                        sheet.SetColumnWidth(column-2, 5000);
                                    else
                                        sheet.SetColumnWidth(column - 2, 2500);
                                }
                            }
                        }
                    }
                    // A merged blank row separates records. rowIndex then steps past it to the next
                    // record's info row.
                    rowIndex++;
                    // This merged region covers an empty row, which marks the gap before the next
                    // record.
                    sheet.AddMergedRegion(new CellRangeAddress(rowIndex, rowIndex, 0, 21));
                    rowIndex++;
                }
                //写入到excel
                FileStream fs = new FileStream(SavePath, FileMode.Create);
                workbook.Write(fs);
                fs.Close();
            }
        }

        private void btnExport_Click(object sender, EventArgs e)
        {
            //存储
            SaveFileDialog saveDialog = new SaveFileDialog();
            // Only .xls is offered, which matches the HSSF workbook that DataTabletoExcel writes.
            saveDialog.Filter = "EXCEL文件|*.xls";
            saveDialog.FilterIndex = 0;
            saveDialog.RestoreDirectory = true;
            saveDialog.CheckPathExists = true; //验证路径有效性
            // The default file name ends in a 14-digit local timestamp, so each export gets a new
            // name.
            saveDialog.FileName = "测试记录" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + ".xls";
            if (saveDialog.ShowDialog() == DialogResult.OK)
            {
                // The wait form covers the export, which runs on the UI thread.
                UIWaitFormService.ShowWaitForm("文件正在导出");
                DataTabletoExcel(saveDialog.FileName);
                UIWaitFormService.HideWaitForm();
            }
        }

        private void uiButton3_Click(object sender, EventArgs e)
        {
           
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Sets fixed counts and prints the rate derived from them to the console. The rate is
            // not shown on the form.
            Pass_num = 2;
            NG_num = 34;

            Pass_Rate = (Pass_num / (NG_num + Pass_num))*100;
            Console.WriteLine(Pass_Rate);

        }

        /// <summary>
        /// Static reference to the loaded form, used by the static AcquireStatus. It is set in
        /// Form2_Load.
        /// </summary>
        private static Form2 form2;
        /// <summary>
        /// Created in Form2_Load over SPClass.serialPort, including when the port failed to open.
        /// </summary>
        private ModbusSerialMaster master;
        /// <summary>
        /// Defaults to 1 and is replaced by Comm/SlaveId from Config.ini.
        /// </summary>
        private byte slaveId = 1;
        private dba dba;
        /// <summary>
        /// 最近的测试结果，最多六个，显示在 BQ1..BQ6
        /// </summary>
        private List<string> RecentResults = new List<string>();
        /// <summary>
        /// Gates pollTimer_Tick: reads happen only while this is true.
        /// </summary>
        private bool Auto_Test;
        /// <summary>
        /// false: 读取状态; true: 读取结果
        /// </summary>
        private bool ReadType;
        /// <summary>
        /// Group being tested, counted from 1. Group n covers grid rows (n-1)*6 to (n-1)*6+5.
        /// </summary>
        private int GroupNum;
        /// <summary>
        /// Number of whole six-row groups in the scheme grid.
        /// </summary>
        private int GroupCount;
        /// <summary>
        /// Highest serial used so far. SaveRecord increments it and decrements it again if the save
        /// fails.
        /// </summary>
        private int FSerial_num;
        /// <summary>
        /// Overall result of the last completed run, stored with the master row.
        /// </summary>
        private string FResult = "";
        /// <summary>
        /// These three are used only by button1_Click.
        /// </summary>
        private int Pass_num;
        private int NG_num;
        private int Pass_Rate;
        /// <summary>
        /// Holds the last query result. The records grid, the counters and the export all read it.
        /// </summary>
        private DataTable TDataRecord = new DataTable("TDataRecord");
        private DataTable TDataRecordList;
        /// <summary>
        /// Holds the detail rows of the selected scheme. It is bound to AGrid_TScheme and saved row
        /// by row in SaveRecord.
        /// </summary>
        private DataTable ATSchemeList;

        /// <summary>
        /// 写入测试仪的方案字段，依次放在每行的 0..11 寄存器
        /// </summary>
        private static readonly string[] PlanFields = { "FNumber", "FParameter", "FRLower", "FRUpper", "FTimer", "FModel",
            "FCLower", "FCUpper", "FPLower", "FPUpper", "FFLower", "FFUpper" };

        public Form2()
        {
            InitializeComponent();
        }

        private void Form2_Load(object sender, EventArgs e)
        {
            // Must come first, so that AcquireStatus can reach this instance.
            form2 = this;
            // Config.ini is read from the current working directory, not from the executable's
            // folder.
            IniFile.IniFile config = new IniFile.IniFile(System.Environment.CurrentDirectory + @"\Config.ini");
            // Convert.ToByte throws on text that is not a number from 0 to 255. This line is
            // outside the try, so the rest of the load would not run.
            slaveId = Convert.ToByte(config.ReadString("Comm", "SlaveId", "1"));
            dba = new dba(Path.Combine(System.Environment.CurrentDirectory, "NortaVex.db"), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NortaVex.sql"));
            // The where 1=0 condition returns no rows but the full column schema, which gives an
            // empty table shaped for the grid.
            ATSchemeList = dba.ReadTable("TSchemeList", "SELECT * FROM TSchemeList where 1=0");
            AGrid_TScheme.DataSource = ATSchemeList;
            // Seeds the serial counter from the highest stored FSerial.
            FSerial_num = dba.ReadValue("select FSerial from TDataRecord order by FSerial desc limit 0,1");
            foreach (DataRow row in dba.ReadTable("TScheme", "SELECT FName FROM TScheme order by FName").Rows)
            {
                AFFName.Items.Add(row["FName"].ToString());
            }
            // Only the port open is guarded here. A failure just shows a message, and
            // pollTimer_Tick later skips reads while the port is closed.
            try
            {
                SPClass.serialPort.PortName = config.ReadString("Comm", "PortName", "COM1");
                SPClass.serialPort.BaudRate = Convert.ToInt32(config.ReadString("Comm", "BaudRate", "9600"));
                SPClass.serialPort.Open();
            }
            catch (Exception)
            {
                lblStatus.Text = "串口打开失败,请检查Config.ini";
            }
            // The RTU master wraps the same serial port object that pollTimer_Tick checks with
            // IsOpen.
            master = ModbusSerialMaster.CreateRtu(SPClass.serialPort);
            master.Transport.ReadTimeout = 2000;
        }

        private void Form2_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Closes the port and the database wrapper, then ends the whole application.
            SPClass.serialPort.Close();
            dba.Dispose();
            Application.Exit();
        }

        /// <summary>
        /// 选择测试方案：显示方案设置并载入方案明细
        /// </summary>
        private void AFFName_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The scheme name is passed as a parameter, so no quoting is needed here.
            using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM TScheme where FName=@FName", dba.con))
            using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(cmd))
            {
                cmd.Parameters.AddWithValue("@FName", AFFName.Text);
                DataTable scheme = new DataTable();
                adapter.Fill(scheme);
                // Without a matching scheme row, the four setting boxes keep their previous text.
                if (scheme.Rows.Count > 0)
                {
                    AFFrequency.Text = scheme.Rows[0]["FFrequency"].ToString();
                    AFFailType.Text = scheme.Rows[0]["FFailType"].ToString();
                    AFTestType.Text = scheme.Rows[0]["FTestType"].ToString();
                    AFCycle.Text = scheme.Rows[0]["FCycle"].ToString();
                }
                // The adapter's select command is cmd itself, so changing its text makes the next
                // Fill run the detail query with the same @FName parameter.
                cmd.CommandText = "SELECT * FROM TSchemeList where FName=@FName order by ID";
                // Clear removes the rows but keeps the columns and the grid binding. Fill then
                // appends the new rows.
                ATSchemeList.Clear();
                adapter.Fill(ATSchemeList);
            }
        }

        /// <summary>
        /// 写入一组方案明细（第 _firstRow 行起 _rowCount 行）到测试仪，失败时返回 true。
        /// 测试仪寄存器（数值乘以 10 后取整）：
        ///   0..119   本组方案，第 r 行在 r*20：+0 FNumber, +1 FParameter, +2 FRLower, +3 FRUpper, +4 FTimer, +5 FModel,
        ///            +6 FCLower, +7 FCUpper, +8 FPLower, +9 FPUpper, +10 FFLower, +11 FFUpper
        ///   120..146 设置：121 本组完成（1）, 122 主机性质, 141 频率, 142 遇到失败, 143 器具类型, 144 循环, 146 语言
        ///   147      命令：1 开始, 2 停止
        ///   150..269 结果，第 r 行在 150+r*20：+0 参数, +1 电流, +2 功率, +3 因数, +4 1 合格 / 2 不合格
        /// </summary>
        private bool WriteData(int _firstRow, int _rowCount)
        {
            // 120 registers give 20 slots to each of six rows. Slots 12..19 of each row are never
            // set and are written as zero.
            short[] data = new short[120];
            // Stops at the end of the grid, so a short last block leaves the remaining rows as
            // zero.
            for (int i = 0; i < _rowCount && _firstRow + i < AGrid_TScheme.Rows.Count; i++)
            {
                for (int k = 0; k < PlanFields.Length; k++)
                {
                    double value;
                    // Reads the grid cell named A plus the field, for example AFNumber. Empty or
                    // non-numeric text fails TryParse and leaves the register at 0.
                    if (double.TryParse(Convert.ToString(AGrid_TScheme.Rows[_firstRow + i].Cells["A" + PlanFields[k]].Value), out value))
                    {
                        // Scales by 10 and rounds. For example, 12.34 becomes 123. Math.Round
                        // rounds halves to even, so 0.25 becomes 2.
                        data[i * 20 + k] = (short)Math.Round(value * 10);
                    }
                }
            }
            return ModbusWriteData(0, data);
        }

        /// <summary>
        /// 写入寄存器，失败时返回 true
        /// </summary>
        private bool ModbusWriteData(ushort _address, short[] _data)
        {
            // The sense is inverted: false means the write went through and true means any
            // exception occurred. Callers use it as if (ModbusWriteData(...)) return.
            try
            {
                master.WriteMultipleRegisters(slaveId, _address, _data);
                return false;
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// 状态阶段：本组完成时转为读取结果；结果阶段：填写本组结果，再测试下一组或结束测试
        /// </summary>
        private void Com_UpdateUI(short[] data)
        {
            if (!ReadType)
            {
                // In the status phase the data comes from register 120, so data[1] is register
                // 121, which the device sets to 1 when the current group is finished.
                if (data.Length > 1 && data[1] == 1)
                {
                    ReadType = true;
                }
                // The status phase never touches the grid. The next tick reads results because
                // ReadType is now true.
                return;
            }
            // For example, GroupNum 2 gives first = 6, so grid rows 6..11 take result slots 0..5.
            int first = (GroupNum - 1) * 6;
            for (int i = 0; i < 6 && first + i < AGrid_TScheme.Rows.Count; i++)
            {
                DataGridViewRow row = AGrid_TScheme.Rows[first + i];
                row.Cells["AFTestTimer"].Value = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                // data[i*20] comes from register 150+i*20. Dividing by 10.0 undoes the scaling in
                // WriteData, so 2305 becomes 230.5.
                row.Cells["AFRResult"].Value = (data[i * 20] / 10.0).ToString();
                row.Cells["AFCResult"].Value = (data[i * 20 + 1] / 10.0).ToString();
                row.Cells["AFPResult"].Value = (data[i * 20 + 2] / 10.0).ToString();
                row.Cells["AFFResult"].Value = (data[i * 20 + 3] / 10.0).ToString();
                // Only a 1 counts as a pass. Any other value, including 0, is shown as 不合格.
                row.Cells["AFResult"].Value = data[i * 20 + 4] == 1 ? "合格" : "不合格";
            }
            // More groups remain, so the next six rows are written, register 121 is cleared and a
            // new start is sent. If any of these writes fails, the method returns with GroupNum
            // already advanced and ReadType false.
            if (GroupNum < GroupCount)
            {
                GroupNum++;
                ReadType = false;
                if (WriteData((GroupNum - 1) * 6, 6)) return;
                if (ModbusWriteData(121, new short[1] { 0 })) return;
                if (ModbusWriteData(147, new short[1] { 1 })) return;
                lblStatus.Text = "正在测试第" + GroupNum.ToString() + "组:";
                return;
            }
            // The run passes only when each row of every tested group shows 合格. Rows beyond
            // GroupCount*6 are ignored.
            FResult = "合格";
            for (int i = 0; i < GroupCount * 6; i++)
            {
                if (Convert.ToString(AGrid_TScheme.Rows[i].Cells["AFResult"].Value) != "合格")
                    FResult = "不合格";
            }
            // Replaces the placeholder that btnContinuousTest_Click added for this run.
            RecentResults[RecentResults.Count - 1] = FResult;
            UITextBox[] BQ = { BQ1, BQ2, BQ3, BQ4, BQ5, BQ6 };
            // RecentResults never holds more than six entries, so the index stays inside the BQ
            // array.
            for (int i = 0; i < RecentResults.Count; i++)
            {
                BQ[i].Text = RecentResults[i];
            }
            lblStatus.Text = "测试完成";
            // The record is saved while FResult and the grid still hold this run's values.
            SaveRecord();
            // Clearing the flag makes the next tick stop the timer, in addition to the direct Stop
            // call here.
            Auto_Test = false;
            pollTimer.Stop();
            btnWritePlan.Enabled = true;
            btnContinuousTest.Enabled = true;
            btnStopTest.Enabled = false;
            AFFName.Enabled = true;
        }

        private void btnAdminPassword_Click(object sender, EventArgs e)
        {
            ShowEdit("修改管理员密码");
        }

        private void btnOperatorPassword_Click(object sender, EventArgs e)
        {
            ShowEdit("修改操作员密码");
        }

        private void btnAdminAuthorize_Click(object sender, EventArgs e)
        {
            // The admin panel is enabled only when the password dialog closes with OK.
            if (ShowEdit("管理员授权"))
                panelAdmin.Enabled = true;
        }

        /// <summary>
        /// 以指定模式打开密码窗口，确定时返回 true
        /// </summary>
        private bool ShowEdit(string _text)
        {
            // The dialog is disposed when the using block ends, after its result has been read.
            using (FEdit edit = new FEdit())
            {
                edit.Text = _text;
                return edit.ShowDialog(this) == DialogResult.OK;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the designer components container only when called with disposing true.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
