/*
 * Checks the order-entry controls on the main form and sends them either as a new order or as an
 * update to an existing order. funCheckFields reads the symbol, quantity, price type, limit price,
 * trigger price, validity and disclosed volume, and returns false at the first rule that fails,
 * after showing that rule's message. funSendOrder and funUpdateOrder share the same pattern: they
 * stop for monitor users or when a config switch is off, then run funCheckFields and a funds
 * check, build a confirmation text, map the price-type index to a code and a trigger price, and
 * hand these to clsOrders. The form field _SERIAL_NUMBER chooses between them: funSendOrder runs
 * only when it is empty, and funUpdateOrder only when it is not. After a call succeeds, both
 * refresh the balance, reset the form with funNewOrder and reload the client search.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using VIPOrders.Common;
using VIPOrders.BAL;
using VIPOrders.GUI;
using System.Xml.Serialization;
namespace VIPOrders
{
    public partial class frmMain : Form
    {
        #region "FUNCTIONS"

        /// <summary>
        /// Callers pass cboSymbel.Text as strCompanyCode. It is looked up in favList to find the
        /// lstSharesInfo row whose prices feed the trigger checks. The checks run in a fixed order,
        /// so only the first failing rule's message is shown, and the method returns true only when
        /// every check passes.
        /// </summary>
        private bool funCheckFields(string strCompanyCode)
        {
            // OK is set here and nowhere else, so reaching the final return means success.
            bool OK = true;
            // A negative index means no symbol is chosen. Because || short-circuits,
            // SelectedValue.ToString() is only evaluated once the index is 0 or more.
            if (cboSymbel.SelectedIndex < 0 || cboSymbel.SelectedValue.ToString() == "")
            {
                MessageBox.Show(config.OutLangData("MSG24"));
                return false;
            }
            // Validity value "6" is the only one that uses dtpExpirationDate. The expiration may
            // be exactly one year after ServerDate, but any later moment fails with MSG27.
            if (cbOrderValidity.SelectedValue.ToString() == "6" && dtpExpirationDate.Value > ServerDate.AddYears(1))
            {
                MessageBox.Show(config.OutLangData("MSG27"));
                return false;
            }
            // A zero or negative share quantity is refused before any price rule is looked at.
            if (cboSharesAmount.Value <= 0)
            {
                MessageBox.Show(config.OutLangData("MSG25"));
                return false;
            }

            // Nothing selected in the price type box gives index -1; focus is moved back to the
            // box so the user can pick a type.
            if (cboPriceType.SelectedIndex < 0)
            {
                MessageBox.Show(config.OutLangData("MSG33"));
                cboPriceType.Focus();
                return false;
            }

            // While currentMarketStatus is "606", only price type index 0 is accepted, and any
            // other selection is refused with focus returned to the price type box.
            if (cboPriceType.SelectedIndex != 0 && currentMarketStatus == "606")
            {
                MessageBox.Show(config.OutLangData("AcceptOnlyStopLimit"));
                cboPriceType.Focus();
                return false;
            }
            else if (cboPriceType.SelectedIndex == 1 || cboPriceType.SelectedIndex == 2)
            {
                if (currentMarketStatus == "606")
                {
                    MessageBox.Show(config.OutLangData("MarketOrderNotAllowed"));
                    cboPriceType.Focus();
                    return false;
                }
            }

            // The limit labels hold the upper and lower price bounds as text. If either label is
            // empty, the whole price band check is skipped.
            string Uplimit = lblLimitUp.Text;
            string Downlimit = lblLimitDown.Text;

            if ((Uplimit != "") && (Downlimit != ""))
            {
                // Indexes 1 and 2 are sent later with price "-1" as market-priced orders, so only
                // indexes 0 and 3 have their limit price compared with the band.
                if (cboPriceType.SelectedIndex != 1 && cboPriceType.SelectedIndex != 2)
                {
                    // Only the first character is tested as a digit, so label text that starts
                    // with anything else skips this bound. Text that starts with a digit but is
                    // not a number makes decimal.Parse throw, and the callers' outer catch shows
                    // that error.
                    if (char.IsNumber(lblLimitUp.Text, 0))
                    {
                        if (cboPrice.Value > decimal.Parse(Uplimit))
                        {
                            MessageBox.Show(config.OutLangData("MSG26"));
                            return false;
                        }
                    }
                    if (char.IsNumber(lblLimitDown.Text, 0))
                    {
                        if (cboPrice.Value < decimal.Parse(Downlimit))
                        {
                            MessageBox.Show(config.OutLangData("MSG26"));
                            return false;
                        }

                    }
                }
            }

            // Trigger rules apply only to indexes 2 and 3. A trigger price of zero or less is
            // refused before any current price is read.
            if (cboPriceType.SelectedIndex == 2 || cboPriceType.SelectedIndex == 3)
            {
                bool bCurrency = false;
                if (cboTriggerPrice.Value <= 0)
                {
                    MessageBox.Show(config.OutLangData("MSG28"));
                    return false;
                }
                else
                {
                    decimal intCurrentPrice = 0;

                    // IndexOf returns -1 when the code is not in favList. Indexing lstSharesInfo
                    // with -1 throws, and the callers' outer catch shows that exception. The row
                    // order of lstSharesInfo is expected to follow favList.
                    int intIndex = favList.IndexOf(strCompanyCode);

                    // Check the trade status first
                    if (currentMarketStatus == "602")
                    {
                        // If nothing was traded, use the closing price instead of the last price
                        string TradedV = lstSharesInfo.Items[intIndex].SubItems[favTotalVolumeIndex].Text;
                        // While status is "602", a parsed traded volume above zero (for example
                        // "1500") selects the last price. An empty volume, a value that will not
                        // parse, or "0" falls back to the close price. Any other market status
                        // always uses the close price.
                        if (TradedV != "")
                        {
                            double dblTradedV = 0;
                            if (double.TryParse(TradedV, out dblTradedV) == true)
                            {
                                if (dblTradedV > 0)
                                {
                                    intCurrentPrice = decimal.Parse(lstSharesInfo.Items[intIndex].SubItems[favLastPriceIndex].Text);
                                }
                                else
                                {
                                    intCurrentPrice = decimal.Parse(lstSharesInfo.Items[intIndex].SubItems[favClosePriceIndex].Text);
                                }
                            }
                            else
                            {
                                intCurrentPrice = decimal.Parse(lstSharesInfo.Items[intIndex].SubItems[favClosePriceIndex].Text);
                            }
                        }
                        else
                        {
                            intCurrentPrice = decimal.Parse(lstSharesInfo.Items[intIndex].SubItems[favClosePriceIndex].Text);
                        }
                    }
                    else
                    {
                        intCurrentPrice = decimal.Parse(lstSharesInfo.Items[intIndex].SubItems[favClosePriceIndex].Text);
                    }

                    // For index 3, a sell needs the current price above the trigger and the limit
                    // price below it; for example, current 20, trigger 18 and price 17.5 pass,
                    // while price 18 gives MSG30. A buy is the mirror case: the current price must
                    // be below the trigger and the limit price above it.
                    if (cboPriceType.SelectedIndex == 3)
                    {

                        if (rdoSell.Checked)
                        {
                            if (intCurrentPrice <= cboTriggerPrice.Value)
                            {
                                // bCurrency is false at this point, so the key looked up is the
                                // plain one without the "C" suffix.
                                MessageBox.Show(config.OutLangData("MSG29" + (bCurrency ? "C" : "")));
                                return false;
                            }
                            else if (cboPrice.Value >= cboTriggerPrice.Value)
                            {
                                MessageBox.Show(config.OutLangData("MSG30" + (bCurrency ? "C" : "")));
                                return false;
                            }
                        }
                        else if (rdoBuy.Checked)
                        {
                            if (intCurrentPrice >= cboTriggerPrice.Value)
                            {
                                MessageBox.Show(config.OutLangData("MSG31" + (bCurrency ? "C" : "")));
                                return false;
                            }
                            else if (cboPrice.Value <= cboTriggerPrice.Value)
                            {
                                MessageBox.Show(config.OutLangData("MSG32" + (bCurrency ? "C" : "")));
                                return false;
                            }
                        }
                    }
                    else if (cboPriceType.SelectedIndex == 2)
                    {
                        // Index 2 compares only the current price with the trigger. Its limit
                        // price is not checked because this type is sent as a market order with
                        // price "-1".
                        if (rdoSell.Checked)
                        {
                            if (intCurrentPrice <= cboTriggerPrice.Value)
                            {
                                MessageBox.Show(config.OutLangData("MSG29" + (bCurrency ? "C" : "")));
                                return false;
                            }
                        }
                        else if (rdoBuy.Checked)
                        {
                            if (intCurrentPrice >= cboTriggerPrice.Value)
                            {
                                MessageBox.Show(config.OutLangData("MSG31" + (bCurrency ? "C" : "")));
                                return false;
                            }
                        }
                    }
                }


            }

            // Check disclosed value here
            int discloseValue = 0;
            // int.Parse of the value's text fails when it has a fractional part (such as "150.5")
            // or is outside the int range. That shows MSGDISCLOSUREINT and the method returns
            // false.
            try
            {
                discloseValue = int.Parse(discloseV.Value.ToString());
            }
            catch
            {
                MessageBox.Show(config.OutLangData("MSGDISCLOSUREINT"));
                try
                {
                    // After the failure message, a positive value containing "." is cut to its
                    // integer part, so 150.5 becomes 150 in the control. The method still returns
                    // false, so the user has to confirm again with the corrected value.
                    if (discloseV.Value > 0)
                    {
                        string strNotInt = discloseV.Value.ToString();
                        if (strNotInt.IndexOf(".") >= 0)
                        {
                            string strNewInt = discloseV.Value.ToString().Substring(0, discloseV.Value.ToString().IndexOf("."));
                            discloseV.Value = decimal.Parse(strNewInt);
                        }
                    }
                }
                catch
                {

                }

                return false;
            }

            if (discloseValue.ToString() == "")
            {
                discloseValue = 0;
            }
            // A disclosed volume above zero is allowed only with price type index 0; any other
            // type shows MSGDISCLOSURETYPE.
            if (cboPriceType.SelectedIndex != 0 && discloseValue > 0)
            {
                MessageBox.Show(config.OutLangData("MSGDISCLOSURETYPE"));
                return false;
            }

            // When an existing order is being updated (_SERIAL_NUMBER is set),
            // disclosureExecutedVolume is added so the disclosure rules see the full order size.
            // For example, 300 shares still in the box plus 200 already executed gives 500.
            int intShares = int.Parse(cboSharesAmount.Value.ToString());
            string serialNumber = _SERIAL_NUMBER;
            int intSharesOrder = intShares;
            if (serialNumber != null && serialNumber != "")
            {
                intSharesOrder += int.Parse(disclosureExecutedVolume.ToString());
            }
            try
            {

                // When disclosing, the full order must reach config.MinDiscloseVolume. For
                // example, with a minimum of 1000 and an order of 500, any disclosed volume gives
                // MSGDISCLOSURELESS.
                if (discloseValue > 0 && config.MinDiscloseVolume > intSharesOrder)
                {
                    MessageBox.Show(config.OutLangData("MSGDISCLOSURELESS"));
                    return false;
                }
            }
            catch (Exception ex)
            {
            }

            try
            {

                // The disclosed volume may equal the full order size but may not exceed it; for
                // example, disclosing 600 on a 500-share order shows MSGDISCLOSUREMORE.
                if (discloseValue > intSharesOrder)
                {
                    MessageBox.Show(config.OutLangData("MSGDISCLOSUREMORE"));
                    return false;
                }
            }
            catch (Exception ex)
            {
            }

            try
            {

                if (discloseValue.ToString().IndexOf(".") >= 0)
                {
                    MessageBox.Show(config.OutLangData("MSGDISCLOSUREINT"));
                    return false;
                }
            }
            catch (Exception ex)
            {
            }

            try
            {

                // A negative disclosed volume is refused; zero means no disclosure and passes.
                if (discloseValue < 0)
                {
                    MessageBox.Show(config.OutLangData("MSGDISCLOSUREZERO"));
                    return false;
                }
            }
            catch (Exception ex)
            {
            }

            return OK;
        }

        /// <summary>
        /// Sends a new order, but only when funCheckFields passes and _SERIAL_NUMBER is exactly
        /// empty; otherwise it returns without any message. With one client (strXMLSelectedNin
        /// empty) it shows a Yes/No confirmation and calls clsOrders.SaveOrder directly. With
        /// several selected clients it opens frmMultyConfirm instead. The outcome is reported only
        /// through message boxes and the form's refresh.
        /// </summary>
        private void funSendOrder()
        {

            // Monitor users, and setups where saving is switched off, get MSG9 and stop before any
            // validation runs.
            if (MONITOR_USER == true)
            {
                MessageBox.Show(config.OutLangData("MSG9"));
                return;
            }

            // Only the exact text "False" disables saving; any other value of strEnableSave lets
            // the order through.
            if (config.strEnableSave == "False")
            {
                MessageBox.Show(config.OutLangData("MSG9"));
                return;
            }

            try
            {
                if (funCheckFields(cboSymbel.Text) == true && _SERIAL_NUMBER == "")
                {


                    string strOrderSide = "";
                    string strOrderType = "";
                    if (rdoSell.Checked)
                    {
                        strOrderSide = "SELL";
                        strOrderType = rdoSell.Text;
                    }
                    else
                    {
                        strOrderSide = "BUY";
                        strOrderType = rdoBuy.Text;
                    }
                    string strBuyStatus = "";
                    string strPriceShares = "";
                    // Indexes 1 and 2 are shown and sent as market price with price "-1".
                    // strBuyStatus set here is overwritten by the price-type switch further down.
                    if ((cboPriceType.SelectedIndex == 1) || (cboPriceType.SelectedIndex == 2))//market
                    {
                        strBuyStatus = "Y";
                        strPriceShares = "-1";
                    }
                    else
                    {
                        strBuyStatus = "N";
                        strPriceShares = cboPrice.Text.ToString();
                    }

                    // The "-----" placeholder counts as a zero balance; any other text is parsed,
                    // and a text that does not parse throws to the outer catch.
                    decimal intBalance = lblBalanceV.Text == "-----" ? 0 : decimal.Parse(lblBalanceV.Text);

                    // Clients allowed funding get their available credit added; for example, a
                    // balance of 5000 plus credit of 2000 gives 7000 to spend.
                    if (ClientCanHaveFund)
                    {
                        intBalance = intBalance + decimal.Parse(txtAvCredit.Text);
                    }
                    // The funds check runs only when strCredit is "true" and a real balance is
                    // shown, and only for buys. For example, a total of 7500 against 7000 shows
                    // MSG13 and nothing is sent.
                    if ((config.strCredit == "true") && (lblBalanceV.Text != "-----"))
                    {
                        if ((decimal.Parse(lblTotalPriceV.Text) > intBalance) && rdoBuy.Checked)
                        {
                            MessageBox.Show(config.OutLangData("MSG13"));
                            return;
                        }
                    }

                    string msg = config.OutLangData("OrderType") + ": " + strOrderType + "\n\n";
                    // When several clients are selected, no single NIN applies, so the customer
                    // line shows "-----".
                    if (config.strXMLSelectedNin == "")
                    {
                        msg += config.OutLangData("Customer") + " : " + config.strCurrentNIN + "\n\n";
                    }
                    else
                    {
                        msg += config.OutLangData("Customer") + " : " + "-----" + "\n\n";
                    }
                    msg += config.OutLangData("Share") + " : " + cboShare.Text + "\n\n";
                    msg += config.OutLangData("ShareNO") + " : " + cboSharesAmount.Text + "\n\n";

                    if ((cboPriceType.SelectedIndex == 1) || (cboPriceType.SelectedIndex == 2))//market
                    {
                        msg += config.OutLangData("SharePrice") + " : " + config.OutLangData("MarketPrice") + "\n\n";
                    }
                    else
                    {
                        msg += config.OutLangData("SharePrice") + " : " + cboPrice.Text + "\n\n";
                    }
                    msg += config.OutLangData("SharesPrice") + ": " + lblSharesPriceV.Text + "\n\n";
                    // The trigger line appears only for indexes 2 and 3 when a positive trigger
                    // price is set.
                    if ((cboPriceType.SelectedIndex > 1) && (cboTriggerPrice.Value > 0))
                    {
                        msg += config.OutLangData("lblTriggerPrice") + ": " + cboTriggerPrice.Value.ToString() + "\n\n";
                    }
                    if (cbOrderValidity.SelectedValue.ToString() == "6")
                    {
                        // Only validity "6" adds the expiration date, formatted as day-month-year.
                        msg += config.OutLangData("ConfirmationMsgOrderValidty") + ": " + cbOrderValidity.Text + "  " + dtpExpirationDate.Value.ToString("dd-MM-yyyy") + "\n\n";
                    }
                    else
                    {
                        msg += config.OutLangData("ConfirmationMsgOrderValidty") + ": " + cbOrderValidity.Text + "\n\n";
                    }

                    // check disclose on send message
                    msg += config.OutLangData("ORDERDISCLOSURE") + ": " + ((discloseV.Value > 0) ? discloseV.Value.ToString() : config.OutLangData("NODISCLOSURE")) + "\n\n";

                    msg += config.OutLangData("Commission") + ": " + lblCommisionV.Text + "\n\n";
                    getCompanyRow(cboSymbel.SelectedValue.ToString());
                    msg += config.OutLangData("TotalAmount") + " : " + lblTotalPriceV.Text + "\n\n";

                    msg += config.OutLangData("MSG14");
                    // The confirmation box is shown only for a single client. English uses
                    // default alignment and every other language uses RightAlign. Answering No
                    // leaves the form untouched.
                    if (config.CurrentLanguage == (int)LanguageId.English)
                    {
                        if (config.strXMLSelectedNin == "")
                        {
                            if (MessageBox.Show(msg, config.OutLangData("MSG14"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.No)
                            {
                                return;
                            }
                        }
                    }
                    else
                    {
                        if (config.strXMLSelectedNin == "")
                        {
                            if (MessageBox.Show(msg, config.OutLangData("MSG14"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign) == DialogResult.No)
                            {
                                // On this right-aligned path, answering No also sets
                                // priceObjectEnterReturn before leaving; the English path returns
                                // without setting it.
                                priceObjectEnterReturn = true;
                                return;
                            }
                        }
                    }
                    string strReturnMsg = "";
                    string strValidity = cbOrderValidity.SelectedValue.ToString();

                    clsOrders objOrders = new clsOrders();
                    // Single-client path: the order goes straight to the server for
                    // config.strCurrentNIN.
                    if ((config.strXMLSelectedNin == ""))
                    {
                        try
                        {
                            string intPriceType = "2";
                            string decTriggerPrice = "0";


                            // Maps the index to a price type code, trigger price and status. Index
                            // 0 gives "2", "0", "N". Index 1 gives "1", "0", "Y". Index 2 gives
                            // "3" with the trigger and "Y". Index 3 gives "4" with the trigger and
                            // "N". Indexes 2 and 3 without a positive trigger fall back to "2",
                            // "0", "N".
                            switch (cboPriceType.SelectedIndex)
                            {
                                case 0://NET
                                    intPriceType = "2";
                                    decTriggerPrice = "0";
                                    strBuyStatus = "N";

                                    break;
                                case 1://Market
                                    intPriceType = "1";// means to meket price
                                    decTriggerPrice = "0";
                                    strBuyStatus = "Y";
                                    break;
                                case 2://Stop Limit
                                    if (cboTriggerPrice.Value > 0)
                                    {
                                        intPriceType = "3";
                                        decTriggerPrice = cboTriggerPrice.Value.ToString();
                                        strBuyStatus = "Y";
                                    }
                                    else
                                    {
                                        intPriceType = "2";
                                        decTriggerPrice = "0";
                                        strBuyStatus = "N";
                                    }
                                    break;
                                case 3://Stop Losse
                                    if (cboTriggerPrice.Value > 0)
                                    {
                                        intPriceType = "4";
                                        decTriggerPrice = cboTriggerPrice.Value.ToString();
                                        strBuyStatus = "N";
                                    }
                                    else
                                    {
                                        intPriceType = "2";
                                        decTriggerPrice = "0";
                                        strBuyStatus = "N";
                                    }
                                    break;
                            }
                            #region arrOrders
                            // InvestorType is read from the first row of the "LogResponse" table
                            // of the stored login response. The price passed is strPriceShares,
                            // which is "-1" for indexes 1 and 2.
                            ArrayList arrOrders = objOrders.SaveOrder
                                                      (config, config.MSG_SAVE_ORDER, strOrderSide
                                                           , config.strCurrentNIN
                                                           , cboSymbel.Text
                                                           , cboSharesAmount.Value.ToString()
                                                           , strPriceShares
                                                           , strBuyStatus
                                                           , config.strLoginID
                                                           , config.g_loginResponse.Tables["LogResponse"].Rows[0]["InvestorType"].ToString()
                                                           , config._VERSION_NUMBER, _LOGIN_DATE
                                                           , strValidity, dtpExpirationDate.Value
                                                           , intPriceType, decTriggerPrice
                                                           , discloseV.Value.ToString()
                                                           );
                            #endregion arrOrders
                            // The first element of the returned list is the message. An empty list
                            // leaves strReturnMsg empty, which is treated as success below.
                            if (arrOrders.Count > 0)
                            {
                                strReturnMsg = (string)arrOrders[0];
                            }
                        }
                        catch (Exception ex)
                        {
                            // A lost connection is recognised only by the exception message
                            // "CONNECTIONLOST", compared without regard to case. Any other error
                            // is shown below as the message; neither is taken for success.
                            if (ex.Message.ToUpper() == "CONNECTIONLOST")
                            {
                                MessageBox.Show(config.OutLangData("ConnectionLost"));
                                return;
                            }
                            // Any error other than a lost connection becomes the message, so the
                            // check below shows it and stops the refresh.
                            strReturnMsg = ex.Message;
                        }
                    }
                    else
                    {
                        // Several-client path: the same price-type mapping is built, but the
                        // confirmation and sending happen inside frmMultyConfirm.
                        string intPriceType = "2";
                        string decTriggerPrice = "0";


                        switch (cboPriceType.SelectedIndex)
                        {
                            case 0://NET
                                intPriceType = "2";
                                decTriggerPrice = "0";
                                strBuyStatus = "N";

                                break;
                            case 1://Market
                                intPriceType = "1";// means to meket price
                                decTriggerPrice = "0";
                                strBuyStatus = "Y";
                                break;
                            case 2://Stop Limit
                                if (cboTriggerPrice.Value > 0)
                                {
                                    intPriceType = "3";
                                    decTriggerPrice = cboTriggerPrice.Value.ToString();
                                    strBuyStatus = "Y";
                                }
                                else
                                {
                                    intPriceType = "2";
                                    decTriggerPrice = "0";
                                    strBuyStatus = "N";
                                }
                                break;
                            case 3://Stop Losse
                                if (cboTriggerPrice.Value > 0)
                                {
                                    intPriceType = "4";
                                    decTriggerPrice = cboTriggerPrice.Value.ToString();
                                    strBuyStatus = "N";
                                }
                                else
                                {
                                    intPriceType = "2";
                                    decTriggerPrice = "0";
                                    strBuyStatus = "N";
                                }
                                break;
                        }
                        frmMultyConfirm mltConf;

                        // With chkBuyAllBalance checked, "-1" is passed in place of the share
                        // quantity. Both variants pass cboPrice.Value, not strPriceShares, as the
                        // price.
                        if (chkBuyAllBalance.Checked)
                        {
                            mltConf = new frmMultyConfirm(config,
                                                             strOrderSide,
                                                             lblTotalPriceV.Text,
                                                             lblCommisionV.Text,
                                                             lblSharesPriceV.Text,
                                                             cboSymbel.Text,
                                                             cboShare.Text,
                                                             "-1",
                                                             cboPrice.Value.ToString(),
                                                             strBuyStatus,
                                                             _LOGIN_DATE,
                                                             cbOrderValidity.SelectedValue.ToString(),
                                                             dtpExpirationDate.Value,
                                                             intPriceType,
                                                             decTriggerPrice
                                                          );
                        }
                        else
                        {
                            mltConf = new frmMultyConfirm(config,
                                                              strOrderSide,
                                                              lblTotalPriceV.Text,
                                                              lblCommisionV.Text,
                                                              lblSharesPriceV.Text,
                                                              cboSymbel.Text,
                                                              cboShare.Text,
                                                              cboSharesAmount.Value.ToString(),
                                                              cboPrice.Value.ToString(),
                                                              strBuyStatus,
                                                              _LOGIN_DATE,
                                                              cbOrderValidity.SelectedValue.ToString(),
                                                              dtpExpirationDate.Value,
                                                              intPriceType,
                                                              decTriggerPrice);

                        }
                        // The dialog is modal; strReturn is read after it closes and before
                        // Dispose releases the form.
                        mltConf.ShowDialog();
                        strReturnMsg = mltConf.strReturn;
                        mltConf.Dispose();

                    }

                    // A non-empty message means the order did not go through. It is shown and the
                    // form keeps its values so the user can correct them.
                    if (strReturnMsg != "")
                    {
                        MessageBox.Show(strReturnMsg);
                        return;
                    }
                    // This point is reached only after success: the balance is reloaded first, and
                    // then the form is reset.
                    funGetBalance();
                    // funNewOrder clears the selection of several clients, which the branch below reads.
                    string selectedNins = config.strXMLSelectedNin, selectedNames = config.strXMLSelectedName;
                    funNewOrder();
                    config.strXMLSelectedNin = selectedNins;
                    config.strXMLSelectedName = selectedNames;
                    if (config.strXMLSelectedNin == "")
                    {
                        funSearchClient();
                    }
                    else
                    {
                        // The results dialog lists the orders returned by getSharedOrders, and the
                        // several-client search is reloaded after it closes.
                        frmMultyOrdersResult multyOrders = new frmMultyOrdersResult(config, getSharedOrders());
                        multyOrders.ShowDialog();
                        multyOrders.Dispose();
                        funSearchMultyClient("false");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception not handled above, including parse errors from label text, is
                // shown as its raw message.
                MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// Updates the existing order named by _SERIAL_NUMBER and runs only when that field is
        /// non-empty and funCheckFields passes. The confirmation is always shown and always names
        /// config.strCurrentNIN. The quantity sent adds intExeShares to the box's value.
        /// </summary>
        private void funUpdateOrder()
        {

            if (MONITOR_USER == true)
            {
                MessageBox.Show(config.OutLangData("MSG9"));
                return;
            }

            // Only the exact text "False" in strEnableUpdate blocks updating; monitor users are
            // stopped first with the same MSG9.
            if (config.strEnableUpdate == "False")
            {
                MessageBox.Show(config.OutLangData("MSG9"));
                return;
            }
            try
            {
                if (funCheckFields(cboSymbel.Text) == true && _SERIAL_NUMBER != "")
                {
                    string strOrderType = "";
                    if (rdoSell.Checked)
                    {
                        // The order type line starts with the "UpdateOrder" text, followed by the
                        // chosen side's label.
                        strOrderType = config.OutLangData("UpdateOrder") + rdoSell.Text;
                    }
                    else
                    {
                        strOrderType = config.OutLangData("UpdateOrder") + rdoBuy.Text;
                    }
                    string strBuyStatus = "";
                    string strPriceShares = "";
                    if ((cboPriceType.SelectedIndex == 1) || (cboPriceType.SelectedIndex == 2))//market
                    {
                        strBuyStatus = "Y";
                        strPriceShares = "-1";
                    }
                    else
                    {
                        strBuyStatus = "N";
                        strPriceShares = cboPrice.Text.ToString();
                    }
                    // Same funds rule as sending: "-----" counts as zero, credit is added for
                    // funded clients, and only buys over the limit are refused.
                    decimal intBalance = lblBalanceV.Text == "-----" ? 0 : decimal.Parse(lblBalanceV.Text);
                    if (ClientCanHaveFund)
                    {
                        intBalance = intBalance + decimal.Parse(txtAvCredit.Text);
                    }
                    if ((config.strCredit == "true") && (lblBalanceV.Text != "-----"))
                    {
                        if ((decimal.Parse(lblTotalPriceV.Text) > intBalance) && rdoBuy.Checked)
                        {
                            MessageBox.Show(config.OutLangData("MSG13"));
                            return;
                        }
                    }

                    string msg = config.OutLangData("OrderType") + " : " + strOrderType + "\n\n";


                    msg += config.OutLangData("Customer") + " : " + config.strCurrentNIN + "\n\n";

                    msg += config.OutLangData("Share") + " : " + cboShare.Text + "\n\n";
                    msg += config.OutLangData("ShareNO") + " : " + cboSharesAmount.Text + "\n\n";

                    if ((cboPriceType.SelectedIndex == 1) || (cboPriceType.SelectedIndex == 2))//market
                    {
                        msg += config.OutLangData("SharePrice") + " : " + config.OutLangData("MarketPrice") + "\n\n";
                    }
                    else
                    {
                        msg += config.OutLangData("SharePrice") + " : " + cboPrice.Text + "\n\n";
                    }
                    msg += config.OutLangData("SharesPrice") + " : " + lblSharesPriceV.Text + "\n\n";

                    if ((cboPriceType.SelectedIndex > 1) && (cboTriggerPrice.Value > 0))
                    {
                        msg += config.OutLangData("lblTriggerPrice") + ": " + cboTriggerPrice.Value.ToString() + "\n\n";
                    }
                    if (cbOrderValidity.SelectedValue.ToString() == "6")
                    {
                        msg += config.OutLangData("ConfirmationMsgOrderValidty") + ": " + cbOrderValidity.Text + "  " + dtpExpirationDate.Value.ToString("dd-MM-yyyy") + "\n\n";
                    }
                    else
                    {
                        msg += config.OutLangData("ConfirmationMsgOrderValidty") + ": " + cbOrderValidity.Text + "\n\n";
                    }

                    // check disclose on send message
                    msg += config.OutLangData("ORDERDISCLOSURE") + ": " + ((discloseV.Value > 0) ? discloseV.Value.ToString() : config.OutLangData("NODISCLOSURE")) + "\n\n";

                    msg += config.OutLangData("Commission") + " : " + lblCommisionV.Text + "\n\n";
                    getCompanyRow(cboSymbel.SelectedValue.ToString());
                    msg += config.OutLangData("TotalAmount") + " : " + lblTotalPriceV.Text + "\n\n";
                    msg += config.OutLangData("MSG14");
                    if (config.CurrentLanguage == (int)LanguageId.English)
                    {
                        // Updates use MSG15 as the dialog title, and answering No leaves the form
                        // unchanged on both the English and right-aligned paths.
                        if (MessageBox.Show(msg, config.OutLangData("MSG15"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.No)
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (MessageBox.Show(msg, config.OutLangData("MSG15"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign) == DialogResult.No)
                        {
                            return;
                        }
                    }

                    string strValidity = cbOrderValidity.SelectedValue.ToString();
                    clsOrders objOrders = new clsOrders();
                    string strReturnMsg = "";
                    try
                    {
                        string intPriceType = "2";
                        string decTriggerPrice = "0";


                        // Same price-type mapping as in funSendOrder: indexes 0 to 3 give codes
                        // "2", "1", "3" and "4", with the trigger only for 3 and 4.
                        switch (cboPriceType.SelectedIndex)
                        {
                            case 0://NET
                                intPriceType = "2";
                                decTriggerPrice = "0";
                                strBuyStatus = "N";

                                break;
                            case 1://Market
                                intPriceType = "1";// means to meket price
                                decTriggerPrice = "0";
                                strBuyStatus = "Y";
                                break;
                            case 2://Stop Limit
                                if (cboTriggerPrice.Value > 0)
                                {
                                    intPriceType = "3";
                                    decTriggerPrice = cboTriggerPrice.Value.ToString();
                                    strBuyStatus = "Y";
                                }
                                else
                                {
                                    intPriceType = "2";
                                    decTriggerPrice = "0";
                                    strBuyStatus = "N";
                                }
                                break;
                            case 3://Stop Losse
                                if (cboTriggerPrice.Value > 0)
                                {
                                    intPriceType = "4";
                                    decTriggerPrice = cboTriggerPrice.Value.ToString();
                                    strBuyStatus = "N";
                                }
                                else
                                {
                                    intPriceType = "2";
                                    decTriggerPrice = "0";
                                    strBuyStatus = "N";
                                }
                                break;
                        }

                        // The quantity sent is the box value plus intExeShares; for example, 300
                        // in the box and 200 already executed sends "500". UpdateOrder returns the
                        // message directly, and an empty string means success.
                        strReturnMsg = objOrders.UpdateOrder(config, config.MSG_UPDATE_ORDER, _SERIAL_NUMBER,
                                                            (cboSharesAmount.Value + intExeShares).ToString(),
                                                              strPriceShares, strBuyStatus, config.strLoginID,
                                                              config.g_loginResponse.Tables["LogResponse"].Rows[0]["InvestorType"].ToString(),
                                                              config._VERSION_NUMBER, _LOGIN_DATE,
                                                              strValidity, dtpExpirationDate.Value,
                                                              intPriceType, decTriggerPrice, discloseV.Value.ToString());
                    }
                    catch (Exception ex)
                    {
                        // A lost connection shows the localized message and stops; any other error
                        // text falls through to the failure check.
                        if (ex.Message.ToUpper() == "CONNECTIONLOST")
                        {
                            MessageBox.Show(config.OutLangData("ConnectionLost"));
                            return;
                        }
                        strReturnMsg = ex.Message;
                    }

                    if (strReturnMsg != "")
                    {
                        MessageBox.Show(strReturnMsg);
                        return;
                    }
                    funGetBalance();
                    // Unlike funSendOrder, the client selection is not saved and restored around
                    // funNewOrder, so the check below reads strXMLSelectedNin as funNewOrder
                    // leaves it.
                    funNewOrder();
                    if (config.strXMLSelectedNin == "")
                    {
                        funSearchClient();
                    }
                    else
                    {
                        funSearchMultyClient("false");
                    }

                }
            }
            catch (Exception ex)
            {
                // Exceptions from parsing labels or from the server call that are not caught above
                // are shown as their raw message.
                MessageBox.Show(ex.Message);
            }
        }
        #endregion
    }
}
