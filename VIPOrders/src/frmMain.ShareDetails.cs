/*
 * Refreshes the main order form for one listed company. fillLables has clsCompanies load that
 * company's details into the shared config.g_Companies tables. It then reads the first CMPDetails
 * and MarketData rows, sets the market summary and status, and adds or updates the company's row
 * in the lstSharesInfo watchlist, whose rows stay parallel to favList. For the company currently
 * selected, it also shows price limits, recomputes buying capacity through calculateShareCredit
 * and rebuilds four market-depth lists. calculateShareCredit uses calculateFundAmount and a
 * commission rule, funFillCompaniesDgd binds the Companies table to the pickers and grid, and
 * funNewOrder resets the order panel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using VIPOrders.Common;
using VIPOrders.BAL;


namespace VIPOrders
{
    public partial class frmMain : System.Windows.Forms.Form
    {

        /// <summary>
        /// Synchronized on an instance method makes each call hold the lock on this form for its
        /// whole run, so overlapping calls, for example from a timer and a user action, run one at
        /// a time. The inner locks on the list views are taken while that lock is already held.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private void fillLables(string strCompanyCode)
        {
            // Each of the three blocks below has its own catch that reports the exception in a
            // message box and lets the next block run with whatever values were read so far. This
            // outer catch only sees failures outside those blocks.
            try
            {
                // An empty code returns at once, before any fetch or control update.
                if (strCompanyCode == "") return;
                // bCurrentInfo gates block 3. Only the company selected in the order panel gets
                // limits, buying capacity and market depth refreshed; any other company only
                // updates its watchlist row.
                bool bCurrentInfo = false;
                if (config.strCurrentCompany == strCompanyCode )
                    bCurrentInfo = true;
                
                // objComp fills config.g_Companies, the DataSet that every later step reads, and
                // is reused below for the market-depth fetch.
                clsCompanies objComp = new clsCompanies();
                
                //Get company Data CMPDetials(tbl).
                try
                {
                    // After a failed detail fetch the tables still hold the last share's data,
                    // so nothing is refreshed for this code.
                    objComp.getCompaniesDetails(config, strCompanyCode, true);
                }
                catch (System.Exception)
                {

                   
                    return;
                }

                string LimitUp = "";
                string LimitDown = "";
                // Found and foundInd carry the watchlist lookup from block 1 into blocks 2 and 3.
                // Until block 1 sets them they mean "not in the list" and row 0.
                bool Found = false;
                Int16 foundInd = 0;

                string strChanVal = "";
                string strChanPer = "";
                string strHigPric = "";
                string strLowPric = "";
                string strColor = "";
                string strAskPric = "";
                string strBPric = "";
                string strClosPic = "";
                string strToVol = "";
                string strLTrd = "";
                string strMarStat = "";
                string strChangeSignPr = "";
                string strChangePerc = "";
                string strSucessOrdNum = "";
                string strTotAmount = "";
                string shortCode = null; //Arabic or English code
                Font fntValue = new Font("Arial", (float)8.5, FontStyle.Regular, GraphicsUnit.Point, ((byte)(178)));
                // cbColor is the back colour given to an unchanged cell in the update branch of
                // block 2.
                Color cbColor = Color.Black;
                
  
                try
                {
                    // Only the first CMPDetails row is read. With no rows, every value stays
                    // empty, Found stays false and the market-data labels are left untouched. The
                    // MarketData reads inside also take that table's first row.
                    if (config.g_Companies.Tables["CMPDetails"].Rows.Count > 0)
                    {
                        string noLmtUp = config.g_Companies.Tables["CMPDetails"].Rows[0]["NoLimit"].ToString();
                        LimitUp = config.g_Companies.Tables["CMPDetails"].Rows[0]["LimmitUp"].ToString();
                        LimitDown = config.g_Companies.Tables["CMPDetails"].Rows[0]["LimmitDown"].ToString();
                        // Unless the NoLimit flag is "n" in any case, a limit of exactly "0" is
                        // replaced by the localized no-limit text. With the flag "n", a zero limit
                        // is shown as 0.
                        if (noLmtUp.ToLower() != "n")
                        {
                            if (LimitUp == "0")
                                LimitUp = config.OutLangData("NoLimit");

                            if (LimitDown == "0")
                                LimitDown = config.OutLangData("NoLimit");
                        }

                        strChanVal = config.g_Companies.Tables["CMPDetails"].Rows[0]["ChangeValue"].ToString();
                        strChanPer = config.g_Companies.Tables["CMPDetails"].Rows[0]["ChangePerc"].ToString();
                        strHigPric = config.g_Companies.Tables["CMPDetails"].Rows[0]["HighPrice"].ToString();
                        strLowPric = config.g_Companies.Tables["CMPDetails"].Rows[0]["LowPrice"].ToString();
                        strColor = config.g_Companies.Tables["CMPDetails"].Rows[0]["COLOR"].ToString();
                        strAskPric = config.g_Companies.Tables["CMPDetails"].Rows[0]["AskPrc"].ToString();
                        strBPric = config.g_Companies.Tables["CMPDetails"].Rows[0]["BPrc"].ToString();
                        strClosPic = config.g_Companies.Tables["CMPDetails"].Rows[0]["CloPrc"].ToString();
                        strToVol = config.g_Companies.Tables["CMPDetails"].Rows[0]["TotVol"].ToString();
                        strLTrd = config.g_Companies.Tables["CMPDetails"].Rows[0]["LstTrd"].ToString();
                        strMarStat = config.g_Companies.Tables["MarketData"].Rows[0]["MarState"].ToString();

                        strChangeSignPr = config.g_Companies.Tables["MarketData"].Rows[0]["ChangePercSign"].ToString();
                        strChangePerc = config.g_Companies.Tables["MarketData"].Rows[0]["ChangePerc"].ToString();
                        strSucessOrdNum = config.g_Companies.Tables["MarketData"].Rows[0]["SucessOrdersNum"].ToString();
                        strTotAmount = config.g_Companies.Tables["MarketData"].Rows[0]["TotalMarketAmount"].ToString();
                        
                        string strMarketIndicator = config.g_Companies.Tables["MarketData"].Rows[0]["MarketIndicator"].ToString();
                        string strTotalShares = config.g_Companies.Tables["MarketData"].Rows[0]["SharesNumber"].ToString();
                        
                        lblChanePerV.Text = strChangePerc;
                        lblChangePerSignV.Text = strChangeSignPr;
                        // The sign alone picks the colour: "-" gives red, "+" gives green, and
                        // anything else, including empty, gives green-yellow.
                        if (strChangeSignPr == "-")
                        {
                            lblChangePerSignV.ForeColor = System.Drawing.Color.Red;
                        }
                        else if (strChangeSignPr == "+")
                        {
                            lblChangePerSignV.ForeColor = System.Drawing.Color.Green;
                        }
                        else
                        {
                            lblChangePerSignV.ForeColor = System.Drawing.Color.GreenYellow;
                        }

                        // The amount is parsed as a double and regrouped with thousand separators;
                        // under an English culture "1234567" becomes "1,234,567". The order count
                        // is reparsed only to normalise its text, so "15.0" becomes "15".
                        lblTotValV.Text = double.Parse(strTotAmount).ToString("###,###,###,###");
                        lblOrderNumV.Text = double.Parse(strSucessOrdNum).ToString();

                        // Market state is matched case-insensitively in this order: "open",
                        // "close", any text containing "tal", "clca" or "clau", then everything
                        // else as pre-open. Each case sets the status colour, its localized label
                        // and the code kept in currentMarketStatus.
                        if (strMarStat.ToLower() == "open")
                        {
                            lblColor.BackColor = System.Drawing.Color.Green;
                            lblColor.Text = config.OutLangData("lblColorOpen");
                            currentMarketStatus = "602";
                            // Only the open state starts tmrPrices; the other states leave the
                            // timer as it is.
                            tmrPrices.Start();
                        }

                        else if (strMarStat.ToLower() == "close")
                        {
                            lblColor.BackColor = System.Drawing.Color.Red;
                            lblColor.Text = config.OutLangData("lblColorClose");
                            currentMarketStatus = "604";
                        }
                        else if (strMarStat.ToLower().IndexOf("tal") >= 0)
                        {

                            // A state containing "tal" uses the open colour but gets its own label
                            // and code.
                            lblColor.BackColor = System.Drawing.Color.Green;
                            lblColor.Text = config.OutLangData("lblColorTal");
                            currentMarketStatus = "606";
                        }
                        else if (strMarStat.ToLower() == "clca" || strMarStat.ToLower() == "clau")
                        {
                            lblColor.BackColor = System.Drawing.Color.GreenYellow;
                            lblColor.Text = config.OutLangData("lblColorCLCA");
                            currentMarketStatus = "607";
                        }
                        else
                        {
                            lblColor.BackColor = System.Drawing.Color.GreenYellow;
                            lblColor.Text = config.OutLangData("lblColorPreOpen");
                            currentMarketStatus = "601";
                        }
                        // Both figures pass through double to drop trailing zeros, so "100.00"
                        // becomes "100". The tooltip then puts the indicator and the share count
                        // on separate lines with a blank line between.
                        strMarketIndicator = double.Parse(strMarketIndicator).ToString();
                        strTotalShares = double.Parse(strTotalShares).ToString();
                        toolTip1.SetToolTip(grpMarketData, config.OutLangData("MarketIndicator") + ":                     " + strMarketIndicator + "\n\n" + config.OutLangData("TotalSharesNumber")  +" :     " + strTotalShares);
                        
                        string strAcceptMar = config.g_Companies.Tables["CMPDetails"].Rows[0]["AcceptMar"].ToString();
                        
                        // Apostrophes in the code are doubled so the DataTable filter stays a
                        // valid literal; A'B gives CompCode='A''B'. Exactly one match supplies the
                        // display code in the current language (CompCode for English, CMPArabCode
                        // otherwise). Zero or several matches fall back to the raw code.
                        DataRow[] drCounpnyArr = config.g_Companies.Tables["Companies"].Select("CompCode='" + strCompanyCode.Replace("'", "''") + "'");
                        if (drCounpnyArr.Length == 1)
                        {
                            if (config.CurrentLanguage == (int)LanguageId.English)//Eng
                                shortCode = drCounpnyArr[0]["CompCode"].ToString();
                            else
                                shortCode = drCounpnyArr[0]["CMPArabCode"].ToString();
                        }
                        else
                        {
                            shortCode = strCompanyCode;
                        }
                        // favList holds company codes in the same order as the watchlist rows, so
                        // its index doubles as the row index used in blocks 2 and 3. Parsing the
                        // index text only narrows it to Int16.
                        if (favList.Contains(strCompanyCode))
                        {
                            Found = true;
                            foundInd = short.Parse(favList.IndexOf(strCompanyCode).ToString());

                        }
                    }
                   
                    

                }
                catch (System.Exception eb11)
                {
                    // A block 1 failure is reported and the method carries on, so block 2 works
                    // with whatever fields were read before the failure.
                    MessageBox.Show("error in block 1: "+ eb11.Message +"\n"+ eb11.StackTrace);
                }
                try
                {
                    // The watchlist is changed inside a lock on the list view object, which
                    // excludes any other code that locks the same object while rows are added,
                    // removed or edited.
                    lock (lstSharesInfo)
                    {
                        // A share not yet in favList gets a new row with a fixed layout: 0 empty,
                        // 1 total volume, 2 last trade, 3 close price, 4 change percent, 5 change
                        // value, 6 bid, 7 ask, 8 display code, 9 company code. The update branch
                        // reads these positions back by number, so their order here must not
                        // change.
                        if (Found == false)
                        {
                            ListViewItem objNinItem = new ListViewItem("");
                            objNinItem.SubItems.Add(strToVol);
                            // An empty last trade is treated as "0" before decimal parsing; the
                            // ask and bid below get the same treatment.
                            objNinItem.SubItems.Add(decimal.Parse(strLTrd == "" ? "0" : strLTrd).ToString());
                            objNinItem.SubItems.Add(strClosPic);
                            objNinItem.SubItems.Add(strChanPer);
                            objNinItem.SubItems.Add(strChanVal);

                            decimal strTmpAsk = decimal.Parse(strAskPric == "" ? "0" : strAskPric);
                            decimal strTmpBid = decimal.Parse(strBPric == "" ? "0" : strBPric);
                            // A negative bid or ask is shown as the market-price marker instead of
                            // the number: "MP" in English and an Arabic label otherwise.
                            if (strTmpBid < 0)
                            {
                                if (config.CurrentLanguage == (int)LanguageId.English)
                                {//eng
                                    objNinItem.SubItems.Add("MP");
                                }
                                else
                                {
                                    objNinItem.SubItems.Add("س.س");
                                }
                            }
                            else
                            {
                                objNinItem.SubItems.Add(strTmpBid.ToString());
                            }
                            if (strTmpAsk < 0)
                            {
                                if (config.CurrentLanguage == (int)LanguageId.English)
                                {//eng
                                    objNinItem.SubItems.Add("MP");
                                }
                                else
                                {
                                    objNinItem.SubItems.Add("س.س");
                                }
                            }
                            else
                            {
                                objNinItem.SubItems.Add(strTmpAsk.ToString());
                            }
                            objNinItem.SubItems.Add(shortCode);
                            objNinItem.SubItems.Add(strCompanyCode);
                            // The row colour follows the COLOR field. Any "-" gives light red
                            // (255,102,102), otherwise any "+" gives green (0,255,0), otherwise
                            // orange (255,159,64). Because "-" is tested first, a value holding
                            // both signs turns red.
                            if (strColor.ToLower().IndexOf("-") > -1)
                            {
                                objNinItem.BackColor = System.Drawing.Color.FromArgb(((byte)(255)), ((byte)(102)), ((byte)(102)));
                            }
                            else
                                if (strColor.ToLower().IndexOf("+") > -1)
                                {
                                    objNinItem.BackColor = System.Drawing.Color.FromArgb(((byte)(0)), ((byte)(255)), ((byte)(0)));
                                }
                                else
                                {
                                    objNinItem.BackColor = System.Drawing.Color.FromArgb(((byte)(255)), ((byte)(159)), ((byte)(64)));
                                }
                            // BeginUpdate and EndUpdate suspend repainting while rows are removed
                            // and added.
                            lstSharesInfo.BeginUpdate();
                            // The watchlist holds at most five rows. When it is full, the last row
                            // and the last favList entry are dropped before the new share is
                            // appended, keeping both lists the same length and order. An exception
                            // from RemoveAt on favList is ignored by the empty catch.
                            if (lstSharesInfo.Items.Count == 5)//maxFavs
                            {
                                lstSharesInfo.Items.RemoveAt(lstSharesInfo.Items.Count - 1);
                                try
                                {
                                    favList.RemoveAt(favList.Count - 1);
                                }
                                catch (System.Exception)
                                {
                                    
                                    
                                }
                            }
                            lstSharesInfo.Items.Add(objNinItem);
                            // foundInd now points at the appended row so block 3 can select it.
                            foundInd = (Int16)objNinItem.Index;
                            favList.Add(strCompanyCode);
                            // For a new row refreshFavourites is passed true and -1; the update
                            // branch instead passes false and the existing row index.
                            refreshFavourites(strCompanyCode, true, -1, false);
                            lstSharesInfo.EndUpdate();
                        }
                        else
                        {
                            // For a share already listed, each cell is rewritten only when its
                            // text differs. An unchanged cell instead gets cbColor as its back
                            // colour.
                            lstSharesInfo.BeginUpdate();
                            if (lstSharesInfo.Items[foundInd].SubItems[9].Text != strCompanyCode)//code
                            {
                                lstSharesInfo.Items[foundInd].SubItems[9].Text = strCompanyCode;
                            }
                            if (lstSharesInfo.Items[foundInd].SubItems[8].Text != shortCode)//shortCode
                            { 
                                lstSharesInfo.Items[foundInd].SubItems[8].Text = shortCode;
                            }

                            // Change value is compared in its decimal-parsed form, while change
                            // percent below is compared as raw text.
                            if (lstSharesInfo.Items[foundInd].SubItems[5].Text != decimal.Parse(strChanVal).ToString())
                            {
                                lstSharesInfo.Items[foundInd].SubItems[5].Text = decimal.Parse(strChanVal).ToString();
                            }
                            else
                            {
                                lstSharesInfo.Items[foundInd].SubItems[5].BackColor = cbColor;
                            }

                            // Ask and bid are parsed, with empty treated as 0, and any result
                            // containing "-" becomes the market-price marker before the
                            // comparison. This matches what the new-row branch stores, so "-1"
                            // becomes "MP" in English.
                            string strAsk = decimal.Parse(strAskPric == "" ? "0" : strAskPric).ToString();
                            if (strAsk.IndexOf("-") >= 0)
                            {
                                if (config.CurrentLanguage == (int)LanguageId.English)
                                {//eng
                                    strAsk = "MP";
                                }
                                else
                                {
                                    strAsk = "س.س";
                                }
                            }
                            if (lstSharesInfo.Items[foundInd].SubItems[7].Text != strAsk )
                            {
                                lstSharesInfo.Items[foundInd].SubItems[7].Text = strAsk;
                            }
                            else
                            {
                                lstSharesInfo.Items[foundInd].SubItems[7].BackColor = cbColor;
                            }
                            if (lstSharesInfo.Items[foundInd].SubItems[4].Text != strChanPer)
                            {
                                lstSharesInfo.Items[foundInd].SubItems[4].Text = strChanPer;
                            }
                            else
                            {
                                lstSharesInfo.Items[foundInd].SubItems[4].BackColor = cbColor;
                            }
                            string strBic = decimal.Parse(strBPric == "" ? "0" : strBPric).ToString();
                            if (strBic.IndexOf("-") >= 0)
                            {
                                if (config.CurrentLanguage == (int)LanguageId.English)
                                {//eng
                                    strBic = "MP";
                                }
                                else
                                {
                                    strBic = "س.س";
                                }
                            }
                            if (lstSharesInfo.Items[foundInd].SubItems[6].Text != strBic)
                            {
                                lstSharesInfo.Items[foundInd].SubItems[6].Text = strBic;
                            }
                            else
                            {
                                lstSharesInfo.Items[foundInd].SubItems[6].BackColor = cbColor;
                            }
                            // favTotalVolumeIndex, favClosePriceIndex and favLastPriceIndex must
                            // name positions 1, 3 and 2 of the layout built in the new-row branch.
                            if (lstSharesInfo.Items[foundInd].SubItems[favTotalVolumeIndex].Text != strToVol)
                            {
                                lstSharesInfo.Items[foundInd].SubItems[favTotalVolumeIndex].Text = strToVol;
                            }
                            else
                            {
                                lstSharesInfo.Items[foundInd].SubItems[favTotalVolumeIndex].BackColor = cbColor;
                            }
                            // Close price is written unconditionally, so it never gets the
                            // unchanged colour.
                            lstSharesInfo.Items[foundInd].SubItems[favClosePriceIndex].Text = strClosPic;

                            // As in the new-row branch, an empty last trade is shown as "0".
                            if (lstSharesInfo.Items[foundInd].SubItems[favLastPriceIndex].Text != decimal.Parse(strLTrd == "" ? "0" : strLTrd).ToString())
                            {
                                lstSharesInfo.Items[foundInd].SubItems[favLastPriceIndex].Text = decimal.Parse(strLTrd == "" ? "0" : strLTrd).ToString();
                            }
                            else
                            {
                                lstSharesInfo.Items[foundInd].SubItems[favLastPriceIndex].BackColor = cbColor;
                            }



                            // The same COLOR rule as for new rows is applied to the existing row.
                            if (strColor.ToLower().IndexOf("-") > -1)
                            {
                                lstSharesInfo.Items[foundInd].BackColor = System.Drawing.Color.FromArgb(((byte)(255)), ((byte)(102)), ((byte)(102)));
                            }
                            else
                                if (strColor.ToLower().IndexOf("+") > -1)
                                {
                                    lstSharesInfo.Items[foundInd].BackColor = System.Drawing.Color.FromArgb(((byte)(0)), ((byte)(255)), ((byte)(0)));
                                }
                                else
                                {
                                    lstSharesInfo.Items[foundInd].BackColor = System.Drawing.Color.FromArgb(((byte)(255)), ((byte)(159)), ((byte)(64)));
                                }

                            refreshFavourites(strCompanyCode, false, foundInd, false);
                            lstSharesInfo.EndUpdate();
                        }
                    }
                }
                catch (System.Exception eb12)
                {
                    MessageBox.Show("error in block 2: " + eb12.Message + "\n" + eb12.StackTrace);
                }

                try
                {
                    // Everything in this block runs only for the selected company. The lock on the
                    // group box excludes other code that locks the same control while the depth
                    // lists are rebuilt.
                    lock (grpMarketDepth)
                    {
                        if (bCurrentInfo)
                        {
                            // The caption joins the localized title with the share name shown in
                            // cboShare.
                            grpMarketDepth.Text = config.OutLangData("grpMarketDepth") + " - " + cboShare.Text;
                            // This assumes the current share is in the watchlist; foundInd is its
                            // row, also for a share just appended by the block above.
                            lstSharesInfo.Items[foundInd].Selected = true;
                            // Limits, day high and low, and buying capacity are shown only when a
                            // symbol is picked with a bound value. Otherwise those labels keep
                            // their previous text.
                            if (cboSymbel.Text != "" && cboSymbel.SelectedValue != null)
                            {
                                lblLimitUp.Text = LimitUp;
                                lblLimitDown.Text = LimitDown;
                                lblLowPriceV.Text = strLowPric;
                                lblMaxPriceV.Text = strHigPric;
                                calculateShareCredit();
                            }
                            try
                            {
                                // A failed depth fetch is reported, and the lists are still
                                // rebuilt from the depth tables as they stand. Each call empties
                                // those tables at its end, so after a failure they hold no rows
                                // unless something else filled them.
                                objComp.getMarketDepth(config, strCompanyCode);
                            }
                            catch (System.Exception eb13)
                            {
                                MessageBox.Show("Error in " + eb13.Message + " \n" + eb13.StackTrace);
                            }

                            Int16 ind = 0;

                            // All four depth lists are cleared first because every item below is
                            // appended.
                            lstMarketPriceBuy.Items.Clear();
                            lstMarketPriceBid.Items.Clear();
                            lstMarketOrderBuy.Items.Clear();
                            lstMarketOrderBid.Items.Clear();

                            // dAvg is the running total volume and dSum the running sum of price
                            // times volume. The average shown is dSum / dAvg rounded to two
                            // places.
                            decimal dAvg = 0;
                            decimal dSum = 0;//Sum of quantity*price, will be used to get average MarketPrice
                            // drCompany supplies the last trade used to value market-price rows.
                            // It is looked up once and shared by all four tables.
                            DataRow[] drCompany = config.g_Companies.Tables["CMPDetails"].Select("CompCode='" + strCompanyCode.Replace("'", "''") + "'");
                            
                            ind = 0;
                            
                            // Each depth row shows its price rounded to two places and its volume.
                            // A negative price marks a market-price order: it is shown as the
                            // marker and, when the share has a non-empty last trade, valued at
                            // that last trade in the weighted sum. Otherwise its own negative
                            // price is used.
                            for (ind = 0; ind < config.g_Companies.Tables["MarketPriceBuy"].Rows.Count; ind++)
                            {
                                ListViewItem objOrderBuyItem = new ListViewItem("");
                                string strPrice = Math.Round(decimal.Parse(config.g_Companies.Tables["MarketPriceBuy"].Rows[ind]["Price"].ToString()),2).ToString();
                                string strPriceCalc = config.g_Companies.Tables["MarketPriceBuy"].Rows[ind]["Price"].ToString();
                                if (strPrice.IndexOf("-") >= 0)
                                {
                                    if (config.CurrentLanguage == (int)LanguageId.English)
                                    {//eng
                                        strPrice = "MP";
                                    }
                                    else
                                    {
                                        strPrice = "س.س";
                                    }
                                    if (drCompany != null && drCompany.Length > 0)
                                    {
                                        string strLastTrade = drCompany[0]["LstTrd"].ToString();
                                        if (strLastTrade != null && strLastTrade != "")
                                            strPriceCalc = strLastTrade;
                                    }
                                }
                                
                                objOrderBuyItem.SubItems.Add(strPrice);
                                objOrderBuyItem.SubItems.Add(config.g_Companies.Tables["MarketPriceBuy"].Rows[ind]["Volum"].ToString());
                                dAvg += decimal.Parse(config.g_Companies.Tables["MarketPriceBuy"].Rows[ind]["Volum"].ToString());
                                // Worked example: rows 10.00 x 100 and 12.00 x 300 give dSum 4600
                                // and dAvg 400, so the summary row shows an average of 11.5 and a
                                // total of 400. A market-price row of -1 x 200 with last trade 11
                                // would add 2200 to dSum and 200 to dAvg.
                                dSum += decimal.Parse(strPriceCalc == "" ? "0" : strPriceCalc) * decimal.Parse(config.g_Companies.Tables["MarketPriceBuy"].Rows[ind]["Volum"].ToString());
                                lstMarketPriceBuy.Items.Add(objOrderBuyItem);
                            }
                            // After the data rows come a tinted title row with the localized
                            // Average and Total captions, then the row that holds the values.
                            ListViewItem objOrderBuyItem1_title = new ListViewItem("");
                            objOrderBuyItem1_title.SubItems.Add(config.OutLangData("Average"));
                            objOrderBuyItem1_title.SubItems.Add(config.OutLangData("Total"));
                            objOrderBuyItem1_title.BackColor = System.Drawing.Color.FromArgb(((byte)(255)), ((byte)(224)), ((byte)(192))); 
                            lstMarketPriceBuy.Items.Add(objOrderBuyItem1_title);
                            ListViewItem objOrderBuyItem1 = new ListViewItem("");
                            // With no volume the average is skipped to avoid dividing by zero, and
                            // shown as 0.0 beside the zero total, as in the other tables.
                            if (dAvg > 0)
                            {
                                objOrderBuyItem1.SubItems.Add(Math.Round(dSum / dAvg, 2).ToString());
                                objOrderBuyItem1.SubItems.Add(dAvg.ToString());
                                lstMarketPriceBuy.Items.Add(objOrderBuyItem1);
                            }
                            else
                            {
                                objOrderBuyItem1.SubItems.Add("0.0");
                                objOrderBuyItem1.SubItems.Add(dAvg.ToString());
                                lstMarketPriceBuy.Items.Add(objOrderBuyItem1);
                            }


                            // Both accumulators are reset so each table's average covers only its
                            // own rows.
                            dAvg = 0;
                            dSum = 0;

                            ind = 0;

                            // The sell-price table follows the same steps into lstMarketPriceBid,
                            // with a lavender title row.
                            for (ind = 0; ind < config.g_Companies.Tables["MarketPriceSell"].Rows.Count; ind++)
                            {
                                ListViewItem objOrderSellItem = new ListViewItem("");
                                string strPrice = Math.Round(decimal.Parse(config.g_Companies.Tables["MarketPriceSell"].Rows[ind]["Price"].ToString()), 2).ToString();
                                string strPriceCalc = config.g_Companies.Tables["MarketPriceSell"].Rows[ind]["Price"].ToString();
                                if (strPrice.IndexOf("-") >= 0)
                                {
                                    if (config.CurrentLanguage == (int)LanguageId.English)
                                    {//eng
                                        strPrice = "MP";
                                    }
                                    else
                                    {
                                        strPrice = "س.س";
                                    }
                                    if (drCompany != null && drCompany.Length > 0)
                                    {
                                        string strLastTrade = drCompany[0]["LstTrd"].ToString();
                                        if (strLastTrade != null && strLastTrade != "")
                                            strPriceCalc = strLastTrade;
                                    }
                                    
                                    
                                }
                                objOrderSellItem.SubItems.Add(strPrice);
                                objOrderSellItem.SubItems.Add(config.g_Companies.Tables["MarketPriceSell"].Rows[ind]["Volum"].ToString());
                                dAvg += decimal.Parse(config.g_Companies.Tables["MarketPriceSell"].Rows[ind]["Volum"].ToString());
                                dSum += decimal.Parse(strPriceCalc == "" ? "0" : strPriceCalc) * decimal.Parse(config.g_Companies.Tables["MarketPriceSell"].Rows[ind]["Volum"].ToString());
                                lstMarketPriceBid.Items.Add(objOrderSellItem);
                            }
                            ListViewItem objOrderSellItem2_title = new ListViewItem("");
                            objOrderSellItem2_title.SubItems.Add(config.OutLangData("Average"));
                            objOrderSellItem2_title.SubItems.Add(config.OutLangData("Total"));
                            objOrderSellItem2_title.BackColor = System.Drawing.Color.Lavender; 
                            lstMarketPriceBid.Items.Add(objOrderSellItem2_title);
                            ListViewItem objOrderSellItem2 = new ListViewItem("");
                            if (dAvg > 0)
                            {
                                objOrderSellItem2.SubItems.Add(Math.Round(dSum / dAvg, 2).ToString());
                                objOrderSellItem2.SubItems.Add(dAvg.ToString());
                                lstMarketPriceBid.Items.Add(objOrderSellItem2);
                            }
                            else
                            {
                                objOrderSellItem2.SubItems.Add("0.0");
                                objOrderSellItem2.SubItems.Add(dAvg.ToString());
                                lstMarketPriceBid.Items.Add(objOrderSellItem2);
                            }

                            dAvg = 0;
                            dSum = 0;
                            ind = 0;
                            // The order-buy table follows the same steps into lstMarketOrderBuy.
                            for (ind = 0; ind < config.g_Companies.Tables["MarketOrderBuy"].Rows.Count; ind++)
                            {
                                ListViewItem objOrderBuyItem3 = new ListViewItem("");
                                string strPrice = Math.Round(decimal.Parse(config.g_Companies.Tables["MarketOrderBuy"].Rows[ind]["Price"].ToString()),2).ToString();
                                string strPriceCalc = config.g_Companies.Tables["MarketOrderBuy"].Rows[ind]["Price"].ToString();
                                if (strPrice.IndexOf("-") >= 0)
                                {
                                    if (config.CurrentLanguage == (int)LanguageId.English)
                                    {//eng
                                        strPrice = "MP";
                                    }
                                    else
                                    {
                                        strPrice = "س.س";
                                    }
                                    if (drCompany != null && drCompany.Length > 0)
                                    {
                                        string strLastTrade = drCompany[0]["LstTrd"].ToString();
                                        if (strLastTrade != null && strLastTrade != "")
                                            strPriceCalc = strLastTrade;
                                    }
                                }
                                
                                objOrderBuyItem3.SubItems.Add(strPrice);
                                objOrderBuyItem3.SubItems.Add(config.g_Companies.Tables["MarketOrderBuy"].Rows[ind]["Volum"].ToString());
                                dAvg += decimal.Parse(config.g_Companies.Tables["MarketOrderBuy"].Rows[ind]["Volum"].ToString());
                                dSum += decimal.Parse(strPriceCalc == "" ? "o" : strPriceCalc) * decimal.Parse(config.g_Companies.Tables["MarketOrderBuy"].Rows[ind]["Volum"].ToString());
                                lstMarketOrderBuy.Items.Add(objOrderBuyItem3);
                            }
                            ListViewItem objOrderBuyItem1_title1 = new ListViewItem("");
                            objOrderBuyItem1_title1.SubItems.Add(config.OutLangData("Average"));
                            objOrderBuyItem1_title1.SubItems.Add(config.OutLangData("Total"));
                            objOrderBuyItem1_title1.BackColor = System.Drawing.Color.FromArgb(((byte)(255)), ((byte)(224)), ((byte)(192))); 
                            lstMarketOrderBuy.Items.Add(objOrderBuyItem1_title1);
                            ListViewItem objOrderBuyItem2 = new ListViewItem("");
                            if (dAvg > 0)
                            {
                                // Only this table's average is checked for a sign. A negative
                                // weighted average, possible when market-price rows keep their own
                                // negative price, is shown as the marker rather than the number.
                                string tmpAvg = Math.Round(dSum / dAvg, 2).ToString();
                                if (tmpAvg.IndexOf("-") >= 0)
                                {
                                    if (config.CurrentLanguage == (int)LanguageId.English)
                                    {//eng
                                        objOrderBuyItem2.SubItems.Add("MP");
                                    }
                                    else
                                    {
                                        objOrderBuyItem2.SubItems.Add("س.س");
                                    }
                                }
                                else
                                {
                                    objOrderBuyItem2.SubItems.Add(tmpAvg);
                                }
                                objOrderBuyItem2.SubItems.Add(dAvg.ToString());
                                lstMarketOrderBuy.Items.Add(objOrderBuyItem2);
                            }
                            else
                            {
                                objOrderBuyItem2.SubItems.Add("0.0");
                                objOrderBuyItem2.SubItems.Add(dAvg.ToString());
                                lstMarketOrderBuy.Items.Add(objOrderBuyItem2);
                            }

                            dAvg = 0;
                            dSum = 0;

                            ind = 0;

                            // The MarketOrderSell1 table fills lstMarketOrderBid the same way,
                            // with a lavender title row.
                            for (ind = 0; ind < config.g_Companies.Tables["MarketOrderSell1"].Rows.Count; ind++)
                            {
                                ListViewItem objOrderSellItem3 = new ListViewItem("");
                                string strPrice = Math.Round(decimal.Parse(config.g_Companies.Tables["MarketOrderSell1"].Rows[ind]["Price"].ToString()),2).ToString();
                                string strPriceCalc = config.g_Companies.Tables["MarketOrderSell1"].Rows[ind]["Price"].ToString();
                                if (strPrice.IndexOf("-") >= 0)
                                {
                                    if (config.CurrentLanguage == (int)LanguageId.English)
                                    {//eng
                                        strPrice = "MP";
                                    }
                                    else
                                    {
                                        strPrice = "س.س";
                                    }
                                    if (drCompany != null && drCompany.Length > 0)
                                    {
                                        string strLastTrade = drCompany[0]["LstTrd"].ToString();
                                        if (strLastTrade != null && strLastTrade != "")
                                            strPriceCalc = strLastTrade;
                                    }
                                }
                                
                                objOrderSellItem3.SubItems.Add(strPrice);
                                objOrderSellItem3.SubItems.Add(config.g_Companies.Tables["MarketOrderSell1"].Rows[ind]["Volum"].ToString());
                                dAvg += decimal.Parse(config.g_Companies.Tables["MarketOrderSell1"].Rows[ind]["Volum"].ToString());
                                dSum += decimal.Parse(strPriceCalc == "" ? "0" : strPriceCalc) * decimal.Parse(config.g_Companies.Tables["MarketOrderSell1"].Rows[ind]["Volum"].ToString());
                                lstMarketOrderBid.Items.Add(objOrderSellItem3);
                            }
                            ListViewItem objOrderSellItem1_title1 = new ListViewItem("");
                            objOrderSellItem1_title1.SubItems.Add(config.OutLangData("Average"));
                            objOrderSellItem1_title1.SubItems.Add(config.OutLangData("Total"));
                            objOrderSellItem1_title1.BackColor = System.Drawing.Color.Lavender; 
                            lstMarketOrderBid.Items.Add(objOrderSellItem1_title1);
                            ListViewItem objOrderSellItem1 = new ListViewItem("");
                            if (dAvg > 0)
                            {
                                objOrderSellItem1.SubItems.Add(Math.Round(dSum / dAvg, 2).ToString());
                                objOrderSellItem1.SubItems.Add(dAvg.ToString());
                                lstMarketOrderBid.Items.Add(objOrderSellItem1);
                            }
                            else
                            {
                                objOrderSellItem1.SubItems.Add("0.0");
                                objOrderSellItem1.SubItems.Add(dAvg.ToString());
                                lstMarketOrderBid.Items.Add(objOrderSellItem1);
                            }

                            // The four depth tables are emptied once they are displayed, so a
                            // later render shows only rows loaded by a later fetch.
                            config.g_Companies.Tables["MarketOrderBuy"].Rows.Clear();
                            config.g_Companies.Tables["MarketOrderSell1"].Rows.Clear();
                            config.g_Companies.Tables["MarketPriceBuy"].Rows.Clear();
                            config.g_Companies.Tables["MarketPriceSell"].Rows.Clear();
                            
                        }
                    }
                }
                catch (System.Exception eb14)
                {
                    MessageBox.Show("error in block 3: "+ eb14.Message +"\n"+ eb14.StackTrace );
                }
            }
            catch (System.Exception eb15)
            {
                MessageBox.Show("error in "+eb15.Message+"\n"+eb15.StackTrace);
            }
        }

        /// <summary>
        /// Shows the buyable share count only when the client can have funding, a symbol is entered
        /// and Buy is checked. Sell, an empty symbol or no funding hide the four capacity labels.
        /// The credit and balance are read back from their labels, so those labels must already
        /// hold numbers, with commas allowed only in the credit.
        /// </summary>
        private void calculateShareCredit()
        {
            if (ClientCanHaveFund)
            {
                if (!string.IsNullOrEmpty(cboSymbel.Text))
                {
                    if (rdoBuy.Checked)
                    {
                        lblSharesNoTitle.Visible = true;
                        lblShareCreditTitle.Visible = true;
                        lblShareCredit.Visible = true;
                        lblSharesNo.Visible = true;

                        string symbol = cboSymbel.Text;
                        double strShareCredit = double.Parse(lblShareCredit.Text.Replace(",", ""));
                        double balance = double.Parse(lblBalanceV.Text);

                        // to add Outgoing Fund Balance
                        double TotalBal = balance + strShareCredit;

                        // The fund amount is computed with a zero balance and then passed to
                        // getRiskFees to get the fee deducted below. The ToString and Parse step
                        // leaves the value as computed.
                        double fundAmount = calculateFundAmount(strShareCredit, 0.0);
                        double fundAmountAmount = double.Parse(fundAmount.ToString());
                        double riskFees = getRiskFees(fundAmountAmount);

                        if (cboSymbel.SelectedValue != null)
                        {
                            DataRow company = getCompanyRow(cboSymbel.SelectedValue.ToString());
                            if (company != null)
                            {
                                double SHRSMinComm = 0;

                                // Only a company whose CodeType is "SHRS" carries a commission;
                                // for other types it stays 0 in the count below.
                                if (company["CodeType"].ToString() == "SHRS")//shares
                                {
                                    double shrsComm = double.Parse(config.strComession);
                                    // Commission is the rate parsed from config.strComession times
                                    // the balance left after risk fees.
                                    SHRSMinComm = (TotalBal - riskFees) * shrsComm;
                                    double UpadteBought = 0;
                                    double avgPrice = 0;
                                    double upATD = 0;
                                    // When editing an order (a serial number is set) that already
                                    // has executed shares, the commission on those shares is
                                    // added: executed count times the order's average price times
                                    // the rate, rounded to two places. If the total is 30 or less,
                                    // no commission is deducted; otherwise the fees already
                                    // charged (AccumTradingFees) are subtracted. The order is
                                    // found by sl_no in the first table of getSharedOrders, and
                                    // its first match is used.
                                    if (!string.IsNullOrEmpty(_SERIAL_NUMBER) && ExecutedSharesNumber > 0)//update
                                    {
                                        DataRow[] arrPackagedOrders = getSharedOrders().Tables[0].Select("sl_no=" + _SERIAL_NUMBER + "");
                                        avgPrice = double.Parse(arrPackagedOrders[0]["AvgPrice"].ToString());
                                        upATD = double.Parse(arrPackagedOrders[0]["AccumTradingFees"].ToString());
                                        UpadteBought =  ExecutedSharesNumber * avgPrice;
                                        double tmpUpInv = UpadteBought * shrsComm;
                                        double upInv = double.Parse(tmpUpInv.ToString("###.00"));

                                        if ((SHRSMinComm + upInv) <= 30)
                                        {
                                            SHRSMinComm = 0;
                                        }
                                        else
                                        {
                                            SHRSMinComm = SHRSMinComm + upInv - upATD;
                                        }
                                        SHRSMinComm = double.Parse(SHRSMinComm.ToString("###.00"));
                                    }
                                    else
                                    {
                                        // A new order pays at least 30. For example, a balance of
                                        // 10000 with no risk fee and a rate of 0.0015 gives 15,
                                        // which is raised to 30.
                                        if (SHRSMinComm < 30)
                                        {
                                            SHRSMinComm = 30;
                                        }
                                        // Formatting with "###.00" and parsing back rounds to two
                                        // decimals, so 30.456 becomes 30.46.
                                        SHRSMinComm = double.Parse(SHRSMinComm.ToString("###.00"));
                                    }
                                }
                                
                                double orderPrice = 0;
                                try
                                {
                                    // An unparsable price leaves orderPrice at 0, which shows a
                                    // count of "0".
                                    orderPrice = double.Parse(cboPrice.Text);
                                }
                                catch { }
                                if (orderPrice > 0)
                                {
                                    // Continuing the example with a price of 25: (10000 - 0 - 30)
                                    // / 25 = 398.8, floored to 398.
                                    double shareCount = (TotalBal - riskFees - SHRSMinComm) / (orderPrice);
                                    lblSharesNo.Text = Math.Floor(shareCount).ToString("###,###");
                                }
                                else
                                {
                                    lblSharesNo.Text = "0";
                                }
                            }
                        }
                    }
                    else if (rdoSell.Checked)
                    {
                        lblSharesNoTitle.Visible = false;
                        lblShareCreditTitle.Visible = false;
                        lblShareCredit.Visible = false;
                        lblSharesNo.Visible = false;
                    }
                }
                else
                {
                    lblSharesNoTitle.Visible = false;
                    lblShareCreditTitle.Visible = false;
                    lblShareCredit.Visible = false;
                    lblSharesNo.Visible = false;
                }
                    
            }
            else
            {
                lblSharesNoTitle.Visible = false;
                lblShareCreditTitle.Visible = false;
                lblShareCredit.Visible = false;
                lblSharesNo.Visible = false;
            }
        }

        /// <summary>
        /// When FundRiskFeesType is "0", FundRiskFees is a percentage already included in the
        /// credit, so 10500 with fees of 5 gives 100 * 10500 / 105 = 10000. Any other type treats
        /// the fees as a flat amount subtracted from the credit. The exception is an order update
        /// with executed shares, where the credit is returned unchanged.
        /// </summary>
        private double calculateFundAmount(double shareCredit, double balance)
        {
            // A non-empty UpdateFundRiskFeesType is written into the FundRiskFeesType field
            // itself, so the override also holds for later calls.
            FundRiskFeesType = UpdateFundRiskFeesType != "" ? UpdateFundRiskFeesType : FundRiskFeesType;

            double retVal = 0.0;
            double riskFees = double.Parse(FundRiskFees.ToString());
            if (FundRiskFeesType == "0")
            {
                retVal = 100 * shareCredit / (100 + riskFees);//use Deposit Risk (including Deposit Risk)
            }
            else if(ExecutedSharesNumber >0)//update
            {
                retVal = shareCredit;
            }
            else
            {
                retVal = shareCredit - riskFees;
            }
            return retVal;
        }

        /// <summary>
        /// Loads the company list for the login date into config.g_Companies and binds it to both
        /// share pickers and the companies grid.
        /// </summary>
        private void funFillCompaniesDgd()
        {
            try
            {
                #region filling Companies dictionary
                clsCompanies objComp = new clsCompanies();
                objComp.getCompanies(config, _LOGIN_DATE);
                // With no companies, the user is told to reopen and Application.Exit is called.
                // Exit returns to this method, so the bindings below still run.
                if (config.g_Companies.Tables["Companies"].Rows.Count == 0)
                {
                     MessageBox.Show(config.OutLangData("ReopenApplication"));
                     Application.Exit();
                }
                // cboSymbel and cboShare use the same DataTable as their source, so through the
                // form's binding context they move together: picking a symbol selects the same
                // company's name, and the reverse.
                cboSymbel.DataSource = config.g_Companies.Tables["Companies"];
                cboSymbel.DisplayMember = "CompCode";

                cboShare.DataSource = config.g_Companies.Tables["Companies"];
                // The share picker and the grid column show English or Arabic values depending on
                // the current language.
                if (config.CurrentLanguage == (int)LanguageId.English)
                {
                    //English
                    cboShare.DisplayMember = "CMPEngName";
                    dataGridTextBoxColumn1.MappingName = "CompCode";
                }
                else
                {
                    cboShare.DisplayMember = "CMPArabCode";
                    dataGridTextBoxColumn1.MappingName = "CMPArabCode";
                }
                
                dgdCompanies.DataSource = config.g_Companies.Tables["Companies"];
                // Clearing the symbol selection leaves no company picked until the user chooses
                // one.
                cboSymbel.SelectedIndex = -1;
                #endregion
            }
            catch (System.Exception)
            {
                // Any failure while loading or binding only asks the user to reopen the
                // application.
                MessageBox.Show(config.OutLangData("ReopenApplication"));
            }
        }

        /// <summary>
        /// Resets the order panel for a new order; monitor users are refused with the MSG9 message.
        /// Exceptions from the reset are swallowed by the empty catch.
        /// </summary>
        private void funNewOrder()
        {
            //Start New Order
            try
            {
                if (MONITOR_USER == true)
                {
                    MessageBox.Show( config.OutLangData("MSG9"));
                    return;
                }
                
                cbOrderValidity.SelectedIndex = 0;
                errorProvider1.Dispose();
                // Clearing the serial number makes calculateShareCredit treat the next order as
                // new and apply the minimum commission.
                _SERIAL_NUMBER = "";
                // Expiration dates before the day after the server date cannot be picked.
                dtpExpirationDate.MinDate = ServerDate.AddDays(1);
                lstSelectedNins.Visible = false;

                funSetOrderPanel();
                // The colored order panel stays disabled and customer search is enabled, so a
                // customer is searched for before the order fields open.
                pnlColored.Enabled = false;
                pnlSearchCustomer.Enabled = true;
                cboNinNum.Focus();
                // The customer number's text is selected so typing replaces it. The
                // btnSearch.Focus call at the end then moves focus to the search button.
                cboNinNum.Select(0, cboNinNum.Text.Length);
                config.strXMLSelectedNin = "";
                pnlOrder.BackColor = System.Drawing.Color.WhiteSmoke;

                cboSymbel.Enabled = true;
                cboShare.Enabled = true;

                lblSellAmountV.ForeColor = System.Drawing.Color.Black;
                lblSellPriceV.ForeColor = System.Drawing.Color.Black;
                lblBuyAmountV.ForeColor = System.Drawing.Color.Black;
                lblBuyPriceV.ForeColor = System.Drawing.Color.Black;
                lblTotalAmountV.ForeColor = System.Drawing.Color.Black;
                btnMultyOrder.Enabled = true;
                btnSearch.Enabled = true;
                // Update credit, risk fees and disclosed quantity are reset to zero, and the
                // risk-fee controls are hidden.
                UpdateCreditValue = 0;
                txtRiskFees.Text = "0.00";
                txtRiskFees.Visible = false;
                lblRiskFees.Visible = false;
                discloseV.Value = 0;
                btnSearch.Focus();
                pnlCompanies.Enabled = true;
            }
            catch (System.Exception)
            { }
        }
    }
}
