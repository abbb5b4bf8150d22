/*
 * Loads and saves sequence settings as tagged comma-separated lines, and drives the panel where
 * one manual sequence step is edited before it is stored. Saving walks the model combo, the
 * scan-unit combos, then every row of the manual and automatic tables; Read_StwCsvFile takes one
 * such line back and routes it by its first field. Choosing a function fills the panel with
 * defaults from StwRatingTable. Edit_TextDataCheck then rewrites the entries into the texts the
 * checks return, and Edit_EnableTextBox enables fields and colours invalid ones red.
 * Edit_WriteDataSet copies the panel into the main-table row at s_ManuSelAddr, may send it to the
 * device over the serial link, and refreshes the matching edit-table rows.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using System.IO;

namespace STW_SequenceProg
{
	public partial class MainForm : Form
	{
		/// <summary>
		/// Applies one record, e.g. "SC,2,name" sets the second scan-unit combo. Records with fewer
		/// than two fields change nothing, and neither do tags other than STW, SC, MANU and AUTO,
		/// such as the saved DVER line. Row and unit numbers in the file are 1-based. A number
		/// field that int.Parse cannot read throws out of this method.
		/// </summary>
		private void Read_StwCsvFile(string str)
		{
			string[] aCsv = str.Split(',');
			if (aCsv.Length < 2)
			{
				return;
			}
			string aTag = aCsv[0];
			if (aTag == "STW")
			{
				this.StwModelName_cmb.Text = aCsv[1];
			}
			else if (aTag == "SC")
			{
				// SC needs exactly tag, unit and name; unit numbers outside the combo array are
				// skipped.
				if (aCsv.Length == 3)
				{
					int aUnit = int.Parse(aCsv[1]) - 1;
					if (0 <= aUnit && aUnit < this.s_Set_ScanUnit_cmb.Length)
					{
						this.s_Set_ScanUnit_cmb[aUnit].Text = aCsv[2];
					}
				}
			}
			else if (aTag == "MANU")
			{
				// MANU,3,... targets row index 2; numbers below 1 or past the table's end are
				// ignored.
				int aNo = int.Parse(aCsv[1]) - 1;
				if (aNo < 0)
				{
					return;
				}
				if (this.ManuSeqMainTbl_dgv.RowCount <= aNo)
				{
					return;
				}
				// A full record has the tag plus one field per column, e.g. 21 fields for 20
				// columns, matching what Set_SaveFile_bt_Click writes. Column 0 of the row is kept
				// and column i takes field i+1. Any other length, such as the bare "MANU,3"
				// written for an empty row, clears the row instead.
				if (aCsv.Length == this.ManuSeqMainTbl_dgv.Columns.Count + 1)
				{
					for (int i = 1; i < this.ManuSeqMainTbl_dgv.Columns.Count; i++)
					{
						this.ManuSeqMainTbl_dgv[i, aNo].Value = aCsv[i + 1];
					}
					return;
				}
				this.Clear_SelectManuSeqMainTbl(aNo);
			}
			else if (aTag == "AUTO")
			{
				int aNo = int.Parse(aCsv[1]) - 1;
				if (aNo < 0)
				{
					return;
				}
				if (this.AutoSeqTbl_dgv.RowCount <= aNo)
				{
					return;
				}
				// Unlike MANU, column 0 is also set from field 1, and a short record keeps that
				// number while nulling every other column.
				if (aCsv.Length == this.AutoSeqTbl_dgv.Columns.Count + 1)
				{
					this.AutoSeqTbl_dgv[0, aNo].Value = aCsv[1];
					for (int j = 1; j < this.AutoSeqTbl_dgv.Columns.Count; j++)
					{
						this.AutoSeqTbl_dgv[j, aNo].Value = aCsv[j + 1];
					}
					return;
				}
				this.AutoSeqTbl_dgv[0, aNo].Value = aCsv[1];
				for (int k = 1; k < this.AutoSeqTbl_dgv.Columns.Count; k++)
				{
					this.AutoSeqTbl_dgv[k, aNo].Value = null;
				}
			}
		}
		/// <summary>
		/// Reads a flag field as CheckedFlagWrite writes it: only the exact text "1" is true, so
		/// "0", "" or " 1" are false.
		/// </summary>
		private bool MyWorkReadChkFlag(string dat)
		{
			return dat == "1";
		}
		/// <summary>
		/// Returns the chosen full path, or "" when the dialog is cancelled, so callers test for ""
		/// rather than null. CheckFileExists means only an existing file can be returned.
		/// </summary>
		public string CsvFileName_OpenDialog(string path, string fname)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.FileName = fname;
			openFileDialog.InitialDirectory = path;
			openFileDialog.Filter = "CSV file (*.csv)|*.csv";
			openFileDialog.Title = "CSV file select";
			openFileDialog.RestoreDirectory = true;
			openFileDialog.CheckFileExists = true;
			openFileDialog.CheckPathExists = true;
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				return openFileDialog.FileName;
			}
			return "";
		}
		/// <summary>
		/// Writes the file in Shift_JIS in a fixed order: DVER, STW, one SC line per scan-unit
		/// combo, one MANU line per manual row, then one AUTO line per automatic row. This is the
		/// layout Read_StwCsvFile takes back, with 1-based unit numbers in the SC lines.
		/// </summary>
		private void Set_SaveFile_bt_Click(object sender, EventArgs e)
		{
			string aPath = this.CsvFileName_SaveDialog(this.FolderName_txt.Text, this.FileName_txt.Text);
			if (aPath == "")
			{
				return;
			}
			// Declared outside the try so the catch can close a writer that was opened before the
			// failure.
			StreamWriter streamWriter = null;
			try
			{
				streamWriter = new StreamWriter(aPath, false, Encoding.GetEncoding("shift_jis"));
				streamWriter.WriteLine("DVER,1.01");
				streamWriter.WriteLine("STW," + this.StwModelName_cmb.Text);
				for (int i = 0; i < this.s_Set_ScanUnit_cmb.Length; i++)
				{
					streamWriter.WriteLine("SC," + (i + 1).ToString() + "," + this.s_Set_ScanUnit_cmb[i].Text);
				}
				for (int j = 0; j < this.ManuSeqMainTbl_dgv.RowCount; j++)
				{
					streamWriter.Write("MANU," + this.ManuSeqMainTbl_dgv[0, j].Value.ToString());
					// A manual row is written in full only when its column 2 is filled; otherwise
					// only the step number goes out, which Read_StwCsvFile later turns into a
					// cleared row.
					if (this.Get_GridViewStr(2, j, this.ManuSeqMainTbl_dgv) != "")
					{
						for (int k = 1; k < this.ManuSeqMainTbl_dgv.Columns.Count; k++)
						{
							streamWriter.Write("," + this.Get_GridViewStr(k, j, this.ManuSeqMainTbl_dgv));
						}
					}
					streamWriter.Write(Environment.NewLine);
				}
				for (int l = 0; l < this.AutoSeqTbl_dgv.RowCount; l++)
				{
					streamWriter.Write("AUTO," + this.AutoSeqTbl_dgv[0, l].Value.ToString());
					// An automatic row is written in full when column 1 or column 2 holds text;
					// otherwise the line carries only its number and reloads with the other
					// columns nulled.
					if (this.Get_GridViewStr(1, l, this.AutoSeqTbl_dgv) != "" || this.Get_GridViewStr(2, l, this.AutoSeqTbl_dgv) != "")
					{
						for (int m = 1; m < this.AutoSeqTbl_dgv.Columns.Count; m++)
						{
							streamWriter.Write("," + this.Get_GridViewStr(m, l, this.AutoSeqTbl_dgv));
						}
					}
					streamWriter.Write(Environment.NewLine);
				}
				// The writer is closed before the folder and file boxes change, so those boxes
				// take the new path only when the whole write got through.
				streamWriter.Close();
				// Splits the chosen path at its last directory separator, e.g. "/seq/a.csv" gives
				// folder "/seq" and name "a.csv".
				int idx = aPath.LastIndexOf(Path.DirectorySeparatorChar);
				this.FolderName_txt.Text = aPath.Substring(0, idx);
				this.FileName_txt.Text = aPath.Substring(idx + 1);
			}
			catch
			{
				// Any exception in the block lands here, including one from opening the writer, in
				// which case streamWriter is still null.
				if (streamWriter != null)
				{
					streamWriter.Close();
				}
				MessageBox.Show("Failed to write file.\r\nThe target file is in a write-protected state.", "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}
		/// <summary>
		/// Writes a whole line such as "TAG,1" for a checked box or "TAG,0" otherwise, the form
		/// MyWorkReadChkFlag reads back.
		/// </summary>
		private void CheckedFlagWrite(string hed, bool chk, StreamWriter wp)
		{
			wp.WriteLine(hed + "," + (chk ? "1" : "0"));
		}
		/// <summary>
		/// Appends one field with its leading comma and no line end, e.g. 1.50 gives ",1.50", so a
		/// caller builds a line from several calls and ends it itself.
		/// </summary>
		private void DecimalDataWrite(decimal dat, StreamWriter wp)
		{
			wp.Write("," + dat.ToString());
		}
		/// <summary>
		/// Returns "" on cancel; OverwritePrompt asks before an existing file is replaced.
		/// </summary>
		private string CsvFileName_SaveDialog(string path, string fname)
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.FileName = fname;
			saveFileDialog.InitialDirectory = path;
			saveFileDialog.Filter = "CSV file |*.csv";
			saveFileDialog.Title = "Please specify a save file name";
			saveFileDialog.RestoreDirectory = true;
			saveFileDialog.OverwritePrompt = true;
			saveFileDialog.CheckPathExists = true;
			if (saveFileDialog.ShowDialog() == DialogResult.OK)
			{
				return saveFileDialog.FileName;
			}
			return "";
		}
		/// <summary>
		/// Rebuilds the function list from the last character of the model name, so the name must
		/// be non-empty and end in '-' or a digit. The digit counts functions in a fixed order: 1
		/// offers ACW, 2 adds DCW, 3 adds IR, 4 adds GB, and '-' offers none of them. The none
		/// entry is always added last and selected, e.g. a name ending in "3" gives ACW, DCW, IR
		/// and none.
		/// </summary>
		private void Edit_InitFunction()
		{
			this.Edit_Function_cmb.Items.Clear();
			string aChr = this.StwModelName_cmb.Text.Substring(this.StwModelName_cmb.Text.Length - 1, 1);
			int aType = (aChr == "-") ? 0 : int.Parse(aChr);
			if (0 < aType)
			{
				this.Edit_Function_cmb.Items.Add(this.s_StwFuncACW);
			}
			if (1 < aType)
			{
				this.Edit_Function_cmb.Items.Add(this.s_StwFuncDCW);
			}
			if (2 < aType)
			{
				this.Edit_Function_cmb.Items.Add(this.s_StwFuncIR);
			}
			if (3 < aType)
			{
				this.Edit_Function_cmb.Items.Add(this.s_StwFuncGB);
			}
			this.Edit_Function_cmb.Items.Add(this.s_StwNoneName);
			this.Edit_Function_cmb.Text = this.s_StwNoneName;
			this.s_StwModelType = aType;
			this.s_StwModelUnit = 0;
			// The character at index s_StwModelChkStr picks the unit passed to StwRatingTable: "8"
			// or "9" select that unit, anything else leaves 0.
			if (this.StwModelName_cmb.Text != this.s_StwNoneName)
			{
				aChr = this.StwModelName_cmb.Text.Substring(this.s_StwModelChkStr, 1);
				if (aChr == "8")
				{
					this.s_StwModelUnit = 8;
				}
				else if (aChr == "9")
				{
					this.s_StwModelUnit = 9;
				}
			}
			this.Edit_AutoReadChk_buttonSet();
			this.AllTableModeColorSet();
			// Each of the four scan units is reset after the model type and unit are known.
			for (int i = 0; i < 4; i++)
			{
				this.Set_SelectScanUnit(i);
			}
		}
		private void Edit_CheckManuSeqMainTbl()
		{
			this.ManuSeq_Main2AllTable();
			// The editor was just refilled from the cursor row, so the address follows it.
			this.Set_ManuSelAddr();
			this.ManuSeqTableDataCopy(this.s_ManuSelAddr, this.SelectDataGridViewRow(this.ManuSeqEditTbl_dgv));
		}
		private void Edit_Function_cmb_SelectedIndexChanged(object sender, EventArgs e)
		{
			// InitData indices 0 to 6 give the default for setting, REF, high, time, ramp, ARC and
			// low, for the current unit and function.
			this.Edit_Setting_txt.Text = StwRatingTable.InitData(0, this.s_StwModelUnit, this.Edit_Function_cmb.Text);
			this.Edit_REF_txt.Text = StwRatingTable.InitData(1, this.s_StwModelUnit, this.Edit_Function_cmb.Text);
			this.Edit_High_txt.Text = StwRatingTable.InitData(2, this.s_StwModelUnit, this.Edit_Function_cmb.Text);
			this.Edit_Time_txt.Text = StwRatingTable.InitData(3, this.s_StwModelUnit, this.Edit_Function_cmb.Text);
			this.Edit_Ramp_txt.Text = StwRatingTable.InitData(4, this.s_StwModelUnit, this.Edit_Function_cmb.Text);
			this.Edit_ARC_txt.Text = StwRatingTable.InitData(5, this.s_StwModelUnit, this.Edit_Function_cmb.Text);
			this.Edit_Low_txt.Text = StwRatingTable.InitData(6, this.s_StwModelUnit, this.Edit_Function_cmb.Text);
			this.Edit_UtilArc_cmb.SelectedIndex = 0;
			this.Edit_UtilPass_cmb.SelectedIndex = 0;
			this.Edit_UtilFail_cmb.SelectedIndex = 0;
			this.Edit_UtilHold_cmb.SelectedIndex = 0;
			// The ground utility combo starts at index 1 for ACW and DCW and at 0 for the other
			// functions.
			this.Edit_UtilGnd_cmb.SelectedIndex = ((this.Edit_Function_cmb.Text == this.s_StwFuncACW || this.Edit_Function_cmb.Text == this.s_StwFuncDCW) ? 1 : 0);
			// For GB the ramp row shows the computed GBV label in place of the ramp text box;
			// Edit_EnableTextBox fills that label.
			if (this.Edit_Function_cmb.Text == this.s_StwFuncGB)
			{
				this.Edit_Ramp_lbl.Text = "GBV[V]";
				this.Edit_Ramp_txt.Visible = false;
				this.Edit_GBV_lbl.Visible = true;
			}
			else
			{
				this.Edit_Ramp_lbl.Text = "Ramp[s]";
				this.Edit_Ramp_txt.Visible = true;
				this.Edit_GBV_lbl.Visible = false;
			}
			// Defaults are normalised first so the colouring that follows judges the final texts.
			this.Edit_TextDataCheck();
			this.Edit_EnableTextBox();
		}
		/// <summary>
		/// Recomputes enabling, unit labels and red or black validity colours from the current
		/// texts. It runs on every key release, so it changes only state derived from the entries:
		/// the high and time check boxes and, outside ACW and DCW, the arc and ground combos.
		/// </summary>
		private void Edit_EnableTextBox()
		{
			double aSetting = 0.0;
			double.TryParse(this.Edit_Setting_txt.Text, out aSetting);
			bool flag = this.Edit_Function_cmb.Text != this.s_StwNoneName;
			this.Edit_Name_txt.Enabled = flag;
			this.Edit_Setting_txt.Enabled = flag;
			this.Edit_REF_txt.Enabled = flag;
			// A high text of "NULL" or a time text of "OFF" marks that limit as switched off, so
			// its box is disabled and its check box checked.
			this.Edit_High_txt.Enabled = (this.Edit_High_txt.Text != "NULL" && flag);
			this.Edit_High_chk.Enabled = (this.Edit_Function_cmb.Text == this.s_StwFuncIR);
			this.Edit_Low_txt.Enabled = flag;
			this.Edit_Time_txt.Enabled = (this.Edit_Time_txt.Text != "OFF" && flag);
			this.Edit_Time_chk.Enabled = flag;
			this.Edit_Ramp_txt.Enabled = flag;
			this.Edit_HighLow_lbl.Enabled = flag;
			this.Edit_UtilPass_cmb.Enabled = flag;
			this.Edit_UtilFail_cmb.Enabled = flag;
			this.Edit_UtilHold_cmb.Enabled = flag;
			this.Edit_High_chk.Checked = (this.Edit_High_txt.Text == "NULL" && flag);
			this.Edit_Time_chk.Checked = (this.Edit_Time_txt.Text == "OFF" && flag);
			// Frequency applies to ACW and GB; ARC, arc utility and ground utility apply to ACW
			// and DCW only and are reset to index 0 for other functions.
			flag = (this.Edit_Function_cmb.Text == this.s_StwFuncACW || this.Edit_Function_cmb.Text == this.s_StwFuncGB);
			this.Edit_Freq_cmb.Enabled = flag;
			flag = (this.Edit_Function_cmb.Text == this.s_StwFuncACW || this.Edit_Function_cmb.Text == this.s_StwFuncDCW);
			this.Edit_ARC_txt.Enabled = flag;
			this.Edit_UtilArc_cmb.Enabled = flag;
			this.Edit_UtilGnd_cmb.Enabled = flag;
			if (!flag)
			{
				this.Edit_UtilArc_cmb.SelectedIndex = 0;
				this.Edit_UtilGnd_cmb.SelectedIndex = 0;
			}
			if (this.Edit_Function_cmb.Text == this.s_StwNoneName)
			{
				this.Edit_Setting_lbl.Text = "[]";
			}
			else if (this.Edit_Function_cmb.Text == this.s_StwFuncGB)
			{
				this.Edit_Setting_lbl.Text = "[A]";
			}
			else if (this.Edit_Function_cmb.Text == this.s_StwFuncIR)
			{
				this.Edit_Setting_lbl.Text = "[V]";
			}
			else
			{
				// ACW and DCW settings are entered in kV, so the value passed to the checks is
				// scaled to V, e.g. 1.5 becomes 1500.
				this.Edit_Setting_lbl.Text = "[kV]";
				aSetting *= 1000.0;
			}
			if (this.Edit_Function_cmb.Text == this.s_StwFuncACW || this.Edit_Function_cmb.Text == this.s_StwFuncDCW)
			{
				this.Edit_REF_lbl.Text = "[mA]";
			}
			else if (this.Edit_Function_cmb.Text == this.s_StwFuncIR)
			{
				this.Edit_REF_lbl.Text = "[MΩ]";
			}
			else if (this.Edit_Function_cmb.Text == this.s_StwFuncGB)
			{
				this.Edit_REF_lbl.Text = "[mΩ]";
			}
			else
			{
				this.Edit_REF_lbl.Text = "[]";
			}
			this.Edit_High_lbl.Text = this.Edit_REF_lbl.Text;
			this.Edit_Low_lbl.Text = this.Edit_REF_lbl.Text;
			string text = "";
			// Only each check's return value is used here; the text it writes is overwritten by
			// the next call.
			this.Edit_Setting_txt.ForeColor = ((!StwRatingTable.SettingChk(0, this.s_StwModelUnit, this.Edit_Function_cmb.Text, this.Edit_Setting_txt.Text, ref text)) ? Color.Red : Color.Black);
			this.Edit_REF_txt.ForeColor = ((!StwRatingTable.RefChk(0, this.s_StwModelUnit, this.Edit_Function_cmb.Text, this.Edit_REF_txt.Text, ref text, aSetting)) ? Color.Red : Color.Black);
			this.Edit_High_txt.ForeColor = ((!StwRatingTable.HighChk(0, this.s_StwModelUnit, this.Edit_Function_cmb.Text, this.Edit_High_txt.Text, ref text, aSetting)) ? Color.Red : Color.Black);
			this.Edit_Low_txt.ForeColor = ((!StwRatingTable.LowChk(0, this.s_StwModelUnit, this.Edit_Function_cmb.Text, this.Edit_Low_txt.Text, ref text, aSetting)) ? Color.Red : Color.Black);
			this.Edit_Time_txt.ForeColor = ((!StwRatingTable.TestTimeChk(0, this.Edit_Function_cmb.Text, this.Edit_Time_txt.Text, ref text)) ? Color.Red : Color.Black);
			this.Edit_Ramp_txt.ForeColor = ((!StwRatingTable.RampChk(0, this.Edit_Function_cmb.Text, this.Edit_Ramp_txt.Text, ref text)) ? Color.Red : Color.Black);
			this.Edit_ARC_txt.ForeColor = ((!StwRatingTable.ArcChk(0, this.s_StwModelUnit, this.Edit_Function_cmb.Text, this.Edit_ARC_txt.Text, ref text, this.Edit_High_txt.Text)) ? Color.Red : Color.Black);
			// GBV is high times setting divided by 1000; for GB that is amps times milliohms, e.g.
			// 25 A and 100 mΩ give 2.500. A "NULL" or unreadable high counts as 0. Above 5.4001
			// the label turns red on orange, and for GB the setting and high boxes are also marked
			// red.
			double aGbv = 0.0;
			double.TryParse(this.Edit_High_txt.Text, out aGbv);
			aGbv *= aSetting * 0.001;
			this.Edit_GBV_lbl.Text = aGbv.ToString("F3");
			if (5.4001 < aGbv)
			{
				this.Edit_GBV_lbl.ForeColor = Color.Red;
				this.Edit_GBV_lbl.BackColor = Color.FromArgb(255, 224, 192);
				if (this.Edit_Function_cmb.Text == this.s_StwFuncGB)
				{
					this.Edit_Setting_txt.ForeColor = Color.Red;
					this.Edit_High_txt.ForeColor = Color.Red;
				}
			}
			else
			{
				this.Edit_GBV_lbl.ForeColor = Color.Black;
				this.Edit_GBV_lbl.BackColor = Color.FromArgb(192, 255, 192);
			}
			// Runs after the rating checks, and it only ever sets red, so it can add red but not
			// clear it.
			this.Check_RefHighLow();
			// Mode 1 of LowChk and mode 2 of HighChk leave numbers in text that form the "Limit a
			// - b unit" label; double.Parse throws if either leaves non-numeric text.
			StwRatingTable.LowChk(1, this.s_StwModelUnit, this.Edit_Function_cmb.Text, "1", ref text, aSetting);
			double aLimit = double.Parse(text);
			this.Edit_HighLow_lbl.Text = "Limit " + aLimit.ToString();
			StwRatingTable.HighChk(2, this.s_StwModelUnit, this.Edit_Function_cmb.Text, "1", ref text, aSetting);
			aLimit = double.Parse(text);
			this.Edit_HighLow_lbl.Text += " - " + aLimit.ToString() + " " + this.Edit_REF_lbl.Text;
			this.Edit_AutoReadChk_buttonSet();
		}
		/// <summary>
		/// Cross-checks the numeric fields. Unreadable ones turn red and count as 0, and a "NULL"
		/// high is taken as 9000000000 so it passes against any realistic low and REF. High must
		/// exceed low, else both turn red. High must also exceed REF, e.g. REF 5 with high 5 marks
		/// REF red.
		/// </summary>
		private void Check_RefHighLow()
		{
			double aRef = 0.0;
			double aHigh = 0.0;
			double aLow = 0.0;
			double aArc = 0.0;
			if (!double.TryParse(this.Edit_REF_txt.Text, out aRef))
			{
				this.Edit_REF_txt.ForeColor = Color.Red;
			}
			if (!double.TryParse(this.Edit_High_txt.Text, out aHigh))
			{
				this.Edit_High_txt.ForeColor = Color.Red;
			}
			if (!double.TryParse(this.Edit_Low_txt.Text, out aLow))
			{
				this.Edit_Low_txt.ForeColor = Color.Red;
			}
			if (!double.TryParse(this.Edit_ARC_txt.Text, out aArc))
			{
				this.Edit_ARC_txt.ForeColor = Color.Red;
			}
			if (this.Edit_High_txt.Text == "NULL")
			{
				aHigh = 9000000000.0;
			}
			if (aHigh <= aLow)
			{
				this.Edit_High_txt.ForeColor = Color.Red;
				this.Edit_Low_txt.ForeColor = Color.Red;
			}
			if (aHigh <= aRef)
			{
				this.Edit_REF_txt.ForeColor = Color.Red;
			}
		}
		private void Edit_Name_txt_TextChanged(object sender, EventArgs e)
		{
			this.Set_StringTextColor(this.Edit_Name_txt);
		}
		/// <summary>
		/// A name is shown black only when it has 1 to 10 characters and its first character lies
		/// between 'A' and 'z'. That range also admits '_' and a few punctuation marks. Any other
		/// name is red.
		/// </summary>
		private void Set_StringTextColor(TextBox txt)
		{
			bool flag = false;
			int length = txt.Text.Length;
			if (0 < length && length <= 10)
			{
				if ('A' <= txt.Text[0] && txt.Text[0] <= 'z')
				{
					flag = true;
				}
			}
			txt.ForeColor = ((!flag) ? Color.Red : Color.Black);
		}
		/// <summary>
		/// Replaces each entry with the text its rating check returns through str, so every box
		/// ends up holding what its check gives back.
		/// </summary>
		private void Edit_TextDataCheck()
		{
			double aSetting = 0.0;
			// The setting is read before SettingChk rewrites its box, so the other checks see the
			// value as typed.
			double.TryParse(this.Edit_Setting_txt.Text, out aSetting);
			// ACW and DCW settings are in kV and go to the checks in V, as in Edit_EnableTextBox.
			if (this.Edit_Function_cmb.Text == this.s_StwFuncACW || this.Edit_Function_cmb.Text == this.s_StwFuncDCW)
			{
				aSetting *= 1000.0;
			}
			string str = "";
			StwRatingTable.SettingChk(0, this.s_StwModelUnit, this.Edit_Function_cmb.Text, this.Edit_Setting_txt.Text, ref str);
			this.Edit_Setting_txt.Text = str;
			StwRatingTable.RefChk(0, this.s_StwModelUnit, this.Edit_Function_cmb.Text, this.Edit_REF_txt.Text, ref str, aSetting);
			this.Edit_REF_txt.Text = str;
			StwRatingTable.HighChk(0, this.s_StwModelUnit, this.Edit_Function_cmb.Text, this.Edit_High_txt.Text, ref str, aSetting);
			this.Edit_High_txt.Text = str;
			StwRatingTable.LowChk(0, this.s_StwModelUnit, this.Edit_Function_cmb.Text, this.Edit_Low_txt.Text, ref str, aSetting);
			this.Edit_Low_txt.Text = str;
			StwRatingTable.TestTimeChk(0, this.Edit_Function_cmb.Text, this.Edit_Time_txt.Text, ref str);
			this.Edit_Time_txt.Text = str;
			StwRatingTable.RampChk(0, this.Edit_Function_cmb.Text, this.Edit_Ramp_txt.Text, ref str);
			this.Edit_Ramp_txt.Text = str;
			// ARC is checked last, against the high text already rewritten above.
			StwRatingTable.ArcChk(0, this.s_StwModelUnit, this.Edit_Function_cmb.Text, this.Edit_ARC_txt.Text, ref str, this.Edit_High_txt.Text);
			this.Edit_ARC_txt.Text = str;
		}
		/// <summary>
		/// Allows backspace always, and otherwise only letters, digits and '_'; a blocked key is
		/// swallowed by setting KeyChar to '\0'. The length test sees the text before the key, so
		/// at 10 characters one more is still accepted, giving 11, which Set_StringTextColor then
		/// shows red.
		/// </summary>
		private void Edit_Name_txt_KeyPress(object sender, KeyPressEventArgs e)
		{
			char c = e.KeyChar;
			if (c == '\b')
			{
				return;
			}
			if (c != '_')
			{
				if ('0' > c || c > '9')
				{
					if ('A' > c || c > 'Z')
					{
						if ('a' > c || c > 'z')
						{
							e.KeyChar = '\0';
						}
					}
				}
			}
			if (10 < ((TextBox)sender).Text.Length)
			{
				e.KeyChar = '\0';
			}
		}
		/// <summary>
		/// Accepts digits and at most one '.', e.g. a second '.' after "1.5" is dropped, while
		/// backspace always passes. A key typed when the box already holds 10 or more characters is
		/// dropped, so at most 10 can be typed.
		/// </summary>
		private void Edit_Digit_txt_KeyPress(object sender, KeyPressEventArgs e)
		{
			char c = e.KeyChar;
			if (c == '\b')
			{
				return;
			}
			if (c != '.')
			{
				if ('0' > c || c > '9')
				{
					e.KeyChar = '\0';
				}
			}
			else if (0 <= ((TextBox)sender).Text.IndexOf("."))
			{
				e.KeyChar = '\0';
			}
			if (9 < ((TextBox)sender).Text.Length)
			{
				e.KeyChar = '\0';
			}
		}
		/// <summary>
		/// Recolours on every key release so errors show while typing; normalising waits for Leave.
		/// </summary>
		private void Edit_Digit_txt_KeyUp(object sender, KeyEventArgs e)
		{
			this.Edit_EnableTextBox();
		}
		private void Edit_Digit_txt_Leave(object sender, EventArgs e)
		{
			this.Edit_TextDataCheck();
			this.Edit_EnableTextBox();
		}
		/// <summary>
		/// Checking sets high to "NULL", meaning no upper limit; unchecking restores the value that
		/// mode 2 of HighChk returns with setting 0.
		/// </summary>
		private void Edit_High_chk_Click(object sender, EventArgs e)
		{
			string text = "";
			StwRatingTable.HighChk(2, this.s_StwModelUnit, this.Edit_Function_cmb.Text, "1", ref text, 0.0);
			bool flag = this.Edit_Function_cmb.Text != this.s_StwNoneName;
			this.Edit_High_txt.Text = (this.Edit_High_chk.Checked ? "NULL" : text);
			this.Edit_High_txt.Enabled = (!this.Edit_High_chk.Checked && flag);
			this.Edit_High_txt.ForeColor = Color.Black;
			this.Edit_EnableTextBox();
		}
		/// <summary>
		/// Checking sets time to "OFF"; unchecking restores "1.0".
		/// </summary>
		private void Edit_Time_chk_Click(object sender, EventArgs e)
		{
			bool flag = this.Edit_Function_cmb.Text != this.s_StwNoneName;
			this.Edit_Time_txt.Text = (this.Edit_Time_chk.Checked ? "OFF" : "1.0");
			this.Edit_Time_txt.Enabled = (!this.Edit_Time_chk.Checked && flag);
			this.Edit_Time_txt.ForeColor = Color.Black;
			this.Edit_EnableTextBox();
		}
		/// <summary>
		/// The button caption's first character names the unit, e.g. a caption starting "2" resets
		/// unit index 1, so captions must start with a digit.
		/// </summary>
		private void Edit_ScanAllx_bt_Click(object sender, EventArgs e)
		{
			this.Edit_Set_ScanAllx(int.Parse(((Button)sender).Text.Substring(0, 1)) - 1);
		}
		private void Edit_Set_ScanAllx(int unit)
		{
			for (int i = 0; i < 8; i++)
			{
				this.s_Edit_Scan_cmb[unit, i].Text = "x";
			}
		}
		private void Edit_Enable_ScanAllx(int unit, bool flg)
		{
			this.s_Edit_Allx_bt[unit].Enabled = flg;
			for (int i = 0; i < 8; i++)
			{
				this.s_Edit_Scan_cmb[unit, i].Enabled = flg;
			}
		}
		/// <summary>
		/// Only channels 6 and 7 get their item lists rebuilt from the unit's scanner type. The
		/// type named at s_StwScannerName[2] offers G and x, the one at index 1 offers H, L and x,
		/// and any other offers only x. All eight channels are then reset to x and enabled only
		/// when neither the unit nor the model is the none entry.
		/// </summary>
		private void Edit_Init_ScanCmb(int unit)
		{
			for (int i = 6; i < 8; i++)
			{
				this.s_Edit_Scan_cmb[unit, i].Items.Clear();
				if (this.s_Set_ScanUnit_cmb[unit].Text == this.s_StwScannerName[2])
				{
					this.s_Edit_Scan_cmb[unit, i].Items.Add("G");
				}
				else if (this.s_Set_ScanUnit_cmb[unit].Text == this.s_StwScannerName[1])
				{
					this.s_Edit_Scan_cmb[unit, i].Items.Add("H");
					this.s_Edit_Scan_cmb[unit, i].Items.Add("L");
				}
				this.s_Edit_Scan_cmb[unit, i].Items.Add("x");
			}
			this.Edit_Set_ScanAllx(unit);
			this.Edit_Enable_ScanAllx(unit, this.s_Set_ScanUnit_cmb[unit].Text != this.s_StwNoneName && this.StwModelName_cmb.Text != this.s_StwNoneName);
			this.AllTableScannerColorSet(unit);
		}
		/// <summary>
		/// Concatenates the eight channel texts in order, e.g. six "x" then "H" and "L" give
		/// "xxxxxxHL"; Edit_Set_ScanUnitData reads such a string back one character per channel.
		/// </summary>
		private string Edit_ScannerStr(int unit)
		{
			string text = "";
			for (int i = 0; i < 8; i++)
			{
				text += this.s_Edit_Scan_cmb[unit, i].Text;
			}
			return text;
		}
		/// <summary>
		/// Loads the scanner string in column dname of main-table row no; a null cell or a string
		/// not exactly 8 characters long resets the unit to all x.
		/// </summary>
		private void Edit_Set_ScanUnitData(int unit, string dname, int no)
		{
			if (this.ManuSeqMainTbl_dgv[dname, no].Value == null)
			{
				this.Edit_Set_ScanAllx(unit);
				return;
			}
			string text = this.ManuSeqMainTbl_dgv[dname, no].Value.ToString();
			if (text.Length == 8)
			{
				for (int i = 0; i < 8; i++)
				{
					this.s_Edit_Scan_cmb[unit, i].Text = text.Substring(i, 1);
				}
				return;
			}
			this.Edit_Set_ScanAllx(unit);
		}
		/// <summary>
		/// Reads the selected step from the device only when read-link is checked, ComPort_Close_bt
		/// is enabled and the address lies in the inclusive range s_ManuLinkAddr_L to
		/// s_ManuLinkAddr_H. The access label shows 1 during the read and returns to 0.
		/// </summary>
		private void Manu_STW_RlinkDataGet()
		{
			if (this.Manu_STW_Rlink_chk.Checked && this.ComPort_Close_bt.Enabled)
			{
				if (this.s_ManuLinkAddr_L <= this.s_ManuSelAddr && this.s_ManuSelAddr <= this.s_ManuLinkAddr_H)
				{
					this.SetStwAccessLabel(1);
					this.Get_StwManuData(this.s_ManuSelAddr);
					this.SetStwAccessLabel(0);
				}
			}
		}
		/// <summary>
		/// The write button and edit grid stay disabled while the address is refreshed and the
		/// write runs, then are re-enabled.
		/// </summary>
		private void Edit_Write_bt_Click(object sender, EventArgs e)
		{
			this.Edit_Write_bt.Enabled = false;
			this.ManuSeqEditTbl_dgv.Enabled = false;
			this.Set_ManuSelAddr();
			this.Edit_WriteDataSet(true);
			this.Edit_Write_bt.Enabled = true;
			this.ManuSeqEditTbl_dgv.Enabled = true;
		}
		/// <summary>
		/// Nothing happens for a negative address or a false flag. The row is cleared first, so the
		/// none function leaves it empty. Otherwise the panel fills it: frequency only for ACW and
		/// GB, arc and its utilities only for ACW and DCW, and scanner strings only for units whose
		/// all-x button is enabled.
		/// </summary>
		private void Edit_WriteDataSet(bool flag)
		{
			if (this.s_ManuSelAddr < 0)
			{
				return;
			}
			if (!flag)
			{
				return;
			}
			this.Clear_SelectManuSeqMainTbl(this.s_ManuSelAddr);
			if (this.Edit_Function_cmb.Text != this.s_StwNoneName)
			{
				this.ManuSeqMainTbl_dgv["MANU_MODE", this.s_ManuSelAddr].Value = this.Edit_Function_cmb.Text;
				this.ManuSeqMainTbl_dgv["MANU_NAME", this.s_ManuSelAddr].Value = this.Edit_Name_txt.Text.Trim();
				this.ManuSeqMainTbl_dgv["MANU_SETTING", this.s_ManuSelAddr].Value = this.Edit_Setting_txt.Text;
				this.ManuSeqMainTbl_dgv["MANU_SUNIT", this.s_ManuSelAddr].Value = this.Edit_Setting_lbl.Text;
				this.ManuSeqMainTbl_dgv["MANU_REF", this.s_ManuSelAddr].Value = this.Edit_REF_txt.Text;
				this.ManuSeqMainTbl_dgv["MANU_HIGH", this.s_ManuSelAddr].Value = this.Edit_High_txt.Text;
				this.ManuSeqMainTbl_dgv["MANU_LOW", this.s_ManuSelAddr].Value = this.Edit_Low_txt.Text;
				this.ManuSeqMainTbl_dgv["MANU_RUNIT", this.s_ManuSelAddr].Value = this.Edit_REF_lbl.Text;
				this.ManuSeqMainTbl_dgv["MANU_TIME", this.s_ManuSelAddr].Value = this.Edit_Time_txt.Text;
				this.ManuSeqMainTbl_dgv["MANU_RAMP", this.s_ManuSelAddr].Value = this.Edit_Ramp_txt.Text;
				this.ManuSeqMainTbl_dgv["MANU_U_PASS", this.s_ManuSelAddr].Value = this.Edit_UtilPass_cmb.Text;
				this.ManuSeqMainTbl_dgv["MANU_U_FAIL", this.s_ManuSelAddr].Value = this.Edit_UtilFail_cmb.Text;
				this.ManuSeqMainTbl_dgv["MANU_U_HOLD", this.s_ManuSelAddr].Value = this.Edit_UtilHold_cmb.Text;
				if (this.Edit_Function_cmb.Text == this.s_StwFuncACW || this.Edit_Function_cmb.Text == this.s_StwFuncGB)
				{
					this.ManuSeqMainTbl_dgv["MANU_FREQ", this.s_ManuSelAddr].Value = this.Edit_Freq_cmb.Text;
				}
				if (this.Edit_Function_cmb.Text == this.s_StwFuncACW || this.Edit_Function_cmb.Text == this.s_StwFuncDCW)
				{
					this.ManuSeqMainTbl_dgv["MANU_ARC", this.s_ManuSelAddr].Value = this.Edit_ARC_txt.Text;
					this.ManuSeqMainTbl_dgv["MANU_U_ARC", this.s_ManuSelAddr].Value = this.Edit_UtilArc_cmb.Text;
					this.ManuSeqMainTbl_dgv["MANU_U_GRD", this.s_ManuSelAddr].Value = this.Edit_UtilGnd_cmb.Text;
				}
				if (this.Edit_ScanAllx01_bt.Enabled)
				{
					this.ManuSeqMainTbl_dgv["MANU_S01", this.s_ManuSelAddr].Value = this.Edit_ScannerStr(0);
				}
				if (this.Edit_ScanAllx02_bt.Enabled)
				{
					this.ManuSeqMainTbl_dgv["MANU_S02", this.s_ManuSelAddr].Value = this.Edit_ScannerStr(1);
				}
				if (this.Edit_ScanAllx03_bt.Enabled)
				{
					this.ManuSeqMainTbl_dgv["MANU_S03", this.s_ManuSelAddr].Value = this.Edit_ScannerStr(2);
				}
				if (this.Edit_ScanAllx04_bt.Enabled)
				{
					this.ManuSeqMainTbl_dgv["MANU_S04", this.s_ManuSelAddr].Value = this.Edit_ScannerStr(3);
				}
				// When the step went to the device, STWset_ManuSeqEditTbl already handled the
				// matching edit rows, so the local copy below is skipped.
				if (this.STWset_ManuSeqEditTbl(this.s_ManuSelAddr))
				{
					return;
				}
			}
			else if (this.Edit_AutoRead_chk.Checked && this.Edit_AutoRead_chk.Enabled)
			{
				// With the none function and auto-read both checked and enabled, the scanner
				// combos of all four units are reset to x.
				for (int i = 0; i < 4; i++)
				{
					this.Edit_Set_ScanAllx(i);
				}
			}
			// Refreshes each of the first 100 edit-table rows whose column 0 text equals that of
			// the main row just written.
			string text = this.Get_GridViewStr(0, this.s_ManuSelAddr, this.ManuSeqMainTbl_dgv);
			for (int i = 0; i < 100; i++)
			{
				if (text == this.Get_GridViewStr(0, i, this.ManuSeqEditTbl_dgv))
				{
					this.ManuSeqTableDataCopy(this.s_ManuSelAddr, i);
				}
			}
		}
		/// <summary>
		/// Sends row no to the device and reads it back, only when write-link is checked,
		/// ComPort_Close_bt is enabled, a function is chosen and no lies in the link address range.
		/// The access label shows 2 while sending and 1 while reading. Edit rows hold 1-based
		/// numbers in column 0, so no 4 matches the row showing 5, and each match goes to
		/// Manu_ReadStwData. It returns true only on this path.
		/// </summary>
		private bool STWset_ManuSeqEditTbl(int no)
		{
			if (this.Manu_STW_Wlink_chk.Checked && this.ComPort_Close_bt.Enabled && this.Edit_Function_cmb.Text != this.s_StwNoneName && this.s_ManuLinkAddr_L <= no && no <= this.s_ManuLinkAddr_H)
			{
				this.SetStwAccessLabel(2);
				this.Set_StwManuData(no);
				this.SetStwAccessLabel(1);
				this.Get_StwManuData(no);
				for (int i = 0; i < 100; i++)
				{
					if (Convert.ToInt32(this.ManuSeqEditTbl_dgv[0, i].Value.ToString()) - 1 == no)
					{
						this.Manu_ReadStwData(no, i);
					}
				}
				this.Set_SerialData("*cls");
				this.SetStwAccessLabel(0);
				return true;
			}
			return false;
		}
	}
}
