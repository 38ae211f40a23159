/*
 * Implements the customer-account side of the main order form. It cancels the current order after
 * a localized confirmation, fetches the selected NIN's cash balance, portfolio value and funding
 * (credit) parameters over HTTP as hand-built XML requests, lays out the search panel by investor
 * type, and fills market data. Control usually flows from a customer selection (funSearchClient or
 * funSearchMultyClient) into funGetBalance, which ends by calling funFundingParameters, so balance
 * and credit labels refresh together. Shared state lives in config (current NIN, login response
 * tables, selected NIN lists) and in form fields such as ClientCanHaveFund and MONITOR_USER that
 * other members read later. Most methods discard every exception in a bare catch, so a failed
 * request or missing element leaves the screen partly updated.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Data.SqlClient;
using VIPOrders.Common;
using VIPOrders.BAL;
using VIPOrders.GUI;

namespace VIPOrders
{
	public partial class frmMain : System.Windows.Forms.Form
	{
		#region Functions
		/// <summary>
		/// Cancels the order identified by _SERIAL_NUMBER once the user confirms a summary of the
		/// entry fields, then refreshes balance, entry panel and order list; every early return
		/// leaves the order untouched.
		/// </summary>
		private void funCancelOrder()
		{
			// This is a plain string comparison, so any value other than exactly "False" (for
			// example "false") lets the cancel go ahead.
			if (config.strEnableCancel == "False")
			{
				MessageBox.Show(this.config.OutLangData("MSG9"));
				return;
			}
			try
			{
				// The summary joins localized labels with the current field values, separated by
				// blank lines, and ends with the MSG14 prompt.
				string strOrderType = this.config.OutLangData("OrderType") + ": " + this.config.OutLangData("CancelOrder") + "\n\n";
				strOrderType += this.config.OutLangData("Customer") + " : " + (config.strCurrentNIN) + "\n\n";
				strOrderType += this.config.OutLangData("Share") + " : " + (this.cboShare.Text) + "\n\n";
				strOrderType += this.config.OutLangData("ShareNO") + " : " + (this.cboSharesAmount.Text) + "\n\n";
				// Price-type indexes 1 and 2 show the MarketPrice label instead of a figure; any
				// other index shows cboPrice.Text.
				if((this.cboPriceType.SelectedIndex == 1) || cboPriceType.SelectedIndex == 2)
				{
					strOrderType += this.config.OutLangData("SharePrice") + " : " + this.config.OutLangData("MarketPrice") + "\n\n";
				}
				else
				{
					strOrderType += this.config.OutLangData("SharePrice") + " : " + (this.cboPrice.Text) + "\n\n";
				}
				strOrderType += this.config.OutLangData("MSG14");									


				//DISPLAY THE CONFIRM MESSAGEBOX NOW
				if(this.config.CurrentLanguage == (int)LanguageId.English)
				{
					// English uses MSG14 as the caption, while the other language builds the
					// caption from CancelOrder and MSG16 and right-aligns the box; on No, both
					// return focus to whichever side radio is checked.
					if(MessageBox.Show(strOrderType,config.OutLangData("MSG14"), MessageBoxButtons.YesNo, MessageBoxIcon.Question,MessageBoxDefaultButton.Button1 ) == DialogResult.No)
					{
						if(this.rdoBuy.Checked==true)
						{
							this.rdoBuy.Focus();
						}
						else
						{
							this.rdoSell.Focus();
						}

						return;
					}
				}
				else
				{																			
					if(MessageBox.Show(strOrderType, config.OutLangData("CancelOrder") +"."+config.OutLangData("MSG16"), MessageBoxButtons.YesNo, MessageBoxIcon.Question,MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign) == DialogResult.No)
					{
						if(this.rdoBuy.Checked==true)
						{
							this.rdoBuy.Focus();
						}
						else
						{
							this.rdoSell.Focus();
						}
						return;
					}
				}
				//Send Cancel Order

				VIPOrders.BAL.clsOrders clsOrders = new VIPOrders.BAL.clsOrders();
				string RES = "";
				try
				{
					RES = clsOrders.CancelOrder(config, config.MSG_CANCEL_ORDER, _SERIAL_NUMBER, config.strLoginID, config._VERSION_NUMBER, _LOGIN_DATE);
				}
				catch(Exception ex)
				{
					// A lost connection is reported with its own text, any other error with its
					// message; either way the order was not cancelled and the screen stays.
					if(ex.Message.ToUpper() == "CONNECTIONLOST")
					{
						MessageBox.Show(config.OutLangData("ConnectionLost"));
						return;
					}
					RES = ex.Message;
				}

				// Any non-empty text from CancelOrder, or from a non-connection exception, is
				// shown as is and stops the refresh; only an empty string counts as success.
				if(RES!="")
				{
					MessageBox.Show(RES);
					return;
				}										
				// Balance is reloaded first, then funNewOrder resets the entry panel, then the
				// list is rebuilt in the current mode: a multi-NIN selection re-runs
				// funSearchMultyClient with "false" so the picker dialog is not reopened.
				this.funGetBalance();
				this.funNewOrder();
				//list the updated orders 
				if (config.strXMLSelectedNin!="")
				{
					this.funSearchMultyClient("false");
				}
				else
				{
					this.funSearchClient();
				}
			}
			catch{}
		}
		/// <summary>
		/// Requests the cash balance of config.strCurrentNIN, shows it and the portfolio value,
		/// then chains to funFundingParameters; nothing happens when no NIN is selected.
		/// </summary>
		private void funGetBalance()
		{
			try
			{
				if(config.strCurrentNIN=="")
				{
					return;
				}
				//fill order data info
				string xmldoc="";
				string balance="";
			
				//Create Request xml Doc
				xmldoc = "<Request>";
				// The envelope carries the service code, a BRequest with NIN, user id, the
				// investor type from the first LogResponse row and a language code, then version,
				// last login date and the session id from the same row.
				xmldoc += "<Srv>" + config.MSG_BALANCE_REQUEST + "</Srv>";
				xmldoc += "<Message>";
				xmldoc += "<BRequest>";
				xmldoc += "<NIN>" + config.strCurrentNIN + "</NIN>";
				xmldoc += "<UserId>" + config.strLoginID + "</UserId>";
				xmldoc += "<UserType>"+ config.g_loginResponse.Tables["LogResponse"].Rows[0]["InvestorType"].ToString() +"</UserType>";
				xmldoc += "<Lang>" ;
				if(this.config.CurrentLanguage == (int)LanguageId.English)
				{
					xmldoc += this.config.LNG_ENGLISH;
				}
				else
				{
					xmldoc += this.config.LNG_ARABIC;
				}
				xmldoc += "</Lang>";
				xmldoc += "</BRequest>";	
				xmldoc += "</Message>";
				xmldoc += "<Version>"+ config._VERSION_NUMBER +"</Version>";
				xmldoc += "<LstLogin>"+ _LOGIN_DATE +"</LstLogin>";
				xmldoc += "<SessionID>"+config.g_loginResponse.Tables["LogResponse"].Rows[0]["SessionID"].ToString()+"</SessionID>";				
				xmldoc += "</Request>";

				balance = config.HTTP.send(config.strURLOrder, xmldoc,clsHTTP.HTTPMethod.HTTP_POST, true);

				// en-US is fixed so a reply such as "1234.5" parses with a dot decimal whatever
				// the machine culture is.
				System.Globalization.NumberFormatInfo NFormat = new System.Globalization.CultureInfo("en-US",false).NumberFormat;
				// A reply whose first character is a digit skips the balance label entirely; an
				// empty reply makes IsNumber throw, which ends the method in the catch before
				// portfolio and funding are loaded.
				if(!char.IsNumber(balance,0))
				{
					XmlDocument doc = new XmlDocument();
					doc.XmlResolver = null;
					XmlNode docNode;
					doc.LoadXml(balance);
					// Without a Balance element the whole reply text is parsed as a number, which
					// throws for XML and also skips the steps below.
					if(doc.GetElementsByTagName("Balance").Count > 0)
					{
						docNode = doc.GetElementsByTagName("Balance").Item(0);
						balance = docNode.InnerText;
					}
					// The format keeps one to two decimals with grouping, e.g. 1234567.5 gives
					// "1,234,567.5" and 0.456 gives "0.46".
					lblBalanceV.Text = double.Parse(balance, NFormat).ToString("###,###,###,##0.0#");
				}

				VIPOrders.BAL.clsPortfolio clsPortfolio = new VIPOrders.BAL.clsPortfolio();

				// A parse failure here also skips funFundingParameters, so credit labels keep
				// their previous values.
				lblPortfolioValue.Text = double.Parse(clsPortfolio.getPrtfolioValue(config,config.strCurrentNIN,_LOGIN_DATE), NFormat).ToString("###,###,###,##0.0#");

				funFundingParameters();
				
			}
			catch{}
		}
		/// <summary>
		/// Returns the flag last set by funFundingParameters; it keeps its old value when that call
		/// fails or gets a reply starting with a digit.
		/// </summary>
		public bool isClientCanHaveFund()
		{
			return ClientCanHaveFund;
		}

		/// <summary>
		/// Requests funding (ReqType FUND) parameters for the current NIN, shows or hides the
		/// credit rows, stores collected and uncollected balances, credit ratio, funded amount in
		/// market and risk fees, and sets ClientCanHaveFund.
		/// </summary>
		private void funFundingParameters()
		{
			try
			{
				if(config.strCurrentNIN=="")
				{
					return;
				}
				//fill order data info
				string xmldoc="";
				string results="";
			
				//Create Request xml Doc
				xmldoc = "<Request>";
				xmldoc += "<Srv>" + config.MSG_GET_FUND_PARAMETERS + "</Srv>";
				xmldoc += "<Message>";
				xmldoc += "<BalDlsRequest>";
				xmldoc += "<NIN>" + config.strCurrentNIN + "</NIN>";
				xmldoc += "<UserId>" + config.strLoginID + "</UserId>";
				xmldoc += "<UserType>"+ config.g_loginResponse.Tables["LogResponse"].Rows[0]["InvestorType"].ToString() +"</UserType>";
				xmldoc += "<Lang>" ;
				if(this.config.CurrentLanguage == (int)LanguageId.English)
				{
					xmldoc += this.config.LNG_ENGLISH;
				}
				else
				{
					xmldoc += this.config.LNG_ARABIC;
				}
				xmldoc += "</Lang>";
				xmldoc += "<ReqType>FUND</ReqType>";
				// The company code and serial number are sent only when they are non-empty, so the
				// reply can carry a share-specific credit and account for the order being updated.
				if (!string.IsNullOrEmpty(this.cboSymbel.Text))
				{
					xmldoc += "<CreditCompanyCode>" + cboSymbel.Text + "</CreditCompanyCode>";
				}
				if (!string.IsNullOrEmpty(_SERIAL_NUMBER))
				{
					xmldoc += "<UpdateSlNo>" + _SERIAL_NUMBER + "</UpdateSlNo>";
				}
				xmldoc += "</BalDlsRequest>";	
				xmldoc += "</Message>";
				xmldoc += "<Version>"+ config._VERSION_NUMBER +"</Version>";
				xmldoc += "<LstLogin>"+ _LOGIN_DATE +"</LstLogin>";
				xmldoc += "<SessionID>"+config.g_loginResponse.Tables["LogResponse"].Rows[0]["SessionID"].ToString()+"</SessionID>";				
				xmldoc += "</Request>";
				results = config.HTTP.send(config.strURLOrder, xmldoc,clsHTTP.HTTPMethod.HTTP_POST, true);
				System.Globalization.NumberFormatInfo NFormat = new System.Globalization.CultureInfo("en-US",false).NumberFormat;
				// Every element is read with Item(0).InnerText, so a missing tag throws and the
				// outer catch leaves earlier fields partly overwritten and ClientCanHaveFund
				// unchanged.
				if(!char.IsNumber(results,0))
				{
					XmlDocument doc = new XmlDocument();
					doc.XmlResolver = null;
					doc.LoadXml(results);
					bool isFundClient = (doc.GetElementsByTagName("IsFundClient").Item(0).InnerText == "Y");
					bool IsActiveFundClient = (doc.GetElementsByTagName("IsActiveFundClient").Item(0).InnerText == "Y");
					bool isActive = (doc.GetElementsByTagName("isActive").Item(0).InnerText == "Y");
					bool isOrdersEnabled = (doc.GetElementsByTagName("IsOrdersEnabled").Item(0).InnerText == "Y");
					CollectedBalance = doc.GetElementsByTagName("CollectedBalance").Item(0).InnerText;
					UnCollectedBalance = doc.GetElementsByTagName("CashBalanceNotCollected").Item(0).InnerText;
					CreditRatio = doc.GetElementsByTagName("CreditRatio").Item(0).InnerText;
					BuyOrdersInMarket = doc.GetElementsByTagName("FundedAmountInMarket").Item(0).InnerText;
					// Credit rows appear only when both IsFundClient and IsActiveFundClient are
					// "Y"; the share-credit labels are shown only on the buy side.
					if(isFundClient && IsActiveFundClient != false)
					{
						lblDebt.Visible = true;
						txtDebt.Visible = true;
						lblAvCredit.Visible = true;
						txtAvCredit.Visible = true;
						if (rdoBuy.Checked == true)
						{
							lblShareCredit.Visible= true;
							lblShareCreditTitle.Visible = true;
							lblSharesNo.Visible = true;
							lblSharesNoTitle.Visible = true;
						}
						else 
						{
							lblSharesNoTitle.Visible = false;
							lblShareCreditTitle.Visible = false;
							lblShareCredit.Visible = false;
							lblSharesNo.Visible = false;
						}
						try
						{
							// The share credit is written only when the reply's CompanyCode equals
							// the selected symbol; with a symbol set but a different code, labels
							// keep their earlier text and the visibility set above, and a parse
							// failure shows "0.00".
							if(doc.GetElementsByTagName("ShareAvCredit").Count >0)
							{
								string ShareCredit = doc.GetElementsByTagName("ShareAvCredit").Item(0).InnerText;
								string CompanyCode = doc.GetElementsByTagName("CompanyCode").Item(0).InnerText;
								if(!String.IsNullOrEmpty(this.cboSymbel.Text) && CompanyCode == cboSymbel.Text)
									{
									lblShareCredit.Text = double.Parse(ShareCredit).ToString("###,##0.00");
									}
								else if (String.IsNullOrEmpty(this.cboSymbel.Text))
								{
									lblSharesNo.Visible = false;
									lblShareCredit.Visible = false;
									lblSharesNoTitle.Visible = false;
									lblShareCreditTitle.Visible = false;
								}
							}
							else
							{
								lblSharesNo.Visible = false;
								lblShareCredit.Visible = false;
								lblSharesNoTitle.Visible = false;
								lblShareCreditTitle.Visible = false;
							}
						}
						catch
						{
							lblShareCredit.Text = "0.00";
						}
						// UpdateCreditValue is added to available credit and subtracted from debt,
						// e.g. credit 10000, debt 5000 and UpdateCreditValue 2000 show 12,000.00
						// and 3,000.00; these parses use the current culture, not NFormat.
						this.txtAvCredit.Text = (double.Parse(doc.GetElementsByTagName("FundAvailableCredit").Item(0).InnerText) + UpdateCreditValue).ToString("###,###,###,##0.00");
						txtDebt.Text = (double.Parse(doc.GetElementsByTagName("FundDebt").Item(0).InnerText) - UpdateCreditValue).ToString("###,###,###,##0.00");
						lblActualFunded.Text = double.Parse(doc.GetElementsByTagName("ActualFunded").Item(0).InnerText).ToString("###,##0.00");
						FundRiskFeesType = doc.GetElementsByTagName("RiskFeesType").Item(0).InnerText;
						FundRiskFees = double.Parse(doc.GetElementsByTagName("RiskFeesValue").Item(0).InnerText);
						lnkFundInfo.Visible = true;
					}
					else
					{
						// A non-fund or inactive fund client gets all credit fields hidden and the
						// credit and debt texts reset to "0.00".
						lblDebt.Visible = false;
						txtDebt.Visible = false;
						lblAvCredit.Visible = false;
						txtAvCredit.Visible = false;
						txtAvCredit.Text = "0.00";
						txtDebt.Text = "0.00";
						lblShareCredit.Visible= false;
						lblShareCreditTitle.Visible = false;
						lblSharesNo.Visible = false;
						lblSharesNoTitle.Visible = false;
						lnkFundInfo.Visible = false;
					}
					// All four flags must be "Y": a fund client whose IsOrdersEnabled is "N" still
					// sees the credit rows but gets ClientCanHaveFund false.
					if(isFundClient && IsActiveFundClient != false && isActive != false && isOrdersEnabled != false)
					{
						ClientCanHaveFund = true;
					}
					else
					{
						ClientCanHaveFund = false;
					}
				}
				
			}
			catch
			{
			}
		}
		/// <summary>
		/// Returns "0.00" whenever ClientCanHaveFund is false, even if lblActualFunded still holds
		/// a figure from an earlier reply.
		/// </summary>
		public string getActualFunded()
		{
			if(ClientCanHaveFund)
			{
				return lblActualFunded.Text;
			}
			return "0.00";
		}

		
		/// <summary>
		/// Makes the combos' current row the current customer; with nothing selected (index -1) it
		/// does nothing. config is updated before funGetBalance because that call reads
		/// strCurrentNIN.
		/// </summary>
		private void funSearchClient()
		{
			try
			{
				int selectIndx = this.cboNinNum.SelectedIndex;
				if(selectIndx > -1)
				{
					config.strCurrentNIN = this.cboNinNum.Text;
					config.strCurrentNINName = this.cboName.Text;
					funGetBalance();
					lblClientNameVV.Text = config.strCurrentNINName;
					lblNinV.Text = config.strCurrentNIN;
					lblNameV.Text = config.strCurrentNINName;					
					funFillOrdersDgd();
				}
			}
			catch{}
		}

		/// <summary>
		/// Loads a multi-customer selection into lstSelectedNins and prepares the order panel;
		/// showForm "true" opens the picker, while "false" reuses the selection already in config.
		/// </summary>
		private void funSearchMultyClient(string showForm)
		{
			// Users flagged by the monitor_broker layout are refused here.
			if (MONITOR_USER == true)
			{
				MessageBox.Show(this.config.OutLangData("MSG9"));
				return;
			}
			try
			{

				if (showForm == "true")
				{
					VIPOrders.GUI.frmMultyNins ninsForm = new VIPOrders.GUI.frmMultyNins(config);
					ninsForm.ShowDialog();
					ninsForm.Dispose();
					

				}

				// An empty NIN list means the picker closed without a selection, so the panel is
				// left as it was.
				if (config.strXMLSelectedNin=="") //return from the from without click of ok
				{
					return;
				}

				changeOrderType(true);
				GetCMDF = "true";
				this.pnlColored.Enabled = true;
				this.lstSelectedNins.Visible = true;

				// The lists are stored as repeated tags: "<NIN>1</NIN><NIN>2</NIN>" becomes
				// "1;2;", which splits into three parts with an empty last one, so the loop runs
				// Length-1 = 2 times.
				string NamesArray = config.strXMLSelectedName.Replace("<NAME>","");
				NamesArray = NamesArray.Replace("</NAME>",";");
				string NinsArray = config.strXMLSelectedNin.Replace("<NIN>","");
				NinsArray = NinsArray.Replace("</NIN>",";");
				this.lstSelectedNins.Items.Clear();

				for (short i=0 ; i< NinsArray.Split(';').Length-1;i++)
				{
					
					
					// Names are paired with NINs by index; fewer names than NINs throws and the
					// catch ends the method with a partly filled list.
					this.lstSelectedNins.Items.Add(NinsArray.Split(';')[i]+","+NamesArray.Split(';')[i]);
					
				}

				this.cboSymbel.SelectedIndex = 0;
				this.cboShare.SelectedIndex = 0;
				pnlOrder.BackColor = Color.LemonChiffon;

				this.funCalculateOrderPrices();
			
				this.rdoSell.Focus();

			}
			
			catch{}

		}
		/// <summary>
		/// Resets the order entry controls to empty or zero values; the customer header, balance,
		/// portfolio and multi-NIN list are cleared only when tabOrders has no pages.
		/// </summary>
		private void funSetOrderPanel()
		{
			try
			{
				pnlColored.BackColor = Color.FromArgb(233,233,233);
				this.cboPriceType.SelectedIndex = 0;
				this.chkBuyAllBalance.Checked = false;
 
				this.cboSymbel.SelectedIndex = -1;
				this.cboShare.Text = "";
				this.cboSymbel.Text = "";
				this.cboSymbel.SelectedIndex = -1;
				this.lblLimitDown.Text= "";
				this.lblLimitUp.Text= "";
				this.lblLimitDown.Visible=false;
				this.lblLimitUp.Visible=false;
				this.cboSharesAmount.Value =0;
				this.cboPrice.Value =0;
				this.cboTriggerPrice.Value = 0;
				this.lblSharesPriceV.Text = "";
				this.lblCommisionV.Text = "";
				this.lblTotalPriceV.Text = "";
				this.rdoBuy.Enabled=true;
				this.rdoSell.Enabled=true;
				if (this.tabOrders.TabPages.Count <1)
				{
					this.lblClientNameVV.Text = "";
					this.lblBalanceV.Text ="";
					this.lblPortfolioValue.Text = "";
					this.lstSelectedNins.Visible = false;
				}
				
			}
			catch{}
		}
		/// <summary>
		/// Fills the customer combos, which also loads the first customer, then shows or hides
		/// controls by the lower-cased InvestorType; an unknown type keeps the designer layout.
		/// </summary>
		private void funSetCustomerSearchPanel()
		{
			try
			{	
				funFillCustomerCombos();
				string InvestorType = config.g_loginResponse.Tables["LogResponse"].Rows[0]["InvestorType"].ToString();
				switch(InvestorType.ToLower())
				{
					case "investor":
						// For a single investor, strChkPsword "false" keeps the search combos,
						// while any other value hides them and shows the mobile and NIN from the
						// first Accounts row.
						if(config.strChkPsword.ToLower()=="false")
						{
							lblCustomerName.Visible = false;
							lblClientNameVV.Visible = false;
							lblFollowedCustomer.Visible = false;
							lnkPortfolio.Location = lblFollowedCustomer.Location;
							btnMultyOrder.Visible = false;
							lblUpdate.Visible = false;
							grpUserInfo.Visible = true;
							if (tabOrders.TabPages.Count > 1)
							{
								// Disposing the second tab page also removes it from tabOrders.
								tabOrders.TabPages[1].Dispose();
							}
							mnuLoginAgain.Visible = true;
							tlbOperations.Font = new Font(tlbOperations.Font.FontFamily,8f);
						}
						else
						{
							lblFollowedCustomer.Visible = false;
							lnkPortfolio.Location = lblFollowedCustomer.Location;
							btnMultyOrder.Visible = false;
							lblUpdate.Visible = false;
							pnlCustomerInfo.Visible = false;
							grpUserInfo.Visible = true;
							grpUserInfo.Width *= 2;
							if (tabOrders.TabPages.Count > 1)
							{
								tabOrders.TabPages[1].Dispose();
							}
							btnChangeUser.Visible = false;
							cboNinNum.Visible = false;
							cboName.Visible = false;
							cboPhone.Visible = false;
							lblMob.Text = config.g_loginResponse.Tables["Accounts"].Rows[0]["Mobile"].ToString();
							lblNin.Text = config.g_loginResponse.Tables["Accounts"].Rows[0]["NIN"].ToString();
							mnuLoginAgain.Visible = true;
							cboNinNum.SelectedIndex = 0;
							cboName.SelectedIndex = 0;
							cboPhone.SelectedIndex = 0;
							tlbOperations.Font = new Font(tlbOperations.Font.FontFamily,8f);
						}
						break;
					case "broker":
						this.Text = config.OutLangData("frmMain_Broker");
						lnkPortfolio.Visible= false;
						lblCustomerName.Visible=false;
						lblClientNameVV.Visible =false;
						btnChangeUser.Visible = false;

						cboNinNum.Visible = true;
						cboName.Visible = true;
						cboPhone.Visible = true;
						tlbOperations.Font = new Font(tlbOperations.Font.FontFamily,8f);
						break;
					case "credit_broker":
						this.Text = config.OutLangData("frmMain_Broker");
						lnkPortfolio.Visible = false;
						lblCustomerName.Visible = false;
						lblClientNameVV.Visible = false;
						this.OperationalStatement.Visible = true;
						this.mnuOperationalStatement.Visible = true;
						this.btnChangeUser.Visible = false;
						cboNinNum.Visible = true;
						cboName.Visible = true;
						cboPhone.Visible = true;
						AccountDetails.Visible = true;

						break;
					case "multi_investor":
						lnkPortfolio.Visible = false;
						lblCustomerName.Visible = false;
						lblClientNameVV.Visible = false;
						btnChangeUser.Visible = false;

						cboNinNum.Visible = true;
						cboName.Visible = true;
						cboPhone.Visible = true;
						tlbOperations.Font = new Font(tlbOperations.Font.FontFamily,8f);
						break;
					case "monitor_broker":
						
						lnkPortfolio.Visible = false;
						lblCustomerName.Visible = false;
						lblClientNameVV.Visible = false;
						this.OperationalStatement.Visible = true;
						this.mnuOperationalStatement.Visible = true;
						this.btnChangeUser.Visible = false;

						cboNinNum.Visible = true;
						cboName.Visible = true;
						cboPhone.Visible = true;

						btnSearch.Enabled = false;
						pnlColored.Enabled = false;
						// Setting MONITOR_USER here makes funSearchMultyClient refuse later calls.
						MONITOR_USER = true;
						tlbOperations.Font = new Font(tlbOperations.Font.FontFamily,8f);
						break;
					default:
						break;
				}
				lblNameV.Visible = false;
				lblMob.Visible = false;
				lblNin.Visible = false;
				// This runs after the switch, so btnSearch ends up enabled for every investor
				// type, including monitor_broker.
				btnSearch.Enabled=true;
			}
			catch{}
		}

		/// <summary>
		/// Binds all three customer combos to the same Accounts table with NIN as value; sharing
		/// one data source in the form's binding context keeps them on the same row, so picking a
		/// name or phone moves the NIN combo too.
		/// </summary>
		private void funFillCustomerCombos()
		{
			string Actions="";
			try
			{

				if(config.g_loginResponse.Tables["Accounts"].Rows.Count > 0)
				{
						cboNinNum.DataSource = config.g_loginResponse.Tables["Accounts"];
						cboNinNum.DisplayMember = "NIN";	
						cboNinNum.ValueMember = "NIN";
						cboName.DataSource = config.g_loginResponse.Tables["Accounts"];
						// The displayed name column follows the current language.
						if (config.CurrentLanguage == (int)LanguageId.English)
						{
							cboName.DisplayMember = "Name_Eng";
						}
						else
						{
							cboName.DisplayMember = "Name";
						}
						cboName.ValueMember = "NIN";
						cboPhone.DataSource = config.g_loginResponse.Tables["Accounts"];
						cboPhone.DisplayMember = "Mobile";
						cboPhone.ValueMember = "NIN";
				}

				string InvestorType =  config.g_loginResponse.Tables["LogResponse"].Rows[0]["InvestorType"].ToString();
				if (InvestorType.ToLower() == "investor")
				{
					Actions = "Single";
				}				
				if(Actions!="")
				{	//only if the password check in config is true
					if(this.config.strChkPsword.ToLower()=="true")
					{

					}
				}
				// The search runs even when Accounts is empty, and then does nothing because no
				// row is selected.
				funSearchClient();
			}
			catch{}

		}
		/// <summary>
		/// Shows the login dialog modally on the shared config; any exception is discarded.
		/// </summary>
		private void funCallLogin()
		{
			try
			{
				VIPOrders.GUI.frmLogin frmLogin = new VIPOrders.GUI.frmLogin(config);
				frmLogin.ShowDialog();
				// The dialog ends by hiding or disposing itself, after which Mono leaves this form disabled.
				this.Enabled = true;
			}
			catch
			{}
		}
		private void funGetParameters()
		{
			try
			{
				// Passes the shared config to clsParameters.getParameters; a failure is ignored.
				VIPOrders.BAL.clsParameters P=new VIPOrders.BAL.clsParameters();
				P.getParameters(config);
			}
			catch{}
		}
		/// <summary>
		/// Refreshes company data and fills the market summary from the first MarketData row; a
		/// failed refresh is ignored, so the labels then use whatever g_Companies already holds,
		/// and a missing table ends in the catch.
		/// </summary>
		private void FillMarketData()
		{
			try
			{
				VIPOrders.BAL.clsCompanies Obj=new  VIPOrders.BAL.clsCompanies();
				try
				{
					Obj.getCompaniesDetails(config,"",false);
				}
				catch{}

				string MarketState=config.g_Companies.Tables["MarketData"].Rows[0]["MarState"].ToString();
				string MarketPerSign=config.g_Companies.Tables["MarketData"].Rows[0]["ChangePercSign"].ToString();
				string MarketPer=config.g_Companies.Tables["MarketData"].Rows[0]["ChangePerc"].ToString();
				string OrederNum=config.g_Companies.Tables["MarketData"].Rows[0]["SucessOrdersNum"].ToString();
				string TotalValue=config.g_Companies.Tables["MarketData"].Rows[0]["TotalMarketAmount"].ToString();
				string MarketIndicator=config.g_Companies.Tables["MarketData"].Rows[0]["MarketIndicator"].ToString();
				string SharesNumber=config.g_Companies.Tables["MarketData"].Rows[0]["SharesNumber"].ToString();



				lblChanePerV.Text = MarketPer;
				lblChangePerSignV.Text = MarketPerSign;
				
				// Red marks a "-" sign, green a "+", and any other sign text gets GreenYellow.
				if(MarketPerSign=="-")
				{
				lblChangePerSignV.ForeColor=Color.Red;
				}
				else if(MarketPerSign=="+")
				{
					lblChangePerSignV.ForeColor=Color.Green;
				}
				else
				{
					lblChangePerSignV.ForeColor=Color.GreenYellow;
				}
				System.Globalization.NumberFormatInfo NFormat = new System.Globalization.CultureInfo("en-US",false).NumberFormat;
				// These parses use the current culture; the all-# format drops zero entirely, e.g.
				// 1234567 gives "1,234,567" but 0 gives an empty string.
				lblTotValV.Text = double.Parse(TotalValue).ToString("###,###,###,###");
				lblOrderNumV.Text = double.Parse(OrederNum).ToString();
				MarketIndicator=double.Parse(MarketIndicator).ToString();
				SharesNumber=double.Parse(SharesNumber).ToString();
				this.toolTip1.SetToolTip(grpMarketData,this.config.OutLangData("MarketIndicator")+":                     "+MarketIndicator +"\n\n"+ this.config.OutLangData("TotalSharesNumber")+" :     "+ SharesNumber);
				
				// States are compared case-insensitively and each one sets its own
				// currentMarketStatus code; any unrecognized state falls through to the pre-open
				// label and "601".
				if (MarketState.ToLower() == "open")
				{
					lblColor.BackColor = System.Drawing.Color.Green;
					lblColor.Text = config.OutLangData("lblColorOpen");
					currentMarketStatus = "602";
				}
				else
				{
					if (MarketState.ToLower() == "close")
					{
						lblColor.BackColor = System.Drawing.Color.Red;
						lblColor.Text = config.OutLangData("lblColorClose");
						currentMarketStatus = "604";
					}
					else
					{
						if (MarketState.ToLower() == "tal")
						{
							lblColor.BackColor = System.Drawing.Color.Green;
							lblColor.Text = config.OutLangData("lblColorTal");
							currentMarketStatus = "606";
						}					
						else if(MarketState.ToLower() == "clca" || MarketState.ToLower() == "clau")
						{
							lblColor.BackColor = System.Drawing.Color.GreenYellow;
							lblColor.Text = config.OutLangData("lblColorCLCA");
							currentMarketStatus = "607";
						}
						else
						{
							lblColor.BackColor = Color.GreenYellow;
							lblColor.Text = config.OutLangData("lblColorPreOpen");
							currentMarketStatus = "601";
						}
					}
				}
			}
			catch{}			
		}
		#endregion

	}
}
