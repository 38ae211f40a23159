/*
 * Runs the main order screen: startup setup, company lookup, type-ahead in the client, symbol and
 * share combos, the price refresh timer, the toolbar report windows and the calculation of order
 * value, commission, accrued value and risk fees. Most handlers read and write the shared config
 * object and use labels such as lblLimitDown, lblLimitUp and lblBalanceV as the data source for
 * later calculations, so a label's text must parse as a number before a calculation reads it. The
 * symbol handler does its work only while GetCMDF reads "true", and the load handler sets that
 * flag only after its setup. Every price change, symbol change, amount change and client search
 * ends in funCalculateOrderPrices, which fills the price, commission and total labels and then
 * calls calculateShareCredit. Most handlers swallow every exception, so a failure usually leaves
 * the screen as it was and shows no message.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Configuration;
using VIPOrders.Common;
using VIPOrders.GUI;
using System.Threading;
using System.Data;
using System.Net.Configuration;
using System.Diagnostics;
using VIPOrders.XML;

namespace VIPOrders
{
    public partial class frmMain : System.Windows.Forms.Form
    {
        #region "Form Load"
        /// <summary>
        /// Prepares the screen in a fixed order: language and layout, company grid, validity list,
        /// expiration date limits, the language menu, a new empty order, then the two timers and
        /// the funding parameters.
        /// </summary>
        private void frmMain_Load(object sender, System.EventArgs e)
        {
            try
            {
                // A "false" login flag leaves the whole method, including the lines after the try
                // block, so GetCMDF is not set and the timers never start.
                if (config.strLoged == "false") return;

                // Starts the session with an empty order number list. The client type-ahead also
                // clears this list each time it runs.
                config.ordersSLNO = new List<string>();


                // English lays out left to right. Every other value lays out right to left.
                if (config.CurrentLanguage == (int)LanguageId.English)
                {
                    this.RightToLeft = System.Windows.Forms.RightToLeft.No;
                }
                else
                {
                    this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
                }

                // setLanguage and funNewOrder set controls, so they run on this thread.
                setLanguage();

                funFillCompaniesDgd();
                PopulateOrderValidtyList();
                // Value is set before MinDate, and MinDate is one day after the server date, so
                // the earliest expiration the picker offers is the next server day.
                dtpExpirationDate.Value = ServerDate;
                dtpExpirationDate.MinDate = ServerDate.AddDays(1);
                // A negative language value hides the language menu. Arabic checks mnuArabic,
                // and any other value checks mnuEnglish.
                if (config.CurrentLanguage < 0)
                {
                    mnuLanguage.Visible = false;
                }
                else
                {
                    if (config.CurrentLanguage == (int)LanguageId.Arabic)
                    {
                        mnuArabic.Checked = true;
                    }
                    else
                    {
                        mnuEnglish.Checked = true;
                    }
                }
                funSetCustomerSearchPanel();

                // funNewOrder runs before the timers start, so the first price tick sees an empty
                // order form.
                funNewOrder();
                tmrPrices.Start();
                tmrRefreshOrders.Start();
                funFundingParameters();
                this.Show();
            }
            catch
            {
                // Application.Exit does not leave this method, so after the message the focus,
                // GetCMDF and favourites lines below still run.
                System.Windows.Forms.MessageBox.Show(config.OutLangData("MSG12"));
                System.Windows.Forms.Application.Exit();
            }

            this.cboPrice.Focus();
            // From here on, cboSymbel_SelectedIndexChanged_1 acts on selections. Changes made
            // during setup before this line do not reach it.
            GetCMDF = "true";
            loadFavourites();
            ordersInitialHeight = 0;
            
        }
        #endregion
        #region "Search"
        /// <summary>
        /// Moves the order form to the company the user clicked in the companies grid by selecting
        /// it in cboSymbel and refreshing its labels.
        /// </summary>
        private void dgdCompanies_Navigate(object sender, MouseEventArgs ne)
        {
            try
            {
                // While the order panel is disabled, clicks in the grid change nothing.
                if (!this.pnlOrder.Enabled)
                    return;

                System.Windows.Forms.DataGrid companyDataGrid = (System.Windows.Forms.DataGrid)sender;
                System.Windows.Forms.DataGrid.HitTestInfo hti = companyDataGrid.HitTest(ne.X, ne.Y);

                XMLCompany xmlDoc = (XMLCompany)dgdCompanies.DataSource;
                // An empty companies table leaves the symbol selection unchanged.
                if (xmlDoc.Tables["Companies"].Rows.Count > 0)
                {
                    // The row comes from the grid's current row, not from the hit test result,
                    // in the order the grid shows the table. Column 0 holds the company code.
                    string CompanyCode = xmlDoc.Tables["Companies"].DefaultView[companyDataGrid.CurrentRowIndex].Row.ItemArray[0].ToString();

                    // Setting SelectedValue can raise cboSymbel_SelectedIndexChanged_1, which
                    // syncs the share combo and recalculates the order.
                    this.cboSymbel.SelectedValue = CompanyCode;
                    this.fillLables(CompanyCode);
                }
            }
            catch
            {
            }
        }
        #endregion

        #region Order
        /// <summary>
        /// Opens the quick sell dialog with the upper price limit as the first price, then
        /// refreshes the balance and the orders grid after the dialog closes.
        /// </summary>
        private void mnuSellAtHighest_Click(object sender, System.EventArgs e)
        {
            try
            {
                // The check matches "False" with that exact case. Any other text lets the order
                // dialog open.
                if (config.strEnableSave == "False")
                {
                    MessageBox.Show(config.OutLangData("MSG9"));
                    return;
                }

                // The first and fourth arguments are both the upper limit here. mnuSellAtLowest passes
                // the lower limit in the fourth position instead.
                frmOrderFromFly frm = new frmOrderFromFly("بيع", cboSymbel.Text, cboShare.Text, lblLimitUp.Text, lblLimitUp.Text, lblLimitDown.Text, lblBalanceV.Text, cboNinNum.Text, config, _LOGIN_DATE, lblLimitDown.Text, lblLimitUp.Text, getSharedOrders());
                // ShowDialog blocks until the dialog closes, so the balance and grid refresh below
                // see any order it placed.
                frm.ShowDialog();
                frm.Dispose();
                funGetBalance();
                // Only the grid on the visible tab is refilled: tab 0 uses funFillOrdersDgd and
                // any other tab uses funFillSecondOrdersDgd.
                if (this.tabOrders.SelectedIndex == 0)
                {
                    funFillOrdersDgd();
                }
                else
                {
                    funFillSecondOrdersDgd();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same flow as mnuSellAtHighest, but the first price argument is the lower limit and the
        /// fourth is the upper limit.
        /// </summary>
        private void mnuSellAtLowest_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (config.strEnableSave == "False")
                {
                    MessageBox.Show(config.OutLangData("MSG9"));
                    return;
                }

                frmOrderFromFly frm = new frmOrderFromFly("بيع", cboSymbel.Text, cboShare.Text, lblLimitDown.Text, lblLimitUp.Text, lblLimitDown.Text, lblBalanceV.Text, cboNinNum.Text, config, _LOGIN_DATE, lblLimitDown.Text, lblLimitUp.Text, getSharedOrders());
                frm.ShowDialog();
                frm.Dispose();
                funGetBalance();
                if (this.tabOrders.SelectedIndex == 0)
                {
                    funFillOrdersDgd();
                }
                else
                {
                    funFillSecondOrdersDgd();
                }
            }
            catch
            {
            }
        }

        #endregion

        #region Webpage click
        /// <summary>
        /// Opens the quotes website in the default browser, adding a language suffix to the
        /// configured base address.
        /// </summary>
        private void lnkWebsite_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            string TradeURL = ConfigurationSettings.AppSettings["QuotesURL"];
            // A missing or blank QuotesURL setting falls back to the built-in default address.
            if (TradeURL == null || TradeURL.Trim() == "")
            { TradeURL = "http://www.quotes.example"; }

            // English appends "en". Every other language, Arabic included, appends "ar".
            if (config.CurrentLanguage == (int)LanguageId.English)
            {
                System.Diagnostics.Process.Start(TradeURL + "en");
            }
            else
            {
                System.Diagnostics.Process.Start(TradeURL + "ar");
            }
        }


        #endregion

        #region Search client info
        private void btnSearch_Click(object sender, System.EventArgs e)
        {
            search();
        }
        /// <summary>
        /// Starts a fresh order for the selected client: clear the form, load the client, enable
        /// the order panel, price the empty order and switch to the sell side.
        /// </summary>
        private void search()
        {
            // Monitor users can't search, and they get the same not-allowed message as the
            // disabled save and report actions.
            if (MONITOR_USER)
            {
                MessageBox.Show(config.OutLangData("MSG9"));
                return;
            }
            try
            {
                // With no client numbers loaded there is nothing to search, so the form is left
                // untouched.
                if (cboNinNum.Items.Count == 0)
                    return;

                // funNewOrder must run before funSearchClient, or the client data just loaded
                // would be cleared again.
                funNewOrder();
                funSearchClient();

                pnlColored.Enabled = true;

                // Pricing runs after the search so that the balance and limit labels the
                // calculation reads belong to the new client.
                funCalculateOrderPrices();

                this.rdoSell.Focus();
                changeOrderType(true);

                pnlColored.Text = config.OutLangData("pnlColored") + " - " + config.OutLangData("NewOrder");
            }
            catch
            {
            }
        }
        /// <summary>
        /// Handles Enter as search or login, and every other key as type-ahead that selects the
        /// first client number starting with the typed text.
        /// </summary>
        private void cboNinNum_KeyPressed(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            try
            {

                if (e.KeyCode == System.Windows.Forms.Keys.Return)
                {
                    // When the change-user button is hidden, Enter searches the typed client. When
                    // it is shown, Enter logs in without a password instead.
                    if (!btnChangeUser.Visible)
                    {
                        // Mono's ComboBox drops its selection on Enter; select the typed number again.
                        cboNinNum.SelectedIndex = cboNinNum.FindStringExact(cboNinNum.Text);
                        funSearchClient();
                    }
                    else
                    {
                        LoginNoPass();
                    }
                }

                else if (!btnChangeUser.Visible)
                {
                    // Type-ahead only runs while the text is non-empty, so clearing the box does
                    // not pick a client.
                    if (cboNinNum.Text != "")
                    {
                        // Backspace removes the last character by hand before matching, so the
                        // match is made on the shortened text.
                        if (e.KeyCode == System.Windows.Forms.Keys.Back)
                            cboNinNum.Text = cboNinNum.Text.Substring(0, cboNinNum.Text.Length - 1);

                        // Navigation keys leave the current text and selection as they are.
                        if (e.KeyCode == System.Windows.Forms.Keys.Left | e.KeyCode == System.Windows.Forms.Keys.Right | e.KeyCode == System.Windows.Forms.Keys.Up | e.KeyCode == System.Windows.Forms.Keys.Down | e.KeyCode == System.Windows.Forms.Keys.Prior | e.KeyCode == System.Windows.Forms.Keys.Next | e.KeyCode == System.Windows.Forms.Keys.Home | e.KeyCode == System.Windows.Forms.Keys.End)
                            return;

                        // Each edit of the client number clears the order number list collected
                        // for the previous client.
                        config.ordersSLNO = new List<string>();
                        bool findString = false;
                        int i;
                        string strInitPref;
                        string strCurrent;

                        // Tries the whole text as a prefix. On a miss it drops the first character
                        // and tries again. For example, with items "12345" and "23456", typing
                        // "912" misses, "12" then matches "12345", and the selection starts after
                        // the two typed characters. Each miss shortens the text by one, so the
                        // loop ends.
                        do
                        {
                            strInitPref = this.cboNinNum.Text;
                            i = this.cboNinNum.FindString(strInitPref);
                            if (i > -1)
                            {
                                strCurrent = cboNinNum.Items[i].ToString();
                                this.cboNinNum.SelectedIndex = i;
                                this.cboNinNum.SelectionStart = strInitPref.Length;
                                this.cboNinNum.SelectionLength = strCurrent.Length;
                                findString = true;
                            }
                            else
                            {
                                // When one or no characters are left with no match, the first
                                // client is selected and all its text is highlighted. With an
                                // empty list this throws and the catch ends the handler.
                                if (strInitPref.Length == 1 | strInitPref.Length == 0)
                                {
                                    this.cboNinNum.SelectedIndex = 0;
                                    this.cboNinNum.SelectionStart = 0;
                                    this.cboNinNum.SelectionLength = this.cboNinNum.Text.Length;
                                    findString = true;
                                }
                                else
                                {
                                    // Narrows the highlight and trims the leading character for
                                    // the next pass of the loop.
                                    this.cboNinNum.SelectionStart = strInitPref.Length - 1;
                                    this.cboNinNum.SelectionLength = strInitPref.Length - 1;
                                    this.cboNinNum.Text = cboNinNum.Text.Substring(1, cboNinNum.Text.Length - 1);
                                }
                            }
                        } while (!(findString));
                    }
                }
            }
            catch
            {
            }
        }
        #endregion

        #region Prices
        /// <summary>
        /// Refreshes prices on every tick. Each company in the watch list is refreshed when the
        /// list has items. Otherwise the general market data is reloaded.
        /// </summary>
        private void tmrPrices_Tick(object sender, System.EventArgs e)
        {
            try
            {
                // Stopping the timer keeps a slow refresh from overlapping the next tick. The
                // finally block restarts it even after an exception.
                tmrPrices.Stop();
                if (lstSharesInfo.Items.Count > 0)
                {
                    // Sub item 9 of each watch list row holds the company code passed to
                    // fillLables.
                    for (short i = 0; i < lstSharesInfo.Items.Count; i++)
                    {
                        fillLables(lstSharesInfo.Items[i].SubItems[9].Text);
                    }
                    // The cached company details text is cleared after each full pass, so the next
                    // tick builds it again.
                    config.strLastCompaniesDetails = "";
                }
                else
                {
                    FillMarketData();
                }
            }
            catch
            {
            }
            finally
            {
                tmrPrices.Start();
            }
        }
        #endregion

        #region SelectorChange
        /// <summary>
        /// Keeps the share combo, price type and order fields in step with the selected symbol, and
        /// shows or hides fields according to the instrument type.
        /// </summary>
        private void cboSymbel_SelectedIndexChanged_1(object sender, System.EventArgs e)
        {
            try
            {
                // A null SelectedValue happens while the combo is being bound. Nothing is changed
                // then.
                if (cboSymbel.SelectedValue == null)
                    return;

                errorProvider1.Dispose();
                // This check keeps the handler from acting before frmMain_Load has finished its
                // setup.
                if (GetCMDF.ToLower() == "true")
                {
                    config.strCurrentCompany = cboSymbel.SelectedValue.ToString();
                    // Syncs by index, so cboSymbel and cboShare must list the companies in the
                    // same order.
                    cboShare.SelectedIndex = cboSymbel.SelectedIndex;
                    // Each new symbol resets the price type to index 0, the type that reads the
                    // price from cboPrice.
                    cboPriceType.SelectedIndex = 0;
                    fillLables(cboSymbel.Text);

                    System.Data.DataRow comp = getCompanyRow(cboSymbel.SelectedValue.ToString());
                    if (comp != null)
                    {
                        // Non-share instruments show the accrued value. Their validity is fixed to
                        // the first option and locked, and the expiration date and buy-all
                        // controls are hidden.
                        if (comp["CodeType"].ToString() != "SHRS")//not shares
                        {
                            btnButAllAmount.Visible = false;
                            cbOrderValidity.SelectedIndex = 0;
                            cbOrderValidity.Enabled = false;
                            dtpExpirationDate.Visible = false;
                            lblAccruedValue.Visible = true;
                            lblAccruedValueV.Visible = true; 
                            lblAllBalance.Visible = false;
                        }
                        else
                        {
                            cbOrderValidity.Enabled = true;
                            lblAccruedValueV.Visible = false;
                            lblAccruedValue.Visible = false;
                            // For shares the buy-all button and the available balance appear only
                            // on the buy side.
                            if (rdoBuy.Checked)
                            {
                                btnButAllAmount.Visible = true;
                                lblAllBalance.Visible = true;
                            }
                            else
                            {
                                btnButAllAmount.Visible = false;
                                lblAllBalance.Visible = false;
                            }
                        }
                    }
                    else
                    {
                        // A code missing from the company table is treated as shares, but buy-all
                        // is shown whatever side is checked.
                        cbOrderValidity.Enabled = true;
                        lblAccruedValueV.Visible = false;
                        lblAccruedValue.Visible = false;
                        btnButAllAmount.Visible = true;
                        lblAllBalance.Visible = true;
                    }

                    // Recalculates with the new company's face value and commission before the
                    // limit labels are shown.
                    funCalculateOrderPrices();

                    lblLimitDown.Visible = true;
                    lblLimitUp.Visible = true;
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Only clears the error provider. The share combo changes nothing else.
        /// </summary>
        private void cboShare_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            errorProvider1.Dispose();
        }
        #endregion

        #region Number Amont changing
        /// <summary>
        /// Recalculates only when the amount's text parses as a whole long number. Any other value
        /// throws, and the catch skips the recalculation.
        /// </summary>
        private void cboSharesAmount_ValueChanged(object sender, System.EventArgs e)
        {
            try
            {
                long DummyCall = long.Parse(this.cboSharesAmount.Value.ToString());
                funCalculateOrderPrices();
            }

            catch
            {
            }
        }
        #endregion

        #region Amount Leave
        /// <summary>
        /// Recalculates again when focus leaves the amount, without the check the ValueChanged
        /// handler applies.
        /// </summary>
        private void cboSharesAmount_Leave(object sender, System.EventArgs e)
        {
            funCalculateOrderPrices();
        }
        #endregion

        #region Keyboard event
        /// <summary>
        /// Enter copies the symbol selection to the share combo and moves to the amount. Other keys
        /// run the same prefix-trimming type-ahead as the client number combo.
        /// </summary>
        private void cboSymbel_KeyPressed(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            try
            {
                int i;
                string strInitPref;
                string strCurrent;
                bool findString;
                DataRowView temp;

                if (e.KeyCode == System.Windows.Forms.Keys.Return)
                {
                    if (cboSymbel.SelectedValue != null)
                    {
                        // cboShare is matched by value here, while the selection change handler
                        // matches it by index.
                        this.cboShare.SelectedValue = cboSymbel.SelectedValue;
                    }
                    this.cboSharesAmount.Focus();
                    // Selects the amount's full text so the next keystrokes replace it.
                    cboSharesAmount.Select(0, cboSharesAmount.Value.ToString().Length);
                }
                else
                {
                    findString = false;

                    if (cboSymbel.Text != "")
                    {
                        if (e.KeyCode == System.Windows.Forms.Keys.Back)
                            cboSymbel.Text = cboSymbel.Text.Substring(0, cboSymbel.Text.Length - 1);

                        if (e.KeyCode == System.Windows.Forms.Keys.Left | e.KeyCode == System.Windows.Forms.Keys.Right | e.KeyCode == System.Windows.Forms.Keys.Up | e.KeyCode == System.Windows.Forms.Keys.Down | e.KeyCode == System.Windows.Forms.Keys.Prior | e.KeyCode == System.Windows.Forms.Keys.Next | e.KeyCode == System.Windows.Forms.Keys.Home | e.KeyCode == System.Windows.Forms.Keys.End)
                            return;

                        do
                        {
                            strInitPref = this.cboSymbel.Text;
                            i = cboSymbel.FindString(strInitPref);

                            if (i > -1)
                            {
                                strCurrent = cboSymbel.Items[i].ToString();
                                temp = (System.Data.DataRowView)this.cboSymbel.Items[i];
                                // Unlike the other two combos, a match sets Text from the first
                                // column of the matched row instead of setting SelectedIndex.
                                this.cboSymbel.Text = temp[0].ToString();
                                this.cboSymbel.SelectionStart = strInitPref.Length;
                                this.cboSymbel.SelectionLength = strCurrent.Length;
                                findString = true;
                            }
                            else
                            {
                                if (strInitPref.Length == 1 | strInitPref.Length == 0)
                                {
                                    this.cboSymbel.SelectedIndex = 0;
                                    this.cboSymbel.SelectionStart = 0;
                                    this.cboSymbel.SelectionLength = this.cboSymbel.Text.Length;
                                    findString = true;
                                }
                                else
                                {
                                    this.cboSymbel.SelectionStart = strInitPref.Length - 1;
                                    this.cboSymbel.SelectionLength = strInitPref.Length - 1;
                                    this.cboSymbel.Text = cboSymbel.Text.Substring(1, cboSymbel.Text.Length - 1);
                                }
                            }
                        } while (!(findString));
                    }
                }
            }

            catch
            {
            }
        }
        #endregion

        #region Key event
        private void txtOrderNumber_KeyPressed(object sender, System.Windows.Forms.KeyEventArgs e)
        {
        }
        /// <summary>
        /// Same type-ahead as cboSymbel_KeyPressed, but a match sets SelectedIndex, and Enter only
        /// moves focus to the amount.
        /// </summary>
        private void cboShare_KeyPressed(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            try
            {
                int i;
                string strInitPref;
                string strCurrent;
                bool findString;

                if (e.KeyCode == System.Windows.Forms.Keys.Return)
                {
                    this.cboSharesAmount.Focus();
                    cboSharesAmount.Select(0, cboSharesAmount.Value.ToString().Length);
                }
                else
                {
                    findString = false;
                    if (cboShare.Text != "")
                    {
                        if (e.KeyCode == System.Windows.Forms.Keys.Back)
                            cboShare.Text = cboShare.Text.Substring(0, cboShare.Text.Length - 1);

                        if (e.KeyCode == System.Windows.Forms.Keys.Left | e.KeyCode == System.Windows.Forms.Keys.Right | e.KeyCode == System.Windows.Forms.Keys.Up | e.KeyCode == System.Windows.Forms.Keys.Down | e.KeyCode == System.Windows.Forms.Keys.Prior | e.KeyCode == System.Windows.Forms.Keys.Next | e.KeyCode == System.Windows.Forms.Keys.Home | e.KeyCode == System.Windows.Forms.Keys.End)
                            return;

                        do
                        {
                            strInitPref = this.cboShare.Text;
                            i = this.cboShare.FindString(strInitPref);
                            if (i > -1)
                            {
                                strCurrent = cboShare.Items[i].ToString();
                                this.cboShare.SelectedIndex = i;
                                this.cboShare.SelectionStart = strInitPref.Length;
                                this.cboShare.SelectionLength = strCurrent.Length;
                                findString = true;
                            }
                            else
                            {

                                if (strInitPref.Length == 1 | strInitPref.Length == 0)
                                {
                                    this.cboShare.SelectedIndex = 0;
                                    this.cboShare.SelectionStart = 0;
                                    this.cboShare.SelectionLength = this.cboShare.Text.Length;
                                    findString = true;
                                }
                                else
                                {
                                    this.cboShare.SelectionStart = strInitPref.Length - 1;
                                    this.cboShare.SelectionLength = strInitPref.Length - 1;
                                    this.cboShare.Text = cboShare.Text.Substring(1, cboShare.Text.Length - 1);
                                }
                            }
                        } while (!(findString));
                    }
                }
            }
            catch
            {
            }
        }
        #endregion

        private void cboNinNum_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void frmMainKepPressed(object sender, System.Windows.Forms.KeyEventArgs e)
        {
        }

        /// <summary>
        /// Opens the report or detail window named by the clicked button's Tag, compared in lower
        /// case. A tag that matches no case opens nothing.
        /// </summary>
        private void tlbOperations_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            try
            {
                // Reads the investor type before the switch. A missing login response row throws,
                // and the catch means no window opens at all.
                string InvestorType = config.g_loginResponse.Tables["LogResponse"].Rows[0]["InvestorType"].ToString();
                switch (e.Button.Tag.ToString().ToLower())
                {
                    case "dialy":
                        if (config.strEnableReport == "False")
                        {
                            MessageBox.Show(config.OutLangData("MSG9"));
                            return;
                        }
                        frmDailyTrades frmDialy = new frmDailyTrades(config, _LOGIN_DATE);
                        // Plain investors can't see the all-clients option on the daily trades
                        // report. The orders report below hides it the same way.
                        if (InvestorType.ToLower() == "investor")
                        {
                            frmDialy.chkAllNins.Visible = false;
                        }
                        frmDialy.Show();
                        break;
                    case "todayorders":
                        if (config.strEnableReport == "False")
                        {
                            MessageBox.Show(config.OutLangData("MSG9"));
                            return;
                        }
                        frmOrdersReport frmOrders = new frmOrdersReport(config, _LOGIN_DATE);
                        if (InvestorType.ToLower() == "investor")
                        {
                            frmOrders.chkAllNins.Visible = false;
                        }
                        frmOrders.Show();
                        break;
                    case "sharetrade":
                        if (config.strEnableReport == "False")
                        {
                            MessageBox.Show(config.OutLangData("MSG9"));
                            return;
                        }
                        frmSharesTrade frmTrade = new frmSharesTrade(config, _LOGIN_DATE);
                        frmTrade.Show();
                        break;
                    case "accountsheet":
                        if (config.strEnableReport == "False")
                        {
                            MessageBox.Show(config.OutLangData("MSG9"));
                            return;
                        }
                        frmStatementAccountReport frmStmt = new frmStatementAccountReport(config, _LOGIN_DATE, this);
                        frmStmt.Show();
                        break;
                    case "operationalstatement":
                        // The operational statement has its own switch, separate from the one used
                        // by the other reports.
                        if (config.strEnableOperationalStatement == "False")
                        {
                            MessageBox.Show(config.OutLangData("MSG9"));
                            return;
                        }
                        frmStatementAccountReport2 OprStmt = new frmStatementAccountReport2(config, _LOGIN_DATE);
                        OprStmt.Show();
                        break;
                    case "bills":
                        if (config.strEnableReport == "False")
                        {
                            MessageBox.Show(config.OutLangData("MSG9"));
                            return;
                        }
                        frmBills frmBills = new frmBills(config, _LOGIN_DATE);
                        frmBills.Show();
                        break;

                    // Both detail windows open without a permission check and use the client
                    // number as typed in cboNinNum.
                    case "accountdetails":

                        VIPOrders.GUI.frmCustomerBalanceDetails frmCustomerDetails = new VIPOrders.GUI.frmCustomerBalanceDetails(config, _LOGIN_DATE, this.cboNinNum.Text);
                        frmCustomerDetails.Show();
                        break;
                    case "customerdetails":

                        VIPOrders.GUI.frmCustomerDetails frmCustomer = new VIPOrders.GUI.frmCustomerDetails(config, this.cboNinNum.Text);
                        frmCustomer.Show();
                        break;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Enter on the order type moves to the symbol and selects its text.
        /// </summary>
        private void cboOrderType_keyPressed(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Return)
            {
                this.cboSymbel.Focus();
                this.cboSymbel.Select(0, this.cboSymbel.Text.Length);
            }

        }


        private void chkMarketPrice_KeyPressed(object sender, System.Windows.Forms.KeyEventArgs e)
        {

        }

        /// <summary>
        /// Enter on either checkbox sends the order straight away.
        /// </summary>
        private void chkBuyAllBalance_KeyPressed(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Return)
            {
                funSendOrder();
            }
        }

        private void chkSpecialOrder_KwyPressed(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Return)
            {
                funSendOrder();
            }
        }
        /// <summary>
        /// Multiplies face value, yearly profit rate, the accrued fraction of a 365-day year and
        /// the volume. For example, FaceValue 1000, ProfitPercentage 10, AccruedDays 73 and volume
        /// 5 give 1000 × 0.10 × 0.2 × 5 = 100.
        /// </summary>
        private decimal getAccruedValue(decimal volume, DataRow comp)
        {
            return (decimal.Parse(comp["FaceValue"].ToString()) * (decimal.Parse(comp["ProfitPercentage"].ToString()) / new decimal(100)) * (decimal.Parse(comp["AccruedDays"].ToString()) / new decimal(365)) * volume);
        }

        /// <summary>
        /// Prices the order from the given price text. Unlike the parameterless overload, it does
        /// not write the limit price back into cboPrice and does not compute risk fees.
        /// </summary>
        private void funCalculateOrderPrices(string priceText)
        {
            try
            {
                this.lblTotalPriceV.ForeColor = Color.Black;

                decimal CurrentPrice;
                // Price types 1 and 2 take the lower limit for a sell and the upper limit for a
                // buy. A label whose first character is not a digit gives a price of 1.
                if (cboPriceType.SelectedIndex == 1 || cboPriceType.SelectedIndex == 2)
                {
                    if (this.rdoSell.Checked)
                    {
                        // An empty limit label makes char.IsNumber throw, so the labels keep their
                        // old values and only calculateShareCredit runs.
                        if (char.IsNumber(lblLimitDown.Text, 0))
                        {
                            CurrentPrice = decimal.Parse(lblLimitDown.Text);
                        }
                        else
                        {
                            CurrentPrice = new decimal(1);
                        }
                    }
                    else
                    {
                        if (char.IsNumber(lblLimitUp.Text, 0))
                        {
                            CurrentPrice = decimal.Parse(lblLimitUp.Text);
                        }
                        else
                        {
                            CurrentPrice = new decimal(1);
                        }
                    }
                }
                else
                {
                    // Any other price type parses the caller's text. Text that does not parse
                    // skips the label updates the same way.
                    CurrentPrice = decimal.Parse(priceText);
                }


                // A symbol with no selected value throws here, which also skips every label
                // update.
                System.Data.DataRow comp = getCompanyRow(cboSymbel.SelectedValue.ToString());
                decimal faceValue = new decimal(0);
                decimal commPercent = new decimal(0);
                decimal accruedValue = new decimal(0);
                double minCommission = 0;

              

                if (comp != null)
                {
                    if (comp["CodeType"].ToString() != "SHRS")//not shares
                    {
                        // For non-shares the price is applied per 100 of face value. FaceValue
                        // 1000 gives 10, so a price of 98 on 5 units comes to 98 × 5 × 10 = 4,900.
                        faceValue = decimal.Parse(comp["FaceValue"].ToString()) / new decimal(100);                        
                        // The commission percentage is used as a multiplier exactly as stored,
                        // with no division by 100.
                        commPercent =  decimal.Parse(comp["CommPercentage"].ToString());
                        accruedValue = getAccruedValue(cboSharesAmount.Value, comp);
                    }
                    else
                    {
                        faceValue = new decimal(1);
                        commPercent = decimal.Parse(config.strComession);
                        accruedValue = new decimal(0);
                        // Shares carry a minimum commission of 30. Non-shares keep 0, so their
                        // commission is never raised.
                        minCommission = 30;
                    }
                }
                else
                {
                    faceValue = new decimal(1);
                    commPercent = decimal.Parse(config.strComession);
                    accruedValue = new decimal(0);
                    minCommission = 30;
                }               

                System.Globalization.NumberFormatInfo numberFormat = new System.Globalization.CultureInfo("en-US", false).NumberFormat;
                // All three labels use en-US number formatting, which puts commas between
                // thousands, whatever the machine's culture.
                lblSharesPriceV.Text = Math.Round(CurrentPrice * cboSharesAmount.Value * faceValue, 2).ToString("N", numberFormat);
                lblCommisionV.Text = Math.Round(CurrentPrice * cboSharesAmount.Value * faceValue * commPercent, 2).ToString("N", numberFormat);
                lblAccruedValueV.Text = Math.Round(accruedValue, 2).ToString("N", numberFormat);
                                
                // For example, shares at 2.50 × 100 with a commission rate of 0.002 come to 0.50
                // commission, which is raised to "30". A buy then totals 250 + 30 = 280.
                if (double.Parse(lblCommisionV.Text) < minCommission)
                {
                    lblCommisionV.Text = "30";
                }

                // A sell subtracts the commission from the proceeds. A buy adds it. Both add the
                // accrued value.
                if (this.rdoSell.Checked)
                {
                    lblTotalPriceV.Text = Math.Round(double.Parse(lblSharesPriceV.Text) - double.Parse(lblCommisionV.Text) + double.Parse(accruedValue.ToString()), 2).ToString("N", numberFormat);
                }
                else
                {
                    lblTotalPriceV.Text = Math.Round(double.Parse(lblSharesPriceV.Text) + double.Parse(lblCommisionV.Text) + double.Parse(accruedValue.ToString()), 2).ToString("N", numberFormat);

                    // A buy total above the balance turns red unless the investor type is
                    // credit_broker.
                    if (decimal.Parse(lblTotalPriceV.Text) > decimal.Parse(lblBalanceV.Text)
                        && config.g_loginResponse.Tables["LogResponse"].Rows[0]["InvestorType"].ToString().ToLower() != "credit_broker")
                    {
                        this.lblTotalPriceV.ForeColor = System.Drawing.Color.Red;
                    }

                }
            }
            catch
            {
            }

            // Runs even when the calculation above failed, so the share credit is refreshed on
            // every call.
            calculateShareCredit();
        }

        /// <summary>
        /// This overload runs from the search, the symbol change and the amount events. The lock
        /// keeps two of these calculations from interleaving their label writes.
        /// </summary>
        private void funCalculateOrderPrices()
        {
            lock (OrderCalc_LockObject)
            {
                try
                {
                    this.lblTotalPriceV.ForeColor = Color.Black;

                    decimal CurrentPrice = new decimal(0);
                    // For the limit-based price types the chosen limit is also written into
                    // cboPrice, so the price box shows the price being used.
                    if (cboPriceType.SelectedIndex == 1 || cboPriceType.SelectedIndex == 2)
                    {
                        if (this.rdoSell.Checked)
                        {
                            if (char.IsNumber(lblLimitDown.Text, 0))
                            {
                                CurrentPrice = decimal.Parse(lblLimitDown.Text);
                            }
                            else
                            {
                                CurrentPrice = new decimal(1);
                            }
                            this.cboPrice.Value = CurrentPrice;
                        }
                        else
                        {
                            if (char.IsNumber(lblLimitUp.Text, 0))
                            {
                                CurrentPrice = decimal.Parse(lblLimitUp.Text);
                            }
                            else
                            {
                                CurrentPrice = new decimal(1);
                            }
                            this.cboPrice.Value = CurrentPrice;
                        }
                    }
                    else
                    {
                        // Other price types read the user's price from cboPrice.
                        CurrentPrice = this.cboPrice.DecimalValue;
                    }


                    System.Data.DataRow comp = getCompanyRow(cboSymbel.SelectedValue.ToString());
                    decimal faceValue = new decimal(0);
                    decimal commPercent = new decimal(0);
                    decimal accruedValue = new decimal(0);
                    double minCommission = 0;

                   



                    if (comp != null)
                    {
                        if (comp["CodeType"].ToString() != "SHRS")//not shares
                        {
                            faceValue = decimal.Parse(comp["FaceValue"].ToString()) / new decimal(100);
                            commPercent = decimal.Parse(comp["CommPercentage"].ToString());
                            accruedValue = getAccruedValue(cboSharesAmount.Value, comp);
                            // Non-shares reset the minimum commission to 0 here, so the floor
                            // below never applies to them.
                            minCommission = 0;
                        }
                        else
                        {
                            faceValue = new decimal(1);
                            commPercent = decimal.Parse(config.strComession);
                            accruedValue = new decimal(0);
                            minCommission = 30;
                        }
                    }
                    else
                    {
                        faceValue = new decimal(1);
                        commPercent = decimal.Parse(config.strComession);
                        accruedValue = new decimal(0);
                        minCommission = 30;
                    }



                    System.Globalization.NumberFormatInfo numberFormat = new System.Globalization.CultureInfo("en-US", false).NumberFormat;

                    lblSharesPriceV.Text = Math.Round(CurrentPrice * cboSharesAmount.Value * faceValue, 2).ToString("N", numberFormat);
                    // This commission is formatted with the current culture, not with the en-US
                    // format the other labels use.
                    lblCommisionV.Text = (CurrentPrice * cboSharesAmount.Value * commPercent * faceValue).ToString("#,0.00");
                    lblAccruedValueV.Text = Math.Round(accruedValue, 2).ToString("N", numberFormat);

                    if (double.Parse(lblCommisionV.Text) < minCommission)
                    {
                        lblCommisionV.Text = "30";
                    }

                    // A sell never needs funding, so the risk fee fields are hidden.
                    if (this.rdoSell.Checked)
                    {
                        lblTotalPriceV.Text = Math.Round(double.Parse(lblSharesPriceV.Text) - double.Parse(lblCommisionV.Text) + double.Parse(accruedValue.ToString()), 2).ToString("N", numberFormat);
                        this.lblRiskFees.Visible = false;
                        this.txtRiskFees.Visible = false;
                    }
                    else
                    {
                        // The buy total includes commission and accrued value but not the risk
                        // fee. That fee is shown on its own in txtRiskFees.
                        double arrowsTotPrice = Math.Round(double.Parse(lblSharesPriceV.Text) + double.Parse(lblCommisionV.Text) + double.Parse(accruedValue.ToString()), 2);

                        // For clients who can be funded, getRiskFees also sets the total's colour
                        // while it computes the fee.
                        if (ClientCanHaveFund)
                        {
                            double riskFees = getRiskFees(arrowsTotPrice);
                            txtRiskFees.Text = riskFees.ToString("#,#0.00");
                            this.lblRiskFees.Visible = true;
                            this.txtRiskFees.Visible = true;
                        }
                        else
                        {
                            this.lblRiskFees.Visible = false;
                            this.txtRiskFees.Visible = false;
                        }
                        // The total is shown without the risk fee, even when a fee was computed.
                        lblTotalPriceV.Text = (arrowsTotPrice).ToString("N", numberFormat);
                        // getRiskFees returns 0 for a client who can't be funded, and colours a
                        // total above the balance red.
                        if (!ClientCanHaveFund)
                            getRiskFees(arrowsTotPrice);

                    }
                }
                catch
                {
                }

                calculateShareCredit();
            }
        }

        /// <summary>
        /// Returns the funding fee for a buy total above the available balance, and turns the total
        /// red when the client can't cover it. Credit brokers and totals within the balance get 0
        /// and no colour change.
        /// </summary>
        private double getRiskFees(double totArrowsPrice)
        {
            double riskFees = 0;

            if (totArrowsPrice > double.Parse(lblBalanceV.Text)
                && config.g_loginResponse.Tables["LogResponse"].Rows[0]["InvestorType"].ToString().ToLower() != "credit_broker")
            {
                if (ClientCanHaveFund)
                {
                    // A non-empty UpdateFundRiskFeesType replaces FundRiskFeesType for good,
                    // because the field itself is overwritten and later calls keep that value.
                    FundRiskFeesType = (UpdateFundRiskFeesType != "" ? UpdateFundRiskFeesType : FundRiskFeesType);
                    // Type "0" charges FundRiskFees as a percentage of the amount by which the
                    // total exceeds the balance.
                    if (FundRiskFeesType == "0")
                    {
                        riskFees = (FundRiskFees / 100) * (totArrowsPrice - double.Parse(lblBalanceV.Text));
                    }
                    else
                    {
                        // Any other type charges FundRiskFees as a flat fee, but only when
                        // ExecutedSharesNumber is zero or negative. Otherwise the fee is 0.
                        if (!(ExecutedSharesNumber > 0))//No Executed shares
                        {
                            riskFees = FundRiskFees;
                        }
                        else
                        {
                            riskFees = 0;
                        }
                    }
                    // Only this method's local total grows by the fee. The caller's total is not
                    // changed.
                    totArrowsPrice += riskFees;
                    // Even with the fee added, the total turns red only when it exceeds the
                    // balance plus the available credit in txtAvCredit.
                    if (totArrowsPrice > double.Parse(lblBalanceV.Text) + double.Parse(txtAvCredit.Text))
                    {
                        this.lblTotalPriceV.ForeColor = System.Drawing.Color.Red;
                    }
                }
                else
                {
                    // A client who can't be funded gets 0 and a red total whenever the buy exceeds
                    // the balance.
                    this.lblTotalPriceV.ForeColor = System.Drawing.Color.Red;
                }
            }
            return riskFees;
        }
    }
}
