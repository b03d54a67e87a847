using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using LorroTix.Services.Interface;
using LorroTix.Models;
using LorroTix.ViewModels.Base;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace LorroTix.ViewModels
{
    /// <summary>
    /// Provides ViewModel for Warehouse list page.
    /// </summary>
    internal class WarehouseListViewModel : ViewModelBase
    {
        /// <summary>
        /// The same page size is used for the first load and for paging. The next-page arithmetic
        /// depends on both using it.
        /// </summary>
        private const int PageSize = 10;
        private const string OrderBy = "Name";
        private const bool ascSorting = false;
        private int TotalRecordCount;
        private string _filter = string.Empty;

        private readonly IWarehouseService _warehouseService;

        public InfiniteScrollCollection<Warehouse> Warehouses { get; }
        public string filter
        {
            get
            {
                return _filter;
            }
            set
            {
                // SetProperty returns true only when the value changes, so assigning the same
                // filter does not trigger a reload.
                if (this.SetProperty(ref this._filter, value))
                {
                    GetWarehouse().ConfigureAwait(true);
                }
            }
        }
        public int ItemIndex { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="WarehouseListViewModel"/> class.
        /// </summary>
        public WarehouseListViewModel(IConnectionService connectionService, INavigationService navigationService,
        IDialogService dialogService, ISettingsService settingService, IWarehouseService WarehouseService) : base(connectionService,
                navigationService, dialogService, settingService)
        {
            this._warehouseService = WarehouseService;
            // Any existing subscription for this instance is removed first, so each message is
            // handled once per instance.
            MessagingCenter.Unsubscribe<WarehouseFormViewModel, Warehouse>(this, "AddWarehouse");
            // Adding or updating a warehouse on the form reloads the list from page 1, keeping the
            // current filter.
            MessagingCenter.Subscribe<WarehouseFormViewModel, Warehouse>(this, "AddWarehouse", async (sender, arg) =>
            {
                await GetWarehouse();
            });

            MessagingCenter.Unsubscribe<WarehouseFormViewModel, Warehouse>(this, "UpdateWarehouse");
            MessagingCenter.Subscribe<WarehouseFormViewModel, Warehouse>(this, "UpdateWarehouse", async (sender, arg) =>
            {
                await GetWarehouse();
            });

            Warehouses = new InfiniteScrollCollection<Warehouse>();
            GetWarehouse().ConfigureAwait(true);
            LoadMoreItemsCommand = new Command<object>(this.LoadMoreItems, CanLoadMoreItems);
            RefreshCommand = new Command<object>(OnRefreshCommand);
        }

        #region Commands

        /// <summary>
        /// Gets the warehouse add button command.
        /// </summary>
        /// <value>The warehouse add button.</value>
        public ICommand AddCommand => new Command(OnAddWarehouse);

        /// <summary>
        /// Gets the filter command.
        /// </summary>
        /// <value>The filter button.</value>
        public ICommand FilterCommand => new Command(async () => await GetWarehouse());

        /// <summary>
        /// Gets the warehouse tapped command.
        /// </summary>
        /// <value>The warehouse tapped command.</value>
        public ICommand WarehouseTappedCommand => new Command<ItemTappedEventArgs>(OnWarehouseTapped);

        /// <summary>
        /// Command when Warehouse item is tapped
        /// </summary>
        /// <param name="tappedEvent"></param>
        private async void OnWarehouseTapped(ItemTappedEventArgs tappedEvent)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                await _navigationService.NavigateToAsync<WarehouseFormViewModel>(tappedEvent.ItemData as Warehouse);
                IsBusy = false;
                dlg.Hide();
            }
        }

        /// <summary>
        /// Command when Add Warehouse button is tapped
        /// </summary>
        private async void OnAddWarehouse()
        {
            using (_dialogService.Loading("Loading"))
            {
                IsBusy = true;
                await _navigationService.NavigateToAsync<WarehouseFormViewModel>();
                IsBusy = false;
            }
        }


        public Command<object> RefreshCommand { get; set; }

        /// <summary>
        /// Gets the delete command.
        /// </summary>
        /// <value>The delete command.</value>
        public ICommand DeleteCommand => new Command<object>(OnDeleteWarehouse);
        /// <summary>
        /// Gets or sets an event that invokes when load more option has been invoked.
        /// </summary>
        
        public Command<object> LoadMoreItemsCommand { get; set; }

        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);

        #endregion
        /// <summary>
        /// Command when delete swipe has committed
        /// </summary>
        async private void OnDeleteWarehouse(object obj)
        {
            if (ItemIndex != -1)
            {
                // Only items already loaded into the list can be matched. An Id that is not on a
                // loaded page leaves the delete as a no-op.
                Warehouse warehouse = Warehouses?.FirstOrDefault(a => a.Id == this.ItemIndex);
                if (warehouse != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        var result = await _warehouseService.DeleteWarehouse(warehouse.Id);
                        // Only 204 No Content counts as a successful delete. Every other status is
                        // reported as the data being in use.
                        if (result.StatusCode == HttpStatusCode.NoContent)
                        {
                            // The list reloads from page 1 so the paging arithmetic starts again
                            // from a full first page.
                            await GetWarehouse();
                            _dialogService.ShowToast("Warehouse has been deleted successfully.");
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
        /// Command when Warehouse item is Swip
        /// </summary>
        /// <param name="e"></param>
        

        private async void OnSwipe(SwipingEventArgs e)
        {
            if (e != null)
            {
                // ItemIndex holds the swiped warehouse's Id, not its position in the list. The
                // delete command looks the item up by this Id.
                ItemIndex = (e.ItemData as Warehouse).Id;
            }
            else
            {
                // -1 marks that no swipe is in progress, so the delete command does nothing.
                ItemIndex = -1;
            }
        }
        /// <summary>
        /// Command when refresh event called
        /// </summary>
        /// <param name="obj"></param>
        private async void OnRefreshCommand(object obj)
        {
            SfPullToRefresh pullToRefresh = obj as SfPullToRefresh;
            // If the filter was not empty, clearing it triggers a reload through the setter. The
            // load below runs either way.
            filter = string.Empty;
            await Task.Delay(1000);
            pullToRefresh.IsRefreshing = true;
            await GetWarehouseData();
            pullToRefresh.IsRefreshing = false;

        }
        /// <summary>
        /// Get Warehouse using service
        /// </summary>
        private async Task GetWarehouse()
        {
            await Task.Delay(1000);
            using (_dialogService.Loading("Loading"))
                await GetWarehouseData();
        }
        /// <summary>
        /// Get Warehouse Data injecting dependency
        /// </summary>
        private async Task GetWarehouseData()
        {
            IsBusy = true;
            // This always fetches page 1 and replaces the whole list, which resets paging.
            var sentFilter = filter;
            ResponseModel<Warehouse> Warehousees = await _warehouseService.GetAllWarehouse(1, PageSize, OrderBy, false, filter);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;
            try
            {
                // A Forbidden response shows the server's error and leaves the list, the total and
                // the empty-state flag unchanged.
                if (Warehousees.StatusCode == System.Net.HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(Warehousees.ResponseError);
                }
                else
                {
                    // The server total, not the page size, decides whether more pages can be
                    // loaded.
                    this.TotalRecordCount = Warehousees.RecordCount;
                    this.NoRecordExist = TotalRecordCount == 0 ? true : false;
                    Warehouses.Clear();
                    Warehouses.AddRange(Warehousees?.ModelList);
                }
            }
            catch (Exception ex)
            {

            }
            IsBusy = false;
        }

        /// <summary>
        /// Gets a value indicating whether this instance can be try load more.
        /// </summary>
        private bool CanLoadMoreItems(object obj)
        {
            // More pages are offered only while fewer items are loaded than the server total. That
            // total is refreshed only by a first-page load that was not Forbidden.
            if (Warehouses.Count < this.TotalRecordCount)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Command when load more item event called
        /// </summary>
        /// <param name="obj"></param>
        private async void LoadMoreItems(object obj)
        {
            SfListView listview = obj as SfListView;
            // The list view's own busy indicator marks the page fetch, separate from the view
            // model's IsBusy.
            listview.IsBusy = true;
            // Pages are 1-based and full pages are assumed, so the next page follows from the
            // count of loaded items. With a page size of 10, 20 loaded items request page 3, and
            // 25 items also request page 3 because of integer division.
            int nextPage = (Warehouses.Count / PageSize) + 1;
            ResponseModel<Warehouse> Warehousees = await _warehouseService.GetAllWarehouse(nextPage, PageSize, OrderBy, false, filter);
            try
            {
                if (Warehousees.StatusCode == System.Net.HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(Warehousees.ResponseError);
                }
                else
                {
                    if (Warehousees?.ModelList != null)
                    {
                        Warehouses.AddRange(Warehousees?.ModelList);
                    }
                }
            }
            catch (Exception ex)
            {

            }
            listview.IsBusy = false;
        }
    }
}
