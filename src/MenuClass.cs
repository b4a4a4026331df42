/*
 * Builds the medical-insurance menu entries and main toolbar tools for a WinForms docking host,
 * and sends each click either to a docked form or to a direct interface call. Add fills a
 * caller-supplied drop-down button with query, catalogue download, Excel import, code matching,
 * reconciliation and service query items. AddMainTools inserts the standard tools, then adds a
 * settlement list button and an inventory upload drop-down. Most handlers build a form from a
 * title, a table name, a filter and a delegate to a method of one of the two shared static helper
 * objects, then hand it to LoadMenu.LoadDockForm with a key string.
 */
using System;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using Iguojia.Jxc;
using Iguojia.Model;
using Iguojia.MyClass;
using Iguojia.YlbzjjJsqd;
using Iguojia.YlbzjjJsqd.zy;
using ZnybInterface.MainClass;
using ZnybInterface.MainFrm;
using NorsaLin.MyFrm;

namespace NorsaLin.MyClass
{
    /// <summary>
    /// Instance methods populate menus and toolbars; the two helper fields and InZy are static, so
    /// they do not depend on any particular MenuClass instance.
    /// </summary>
    public class MenuClass
    {
        /// <summary>
        /// 离院结算
        /// </summary>
        public static void InZy()
        {
            // The key passed here is "InYb", while the other handlers in this class pass a key
            // equal to the form title or class name.
            LoadMenu.LoadDockForm(new Frm5_1住院医保结算管理(), "InYb");
        }

        #region 厂家菜单

        /// <summary>
        /// A single instance created at type initialization; every download handler passes one of
        /// its methods as a delegate, so all of them work through this same object.
        /// </summary>
        private static readonly HisClass _hisClass = new HisClass();

        /// <summary>
        /// Built from the generic IguojiaPublic.Run closed over I9001Model and passed as a
        /// method-group delegate.
        /// </summary>
        private static readonly InterfaceMethod _interfaceMethod = new InterfaceMethod(IguojiaPublic.Run<I9001Model>);

        /// <summary>
        /// Items are appended in a fixed order with separators between groups, and nothing is
        /// cleared first, so calling this twice on the same button adds every entry a second time.
        /// </summary>
        public void Add(ToolStripDropDownButton tsddb, Form[] mdiChildren, DockPanel dockPanel)
        {
            //1101
            var item = new ToolStripMenuItem {Text = @"参保人员信息查询"};
            // The single item variable is reassigned for each entry; each new item gets its
            // handler before it is added.
            item.Click += B参保人员信息查询_Click;
            tsddb.DropDownItems.Add(item);
            item = new ToolStripMenuItem {Text = @"定点医药机构查询"};
            item.Click += B定点医药机构查询_Click;
            tsddb.DropDownItems.Add(item);
            tsddb.DropDownItems.Add(new ToolStripSeparator());
            //1301
            item = new ToolStripMenuItem {Text = @"西药中成药目录下载"};
            item.Click += B西药中成药目录下载_Click;
            tsddb.DropDownItems.Add(item);
            item = new ToolStripMenuItem {Text = @"中药饮片目录下载"};
            item.Click += B中药饮片目录下载_Click;
            tsddb.DropDownItems.Add(item);
            item = new ToolStripMenuItem {Text = @"医疗机构制剂目录下载"};
            item.Click += B医疗机构制剂目录下载_Click;
            tsddb.DropDownItems.Add(item);
            item = new ToolStripMenuItem {Text = @"医疗服务项目目录下载"};
            item.Click += B医疗服务项目目录下载_Click;
            tsddb.DropDownItems.Add(item);
            item = new ToolStripMenuItem {Text = @"医用耗材目录下载"};
            item.Click += B医用耗材目录下载_Click;
            tsddb.DropDownItems.Add(item);
            tsddb.DropDownItems.Add(new ToolStripSeparator());
            // The Excel import sits in its own separator group, right after the five catalogue
            // downloads that also work on GZ_YBXM.
            item = new ToolStripMenuItem {Text = @"导入三大目录Excel"};
            item.Click += B导入三大目录Excel_Click;
            tsddb.DropDownItems.Add(item);
            tsddb.DropDownItems.Add(new ToolStripSeparator());
            //1307
            item = new ToolStripMenuItem {Text = @"疾病与诊断目录下载"};
            item.Click += B疾病与诊断目录下载_Click;
            tsddb.DropDownItems.Add(item);
            //1309
            item = new ToolStripMenuItem {Text = @"门诊慢特病种目录下载"};
            item.Click += B门诊慢特病种目录下载_Click;
            tsddb.DropDownItems.Add(item);
            //1310
            item = new ToolStripMenuItem {Text = @"按病种付费病种目录下载"};
            item.Click += B按病种付费病种目录下载_Click;
            tsddb.DropDownItems.Add(item);
            //1311
            item = new ToolStripMenuItem {Text = @"日间手术治疗病种目录下载"};
            item.Click += B日间手术治疗病种目录下载_Click;
            tsddb.DropDownItems.Add(item);
            tsddb.DropDownItems.Add(new ToolStripSeparator());
            //1901
            item = new ToolStripMenuItem {Text = @"医保编码字典下载"};
            item.Click += B医保编码字典下载_Click;
            tsddb.DropDownItems.Add(item);
            tsddb.DropDownItems.Add(new ToolStripSeparator());
            item = new ToolStripMenuItem {Text = @"医保收费项目对码"};
            item.Click += B医保收费项目对码_Click;
            tsddb.DropDownItems.Add(item);
            tsddb.DropDownItems.Add(new ToolStripSeparator());
            item = new ToolStripMenuItem {Text = @"费用结算对总账"};
            item.Click += B费用结算对总账_Click;
            tsddb.DropDownItems.Add(item);
            tsddb.DropDownItems.Add(new ToolStripSeparator());
            item = new ToolStripMenuItem {Text = @"医保服务查询"};
            item.Click += B医保服务查询_Click;
            tsddb.DropDownItems.Add(item);
        }

        private void B参保人员信息查询_Click(object sender, EventArgs e)
        {
            // Runs the personnel query straight away instead of opening a docked form.
            _hisClass.QueryRyxx();
        }

        private void B定点医药机构查询_Click(object sender, EventArgs e)
        {
            // Calls the interface with "1" and a second Run delegate closed over I1201Model; no
            // form is created by this handler.
            _interfaceMethod.I1201("1", IguojiaPublic.Run<I1201Model>);
        }

        private void B西药中成药目录下载_Click(object sender, EventArgs e)
        {
            // Arguments are title, table, filter and download delegate. The five catalogue
            // handlers share table GZ_YBXM and differ only in the YKA001 value and the method
            // used, for example 中药饮片 with I1302.
            LoadMenu.LoadDockForm(new Frm医保信息下载("西药中成药目录下载", "GZ_YBXM", "YKA001='西药中成药'",
                _hisClass.I1301), "西药中成药目录下载");
        }

        private void B中药饮片目录下载_Click(object sender, EventArgs e)
        {
            LoadMenu.LoadDockForm(new Frm医保信息下载("中药饮片目录下载", "GZ_YBXM", "YKA001='中药饮片'",
                _hisClass.I1302), "中药饮片目录下载");
        }

        private void B医疗机构制剂目录下载_Click(object sender, EventArgs e)
        {
            LoadMenu.LoadDockForm(new Frm医保信息下载("医疗机构制剂目录下载", "GZ_YBXM", "YKA001='医疗机构制剂'",
                _hisClass.I1303), "医疗机构制剂目录下载");
        }

        private void B医疗服务项目目录下载_Click(object sender, EventArgs e)
        {
            LoadMenu.LoadDockForm(new Frm医保信息下载("医疗服务项目目录下载", "GZ_YBXM", "YKA001='医疗服务项目'",
                _hisClass.I1305), "医疗服务项目目录下载");
        }

        private void B医用耗材目录下载_Click(object sender, EventArgs e)
        {
            LoadMenu.LoadDockForm(new Frm医保信息下载("医用耗材目录下载", "GZ_YBXM", "YKA001='医用耗材'",
                _hisClass.I1306), "医用耗材目录下载");
        }

        private void B导入三大目录Excel_Click(object sender, EventArgs e)
        {
            // The filter is "1=1" rather than a YKA001 category, and the action is the Excel
            // import from InterfaceMethod, not a HisClass download.
            LoadMenu.LoadDockForm(new Frm医保信息下载("导入三大目录Excel", "GZ_YBXM", "1=1",
                _interfaceMethod.MlxzExcel), "导入三大目录Excel");
        }

        private void B疾病与诊断目录下载_Click(object sender, EventArgs e)
        {
            // Uses table GZ_YBICD10 with the filter "1=1", unlike the category-filtered catalogue
            // downloads.
            LoadMenu.LoadDockForm(new Frm医保信息下载("疾病与诊断目录下载", "GZ_YBICD10", "1=1",
                _hisClass.I1307), "疾病与诊断目录下载");
        }

        private void B门诊慢特病种目录下载_Click(object sender, EventArgs e)
        {
            // The three disease-list handlers share table GZ_YBCYBRYLB and are told apart by the
            // AKB020 value and the I1309/I1310/I1311 delegate.
            LoadMenu.LoadDockForm(new Frm医保信息下载("门诊慢特病种目录下载", "GZ_YBCYBRYLB", "AKB020='门诊慢特病种'",
                _hisClass.I1309), "门诊慢特病种目录下载");
        }

        private void B按病种付费病种目录下载_Click(object sender, EventArgs e)
        {
            LoadMenu.LoadDockForm(new Frm医保信息下载("按病种付费病种目录下载", "GZ_YBCYBRYLB", "AKB020='按病种付费病种'",
                _hisClass.I1310), "按病种付费病种目录下载");
        }

        private void B日间手术治疗病种目录下载_Click(object sender, EventArgs e)
        {
            LoadMenu.LoadDockForm(new Frm医保信息下载("日间手术治疗病种目录下载", "GZ_YBCYBRYLB", "AKB020='日间手术治疗病种'",
                _hisClass.I1311), "日间手术治疗病种目录下载");
        }

        private void B医保编码字典下载_Click(object sender, EventArgs e)
        {
            // The code dictionary has its own table, GZ_YBDMB, with the filter "1=1".
            LoadMenu.LoadDockForm(new Frm医保信息下载("医保编码字典下载", "GZ_YBDMB", "1=1",
                _hisClass.I1901), "医保编码字典下载");
        }

        private void B医保收费项目对码_Click(object sender, EventArgs e)
        {
            var frmYbsfxmdm = LoadFrmYbsfxmdm.NewForm();
            // NewForm can return null; in that case nothing is docked and the click does nothing.
            if (frmYbsfxmdm == null) {return;}
            LoadMenu.LoadDockForm(frmYbsfxmdm, "医保收费项目对码");
        }

        private void B费用结算对总账_Click(object sender, EventArgs e)
        {
            // The second argument is a comma-separated list of field names handed to the
            // transaction form together with the I3201 delegate.
            LoadMenu.LoadDockForm(new Frm医保交易("费用结算对总账",
                "stmt_begndate,stmt_enddate,medfee_sumamt,fund_pay_sumamt,fixmedins_setl_cnt", _hisClass.I3201), "费用结算对总账");
        }

        /// <summary>
        /// Static because it only touches the static _hisClass field; it can still be attached to a
        /// Click event from the instance method Add.
        /// </summary>
        private static void B医保服务查询_Click(object sender, EventArgs e)
        {
            LoadMenu.LoadDockForm(new Frm医保交易("医保服务查询", "infno,input", _hisClass.QueryYbfw), "医保服务查询");
        }

        private void B医疗保障基金结算清单_Click(object sender, EventArgs e)
        {
            // This handler and the five inventory handlers below are wired only by AddMainTools,
            // not by Add.
            LoadMenu.LoadDockForm(new Frm医疗保障基金结算清单(HbsJxcClass.Ylbzjjjsqd), "Frm医疗保障基金结算清单");
        }

        private void B商品盘存_Click(object sender, EventArgs e)
        {
            LoadMenu.LoadDockForm(new FrmJxc商品盘存(HbsJxcClass.JxcSppc), "FrmJxc商品盘存");
        }

        private void B商品库存变更_Click(object sender, EventArgs e)
        {
            LoadMenu.LoadDockForm(new FrmJxc商品库存信息(HbsJxcClass.JxcSpkc), "FrmJxc商品库存信息");
        }

        private void B商品采购_Click(object sender, EventArgs e)
        {
            LoadMenu.LoadDockForm(new FrmJxc商品采购(HbsJxcClass.JxcSpcg), "FrmJxc商品采购");
        }

        private void B商品采购退货_Click(object sender, EventArgs e)
        {
            LoadMenu.LoadDockForm(new FrmJxc商品采购退货(HbsJxcClass.JxcSpcgth), "FrmJxc商品采购退货");
        }

        private void B商品销售_Click(object sender, EventArgs e)
        {
            LoadMenu.LoadDockForm(new FrmJxc商品销售(HbsJxcClass.JxcSpXS), "FrmJxc商品销售");
        }

        #endregion

        public void AddMainTools(ToolStrip toolStrip, Form[] mdiChildren, DockPanel dockPanel)
        {
            // The standard tools are inserted before the custom entries, so the entries added
            // below come after them.
            LoadTools.InsertMainTool(toolStrip);
            LoadTools.AddMainTool(toolStrip, "医疗保障基金结算清单",B医疗保障基金结算清单_Click);
            ToolStripMenuItem item;
            // Returns the new drop-down button, which receives the five inventory upload items in
            // the order shown.
            var tsddb = LoadTools.AddMainToolStripDropDownButton(toolStrip, "进销存上传");
            item = new ToolStripMenuItem { Text = @"商品盘存" };
            item.Click += B商品盘存_Click;
            tsddb.DropDownItems.Add(item);
            item = new ToolStripMenuItem { Text = @"商品库存变更" };
            item.Click += B商品库存变更_Click;
            tsddb.DropDownItems.Add(item);
            item = new ToolStripMenuItem { Text = @"商品采购" };
            item.Click += B商品采购_Click;
            tsddb.DropDownItems.Add(item);
            item = new ToolStripMenuItem { Text = @"商品采购退货" };
            item.Click += B商品采购退货_Click;
            tsddb.DropDownItems.Add(item);
            item = new ToolStripMenuItem { Text = @"商品销售" };
            item.Click += B商品销售_Click;
            tsddb.DropDownItems.Add(item);
        }
    }
}
