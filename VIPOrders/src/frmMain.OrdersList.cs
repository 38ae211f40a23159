/*
 * Refreshes the main form's orders list view for the currently selected customer by updating
 * existing items in place instead of rebuilding the list. funFillOrdersDgd asks the server for
 * either active orders or the orders of a chosen date. It stores the result through
 * setSharedOrders and reads it back through getSharedOrders, and both take a lock on the shared
 * field. clearNonExistingOrders then removes items whose serial numbers the server no longer
 * returns, and gives back the remaining serials in view order, so a serial's index there is also
 * its item's index in lstOrders. Matched orders are updated cell by cell, and the rest are
 * appended as new items whose cells are built in column order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using VIPOrders.XML;
using VIPOrders.Common;
using VIPOrders.GUI;
using System.Collections;
using System.Runtime.CompilerServices;
using VIPOrders.BAL;
using System.Resources;
using System.Globalization;

namespace VIPOrders
{
    public partial class frmMain : System.Windows.Forms.Form
    {
        /// <summary>
        /// Removes from lstOrders every item whose serial in existing is missing from newList, and
        /// returns the kept serials in their original order. existing must mirror lstOrders.Items
        /// index for index, because the same i is used for RemoveAt. Walking from the end keeps the
        /// lower indices valid after each removal. Example: existing A,B,C and newList holding A
        /// and C: i=2 keeps C, i=1 removes item 1 (B), i=0 puts A in front, giving A,C, the two
        /// items left in the view.
        /// </summary>
        private List<string> clearNonExistingOrders(List<string> existing, List<string> newList)
        {
            List<string> sortedOrders = new List<string>();

            for (int i = existing.Count - 1; i >= 0; i--)
            {
                if (newList.IndexOf(existing[i]) == -1)
                {
                    //Remove Old orders
                    lstOrders.Items.RemoveAt(i);
                }
                else if (sortedOrders.Count == 0)
                {
                    sortedOrders.Add(existing[i]);
                }
                else
                {
                    // The walk runs bottom to top, so putting each later kept serial at the front
                    // restores top-to-bottom order; existing itself is never changed.
                    sortedOrders.Insert(0, existing[i]);
                }
            }

            return sortedOrders;
        }
        /// <summary>
        /// Replaces the shared orders with the result of orders.Copy(), while holding the lock on
        /// the object the field held on entry.
        /// </summary>
        void setSharedOrders(XMLOrders orders)
        {
            lock (sharedOrders)
            {
                sharedOrders = (XMLOrders) orders.Copy();
            }
        }
        /// <summary>
        /// Returns the result of sharedOrders.Copy(), taken under the same lock that
        /// setSharedOrders uses; the freshly created object is replaced by it.
        /// </summary>
        XMLOrders getSharedOrders()
        {
            XMLOrders orders = new XMLOrders();
            lock (sharedOrders)
            {
                orders = (XMLOrders) sharedOrders.Copy();
            }
            return orders;
        }
        /// <summary>
        /// Fills the orders list view with the orders of the current NIN
        /// </summary>
        private void funFillOrdersDgd()
        {
            try
            {
                BAL.clsOrders objOrders = new BAL.clsOrders();
                String strServerResult = "";
                ArrayList datafromserver = new ArrayList();
                                String NIN = "";
                NIN = config.strCurrentNIN;
                // With no customer selected there is nothing to show, so it returns before the
                // list view is touched.
                if (NIN == "") return;

                // The checked box asks for active day and tomorrow orders with no date filter;
                // otherwise the next call asks for the orders of one date.
                if (chkActiveOrders.Checked)
                {
                    datafromserver =
                       objOrders.GetOrder(this.config,config.MSG_GET_ORDERS, config.MSG_GET_DAY_TOM_ORDERS,
                            "", "", NIN, config._VERSION_NUMBER,_LOGIN_DATE,true);
                }
                else
                {
                    // The date from dtpOrdersDate is sent in yyyy-MM-dd form.
                    datafromserver =
                        objOrders.GetOrder(this.config, config.MSG_GET_ORDERS, config.MSG_BY_DATE,
                            dtpOrdersDate.Value.ToString("yyyy-MM-dd"), "", NIN, config._VERSION_NUMBER,_LOGIN_DATE,true);
                }

                // Index 0 of the reply is the result code and index 1 the orders. The orders are
                // stored before the code is checked, so they are shared even when the code is
                // "-1".
                strServerResult = (String)datafromserver[0];
                setSharedOrders((XMLOrders) datafromserver[1]);

                // A "-1" result hides this form and shows frmDisconnect modally with the current
                // filter and selected customer. When the dialog closes, the refresh goes on with
                // whatever the shared orders hold.
                if (strServerResult == "-1")
                {
                    this.Visible = false;
                    frmDisconnect objGUI_ErrorTrans;
                    objGUI_ErrorTrans = new frmDisconnect(config, chkActiveOrders.Checked,
                        cboNinNum.SelectedValue.ToString(),
                        dtpOrdersDate.Value.ToString("yyyy-MM-dd"),_LOGIN_DATE);
                    objGUI_ErrorTrans.ShowDialog();
                    // The login refilled the table the customer boxes are bound to, which leaves Mono's
                    // boxes with no selection: the current customer is selected again.
                    cboNinNum.SelectedValue = config.strCurrentNIN;
                    cboName.SelectedValue = config.strCurrentNIN;
                    cboPhone.SelectedValue = config.strCurrentNIN;
                    // HTTP.Runing is cleared before the form is shown and focused again.
                    config.HTTP.Runing = false;
                    this.Visible = true;
                    Select();
                }

                XMLOrders orders = getSharedOrders();
                // Painting is suspended during the many cell writes; the catch block also calls
                // EndUpdate so an error does not leave the view suspended.
                lstOrders.BeginUpdate();
                // Serial numbers the server returned, in row order.
                List<string> existing_sl_nos = new List<string>();
                for (int i = 0; i < orders.Tables["Orders"].Rows.Count; i++)
                {
                    existing_sl_nos.Add(orders.Tables["Orders"].Rows[i]["SL_NO"].ToString());
                }
                List<string> current_sl_nos = new List<string>();
                // Serial numbers of the items now shown, read from each item's Tag, which the
                // new-order branch below sets to SL_NO.
                for (int i = 0; i < lstOrders.Items.Count; i++)
                {
                    current_sl_nos.Add(lstOrders.Items[i].Tag.ToString());
                }

                // After this call current_sl_nos lines up with lstOrders.Items index for index.
                // Items appended below are not added to it, so every index found in this loop
                // belongs to an item that was already there.
                current_sl_nos = clearNonExistingOrders(current_sl_nos, existing_sl_nos);

                for (short i = 0; i < orders.Tables["Orders"].Rows.Count; i++)
                {
                    bool orderFound = false;
                    DataRow order;
                    string sl_no;
                    int order_index = -1;

                    order = orders.Tables["Orders"].Rows[i] as DataRow;
                    sl_no = order["SL_NO"].ToString();
                    // An index of -1 means the order is not in the view yet and goes to the
                    // new-order branch.
                    order_index = current_sl_nos.IndexOf(sl_no);

                    // Each cell is found through its column's index and written only when its text
                    // differs from the row value.
                    if (order_index != -1)
                    {
                        //Update Status
                        //Status
                        ListViewItem existing_order = lstOrders.Items[order_index];

                        // Share counts are written with group separators through the current
                        // culture, for example 1500 becomes 1,500 where commas are used.
                        if (existing_order.SubItems[lstOrders.Columns["RemShares"].Index].Text != order["RemShrs"].ToString())
                            existing_order.SubItems[lstOrders.Columns["RemShares"].Index].Text = int.Parse(order["RemShrs"].ToString()).ToString("###,###,##0");
                        if (existing_order.SubItems[lstOrders.Columns["ExecShares"].Index].Text != order["ExeShrs"].ToString())
                            existing_order.SubItems[lstOrders.Columns["ExecShares"].Index].Text = int.Parse(order["ExeShrs"].ToString()).ToString("###,###,##0");
                        if (existing_order.SubItems[lstOrders.Columns["Status"].Index].Text != order["StateDesc"].ToString())
                            existing_order.SubItems[lstOrders.Columns["Status"].Index].Text = order["StateDesc"].ToString();

                        // The validity code picks the expiry column text. "0" or "DC" shows the
                        // order date, "6" shows ExpirationDateTime converted from dd-MM-yyyy to
                        // dd/MM/yyyy, and any other code shows "-".
                        if ((order["OrderValidity"].ToString() == "0") || (order["OrderValidity"].ToString() == "DC"))
                        {
                            if (existing_order.SubItems[lstOrders.Columns["ExpirationDateTime"].Index].Text != order["OrdDate"].ToString())
                                existing_order.SubItems[lstOrders.Columns["ExpirationDateTime"].Index].Text = order["OrdDate"].ToString();
                        }
                        else if (order["OrderValidity"].ToString() == "6")
                        {
                            // The comparison swaps dashes for slashes to match the reformatted
                            // date. ParseExact throws on any other shape, which ends the whole
                            // refresh in the outer catch.
                            if (existing_order.SubItems[lstOrders.Columns["ExpirationDateTime"].Index].Text != order["ExpirationDateTime"].ToString().Replace("-", "/"))
                                existing_order.SubItems[lstOrders.Columns["ExpirationDateTime"].Index].Text = DateTime.ParseExact(order["ExpirationDateTime"].ToString(), "dd-MM-yyyy", new System.Globalization.CultureInfo("ar-QA")).ToString("dd/MM/yyyy");
                        }
                        else
                        {
                            // Here the cell is set to "-" whenever its text differs from the raw
                            // ExpirationDateTime value.
                            if (existing_order.SubItems[lstOrders.Columns["ExpirationDateTime"].Index].Text != order["ExpirationDateTime"].ToString())
                                existing_order.SubItems[lstOrders.Columns["ExpirationDateTime"].Index].Text = "-";
                        } 

                        if (existing_order.SubItems[lstOrders.Columns["Time"].Index].Text != order["EntryTime"].ToString())
                            existing_order.SubItems[lstOrders.Columns["Time"].Index].Text = order["EntryTime"].ToString();

                        double _ExeShrs = System.Convert.ToDouble(order["ExeShrs"]);
                        string _Status = order["Status"].ToString();
                        double _ShrsNo = System.Convert.ToDouble(order["ShrsNo"]);
                        double _averagePrice = System.Convert.ToDouble(order["AvgPrice"] != DBNull.Value ? order["AvgPrice"] : "0");
                        double _price = System.Convert.ToDouble(order["ShrPrc"]);
                        double _stopPrice = System.Convert.ToDouble(order["StopPrice"]);

                        string FixType = order["FixType"].ToString();

                        // FixType codes 1 to 4 select the market, limit, stop-loss or stop-limit
                        // text. Any other non-empty code leaves the cell as it was.
                        if (FixType != null && FixType != "")
                        {
                            if (FixType == "1")
                            {
                                existing_order.SubItems[lstOrders.Columns["FixTypeDesc"].Index].Text = config.OutLangData("CBOMarketOrder");
                            }
                            else if (FixType == "2")
                            {
                                existing_order.SubItems[lstOrders.Columns["FixTypeDesc"].Index].Text = config.OutLangData("CBOLimitOrder");
                            }
                            else if (FixType == "3")
                            {
                                existing_order.SubItems[lstOrders.Columns["FixTypeDesc"].Index].Text = config.OutLangData("CBOStopLossOrder");
                            }
                            else if (FixType == "4")
                            {
                                existing_order.SubItems[lstOrders.Columns["FixTypeDesc"].Index].Text = config.OutLangData("CBOStopLimitOrder");
                            }
                        }
                        else
                        {
                            // With no FixType, a MarketPrice of "Y" in any letter case means a
                            // market order and anything else a limit order.
                            if (order["MarketPrice"].ToString().ToUpper() == "Y")
                                existing_order.SubItems[lstOrders.Columns["FixTypeDesc"].Index].Text = config.OutLangData("CBOMarketOrder");
                            else
                                existing_order.SubItems[lstOrders.Columns["FixTypeDesc"].Index].Text = config.OutLangData("CBOLimitOrder");
                        }

                        // The price cell is rewritten when the price it should show differs from
                        // its text, or always when the order is cancelled with nothing executed.
                        // The average price applies when all shares executed, or when the order is
                        // cancelled or closed with some executed; otherwise the order price
                        // applies. Status must equal "CAN", while "CLO" may appear anywhere in it.
                        if ((_ExeShrs == _ShrsNo && existing_order.SubItems[lstOrders.Columns["Price"].Index].Text != _averagePrice.ToString()) || (_Status == "CAN" && _ExeShrs > 0 && existing_order.SubItems[lstOrders.Columns["Price"].Index].Text != _averagePrice.ToString()) || (_Status.IndexOf("CLO") != -1 && _ExeShrs > 0 && existing_order.SubItems[lstOrders.Columns["Price"].Index].Text != _averagePrice.ToString()) || (_ExeShrs != _ShrsNo && _Status != "CAN" && _Status.IndexOf("CLO") == -1 && existing_order.SubItems[lstOrders.Columns["Price"].Index].Text != _price.ToString()) || (_Status == "CAN" && _ExeShrs == 0))
                        {
                            // Market text comes first, for ShrPrc "-1" or MarketPrice "Y".
                            // Example: ShrsNo 1000, ExeShrs 400, Status "CAN", AvgPrice 12.5 and
                            // ShrPrc 13 show 12.50; with ExeShrs 0 the same order shows 13.00.
                            if ((order["ShrPrc"].ToString() == "-1") || (order["MarketPrice"].ToString().ToUpper() == "Y"))
                                existing_order.SubItems[lstOrders.Columns["Price"].Index].Text =
                                    config.OutLangData("MarketPrice");
                            else if (_ExeShrs == _ShrsNo)
                                existing_order.SubItems[lstOrders.Columns["Price"].Index].Text =
                                    _averagePrice.ToString("###,###,###.00");
                            else if (_Status == "CAN" && _ExeShrs > 0)
                                existing_order.SubItems[lstOrders.Columns["Price"].Index].Text =
                                    _averagePrice.ToString("###,###,###.00");
                            else if (_Status.IndexOf("CLO") != -1 && _ExeShrs > 0)
                                existing_order.SubItems[lstOrders.Columns["Price"].Index].Text =
                                    _averagePrice.ToString("###,###,###.00");
                            else
                                existing_order.SubItems[lstOrders.Columns["Price"].Index].Text =
                                    _price.ToString("###,###,###.00");
                        }

                        if (existing_order.SubItems[lstOrders.Columns["SharesNo"].Index].Text != order["ShrsNo"].ToString())
                            existing_order.SubItems[lstOrders.Columns["SharesNo"].Index].Text = int.Parse(order["ShrsNo"].ToString()).ToString("###,###,###");

                        if (existing_order.SubItems[lstOrders.Columns["Type"].Index].Text != order["OrdType"].ToString())
                            existing_order.SubItems[lstOrders.Columns["Type"].Index].Text = order["OrdType"].ToString();

                        if (existing_order.SubItems[lstOrders.Columns["OrderValidityDesc"].Index].Text != order["OrderValidityDesc"].ToString())
                            existing_order.SubItems[lstOrders.Columns["OrderValidityDesc"].Index].Text = order["OrderValidityDesc"].ToString();
                        if (existing_order.SubItems[lstOrders.Columns["OrderValidity"].Index].Text != order["OrderValidity"].ToString())
                            existing_order.SubItems[lstOrders.Columns["OrderValidity"].Index].Text = order["OrderValidity"].ToString();

                        // When no column is keyed DisclosedVolume, the columns are searched from
                        // last to first for one whose Tag is "DisclosedVolume". That column is
                        // given the name, so the next rows and later refreshes find it by key, and
                        // its cell is updated. With no such column the cell is left alone.
                        if (lstOrders.Columns["DisclosedVolume"] != null)
                        {
                            if (existing_order.SubItems[lstOrders.Columns["DisclosedVolume"].Index].Text != order["DisclosedVolume"].ToString())
                                existing_order.SubItems[lstOrders.Columns["DisclosedVolume"].Index].Text = order["DisclosedVolume"].ToString();
                        }
                        else
                        {
                            int columnIndex = 0;
                            columnIndex = lstOrders.Columns.Count - 1;
                            bool columnSet = false;
                            int NewColumnIndex = -1;

                            while(columnIndex >=0 && !columnSet)
                            {
                                if (lstOrders.Columns[columnIndex].Tag.ToString() == "DisclosedVolume")
                                {
                                    lstOrders.Columns[columnIndex].Name = "DisclosedVolume";
                                    NewColumnIndex = columnIndex;
                                    columnSet = true;
                                }
                                columnIndex--;
                            }
                            if (NewColumnIndex != -1)
                            {
                                if (columnSet)
                                {
                                    if (existing_order.SubItems[NewColumnIndex].Text != order["DisclosedVolume"].ToString())
                                        existing_order.SubItems[NewColumnIndex].Text = order["DisclosedVolume"].ToString();
                                }
                            }


                        }

                        // This second expiry cell is found by subitem name, not column index. It
                        // always shows ExpirationDateTime reformatted from dd-MM-yyyy to
                        // dd/MM/yyyy, whatever the validity code.
                        DateTime expirationDate = System.DateTime.Now;
                        try
                        {
                            expirationDate = DateTime.ParseExact(order["ExpirationDateTime"].ToString(), "dd-MM-yyyy", new System.Globalization.CultureInfo("ar-QA"));
                            string dte = expirationDate.ToString("dd/MM/yyyy");
                            // The expiry cell is the subitem named ExpirationDateTime, added
                            // after the columns' cells for items built below.
                            if (existing_order.SubItems["ExpirationDateTime"].Text != dte)
                                existing_order.SubItems["ExpirationDateTime"].Text = dte;
                        }
                        catch
                        {
                            // An empty or differently shaped expiry value makes ParseExact throw,
                            // and the named cell is blanked.
                            existing_order.SubItems["ExpirationDateTime"].Text = "";
                        }


                        // The symbol is CmpCode in English and ArbCode in any other language.
                        if (config.CurrentLanguage == (int)LanguageId.English)
                        {
                            if (existing_order.SubItems[lstOrders.Columns["Symbol"].Index].Text != order["CmpCode"].ToString())
                                existing_order.SubItems[lstOrders.Columns["Symbol"].Index].Text = order["CmpCode"].ToString();
                        }
                        else
                        {
                            if (existing_order.SubItems[lstOrders.Columns["Symbol"].Index].Text != order["ArbCode"].ToString())
                                existing_order.SubItems[lstOrders.Columns["Symbol"].Index].Text = order["ArbCode"].ToString();
                        }
                        if (existing_order.SubItems[lstOrders.Columns["FixType"].Index].Text != order["FixType"].ToString())
                            existing_order.SubItems[lstOrders.Columns["FixType"].Index].Text = order["FixType"].ToString();
                        if (existing_order.SubItems[lstOrders.Columns["StopPrice"].Index].Text != order["StopPrice"].ToString())
                            existing_order.SubItems[lstOrders.Columns["StopPrice"].Index].Text = order["StopPrice"].ToString();

                        // The item turns red when StateDesc contains "CAN" in any letter case, or
                        // contains the Arabic text literal.
                        string orderStatus = order["StateDesc"].ToString();
                        if (orderStatus.ToUpper().IndexOf("CAN") >= 0 || orderStatus.IndexOf("ملغ") >= 0)
                            existing_order.BackColor = Color.Red;

                        orderFound = true;
                        // The item's DataRow cell keeps pointing at the row from this refresh.
                        existing_order.SubItems["DataRow"].Tag = order;
                    }

                    // Orders not already in the view get a new item appended at the end.
                    if (!orderFound)
                    {
                        // The serial is also added to config.ordersSLNO each time an order is
                        // first put into the view.
                        config.ordersSLNO.Add(sl_no);
                        ListViewItem new_order = new ListViewItem(order["Name"].ToString());

                        // The Tag holds the serial, which the next refresh reads back to match
                        // items to server rows.
                        new_order.Tag = sl_no;
                        // Cells are added in the same order as lstOrders' columns, because the
                        // update path finds each cell by its column's index. Reordering either
                        // side makes updates land in the wrong cells. Names are set on the cells
                        // that are also looked up by key.
                        new_order.SubItems.Add(
                            int.Parse(order["RemShrs"].ToString()).ToString("###,###,##0"));
                        new_order.SubItems[new_order.SubItems.Count - 1].Name = "RemShares";
                        new_order.SubItems.Add(
                            int.Parse(order["ExeShrs"].ToString()).ToString("###,###,##0"));
                        new_order.SubItems[new_order.SubItems.Count - 1].Name = "ExecShares";
                        new_order.SubItems.Add(order["StateDesc"].ToString());
                        new_order.SubItems[new_order.SubItems.Count - 1].Name = "Status";

                        // Same expiry rule as the update path: order date for "0" or "DC",
                        // reformatted expiry for "6", "-" otherwise.
                        if ((order["OrderValidity"].ToString() == "0") || (order["OrderValidity"].ToString() == "DC"))
                        {
                            new_order.SubItems.Add(order["OrdDate"].ToString());
                        }
                        else if (order["OrderValidity"].ToString() == "6")
                        {
                            new_order.SubItems.Add(DateTime.ParseExact(order["ExpirationDateTime"].ToString(), "dd-MM-yyyy", new System.Globalization.CultureInfo("ar-QA")).ToString("dd/MM/yyyy"));
                        }
                        else
                        {
                            new_order.SubItems.Add("-");
                        }

                        new_order.SubItems.Add(order["EntryTime"].ToString());
                        new_order.SubItems.Add(order["OrderValidityDesc"].ToString());
                        //Price
                        if ((order["ShrPrc"].ToString() == "-1") || (order["MarketPrice"].ToString().ToUpper() == "Y"))
                            new_order.SubItems.Add(config.OutLangData("MarketPrice"));
                        else
                        {
                            // The price choice mirrors the update path. Fully executed, or
                            // cancelled or closed with some shares executed, shows the average
                            // price; anything else shows the order price.
                            double _ExeShrs = System.Convert.ToDouble(order["ExeShrs"]);
                            string _Status = order["Status"].ToString();
                            double _ShrsNo = System.Convert.ToDouble(order["ShrsNo"]);
                            double _averagePrice = System.Convert.ToDouble(order["AvgPrice"] != DBNull.Value ? order["AvgPrice"] : "0");
                            double _price = System.Convert.ToDouble(order["ShrPrc"]);
                            if (_ExeShrs == _ShrsNo)
                                new_order.SubItems.Add(_averagePrice.ToString("###,###,###.00"));
                            else if (_Status == "CAN" && _ExeShrs > 0)
                                new_order.SubItems.Add(_averagePrice.ToString("###,###,###.00"));
                            else if (_Status.IndexOf("CLO") != -1 && _ExeShrs > 0)
                                new_order.SubItems.Add(_averagePrice.ToString("###,###,###.00"));
                            else
                                new_order.SubItems.Add(_price.ToString("###,###,###.00"));
                        }
                        // The name goes to whichever price cell was just added, market text or a
                        // number.
                        new_order.SubItems[new_order.SubItems.Count - 1].Name = "Price";
                        //Share No.
                        new_order.SubItems.Add(
                            int.Parse(order["ShrsNo"].ToString()).ToString("###,###,###"));
                        //Transaction Symbol
                        if (config.CurrentLanguage == (int)LanguageId.English)
                            new_order.SubItems.Add(order["CmpCode"].ToString());
                        else
                            new_order.SubItems.Add(order["ArbCode"].ToString());
                        new_order.SubItems[new_order.SubItems.Count - 1].Name = "Symbol";
                        //Transaction Type
                        new_order.SubItems.Add(order["OrdType"].ToString());
                        new_order.SubItems[new_order.SubItems.Count - 1].Name = "Type";
                        //SL_NO
                        new_order.SubItems.Add(order["SL_NO"].ToString());
                        new_order.SubItems[new_order.SubItems.Count - 1].Name = "Sl_No";
                        //NIN
                        new_order.SubItems.Add(order["NIN"].ToString());
                        new_order.SubItems[new_order.SubItems.Count - 1].Name = "NIN";
                        //Order Name
                        new_order.SubItems.Add(order["Name"].ToString());
                        new_order.SubItems[new_order.SubItems.Count - 1].Name = "OrdName";
                        //OrderValidity
                        new_order.SubItems.Add(order["OrderValidity"].ToString());
                        new_order.SubItems[new_order.SubItems.Count - 1].Name = "OrderValidity";
                        new_order.SubItems.Add(order["FixType"].ToString());
                        new_order.SubItems[new_order.SubItems.Count - 1].Name = "FixType";

                        double ExpireStopPrice = System.Convert.ToDouble(order["StopPrice"]);
                        string FixType = order["FixType"].ToString();
                        string FixTypeDesc = "";

                        // Same FixType mapping as the update path. An unknown non-empty code
                        // leaves FixTypeDesc empty.
                        if (FixType != null && FixType != "")
                        {
                            if (FixType == "1")
                            {
                                FixTypeDesc = config.OutLangData("CBOMarketOrder");
                            }
                            else if (FixType == "2")
                            {
                                FixTypeDesc = config.OutLangData("CBOLimitOrder");
                            }
                            else if (FixType == "3")
                            {
                                FixTypeDesc = config.OutLangData("CBOStopLossOrder");
                            }
                            else if (FixType == "4")
                            {
                                FixTypeDesc = config.OutLangData("CBOStopLimitOrder");
                            }
                        }
                        else
                        {
                            if (order["MarketPrice"].ToString().ToUpper() == "Y")
                                FixTypeDesc = config.OutLangData("CBOMarketOrder");
                            else
                                FixTypeDesc = config.OutLangData("CBOLimitOrder");
                        }

                        new_order.SubItems.Add(FixTypeDesc);
                        new_order.SubItems[new_order.SubItems.Count - 1].Name = "FixTypeDesc";
                        new_order.SubItems.Add(order["StopPrice"].ToString());
                        new_order.SubItems[new_order.SubItems.Count - 1].Name = "StopPrice";

                        // This named expiry cell is the one the update path reads by name. It is
                        // blank when the value is empty or not in dd-MM-yyyy form.
                        if (order["ExpirationDateTime"].ToString() != "")
                        {
                            try
                            {
                                new_order.SubItems.Add(DateTime.ParseExact(order["ExpirationDateTime"].ToString(), "dd-MM-yyyy", new System.Globalization.CultureInfo("ar-QA")).ToString("dd/MM/yyyy"));
                            }
                            catch
                            {
                                new_order.SubItems.Add("");
                            }
                        }
                        else
                        {
                            new_order.SubItems.Add("");
                        }
                        new_order.SubItems[new_order.SubItems.Count - 1].Name = "ExpirationDateTime";
                        new_order.SubItems.Add(order["DisclosedVolume"].ToString());
                        new_order.SubItems[new_order.SubItems.Count - 1].Name = "DisclosedVolume";
                        // The Tag carries the same marker that the update path looks for on
                        // columns when none is named DisclosedVolume.
                        new_order.SubItems[new_order.SubItems.Count - 1].Tag = "DisclosedVolume";

                        // The background is peach when OrdType contains "S" or the Arabic letter
                        // literal, and Lavender otherwise. The red for cancelled status set next
                        // overrides either.
                        if (order["OrdType"].ToString().LastIndexOf("ب") > -1 || order["OrdType"].ToString().LastIndexOf("S") > -1)
                            new_order.BackColor = Color.FromArgb(255, 224, 192);
                        else
                            new_order.BackColor = System.Drawing.Color.Lavender;

                        string orderStatus = order["StateDesc"].ToString();
                        if (orderStatus.ToUpper().IndexOf("CAN") >= 0 || orderStatus.IndexOf("ملغ") >= 0)
                            new_order.BackColor = Color.Red;

                        // The item is added before its DataRow cell, so that cell ends up last,
                        // after every column's cell.
                        lstOrders.Items.Add(new_order);

                        // The cell's Tag holds the source DataRow, which the update path replaces
                        // on each refresh.
                        ListViewItem.ListViewSubItem dataRow = new_order.SubItems.Add("DataRow");
                        dataRow.Name = "DataRow";
                        dataRow.Tag = order;
                    }
                }

                // Painting resumes only after all removals, updates and additions are done.
                lstOrders.EndUpdate();
                // The first tab's title shows the current customer's name.
                tabOrders.TabPages[0].Text = config.OutLangData("TabPage1") + " - " + config.strCurrentNINName;
            }
            catch (Exception ex)
            {
                //General Exception
               
                lstOrders.EndUpdate();
                // An error stops the refresh at the row where it happened, and later rows are not
                // processed. The message box shows the error text and stack trace.
                MessageBox.Show(ex.Message + "\n\r" + ex.StackTrace);
            }
        }
    }
}
