/*
 * Backs a pageable, filterable list of vendor settlements read from IVendorSettlementService. Page
 * one is fetched on construction, on a filter change, on FilterCommand, on pull-to-refresh and
 * after a successful delete. Each time, it clears and refills the VendorSettlement collection and
 * stores the server's record total. LoadMoreItemsCommand appends later pages while fewer items are
 * loaded than that total. A swipe stores the swiped settlement's Id in ItemIndex for DeleteCommand
 * to use, while adding or tapping a settlement opens AccessMessageViewModel with the text "Vendor
 * Settlements" rather than a form.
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
    class VendorSettlementListViewModel : ViewModelBase
    {

        #region Constants
        private const int PageSize = 10;
        private const string OrderBy = "Date";
        private const bool ascSorting = false;
        #endregion
        /// <summary>
        /// Server-reported total for the current filter. A missing reply sets it to 0, which also
        /// marks the list as empty.
        /// </summary>
        int TotalRecordCount;


        private readonly IVendorSettlementService _VendorSettlementService;

        public InfiniteScrollCollection<VendorSettlement> VendorSettlement { get; }

        string _filter = string.Empty;
        /// <summary>
        /// A new value starts an unawaited reload of page one. Assigning the current value again is
        /// ignored by SetProperty.
        /// </summary>
        public string filter
        {
            get { return _filter; }
            set
            {
                if (SetProperty(ref _filter, value))
                {
                    GetVendorSettlement().ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        /// Id of the last swiped settlement, or -1 when none is selected.
        /// </summary>
        public int ItemIndex { get; set; }

        public VendorSettlementListViewModel(IConnectionService connectionService,
          INavigationService navigationService,
          IDialogService dialogService,
          ISettingsService settingService,
          IVendorSettlementService VendorSettlementService) : base(connectionService, navigationService, dialogService, settingService)
        {



            VendorSettlement = new InfiniteScrollCollection<VendorSettlement>();
            _VendorSettlementService = VendorSettlementService;
            // Starts the first load without awaiting it. The collection is created first, because
            // the load clears it.
            GetVendorSettlement().ConfigureAwait(true);
            LoadMoreItemsCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);
            RefreshCommand = new Command<object>(OnRefreshCommand);
        }

        #region ICommands
        public ICommand FilterCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await GetVendorSettlement();
                });
            }
        }

        public ICommand AddCommand
        {
            get
            {
                return new Command(OnAddVendorSettlement);
            }
        }

        /// <summary>
        /// Both add and tap navigate to the same AccessMessageViewModel page with the section
        /// title, behind a loading dialog.
        /// </summary>
        private async void OnAddVendorSettlement()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                this.IsBusy = true;
                await _navigationService.NavigateToAsync<AccessMessageViewModel>("Vendor Settlements");
                this.IsBusy = false;
                dlg.Hide();
            }
        }

        public ICommand VendorSettlementTappedCommand => new Command<ItemTappedEventArgs>(OnVendorSettlementTapped);

        /// <summary>
        /// The tapped item is not read, so every tap leads to the same page.
        /// </summary>
        private async void OnVendorSettlementTapped(ItemTappedEventArgs e)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                this.IsBusy = true;
                await _navigationService.NavigateToAsync<AccessMessageViewModel>("Vendor Settlements");
                this.IsBusy = false;
                dlg.Hide();
            }
        }

        public Command<object> RefreshCommand { get; set; }

        public ICommand DeleteCommand
        {
            get
            {
                return new Command<object>(OnDeleteVendorSettlement);
            }
        }
        public Command<object> LoadMoreItemsCommand { get; set; }

        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);

        #endregion

        #region methods

        /// <summary>
        /// Pauses one second before showing the loading dialog around the fetch.
        /// </summary>
        private async Task GetVendorSettlement()
        {
            await Task.Delay(1000);
            using (var dlg = _dialogService.Loading("Loading"))
            {
                await GetVendorSettlementData();
            }
        }

        private async Task GetVendorSettlementData()
        {

            IsBusy = true;
            var sentFilter = filter;
            var response = await _VendorSettlementService.GetAllVendorSettlement(1, PageSize, OrderBy, false, filter);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;
            // A null reply counts as zero records, so the list is cleared and shown as empty.
            TotalRecordCount = response?.RecordCount ?? 0;
            NoRecordExist = TotalRecordCount == 0;
            VendorSettlement.Clear();
            // Page one replaces the collection, sorted newest date first.
            if (response?.ModelList != null)
            {
                VendorSettlement.AddRange(response.ModelList.OrderByDescending(x => x.Date));
            }
            IsBusy = false;
        }

        #endregion

        private async void OnDeleteVendorSettlement(object obj)
        {
            if (ItemIndex != -1)
            {
                // Looks up the settlement by the swiped Id. An Id not among the loaded items
                // leaves the list untouched.
                var customervoucher = VendorSettlement.FirstOrDefault(a => a.Id == ItemIndex);
                if (customervoucher != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        this.IsBusy = true;

                        var deleteResponse = await _VendorSettlementService.DeleteVendorSettlements(customervoucher.Id);
                        // Only 204 No Content is success and reloads page one. Any other status
                        // shows the in-use toast.
                        if (deleteResponse.StatusCode == HttpStatusCode.NoContent)
                        {
                            await GetVendorSettlement();
                            _dialogService.ShowToast("Vendor settlement has been deleted successfully.");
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
                ItemIndex = (e.ItemData as VendorSettlement).Id;
            }
            else
            {
                ItemIndex = -1;
            }
        }
        /// <summary>
        /// If the filter was not empty, setting it to empty reloads through the setter. This
        /// handler also reloads directly while the pull-to-refresh spinner shows. The obj argument
        /// must be the SfPullToRefresh control.
        /// </summary>
        private async void OnRefreshCommand(object obj)
        {
            SfPullToRefresh sfpulltorefresh = obj as SfPullToRefresh;
            filter = string.Empty;
            await Task.Delay(1000);
            sfpulltorefresh.IsRefreshing = true;
            await GetVendorSettlementData();
            sfpulltorefresh.IsRefreshing = false;
        }
        /// <summary>
        /// More pages are offered only while the loaded count is below TotalRecordCount; for
        /// example, 20 loaded of 35 returns true.
        /// </summary>
        private bool CanLoadMoreItems(object obj)
        {
            if (VendorSettlement.Count < TotalRecordCount)
            {
                return true;
            }

            return false;
        }

        private async void LoadMoreItems(object obj)
        {
            var listview = obj as SfListView;
            listview.IsBusy = true;
            // Next page number from the loaded count: 20 items give page 3.
            var pageno = VendorSettlement.Count / PageSize + 1;
            var response = await _VendorSettlementService.GetAllVendorSettlement(pageno, PageSize, OrderBy, false, filter);
            // Appends the page in the order received. A null reply or a null list adds nothing.
            if (response?.ModelList != null)
            {
                VendorSettlement.AddRange(response?.ModelList);
            }
            listview.IsBusy = false;
        }

    }
}
