/*
 * Shows customer refunds as a pageable, filterable list, loading the first page of ten on
 * construction, on a filter change, on FilterCommand and when CustomerRefundPostViewModel sends
 * any of six messages. Every first-page load clears the CustomerRefund collection and refills it,
 * and it records the server's total in TotalRecordCount. LoadMoreItems then appends further pages
 * while CanLoadMoreItems finds the collection smaller than that total. A swipe stores the item's
 * Id in ItemIndex, and the delete command reads it from there. Pull-to-refresh clears the filter
 * and reloads.
 */
using Acr.UserDialogs;
using LorroTix.Constants;
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace LorroTix.ViewModels
{
    class CustomerRefundListViewModel : ViewModelBase
    {
        #region Declaration   
        private readonly ICustomerRefundService _CustomerRefundService;
        /// <summary>
        /// Bound list of refunds, newest first; first-page loads replace its contents and
        /// LoadMoreItems appends to it.
        /// </summary>
        public InfiniteScrollCollection<CustomerRefund> CustomerRefund { get; }
        private string _filter = string.Empty;
        public string filter
        {
            get { return _filter; }
            set
            {
                // A reload starts only when SetProperty reports a change, and it is not awaited,
                // so the setter returns at once.
                if (SetProperty(ref _filter, value))
                {
                    GetCustomerRefund().ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        /// Holds the Id of the last swiped refund, not a list position; -1 means no swiped item and
        /// makes delete do nothing.
        /// </summary>
        public int ItemIndex { get; set; }

        /// <summary>
        /// The server's RecordCount from the latest first-page load; it stays 0 until then, so
        /// CanLoadMoreItems returns false before any data arrives.
        /// </summary>
        private int TotalRecordCount;
        const int PageSize = 10;

        const string OrderBy = "Date";

        const bool ascSorting = false;
        #endregion

        #region Constructor  

        public CustomerRefundListViewModel(IConnectionService connectionService, INavigationService navigationService, IDialogService dialogService, ISettingsService settingService, ICustomerRefundService CustomerRefundService) : base(connectionService, navigationService, dialogService, settingService)
        {
            _CustomerRefundService = CustomerRefundService;

            // Each Unsubscribe before its Subscribe keeps this instance at one handler per
            // message, so a message triggers a single reload.
            MessagingCenter.Unsubscribe<CustomerRefundPostViewModel, CustomerRefund>(this, MessagingConstants.AddCustomerRefund);
            MessagingCenter.Subscribe<CustomerRefundPostViewModel, CustomerRefund>(this, MessagingConstants.AddCustomerRefund, async (sender, arg) =>
            {
                await GetCustomerRefund();
            });
            MessagingCenter.Unsubscribe<CustomerRefundPostViewModel, CustomerRefund>(this, MessagingConstants.UpdateCustomerRefund);
            MessagingCenter.Subscribe<CustomerRefundPostViewModel, CustomerRefund>(this, MessagingConstants.UpdateCustomerRefund, async (sender, arg) =>
            {
                await GetCustomerRefund();
            });
            MessagingCenter.Unsubscribe<CustomerRefundPostViewModel, CustomerRefund>(this, "ReviseCustomerRefund");
            MessagingCenter.Subscribe<CustomerRefundPostViewModel, CustomerRefund>(this, "ReviseCustomerRefund", async (sender, arg) =>
            {
                await GetCustomerRefund();
            });
            MessagingCenter.Unsubscribe<CustomerRefundPostViewModel, CustomerRefund>(this, "MarkAsPendingCustomerRefund");
            MessagingCenter.Subscribe<CustomerRefundPostViewModel, CustomerRefund>(this, "MarkAsPendingCustomerRefund", async (sender, arg) =>
            {
                await GetCustomerRefund();
            });
            MessagingCenter.Unsubscribe<CustomerRefundPostViewModel, CustomerRefund>(this, "MarkAsApprovedCustomerRefund");
            MessagingCenter.Subscribe<CustomerRefundPostViewModel, CustomerRefund>(this, "MarkAsApprovedCustomerRefund", async (sender, arg) =>
            {
                await GetCustomerRefund();
            });
            MessagingCenter.Unsubscribe<CustomerRefundPostViewModel, CustomerRefund>(this, "MarkAsVoidCustomerRefund");
            MessagingCenter.Subscribe<CustomerRefundPostViewModel, CustomerRefund>(this, "MarkAsVoidCustomerRefund", async (sender, arg) =>
            {
                await GetCustomerRefund();
            });
            // The collection must exist before the first load, which calls Clear and AddRange on
            // it.
            CustomerRefund = new InfiniteScrollCollection<CustomerRefund>();
            _CustomerRefundService = CustomerRefundService;
            // The first load runs without being awaited, so the constructor finishes before data
            // arrives.
            GetCustomerRefund().ConfigureAwait(true);
            // CanLoadMoreItems decides whether the list may request another page.
            LoadMoreItemsCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);
            RefreshCommand = new Command<object>(OnRefreshCommand);
        }
        #endregion

        #region Command
        /// <summary>
        /// Each read of this property builds a new command, which reloads the first page with the
        /// current filter.
        /// </summary>
        public ICommand FilterCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await GetCustomerRefund();
                });
            }
        }

        public Command<object> RefreshCommand { get; set; }

        /// <summary>
        /// To delete selected CustomerRefund
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return new Command<object>(OnDeleteCustomerRefund);
            }
        }

        public Command<object> LoadMoreItemsCommand { get; set; }

        public ICommand SwipeCommand
        {
            get
            {
                return new Command<SwipingEventArgs>(OnSwipe);
            }
        }
        #endregion

        #region Method

        private async Task GetCustomerRefund()
        {
            // The one-second wait runs before the loading dialog appears; disposing the handle
            // after the load ends the dialog.
            await Task.Delay(1000);
            using (_dialogService.Loading("Loading"))
            {
                await GetCustomerRefundData();
            }
        }

        /// <summary>
        /// To get CustomerRefund
        /// </summary>
        private async Task GetCustomerRefundData()
        {
            IsBusy = true;

            //load data
            var sentFilter = filter;
            // The filter is captured before the await so that it can be compared with the current
            // filter when the reply comes back.
            ResponseModel<CustomerRefund> CustomerRefundModel = await _CustomerRefundService.GetAllCustomerRefund(1, PageSize, OrderBy, ascSorting, filter);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;

            try
            {

                // A Forbidden reply shows the server's error text and leaves the list and
                // TotalRecordCount as they were.
                if (CustomerRefundModel.StatusCode == HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(CustomerRefundModel.ResponseError);
                    IsBusy = false;
                    return;
                }
                TotalRecordCount = CustomerRefundModel.RecordCount;
                // NoRecordExist is true when the server reports zero records.
                NoRecordExist = !(TotalRecordCount > 0);

                CustomerRefund.Clear();
                // Sorting by Date descending again keeps the list in the same order that the
                // request asked for with OrderBy "Date" and ascSorting false.
                CustomerRefund.AddRange(CustomerRefundModel?.ModelList?.OrderByDescending(x => x.Date));
            }
            catch (Exception ex)
            {
            }
            IsBusy = false;
        }
        
        /// <summary>
        /// To add new CustomerRefund
        /// </summary>
        public ICommand AddCommand
        {
            get
            {
                return new Command(OnAddCustomerRefund);
            }
        }

        /// <summary>
        /// To call when CustomerRefund is tapped.
        /// To navigate to CustomerRefund post page
        /// </summary>
        public ICommand CustomerRefundTappedCommand
        {
            get
            {
                return new Command<Syncfusion.ListView.XForms.ItemTappedEventArgs>(OnCustomerRefundTapped);
            }
        }

        /// <summary>
        /// The tapped refund is passed as the navigation parameter, so the post page opens on that
        /// record.
        /// </summary>
        private async void OnCustomerRefundTapped(Syncfusion.ListView.XForms.ItemTappedEventArgs selectedCustomerRefund)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                await _navigationService.NavigateToAsync<CustomerRefundPostViewModel>((CustomerRefund)selectedCustomerRefund.ItemData);
                IsBusy = false;
                dlg.Hide();
            }
        }
        private async void OnAddCustomerRefund()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                // With no parameter, the post page opens empty to create a new refund.
                await _navigationService.NavigateToAsync<CustomerRefundPostViewModel>();
                IsBusy = false;
                dlg.Hide();
            }
        }

        /// <summary>
        /// To delete CustomerRefund
        /// </summary>
        /// <param name="obj"></param>
        private async void OnDeleteCustomerRefund(object obj)
        {
            if (ItemIndex != -1)
            {
                // The item is found by matching Id against ItemIndex, which OnSwipe fills with an
                // Id.
                var CustomerRefundData = CustomerRefund.FirstOrDefault(a => a.Id == ItemIndex);
                if (CustomerRefundData != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        var response = await _CustomerRefundService.DeleteCustomerRefunds(CustomerRefundData.Id);
                        // Only a 204 NoContent reply counts as deleted; the list is then reloaded
                        // from the first page, and every other status shows the in-use message.
                        if (response.StatusCode == HttpStatusCode.NoContent)
                        {
                            await GetCustomerRefund();
                            _dialogService.ShowToast("Customer refund has been deleted successfully.");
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

        private async void OnSwipe(SwipingEventArgs e)
        {
            // A null argument clears the selection by setting ItemIndex to -1.
            if (e != null)
            {
                ItemIndex = ((CustomerRefund)e.ItemData).Id;
            }
            else
            {
                ItemIndex = -1;
            }

        }

        private async void OnRefreshCommand(object obj)
        {
            var sfpulltorefresh = obj as SfPullToRefresh;
            // When the filter was not already empty, this assignment also starts a reload through
            // the setter; the direct load below fills the list either way.
            filter = string.Empty;
            await Task.Delay(1000);
            // The refresh indicator is turned on after the delay and off once
            // GetCustomerRefundData has finished.
            sfpulltorefresh.IsRefreshing = true;
            await GetCustomerRefundData();
            sfpulltorefresh.IsRefreshing = false;
        }

        private bool CanLoadMoreItems(object obj)
        {
            // For example, with a total of 25, a count of 20 allows another page and a count of 25
            // stops further loads.
            if (CustomerRefund.Count >= TotalRecordCount)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        private async void LoadMoreItems(object obj)
        {
            var listview = obj as SfListView;
            listview.IsBusy = true;
            // This takes the same argument that the first load sets to 1, and it is computed from
            // the loaded count: 10 items give 2, and 20 give 3.
            int skipRec = CustomerRefund.Count / PageSize + 1;
            ResponseModel<CustomerRefund> CustomerRefundModel = await _CustomerRefundService.GetAllCustomerRefund(skipRec, PageSize, OrderBy, ascSorting, filter);
            try
            {
                // A Forbidden reply only shows the error; otherwise a non-null page is sorted
                // newest first and appended after the existing items.
                if (CustomerRefundModel.StatusCode == HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(CustomerRefundModel.ResponseError);
                }
                else if (CustomerRefundModel?.ModelList != null)
                {
                    CustomerRefund.AddRange(CustomerRefundModel.ModelList.OrderByDescending(x => x.Date));
                }
            }
            catch (Exception)
            {
            }
            // The list's busy flag is cleared after the request finishes, whatever the reply was.
            listview.IsBusy = false;
        }
        #endregion

    }
}
