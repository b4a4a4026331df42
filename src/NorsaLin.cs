/*
 * Starts the program with a main window that holds a dock panel and a toolbar. It also has helpers
 * that open a dockable form at most once per name and add items to the toolbar. A further form
 * matches local charge items to catalogue codes. LoadMenu.DockPanel is shared state that FrmMain
 * assigns before any form can be opened through it. The matching form edits the SFXM table in
 * place and saves it back to its XML file after each match.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using Iguojia.MyClass;
using NorsaLin.MyClass;

namespace NorsaLin
{
    internal static class Program
    {
        [STAThread]
        private static void Main() => Application.Run(new MyFrm.FrmMain());
    }
}

namespace NorsaLin.MyClass
{
    public static class LoadMenu
    {
        public static DockPanel DockPanel;

        /// <summary>
        /// The name is the key. If a document with this name is already open, it is brought forward
        /// and the new instance is disposed, so callers may build a fresh form on every click.
        /// DockPanel must already be assigned.
        /// </summary>
        public static void LoadDockForm(DockContent form, string name)
        {
            var open = DockPanel.Documents.OfType<DockContent>().FirstOrDefault(d => d.Name == name);
            if (open != null)
            {
                open.Activate();
                form.Dispose();
                return;
            }
            form.Name = name;
            form.Show(DockPanel, DockState.Document);
        }
    }

    public static class LoadTools
    {
        /// <summary>
        /// A separator item has empty text.
        /// </summary>
        public static void InsertMainTool(ToolStrip toolStrip) => toolStrip.Items.Add(new ToolStripSeparator());

        public static void AddMainTool(ToolStrip toolStrip, string text, EventHandler click) => toolStrip.Items.Add(text, null, click);

        public static ToolStripDropDownButton AddMainToolStripDropDownButton(ToolStrip toolStrip, string text)
        {
            var tsddb = new ToolStripDropDownButton(text);
            toolStrip.Items.Add(tsddb);
            return tsddb;
        }
    }
}

namespace NorsaLin.MyFrm
{
    public class FrmMain : Form
    {
        public FrmMain()
        {
            Text = @"NorsaLin";
            Size = new Size(1000, 700);
            var dockPanel = new DockPanel {Dock = DockStyle.Fill, Theme = new VS2015LightTheme()};
            var toolStrip = new ToolStrip();
            Controls.Add(dockPanel);
            Controls.Add(toolStrip);
            // This must happen before any menu handler calls LoadDockForm.
            LoadMenu.DockPanel = dockPanel;
            var menu = new MenuClass();
            // This window is not an MDI container, so MdiChildren is an empty array here.
            menu.Add(LoadTools.AddMainToolStripDropDownButton(toolStrip, @"医保"), MdiChildren, dockPanel);
            LoadTools.AddMainTool(toolStrip, @"离院结算", (sender, e) => MenuClass.InZy());
            menu.AddMainTools(toolStrip, MdiChildren, dockPanel);
        }
    }

    public static class LoadFrmYbsfxmdm
    {
        public static Frm医保收费项目对码 NewForm()
        {
            var sfxm = IguojiaPublic.LoadTable("SFXM");
            var ybxm = IguojiaPublic.LoadTable("GZ_YBXM");
            // The form is null when either table file is missing or has no rows, and callers must
            // handle that.
            if (sfxm == null || ybxm == null || sfxm.Rows.Count == 0 || ybxm.Rows.Count == 0) return null;
            return new Frm医保收费项目对码(sfxm, ybxm);
        }
    }

    public class Frm医保收费项目对码 : DockContent
    {
        public Frm医保收费项目对码(DataTable sfxm, DataTable ybxm)
        {
            Text = @"医保收费项目对码";
            // The grid is bound to sfxm itself, so edits made through DataRowView change the table
            // that is saved.
            var sfxmGrid = new DataGridView {Dock = DockStyle.Left, Width = 450, ReadOnly = true, AllowUserToAddRows = false, DataSource = sfxm};
            var ybxmGrid = new DataGridView {Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, DataSource = ybxm};
            var button = new Button {Text = @"对码", Dock = DockStyle.Top};
            // Copies med_list_codg from the selected catalogue row into YBBM of the selected
            // charge item, then rewrites the whole SFXM file. For example, with row 1 selected in
            // both grids, the second item gets the second code.
            button.Click += (sender, e) =>
            {
                ((DataRowView) sfxmGrid.CurrentRow.DataBoundItem)["YBBM"] = ((DataRowView) ybxmGrid.CurrentRow.DataBoundItem)["med_list_codg"];
                IguojiaPublic.SaveTable(sfxm, "SFXM");
            };
            // The fill grid is added first, so the left grid and the top button take their space
            // before it.
            Controls.Add(ybxmGrid);
            Controls.Add(sfxmGrid);
            Controls.Add(button);
        }
    }
}
