using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace STW_SequenceProg.Tests
{
    // The tester stand-in (stubs/) on a pseudo-terminal of its own, as run.sh start puts it
    sealed class Tester : IDisposable
    {
        static int s_Next = 70;
        /// <summary>
        /// Each Tester takes the next number from 70 up, so tests in one run get different links.
        /// </summary>
        public readonly string Port = "/dev/ttyUSB" + s_Next++;
        readonly Process m_Socat;

        public Tester(string idn = "STW-9804,SN0001,V1.00", string scan = "1,2,0,0")
        {
            string exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/bin/Release/net48/TesterStandIn.exe"));
            // Commas in the answers are escaped with backslashes, since socat splits address
            // options at commas.
            m_Socat = Process.Start(new ProcessStartInfo("socat",
                "PTY,link=" + Port + ",raw,echo=0 \"EXEC:mono " + exe + " " + idn.Replace(",", "\\,") + " " + scan.Replace(",", "\\,") + "\"") { UseShellExecute = false });
            // Waits up to 100 × 50 ms, five seconds, for socat to create the link, and returns
            // even if it never appears.
            for (int i = 0; i < 100 && !File.Exists(Port); i++) Thread.Sleep(50);
        }

        // Search, choose this port and Open, as the user does
        public void Connect(Window w)
        {
            w.Click("ComPortSearch_bt");
            ListBox ports = w.Get<ListBox>("ComPort_lst");
            // The search must list this port before it is selected and opened.
            Assert.Contains(Port, ports.Items.Cast());
            ports.SelectedItem = Port;
            w.Click("ComPort_Open_bt");
        }

        public void Dispose()
        {
            // Kills socat if it is still running, then waits for it to exit.
            if (!m_Socat.HasExited) m_Socat.Kill();
            m_Socat.WaitForExit();
        }
    }
}
