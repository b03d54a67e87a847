/*
 * Lists customers from ICustomerService in a pull-to-refresh list that loads 150 at a time.
 * GetCustomer waits a second, shows a loading dialog and calls GetCustomersData, which replaces
 * the list with page 1 for the current filter. The filter setter, the filter command, refresh,
 * deletion and the AddCustomer/UpdateCustomer messages from CustomerFormViewModel all lead there.
 * LoadMoreItems appends later pages while fewer items are loaded than the last reported total. A
 * 403 Forbidden reply shows the server's error text as a toast and leaves the list as it was, and
 * any other exception during either load is swallowed.
 */
using Acr.UserDialogs;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace LorroTix.ViewModels
{
    public class CustomerListViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Records per request; LoadMoreItems computes its page number from it.
        /// </summary>
        private const int PageSize = 150;
        private const string OrderBy = "Name";
        private const bool ascSorting = false;
        private int TotalRecordCount;
        readonly ICustomerService _customerService;

        #endregion

        #region Properties

        public InfiniteScrollCollection<Customer> Customers { get; }
        private string _filter = string.Empty;

        public string filter
        {
            get
            {
                return _filter;
            }
            set
            {
                // Only a changed value starts a reload, and that reload is not awaited.
                if (SetProperty(ref _filter, value))
                {
                    GetCustomer().ConfigureAwait(true);
                }
            }
        }
        /// <summary>
        /// Id of the last swiped customer, not a list position; -1 after a swipe with null
        /// arguments, 0 before any swipe.
        /// </summary>
        public int ItemIndex { get; set; }

        #endregion

        #region Constructors

        public CustomerListViewModel(IConnectionService connectionService, INavigationService navigationService, IDialogService dialogService, ISettingsService settingService, ICustomerService customerService)
            : base(connectionService, navigationService, dialogService, settingService)
        {
            Customers = new InfiniteScrollCollection<Customer>();
            _customerService = customerService;
            // Unsubscribing first keeps one subscription per message for this instance; both
            // messages reload page 1 and ignore the Customer they carry.
            MessagingCenter.Unsubscribe<CustomerFormViewModel, Customer>(this, "AddCustomer");
            MessagingCenter.Subscribe<CustomerFormViewModel, Customer>(this, "AddCustomer", async (sender, arg) =>
            {
                await GetCustomer();
            });

            MessagingCenter.Unsubscribe<CustomerFormViewModel, Customer>(this, "UpdateCustomer");
            MessagingCenter.Subscribe<CustomerFormViewModel, Customer>(this, "UpdateCustomer", async (sender, arg) =>
            {
                await GetCustomer();
            });

            // The initial load is fire-and-forget; the commands are assigned after it starts.
            GetCustomer().ConfigureAwait(true);

            LoadMoreItemsCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);
            RefreshCommand = new Command<object>(OnRefreshCommand);


        }

        #endregion

        #region Public Properties



        public ICommand AddCommand => new Command(OnAddCustomer);
        public Command<object> RefreshCommand { get; set; }

        public ICommand CustomerTappedCommand => new Command<ItemTappedEventArgs>(OnCustomerTapped);

        public ICommand DeleteCommand => new Command<object>(OnDeleteCustomer);

        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);

        public Command<object> LoadMoreItemsCommand { get; set; }

        public ICommand FilterCommand => new Command(async () => { await GetCustomer(); });

        #endregion


        /// <summary>
        /// Opens CustomerFormViewModel with the tapped customer as its navigation data.
        /// </summary>
        private async void OnCustomerTapped(ItemTappedEventArgs tappedEvent)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                await _navigationService.NavigateToAsync<CustomerFormViewModel>((Customer)tappedEvent.ItemData);
                IsBusy = false;
                dlg.Hide();
            }
        }
        private async void OnDeleteCustomer(object obj)
        {


            // ItemIndex is matched against the Ids of loaded customers; -1 or an unknown Id does
            // nothing.
            if (ItemIndex != -1)
            {
                var selectedRecord = Customers.FirstOrDefault(a => a.Id == ItemIndex);
                if (selectedRecord != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        var response = await _customerService.DeleteCustomers(selectedRecord.Id);
                        // Success means status 204 No Content; page 1 is then reloaded before the
                        // toast appears.
                        if (response.StatusCode == HttpStatusCode.NoContent)
                        {
                            await GetCustomer();
                            _dialogService.ShowToast("Customer has been deleted successfully.");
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
        private void OnSwipe(SwipingEventArgs e)
        {

            if (e != null)
            {
                ItemIndex = ((Customer)e.ItemData).Id;
            }
            else
            {
                ItemIndex = -1;
            }
        }
        private async void OnRefreshCommand(object obj)
        {
            var sfpulltorefresh = obj as SfPullToRefresh;
            // Clearing a non-empty filter also fires GetCustomer through the setter, so this
            // refresh can run alongside that load.
            filter = string.Empty;

            await Task.Delay(1000);
            sfpulltorefresh.IsRefreshing = true;
            await GetCustomersData();
            sfpulltorefresh.IsRefreshing = false;
        }

        private async void OnAddCustomer()
        {
            // Unlike the tap handler, this only disposes the loading dialog and never calls Show
            // or Hide on it.
            using (_dialogService.Loading("Loading"))
            {
                IsBusy = true;
                await _navigationService.NavigateToAsync<CustomerFormViewModel>();
                IsBusy = false;
            }
        }

        private async Task GetCustomer()
        {
            await Task.Delay(1000);
            using (_dialogService.Loading("Loading"))
            {

                await GetCustomersData();
            }
        }

        private async Task GetCustomersData()
        {
            var sentFilter = filter;
            // Requests page 1 ordered by "Name" with the false and true flags as passed; the page
            // is then sorted by Id before it replaces the list.
            var response = await _customerService.GetAllCustomer(1, PageSize, OrderBy, false, filter, true);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;
            try
            {
                // A forbidden reply keeps the current list and total and shows the server's error
                // text instead.
                if (response.StatusCode == HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(response.ResponseError);
                    return;
                }
                else
                {
                    TotalRecordCount = response.RecordCount;
                    NoRecordExist = TotalRecordCount == 0;
                    // Clearing drops any pages appended by LoadMoreItems.
                    Customers.Clear();
                    Customers.AddRange(response?.ModelList?.OrderBy(x => x.Id));
                }
            }
            catch (Exception ex)
            {

            }
        }
        private bool CanLoadMoreItems(object obj)
        {
            // With PageSize 150 and a total of 400, loading is allowed while 150 or 300 items are
            // shown and stops at 400.
            if (Customers.Count < TotalRecordCount) // Check for total record count here
            {
                return true;
            }
            return false;
        }
        private async void LoadMoreItems(object obj)
        {
            var listview = obj as SfListView;
            listview.IsBusy = true;
            // With 300 customers loaded, 300 / 150 + 1 requests page 3.
            var currentPage = Customers.Count / PageSize + 1;
            var response = await _customerService.GetAllCustomer(currentPage, PageSize, OrderBy, false, filter, true);
            try
            {
                if (response.StatusCode == HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(response.ResponseError);
                }
                else
                {
                    // Each appended page is sorted by Id on its own, so the order holds within a
                    // page, not across pages.
                    if (response?.ModelList != null)
                    {
                        Customers.AddRange(response.ModelList.OrderBy(x => x.Id));
                    }
                }

            }
            catch (Exception ex)
            { }
            // The busy flag is cleared even when the reply was forbidden or an exception was
            // caught.
            listview.IsBusy = false;
        }
    }
}
