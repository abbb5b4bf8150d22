/*
 * Checks the connect path against a simulated tester: each test opens a Window, connects a Tester
 * built from an identity reply (and, when given, a scan-unit reply), then checks labels, combo
 * boxes and which groups are enabled. A tester whose identity does not fit the expected form must
 * leave the form disconnected. Further tests cover link-range tinting of the grids, the debug
 * buttons that fake a connection, and the tester error query.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.IO.Ports;
using System.Windows.Forms;
using Xunit;

namespace STW_SequenceProg.Tests
{
    public class TesterTests
    {
        [Fact]
        public void OpenShowsTheTesterAndCloseUnlocks()
        {
            // The assertions below trace the second reply "2,0,1,0" to the four unit combos: 2
            // becomes "S2", 0 becomes "-----" and 1 becomes "S1".
            using (Tester t = new Tester("STW-9904,AB1234,V2.10", "2,0,1,0"))
            using (Tester other = new Tester("XYZ-1000,1,1"))
            using (Window w = new Window())
            {
                // The link type and rate must be chosen before Connect, because the port's
                // BaudRate is checked against the list selection after connecting.
                w.Click("Rs232cConnect_rd");
                w.Get<ListBox>("RateConnect_lst").SelectedItem = "19200";
                t.Connect(w);
                Assert.Equal("STW-9904", w["Search_StwName_lbl"].Text);
                Assert.Equal("AB1234", w["Search_StwSerial_lbl"].Text);
                Assert.Equal("V2.10", w["Search_StwVer_lbl"].Text);
                Assert.Equal(19200, w.Get<SerialPort>("serialPort1").BaudRate);
                // The model combo holds only the digits after "STW-" in the identity reply.
                Assert.Equal("9904", w["StwModelName_cmb"].Text);
                Assert.Equal(new[] { "S2", "-----", "S1", "-----" }, new[] { 1, 2, 3, 4 }.Select(i => w["Set_ScanUnit" + i + "_cmb"].Text));
                Assert.Equal("S2", w["Search_ScanNo1_lbl"].Text);
                Assert.True(w["StwLinkSetting_grp"].Enabled);
                // While connected, unit selection and port search stay locked, and closing the
                // port reverses all four enabled states.
                Assert.False(w["UnitSel_grp"].Enabled || w["ComPortSearch_bt"].Enabled);
                w.Click("ComPort_Close_bt");
                Assert.True(w["UnitSel_grp"].Enabled && w["ComPortSearch_bt"].Enabled);
                Assert.False(w["StwLinkSetting_grp"].Enabled || w["ComPort_Close_bt"].Enabled);

                List<string> shown = new List<string>();
                // Message texts raised during the next connect are collected into shown, so the
                // rejection can be checked by its text.
                Window.Answer(Window.Message(shown));
                other.Connect(w);
                Assert.Contains("STW", shown[0]);
                // After the rejected identity, neither the close button nor the link settings are
                // enabled.
                Assert.False(w["ComPort_Close_bt"].Enabled || w["StwLinkSetting_grp"].Enabled);

                // Column 2 holds the function, so reconnecting must leave row 5's function blank
                // even after an edit and a page move.
                EditTests.WriteStep(w, 1, "ACW", "Two", "1");
                w.Move("ManuSeqEditTbl_dgv", 5, Keys.PageDown);
                t.Connect(w);
                Assert.Equal("", w.Cell("ManuSeqEditTbl_dgv", 2, 5));
            }
        }

        /// <summary>
        /// With 100 rows, selecting all links gives "1 - 100". Reversed bounds are ordered for
        /// display: start 30 and end 10 show "10 - 30", and zero-based rows 9 to 29 (steps 10 to
        /// 30) take the tint while rows 8 and 30 stay white.
        /// </summary>
        [Fact]
        public void LinkRangesSetTheLabelAndTint()
        {
            using (Tester t = new Tester())
            using (Window w = new Window())
            {
                t.Connect(w);
                w.Click("STW_AllLink_chk");
                Assert.True(w.Get<CheckBox>("Manu_STW_Wlink_chk").Checked && w.Get<CheckBox>("Auto_STW_Rlink_chk").Checked);
                Assert.Equal("1 - 100", w["Manu_STW_Num_lbl"].Text);
                w.Click("Manu_STW_No2_rd");
                w.Get<NumericUpDown>("Manu_STW_No2S_num").Value = 30;
                w.Get<NumericUpDown>("Manu_STW_No2E_num").Value = 10;
                Assert.Equal("10 - 30", w["Manu_STW_Num_lbl"].Text);
                DataGridView edit = w.Grid("ManuSeqEditTbl_dgv");
                // The tint colour is read from DebugView_chk, so the test follows whatever back
                // colour that control uses.
                Color tint = w["DebugView_chk"].BackColor;
                Assert.Equal(new[] { Color.White, tint, tint, Color.White }, new[] { 8, 9, 29, 30 }.Select(r => edit[0, r].Style.BackColor));
                w.Click("Auto_STW_No3_rd");
                w.Get<NumericUpDown>("Auto_STW_No3S_num").Value = 5;
                // Only a start is set on range 3, so the end stays at 100 and row 4 (step 5) is
                // tinted.
                Assert.Equal("5 - 100", w["Auto_STW_Num_lbl"].Text);
                Assert.Equal(tint, w.Grid("AutoSeqTbl_dgv")[0, 4].Style.BackColor);
                // Clearing both manual link boxes removes the tint again.
                w.Click("Manu_STW_Rlink_chk");
                w.Click("Manu_STW_Wlink_chk");
                Assert.Equal(Color.White, edit[0, 9].Style.BackColor);
            }
        }

        /// <summary>
        /// DebugSet_01_bt toggles: the first click sets the connected state with model "9803" and
        /// unit 2 "S2", the second restores "-----" and unlocks unit selection. DebugSet_02_bt also
        /// connects and disables the open button.
        /// </summary>
        [Fact]
        public void DebugButtonsSetAndTakeBackTheConnectedState()
        {
            using (Window w = new Window())
            {
                w.Click("DebugView_chk");
                w.Click("DebugSet_01_bt");
                Assert.True(w["StwLinkSetting_grp"].Enabled && w["ComPort_Close_bt"].Enabled);
                Assert.False(w["UnitSel_grp"].Enabled);
                Assert.Equal("9803", w["StwModelName_cmb"].Text);
                Assert.Equal("S2", w["Set_ScanUnit2_cmb"].Text);
                w.Click("DebugSet_01_bt");
                Assert.False(w["StwLinkSetting_grp"].Enabled || w["ComPort_Close_bt"].Enabled);
                Assert.True(w["UnitSel_grp"].Enabled);
                Assert.Equal("-----", w["StwModelName_cmb"].Text);
                w.Click("DebugSet_02_bt");
                Assert.Equal("9803", w["StwModelName_cmb"].Text);
                Assert.True(w["ComPort_Close_bt"].Enabled);
                Assert.False(w["UnitSel_grp"].Enabled || w["ComPort_Open_bt"].Enabled);
            }
        }

        [Fact]
        public void ErrorCheckShowsAndClearsTheTestersError()
        {
            using (Tester t = new Tester())
            using (Window w = new Window())
            {
                t.Connect(w);
                // An unknown command is written straight to the port to make the tester record an
                // error.
                w.Get<SerialPort>("serialPort1").WriteLine("MANU:BOGUS 1");
                w.Click("ErrorChecking_bt");
                // The label shows the tester's reply as received, leading space included. After
                // ClearError_bt a fresh check reports "+0" with no error.
                Assert.Equal(" -113,\"Undefined header\"", w["ErrorText_lbl"].Text);
                w.Click("ClearError_bt");
                Assert.Equal("", w["ErrorText_lbl"].Text);
                w.Click("ErrorChecking_bt");
                Assert.Equal(" +0,\"No error\"", w["ErrorText_lbl"].Text);
            }
        }
    }
}
