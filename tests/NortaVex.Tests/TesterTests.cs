/*
 * Drives the main form's tester buttons through their click handlers and checks the status text,
 * the button states and the Modbus holding registers read back through the form's own master. Each
 * test opens an app directory and a tester link on it in using blocks, so both are disposed when
 * the test ends, and then opens the main form with or without a plan. Writing the plan comes
 * before the continuous test: the write enables the continuous-test button, and a run ends with
 * twelve saved result records.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Modbus.Device;
using Xunit;

namespace NortaVex.Tests
{
    public class TesterTests
    {
        /// <summary>
        /// Reads _count holding registers from slave 1, starting at _address, through the form's
        /// private master field, so the read goes over the same link the form uses.
        /// </summary>
        private static short[] Registers(Form2 _form, ushort _address, ushort _count)
        {
            return ((ModbusSerialMaster)Ui.Field(_form, "master")).ReadHoldingRegisters(1, _address, _count);
        }

        [Fact]
        public void WritePlanSendsTheRowsAndSettingsToTheTester()
        {
            using (AppDir dir = new AppDir())
            using (new TesterLink(dir))
            {
                Form2 form = Ui.OpenMainWithPlan();
                Ui.Call(form, "btnWritePlan_Click");
                Assert.Equal("数据已经写入", form.lblStatus.Text);
                Assert.True(form.btnContinuousTest.Enabled);
                // Block 120..146: index 2 is register 122, indexes 21 to 24 are registers 141 to
                // 144, and index 26 is register 146, and all of them are expected to read 1 after
                // the write.
                short[] settings = Registers(form, 120, 27);
                Assert.Equal(new short[] { 1, 1, 1, 1, 1 }, new[] { settings[2], settings[21], settings[22], settings[23], settings[24] });
                Assert.Equal(1, settings[26]);
                // Registers 20..31 carry the plan, and only the first six values are checked.
                short[] plan = Registers(form, 20, 12);
                Assert.Equal(new short[] { 20, 15000, 0, 50, 30, 10 }, plan.Take(6));
            }
        }

        [Theory]
        [InlineData(false, "1", "请先选择测试方案")]
        [InlineData(true, "x", "写入数据时异常,请检查")]
        public void WritePlanRefusesWithoutAPlanOrANumericCycle(bool _plan, string _cycle, string _message)
        {
            using (AppDir dir = new AppDir())
            using (new TesterLink(dir))
            {
                // Without a plan, the write stops with the missing-plan message. With a plan but
                // cycle text "x", it reports the write-error message instead, and in both cases
                // continuous testing stays disabled.
                Form2 form = _plan ? Ui.OpenMainWithPlan() : Ui.OpenMain();
                form.AFCycle.Text = _cycle;
                Ui.Call(form, "btnWritePlan_Click");
                Assert.Equal(_message, form.lblStatus.Text);
                Assert.False(form.btnContinuousTest.Enabled);
            }
        }

        [Fact]
        public void ContinuousTestRunsBothGroupsAndSavesTheRecord()
        {
            using (AppDir dir = new AppDir())
            using (new TesterLink(dir))
            {
                Form2 form = Ui.OpenMainWithPlan();
                form.AFProductBar.Text = "B7";
                Ui.Call(form, "btnWritePlan_Click");
                Ui.Call(form, "btnContinuousTest_Click");
                Assert.Equal("正在测试第1组:", form.lblStatus.Text);
                // Waits through Ui.Pump for the completion status, up to the 30000 limit; on
                // failure, the assertion message is the status text at that moment.
                Assert.True(Ui.Pump(() => form.lblStatus.Text == "测试完成", 30000), form.lblStatus.Text);

                DataGridViewRow[] rows = form.AGrid_TScheme.Rows.Cast<DataGridViewRow>().ToArray();
                Assert.All(rows, r => Assert.Equal("合格", r.Cells["AFResult"].Value));
                Assert.Equal("50", rows[0].Cells["AFRResult"].Value);
                Assert.Equal("505", rows[11].Cells["AFPResult"].Value);
                Assert.True(form.btnContinuousTest.Enabled && form.btnWritePlan.Enabled && !form.btnStopTest.Enabled);
                Assert.Equal("合格", ((Sunny.UI.UITextBox)Ui.Field(form, "BQ1")).Text);

                // Reads the twelve saved records in ID order, one per plan row; row 8 holds the
                // "251" reading.
                DataTable saved = ((dba)Ui.Field(form, "dba")).ReadTable("r", "SELECT * FROM TDataRecordList order by ID");
                Assert.Equal(12, saved.Rows.Count);
                Assert.Equal("251", saved.Rows[8]["FRResult"]);
                Assert.Equal("合格", saved.Rows[11]["FResult"]);
            }
        }

        [Fact]
        public void ContinuousTestNeedsSixRows()
        {
            using (AppDir dir = new AppDir())
            using (new TesterLink(dir))
            {
                Form2 form = Ui.OpenMainWithPlan();
                DataTable plan = (DataTable)form.AGrid_TScheme.DataSource;
                while (plan.Rows.Count > 5) plan.Rows.RemoveAt(5);
                Ui.Call(form, "btnContinuousTest_Click");
                Assert.Equal("测试方案里必须要有6行记录才能测试:", form.lblStatus.Text);
            }
        }

        [Fact]
        public void StopSendsTheStopCommandAndReturnsToIdle()
        {
            using (AppDir dir = new AppDir())
            using (new TesterLink(dir))
            {
                Form2 form = Ui.OpenMainWithPlan();
                Ui.Call(form, "btnWritePlan_Click");
                Ui.Call(form, "btnContinuousTest_Click");
                // Register 147 holds the run command: starting writes 1, and stopping overwrites
                // it with 2.
                Assert.Equal(1, Registers(form, 147, 1)[0]);
                Ui.Call(form, "btnStopTest_Click");
                Assert.Equal(2, Registers(form, 147, 1)[0]);
                Assert.Equal("已经停止测试", form.lblStatus.Text);
                Assert.True(form.btnContinuousTest.Enabled && !form.btnStopTest.Enabled && form.AFFName.Enabled);
            }
        }
    }
}
