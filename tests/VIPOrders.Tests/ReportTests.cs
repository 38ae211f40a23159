/*
 * Opens the program's report and account screens from frmMain's toolbar, menus and links, after
 * storing orders directly through clsOrders, and checks the rows they list. Each test logs in
 * through Ui and calls Trade to store its orders. Open then runs a toolbar or menu action, lets
 * the form settle and takes the newest open form of the requested type. Column reads one sub-item
 * of every ListView row, so the asserts compare whole columns as displayed text. The last tests
 * drive the password dialog through each refusal and check that server parameters can refuse the
 * reports.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using VIPOrders.BAL;
using VIPOrders.GUI;
using Xunit;

namespace VIPOrders.Tests
{
    /// <summary>The reports and account screens, opened as the toolbar and the menus open them.</summary>
    public class ReportTests
    {
        /// <summary>An order through the program's own clsOrders (the trades the reports read).</summary>
        static void Trade(Ui ui, string nin, string code, bool buy, decimal price, decimal shares)
        {
            // SaveOrder returns an array whose first element is the refusal text, which is empty
            // when the order is accepted.
            string refused = (string)new clsOrders().SaveOrder(ui.Config, ui.Config.MSG_SAVE_ORDER, buy ? "BUY" : "SELL", nin, code, shares.ToString(), price.ToString(), "N",
                ui.Config.strLoginID, "broker", ui.Config._VERSION_NUMBER, "", "0", DateTime.Now, "2", "0", "0")[0];
            Assert.Equal("", refused);
        }

        static T Open<T>(Action open) where T : Form
        {
            open();
            Ui.Settle();
            // Last takes the form just opened, since an earlier form of the same type may still be
            // open in the same test.
            return Application.OpenForms.OfType<T>().Last();
        }

        static void Menu(frmMain main, string item) { Ui.Get<MenuItem>(main, item).PerformClick(); }

        static void Toolbar(frmMain main, string tag)
        {
            ToolBar bar = Ui.Get<ToolBar>(main, "tlbOperations");
            // Invokes the toolbar's click handler with the button whose Tag matches; Single throws
            // if no button, or more than one, carries that tag.
            Ui.Call(main, "tlbOperations_ButtonClick", bar, new ToolBarButtonClickEventArgs(bar.Buttons.Cast<ToolBarButton>().Single(b => (string)b.Tag == tag)));
        }

        static string[] Column(frmReport report, int column)
        {
            // column is the sub-item index; SubItems[0] is the item's own text, here the customer
            // number.
            return report.lstReport.Items.Cast<ListViewItem>().Select(i => i.SubItems[column].Text).ToArray();
        }

        [Fact]
        public void DailyTrades_OfTheCustomerOrOfAllCustomers()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = ui.Main("broker", "broker");
                Trade(ui, "1001", "QNBK", true, 151.1m, 10);
                Trade(ui, "1002", "IQCD", false, 118.4m, 20);
                Trade(ui, "1001", "QNBK", true, 140, 10);
                // The report opens on the current customer 1001 only; of its two orders only the
                // one at 151.1 is listed, with value 151.1 × 10 = 1511.0.
                frmDailyTrades report = Open<frmDailyTrades>(() => Toolbar(main, "dialy"));
                Assert.True(report.chkAllNins.Visible);
                Assert.Equal(new[] { "1001" }, Column(report, 0));
                Assert.Equal(new[] { "1511.0" }, Column(report, 6));
                // Checking the box lists every customer, which adds 1002's sale of 20.
                report.chkAllNins.Checked = true;
                Assert.Equal(new[] { "1001", "1002" }, Column(report, 0));
                Assert.Equal("20", report.lstReport.Items[1].SubItems[4].Text);
            }
        }

        [Fact]
        public void DailyTrades_HideAllCustomersFromInvestors()
        {
            using (Ui ui = new Ui())
            {
                // Logs in as customer 1001 instead of a broker, and the all-customers box stays
                // hidden.
                frmMain main = ui.Main("1001", "1111");
                frmDailyTrades report = Open<frmDailyTrades>(() => Menu(main, "mnuTodaysTrades"));
                Assert.False(report.chkAllNins.Visible);
            }
        }

        [Fact]
        public void TodaysOrders_ListFilledAndOpenOrders()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = ui.Main("broker", "broker");
                Trade(ui, "1001", "QNBK", true, 151.1m, 10);
                Trade(ui, "1001", "QNBK", true, 140, 5);
                Trade(ui, "1002", "ORDS", true, 100, 5);
                frmOrdersReport report = Open<frmOrdersReport>(() => Toolbar(main, "todayorders"));
                // Quantities 10 and 5 for customer 1001; the filled column shows 0 for the order
                // at 140, so that order is still open.
                Assert.Equal(new[] { "10", "5" }, Column(report, 5));
                Assert.Equal(new[] { "10", "0" }, Column(report, 7));
                report.chkAllNins.Checked = true;
                // With all customers, 1002's ORDS order is added, making three rows.
                Assert.Equal(3, report.lstReport.Items.Count);
            }
        }

        [Fact]
        public void ShareTrades_OfThePickedShare()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = ui.Main("broker", "broker");
                Trade(ui, "1001", "QNBK", true, 151.1m, 10);
                Trade(ui, "1002", "ORDS", true, 110.1m, 7);
                frmSharesTrade report = Open<frmSharesTrade>(() => Menu(main, "mnuShareTrades"));
                // Choosing a share by value lists only its trades: 1002's 7 ORDS.
                report.cboShare.SelectedValue = "ORDS";
                Assert.Equal(new[] { "1002" }, Column(report, 0));
                Assert.Equal(new[] { "7" }, Column(report, 3));
            }
        }

        [Fact]
        public void Statement_RunsTheBalanceFromTheOpening()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = ui.Main("broker", "broker");
                Trade(ui, "1001", "QNBK", true, 151.1m, 10);
                Trade(ui, "1001", "ORDS", false, 109.9m, 100);
                frmStatementAccountReport report = Open<frmStatementAccountReport>(() => Toolbar(main, "accountsheet"));
                // Running balance: 100,000 opening; the buy of 1,511 plus the 30 commission floor
                // leaves 98,459; the sale of 100 × 109.9 = 10,990 less the 30 floor (0.25% would
                // be 27.48) adds 10,960, giving 109,419.
                Assert.Equal(new[] { "100,000.00", "98,459.00", "109,419.00" }, Column(report, 4));
                // Column 2 is the debit: empty for the opening line, 1,541.00 for the buy, 0.00
                // for the sale.
                Assert.Equal(new[] { "", "1,541.00", "0.00" }, Column(report, 2));
                Assert.False(report.lblFunded.Visible);
            }
        }

        [Fact]
        public void OperationalStatement_ListsTheFundCustomersOperations()
        {
            using (Ui ui = new Ui())
            {
                // Logged in as the credit user, the operational statement lists 1003 and not 1004.
                frmMain main = ui.Main("credit", "credit");
                Trade(ui, "1003", "MARK", true, 14.55m, 1000);
                Trade(ui, "1004", "MARK", true, 14.55m, 100);
                frmStatementAccountReport2 report = Open<frmStatementAccountReport2>(() => Toolbar(main, "operationalstatement"));
                Assert.Equal(new[] { "1003" }, Column(report, 1));
                Assert.Equal(new[] { "9586.38" }, Column(report, 7));
            }
        }

        [Fact]
        public void Bills_ShowValueCommissionAndNet()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = ui.Main("broker", "broker");
                Trade(ui, "1001", "QNBK", true, 151.1m, 100);
                frmBills report = Open<frmBills>(() => Toolbar(main, "bills"));
                // 151.1 × 100 = 15,110.0; commission at 0.25% is 37.775, shown as 37.78; net
                // 15,147.78.
                Assert.Equal(new[] { "15110.0", "37.78", "15147.78" }, new[] { 5, 6, 7 }.Select(c => report.lstReport.Items[0].SubItems[c].Text));
            }
        }

        [Fact]
        public void BalanceDetails_AndCustomerDetails()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = ui.Main("broker", "broker");
                Trade(ui, "1001", "QNBK", true, 140, 100);
                frmCustomerBalanceDetails balance = Open<frmCustomerBalanceDetails>(() => Menu(main, "mnuBalanceDetails"));
                // From a 100,000 balance, the buy of 100 × 140 = 14,000 plus 35 commission takes
                // 14,035.00 and leaves 85,965.00; 206000 matches the portfolio total.
                Assert.Equal(new[] { "100000", "14035.00", "85965.00", "0", "206000" }, Enumerable.Range(0, 5).Select(c => balance.lstReport.Items[0].SubItems[c].Text));
                frmCustomerDetails details = Open<frmCustomerDetails>(() => Toolbar(main, "customerdetails"));
                Assert.Equal(new[] { "1001", "محمد علي", "Mohammed Ali", "55000001", "N" }, Enumerable.Range(0, 5).Select(c => details.lstReport.Items[0].SubItems[c].Text));
            }
        }

        [Fact]
        public void Portfolio_OfTheCustomerOrOfAllCustomers()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = ui.Main("broker", "broker");
                // Both link handlers are called directly with null arguments; this one lists the
                // current customer's two holdings and a total row.
                frmPortfolio one = Open<frmPortfolio>(() => Ui.Call(main, "lnkPortfolio_LinkClicked_1", null, null));
                Assert.Equal(new[] { "1001", "1001", ui.Config.OutLangData("Total") }, Column(one, 0));
                Assert.Equal("206000", one.lstReport.Items[2].SubItems[5].Text);
                // The followed-customer link lists every customer's holdings, which adds 1002.
                frmPortfolio all = Open<frmPortfolio>(() => Ui.Call(main, "lblFollowedCustomer_LinkClicked_1", null, null));
                Assert.Equal(new[] { "1001", "1001", "1002", ui.Config.OutLangData("Total") }, Column(all, 0));
            }
        }

        [Fact]
        public void ChangingThePassword_RefusesEmptyUnequalAndWrong_AndTheNewOneLogsIn()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = ui.Main("broker", "broker");
                foreach (string[] typed in new[] { new[] { "broker", "", "" }, new[] { "broker", "new1", "new2" }, new[] { "wrong", "new1", "new1" }, new[] { "broker", "new1", "new1" } })
                {
                    // Each OnDialog is registered before its menu click, so the timer drives that
                    // click's frmChangePassword: empty new password, unequal repeat, wrong old
                    // password, then a valid change.
                    ui.OnDialog<frmChangePassword>(form => { form.txtOld.Text = typed[0]; form.txtNew.Text = typed[1]; form.txtRepeat.Text = typed[2]; form.btnSave.PerformClick(); });
                    Menu(main, "mnuChangePassword");
                }
                // The messages come in the order of the four tries; the last two are Arabic
                // literals compared exactly as written.
                Assert.Equal(new[] { ui.Config.OutLangData("PswEmpty"), ui.Config.OutLangData("PswDiffer"), "رمز المرور غير صحيح", "تم تغيير رمز المرور" }, ui.Messages);
                // Disposing main lets a fresh login dialog run; strLoged becoming "true" shows
                // that the new password was accepted.
                main.Dispose();
                ui.Login("broker", "new1");
                Assert.Equal("true", ui.Config.strLoged);
            }
        }

        [Fact]
        public void ReportsAreRefused_WhenTheParametersSayNo()
        {
            using (Ui ui = new Ui())
            {
                // Both report switches are turned off before the credit user logs in.
                ui.Server.SetParameter("ENABLE_REPORT", "False");
                ui.Server.SetParameter("ENABLE_OPERATIONAL_STATEMENT", "False");
                frmMain main = ui.Main("credit", "credit");
                Toolbar(main, "dialy");
                Menu(main, "mnuTodaysOrders");
                Toolbar(main, "operationalstatement");
                // Each of the three openings is refused with MSG9, and no report form is left
                // open.
                Assert.Equal(Enumerable.Repeat(ui.Config.OutLangData("MSG9"), 3), ui.Messages);
                Assert.Empty(Application.OpenForms.OfType<frmReport>());
            }
        }
    }
}
