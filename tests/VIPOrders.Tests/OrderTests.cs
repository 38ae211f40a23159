/*
 * Checks single-customer orders through the main window: sending, field checks, server refusals,
 * amending, cancelling, the order lists, order status, a lost session, quick orders from the watch
 * list and prices picked from the depth and limit labels. Start logs in as the broker, picks the
 * first customer and begins a QNBK order. Send fills the fields and clicks Send with ui.Answer set
 * to Yes, so the confirm question is accepted. The figures rest on the market the tests see: a buy
 * at 151.1 fills, one at 140 stays open, 165 is the top limit and 150.9 the best bid.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using OrderServer;
using VIPOrders.GUI;
using Xunit;

namespace VIPOrders.Tests
{
    /// <summary>Orders for one customer: send, amend, cancel, the lists, the status, a lost session and quick orders.</summary>
    public class OrderTests
    {
        /// <summary>
        /// Shorthand for Ui.Get, which finds a control of the given type on the window by its name.
        /// </summary>
        static T Get<T>(frmMain main, string control) { return Ui.Get<T>(main, control); }

        /// <summary>The broker's first customer (1001: cash 100,000, 1,000 QNBK), a new order for QNBK begun.</summary>
        static frmMain Start(Ui ui)
        {
            // Index 0 picks customer 1001, whose cash and holding the balance and quantity checks
            // rely on.
            frmMain main = ui.Main("broker", "broker");
            Get<ComboBox>(main, "cboNinNum").SelectedIndex = 0;
            NewOrder(main);
            return main;
        }

        /// <summary>The new-order button, then the share, as the user begins each order.</summary>
        static void NewOrder(frmMain main)
        {
            // The search button begins a new order, and the share is chosen after it; Settle is
            // called after each step whose effect the next one reads.
            Get<Button>(main, "btnSearch").PerformClick();
            Ui.Settle();
            Get<ComboBox>(main, "cboSymbel").SelectedValue = "QNBK";
            Ui.Settle();
        }

        static void Fill(frmMain main, bool buy, decimal price, decimal quantity, int priceType = 0)
        {
            // priceType is the index in the price type list; the field-check cases use 0 for a
            // limit order, 1 for market, 2 for stop and 3 for stop limit.
            Get<RadioButton>(main, buy ? "rdoBuy" : "rdoSell").Checked = true;
            Get<ComboBox>(main, "cboPriceType").SelectedIndex = priceType;
            Get<NumericUpDown>(main, "cboPrice").Value = price;
            Get<NumericUpDown>(main, "cboSharesAmount").Value = quantity;
        }

        static void Send(Ui ui, frmMain main, bool buy, decimal price, decimal quantity, int priceType = 0)
        {
            // When the order panel is disabled a new order is begun first, so the fields below can
            // be filled.
            if (!Get<GroupBox>(main, "pnlColored").Enabled) NewOrder(main);
            Fill(main, buy, price, quantity, priceType);
            // Yes accepts the confirm question each send asks; that question is also recorded in
            // ui.Messages, which is why two sends leave two messages.
            ui.Answer = DialogResult.Yes;
            Get<Button>(main, "btnSend").PerformClick();
            Ui.Settle();
        }

        /// <summary>The refresh button works while an order is begun.</summary>
        static void Refresh(frmMain main)
        {
            // Refresh is pressed with an order begun, beginning one when the panel is disabled.
            if (!Get<GroupBox>(main, "pnlColored").Enabled) NewOrder(main);
            Get<Button>(main, "btnRefresh").PerformClick();
        }

        static ListView Orders(frmMain main) { return Get<ListView>(main, "lstOrders"); }

        static void Select(ListView list, params int[] rows)
        {
            // Every item's selection is set, so rows not listed are deselected and no earlier
            // selection carries over.
            foreach (ListViewItem item in list.Items) item.Selected = rows.Contains(item.Index);
        }

        [Fact]
        public void SendingAnOrder_FillsOrLeavesItOpen_AndRefreshesBalanceAndList()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = Start(ui);
                // 10 at 151.1 costs 1,511; with 30 of commission the balance falls from 100,000 to
                // 98,459.
                Send(ui, main, true, 151.1m, 10);
                Order filled = ui.Server.Orders.Single();
                Assert.Equal("COMP", filled.Status);
                Assert.Equal("98,459.0", Get<Label>(main, "lblBalanceV").Text);
                // The open order at 140 still takes 1,400 plus 30 from the balance: 98,459 less
                // 1,430 is 97,029.
                Send(ui, main, true, 140, 10);
                Assert.Equal("OPEN", ui.Server.Orders[1].Status);
                Assert.Equal("97,029.0", Get<Label>(main, "lblBalanceV").Text);
                // With active-only unchecked the filled order is listed too; the serials are
                // sorted because the row order isn't asserted.
                Get<CheckBox>(main, "chkActiveOrders").Checked = false;
                Refresh(main);
                Assert.Equal(new[] { "1", "2" }, Orders(main).Items.Cast<ListViewItem>().Select(i => i.SubItems["Sl_No"].Text).OrderBy(n => n));
                // Only the two confirm questions were shown, no error.
                Assert.Equal(2, ui.Messages.Count);
            }
        }

        [Theory]
        [InlineData("no share", "MSG24")]
        [InlineData("no quantity", "MSG25")]
        [InlineData("expiry after a year", "MSG27")]
        [InlineData("price above the limit", "MSG26")]
        [InlineData("market order in 606", "AcceptOnlyStopLimit")]
        [InlineData("stop without trigger", "MSG28")]
        [InlineData("sell stop above the price", "MSG29")]
        [InlineData("buy stop below the price", "MSG31")]
        [InlineData("sell stop limit price above trigger", "MSG30")]
        [InlineData("buy stop limit price below trigger", "MSG32")]
        [InlineData("disclosed with a market order", "MSGDISCLOSURETYPE")]
        [InlineData("disclosed on a small order", "MSGDISCLOSURELESS")]
        [InlineData("disclosed above the order", "MSGDISCLOSUREMORE")]
        public void CheckFields_RefusesWithItsMessage(string rule, string message)
        {
            using (Ui ui = new Ui())
            {
                // Each case fills an order that breaks the named rule, clicks Send, and expects
                // just that message with no order reaching the server.
                frmMain main = Start(ui);
                NumericUpDown trigger = Get<NumericUpDown>(main, "cboTriggerPrice");
                NumericUpDown disclosed = Get<NumericUpDown>(main, "discloseV");
                switch (rule)
                {
                    // The share is cleared after Fill, so the other fields hold valid values.
                    case "no share": Fill(main, true, 150, 10); Get<ComboBox>(main, "cboSymbel").SelectedIndex = -1; break;
                    case "no quantity": Fill(main, true, 150, 0); break;
                    case "expiry after a year":
                        Fill(main, true, 150, 10);
                        Get<ComboBox>(main, "cbOrderValidity").SelectedValue = "6";
                        Get<DateTimePicker>(main, "dtpExpirationDate").Value = DateTime.Now.Date.AddYears(1).AddDays(1);
                        break;
                    // 170 is above the 165 top limit.
                    case "price above the limit": Fill(main, true, 170, 10); break;
                    // The private currentMarketStatus field is set by reflection after the market
                    // order is filled in.
                    case "market order in 606": Fill(main, true, 150, 10, 1); typeof(frmMain).GetField("currentMarketStatus", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(main, "606"); break;
                    case "stop without trigger": Fill(main, false, 150, 10, 2); trigger.Value = 0; break;
                    // A sell stop with trigger 152 over the price 150 is refused, and so is a buy
                    // stop with trigger 140 under 150.
                    case "sell stop above the price": Fill(main, false, 150, 10, 2); trigger.Value = 152; break;
                    case "buy stop below the price": Fill(main, true, 150, 10, 2); trigger.Value = 140; break;
                    // For stop limit, a sell priced 149 over its trigger 148 is refused, and a buy
                    // priced 154 under its trigger 155.
                    case "sell stop limit price above trigger": Fill(main, false, 149, 10, 3); trigger.Value = 148; break;
                    case "buy stop limit price below trigger": Fill(main, true, 154, 10, 3); trigger.Value = 155; break;
                    // The disclosed cases pair a disclosed 100 with a market order of 1,500 or a
                    // limit order of 500, and a disclosed 2,000 with an order of 1,500.
                    case "disclosed with a market order": Fill(main, true, 150, 1500, 1); disclosed.Value = 100; break;
                    case "disclosed on a small order": Fill(main, true, 150, 500); disclosed.Value = 100; break;
                    case "disclosed above the order": Fill(main, true, 150, 1500); disclosed.Value = 2000; break;
                }
                Get<Button>(main, "btnSend").PerformClick();
                Assert.Equal(new[] { ui.Config.OutLangData(message) }, ui.Messages);
                Assert.Empty(ui.Server.Orders);
            }
        }

        [Fact]
        public void ServerRefusal_IsShownAsItComes_AndALostServerAsConnectionLost()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = Start(ui);
                // Selling 2,000 of the 1,000 held is refused by the server, and its own text is
                // shown as the last message.
                Send(ui, main, false, 150, 2000);
                Assert.Equal("الكمية أكبر من الأسهم المملوكة", ui.Messages.Last());
                // With the server stopped the send gets ConnectionLost, and the checks below find
                // the panel and quantity still filled.
                ui.Server.Stop();
                Send(ui, main, false, 150, 10);
                Assert.Contains(ui.Config.OutLangData("ConnectionLost"), ui.Messages);
                // Nothing was sent: the order stays on screen to be sent again.
                Assert.True(Get<GroupBox>(main, "pnlColored").Enabled);
                Assert.Equal(10, Get<NumericUpDown>(main, "cboSharesAmount").Value);
            }
        }

        [Fact]
        public void AmendingAnOrder_SendsTheNewQuantity_AndRefusesExecutedOrCancelledOnes()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = Start(ui);
                // Serial 1 stays open at 140 and serial 2 fills at 151.1.
                Send(ui, main, true, 140, 10);
                Send(ui, main, true, 151.1m, 5);
                Get<CheckBox>(main, "chkActiveOrders").Checked = false;
                Refresh(main);
                ListView list = Orders(main);
                // Rows are found by serial, not by position, since the list order isn't fixed.
                int open = list.Items.Cast<ListViewItem>().First(i => i.SubItems["Sl_No"].Text == "1").Index;
                int done = list.Items.Cast<ListViewItem>().First(i => i.SubItems["Sl_No"].Text == "2").Index;

                // Amending the filled order is refused with MSG2.
                Select(list, done);
                Get<MenuItem>(main, "mnuAmendListedOrder").PerformClick();
                Assert.Equal(ui.Config.OutLangData("MSG2"), ui.Messages.Last());

                Select(list, open);
                Get<MenuItem>(main, "mnuAmendListedOrder").PerformClick();
                // Amending loads serial 1 into _SERIAL_NUMBER and locks the share box; after the
                // send the server holds 20 shares and the serial is cleared.
                Assert.Equal("1", Ui.Get<string>(main, "_SERIAL_NUMBER"));
                Assert.False(Get<ComboBox>(main, "cboSymbel").Enabled);
                Get<NumericUpDown>(main, "cboSharesAmount").Value = 20;
                Get<Button>(main, "btnSend").PerformClick();
                Assert.Equal(20, ui.Server.Orders[0].Shares);
                Assert.Equal("", Ui.Get<string>(main, "_SERIAL_NUMBER"));

                // The server's order is marked cancelled directly; after a refresh, amending it
                // gives MSG1.
                ui.Server.Orders[0].Status = "CAN";
                Refresh(main);
                Select(list, open);
                Get<MenuItem>(main, "mnuAmendListedOrder").PerformClick();
                Assert.Equal(ui.Config.OutLangData("MSG1"), ui.Messages.Last());

                // An order priced 1,000 or more, listed anew when its customer is chosen again.
                Send(ui, main, true, 139, 10);
                ui.Server.Orders[2].Price = 1400;
                // Switching to the second customer and back lists the first customer's orders
                // again, so serial 3 shows the 1,400 set on the server.
                Get<ComboBox>(main, "cboNinNum").SelectedIndex = 1;
                NewOrder(main);
                Get<ComboBox>(main, "cboNinNum").SelectedIndex = 0;
                NewOrder(main);
                Select(list, list.Items.Cast<ListViewItem>().First(i => i.SubItems["Sl_No"].Text == "3").Index);
                Get<MenuItem>(main, "mnuAmendListedOrder").PerformClick();
                Assert.Equal("3", Ui.Get<string>(main, "_SERIAL_NUMBER"));
                Assert.Equal(1400, Get<NumericUpDown>(main, "cboPrice").Value);

                // A lost server leaves the amendment on screen.
                Get<NumericUpDown>(main, "cboPrice").Value = 139;
                // The server is stopped before Send, so the amendment fails and serial 3 stays in
                // _SERIAL_NUMBER.
                ui.Server.Stop();
                Get<Button>(main, "btnSend").PerformClick();
                Assert.Equal(ui.Config.OutLangData("ConnectionLost"), ui.Messages.Last());
                Assert.Equal("3", Ui.Get<string>(main, "_SERIAL_NUMBER"));
            }
        }

        [Fact]
        public void AmendingFromTheUsersOrdersTab_SendsTheNewQuantity_AndKeepsTheExpiry()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = Start(ui);
                // The order is sent with validity 6 and an expiry five days on; the amendment must
                // send the same expiry back.
                DateTime expiry = DateTime.Now.Date.AddDays(5);
                Get<ComboBox>(main, "cbOrderValidity").SelectedValue = "6";
                Get<DateTimePicker>(main, "dtpExpirationDate").Value = expiry;
                Send(ui, main, true, 140, 10);
                // Index 1 is the user's orders tab, whose list is read below.
                Get<TabControl>(main, "tabOrders").SelectedIndex = 1;
                // The second refresh updates the listed order in place.
                Refresh(main);
                Select(Get<ListView>(main, "lstOrdersByUser"), 0);
                Get<MenuItem>(main, "mnuAmendListedOrder").PerformClick();
                Assert.False(Get<ComboBox>(main, "cboSymbel").Enabled);
                Get<NumericUpDown>(main, "cboSharesAmount").Value = 20;
                Get<Button>(main, "btnSend").PerformClick();
                Assert.Equal(20, ui.Server.Orders[0].Shares);
                Assert.Equal(expiry, ui.Server.Orders[0].Expiry);
            }
        }

        [Fact]
        public void CancellingOneOrder_AsksFirst_AndSeveralGoThroughTheCancelList()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = Start(ui);
                // Three buys at 140, 141 and 142, all below the 151.1 that fills, so all stay
                // open.
                for (int i = 0; i < 3; i++) Send(ui, main, true, 140 + i, 10);
                Refresh(main);
                ListView list = Orders(main);
                Assert.Equal(3, list.Items.Count);

                Select(list, 0);
                string first = list.Items[0].SubItems["Sl_No"].Text;
                // Cancelling one order adds exactly one message, its confirm question, which Yes
                // accepts; on failure every message is shown.
                int before = ui.Messages.Count;
                Get<Button>(main, "btnCancelOrder").PerformClick();
                Assert.True(before + 1 == ui.Messages.Count, string.Join(" | ", ui.Messages));
                Assert.Equal("CAN", ui.Server.Orders.Single(o => o.SlNo.ToString() == first).Status);

                Refresh(main);
                Assert.Equal(2, list.Items.Count);
                int listed = 0;
                // Several selected rows go through the cancel list dialog, which must show both
                // before confirming.
                ui.OnDialog<frmMultyCancelConfirm>(form => { listed = form.lstSelected.Items.Count; form.btnConfirm.PerformClick(); });
                Select(list, 0, 1);
                Get<MenuItem>(main, "mnuCancelListedOrder").PerformClick();
                Assert.Equal(2, listed);
                Assert.All(ui.Server.Orders, o => Assert.Equal("CAN", o.Status));
            }
        }

        [Fact]
        public void CancellingInEnglishWithSeveralCustomersPicked_AsksFirst_AndALostServerLeavesItOnScreen()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = Start(ui);
                // After switching to English a new order is begun before sending.
                Get<MenuItem>(main, "mnuEnglish").PerformClick();
                NewOrder(main);
                Send(ui, main, true, 140, 10);
                Refresh(main);
                ui.OnDialog<frmMultyNins>(form => { form.lstNins.SetItemChecked(0, true); form.lstNins.SetItemChecked(1, true); form.btnOK.PerformClick(); });
                Get<Button>(main, "btnMultyOrder").PerformClick();
                Ui.Settle();
                Select(Orders(main), 0);
                // With two customers picked the cancel still asks first; No leaves the order open,
                // and the question begins with the cancel order type.
                ui.Answer = DialogResult.No;
                int before = ui.Messages.Count;
                Get<Button>(main, "btnCancelOrder").PerformClick();
                Assert.Equal(before + 1, ui.Messages.Count);
                Assert.StartsWith("Order type: Cancel order", ui.Messages.Last());
                Assert.Equal("OPEN", ui.Server.Orders[0].Status);

                // With the server stopped, Yes gets ConnectionLost and serial 1 stays in
                // _SERIAL_NUMBER.
                ui.Server.Stop();
                ui.Answer = DialogResult.Yes;
                Get<Button>(main, "btnCancelOrder").PerformClick();
                Assert.Equal(ui.Config.OutLangData("ConnectionLost"), ui.Messages.Last());
                Assert.Equal("1", Ui.Get<string>(main, "_SERIAL_NUMBER"));
            }
        }

        [Fact]
        public void OrderLists_UpdateColourSortAndToggle()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = Start(ui);
                Send(ui, main, true, 140, 10);
                Send(ui, main, true, 139, 10);
                ListView list = Orders(main);
                Refresh(main);
                Assert.Equal(2, list.Items.Count);
                // Open rows are coloured lavender.
                Assert.Equal(System.Drawing.Color.Lavender, list.Items[0].BackColor);

                // Once inactive orders are listed, with the date picker enabled, the cancelled
                // serial 2 is red.
                ui.Server.Orders[1].Status = "CAN";
                Get<CheckBox>(main, "chkActiveOrders").Checked = false;
                Assert.True(Get<DateTimePicker>(main, "dtpOrdersDate").Enabled);
                Refresh(main);
                Assert.Equal(System.Drawing.Color.Red, list.Items.Cast<ListViewItem>().Single(i => i.SubItems["Sl_No"].Text == "2").BackColor);
                // Back on active only, just serial 1 remains, and the user's orders tab lists the
                // same.
                Get<CheckBox>(main, "chkActiveOrders").Checked = true;
                Refresh(main);
                Assert.Equal(new[] { "1" }, list.Items.Cast<ListViewItem>().Select(i => i.SubItems["Sl_No"].Text));

                Get<TabControl>(main, "tabOrders").SelectedIndex = 1;
                ListView byUser = Get<ListView>(main, "lstOrdersByUser");
                Assert.Equal(new[] { "1" }, byUser.Items.Cast<ListViewItem>().Select(i => i.SubItems["Sl_No"].Text));
                Get<TabControl>(main, "tabOrders").SelectedIndex = 0;

                // Serial 3 is added while the cancelled serial 2 stays hidden; the first click on
                // the serial column sorts ascending and the second descending.
                Send(ui, main, true, 138, 10);
                Refresh(main);
                int column = list.Columns["Sl_No"].Index;
                Ui.Call(main, "lstOrders_ColumnClick", list, new ColumnClickEventArgs(column));
                Assert.Equal(new[] { "1", "3" }, list.Items.Cast<ListViewItem>().Select(i => i.SubItems["Sl_No"].Text));
                Ui.Call(main, "lstOrders_ColumnClick", list, new ColumnClickEventArgs(column));
                Assert.Equal(new[] { "3", "1" }, list.Items.Cast<ListViewItem>().Select(i => i.SubItems["Sl_No"].Text));

                // Turning auto refresh off stops the refresh timer.
                Get<CheckBox>(main, "chkAutoRefresh").Checked = false;
                Assert.False(Get<Timer>(main, "tmrRefreshOrders").Enabled);
                // The list size menu toggles: the first click docks the orders panel to the top
                // and hides the order panel, the second restores both.
                Get<MenuItem>(main, "mnuOrdersListSize").PerformClick();
                Assert.Equal(DockStyle.Top, Get<Panel>(main, "pnlOrders").Dock);
                Assert.False(Get<Panel>(main, "pnlOrder").Visible);
                Get<MenuItem>(main, "mnuOrdersListSize").PerformClick();
                Assert.Equal(DockStyle.None, Get<Panel>(main, "pnlOrders").Dock);
                Assert.True(Get<Panel>(main, "pnlOrder").Visible);
            }
        }

        [Fact]
        public void OrderStatus_ShowsTheHistory()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = Start(ui);
                // A filled order has two history rows, entry and execution, each for 10 shares;
                // each row is read from its second and third columns.
                Send(ui, main, true, 151.1m, 10);
                Get<CheckBox>(main, "chkActiveOrders").Checked = false;
                Refresh(main);
                Select(Orders(main), 0);
                string[] steps = null;
                ui.OnDialog<frmOrderStatus>(form => steps = form.lstHistory.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text + " " + i.SubItems[2].Text).ToArray());
                Get<MenuItem>(main, "mnuListedOrderStatus").PerformClick();
                Assert.Equal(new[] { "إدخال 10", "تنفيذ 10" }, steps);
            }
        }

        [Fact]
        public void LostSession_LogsInAgainAndTheListReloads()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = Start(ui);
                Send(ui, main, true, 140, 10);
                NewOrder(main);
                // ForgetSessions drops the login on the server side; the price timer tick must
                // still run without an error box.
                ui.Server.ForgetSessions();
                // The price timer refreshes the watch list's share without an error box.
                Ui.Call(main, "tmrPrices_Tick", null, null);
                Assert.DoesNotContain(ui.Messages, m => m.Contains("Error in"));
                // The disconnect and login dialogs are answered in turn, reconnecting as the
                // broker when the refresh meets the lost session.
                ui.OnDialog<frmDisconnect>(form => form.btnReconnect.PerformClick());
                ui.OnDialog<frmLogin>(form => { form.txtUserName.Text = "broker"; form.txtPassword.Text = "broker"; form.btnGO.PerformClick(); });
                Refresh(main);
                Assert.Equal("true", ui.Config.strLoged);
                // A second refresh after logging in again lists the one open order.
                Refresh(main);
                Assert.Single(Orders(main).Items);

                // A second lost session after the reconnect brings the dialog and the window back again.
                ui.Server.ForgetSessions();
                // Losing the session again must bring the disconnect dialog back and leave the
                // main window visible; the list is cleared first to show the refresh fills it
                // again.
                bool reconnected = false;
                ui.OnDialog<frmDisconnect>(form => { reconnected = true; form.btnReconnect.PerformClick(); });
                ui.OnDialog<frmLogin>(form => { form.txtUserName.Text = "broker"; form.txtPassword.Text = "broker"; form.btnGO.PerformClick(); });
                Refresh(main);
                Assert.True(reconnected);
                Assert.True(main.Visible);
                Orders(main).Items.Clear();
                Refresh(main);
                Assert.Single(Orders(main).Items);
            }
        }

        [Fact]
        public void QuickOrders_FromTheWatchListMenu()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = Start(ui);
                // Yes accepts each quick order's confirm question.
                ui.Answer = DialogResult.Yes;
                decimal price = 0;
                // Buy at highest opens the quick order dialog at the 165 top limit, so the buy
                // fills.
                ui.OnDialog<frmOrderFromFly>(form => { price = form.txtPrice.Value; form.txtShares.Value = 10; form.btnSend.PerformClick(); });
                Get<MenuItem>(main, "mnuBuyAtHighest").PerformClick();
                Assert.Equal(165, price);
                Assert.Equal("COMP", ui.Server.Orders.Last().Status);

                // Buy at price sends the typed 140, which stays open.
                ui.OnDialog<frmOrderFromFly>(form => { form.txtShares.Value = 5; form.txtPrice.Value = 140; form.btnSend.PerformClick(); });
                Get<MenuItem>(main, "mnuBuyAtPrice").PerformClick();
                Assert.Equal(140, ui.Server.Orders.Last().Price);
                Assert.Equal("OPEN", ui.Server.Orders.Last().Status);

                // Sell at market sends a sell with fix type 1 that fills at the 150.9 best bid.
                ui.OnDialog<frmOrderFromFly>(form => { form.txtShares.Value = 5; form.btnSend.PerformClick(); });
                Get<MenuItem>(main, "mnuSellAtMarket").PerformClick();
                Order market = ui.Server.Orders.Last();
                Assert.Equal("1", market.FixType);
                Assert.False(market.Buy);
                Assert.Equal(150.9m, market.AvgPrice);
            }
        }

        [Fact]
        public void ClickingADepthRowOrALimit_PutsItsPriceInThePriceBox()
        {
            using (Ui ui = new Ui())
            {
                frmMain main = Start(ui);
                // Clicking the top-limit label puts 165 in the price box.
                Ui.Call(main, "lblLimitUp_Click_1", null, null);
                Assert.Equal(165, Get<NumericUpDown>(main, "cboPrice").Value);
                ListView bids = Get<ListView>(main, "lstMarketPriceBuy");
                Select(bids, 0);
                // A double left-click on the selected first bid row puts its 150.9 in the price
                // box.
                Ui.Call(main, "lstMarketOrderBuy_MouseDown", bids, new MouseEventArgs(MouseButtons.Left, 2, 5, 5, 0));
                Assert.Equal(150.9m, Get<NumericUpDown>(main, "cboPrice").Value);
            }
        }
    }
}
