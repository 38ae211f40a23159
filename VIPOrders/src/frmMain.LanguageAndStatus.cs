/*
 * Localizes the main window and keeps its order entry and market status up to date. Switching
 * between English and Arabic hides the form, reloads the companies grid and the order validity
 * list, restores the chosen symbol, shows the form again, then reapplies every text through
 * setLanguage and refills the customer combos. A no-password login posts a nested XML request
 * built from config's request DataSets, and a timer-driven market status poll colours lblColor.
 * Other handlers start or stop the refresh timers with form visibility, rewrite the per-NIN
 * favourites file, check the price against limit labels and snap the trigger price to a tick size.
 */
using System;
using System.IO;
using System.Data;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Globalization;

using System.Xml;

using VIPOrders.Common;
using VIPOrders.GUI;


namespace VIPOrders
{
	/// <summary>
	/// Summary description for frmMain.
	/// </summary>
	public partial class frmMain : System.Windows.Forms.Form
	{
		/// <summary>
		/// Sets texts only when config.CurrentLanguage is above zero; otherwise every control keeps
		/// its current text. Each text comes from config.OutLangData by key, and several keys are
		/// shared: "QR" serves five labels, "lblValidity" serves three controls, and
		/// columnHeader13/columnHeader14 name all eight depth list price and volume columns. The
		/// method also reads the first LogResponse row of config.g_loginResponse, so a login
		/// response must be loaded before it runs.
		/// </summary>
		private void setLanguage()
		{
			if (config.CurrentLanguage>0)
			{
				lblNinNum.Text = config.OutLangData("lblNinNum");
				lblName.Text = config.OutLangData("lblName");
				lblNin2.Text = config.OutLangData("lblNin2");
				lblPhone.Text = config.OutLangData("lblPhone");
				btnSearch.Text = config.OutLangData("btnSearch");
				btnCancelOrder.Text = config.OutLangData("btnCancelOrder");
				btnMultyOrder.Text = config.OutLangData("btnMultyOrder");
				lblFollowedCustomer.Text = config.OutLangData("lblFollowedCustomer");
				lnkChangePsw.Text = config.OutLangData("lnkChangePsw");
				lblCustomerName.Text = config.OutLangData("lblCustomerName");
				grpMarketData.Text = config.OutLangData("grpMarketData");
				lblChangePercent.Text = config.OutLangData("lblChangePercent");
				lblOrdersNum.Text = config.OutLangData("lblOrdersNum");
				lblTotVal.Text = config.OutLangData("lblTotVal");
				lblMArketStatus.Text = config.OutLangData("lblMArketStatus");
				lnkWebsite.Text = config.OutLangData("lnkWebsite");
				mnuFile.Text = config.OutLangData("menuItem9");
				mnuExit.Text = config.OutLangData("menuItem12");
				mnuOrders.Text = config.OutLangData("menuItem13");
				mnuNewOrder.Text = config.OutLangData("menuItem25");
				mnuCancelOrder.Text = config.OutLangData("menuItem27");
				mnuOrderStatus.Text = config.OutLangData("menuItem28");
				mnuSendOrder.Text = config.OutLangData("menuItem26");
				mnuOrdersListSize.Text = config.OutLangData("menuItem43");
				mnuReports.Text = config.OutLangData("menuItem14");
				mnuBalanceDetails.Text = config.OutLangData("menuItem29");
				mnuShareTrades.Text = config.OutLangData("menuItem41");
				ShareTrade.Text = config.OutLangData("ShareTrade");
				mnuCustomerDetails.Text = config.OutLangData("CustomerDetails");
				mnuChangePassword.Text = config.OutLangData("menuItem30");
				mnuTodaysOrders.Text = config.OutLangData("menuItem31");
				mnuTodaysTrades.Text = config.OutLangData("menuItem32");
				mnuStatement.Text = config.OutLangData("menuItem33");
				mnuOperationalStatement.Text = config.OutLangData("menuItem34");
				mnuLanguage.Text = config.OutLangData("menuItem37");
				mnuArabic.Text = config.OutLangData("menuItem38");
				mnuEnglish.Text = config.OutLangData("menuItem39");
				mnuLoginAgain.Text = config.OutLangData("menuItem42");
				lblBalance.Text = config.OutLangData("lblBalance");
				lblMarketValue.Text = config.OutLangData("lblMarketValue");

				string InvestorType = config.g_loginResponse.Tables["LogResponse"].Rows[0]["InvestorType"].ToString();
				// InvestorType is compared in lower case, so "Broker" and "CREDIT_BROKER" both get
				// the frmMain_Broker title; every other type, investor included, gets the frmMain
				// title.
				if(InvestorType.ToLower()=="broker" || InvestorType.ToLower()=="credit_broker")
				{
				    this.Text = config.OutLangData("frmMain_Broker");
				}
				else
				{
				    this.Text=config.OutLangData("frmMain");
				}

				lblDebt.Text = config.OutLangData("lblDebt");
				lblAvCredit.Text = config.OutLangData("lblAvCredit");
				lnkPortfolio.Text = config.OutLangData("lnkPortfolio");
				lnkFundInfo.Text = config.OutLangData("FundInfo_LinkTitle");
				lblQR1.Text = config.OutLangData("QR");
				lblQR2.Text = config.OutLangData("QR");
				lblQR3.Text = config.OutLangData("QR");
				lblQR4.Text = config.OutLangData("QR");
				lblQR5.Text = config.OutLangData("QR");
				lblAccruedValue.Text = config.OutLangData("AccruedValue");

				toolTip1.SetToolTip(this.picWebsite,config.OutLangData("ToolTibWebSite"));
				toolTip1.SetToolTip(this.btnCancelOrder,config.OutLangData("ToolTibCancelOrder"));
				toolTip1.SetToolTip(this.btnMultyOrder,config.OutLangData("ToolTibMultiOrder"));
				toolTip1.SetToolTip(this.btnSearch,config.OutLangData("ToolTibNewOrder"));
				toolTip1.SetToolTip(this.btnSend,config.OutLangData("ToolTibSendOrder"));

				lblShareCreditTitle.Text=config.OutLangData("ShareCredit");
				lblSharesNoTitle.Text=config.OutLangData("SharesNoForCredit");

				toolTip1.SetToolTip(this.btnAutoHideOrdersU,config.OutLangData("btnAutoHideOrdersTolTibbig"));
				toolTip1.SetToolTip(this.btnAutoHideOrdersD,config.OutLangData("btnAutoHideOrdersTolTibSmal"));

				lblMaxPrice.Text = config.OutLangData("lblMaxPrice");
				lblLowPrice.Text = config.OutLangData("lblLowPrice");
				mnuDeleteShare.Text = config.OutLangData("menuItem10");
				mnuSelectShare.Text = config.OutLangData("menuItem11");
				mnuAmendListedOrder.Text = config.OutLangData("menuItem22");
				mnuCancelListedOrder.Text = config.OutLangData("menuItem23");
				mnuListedOrderStatus.Text = config.OutLangData("menuItem24");
				mnuLivePrices.Text = config.OutLangData("menuItem18");
				mnuTrayHide.Text = config.OutLangData("menuItem19");
				mnuTrayShow.Text = config.OutLangData("menuItem20");
				mnuTrayExit.Text = config.OutLangData("menuItem21");

				pnlColored.Text = config.OutLangData("pnlColored");
				lblOrderType.Text = config.OutLangData("lblOrderType");
				rdoSell.Text = config.OutLangData("rdoSell");
				rdoBuy.Text = config.OutLangData("rdoBuy");
				lblSymbol.Text = config.OutLangData("lblSymbol");
				lblShare.Text = config.OutLangData("lblShare");
				lblSharesAmount.Text = config.OutLangData("lblSharesAmount");
				lblPrice.Text = config.OutLangData("lblPrice");

				lblMarketPrice.Text = config.OutLangData("lblMarketPrice");
				lblTriggerPrice.Text = config.OutLangData("lblTriggerPrice");
				// The price type items are rebuilt in a fixed order: limit, market, stop-loss,
				// stop-limit. priceLeave tests SelectedIndex 1 and 2 to skip the limit check for
				// market and stop-loss orders, so this order has to stay in step with it.
				cboPriceType.Items.Clear();
				cboPriceType.Items.Add(config.OutLangData("CBOLimitOrder"));
				cboPriceType.Items.Add(config.OutLangData("CBOMarketOrder"));
				cboPriceType.Items.Add(config.OutLangData("CBOStopLossOrder"));
				cboPriceType.Items.Add(config.OutLangData("CBOStopLimitOrder"));

				lblValidity.Text = config.OutLangData("lblValidity");
				lblExpirationDate.Text = config.OutLangData("lblValidityDate");
				rdoGTC.Text = config.OutLangData("GTC");
				rdoDC.Text= config.OutLangData("DC");
				lblAllBalance.Text = config.OutLangData("lblAllBalance");
				btnButAllAmount.Text = config.OutLangData("btnButAllAmount");
				lblSharesPrice.Text = config.OutLangData("lblSharesPrice");
				lblCommission.Text = config.OutLangData("lblCommission");
				lblTotalPrice.Text = config.OutLangData("lblTotalPrice");
				btnSend.Text = config.OutLangData("btnSend");
				btnOrderExit.Text = config.OutLangData("btnOrderExit");

				grpMarketDepth.Text = config.OutLangData("grpMarketDepth");
				lblBestBids.Text = config.OutLangData("label4");
				lblBestAsks.Text = config.OutLangData("label5");
				lblBuyOrders.Text = config.OutLangData("label6");
				lblSellOrders.Text = config.OutLangData("label8");
				colMarketPriceBuyPrice.Text = config.OutLangData("columnHeader13");
				colMarketPriceBuyVolume.Text = config.OutLangData("columnHeader14");
				colMarketPriceBidPrice.Text = config.OutLangData("columnHeader13");
				colMarketPriceBidVolume.Text = config.OutLangData("columnHeader14");
				colMarketOrderBuyPrice.Text = config.OutLangData("columnHeader13");
				colMarketOrderBuyVolume.Text = config.OutLangData("columnHeader14");
				colMarketOrderBidPrice.Text = config.OutLangData("columnHeader13");
				colMarketOrderBidVolume.Text = config.OutLangData("columnHeader14");

				grpShareInfo.Text = config.OutLangData("grpShareInfo");
				colShareSymbol.Text = config.OutLangData("columnHeader45");
				colShareChangePercent.Text = config.OutLangData("columnHeader41");
				colShareAsk.Text = config.OutLangData("columnHeader44");
				colShareBid.Text = config.OutLangData("columnHeader43");
				colShareChange.Text = config.OutLangData("columnHeader42");
				colShareClose.Text = config.OutLangData("columnHeader40");
				OrderValidityDesc.Text = config.OutLangData("lblValidity");
				ordValidity.Text = config.OutLangData("lblValidity");

				colShareLast.Text = config.OutLangData("columnHeader39");
				colShareVolume.Text = config.OutLangData("columnHeader38");
				chkActiveOrders.Text = config.OutLangData("chkActiveOrders");

				chkAutoRefresh.Text=config.OutLangData("chkAutoRefresh");

				tabCustomerOrders.Text = config.OutLangData("tabPage1");
				tabUserOrders.Text = config.OutLangData("tabPage2");
				Sl_No.Text = config.OutLangData("columnHeader10");
				Type.Text = config.OutLangData("columnHeader9");
				Symbol.Text = config.OutLangData("columnHeader8");
				SharesNo.Text = config.OutLangData("columnHeader7");
				Price.Text = config.OutLangData("columnHeader6");
				Time.Text = config.OutLangData("columnHeader5");
				ExpirationDateTime.Text = config.OutLangData("columnHeader4");
				ordValidityDate.Text= config.OutLangData("columnHeader4");

				Status.Text = config.OutLangData("columnHeader3");
				ExecShares.Text = config.OutLangData("columnHeader2");
				StopPrice.Text=config.OutLangData("StopPriceHeader");
				FixTypeDesc.Text=config.OutLangData("FixPriceTypeHeader");
				// Clearing the text leaves the rebuilt price type box showing no choice.
				cboPriceType.Text="";
				RemShares.Text = config.OutLangData("columnHeader1");

				/* Toolbar List */
				AccountStatement.Text = config.OutLangData("toolBarButton13");
				CustomerDetails.Text = config.OutLangData("CustomerDetails");
				TodayOrders.Text = config.OutLangData("TodayOrders");
				TodayFinished.Text = config.OutLangData("TodayFinished");
				Bills.Text = config.OutLangData("toolBarButton3");
				OperationalStatement.Text = config.OutLangData("OperationalStatement");
				AccountDetails.Text = config.OutLangData("toolBarButton1");

				/*StatusBarPanels */
				stpLanguage.Text=config.OutLangData("statusBarPanel9");
				stpMarket.Text=config.OutLangData("statusBarPanel7");
				stpServer.Text=config.OutLangData("statusBarPanel5");
				stpDate.Text=config.OutLangData("statusBarPanel3");
				stpUser.Text=config.OutLangData("statusBarPanel1");
				stpVersion.Text=config.OutLangData("statusBarPanel11");

				remVol.Text=config.OutLangData("columnHeader25");
				execVol.Text =config.OutLangData("columnHeader26");
				OrdStatus.Text =config.OutLangData("columnHeader27");
				ordTime.Text =config.OutLangData("columnHeader29");
				ordPrc.Text =config.OutLangData("columnHeader30");
				ordVol.Text =config.OutLangData("columnHeader31");
				ordComp.Text =config.OutLangData("columnHeader32");
				ordType.Text =config.OutLangData("columnHeader33");
				ordSLNO.Text =config.OutLangData("columnHeader34");
				ordNIN.Text =config.OutLangData("columnHeader35");
				ordCustName.Text =config.OutLangData("columnHeader36");

				lblSplitVolume.Text  = config.OutLangData("SPLITLABEL");
				lblRiskFees.Text  = config.OutLangData("LBLRISKFEES");

				// The rows are renamed in place through their DataRowView, so the table bound by
				// PopulateOrderValidtyList keeps its Value codes and only the Name shown in the
				// list changes. Items 0, 1 and 2 are taken to be DC, GTC and GTD, the order in
				// which PopulateOrderValidtyList adds them.
				try
				{
					// used this to fix an error where el5dma ariat (cbo) does not have the full count of
					// items
					((System.Data.DataRowView)this.cbOrderValidity.Items[0])["Name"] = config.OutLangData("DC");
					((System.Data.DataRowView)this.cbOrderValidity.Items[1])["Name"] = config.OutLangData("GTC");
					((System.Data.DataRowView)this.cbOrderValidity.Items[2])["Name"] = config.OutLangData("GTD");
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Switches the interface to English and left-to-right layout. The form is hidden while the
		/// grids and the validity list are refilled in the new language, and the selected symbol is
		/// restored afterwards. The label texts and the customer combos are refilled once it shows.
		/// </summary>
		private void mnuEnglish_Click(object sender, System.EventArgs e)
		{
			// Every step sits inside the try so that a failure still reaches the Show in the catch
			// and does not leave the main window hidden.
			try
			{
				this.Hide();
				this.RightToLeft = RightToLeft.No;
				mnuEnglish.Checked = true;
				mnuArabic.Checked = false;
				config.CurrentLanguage = (int)LanguageId.English;
				// The symbol is saved by its SelectedValue before funFillCompaniesDgd reloads the
				// list, and it is put back only when one was selected; an empty string here means
				// nothing was selected.
				string tmpSelectedSymbolName = "";
				if(cboSymbel.SelectedIndex > -1)
				{
					tmpSelectedSymbolName = cboSymbel.SelectedValue.ToString();
				}

				funFillCompaniesDgd();
				this.PopulateOrderValidtyList();
				if(tmpSelectedSymbolName!="")
				{
					cboSymbel.SelectedValue = tmpSelectedSymbolName;
				}
				this.Show();
				// Texts set while the form is hidden leave Mono's list headers empty; the customers
				// come last, as their reload names the orders tab.
				setLanguage();
				funFillCustomerCombos();
				this.Select();
			}
			catch
			{
				// After a failure the form is shown again, but setLanguage and
				// funFillCustomerCombos are not run, so texts from the previous language can
				// remain.
				this.Show();
			}
		}

		/// <summary>
		/// Builds a new three-row Name/Value table and binds it to cbOrderValidity on each call,
		/// which replaces any earlier table. Row names come from the DC, GTC and GTD keys in the
		/// current language. The Value codes "0", "1" and "6" are fixed, and
		/// cbOrderValidity_SelectedIndexChanged reads them.
		/// </summary>
		private void PopulateOrderValidtyList()
		{
			DataTable dtDescriptionData=new DataTable();
			dtDescriptionData.Columns.Add("Name");
			dtDescriptionData.Columns.Add("Value");
			dtDescriptionData.Rows.Add(dtDescriptionData.NewRow());
			dtDescriptionData.Rows.Add(dtDescriptionData.NewRow());
			dtDescriptionData.Rows.Add(dtDescriptionData.NewRow());
			// The row positions matter: setLanguage renames items 0, 1 and 2 by index on the
			// assumption that they are DC, GTC and GTD in this order.
			dtDescriptionData.Rows[0]["Name"]=config.OutLangData("DC");
			dtDescriptionData.Rows[0]["Value"]="0";
			dtDescriptionData.Rows[1]["Name"]=config.OutLangData("GTC");
			dtDescriptionData.Rows[1]["Value"]="1";
			dtDescriptionData.Rows[2]["Name"]=config.OutLangData("GTD");
			dtDescriptionData.Rows[2]["Value"]="6";
			this.cbOrderValidity.DataSource=dtDescriptionData;
			this.cbOrderValidity.DisplayMember="Name";
			this.cbOrderValidity.ValueMember="Value";
			// Each rebuild starts the box on the DC row, whatever the user had chosen before.
			this.cbOrderValidity.SelectedIndex=0;
		}

		/// <summary>
		/// Follows the same sequence as mnuEnglish_Click with right-to-left layout and the Arabic
		/// language id. First it sets the calling thread's culture to ar-QA, so anything the
		/// reloads below format or parse goes through that culture, and the culture stays in place
		/// after the method returns.
		/// </summary>
		private void mnuArabic_Click(object sender, System.EventArgs e)
		{
			try
			{
				System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("ar-QA");
				this.Hide();
				this.RightToLeft = RightToLeft.Yes;
				mnuEnglish.Checked = false;
				mnuArabic.Checked = true;
				config.CurrentLanguage = (int)LanguageId.Arabic;
				string tmpSelectedSymbolName = "";
				if(cboSymbel.SelectedIndex > -1)
				{
					tmpSelectedSymbolName = cboSymbel.SelectedValue.ToString();
				}
				funFillCompaniesDgd();
				this.PopulateOrderValidtyList();
				if(tmpSelectedSymbolName!="")
				{
					cboSymbel.SelectedValue = tmpSelectedSymbolName;
				}

				this.Show();
				setLanguage();
				funFillCustomerCombos();
				this.Select();
			}
			catch
			{
				this.Show();
			}
		}

		private void frmMain_VisibleChanged(object sender, System.EventArgs e)
		{
			// The price and order refresh timers run only while the form is visible and
			// config.strLoged is anything other than the exact string "false". Because the
			// language switches and the re-login hide the form, polling stops while they run and
			// starts again when Show is called.
			if(this.Visible && config.strLoged!="false")
			{
				this.tmrPrices.Start();
				this.tmrRefreshOrders.Start();
			}
			else
			{
				this.tmrPrices.Stop();
				this.tmrRefreshOrders.Stop();
			}
		}

		private void btnRefresh_RestartRefreshTimer(object sender, System.EventArgs e)
		{
			// Turns the order refresh timer on without checking visibility or the login flag,
			// unlike frmMain_VisibleChanged.
			this.tmrRefreshOrders.Enabled = true;
			this.tmrRefreshOrders.Start();
		}

		private void mnuCustomerDetails_Click(object sender, System.EventArgs e)
		{
			// Opens a non-modal details window for the NIN text currently in cboNinNum; each click
			// opens another window.
			frmCustomerDetails frmNewFrm = new frmCustomerDetails(config, cboNinNum.Text);
			frmNewFrm.Show();
		}

		private void btnChangeUser_Click(object sender, System.EventArgs e)
		{
			try
			{
				// LoginNoPass catches its own errors, so the form is shown again whether the login
				// succeeds or fails.
				this.Hide();
				LoginNoPass();
				this.Show();
			}
			catch
			{}
		}

		/// <summary>
		/// Shows the wait cursor while funLoginStatusNoPass runs. Only a result of "0" marks the
		/// session logged in and resets the customer search panel and a new order, in that order.
		/// Any other result, including the raw numeric response that funLoginStatusNoPass can
		/// return, puts back the saved cursor and changes nothing else.
		/// </summary>
		private void LoginNoPass()
		{
			try
			{
				Cursor tmpCur = Cursor.Current;
				Cursor.Current = Cursors.WaitCursor;
				if(funLoginStatusNoPass()=="0")
				{
					config.strLoged="true";
					funSetCustomerSearchPanel();
					funNewOrder();
				}
				else
				{
					Cursor.Current = tmpCur;
				}
			}
			catch
			{ }
		}

		/// <summary>
		/// Sends a login request for the user name in cboNinNum without a password. It returns "0"
		/// only when the server accepts the user and the account's InvestorType is investor. It
		/// returns "-1" for other investor types and for any exception, and returns the raw
		/// response unchanged when its second character is a digit.
		/// </summary>
		public string funLoginStatusNoPass()
		{
			string resCode = "";

			string xmlRequest;
			DataRow r;
			string strMsg;
			DataRow Ror;
			string strResp;
			try
			{
				// config.g_loginRequest and config.g_XMLRequest are shared and reused by every
				// call, so their tables are emptied first; without this, rows from earlier
				// requests would be sent again.
				config.g_loginRequest.Tables["LoginNoPass"].Rows.Clear();
				config.g_XMLRequest.Tables["Request"].Rows.Clear();

				r = config.g_loginRequest.Tables["LoginNoPass"].NewRow();
				r["UserName"] = cboNinNum.Text.Trim();

				if(config.CurrentLanguage == (int)LanguageId.English)
					r["Lang"]=config.LNG_ENGLISH;
				else
					r["Lang"]=config.LNG_ARABIC;

				config.g_loginRequest.Tables["LoginNoPass"].Rows.Add(r);

				// The inner LoginNoPass table is serialized first, and its XML string becomes the
				// Message field of the outer Request row, which is then serialized and posted.
				strMsg=config.HTTP.strXML(config.g_loginRequest,config._TEMP_FILE);

				Ror = config.g_XMLRequest.Tables["Request"].NewRow();
				Ror["Srv"] = config.MSG_LOGIN_NO_PASS;
				Ror["Version"] = config._VERSION_NUMBER;
				// LstLogin carries today's local date in dd-MM-yyyy form.
				Ror["LstLogin"] = DateTime.Now.Date.ToString("dd-MM-yyyy");
				Ror["Message"] = strMsg;
				Ror["AppId"] = config._PAGE_CODE;
				config.g_XMLRequest.Request.Rows.Add(Ror);

				xmlRequest = config.HTTP.strXML(this.config.g_XMLRequest, config._TEMP_FILE);

				strResp = config.HTTP.send(config.strURLOrder, xmlRequest, VIPOrders.Common.clsHTTP.HTTPMethod.HTTP_POST, false);  
			
				// Only the second character of the response is tested. When it is a digit, the
				// whole response is returned as the result code without any parsing.
				if(!Char.IsNumber(strResp,1))
				{
                    System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                    doc.LoadXml(strResp);

                    System.Xml.XmlNode node = doc.GetElementsByTagName("ResCode").Item(0);

                    // A ResCode other than "0" shows the ResDesc text to the user, then throws an
                    // empty exception so that the catch returns "-1".
                    if(node.InnerText != "0")
                    {
                        node = doc.GetElementsByTagName("ResDesc").Item(0);

                        System.Windows.Forms.MessageBox.Show(node.InnerText);
                        throw new Exception("");
                    }   
				
					// The inner login message is cut out of the outer response by string search,
					// not by XML parsing.
					int iStart = strResp.IndexOf("<Message>");
					int iEnd = strResp.IndexOf("</Message>");

					// Both tags must be present and must not start at index 0, and the close tag
					// must come after the open tag; otherwise the exception below makes the result
					// "-1".
					if (iStart>0 && iEnd>0 && iEnd>iStart)
					{
						// Worked example: with iStart 20 and iEnd 60, the substring starts at
						// index 30 and is 30 characters long, so it ends at index 59, just before
						// "</Message>".
						string errorMessage = strResp.Substring(iStart+10, (iEnd-iStart)-10);
						// The inner message is handed to XMLstrLogin on its own and then removed
						// from the response along with both Message tags, so XMLstr parses only
						// the outer envelope into g_XMLResponse. Its return value is overwritten
						// by the investor-type test below.
						strResp = strResp.Replace(errorMessage, "");
						config.HTTP.XMLstrLogin(errorMessage, config);
						strResp=strResp.Replace("<Message>","");
						strResp=strResp.Replace("</Message>","");

						resCode = config.HTTP.XMLstr(strResp,config.g_XMLResponse);
					}
					else
					{
						throw new Exception("");
					}
					config.strLoginID = cboNinNum.Text.Trim();

					// With exactly one AgentInfo row, its Name fills both the local and the
					// English login name. Otherwise the first Accounts row supplies Name and
					// Name_Eng. When neither table has rows, the previous names stay as they were.
					if (config.g_loginResponse.AgentInfo.Rows.Count==1)
					{
						config.strLoginName = config.g_loginResponse.AgentInfo[0]["Name"].ToString();
						config.strLoginNameEng = config.g_loginResponse.AgentInfo[0]["Name"].ToString();
					}
					else if (config.g_loginResponse.Accounts.Rows.Count>0)
					{
						config.strLoginName = config.g_loginResponse.Accounts[0]["Name"].ToString();
						config.strLoginNameEng = config.g_loginResponse.Accounts[0]["Name_Eng"].ToString();
					}

					// Only InvestorType "investor", in any letter case, counts as success; broker
					// types get "-1", so LoginNoPass does not mark them logged in.
					if(config.g_loginResponse.Tables["LogResponse"].Rows[0]["InvestorType"].ToString().ToLower()=="investor")
					{
						resCode="0";
					}
					else
					{
						resCode="-1";
					}
				}
				else
				{
					return strResp;
				}
			}
			catch(Exception)
			{
				resCode = "-1";
			}

			return resCode;
		}

		/// <summary>
		/// Errors from the poll are swallowed so that one failed request does not stop the market
		/// status timer.
		/// </summary>
		private void tmrMarketStatus_Tick(object sender, System.EventArgs e)
		{
			try
			{
				GetMarketStatus();
			}
			catch
			{}
		}
		/// <summary>
		/// Builds the request XML by string concatenation with an empty Message element and the
		/// form's _LOGIN_DATE, then posts it to the order URL. The status shown depends only on the
		/// Status child of the first MarketStatus element.
		/// </summary>
		private void GetMarketStatus()
		{		
			try
			{
				string strRequest="";
				string sResp="";
		       
				strRequest+="<Request>";
				strRequest+="<Srv>";
				strRequest+= config.MSG_MARKET_STATUS;
				strRequest+="</Srv>";
				strRequest+="<Message/>";
				strRequest+="<Version>";
				strRequest+= config._VERSION_NUMBER;
				strRequest+="</Version>";
				strRequest+="<LstLogin>";
				strRequest+= _LOGIN_DATE;
				strRequest+="</LstLogin>";
				strRequest+="</Request>";

				sResp = config.HTTP.send(config.strURLOrder,strRequest,VIPOrders.Common.clsHTTP.HTTPMethod.HTTP_POST,false); 
				string strStatus="";
				// A response that starts with a digit is not parsed, which leaves strStatus empty;
				// that empty status falls through to the last branch below.
				if(!Char.IsNumber(sResp,0))
				{
					System.Xml.XmlDocument doc = new XmlDocument();
					doc.LoadXml(sResp);
					if(doc.GetElementsByTagName("MarketStatus").Count>0)
					{
						System.Xml.XmlNode node=doc.GetElementsByTagName("MarketStatus").Item(0);

						strStatus=node["Status"].InnerText;
					}
				}
				// The raw response is written to the log on every poll, whatever its content.
				config.writeToLog("GetMarketStatus="+sResp);
				// Each of the codes 602, 604, 606 and 607 sets its own colour, language key and
				// currentMarketStatus value. Any other status, including an empty one from a
				// failed parse, shows the pre-open text and stores "601". An exception before this
				// point leaves the label as it was.
				if(strStatus.ToLower()=="602")
				{
					lblColor.BackColor = System.Drawing.Color.Green;
					lblColor.Text = config.OutLangData("lblColorOpen");
					currentMarketStatus="602";
				}
				else if (strStatus.ToLower()=="604")
				{
					lblColor.BackColor = System.Drawing.Color.Red;
					lblColor.Text = config.OutLangData("lblColorClose");
					currentMarketStatus="604";
				}
				else if (strStatus.ToLower()=="606")
				{
					lblColor.BackColor = System.Drawing.Color.Green;
					lblColor.Text = config.OutLangData("lblColorTal");
					currentMarketStatus="606";
				}
				else if (strStatus.ToLower()=="607")
				{
					lblColor.BackColor = System.Drawing.Color.GreenYellow;
					lblColor.Text = config.OutLangData("lblColorCLCA");
					currentMarketStatus="607";
				}
					// in case it is 601
				else 
				{
					lblColor.BackColor = System.Drawing.Color.GreenYellow;
					lblColor.Text = config.OutLangData("lblColorPreOpen");
					currentMarketStatus="601";
				}

			}
			catch{}
		}

		/// <summary>
		/// Rewrites the favourites file from scratch using the current shares list. The file sits
		/// in the application's startup folder and is named after config.strCurrentNIN; for NIN
		/// "123" it is "123_favourites.txt". The old file is deleted before the append-mode writer
		/// opens it, so the file ends up holding only the current rows.
		/// </summary>
		void refreshFavourites(string compCode,bool isNew, int itemIndex, bool isDelete)
		{
				try
				{
					favList.Clear();
					string favPath = System.Windows.Forms.Application.StartupPath;
					if(!favPath.EndsWith("\\"))
					{
						favPath+="\\";
					}
					favPath = favPath+config.strCurrentNIN+"_favourites.txt";
					if(System.IO.File.Exists(favPath))
					{
						System.IO.File.Delete(favPath);
					}
					System.IO.StreamWriter sw = new System.IO.StreamWriter(favPath,true);
					sw.AutoFlush = true;
					for(int i=0; i < lstSharesInfo.Items.Count; i++)
					{
						// Sub-item 9 of each shares row is both written as one line and added to
						// favList, which was cleared above, so the file and the list hold the same
						// entries in the same order. An exception part-way through leaves favList
						// with only the rows reached so far.
						string tmpCM  = lstSharesInfo.Items[i].SubItems[9].Text;
						sw.WriteLine(tmpCM); 
						favList.Add(tmpCM);
					}
					sw.Close();
				}
				catch(Exception)
				{
				}
		}

        private void mnuShareTrades_Click(object sender, System.EventArgs e)
        {
            // Only the exact string "False" blocks the report; any other value, including "false",
            // opens the share trades window.
            if (config.strEnableReport == "False")
            {
                MessageBox.Show(config.OutLangData("MSG9"));
                return;
            }
            frmSharesTrade SharesTrad = new frmSharesTrade(config, _LOGIN_DATE);
            SharesTrad.Show();
        }

		private void mnuLoginAgain_Click(object sender, System.EventArgs e)
		{
			// The form stays hidden while funCallLogin runs, and search runs after the new login
			// so that it uses the new session.
			this.Hide();
			funCallLogin();
			search();
			this.Show();
		}

		private void btnAutoHideOrdersD_Click(object sender, System.EventArgs e)
		{
			// The button and mnuOrdersListSize_Click both call ChangePnlView, so both do the same
			// thing.
			ChangePnlView();
		}

		private void cbOrderValidity_SelectedIndexChanged(object sender, System.EventArgs e)
		{
            // SelectedItem is cast to DataRowView, so this handler expects the table bound by
            // PopulateOrderValidtyList.
            DataRowView row = (DataRowView)cbOrderValidity.SelectedItem;
            // Value "6" is the GTD row. Choosing it shows the expiry date label and picker and
            // resets the date to the day after ServerDate each time; any other row hides both.
            if(row["Value"].ToString()=="6")
			{
				lblExpirationDate.Visible=true;
				dtpExpirationDate.Visible=true;
				dtpExpirationDate.Value = this.ServerDate.AddDays(1);
				dtpExpirationDate.Update();
			}
			else
			{
				lblExpirationDate.Visible=false;
				dtpExpirationDate.Visible=false;
			}
		}

		private void mnuOrdersListSize_Click(object sender, System.EventArgs e)
		{
			ChangePnlView();
		}

		private void lstOrders_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		}

		private void frmMain_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
		}

		private void cboSymbel_TextChanged(object sender, System.EventArgs e)
		{
			// Keeps cboShare at the same index as cboSymbel, so both lists must be filled in the
			// same order. With no symbol selected, index -1 is below the count and clears
			// cboShare's selection as well.
			if(cboSymbel.SelectedIndex<cboShare.Items.Count)
			{
				cboShare.SelectedIndex=cboSymbel.SelectedIndex;
			}
		}

        private void ctxOrdersList_Popup(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Runs only while executeLeave is set. When both limit labels have text and the price type
        /// is neither market (index 1) nor stop-loss (index 2), a price above lblLimitUp or below
        /// lblLimitDown shows MSG26 but keeps the typed value. For example, with limits 10.50 and
        /// 9.50, a price of 11 hits the first branch. If the price lies within the limits, nothing
        /// more happens here.
        /// </summary>
        private void priceLeave()
        {
            if (!executeLeave)
            {
                return;
            }
            string strLmtUp = this.lblLimitUp.Text;
            string strLmtDown = this.lblLimitDown.Text;
            if (strLmtUp != "" && strLmtDown != "" && (this.cboPriceType.SelectedIndex != 1) && (this.cboPriceType.SelectedIndex != 2))
            {
                // Each limit is parsed only after its first character is confirmed to be a digit,
                // so label text such as a placeholder is never passed to decimal.Parse.
                if (char.IsNumber(strLmtUp, 0) && (this.cboPrice.Value > decimal.Parse(strLmtUp)))
                {
                    MessageBox.Show(this.config.OutLangData("MSG26"));
                }
                else if (char.IsNumber(strLmtDown, 0) && (this.cboPrice.Value < decimal.Parse(strLmtDown)))
                {
                    MessageBox.Show(this.config.OutLangData("MSG26"));
                }
                else if (char.IsNumber(strLmtUp, 0) && char.IsNumber(strLmtDown, 0) && ((this.cboPrice.Value > decimal.Parse(strLmtUp)) || (this.cboPrice.Value < decimal.Parse(strLmtDown))))
                {
                    MessageBox.Show(this.config.OutLangData("MSG26"));
                }
            }
            else
            {
                // When the limits are missing or the order is market or stop-loss, the price keeps
                // two decimals and the order totals are recalculated.
                this.cboPrice.DecimalPlaces = 2;
                this.funCalculateOrderPrices();
            }
        }

        /// <summary>
        /// Recalculates the order totals when the stop price box is left, unless
        /// executeStopPriceLeave is cleared.
        /// </summary>
        private void stopPriceLeave()
        {
            if (!executeStopPriceLeave)
            {
                return;
            }
            this.funCalculateOrderPrices();
        }

		private void cboPrice_Leave_1(object sender, System.EventArgs e)
		{
            // Leaving the price box runs the limit check and recalculation in priceLeave.
            priceLeave();
		}

        /// <summary>
        /// Snaps cboTriggerPrice to a tick size set by its value and sets the matching increment.
        /// At 50 or above the tick is 0.1 with one decimal, from 25 up to just under 50 it is 0.05,
        /// and below 25 it is 0.01 with no snapping. The snapping works on the text of the value,
        /// and the direction depends on the side: buy rounds down, sell rounds up.
        /// </summary>
        private void applyStopPriceValueChangedForShares()
        {
            string Limit1 = lblLimitUp.Text;
            string Limit2 = lblLimitDown.Text;
            // put limit to compare for qatar stock exchange only
            decimal qatarLimit = decimal.Parse("50");
            decimal Increment;
            int iValue;
            string stringValue;
            int intBeforChange, intAfterChange;

            decimal IncrementFirstStep;
            int iValue2;
            string stringValue2;
            int iAfterChange, iBeforChange;


            if (this.cboTriggerPrice.Value >= 50)
            {
                Increment = decimal.Parse("0.1");
                //To Avoid Format Exception when We dont have Decimal Digits
                iValue = this.cboTriggerPrice.Value.ToString().IndexOf(".");
                if (iValue > 0)
                {
                    stringValue = this.cboTriggerPrice.Value.ToString().Substring(iValue + 1);
                }
                else
                {
                    stringValue = "0";
                }

                // Only the first two decimal digits are looked at; 52.375 is read as "37".
                if (stringValue.Length > 2)
                {
                    stringValue = stringValue.Substring(0, 2);
                }
                // Snapping happens only when the second decimal digit is not zero, that is, when
                // the value is not already on a 0.1 tick.
                if (stringValue != "" && stringValue!="00" && stringValue.Length>1 && stringValue.Substring(1)!="0" )
                {


                    if (stringValue.Length < 2)
                    {
                        stringValue += "0";
                    }
                    int lastDigitAfter = int.Parse(stringValue) % 10;

                    // Buy keeps the integer part and the first decimal digit: 52.37 becomes 52.3.
                    if (rdoBuy.Checked)
                    {
                        this.cboTriggerPrice.Value = decimal.Parse(this.cboTriggerPrice.Value.ToString().Substring(0, this.cboTriggerPrice.Value.ToString().IndexOf(".")) + "." + stringValue.Substring(0, 1));
                    }
                    else
                    {
                        // Sell moves up to the next tenth: 52.37 becomes 52.4, and 52.97 carries
                        // into the integer part and becomes 53.
                        intBeforChange = int.Parse(this.cboTriggerPrice.Value.ToString().Substring(0, this.cboTriggerPrice.Value.ToString().IndexOf(".")));
                        intAfterChange = int.Parse(stringValue.Substring(0, 1));
                        if (intAfterChange + 1 >= 10)
                        {
                            intBeforChange++;
                            this.cboTriggerPrice.Value = decimal.Parse(intBeforChange.ToString());
                        }
                        else
                        {
                            this.cboTriggerPrice.Value = decimal.Parse(intBeforChange.ToString() + "." + (intAfterChange + 1));
                        }
                    }
                }
                this.cboTriggerPrice.Increment = Increment;
                this.cboTriggerPrice.DecimalPlaces = 1;
            }
            else if (this.cboTriggerPrice.Value >= 25 && this.cboTriggerPrice.Value < qatarLimit)
            {
                IncrementFirstStep = decimal.Parse("0.05");
                iValue2 = this.cboTriggerPrice.Value.ToString().IndexOf(".");
                if (iValue2 > 0)
                {
                    stringValue2 = this.cboTriggerPrice.Value.ToString().Substring(iValue2 + 1);
                }
                else
                {
                    stringValue2 = "0";
                }
                if (stringValue2.Length > 2)
                {
                    stringValue2 = stringValue2.Substring(0, 2);
                }
                if (stringValue2 != "" && stringValue2 != "0" && stringValue2.Length > 1)
                {

                    if (stringValue2.Length < 2)
                    {
                        stringValue2 += "0";
                    }
                    // In the 0.05 band the second decimal digit decides the snap. Digits 0 and 5
                    // are already on a tick and leave the value unchanged.
                    int lastDigitAfter = int.Parse(stringValue2.Substring(1, 1));

                    // A second digit of 1 to 4 lies between ticks x0 and x5: buy rounds down to
                    // 31.20 and sell rounds up to 31.25, both from 31.23.
                    if (lastDigitAfter < 5 && lastDigitAfter > 0)
                    {
                        if (rdoBuy.Checked)
                        {
                            this.cboTriggerPrice.Value = decimal.Parse(this.cboTriggerPrice.Value.ToString().Substring(0, this.cboTriggerPrice.Value.ToString().IndexOf(".")) + "." + stringValue2.Substring(0, 1) + "0");
                        }
                        else
                        {
                            this.cboTriggerPrice.Value = decimal.Parse(this.cboTriggerPrice.Value.ToString().Substring(0, this.cboTriggerPrice.Value.ToString().IndexOf(".")) + "." + stringValue2.Substring(0, 1) + "5");
                        }
                    }
                    else if (lastDigitAfter != 5 && lastDigitAfter > 5)
                    {
                        if (rdoBuy.Checked)
                        {
                            this.cboTriggerPrice.Value = decimal.Parse(this.cboTriggerPrice.Value.ToString().Substring(0, this.cboTriggerPrice.Value.ToString().IndexOf(".")) + "." + stringValue2.Substring(0, 1) + "5");
                        }
                        else
                        {
                            iBeforChange = int.Parse(this.cboTriggerPrice.Value.ToString().Substring(0, this.cboTriggerPrice.Value.ToString().IndexOf(".")));
                            iAfterChange = int.Parse(stringValue2.Substring(0, 1));
                            if (iAfterChange + 1 >= 10)
                            {
                                iBeforChange++;
                                this.cboTriggerPrice.Value = decimal.Parse(iBeforChange.ToString());
                            }
                            else
                            {
                                this.cboTriggerPrice.Value = decimal.Parse(iBeforChange.ToString() + "." + (iAfterChange + 1));
                            }
                        }
                    }
                }
                this.cboTriggerPrice.Increment = IncrementFirstStep;
                this.cboTriggerPrice.DecimalPlaces = 2;
            }
            else
            {
                // Below 25 the value is left as typed and only the 0.01 step and two decimals are
                // applied.
                this.cboTriggerPrice.DecimalPlaces = 2;
                this.cboTriggerPrice.Increment = decimal.Parse("0.01");
            }
        }
    }
}
