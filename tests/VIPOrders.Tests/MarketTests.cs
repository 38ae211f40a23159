/*
 * Checks the main window's market jobs after a broker login: the market state and the hand-over
 * between the price and status timers, and the watch list of chosen shares with its limits and
 * depth. It also covers choosing a share from the sorted grid or by a typed code, reading the
 * balance under another culture, favourites kept in a file, fund clients, system parameters and
 * the language switch. Timer ticks and private handlers are run directly through Ui.Call, and the
 * server's state is changed between calls through ui.Server, so each step's result can be checked
 * on its own. The three helpers below hold the choose-and-settle steps the tests share.
 */
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VIPOrders.GUI;
using Xunit;

namespace VIPOrders.Tests
{
    /// <summary>The main window's market, shares, customer, funding and price jobs.</summary>
    public class MarketTests
    {
        /// <summary>
        /// Returns the text of any named control, for controls that are checked only by their text.
        /// </summary>
        static string Text(frmMain main, string control) { return Ui.Get<Control>(main, control).Text; }

        /// <summary>
        /// Chooses a share by its code in the symbol box; Ui.Settle follows, so the watch list and
        /// limits are read after the choice has been handled.
        /// </summary>
        static void ChooseShare(frmMain main, string code)
        {
            Ui.Get<ComboBox>(main, "cboSymbel").SelectedValue = code;
            Ui.Settle();
        }

        /// <summary>
        /// Selects a customer by position and clicks Search, as a user would, before settling.
        /// </summary>
        static void ChooseCustomer(frmMain main, int index)
        {
            Ui.Get<ComboBox>(main, "cboNinNum").SelectedIndex = index;
            Ui.Get<Button>(main, "btnSearch").PerformClick();
            Ui.Settle();
        }

        [Fact]
        public void MarketData_ShowsTheStateAndSwitchesToStatusPollingWhenClosed()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = ui.Main("broker", "broker");
                // The price timer's tick is called directly with a null sender and null args, so
                // the result does not wait on the timer's interval.
                Ui.Call(main, "tmrPrices_Tick", null, null);
                Assert.Equal(ui.Config.OutLangData("lblColorOpen"), Text(main, "lblColor"));
                // With the market open, status 602 is stored, the total value shows as 85,000,000,
                // and the change sign is green.
                Assert.Equal("602", Ui.Get<string>(main, "currentMarketStatus"));
                Assert.Equal("85,000,000", Text(main, "lblTotValV"));
                Assert.Equal(Color.Green, Ui.Get<Label>(main, "lblChangePerSignV").ForeColor);

                ui.Server.MarketState = "close";
                // Once the market closes, the price tick stores 604 and starts the status timer.
                Ui.Call(main, "tmrPrices_Tick", null, null);
                Assert.Equal("604", Ui.Get<string>(main, "currentMarketStatus"));
                Assert.True(Ui.Get<Timer>(main, "tmrMarketStatus").Enabled);

                ui.Server.MarketState = "open";
                // When the status timer's tick sees the market open again, it stops itself and
                // restarts the price timer, handing the polling back.
                Ui.Call(main, "tmrMarketStatus_Tick", null, null);
                Assert.Equal("602", Ui.Get<string>(main, "currentMarketStatus"));
                Assert.False(Ui.Get<Timer>(main, "tmrMarketStatus").Enabled);
                Assert.True(Ui.Get<Timer>(main, "tmrPrices").Enabled);
            }
        }

        [Theory]
        [InlineData("tal", "606", "lblColorTal")]
        [InlineData("clca", "607", "lblColorCLCA")]
        [InlineData("preopen", "601", "lblColorPreOpen")]
        public void MarketStatus_CodesAndTexts(string state, string code, string text)
        {
            using (Ui ui = new Ui())
            {
                frmMain main = ui.Main("broker", "broker");
                ui.Server.MarketState = state;
                // Each state gives the same code and text whether it is read through
                // FillMarketData or through GetMarketStatus; for example, "tal" gives 606 and the
                // lblColorTal text.
                Ui.Call(main, "FillMarketData");
                Assert.Equal(code, Ui.Get<string>(main, "currentMarketStatus"));
                Assert.Equal(ui.Config.OutLangData(text), Text(main, "lblColor"));
                Ui.Call(main, "GetMarketStatus");
                Assert.Equal(code, Ui.Get<string>(main, "currentMarketStatus"));
            }
        }

        [Fact]
        public void ChoosingAShare_FillsTheWatchListLimitsAndDepth()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = ui.Main("broker", "broker");
                ChooseShare(main, "QNBK");
                ListView watch = Ui.Get<ListView>(main, "lstSharesInfo");
                // Column 9 of each watch-list row holds the share code. For QNBK, column 2 shows
                // 151 and column 4 shows 0.67, and the row is coloured (0, 255, 0).
                Assert.Equal(new[] { "QNBK" }, watch.Items.Cast<ListViewItem>().Select(i => i.SubItems[9].Text));
                Assert.Equal("QNBK", watch.Items[0].SubItems[9].Text);
                Assert.Equal("151", watch.Items[0].SubItems[2].Text);
                Assert.Equal("0.67", watch.Items[0].SubItems[4].Text);
                Assert.Equal(Color.FromArgb(0, 255, 0), watch.Items[0].BackColor);
                Assert.Equal("165", Text(main, "lblLimitUp"));
                Assert.Equal("135", Text(main, "lblLimitDown"));
                Assert.Equal("152.5", Text(main, "lblMaxPriceV"));
                ListView bids = Ui.Get<ListView>(main, "lstMarketPriceBuy");
                // The buy depth has three rows: a price, an Average row, then the price again,
                // with 1200 in the third row's third column.
                Assert.Equal(new[] { "150.9", ui.Config.OutLangData("Average"), "150.9" }, bids.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
                Assert.Equal("1200", bids.Items[2].SubItems[2].Text);

                // The price timer refreshes every listed share; the list keeps five at most.
                foreach (string code in new[] { "IQCD", "ORDS", "MARK", "CBQK", "DHBK" }) ChooseShare(main, code);
                // Six shares were chosen, but the list keeps five: DHBK, chosen sixth, takes the
                // last place, so CBQK drops out while QNBK to MARK stay.
                Assert.Equal(5, watch.Items.Count);
                Assert.Equal(new[] { "QNBK", "IQCD", "ORDS", "MARK", "DHBK" }, watch.Items.Cast<ListViewItem>().Select(i => i.SubItems[9].Text));
                // IQCD's row is coloured (255, 102, 102), and after a price tick its column 4
                // reads -1.25.
                Assert.Equal(Color.FromArgb(255, 102, 102), watch.Items[1].BackColor);
                // A tick refreshes the listed rows without adding any, so the count stays at five.
                Ui.Call(main, "tmrPrices_Tick", null, null);
                Assert.Equal(5, watch.Items.Count);
                Assert.Equal("-1.25", watch.Items[1].SubItems[4].Text);

                // With the server gone, no share takes another's figures.
                ui.Server.Stop();
                // After Stop the tick gets no data, and QNBK's row still shows its own 151 rather
                // than figures belonging to another row.
                Ui.Call(main, "tmrPrices_Tick", null, null);
                Assert.Equal("151", watch.Items[0].SubItems[2].Text);
            }
        }

        [Fact]
        public void ChoosingAShareFromTheSortedGrid_TakesTheRowShown()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = ui.Main("broker", "broker");
                Ui.Get<Button>(main, "btnSearch").PerformClick();
                DataGrid grid = Ui.Get<DataGrid>(main, "dgdCompanies");
                // As a click on the code column's header sorts it: BRES, CBQK, DHBK, ...
                ((DataTable)grid.DataSource).DefaultView.Sort = "CompCode";
                // Sorting the table's default view changes only the order shown. Cell (row 2,
                // column 0) of the sorted grid is DHBK, while row 2 of the table itself is ORDS,
                // so the mouse-up handler has to map the row through the view.
                Rectangle cell = grid.GetCellBounds(2, 0);
                Ui.Call(main, "dgdCompanies_MouseUp", grid, new MouseEventArgs(MouseButtons.Left, 1, cell.X + 5, cell.Y + 5, 0));
                Assert.Equal("DHBK", Ui.Get<ComboBox>(main, "cboSymbel").SelectedValue);
                // The table's third row (ORDS) was never chosen.
                Assert.DoesNotContain("ORDS", Ui.Get<ListView>(main, "lstSharesInfo").Items.Cast<ListViewItem>().Select(i => i.SubItems[9].Text));
            }
        }

        [Fact]
        public void TypingAShareCode_CompletesIt_AndBackspaceTakesBackTheLastLetterTyped()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = ui.Main("broker", "broker");
                ComboBox symbol = Ui.Get<ComboBox>(main, "cboSymbel");
                // "IQ" typed was completed to "IQCD"; Backspace took the selected "CD" away.
                symbol.Text = "IQ";
                // Backspace after "IQ" keeps the completed text and sets the selection start to 1,
                // one letter short of the two typed.
                Ui.Call(main, "cboSymbel_KeyPressed", symbol, new KeyEventArgs(Keys.Back));
                Assert.Equal("IQCD", symbol.Text);
                Assert.Equal(1, symbol.SelectionStart);
            }
        }

        [Fact]
        public void Balance_IsReadInTheServersFormat_WhateverTheCulture()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = ui.Main("broker", "broker");
                Ui.Get<ComboBox>(main, "cboNinNum").SelectedIndex = 0;
                Ui.Get<Button>(main, "btnSearch").PerformClick();
                ChooseShare(main, "QNBK");
                Ui.Get<RadioButton>(main, "rdoBuy").Checked = true;
                // Buying 100 shares at 151.1 costs 15,110, and the commission of 37.775 is 0.25 %
                // of that.
                Ui.Get<NumericUpDown>(main, "cboPrice").Value = 151.1m;
                Ui.Get<NumericUpDown>(main, "cboSharesAmount").Value = 100;
                ui.Answer = DialogResult.Yes;
                // Setting ui.Answer to Yes lets the order's confirmation pass.
                Ui.Get<Button>(main, "btnSend").PerformClick();
                // 100,000 less 15,110 and a commission of 37.775.
                System.Globalization.CultureInfo german = new System.Globalization.CultureInfo("de-DE");
                // The culture is switched to German only after the order, so only the balance read
                // below runs under it.
                System.Threading.Thread.CurrentThread.CurrentCulture = german;
                Ui.Call(main, "funGetBalance");
                // 100,000 − 15,110 − 37.775 = 84,852.225, hence the range. German parsing of the
                // label lands there only if the server's figure was read in the server's format
                // and the label was written in the current culture.
                Assert.InRange(double.Parse(Text(main, "lblBalanceV"), german), 84852.22, 84852.23);
            }
        }

        [Fact]
        public void Favourites_AreSavedLoadedDeletedAndSelected()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = ui.Main("broker", "broker");
                // Favourites are kept per customer in a text file in the startup folder, named
                // from the current NIN, with one share code per line in the order the shares were
                // chosen.
                string file = Path.Combine(Application.StartupPath, ui.Config.strCurrentNIN + "_favourites.txt");
                ChooseShare(main, "QNBK");
                ChooseShare(main, "ORDS");
                Assert.Equal(new[] { "QNBK", "ORDS" }, File.ReadAllLines(file));
                // The window is disposed and a new one is made, which shows that the list is
                // loaded back from the file.
                main.Dispose();

                main = new frmMain(ui.Config);
                main.Show();
                Ui.Settle();
                ListView watch = Ui.Get<ListView>(main, "lstSharesInfo");
                Assert.Equal(new[] { "QNBK", "ORDS" }, watch.Items.Cast<ListViewItem>().Select(i => i.SubItems[9].Text));

                // These menu items act on the selected watch-list row: Select Share puts ORDS in
                // the symbol box, and Delete Share removes it from both the list and the file.
                watch.Items[1].Selected = true;
                Ui.Get<MenuItem>(main, "mnuSelectShare").PerformClick();
                Assert.Equal("ORDS", Ui.Get<ComboBox>(main, "cboSymbel").SelectedValue);
                Ui.Get<MenuItem>(main, "mnuDeleteShare").PerformClick();
                Assert.Single(watch.Items);
                Assert.Equal(new[] { "QNBK" }, File.ReadAllLines(file));
            }
        }

        [Fact]
        public void ChoosingAFundClient_ShowsBalanceCreditAndDebt_AndTheFundInfo()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = ui.Main("broker", "broker");
                // The first customer has a balance of 100,000.0 and no fund link.
                Assert.Equal("100,000.0", Text(main, "lblBalanceV"));
                Assert.Equal("206,000.0", Text(main, "lblPortfolioValue"));
                Assert.False(Ui.Get<LinkLabel>(main, "lnkFundInfo").Visible);

                // The customer at index 2 is 1003, who shows an available credit and a debt and
                // has ClientCanHaveFund set.
                ChooseCustomer(main, 2);
                Assert.Equal("1003", ui.Config.strCurrentNIN);
                Assert.Equal("5,000.0", Text(main, "lblBalanceV"));
                Assert.True(Ui.Get<TextBox>(main, "txtAvCredit").Visible);
                Assert.Equal("40,000.00", Text(main, "txtAvCredit"));
                Assert.Equal("10,000.00", Text(main, "txtDebt"));
                Assert.True(Ui.Get<bool>(main, "ClientCanHaveFund"));

                string nin = null;
                // OnDialog registers a step that runs when a frmFundInfo appears: it records the
                // NIN shown and closes the dialog with its Close button.
                ui.OnDialog<frmFundInfo>(form => { nin = Ui.Get<TextBox>(form, "txtNIN").Text; Ui.Get<Button>(form, "btnClose").PerformClick(); });
                // The link is made visible and its handler is called directly.
                Ui.Get<LinkLabel>(main, "lnkFundInfo").Visible = true;
                Ui.Call(main, "lnkFundInfo_LinkClicked", null, null);
                Ui.Settle();
                Assert.Equal("1003", nin);
                // Once the fund dialog is closed, the main window is enabled again.
                Assert.True(main.Enabled);
            }
        }

        [Fact]
        public void SystemParameters_SetCommissionDisclosureAndPermissions()
        {
            using (Ui ui = new Ui())
            {
                // Parameters set on the server before login reach Config: the commission, the
                // report flag and a minimum disclosure volume of 1000, from eight parameter rows
                // in all.
                ui.Server.SetParameter("COMMISSION", "0.003");
                ui.Server.SetParameter("ENABLE_REPORT", "False");
                ui.Main("broker", "broker");
                Assert.Equal("0.003", ui.Config.strComession);
                Assert.Equal(1000, ui.Config.MinDiscloseVolume);
                Assert.Equal("False", ui.Config.strEnableReport);
                Assert.Equal(8, ui.Config.g_systemParams.Tables["Params"].Rows.Count);

                frmLogin login = new frmLogin(ui.Config);
                // A CODE query asks for one parameter by name, and the Params table is left with
                // that single row.
                login.loadSystemParameters("CODE", "COMMISSION", "", "", "", ui.Config._VERSION_NUMBER, "");
                Assert.Equal("0.003", ui.Config.g_systemParams.Tables["Params"].Rows.Cast<DataRow>().Single()["ValueFrom"]);
                // A RANGE query takes every parameter code from ENABLE_A to ENABLE_Z; five codes
                // fall in that range here.
                login.loadSystemParameters("RANGE", "", "ENABLE_A", "ENABLE_Z", "", ui.Config._VERSION_NUMBER, "");
                Assert.Equal(5, ui.Config.g_systemParams.Tables["Params"].Rows.Count);
            }
        }

        [Fact]
        public void SwitchingToEnglish_RefillsTextsAndKeepsTheShare()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = ui.Main("broker", "broker");
                // The window starts in language 1, laid out right to left; language 2 is English,
                // laid out left to right.
                Assert.Equal(1, ui.Config.CurrentLanguage);
                ChooseShare(main, "ORDS");
                Ui.Get<MenuItem>(main, "mnuEnglish").PerformClick();
                Ui.Settle();
                Assert.Equal(2, ui.Config.CurrentLanguage);
                Assert.Equal(RightToLeft.No, main.RightToLeft);
                Assert.Equal("Balance", Text(main, "lblBalance"));
                Assert.Equal("Day", ((DataRowView)Ui.Get<ComboBox>(main, "cbOrderValidity").Items[0])["Name"]);
                // The chosen share, ORDS, stays selected through the switch, and the cboShare text
                // now reads Telecom.
                Assert.Equal("ORDS", Ui.Get<ComboBox>(main, "cboSymbel").SelectedValue);
                Assert.Equal("Telecom", Text(main, "cboShare"));
                Ui.Get<MenuItem>(main, "mnuArabic").PerformClick();
                Ui.Settle();
                // Switching back restores the language-1 texts and the right-to-left layout.
                Assert.Equal(ui.Config.OutLangData("lblBalance"), Text(main, "lblBalance"));
                Assert.Equal(RightToLeft.Yes, main.RightToLeft);
            }
        }
    }
}
