/*
 * Shows one investor's funding figures in a read-only dialog, where every figure arrives from the
 * caller as a string. The constructor stores the configuration and builds the controls. It then
 * relabels them for the current language and fills the text boxes last. Monetary values are parsed
 * and reformatted with thousand separators and two decimals. The credit limit is not passed in but
 * is computed here from available credit and debit.
 */
using System;
using System.Windows.Forms;
using VIPOrders.Common;
namespace VIPOrders.GUI
{
    public class frmFundInfo:System.Windows.Forms.Form
    {
        #region Declare

        /// <summary>
        /// Read by SetLanguage for the language id and label texts, so it must be assigned before
        /// SetLanguage runs.
        /// </summary>
        private VIPOrders.Common.clsConfiguration TempConfig;
        #endregion
        #region Form Create

        // Constructor
        public frmFundInfo(VIPOrders.Common.clsConfiguration pConfig, string pNIN, string pName, string pCollectedBalance, string pUnCollectedBalance, string pBuyOrdersInMarket, string pAvCredit, string pDebit, string pCreditRatio)
        {
            // Kept first because SetLanguage, called two steps later, dereferences this field.
            TempConfig = pConfig;

            // This call is required by the windows form designer.
            InitializeComponent();

            //Set the language
            SetLanguage();

            //Fill the labels
            FillLabels(pNIN, pName, pCollectedBalance, pUnCollectedBalance, pBuyOrdersInMarket, pAvCredit, pDebit, pCreditRatio);

        }

        #endregion

        #region Methods
        
        //Fill the labels
        private void FillLabels(string pNIN,string pName,string pCollectedBalance,string pUnCollectedBalance,string pBuyOrdersInMarket,string pAvCredit,string pDebit,string pCreditRatio)
        {
            double tempDebit = 0;
            double tempAvCredit = 0;
            double tempCollectedBalance = 0;
            double tempUnCollectedBalance = 0;
            double tempBuyOrdersInMarket = 0;

            // The TryParse results are ignored, so a null or unparseable value stays 0 and is
            // shown as "0.00". Parsing follows the current culture's number format.
            double.TryParse(pDebit, out tempDebit);
            double.TryParse(pAvCredit, out tempAvCredit);
            double.TryParse(pCollectedBalance, out tempCollectedBalance);
            double.TryParse(pUnCollectedBalance, out tempUnCollectedBalance);
            double.TryParse(pBuyOrdersInMarket, out tempBuyOrdersInMarket);                        
            
            // The NIN, the name and the credit ratio are shown exactly as passed, without parsing
            // or formatting.
            txtNIN.Text = pNIN;
            txtInvName.Text = pName;
            // "#,#0.00" groups thousands, keeps at least one integer digit and always two
            // decimals, so 0 shows as "0.00" and 1234.5 as "1,234.50".
            txtCollectedBalance.Text = tempCollectedBalance.ToString("#,#0.00");
            txtUnCollectedBalance.Text = tempUnCollectedBalance.ToString("#,#0.00");
            txtCreditRatio.Text = pCreditRatio;
            txtDebit.Text = tempDebit.ToString("#,#0.00");
            txtAvCredit.Text = tempAvCredit.ToString("#,#0.00");
            // The limit is the sum of the two parsed values: AvCredit "1500" and Debit "250.5"
            // give 1750.5, shown as "1,750.50".
            txtCreditLimit.Text = (tempAvCredit + tempDebit).ToString("#,#0.00");
            txtBuyOrdersInMarket.Text = tempBuyOrdersInMarket.ToString("#,#0.00");

        }               

        #region Controls Events For this Form

        //btnClose Click Events For this Form
        private void btnClose_Click(object sender, System.EventArgs e)
        {
            // Releases the form and its window; the Dispose override below also disposes
            // components.
            this.Dispose();
        }        

        #endregion

        //Set the Language
        private void SetLanguage()
        {
            // A CurrentLanguage of 0 or less skips everything here, so the form keeps the texts
            // and right-to-left layout set in InitializeComponent.
            if (TempConfig.CurrentLanguage > 0)
            {
                lblInvName.Text = TempConfig.OutLangData("FundInfo_Name");
                lblNIN.Text = TempConfig.OutLangData("FundInfo_NIN");
                lblCollectedBalance.Text = TempConfig.OutLangData("FundInfo_CollectedBalance");
                lblUnCollectedBalance.Text = TempConfig.OutLangData("FundInfo_UnCollectedBalance");
                lblCreditLimit.Text = TempConfig.OutLangData("FundInfo_CreditLimit");
                lblAvCredit.Text = TempConfig.OutLangData("FundInfo_AvCredit");
                lblDebit.Text = TempConfig.OutLangData("FundInfo_Debit");
                lblCreditRatio.Text = TempConfig.OutLangData("FundInfo_CreditRatio");
                lblBuyOrdersInMarket.Text = TempConfig.OutLangData("FundInfo_BuyOrdersInMarket");
                btnClose.Text = TempConfig.OutLangData("FundInfo_btnClose");
                this.Text = TempConfig.OutLangData("FundInfo_FormTitle");

                System.Windows.Forms.RightToLeft FormLang;
                // Only Arabic is laid out right to left.
                if (TempConfig.CurrentLanguage == (int)LanguageId.Arabic)
                {
                    FormLang = System.Windows.Forms.RightToLeft.Yes;
                }
                else
                {
                    FormLang = System.Windows.Forms.RightToLeft.No;
                }
                // Both properties are reassigned because the designer defaults are right-to-left.
                // A non-Arabic language therefore switches the whole form to left-to-right.
                this.RightToLeft = FormLang;
                // RightToLeftLayout mirrors control positions only while RightToLeft is Yes, so it
                // follows the same choice.
                this.RightToLeftLayout = FormLang == System.Windows.Forms.RightToLeft.Yes;        
            
            }
        }
        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // InitializeComponent never assigns components, so this check keeps disposal from
                // dereferencing null.
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion
        #region Controls Creation for this Form

        //Required by the Windows Form Designer
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblInvName;
        private System.Windows.Forms.TextBox txtInvName;
        private System.Windows.Forms.TextBox txtNIN;
        private System.Windows.Forms.Label lblNIN;
        private System.Windows.Forms.TextBox txtUnCollectedBalance;
        private System.Windows.Forms.Label lblUnCollectedBalance;
        private System.Windows.Forms.TextBox txtCollectedBalance;
        private System.Windows.Forms.Label lblCollectedBalance;
        private System.Windows.Forms.TextBox txtCreditLimit;
        private System.Windows.Forms.Label lblCreditLimit;
        private System.Windows.Forms.TextBox txtBuyOrdersInMarket;
        private System.Windows.Forms.Label lblBuyOrdersInMarket;
        private System.Windows.Forms.TextBox txtDebit;
        private System.Windows.Forms.Label lblDebit;
        private System.Windows.Forms.TextBox txtAvCredit;
        private System.Windows.Forms.Label lblAvCredit;
        private System.Windows.Forms.TextBox txtCreditRatio;
        private System.Windows.Forms.Label lblCreditRatio;
        /// <summary>
        /// Every text box below is created ReadOnly, so the form only displays the values that
        /// FillLabels writes.
        /// </summary>
        private System.Windows.Forms.Button btnClose;
        //NOTE: The following procedure is required by the Windows Form Designer
        //It can be modified using the Windows Form Designer.  
        //Do not modify it using the code editor.
        private void InitializeComponent()
        {
            this.lblInvName = new System.Windows.Forms.Label();
            this.txtInvName = new System.Windows.Forms.TextBox();
            this.txtNIN = new System.Windows.Forms.TextBox();
            this.lblNIN = new System.Windows.Forms.Label();
            this.txtUnCollectedBalance = new System.Windows.Forms.TextBox();
            this.lblUnCollectedBalance = new System.Windows.Forms.Label();
            this.txtCollectedBalance = new System.Windows.Forms.TextBox();
            this.lblCollectedBalance = new System.Windows.Forms.Label();
            this.txtCreditLimit = new System.Windows.Forms.TextBox();
            this.lblCreditLimit = new System.Windows.Forms.Label();
            this.txtBuyOrdersInMarket = new System.Windows.Forms.TextBox();
            this.lblBuyOrdersInMarket = new System.Windows.Forms.Label();
            this.txtDebit = new System.Windows.Forms.TextBox();
            this.lblDebit = new System.Windows.Forms.Label();
            this.txtAvCredit = new System.Windows.Forms.TextBox();
            this.lblAvCredit = new System.Windows.Forms.Label();
            this.txtCreditRatio = new System.Windows.Forms.TextBox();
            this.lblCreditRatio = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblInvName
            // 
            this.lblInvName.AutoSize = true;
            this.lblInvName.Location = new System.Drawing.Point(17, 18);
            this.lblInvName.Name = "lblInvName";
            this.lblInvName.Size = new System.Drawing.Size(43, 13);
            this.lblInvName.TabIndex = 0;
            this.lblInvName.Text = "الاسـم:";
            // 
            // txtInvName
            // 
            this.txtInvName.Location = new System.Drawing.Point(209, 14);
            this.txtInvName.Name = "txtInvName";
            this.txtInvName.ReadOnly = true;
            this.txtInvName.Size = new System.Drawing.Size(199, 20);
            this.txtInvName.TabIndex = 1;
            // 
            // txtNIN
            // 
            this.txtNIN.Location = new System.Drawing.Point(585, 14);
            this.txtNIN.Name = "txtNIN";
            this.txtNIN.ReadOnly = true;
            this.txtNIN.Size = new System.Drawing.Size(122, 20);
            this.txtNIN.TabIndex = 3;
            // 
            // lblNIN
            // 
            this.lblNIN.AutoSize = true;
            this.lblNIN.Location = new System.Drawing.Point(442, 18);
            this.lblNIN.Name = "lblNIN";
            this.lblNIN.Size = new System.Drawing.Size(75, 13);
            this.lblNIN.TabIndex = 2;
            this.lblNIN.Text = "رقم المساهم:";
            // 
            // txtUnCollectedBalance
            // 
            this.txtUnCollectedBalance.Location = new System.Drawing.Point(585, 52);
            this.txtUnCollectedBalance.Name = "txtUnCollectedBalance";
            this.txtUnCollectedBalance.ReadOnly = true;
            this.txtUnCollectedBalance.Size = new System.Drawing.Size(122, 20);
            this.txtUnCollectedBalance.TabIndex = 7;
            // 
            // lblUnCollectedBalance
            // 
            this.lblUnCollectedBalance.AutoSize = true;
            this.lblUnCollectedBalance.Location = new System.Drawing.Point(442, 56);
            this.lblUnCollectedBalance.Name = "lblUnCollectedBalance";
            this.lblUnCollectedBalance.Size = new System.Drawing.Size(135, 13);
            this.lblUnCollectedBalance.TabIndex = 6;
            this.lblUnCollectedBalance.Text = "الرصيد النقدى غير المحصل:";
            // 
            // txtCollectedBalance
            // 
            this.txtCollectedBalance.Location = new System.Drawing.Point(209, 52);
            this.txtCollectedBalance.Name = "txtCollectedBalance";
            this.txtCollectedBalance.ReadOnly = true;
            this.txtCollectedBalance.Size = new System.Drawing.Size(199, 20);
            this.txtCollectedBalance.TabIndex = 5;
            // 
            // lblCollectedBalance
            // 
            this.lblCollectedBalance.AutoSize = true;
            this.lblCollectedBalance.Location = new System.Drawing.Point(17, 56);
            this.lblCollectedBalance.Name = "lblCollectedBalance";
            this.lblCollectedBalance.Size = new System.Drawing.Size(116, 13);
            this.lblCollectedBalance.TabIndex = 4;
            this.lblCollectedBalance.Text = "الرصيد النقدى المحصل:";
            // 
            // txtCreditLimit
            // 
            this.txtCreditLimit.Location = new System.Drawing.Point(585, 89);
            this.txtCreditLimit.Name = "txtCreditLimit";
            this.txtCreditLimit.ReadOnly = true;
            this.txtCreditLimit.Size = new System.Drawing.Size(122, 20);
            this.txtCreditLimit.TabIndex = 11;
            // 
            // lblCreditLimit
            // 
            this.lblCreditLimit.AutoSize = true;
            this.lblCreditLimit.Location = new System.Drawing.Point(442, 93);
            this.lblCreditLimit.Name = "lblCreditLimit";
            this.lblCreditLimit.Size = new System.Drawing.Size(61, 13);
            this.lblCreditLimit.TabIndex = 10;
            this.lblCreditLimit.Text = "حد الائتمان:";
            // 
            // txtBuyOrdersInMarket
            // 
            this.txtBuyOrdersInMarket.Location = new System.Drawing.Point(209, 89);
            this.txtBuyOrdersInMarket.Name = "txtBuyOrdersInMarket";
            this.txtBuyOrdersInMarket.ReadOnly = true;
            this.txtBuyOrdersInMarket.Size = new System.Drawing.Size(199, 20);
            this.txtBuyOrdersInMarket.TabIndex = 9;
            // 
            // lblBuyOrdersInMarket
            // 
            this.lblBuyOrdersInMarket.AutoSize = true;
            this.lblBuyOrdersInMarket.Location = new System.Drawing.Point(17, 93);
            this.lblBuyOrdersInMarket.Name = "lblBuyOrdersInMarket";
            this.lblBuyOrdersInMarket.Size = new System.Drawing.Size(184, 13);
            this.lblBuyOrdersInMarket.TabIndex = 8;
            this.lblBuyOrdersInMarket.Text = "رصيد أوامر الشراء الممولة فى السوق:";
            // 
            // txtDebit
            // 
            this.txtDebit.Location = new System.Drawing.Point(585, 127);
            this.txtDebit.Name = "txtDebit";
            this.txtDebit.ReadOnly = true;
            this.txtDebit.Size = new System.Drawing.Size(122, 20);
            this.txtDebit.TabIndex = 15;
            // 
            // lblDebit
            // 
            this.lblDebit.AutoSize = true;
            this.lblDebit.Location = new System.Drawing.Point(442, 131);
            this.lblDebit.Name = "lblDebit";
            this.lblDebit.Size = new System.Drawing.Size(51, 13);
            this.lblDebit.TabIndex = 14;
            this.lblDebit.Text = "المديونية:";
            // 
            // txtAvCredit
            // 
            this.txtAvCredit.Location = new System.Drawing.Point(209, 127);
            this.txtAvCredit.Name = "txtAvCredit";
            this.txtAvCredit.ReadOnly = true;
            this.txtAvCredit.Size = new System.Drawing.Size(199, 20);
            this.txtAvCredit.TabIndex = 13;
            // 
            // lblAvCredit
            // 
            this.lblAvCredit.AutoSize = true;
            this.lblAvCredit.Location = new System.Drawing.Point(17, 131);
            this.lblAvCredit.Name = "lblAvCredit";
            this.lblAvCredit.Size = new System.Drawing.Size(75, 13);
            this.lblAvCredit.TabIndex = 12;
            this.lblAvCredit.Text = "الائتمان المتاح:";
            // 
            // txtCreditRatio
            // 
            this.txtCreditRatio.Location = new System.Drawing.Point(209, 165);
            this.txtCreditRatio.Name = "txtCreditRatio";
            this.txtCreditRatio.ReadOnly = true;
            this.txtCreditRatio.Size = new System.Drawing.Size(199, 20);
            this.txtCreditRatio.TabIndex = 17;
            // 
            // lblCreditRatio
            // 
            this.lblCreditRatio.AutoSize = true;
            this.lblCreditRatio.Location = new System.Drawing.Point(17, 169);
            this.lblCreditRatio.Name = "lblCreditRatio";
            this.lblCreditRatio.Size = new System.Drawing.Size(73, 13);
            this.lblCreditRatio.TabIndex = 16;
            this.lblCreditRatio.Text = "نسبة الائتمان:";
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(612, 164);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 18;
            this.btnClose.Text = "إغــلاق";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // frmFundInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(726, 201);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.txtCreditRatio);
            this.Controls.Add(this.lblCreditRatio);
            this.Controls.Add(this.txtDebit);
            this.Controls.Add(this.lblDebit);
            this.Controls.Add(this.txtAvCredit);
            this.Controls.Add(this.lblAvCredit);
            this.Controls.Add(this.txtCreditLimit);
            this.Controls.Add(this.lblCreditLimit);
            this.Controls.Add(this.txtBuyOrdersInMarket);
            this.Controls.Add(this.lblBuyOrdersInMarket);
            this.Controls.Add(this.txtUnCollectedBalance);
            this.Controls.Add(this.lblUnCollectedBalance);
            this.Controls.Add(this.txtCollectedBalance);
            this.Controls.Add(this.lblCollectedBalance);
            this.Controls.Add(this.txtNIN);
            this.Controls.Add(this.lblNIN);
            this.Controls.Add(this.txtInvName);
            this.Controls.Add(this.lblInvName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Name = "frmFundInfo";
            this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.RightToLeftLayout = true;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "معلومات التمويل";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
