/*
 * Drives the main order window through the Ui harness to check the multi-customer features:
 * picking several customers and sending one order for each, leaving that mode, the limits of a
 * monitor login, and following or registering a customer. Each test builds its own Ui and logs in
 * through ui.Main. Dialog handlers are set with OnDialog before the click that opens the dialog,
 * so the handler can fill and close it. Results are read from the window's controls, ui.Messages,
 * ui.Config and the orders ui.Server records.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using OrderServer;
using VIPOrders.GUI;
using Xunit;

namespace VIPOrders.Tests
{
    /// <summary>Orders for several customers, monitor brokers, followed customers.</summary>
    public class MultiTests
    {
        /// <summary>
        /// Shorthand for Ui.Get, which finds a control of the given type on the window by its name.
        /// </summary>
        static T Get<T>(frmMain main, string control) { return Ui.Get<T>(main, control); }

        [Fact]
        public void OneOrderForSeveralCustomers_IsSentForEach_AndTheResultShown()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = ui.Main("broker", "broker");
                // Checks the first two customers in the picker; the list assertion below expects
                // them as 1001 and 1002 in that order.
                ui.OnDialog<frmMultyNins>(form => { form.lstNins.SetItemChecked(0, true); form.lstNins.SetItemChecked(1, true); form.btnOK.PerformClick(); });
                Get<Button>(main, "btnMultyOrder").PerformClick();
                Ui.Settle();
                Assert.Equal(new[] { "1001,محمد علي", "1002,سارة أحمد" }, Get<ListBox>(main, "lstSelectedNins").Items.Cast<string>());

                Get<ComboBox>(main, "cboSymbel").SelectedValue = "ORDS";
                Ui.Settle();
                Get<RadioButton>(main, "rdoBuy").Checked = true;
                Get<NumericUpDown>(main, "cboPrice").Value = 105;
                // With buy-all-balance checked no quantity is set; each customer's share count
                // comes from its own balance, as the assertion on the server's orders shows.
                Get<CheckBox>(main, "chkBuyAllBalance").Checked = true;
                int customers = 0, results = 0;
                // The confirm dialog lists one row per picked customer and the result dialog one
                // row per order, so both counts must be 2.
                ui.OnDialog<frmMultyConfirm>(form => { customers = form.lstCustomers.Items.Count; form.btnConfirm.PerformClick(); });
                ui.OnDialog<frmMultyOrdersResult>(form => results = form.lstResult.Items.Count);
                Get<Button>(main, "btnSend").PerformClick();
                Ui.Settle();
                Assert.Equal(2, customers);
                Assert.Equal(2, results);
                // "-1" shares: each balance buys what it allows, the commission of at least 30 kept back.
                Assert.Equal(new[] { "1001:950", "1002:237" }, ui.Server.Orders.Select(o => o.Nin + ":" + o.Shares));
                Assert.Empty(ui.Messages);
            }
        }

        [Fact]
        public void ClosingThePicker_LeavesTheSingleCustomerMode()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = ui.Main("broker", "broker");
                // The handler closes the picker without checking anyone, so the window must fall
                // back to one customer, with no selected NIN kept in the config and the selected
                // list hidden.
                ui.OnDialog<frmMultyNins>(form => { });
                Get<Button>(main, "btnMultyOrder").PerformClick();
                Assert.Equal("", ui.Config.strXMLSelectedNin);
                Assert.False(Get<ListBox>(main, "lstSelectedNins").Visible);
            }
        }

        [Fact]
        public void MonitorBroker_CannotStartSendOrCancelOrPickSeveral()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = ui.Main("monitor", "monitor");
                // Each of the three buttons is refused with the same MSG9 text, and the order
                // panel stays disabled.
                Get<Button>(main, "btnMultyOrder").PerformClick();
                Get<Button>(main, "btnSearch").PerformClick();
                Get<Button>(main, "btnCancelOrder").PerformClick();
                Assert.Equal(Enumerable.Repeat(ui.Config.OutLangData("MSG9"), 3), ui.Messages);
                Assert.False(Get<GroupBox>(main, "pnlColored").Enabled);
            }
        }

        [Fact]
        public void FollowingACustomer_AddsItToTheLoginsCustomers()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = ui.Main("broker", "broker");
                // A wrong password for 1004 is refused with the server's own text, and that is the
                // only message.
                ui.OnDialog<frmRegisterMulty>(form => { form.txtNin.Text = "1004"; form.txtPassword.Text = "wrong"; form.btnOK.PerformClick(); });
                Ui.Call(main, "lblUpdate_LinkClicked", null, null);
                Assert.Equal(new[] { "رمز المرور غير صحيح" }, ui.Messages);

                string shown = null;
                ui.OnDialog<frmRegisterMulty>(form => { form.txtNin.Text = "1004"; form.txtPassword.Text = "4444"; form.btnOK.PerformClick(); });
                // With the right password the select dialog shows the customer's line, beginning
                // with its NIN, before Save is pressed.
                ui.OnDialog<frmRegisterSelect>(form => { shown = form.lblCustomer.Text; form.btnSave.PerformClick(); });
                Ui.Call(main, "lblUpdate_LinkClicked", null, null);
                Assert.StartsWith("1004  نورة سالم", shown);
                // The window is disposed and a new one opened for the same login, so the customer
                // list is read again and now holds four customers.
                main.Dispose();

                main = ui.Main("broker", "broker");
                Assert.Equal(4, Get<ComboBox>(main, "cboNinNum").Items.Count);
            }
        }

        [Fact]
        public void RegisteringFromTheLoginDialog_GivesTheCustomerALogin()
        {
            using (Ui ui = new Ui())
            {
                // The handlers are set first because the login dialog's private register handler
                // is then invoked by reflection with a null sender and null arguments.
                ui.OnDialog<frmRegisterMulty>(form => { form.txtNin.Text = "1003"; form.txtPassword.Text = "3333"; form.btnOK.PerformClick(); });
                ui.OnDialog<frmRegisterSelect>(form => form.btnSave.PerformClick());
                frmLogin login = new frmLogin(ui.Config);
                login.GetType().GetMethod("btnRegister_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(login, new object[] { null, null });
                Assert.Equal(new[] { "Registered" }, ui.Messages);
                // The newly registered customer can then log in, and the login response table
                // reports it as an investor.
                ui.Login("1003", "3333");
                Assert.Equal("true", ui.Config.strLoged);
                Assert.Equal("investor", ui.Config.g_loginResponse.Tables["LogResponse"].Rows[0]["InvestorType"]);
            }
        }
    }
}
