/*
 * Drives a paged, filterable list of customer payments. The constructor subscribes to messages
 * from CustomerPaymentPostViewModel so that an add, update, revise or status change reloads the
 * first page, then starts an initial load without awaiting it. GetCustomerPayment waits one second
 * and shows a loading dialog around GetCustomerPaymentData, which fetches page one and replaces
 * the collection. LoadMoreItems appends later pages while CanLoadMoreItems sees fewer items than
 * the server's record count. A swipe stores the payment Id in ItemIndex, and the delete command
 * then uses that Id to find and remove the payment before reloading.
 */
using Acr.UserDialogs;
using LorroTix.Constants;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace LorroTix.ViewModels
{
    class CustomerPaymentListViewModel : ViewModelBase
    {
        /// <summary>
        /// Filter text sent with every page request; setting it through the filter property reloads
        /// the first page.
        /// </summary>
        string _filter = string.Empty;
        private const int PageSize = 10;
        private const string OrderBy = "Date";
        private const bool ascSorting = false;
        /// <summary>
        /// Record count the server reported on the last first-page load; LoadMoreItems never
        /// updates it, and CanLoadMoreItems compares the collection size against it.
        /// </summary>
        private int TotalRecordCount;

        #region InfiniteScrollCollection

        public InfiniteScrollCollection<CustomerPayment> CustomerPayment { get; }

        #endregion

        #region Member Fields

        private readonly ICustomerPaymentService _CustomerPaymentService;

        #endregion

        #region Constructor

        public CustomerPaymentListViewModel(
                                    IConnectionService connectionService,
                                    INavigationService navigationService,
                                    IDialogService dialogService,
                                    ISettingsService settingService,
                                    ICustomerPaymentService CustomerPaymentService
                                   ) : base(connectionService, navigationService, dialogService, settingService)
        {
            _CustomerPaymentService = CustomerPaymentService;

            #region AddCustomerPayment

            // Each Unsubscribe before its Subscribe leaves this instance at most one handler per
            // message; every handler ignores the payment it receives and simply reloads the first
            // page.
            MessagingCenter.Unsubscribe<CustomerPaymentPostViewModel, CustomerPayment>(this, MessagingConstants.AddCustomerPayment);
            MessagingCenter.Subscribe<CustomerPaymentPostViewModel, CustomerPayment>(this, MessagingConstants.AddCustomerPayment, async (sender, arg) =>
            {
                await GetCustomerPayment();
            });

            #endregion

            #region UpdateCustomerPayment

            MessagingCenter.Unsubscribe<CustomerPaymentPostViewModel, CustomerPayment>(this, MessagingConstants.UpdateCustomerPayment);
            MessagingCenter.Subscribe<CustomerPaymentPostViewModel, CustomerPayment>(this, MessagingConstants.UpdateCustomerPayment, async (sender, arg) =>
            {
                await GetCustomerPayment();
            });

            #endregion

            #region ReviseCustomerPayment

            // These four messages use literal names rather than MessagingConstants, so the
            // publisher must send exactly the same strings.
            MessagingCenter.Unsubscribe<CustomerPaymentPostViewModel, CustomerPayment>(this, "ReviseCustomerPayment");
            MessagingCenter.Subscribe<CustomerPaymentPostViewModel, CustomerPayment>(this, "ReviseCustomerPayment", async (sender, arg) =>
            {
                await GetCustomerPayment();
            });

            #endregion

            #region MarkAsPendingCustomerPayment

            MessagingCenter.Unsubscribe<CustomerPaymentPostViewModel, CustomerPayment>(this, "MarkAsPendingCustomerPayment");
            MessagingCenter.Subscribe<CustomerPaymentPostViewModel, CustomerPayment>(this, "MarkAsPendingCustomerPayment", async (sender, arg) =>
            {
                await GetCustomerPayment();
            });

            #endregion

            #region MarkAsApprovedCustomerPayment

            MessagingCenter.Unsubscribe<CustomerPaymentPostViewModel, CustomerPayment>(this, "MarkAsApprovedCustomerPayment");
            MessagingCenter.Subscribe<CustomerPaymentPostViewModel, CustomerPayment>(this, "MarkAsApprovedCustomerPayment", async (sender, arg) =>
            {
                await GetCustomerPayment();
            });

            #endregion

            #region MarkAsVoidCustomerPayment

            MessagingCenter.Unsubscribe<CustomerPaymentPostViewModel, CustomerPayment>(this, "MarkAsVoidCustomerPayment");
            MessagingCenter.Subscribe<CustomerPaymentPostViewModel, CustomerPayment>(this, "MarkAsVoidCustomerPayment", async (sender, arg) =>
            {
                await GetCustomerPayment();
            });

            #endregion

            // The collection must exist before the load below starts, because
            // GetCustomerPaymentData clears and fills it.
            CustomerPayment = new InfiniteScrollCollection<CustomerPayment>();

            _CustomerPaymentService = CustomerPaymentService;

            // The load is started but not awaited, so the constructor returns before any data
            // arrives.
            GetCustomerPayment().ConfigureAwait(true);

            // CanLoadMoreItems is the command's CanExecute, so loading more stops once the
            // collection reaches TotalRecordCount.
            LoadMoreItemsCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);
            RefreshCommand = new Command<object>(OnRefreshCommand);
        }

        #endregion

        #region Filter Command

        public string filter
        {
            get { return _filter; }
            set
            {
                // SetProperty returns true only when the value really changes, so each distinct
                // edit starts an unawaited reload; overlapping reloads are resolved by the
                // stale-filter check in GetCustomerPaymentData.
                if (SetProperty(ref _filter, value))
                    GetCustomerPayment().ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Each read of this property creates a new Command instance.
        /// </summary>
        public System.Windows.Input.ICommand FilterCommand => new Command(async () =>
        {
            await GetCustomerPayment();
        });

        #endregion

        #region RefreshCommand

        public Command<object> RefreshCommand { get; set; }

        #endregion

        #region DeleteCommand
        public System.Windows.Input.ICommand DeleteCommand => new Command<object>(OnDeleteCustomerPayment);
        #endregion

        #region LoadMoreItemsCommand
        public Command<object> LoadMoreItemsCommand { get; set; }
        #endregion

        #region SwipeCommand
        public System.Windows.Input.ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);
        #endregion

        async Task GetCustomerPayment()
        {
            // Delays every load by one second before the dialog appears, including loads triggered
            // by messages and filter edits.
            await Task.Delay(1000);
            using (IProgressDialog dlg = _dialogService.Loading("Loading"))
            {
                await GetCustomerPaymentData();
            }

        }

        private async Task GetCustomerPaymentData()
        {

            IsBusy = true;
            // Captures the filter as it was sent, so the reply can be checked against the current
            // value once the call returns.
            var sentFilter = filter;
            // Always requests page 1 sorted by Date, with the sort-direction argument set to
            // false.
            var result = await _CustomerPaymentService.GetAllCustomerPayment(1, PageSize, OrderBy, false, filter);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;
            try
            {
                // A Forbidden reply only shows the server's error; the existing items and
                // TotalRecordCount stay unchanged.
                if (result.StatusCode == HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(result.ResponseError);
                }
                else
                {
                    // For example, a RecordCount of 23 with 10 items loaded lets CanLoadMoreItems
                    // return true until the collection reaches 23.
                    TotalRecordCount = result.RecordCount;
                    NoRecordExist = TotalRecordCount == 0;
                    CustomerPayment.Clear();
                    // Sorting is applied only within the returned page, newest date first.
                    CustomerPayment.AddRange(result?.ModelList?.OrderByDescending(x => x.Date));
                }
            }
            catch (Exception)
            {

            }
            IsBusy = false;


        }

        #region "Add Command"
        public System.Windows.Input.ICommand AddCommand => new Command(OnAddCustomerPayment);
        #endregion

        #region CustomerPaymentTappedCommand
        public System.Windows.Input.ICommand CustomerPaymentTappedCommand => new Command<ItemTappedEventArgs>(OnCustomerPaymentTapped);
        #endregion

        async void OnCustomerPaymentTapped(ItemTappedEventArgs selectedCustomerPayment)
        {
            using (IProgressDialog dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                // The tapped row's ItemData is cast to CustomerPayment and passed as the
                // navigation parameter, whereas the add command navigates without one.
                await _navigationService.NavigateToAsync<CustomerPaymentPostViewModel>((CustomerPayment)selectedCustomerPayment.ItemData);
                IsBusy = false;
                dlg.Hide();
            }
        }

        async void OnAddCustomerPayment()
        {
            using (IProgressDialog dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                await _navigationService.NavigateToAsync<CustomerPaymentPostViewModel>();
                IsBusy = false;
                dlg.Hide();
            }
        }

        /// <summary>
        /// Holds the Id of the last swiped payment rather than a list position; -1 means no swipe
        /// is active.
        /// </summary>
        public int ItemIndex { get; set; }

        async void OnDeleteCustomerPayment(object obj)
        {
            if (ItemIndex != -1)
            {
                // Looks the payment up by Id among the items currently loaded; if the payment is
                // not in the collection, nothing happens.
                CustomerPayment Receive = CustomerPayment.FirstOrDefault(a => a.Id == ItemIndex);

                if (Receive != null)
                {
                    using (IProgressDialog dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;

                        // Only a NoContent reply counts as a successful delete; any other status
                        // shows the in-use message and leaves the list unchanged.
                        if ((await _CustomerPaymentService.DeleteCustomerPayments(Receive.Id)).StatusCode == HttpStatusCode.NoContent)
                        {
                            await GetCustomerPayment();
                            _dialogService.ShowToast("Receive money has been deleted successfully.");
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

        async void OnSwipe(SwipingEventArgs e)
        {
            if (e != null)
            {
                // The swiped item is cast to CustomerPayment, so the list is expected to contain
                // only that type.
                ItemIndex = ((CustomerPayment)e.ItemData).Id;
            }
            else
            {
                ItemIndex = -1;
            }
        }

        async void OnRefreshCommand(object obj)
        {
            SfPullToRefresh sfpulltorefresh = obj as SfPullToRefresh;
            // If the filter was non-empty, clearing it also starts a reload through the setter, in
            // addition to the direct load below.
            filter = string.Empty;
            await Task.Delay(1000);
            sfpulltorefresh.IsRefreshing = true;
            // Calls the data method directly, so the pull-to-refresh indicator replaces the
            // loading dialog and the extra one-second delay.
            await GetCustomerPaymentData();
            sfpulltorefresh.IsRefreshing = false;
        }

        bool CanLoadMoreItems(object obj)
{
    if (CustomerPayment.Count < TotalRecordCount)
        return true;
    return false;
}

async void LoadMoreItems(object obj)
{
    SfListView listview = obj as SfListView;
    listview.IsBusy = true;
    // The next page number is derived from the item count; for example, 20 loaded items with a
    // PageSize of 10 gives page 3.
    int pageIndex = (CustomerPayment.Count / PageSize) + 1;
    // Uses the current filter, so later pages match the filter that produced the first page unless
    // it has changed in the meantime.
    var result = await _CustomerPaymentService.GetAllCustomerPayment(pageIndex, PageSize, OrderBy, false, filter);
    try
    {
        if (result.StatusCode == HttpStatusCode.Forbidden)
        {
            _dialogService.ShowToast(result.ResponseError);
        }
        else
        {
            // New items are appended after the existing ones and sorted only within their page; a
            // null ModelList adds nothing.
            if (result?.ModelList != null)
                CustomerPayment.AddRange(result.ModelList.OrderByDescending(x => x.Date));
        }

    }
    catch (Exception)
    {

    }
    // The list view's busy state is cleared even after a Forbidden reply or a caught exception.
    listview.IsBusy = false;
}

    }
}
