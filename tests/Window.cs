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

        public void Dispose()
        {
            Form.Dispose();
            Application.DoEvents();
        }
    }
}
