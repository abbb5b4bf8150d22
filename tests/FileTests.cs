/*
 * Checks saving and loading a sequence file, the stop on a bad line, the folder and file-name
 * boxes, and keeping the settings at program end. Fill builds a window with known content through
 * the editor and automatic-table helpers, and Set_SaveFile_bt writes it. A second Window then
 * loads the file, so the round trip passes through the file alone. Every dialog answer is given
 * with Window.Answer before the click that needs it.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace STW_SequenceProg.Tests
{
    public class FileTests
    {
        static string TempDir()
        {
            // A random name under the temp path gives each test its own folder, which is created
            // so the save and the folder checks find it.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        // A window with two steps, the first with scanner channels, and one automatic row
        static void Fill(Window w)
        {
            w.Choose("StwModelName_cmb", "9804");
            w.Choose("Set_ScanUnit1_cmb", "S1");
            // Row 0 gets ACW with only Edit_Scan13_cmb set to L, which is later read back as
            // xxLxxxxx; row 2 gets the IR step.
            w.Select("ManuSeqEditTbl_dgv", 1, 0);
            w.Choose("Edit_Function_cmb", "ACW");
            w.Choose("Edit_Scan13_cmb", "L");
            w.Click("Edit_Write_bt");
            EditTests.WriteStep(w, 2, "IR", "Ins", "250");
            // Automatic row 1 gets step 3, the IR step, under the name Auto2.
            w.Select("AutoSeqTbl_dgv", 2, 1);
            AutoTests.Pick(w, 3);
            w.Click("Auto_Insert_bt");
            w.Type("Auto_Name_txt", "Auto2");
            w.Click("Auto_Write_bt");
        }

        [Fact]
        public void SequenceIsSavedAndLoadedIntoAFreshWindow()
        {
            string dir = TempDir(), path = Path.Combine(dir, "seq.csv");
            using (Window w = new Window())
            {
                Fill(w);
                // The file name is answered before the save click, and the save then fills the
                // folder and file boxes from that path.
                Window.Answer(Window.FileName(path));
                w.Click("Set_SaveFile_bt");
                Assert.Equal(dir, w["FolderName_txt"].Text);
                Assert.Equal("seq.csv", w["FileName_txt"].Text);
            }
            // The file is read as Shift-JIS; it holds a model line STW,9804 and a scanner line
            // SC,1,S1.
            string[] lines = File.ReadAllLines(path, Encoding.GetEncoding("shift_jis"));
            Assert.Contains("STW,9804", lines);
            Assert.Contains("SC,1,S1", lines);
            // A new window loads the file, and the model, scanner unit, all three tables and the
            // automatic row come back; the editor shows row 0 with L on Edit_Scan13_cmb.
            using (Window w = new Window())
            {
                Window.Answer(Window.FileName(path));
                w.Click("Set_LoadFile_bt");
                Assert.Equal("9804", w["StwModelName_cmb"].Text);
                Assert.Equal("S1", w["Set_ScanUnit1_cmb"].Text);
                Assert.Equal("ACW", w.Cell("ManuSeqEditTbl_dgv", 2, 0));
                Assert.Equal("xxLxxxxx", w.Cell("ManuSeqEditTbl_dgv", 20, 0));
                Assert.Equal("Ins", w.Cell("ManuSelectTbl_dgv", 1, 2));
                Assert.Equal("250", w.Cell("ManuSeqMainTbl_dgv", 4, 2));
                Assert.Equal("Auto2", w.Cell("AutoSeqTbl_dgv", 1, 1));
                Assert.Equal("003", w.Cell("AutoSeqTbl_dgv", 2, 1));
                Assert.Equal("ACW", w["Edit_Function_cmb"].Text);
                Assert.Equal("L", w["Edit_Scan13_cmb"].Text);
            }
        }

        [Fact]
        public void BadLineStopsTheLoadAndKeepsWhatWasRead()
        {
            string dir = TempDir(), path = Path.Combine(dir, "bad.csv");
            using (Window w = new Window())
            {
                Fill(w);
                Window.Answer(Window.FileName(path));
                w.Click("Set_SaveFile_bt");
            }
            Encoding sjis = Encoding.GetEncoding("shift_jis");
            // Changing MANU,002 to MANU,x02 makes that line unreadable.
            File.WriteAllText(path, File.ReadAllText(path, sjis).Replace("MANU,002", "MANU,x02"), sjis);
            List<string> shown = new List<string>();
            using (Window w = new Window())
            {
                // The load shows a single message, keeps row 0, which was read before the bad
                // line, and leaves the IR step of row 2 empty.
                Window.Answer(Window.FileName(path), Window.Message(shown));
                w.Click("Set_LoadFile_bt");
                Assert.Equal(new[] { "Error reading file." }, shown);
                Assert.Equal("ACW", w.Cell("ManuSeqMainTbl_dgv", 2, 0));
                Assert.Equal("", w.Cell("ManuSeqMainTbl_dgv", 2, 2));
            }
        }

        [Fact]
        public void FolderBoxTakesDefaultsChecksAndDrops()
        {
            string dir = TempDir();
            List<string> shown = new List<string>();
            using (Window w = new Window())
            {
                // A folder that does not exist, confirmed with Enter, gives the message There is
                // not folder.
                w["FolderName_txt"].Text = Path.Combine(dir, "none");
                Window.Answer(Window.Message(shown));
                w.Raise("FolderName_txt", "OnKeyPress", new KeyPressEventArgs('\r'));
                Assert.Equal(new[] { "There is not folder." }, shown);

                // The drop list holds a file path and then the folder; DragEnter allows All, and
                // the drop leaves the folder in the box.
                DragEventArgs drop = new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { Path.Combine(dir, "x.csv"), dir }), 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
                w.Raise("FolderName_txt", "OnDragEnter", drop);
                Assert.Equal(DragDropEffects.All, drop.Effect);
                w.Raise("FolderName_txt", "OnDragDrop", drop);
                Assert.Equal(dir, w["FolderName_txt"].Text);

                w["FileName_txt"].Text = "other.csv";
                // The default button sets the current directory and STW-TestPattern.csv, replacing
                // other.csv.
                w.Click("Set_DefautFileName_bt");
                Assert.Equal(Directory.GetCurrentDirectory(), w["FolderName_txt"].Text);
                Assert.Equal("STW-TestPattern.csv", w["FileName_txt"].Text);
            }
        }

        [Fact]
        public void EndKeepsTheSettingsForTheNextStart()
        {
            // The current directory moves to a fresh folder, where End writes stw.stg and where
            // the next window finds it; finally restores the old directory for the other tests.
            string dir = TempDir(), old = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(dir);
            try
            {
                using (Window w = new Window())
                {
                    w.Click("DebugView_chk");
                    w.Click("DebugSet_01_bt");
                    w["FolderName_txt"].Text = old;
                    w["FileName_txt"].Text = "kept.csv";
                    // The values 10 and 60 are set after the two debug clicks and checked in the
                    // next window.
                    w.Get<NumericUpDown>("Manu_STW_No2S_num").Value = 10;
                    w.Get<NumericUpDown>("Auto_STW_No3E_num").Value = 60;
                    w.Click("EndApplication_bt");
                }
                Assert.True(File.Exists(Path.Combine(dir, "stw.stg")));
                using (Window w = new Window())
                {
                    Assert.Equal(old, w["FolderName_txt"].Text);
                    Assert.Equal("kept.csv", w["FileName_txt"].Text);
                    Assert.Equal(10, w.Get<NumericUpDown>("Manu_STW_No2S_num").Value);
                    Assert.Equal(60, w.Get<NumericUpDown>("Auto_STW_No3E_num").Value);
                }
            }
            finally
            {
                Directory.SetCurrentDirectory(old);
            }
        }
    }
}
