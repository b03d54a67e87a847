/*
 * Keeps a filterable list of purchase invoices for a Xamarin.Forms screen, loading them from the
 * purchase invoice service ten at a time, newest date first. The constructor subscribes to the
 * invoice form's messages and starts the first load. A filter change, the filter command,
 * pull-to-refresh and a successful delete each reload page one and replace the list. LoadMoreItems
 * appends later pages while fewer items are held than the total the last page-one load reported. A
 * swipe stores the swiped invoice's Id in ItemIndex, which the delete and payment reminder
 * handlers then look up among the loaded items.
 */
using Acr.UserDialogs;
using System;
using System.IO;
using System.Linq;
using System.ComponentModel.Design;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using LorroTix.Enumerations;
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.Services;
using LorroTix.ViewModels.Base;
using Syncfusion.SfPullToRefresh.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using System.Collections.Generic;
using System.Linq.Expressions;
using Syncfusion.ListView.XForms;
using System.Runtime.CompilerServices;

namespace LorroTix.ViewModels
{
    class PurchaseInvoiceListViewModel : ViewModelBase
    {
        /// <summary>
        /// Sets both the request size and the page arithmetic in LoadMoreItems.
        /// </summary>
        const int PageSize = 10;
        const string OrderBy = "Date";
        const bool ascSorting = false;
        /// <summary>
        /// Set only by a successful page-one load, so it stays 0 until then and CanLoadMoreItems
        /// returns false before any data arrives.
        /// </summary>
        int TotalRecordCount;
        string _filter = string.Empty;
        readonly IPurchaseInvoiceService _purchaseInvoiceService;
        /// <summary>
        /// Cleared and refilled by GetPurchaseInvoiceData, appended to by LoadMoreItems.
        /// </summary>
        public InfiniteScrollCollection<PurchaseInvoice> PurchaseInvoice { get; }
        public string filter
        {
            get => _filter;
            set 
            {
                // Only a changed value reloads. The task is not awaited, so the setter returns
                // before the reload finishes.
                if (SetProperty(ref _filter, value))
                {
                    var _ = GetPurchaseInvoice();
                }
            }
        }
        /// <summary>
        /// Holds the Id of the last swiped invoice, not a position in the list. OnSwipe sets it to
        /// -1 for null arguments, and it is 0 before any swipe.
        /// </summary>
        public int ItemIndex { get; set; }

        public PurchaseInvoiceListViewModel(IConnectionService 
            connectionService,
            INavigationService navigationService, 
            IDialogService dialogService, 
            ISettingsService settingService,
            IPurchaseInvoiceService purchaseInvoiceService)
            : base(connectionService, navigationService, dialogService, settingService)
        {
            _purchaseInvoiceService = purchaseInvoiceService;
            // Removing this instance's subscription before adding it again leaves at most one
            // handler per message for it.
            MessagingCenter.Unsubscribe<PurchaseInvoiceFormViewModel, PurchaseInvoice>(this, "AddPurchaseInvoice");
            // Each of the seven form messages reloads page one from the service; the invoice sent
            // with the message is not used.
            MessagingCenter.Subscribe<PurchaseInvoiceFormViewModel, PurchaseInvoice>(this, "AddPurchaseInvoice", async (sender, arg) =>
            {
                await GetPurchaseInvoice();
            });
            MessagingCenter.Unsubscribe<PurchaseInvoiceFormViewModel, PurchaseInvoice>(this, "UpdatePurchaseInvoice");
            MessagingCenter.Subscribe<PurchaseInvoiceFormViewModel, PurchaseInvoice>(this, "UpdatePurchaseInvoice", async (sender, arg) =>
            {
                await GetPurchaseInvoice();
            });
            MessagingCenter.Unsubscribe<PurchaseInvoiceFormViewModel, PurchaseInvoice>(this, "RevisePurchaseInvoice");
            MessagingCenter.Subscribe<PurchaseInvoiceFormViewModel, PurchaseInvoice>(this, "RevisePurchaseInvoice", async (sender, arg) =>
            {
                await GetPurchaseInvoice();
            });
            MessagingCenter.Unsubscribe<PurchaseInvoiceFormViewModel, PurchaseInvoice>(this, "MarkAsPendingPurchaseInvoice");
            MessagingCenter.Subscribe<PurchaseInvoiceFormViewModel, PurchaseInvoice>(this, "MarkAsPendingPurchaseInvoice", async (sender, arg) =>
            {
                await GetPurchaseInvoice();
            });
            MessagingCenter.Unsubscribe<PurchaseInvoiceFormViewModel, PurchaseInvoice>(this, "MarkAsApprovedPurchaseInvoice");
            MessagingCenter.Subscribe<PurchaseInvoiceFormViewModel, PurchaseInvoice>(this, "MarkAsApprovedPurchaseInvoice", async (sender, arg) =>
            {
                await GetPurchaseInvoice();
            });
            MessagingCenter.Unsubscribe<PurchaseInvoiceFormViewModel, PurchaseInvoice>(this, "MarkAsSentPurchaseInvoice");
            MessagingCenter.Subscribe<PurchaseInvoiceFormViewModel, PurchaseInvoice>(this, "MarkAsSentPurchaseInvoice", async (sender, arg) =>
            {
                await GetPurchaseInvoice();
            });
            MessagingCenter.Unsubscribe<PurchaseInvoiceFormViewModel, PurchaseInvoice>(this, "MarkAsVoidPurchaseInvoice");
            MessagingCenter.Subscribe<PurchaseInvoiceFormViewModel, PurchaseInvoice>(this, "MarkAsVoidPurchaseInvoice", async (sender, arg) =>
            {
                await GetPurchaseInvoice();
            });
            PurchaseInvoice = new InfiniteScrollCollection<PurchaseInvoice>();
            _purchaseInvoiceService = purchaseInvoiceService;
            // The first load is started without awaiting it, after the collection exists.
            var _ = this.GetPurchaseInvoice();
            // CanLoadMoreItems gates this command on the loaded count against TotalRecordCount.
            LoadMoreItemsCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);
            RefreshCommand = new Command<object>(OnRefreshCommand);
        }

        /// <summary>
        /// Each read of this property builds a new Command.
        /// </summary>
        public ICommand FilterCommand => new Command(async () =>
        {
            await GetPurchaseInvoice();
        });

        public Command<object> RefreshCommand { get; set; }
        public ICommand DeleteCommand => new Command<object>(OnDeletePurchaseInvoice);
        public ICommand PaymentReminderCommand => new Command<object>(OnPaymentReminderPurchaseInvoice);
        public Command<object> LoadMoreItemsCommand { get; set; }
        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);

        /// <summary>
        /// Waits one second, then fetches page one behind a loading dialog that is disposed once
        /// the fetch completes.
        /// </summary>
        async Task GetPurchaseInvoice()
        {
            await Task.Delay(1000);
            using (var dlg = _dialogService.Loading("Loading"))
            {
                await GetPurchaseInvoiceData();
            }
        }
        /// <summary>
        /// Always requests page 1 and replaces the whole list, so earlier appended pages are
        /// dropped.
        /// </summary>
        async Task GetPurchaseInvoiceData()
        {
            IsBusy = true;
            // Captures the filter in use when the request is sent, for the check after it returns.
            var sentFilter = filter;
            var result = await _purchaseInvoiceService.GetAllPurchaseInvoice(1, PageSize, OrderBy, ascSorting, filter);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;
            try
            {
                // A Forbidden reply shows the service's error text and leaves the list and total
                // unchanged.
                if (result.StatusCode == HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(result.ResponseError);
                }
                else
                {
                    TotalRecordCount = result.RecordCount;
                    this.PurchaseInvoice.Clear();
                    // Each page is sorted by Date, newest first, which matches the descending Date
                    // order requested from the service.
                    this.PurchaseInvoice.AddRange(result?.ModelList?.OrderByDescending(x => x.Date));
                    // Based on the total the service reports, not on how many items were added.
                    NoRecordExist = TotalRecordCount == 0;
                }
            }
            catch (Exception ex)
            {

            }
            IsBusy = false;
        }
        public ICommand AddCommand => new Command(OnAddPurchaseInvoice);

        public ICommand PurchaseInvoiceTappedCommand => new Command<Syncfusion.ListView.XForms.ItemTappedEventArgs>(OnPurchaseInvoiceTapped);

        /// <summary>
        /// The tapped item is passed to the form as its navigation parameter. Navigation is not
        /// awaited, so the busy flag and dialog are cleared as soon as it starts.
        /// </summary>
        void OnPurchaseInvoiceTapped(Syncfusion.ListView.XForms.ItemTappedEventArgs selectedPurchaseInvoice)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                _navigationService.NavigateToAsync<PurchaseInvoiceFormViewModel>(selectedPurchaseInvoice.ItemData as PurchaseInvoice);
                IsBusy = false;
                dlg.Hide();
            }
        }

        /// <summary>
        /// Opens the form with no parameter.
        /// </summary>
        void OnAddPurchaseInvoice()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                IsBusy = true;
                _navigationService.NavigateToAsync<PurchaseInvoiceFormViewModel>();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Acts only on an invoice whose Id matches ItemIndex among the loaded items; if none
        /// matches, nothing happens.
        /// </summary>
        async void OnDeletePurchaseInvoice(object obj)
        {
            if (ItemIndex != -1)
            {
                PurchaseInvoice purchaseInvoice = PurchaseInvoice.FirstOrDefault(a => a.Id == ItemIndex);
                if (purchaseInvoice != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        var result = await _purchaseInvoiceService.DeletePurchaseInvoices(purchaseInvoice.Id);
                        // Only 204 No Content counts as deleted; any other status shows the in-use
                        // message.
                        if (result.StatusCode == HttpStatusCode.NoContent)
                        {
                            // Reloading page one replaces the list, so pages loaded beyond it must
                            // be scrolled in again.
                            await GetPurchaseInvoice();
                            _dialogService.ShowToast("Purchase invoice has been deleted successfully.");
                        }
                        else
                        {
                            _dialogService.ShowToast("Unable to delete, data is in use.");
                        }
                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }
        }

        /// <summary>
        /// Builds a text message from the vendor name, currency code, balance, invoice number and
        /// company name setting, fetches the invoice PDF, and passes both to the platform ISave
        /// service.
        /// </summary>
        async void OnPaymentReminderPurchaseInvoice(object obj)
        {
            if (ItemIndex != -1)
            {
                PurchaseInvoice paymentReminderRecord = PurchaseInvoice.FirstOrDefault(a => a.Id == ItemIndex);
                if (paymentReminderRecord != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        var message = $"Dear {paymentReminderRecord.Vendor.Name},\nYou have owed the amount of {paymentReminderRecord.Currency.Code} {paymentReminderRecord.BalanceAmount} against the invoice number {paymentReminderRecord.Number}.\nPlease clear your outstandings at earliest.\n{_settingsService.CompanyNameSetting}.";
                        var pdfStream = await GetPdfStreamAsync(paymentReminderRecord.Id);
                        // When no PDF stream comes back, nothing is sent.
                        if (pdfStream == null)
                        {
                            IsBusy = false;
                            return;
                        }

                        // The PDF is copied into a memory stream, and that copy is what
                        // SendPaymentReminder receives.
                        MemoryStream ms = new MemoryStream();
                        StreamToMemoryStream.CopyStream(pdfStream, ms);

                        // For invoice number 15 and vendor "Vendor A", the attachment is named
                        // "PurchaseInvoice-15-Vendor A.pdf".
                        DependencyService.Get<ISave>().SendPaymentReminder("PurchaseInvoice-" + paymentReminderRecord.Number + "-" + paymentReminderRecord.Vendor.Name + ".pdf", "application/pdf", ms, "Payment reminder for Invoice " + paymentReminderRecord.Number + ".", message);
                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }
        }

        async Task<Stream> GetPdfStreamAsync(int purchaseInvoiceId)
        {
            // Formatting renders the bools as "False" and the enum as "A4", so company setting 3
            // and invoice 42 give the relative URI
            // "/api/3/PurchaseInvoices/42/Pdf/False/False/A4".
            var uri = new Uri(string.Format("/api/{0}/PurchaseInvoices/{1}/Pdf/{2}/{3}/{4}", _settingsService.ActiveCompanySetting, purchaseInvoiceId, false, false, Enumerations.PageSize.A4), UriKind.Relative);
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, uri);
            return await ReadPdfStreamAsync(client.SendAsync(requestMessage));
        }

        /// <summary>
        /// A non-null argument is assumed to carry a PurchaseInvoice as its item.
        /// </summary>
        async void OnSwipe(SwipingEventArgs e)
        {
            if (e != null)
            {
                ItemIndex = (e.ItemData as PurchaseInvoice).Id;
            }
            else
            {
                ItemIndex = -1;
            }
        }
        /// <summary>
        /// Clearing a non-empty filter starts the setter's own reload as well. After a one-second
        /// wait, this handler fetches page one directly while the refresh indicator shows, without
        /// the loading dialog.
        /// </summary>
        async void OnRefreshCommand(object obj)
        {
            var sfpulltorefresh = obj as SfPullToRefresh;
            filter = string.Empty;
            await Task.Delay(1000);
            sfpulltorefresh.IsRefreshing = true;
            await GetPurchaseInvoiceData();
            sfpulltorefresh.IsRefreshing = false;
        }

        /// <summary>
        /// With a total of 23 and 10 loaded, this returns true; with 23 loaded, false.
        /// </summary>
        bool CanLoadMoreItems(object obj)
        {
            if (PurchaseInvoice.Count < TotalRecordCount)
            {
                return true;
            }
            return false;
        }

        async void LoadMoreItems(object obj)
        {
            var listview = obj as Syncfusion.ListView.XForms.SfListView;
            listview.IsBusy = true;
            // Integer division picks the next page: 20 loaded gives 20 / 10 + 1 = 3.
            var page = (PurchaseInvoice.Count / PageSize) + 1;
            var result = await _purchaseInvoiceService.GetAllPurchaseInvoice(page, PageSize, OrderBy, ascSorting, filter);
            try
            {
                if (result.StatusCode == HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(result.ResponseError);
                }
                else if (result?.ModelList != null)
                {
                    // Only the new page is sorted by date; items already in the list keep their
                    // order.
                    PurchaseInvoice.AddRange(result.ModelList.OrderByDescending(x => x.Date));
                }
            }
            catch (Exception ex)
            {

            }
            listview.IsBusy = false;
        }
    }
}
