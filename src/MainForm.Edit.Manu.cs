/*
 * Keeps the manual sequence data in step across three grids: the main table ManuSeqMainTbl_dgv,
 * the edit table ManuSeqEditTbl_dgv and the select table ManuSelectTbl_dgv. The auto test pattern
 * table is also fed from the main table. In the edit and select tables, column 0 holds a 1-based
 * number pointing to main row number-1, and s_ManuSelAddr holds the 0-based main index of the edit
 * table's selected row. Moving the edit cursor commits pending edits, optionally reads the step
 * from the instrument, fills the edit fields, and copies the main row to every view showing it.
 * Other members recolour cells by model support and scanner setting, set read/write buttons from
 * the check boxes, clear the display, and copy one main row onto another.
 */
using System;
using System.Windows.Forms;
using System.IO.Ports;
using System.Drawing;

namespace STW_SequenceProg
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// テーブルデータをもとにマニュアルシークエンスのマニュアル選択テーブルにデータをコピーする
        /// </summary>
        /// <param name="no"></param>
        /// <param name="sno"></param>
        /// <param name="wr"></param>
        private void Edit_Copy2ManuSelectTbl(int no, int sno, bool wr)
        {
            // The select row is emptied first, so a row skipped by the check below is left blank
            // instead of keeping old data.
            for (int c = 1; c < ManuSelectTbl_dgv.Columns.Count; c++)
            {
                ManuSelectTbl_dgv[c, sno].Value = null;
            }
            string md;
            md = Get_GridViewStr("MANU_MODE", no, ManuSeqMainTbl_dgv);
            // A row whose mode is s_StwNoneName is copied only when wr is true.
            // ManuSeq_Main2AllTable passes true; ManuSeqTableDataCopy passes false.
            if ((md != s_StwNoneName)||(wr))
            {
                ManuSelectTbl_dgv["SEL_NAME", sno].Value = Get_GridViewStr("MANU_NAME", no, ManuSeqMainTbl_dgv);
                ManuSelectTbl_dgv["SEL_MODE", sno].Value = md;
                ManuSelectTbl_dgv["SEL_SETTING", sno].Value = Get_GridViewStr("MANU_SETTING", no, ManuSeqMainTbl_dgv);
                ManuSelectTbl_dgv["SEL_REF", sno].Value = Get_GridViewStr("MANU_REF", no, ManuSeqMainTbl_dgv);
                ManuSelectTbl_dgv["SEL_SUNIT", sno].Value = Get_GridViewStr("MANU_SUNIT", no, ManuSeqMainTbl_dgv);
                ManuSelectTbl_dgv["SEL_RAMP", sno].Value = Get_GridViewStr("MANU_RAMP", no, ManuSeqMainTbl_dgv);
                ManuSelectTbl_dgv["SEL_RUNIT", sno].Value = Get_GridViewStr("MANU_RUNIT", no, ManuSeqMainTbl_dgv);
                ManuSelectTbl_dgv["SEL_FREQ", sno].Value = Get_GridViewStr("MANU_FREQ", no, ManuSeqMainTbl_dgv);
                ManuSelectTbl_dgv["SEL_S01", sno].Value = Get_GridViewStr("MANU_S01", no, ManuSeqMainTbl_dgv);
                ManuSelectTbl_dgv["SEL_S02", sno].Value = Get_GridViewStr("MANU_S02", no, ManuSeqMainTbl_dgv);
                ManuSelectTbl_dgv["SEL_S03", sno].Value = Get_GridViewStr("MANU_S03", no, ManuSeqMainTbl_dgv);
                ManuSelectTbl_dgv["SEL_S04", sno].Value = Get_GridViewStr("MANU_S04", no, ManuSeqMainTbl_dgv);
            }
            // The mode colour is refreshed even for a row left blank.
            ManuSelectTbl_dgv["SEL_MODE", sno].Style.BackColor = ManuSeqModeChkColor(no);
        }

        /// <summary>
        /// マニュアルシークエンスのソフト編集テーブルのKeyUpイベントハンドラ
        /// カーソルキーを操作時に編集データの更新とカーソルで選択先STWからデータを
        /// 読み込んで反映するする
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ManuSeqEditTbl_dgv_KeyUp(object sender, KeyEventArgs e)
        {
            // Only the Up and Down arrow keys move the row cursor, so only they commit the edit and
            // reload.
            switch (e.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                    ManuSeqChangeCursolDataUpdate();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// マニュアルシークエンスのソフト編集テーブルのMouseClickイベントハンドラ
        /// 編集データの更新とデータの反映を更するする
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ManuSeqEditTbl_dgv_MouseClick(object sender, MouseEventArgs e)
        {
            ManuSeqChangeCursolDataUpdate();
        }

        /// <summary>
        /// 選択カーソルを行インデックスを計算して保存する
        /// </summary>
        private void Set_ManuSelAddr()
        {
            // A negative result means no row is selected, and s_ManuSelAddr keeps its previous
            // value.
            int mn = SelectDataGridViewRow(ManuSeqEditTbl_dgv);
            if (0 <= mn)
            {
                // Column 0 holds the 1-based number, so "12" gives s_ManuSelAddr 11.
                s_ManuSelAddr = int.Parse(ManuSeqEditTbl_dgv[0, mn].Value.ToString()) - 1;
            }
        }

        /// <summary>
        /// 編集データの更新とSTWから読み込みデータを反映する
        /// </summary>
        private void ManuSeqChangeCursolDataUpdate()
        {
            // Runs while s_ManuSelAddr still holds the previously selected step, before
            // Set_ManuSelAddr moves it to the new row. The flag is true only when automatic write
            // is both checked and enabled.
            Edit_WriteDataSet(Edit_AutoWrite_chk.Checked && Edit_AutoWrite_chk.Enabled);
            Set_ManuSelAddr();
            // With automatic read on, the device data is fetched and the edit fields are loaded
            // for the new row before the tables are refreshed.
            if (Edit_AutoRead_chk.Checked)
            {
                Manu_STW_RlinkDataGet();
                Edit_SelectDataWorkSet(Edit_SelectDataNo());
            }
            // Copies the selected main row into the edit table row the cursor is on.
            ManuSeqTableDataCopy(s_ManuSelAddr, SelectDataGridViewRow(ManuSeqEditTbl_dgv));
            Edit_TextDataCheck();
            Edit_EnableTextBox();
            // Paste is re-checked because s_ManuSelAddr may have changed.
            Edit_PasteButtonCheck();
        }

        /// <summary>
        /// 現在選択broの番号を元にSTWからデータを読み込んで反映する
        /// </summary>
        private void ManuSeqNowCursolDataUpdate()
        {
            // The address is recomputed from the current cursor, which a key other than Up or Down
            // may have moved, so the step read is the one shown in the selected row.
            Set_ManuSelAddr();
            Manu_STW_RlinkDataGet();
            Manu_ReadStwData(s_ManuSelAddr, SelectDataGridViewRow(ManuSeqEditTbl_dgv));
        }


        /// <summary>
        /// 編集ファンクしょントテーブルの行を反映する
        /// </summary>
        /// <param name="no"></param>
        /// <param name="en"></param>
        private void ManuSeqTableDataCopy(int no, int en)
        {
            // A -1 from a missing selection ends here, with nothing copied.
            if (no < 0)
            {
                return;
            }

            // マニュアル編集テーブルにSTW名と同じデータをコピー
            ManuSeq_Main2Edit(no, en);

            string mn;
            mn = Get_GridViewStr("MANU_NO", no, ManuSeqMainTbl_dgv);
            // Refreshes each of the 100 select rows whose SEL_NO equals this step's MANU_NO, with
            // wr false, so a none-mode step leaves them blank. Main row 4 with MANU_NO "5" updates
            // every select row numbered "5".
            for (int r = 0; r < 100; r++)
            {
                if (mn == Get_GridViewStr("SEL_NO", r, ManuSelectTbl_dgv))
                {
                    Edit_Copy2ManuSelectTbl(no, r, false);
                }
            }

            // オートシーケンスのテストパターンテーブルにコピー
            Auto_TestPgSeqTbl_DataSet();
        }




        /// <summary>
        /// 選択データをSTWから読み込んで反映する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Edit_Read_bt_Click(object sender, EventArgs e)
        {
            // As in ManuSeqNowCursolDataUpdate, the address is recomputed from the current cursor
            // before reading.
            Set_ManuSelAddr();
            Manu_STW_RlinkDataGet();
            Manu_ReadStwData(s_ManuSelAddr, SelectDataGridViewRow(ManuSeqEditTbl_dgv));
        }


        /// <summary>
        /// 指定データを読み込んで反映する
        /// </summary>
        /// <param name="no"></param>
        private void Manu_ReadStwData(int no, int en)
        {
            // Fills the edit fields first, then the tables, then runs the text check and the field
            // enabling.
            Edit_SelectDataWorkSet(no);
            ManuSeqTableDataCopy(no, en);
            Edit_TextDataCheck();
            Edit_EnableTextBox();
        }

        /// <summary>
        /// 選択行番号
        /// </summary>
        /// <returns></returns>
        private int Edit_SelectDataNo()
        {
            // Returns -1 with no selection; otherwise returns the 0-based main index from column
            // 0, the form Edit_SelectDataWorkSet expects.
            int mn = SelectDataGridViewRow(ManuSeqEditTbl_dgv);
            if (mn < 0)
            {
                return -1;
            }
            return (int.Parse(ManuSeqEditTbl_dgv[0, mn].Value.ToString()) - 1);
        }

        /// <summary>
        /// マニュアルシークエンスのテーブルのデータを編集キャッシュにコピーして編集欄に反映する
        /// </summary>
        private void Edit_SelectDataWorkSet(int no)
        {
            // A negative index leaves the edit fields as they are.
            if (no < 0)
            {
                return;
            }

            // Modeデータ取得
            string md;
            // An empty mode counts as s_StwNoneName.
            md = Get_GridViewStr("MANU_MODE", no, ManuSeqMainTbl_dgv);
            if (md == "")
            {
                md = s_StwNoneName;
            }

            // コンボボックスをデフォにして設定値をもどす
            Edit_UtilArc_cmb.SelectedIndex = 0;
            // All utility combos return to index 0 first. Combos the row leaves blank, or the
            // chosen function skips, then show that default.
            Edit_UtilPass_cmb.SelectedIndex = 0;
            Edit_UtilFail_cmb.SelectedIndex = 0;
            Edit_UtilHold_cmb.SelectedIndex = 0;
            Edit_UtilGnd_cmb.SelectedIndex = 0;

            // A function code above s_StwModelType is shown as none; ManuSeqModeChkColor applies
            // the same test to colour cells pink.
            if (s_StwModelType < StwRatingTable.Get_FunctionCode(md))
            {
                md = s_StwNoneName;
            }

            Edit_Function_cmb.Text = md;

            // The name is cleared and refilled only for a real function; the other fields below
            // are set only in that case.
            Edit_Name_txt.Text = "";
            if (Edit_Function_cmb.Text != s_StwNoneName)
            {
                Edit_Name_txt.Text = Get_GridViewStr("MANU_NAME", no, ManuSeqMainTbl_dgv).Trim();
                Edit_Setting_txt.Text = Get_GridViewStr("MANU_SETTING", no, ManuSeqMainTbl_dgv);
                Edit_Setting_lbl.Text = Get_GridViewStr("MANU_SUNIT", no, ManuSeqMainTbl_dgv);
                Edit_REF_txt.Text = Get_GridViewStr("MANU_REF", no, ManuSeqMainTbl_dgv);
                Edit_High_txt.Text = Get_GridViewStr("MANU_HIGH", no, ManuSeqMainTbl_dgv);
                Edit_Low_txt.Text = Get_GridViewStr("MANU_LOW", no, ManuSeqMainTbl_dgv);
                Edit_REF_lbl.Text = Get_GridViewStr("MANU_RUNIT", no, ManuSeqMainTbl_dgv);
                Edit_Time_txt.Text = Get_GridViewStr("MANU_TIME", no, ManuSeqMainTbl_dgv);
                Edit_Ramp_txt.Text = Get_GridViewStr("MANU_RAMP", no, ManuSeqMainTbl_dgv);
                Set_Edit_UtilCombo("MANU_U_PASS", no, Edit_UtilPass_cmb);
                Set_Edit_UtilCombo("MANU_U_FAIL", no, Edit_UtilFail_cmb);
                Set_Edit_UtilCombo("MANU_U_HOLD", no, Edit_UtilHold_cmb);
            }
            // Frequency is loaded only for ACW and GB. The ARC value and the ARC and ground
            // utility combos are loaded only for ACW and DCW.
            if ((Edit_Function_cmb.Text == s_StwFuncACW) || (Edit_Function_cmb.Text == s_StwFuncGB))
            {
                Edit_Freq_cmb.Text = Get_GridViewStr("MANU_FREQ", no, ManuSeqMainTbl_dgv);
            }
            if ((Edit_Function_cmb.Text == s_StwFuncACW) || (Edit_Function_cmb.Text == s_StwFuncDCW))
            { 
                Edit_ARC_txt.Text = Get_GridViewStr("MANU_ARC", no, ManuSeqMainTbl_dgv);
                Set_Edit_UtilCombo("MANU_U_ARC", no, Edit_UtilArc_cmb);
                Set_Edit_UtilCombo("MANU_U_GRD", no, Edit_UtilGnd_cmb);
            }
            // ScanAll リスト反映
            if (Edit_ScanAllx01_bt.Enabled)
            {
                // Each scan unit 0 to 3 is loaded from its MANU_S0x column only while the matching
                // ScanAll button is enabled.
                Edit_Set_ScanUnitData(0, "MANU_S01", no);
            }
            if (Edit_ScanAllx02_bt.Enabled)
            {
                Edit_Set_ScanUnitData(1, "MANU_S02", no);
            }
            if (Edit_ScanAllx03_bt.Enabled)
            {
                Edit_Set_ScanUnitData(2, "MANU_S03", no);
            }
            if (Edit_ScanAllx04_bt.Enabled)
            {
                Edit_Set_ScanUnitData(3, "MANU_S04", no);
            }
        }

        /// <summary>
        /// コンボボックスにユーティリティが入力されていた時のみ設定値を入れる
        /// </summary>
        /// <param name="str"></param>
        /// <param name="no"></param>
        /// <param name="cmb"></param>
        private void Set_Edit_UtilCombo(string str, int no, ComboBox cmb)
        {
            string sw;
            sw = Get_GridViewStr(str, no, ManuSeqMainTbl_dgv);
            // Only text longer than one character is written. Shorter values leave the combo at
            // the index 0 set by Edit_SelectDataWorkSet.
            if (1 < sw.Length)
            {
                cmb.Text = sw;
            }
        }



        /// <summary>
        /// マニュアルシークエンス表に表示しているデータを編集表にコピーする
        /// </summary>
        /// <param name="mn"></param>
        /// <param name="en"></param>
        private void ManuSeq_Main2Edit(int mn, int en)
        {
            // MAIN Table 番号をコピー
            for (int c = 1; c < ManuSeqMainTbl_dgv.Columns.Count; c++)
            {
                // Copies cell values column by column from 1 on, so column 0 keeps the edit
                // table's own number. Both tables are indexed with the main table's column count.
                ManuSeqEditTbl_dgv[c, en].Value = ManuSeqMainTbl_dgv[c, mn].Value;
            }
            // Column 2 of the edit table receives the mode colour.
            ManuSeqEditTbl_dgv[2, en].Style.BackColor = ManuSeqModeChkColor(mn);
        }

        /// <summary>
        ///  機種型番と機能が一致しているかを判定
        /// </summary>
        /// <param name="mn"></param>
        /// <returns></returns>
        private Color ManuSeqModeChkColor(int mn)
        {
            // The mode text is turned into a function code by StwRatingTable.Get_FunctionCode. A
            // code above s_StwModelType gives pink; anything else, including an empty mode, goes
            // through the same comparison.
            if (s_StwModelType < StwRatingTable.Get_FunctionCode(Get_GridViewStr("MANU_MODE", mn, ManuSeqMainTbl_dgv)))
            {
                return Color.Pink;
            }
            return Color.White;
        }

        /// <summary>
        /// 編集テーブル内の全てのセルの色をモデルに応じた色に変更する
        /// </summary>
        private void AllTableModeColorSet()
        {
            // Recolouring is skipped while s_ChangeDisable_flag is set.
            if (s_ChangeDisable_flag)
            {
                return;
            }

            // 編集テーブルとマニュアル選択テーブルの色を変更
            {
                int mn;
                for (int r = 0; r < 100; r++)
                {
                    // Each of the 100 rows needs a numeric column 0, or int.Parse throws. The
                    // number minus one selects the main row whose mode decides the colour.
                    mn = int.Parse(ManuSeqEditTbl_dgv[0, r].Value.ToString()) - 1;
                    ManuSeqEditTbl_dgv[2, r].Style.BackColor = ManuSeqModeChkColor(mn);
                }
                for (int r = 0; r < 100; r++)
                {
                    mn = int.Parse(ManuSelectTbl_dgv["SEL_NO", r].Value.ToString()) - 1;
                    ManuSelectTbl_dgv["SEL_MODE", r].Style.BackColor = ManuSeqModeChkColor(mn);
                }
            }

            // 自動テストのパターンテーブルの色を変更
            {
                string ck;
                int mn;
                for (int r = 0; r < s_StepMax; r++)
                {
                    ck = Get_GridViewStr("TEST_STEP", r, TestPgSeqTbl_dgv);
                    // Empty pattern steps have no main row, so they are set to white and skipped.
                    if (ck == "")
                    {
                        TestPgSeqTbl_dgv["TEST_MODE", r].Style.BackColor = Color.White;
                        continue;
                    }
                    mn = int.Parse(ck) - 1;
                    TestPgSeqTbl_dgv["TEST_MODE", r].Style.BackColor = ManuSeqModeChkColor(mn);
                }
            }
        }

        /// <summary>
        /// 編集テーブル内の全てのセルの色を指定index部スキャナが接続されてるかで変更する
        /// </summary>
        private void AllTableScannerColorSet(int unit)
        {
            if (s_ChangeDisable_flag)
            {
                return;
            }

            // Dark grey when no scanner is set for this unit or no model is chosen; dark blue
            // otherwise.
            Color cl = ((s_Set_ScanUnit_cmb[unit].Text == s_StwNoneName) || (StwModelName_cmb.Text == s_StwNoneName)) ? Color.DarkGray : Color.DarkBlue;

            // 編集テーブルとマニュアル選択テーブルの色を変更
            for (int r = 0; r < 100; r++)
            {
                // The scanner columns are 20+unit in the edit table, 10+unit in the select table
                // and 22+unit in the pattern table.
                ManuSeqEditTbl_dgv[20 + unit, r].Style.ForeColor = cl;
            }
            for (int r = 0; r < 100; r++)
            {
                ManuSelectTbl_dgv[10 + unit, r].Style.ForeColor = cl;
            }
            // 自動テストのパターンテーブルの色を変更
            for (int r = 0; r < s_StepMax; r++)
            {
                TestPgSeqTbl_dgv[22 + unit, r].Style.ForeColor = cl;
            }
        }

        /// <summary>
        /// 編集テーブル内の全セルに色を変更する
        /// </summary>
        private void ManuSeq_Main2AllTable()
        {
            int mn = 0;
            // The edit fields are reloaded from the selected row before the tables are refilled.
            Edit_SelectDataWorkSet(Edit_SelectDataNo());

            // 編集テーブルのデータをセット
            for (int r = 0; r < 100; r++)
            {
                // Each edit row is refilled from main row number-1.
                mn = int.Parse(ManuSeqEditTbl_dgv[0, r].Value.ToString()) - 1;
                ManuSeq_Main2Edit(mn, r);
            }
            //  選択テーブルのデータをセット
            for (int r = 0; r < 100; r++)
            {
                mn = int.Parse(ManuSelectTbl_dgv[0, r].Value.ToString()) - 1;
                // With wr true, even rows whose mode is s_StwNoneName are copied.
                Edit_Copy2ManuSelectTbl(mn, r, true);
            }
            // パターンテーブルのデータをセット
            Auto_StepEditModeSetting();
        }
        #region // Edit Reg事前Read/Write
        /// <summary>
        /// 手動STW読込みチェックボックス
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Edit_AutoRead_chk_CheckedChanged(object sender, EventArgs e)
        {
            // Returns before the button update, unlike the write box handler.
            if (s_ChangeDisable_flag)
            {
                return;
            }
            Edit_AutoReadChk_buttonSet();
            if (Edit_AutoRead_chk.Checked)
            {
                // Turning automatic read on reads the selected step at once.
                ManuSeqNowCursolDataUpdate();
            }
        }

        /// <summary>
        /// 手動STW書込みチェックボックス
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Edit_AutoWrite_chk_CheckedChanged(object sender, EventArgs e)
        {
            Edit_AutoReadChk_buttonSet();
        }

        /// <summary>
        /// 手動STW読込みチェックボックスのON/OFFの値により読出/書込みボタンの有効と選択を変更
        /// 自動シークエンス用のボタンも同時に変更
        /// </summary>
        private void Edit_AutoReadChk_buttonSet()
        {
            // 機種の選択有無により有効に変更
            bool enable = (StwModelName_cmb.Text != s_StwNoneName) ? true : false;

            // Without a chosen model, the read box and both buttons are disabled.
            Edit_AutoRead_chk.Enabled = enable;
            // The manual Read button is off while automatic read is on.
            Edit_Read_bt.Enabled = Edit_AutoRead_chk.Checked ? false : enable;

            // Automatic write can be set only together with automatic read.
            Edit_AutoWrite_chk.Enabled = (enable&& Edit_AutoRead_chk.Checked);
            // The Write button follows the read box's enabled state, which depends only on a model
            // being chosen.
            Edit_Write_bt.Enabled = Edit_AutoRead_chk.Enabled;

            // 自動シークエンスタブのボタン設定も同時に処理
            Test_AutoRead_chk.Enabled = Auto_STW_Rlink_chk.Checked ? enable : false;
            // On the auto tab, the auto-read box needs the read link, and the Read button needs
            // the read link with auto-read off.
            Auto_Read_bt.Enabled = (Auto_STW_Rlink_chk.Checked && (!Test_AutoRead_chk.Checked)) ? enable : false;

            ConnectType(ComPortSearch_bt.Enabled);
        }


        #endregion

        /// <summary>
        /// 選択番号のマニュアルシークエンスのデータをクリアする
        /// </summary>
        /// <param name="no"></param>
        private void Clear_SelectManuSeqMainTbl(int no)
        {
            // Clears columns 1 on of main row no, bounded by the edit table's column count; column
            // 0 keeps the number.
            for (int c = 1; c < ManuSeqEditTbl_dgv.Columns.Count; c++)
            {
                ManuSeqMainTbl_dgv[c, no].Value = null;
            }
        }

        /// <summary>
        ///　マニュアルシークエンステーブルの表示をクリアする(STW本体データは不変)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Edit_DisplayClear_bt_Click(object sender, EventArgs e)
        {
            // Clears the data columns of all 100 rows in the main, edit and select tables and of
            // all s_StepMax pattern rows, and sets the mode cells to white. Column 0 numbers and
            // the auto sequence table are left as they are.
            for (int r = 0; r < 100; r++)
            {
                for (int c = 1; c < ManuSeqEditTbl_dgv.Columns.Count; c++)
                {
                    ManuSeqMainTbl_dgv[c, r].Value = null;
                    ManuSeqEditTbl_dgv[c, r].Value = null;
                }
                ManuSeqEditTbl_dgv[2, r].Style.BackColor = Color.White;

                for (int c = 1; c < ManuSelectTbl_dgv.Columns.Count; c++)
                {
                    ManuSelectTbl_dgv[c, r].Value = null;
                }
                ManuSelectTbl_dgv["SEL_MODE", r].Style.BackColor = Color.White;
            }
            for (int r = 0; r < s_StepMax; r++)
            {
                for (int c = 1; c < TestPgSeqTbl_dgv.Columns.Count; c++)
                {
                    TestPgSeqTbl_dgv[c, r].Value = null;
                }
                TestPgSeqTbl_dgv["TEST_MODE", r].Style.BackColor = Color.White;
            }
        }

        #region // 行のCopy＆Paste
        /// <summary>
        /// 行のコピー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Edit_CopyRow_bt_Click(object sender, EventArgs e)
        {
            int mn;
            string str;

            // With no selected row, the label keeps its previous number.
            mn = SelectDataGridViewRow(ManuSeqEditTbl_dgv);
            if (0 <= mn)
            {
                str = Get_GridViewStr(0, mn, ManuSeqEditTbl_dgv);
                // The two-character "#=" prefix is stripped with Substring(2) by
                // Edit_PasteButtonCheck and Edit_PasteRow_bt_Click.
                Edit_CopyRow_lbl.Text = "#=" + str;
            }
            Edit_PasteButtonCheck();
        }

        /// <summary>
        /// Edit_CopyRow_lblと編集テーブル選択行が同じならばPasteボタンを無効にする
        /// </summary>
        private void Edit_PasteButtonCheck()
        {
            // Disabled when the copied number equals the selected step's 1-based number. The label
            // "#=7" with s_ManuSelAddr 6 disables it.
            Edit_PasteRow_bt.Enabled = int.Parse(Edit_CopyRow_lbl.Text.Substring(2)) == s_ManuSelAddr + 1 ? false : true;
        }

        /// <summary>
        /// 選択行のチェンジボタンイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Edit_PasteRow_bt_Click(object sender, EventArgs e)
        {
            // The target is the current selection, and the source is main row number-1 taken from
            // the label.
            Set_ManuSelAddr();
            int mn = int.Parse(Edit_CopyRow_lbl.Text.Substring(2)) - 1;
            // Copies the main row's data columns onto the target, bounded by the edit table's
            // column count.
            for (int c = 1; c < ManuSeqEditTbl_dgv.Columns.Count; c++)
            {
                ManuSeqMainTbl_dgv[c, s_ManuSelAddr].Value = ManuSeqMainTbl_dgv[c, mn].Value;
            }
            // When STWset_ManuSeqEditTbl returns true the method stops here. Otherwise the link
            // data is fetched and the pasted row is reloaded into the edit fields and tables.
            if (STWset_ManuSeqEditTbl(s_ManuSelAddr))
            {
                return;
            }
            Manu_STW_RlinkDataGet();
            Manu_ReadStwData(s_ManuSelAddr, SelectDataGridViewRow(ManuSeqEditTbl_dgv));
        }



        #endregion


    }
}
