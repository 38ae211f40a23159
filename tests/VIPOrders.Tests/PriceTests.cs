/*
 * Drives frmMain's order form as a broker would and checks the figures it computes for a buy or
 * sell: shares value, commission, bond accrued interest, fund risk fees, the all-balance quantity,
 * the price-limit warning and the trigger-price rounding. Each test builds its form through Order,
 * which picks the customer and share before the side, price and quantity, with Ui.Settle in
 * between so the form's timers and queued work can finish. Private controls and fields are reached
 * by reflection through Ui.Get and Ui.Call. Message boxes are collected in ui.Messages.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace VIPOrders.Tests
{
    /// <summary>The order price as the user types it: value, commission, bonds, funding, all-balance quantity, limits and trigger.</summary>
    public class PriceTests
    {
        /// <summary>
        /// Reads the displayed text of a private control, so the asserts compare the form's own
        /// formatting, thousands separators included.
        /// </summary>
        static string Text(frmMain main, string control) { return Ui.Get<Control>(main, control).Text; }

        /// <summary>Chooses the customer and the share as the user does, then side, price and quantity.</summary>
        static frmMain Order(Ui ui, int customer, string share, bool buy, decimal price, decimal quantity)
        {
            frmMain main = ui.Main("broker", "broker");
            // customer is an index into the customer list, not a customer number; the search click
            // loads that customer before a share is chosen.
            Ui.Get<ComboBox>(main, "cboNinNum").SelectedIndex = customer;
            Ui.Get<Button>(main, "btnSearch").PerformClick();
            Ui.Get<ComboBox>(main, "cboSymbel").SelectedValue = share;
            // Lets the share's loading work run before the side, price and quantity are set on it.
            Ui.Settle();
            Ui.Get<RadioButton>(main, buy ? "rdoBuy" : "rdoSell").Checked = true;
            Ui.Get<NumericUpDown>(main, "cboPrice").Value = price;
            Ui.Get<NumericUpDown>(main, "cboSharesAmount").Value = quantity;
            // The second Settle lets the recalculation started by the quantity reach the labels
            // before the caller reads them.
            Ui.Settle();
            return main;
        }

        [Fact]
        public void SharesPrice_CommissionWithItsFloor_AndATotalAboveTheBalanceInRed()
        {
            using (Ui ui = new Ui())
            {
                // 150 × 100 = 15,000; 0.25% of it is 37.50, so the total is 15,037.50 and stays
                // black.
                frmMain main = Order(ui, 0, "QNBK", true, 150, 100);
                Assert.Equal("15,000.00", Text(main, "lblSharesPriceV"));
                Assert.Equal("37.50", Text(main, "lblCommisionV"));
                Assert.Equal("15,037.50", Text(main, "lblTotalPriceV"));
                Assert.Equal(Color.Black, Ui.Get<Label>(main, "lblTotalPriceV").ForeColor);

                // At 10 shares, 0.25% of 1,500 is 3.75, below the floor, so the commission reads
                // 30 (no decimals) and the total is 1,500 + 30 = 1,530.00.
                Ui.Get<NumericUpDown>(main, "cboSharesAmount").Value = 10;
                Assert.Equal("30", Text(main, "lblCommisionV"));
                Assert.Equal("1,530.00", Text(main, "lblTotalPriceV"));

                // Typing in the price box marks a total above the balance.
                Ui.Get<NumericUpDown>(main, "cboSharesAmount").Value = 1000;
                Ui.Call(Ui.Get<NumericUpDown>(main, "cboPrice"), "OnKeyUp", new KeyEventArgs(Keys.D0));
                // 1,000 × 150 = 150,000 plus 375 commission gives 150,375.00.
                Assert.Equal("150,375.00", Text(main, "lblTotalPriceV"));
                Assert.Equal(Color.Red, Ui.Get<Label>(main, "lblTotalPriceV").ForeColor);
            }
        }

        [Fact]
        public void Bond_IsPricedPer100OfFaceValueWithAccruedInterest()
        {
            using (Ui ui = new Ui())
            {
                // 9,800.00 = 98 × 10 × 10; the commission 9.80 is 0.1% of it, and the accrued
                // 100.00 is added, so the buy total is 9,800 + 9.80 + 100 = 9,909.80.
                frmMain main = Order(ui, 0, "GB2030", true, 98, 10);
                Assert.Equal("9,800.00", Text(main, "lblSharesPriceV"));
                Assert.Equal("9.80", Text(main, "lblCommisionV"));
                Assert.Equal("100.00", Text(main, "lblAccruedValueV"));
                Assert.Equal("9,909.80", Text(main, "lblTotalPriceV"));
                Assert.True(Ui.Get<Label>(main, "lblAccruedValueV").Visible);
                Ui.Get<RadioButton>(main, "rdoSell").Checked = true;
                Ui.Get<NumericUpDown>(main, "cboPrice").Value = 98;
                // The quantity goes to 9 and back to 10 because NumericUpDown raises ValueChanged
                // only when the value differs, which forces a sell recomputation at the same
                // figures.
                Ui.Get<NumericUpDown>(main, "cboSharesAmount").Value = 9;
                Ui.Get<NumericUpDown>(main, "cboSharesAmount").Value = 10;
                // A sale subtracts the commission but still adds the accrued interest: 9,800 −
                // 9.80 + 100 = 9,890.20.
                Assert.Equal("9,890.20", Text(main, "lblTotalPriceV"));
            }
        }

        [Fact]
        public void FundClient_PaysRiskFeesOnTheFundedPart_PercentageOrFlat()
        {
            using (Ui ui = new Ui())
            {
                // Customer index 2 gets the risk-fee box, filled with 200.75 for this order, and
                // lblSharesNo reads 33.
                frmMain main = Order(ui, 2, "QNBK", true, 150, 100);
                Assert.True(Ui.Get<TextBox>(main, "txtRiskFees").Visible);
                Assert.Equal("200.75", Text(main, "txtRiskFees"));
                Assert.Equal(Color.Black, Ui.Get<Label>(main, "lblTotalPriceV").ForeColor);
                Assert.Equal("33", Text(main, "lblSharesNo"));

                // Sets the private fee type to "1" by reflection; the quantity then moves to 101
                // so the fee is recomputed, now as the flat 2.00.
                typeof(frmMain).GetField("FundRiskFeesType", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(main, "1");
                Ui.Get<NumericUpDown>(main, "cboSharesAmount").Value = 101;
                Assert.Equal("2.00", Text(main, "txtRiskFees"));

                // Risk fees belong to buying only; switching to sell hides the box.
                Ui.Get<RadioButton>(main, "rdoSell").Checked = true;
                Assert.False(Ui.Get<TextBox>(main, "txtRiskFees").Visible);
            }
        }

        [Fact]
        public void AllBalance_BuysWhatTheBalanceAllowsWithTheCommissionFloor()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = Order(ui, 0, "QNBK", true, 150, 1);
                Ui.Get<Button>(main, "btnButAllAmount").PerformClick();
                // 665 × 150 = 99,750, plus 249.38 commission at 0.25%, makes 99,999.38; a 666th
                // share would pass 100,000.
                Assert.Equal(665, Ui.Get<NumericUpDown>(main, "cboSharesAmount").Value);
                // The first form is disposed before the second customer is ordered on a new one.
                main.Dispose();

                main = Order(ui, 2, "QNBK", true, 151, 1);
                Ui.Get<Button>(main, "btnButAllAmount").PerformClick();
                Assert.Equal(32, Ui.Get<NumericUpDown>(main, "cboSharesAmount").Value);
                // At 5,000 not one share fits, so the button shows MSG13, which is the test's only
                // message.
                Ui.Get<NumericUpDown>(main, "cboPrice").Value = 5000;
                Ui.Get<Button>(main, "btnButAllAmount").PerformClick();
                Assert.Equal(new[] { ui.Config.OutLangData("MSG13") }, ui.Messages);
            }
        }

        [Fact]
        public void LeavingThePriceBox_WarnsOutsideTheLimits()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = Order(ui, 0, "QNBK", true, 150, 10);
                // Calls the Leave handler directly with null sender and arguments; 150 lies within
                // the share's limits, so there is no message.
                Ui.Call(main, "cboPrice_Leave_1", null, null);
                Assert.Empty(ui.Messages);
                // 170 lies above the upper limit and gives MSG26.
                Ui.Get<NumericUpDown>(main, "cboPrice").Value = 170;
                Ui.Call(main, "cboPrice_Leave_1", null, null);
                Assert.Equal(new[] { ui.Config.OutLangData("MSG26") }, ui.Messages);
                // An upper limit shown as "no limit" is not compared.
                Ui.Get<Label>(main, "lblLimitUp").Text = ui.Config.OutLangData("NoLimit");
                // Single: once the upper-limit label reads the no-limit text, the same price 170
                // no longer adds a message.
                Ui.Call(main, "cboPrice_Leave_1", null, null);
                Assert.Single(ui.Messages);
            }
        }

        /// <summary>
        /// A buy rounds the trigger down and a sell rounds it up, to a step that grows with the
        /// price: 12.34 keeps 0.01, 31.23 and 31.27 move in 0.05, and 52.37 and 52.97 move in 0.1.
        /// </summary>
        [Theory]
        [InlineData(true, 52.37, 52.3)]
        [InlineData(false, 52.37, 52.4)]
        [InlineData(false, 52.97, 53)]
        [InlineData(true, 31.23, 31.20)]
        [InlineData(false, 31.23, 31.25)]
        [InlineData(true, 31.27, 31.25)]
        [InlineData(false, 31.27, 31.3)]
        [InlineData(true, 12.34, 12.34)]
        public void TriggerPrice_IsRoundedToTheStepOfItsBand(bool buy, double typed, double rounded)
        {
            using (Ui ui = new Ui())
            {
                frmMain main = Order(ui, 0, "QNBK", buy, 150, 10);
                NumericUpDown trigger = Ui.Get<NumericUpDown>(main, "cboTriggerPrice");
                // InlineData cannot hold decimal, so the values come as double and are cast;
                // decimal equality ignores scale, so 31.20 matches 31.2.
                trigger.Value = (decimal)typed;
                Assert.Equal((decimal)rounded, trigger.Value);
            }
        }
    }
}
