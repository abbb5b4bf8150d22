/*
 * Runs the Windows Forms message loop on an STA thread until MainForm closes.
 */
using System;
using System.Windows.Forms;

namespace STW_SequenceProg
{
    static class Program
    {
        [STAThread]
        static void Main() {
            Application.Run( new MainForm() ) ;
        }
    }
}
