/*
 * Backs a pageable, filterable list of vendor refunds. It fetches the first page from
 * IVendorRefundService, keeps the running total the server reports, and appends further pages as
 * the list view scrolls while fewer items are loaded than that total. The filter setter,
 * FilterCommand, pull-to-refresh, a successful delete and six MessagingCenter messages from
 * VendorRefundFormViewModel all lead back to reloading page one, which clears and refills the
 * shared VendorRefund collection. Swiping records the Id of the swiped refund in ItemIndex, which
 * DeleteCommand then reads, so a swipe must come before a delete. Tapping or adding opens
 * VendorRefundFormViewModel behind a loading dialog.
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
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace LorroTix.ViewModels
{
    class VendorRefundListViewModel : ViewModelBase
    {

        #region Constants
        private const int PageSize = 10;
        private const string OrderBy = "Date";
        private const bool ascSorting = false;
        #endregion
        /// <summary>
        /// Total of matching records reported by the server for the current filter.
        /// CanLoadMoreItems compares the loaded count against it, and it stays 0 until the first
        /// reply that is not Forbidden.
        /// </summary>
        int TotalRecordCount;


        private readonly IVendorRefundService _VendorRefundService;

        public InfiniteScrollCollection<VendorRefund> VendorRefund { get; }

        string _filter = string.Empty;
        /// <summary>
        /// Changing the filter to a different value starts a reload of page one without awaiting
        /// it. Assigning the same value does nothing, because SetProperty reports no change.
        /// </summary>
        public string filter
        {
            get { return _filter; }
            set
            {
                if (SetProperty(ref _filter, value))
                {
                    GetVendorRefund().ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        /// Holds the Id of the last swiped refund, not a list position. A value of -1 means no item
        /// is selected, and OnDeleteVendorRefund acts only on other values.
        /// </summary>
        public int ItemIndex { get; set; }

        public VendorRefundListViewModel(IConnectionService connectionService,
          INavigationService navigationService,
          IDialogService dialogService,
          ISettingsService settingService,
          IVendorRefundService VendorRefundService) : base(connectionService, navigationService, dialogService, settingService)
        {
            _VendorRefundService = VendorRefundService;

            // Each subscription is removed before it is added, so this instance keeps a single
            // handler per message. Every one of these messages reloads page one, whatever refund
            // it carries.
            MessagingCenter.Unsubscribe<VendorRefundFormViewModel, VendorRefund>(this, MessagingConstants.AddVendorRefund);
            MessagingCenter.Subscribe<VendorRefundFormViewModel, VendorRefund>(this, MessagingConstants.AddVendorRefund, async (sender, arg) =>
            {
                await GetVendorRefund();
            });
            MessagingCenter.Unsubscribe<VendorRefundFormViewModel, VendorRefund>(this, MessagingConstants.UpdateVendorRefund);
            MessagingCenter.Subscribe<VendorRefundFormViewModel, VendorRefund>(this, MessagingConstants.UpdateVendorRefund, async (sender, arg) =>
            {
                await GetVendorRefund();
            });
            MessagingCenter.Unsubscribe<VendorRefundFormViewModel, VendorRefund>(this, "ReviseVendorRefund");
            MessagingCenter.Subscribe<VendorRefundFormViewModel, VendorRefund>(this, "ReviseVendorRefund", async (sender, arg) =>
            {
                await GetVendorRefund();
            });
            MessagingCenter.Unsubscribe<VendorRefundFormViewModel, VendorRefund>(this, "MarkAsPendingVendorRefund");
            MessagingCenter.Subscribe<VendorRefundFormViewModel, VendorRefund>(this, "MarkAsPendingVendorRefund", async(sender, arg) =>
            {
                await GetVendorRefund();
            });
            MessagingCenter.Unsubscribe<VendorRefundFormViewModel, VendorRefund>(this, "MarkAsApprovedVendorRefund");
            MessagingCenter.Subscribe<VendorRefundFormViewModel, VendorRefund>(this, "MarkAsApprovedVendorRefund", async (sender, arg) =>
            {
                await GetVendorRefund();
            });
            MessagingCenter.Unsubscribe<VendorRefundFormViewModel, VendorRefund>(this, "MarkAsVoidVendorRefund");
            MessagingCenter.Subscribe<VendorRefundFormViewModel, VendorRefund>(this, "MarkAsVoidVendorRefund", async (sender, arg) =>
            {
                await GetVendorRefund();
            });

            VendorRefund = new InfiniteScrollCollection<VendorRefund>();
            _VendorRefundService = VendorRefundService;
            // The first load starts without being awaited, so the constructor returns before any
            // data arrives. The collection must already exist above, because the load clears and
            // fills it.
            GetVendorRefund().ConfigureAwait(true);
            LoadMoreItemsCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);
            RefreshCommand = new Command<object>(OnRefreshCommand);
        }

        #region ICommands
        /// <summary>
        /// Each read of this property builds a new command. Running it reloads page one with the
        /// current filter.
        /// </summary>
        public ICommand FilterCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await GetVendorRefund();
                });
            }
        }


        public Command<object> RefreshCommand { get; set; }

        public ICommand DeleteCommand
        {
            get
            {
                return new Command<object>(OnDeleteVendorRefund);
            }
        }
        public Command<object> LoadMoreItemsCommand { get; set; }

        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);

        #endregion

        #region methods

        /// <summary>
        /// Waits one second, then holds a loading dialog for the length of the fetch. The dialog
        /// lives only inside the using block.
        /// </summary>
        private async Task GetVendorRefund()
        {
            await Task.Delay(1000);
            using (var dlg = _dialogService.Loading("Loading"))
            {
                await GetVendorRefundData();
            }
        }

        /// <summary>
        /// Always requests page one with PageSize items ordered by Date. It replaces the whole
        /// collection rather than appending to it.
        /// </summary>
        private async Task GetVendorRefundData()
        {

            IsBusy = true;
            var sentFilter = filter;
            var responseModel = await _VendorRefundService.GetAllVendorRefund(1, PageSize, OrderBy, false, filter);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;
            // Any exception while applying the reply, including one from a null reply, is
            // swallowed, so IsBusy is still cleared below.
            try
            {
                // A Forbidden reply only shows the server's error text as a toast and leaves the
                // current list and count unchanged.
                if (responseModel.StatusCode == HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(responseModel.ResponseError);
                }
                else
                {
                    TotalRecordCount = responseModel.RecordCount;
                    NoRecordExist = TotalRecordCount == 0;
                    VendorRefund.Clear();
                    // The page is sorted newest date first on the client before it is added.
                    VendorRefund.AddRange(responseModel?.ModelList?.OrderByDescending(x => x.Date));
                }

            }
            catch (Exception)
            {
            }
            IsBusy = false;
        }
        #endregion
        #region Command
        public ICommand AddCommand
        {
            get
            {
                return new Command(OnAddVendorRefund);
            }
        }

        public ICommand VendorRefundTappedCommand => new Command<ItemTappedEventArgs>(OnVendorRefundTapped);

        /// <summary>
        /// Casts the tapped item's data to VendorRefund and passes it to the form view model, so
        /// the form opens on that refund.
        /// </summary>
        private async void OnVendorRefundTapped(ItemTappedEventArgs selectedVendorRefund)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                this.IsBusy = true;
                await _navigationService.NavigateToAsync<VendorRefundFormViewModel>((VendorRefund)selectedVendorRefund.ItemData);
                this.IsBusy = false;
                dlg.Hide();
            }
        }

        #endregion

        /// <summary>
        /// Opens the form with no refund argument, unlike the tap handler.
        /// </summary>
        private async void OnAddVendorRefund()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                this.IsBusy = true;
                await _navigationService.NavigateToAsync<VendorRefundFormViewModel>();
                this.IsBusy = false;
                dlg.Hide();
            }
        }

        /// <summary>
        /// Finds the swiped refund by Id among the loaded items. If it is not loaded, nothing
        /// happens.
        /// </summary>
        private async void OnDeleteVendorRefund(object obj)
        {
            if (ItemIndex != -1)
            {
                var vendorrefund = VendorRefund.FirstOrDefault(a => a.Id == ItemIndex);
                if (vendorrefund != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        this.IsBusy = true;

                        var deleteResponse = await _VendorRefundService.DeleteVendorRefunds(vendorrefund.Id);
                        // Only 204 No Content counts as success, which triggers a full reload of
                        // page one. Any other status shows the in-use message and keeps the list
                        // as it was.
                        if (deleteResponse.StatusCode == HttpStatusCode.NoContent)
                        {
                            await GetVendorRefund();
                            _dialogService.ShowToast("Vendor refund has been deleted successfully.");
                        }
                        else
                        {
                            _dialogService.ShowToast("Unable to delete, data is in use.");
                        }
                        this.IsBusy = false;
                        dlg.Hide();
                    }
                }
            }

        }

        private async void OnSwipe(SwipingEventArgs e)
        {
            if (e != null)
            {
                // Stores the swiped refund's Id. A null event clears the selection to -1.
                ItemIndex = (e.ItemData as VendorRefund).Id;
            }
            else
            {
                ItemIndex = -1;
            }
        }
        /// <summary>
        /// If the filter was not empty, clearing it starts a reload through the setter. This
        /// handler then loads page one again directly, showing the pull-to-refresh spinner instead
        /// of the loading dialog. The obj argument must be the SfPullToRefresh control.
        /// </summary>
        private async void OnRefreshCommand(object obj)
        {
            SfPullToRefresh sfpulltorefresh = obj as SfPullToRefresh;
            filter = string.Empty;
            await Task.Delay(1000);
            sfpulltorefresh.IsRefreshing = true;
            await GetVendorRefundData();
            sfpulltorefresh.IsRefreshing = false;
        }
        /// <summary>
        /// Allows another page while fewer items are loaded than the server total. For example, 10
        /// loaded of 23 returns true, and 23 of 23 returns false.
        /// </summary>
        private bool CanLoadMoreItems(object obj)
        {
            if (VendorRefund.Count < TotalRecordCount)
            {
                return true;
            }

            return false;
        }

        private async void LoadMoreItems(object obj)
        {
            var listview = obj as SfListView;
            listview.IsBusy = true;
            // Derives the next page from the loaded count: 10 items give page 2, and 20 give page
            // 3.
            var pageno = VendorRefund.Count / PageSize + 1;
            var responseModel = await _VendorRefundService.GetAllVendorRefund(pageno, PageSize, OrderBy, false, filter);          
            try
            {
                if (responseModel.StatusCode == HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(responseModel.ResponseError);
                }
                else
                {
                    // Appends the page after the items already shown; the page is sorted newest
                    // first within itself.
                    if (responseModel?.ModelList != null)
                    {
                        VendorRefund.AddRange(responseModel?.ModelList?.OrderByDescending(x => x.Date));
                    }
                }
            }
            catch (Exception)
            {
            }            
            listview.IsBusy = false;
            
        }

    }
}
