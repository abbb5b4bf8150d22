using System;

namespace STW_SequenceProg
{
    /// <summary>
    /// 定格テーブル: the tester's rating rules for the step editor (defaults, ranges, decimals)
    /// </summary>
    public static class StwRatingTable
    {
        // Function code - 1 is the row of the tables below: ACW, DCW, IR, GB
        private static readonly string[] s_FuncName = { "ACW", "DCW", "IR", "GB" };
        // Setting: min, max, decimals
        private static readonly double[,] s_Setting = { { 0.05, 5, 3 }, { 0.05, 6, 3 }, { 50, 1000, 0 }, { 3, 32, 2 } };
        // High: min, max 98xx, max 99xx, power limit 98xx, 99xx (High x setting, 0 = none), decimals
        private static readonly double[,] s_High = {
            { 0.001,   40,   100, 200000, 500000, 3 },
            { 0.001,   10,    20,  50000, 100000, 3 },
            {     1, 9999, 50000,      0,      0, 0 },
            {     1,  650,   650,   5400,   5400, 0 } };
        // Defaults of item 0 Setting, 1 REF, 2 High, 3 Time, 4 Ramp, 5 ARC, 6 Low
        private static readonly string[,] s_Init = {
            { "1.000", "0.000", "10.000", "1.0", "0.1", "0.000", "0.000" },
            { "1.000", "0.000",  "2.000", "1.0", "0.1", "0.000", "0.000" },
            {   "500",     "0",   "NULL", "1.0", "0.1",      "",     "1" },
            { "10.00",     "0",    "100", "1.0", "0.1",      "",     "0" } };

        /// <summary>
        /// ファンクションコード: ACW 1, DCW 2, IR 3, GB 4, other 0
        /// </summary>
        public static int Get_FunctionCode(string mode)
        {
            return Array.IndexOf(s_FuncName, mode) + 1;
        }

        /// <summary>
        /// 編集欄の初期値
        /// </summary>
        public static string InitData(int item, int unit, string func)
        {
            int f = Get_FunctionCode(func) - 1;
            if (f < 0 || item < 0 || s_Init.GetLength(1) <= item) return "";
            return s_Init[f, item];
        }

        public static bool SettingChk(int mode, int unit, string func, string text, ref string str)
        {
            int f = Get_FunctionCode(func) - 1;
            if (f < 0) return NoneChk(mode, text, ref str);
            return RangeChk(text, s_Setting[f, 0], s_Setting[f, 1], (int)s_Setting[f, 2], ref str);
        }

        public static bool RefChk(int mode, int unit, string func, string text, ref string str, double setting)
        {
            int f = Get_FunctionCode(func) - 1;
            if (f < 0) return NoneChk(mode, text, ref str);
            return RangeChk(text, 0, HighMax(f, unit, setting), (int)s_High[f, 5], ref str);
        }

        /// <summary>
        /// mode 2: the highest allowed High into str
        /// </summary>
        public static bool HighChk(int mode, int unit, string func, string text, ref string str, double setting)
        {
            int f = Get_FunctionCode(func) - 1;
            if (f < 0) return NoneChk(mode, text, ref str);
            int dec = (int)s_High[f, 5];
            double max = HighMax(f, unit, setting);
            if (mode == 2)
            {
                str = max.ToString("F" + dec);
                return true;
            }
            // IR only: NULL = no upper limit
            if (f == 2 && text == "NULL")
            {
                str = text;
                return true;
            }
            return RangeChk(text, s_High[f, 0], max, dec, ref str);
        }

        /// <summary>
        /// mode 1: the lowest allowed Low into str
        /// </summary>
        public static bool LowChk(int mode, int unit, string func, string text, ref string str, double setting)
        {
            int f = Get_FunctionCode(func) - 1;
            if (f < 0) return NoneChk(mode, text, ref str);
            int dec = (int)s_High[f, 5];
            double min = (f == 2) ? s_High[f, 0] : 0;
            if (mode == 1)
            {
                str = min.ToString("F" + dec);
                return true;
            }
            return RangeChk(text, min, HighMax(f, unit, setting), dec, ref str);
        }

        public static bool TestTimeChk(int mode, string func, string text, ref string str)
        {
            if (Get_FunctionCode(func) == 0) return NoneChk(mode, text, ref str);
            if (text == "OFF")
            {
                str = text;
                return true;
            }
            return RangeChk(text, 0.3, 999.9, 1, ref str);
        }

        public static bool RampChk(int mode, string func, string text, ref string str)
        {
            if (Get_FunctionCode(func) == 0) return NoneChk(mode, text, ref str);
            return RangeChk(text, 0.1, 999.9, 1, ref str);
        }

        /// <summary>
        /// ARC (ACW, DCW only): up to twice the High text
        /// </summary>
        public static bool ArcChk(int mode, int unit, string func, string text, ref string str, string highText)
        {
            int f = Get_FunctionCode(func) - 1;
            if (f < 0 || 1 < f) return NoneChk(mode, text, ref str);
            double high;
            double max = double.TryParse(highText, out high) ? high * 2 : HighMax(f, unit, 0);
            return RangeChk(text, 0, max, (int)s_High[f, 5], ref str);
        }

        // Fixed maximum of High, lowered by the power rule when the setting is known
        private static double HighMax(int f, int unit, double setting)
        {
            int u = (unit == 9) ? 1 : 0;
            double max = s_High[f, 1 + u];
            double power = s_High[f, 3 + u];
            if (0 < setting && 0 < power && power / setting < max)
            {
                // rounded down to the High decimals, so the reported maximum itself passes
                double k = Math.Pow(10, s_High[f, 5]);
                max = Math.Floor(power / setting * k + 1e-9) / k;
            }
            return max;
        }

        // The text as a number with dec decimals, inside min..max; no number comes back unchanged
        private static bool RangeChk(string text, double min, double max, int dec, ref string str)
        {
            double val;
            if (!double.TryParse(text, out val))
            {
                str = text;
                return false;
            }
            val = Math.Round(val, dec);
            str = val.ToString("F" + dec);
            return min <= val && val <= max;
        }

        // None function: every check passes, the limits are 0
        private static bool NoneChk(int mode, string text, ref string str)
        {
            str = (mode == 0) ? text : "0";
            return true;
        }
    }
}
