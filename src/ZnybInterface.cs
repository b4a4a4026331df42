/*
 * Provides the hospital-side operations. These are a person lookup form, a service query that
 * passes typed JSON through, catalogue downloads returned as DataTables, a sign-in followed by an
 * institution listing, and an Excel import. Download tags each row with a category column, so one
 * stored table can hold several catalogues. Frm医保信息下载 then shows one catalogue by a row filter
 * and, on download, replaces only the filtered rows before saving. Both downloads and the Excel
 * import return null to mean "nothing to store".
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ExcelDataReader;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WeifenLuo.WinFormsUI.Docking;
using Iguojia.Model;
using Iguojia.MyClass;

namespace ZnybInterface.MainClass
{
    public class HisClass
    {
        public void QueryRyxx()
        {
            // Opens as a free window, not docked. Each call makes a new one.
            new Frm医保交易(@"参保人员信息查询", "mdtrt_cert_type,mdtrt_cert_no", row => IguojiaPublic.Run("1101", row)).Show();
        }

        public string I3201(DataRow row) => IguojiaPublic.Run("3201", row);

        /// <summary>
        /// The row holds an "infno" column and an "input" column. The input text is parsed, so a
        /// JSON object is sent rather than a string. Text that is not JSON throws a parse error,
        /// which the form shows in the row.
        /// </summary>
        public string QueryYbfw(DataRow row) =>
            IguojiaPublic.Run<JToken>(row["infno"].ToString(), JToken.Parse(row["input"].ToString())).ToString(Formatting.None);

        public DataTable I1301() => Download("1301", "YKA001", @"西药中成药");
        public DataTable I1302() => Download("1302", "YKA001", @"中药饮片");
        public DataTable I1303() => Download("1303", "YKA001", @"医疗机构制剂");
        public DataTable I1305() => Download("1305", "YKA001", @"医疗服务项目");
        public DataTable I1306() => Download("1306", "YKA001", @"医用耗材");
        public DataTable I1307() => Download("1307", null, null);
        public DataTable I1309() => Download("1309", "AKB020", @"门诊慢特病种");
        public DataTable I1310() => Download("1310", "AKB020", @"按病种付费病种");
        public DataTable I1311() => Download("1311", "AKB020", @"日间手术治疗病种");
        public DataTable I1901() => Download("1901", null, null);

        /// <summary>
        /// Sends a null input and expects output.data to be an array. Adding a column with a
        /// default value also fills the existing rows, so for 1305 every row gets YKA001 =
        /// "医疗服务项目". A null column adds no tag.
        /// </summary>
        private static DataTable Download(string infno, string column, string value)
        {
            var table = IguojiaPublic.Run<JObject>(infno, null)["data"].ToObject<DataTable>();
            if (column != null) table.Columns.Add(new DataColumn(column) {DefaultValue = value});
            return table;
        }
    }

    public class InterfaceMethod
    {
        private readonly Func<string, object, I9001Model> _signIn;

        public InterfaceMethod(Func<string, object, I9001Model> signIn) => _signIn = signIn;

        public void I1201(string medinsType, Func<string, object, I1201Model> run)
        {
            // Signs in only once. The sign_no is kept in the shared SignNo, which every later Run
            // sends.
            if (IguojiaPublic.SignNo == null) IguojiaPublic.SignNo = _signIn("9001", null).sign_no;
            var rows = run("1201", new {medins_type = medinsType}).data.Rows.Cast<DataRow>();
            // Shows one line per institution as "code name".
            MessageBox.Show(string.Join(Environment.NewLine, rows.Select(r => r["fixmedins_code"] + " " + r["fixmedins_name"])));
        }

        /// <summary>
        /// Cancelling the dialog returns null. The reader starts on the first sheet, and its first
        /// row supplies the column names. Every later row becomes string values, and an empty cell
        /// becomes "".
        /// </summary>
        public DataTable MlxzExcel()
        {
            using (var dialog = new OpenFileDialog {Filter = @"Excel|*.xls;*.xlsx"})
            {
                if (dialog.ShowDialog() != DialogResult.OK) return null;
                using (var stream = File.OpenRead(dialog.FileName))
                using (var reader = ExcelReaderFactory.CreateReader(stream))
                {
                    var table = new DataTable();
                    while (reader.Read())
                    {
                        var values = Enumerable.Range(0, reader.FieldCount).Select(i => Convert.ToString(reader.GetValue(i))).ToArray();
                        if (table.Columns.Count > 0) table.Rows.Add(values);
                        else foreach (var value in values) table.Columns.Add(value);
                    }
                    return table;
                }
            }
        }
    }
}

namespace ZnybInterface.MainFrm
{
    /// <summary>
    /// The stored rows of table that match filter; "下载" replaces them with what download returns.
    /// </summary>
    public class Frm医保信息下载 : DockContent
    {
        public Frm医保信息下载(string title, string table, string filter, Func<DataTable> download)
        {
            Text = title;
            var grid = new DataGridView {Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false};
            var button = new Button {Text = @"下载", Dock = DockStyle.Top};
            var stored = IguojiaPublic.LoadTable(table);
            // With no stored file, the grid stays empty until the first download.
            if (stored != null) grid.DataSource = new DataView(stored) {RowFilter = filter};
            button.Click += (sender, e) =>
            {
                var rows = download();
                if (rows == null) return;
                // The file is read again on every click, so rows saved there by other forms are
                // kept. Without a file, an empty copy of the download's schema is the starting
                // point.
                stored = IguojiaPublic.LoadTable(table) ?? rows.Clone();
                // Rows matching the filter are only marked as deleted, and the save removes them.
                // The downloaded table has no primary key, so Merge appends its rows and adds any
                // missing columns. Two downloads of the same catalogue therefore still show its
                // rows once.
                foreach (var row in stored.Select(filter)) row.Delete();
                stored.Merge(rows, false, MissingSchemaAction.Add);
                IguojiaPublic.SaveTable(stored, table);
                grid.DataSource = new DataView(stored) {RowFilter = filter};
            };
            Controls.Add(grid);
            Controls.Add(button);
        }
    }
}
