/*
 * Opens the main window as each kind of user and checks which controls, menus, tabs and fields are
 * set up for that user. It then drives the window's buttons, menus, key handlers and timers, and
 * reads the results back from the shared Config and from controls found by name through Ui.Get.
 * Private handlers are reached by reflection, and the Enter key is fed as raw window messages. The
 * login dialog's language, type and proxy settings, and the log-in-again path from the menu, are
 * covered too.
 */
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using VIPOrders.Common;
using VIPOrders.GUI;
using Xunit;

namespace VIPOrders.Tests
{
    public class MainWindowTests
    {
        [Theory]
        [InlineData("broker", "broker")]
        [InlineData("credit", "credit")]
        [InlineData("monitor", "monitor")]
        [InlineData("multi", "multi")]
        [InlineData("1001", "1111")]
        public void MainWindow_IsSetUpPerInvestorType(string user, string password)
        {
            using (Ui ui = new Ui())
            {
                frmMain main = ui.Main(user, password);
                // Only the investor account 1001 counts as an investor: it gets the user-info box,
                // the log-in-again menu and one order tab, while every other type gets the
                // customer number box and two tabs.
                bool investor = user == "1001";
                Assert.Equal(!investor, Ui.Get<ComboBox>(main, "cboNinNum").Visible);
                Assert.Equal(investor, Ui.Get<GroupBox>(main, "grpUserInfo").Visible);
                // The operational statement menu is shown to credit and monitor users only, and
                // the MONITOR_USER field is set for monitor alone.
                Assert.Equal(user == "credit" || user == "monitor", Ui.Get<MenuItem>(main, "mnuOperationalStatement").Visible);
                Assert.Equal(user == "monitor", Ui.Get<bool>(main, "MONITOR_USER"));
                Assert.Equal(investor ? 1 : 2, Ui.Get<TabControl>(main, "tabOrders").TabPages.Count);
                Assert.Equal(investor, Ui.Get<MenuItem>(main, "mnuLoginAgain").Visible);
            }
        }

        [Fact]
        public void InvestorWithoutPassword_ChangesTheInvestorFromTheNumberBox()
        {
            using (Ui ui = new Ui())
            {
                ui.Config.strChkPsword = "false";
                frmMain main = ui.Main("1001", "");
                Assert.True(Ui.Get<Button>(main, "btnChangeUser").Visible);
                ComboBox nin = Ui.Get<ComboBox>(main, "cboNinNum");
                // Clearing the data source lets the box's Text hold a typed number that was not
                // picked from a bound list.
                nin.DataSource = null;
                nin.Text = "1002";
                Ui.Get<Button>(main, "btnChangeUser").PerformClick();
                Assert.Equal("Sara Ahmed", ui.Config.strLoginNameEng);
                // The login response is replaced, so its first account now holds the new number
                // 1002.
                Assert.Equal("1002", ui.Config.g_loginResponse.Accounts[0]["NIN"]);
                nin.DataSource = null;
                nin.Text = "1001";
                // The KeyPressed handler is private, so it is invoked by reflection with a Return
                // key; it switches back to investor 1001, just as the button did.
                main.GetType().GetMethod("cboNinNum_KeyPressed", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main, new object[] { nin, new KeyEventArgs(Keys.Return) });
                Assert.Equal("Mohammed Ali", ui.Config.strLoginNameEng);
            }
        }

        [Fact]
        public void BrokerTypesACustomerNumberAndEnter_ThatCustomerLoads()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = ui.Main("broker", "broker");
                ComboBox nin = Ui.Get<ComboBox>(main, "cboNinNum");
                nin.Text = "1003";
                // Setting Text selects the matching item, 1003 at index 2, before Enter is sent.
                Assert.Equal(2, nin.SelectedIndex);
                // Enter as Mono's message loop hands it to the box: WM_CHAR, then WM_KEYUP.
                MethodInfo wndProc = typeof(ComboBox).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
                // Reading nin.Handle creates the box's window handle if it does not exist yet;
                // each message carries 13, the Enter character code, as its wParam.
                foreach (int message in new[] { 0x102, 0x101 })
                    wndProc.Invoke(nin, new object[] { Message.Create(nin.Handle, message, (System.IntPtr)13, System.IntPtr.Zero) });
                // Ui.Settle runs before the checks, so the values read back belong to the customer
                // that Enter loaded.
                Ui.Settle();
                Assert.Equal("1003", ui.Config.strCurrentNIN);
                Assert.Equal("5,000.0", Ui.Get<Label>(main, "lblBalanceV").Text);
            }
        }

        [Fact]
        public void LanguageTextsAndPrices_AreSetOnTheWindowsThread()
        {
            using (Ui ui = new Ui())
            {
                ui.Login("broker", "broker");
                // This window is made directly after logging in, not through Ui.Main, so that
                // handlers can be attached to its labels before Show first fills them.
                frmMain main = new frmMain(ui.Config);
                System.Collections.Generic.HashSet<int> threads = new System.Collections.Generic.HashSet<int>();
                // Each text change on the customer-number label and on the share price label
                // records the id of the thread that made it.
                foreach (string label in new[] { "lblNinNum", "lblSharesPriceV" })
                    Ui.Get<Label>(main, label).TextChanged += (s, e) => threads.Add(System.Threading.Thread.CurrentThread.ManagedThreadId);
                main.Show();
                Ui.Get<Button>(main, "btnSearch").PerformClick();
                Ui.Get<ComboBox>(main, "cboSymbel").SelectedValue = "QNBK";
                Ui.Get<MenuItem>(main, "mnuEnglish").PerformClick();
                Ui.Get<MenuItem>(main, "mnuArabic").PerformClick();
                Ui.Settle();
                // The set must hold only the test's own thread: every text set by the search, the
                // share choice and both language switches came through the window's thread.
                Assert.Equal(new[] { System.Threading.Thread.CurrentThread.ManagedThreadId }, threads);
                Assert.Equal("0.00", Ui.Get<Label>(main, "lblSharesPriceV").Text);
                Assert.Equal(ui.Config.OutLangData("lblNinNum"), Ui.Get<Label>(main, "lblNinNum").Text);
            }
        }

        [Fact]
        public void Exit_AsksFirst_TrayMenuHidesAndShows()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = ui.Main("broker", "broker");
                // Answering No to the exit question keeps the window open; the question's MSG10
                // text is the only message shown.
                ui.Answer = DialogResult.No;
                Ui.Get<MenuItem>(main, "mnuExit").PerformClick();
                Assert.Equal(new[] { ui.Config.OutLangData("MSG10") }, ui.Messages);
                Assert.True(main.Visible);
                Ui.Get<MenuItem>(main, "mnuTrayHide").PerformClick();
                Assert.False(main.Visible);
                Ui.Get<MenuItem>(main, "mnuTrayShow").PerformClick();
                Assert.True(main.Visible);
            }
        }

        [Fact]
        public void LogInAgainFromTheMenu_TakesTheNewLogin()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = ui.Main("broker", "broker");
                Form login = null;
                // The click on mnuLoginAgain returns only after the new login has run, so the
                // typing is done from a timer that polls every 200 ms for a visible login dialog
                // and fills it in once it is found.
                Timer typing = new Timer { Interval = 200 };
                typing.Tick += (s, e) =>
                {
                    login = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is frmLogin && f.Visible);
                    // Until the dialog shows, the tick does nothing and the timer keeps running.
                    if (login == null) return;
                    // The timer is stopped before the dialog is filled in, so it is filled in only
                    // once.
                    typing.Stop();
                    ((frmLogin)login).txtUserName.Text = "multi";
                    ((frmLogin)login).txtPassword.Text = "multi";
                    ((frmLogin)login).btnGO.PerformClick();
                };
                typing.Start();
                Ui.Get<MenuItem>(main, "mnuLoginAgain").PerformClick();
                // A non-null login shows that the timer fired while the click was still running.
                Assert.NotNull(login);
                Assert.Equal("multi", ui.Config.strLoginID);
                // The new login replaced the whole response, so Config now holds the multi user's
                // investor type.
                Assert.Equal("multi_investor", ui.Config.g_loginResponse.Tables["LogResponse"].Rows[0]["InvestorType"]);
                Assert.True(main.Visible);
                Assert.True(main.Enabled);
            }
        }

        [Fact]
        public void LoginDialog_LanguageTypesRememberedLoginAsAndProxy()
        {
            using (Ui ui = new Ui())
            {
                // The LoginAs value 2, stored under the current user's registry key, is read when
                // the dialog opens: the third login type is preselected, and the login label takes
                // the matching lblLogin2 text.
                Registry.CurrentUser.CreateSubKey("Group\\VIPOrders").SetValue("LoginAs", "2");
                frmLogin login = new frmLogin(ui.Config);
                login.Show();
                ComboBox types = Ui.Get<ComboBox>(login, "cboTypes");
                Assert.Equal(3, types.Items.Count);
                Assert.Equal(2, types.SelectedIndex);
                Assert.Equal(ui.Config.OutLangData("lblLogin2"), login.lblLogin.Text);
                // The second entry in the language box is language 2, which gives English texts
                // such as "Log in" and "Broker".
                Ui.Get<ComboBox>(login, "cboLanguages").SelectedIndex = 1;
                Assert.Equal(2, ui.Config.CurrentLanguage);
                Assert.Equal("Log in", login.btnGO.Text);
                Assert.Equal("Broker", types.Items[1]);

                proxyConfiguration proxy = new proxyConfiguration();
                proxy.Show();
                proxy.txtAddress.Text = "127.0.0.1";
                proxy.txtPort.Text = "3128";
                // Saving an address and a port sets the process-wide default proxy for WebRequest;
                // saving with an empty address clears it to null.
                proxy.btnSave.PerformClick();
                Assert.Equal(new System.Uri("http://127.0.0.1:3128/"), ((WebProxy)WebRequest.DefaultWebProxy).Address);
                proxy.txtAddress.Text = "";
                proxy.btnSave.PerformClick();
                Assert.Null(WebRequest.DefaultWebProxy);
            }
        }
    }
}
