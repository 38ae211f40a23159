/*
 * Keeps the users' orders list in step with the server, loads a listed order into the entry panel
 * for amendment, and handles the cancel, status, portfolio, timer and tray actions of the main
 * form. The list actions pick lstOrders on the first tab and lstOrdersByUser otherwise. The
 * refresh button and the timer call funFillSecondOrdersDgd for the second tab, and it tags each
 * list item with its DataRow, which funSelectOrder later reads for funding and disclosure figures.
 * Amending and single-order cancelling both run funSelectOrder first, which fills the panel, sets
 * _SERIAL_NUMBER and adjusts the balance and credit boxes. While _SERIAL_NUMBER is non-empty, the
 * timer no longer refreshes the balance.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Data;
using System.Resources;
using System.Globalization;
using System.Timers;

using VIPOrders.Common;
using VIPOrders.XML;
using VIPOrders.GUI;
using VIPOrders.BAL;
using System.Drawing.Printing;


namespace VIPOrders
{
    public partial class frmMain : System.Windows.Forms.Form { 
        #region Block Update Orders
        /// <summary>
        /// Refreshes lstOrdersByUser in place instead of rebuilding it. Each existing item is
        /// matched to a fetched row by serial number, updated cell by cell where the text differs,
        /// and dropped when no row matches. Each matched row is then removed from the fetched
        /// table, so the rows left over are orders not yet listed, and these are appended as new
        /// items. Items that stay are updated rather than replaced, so their selection survives a
        /// refresh.
        /// </summary>
        private void funFillSecondOrdersDgd()
        {
            VIPOrders.XML.XMLOrders userOrders = new XML.XMLOrders();
            ArrayList ar = new ArrayList();
            try
            {
                BAL.clsOrders objOrders = new BAL.clsOrders();
                try
                {
                    // With chkActiveOrders ticked, the request uses the MSG_GET_DAY_TOM_ORDERS
                    // selector with no date; otherwise it asks for orders on the picked date, sent
                    // as yyyy-MM-dd.
                    if (chkActiveOrders.Checked)
                    {
                        ar = objOrders.GetOrderByUser(config,
                            config.MSG_GET_ORDERS_BY_USER,
                            config.MSG_GET_DAY_TOM_ORDERS,
                            "",
                            "",
                            config._VERSION_NUMBER,
                            _LOGIN_DATE);
                    }
                    else
                    {
                        ar = objOrders.GetOrderByUser(config,
                                config.MSG_GET_ORDERS_BY_USER,
                                config.MSG_BY_DATE,
                                dtpOrdersDate.Value.ToString("yyyy-MM-dd"),
                                "",
                                config._VERSION_NUMBER,
                                _LOGIN_DATE);
                    }

                    // Element 1 of the reply holds the orders set, and it is handed to
                    // setSharedOrders before the list is touched.
                    setSharedOrders((VIPOrders.XML.XMLOrders)ar[1]);
                }
                catch (Exception ex)
                {
                    // Only a ConnectionLost failure, compared case-insensitively, is reported
                    // here. A failed fetch leaves ar empty, so reading ar[1] next throws, and the
                    // outer handler ends the list update and shows the stack trace.
                    if (ex.Message.ToUpper() == "ConnectionLost".ToUpper())
                        MessageBox.Show(config.OutLangData("ConnectionLost"));
                    
                }

                userOrders = (VIPOrders.XML.XMLOrders)ar[1];

                lstOrdersByUser.BeginUpdate();
                foreach (ListViewItem lst in lstOrdersByUser.Items)
                {
                    string _slno = lst.SubItems["Sl_No"].Text;
                    // Serial numbers are matched with a DataTable filter expression; for example,
                    // Sl_No text 1045 gives SL_NO=1045. An item whose order is no longer returned
                    // is removed from the list.
                    DataRow[] rows = userOrders.Tables["Orders"].Select("SL_NO=" + _slno);
                    if (rows.Length == 0)
                    {
                        lstOrdersByUser.Items.Remove(lst);
                    }
                    else
                    {
                        // Each cell is written only when its text differs, so unchanged cells are
                        // left alone on the periodic refresh.
                        if (lst.SubItems["RemShares"].Text != rows[0]["RemShrs"].ToString())
                            lst.SubItems["RemShares"].Text = rows[0]["RemShrs"].ToString();

                        if (lst.SubItems["ExecShares"].Text != rows[0]["ExeShrs"].ToString())
                            lst.SubItems["ExecShares"].Text = rows[0]["ExeShrs"].ToString();

                        if (lst.SubItems["Status"].Text != rows[0]["StateDesc"].ToString())
                            lst.SubItems["Status"].Text = rows[0]["StateDesc"].ToString();

                        // Validity 0 or DC shows the order date, and 6 shows the expiry, received
                        // as dd-MM-yyyy and shown as dd/MM/yyyy. Any other validity shows a dash.
                        // These rules mirror the add path below, so updated and new items look
                        // alike.
                        if (rows[0]["OrderValidity"].ToString() == "0" || rows[0]["OrderValidity"].ToString() == "DC")
                        {
                            if (lst.SubItems["ordValidityDate"].Text != rows[0]["OrdDate"].ToString())
                                lst.SubItems["ordValidityDate"].Text = rows[0]["OrdDate"].ToString();
                        }
                        else if (rows[0]["OrderValidity"].ToString() == "6")
                        {
                            // Swapping dashes for slashes turns the received expiry into its
                            // displayed form, so an unchanged expiry skips the reparse.
                            if (lst.SubItems["ordValidityDate"].Text != rows[0]["ExpirationDateTime"].ToString().Replace("-", "/"))
                            {
                                lst.SubItems["ordValidityDate"].Text = DateTime.ParseExact(rows[0]["ExpirationDateTime"].ToString(), "dd-MM-yyyy", new System.Globalization.CultureInfo("ar-QA")).ToString("dd/MM/yyyy");
                            }
                        }
                        else
                        {
                            // For other validities the cell ends up as a dash whenever its text
                            // differs from the raw expiry.
                            if (lst.SubItems["ordValidityDate"].Text != rows[0]["ExpirationDateTime"].ToString())
                                lst.SubItems["ordValidityDate"].Text = "-";
                        }

                        if (lst.SubItems["OrderEntryTime"].Text != rows[0]["EntryTime"].ToString())
                            lst.SubItems["OrderEntryTime"].Text = rows[0]["EntryTime"].ToString();

                        if (lst.SubItems["OrderValidityDesc"].Text != rows[0]["OrderValidityDesc"].ToString())
                            lst.SubItems["OrderValidityDesc"].Text = rows[0]["OrderValidityDesc"].ToString();

                        string _price = "";
                        // A share price of -1 or a MarketPrice flag of Y shows the localized
                        // market-price text instead of a number. funSelectOrder recognises such an
                        // order by a Price cell that doesn't start or end with a digit.
                        if (rows[0]["ShrPrc"].ToString() == "-1" || rows[0]["MarketPrice"].ToString().ToUpper() == "Y")
                        {
                            _price = config.OutLangData("MarketPrice");
                        }
                        else
                        {
                            _price = rows[0]["ShrPrc"].ToString();
                        }
                        if (lst.SubItems["Price"].Text != _price)
                            lst.SubItems["Price"].Text = _price;

                        if (lst.SubItems["ShrsNo"].Text != rows[0]["ShrsNo"].ToString())
                            lst.SubItems["ShrsNo"].Text = rows[0]["ShrsNo"].ToString();

                        if (lst.SubItems["FixType"].Text != rows[0]["FixType"].ToString())
                            lst.SubItems["FixType"].Text = rows[0]["FixType"].ToString();

                        // FixType codes 1 to 4 map to the market, limit, stop-loss and stop-limit
                        // labels, and any other non-empty code leaves the label empty. An empty
                        // code falls back on the MarketPrice flag and otherwise defaults to limit.
                        string fixType = rows[0]["FixType"].ToString();
                        string fixTypeDesc = "";
                        if (fixType != null && fixType != "")
                        {
                            if (fixType == "1")
                                fixTypeDesc = config.OutLangData("CBOMarketOrder");
                            else if (fixType == "2")
                                fixTypeDesc = config.OutLangData("CBOLimitOrder");
                            else if (fixType == "3")
                                fixTypeDesc = config.OutLangData("CBOStopLossOrder");
                            else if (fixType == "4")
                                fixTypeDesc = config.OutLangData("CBOStopLimitOrder");
                        }
                        else if (rows[0]["MarketPrice"].ToString().ToUpper() == "Y")
                        {
                            fixTypeDesc = config.OutLangData("CBOMarketOrder");
                        }
                        else
                        {
                            fixTypeDesc = config.OutLangData("CBOLimitOrder");
                        }

                        if (lst.SubItems["FixTypeDesc"].Text != fixTypeDesc)
                            lst.SubItems["FixTypeDesc"].Text = fixTypeDesc;

                        if (lst.SubItems["StopPrice"].Text != rows[0]["StopPrice"].ToString())
                            lst.SubItems["StopPrice"].Text = rows[0]["StopPrice"].ToString();

                        if (lst.SubItems["DisclosedVolume"].Text != rows[0]["DisclosedVolume"].ToString())
                            lst.SubItems["DisclosedVolume"].Text = rows[0]["DisclosedVolume"].ToString();

                        // Type and OrderValidity are written unconditionally; funSelectOrder reads
                        // both to set the side and the validity.
                        lst.SubItems["Type"].Text = rows[0]["OrdType"].ToString();
                        lst.SubItems["OrderValidity"].Text = rows[0]["OrderValidity"].ToString();

                        // Symbol shows CmpCode in English and ArbCode otherwise.
                        // funSelectOrder matches on the same rule, so keep the two in step.
                        if (config.CurrentLanguage == (int)LanguageId.English)
                            lst.SubItems["Symbol"].Text = rows[0]["CmpCode"].ToString();
                        else
                            lst.SubItems["Symbol"].Text = rows[0]["ArbCode"].ToString();

                        // A status containing CAN in any case, or the Arabic text tested beside
                        // it, paints the item red. This pass never sets any other colour on an
                        // existing item.
                        string _Status = rows[0]["StateDesc"].ToString();
                        if (_Status.ToUpper().IndexOf("CAN") >= 0 || _Status.IndexOf("ملغ") >= 0)
                            lst.BackColor = Color.Red;


                        // The matched row is removed below, so its values go into the row the item holds.
                        ((DataRow)lst.SubItems["DataRow"].Tag).ItemArray = rows[0].ItemArray;

                        // This must come after the ItemArray copy above, because a removed row is
                        // detached and its values can no longer be read.
                        userOrders.Tables["Orders"].Rows.Remove(rows[0]);

                    }
                }
                // Closes the update batch of the matching pass and opens another one for the
                // appended items.
                lstOrdersByUser.EndUpdate();
                lstOrders.EndUpdate();
                lstOrdersByUser.BeginUpdate();

                // Builds each new item with its sub-items in a fixed order, naming each one right
                // after it is added so that the name-based lookups above and in funSelectOrder
                // find it. RemShrs is the item's own first cell.
                for (short i = 0; i < userOrders.Tables["Orders"].Rows.Count; i++)
                {
                    DataRow dr = userOrders.Tables["Orders"].Rows[i];
                    ListViewItem lstItem = new ListViewItem(dr["RemShrs"].ToString());
                    lstItem.SubItems[lstItem.SubItems.Count - 1].Name = "RemShares";
                    lstItem.SubItems.Add(dr["ExeShrs"].ToString());
                    lstItem.SubItems[lstItem.SubItems.Count - 1].Name = "ExecShares";
                    lstItem.SubItems.Add(dr["StateDesc"].ToString());
                    lstItem.SubItems[lstItem.SubItems.Count - 1].Name = "Status";

                    if (dr["OrderValidity"].ToString() == "0" || dr["OrderValidity"].ToString() == "DC")
                    {
                        lstItem.SubItems.Add(dr["OrdDate"].ToString());
                    }
                    else if (dr["OrderValidity"].ToString() == "6")
                    {
                        lstItem.SubItems.Add(DateTime.ParseExact(dr["ExpirationDateTime"].ToString(), "dd-MM-yyyy", new System.Globalization.CultureInfo("ar-QA")).ToString("dd/MM/yyyy"));
                    }
                    else
                    {
                        lstItem.SubItems.Add("-");
                    }
                    lstItem.SubItems[lstItem.SubItems.Count - 1].Name = "ordValidityDate";
                    lstItem.SubItems.Add(dr["EntryTime"].ToString());
                    lstItem.SubItems[lstItem.SubItems.Count - 1].Name = "OrderEntryTime";
                    lstItem.SubItems.Add(dr["OrderValidityDesc"].ToString());
                    lstItem.SubItems[lstItem.SubItems.Count - 1].Name = "OrderValidityDesc";
                    if (dr["ShrPrc"].ToString()=="-1" ||dr["MarketPrice"].ToString().ToUpper()=="Y")
                        lstItem.SubItems.Add(config.OutLangData("MarketPrice"));
                    else
                        lstItem.SubItems.Add(dr["ShrPrc"].ToString());
                    lstItem.SubItems[lstItem.SubItems.Count - 1].Name = "Price";
                    lstItem.SubItems.Add(dr["ShrsNo"].ToString());
                    lstItem.SubItems[lstItem.SubItems.Count - 1].Name = "ShrsNo";
                    if (config.CurrentLanguage == (int)LanguageId.English)
                        lstItem.SubItems.Add(dr["CmpCode"].ToString());
                    else
                        lstItem.SubItems.Add(dr["ArbCode"].ToString());
                    lstItem.SubItems[lstItem.SubItems.Count - 1].Name = "Symbol";
                    lstItem.SubItems.Add(dr["OrdType"].ToString());
                    lstItem.SubItems[lstItem.SubItems.Count - 1].Name = "Type";
                    lstItem.SubItems.Add(dr["SL_NO"].ToString());
                    lstItem.SubItems[lstItem.SubItems.Count - 1].Name = "Sl_No";
                    lstItem.SubItems.Add(dr["NIN"].ToString());
                    lstItem.SubItems[lstItem.SubItems.Count - 1].Name = "NIN";
                    lstItem.SubItems.Add(dr["Name"].ToString());
                    lstItem.SubItems[lstItem.SubItems.Count - 1].Name = "OrdName";
                    lstItem.SubItems.Add(dr["FixType"].ToString());
                    lstItem.SubItems[lstItem.SubItems.Count - 1].Name = "FixType";
                    string fixType = dr["FixType"].ToString();
                    string fixTypeDesc = "";
                    if (fixType != null && fixType != "")
                    {
                        if (fixType == "1")
                            fixTypeDesc = config.OutLangData("CBOMarketOrder");
                        else if (fixType == "2")
                            fixTypeDesc = config.OutLangData("CBOLimitOrder");
                        else if (fixType == "3")
                            fixTypeDesc = config.OutLangData("CBOStopLossOrder");
                        else if (fixType == "4")
                            fixTypeDesc = config.OutLangData("CBOStopLimitOrder");
                    }
                    else if (dr["MarketPrice"].ToString().ToUpper() == "Y")
                    {
                        fixTypeDesc = config.OutLangData("CBOMarketOrder");
                    }
                    else
                    {
                        fixTypeDesc = config.OutLangData("CBOLimitOrder");
                    }

                    lstItem.SubItems.Add(fixTypeDesc);
                    lstItem.SubItems[lstItem.SubItems.Count - 1].Name = "FixTypeDesc";
                    lstItem.SubItems.Add(dr["StopPrice"].ToString());
                    lstItem.SubItems[lstItem.SubItems.Count - 1].Name = "StopPrice";
                    lstItem.SubItems.Add(dr["DisclosedVolume"].ToString());
                    lstItem.SubItems[lstItem.SubItems.Count - 1].Name = "DisclosedVolume";
                    lstItem.SubItems[lstItem.SubItems.Count - 1].Tag = "DisclosedVolume";
                    // An OrdType holding the Arabic letter that funSelectOrder reads as sell, or
                    // any capital S, gets a peach background, and anything else gets lavender. A
                    // cancelled status then overrides both with red.
                    if (dr["OrdType"].ToString().LastIndexOf("ب") > -1 || dr["OrdType"].ToString().LastIndexOf("S") > -1)
                        lstItem.BackColor = Color.FromArgb(255, 224, 192);
                    else
                        lstItem.BackColor = Color.Lavender;

                    string _Status = dr["StateDesc"].ToString();
                    if (_Status.ToUpper().IndexOf("CAN") >= 0 || _Status.IndexOf("ملغ") >= 0)
                        lstItem.BackColor = Color.Red;

                    lstItem.SubItems.Add(dr["OrderValidity"].ToString());
                    lstItem.SubItems[lstItem.SubItems.Count - 1].Name = "OrderValidity";
                    // The hidden DataRow cell carries the fetched row in its Tag. funSelectOrder
                    // reads funding, risk-fee and disclosure values from it, and the update pass
                    // above keeps it current by copying ItemArray.
                    lstItem.SubItems.Add("DataRow");
                    lstItem.SubItems[lstItem.SubItems.Count - 1].Name = "DataRow";
                    lstItem.SubItems[lstItem.SubItems.Count - 1].Tag = dr;
                    lstOrdersByUser.Items.Add(lstItem);
                }
                lstOrdersByUser.EndUpdate();
            }
            catch (System.Exception ex)
            {
                // Closes any open update batch so the list isn't left frozen after a failure.
                lstOrdersByUser.EndUpdate();
                MessageBox.Show(ex.StackTrace);
            }
        }
        #endregion

        /// <summary>
        /// Refreshes whichever tab is shown, but only while pnlColored is enabled. Failures are
        /// swallowed silently here, unlike the timer, which reports them.
        /// </summary>
        private void btnRefresh_Click(object sender, System.EventArgs e)
        {      
            try
            {
                if (pnlColored.Enabled == true)
                {
                    if (tabOrders.SelectedIndex == 0)
                    {
                        funFillOrdersDgd();
                    }
                    else
                    {
                        funFillSecondOrdersDgd();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Selects row intIndex of the Companies view, in the order the grid shows it. An
        /// out-of-range index throws and is swallowed. cboShare's index is set only when intIndex
        /// is within its items, which assumes the combo has the same row order as the view.
        /// </summary>
        private void funSelectCompany(int intIndex)
        {
          try
            {                
                if (config.g_Companies.Tables["Companies"].Rows.Count > 0)
                {
                    // Selects the symbol by CompCode, then shows either the English name column or
                    // the Arabic code column, depending on the interface language.
                    cboSymbel.SelectedValue= config.g_Companies.Tables["Companies"].DefaultView[intIndex].Row["CompCode"].ToString();
                    if (config.CurrentLanguage == (int)LanguageId.English)
                    {
                        cboShare.Text = config.g_Companies.Tables["Companies"].DefaultView[intIndex].Row["CMPEngName"].ToString();
                        cboShare.SelectedText = cboShare.Text;
                    }
                    else 
                    {
                        cboShare.Text = config.g_Companies.Tables["Companies"].DefaultView[intIndex].Row["CMPArabCode"].ToString();
                        cboShare.SelectedText = cboShare.Text;
                    }

                    if (intIndex < cboShare.Items.Count)
                    {
                        cboShare.SelectedIndex = intIndex;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Loads a listed order from the visible tab into the entry panel for amendment, and
        /// returns true only once every field is filled and the panel is locked to that order.
        /// Monitor users, and orders that are cancelled, executed or closed, get a message and
        /// false. Any exception is shown and also yields false, possibly after some controls have
        /// already changed.
        /// </summary>
        private bool funSelectOrder(int intIndex)
        {
                if (MONITOR_USER == true)
            {
                MessageBox.Show(config.OutLangData("MSG9"));
                return false;
            }

            bool orderLoaded = false;
            try
            {
                ListView lstOrd = null;
                if (tabOrders.SelectedIndex == 0)
                    lstOrd = this.lstOrders;
                else
                    lstOrd = lstOrdersByUser;

                if (lstOrd.Items.Count > 0 && intIndex <= lstOrd.Items.Count)
                {
                    string _nin = lstOrd.Items[intIndex].SubItems["NIN"].Text;
                    string _clientName = lstOrd.Items[intIndex].SubItems["OrdName"].Text;
                    string _status = lstOrd.Items[intIndex].SubItems["Status"].Text;
                    // Status text is tested in both Arabic and English. By C# precedence the
                    // executed test groups as (first Arabic word and not its longer form) or (that
                    // word together with the second Arabic phrase) or contains com, so a status
                    // such as completed is refused with MSG2.
                    if (_status.IndexOf("ملغي") > -1 || _status.ToLower().IndexOf("cancel") > -1)
                    {
                        MessageBox.Show(config.OutLangData("MSG1"));
                        return false;
                    }
                    else
                        if (_status.IndexOf("منفذ") > -1 && _status.IndexOf("منفذ جز") < 0 || (_status.IndexOf("منفذ") > -1 && _status.IndexOf("تم سحبه") > -1) || _status.ToLower().IndexOf("com") > -1)
                    {
                        MessageBox.Show(config.OutLangData("MSG2"));
                        return false;
                    }
                    else if (_status.IndexOf("مغلق") > -1 || _status.ToLower().IndexOf("close") > -1)
                    {
                        MessageBox.Show(config.OutLangData("MSG3"));
                        return false;
                    }

                    // Remaining shares without thousands separators; for example, 1,500 becomes
                    // 1500. This value feeds the quantity and the cost figures below.
                    string _shrs = lstOrd.Items[intIndex].SubItems["RemShares"].Text;
                    _shrs = _shrs.Replace(",", "");
                    // Selecting the NIN makes it the current client in config, and cboName.Text is
                    // read only after that selection.
                    cboNinNum.SelectedValue = _nin;
                    config.strCurrentNIN = cboNinNum.SelectedValue.ToString();
                    config.strCurrentNINName = cboName.Text;
                    if (_clientName != "")
                    {
                        lblClientNameVV.Text = _clientName;
                    }
                    // Executed shares, with commas removed, go into both intExeShares and
                    // disclosureExecutedVolume.
                    intExeShares = decimal.Parse(lstOrd.Items[intIndex].SubItems["ExecShares"].Text.Replace(",", ""));
                    disclosureExecutedVolume = intExeShares;

                    // ^ binds tighter than ||, and _status can equal at most one of WIT, CAN and
                    // PRE_CANS, so the XOR chain is true exactly when it equals one of them. COMP
                    // and CLO are refused as well, here with MSG4.
                    if (_status == "WIT" ^ _status == "CAN" ^ _status == "PRE_CANS" || _status == "COMP" || _status == "CLO")
                    {
                        MessageBox.Show(config.OutLangData("MSG4"));
                        return false;
                    }
                    // Called before lblBalanceV and the credit boxes are read and adjusted below.
                    funGetBalance();
                    cboShare.SelectedIndex = -1;
                    string strShare = lstOrd.Items[intIndex].SubItems["Symbol"].Text;
                    bool blnSelected = false;

                    // Matches the list's Symbol against column 0 of cboShare in English and
                    // column 1 otherwise, the same language test used to fill Symbol. The same
                    // index is set on cboSymbel, so both combos must list companies in the same
                    // order. If nothing matches, cboShare stays cleared.
                    for (int i = 0; i < cboShare.Items.Count && !blnSelected; i++)
                    {
                        string strCompCode = ((DataRowView)cboShare.Items[i]).Row.ItemArray[(config.CurrentLanguage == (int)LanguageId.English ? 0 : 1)].ToString();
                        if (strCompCode == strShare)
                        {
                            cboShare.SelectedIndex = i;
                            cboSymbel.SelectedIndex = i;
                            blnSelected = true;
                        }
                    }


                    // In English, cboSymbel takes the matched share's value as its text.
                    // fillLables receives the symbol text before lblLimitUp is read below as a
                    // fallback price.
                    if (config.CurrentLanguage == (int)LanguageId.English)
                        cboSymbel.Text = cboShare.SelectedValue.ToString();

                    fillLables(cboSymbel.Text);
						
					// The row attached by the list fill. It is only read here, for the funded
					// flag, the fund and risk-fee figures and the disclosed volume.
					DataRow drRow = (DataRow)lstOrd.Items[intIndex].SubItems["DataRow"].Tag;
											
                    string _type = lstOrd.Items[intIndex].SubItems["Type"].Text;
                    double creditFees = 0;
                    // A type holding the Arabic letter, or containing sel, is a sell and needs no
                    // balance figure. Anything else is treated as a buy, and the cost of its
                    // remaining shares is added to the shown balance.
                    if (_type.IndexOf("ب") > -1 || _type.ToLower().IndexOf("sel") > -1)
                    {
                        rdoSell.Checked = true;
                        creditFees = 0;
                    }
                    else
                    {
                        DataRow drCompany = getCompanyRow(cboSymbel.SelectedValue.ToString());
                        double faceValue = 0;
                        double accruedFees = 0;
                        double commPercentage = 0;

                        if (drCompany != null)
                        {
                            // Non-share instruments (CodeType other than SHRS) are priced as a
                            // percentage of face value, so FaceValue is divided by 100; they also
                            // carry an accrued value and their own commission. Shares, or a symbol
                            // with no company row, use a face value of 1, no accrued value and the
                            // default commission in config.strComession.
                            if (drCompany["CodeType"].ToString() != "SHRS")
                            {
                                faceValue = (double.Parse(drCompany["FaceValue"].ToString()) / 100);
                                accruedFees = double.Parse(getAccruedValue(decimal.Parse(_shrs), drCompany).ToString());
                                commPercentage = double.Parse(drCompany["CommPercentage"].ToString());
                            }
                            else
                            {
                            	faceValue = 1;
                                accruedFees = 0;
                                commPercentage = double.Parse(config.strComession);
                            }
                        }
                        else
                        {
                        	faceValue = 1;
                            accruedFees = 0;
                            commPercentage = double.Parse(config.strComession);
                        }
                        
                        // The cost of the remaining shares is quantity times price times face
                        // value. The price comes from the list when its first character is a
                        // digit, else from lblLimitUp when that starts with a digit, else it is 1;
                        // a market-price label fails the digit test. The empty Price check comes
                        // first because char.IsNumber at index 0 of an empty string throws.
                        decimal total = new decimal(-1);
                        if (lstOrd.Items[intIndex].SubItems["Price"].Text != "")
                        {
                            string priceText = lstOrd.Items[intIndex].SubItems["Price"].Text;
                            if (char.IsNumber(priceText, 0))
                                total = decimal.Parse(_shrs) * decimal.Parse(priceText.Replace(",", "")) * decimal.Parse(faceValue.ToString());
                            else if (char.IsNumber(lblLimitUp.Text, 0))
                                total = decimal.Parse(_shrs) * decimal.Parse(lblLimitUp.Text) * decimal.Parse(faceValue.ToString());
                            else
                                total = decimal.Parse(_shrs) * 1 * decimal.Parse(faceValue.ToString());
                        }
                        else if (char.IsNumber(lblLimitUp.Text, 0))
                            total = decimal.Parse(_shrs) * decimal.Parse(lblLimitUp.Text) * decimal.Parse(faceValue.ToString());
                        else
                            total = decimal.Parse(_shrs) * 1 * decimal.Parse(faceValue.ToString());

                        // Example for a shares order: 1000 remaining shares at 12.50 with face
                        // value 1 give a total of 12500. At a commission of 0.002 the fee is
                        // 25.00, and with a shown balance of 1000 and no accrued value,
                        // balancewithfees is 13525.00.
                        decimal Fees = total * decimal.Parse(commPercentage.ToString());
                        Fees = decimal.Parse(Fees.ToString("0.00"));
                        decimal balancewithfees = total + Fees + decimal.Parse(lblBalanceV.Text) + decimal.Parse(accruedFees.ToString());
                        // Floors to two decimals; for example, 13525.678 becomes 13525.67. The
                        // balance label is overwritten only for non-funded orders, because funded
                        // buys are adjusted in the funded block further down.
                        double cvalue = System.Math.Floor(double.Parse(balancewithfees.ToString()) * 100) / 100;

						if (drRow["IsFundedOrder"].ToString() != "Y")
                        {
                        	lblBalanceV.Text = cvalue.ToString("###,###,###.00");
                        }

                        rdoBuy.Checked = true;
                    }
                    // Marks an order as loaded. While _SERIAL_NUMBER is non-empty, the timer tick
                    // skips funGetBalance.
                    _SERIAL_NUMBER = lstOrd.Items[intIndex].SubItems["Sl_No"].Text;
                    cboSharesAmount.Value = decimal.Parse(_shrs);
                    // When Price is empty, or doesn't end in a digit once commas are removed (the
                    // market-price label), the price type is chosen from FixType instead: 1
                    // selects index 1 and 2 selects index 2. Otherwise the numeric price goes into
                    // cboPrice. The length test comes first so that char.IsNumber never sees an
                    // empty string.
                    if (lstOrd.Items[intIndex].SubItems["Price"].Text.Length - 1 < 0 || !char.IsNumber(lstOrd.Items[intIndex].SubItems["Price"].Text.Replace(",", ""), lstOrd.Items[intIndex].SubItems["Price"].Text.Replace(",", "").Length - 1))
                    {
                        if (lstOrd.Items[intIndex].SubItems["FixType"].Text == "1")
                            cboPriceType.SelectedIndex = 1;
                        else if (lstOrd.Items[intIndex].SubItems["FixType"].Text == "2")
                            cboPriceType.SelectedIndex = 2;
                    }
                    else
                    {
                        cboPrice.Value = decimal.Parse(lstOrd.Items[intIndex].SubItems["Price"].Text.Replace(",", ""));
                    }
                    // DC validity is mapped to 0, because the list fill treats the two alike.
                    string validity = lstOrd.Items[intIndex].SubItems["OrderValidity"].Text;
                    if (validity.ToUpper().IndexOf("DC") >= 0)
                        validity = "0";
                    cbOrderValidity.SelectedValue = validity;
                    DateTime dt = new DateTime();

                    // The shown expiry is dd/MM/yyyy and is split on slashes into day, month and
                    // year. If it doesn't split into three parts, dt stays at DateTime's default,
                    // which is below the picker's minimum, so the assignment throws and the catch
                    // leaves the picker unchanged.
                    if (validity == "6")
                    {
                        try
                        {
                            // The users' orders list names its expiry cell "ordValidityDate".
                            string sExpirationDate = (lstOrd.Items[intIndex].SubItems["ExpirationDateTime"] ?? lstOrd.Items[intIndex].SubItems["ordValidityDate"]).Text;
                            string[] arrDate = sExpirationDate.Split(new string[] { "/" }, StringSplitOptions.None);
                            if (arrDate.Length == 3)
                            {
                                dt = new DateTime(int.Parse(arrDate[2]), int.Parse(arrDate[1]), int.Parse(arrDate[0]));
                            }
                            dtpExpirationDate.Value = dt;
                        }
                        catch
                        {

                        }
                    }
                    
                    decimal _Value = 0;

                    // Stop-loss (3) selects price type 2 and stop-limit (4) selects type 3, and
                    // StopPrice is loaded as the trigger; an unparsable StopPrice is ignored.
                    // Stop-limit and limit (2) also load the limit price, which throws to the
                    // outer handler if Price isn't numeric.
                    string fixType = "";
                    if (lstOrd.Items[intIndex].SubItems["FixType"].Text != "")
                    {
                        fixType = lstOrd.Items[intIndex].SubItems["FixType"].Text;
                        if (fixType == "3" || fixType == "4")
                        {
                            if (fixType == "3")
                                cboPriceType.SelectedIndex = 2;
                            else
                                cboPriceType.SelectedIndex = 3;

                            try
                            {
                                _Value = decimal.Parse(lstOrd.Items[intIndex].SubItems["StopPrice"].Text.Replace(",", ""));
                                cboTriggerPrice.Value = _Value;
                            }
                            catch { }

                            if (fixType == "4")
                            {
                                cboPrice.Value = decimal.Parse(lstOrd.Items[intIndex].SubItems["Price"].Text.Replace(",", ""));
                            }
                        }
                        else if (fixType == "2")
                        {
                            cboPrice.Value = decimal.Parse(lstOrd.Items[intIndex].SubItems["Price"].Text.Replace(",", ""));
                        }
                    }
						
                    // Reset on every load so a non-funded order carries no credit change. For a
                    // funded buy, commission is rate times shares times config.strComession, with
                    // a floor of 30. For example, 1000 shares at 10 with 0.002 give 20, raised to
                    // 30, so the holding is 10030. With 50 remaining risk fees and 5000 remaining
                    // fund, TotalCancel is 5080 and is added to the balance, while the 5000 moves
                    // from debt to available credit.
                    UpdateCreditValue = 0;
                    if (_type.ToUpper().IndexOf("BUY") != -1 || _type.IndexOf("ش") != -1)
                    {
						if (drRow["IsFundedOrder"].ToString() == "Y")
                        {
                            string _rate = drRow["ShrPrc"].ToString();
                            decimal cRate = decimal.Parse(_rate.Replace(",", ""));
                            decimal cCommission = cRate * decimal.Parse(_shrs) * decimal.Parse(config.strComession);
                            if (cCommission < 30) cCommission = 30;
                            decimal cCHolding = cRate * decimal.Parse(_shrs) + cCommission;
                            decimal dAvCredit = decimal.Parse(txtAvCredit.Text);
                            decimal dDebt = decimal.Parse(txtDebt.Text);
                            UpdateFundRiskFeesType = drRow["RiskFeesType"].ToString();
                            ExecutedSharesNumber = double.Parse(drRow["ExeShrs"].ToString());
                            decimal RemainingRiskFees = decimal.Parse(drRow["RemainingRiskFees"].ToString());                            
                            decimal RemainingFund = decimal.Parse(drRow["RemainingFund"].ToString());                           
                            decimal TotalCancel = cCHolding + RemainingRiskFees - RemainingFund;

                            // UpdateCreditValue, UpdateFundRiskFeesType and ExecutedSharesNumber
                            // stay set on the form after this method returns.
                            UpdateCreditValue = double.Parse(drRow["RemainingFund"].ToString());
                            lblBalanceV.Text = (decimal.Parse(lblBalanceV.Text) + TotalCancel).ToString("#,#0.00");
                            txtAvCredit.Text = (double.Parse(txtAvCredit.Text) + UpdateCreditValue).ToString("#,#0.00");
                            txtDebt.Text = (double.Parse(txtDebt.Text) - UpdateCreditValue).ToString("#,#0.00");
                        }
                    }

                    // An empty DataRow cell holds DBNull rather than null, so the null test
                    // passes. An empty or non-integer value then fails the parse and leaves
                    // discloseV unchanged.
                    object OrderexeShrs = drRow["DisclosedVolume"];
                    if (OrderexeShrs != null)
                    {
                        try
                        {
                            discloseV.Value = int.Parse(OrderexeShrs.ToString());
                        }
                        catch { }
                    }
                    // Final state for amendment: the panel is titled as an update, the symbol,
                    // share and side controls are locked to the loaded order, and the view is
                    // switched when pnlOrders is docked at the top.
                    lblLimitDown.Visible = true;
                    lblLimitUp.Visible = true;
                    orderLoaded = true;
                    pnlColored.Text = config.OutLangData("pnlColored") + " - " + config.OutLangData("Update");
                    pnlCompanies.Enabled = false;
                    cboSymbel.Enabled = false;
                    cboShare.Enabled = false;
                    rdoSell.Enabled = false;
                    rdoBuy.Enabled = false;
                    pnlColored.Enabled = true;
                    if (pnlOrders.Dock == DockStyle.Top)
                        ChangePnlView();

                    changeOrderType(false);
                    cboSharesAmount.Focus();
                    this.Update();
                    this.Refresh();
                }
            }
            catch (Exception ex)
            {
                // orderLoaded is still false here, so callers stop, but controls set before the
                // failure keep their new values.
                MessageBox.Show(ex.Message + "\n\n" + ex.StackTrace);
            }
            return orderLoaded;
        }
        
        /// <summary>
        /// Opens frmPortfolio modelessly in NotMulty mode for the current NIN and name, passing the
        /// colour label and the shown balance.
        /// </summary>
        private void lnkPortfolio_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            frmPortfolio frm = new frmPortfolio(config, "NotMulty"
                , cboNinNum.Text
                , cboName.Text
                , _LOGIN_DATE
                , lblColor.Text
                , lblBalanceV.Text);
            frm.Show();
        }

        /// <summary>
        /// Opens the same form in Multy mode with no client, so an empty NIN and name are passed.
        /// </summary>
        private void lblFollowedCustomer_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            frmPortfolio frm = new frmPortfolio(config, "Multy"
                , ""
                , ""
                , _LOGIN_DATE
                , lblColor.Text, lblBalanceV.Text);
            frm.Show();
        }

        /// <summary>
        /// Same body as lnkPortfolio_LinkClicked.
        /// </summary>
        private void lnkPortfolio_LinkClicked_1(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            frmPortfolio frm = new frmPortfolio(config, "NotMulty"
                , cboNinNum.Text
                , cboName.Text
                , _LOGIN_DATE
                , lblColor.Text
                , lblBalanceV.Text);
            frm.Show();
        }

        /// <summary>
        /// Same body as lblFollowedCustomer_LinkClicked.
        /// </summary>
        private void lblFollowedCustomer_LinkClicked_1(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            frmPortfolio frm = new frmPortfolio(config, "Multy"
                , ""
                , ""
                , _LOGIN_DATE
                , lblColor.Text, lblBalanceV.Text);
            frm.Show();
        }

        /// <summary>
        /// Amends the single selected order of the visible tab. Zero or several selections get
        /// MSG5, a disabled pnlOrder or an empty list returns silently, and a load refused by
        /// funSelectOrder stops here. Errors are swallowed.
        /// </summary>
        private void mnuAmendListedOrder_Click(object sender, System.EventArgs e)
        {
            try
            {
                ListView lstOrd = null;
                if (tabOrders.SelectedIndex == 0)
                    lstOrd = this.lstOrders;
                else
                    lstOrd = this.lstOrdersByUser;

                if (lstOrd.SelectedIndices.Count != 1)
                {
                    MessageBox.Show(config.OutLangData("MSG5"));
                    return;
                }

                if (pnlOrder.Enabled == false || lstOrd.Items.Count == 0)
                {
                    return;
                }

                if (lstOrd.SelectedIndices.Count > 0)
                    if (funSelectOrder(lstOrd.SelectedIndices[0]) == false)
                        return;

                cboSymbel.Enabled = false;
                cboShare.Enabled = false;
                pnlColored.Enabled = true;
                cboSharesAmount.Focus();
            }
            catch
            {
            }
        }

        /// <summary>
        /// With exactly one selection, the order is first loaded through funSelectOrder, which must
        /// succeed, and funCancelOrder then acts on it. With several, nothing is loaded and their
        /// serial numbers go to frmMultyCancelConfirm. In both cases the balance is refreshed and
        /// focus returns to the list; errors are swallowed.
        /// </summary>
        private void FunCancelOrder()
        {
            if (MONITOR_USER == true)
            {
                MessageBox.Show(config.OutLangData("MSG9"));
                return;
            }

            try
            {
                ListView lstOrd = null;

                if (tabOrders.SelectedIndex == 0)
                    lstOrd = this.lstOrders;
                else
                    lstOrd = this.lstOrdersByUser;

                if (pnlOrder.Enabled == false || lstOrd.Items.Count == 0)
                {
                    MessageBox.Show(config.OutLangData("MSG6"), config.OutLangData("MSG7"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                if (lstOrd.SelectedIndices.Count == 1)
                {
                    if (funSelectOrder(lstOrd.SelectedIndices[0]) == false)
                        return;
                }
                if (lstOrd.SelectedIndices.Count == 0)
                {
                    MessageBox.Show(config.OutLangData("MSG6"), config.OutLangData("MSG7"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                cboSymbel.Enabled = false;
                cboShare.Enabled = false;
                pnlColored.Enabled = true;

                // pnlOrder is checked again here because the load runs between the two checks.
                if (pnlOrder.Enabled == false)
                    return;

                if (lstOrd.SelectedIndices.Count == 1)
                {
                    funCancelOrder();
                }
                else
                {
                    ListViewItem[] selectedItems = new ListViewItem[lstOrd.SelectedItems.Count];
                    string strSequenceOrder = "";

                    // Serial numbers are wrapped one per tag; for example, 101 and 102 give
                    // <SL_NO>101</SL_NO><SL_NO>102</SL_NO>. The cell is found through the index of
                    // the Sl_No column, so the list needs a column keyed Sl_No.
                    for (short i = 0; i < lstOrd.SelectedItems.Count; i++)
                    {
                        //Transfare the selected orders to anothere variable
                        selectedItems[i] = lstOrd.SelectedItems[i];
                        //Transfare the selected orders serial number to another varibale
                        strSequenceOrder += "<SL_NO>";
                        strSequenceOrder += lstOrd.SelectedItems[i].SubItems[lstOrd.Columns["Sl_No"].Index].Text;
                        strSequenceOrder += "</SL_NO>";
                    }
                    frmMultyCancelConfirm fm = new frmMultyCancelConfirm(config, _LOGIN_DATE, selectedItems, strSequenceOrder);
                    fm.ShowDialog();
                }

                funGetBalance();
                lstOrd.Select();

            }
            catch
            {

            }
        }

        private void mnuCancelListedOrder_Click(object sender, System.EventArgs e)
        {
            FunCancelOrder();
        }

        /// <summary>
        /// Opens the status dialog for exactly one selected order. Zero selections get MSG8 and
        /// several get MSG5.
        /// </summary>
        private void FunOrderStatus()
        {
            try
            {
                ListView lstOrd = null;
                string _slNo = "";
                string _Type = "";
                string _Symbol = "";
                // The two lists key their columns differently: lstOrders uses Sl_No, Type and
                // Symbol, while lstOrdersByUser uses ordSLNO, ordType and ordComp. These are
                // column keys looked up through Columns to get an index, not the sub-item names
                // set by the list fill.
                if (tabOrders.SelectedIndex == 0)
                {
                    lstOrd = this.lstOrders;
                    _slNo = "Sl_No";
                    _Type = "Type";
                    _Symbol = "Symbol";
                }
                else
                {
                    lstOrd = this.lstOrdersByUser;
                    _slNo = "ordSLNO";
                    _Type = "ordType";
                    _Symbol = "ordComp";
                }


                if (lstOrd.SelectedIndices.Count < 1)
                {
                    MessageBox.Show(config.OutLangData("MSG8"), config.OutLangData("MSG7"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                else if (lstOrd.SelectedIndices.Count > 1)
                {
                    MessageBox.Show(config.OutLangData("MSG5"));
                    return;
                }

                if (lstOrd.Items.Count == 0)
                {
                    MessageBox.Show(config.OutLangData("MSG8"), config.OutLangData("MSG7"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                getSharedOrders();


                if (lstOrd.SelectedIndices.Count > 0)
                {
                    // The title is a leading space, the type and the symbol; for example, type Buy
                    // and symbol ABC give " Buy ABC". A missing column key throws on .Index and is
                    // swallowed like any other failure.
                    string _id = lstOrd.Items[lstOrd.SelectedIndices[0]].SubItems[lstOrd.Columns[_slNo].Index].Text;
                    string title = " ";
                    title += lstOrd.Items[lstOrd.SelectedIndices[0]].SubItems[lstOrd.Columns[_Type].Index].Text
                        + " " + lstOrd.Items[lstOrd.SelectedIndices[0]].SubItems[lstOrd.Columns[_Symbol].Index].Text;
                    frmOrderStatus frmos = new frmOrderStatus(config, _id, _LOGIN_DATE, title);
                    frmos.ShowDialog();
                }
            }
            catch
            {

            }
        }

        private void mnuListedOrderStatus_Click(object sender, System.EventArgs e)
        {
            FunOrderStatus();
        }

        /// <summary>
        /// Refreshes the list of the visible tab on every tick, then refreshes the balance only
        /// when no order is loaded for amendment. Unlike the refresh button, it ignores pnlColored
        /// and reports errors.
        /// </summary>
        private void tmrRefreshOrders_Tick_1(object sender, System.EventArgs e)
        {
            try
            {
                if (tabOrders.SelectedIndex == 0)
                {
                    funFillOrdersDgd();
                }
                else
                {
                    funFillSecondOrdersDgd();
                }
                if (_SERIAL_NUMBER == "")
                {
                    funGetBalance();
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Ends the whole application, not just this form.
        /// </summary>
        private void mnuTrayExit_Click(object sender, System.EventArgs e)
        {
            Application.Exit();
        }

        private void mnuTrayShow_Click(object sender, System.EventArgs e)
        {
            this.Show();
        }

        /// <summary>
        /// Hiding only makes the form invisible; it stays loaded and can be shown again from the
        /// tray menu.
        /// </summary>
        private void mnuTrayHide_Click(object sender, System.EventArgs e)
        {
            this.Hide();
        }
    }
}
