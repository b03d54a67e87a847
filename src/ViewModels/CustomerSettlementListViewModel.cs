/*
 * Drives a paged, filterable list of customer settlements for a Syncfusion list view. The first
 * page is loaded through GetCustomerSettlement, which waits a second, shows a loading dialog and
 * calls GetCustomerSettlementData to replace the list contents and record the total count.
 * LoadMoreItemsCommand then appends later pages while fewer items are held than that total. A
 * swipe stores the settlement Id in ItemIndex, and DeleteCommand later reads it. Changing the
 * filter, the filter command, a refresh and a successful delete all reload from page one. Tapping
 * an item and adding one both navigate to AccessMessageViewModel.
 */
using Acr.UserDialogs;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace LorroTix.ViewModels
{
    internal class CustomerSettlementListViewModel: ViewModelBase
    {
        #region Constants
        /// <summary>
        /// Page length for both the first load and later pages; LoadMoreItems also uses it to work
        /// out the next page index.
        /// </summary>
        private const int PageSize = 10;
        private const string OrderBy = "Date";
        /// <summary>
        /// Sent with OrderBy on every service query.
        /// </summary>
        private const bool ascSorting = false;
        #endregion

        #region Private Properties
        /// <summary>
        /// Set from the latest first-page query; CanLoadMoreItems compares the list count against
        /// it.
        /// </summary>
        private int TotalRecordCount;
        private string _filter = string.Empty;
        private readonly ICustomerSettlementService _CustomerSettlementService;
        #endregion

        #region Public Properties
        /// <summary>
        /// First-page loads clear and refill this collection, while LoadMoreItems appends to it.
        /// </summary>
        public InfiniteScrollCollection<CustomerSettlement> CustomerSettlement { get; }

        public string filter
        {
            get { return _filter; }
            set
            {
                // A reload starts only when SetProperty reports a change, and it is not awaited,
                // so the setter returns before data arrives.
                if (SetProperty(ref _filter, value))
                    GetCustomerSettlement().ConfigureAwait(true);
            }
        }

        public int ItemIndex { get; set; }

        #endregion

        #region Constructors
        public CustomerSettlementListViewModel(IConnectionService connectionService
            , INavigationService navigationService
            , IDialogService dialogService
            , ISettingsService settingService,
            ICustomerSettlementService CustomerSettlementService)
        : base(connectionService, navigationService, dialogService, settingService)
        {
            CustomerSettlement = new InfiniteScrollCollection<CustomerSettlement>();
            _CustomerSettlementService = CustomerSettlementService;
            // The first load starts here without being awaited.
            GetCustomerSettlement().ConfigureAwait(true);
            // LoadMoreItems runs only while CanLoadMoreItems returns true.
            LoadMoreItemsCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);
            RefreshCommand = new Command<object>(OnRefreshCommand);
        }
        #endregion

        #region Command
        /// <summary>
        /// Each read of these expression-bodied properties builds a new Command instance.
        /// </summary>
        public ICommand FilterCommand => new Command(async () => await GetCustomerSettlement());

        public ICommand AddCommand => new Command(OnAddCustomerSettlement);

        public Command<object> RefreshCommand { get; set; }

        public ICommand DeleteCommand => new Command<object>(OnDeleteCustomerSettlement);

        public Command<object> LoadMoreItemsCommand { get; set; }

        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);

        private async Task GetCustomerSettlement()
        {
            await Task.Delay(1000);
            using (var dlg = _dialogService.Loading("Loading"))
            {
                await GetCustomerSettlementData();
            }

        }

        private async Task GetCustomerSettlementData()
        {
            IsBusy = true;
            // The filter is captured before the await, so the check below can tell whether it
            // changed while the request was pending.
            var sentFilter = filter;
            var GetCustomerSettlement = await _CustomerSettlementService.GetAllCustomerSettlement(1, PageSize, OrderBy, ascSorting, filter);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;
            TotalRecordCount = GetCustomerSettlement.RecordCount;
            // The empty-state flag is true only when the service reports zero records.
            NoRecordExist = TotalRecordCount == 0;
            CustomerSettlement.Clear();
            // The first page is sorted by Date descending on the client. Pages appended later keep
            // the order the service returns.
            CustomerSettlement.AddRange(GetCustomerSettlement?.ModelList?.OrderByDescending(x=>x.Date));
            IsBusy = false;
        }

        public ICommand CustomerSettlementTappedCommand => new Command<ItemTappedEventArgs>(OnCustomerSettlementTapped);

        /// <summary>
        /// The tapped item is not read; navigation always passes the same text parameter.
        /// </summary>
        private async void OnCustomerSettlementTapped(ItemTappedEventArgs e)
        {

            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;

                await _navigationService.NavigateToAsync<AccessMessageViewModel>("Customer Settlement");

                IsBusy = false;
                dlg.Hide();
            }
        }

        private async void OnAddCustomerSettlement()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;

                await _navigationService.NavigateToAsync<AccessMessageViewModel>("Customer Settlement");

                IsBusy = false;
                dlg.Hide();
            }
        }
      private async void OnDeleteCustomerSettlement(object obj)
        {
            // OnSwipe sets -1 when the swipe event args are null. Otherwise ItemIndex holds a
            // settlement Id, not a list position, so the lookup below matches on Id.
            if (ItemIndex != -1)
            {
                var selectedSettlement = CustomerSettlement.FirstOrDefault(a => a.Id == ItemIndex);
                if (selectedSettlement != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        var Delete = await _CustomerSettlementService.DeleteCustomerSettlements(selectedSettlement.Id);
                        // Only NoContent counts as success, and the list reloads from page one
                        // before the toast shows. Any other status shows the in-use message.
                        if (Delete.StatusCode == HttpStatusCode.NoContent)
                        {
                            await GetCustomerSettlement();
                            _dialogService.ShowToast("Customer settlement has been deleted successfully.");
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
            if (e != null)
            {
                // The swiped item's data is cast to CustomerSettlement, and its Id is what the
                // delete looks up.
                ItemIndex = ((CustomerSettlement)e.ItemData).Id;
            }
            else
                ItemIndex = -1;
        }

        private async void OnRefreshCommand(object obj)
        {
            var pulltorefresh = obj as SfPullToRefresh;
            // Clearing a non-empty filter also starts a reload through the setter, alongside the
            // explicit load below.
            filter = string.Empty;
            await Task.Delay(1000);
            pulltorefresh.IsRefreshing = true;
            await GetCustomerSettlementData();
            pulltorefresh.IsRefreshing = false;
        }

        private bool CanLoadMoreItems(object obj)
        {
            // For example, with 10 items loaded of 25 in total this returns true, and with 25 of
            // 25 it returns false.
            if (CustomerSettlement.Count < this.TotalRecordCount)
                return true;
            else
                return false;
        }

        private async void LoadMoreItems(object obj)
        {
            var listview = obj as SfListView;
            listview.IsBusy = true;
            // With PageSize 10, 10 loaded items give page 10/10+1 = 2, and 20 items give page 3.
            var PageIndex = (CustomerSettlement.Count / PageSize) + 1;
            var GetCustomerSettlement = await _CustomerSettlementService.GetAllCustomerSettlement(PageIndex, PageSize, OrderBy, ascSorting, filter);

            if (GetCustomerSettlement?.ModelList != null)
                CustomerSettlement.AddRange(GetCustomerSettlement.ModelList);

            listview.IsBusy = false;
        }
        #endregion
    }
}
