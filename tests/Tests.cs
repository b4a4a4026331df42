/*
 * UI tests drive FrmMain by clicking toolbar and drop-down items by their text, against a service
 * process that the Center fixture starts once per class. Each test gets a new main window. Helpers
 * fill form grids, press buttons and read back the "结果" cells. Tests that open a modal dialog or
 * message box first schedule a timer action, because the opening call blocks until that dialog
 * closes. Files written under "data" persist between tests.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Iguojia.MyClass;
using NorsaLin.MyFrm;

// Starts stubs/center.py for the whole run.
public class Center : IDisposable
{
    /// <summary>
    /// The script path is relative to the test's working directory.
    /// </summary>
    private readonly Process _center =
        Process.Start(new ProcessStartInfo("python3", "../../../../stubs/center.py") {UseShellExecute = false, RedirectStandardOutput = true});

    public Center()
    {
        // Blocks until the script prints its first line, so no request is sent before it answers.
        _center.StandardOutput.ReadLine();
    }

    public void Dispose() => _center.Kill();
}

/// <summary>
/// The class fixture shares one Center across all tests, while the constructor and Dispose give
/// each test its own window.
/// </summary>
public class MenuTests : IClassFixture<Center>, IDisposable
{
    private readonly FrmMain _main = new FrmMain();

    public MenuTests() => _main.Show();

    public void Dispose() => _main.Dispose();

    private ToolStripItem[] Toolbar => _main.Controls.OfType<ToolStrip>().First().Items.Cast<ToolStripItem>().ToArray();

    private ToolStripItem[] Menu(int index) => ((ToolStripDropDownButton) Toolbar[index]).DropDownItems.Cast<ToolStripItem>().ToArray();

    private Form Click(string text)
    {
        // Searches the toolbar first, then the drop-downs at positions 0 and 4, and takes the
        // first item with that text. It returns null when no form of that title opens, for example
        // when a message box opens instead.
        Toolbar.Concat(Menu(0)).Concat(Menu(4)).First(i => i.Text == text).PerformClick();
        return Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Text == text);
    }

    private static void Press(Form form, string button) => form.Controls.OfType<Button>().First(b => b.Text == button).PerformClick();

    private static DataGridView Grid(Form form) => form.Controls.OfType<DataGridView>().First();

    /// <summary>
    /// Requires a med_list_name column in the grid.
    /// </summary>
    private static string[] Shown(Form form) => Grid(form).Rows.Cast<DataGridViewRow>().Select(r => r.Cells["med_list_name"].Value.ToString()).ToArray();

    /// <summary>
    /// Each string[] is used as the row's cell values. The answers come back in the same order as
    /// the rows.
    /// </summary>
    private static string[] Submit(Form form, params string[][] rows)
    {
        foreach (var row in rows) Grid(form).Rows.Add(row);
        Press(form, "提交");
        return rows.Select((row, i) => Grid(form).Rows[i].Cells["结果"].Value.ToString()).ToArray();
    }

    /// <summary>
    /// Must be called before the blocking call. The timer runs on the UI thread inside the modal
    /// loop, stops itself so it fires once, and acts on the most recently opened form.
    /// </summary>
    private static void OnModal(Action<Form> action)
    {
        var timer = new Timer {Interval = 300};
        timer.Tick += (sender, e) =>
        {
            timer.Stop();
            action(Application.OpenForms[Application.OpenForms.Count - 1]);
        };
        timer.Start();
    }

    [Fact]
    public void StartShowsTheMenuAndToolbar()
    {
        Assert.Equal(new[] {"医保", "离院结算", "", "医疗保障基金结算清单", "进销存上传"}, Toolbar.Select(i => i.Text));
        Assert.Equal(23, Menu(0).Length);
        Assert.Equal("医保服务查询", Menu(0)[22].Text);
        Assert.Equal(new[] {"商品盘存", "商品库存变更", "商品采购", "商品采购退货", "商品销售"}, Menu(4).Select(i => i.Text));
    }

    [Fact]
    public void CatalogueDownloadShowsItsRowsOnce()
    {
        // Pressing download twice checks that the earlier rows are replaced rather than repeated.
        var form = Click("医疗服务项目目录下载");
        Press(form, "下载");
        Press(form, "下载");
        Assert.Equal(new[] {"门诊诊查", "住院诊查"}, Shown(form));
    }

    [Fact]
    public void ExcelImportShowsTheSheetAndCancelChangesNothing()
    {
        var form = Click("导入三大目录Excel");
        OnModal(dialog =>
        {
            // Types the file path into the dialog's empty combo box and confirms it.
            dialog.Controls.OfType<ComboBox>().First(c => c.Text == "").Text = Path.GetFullPath("catalogue.xlsx");
            dialog.Controls.OfType<Button>().First(b => b.Text == "Open").PerformClick();
        });
        Press(form, "下载");
        var shown = Shown(form);
        Assert.Contains("医用棉签", shown);
        // The import must also be visible from the 西药中成药 view.
        Assert.Contains("布洛芬片", Shown(Click("西药中成药目录下载")));
        // Closing the dialog returns null, so the second press must leave the grid unchanged.
        OnModal(dialog => dialog.Close());
        Press(form, "下载");
        Assert.Equal(shown, Shown(form));
    }

    [Fact]
    public void PersonLookupAnswersKnownAndUnknown()
    {
        var results = Submit(Click("参保人员信息查询"), new[] {"02", "5201011"}, new[] {"02", "0"});
        Assert.Contains("张三", results[0]);
        Assert.Equal("未查询到数据", results[1]);
    }

    [Fact]
    public void InstitutionLookupSignsInAndListsTypeOne()
    {
        string message = null;
        OnModal(box =>
        {
            // Reads the message text from a non-public field of the open message box.
            message = (string) box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
            box.Close();
        });
        Click("定点医药机构查询");
        Assert.Equal("H01 人民医院", message);
        Assert.NotNull(IguojiaPublic.SignNo);
    }

    [Fact]
    public void ChargeItemMatchingWritesTheCatalogueCode()
    {
        Directory.CreateDirectory("data");
        // Two charge items with empty YBBM. The catalogue file is deleted so that NewForm must
        // return null first.
        File.WriteAllText("data/SFXM.xml", "<r><SFXM><SFXMBM>1</SFXMBM><YBBM /></SFXM><SFXM><SFXMBM>2</SFXMBM><YBBM /></SFXM></r>");
        File.Delete("data/GZ_YBXM.xml");
        Assert.Null(LoadFrmYbsfxmdm.NewForm());
        Press(Click("西药中成药目录下载"), "下载");
        var form = Click("医保收费项目对码");
        // Selects the second row in both grids.
        foreach (var grid in form.Controls.OfType<DataGridView>()) grid.CurrentCell = grid.Rows[1].Cells[0];
        Press(form, "对码");
        Assert.Equal("X02", IguojiaPublic.LoadTable("SFXM").Rows[1]["YBBM"]);
    }

    [Fact]
    public void StockUploadKeepsFullRowsAndNamesAnEmptyField()
    {
        // The row with an empty inv_cnt must come back with a message naming the field.
        var results = Submit(Click("商品盘存"), new[] {"X01", "1", "阿莫西林", "10"}, new[] {"X01", "1", "阿莫西林", ""});
        Assert.Equal(new[] {"{\"count\":1}", "inv_cnt不能为空"}, results);
    }

    [Fact]
    public void SettlementListIsKept()
    {
        Assert.Equal("{\"count\":1}", Submit(Click("医疗保障基金结算清单"), new[] {"1", "1", "2"})[0]);
    }

    [Fact]
    public void DischargeSettlementsAgreeWithTheLedger()
    {
        // The third row names an unknown person.
        var results = Submit(Click("离院结算"), new[] {"1", "1", "1000"}, new[] {"2", "2", "500"}, new[] {"0", "3", "1"});
        Assert.Contains("\"fund_pay_sumamt\":700.0,\"psn_cash_pay\":300.0", results[0]);
        Assert.Equal("参保人员不存在", results[2]);
        var today = DateTime.Today.ToString("yyyy-MM-dd");
        // Both rows give a total of 1500 (1000 + 500). The row with a fund total of 1050 is
        // expected to agree ("0"), and the row with 1000 to disagree ("1").
        results = Submit(Click("费用结算对总账"), new[] {today, today, "1500", "1050", "2"}, new[] {today, today, "1500", "1000", "2"});
        Assert.EndsWith("\"stmt_rslt\":\"0\"}", results[0]);
        Assert.EndsWith("\"stmt_rslt\":\"1\"}", results[1]);
    }

    [Fact]
    public void ServiceQuerySendsTheTypedJson()
    {
        // The second input is not JSON, so the parse error is expected as its result.
        var results = Submit(Click("医保服务查询"), new[] {"1101", "{\"mdtrt_cert_no\":\"5201012\"}"}, new[] {"1101", "abc"});
        Assert.Contains("李四", results[0]);
        Assert.StartsWith("Unexpected character", results[1]);
    }
}
