/*
 * Shows stock movements in pages of 15, sorted by date with the newest first, with a text filter,
 * pull-to-refresh, infinite scroll and swipe-to-delete. The first page loads at construction, when
 * the filter changes, on the filter command, and when the form sends "AddStockMovement" or
 * "UpdateStockMovement". LoadMoreItems appends further pages while fewer items are shown than the
 * server's record count. Tapping an item or adding one opens the access message page instead of
 * the form.
 */
using Acr.UserDialogs;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace LorroTix.ViewModels
{
    public class StockMovementListViewModel : ViewModelBase
    {
        #region Private properties
        const int PageSize = 15;
        /// <summary>
        /// The service sorts on Date, and ascSorting false asks for descending order.
        /// </summary>
        private const string OrderBy = "Date";
        private const bool ascSorting = false;
        /// <summary>
        /// Record count from the last first-page reply. CanLoadMoreItems compares it with the
        /// number of items shown.
        /// </summary>
        private int TotalRecordCount;
        private readonly IStockMovementService _stockMovementService;
        private string _filter = string.Empty;
        #endregion

        #region public properties
        public InfiniteScrollCollection<StockMovement> StockMovements { get; }

        public string filter
        {
            get => _filter;
            set
            {
                // A reload starts only when the value really changes, and it is not awaited, so
                // typing can start several requests at once.
                if (SetProperty(ref _filter, value))
                {
                    _ = GetStockMovement().ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        /// Holds the Id of the swiped movement, not a row position; -1 means none.
        /// </summary>
        public int ItemIndex { get; set; }
        #endregion

        #region orerloaded constructor
        public StockMovementListViewModel(
              IConnectionService connectionService,
              INavigationService navigationService,
              IDialogService dialogService,
              ISettingsService settingService,
              IStockMovementService stockMovementService) : base(connectionService,
                  navigationService,
                  dialogService,
                  settingService)
        {
            _stockMovementService = stockMovementService;
            //subscribe for stock movement addition
            MessagingCenter.Unsubscribe<StockMovementFormViewModel, StockMovement>(this, "AddStockMovement");
            // Unsubscribing first keeps a second instance of this view model from leaving two
            // handlers that reload twice.
            MessagingCenter.Subscribe<StockMovementFormViewModel, StockMovement>(this, "AddStockMovement", async (sender, arg) =>
            {
                //reload data
                await GetStockMovement();

            });
            //subscribe for stock movement updates
            MessagingCenter.Unsubscribe<StockMovementFormViewModel, StockMovement>(this, "UpdateStockMovement");
            MessagingCenter.Subscribe<StockMovementFormViewModel, StockMovement>(this, "UpdateStockMovement", async (sender, arg) =>
            {
                //reload data
                await GetStockMovement();

            });
            // The collection must exist before the first load below, which clears and fills it.
            StockMovements = new InfiniteScrollCollection<StockMovement>();
            _stockMovementService = stockMovementService;

            _ = GetStockMovement().ConfigureAwait(true);
            // The CanExecute check lets the list view stop asking for pages once every record is
            // shown.
            LoadMoreItemsCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);
            RefreshCommand = new Command<object>(OnRefreshCommand);
        }
        #endregion

        #region Commands

        public ICommand FilterCommand => new Command(async () => await GetStockMovement());
        public ICommand AddCommand => new Command(OnAddStockMovement);

        public Command<object> RefreshCommand { get; set; }
        public ICommand DeleteCommand => new Command<object>(OnDeleteStockMovement);
        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);
        public Command<object> LoadMoreItemsCommand { get; set; }
        public ICommand StockMovementTappedCommand => new Command<ItemTappedEventArgs>(OnStockMovementTapped);

        #endregion

        #region Command functions

        /// <summary>
        /// The tapped item is not used; the page shown is the access message for "Stock Movements",
        /// the same as for adding.
        /// </summary>
        async void OnStockMovementTapped(ItemTappedEventArgs e)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                await _navigationService.NavigateToAsync<AccessMessageViewModel>("Stock Movements");
                IsBusy = false;
                dlg.Hide();
            }
        }
        async void OnAddStockMovement()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                await _navigationService.NavigateToAsync<AccessMessageViewModel>("Stock Movements");
                IsBusy = false;
                dlg.Hide();
            }
        }

        /// <summary>
        /// Every reload waits one second before the request, then runs under a loading dialog.
        /// </summary>
        async Task GetStockMovement()
        {
            await Task.Delay(1000);
            using (_dialogService.Loading("Loading")) await GetStockMovementsData();
        }

        async Task GetStockMovementsData()
        {
            var sentFilter = filter;
            // Always asks for page 1, so any pages loaded by scrolling are replaced.
            var response = await _stockMovementService.GetAllStockMovement(1, PageSize, OrderBy, ascSorting, filter);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;
            TotalRecordCount = response?.RecordCount ?? 0;
            NoRecordExist = TotalRecordCount == 0;
            StockMovements.Clear();
            // The page is sorted again by Date, newest first, and an empty or failed reply leaves
            // the list empty.
            StockMovements.AddRange(response?.ModelList?.OrderByDescending(x => x.Date) ?? Enumerable.Empty<StockMovement>());
        }

        async void OnDeleteStockMovement(object obj)
        {
            if (ItemIndex != -1)
            {
                // ItemIndex is compared with Id here because OnSwipe stores the movement's Id in
                // it.
                var deleteItem = StockMovements.FirstOrDefault(a => a.Id == ItemIndex);
                if (deleteItem != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        var response = await _stockMovementService.DeleteStockMovement(deleteItem.Id);
                        // Only 204 No Content counts as deleted, and the first page is then
                        // reloaded.
                        if (response.StatusCode == System.Net.HttpStatusCode.NoContent)
                        {
                            await GetStockMovement();
                            _dialogService.ShowToast("Stock movement has been deleted successfully.");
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
        void OnSwipe(SwipingEventArgs e)
        {
            if (e != null)
            {
                ItemIndex = ((StockMovement)e.ItemData).Id;
            }
            else
            {
                ItemIndex = -1;
            }
        }
        async void OnRefreshCommand(object obj)
        {
            var refresh = obj as SfPullToRefresh;
            // If the filter was not empty, clearing it starts its own reload through the setter,
            // in addition to the one below.
            filter = string.Empty;
            await Task.Delay(1000);
            refresh.IsRefreshing = true;
            await GetStockMovementsData();
            refresh.IsRefreshing = false;
        }
        /// <summary>
        /// For example, with 15 shown and 40 on the server, this returns true; with 40 of 40 it
        /// returns false.
        /// </summary>
        bool CanLoadMoreItems(object obj)
        {
            if (StockMovements.Count < TotalRecordCount)
                return true;
            else
                return false;
        }
        async void LoadMoreItems(object obj)
        {
            var lstview = obj as SfListView;
            lstview.IsBusy = true;
            // Next page number from the count shown: 15 items gives page 2, 30 gives page 3. The
            // page is appended as the server returns it, without sorting again.
            var nextItemCount = StockMovements.Count / PageSize + 1;
            var serverItems = await _stockMovementService.GetAllStockMovement(nextItemCount, PageSize, OrderBy, ascSorting, filter);
            if (serverItems?.ModelList != null)
            {
                StockMovements.AddRange(serverItems.ModelList);
            }
            lstview.IsBusy = false;
        }

        #endregion

    }
}
