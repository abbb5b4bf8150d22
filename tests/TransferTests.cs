/*
 * Round-trips sequence data through a simulated tester: rows are filled in the form, sent over the
 * link, wiped from the display, read back and compared as comma-joined strings. Row builds those
 * strings and Range sets the first link range for the manual or automatic table. Other tests check
 * that single-row reads and writes respect the link range, and that zero replies convert to "0".
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace STW_SequenceProg.Tests
{
    public class TransferTests
    {
        /// <summary>
        /// Column 0 holds the row number, so it is skipped; empty trailing cells still add a comma,
        /// as in "Seq1,007,012,017,022," plus the rest of the row.
        /// </summary>
        static string Row(Window w, string grid, int row)
        {
            DataGridView g = w.Grid(grid);
            return string.Join(",", Enumerable.Range(1, g.ColumnCount - 1).Select(c => w.Cell(grid, c, row)));
        }

        /// <summary>
        /// table is the prefix "Manu" or "Auto", giving spinner names such as Manu_STW_No1S_num.
        /// </summary>
        static void Range(Window w, string table, int start, int end)
        {
            w.Get<NumericUpDown>(table + "_STW_No1S_num").Value = start;
            w.Get<NumericUpDown>(table + "_STW_No1E_num").Value = end;
        }

        /// <summary>
        /// The same round trip runs for two models, 9804 and 9904.
        /// </summary>
        [Theory]
        [InlineData("STW-9804,SN0001,V1.00")]
        [InlineData("STW-9904,SN0002,V1.00")]
        public void AllManualStepsAreWrittenAndReadBack(string idn)
        {
            using (Tester t = new Tester(idn))
            using (Window w = new Window())
            {
                t.Connect(w);
                // The second argument of Select and WriteStep is a zero-based row, so rows 0 to 4
                // here are steps 1 to 5, each using a different function and set of options.
                w.Select("ManuSeqEditTbl_dgv", 1, 0);
                w.Choose("Edit_Function_cmb", "ACW");
                w.Get<TextBox>("Edit_Name_txt").Text = "Acw1";
                w.Type("Edit_Setting_txt", "0.5");
                w.Choose("Edit_UtilArc_cmb", "Stop");
                w.Choose("Edit_UtilFail_cmb", "Hold");
                w.Choose("Edit_Scan11_cmb", "H");
                w.Choose("Edit_Scan22_cmb", "L");
                w.Choose("Edit_Scan28_cmb", "G");
                w.Click("Edit_Write_bt");
                EditTests.WriteStep(w, 1, "DCW", "Dcw2", "3");
                w.Select("ManuSeqEditTbl_dgv", 1, 2);
                w.Choose("Edit_Function_cmb", "IR");
                w.Type("Edit_Setting_txt", "250");
                w.Type("Edit_Low_txt", "12");
                w.Type("Edit_REF_txt", "5");
                w.Click("Edit_Time_chk");
                w.Click("Edit_Write_bt");
                w.Select("ManuSeqEditTbl_dgv", 1, 3);
                w.Choose("Edit_Function_cmb", "GB");
                w.Type("Edit_High_txt", "250");
                w.Choose("Edit_UtilPass_cmb", "On");
                w.Click("Edit_Write_bt");
                w.Select("ManuSeqEditTbl_dgv", 1, 4);
                w.Choose("Edit_Function_cmb", "IR");
                w.Click("Edit_High_chk");
                w.Type("Edit_High_txt", "9000");
                w.Click("Edit_Write_bt");
                // The main table rows are captured before transfer as the reference for the
                // read-back.
                string[] written = Enumerable.Range(0, 5).Select(r => Row(w, "ManuSeqMainTbl_dgv", r)).ToArray();

                // The range 1 to 5 covers exactly the five steps written.
                Range(w, "Manu", 1, 5);
                w.Click("Manu_STW_AllWrite_bt");
                w.Click("Edit_DisplayClear_bt");
                // After clearing, the function column of row 2 is empty, so the later match proves
                // the data came back from the tester.
                Assert.Equal("", w.Cell("ManuSeqMainTbl_dgv", 2, 2));
                w.Click("Manu_STW_AllRead_bt");
                Assert.Equal(written, Enumerable.Range(0, 5).Select(r => Row(w, "ManuSeqMainTbl_dgv", r)));
                // The read also refills the edit table, not only the main table.
                Assert.Equal("IR", w.Cell("ManuSeqEditTbl_dgv", 2, 2));
            }
        }

        [Fact]
        public void AllAutomaticSequencesAreWrittenAndReadBack()
        {
            using (Tester t = new Tester())
            using (Window w = new Window())
            {
                t.Connect(w);
                // Row 0 gets 3 steps and row 1 gets 4. Pick gets step*5+row+1, so row 1 holds 7,
                // 12, 17 and 22, shown as "007,012,017,022," after the name.
                for (int row = 0; row < 2; row++)
                {
                    w.Select("AutoSeqTbl_dgv", 2, row);
                    for (int step = 1; step <= 3 + row; step++)
                    {
                        AutoTests.Pick(w, step * 5 + row + 1);
                        w.Click("Auto_Insert_bt");
                    }
                    w.Type("Auto_Name_txt", "Seq" + row);
                    w.Click("Auto_Write_bt");
                }
                string[] written = { Row(w, "AutoSeqTbl_dgv", 0), Row(w, "AutoSeqTbl_dgv", 1) };
                Assert.Equal("Seq1,007,012,017,022,", written[1].Substring(0, 21));

                // Range 1 to 2 covers both sequences written above.
                Range(w, "Auto", 1, 2);
                w.Click("Auto_STW_AllWrite_bt");
                w.Click("Auto_DisplayClear_bt");
                w.Click("Auto_STW_AllRead_bt");
                Assert.Equal(written, new[] { Row(w, "AutoSeqTbl_dgv", 0), Row(w, "AutoSeqTbl_dgv", 1) });
            }
        }

        [Fact]
        public void SelectedStepIsReadAndWrittenInsideTheLinkRange()
        {
            using (Tester t = new Tester())
            using (Window w = new Window())
            {
                t.Connect(w);
                Range(w, "Manu", 1, 3);
                // With the write link on and range 1 to 3, row 1 (step 2) is inside the range and
                // row 5 (step 6) is outside it.
                w.Click("Manu_STW_Wlink_chk");
                EditTests.WriteStep(w, 1, "ACW", "W2", "2");
                EditTests.WriteStep(w, 5, "GB", "Out6", "20");
                w.Click("Manu_STW_Rlink_chk");
                w.Click("Edit_DisplayClear_bt");
                w.Select("ManuSeqEditTbl_dgv", 1, 1);
                w.Click("Edit_Read_bt");
                Assert.Equal("W2", w["Edit_Name_txt"].Text);
                // The setting "2" is read back in three-decimal form, "2.000".
                Assert.Equal("2.000", w.Cell("ManuSeqEditTbl_dgv", 4, 1));

                // After widening the range to 10, step 6 is readable but was never written to the
                // tester, so its function shows "-----".
                Range(w, "Manu", 1, 10);
                w.Click("Edit_AutoRead_chk");
                w.Click("Edit_AutoWrite_chk");
                w.Select("ManuSeqEditTbl_dgv", 1, 5);
                Assert.Equal("-----", w["Edit_Function_cmb"].Text);
                w.Select("ManuSeqEditTbl_dgv", 1, 1);
                Assert.Equal("ACW", w["Edit_Function_cmb"].Text);
                // With auto read and auto write on, leaving row 1 writes the new name and
                // returning reads it back, so "W2b" survives the clear and also shows in
                // ManuSelectTbl_dgv.
                w.Get<TextBox>("Edit_Name_txt").Text = "W2b";
                w.Select("ManuSeqEditTbl_dgv", 1, 0);
                w.Click("Edit_DisplayClear_bt");
                w.Select("ManuSeqEditTbl_dgv", 1, 1);
                Assert.Equal("W2b", w["Edit_Name_txt"].Text);
                Assert.Equal("W2b", w.Cell("ManuSelectTbl_dgv", 1, 1));
            }
        }

        /// <summary>
        /// Row 1 of the automatic table is step 2, inside range 1 to 3, so it is written and read
        /// back as "One,009,".
        /// </summary>
        [Fact]
        public void SelectedAutomaticRowIsWrittenAndRead()
        {
            using (Tester t = new Tester())
            using (Window w = new Window())
            {
                t.Connect(w);
                Range(w, "Auto", 1, 3);
                w.Click("Auto_STW_Wlink_chk");
                w.Select("AutoSeqTbl_dgv", 2, 1);
                AutoTests.Pick(w, 9);
                w.Click("Auto_Insert_bt");
                w.Type("Auto_Name_txt", "One");
                w.Click("Auto_Write_bt");
                w.Click("Auto_DisplayClear_bt");
                w.Click("Auto_STW_Rlink_chk");
                w.Select("AutoSeqTbl_dgv", 2, 1);
                w.Click("Auto_Read_bt");
                Assert.Equal("One,009,", Row(w, "AutoSeqTbl_dgv", 1).Substring(0, 8));
                w.Click("Auto_DisplayClear_bt");
                // Ticking Test_AutoRead_chk reads the same row again after a clear.
                w.Click("Test_AutoRead_chk");
                Assert.Equal("One,009,", Row(w, "AutoSeqTbl_dgv", 1).Substring(0, 8));

                // Clicking the write link box a second time still lets Auto_Write_bt update the
                // table row, which ends "One,009,010,".
                w.Click("Auto_STW_Wlink_chk");
                AutoTests.Pick(w, 10);
                w.Click("Auto_Insert_bt");
                w.Click("Auto_Write_bt");
                Assert.Equal("One,009,010,", Row(w, "AutoSeqTbl_dgv", 1).Substring(0, 12));
            }
        }

        [Fact]
        public void ZeroRepliesAreReadAsZero()
        {
            using (Window w = new Window())
            {
                // Conv_StwQueryData is private, so it is called by reflection on the form
                // instance.
                MethodInfo conv = typeof(MainForm).GetMethod("Conv_StwQueryData", BindingFlags.NonPublic | BindingFlags.Instance);
                // For selector 3, "000" gives "0"; for selector 1, "L=0" also gives "0".
                Assert.Equal("0", conv.Invoke(w.Form, new object[] { 3, "000" }));
                Assert.Equal("0", conv.Invoke(w.Form, new object[] { 1, "L=0" }));
            }
        }
    }
}
