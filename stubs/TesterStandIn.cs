// Tester stand-in: a plain replacement for the withstanding-voltage tester, which is a device and
// is not rebuilt. It reads one command a line on standard input and writes each answer as one line
// ending in CR LF; socat puts it on a pseudo-terminal (see README). It keeps what it is sent and
// answers from that. Arguments: the *IDN? answer and the GSB:SCAN? answer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace TesterStandIn
{
    class Step
    {
        public string Mode = "", Name = "";
        public Dictionary<string, string> Values = new Dictionary<string, string>();
        public ulong High, Low;
    }

    class AutoStep
    {
        public string Name = "";
        public List<int> Pages = new List<int>();
    }

    class Program
    {
        static string s_Idn = "STW-9804,SN0001,V1.00", s_Scan = "1,2,0,0";
        static readonly Step[] s_Manu = Enumerable.Range(0, 100).Select(i => new Step()).ToArray();
        static readonly AutoStep[] s_Auto = Enumerable.Range(0, 100).Select(i => new AutoStep()).ToArray();
        static readonly Queue<string> s_Errors = new Queue<string>();
        static int s_ManuSel, s_AutoSel;

        static void Main(string[] args)
        {
            if (0 < args.Length) s_Idn = args[0];
            if (1 < args.Length) s_Scan = args[1];
            Console.Out.NewLine = "\r\n";
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0) continue;
                string answer = Execute(line);
                if (answer == null) continue;
                Console.WriteLine(answer);
                Console.Out.Flush();
            }
        }

        // One command: the answer of a query, null for a setting; an unknown command is queued as an error
        static string Execute(string line)
        {
            int sp = line.IndexOf(' ');
            string header = (sp < 0 ? line : line.Substring(0, sp)).ToUpperInvariant();
            string arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            bool query = header.EndsWith("?");
            // each node as its short form (four letters, three when the fourth is a vowel) and the number that follows it
            var nodes = header.TrimEnd('?').Split(':').Select(n => n.TrimEnd("0123456789".ToCharArray())).ToArray();
            var numbers = header.TrimEnd('?').Split(':').Select(n => n.Substring(n.TrimEnd("0123456789".ToCharArray()).Length)).ToArray();
            string key = string.Join(":", nodes.Select(n => n.Length <= 4 ? n : n.Substring(0, "AEIOU".IndexOf(n[3]) < 0 ? 4 : 3)));
            int no;
            int.TryParse(numbers[0], out no);
            string answer = query ? Query(key, no) : (Set(key, no, arg) ? null : "");
            if (query ? answer == null : answer != null) s_Errors.Enqueue("-113,\"Undefined header\"");
            return query ? answer : null;
        }

        static bool Set(string key, int no, string arg)
        {
            Step step = s_Manu[s_ManuSel];
            AutoStep auto = s_Auto[s_AutoSel];
            int n;
            string[] k = key.Split(':');
            switch (key)
            {
                case "*CLS": s_Errors.Clear(); return true;
                case "*RMT": return true;
                case "MAIN:FUNC": return arg.ToUpperInvariant() == "MANU" || arg.ToUpperInvariant() == "AUTO";
                case "MANU:STEP":
                    if (!int.TryParse(arg, out n) || n < 1 || 100 < n) return false;
                    s_ManuSel = n - 1;
                    return true;
                case "MANU:EDIT:MODE":
                    if (Array.IndexOf(new[] { "ACW", "DCW", "IR", "GB" }, arg.ToUpperInvariant()) < 0) return false;
                    step.Mode = arg.ToUpperInvariant();
                    return true;
                case "MANU:RTIM": step.Values["RTIM"] = arg; return true;
                case "MANU:NAME": step.Name = arg; return true;
                case "AUTO:STEP":
                    if (!int.TryParse(arg, out n) || n < 1 || 100 < n) return false;
                    s_AutoSel = n - 1;
                    return true;
                case "AUTO:PAGE:DEL":
                    if (!int.TryParse(arg, out n) || n < 1 || 16 < n) return false;
                    if (n <= auto.Pages.Count) auto.Pages.RemoveAt(n - 1);
                    return true;
                case "AUTO:EDIT:ADD":
                    if (!int.TryParse(arg, out n) || n < 1 || 100 < n || auto.Pages.Count == 16) return false;
                    auto.Pages.Add(n);
                    return true;
                case "AUTO:NAME": auto.Name = arg; return true;
            }
            if (k.Length == 3 && k[0] == "MANU" && Array.IndexOf(new[] { "ACW", "DCW", "IR", "GB", "UTIL" }, k[1]) >= 0)
            {
                step.Values[k[1] + ":" + k[2]] = arg;
                return true;
            }
            // GSBnnn:HI / GSBnnn:LOW Shhhhhhhh: the scanner bit words of step nnn
            ulong word;
            if (k.Length == 2 && k[0] == "GSB" && 1 <= no && no <= 100 && arg.StartsWith("S")
                && ulong.TryParse(arg.Substring(1), NumberStyles.AllowHexSpecifier, null, out word))
            {
                if (k[1] == "HI") s_Manu[no - 1].High = word;
                else if (k[1] == "LOW") s_Manu[no - 1].Low = word;
                else return false;
                return true;
            }
            return false;
        }

        static string Query(string key, int no)
        {
            Step step = s_Manu[s_ManuSel];
            string[] k = key.Split(':');
            switch (key)
            {
                case "*IDN": return s_Idn;
                case "GSB:SCAN": return s_Scan;
                case "SYST:ERR": return 0 < s_Errors.Count ? s_Errors.Dequeue() : "+0,\"No error\"";
                case "MANU:EDIT:SHOW": return (1 <= no && no <= 100) ? Show(s_Manu[no - 1]) : null;
                case "MANU:NAME": return step.Name;
                case "AUTO:NAME": return s_Auto[s_AutoSel].Name;
                case "AUTO:PAGE:SHOW":
                    if (no < 1 || 100 < no) return null;
                    List<int> pages = s_Auto[no - 1].Pages;
                    string text = "";
                    for (int p = 0; p < 16; p++)
                        text += (p + 1).ToString("D2") + (p < pages.Count ? ":" + pages[p].ToString("D3") : "") + "," + (p % 4 == 3 && p < 15 ? "\r\n" : "");
                    return text;
                case "MANU:UTIL:ARCM": return "ARC " + Value(step, "UTIL:ARCM").ToUpperInvariant();
                case "MANU:UTIL:FAIL":
                    string fail = Value(step, "UTIL:FAIL").ToUpperInvariant();
                    return fail == "CONT" ? "CONTINUE" : fail;
                case "MANU:UTIL:GRO":
                case "MANU:UTIL:PASS":
                case "MANU:UTIL:MAXH": return Value(step, "UTIL:" + k[2]).ToUpperInvariant();
            }
            if (k.Length == 3 && k[0] == "MANU" && Array.IndexOf(new[] { "ACW", "DCW", "IR", "GB" }, k[1]) >= 0)
            {
                if (k[2] == "FREQ") return Value(step, k[1] + ":FREQ") + "Hz";
                if (k[2] == "REF") return Unit(Value(step, k[1] + ":REF"), LimitUnit(k[1]));
                if (k[2] == "ARCC") return Unit(Value(step, k[1] + ":ARCC"), "mA");
            }
            if (k.Length == 2 && k[0] == "GSB" && 1 <= no && no <= 100)
            {
                if (k[1] == "HI") return "S" + s_Manu[no - 1].High.ToString("X8");
                if (k[1] == "LOW") return "S" + s_Manu[no - 1].Low.ToString("X8");
            }
            return null;
        }

        // MODE,<setting>,H=<high>,L=<low>,R=<ramp>S,T=<time>S with their units
        static string Show(Step step)
        {
            string f = step.Mode;
            if (f == "") return "";
            bool current = f == "ACW" || f == "DCW";
            string limit = LimitUnit(f);
            return f + "," + Unit(Value(step, f + (f == "GB" ? ":CURR" : ":VOLT")), f == "GB" ? "A" : "kV")
                + ",H=" + Unit(Value(step, f + (current ? ":CHIS" : ":RHIS")), limit)
                + ",L=" + Unit(Value(step, f + (current ? ":CLOS" : ":RLOS")), limit)
                + ",R=" + Unit(Value(step, "RTIM"), "S")
                + ",T=" + Unit(Value(step, f + ":TTIM"), "S");
        }

        // IR resistances in M on a 98xx, G on a 99xx (the model's second digit)
        static string LimitUnit(string f)
        {
            if (f == "IR") return s_Idn.Split(',')[0].Split('-').Last().Substring(1, 1) == "9" ? "G" : "M";
            return f == "GB" ? "mOhm" : "mA";
        }

        static string Value(Step step, string key)
        {
            string v;
            return step.Values.TryGetValue(key, out v) ? v : "";
        }

        // A number keeps its unit; a word (OFF, NULL) stays as it is
        static string Unit(string value, string unit)
        {
            double d;
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? value + unit : value;
        }
    }
}
