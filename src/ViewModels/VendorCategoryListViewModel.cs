/*
 * Shows a paged, filterable list of vendor categories that other screens keep current. The
 * constructor subscribes to the form's add and update messages, starts the first load, and wires
 * the load-more and refresh commands. A filter change, refresh, form message or successful delete
 * fetches page 1 and replaces the collection. LoadMoreItems appends the following pages while the
 * loaded count is below TotalRecordCount. A swipe stores the swiped item's Id in ItemIndex, which
 * delete then reads to find the record.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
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
    class VendorCategoryListViewModel : ViewModelBase
    {
        #region Constants
        /// <summary>
        /// Used both as the fetch size and to work out the next page number in LoadMoreItems.
        /// </summary>
        const int PageSize = 10;
        const string OrderBy = "Name";
        /// <summary>
        /// Passed to the service as its ascending-sort flag on every fetch.
        /// </summary>
        const bool ascSorting = false;
        /// <summary>
        /// Taken from the last page-1 response; CanLoadMoreItems compares the loaded count against
        /// it.
        /// </summary>
        int TotalRecordCount;
        #endregion
        private readonly IVendorCategoryService _vendorCategoryService;

        public InfiniteScrollCollection<VendorCategory> VendorCategory { get; }
        /// <summary>
        /// Holds the Id of the last swiped item, not a list position; -1 means no item.
        /// </summary>
        public int ItemIndex { get; set; }

        private string _filter = string.Empty;
        public string filter
        {
            get { return _filter; }
            // Every change of filter starts a reload that is not awaited, so the setter returns
            // before the fetch finishes.
            set { if (SetProperty(ref _filter, value)) { GetVendorCategory().ConfigureAwait(true); } }
        }

        public VendorCategoryListViewModel(IConnectionService connectionService,
                           INavigationService navigationService,
                           IDialogService dialogService,
                           ISettingsService settingService,
                           IVendorCategoryService vendorCategoryService) : base(connectionService, navigationService, dialogService, settingService)
        {
            _vendorCategoryService = vendorCategoryService;


            // Unsubscribing first keeps this instance from holding two handlers for the same
            // message.
            MessagingCenter.Unsubscribe<VendorCategoryFormViewModel, Models.VendorCategory>(this, "AddVendorCategory");
            MessagingCenter.Subscribe<VendorCategoryFormViewModel, Models.VendorCategory>(this, "AddVendorCategory", async (sender, arg) =>
            {
                await GetVendorCategory();

            }, null);
            MessagingCenter.Unsubscribe<VendorCategoryFormViewModel, Models.VendorCategory>(this, "UpdateVendorCategory");
            MessagingCenter.Subscribe<VendorCategoryFormViewModel, Models.VendorCategory>(this, "UpdateVendorCategory", async (sender, arg) =>
            {
                await GetVendorCategory();
            }, null);

            VendorCategory = new InfiniteScrollCollection<Models.VendorCategory>();
            // The first load starts here without being awaited, so construction finishes before
            // any data arrives.
            GetVendorCategory().ConfigureAwait(true);
            // CanLoadMoreItems decides whether the list view may run LoadMoreItems.
            LoadMoreItemsCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);
            RefreshCommand = new Command<object>(OnRefreshCommand);
        }

        #region Commands
        public ICommand AddCommand => new Command(OnAddVendorCategory);

        public ICommand FilterCommand => new Command(async () => { await GetVendorCategory(); });

        public ICommand VendorCategoryTappedCommand => new Command<ItemTappedEventArgs>(OnVendorCategoryTapped);

        /// <summary>
        /// The tapped item is not read; the method only navigates to AccessMessageViewModel with
        /// "Vendor Categories" as data.
        /// </summary>
        private async void OnVendorCategoryTapped(ItemTappedEventArgs e)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                await _navigationService.NavigateToAsync<AccessMessageViewModel>("Vendor Categories");
                IsBusy = false;
                dlg.Hide();
            }
        }

        /// <summary>
        /// Like a tap, this navigates to AccessMessageViewModel rather than to the form view model.
        /// </summary>
        private async void OnAddVendorCategory()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                await _navigationService.NavigateToAsync<AccessMessageViewModel>("Vendor Categories");
                IsBusy = false;
                dlg.Hide();
            }

        }

        public Xamarin.Forms.Command<object> RefreshCommand { get; set; }


        public ICommand DeleteCommand => new Command<object>(OnDeleteVendorCategory);


        public Xamarin.Forms.Command<object> LoadMoreItemsCommand { get; set; }

        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);
        #endregion

        #region Methods
        private async Task GetVendorCategory()
        {
            // Waits one second before fetching. Filter text that changes during the wait or the
            // fetch is caught by the check in GetVendorCategoryData.
            await Task.Delay(1000);
            using (var dlg = _dialogService.Loading("Loading"))
            {
                await GetVendorCategoryData();
            }
        }

        private async Task GetVendorCategoryData()
        {
            IsBusy = true;
            var sentFilter = filter;
            // Always asks for page 1, because the result replaces the whole collection.
            var response = await _vendorCategoryService.GetAllVendorCategory(1, PageSize, OrderBy, ascSorting, filter);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;

            TotalRecordCount = response.RecordCount;
            // NoRecordExist is true only when the server reports zero records.
            NoRecordExist = TotalRecordCount == 0 ? true : false;
            VendorCategory.Clear();
            VendorCategory.AddRange(response?.ModelList);
            IsBusy = false;
        }

        private async void OnDeleteVendorCategory(object obj)
        {
            if (ItemIndex != -1)
            {
                // Matches on Id, because OnSwipe stores the item's Id in ItemIndex.
                var vendorCategory = VendorCategory.FirstOrDefault(a => a.Id == ItemIndex);

                if (vendorCategory != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        var response = await _vendorCategoryService.DeleteVendorCategory(vendorCategory.Id);

                        // Only 204 NoContent counts as success, which reloads page 1 and shows a
                        // toast. Any other status shows the in-use message.
                        if (response.StatusCode == HttpStatusCode.NoContent)
                        {
                            await GetVendorCategory();
                            _dialogService.ShowToast("Vendor category has been deleted successfully.");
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
                // ItemData is cast straight to VendorCategory, so the swiped row must hold that
                // type.
                Models.VendorCategory item = (Models.VendorCategory)e?.ItemData;
                ItemIndex = item.Id;
            }
            else
            {
                ItemIndex = -1;
            }
        }

        private async void OnRefreshCommand(object obj)
        {
            var pullToRefresh = obj as SfPullToRefresh;
            // When filter was not already empty, setting it here also starts the setter's own
            // reload, alongside the fetch below.
            filter = string.Empty;
            await Task.Delay(1000);
            // The spinner is switched on after the one-second delay and switched off once page 1
            // has replaced the list.
            pullToRefresh.IsRefreshing = true;
            await GetVendorCategoryData();
            pullToRefresh.IsRefreshing = false;
        }

        private bool CanLoadMoreItems(object obj)
        {
            // More pages exist while fewer items are loaded than the server total; for example, 20
            // loaded of 35 returns true.
            if (VendorCategory.Count < TotalRecordCount)
            {
                return true;
            }

            return false;
        }

        private async void LoadMoreItems(object obj)
        {
            var listview = obj as SfListView;
            listview.IsBusy = true;
            // Integer division gives the next page number; with 20 items loaded, 20 / 10 + 1 asks
            // for page 3.
            var pageIndex = (VendorCategory.Count / PageSize) + 1;
            var response = await _vendorCategoryService.GetAllVendorCategory(pageIndex, PageSize, OrderBy, ascSorting, filter);

            // A null ModelList leaves the collection as it was, though the list view's busy flag
            // is still cleared.
            if (response?.ModelList != null)
            {
                VendorCategory.AddRange(response.ModelList);
            }
            listview.IsBusy = false;
        }
        #endregion

    }
}
