/*
 * Checks the form's opening state, how its grids follow form and view-size changes, and which
 * controls only appear in debug view.
 */
using System.Windows.Forms;
using Xunit;

namespace STW_SequenceProg.Tests
{
    public class WindowTests
    {
        [Fact]
        public void WindowOpensResizesAndShowsDebugControls()
        {
            using (Window w = new Window())
            {
                // Manual and automatic tables have 100 rows numbered with three digits from "001";
                // the test program table has 16 rows numbered without padding.
                Assert.Equal(100, w.Grid("ManuSeqEditTbl_dgv").RowCount);
                Assert.Equal("001", w.Cell("ManuSeqEditTbl_dgv", 0, 0));
                Assert.Equal("100", w.Cell("ManuSeqEditTbl_dgv", 0, 99));
                Assert.Equal("100", w.Cell("AutoSeqTbl_dgv", 0, 99));
                Assert.Equal(16, w.Grid("TestPgSeqTbl_dgv").RowCount);
                Assert.Equal("16", w.Cell("TestPgSeqTbl_dgv", 0, 15));
                Assert.Equal("-----", w["StwModelName_cmb"].Text);
                for (int i = 1; i <= 4; i++) Assert.Equal("-----", w["Set_ScanUnit" + i + "_cmb"].Text);

                int tab = w["MainControl_tab"].Height, edit = w["ManuSeqEditTbl_dgv"].Height, select = w["ManuSelectTbl_dgv"].Height;
                // DoEvents lets the layout run, so the tab and both manual grids each grow by the
                // same 120 pixels.
                w.Form.Height += 120;
                Application.DoEvents();
                Assert.Equal(tab + 120, w["MainControl_tab"].Height);
                Assert.Equal(edit + 120, w["ManuSeqEditTbl_dgv"].Height);
                Assert.Equal(select + 120, w["ManuSelectTbl_dgv"].Height);
                // The default size button restores the tab and edit grid heights measured before
                // the resize.
                w.Click("DefaultDispSize_bt");
                Assert.Equal(tab, w["MainControl_tab"].Height);
                Assert.Equal(edit, w["ManuSeqEditTbl_dgv"].Height);
                int auto = w["AutoSeqTbl_dgv"].Height;
                // The width-view check grows the automatic grid by the height of
                // ViewHight_Scale_lbl, and a second click takes that back.
                w.Click("SelectControl_WidthView_chk");
                Assert.Equal(auto + w["ViewHight_Scale_lbl"].Height, w["AutoSeqTbl_dgv"].Height);
                w.Click("SelectControl_WidthView_chk");
                Assert.Equal(auto, w["AutoSeqTbl_dgv"].Height);

                string[] debug = { "ManuSeqMainTbl_dgv", "AutoSeqOne_lst", "Auto_Name_lbl", "DebugLink_grp", "DebugFunc_grp", "Manu_STW_R_lbl" };
                // Each control name is passed as the assertion message, so a failure names the
                // control that was wrongly shown.
                foreach (string name in debug) Assert.False(w.Shown(w[name]), name);
                w.Click("DebugView_chk");
                foreach (string name in debug) Assert.True(w.Shown(w[name]), name);
                w.Click("DebugView_chk");
                Assert.False(w.Shown(w["DebugFunc_grp"]));
            }
        }
    }
}
