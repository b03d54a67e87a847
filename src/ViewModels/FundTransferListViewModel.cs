/*
 * Backs a paged, pull-to-refresh list of fund transfers. The first page of ten is fetched at
 * construction, and again when the filter text changes, the filter command runs or a delete
 * succeeds. Each of these loads replaces the list, while the load-more command appends further
 * pages until the count reaches the total the server reported. Swiping an item records its Id so
 * the delete command knows which transfer to remove. Tapping an item and the add command both open
 * the access-message page for fund transfers.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using LorroTix.Models;
using LorroTix.Services;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace LorroTix.ViewModels
{
    class FundTransferListViewModel : ViewModelBase
    {

        #region Private Delcaration
        private const int PageSize = 10;
        private const string OrderBy = "Date";
        private const bool ascSorting = false;
        private string _filter = string.Empty;
        /// <summary>
        /// Record count from the last first-page reply; CanLoadMoreItems compares the list's size
        /// against it.
        /// </summary>
        private int TotalRecordCount;
        private readonly IFundTransferService _FundTransferService;
        #endregion
        public InfiniteScrollCollection<FundTransfer> FundTransfer { get; }
        public string filter
        {
            get { return _filter; }
            set
            {
                // Only a change reported by SetProperty starts a reload, and that reload is not
                // awaited, so the setter returns at once.
                if (SetProperty(ref _filter, value))
                {
                    GetFundTransfer().ConfigureAwait(true);
                }
            }
        }
        /// <summary>
        /// Holds the Id of the last swiped transfer, not a position; -1 means nothing is selected
        /// for deletion.
        /// </summary>
        public int ItemIndex { get; set; }

        #region Constructor
        public FundTransferListViewModel(IConnectionService connectionService,
           INavigationService navigationService, IDialogService dialogService, ISettingsService settingService, IFundTransferService FundTransferService) : base(connectionService, navigationService, dialogService, settingService)
        {

            FundTransfer = new InfiniteScrollCollection<FundTransfer>();
            _FundTransferService = FundTransferService;
            // Not awaited: the constructor returns while the first page loads in the background.
            GetFundTransfer().ConfigureAwait(true);
            // The list may ask for more pages only while CanLoadMoreItems finds fewer items than
            // the server's total.
            LoadMoreItemsCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);

            RefreshCommand = new Command<object>(OnRefreshCommand);
        }




        #endregion

        #region Commands
        public ICommand FilterCommand => new Command(async () => await GetFundTransfer());
        public ICommand AddCommand => new Command(OnAddFundTransfer);
        public Command<object> RefreshCommand { get; set; }

        public ICommand DeleteCommand => new Command<object>(OnDeleteFundTransfer);
        public Command<object> LoadMoreItemsCommand { get; set; }
        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);
        public ICommand FundTransferTappedCommand => new Command<ItemTappedEventArgs>(OnFundTransferTapped);
        #endregion
        private async void OnFundTransferTapped(ItemTappedEventArgs e)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                await _navigationService.NavigateToAsync<AccessMessageViewModel>("Fund Transfers");
                IsBusy = false;
                dlg.Hide();
            }
        }

        #region Methods

        private async Task GetFundTransfer()
        {
            // Waits a second before loading, then keeps a loading dialog up until the first page
            // is in.
            await Task.Delay(1000);
            using (_dialogService.Loading("Loading"))
            {
                await GetFundTransferData();
            }
        }

        private async Task GetFundTransferData()
        {
            IsBusy = true;
            var sentFilter = filter;
            var response = await _FundTransferService.GetAllFundTransfer(1,
                   PageSize, OrderBy, ascSorting, filter);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;
            TotalRecordCount = response.RecordCount;
            // Sets NoRecordExist only when the server reports zero records.
            NoRecordExist = TotalRecordCount == 0 ? true : false;
            // Clearing before adding makes every first-page load replace the list rather than grow
            // it; the items are added sorted by Date, newest first.
            FundTransfer.Clear();
            FundTransfer.AddRange(response?.ModelList?.OrderByDescending(x => x.Date));
            IsBusy = false;
        }

        private async void OnAddFundTransfer()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                await _navigationService.NavigateToAsync<AccessMessageViewModel>("Fund Transfers");
                IsBusy = false;
                dlg.Hide();
            }
        }

        private async void OnDeleteFundTransfer(Object obj)
        {
            // -1 comes from a swipe with no event data and blocks the delete.
            if (ItemIndex != -1)
            {
                var FundTransfer = this.FundTransfer.FirstOrDefault((x) => x.Id == ItemIndex);
                if (FundTransfer != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;

                        var result = await _FundTransferService.DeleteFundsTransfer(FundTransfer.Id);
                        // Only 204 No Content counts as success and reloads the first page; every
                        // other status shows the in-use message.
                        if (result.StatusCode == HttpStatusCode.NoContent)
                        {
                            await GetFundTransfer();

                            _dialogService.ShowToast("Fund transfer has been deleted successfully.");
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
        /// Occurs while perform swiping action
        /// </summary>
        /// <param name="e"></param>
        private async void OnSwipe(global::Syncfusion.ListView.XForms.SwipingEventArgs e)
        {
            if (e != null)
            {
                // Stores the Id of the swiped row's FundTransfer for OnDeleteFundTransfer to look
                // up.
                ItemIndex = ((FundTransfer)e.ItemData).Id;

            }
            else
            {
                ItemIndex = -1;
            }
        }

        private async void OnRefreshCommand(object obj)
        {
            var sfpulltorefresh = obj as SfPullToRefresh;
            // Clearing the filter starts its own background reload when the filter was not already
            // empty; the direct load below runs either way.
            filter = string.Empty;
            await Task.Delay(1000);
            sfpulltorefresh.IsRefreshing = true;
            await GetFundTransferData();
            sfpulltorefresh.IsRefreshing = false;
        }
        private bool CanLoadMoreItems(object obj)
        {
            if (FundTransfer.Count < TotalRecordCount)
            {
                return true;
            }
            return false;
        }

        private async void LoadMoreItems(object obj)
        {
            var listview = obj as SfListView;
            listview.IsBusy = true;
            // Integer division gives the next page: 20 items with a page size of 10 ask for page
            // 3, and 25 items also ask for page 3.
            var pageNo = FundTransfer.Count / PageSize + 1;
            var response = await _FundTransferService.GetAllFundTransfer(pageNo, PageSize, OrderBy, ascSorting, filter);
            // Later pages are appended as returned, without the Date sort applied to the first
            // page.
            if (response?.ModelList != null)
                FundTransfer.AddRange(response.ModelList);
            listview.IsBusy = false;
        }


        #endregion



    }
}
