/*
 * Checks the manual-step editor. The tests cover which scanner channel boxes a chosen scanner unit
 * enables and what those boxes offer. They check how a step written from the editor appears in
 * ManuSeqEditTbl_dgv, ManuSeqMainTbl_dgv and ManuSelectTbl_dgv and is loaded back when its row is
 * selected, and how rows are copied, pasted and cleared. AutoTests and FileTests reuse WriteStep,
 * and ItemsExtension turns combo and list items into arrays for the asserts.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace STW_SequenceProg.Tests
{
    public class EditTests
    {
        // Writes a step from the editor into row `row` of the edit table
        internal static void WriteStep(Window w, int row, string func, string name, string setting)
        {
            // row is 0-based, so row 2 holds step 3; selecting column 1 of it loads that row into
            // the editor before the new values are set.
            w.Select("ManuSeqEditTbl_dgv", 1, row);
            w.Choose("Edit_Function_cmb", func);
            // The name is assigned straight to Text, while the setting goes through Type, which in
            // these tests yields the formatted value, such as 1.500 for 1.5.
            w.Get<TextBox>("Edit_Name_txt").Text = name;
            w.Type("Edit_Setting_txt", setting);
            // Write stores the editor values into the row selected above.
            w.Click("Edit_Write_bt");
        }

        [Fact]
        public void ScannerUnitsEnableTheirChannels()
        {
            using (Window w = new Window())
            {
                // Before a model is chosen, a scanner unit enables nothing; after 9804 and unit 2,
                // Edit_Scan11_cmb, Edit_Scan18_cmb and Edit_ScanAllx01_bt are enabled.
                w.Choose("Set_ScanUnit1_cmb", "S1");
                Assert.False(w["Edit_Scan11_cmb"].Enabled);
                w.Choose("StwModelName_cmb", "9804");
                w.Choose("Set_ScanUnit2_cmb", "S2");
                Assert.True(w["Edit_Scan11_cmb"].Enabled && w["Edit_Scan18_cmb"].Enabled && w["Edit_ScanAllx01_bt"].Enabled);
                // Edit_Scan17_cmb offers H, L and x, but Edit_Scan28_cmb offers only G and x.
                Assert.Equal(new object[] { "H", "L", "x" }, w.Get<ComboBox>("Edit_Scan17_cmb").Items.Cast());
                Assert.Equal(new object[] { "G", "x" }, w.Get<ComboBox>("Edit_Scan28_cmb").Items.Cast());
                // Column 21 of the edit table and column 23 of the page table turn DarkBlue, while
                // Edit_Scan31_cmb stays disabled.
                Assert.Equal(Color.DarkBlue, w.Grid("ManuSeqEditTbl_dgv")[21, 0].Style.ForeColor);
                Assert.Equal(Color.DarkBlue, w.Grid("TestPgSeqTbl_dgv")[23, 0].Style.ForeColor);
                Assert.False(w["Edit_Scan31_cmb"].Enabled);
                // Choosing ----- for unit 2 disables its boxes and its all-x button again and
                // greys column 11 of the select table.
                w.Choose("Set_ScanUnit2_cmb", "-----");
                Assert.False(w["Edit_Scan21_cmb"].Enabled || w["Edit_ScanAllx02_bt"].Enabled);
                Assert.Equal(Color.DarkGray, w.Grid("ManuSelectTbl_dgv")[11, 0].Style.ForeColor);
            }
        }

        [Fact]
        public void StepIsWrittenIntoTheTablesAndLoadedBack()
        {
            using (Window w = new Window())
            {
                w.Choose("StwModelName_cmb", "9804");
                w.Choose("Set_ScanUnit1_cmb", "S1");
                // Row 1 holds step 2; the H on Edit_Scan11_cmb and the L on Edit_Scan12_cmb become
                // the first two letters of HLxxxxxx below.
                w.Select("ManuSeqEditTbl_dgv", 1, 1);
                w.Choose("Edit_Function_cmb", "ACW");
                w.Get<TextBox>("Edit_Name_txt").Text = "Step2";
                w.Type("Edit_Setting_txt", "1.5");
                w.Choose("Edit_Scan11_cmb", "H");
                w.Choose("Edit_Scan12_cmb", "L");
                w.Click("Edit_Write_bt");
                WriteStep(w, 2, "GB", "Step3", "20");

                Assert.Equal("ACW", w.Cell("ManuSeqEditTbl_dgv", 2, 1));
                // The ACW setting 1.5 is stored as 1.500 in column 4 of the main table; column 20
                // holds the scanner letters, and column 21 stays empty.
                Assert.Equal("1.500", w.Cell("ManuSeqMainTbl_dgv", 4, 1));
                Assert.Equal("HLxxxxxx", w.Cell("ManuSeqMainTbl_dgv", 20, 1));
                Assert.Equal("", w.Cell("ManuSeqMainTbl_dgv", 21, 1));
                Assert.Equal("Step2", w.Cell("ManuSelectTbl_dgv", 1, 1));
                Assert.Equal("GB", w.Cell("ManuSelectTbl_dgv", 2, 2));
                // The GB setting 20 gets two decimals, 20.00, with the unit [A] in the next
                // column, while ACW got three decimals.
                Assert.Equal("20.00", w.Cell("ManuSeqEditTbl_dgv", 4, 2));
                Assert.Equal("[A]", w.Cell("ManuSeqEditTbl_dgv", 5, 2));

                // Row 5 was never written, so after the move and the Edit_AutoRead_chk click its
                // function cell is empty, and selecting it shows ----- in the editor.
                w.Move("ManuSeqEditTbl_dgv", 5, Keys.Enter);
                w.Click("Edit_AutoRead_chk");
                Assert.Equal("", w.Cell("ManuSeqEditTbl_dgv", 2, 5));
                w.Select("ManuSeqEditTbl_dgv", 1, 5);
                Assert.Equal("-----", w["Edit_Function_cmb"].Text);
                // Reselecting row 1 reloads the function, name, setting and scanner choice into
                // the editor.
                w.Select("ManuSeqEditTbl_dgv", 1, 1);
                Assert.Equal("ACW", w["Edit_Function_cmb"].Text);
                Assert.Equal("Step2", w["Edit_Name_txt"].Text);
                Assert.Equal("1.500", w["Edit_Setting_txt"].Text);
                Assert.Equal("L", w["Edit_Scan12_cmb"].Text);
            }
        }

        [Fact]
        public void StepIsCopiedPastedAndCleared()
        {
            using (Window w = new Window())
            {
                w.Choose("StwModelName_cmb", "9804");
                WriteStep(w, 0, "DCW", "First", "2");
                WriteStep(w, 1, "IR", "Second", "250");
                w.Select("ManuSeqEditTbl_dgv", 1, 0);
                // The label shows the 1-based row, #=001 for row 0; Paste stays disabled while the
                // copied row is still the selected one.
                w.Click("Edit_CopyRow_bt");
                Assert.Equal("#=001", w["Edit_CopyRow_lbl"].Text);
                Assert.False(w["Edit_PasteRow_bt"].Enabled);
                w.Select("ManuSeqEditTbl_dgv", 1, 1);
                // Pasting into row 1 replaces step 2 with a copy of step 1 in every table and in
                // the editor; the 2 typed for DCW reads 2.000.
                w.Click("Edit_PasteRow_bt");
                Assert.Equal("DCW", w.Cell("ManuSeqMainTbl_dgv", 2, 1));
                Assert.Equal("First", w.Cell("ManuSelectTbl_dgv", 1, 1));
                Assert.Equal("2.000", w["Edit_Setting_txt"].Text);
                Assert.Equal("2.000", w.Cell("ManuSeqEditTbl_dgv", 4, 1));

                // Display Clear empties the function cells checked here but keeps the numbering
                // column, which reads 002 for row 1.
                w.Click("Edit_DisplayClear_bt");
                Assert.Equal("", w.Cell("ManuSeqEditTbl_dgv", 2, 0) + w.Cell("ManuSeqMainTbl_dgv", 2, 1) + w.Cell("ManuSelectTbl_dgv", 2, 1));
                Assert.Equal("002", w.Cell("ManuSeqEditTbl_dgv", 0, 1));
            }
        }
    }

    /// <summary>
    /// Copies the items of a non-generic IList, such as ComboBox.Items or ListBox.Items, into an
    /// object array so Assert.Equal and Assert.Contains can take them. A call without a type
    /// argument binds here; Cast&lt;object&gt;() in RatingTests is the LINQ method.
    /// </summary>
    static class ItemsExtension
    {
        public static object[] Cast(this System.Collections.IList items)
        {
            object[] a = new object[items.Count];
            items.CopyTo(a, 0);
            return a;
        }
    }
}
