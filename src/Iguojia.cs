/*
 * Sends numbered transactions to a JSON service at the configured "YbUrl" and returns their
 * "output" part. It also keeps DataTables as XML files under "DataDir" and provides a dockable
 * grid form that submits each typed row through a delegate. A submit click copies each grid row
 * into a DataRow and calls the delegate, usually one of the HbsJxcClass methods or a lambda over
 * Run(infno, row). Run(infno, row) turns the row into an input object for Run<T>, which adds the
 * shared SignNo to every request. The form writes each row's answer, or the error message, into
 * its "结果" cell.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WeifenLuo.WinFormsUI.Docking;
using Iguojia.MyClass;

namespace Iguojia.MyClass
{
    public static class IguojiaPublic
    {
        /// <summary>
        /// Sent as sign_no in every request. It is null until something assigns it, for example the
        /// 9001 sign-in in InterfaceMethod.I1201, and it is then sent as null.
        /// </summary>
        public static string SignNo;

        /// <summary>
        /// The request body is {"infno":…,"sign_no":…,"input":…}, because the anonymous type takes
        /// its property names from the variables. A nonzero infcode becomes an exception carrying
        /// err_msg, which the grid forms catch and show in the row.
        /// </summary>
        public static T Run<T>(string infno, object input)
        {
            using (var client = new WebClient {Encoding = Encoding.UTF8})
            {
                client.Headers["Content-Type"] = "application/json";
                var answer = JObject.Parse(client.UploadString(ConfigurationManager.AppSettings["YbUrl"],
                    JsonConvert.SerializeObject(new {infno, sign_no = SignNo, input})));
                if ((int) answer["infcode"] != 0) throw new Exception((string) answer["err_msg"]);
                return answer["output"].ToObject<T>();
            }
        }

        /// <summary>
        /// Every column except "结果" is sent, so the previous answer is never part of the input. For
        /// example, a 商品盘存 row gives {"med_list_codg":"X01",…,"inv_cnt":"10"}. A DBNull cell
        /// becomes "". The output is returned as compact JSON text.
        /// </summary>
        public static string Run(string infno, DataRow row) => Run<JToken>(infno, row.Table.Columns.Cast<DataColumn>()
            .Where(c => c.ColumnName != "结果").ToDictionary(c => c.ColumnName, c => row[c].ToString())).ToString(Formatting.None);

        /// <summary>
        /// For example, "SFXM" maps to DataDir/SFXM.xml.
        /// </summary>
        private static string TablePath(string name) => Path.Combine(ConfigurationManager.AppSettings["DataDir"], name + ".xml");

        public static DataTable LoadTable(string name)
        {
            // A missing file yields null rather than an empty table, and callers test for it. Only
            // the first table in the file is returned.
            if (!File.Exists(TablePath(name))) return null;
            var dataSet = new DataSet();
            dataSet.ReadXml(TablePath(name));
            return dataSet.Tables[0];
        }

        public static void SaveTable(DataTable table, string name)
        {
            // Commits pending edits and removes rows marked deleted, such as those deleted by
            // Frm医保信息下载, so the file and the table in memory agree.
            table.AcceptChanges();
            // Writing a DataTable with its schema requires a table name. The rows are written as
            // elements with this name.
            table.TableName = name;
            Directory.CreateDirectory(ConfigurationManager.AppSettings["DataDir"]);
            table.WriteXml(TablePath(name), XmlWriteMode.WriteSchema);
        }
    }

    /// <summary>
    /// A grid form for any transaction. The caller names the input columns, and send decides where
    /// each row goes.
    /// </summary>
    public class Frm医保交易 : DockContent
    {
        public Frm医保交易(string title, string columns, Func<DataRow, string> send)
        {
            Text = title;
            // Unbound: under Mono a grid bound to a DataTable adds a blank row and loses typed ones.
            var grid = new DataGridView {Dock = DockStyle.Fill};
            // The table mirrors the grid's columns in the same order, so a row's cell values can
            // be added to it by position.
            var table = new DataTable();
            // "结果" is appended as the last column. For example, "psn_no,mdtrt_id,setl_id" gives
            // four columns.
            foreach (var column in (columns + ",结果").Split(','))
            {
                grid.Columns.Add(column, column);
                table.Columns.Add(column);
            }
            var button = new Button {Text = @"提交", Dock = DockStyle.Top};
            button.Click += (sender, e) =>
            {
                // Commits the cell still being edited so its value is submitted.
                grid.EndEdit();
                // Each DataRow only carries one send call, so the table is emptied to keep earlier
                // clicks from piling up.
                table.Clear();
                foreach (var row in grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow))
                {
                    try
                    {
                        // Rows.Add returns the new DataRow, which send receives. Empty cells
                        // become DBNull.
                        row.Cells["结果"].Value = send(table.Rows.Add(row.Cells.Cast<DataGridViewCell>().Select(c => c.Value).ToArray()));
                    }
                    catch (Exception ex)
                    {
                        // A failing row records its message, and the loop goes on with the next
                        // rows.
                        row.Cells["结果"].Value = ex.Message;
                    }
                }
            };
            Controls.Add(grid);
            Controls.Add(button);
        }
    }
}

namespace Iguojia.Model
{
    public class I9001Model
    {
        public string sign_no;
    }

    public class I1201Model
    {
        public DataTable data;
    }
}

namespace Iguojia.Jxc
{
    public static class HbsJxcClass
    {
        /// <summary>
        /// The list ends with a comma so each form can append its own columns. For example, Columns
        /// + "inv_cnt" gives four columns.
        /// </summary>
        public const string Columns = "med_list_codg,fixmedins_hilist_id,fixmedins_hilist_name,";

        /// <summary>
        /// Each method sends a row under a fixed transaction number.
        /// </summary>
        public static string Ylbzjjjsqd(DataRow row) => IguojiaPublic.Run("4101", row);
        public static string JxcSppc(DataRow row) => IguojiaPublic.Run("3501", row);
        public static string JxcSpkc(DataRow row) => IguojiaPublic.Run("3502", row);
        public static string JxcSpcg(DataRow row) => IguojiaPublic.Run("3503", row);
        public static string JxcSpcgth(DataRow row) => IguojiaPublic.Run("3504", row);
        public static string JxcSpXS(DataRow row) => IguojiaPublic.Run("3505", row);
    }

    public class FrmJxc商品盘存 : Frm医保交易
    {
        public FrmJxc商品盘存(Func<DataRow, string> send) : base(@"商品盘存", HbsJxcClass.Columns + "inv_cnt", send)
        {
        }
    }

    public class FrmJxc商品库存信息 : Frm医保交易
    {
        public FrmJxc商品库存信息(Func<DataRow, string> send) : base(@"商品库存信息", HbsJxcClass.Columns + "inv_chg_type,cnt", send)
        {
        }
    }

    public class FrmJxc商品采购 : Frm医保交易
    {
        public FrmJxc商品采购(Func<DataRow, string> send) : base(@"商品采购", HbsJxcClass.Columns + "spler_name,purc_cnt", send)
        {
        }
    }

    public class FrmJxc商品采购退货 : Frm医保交易
    {
        public FrmJxc商品采购退货(Func<DataRow, string> send) : base(@"商品采购退货", HbsJxcClass.Columns + "purc_retn_cnt", send)
        {
        }
    }

    public class FrmJxc商品销售 : Frm医保交易
    {
        public FrmJxc商品销售(Func<DataRow, string> send) : base(@"商品销售", HbsJxcClass.Columns + "sel_retn_cnt", send)
        {
        }
    }
}

namespace Iguojia.YlbzjjJsqd
{
    public class Frm医疗保障基金结算清单 : Frm医保交易
    {
        public Frm医疗保障基金结算清单(Func<DataRow, string> send) : base(@"医疗保障基金结算清单", "psn_no,mdtrt_id,setl_id", send)
        {
        }
    }
}

namespace Iguojia.YlbzjjJsqd.zy
{
    public class Frm5_1住院医保结算管理 : Frm医保交易
    {
        /// <summary>
        /// Unlike the other forms, this one fixes its own delegate and sends under 2304.
        /// </summary>
        public Frm5_1住院医保结算管理() : base(@"离院结算", "psn_no,mdtrt_id,medfee_sumamt", row => IguojiaPublic.Run("2304", row))
        {
        }
    }
}
