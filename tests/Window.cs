using System;
using System.Reflection;
using System.Windows.Forms;
using STW_SequenceProg;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace STW_SequenceProg.Tests
{
    // Drives MainForm as a user does: the window is shown, tab pages are selected and the
    // controls' own events are raised.
    sealed class Window : IDisposable
    {
        public readonly MainForm Form;

        public Window()
        {
            Form = new MainForm();
            Form.Show();
            Application.DoEvents();
        }

        public T Get<T>(string name)
        {
            return (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
        }
        public Control this[string name] { get { return Get<Control>(name); } }
        public DataGridView Grid(string name) { return Get<DataGridView>(name); }
        public string Cell(string grid, int col, int row) { return Convert.ToString(Grid(grid)[col, row].Value); }

        // Selects the tab pages that hold c, then tells whether the user sees it
        public bool Shown(Control c)
        {
            for (Control p = c; p != null; p = p.Parent)
            {
                TabPage page = p as TabPage;
                if (page != null) ((TabControl)page.Parent).SelectedTab = page;
            }
            Application.DoEvents();
            return c.Visible;
        }

        public void Click(string name)
        {
            Control c = this[name];
            Assert.True(Shown(c) && c.Enabled, name + " can not be pressed");
            if (c is Button) ((Button)c).PerformClick();
            else Raise(name, "OnClick", EventArgs.Empty);
            Application.DoEvents();
        }

        // Raises a control's own event, as the user's mouse or keyboard does
        public void Raise(string name, string method, EventArgs e)
        {
            Control c = this[name];
            Shown(c);
            c.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(c, new object[] { e });
            Application.DoEvents();
        }

        // Clicks a cell of a grid
        public void Select(string grid, int col, int row)
        {
            DataGridView g = Grid(grid);
            Shown(g);
            g.CurrentCell = g[col, row];
            Raise(grid, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
        }

        // Moves a grid's cursor to a row with a key other than Up or Down, as Enter does
        public void Move(string grid, int row, Keys key)
        {
            DataGridView g = Grid(grid);
            Shown(g);
            g.CurrentCell = g[1, row];
            Raise(grid, "OnKeyUp", new KeyEventArgs(key));
        }

        // Types into a text box and leaves it
        public void Type(string name, string text)
        {
            TextBox t = Get<TextBox>(name);
            Shown(t);
            t.Text = text;
            Raise(name, "OnKeyUp", new KeyEventArgs(Keys.Enter));
            Raise(name, "OnLeave", EventArgs.Empty);
        }

        public void Choose(string name, string item)
        {
            ComboBox c = Get<ComboBox>(name);
            Assert.True(Shown(c) && c.Enabled, name + " can not be chosen");
            c.SelectedIndex = c.Items.IndexOf(item);
            Assert.Equal(item, c.Text);
            Application.DoEvents();
        }

        // Answers the next dialogs, one action each, from a timer on the UI thread
        public static void Answer(params Action<Form>[] answers)
        {
            int next = 0;
            var done = new System.Collections.Generic.List<Form>();
            Timer t = new Timer { Interval = 100 };
            t.Tick += (s, e) =>
            {
                foreach (Form f in new System.Collections.ArrayList(Application.OpenForms))
                {
                    if (f is MainForm || done.Contains(f) || next == answers.Length) continue;
                    done.Add(f);
                    if (++next == answers.Length) t.Stop();
                    answers[next - 1](f);
                    return;
                }
            };
            t.Start();
        }

        // A file dialog's answer: the file name typed in and accepted
        public static Action<Form> FileName(string path)
        {
            return f =>
            {
                foreach (Control c in f.Controls)
                    if (c.GetType() == typeof(ComboBox) && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown) c.Text = path;
                ((Button)f.AcceptButton).PerformClick();
            };
        }

        // A message box's answer: its text is kept in `shown`, then OK
        public static Action<Form> Message(System.Collections.Generic.List<string> shown)
        {
            return f =>
            {
                shown.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f));
                f.Close();
            };
        }

        public void Dispose()
        {
            Form.Dispose();
            Application.DoEvents();
        }
    }
}
