/*
 * Handles the main trading window's user events and connects them to the shared order-entry
 * helpers. Clicks on price labels and market-depth lists copy a number into cboPrice. The buy/sell
 * radios and the all-balance controls reshape the order panel through changeOrderType and
 * funChkAllBalance. Menu items open order, report and account dialogs after checking string flags
 * on config. Much of the flow turns on _SERIAL_NUMBER: empty means a new order is sent, non-empty
 * means an existing order is being updated. After a dialog that may place an order, the balance
 * and the orders list of the current tab are reloaded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Windows.Forms;
using VIPOrders.Common;

using System.Data.SqlClient;

namespace VIPOrders
{
	public partial class frmMain : System.Windows.Forms.Form
	{
        /// <summary>
        /// Opens a fixed web address through Process.Start, so the operating system's default
        /// handler for web links decides what actually opens.
        /// </summary>
        private void mnuLivePrices_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.brokerage.example/streamer/newStreamer_ar.htm");
        }

        private void mnuWebsite_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.brokerage.example");
        }

        /// <summary>
        /// Copies the limit-up label into the price box when the label holds a number and the price
        /// box is enabled. Any parse or range error is swallowed, so the price stays unchanged.
        /// </summary>
        private void lblLimitUp_Click_1(object sender, EventArgs e)
        {
            try
            {
                if (lblLimitUp.Text == "") return;
                if (cboPrice.Enabled.Equals(false)) return;

                // Only the first character is tested. A label that starts with a digit but is not
                // a full decimal still reaches decimal.Parse, and the resulting exception is
                // caught below.
                if (char.IsNumber(lblLimitUp.Text, 0) == true)
                    cboPrice.Value = decimal.Parse(lblLimitUp.Text);
            }
            catch { }
        }

        /// <summary>
        /// Mirror of lblLimitUp_Click_1 for the limit-down label. Here the empty-text and enabled
        /// guards run before the try block, not inside it.
        /// </summary>
        private void lblLimitDown_Click_1(object sender, EventArgs e)
        {
            if (lblLimitDown.Text == "") return;
            if(cboPrice.Enabled.Equals(false)) return;

            try
            {
                if (char.IsNumber(lblLimitDown.Text, 0) == true)
                    cboPrice.Value = decimal.Parse(lblLimitDown.Text);
            }
            catch { }
        }

        private void chkBuyAllBalance_CheckedChanged(object sender, EventArgs e)
        {
            // funChkAllBalance must run before the flag is read, because it may uncheck the box
            // when the balance is too low. buyByAllBalance then records the final state rather
            // than the user's click.
            funChkAllBalance();
             buyByAllBalance = chkBuyAllBalance.Checked;
        }

        /// <summary>
        /// Fills cboSharesAmount with the largest whole share count the balance can pay for at the
        /// current price, including commission. When the balance is too low, it shows MSG13 and
        /// unchecks chkBuyAllBalance. Unchecking a box that was checked raises
        /// chkBuyAllBalance_CheckedChanged again. Any exception, for example a balance label that
        /// is not a number, is swallowed and leaves the amount unchanged.
        /// </summary>
        private void funChkAllBalance()
        {
           
            try
            {
                // The calculation runs only when config.strXMLSelectedNin is empty. Otherwise the
                // else branch simply sets the amount to 1.
                if (config.strXMLSelectedNin == "")
                {
                    decimal price = cboPrice.Value;
                    decimal comession;
                    // A commission string that does not parse counts as zero, so the quantity is
                    // then simply balance divided by price.
                    if (decimal.TryParse(config.strComession, out comession) == false) comession = 0;
                    decimal balance = decimal.Parse(lblBalanceV.Text);
                    // Rejects balances of 30 or less, or balances that cannot cover 30 plus one
                    // share. For example, a balance of 35 at a price of 10 fails because 35 < 40.
                    if (balance <= 30 || balance < 30 + price)
                    {
                        MessageBox.Show(config.OutLangData("MSG13"));
                        chkBuyAllBalance.Checked = false;
                        return;
                    }
                    else
                    {
                        // Worked example: balance 1000, price 10, commission 0.0015 gives 1000 /
                        // (10 * 1.0015) ≈ 99.85. That is floored to 99. The decimal passes through
                        // a string and a double so that Math.Floor(double) can be used.
                        decimal quantity = balance / (price * (1 + comession));
                        double maxamount = Math.Floor(double.Parse(quantity.ToString()));
                        // When the commission on the floored amount is under 30, the loop below
                        // lowers the count until 30 plus the share cost fits the balance. In the
                        // example, 99 * 0.0015 * 10 = 1.485, so the loop runs.
                        if (decimal.Parse(maxamount.ToString()) * comession * price < 30)
                        {
                            // Continuing the example: 30 + 990 > 1000 lowers the count to 98, and
                            // 30 + 980 > 1000 lowers it to 97. Then 30 + 970 = 1000 is not greater
                            // than the balance, so 97 is kept. If the count reaches 1 and still
                            // does not fit, the method warns and gives up.
                            while (30 + (decimal.Parse(maxamount.ToString())) * price > balance)
                            {
                                if (maxamount == 1)
                                {
                                    MessageBox.Show(config.OutLangData("MSG13"));
                                    chkBuyAllBalance.Checked = false;
                                    return;
                                }
                                maxamount -= 1;
                            }
                        }
                        // Caps the amount at 9999999, so a very large balance or a tiny price sets
                        // the box to that ceiling.
                        if (decimal.Parse(maxamount.ToString()) <= 9999999)
                        {
                            cboSharesAmount.Value = decimal.Parse(maxamount.ToString());
                        }
                        else
                        {
                            cboSharesAmount.Value = 9999999;
                        }
                    }
                }
                else
                {
                    // With a selected NIN there is no balance calculation, and the amount is reset
                    // to 1.
                    cboSharesAmount.Value = 1;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Key handler for the price box. Enter either moves focus to the all-balance checkbox,
        /// when it is enabled and visible, or submits the order. Any other key recalculates the
        /// order totals from the typed text.
        /// </summary>
        private void priceKeyUp(KeyEventArgs e)
        {
            
            try
            {
                // priceObjectEnterReturn flips on every call. Only a call that finds it false does
                // any work; the call after it just resets the flag, so every second key-up is
                // acted on.
                if (priceObjectEnterReturn == false)
                {
                    if (e.KeyCode == Keys.Return)
                    {
                        if ((chkBuyAllBalance.Enabled == true) && (chkBuyAllBalance.Visible == true))
                            chkBuyAllBalance.Focus();
                        else
                        {
                            // An empty _SERIAL_NUMBER means no existing order is loaded, so a new
                            // order is sent. Otherwise the loaded order is updated.
                            if (_SERIAL_NUMBER == "")
                            {
                                funSendOrder();
                            }
                            else
                            {
                                funUpdateOrder();
                            }
                            
                        }
                    }
                    else
                        funCalculateOrderPrices(cboPrice.Text);

                    priceObjectEnterReturn = true;
                }
                else
                {
                    priceObjectEnterReturn = false;
                }
            }
            catch { }
             // This runs outside the try block, so executeLeave is set to true even when the work
             // above throws.
             executeLeave=true;
        }

        /// <summary>
        /// Enter in the share amount moves focus on to cboPriceType. Any other key recalculates the
        /// order totals right away.
        /// </summary>
        private void cboSharesAmount_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Return)
                    cboPriceType.Focus();
                else
                    funCalculateOrderPrices();
            }
            catch { }
        }

        /// <summary>
        /// Looks up a company in the "companies" table of config.g_Companies by a CompCode filter.
        /// It returns the first matching row, or null when none matches.
        /// </summary>
        private DataRow getCompanyRow(string companyCode)
        {
            DataRow ret = null;
            DataRow[] row = config.g_Companies.Tables["companies"].Select("CompCode='" + companyCode + "'");
            if (row.Length > 0)
                ret = row[0];
            return ret;
        }

        /// <summary>
        /// Rebuilds the order panel for the current buy/sell choice and then recalculates prices.
        /// Buy shows the all-balance controls and the risk-fee fields where allowed; sell hides
        /// them and zeroes the risk fee. The panel is changed only while pnlOrder is enabled, but
        /// the recalculation runs either way. An exception, such as a null cboSymbel.SelectedValue,
        /// is swallowed and skips every later step, including the recalculation.
        /// </summary>
        private void changeOrderType(bool changeMarketPriceSelection)
        {
            try
            {
                errorProvider1.Dispose();

                if (pnlOrder.Enabled == true)
                {
                    // The radio handlers pass true, so switching sides always resets the price
                    // type to its first entry.
                    if (changeMarketPriceSelection == true)
                        cboPriceType.SelectedIndex = 0;

                    if (rdoBuy.Checked == true)
                    {
                        
                        pnlColored.BackColor = Color.Lavender;
                        chkBuyAllBalance.Enabled = true;
                        // With a selected NIN, the checkbox form of buy-all is shown. Without one,
                        // the button and balance label are shown instead. The company check below
                        // may override this choice.
                        if (config.strXMLSelectedNin != "")
                        {
                            chkBuyAllBalance.Visible = true;
                            btnButAllAmount.Visible = false;
                            lblAllBalance.Visible = false;
                        }
                        else
                        {
                            lblAllBalance.Visible = true;
                            btnButAllAmount.Visible = true;
                            chkBuyAllBalance.Visible = false;
                        }
                        // Company type decides the rest of the layout. Any code type other than
                        // SHRS hides the buy-all button and label, forces validity to its first
                        // entry, disables the validity choice and hides the expiration date. SHRS,
                        // or an unknown company, repeats the NIN-based visibility and re-enables
                        // validity.
                        DataRow row = getCompanyRow(cboSymbel.SelectedValue.ToString());
                        if (row != null)
                        {
                            if (row["CodeType"].ToString() != "SHRS")
                            {
                                btnButAllAmount.Visible = false;
                                lblAllBalance.Visible = false;
                                cbOrderValidity.SelectedIndex = 0;
                                cbOrderValidity.Enabled = false;
                                dtpExpirationDate.Visible = false;
                            }
                            else
                            {
                                btnButAllAmount.Visible = config.strXMLSelectedNin == "";
                                lblAllBalance.Visible = config.strXMLSelectedNin == "";
                                cbOrderValidity.Enabled = true;
                            }
                        }
                        else
                        {
                            btnButAllAmount.Visible = config.strXMLSelectedNin == "";
                            lblAllBalance.Visible = config.strXMLSelectedNin == "";
                            cbOrderValidity.Enabled = true;
                        }

                        // The risk-fee fields are only ever shown here, on the buy side, and only
                        // when ClientCanHaveFund is true. The sell branch always hides them.
                        if (ClientCanHaveFund == true)
                        {
                            lblRiskFees.Visible = true;
                            txtRiskFees.Visible = true;
                        }
                    }
                    else
                    {
                       
                        // The sell side uses a light orange panel colour (255, 224, 192) and hides
                        // every buy-all control. It also resets the risk fee text to "0.00", so no
                        // buy-side fee carries over.
                        pnlColored.BackColor = Color.FromArgb(255, 224, 192);
                        chkBuyAllBalance.Enabled = false;
                        chkBuyAllBalance.Visible = false;
                        btnButAllAmount.Visible = false;
                        lblAllBalance.Visible = false;
                        txtRiskFees.Text = "0.00";
                        txtRiskFees.Visible = false;
                        lblRiskFees.Visible = false;
                    }
                }

                funCalculateOrderPrices();
            }
            catch { }
        }

        private void lblMultySelect_Click_1(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Runs a two-step dialog flow. frmRegisterMulty is shown first, and only when its ok field
        /// equals the string "true" does frmRegisterSelect open for the returned NIN in "UPDATE"
        /// mode. Both forms are disposed after their modal ShowDialog returns.
        /// </summary>
        private void lblUpdate_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                VIPOrders.GUI.frmRegisterMulty registerForm = new VIPOrders.GUI.frmRegisterMulty(config, _LOGIN_DATE, false);
                registerForm.ShowDialog();

                if (registerForm.ok == "true")
                {
                    VIPOrders.GUI.frmRegisterSelect frm = new VIPOrders.GUI.frmRegisterSelect(config, registerForm.NIN, "UPDATE", _LOGIN_DATE, getSharedOrders());
                    frm.ShowDialog();
                    frm.Dispose();
                }

                registerForm.Dispose();
            }
            catch { }
        }

        /// <summary>
        /// Opens frmOrderFromFly for a buy with the limit-up label as the price argument. The five
        /// quick-order handlers below differ only in their first literal, shared by the three buy
        /// items and, separately, by the two sell items, and in this fourth argument.
        /// </summary>
        private void mnuBuyAtHighest_Click(object sender, EventArgs e)
        {
            try
            {
                // config.strEnableSave is compared as text, so only the exact string "False"
                // blocks the dialog and shows MSG9.
                if (config.strEnableSave == "False")
                {
                    MessageBox.Show(config.OutLangData("MSG9"));
                    return;
                }
                VIPOrders.GUI.frmOrderFromFly frm = new VIPOrders.GUI.frmOrderFromFly("شراء", cboSymbel.Text, cboShare.Text, lblLimitUp.Text, lblLimitUp.Text, lblLimitDown.Text, lblBalanceV.Text, cboNinNum.Text, config, _LOGIN_DATE, lblLimitDown.Text, lblLimitUp.Text, getSharedOrders());
                frm.ShowDialog();
                frm.Dispose();
                // The order dialog is modal, so this refresh runs only after it closes. Both the
                // balance and the list on the active orders tab are reloaded.
                funGetBalance();
                if (tabOrders.SelectedIndex == 0)
                    funFillOrdersDgd();
                else
                    funFillSecondOrdersDgd();
            }
            catch { }
        }

        /// <summary>
        /// Buy through frmOrderFromFly with a fixed text literal as the price argument. The same
        /// literal is used by mnuSellAtMarket_Click.
        /// </summary>
        private void mnuBuyAtMarket_Click(object sender, EventArgs e)
        {
            try
            {
                if (config.strEnableSave == "False")
                {
                    MessageBox.Show(config.OutLangData("MSG9"));
                    return;
                }
                VIPOrders.GUI.frmOrderFromFly frm = new VIPOrders.GUI.frmOrderFromFly("شراء", cboSymbel.Text, cboShare.Text, "سعر السوق", lblLimitUp.Text, lblLimitDown.Text, lblBalanceV.Text, cboNinNum.Text, config, _LOGIN_DATE, lblLimitDown.Text, lblLimitUp.Text, getSharedOrders());
                frm.ShowDialog();
                frm.Dispose();
                funGetBalance();
                if (tabOrders.SelectedIndex == 0)
                    funFillOrdersDgd();
                else
                    funFillSecondOrdersDgd();
            }
            catch { }
        }

        /// <summary>
        /// Buy through frmOrderFromFly with the limit-down label as the price argument.
        /// </summary>
        private void mnuBuyAtLowest_Click(object sender, EventArgs e)
        {
            try
            {
                if (config.strEnableSave == "False")
                {
                    MessageBox.Show(config.OutLangData("MSG9"));
                    return;
                }
                VIPOrders.GUI.frmOrderFromFly frm = new VIPOrders.GUI.frmOrderFromFly("شراء", cboSymbel.Text, cboShare.Text, lblLimitDown.Text, lblLimitUp.Text, lblLimitDown.Text, lblBalanceV.Text, cboNinNum.Text, config, _LOGIN_DATE, lblLimitDown.Text, lblLimitUp.Text, getSharedOrders());
                frm.ShowDialog();
                frm.Dispose();
                funGetBalance();
                if (tabOrders.SelectedIndex == 0)
                    funFillOrdersDgd();
                else
                    funFillSecondOrdersDgd();
            }
            catch { }
        }

        /// <summary>
        /// Buy through frmOrderFromFly with "-1" as the price argument. mnuSellAtPrice_Click passes
        /// the same value.
        /// </summary>
        private void mnuBuyAtPrice_Click(object sender, EventArgs e)
        {
            try
            {
                if (config.strEnableSave == "False")
                {
                    MessageBox.Show(config.OutLangData("MSG9"));
                    return;
                }
                VIPOrders.GUI.frmOrderFromFly frm = new VIPOrders.GUI.frmOrderFromFly("شراء", cboSymbel.Text, cboShare.Text, "-1", lblLimitUp.Text, lblLimitDown.Text, lblBalanceV.Text, cboNinNum.Text, config, _LOGIN_DATE, lblLimitDown.Text, lblLimitUp.Text, getSharedOrders());
                frm.ShowDialog();
                frm.Dispose();
                funGetBalance();
                if (tabOrders.SelectedIndex == 0)
                    funFillOrdersDgd();
                else
                    funFillSecondOrdersDgd();
            }
            catch { }
        }

        /// <summary>
        /// Sell through frmOrderFromFly with the same fixed price literal as mnuBuyAtMarket_Click.
        /// </summary>
        private void mnuSellAtMarket_Click(object sender, EventArgs e)
        {
            try
            {
                if (config.strEnableSave == "False")
                {
                    MessageBox.Show(config.OutLangData("MSG9"));
                    return;
                }
                VIPOrders.GUI.frmOrderFromFly frm = new VIPOrders.GUI.frmOrderFromFly("بيع", cboSymbel.Text, cboShare.Text, "سعر السوق", lblLimitUp.Text, lblLimitDown.Text, lblBalanceV.Text, cboNinNum.Text, config, _LOGIN_DATE, lblLimitDown.Text, lblLimitUp.Text, getSharedOrders());
                frm.ShowDialog();
                frm.Dispose();
                funGetBalance();
                if (tabOrders.SelectedIndex == 0)
                    funFillOrdersDgd();
                else
                    funFillSecondOrdersDgd();
            }
            catch { }
        }

        /// <summary>
        /// Sell through frmOrderFromFly with "-1" as the price argument.
        /// </summary>
        private void mnuSellAtPrice_Click(object sender, EventArgs e)
        {
            try
            {
                if (config.strEnableSave == "False")
                {
                    MessageBox.Show(config.OutLangData("MSG9"));
                    return;
                }
                VIPOrders.GUI.frmOrderFromFly frm = new VIPOrders.GUI.frmOrderFromFly("بيع", cboSymbel.Text, cboShare.Text, "-1", lblLimitUp.Text, lblLimitDown.Text, lblBalanceV.Text, cboNinNum.Text, config, _LOGIN_DATE, lblLimitDown.Text, lblLimitUp.Text, getSharedOrders());
                frm.ShowDialog();
                frm.Dispose();
                funGetBalance();
                if (tabOrders.SelectedIndex == 0)
                    funFillOrdersDgd();
                else
                    funFillSecondOrdersDgd();
            }
            catch { }
        }

        private void chkActiveOrders_CheckedChanged_1(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// The checkbox directly starts or stops tmrRefreshOrders.
        /// </summary>
        private void chkAutoRefresh_CheckedChanged(object sender, System.EventArgs e)
        {
            if (chkAutoRefresh.Checked)
            {
                tmrRefreshOrders.Start();
            }
            else
            {
                tmrRefreshOrders.Stop();
            }
        }

        /// <summary>
        /// The date picker is usable only when active orders are not being shown.
        /// </summary>
        private void chkActiveOrders_CheckedChanged(object sender, System.EventArgs e)
        {
            dtpOrdersDate.Enabled = !chkActiveOrders.Checked;
        }

        /// <summary>
        /// Reacts to the market status text. Empty text hides both status labels and leaves the
        /// timers as they are. Any other text shows the labels and runs exactly one of
        /// tmrMarketStatus and tmrPrices.
        /// </summary>
        private void lblColor_TextChanged(object sender, System.EventArgs e)
        {
            if (lblColor.Text == "")
            {
                lblColor.Visible = false;
                lblMArketStatus.Visible = false;
            }
            else
            {
                lblColor.Visible = true;
                lblMArketStatus.Visible = true;
                // The text counts as closed when it contains a fixed substring or equals "closed"
                // in any letter case. In that case status polling runs and price polling stops;
                // otherwise price polling runs and status polling stops.
                if ((lblColor.Text.IndexOf("مغ") > -1) || (lblColor.Text.ToLower() == "closed"))
                {
                    tmrMarketStatus.Start();
                    tmrPrices.Stop();
                }
                else
                {
                    tmrPrices.Start();
                    tmrMarketStatus.Stop();
                }
            }
        }

        /// <summary>
        /// Type-ahead search in cboName. On each key other than Enter, it finds the longest suffix
        /// of the typed text that prefixes an item, selects that item and highlights the text after
        /// the typed part. Empty text does nothing.
        /// </summary>
        private void cboName_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode != Keys.Return)
                {
                    if (cboName.Text != "")
                    {
                        int selectedIndix;
                        string strFindText, strFound;
                        bool sucess = false;

                        // Backspace removes one more character from the end of the text before
                        // searching.
                        if (e.KeyCode == Keys.Back)
                            cboName.Text = cboName.Text.Substring(0, cboName.Text.Length - 1);

                        // Navigation keys stop here, after any backspace trim, so they never
                        // trigger a search.
                        if ((e.KeyCode == Keys.Left) || (e.KeyCode == Keys.Right) || (e.KeyCode == Keys.Up) || (e.KeyCode == Keys.Down) || (e.KeyCode == Keys.PageDown) || (e.KeyCode == Keys.PageUp) || (e.KeyCode == Keys.Home) || (e.KeyCode == Keys.End))
                            return;

                        // config.ordersSLNO is replaced with a new empty list on every search
                        // keystroke.
                        config.ordersSLNO = new List<string>();

                        // The loop always ends. Each failed pass removes the first character, so
                        // the text eventually matches an item or shrinks to one character or none.
                        do
                        {
                            strFindText = cboName.Text;
                            selectedIndix = cboName.FindString(strFindText);
                            if (selectedIndix > -1)
                            {
                                strFound = cboName.Items[selectedIndix].ToString();
                                cboName.SelectedIndex = selectedIndix;
                                cboName.SelectionStart = strFindText.Length;
                                cboName.SelectionLength = strFound.Length;
                                sucess = true;
                            }
                            else if ((strFindText.Length == 1) || (strFindText.Length == 0))
                            {
                                // With no match left and one character or none, the first item is
                                // selected and fully highlighted. An empty item list makes this
                                // throw, and the outer catch ends the search.
                                cboName.SelectedIndex = 0;
                                cboName.SelectionStart = 0;
                                cboName.SelectionLength = cboName.Text.Length;
                                sucess = true;
                            }
                            else
                            {
                                // Worked example: with "xab" unmatched, the text becomes "ab" and
                                // the next pass searches for that.
                                cboName.SelectionStart = strFindText.Length - 1;
                                cboName.SelectionLength = strFindText.Length - 1;
                                cboName.Text = cboName.Text.Substring(1, cboName.Text.Length - 1);
                            }
                        } while (sucess == false);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Selects a company from the grid on mouse-up, unless an existing order is being edited.
        /// </summary>
        private void dgdCompanies_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // A non-empty _SERIAL_NUMBER means an order is loaded, and its company must not
            // change.
            if (_SERIAL_NUMBER != "") return;
            int row = 0;
            Point pt = new Point(e.X, e.Y);
            DataGrid.HitTestInfo hitTestInfo;
            hitTestInfo = dgdCompanies.HitTest(pt);
            if (hitTestInfo.Type == DataGrid.HitTestType.Cell && e.Button == MouseButtons.Left)
            {
                dgdCompanies.CurrentCell = new DataGridCell(
                    hitTestInfo.Row, hitTestInfo.Column);
                row = hitTestInfo.Row;
                dgdCompanies.Select(hitTestInfo.Row);
            }

            // Only a left-click on a cell changes row. Any other click, such as a right-click or a
            // click on a header, still calls funSelectCompany with row 0.
            funSelectCompany(row);
        }

        private void lnkChangePsw_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            VIPOrders.GUI.frmChangePassword frm = new VIPOrders.GUI.frmChangePassword(config, _LOGIN_DATE);
            frm.ShowDialog();
            frm.Dispose();
        }

        /// <summary>
        /// The balance details form is opened modeless with Show and is not disposed here.
        /// </summary>
        private void lnkCustomerBalanceDetails_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                VIPOrders.GUI.frmCustomerBalanceDetails frm = new VIPOrders.GUI.frmCustomerBalanceDetails(config, _LOGIN_DATE, cboNinNum.Text);
                frm.Show();
            }
            catch { }
        }

        private void cboOrderType_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
                cboSymbel.Focus();
        }

        /// <summary>
        /// Reloads the orders list belonging to the newly selected tab, but only while pnlColored
        /// is enabled.
        /// </summary>
        private void tabOrders_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (pnlColored.Enabled)
            {
                if (tabOrders.SelectedIndex == 0)
                    funFillOrdersDgd();
                else
                    funFillSecondOrdersDgd();
            }
        }

        /// <summary>
        /// A double click on the tray icon toggles the window between shown and hidden. Single
        /// clicks are ignored.
        /// </summary>
        private void notifyIcon1_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Clicks < 2) return;

            if (!this.Visible)
                this.Show();
            else
                this.Hide();
        }

        private void btnMultyOrder_Click(object sender, EventArgs e)
        {
            funSearchMultyClient("true");
        }

        private void rdoSell_CheckedChanged(object sender, EventArgs e)
        {
            changeOrderType(true);
        }

        private void rdoBuy_CheckedChanged(object sender, EventArgs e)
        {
            changeOrderType(true);
        }

        /// <summary>
        /// A double click copies the second column of the first selected row into the price box.
        /// Because the list is taken from sender, the handler works for any list wired to it. No
        /// selection or a non-numeric cell throws, and the exception is swallowed.
        /// </summary>
        private void lstMarketOrderBuy_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Clicks == 2)
                {
                    ListView lst = (ListView)sender;

                    cboPrice.Value = Decimal.Parse(lst.SelectedItems[0].SubItems[1].Text);
                }
            }
            catch { }
        }
        
        /// <summary>
        /// The label is taken from sender, so this handler can serve any numeric label. Text that
        /// does not parse leaves the price unchanged.
        /// </summary>
        private void lblLastClosedV_Click(object sender, EventArgs e)
        {
            try
            {
                Label lbl = (Label)sender;

                cboPrice.Value = Decimal.Parse(lbl.Text);
            }
            catch { }
        }

        private void lblLastPriceV_Click(object sender, EventArgs e)
        {
            try
            {
                cboPrice.Value = Decimal.Parse(lblLastPriceV.Text);
            }
            catch { }
        }

        /// <summary>
        /// A double click on an order loads it for editing. The list of the active tab is used.
        /// </summary>
        private void lstOrders_MouseDown(object sender, MouseEventArgs e)
        {
            ListView mylst;

            if (tabOrders.SelectedIndex == 0)
                mylst = lstOrders;
            else
                mylst = lstOrdersByUser;

            if (e.Clicks == 2 && mylst.Items.Count > 0)
            {
                // Exactly one order must be selected; otherwise MSG5 is shown.
                if (mylst.SelectedIndices.Count != 1)
                {
                    MessageBox.Show(config.OutLangData("MSG5"));
                    return;
                }
                if ((pnlOrder.Enabled == false) || (mylst.Items.Count == 0)) return;
                // funSelectOrder returning false stops the load before any control state changes.
                if ((mylst.SelectedIndices.Count > 0))
                    if (funSelectOrder(mylst.SelectedIndices[0]) == false) return;

                // Locks the symbol and share choices so only the order details can be edited, then
                // puts the cursor on the amount.
                cboSymbel.Enabled = false;
                cboShare.Enabled = false;
                pnlColored.Enabled = true;
                pnlOrders.Enabled = true;
                cboSharesAmount.Focus();
            }
        }

        /// <summary>
        /// The sort state lives in lvwColumnSorter, which both this handler and
        /// lstOrdersByUser_ColumnClick change. A column number clicked in one list therefore
        /// affects the toggle in the other.
        /// </summary>
        private void lstOrders_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            if (e.Column == lvwColumnSorter.SortColumn)
            {
                // Reverse the current sort direction for this column.
                if (lvwColumnSorter.Order == System.Windows.Forms.SortOrder.Ascending)
                {
                    lvwColumnSorter.Order = System.Windows.Forms.SortOrder.Descending;
                }
                else
                {
                    lvwColumnSorter.Order = System.Windows.Forms.SortOrder.Ascending;
                }
            }
            else
            {
                // Set the column number that is to be sorted; default to ascending.
                lvwColumnSorter.SortColumn = e.Column;
                lvwColumnSorter.Order = System.Windows.Forms.SortOrder.Ascending;
            }

            // Perform the sort with these new sort options.
            this.lstOrders.Sort();
        }

        /// <summary>
        /// Same toggle logic as lstOrders_ColumnClick, using the same lvwColumnSorter, but it
        /// re-sorts lstOrdersByUser.
        /// </summary>
        private void lstOrdersByUser_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            if (e.Column == lvwColumnSorter.SortColumn)
            {
                // Reverse the current sort direction for this column.
                if (lvwColumnSorter.Order == System.Windows.Forms.SortOrder.Ascending)
                {
                    lvwColumnSorter.Order = System.Windows.Forms.SortOrder.Descending;
                }
                else
                {
                    lvwColumnSorter.Order = System.Windows.Forms.SortOrder.Ascending;
                }
            }
            else
            {
                // Set the column number that is to be sorted; default to ascending.
                lvwColumnSorter.SortColumn = e.Column;
                lvwColumnSorter.Order = System.Windows.Forms.SortOrder.Ascending;
            }

            // Perform the sort with these new sort options.
            this.lstOrdersByUser.Sort();
        }

        /// <summary>
        /// Enter on either side radio moves focus and selection to the symbol box. rdoBuy_KeyUp
        /// does the same.
        /// </summary>
        private void rdoSell_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                cboSymbel.Focus();
                cboSymbel.Select();
            }
        }

        private void rdoBuy_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                cboSymbel.Focus();
                cboSymbel.Select();
            }
        }

        /// <summary>
        /// Same sequence as chkBuyAllBalance_CheckedChanged: compute the amount first, then record
        /// the checkbox state.
        /// </summary>
        private void btnButAllAmount_Click(object sender, System.EventArgs e)
        {
            funChkAllBalance();
            buyByAllBalance = chkBuyAllBalance.Checked;
        }

        private void mnuDeleteShare_Click(object sender, System.EventArgs e)
        {
            DeleteSelectedShareInfo();
        }

        /// <summary>
        /// Removes the selected favourite share from the list and from favList, then refreshes the
        /// favourites. Nothing happens unless exactly one row is selected.
        /// </summary>
        private void DeleteSelectedShareInfo()
        {
            if (lstSharesInfo.SelectedIndices.Count == 1)
            {
                string companyCode;

                lock (lstSharesInfo)
                {
                    lstSharesInfo.BeginUpdate();
                    // The company code in column index 9 is read before the item is removed,
                    // because afterwards SelectedItems no longer holds that row.
                    companyCode = lstSharesInfo.SelectedItems[0].SubItems[9].Text;
                    lstSharesInfo.Items.Remove(lstSharesInfo.SelectedItems[0]);
                    lstSharesInfo.EndUpdate();

                    favList.Remove(companyCode);

                    // The list view, favList and the refresh are all handled inside the one lock
                    // on lstSharesInfo.
                    refreshFavourites("", false,-1,true);
                }
            }
        } 

        /// <summary>
        /// Delete removes the selected favourite, and Enter loads it into the order form.
        /// </summary>
        private void lstSharesInfo_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                DeleteSelectedShareInfo();
            }
            else if (e.KeyCode == Keys.Return)
            {
                SelectFromSharesInfo();
            }
        }

        /// <summary>
        /// Loads the selected favourite's company into the order form. It does nothing while the
        /// company grid is disabled or unless exactly one row is selected.
        /// </summary>
        private void SelectFromSharesInfo()
        {
            if (dgdCompanies.Enabled == false) return;

            if (lstSharesInfo.SelectedIndices.Count == 1)
            {
                // The code in column 9 selects the symbol by value. fillLables then receives the
                // display text of the combo box that this selection produced.
                cboSymbel.SelectedValue = lstSharesInfo.SelectedItems[0].SubItems[9].Text;
                fillLables(cboSymbel.Text);
            }
        }

        private void mnuSelectShare_Click(object sender, System.EventArgs e)
        {
            SelectFromSharesInfo();
        }

        private void lstSharesInfo_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Clicks == 2)
            {
                SelectFromSharesInfo();
            }
        }

        private void frmMain_Closed(object sender, System.EventArgs e)
        {
            Application.Exit();
        }

        private void mnuExit_Click(object sender, System.EventArgs e)
        {
            CloseSolution();
        }

        /// <summary>
        /// Asks for confirmation, with No as the default button, and exits only on Yes.
        /// </summary>
        private void CloseSolution()
        {
            if (MessageBox.Show(config.OutLangData("MSG10"), config.OutLangData("MSG11"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                Application.Exit();
            }
        }

        /// <summary>
        /// Changing the date empties both order lists. They are not reloaded here.
        /// </summary>
        private void dtpOrdersDate_ValueChanged(object sender, EventArgs e)
        {
            lstOrders.Items.Clear();
            lstOrdersByUser.Items.Clear();
        }
 

        private void btnAutoHideOrdersU_Click(object sender, EventArgs e)
        {            
            ChangePnlView();
        }

        /// <summary>
        /// Toggles the orders panel between docked at the top with doubled height and the order
        /// entry hidden, and floating at a fixed position with the order entry shown.
        /// </summary>
        private void ChangePnlView()
        {
            // The first call records the starting height. Zero means it has not been captured yet.
            if (ordersInitialHeight == 0) ordersInitialHeight = pnlOrders.Height;

            if (pnlOrders.Dock != DockStyle.Top)
            {
                pnlOrders.Dock = DockStyle.Top;
                pnlOrder.Visible = false;
                // Example: a starting height of 200 becomes 400 when docked.
                pnlOrders.Height = 2 * pnlOrders.Height;
                btnAutoHideOrdersU.Visible = false;
                btnAutoHideOrdersD.Visible = true;
            }
            else
            {
                pnlOrders.Dock = DockStyle.None;
                pnlOrder.Visible = true;
                // Undocking halves the height. If the docked panel has become shorter, for example
                // 300, halving gives 150, which is raised back to the recorded 200.
                pnlOrders.Height = pnlOrders.Height / 2;

                if (pnlOrders.Height < ordersInitialHeight) pnlOrders.Height = ordersInitialHeight;

                pnlOrders.Location = new Point(0, 408);
                pnlOrders.Width = pnlMain.Width - 5;
                btnAutoHideOrdersU.Visible = true;
                btnAutoHideOrdersD.Visible = false;
            }
        }

        private void frmMain_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// Sends a new order or updates the loaded one, depending on _SERIAL_NUMBER, then reloads
        /// the balance. It does nothing while pnlColored is disabled. mnuSendOrder_Click repeats
        /// this sequence.
        /// </summary>
        private void btnSend_Click(object sender, EventArgs e)
        {
            if (pnlColored.Enabled == false) return;

            if (_SERIAL_NUMBER == "")
            {
                funSendOrder();
            }
            else
            {
                funUpdateOrder();
            }
            funGetBalance();
        }

        private void btnCancelOrder_Click(object sender, EventArgs e)
        {
            FunCancelOrder();
        }

        /// <summary>
        /// Chooses the English or the default page by config.CurrentLanguage.
        /// </summary>
        private void picWebsite_Click(object sender, EventArgs e)
        {
            if (config.CurrentLanguage == (int)LanguageId.English)
                System.Diagnostics.Process.Start("http://www.brokerage.example/default_En.aspx");
            else
                System.Diagnostics.Process.Start("http://www.brokerage.example/default.aspx");
        }

        private void btnOrderExit_Click(object sender, EventArgs e)
        {
            funNewOrder();
        }

        private void picWebsite_MouseLeave(object sender, System.EventArgs e)
        {
            picWebsite.BackColor = Color.Transparent;
        }

        private void picWebsite_MouseEnter(object sender, System.EventArgs e)
        {
            picWebsite.BackColor = Color.Silver;
        }

        private void lnkWebsite_MouseLeave(object sender, System.EventArgs e)
        {
            lnkWebsite.BackColor = Color.Transparent;
        }

        private void lnkWebsite_MouseEnter(object sender, System.EventArgs e)
        {
            lnkWebsite.BackColor = Color.Silver;
        }


        private void mnuNewOrder_Click(object sender, EventArgs e)
        {
            search();
        }
        
        private void mnuCancelOrder_Click(object sender, EventArgs e)
        {
            FunCancelOrder();
        }

        private void mnuOrderStatus_Click(object sender, EventArgs e)
        {
            FunOrderStatus();
        }

        private void mnuSendOrder_Click(object sender, EventArgs e)
        {
            if (pnlColored.Enabled == false) return;

            if (_SERIAL_NUMBER == "")
            {
                funSendOrder();
            }
            else
            {
                funUpdateOrder();
            }
            funGetBalance();
        }

        private void mnuBalanceDetails_Click(object sender, EventArgs e)
        {
            VIPOrders.GUI.frmCustomerBalanceDetails frm = new VIPOrders.GUI.frmCustomerBalanceDetails(config, _LOGIN_DATE, cboNinNum.Text);
            frm.Show();
        }

        private void mnuTodaysOrders_Click(object sender, EventArgs e)
        {
            if (config.strEnableReport == "False")
            {
                MessageBox.Show(config.OutLangData("MSG9"));
                return;
            }
            // Reads InvestorType from the first row of the LogResponse table. An "investor" login,
            // in any letter case, has the all-NINs option hidden in the report.
            // mnuTodaysTrades_Click applies the same rule.
            string investorType = config.g_loginResponse.Tables["LogResponse"].Rows[0]["InvestorType"].ToString();
            VIPOrders.GUI.frmOrdersReport frm = new VIPOrders.GUI.frmOrdersReport(config, _LOGIN_DATE);
            if (investorType.ToLower() == "investor")
                frm.chkAllNins.Visible = false;
            frm.Show();
        }

        private void mnuChangePassword_Click(object sender, EventArgs e)
        {
            VIPOrders.GUI.frmChangePassword frm = new VIPOrders.GUI.frmChangePassword(config, _LOGIN_DATE);
            frm.ShowDialog();
            frm.Dispose();
        }

        private void mnuTodaysTrades_Click(object sender, EventArgs e)
        {
            if (config.strEnableReport == "False")
            {
                MessageBox.Show(config.OutLangData("MSG9"));
                return;
            }
            string investorType = config.g_loginResponse.Tables["LogResponse"].Rows[0]["InvestorType"].ToString();
            VIPOrders.GUI.frmDailyTrades frm = new VIPOrders.GUI.frmDailyTrades(config, _LOGIN_DATE);
            if (investorType.ToLower() == "investor")
                frm.chkAllNins.Visible = false;
            frm.Show();
        }

        private void mnuStatement_Click(object sender, EventArgs e)
        {
            if (config.strEnableReport == "False")
            {
                MessageBox.Show(config.OutLangData("MSG9"));
                return;
            }
            // Unlike the other reports, this one also receives the main form itself.
            VIPOrders.GUI.frmStatementAccountReport frmrpt = new VIPOrders.GUI.frmStatementAccountReport(config, _LOGIN_DATE, this);
            frmrpt.Show();
        }

        private void mnuOperationalStatement_Click(object sender, EventArgs e)
        {
            if (config.strEnableReport == "False")
            {
                MessageBox.Show(config.OutLangData("MSG9"));
                return;
            }
            VIPOrders.GUI.frmStatementAccountReport2 frmrpt = new VIPOrders.GUI.frmStatementAccountReport2(config, _LOGIN_DATE);
            frmrpt.Show();
        }
    }
}
