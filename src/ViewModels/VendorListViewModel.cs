using Acr.UserDialogs;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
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
    /// <summary>
    /// Holds the first PageSize vendors from the server. Search, pull-to-refresh, add, update and
    /// delete replace the list with page 1 again, and scrolling to the end appends the next page.
    /// </summary>
    class VendorListViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Defines how many records should be loaded while scrolling till the end of list.
        /// </summary>
        private const int PageSize = 50;
        /// <summary>
        /// Defines the fields for ordering while fetching data from server.
        /// </summary>
        private const string OrderBy = "Id";

        /// <summary>
        /// Defines how the data should be sorted while fetching data from server.
        /// </summary>
        private const bool ascSorting = false;

        /// <summary>
        /// Defines the value of total number of data count.
        /// </summary>
        private int TotalRecordCount;
        
        /// <summary>
        /// Defines the value of filter to be applied while fetching data from server.
        /// </summary>
        private string _filter = string.Empty;

        /// <summary>
        /// Instance of Vendor service.
        /// </summary>
        private readonly IVendorService _vendorService;

        #endregion

        #region Properties

        /// <summary>
        /// Gets and sets the value of Vendor collection.
        /// </summary>
        public InfiniteScrollCollection<Vendor> Vendors { get; }

        /// <summary>
        /// Gets and sets the value of filter.
        /// </summary>
        public string filter
        {
            get
            {
                return _filter;
            }
            set
            {
                // SetProperty returns true only when the text actually changed, so typing the same
                // value again does not trigger a reload.
                if (SetProperty(ref _filter, value))
                {
                    GetVendor().ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        /// Gets and sets the value of item index.
        /// </summary>
        public int ItemIndex { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Public constructor to initialize the data and resolve dependency.
        /// </summary>
        /// <param name="connectionService">Injected instance of IConnectionService.</param>
        /// <param name="navigationService">Injected instance of INavigationService.</param>
        /// <param name="dialogService">Injected instance of IDialogService.</param>
        /// <param name="settingService">Injected instance of ISettingsService.</param>
        /// <param name="vendorService">Injected instance of IVendorService.</param>
        public VendorListViewModel(IConnectionService connectionService, INavigationService navigationService, IDialogService dialogService, 
            ISettingsService settingService, IVendorService vendorService) : base(connectionService, navigationService, dialogService, settingService)
        {
            _vendorService = vendorService;
            // Removing this instance's subscription first leaves only one handler per message, so
            // one save causes one reload.
            MessagingCenter.Unsubscribe<VendorFormViewModel, Vendor>(this, "AddVendor");
            MessagingCenter.Subscribe<VendorFormViewModel, Vendor>(this, "AddVendor", async (sender, arg) =>
            {
                await GetVendor();
            });
            MessagingCenter.Unsubscribe<VendorFormViewModel, Vendor>(this, "UpdateVendor");
            MessagingCenter.Subscribe<VendorFormViewModel, Vendor>(this, "UpdateVendor", async (sender, arg) =>
            {
                await GetVendor();
            });

            // GetVendorData clears and fills this collection, so it must exist before GetVendor
            // reaches that point.
            Vendors = new InfiniteScrollCollection<Vendor>();
            GetVendor().ConfigureAwait(true);
            // Paging stays disabled until the first fetch sets TotalRecordCount, because 0 loaded
            // is not less than 0.
            LoadMoreItemsCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);
            RefreshCommand = new Command<object>(OnRefreshCommand);
        }

        #endregion

        #region Commands

        /// <summary>
        /// Gets and sets the value of refresh command.
        /// </summary>
        public Command<object> RefreshCommand { get; set; }

        /// <summary>
        /// Gets and sets the value of load more command.
        /// </summary>
        public Command<object> LoadMoreItemsCommand { get; set; }

        /// <summary>
        /// Gets the value of AddCommand.
        /// </summary>
        /// <value>
        /// The value of AddCommand is returned.
        /// </value>

        public ICommand AddCommand => new Command(OnAddVendor);

        /// <summary>
        /// Gets the value of DeleteCommand command.
        /// </summary>
        public ICommand DeleteCommand => new Command(OnDeleteVendor);

        /// <summary>
        /// Gets the value of SwipeCommand command.
        /// </summary>
        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);

        /// <summary>
        /// Gets the value of FilterCommand command.
        /// </summary>
        public ICommand FilterCommand => new Command(async () =>
        {
            await GetVendor();
        });

        /// <summary>
        /// Gets the value of VendorTappedCommand command.
        /// </summary>
        public ICommand VendorTappedCommand => new Command<ItemTappedEventArgs>(OnVendorTapped);

        /// <summary>
        /// Method invokes when user select an item on list.
        /// </summary>
        /// <param name="tappedEvent"></param>
        private async void OnVendorTapped(ItemTappedEventArgs tappedEvent)
        {
            using (IProgressDialog dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                await _navigationService.NavigateToAsync<VendorFormViewModel>((Vendor)tappedEvent.ItemData);
                IsBusy = false;
                dlg.Hide();
            };
        }

        /// <summary>
        /// Method invokes when user tap on add button.
        /// </summary>
        private async void OnAddVendor()
        {
            using (_dialogService.Loading("Loading"))
            {
                IsBusy = true;
                await _navigationService.NavigateToAsync<VendorFormViewModel>();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Method invokes when user tap on edit or delete button.
        /// </summary>
        private async void OnDeleteVendor(object obj)
        {
            // ItemIndex holds the swiped vendor's Id, not a list position, and is -1 when the
            // swipe carried no item.
            if (ItemIndex != -1)
            {
                Vendor Vendor = Vendors.FirstOrDefault(a => a.Id == ItemIndex);
                if (Vendor != null)
                {
                    using (IProgressDialog dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        var result = await _vendorService.DeleteVendors(Vendor.Id);
                        // Only 204 No Content counts as a successful delete. Any other status
                        // shows the "in use" message.
                        if (result.StatusCode == HttpStatusCode.NoContent)
                        {
                            await GetVendor();
                            _dialogService.ShowToast("Vendor has been deleted successfully.");
                        }
                        else
                        {
                            _dialogService.ShowToast("Unable to delete, data is in use.");
                        }
                        IsBusy = false;
                        dlg.Hide();
                    };
                }
            }
        }

        /// <summary>
        /// Get Vendor Details.
        /// </summary>
        private async Task GetVendor()
        {
            // Every reload waits one second before the loading dialog opens and the fetch starts.
            await Task.Delay(1000);
            using (_dialogService.Loading("Loading"))
            {
                await GetVendorData();
            }
        }

        /// <summary>
        /// Method to fetch the filtered Vendor data based on the search text.
        /// </summary>
        private async Task GetVendorData()
        {
            IsBusy = true;
            // Always requests page 1 and replaces the whole list, which restarts paging from the
            // top.
            var sentFilter = filter;
            var vendors = await _vendorService.GetAllVendor(1, PageSize, OrderBy, ascSorting, filter, false);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;
            TotalRecordCount = vendors.RecordCount;
            // The empty state comes from the server's total for the current filter, not from this
            // page's size.
            NoRecordExist = TotalRecordCount == 0 ? true : false;
            Vendors.Clear();
            // The server sorts by Id descending, so page 1 holds the newest 50 Ids. They are then
            // shown in ascending order within that page.
            Vendors.AddRange(vendors?.ModelList?.OrderBy(x => x.Id));
            IsBusy = false;
        }

        /// <summary>
        /// Method invokes when user swipe the list item.
        /// </summary>
        /// <param name="e"></param>
        private async void OnSwipe(SwipingEventArgs e)
        {
            if (e != null)
            {
                ItemIndex = ((Vendor)e.ItemData).Id;
            }
            else
            {
                ItemIndex = -1;
            }
        }

        /// <summary>
        /// Method invokes when user pull to refresh the list item.
        /// </summary>
        /// <param name="obj"></param>
        private async void OnRefreshCommand(object obj)
        {
            var pullToRefresh = obj as SfPullToRefresh;
            // When the filter had text, clearing it starts a reload through the setter. The fetch
            // below runs with the empty filter either way.
            filter = string.Empty;
            await Task.Delay(1000);
            pullToRefresh.IsRefreshing = true;
            await GetVendorData();
            pullToRefresh.IsRefreshing = false;
        }

        /// <summary>
        /// Method to check whether if any of the state has to be loaded.
        /// </summary>
        /// <param name="obj"></param>
        private bool CanLoadMoreItems(object obj)
        {
            // More pages exist while fewer items are loaded than the server reported for this
            // filter.
            if (Vendors.Count < TotalRecordCount)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Method invokes when user scrolls till the end of list item.
        /// </summary>
        /// <param name="obj"></param>
        private async void LoadMoreItems(object obj)
        {
            var listview = obj as SfListView;
            listview.IsBusy = true;
            // Integer division gives the next 1-based page: 50 loaded gives 50/50+1 = 2, and 100
            // loaded gives 3.
            int pageCount = Vendors.Count / PageSize + 1;
            var vendors = await _vendorService.GetAllVendor(pageCount, PageSize, OrderBy, ascSorting, filter, false);
            if (vendors?.ModelList != null)
            {
                // Each appended page is sorted ascending on its own. Pages stay in server order,
                // newest first.
                Vendors.AddRange(vendors.ModelList.OrderBy(x => x.Id));
            }
            listview.IsBusy = false;
        }
        #endregion
    }
}
