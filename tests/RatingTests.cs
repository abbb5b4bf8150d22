/*
 * Checks the ratings a chosen model gives: which functions it offers, the unit and range labels,
 * the editor defaults and the red marking of values out of range. It also calls the StwRatingTable
 * checks directly. Each check takes a mode number first and the text to check. It returns whether
 * the text passes and writes a result into s: a formatted value, a limit, or the text unchanged.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace STW_SequenceProg.Tests
{
    public class RatingTests
    {
        /// <summary>
        /// Reads the function choices as strings; Cast&lt;object&gt;() here is the LINQ method,
        /// since it has a type argument.
        /// </summary>
        static string[] Functions(Window w)
        {
            return w.Get<ComboBox>("Edit_Function_cmb").Items.Cast<object>().Select(o => o.ToString()).ToArray();
        }

        [Fact]
        public void ModelChoiceOffersItsFunctionsAndRatingUnit()
        {
            using (Window w = new Window())
            {
                // 9801 offers only ACW, 9803 adds DCW and IR, and 9904 adds GB; ----- is always
                // last. The IR limit is 9999 MΩ on 9803 but 50000 MΩ on 9904.
                w.Choose("StwModelName_cmb", "9801");
                Assert.Equal(new[] { "ACW", "-----" }, Functions(w));
                w.Choose("StwModelName_cmb", "9803");
                Assert.Equal(new[] { "ACW", "DCW", "IR", "-----" }, Functions(w));
                w.Choose("Edit_Function_cmb", "IR");
                Assert.Equal("Limit 1 - 9999 [MΩ]", w["Edit_HighLow_lbl"].Text);
                w.Choose("StwModelName_cmb", "9904");
                Assert.Equal(new[] { "ACW", "DCW", "IR", "GB", "-----" }, Functions(w));
                w.Choose("Edit_Function_cmb", "IR");
                Assert.Equal("Limit 1 - 50000 [MΩ]", w["Edit_HighLow_lbl"].Text);
            }
        }

        [Fact]
        public void EditorFillsDefaultsAndChecksRanges()
        {
            using (Window w = new Window())
            {
                w.Choose("StwModelName_cmb", "9804");
                w.Choose("Edit_Function_cmb", "ACW");
                // These are the ACW defaults of the setting, REF, High, Low, time, ramp and ARC
                // boxes, in that order.
                Assert.Equal(new[] { "1.000", "0.000", "10.000", "0.000", "1.0", "0.1", "0.000" },
                    new[] { "Setting", "REF", "High", "Low", "Time", "Ramp", "ARC" }.Select(f => w["Edit_" + f + "_txt"].Text));
                Assert.Equal("[kV]", w["Edit_Setting_lbl"].Text);
                Assert.Equal("Limit 0 - 40 [mA]", w["Edit_HighLow_lbl"].Text);
                Assert.Equal("On", w["Edit_UtilGnd_cmb"].Text);
                Assert.Equal(Color.Black, w["Edit_Low_txt"].ForeColor);

                // Typing 1.5 formats it to 1.500; High 50 is over the 40 mA limit and turns red,
                // and High 5 clears the red.
                w.Type("Edit_Setting_txt", "1.5");
                Assert.Equal("1.500", w["Edit_Setting_txt"].Text);
                w.Type("Edit_High_txt", "50");
                Assert.Equal(Color.Red, w["Edit_High_txt"].ForeColor);
                w.Type("Edit_High_txt", "5");
                Assert.Equal(Color.Black, w["Edit_High_txt"].ForeColor);
                // Low 5, equal to High 5, marks both boxes red, so Low that is not below High
                // counts as out of range.
                w.Type("Edit_Low_txt", "5");
                Assert.Equal(Color.Red, w["Edit_High_txt"].ForeColor);
                Assert.Equal(Color.Red, w["Edit_Low_txt"].ForeColor);

                // Checking the time box writes OFF and disables the text.
                w.Click("Edit_Time_chk");
                Assert.Equal("OFF", w["Edit_Time_txt"].Text);
                Assert.False(w["Edit_Time_txt"].Enabled);

                // The key filter sets KeyChar of a letter to \0, which drops it, and passes a
                // digit unchanged.
                KeyPressEventArgs letter = new KeyPressEventArgs('a'), digit = new KeyPressEventArgs('7');
                w.Raise("Edit_REF_txt", "OnKeyPress", letter);
                w.Raise("Edit_REF_txt", "OnKeyPress", digit);
                Assert.Equal('\0', letter.KeyChar);
                Assert.Equal('7', digit.KeyChar);

                // Switching to IR sets High to NULL with its box checked; unchecking gives 9999,
                // the IR maximum shown for 98xx, and enables the text.
                w.Choose("Edit_Function_cmb", "IR");
                Assert.Equal("NULL", w["Edit_High_txt"].Text);
                Assert.Equal(Color.Black, w["Edit_Low_txt"].ForeColor);
                Assert.True(w.Get<CheckBox>("Edit_High_chk").Checked);
                w.Click("Edit_High_chk");
                Assert.Equal("9999", w["Edit_High_txt"].Text);
                Assert.True(w["Edit_High_txt"].Enabled);

                // GB shows GBV[V] in place of the ramp and a computed GBV label; High 600 raises
                // that label from 1.000 to 6.000, above the 5.4 V rule of RatingRules, so it turns
                // red.
                w.Choose("Edit_Function_cmb", "GB");
                Assert.Equal("GBV[V]", w["Edit_Ramp_lbl"].Text);
                Assert.True(w.Shown(w["Edit_GBV_lbl"]));
                Assert.False(w.Shown(w["Edit_Ramp_txt"]));
                Assert.Equal("1.000", w["Edit_GBV_lbl"].Text);
                w.Type("Edit_High_txt", "600");
                Assert.Equal("6.000", w["Edit_GBV_lbl"].Text);
                Assert.Equal(Color.Red, w["Edit_GBV_lbl"].ForeColor);
            }
        }

        [Fact]
        public void RatingRules()
        {
            // With 0 as the first argument a check only tests the text; with 2, HighChk writes the
            // maximum into s, and with 1, LowChk writes the minimum.
            string s = "";
            // range edges and decimals
            Assert.True(StwRatingTable.SettingChk(0, 8, "ACW", "0.05", ref s));
            // 0.05 passes as 0.050 and 5.001 fails, so ACW on 8 takes three decimals up to 5.
            Assert.Equal("0.050", s);
            Assert.False(StwRatingTable.SettingChk(0, 8, "ACW", "5.001", ref s));
            Assert.True(StwRatingTable.SettingChk(0, 8, "DCW", "6", ref s));
            // IR 49 fails while DCW 6 passes; GB 32 comes back with two decimals, as 32.00.
            Assert.False(StwRatingTable.SettingChk(0, 8, "IR", "49", ref s));
            Assert.True(StwRatingTable.SettingChk(0, 8, "GB", "32", ref s));
            Assert.Equal("32.00", s);
            // IR Low 0 fails, but REF 0 passes with the same 500.
            Assert.False(StwRatingTable.LowChk(0, 8, "IR", "0", ref s, 500));
            Assert.True(StwRatingTable.RefChk(0, 8, "IR", "0", ref s, 500));
            // The second argument changes the ACW High ceiling: 100 passes with 9, while 40.001
            // fails with 8.
            Assert.True(StwRatingTable.HighChk(0, 9, "ACW", "100", ref s, 0));
            Assert.False(StwRatingTable.HighChk(0, 8, "ACW", "40.001", ref s, 0));
            // power and 5.4 V rules of the High maximum
            StwRatingTable.HighChk(2, 8, "DCW", "1", ref s, 6000);
            // DCW at 6000 gets 8.333, which is 50000 / 6000 cut to three decimals; so 8.333 passes
            // and 8.34 fails.
            Assert.Equal("8.333", s);
            Assert.True(StwRatingTable.HighChk(0, 8, "DCW", "8.333", ref s, 6000));
            Assert.False(StwRatingTable.HighChk(0, 8, "DCW", "8.34", ref s, 6000));
            StwRatingTable.HighChk(2, 9, "ACW", "1", ref s, 5000);
            // ACW on 9 at 5000 keeps the plain 100.000 ceiling.
            Assert.Equal("100.000", s);
            StwRatingTable.HighChk(2, 8, "GB", "1", ref s, 10);
            // GB at 10 gets 540, since 540 × 10 = 5400 matches the 5.4 V rule; REF 541 fails
            // against the same limit.
            Assert.Equal("540", s);
            Assert.False(StwRatingTable.RefChk(0, 8, "GB", "541", ref s, 10));
            StwRatingTable.LowChk(1, 8, "IR", "1", ref s, 0);
            // The IR Low minimum is 1.
            Assert.Equal("1", s);
            // ARC up to twice High, ACW and DCW only
            Assert.True(StwRatingTable.ArcChk(0, 8, "ACW", "20", ref s, "10.000"));
            // ARC may reach 20, twice High 10.000, but not 20.001; for IR an empty text passes
            // against NULL.
            Assert.False(StwRatingTable.ArcChk(0, 8, "ACW", "20.001", ref s, "10.000"));
            Assert.True(StwRatingTable.ArcChk(0, 8, "IR", "", ref s, "NULL"));
            // NULL and OFF
            Assert.True(StwRatingTable.HighChk(0, 8, "IR", "NULL", ref s, 500));
            // NULL passes for IR High but not for ACW; GB time takes OFF but not 0.2, and ACW ramp
            // 0 fails.
            Assert.False(StwRatingTable.HighChk(0, 8, "ACW", "NULL", ref s, 1000));
            Assert.True(StwRatingTable.TestTimeChk(0, "GB", "OFF", ref s));
            Assert.False(StwRatingTable.TestTimeChk(0, "GB", "0.2", ref s));
            Assert.False(StwRatingTable.RampChk(0, "ACW", "0", ref s));
            // the none function
            Assert.Equal("", StwRatingTable.InitData(0, 8, "-----"));
            // For ----- any text passes unchanged, its maximum is 0 and its function code is 0.
            Assert.True(StwRatingTable.SettingChk(0, 8, "-----", "abc", ref s));
            Assert.Equal("abc", s);
            StwRatingTable.HighChk(2, 8, "-----", "1", ref s, 0);
            Assert.Equal("0", s);
            Assert.Equal(0, StwRatingTable.Get_FunctionCode("-----"));
            // text that is no number comes back unchanged
            Assert.False(StwRatingTable.HighChk(0, 8, "ACW", "1.2.3", ref s, 1000));
            // Text that is not a number fails, and s keeps it as given.
            Assert.Equal("1.2.3", s);
        }
    }
}
