namespace LorroTix.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Acr.UserDialogs;
    using LorroTix.Models;
    using LorroTix.Services.Interface;
    using LorroTix.ViewModels.Base;
    using Syncfusion.ListView.XForms;
    using Syncfusion.SfPullToRefresh.XForms;
    using Xamarin.Forms;
    using Xamarin.Forms.Extended;
    using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

    /// <summary>
    /// class to represent adjustment types list view model
    /// </summary>
    internal class AdjustmentTypesListViewModel : ViewModelBase
    {
        #region Variables
        /// <summary>
        /// Page size also drives the page number computed in LoadMoreItems, so both must use the
        /// same value.
        /// </summary>
        private const int PageSize = 10;
        private const string OrderBy = "Name";
        /// <summary>
        /// Passed as the sort direction on every page request, with OrderBy naming the sort field.
        /// </summary>
        private const bool ascSorting = false;
        /// <summary>
        /// Total reported by the service for the current filter. It is zero until the first load
        /// completes, which keeps CanLoadMoreItems false until then.
        /// </summary>
        private int TotalRecordCount;

        private readonly IAdjustmentTypesService _adjustmentTypesService;
        private string _filter = string.Empty;
        #endregion

        #region Properties
        /// <summary>
        /// Property to get or set the adjustment types list
        /// </summary>
        public InfiniteScrollCollection<AdjustmentTypes> AdjustmentTypes { get; }

        /// <summary>
        /// Property to get set the filter value
        /// </summary>
        public string filter
        {
            get => _filter;
            set
            {
                // Reloads only when the value actually changes; assigning the same text does
                // nothing.
                if (SetProperty(ref _filter, value))
                {
                    // The reload is started without waiting, so the setter returns before the list
                    // updates.
                    GetAdjustmentTypes().ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        ///  Property to get ir set the index to delete
        /// </summary>
        public int ItemIndex { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor receiving the dependency injections
        /// </summary>
        /// <param name="adjustmentTypesService">Adjustment types service</param>
        public AdjustmentTypesListViewModel(IConnectionService connectionService, INavigationService navigationService, IDialogService dialogService, ISettingsService settingService, IAdjustmentTypesService adjustmentTypesService) : base(connectionService, navigationService, dialogService, settingService)
        {
            //instance
            _adjustmentTypesService = adjustmentTypesService;

            // Unsubscribing first keeps at most one handler per message for this instance. Both
            // add and update reload the list from the first page.
            MessagingCenter.Unsubscribe<AdjustmentTypesFormViewModel, AdjustmentTypes>(this, "AddAdjustmentTypes");
            MessagingCenter.Subscribe<AdjustmentTypesFormViewModel, AdjustmentTypes>(this, "AddAdjustmentTypes", async (sender, arg) =>
            {
                await GetAdjustmentTypes();
            });

            MessagingCenter.Unsubscribe<AdjustmentTypesFormViewModel, AdjustmentTypes>(this, "UpdateAdjustmentTypes");
            MessagingCenter.Subscribe<AdjustmentTypesFormViewModel, AdjustmentTypes>(this, "UpdateAdjustmentTypes", async (sender, arg) =>
            {
                await GetAdjustmentTypes();
            });

            //initialize collection
            AdjustmentTypes = new InfiniteScrollCollection<AdjustmentTypes>();

            // The first load starts without waiting; the constructor returns before any data
            // arrives.
            GetAdjustmentTypes().ConfigureAwait(true);

            LoadMoreItemsCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);

            RefreshCommand = new Command<object>(OnRefreshCommand);
        }
        #endregion

        #region Commands
        /// <summary>
        /// Property to get the go to add adjustment types command
        /// </summary>
        public ICommand AddCommand => new Command(OnAddAdjustmentTypes);

        /// <summary>
        /// Property to get the filter command
        /// </summary>
        public ICommand FilterCommand => new Command(async () =>
        {
            await GetAdjustmentTypes();
        });

        /// <summary>
        /// Property to get the Adjustment Types tapped command
        /// </summary>
        public ICommand AdjustmentTypesTappedCommand => new Command<ItemTappedEventArgs>(OnAdjustmentTypesTapped);

        /// <summary>
        /// property to get the refresh command
        /// </summary>
        public Command<object> RefreshCommand { get; set; }

        /// <summary>
        /// property to get the delete command
        /// </summary>
        public ICommand DeleteCommand => new Command<object>(OnDeleteAdjustmentTypes);

        /// <summary>
        /// Property to get the load more items command
        /// </summary>
        public Command<object> LoadMoreItemsCommand { get; set; }

        /// <summary>
        /// Property to get the cause swipe command
        /// </summary>
        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);
        #endregion

        #region Methods
        /// <summary>
        /// Navigates to the access message page when an adjustment type is tapped.
        /// </summary>
        /// <param name="e">Tapped item arguments</param>
        private async void OnAdjustmentTypesTapped(ItemTappedEventArgs e)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                await _navigationService.NavigateToAsync<AccessMessageViewModel>("Adjustment Types");
                IsBusy = false;
                dlg.Hide();
            }
        }

        /// <summary>
        /// Navigates to the access message page when adding an adjustment type.
        /// </summary>
        private async void OnAddAdjustmentTypes()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                await _navigationService.NavigateToAsync<AccessMessageViewModel>("Adjustment Types");
                IsBusy = false;
                dlg.Hide();
            }
        }

        /// <summary>
        /// Deletes the swiped adjustment type.
        /// </summary>
        /// <param name="obj">Command parameter</param>
        private async void OnDeleteAdjustmentTypes(object obj)
        {
            // -1 means no swiped row, as set by OnSwipe on null arguments. ItemIndex holds the Id
            // of the swiped item, not a list position.
            if (ItemIndex != -1)
            {
                // Only rows already loaded can be found; if there is no match, nothing is deleted
                // and nothing is shown.
                AdjustmentTypes adjustmentType = AdjustmentTypes.FirstOrDefault(a => a.Id == ItemIndex);
                if (adjustmentType != null)
                {

                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;

                        var apiResponse = await _adjustmentTypesService.DeleteAdjustmentTypes(adjustmentType.Id);
                        // NoContent is the only success status; every other status is reported as
                        // data in use.
                        if (apiResponse.StatusCode == System.Net.HttpStatusCode.NoContent)
                        {
                            // The list is reloaded from page 1, so any further pages loaded
                            // earlier are dropped.
                            await GetAdjustmentTypes();
                            _dialogService.ShowToast("Adjustment type has been deleted successfully.");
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
        /// Stores the id of the swiped adjustment type.
        /// </summary>
        /// <param name="e">Swiping arguments</param>
        private async void OnSwipe(SwipingEventArgs e)
        {
            if (e != null)
            {
                // The cast assumes the swiped row is bound to an AdjustmentTypes item.
                var adjustmentTypes = (AdjustmentTypes)e.ItemData;
                ItemIndex = adjustmentTypes.Id;
            }
            else
            {
                ItemIndex = -1;
            }
        }

        /// <summary>
        /// Clears the filter and reloads the list on pull to refresh.
        /// </summary>
        /// <param name="obj">Pull to refresh control</param>
        private async void OnRefreshCommand(object obj)
        {
            var pulltorefresh = obj as SfPullToRefresh;
            // Clearing a non-empty filter also starts a reload through the setter, in addition to
            // the one below.
            filter = string.Empty;
            await Task.Delay(1000);
            // The refresh indicator turns on after the delay and off once the first page is back.
            pulltorefresh.IsRefreshing = true;
            await GetAdjustmentTypesData();
            pulltorefresh.IsRefreshing = false;
        }

        /// <summary>
        /// Loads the adjustment types while showing a loading dialog.
        /// </summary>
        private async Task GetAdjustmentTypes()
        {
            // Every load waits one second before calling the service.
            await Task.Delay(1000);
            using (var dlg = _dialogService.Loading("Loading"))
            {
                await GetAdjustmentTypesData();
            }
        }

        /// <summary>
        /// Loads the first page of adjustment types.
        /// </summary>
        private async Task GetAdjustmentTypesData()
        {
            IsBusy = true;
            // Always requests page 1 with the current filter; pages are 1-based.
            var sentFilter = filter;
            var dynamicResponse = await _adjustmentTypesService.GetAllAdjustmentTypes(1, PageSize, OrderBy, ascSorting, filter);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;
            TotalRecordCount = dynamicResponse.RecordCount;
            // The empty state follows the server total, not the number of items returned.
            NoRecordExist = TotalRecordCount == 0;
            AdjustmentTypes.Clear();
            // Only this first page is reordered by Id; pages added by LoadMoreItems keep the order
            // the service returns.
            AdjustmentTypes.AddRange(dynamicResponse?.ModelList?.OrderBy(x => x.Id));
            IsBusy = false;
        }

        /// <summary>
        /// Tells whether more adjustment types can be loaded.
        /// </summary>
        /// <param name="obj">Command parameter</param>
        private bool CanLoadMoreItems(object obj)
        {
            // Example: 10 loaded of 23 total allows another page; 23 of 23 stops.
            if (AdjustmentTypes.Count < TotalRecordCount)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Loads the next page of adjustment types.
        /// </summary>
        /// <param name="obj">List view control</param>
        private async void LoadMoreItems(object obj)
        {
            var listView = obj as SfListView;
            // The list view's busy indicator shows while the next page loads.
            listView.IsBusy = true;
            // Integer division of the loaded count by the page size, plus one: with 20 loaded,
            // page 3 is requested.
            var pageIndex = AdjustmentTypes.Count / PageSize;
            pageIndex++;
            var dynamicResponse = await _adjustmentTypesService.GetAllAdjustmentTypes(pageIndex, PageSize, OrderBy, ascSorting, filter);
            if (dynamicResponse?.ModelList != null)
            {
                AdjustmentTypes.AddRange(dynamicResponse.ModelList);
            }
            listView.IsBusy = false;
        }
        #endregion
    }
}
