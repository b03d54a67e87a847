/*
 * Backs a paged, filterable list of inventory adjustments. The list reloads page one from the
 * inventory adjustment service on construction, when the filter changes, on the filter command, on
 * pull-to-refresh, and when the post view model sends an add or update message. Each reload clears
 * the collection and refills it sorted newest first. Infinite scrolling then appends later pages
 * until the collection holds the server's total record count. A swipe stores the item's Id in
 * ItemIndex, which delete reads, so the swipe must come before delete; tap and add both navigate
 * to the post view model.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Acr.UserDialogs;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace LorroTix.ViewModels
{
    public class InventoryAdjustmentListViewModel : ViewModelBase
    {

        #region Fields
        /// <summary>
        /// Page size for both the first-page reload and later pages; LoadMoreItems also derives the
        /// next page number from it.
        /// </summary>
        const int PageSize = 15;

        /// <summary>
        /// Sort key and direction sent to the service on every request; ascSorting false asks for
        /// descending order.
        /// </summary>
        const string OrderBy = "Date";
        const bool ascSorting = false;

        private string _filter = string.Empty;
        /// <summary>
        /// Total reported by the last first-page load; CanLoadMoreItems compares the collection
        /// count against it.
        /// </summary>
        int TotalRecordCount;
        private readonly IInventoryAdjustmentService _inventoryAdjustmentService;

        #endregion

        #region Property
        public InfiniteScrollCollection<LorroTix.Models.InventoryAdjustment> InventoryAdjustment { get; }

        public string filter
        {
            get => _filter;
            set
            {
                // SetProperty returns false when the value is unchanged, so only a real change
                // starts a reload, which is not awaited.
                if (SetProperty(ref _filter, value))
                {
                    GetInventoryAdjustment().ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        /// Holds the Id of the last swiped item, not a list position, or -1 when the swipe came
        /// with no arguments.
        /// </summary>
        public int ItemIndex { get; set; }

        #endregion

        #region Constructor
        public InventoryAdjustmentListViewModel(IConnectionService connectionService, INavigationService navigationService, IDialogService dialogService, ISettingsService settingService, IInventoryAdjustmentService inventoryAdjustmentService) : base(connectionService, navigationService, dialogService, settingService)
        {
            _inventoryAdjustmentService = inventoryAdjustmentService;

            // Unsubscribing first keeps at most one handler per message for this instance, even if
            // it is constructed again.
            MessagingCenter.Unsubscribe<InventoryAdjustmentPostViewModel, Models.InventoryAdjustment>(this, "AddInventoryAdjustment");
            MessagingCenter.Subscribe<InventoryAdjustmentPostViewModel, Models.InventoryAdjustment>(this, "AddInventoryAdjustment", async (sender, arg) =>
            {
                await GetInventoryAdjustment();
            });
            MessagingCenter.Unsubscribe<InventoryAdjustmentPostViewModel, Models.InventoryAdjustment>(this, "UpdateInventoryAdjustment");
            MessagingCenter.Subscribe<InventoryAdjustmentPostViewModel, Models.InventoryAdjustment>(this, "UpdateInventoryAdjustment", async (sender, arg) =>
            {
                await GetInventoryAdjustment();
            });
            InventoryAdjustment = new InfiniteScrollCollection<Models.InventoryAdjustment>();
            _inventoryAdjustmentService = inventoryAdjustmentService;
            // The initial load starts without being awaited, so the constructor returns before any
            // data arrives.
            GetInventoryAdjustment().ConfigureAwait(true);
            // The can-execute check lets the list stop requesting pages once every record reported
            // by the server is loaded.
            LoadMoreItemsCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);
            RefreshCommand = new Command<object>(OnRefreshCommand);
        }
        #endregion


        #region Method Binding

        /// <summary>
        /// These expression-bodied commands build a new Command object each time the property is
        /// read.
        /// </summary>
        public ICommand AddCommand => new Command(OnAddInventoryAdjustment);
        public Command<object> RefreshCommand { get; set; }
        public ICommand DeleteCommand => new Command<object>(OnDeleteInventoryAdjustment);
        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);

        public Command<object> LoadMoreItemsCommand { get; set; }
        public ICommand FilterCommand => new Command(async () => await GetInventoryAdjustment());

        public ICommand InventoryAdjustmentTappedCommand => new Command<ItemTappedEventArgs>(OnInventoryAdjustmentTapped);

        #endregion

        #region Methods

        private async void OnInventoryAdjustmentTapped(ItemTappedEventArgs selectedInventoryAdjustment)
        {
            using (IProgressDialog dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                await _navigationService.NavigateToAsync<InventoryAdjustmentPostViewModel>((Models.InventoryAdjustment)selectedInventoryAdjustment.ItemData);
                IsBusy = false;
                dlg.Hide();
            }
        }

        private async void OnDeleteInventoryAdjustment(object obj)
        {
            // Matches by Id against the loaded items, so nothing happens unless a swipe set an Id
            // that is still in the collection.
            if (ItemIndex != -1)
            {
                var inventoryAdjustmentModel = InventoryAdjustment.FirstOrDefault(a => a.Id == ItemIndex);
                if (inventoryAdjustmentModel != null)
                {
                    using (IProgressDialog dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        var result = await _inventoryAdjustmentService.DeleteInventoryAdjustment(inventoryAdjustmentModel.Id);
                        // Only a 204 No Content reply counts as a successful delete and triggers a
                        // reload; any other status shows the in-use message.
                        if (result.StatusCode == HttpStatusCode.NoContent)
                        {
                            await GetInventoryAdjustment();
                            _dialogService.ShowToast("Stock adjustment has been deleted successfully.");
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

        private async void OnAddInventoryAdjustment()
        {
            using (IProgressDialog dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                await _navigationService.NavigateToAsync<InventoryAdjustmentPostViewModel>();
                IsBusy = false;
                dlg.Hide();
            }
        }

        private async Task GetInventoryAdjustment()
        {
            // Waits one second before loading, on every path that calls this method.
            await Task.Delay(1000);
            using (IProgressDialog dlg = _dialogService.Loading("Loading"))
            {
                await GetInventoryAdjustmentData();
            }
        }

        private async Task GetInventoryAdjustmentData()
        {
            IsBusy = true;
            // The filter is captured before the request so it can be compared after the await.
            var sentFilter = filter;
            ResponseModel<LorroTix.Models.InventoryAdjustment> responseModel = await _inventoryAdjustmentService.GetAllInventoryAdjustment(1, PageSize, OrderBy, ascSorting, filter);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;
            try
            {
                // A Forbidden reply shows the server's error text and leaves the current list
                // untouched.
                if (responseModel.StatusCode == HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(responseModel.ResponseError);
                }
                else
                {
                    TotalRecordCount = responseModel.RecordCount;
                    // The reload replaces the list rather than appending, and the received page is
                    // re-sorted locally by Date descending.
                    InventoryAdjustment.Clear();
                    InventoryAdjustment.AddRange(responseModel?.ModelList?.OrderByDescending(x => x.Date));
                    // NoRecordExist follows the server's total, not the number of items received.
                    NoRecordExist = TotalRecordCount == 0;
                }
            }
            catch (Exception) { }
            IsBusy = false;
        }

        private void OnSwipe(SwipingEventArgs e)
        {
            // A swipe with null arguments resets ItemIndex to -1, which makes delete do nothing.
            if (e != null)
                ItemIndex = ((Models.InventoryAdjustment)e.ItemData).Id;
            else
                ItemIndex = -1;
        }

        private async void OnRefreshCommand(object obj)
        {
            SfPullToRefresh sfpulltorefresh = obj as SfPullToRefresh;
            // Clearing the filter already starts a reload through the setter. This handler then
            // waits a second and loads again while the refresh indicator shows.
            filter = string.Empty;
            await Task.Delay(1000);
            sfpulltorefresh.IsRefreshing = true;
            await GetInventoryAdjustmentData();
            sfpulltorefresh.IsRefreshing = false;
        }

        private bool CanLoadMoreItems(object obj)
        {
            // For example, with a total of 40 and 30 items loaded it returns true; at 40 items it
            // returns false.
            if (InventoryAdjustment.Count < TotalRecordCount)
            {
                return true;
            }
            return false;
        }

        private async void LoadMoreItems(object obj)
        {
            SfListView listview = obj as SfListView;
            listview.IsBusy = true;

            // Integer division gives the next page from the current count: 15 items gives 15/15+1
            // = 2, and 30 items gives 3.
            int PageIndex = ((InventoryAdjustment.Count / PageSize) + 1);
            ResponseModel<Models.InventoryAdjustment> responseModel = await _inventoryAdjustmentService.GetAllInventoryAdjustment(PageIndex, PageSize, OrderBy, ascSorting, filter);

            try
            {
                if (responseModel.StatusCode == HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(responseModel.ResponseError);
                }
                else
                {
                    if (responseModel?.ModelList != null)
                    {
                        // Later pages are appended in the order received, without the local Date
                        // sort applied to the first page.
                        InventoryAdjustment.AddRange(responseModel.ModelList);
                    }
                }
            }
            catch (Exception) { }
            // Clears the busy indicator that was set on the list view at the start.
            listview.IsBusy = false;
        }


        #endregion
    }
}
