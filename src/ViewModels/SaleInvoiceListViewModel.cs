using Autofac;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using LorroTix.Services.Interface;
using System.Windows.Input;
using Syncfusion.ListView.XForms;
using LorroTix.Models;
using LorroTix.ViewModels.Base;
using System.Net;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using Xamarin.Forms.Extended;
using System.IO;
using LorroTix.Extensions;
using LorroTix.Enumerations;
using Syncfusion.SfPullToRefresh.XForms;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace LorroTix.ViewModels
{
    class SaleInvoiceListViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Every page request asks for this many invoices, and LoadMoreItems works out the next
        /// page number from it and the number already loaded.
        /// </summary>
        private const int PageSize = 10;
        /// <summary>
        /// Sort column and direction sent with every page request; false asks the service for
        /// descending order.
        /// </summary>
        private const string OrderBy = "Date";
        private const bool ascSorting = false;
        /// <summary>
        /// Total number of matching records reported by the first-page reply for the current
        /// filter. CanLoadMoreItems compares the loaded count against it, and a zero here sets
        /// NoRecordExist.
        /// </summary>
        private int TotalRecordCount = 0;
        private readonly ISaleInvoiceService _saleInvoiceService;

        /// <summary>
        /// Bound invoice list. A first-page load clears it and refills it, while LoadMoreItems
        /// appends further pages to it.
        /// </summary>
        public InfiniteScrollCollection<SaleInvoice> SaleInvoice { get; }

        #endregion

        #region Properties
        private string _filter = string.Empty;
        /// <summary>
        /// Search text used by every page request. When SetProperty reports a change, a fresh
        /// first-page load starts without being awaited, so quick typing can start several loads
        /// that overlap.
        /// </summary>
        public string filter
        {
            get { return _filter; }
            set
            {
                if (SetProperty(ref _filter, value))
                    GetSaleInvoice().ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Holds the Id of the last swiped invoice, not a position, or -1 when the swipe came with
        /// no event args. Delete and payment reminder look the invoice up by this Id.
        /// </summary>
        public int ItemIndex { get; set; }

        #endregion

        #region Constructor

        public SaleInvoiceListViewModel(IConnectionService connectionService,
                        INavigationService navigationService,
                        IDialogService dialogService,
                        ISettingsService settingService,
                        ISaleInvoiceService saleInvoiceService)
                : base(connectionService, navigationService, dialogService, settingService)
        {
            _saleInvoiceService = saleInvoiceService;

            // Each message from the form view model reloads the first page. Unsubscribing this
            // instance first leaves one handler per message for it.
            MessagingCenter.Unsubscribe<SaleInvoiceFormViewModel, SaleInvoice>(this, "AddSaleInvoice");
            MessagingCenter.Subscribe<SaleInvoiceFormViewModel, SaleInvoice>(this, "AddSaleInvoice", async (sender, arg) =>
            {
                await GetSaleInvoice();
            });

            MessagingCenter.Unsubscribe<SaleInvoiceFormViewModel, SaleInvoice>(this, "UpdateSaleInvoice");
            MessagingCenter.Subscribe<SaleInvoiceFormViewModel, SaleInvoice>(this, "UpdateSaleInvoice", async (sender, arg) =>
            {
                await GetSaleInvoice();
            });

            MessagingCenter.Unsubscribe<SaleInvoiceFormViewModel, SaleInvoice>(this, "ReviseSaleInvoice");
            MessagingCenter.Subscribe<SaleInvoiceFormViewModel, SaleInvoice>(this, "ReviseSaleInvoice", async (sender, arg) =>
            {
                await GetSaleInvoice();
            });

            MessagingCenter.Unsubscribe<SaleInvoiceFormViewModel, SaleInvoice>(this, "MarkAsPendingSaleInvoice");
            MessagingCenter.Subscribe<SaleInvoiceFormViewModel, SaleInvoice>(this, "MarkAsPendingSaleInvoice", async (sender, arg) =>
            {
                await GetSaleInvoice();
            });

            MessagingCenter.Unsubscribe<SaleInvoiceFormViewModel, SaleInvoice>(this, "MarkAsApprovedSaleInvoice");
            MessagingCenter.Subscribe<SaleInvoiceFormViewModel, SaleInvoice>(this, "MarkAsApprovedSaleInvoice", async (sender, arg) =>
            {
                await GetSaleInvoice();
            });

            MessagingCenter.Unsubscribe<SaleInvoiceFormViewModel, SaleInvoice>(this, "MarkAsSentSaleInvoice");
            MessagingCenter.Subscribe<SaleInvoiceFormViewModel, SaleInvoice>(this, "MarkAsSentSaleInvoice", async (sender, arg) =>
            {
                await GetSaleInvoice();
            });

            MessagingCenter.Unsubscribe<SaleInvoiceFormViewModel, SaleInvoice>(this, "MarkAsVoidSaleInvoice");
            MessagingCenter.Subscribe<SaleInvoiceFormViewModel, SaleInvoice>(this, "MarkAsVoidSaleInvoice", async (sender, arg) =>
            {
                await GetSaleInvoice();
            });

            // The first load starts without being awaited. It waits a second before querying, and
            // by then the collection and both commands below are assigned.
            SaleInvoice = new InfiniteScrollCollection<Models.SaleInvoice>();
            _saleInvoiceService = saleInvoiceService;
            GetSaleInvoice().ConfigureAwait(true);
            // CanLoadMoreItems acts as the command's can-execute check, so paging is offered only
            // while fewer invoices are loaded than the service counted.
            LoadMoreItemsCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);
            RefreshCommand = new Command<object>(OnRefreshCommand);
        }

        #endregion

        #region Commands

        /// <summary>
        /// These expression-bodied properties build a new Command object each time they are read.
        /// </summary>
        public ICommand FilterCommand => new Command((async () => { await GetSaleInvoice(); }));

        public Command<object> RefreshCommand { get; set; }

        public ICommand DeleteCommand => new Command<object>(OnDeleteSaleInvoice);

        public ICommand PaymentReminderCommand => new Command<object>(OnPaymentReminderSaleInvoice);

        public Command<object> LoadMoreItemsCommand { get; set; }

        public ICommand SwipeCommand
        {
            get
            {
                return new Command<SwipingEventArgs>(OnSwipe);
            }
        }

         #endregion

        #region Methods

        private async Task GetSaleInvoice()
        {
           // Waits one second, then keeps the loading dialog up while the first page loads.
           // Disposing the dialog at the end of the using block removes it.
           await Task.Delay(1000);
            using (var dlg = _dialogService.Loading("Loading"))
            {
                await GetSaleInvoiceData();
            }
        }

        private async Task GetSaleInvoiceData()
        {
            try
            {
                IsBusy = true;
                var sentFilter = filter;
                // Always requests page 1, so any load through here resets paging to the start for
                // the current filter.
                var result = await _saleInvoiceService.GetAllSaleInvoice(1, PageSize, OrderBy, ascSorting, filter);
                // A reply for a filter that has changed since is dropped; the search for the new
                // filter fills the list.
                if (sentFilter != filter) return;
                // A Forbidden reply only shows the service's error text. The list and
                // TotalRecordCount keep their previous values.
                if (result.StatusCode == HttpStatusCode.Forbidden)
                    _dialogService.ShowToast(result.ResponseError);
                else
                {
                    TotalRecordCount = result.RecordCount;
                    SaleInvoice.Clear();
                    // The reply is also sorted by Date descending on the client before it replaces
                    // the list contents.
                    SaleInvoice.AddRange(result?.ModelList?.OrderByDescending(x => x.Date));
                    NoRecordExist = TotalRecordCount == 0 ? true : false;
                }
            }
             catch (Exception ex)
            {

            }
            IsBusy = false;
        }

        #region GoToPage

        public ICommand AddCommand => new Command(OnAddSaleInvoice);
        public ICommand SaleInvoiceTappedCommand => new Command<ItemTappedEventArgs>(OnSaleInvoiceTapped);
        private void OnSaleInvoiceTapped(ItemTappedEventArgs selectedSaleInvoice)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                // The tapped invoice is passed as the navigation parameter. Navigation is started
                // but not awaited, so IsBusy and the dialog are cleared as soon as it begins.
                _navigationService.NavigateToAsync<SaleInvoiceFormViewModel>(selectedSaleInvoice.ItemData as SaleInvoice);
                IsBusy = false;
                dlg.Hide();
            }
        }

        private void OnAddSaleInvoice()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                IsBusy = true;
                // Opens the form with no parameter, for entering a new invoice.
                _navigationService.NavigateToAsync<SaleInvoiceFormViewModel>();
                IsBusy = false;
            }
        }

        #endregion

        private async void OnDeleteSaleInvoice(object obj)
        {
            // -1 means no swiped item, so nothing is deleted.
            if (this.ItemIndex != -1)
            {
                var data = SaleInvoice.FirstOrDefault(a => a.Id == ItemIndex);
                if (data != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        var response = await _saleInvoiceService.DeleteSaleInvoices(data.Id);
                        // Only a NoContent reply counts as a deletion. The list then reloads from
                        // page 1 before the toast. Any other status shows the in-use message.
                        if (response.StatusCode == HttpStatusCode.NoContent)
                        {
                            await GetSaleInvoice();
                            _dialogService.ShowToast("Sale invoice has been deleted successfully.");
                        }
                        else
                            _dialogService.ShowToast("Unable to delete, data is in use.");
                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }
        }

        private async Task<Stream> GetPdfStreamAsync(int saleInvoiceId)
        {
            // Builds a relative URL from the active company setting, the invoice Id, two false
            // flags (formatted as "False") and the A4 page size. Because it is relative, the
            // client sends it against its base address.
            var Url = new Uri(string.Format("/api/{0}/SaleInvoices/{1}/Pdf/{2}/{3}/{4}", _settingsService.ActiveCompanySetting, saleInvoiceId, false, false, Enumerations.PageSize.A4), UriKind.Relative);
            var Request = new HttpRequestMessage(HttpMethod.Get, Url);
            return await ReadPdfStreamAsync(client.SendAsync(Request));
        }

        private async void OnPaymentReminderSaleInvoice(object obj)
        {

            if (this.ItemIndex != -1)
            {
                var paymentReminderRecord = SaleInvoice.FirstOrDefault(a => a.Id == ItemIndex);
                if (paymentReminderRecord != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        // The reminder text names the customer, the currency code, the balance
                        // owed, the invoice number and the company name from settings.
                        string messageBody = string.Format("Dear {0},\nYou have owed the amount of {1} {2} against the invoice number {3}.\nPlease clear your outstandings at earliest.\n{4}.",
                                                        paymentReminderRecord.Customer.Name, paymentReminderRecord.Currency.Code, paymentReminderRecord.BalanceAmount, paymentReminderRecord.Number, _settingsService.CompanyNameSetting);
                        var stream = await GetPdfStreamAsync(paymentReminderRecord.Id);
                        // When no PDF stream comes back, no reminder is sent. IsBusy is cleared
                        // here, and the using block still disposes the dialog.
                        if (stream == null)
                        {
                            IsBusy = false;
                            return;
                        }
                        MemoryStream memoryStream = new MemoryStream();
                        // The PDF is copied into a memory stream and handed to the platform ISave
                        // service. The attachment name is built from the invoice number and
                        // customer name, for example "SaleInvoice-42-Acme.pdf".
                        StreamToMemoryStream.CopyStream(stream, memoryStream);
                        DependencyService.Get<ISave>().SendPaymentReminder("SaleInvoice-" + paymentReminderRecord.Number + "-" + paymentReminderRecord.Customer.Name + ".pdf", "application/pdf", memoryStream, "Payment reminder for Invoice " + paymentReminderRecord.Number + ".", messageBody);
                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }
        }

        private async void OnSwipe(SwipingEventArgs e)
        {
            if (e != null)
                ItemIndex = (e.ItemData as SaleInvoice).Id;
            else
                ItemIndex = -1;
        }

        private async void OnRefreshCommand(object obj)
        {
            var listview = obj as SfPullToRefresh;
            // Clearing the filter starts its own load through the setter if the text was not
            // already empty. After a second, this method loads page 1 again directly while the
            // pull-to-refresh indicator shows.
            filter = string.Empty;
            await Task.Delay(1000);
            listview.IsRefreshing = true;
            await GetSaleInvoiceData();
            listview.IsRefreshing = false;
        }

        private bool CanLoadMoreItems(object obj)
        {
            // True while fewer invoices are loaded than the reported total, so with a zero total
            // no further page is requested.
            if (SaleInvoice.Count < TotalRecordCount)
                return true;
            else
                return false;
        }

        private async void LoadMoreItems(object obj)
        {
            var listview = obj as SfListView;
            listview.IsBusy = true;
            // Integer division turns the loaded count into the next page number. For example, 20
            // loaded invoices give 20 / 10 + 1 = 3, the page holding records 21 to 30.
            var pageIndex = (SaleInvoice.Count / PageSize) + 1;
            // Sends the current filter, so further pages continue the same search. The request
            // runs outside the try block.
            var result = await _saleInvoiceService.GetAllSaleInvoice(pageIndex, PageSize, OrderBy, ascSorting, filter);
            try
            {
                // As with the first page, a Forbidden reply shows the error and adds nothing.
                if (result.StatusCode == HttpStatusCode.Forbidden)
                    _dialogService.ShowToast(result.ResponseError);
                else
                {
                    // Each page is sorted by date on its own and appended after the existing
                    // items, not merged into them.
                    if (result?.ModelList != null)
                        SaleInvoice.AddRange(result.ModelList.OrderByDescending(x => x.Date));
                }
            }

            catch (Exception ex)
            {

            }
            // The list view's busy indicator is cleared after the reply has been handled or an
            // exception has been caught.
            listview.IsBusy = false;
        }
        #endregion
    }

}
