/*
 * Uses the main form's record tab against the SQLite database the form opens in the test folder.
 * Save fills the record fields and private result, then calls the save handler. Query calls the
 * query handler. Both go through reflection, so the private handler and field names must stay as
 * they are. Db reaches the form's private dba to read the two tables directly. Saved records get
 * FSerial values 1, 2 and so on. Each record brings the twelve rows of the sample plan into
 * TDataRecordList under its serial as FID.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Sunny.UI;
using Xunit;

namespace NortaVex.Tests
{
    public class RecordTests
    {
        private static dba Db(Form2 _form)
        {
            return (dba)Ui.Field(_form, "dba");
        }

        private static void Save(Form2 _form, string _bar, string _result)
        {
            _form.AFCompany.Text = "ACME";
            _form.AFProductBar.Text = _bar;
            // FResult is private and normally set by a measurement; setting it directly lets a
            // record be saved as passed ("合格") or failed ("不合格") without the tester.
            typeof(Form2).GetField("FResult", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(_form, _result);
            Ui.Call(_form, "btnSaveRecord_Click");
        }

        private static void Query(Form2 _form, DateTime _from, DateTime _to, string _bar)
        {
            _form.dtpQueryStart.Value = _from;
            _form.dtpQueryEnd.Value = _to;
            _form.txtQueryBar.Text = _bar;
            Ui.Call(_form, "btnQuery_Click");
        }

        [Fact]
        public void SaveStoresTheRecordAndItsPlanRowsUnderTheNextSerial()
        {
            using (new AppDir())
            {
                Form2 form = Ui.OpenMainWithPlan();
                Save(form, "B1", "合格");
                Save(form, "B2", "合格");
                DataTable records = Db(form).ReadTable("r", "SELECT * FROM TDataRecord order by FSerial");
                Assert.Equal(new[] { "1", "2" }, records.Rows.Cast<DataRow>().Select(r => r["FSerial"].ToString()));
                Assert.Equal("ACME", records.Rows[1]["FCompany"]);
                Assert.Equal("B2", records.Rows[1]["FProductBar"]);
                Assert.Equal("示例方案", records.Rows[1]["FSchemeName"]);
                // Row 1 is the plan's second row, so its FNumber is "2". Row 11 is the last of the
                // twelve.
                DataTable rows = Db(form).ReadTable("l", "SELECT * FROM TDataRecordList where FID=2 order by ID");
                Assert.Equal(12, rows.Rows.Count);
                Assert.Equal("2", rows.Rows[1]["FNumber"]);
                Assert.Equal("1500", rows.Rows[1]["FParameter"]);
                Assert.Equal("12", rows.Rows[11]["FNumber"]);
            }
        }

        [Fact]
        public void AFailedDetailInsertLeavesNoRecordTellsTheUserAndLaterSavesWork()
        {
            using (new AppDir())
            {
                Form2 form = Ui.OpenMainWithPlan();
                // The trigger aborts only the twelfth detail insert (FNumber '12') while the table
                // full has a row, so the record row and the first eleven detail rows are already
                // written when the save fails.
                Db(form).InsertTable("CREATE TABLE full (x); INSERT INTO full VALUES (1); CREATE TRIGGER full BEFORE INSERT ON TDataRecordList WHEN NEW.FNumber = '12' AND EXISTS (SELECT * FROM full) BEGIN SELECT RAISE(ABORT, 'disk full'); END");
                Save(form, "B1", "合格");
                Assert.Contains("disk full", form.lblStatus.Text);
                // Both counts are zero, so the failed save is undone as a whole, not just its last
                // row.
                Assert.Equal(0, Db(form).ReadValue("SELECT count(*) FROM TDataRecord"));
                Assert.Equal(0, Db(form).ReadValue("SELECT count(*) FROM TDataRecordList"));

                Db(form).InsertTable("DELETE FROM full");
                Save(form, "B2", "合格");
                // Serial 1 again shows that the failed save used up no serial.
                Assert.Equal(1, Db(form).ReadValue("SELECT FSerial FROM TDataRecord WHERE FProductBar='B2'"));
                Assert.Equal(12, Db(form).ReadValue("SELECT count(*) FROM TDataRecordList WHERE FID=1"));
            }
        }

        [Fact]
        public void QueryCountsTheRecordsAndFailuresOfTheRangeAndBarcode()
        {
            using (new AppDir())
            {
                Form2 form = Ui.OpenMainWithPlan();
                Save(form, "B1", "合格");
                Save(form, "B1", "不合格");
                Save(form, "B2", "合格");
                Save(form, "B2", "合格");
                Query(form, DateTime.Today, DateTime.Today, "");
                Assert.Equal(4, form.gridRecords.Rows.Count);
                // One failure in four records gives 1 / 4 = 25.00 percent. Both B1 records give 1
                // / 2 = 50.00.
                Assert.Equal(new[] { "4", "1", "25.00" }, new[] { form.lblTestCount.Text, form.lblFailCount.Text, form.lblFailRate.Text });

                Query(form, DateTime.Today.AddDays(-3), DateTime.Today, "B1");
                Assert.Equal(new[] { "2", "1", "50.00" }, new[] { form.lblTestCount.Text, form.lblFailCount.Text, form.lblFailRate.Text });

                Query(form, DateTime.Today.AddDays(-3), DateTime.Today.AddDays(-1), "");
                // A range ending yesterday finds none of today's records, and the rate of an empty
                // result shows as 0.00 rather than failing.
                Assert.Equal(new[] { "0", "0", "0.00" }, new[] { form.lblTestCount.Text, form.lblFailCount.Text, form.lblFailRate.Text });
            }
        }

        [Fact]
        public void DoubleClickShowsThePlanRowsOfTheRecord()
        {
            using (new AppDir())
            {
                Form2 form = Ui.OpenMainWithPlan();
                Save(form, "B1", "合格");
                Save(form, "B2", "合格");
                form.tabMain.SelectedTab = form.tabRecords;
                Query(form, DateTime.Today, DateTime.Today, "");
                // The current cell and the event's row index both point at the second record
                // (FSerial 2), whose FID the detail rows must carry.
                form.gridRecords.CurrentCell = form.gridRecords.Rows[1].Cells[0];
                Ui.Call(form, "gridRecords_CellDoubleClick", new System.Windows.Forms.DataGridViewCellEventArgs(0, 1));
                DataTable rows = (DataTable)form.gridRecordDetails.DataSource;
                Assert.Equal(12, form.gridRecordDetails.Rows.Count);
                Assert.All(rows.Rows.Cast<DataRow>(), r => Assert.Equal("2", r["FID"].ToString()));
            }
        }

        [Theory]
        [InlineData("", 0)]
        [InlineData("B1", 1)]
        public void DeleteAfterTheConfirmRemovesTheRangeFromBothTables(string _bar, int _left)
        {
            using (new AppDir())
            {
                Form2 form = Ui.OpenMainWithPlan();
                Save(form, "B1", "合格");
                Save(form, "B2", "合格");
                form.txtQueryBar.Text = _bar;
                // Cancel on the confirmation leaves both records. Only the OK run below deletes.
                Ui.OnModal<UIMessageForm>(() => Ui.Call(form, "btnDeleteRecords_Click"), m => m.btnCancel.PerformClick());
                Assert.Equal(2, Db(form).ReadValue("SELECT count(*) FROM TDataRecord"));

                Ui.OnModal<UIMessageForm>(() => Ui.Call(form, "btnDeleteRecords_Click"), m => m.btnOK.PerformClick());
                Assert.Equal(_left, Db(form).ReadValue("SELECT count(*) FROM TDataRecord"));
                // Each remaining record keeps its twelve detail rows, so the detail count is
                // always twelve times the record count.
                Assert.Equal(_left * 12, Db(form).ReadValue("SELECT count(*) FROM TDataRecordList"));
                Assert.Equal(0, Db(form).ReadValue("SELECT count(*) FROM TDataRecord where FProductBar='B1'"));
                // The counters are refreshed after deleting, and the records left (if any) are not
                // counted.
                Assert.Equal("0", form.lblTestCount.Text);
            }
        }

        [Fact]
        public void ExportWritesTheInfoLineHeaderAndRowsOfEachRecord()
        {
            using (AppDir dir = new AppDir())
            {
                Form2 form = Ui.OpenMainWithPlan();
                Save(form, "B1", "合格");
                Save(form, "B2", "不合格");
                Query(form, DateTime.Today, DateTime.Today, "");
                string file = Path.Combine(dir.Dir, "out.xls");
                form.DataTabletoExcel(file);
                ISheet sheet;
                using (FileStream fs = File.OpenRead(file))
                {
                    sheet = new HSSFWorkbook(fs).GetSheetAt(0);
                }
                Assert.StartsWith("序号:1  测试时间:" + DateTime.Today.ToString("yyyy-MM-dd"), sheet.GetRow(0).GetCell(0).StringCellValue);
                Assert.Contains("产品条码:B1", sheet.GetRow(0).GetCell(0).StringCellValue);
                Assert.Equal("序号", sheet.GetRow(1).GetCell(0).StringCellValue);
                Assert.Equal("备注", sheet.GetRow(1).GetCell(21).StringCellValue);
                // Row 2 is the first plan row, and rows 2 to 13 hold all twelve, so row 13 ends
                // with FNumber 12.
                Assert.Equal(new[] { "1", "1", "接地电阻" }, Enumerable.Range(0, 3).Select(i => sheet.GetRow(2).GetCell(i).StringCellValue));
                Assert.Equal("12", sheet.GetRow(13).GetCell(0).StringCellValue);
                // Only B2 was saved as failing, so this line at row 15 belongs to the second
                // record's part of the sheet.
                Assert.Contains("测试结果:不合格", sheet.GetRow(15).GetCell(0).StringCellValue);
                Assert.Equal(4, sheet.NumMergedRegions);

                File.WriteAllText(file, "kept");
                form.DataTabletoExcel(file);
                // Exporting to a file that already exists leaves it as it was.
                Assert.Equal("kept", File.ReadAllText(file));
            }
        }
    }
}
