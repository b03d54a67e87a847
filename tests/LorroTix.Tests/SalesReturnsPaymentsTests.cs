/*
 * Drives the app's sale return, receive money, customer refund, customer settlement, credit note
 * and recurring invoice pages as a user would, against a live server. There is no shared fixture:
 * each test signs in anew and seeds what it needs through Books helpers or direct posts to the
 * API. It then taps menus, fills forms and waits with RunUntil for the view models to reach the
 * expected state. Results are checked on screen, through list rows, labels and toasts, and in some
 * tests by reading the saved record back from the server.
 */
using System;
using System.IO;
using System.Linq;
using LorroTix.Enumerations;
using LorroTix.ViewModels;
using LorroTix.Views;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xunit;

namespace LorroTix.Tests
{
    /// <summary>Sale returns, receive money, customer refunds, settlements, credit notes, recurring invoices.</summary>
    public class SalesReturnsPaymentsTests
    {
        [Fact]
        public void SaleReturnSavedAndApprovedShowsInTheList()
        {
            AppSession.SignIn();
            Books.Masters();
            var list = (SaleReturnListViewModel)AppSession.Open<SaleReturnListView>("Sale Returns").BindingContext;
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<SaleReturnFormView>();
            var form = (SaleReturnFormViewModel)page.BindingContext;
            // Waits for the customer list to load; the test expects exactly one customer in it.
            AppSession.RunUntil(() => form.CustomerList?.Count == 1);
            AppSession.Choose(page, "Asif Traders");

            AppSession.Press(page, "Add Product Detail");
            var linePage = AppSession.WaitFor<SaleReturnDetailFormView>();
            var line = (SaleReturnDetailFormViewModel)linePage.BindingContext;
            // The line page needs both its products and its discount choices loaded before a
            // product is picked.
            AppSession.RunUntil(() => line.ProductList?.Count == 1 && line.DiscountList != null);
            AppSession.Choose(linePage, "Pen");
            // Waits for the picked product's price of 50 to fill in.
            AppSession.RunUntil(() => line.SaleReturnDetail.Price == 50);
            AppSession.Type(linePage, "Quantity", 2);
            // 10 % off in the line's discount box: saved as the company's default discount.
            AppSession.RunUntil(() => line.Flags == 0);
            // The % choice switches the discount box to a percentage before the 10 is typed.
            AppSession.Choose(linePage, "%");
            AppSession.Type(linePage, "Discount %", 10);
            AppSession.Menu(linePage, "Save");
            AppSession.WaitFor<SaleReturnFormView>();
            // 2 × 50 = 100, less 10 % = 90.
            Assert.Equal(90, form.SaleReturn.NetAmount);

            AppSession.Menu(page, "Save And Approve");
            AppSession.WaitFor<SaleReturnListView>();
            // The list refreshes after the form closes; the test waits for the approved row of 90.
            AppSession.RunUntil(() => list.SaleReturn.Any(r => r.Status == SaleReturnStatus.Approved && r.NetAmount == 90));
            // The row shows the customer, the return's number, the currency and the amount.
            Books.Shows(list.SaleReturn[0], "Asif Traders", "SR-00001", "PKR", "90.00");

            // Made from an invoice of 5 pens, a first return of 2 is approved: a second made from it offers the 3 left.
            AppSession.Post("SaleInvoices/SaveAndApprove?allowOutOfStock=true", new
            {
                Date = DateTime.Today, DueDate = DateTime.Today, form.SaleReturn.CustomerId, form.SaleReturn.CurrencyId, ExchangeRate = 1m, NetAmount = 250m,
                SaleInvoiceDetails = new[] { new { form.SaleReturn.SaleReturnDetails[0].ProductId, form.SaleReturn.SaleReturnDetails[0].Product, Quantity = 5m, Price = 50m, GrossAmount = 250m, NetAmount = 250m, Discounts = new object[0], Taxes = new object[0] } }
            });
            // The invoice was posted through the API with allowOutOfStock for 5 pens at 50, with
            // the same customer, currency and product as the return; it reaches the app when the
            // list loads.
            var invoices = (SaleInvoiceListViewModel)AppSession.Open<SaleInvoiceListView>("Sale Invoices").BindingContext;
            AppSession.RunUntil(() => invoices.SaleInvoice?.Count == 1);
            AppSession.TapRow(invoices.SaleInvoice[0]);
            var invoice = AppSession.WaitFor<SaleInvoiceFormView>();
            // Create Sale Return needs the loaded invoice, so the test waits for its Id.
            AppSession.RunUntil(() => ((SaleInvoiceFormViewModel)invoice.BindingContext).SaleInvoice?.Id > 0);
            AppSession.Menu(invoice, "Create Sale Return");
            page = AppSession.WaitFor<SaleReturnFormView>();
            form = (SaleReturnFormViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.SaleReturn?.SaleReturnDetails?.Count == 1);
            // A return made from the invoice starts with all 5 invoiced pens.
            Books.Shows(form.SaleReturn.SaleReturnDetails[0], "Pen", "Qty: 5 pcs");
            AppSession.TapRow(form.SaleReturn.SaleReturnDetails[0]);
            linePage = AppSession.WaitFor<SaleReturnDetailFormView>();
            AppSession.RunUntil(() => ((SaleReturnDetailFormViewModel)linePage.BindingContext).Flags == 0);
            // 2 of the 5 are returned: 2 × 50 = 100, with no discount this time.
            AppSession.Type(linePage, "Quantity", 2);
            AppSession.Menu(linePage, "Save");
            AppSession.WaitFor<SaleReturnFormView>();
            AppSession.RunUntil(() => form.SaleReturn.NetAmount == 100);
            AppSession.Menu(page, "Save And Approve");
            // Approving a return made from an invoice goes back to the invoice page, not to the
            // list.
            AppSession.RunUntil(() => AppSession.Shown == invoice);
            AppSession.Menu(invoice, "Create Sale Return");
            page = AppSession.WaitFor<SaleReturnFormView>();
            form = (SaleReturnFormViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.SaleReturn?.SaleReturnDetails?.Count == 1);
            // 5 - 2 = 3 pens are left to return, worth 3 × 50 = 150.
            Books.Shows(form.SaleReturn.SaleReturnDetails[0], "Pen", "Qty: 3 pcs", "150.0");
        }

        [Fact]
        public void SaleReturnWithoutCustomerOrLinesIsNotSaved()
        {
            AppSession.SignIn();
            Books.Masters();
            AppSession.Open<SaleReturnListView>("Sale Returns");
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<SaleReturnFormView>();
            var form = (SaleReturnFormViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.CustomerList?.Count == 1);
            // No customer: the form stays, its customer box showing why.
            AppSession.Menu(page, "Save And Approve");
            AppSession.RunUntil(() => page.Descendants().OfType<Label>().Any(l => l.IsVisible && l.Text == "Customer is required."));
            Assert.Same(page, AppSession.Shown);
            AppSession.Choose(page, "Asif Traders");
            AppSession.Menu(page, "Save And Approve");
            // With a customer but no lines, the Add Product Detail button's border turns red and
            // the page stays open.
            AppSession.RunUntil(() => form.SaleReturnDetailButtonBorderColor == "Red");
            Assert.Same(page, AppSession.Shown);
            // Nothing reached the server: its first page of sale returns is empty.
            Assert.Empty(AppSession.Send(System.Net.Http.HttpMethod.Get, "SaleReturns?page=1&size=10")["ModelList"]);
        }

        [Fact]
        public void ReceiveMoneyInCashIsApprovedAndListed()
        {
            AppSession.SignIn();
            Books.CashAccount();
            Books.Masters();
            var list = (CustomerPaymentListViewModel)AppSession.Open<CustomerPaymentListView>("Receive Money").BindingContext;
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<CustomerPaymentPostView>();
            var form = (CustomerPaymentPostViewModel)page.BindingContext;
            // No customer: the form stays, its customer box showing why.
            AppSession.Menu(page, "Save And Approve");
            AppSession.RunUntil(() => page.Descendants().OfType<Label>().Any(l => l.IsVisible && l.Text == "Customer is required."));
            Assert.Same(page, AppSession.Shown);
            // The lambda fills the payment line page. Picking the Cash mode fills in the cash
            // account, which is waited for before the amount is typed.
            Books.Fill(page, "Asif Traders", "Add Payment Detail", (line, amount) =>
            {
                AppSession.Choose(line, "Cash");
                AppSession.RunUntil(() => ((CustomerPaymentDetailPostViewModel)line.BindingContext).SelectedAccount?.Name == "Cash in hand");
                AppSession.Type(line, "Amount", amount);
            }, "Upload Attachment", 70);
            // The name the picked photo was given on the form, kept to compare with the server's
            // copy after saving.
            var photo = form.CustomerPayment.Attachments.Single().Name;
            // The line's row shows its account, amount and mode.
            Assert.Equal(new[] { "Cash in hand", "Amount:", "70.00", "Cash" }, page.Descendants().OfType<Label>()
                .Where(l => l.BindingContext is LorroTix.Models.CustomerPaymentDetail && l.IsVisible).Select(l => l.FormattedText?.ToString() ?? l.Text));

            AppSession.Menu(page, "Save And Approve");
            AppSession.WaitFor<CustomerPaymentListView>();
            AppSession.RunUntil(() => list.CustomerPayment.Any(r => r.Status == CustomerPaymentStatus.Approved && r.Amount == 70));
            // The photo picked before the first save is the payment's on the server.
            Assert.Equal(photo, (string)AppSession.Send(System.Net.Http.HttpMethod.Get, "CustomerPayments/" + list.CustomerPayment.Single().Id)["Attachments"].Single()["Name"]);
        }

        [Fact]
        public void ReceiveMoneyRevisedKeepsItsLinesAccount()
        {
            AppSession.SignIn();
            Books.CashAccount();
            // A second cash account; the id returned here is what the revised line has to keep.
            var counter = Books.CashAccount("Counter Cash", "1002");
            Books.Masters();
            var list = (CustomerPaymentListViewModel)AppSession.Open<CustomerPaymentListView>("Receive Money").BindingContext;
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<CustomerPaymentPostView>();
            Books.Fill(page, "Asif Traders", "Add Payment Detail", (line, amount) =>
            {
                AppSession.Choose(line, "Cash");
                AppSession.RunUntil(() => ((CustomerPaymentDetailPostViewModel)line.BindingContext).SelectedAccount?.Name == "Cash in hand");
                // After Cash fills in the first cash account, the line is switched to Counter Cash
                // by hand.
                AppSession.Choose(line, "Counter Cash");
                AppSession.Type(line, "Amount", amount);
            }, "Upload Attachment", 70);
            AppSession.Menu(page, "Save And Approve");
            AppSession.WaitFor<CustomerPaymentListView>();
            AppSession.RunUntil(() => list.CustomerPayment.Count == 1);

            // Opened again, unlocked with Revise, its line opened and saved as it is, and revised: still on Counter Cash.
            AppSession.TapRow(list.CustomerPayment[0]);
            page = AppSession.WaitFor<CustomerPaymentPostView>();
            var form = (CustomerPaymentPostViewModel)page.BindingContext;
            // Revise appears only once the saved payment has loaded and the form is idle.
            AppSession.RunUntil(() => form.CustomerPayment?.Id > 0 && !form.IsBusy && page.ToolbarItems.Any(t => t.Text == "Revise"));
            // The first Revise unlocks the form and is replaced by a new Revise item; holding this
            // instance tells the two apart.
            var unlock = page.ToolbarItems.Single(t => t.Text == "Revise");
            AppSession.Menu(page, "Revise");
            AppSession.RunUntil(() => page.ToolbarItems.Any(t => t.Text == "Revise" && t != unlock) && !page.ToolbarItems.Contains(unlock));
            AppSession.TapRow(form.CustomerPayment.CustomerPaymentDetails.Single());
            var linePage = AppSession.WaitFor<CustomerPaymentDetailPostView>();
            AppSession.RunUntil(() => ((CustomerPaymentDetailPostViewModel)linePage.BindingContext).SelectedAccount != null);
            // The line is saved unchanged, so it must not fall back to the mode's default account.
            AppSession.Menu(linePage, "Save");
            AppSession.WaitFor<CustomerPaymentPostView>();
            // The second Revise sends the revision and returns to the list.
            AppSession.Menu(page, "Revise");
            AppSession.WaitFor<CustomerPaymentListView>();
            var held = AppSession.Send(System.Net.Http.HttpMethod.Get, "CustomerPayments/" + list.CustomerPayment[0].Id);
            // The server's line still carries Counter Cash's id.
            Assert.Equal(counter, (int)held["CustomerPaymentDetails"].Single()["AccountId"]);
        }

        [Fact]
        public void ReceiveMoneySavedAndContinuedTakesANewLineOnce()
        {
            AppSession.SignIn();
            Books.CashAccount();
            Books.Masters();
            var list = (CustomerPaymentListViewModel)AppSession.Open<CustomerPaymentListView>("Receive Money").BindingContext;
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<CustomerPaymentPostView>();
            var form = (CustomerPaymentPostViewModel)page.BindingContext;
            // Fills a line page with the Cash mode and an amount; used for both lines.
            Action<Page, decimal> cash = (line, amount) =>
            {
                AppSession.Choose(line, "Cash");
                AppSession.RunUntil(() => ((CustomerPaymentDetailPostViewModel)line.BindingContext).SelectedAccount?.Name == "Cash in hand");
                AppSession.Type(line, "Amount", amount);
            };
            Books.Fill(page, "Asif Traders", "Add Payment Detail", cash, "Upload Attachment", 70);
            // Counts the messages before saving, so the toast is looked for among the new ones
            // only.
            var said = AppSession.Dialogs.Messages.Count;
            AppSession.Menu(page, "Save And Continue Edit");
            AppSession.WaitForToast(said, "Record has been saved successfully");
            // Once the save is done, the form stays open with the saved Id.
            AppSession.RunUntil(() => form.CustomerPayment.Id > 0 && !form.IsBusy);

            // A second line added after saving shows once, and the payment is approved for both.
            AppSession.Press(page, "Add Payment Detail");
            // Waits for whatever page the button opens, then fills it.
            AppSession.RunUntil(() => AppSession.Shown != page);
            var second = AppSession.Shown;
            cash(second, 30);
            AppSession.Menu(second, "Save");
            AppSession.RunUntil(() => AppSession.Shown == page);
            // Exactly 70 and 30: the new line is added once, not twice.
            Assert.Equal(new[] { 70m, 30m }, form.CustomerPayment.CustomerPaymentDetails.Select(d => d.Amount));
            AppSession.Menu(page, "Save And Approve");
            AppSession.WaitFor<CustomerPaymentListView>();
            // 70 + 30 = 100.
            AppSession.RunUntil(() => list.CustomerPayment.Any(r => r.Status == CustomerPaymentStatus.Approved && r.Amount == 100));
        }

        [Fact]
        public void ReceiveMoneyByCreditCardIsApproved()
        {
            AppSession.SignIn();
            // A bank account with type 112, in the app's currency, which the card mode fills in on
            // the line.
            AppSession.Post("accounts", new { Name = "City Bank", Code = "1010", AccountTypeId = 112, AccountGroup = 10, CurrencyId = new LorroTix.Helper.SettingsService().CurrencyIdSetting, IsActive = true });
            Books.Masters();
            var list = (CustomerPaymentListViewModel)AppSession.Open<CustomerPaymentListView>("Receive Money").BindingContext;
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<CustomerPaymentPostView>();
            // The card mode clears and hides the instrument number and date: its line saves without them.
            Books.Fill(page, "Asif Traders", "Add Payment Detail", (line, amount) =>
            {
                AppSession.Choose(line, "Credit Card");
                // Picking Credit Card fills in the bank account.
                AppSession.RunUntil(() => ((CustomerPaymentDetailPostViewModel)line.BindingContext).SelectedAccount?.Name == "City Bank");
                AppSession.Type(line, "Amount", amount);
            }, "Upload Attachment", 30);
            AppSession.Menu(page, "Save And Approve");
            AppSession.WaitFor<CustomerPaymentListView>();
            AppSession.RunUntil(() => list.CustomerPayment.Any(r => r.Status == CustomerPaymentStatus.Approved && r.Amount == 30));
        }

        /// <summary>Signs in and fills a new customer refund with a cash line of this amount and a photo, on its page.</summary>
        static (CustomerRefundListViewModel List, Page Page) NewCashRefund(decimal amount)
        {
            // Each refund test gets its own sign-in and seed data through this helper.
            AppSession.SignIn();
            Books.CashAccount();
            Books.Masters();
            var list = (CustomerRefundListViewModel)AppSession.Open<CustomerRefundListView>("Customer Refunds").BindingContext;
            AppSession.Menu(AppSession.Shown, "Add");
            var page = AppSession.WaitFor<CustomerRefundPostView>();
            Books.Fill(page, "Asif Traders", "Add Refund Line", (line, value) =>
            {
                AppSession.Choose(line, "Cash");
                AppSession.RunUntil(() => ((CustomerRefundDetailPostViewModel)line.BindingContext).SelectedAccount?.Name == "Cash in hand");
                AppSession.Type(line, "Amount", value);
                // The document number is built from the amount, so 25 gives RF-25, which the draft
                // test then finds on the line's row.
                AppSession.Type(line, "Document No", "RF-" + value);
            }, "Upload Attachment", amount);
            // The refund is filled but not saved; each caller chooses how to save it.
            return (list, page);
        }

        [Fact]
        public void CustomerRefundInCashIsApprovedAndListed()
        {
            var (list, page) = NewCashRefund(40);
            AppSession.Menu(page, "Save And Approve");
            AppSession.WaitFor<CustomerRefundListView>();
            // Saved and approved, the refund reaches the list as approved with its 40.
            AppSession.RunUntil(() => list.CustomerRefund.Any(r => r.Status == CustomerRefundStatus.Approved && r.Amount == 40));
        }

        [Fact]
        public void CustomerRefundSavedWithoutApprovalIsApprovedFromItsForm()
        {
            var (list, page) = NewCashRefund(25);
            AppSession.Menu(page, "Save And Close");
            AppSession.WaitFor<CustomerRefundListView>();
            // Save And Close keeps the refund as a draft.
            AppSession.RunUntil(() => list.CustomerRefund.Count == 1 && list.CustomerRefund[0].Status == CustomerRefundStatus.Draft);

            AppSession.TapRow(list.CustomerRefund[0]);
            page = AppSession.WaitFor<CustomerRefundPostView>();
            var form = (CustomerRefundPostViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.CustomerRefund?.Id > 0 && !form.IsBusy);
            // The line's row shows the account name and the document number run together.
            Books.Shows(form.CustomerRefund.CustomerRefundDetails.Single(), "Cash in handRF-25");
            // Approve on the draft's form approves it and returns to the list.
            AppSession.Menu(page, "Approve");
            AppSession.WaitFor<CustomerRefundListView>();
            AppSession.RunUntil(() => list.CustomerRefund.Count == 1 && list.CustomerRefund[0].Status == CustomerRefundStatus.Approved && list.CustomerRefund[0].Amount == 25);

            // Opened again, the approved refund's head (customer, date, series, group) can't be changed.
            AppSession.TapRow(list.CustomerRefund[0]);
            page = AppSession.WaitFor<CustomerRefundPostView>();
            form = (CustomerRefundPostViewModel)page.BindingContext;
            AppSession.RunUntil(() => form.CustomerRefund?.Status == CustomerRefundStatus.Approved && !form.IsBusy);
            Books.HeadLocked(page);
        }

        [Fact]
        public void CustomerRefundAttachmentIsUploadedListedDownloadedAndDeleted()
        {
            // Picked on a new refund, the photo is still listed when the saved refund is opened again.
            var (list, page) = NewCashRefund(30);
            // The photo's name as picked, taken before the refund is saved.
            var name = ((CustomerRefundPostViewModel)page.BindingContext).CustomerRefund.Attachments.Single().Name;
            AppSession.Menu(page, "Save And Close");
            AppSession.WaitFor<CustomerRefundListView>();
            AppSession.RunUntil(() => list.CustomerRefund.Count == 1);
            AppSession.TapRow(list.CustomerRefund[0]);
            page = AppSession.WaitFor<CustomerRefundPostView>();
            var form = (CustomerRefundPostViewModel)page.BindingContext;
            // Waits for the attachment list bound to the loaded refund's Attachments to show that
            // name.
            AppSession.RunUntil(() => page.Descendants().OfType<SfListView>().Any(l => l.ItemsSource == form.CustomerRefund?.Attachments && l.Descendants().OfType<Label>().Any(t => t.Text == name)));
            var attachments = page.Descendants().OfType<SfListView>().Single(l => l.ItemsSource == form.CustomerRefund.Attachments);

            // The row's options button: "Download", then "Delete".
            AppSession.DownloadThenDelete(attachments);
            // The name leaves the list once the file is deleted.
            AppSession.RunUntil(() => !attachments.Descendants().OfType<Label>().Any(l => l.Text == name));
        }

        [Fact]
        public void CustomerSettlementsListAndDeleteOne()
        {
            AppSession.SignIn();
            var customer = AppSession.Post("customers", new { Name = "Acme Traders" });
            // The settlement is posted straight through the API, with the new customer's Id.
            AppSession.Post("CustomerSettlements", new { Number = "CS-00001", Date = DateTime.Today, TotalAmount = 120, CustomerId = (int)customer["Id"] });
            var list = (CustomerSettlementListViewModel)AppSession.Open<CustomerSettlementListView>("Customer Settlements").BindingContext;
            AppSession.RunUntil(() => list.CustomerSettlement.Any(r => r.Number == "CS-00001" && r.TotalAmount == 120 && r.Customer.Name == "Acme Traders"));
            Books.Shows(list.CustomerSettlement[0], "CS-00001", "Acme Traders", "PKR", "120.00");
            // Deletes the first listed settlement from its row.
            AppSession.RemoveLine(AppSession.Shown, list.CustomerSettlement, 0);
            AppSession.RunUntil(() => AppSession.Dialogs.Messages.Contains("Toast: Customer settlement has been deleted successfully."));
            AppSession.Menu(AppSession.Shown, "Add");
            // Add opens an access message page titled Customer Settlement instead of a form.
            Assert.Equal("Customer Settlement", AppSession.WaitFor<AccessMessageView>().Title);
        }

        [Fact]
        public void CreditNotesListAndDeleteOne()
        {
            AppSession.SignIn();
            // The category is a company-level master, so it is posted with company: true.
            var category = AppSession.Post("CustomerCategories", new { Name = "Retail" }, company: true);
            var customer = AppSession.Post("customers", new { Name = "Acme Traders", Opening = 100, CustomerCategoryId = (int)category["Id"] });
            AppSession.Post("CreditNotes", new { Number = "CN-00001", Date = DateTime.Today, Amount = 35, CustomerId = (int)customer["Id"] });
            // The note lowers what the customer owes.
            var customers = (CustomerListViewModel)AppSession.Open<CustomerListView>("Customers").BindingContext;
            // The opening 100 less the 35 note leaves 65 outstanding.
            AppSession.RunUntil(() => customers.Customers.Any(c => c.Name == "Acme Traders" && c.OutstandingBalance == 65));
            Books.Shows(customers.Customers[0], "Acme Traders", "Retail");
            var list = (CreditNoteListViewModel)AppSession.Open<CreditNoteListView>("Credit Notes").BindingContext;
            AppSession.RunUntil(() => list.CreditNote.Any(r => r.Number == "CN-00001" && r.Amount == 35 && r.Contact.Name == "Acme Traders"));
            Books.Shows(list.CreditNote[0], "CN-00001", "Acme Traders", "PKR", "35.00");
            AppSession.RemoveLine(AppSession.Shown, list.CreditNote, 0);
            // Once the only note is deleted, the list reports no records and the delete toast
            // appears.
            AppSession.RunUntil(() => list.NoRecordExist && AppSession.Dialogs.Messages.Contains("Toast: Credit note has been deleted successfully."));
        }

        [Fact]
        public void RecurringInvoicesOpenTheWebApp()
        {
            AppSession.SignIn();
            var page = AppSession.Open<RecurringInvoiceListView>("Recurring Invoices");
            // The tap's open request shows up on console output, so Console.Out is swapped for a
            // StringWriter to catch it.
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                // The address in the page's text, tapped.
                var text = page.Descendants().OfType<Label>().Single(l => l.FormattedText != null);
                // Finds the span holding the web app's address and fires its tap recognizer as a
                // tap on the label.
                text.FormattedText.Spans.Single(s => s.Text == "https://app.bookkeeping.example").GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(text);
            }
            finally
            {
                // Restored even if the tap throws, so later tests write to the real console.
                Console.SetOut(console);
            }
            // The captured output holds the open command with that address.
            Assert.Contains("open https://app.bookkeeping.example", output.ToString());
        }
    }
}
