/*
 * Edits the auto sequence table AutoSeqTbl_dgv, where column 0 holds a row number, column 1 a
 * name, and columns 2 to s_StepMax+1 the steps, each a 1-based manual sequence number. Grid events
 * and edit buttons call Auto_StepEditModeSetting. It backs up a newly selected row, moves the
 * cursor, sets button states and rebuilds TestPgSeqTbl_dgv, whose row r mirrors step column r+2.
 * The selected row index s_AutoSelAddr, the backup list AutoSeqOne_lst and Auto_Name_lbl are
 * shared state: moving to another row restores the old row from that backup, discarding its
 * unwritten edits. Device reads and writes happen only for rows inside
 * s_AutoLinkAddr_L..s_AutoLinkAddr_H, and two helpers at the end send manual-mode commands through
 * Set_SerialData.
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
        /// 選択したタブでメイン画面サイズと分離状態にするかを変更する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectControl_tab_SelectedIndexChanged(object sender, EventArgs e)
        {
            // After Set_MainFormResize, the auto sequence selection is re-evaluated, so the
            // buttons and pattern table follow the current row whenever the tab changes.
            Set_MainFormResize();
            Auto_StepEditModeSetting();
        }

        /// <summary>
        /// オートシーケンステーブルのキーアップイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AutoSeqTbl_dgv_KeyUp(object sender, KeyEventArgs e)
        {
            // Any key release, arrow moves included, re-runs the selection check, so a row change
            // is backed up at once.
            Auto_StepEditModeSetting();
        }

        /// <summary>
        /// オートシーケンステーブルのマウスクリックイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AutoSeqTbl_dgv_MouseClick(object sender, MouseEventArgs e)
        {
            Auto_StepEditModeSetting();
        }

        /// <summary>
        /// テストパターンテーブルのキーアップイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TestPgSeqTbl_dgv_KeyUp(object sender, KeyEventArgs e)
        {
            // Pattern row r shows step r, which lives in auto column r+2. The auto cursor is moved
            // to that step of the current auto row before the state is re-evaluated; pattern row 0
            // maps to column 2.
            AutoSeqTbl_dgv.CurrentCell = AutoSeqTbl_dgv[TestPgSeqTbl_dgv.CurrentCell.RowIndex + 2, AutoSeqTbl_dgv.CurrentCell.RowIndex];
            Auto_StepEditModeSetting();
        }

        /// <summary>
        /// テストパターンテーブルのマウスクリックイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TestPgSeqTbl_dgv_MouseClick(object sender, MouseEventArgs e)
        {
            // Uses the same row-to-column mapping as the key-up handler, so clicking a pattern row
            // selects that step in the auto table.
            AutoSeqTbl_dgv.CurrentCell = AutoSeqTbl_dgv[TestPgSeqTbl_dgv.CurrentCell.RowIndex + 2, AutoSeqTbl_dgv.CurrentCell.RowIndex];
            Auto_StepEditModeSetting();
        }


        /// <summary>
        /// オートシーケンス部分の変更を監視する
        /// </summary>
        private void Auto_StepEditModeSetting()
        {
            // Each step has an auto column and a step index; the step index is the column minus
            // two.
            int ro = AutoSeqTbl_dgv.CurrentCell.RowIndex;
            // cul is converted from a column index to a step index. On the number or name column
            // it becomes -2 or -1, which Auto_StepEditButtonEnable treats as starting from the
            // last step.
            int cul = AutoSeqTbl_dgv.CurrentCell.ColumnIndex - 2;

            // The backup and any device read must come before the button check, which compares the
            // grid with AutoSeqOne_lst, and before the pattern table is rebuilt from the row.
            Buckup_AutoSeqOne(ro);
            Auto_StepEditButtonEnable(cul, ro);
            Auto_TestPgSeqTbl_DataSet();
        }

        /// <summary>
        /// エディットボタンの有効化
        /// </summary>
        private void Auto_StepEditButtonEnable(int cul, int row)
        {
            // youtextが未入力の場合にボタンをグレーアウトさせる
            cul = (cul < 0) ? (s_StepMax - 1) : cul;

            // Walks left until the step before cul is filled, so the cursor lands on the first
            // empty slot after the filled steps and never moves right. With steps 0 and 1 filled
            // and cul 5, steps 4, 3 and 2 are found empty, and the check at cul 2 finds step 1
            // filled. If every step is empty, the loop ends at cul 0.
            for (; 0 < cul; cul--)
            {
                if (Get_GridViewStr(cul + 1, row, AutoSeqTbl_dgv) != "")
                {
                    break;
                }
            }

            // Both cursors move to the chosen step, keeping auto column cul+2 and pattern row cul
            // together.
            AutoSeqTbl_dgv.CurrentCell = AutoSeqTbl_dgv[cul + 2, row];
            TestPgSeqTbl_dgv.CurrentCell = TestPgSeqTbl_dgv[0, cul];

            // Insert shifts steps right and overwrites the last one, so it is allowed only while
            // the last step column s_StepMax+1 is empty.
            Auto_Insert_bt.Enabled = (Get_GridViewStr(s_StepMax + 1, row, AutoSeqTbl_dgv) == "") ? true : false;
            // Delete needs a value under the cursor; DeleteAll needs at least a first step.
            Auto_Delete_bt.Enabled = (Get_GridViewStr(cul + 2, row, AutoSeqTbl_dgv) == "") ? false : true;
            Auto_DeleteAll_bt.Enabled = (Get_GridViewStr(2, row, AutoSeqTbl_dgv) == "") ? false : true;
            // Auto_CopyRow_lbl holds "#=" plus a row number, so Substring(2) gives the copied
            // number. Pasting a row onto itself is blocked by comparing that number with the
            // 1-based row+1. int.Parse throws if no number follows the prefix.
            Auto_PasteRow_bt.Enabled = int.Parse(Auto_CopyRow_lbl.Text.Substring(2)) == row + 1 ? false : true;
            // Cancel is offered when the name box or any of the s_StepMax step cells differs from
            // the backup taken by Buckup_AutoSeqDataOne.
            bool en = (Auto_Name_lbl.Text != Auto_Name_txt.Text) ? true : false;
            for (int r = 0; r < s_StepMax; r++)
            {
                if (AutoSeqOne_lst.Items[r].ToString() != Get_GridViewStr(r + 2, row, AutoSeqTbl_dgv))
                {
                    en = true;
                }
            }
            Auto_Cannsel_bt.Enabled = en;
        }

        /// <summary>
        /// オートシーケンステストへの読み込みでキャンセルボタンを有効にする
        /// </summary>
        /// <param name="row"></param>
        private void Buckup_AutoSeqOne(int row)
        {
            // Re-selecting the same row keeps the existing backup, so edits on that row accumulate
            // and can still be cancelled together.
            if (row == s_AutoSelAddr)
            {
                return;
            }
            // When another row was held (non-negative index), its unwritten edits are restored
            // from the backup before the backup is replaced.
            if (0 <= s_AutoSelAddr)
            {
                // 参照データのキャンセル
                Auto_SeqDataCannsel();
            }

            // Stw_AutoDataRead works on the grid's current cell row, which is the row both callers
            // here pass in.
            if (Test_AutoRead_chk.Checked && Auto_STW_Rlink_chk.Checked)
            {
                // デバイスからデータを読み込む
                Stw_AutoDataRead();
            }

            // 参照データ
            s_AutoSelAddr = row;
            // s_AutoSelAddr is set before the backup, so a later Auto_SeqDataCannsel restores this
            // row. Column 0 of the row must hold a value.
            Auto_NO_lbl.Text = "# = " + AutoSeqTbl_dgv[0, row].Value.ToString();

            Buckup_AutoSeqDataOne(row);
        }

        /// <summary>
        /// オートシーケンステストの指定行をキャンセル用に保存
        /// </summary>
        /// <param name="row"></param>
        private void Buckup_AutoSeqDataOne(int row)
        {
            // The label keeps the saved, trimmed name and the text box the editable one; any
            // difference between them enables Cancel.
            Auto_Name_txt.Text = Get_GridViewStr(1, row, AutoSeqTbl_dgv).Trim();
            Auto_Name_lbl.Text = Auto_Name_txt.Text;

            // The list is rebuilt with exactly s_StepMax entries, step i at index i, which
            // Auto_SeqDataCannsel and Auto_StepEditButtonEnable read by index.
            AutoSeqOne_lst.Items.Clear();
            for (int c = 2; c < (s_StepMax + 2); c++)
            {
                AutoSeqOne_lst.Items.Add(Get_GridViewStr(c, row, AutoSeqTbl_dgv));
            }
        }

        /// <summary>
        /// オートシーケンステストで編集した内容をキャンセル
        /// 選択行はそのまままにしておく
        /// </summary>
        private void Auto_SeqDataCannsel()
        {
            // Restores into row s_AutoSelAddr rather than the cursor row. This needs s_AutoSelAddr
            // to be 0 or more and the backup list to be filled.
            Auto_Name_txt.Text = Auto_Name_lbl.Text;
            for (int c = 0; c < s_StepMax; c++)
            {
                AutoSeqTbl_dgv[c + 2, s_AutoSelAddr].Value = AutoSeqOne_lst.Items[c].ToString();
            }
        }

        /// <summary>
        /// オートシーケンステストの選択データをパターンテーブルに反映
        /// </summary>
        private void Auto_TestPgSeqTbl_DataSet()
        {
            // Each pattern row r is rebuilt from step r of the auto cursor row.
            int ro = AutoSeqTbl_dgv.CurrentCell.RowIndex;
            string mn;
            for (int r = 0; r < s_StepMax; r++)
            {
                mn = Get_GridViewStr(r + 2, ro, AutoSeqTbl_dgv);
                // An empty step clears every pattern column from 1 on and resets the mode cell to
                // white.
                if (mn == "")
                {
                    for (int c = 1; c < TestPgSeqTbl_dgv.Columns.Count; c++)
                    {
                        TestPgSeqTbl_dgv[c, r].Value = null;
                    }
                    TestPgSeqTbl_dgv["TEST_MODE", r].Style.BackColor = Color.White;
                }
                else
                {
                    TestPgSeqTbl_dgv["TEST_STEP", r].Value = mn;
                    // Steps store 1-based manual sequence numbers, so step "5" selects manual main
                    // row 4. int.Parse throws on non-numeric text.
                    int mi = int.Parse(mn) - 1;
                    for (int c = 1; c < ManuSeqMainTbl_dgv.Columns.Count; c++)
                    {
                        // Manual main column c is written to pattern column c+2.
                        TestPgSeqTbl_dgv[c + 2, r].Value = Get_GridViewStr(c, mi, ManuSeqMainTbl_dgv);
                    }
                    // The mode cell turns pink when ManuSeqModeChkColor finds the function beyond
                    // the selected model.
                    TestPgSeqTbl_dgv["TEST_MODE", r].Style.BackColor = ManuSeqModeChkColor(mi);
                }
            }
        }


        /// <summary>
        /// オートシーケンステストの文字変更を監視
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Auto_Name_txt_KeyUp(object sender, KeyEventArgs e)
        {
            // Re-evaluates after each key, so Cancel turns on as soon as the name differs from the
            // saved label.
            Auto_StepEditModeSetting();
        }

        /// <summary>
        /// オートシーケンステストの文字変更を監視
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Auto_Name_txt_TextChanged(object sender, EventArgs e)
        {
            Set_StringTextColor(Auto_Name_txt);
        }

        /// <summary>
        /// オートシーケンステストの挿入ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Auto_Insert_bt_Click(object sender, EventArgs e)
        {
            int ro = AutoSeqTbl_dgv.CurrentCell.RowIndex;
            int cul = AutoSeqTbl_dgv.CurrentCell.ColumnIndex;
            // mn is the row selected in ManuSelectTbl_dgv.
            int mn = ManuSelectTbl_dgv.CurrentCell.RowIndex;
            // Shifts the steps right, from the last column down to cul+1, and the old last step is
            // overwritten. With cul 3, column 3 is copied to 4, 4 to 5, and so on up to the last.
            for (int c = (s_StepMax + 1); cul < c; c--)
            {
                AutoSeqTbl_dgv[c, ro].Value = Get_GridViewStr(c - 1, ro, AutoSeqTbl_dgv);
            }
            // The new value is column 0 of AutoSeqTbl_dgv at row mn, written as a string.
            AutoSeqTbl_dgv[cul, ro].Value = AutoSeqTbl_dgv[0, mn].Value.ToString();
            Auto_StepEditModeSetting();
            Auto_TestPgSeqTbl_DataSet();
            // cul becomes the next column and cul-2 its step index, so the cursor moves to the
            // step after the inserted one. Inserting at column 3 ends at column 4, which is step
            // 2.
            if ((cul = cul + 1) < AutoSeqTbl_dgv.Columns.Count)
            {
                Auto_StepEditButtonEnable(cul - 2, ro);
            }
        }

        /// <summary>
        /// オートシーケンステストの変更ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Auto_Change_bt_Click(object sender, EventArgs e)
        {
            int ro = AutoSeqTbl_dgv.CurrentCell.RowIndex;
            int cul = AutoSeqTbl_dgv.CurrentCell.ColumnIndex;
            int mn = ManuSelectTbl_dgv.CurrentCell.RowIndex;
            // Overwrites the current step in place with the same source value Insert uses, without
            // shifting.
            AutoSeqTbl_dgv[cul, ro].Value = AutoSeqTbl_dgv[0, mn].Value.ToString();
            Auto_StepEditModeSetting();
            Auto_TestPgSeqTbl_DataSet();
        }

        /// <summary>
        /// オートシーケンステストの削除ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Auto_Delete_bt_Click(object sender, EventArgs e)
        {
            int ro = AutoSeqTbl_dgv.CurrentCell.RowIndex;
            int cul = AutoSeqTbl_dgv.CurrentCell.ColumnIndex;
            // Each step from the cursor onward takes its right neighbour. After the loop, cul
            // equals s_StepMax+1, the last step column, which is then emptied. From column 4,
            // column 5 is copied to 4, 6 to 5, and so on.
            for (; cul < (s_StepMax + 1); cul++)
            {
                AutoSeqTbl_dgv[cul, ro].Value = Get_GridViewStr(cul + 1, ro, AutoSeqTbl_dgv);
            }
            AutoSeqTbl_dgv[cul, ro].Value = null;
            Auto_StepEditModeSetting();
            Auto_TestPgSeqTbl_DataSet();
        }

        /// <summary>
        /// オートシーケンステストの行クリアボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Auto_DeleteAll_bt_Click(object sender, EventArgs e)
        {
            int ro = AutoSeqTbl_dgv.CurrentCell.RowIndex;
            // c runs from 0 to s_StepMax, clearing columns 1 to s_StepMax+1: the name and all
            // steps. The row number in column 0 stays.
            for (int c = 0; c <= s_StepMax; c++)
            {
                AutoSeqTbl_dgv[c + 1, ro].Value = null;
            }
            Auto_StepEditModeSetting();
            Auto_TestPgSeqTbl_DataSet();
        }

        /// <summary>
        /// オートシーケンステストのキャンセルボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Auto_Cannsel_bt_Click(object sender, EventArgs e)
        {
            // Restores first, then re-evaluates, so Cancel is disabled again once the row matches
            // the backup.
            Auto_SeqDataCannsel();
            Auto_StepEditModeSetting();
        }

        /// <summary>
        /// オートシーケンステストのデータ自動読み込みチェック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Test_AutoRead_chk_CheckedChanged(object sender, EventArgs e)
        {
            Edit_AutoReadChk_buttonSet();
            // While s_ChangeDisable_flag is set, only the buttons update. Passing -1 afterwards
            // moves the cursor to the slot after the row's last filled step.
            if ((s_ChangeDisable_flag == false) && Test_AutoRead_chk.Checked && Auto_STW_Rlink_chk.Checked)
            {
                Stw_AutoDataRead();
                Auto_StepEditButtonEnable(-1, s_AutoSelAddr);
            }
        }

        /// <summary>
        /// オートシーケンステストの読み込みボタン
        /// 選択済みの行のデータをSTWから読み込み
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Auto_Read_bt_Click(object sender, EventArgs e)
        {
            Stw_AutoDataRead();
            Auto_StepEditButtonEnable(-1, s_AutoSelAddr);
        }

        /// <summary>
        /// リンク範囲内の行ならSTWのデータを読み込んでオートシーケンステストの選択状態にする
        /// </summary>
        private void Stw_AutoDataRead()
        {
            // Uses the cursor row; rows outside s_AutoLinkAddr_L..s_AutoLinkAddr_H inclusive are
            // left untouched.
            int ui = AutoSeqTbl_dgv.CurrentCell.RowIndex;
            if ((s_AutoLinkAddr_L <= ui) && (ui <= s_AutoLinkAddr_H))
            {
                // The access label shows 1 during the read and returns to 0 after it, and auto
                // mode is set before the row is fetched. The backup is taken after the fetch, so
                // Cancel reverts to the device data.
                SetStwAccessLabel(1);
                Set_StwAutoMode();
                Get_StwAutoData(ui);
                Buckup_AutoSeqDataOne(ui);
                SetStwAccessLabel(0);
            }
        }

        /// <summary>
        /// オートシーケンステストの書き込みボタン
        /// 選択済みの行のデータをSTWに書き込み
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Auto_Write_bt_Click(object sender, EventArgs e)
        {
            // The grid and button stay disabled until the end, so no selection change runs during
            // the write.
            Auto_Write_bt.Enabled = false;
            AutoSeqTbl_dgv.Enabled = false;
            // With s_AutoSelAddr at -1, the Buckup_AutoSeqOne call below neither returns early nor
            // restores the old backup over the new data; it takes a fresh backup.
            s_AutoSelAddr = -1;

            int ro = AutoSeqTbl_dgv.CurrentCell.RowIndex;
            int cul = AutoSeqTbl_dgv.CurrentCell.ColumnIndex - 2;

            // The trimmed name is stored in column 1 before the row is sent.
            AutoSeqTbl_dgv[1, ro].Value = Auto_Name_txt.Text.Trim();

            // Data is sent to the instrument only when the write link is on and the row lies in
            // the linked address range L..H inclusive. Otherwise only the table keeps the change:
            // it is backed up here, so Buckup_AutoSeqOne reads nothing over it.
            if (Auto_STW_Wlink_chk.Checked && (s_AutoLinkAddr_L <= ro) && (ro <= s_AutoLinkAddr_H))
            {
                SetStwAccessLabel(2);
                Set_StwAutoMode();
                Set_StwAutoData(ro);
                SetStwAccessLabel(0);
            }
            else
            {
                s_AutoSelAddr = ro;
                Buckup_AutoSeqDataOne(ro);
            }
            Buckup_AutoSeqOne(ro);
            // cul was taken from the cursor before the write.
            Auto_StepEditButtonEnable(cul, ro);
            Auto_TestPgSeqTbl_DataSet();

            AutoSeqTbl_dgv.Enabled = true;
            Auto_Write_bt.Enabled = true;
        }

        /// <summary>
        /// オートシーケンステストの行をコピー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Auto_CopyRow_bt_Click(object sender, EventArgs e)
        {
            int ro = AutoSeqTbl_dgv.CurrentCell.RowIndex;
            // Stores "#=" plus the row number; pasting and the Paste button state read it back
            // with Substring(2).
            Auto_CopyRow_lbl.Text = "#=" + Get_GridViewStr(0, ro, AutoSeqTbl_dgv);
        }

        /// <summary>
        /// オートシーケンステストのペースト
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Auto_PasteRow_bt_Click(object sender, EventArgs e)
        {
            int ro = AutoSeqTbl_dgv.CurrentCell.RowIndex;
            // The source row is found by its column 0 number among s_AutoSeqMax rows, and its name
            // and all steps are copied into the cursor row. If no row matches, nothing changes.
            // Cancel stays available because the backup still holds the old content.
            string str = Auto_CopyRow_lbl.Text.Substring(2);
            for (int r = 0; r < s_AutoSeqMax; r++)
            {
                if (AutoSeqTbl_dgv[0, r].Value.ToString() == str)
                {
                    for (int c = 1; c <= (s_StepMax + 1); c++)
                    {
                        AutoSeqTbl_dgv[c, ro].Value = Get_GridViewStr(c, r, AutoSeqTbl_dgv);
                    }
                    Auto_StepEditModeSetting();
                    break;
                }
            }
        }

        /// <summary>
        /// テーブルクリア
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Auto_DisplayClear_bt_Click(object sender, EventArgs e)
        {
            int c,r;

            // Clears the name and steps of every row while keeping the column 0 numbers.
            for (r = 0; r < s_AutoSeqMax; r++)
            {
                for (c = 1; c < AutoSeqTbl_dgv.Columns.Count; c++)
                {
                    AutoSeqTbl_dgv[c, r].Value = null;
                }
            }

            int ro = AutoSeqTbl_dgv.CurrentCell.RowIndex;
            if ((s_ChangeDisable_flag == false) && Test_AutoRead_chk.Checked && Auto_STW_Rlink_chk.Checked)
            {
                Stw_AutoDataRead();
            }
            // Outside the linked range nothing is read, so the cleared row is backed up here.
            Buckup_AutoSeqDataOne(ro);
            // Re-evaluates the row just backed up.
            Auto_StepEditModeSetting();
            // Passing -1 searches back from the last step; on a row left empty, the cursor ends at
            // step 0, column 2.
            Auto_StepEditButtonEnable(-1, ro);
            Auto_TestPgSeqTbl_DataSet();
        }

#region // AUTO Seq to Test Signal function
        /// <summary>
        /// STWマニュアルシークエンスモードへの変更
        /// </summary>
        private void Set_StwManuMode()
        {
            // Sends a single serial command that puts the instrument into manual sequence mode.
            Set_SerialData("MAIN:FUNCtion MANU");
        }

        /// <summary>
        /// 手動ステップ番号をSTWに通信
        /// </summary>
        /// <param name="addr"></param>
        private void Send_ManualStep(int addr)
        {
            // addr is 0-based while the label and command are 1-based, so addr 0 sends "MANU:STEP
            // 1". The command is built from the label text.
            Manu_AccessNo_lbl.Text = (addr + 1).ToString();
            Set_SerialData("MANU:STEP " + Manu_AccessNo_lbl.Text);
        }
#endregion
    }
}
