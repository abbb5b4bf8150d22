/*
 * Checks automatic-sequence editing through the Window helpers. Steps are first written into the
 * manual tables with EditTests.WriteStep. They are then picked in ManuSelectTbl_dgv and inserted,
 * changed, deleted, cancelled, written, copied, pasted and cleared in AutoSeqTbl_dgv. Each result
 * is read back as one comma-joined row, and also from TestPgSeqTbl_dgv, which lists the pages of
 * the selected automatic row. FileTests also uses Pick, so both files share its 1-based step
 * numbering.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace STW_SequenceProg.Tests
{
    public class AutoTests
    {
        /// <summary>
        /// Calls Shown on the select table before moving its current cell to column 0 of row step -
        /// 1, so Pick(w, 3) selects the row of step 3.
        /// </summary>
        internal static void Pick(Window w, int step)
        {
            DataGridView g = w.Grid("ManuSelectTbl_dgv");
            w.Shown(g);
            g.CurrentCell = g[0, step - 1];
        }

        static string Row(Window w, int row)
        {
            // Joins columns 1 to 5 with commas: a row named Seq1 holding steps 3 and 5 reads
            // Seq1,003,005,, and an empty row reads ,,,,.
            string s = w.Cell("AutoSeqTbl_dgv", 1, row);
            for (int c = 2; c < 6; c++) s += "," + w.Cell("AutoSeqTbl_dgv", c, row);
            return s;
        }

        [Fact]
        public void SequenceIsEditedCancelledAndWritten()
        {
            using (Window w = new Window())
            {
                w.Choose("StwModelName_cmb", "9804");
                // WriteStep rows are 0-based, so rows 1, 2 and 4 hold steps 2, 3 and 5, the steps
                // picked below.
                EditTests.WriteStep(w, 1, "ACW", "Volt", "1");
                EditTests.WriteStep(w, 2, "IR", "Ins", "500");
                EditTests.WriteStep(w, 4, "GB", "Bond", "10");
                // Column 2 of row 0 is the first page, and the three inserts fill the pages in
                // turn: 002, 003, 005.
                w.Select("AutoSeqTbl_dgv", 2, 0);
                Pick(w, 2);
                w.Click("Auto_Insert_bt");
                Pick(w, 3);
                w.Click("Auto_Insert_bt");
                Pick(w, 5);
                w.Click("Auto_Insert_bt");
                Assert.Equal(",002,003,005,", Row(w, 0));
                // With column 3 selected, Change puts step 2 into that page and Delete removes it
                // again, shifting 005 one page left.
                w.Select("AutoSeqTbl_dgv", 3, 0);
                Pick(w, 2);
                w.Click("Auto_Change_bt");
                Assert.Equal(",002,002,005,", Row(w, 0));
                w.Click("Auto_Delete_bt");
                Assert.Equal(",002,005,,", Row(w, 0));
                w.Type("Auto_Name_txt", "Seq1");
                // Typing a name enables Cancel, and Cancel drops every unwritten change to the
                // row, the name included.
                Assert.True(w["Auto_Cannsel_bt"].Enabled);
                w.Click("Auto_Cannsel_bt");
                Assert.Equal(",,,,", Row(w, 0));
                Assert.Equal("", w["Auto_Name_txt"].Text);

                // These two inserts land on pages 1 and 2, as the later Seq1,003,005,, shows.
                Pick(w, 3);
                w.Click("Auto_Insert_bt");
                Pick(w, 5);
                w.Click("Auto_Insert_bt");
                w.Type("Auto_Name_txt", "Seq1");
                w.Click("Auto_Write_bt");
                // Selecting row 1 and then row 0 again reloads row 0, so the assert sees what
                // Write kept.
                w.Select("AutoSeqTbl_dgv", 2, 1);
                w.Select("AutoSeqTbl_dgv", 2, 0);
                Assert.Equal("Seq1,003,005,,", Row(w, 0));
                // Column 1 of TestPgSeqTbl_dgv holds the step number, column 4 the function and
                // column 5 the name; step 3 is the IR step written as Ins.
                Assert.Equal("003", w.Cell("TestPgSeqTbl_dgv", 1, 0));
                Assert.Equal("IR", w.Cell("TestPgSeqTbl_dgv", 4, 0));
                Assert.Equal("Ins", w.Cell("TestPgSeqTbl_dgv", 5, 0));
                Assert.Equal("GB", w.Cell("TestPgSeqTbl_dgv", 4, 1));
                // Under 9804 the GB page is white; after choosing 9802 it turns pink, and so does
                // the IR step in the select table (column 2 of row 2, step 3).
                Assert.Equal(Color.White, w.Grid("TestPgSeqTbl_dgv")[4, 1].Style.BackColor);
                w.Choose("StwModelName_cmb", "9802");
                Assert.Equal(Color.Pink, w.Grid("TestPgSeqTbl_dgv")[4, 1].Style.BackColor);
                Assert.Equal(Color.Pink, w.Grid("ManuSelectTbl_dgv")[2, 2].Style.BackColor);
                w.Select("AutoSeqTbl_dgv", 2, 0);
                // Delete All empties every page and the name of the selected row.
                w.Click("Auto_DeleteAll_bt");
                Assert.Equal(",,,,", Row(w, 0));
            }
        }

        [Fact]
        public void SequenceIsCopiedPastedAndCleared()
        {
            using (Window w = new Window())
            {
                w.Choose("StwModelName_cmb", "9804");
                // Row index 2 is automatic row 3, which the copy label below reports as #=003.
                w.Select("AutoSeqTbl_dgv", 2, 2);
                Pick(w, 7);
                w.Click("Auto_Insert_bt");
                Pick(w, 8);
                w.Click("Auto_Insert_bt");
                w.Type("Auto_Name_txt", "Copy");
                w.Click("Auto_Write_bt");
                w.Click("Auto_CopyRow_bt");
                Assert.Equal("#=003", w["Auto_CopyRow_lbl"].Text);
                // Pasting into row 5 copies the name and pages, and the page table then follows
                // row 5, with 008 as its second page.
                w.Select("AutoSeqTbl_dgv", 2, 5);
                w.Click("Auto_PasteRow_bt");
                Assert.Equal("Copy,007,008,,", Row(w, 5));
                Assert.Equal("008", w.Cell("TestPgSeqTbl_dgv", 1, 1));
                // Display Clear empties both rows but keeps the numbering column, which reads 006
                // for row 5.
                w.Click("Auto_DisplayClear_bt");
                Assert.Equal(",,,,", Row(w, 2));
                Assert.Equal(",,,,", Row(w, 5));
                Assert.Equal("006", w.Cell("AutoSeqTbl_dgv", 0, 5));
            }
        }
    }
}
