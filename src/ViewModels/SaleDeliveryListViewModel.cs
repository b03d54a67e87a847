/*
 * Backs a paged, filterable list of sale deliveries. The first page is fetched when the view model
 * is built, and again when the filter changes, when a form view model sends one of six messages,
 * after a successful delete and on pull-to-refresh. Each reload asks the service for page 1 and
 * replaces the collection, while the load-more command appends later pages until the list holds
 * the server's reported record count. A swipe records the item's Id in ItemIndex, and the delete
 * command then uses that Id to pick the record to remove.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using Acr.UserDialogs;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace LorroTix.ViewModels
{
    internal class SaleDeliveryListViewModel: ViewModelBase
    {
        /// <summary>
        /// Also sets the page arithmetic in LoadMoreItems, so changing it changes which page number
        /// is requested for a given item count.
        /// </summary>
        private const int PageSize = 10;
        private const string OrderBy = "Date";
        private const bool ascSorting = false;

        /// <summary>
        /// Set only by a page-1 reload from the response's RecordCount; CanLoadMoreItems compares
        /// the collection size against it.
        /// </summary>
        private int TotalRecordCount;
        private readonly ISaleDeliveryService _SaleDeliveryService;
        public InfiniteScrollCollection<SaleDelivery> SaleDelivery { get; }

        private string _filter = string.Empty;
        public string filter
        {
            get => _filter;
            set
            {
                // A reload starts only when SetProperty returns true. Its task is not awaited, so
                // the setter returns before the fetch, which itself waits one second in
                // GetSaleDelivery.
                if (SetProperty(ref _filter, value))
                {
                    GetSaleDelivery().ConfigureAwait(true);
                }
            }
        }


        /// <summary>
        /// Holds a SaleDelivery Id, not a list position; -1 marks that no item is selected for
        /// deletion.
        /// </summary>
        public int ItemIndex { get; set; }

        public SaleDeliveryListViewModel(IConnectionService connectionService, INavigationService navigationService, IDialogService dialogService, ISettingsService settingService, ISaleDeliveryService SaleDeliveryService) : base(connectionService, navigationService, dialogService, settingService)
        {
            _SaleDeliveryService = SaleDeliveryService;

            // Removing any earlier subscription of this instance before subscribing keeps one
            // callback per message. Every message's payload is ignored and triggers a full reload
            // of page 1.
            MessagingCenter.Unsubscribe<SaleDeliveryFormViewModel, SaleDelivery>(this, "AddSaleDelivery");
            MessagingCenter.Subscribe<SaleDeliveryFormViewModel, SaleDelivery>(this, "AddSaleDelivery", async (sender, arg) =>
            {
                await GetSaleDelivery();
            });

            MessagingCenter.Unsubscribe<SaleDeliveryFormViewModel, SaleDelivery>(this, "UpdateSaleDelivery");
            MessagingCenter.Subscribe<SaleDeliveryFormViewModel, SaleDelivery>(this, "UpdateSaleDelivery", async (sender, arg) =>
            {
                await GetSaleDelivery();
            });

            MessagingCenter.Unsubscribe<SaleDeliveryFormViewModel, SaleDelivery>(this, "ReviseSaleDelivery");
            MessagingCenter.Subscribe<SaleDeliveryFormViewModel, SaleDelivery>(this, "ReviseSaleDelivery", async (sender, arg) =>
            {
                await GetSaleDelivery();
            });

            MessagingCenter.Unsubscribe<SaleDeliveryFormViewModel, SaleDelivery>(this, "MarkAsPendingSaleDelivery");
            MessagingCenter.Subscribe<SaleDeliveryFormViewModel, SaleDelivery>(this, "MarkAsPendingSaleDelivery", async (sender, arg) =>
            {
                await GetSaleDelivery();
            });

            MessagingCenter.Unsubscribe<SaleDeliveryFormViewModel, SaleDelivery>(this, "MarkAsApprovedSaleDelivery");
            MessagingCenter.Subscribe<SaleDeliveryFormViewModel, SaleDelivery>(this, "MarkAsApprovedSaleDelivery", async (sender, arg) =>
            {
                await GetSaleDelivery();
            });

            MessagingCenter.Unsubscribe<SaleDeliveryFormViewModel, SaleDelivery>(this, "MarkAsVoidSaleDelivery");
            MessagingCenter.Subscribe<SaleDeliveryFormViewModel, SaleDelivery>(this, "MarkAsVoidSaleDelivery", async (sender, arg) =>
            {
                await GetSaleDelivery();
            });

            SaleDelivery = new InfiniteScrollCollection<SaleDelivery>();
            _SaleDeliveryService = SaleDeliveryService;
            // Not awaited, so the constructor returns before the first page arrives.
            GetSaleDelivery().ConfigureAwait(true);
            // CanLoadMoreItems acts as the command's can-execute check, so loading stops once the
            // reported total is reached.
            LoadMoreItemsCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);
            RefreshCommand = new Command<object>(OnRefreshCommand);


        }

        public ICommand FilterCommand => new Command(async () => await GetSaleDelivery());

        public Command<object> RefreshCommand { get; set; }

        public ICommand DeleteCommand
        {
            get { return new Command(OnDeleteSaleDelivery); }
        }

        public Command<object> LoadMoreItemsCommand { get; set; }

        public ICommand SwipeCommand
        {
            get { return new Command<SwipingEventArgs>(OnSwipe); }
        }

        /// <summary>
        /// Waits one second, then shows a loading dialog for the fetch. The using block disposes
        /// the dialog when the fetch ends, whether or not it throws.
        /// </summary>
        private async Task GetSaleDelivery()
        {
            await Task.Delay(1000);
            using (_dialogService.Loading("Loading"))
            {
                await GetSaleDeliveryData();
            }
        }

        private async Task GetSaleDeliveryData()
        {
            IsBusy = true;
            // The filter is captured before the await so it can be compared with the current
            // filter after the reply comes back.
            var sentFilter = filter;
            var SaleDeliveryResponse = await _SaleDeliveryService.GetAllSaleDelivery(1, PageSize, OrderBy, false, filter);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;
            try
            {
                // A Forbidden reply shows the server's error and leaves the list, count and
                // NoRecordExist unchanged.
                if (SaleDeliveryResponse.StatusCode == HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(SaleDeliveryResponse.ResponseError);
                }
                else
                {
                    TotalRecordCount = SaleDeliveryResponse.RecordCount;
                    NoRecordExist = TotalRecordCount == 0;
                    SaleDelivery.Clear();
                    // Sorting by Date descending applies within this one page only. Exceptions
                    // from this block are swallowed, so IsBusy is still reset below.
                    SaleDelivery.AddRange(SaleDeliveryResponse?.ModelList?.OrderByDescending(x => x.Date));
                }
            }
            catch (Exception)
            {

            }
            IsBusy = false;
        }

        public ICommand AddCommand { get { return new Command(OnAddSaleDelivery); } }

        public ICommand SaleDeliveryTappedCommand
        {
            get
            {
                return new Command<ItemTappedEventArgs>(OnSaleDeliveryTapped);
            }
        }

        private void OnSaleDeliveryTapped(ItemTappedEventArgs selectedSaleDelivery)
        {

            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                // The tapped item is passed to the form view model as its navigation parameter.
                // The navigation task is not awaited, so IsBusy and the dialog are reset as soon
                // as navigation has started.
                _navigationService.NavigateToAsync<SaleDeliveryFormViewModel>((SaleDelivery)selectedSaleDelivery.ItemData);
                IsBusy = false;
                dlg.Hide();
            }
        }

        private void OnAddSaleDelivery()
        {
            using (_dialogService.Loading("Loading"))
            {
                IsBusy = true;
                // No parameter is passed, so the form opens without an existing record.
                _navigationService.NavigateToAsync<SaleDeliveryFormViewModel>();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Deletes the item whose Id a swipe stored. Nothing happens if no swipe set ItemIndex or
        /// that Id is not among the loaded items.
        /// </summary>
        private async void OnDeleteSaleDelivery(object obj)
        {
            if (ItemIndex != -1)
            {
                var selectedSaleDelivery = SaleDelivery.FirstOrDefault(a => a.Id == ItemIndex);
                if (selectedSaleDelivery != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;

                        var resultSaleDelivery = await _SaleDeliveryService.DeleteSaleDeliveries(selectedSaleDelivery.Id);
                        // Only 204 No Content counts as success. Any other status is reported as
                        // the record being in use, and the list is not reloaded.
                        if (resultSaleDelivery.StatusCode == HttpStatusCode.NoContent)
                        {
                            await GetSaleDelivery();
                            _dialogService.ShowToast("Sale delivery has been deleted successfully.");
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
        /// A null argument clears the selection by setting -1; otherwise the swiped item's Id is
        /// stored.
        /// </summary>
        private async void OnSwipe(SwipingEventArgs e)
        {
            if (e != null)
            {
                ItemIndex = ((SaleDelivery)e.ItemData).Id;
            }
            else
            {
                ItemIndex = -1;
            }
        }

        private async void OnRefreshCommand(object obj)
        {
            var pullToRefresh = obj as SfPullToRefresh;
            // Clearing a non-empty filter starts its own reload through the setter, in addition to
            // the direct fetch below.
            filter = string.Empty;
            await Task.Delay(1000);
            // The argument is expected to be the SfPullToRefresh control, whose spinner is shown
            // for the fetch and hidden after it.
            pullToRefresh.IsRefreshing = true;
            await GetSaleDeliveryData();
            pullToRefresh.IsRefreshing = false;
        }

        private bool CanLoadMoreItems(object obj)
        {
            // For example, with TotalRecordCount 25, twenty loaded items allow loading and
            // twenty-five do not. Before the first reply both values are 0, so loading is blocked.
            if (SaleDelivery.Count >= TotalRecordCount)
            {
                return false;
            }
            return true;
        }

        private async void LoadMoreItems(object obj)
        {
            var listview = obj as SfListView;
            listview.IsBusy = true;
            // Pages are 1-based and assume the collection holds whole pages. With 20 items loaded,
            // 20 / 10 + 1 requests page 3.
            var pageIndex = SaleDelivery.Count / PageSize + 1;
            var response = await _SaleDeliveryService.GetAllSaleDelivery(pageIndex, PageSize, OrderBy, false, filter);
            try
            {
                if (response.StatusCode == HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(response.ResponseError);
                }
                else if (response?.ModelList != null)
                {
                    // Each appended page is sorted only within itself. A Forbidden reply shows the
                    // error, and a null ModelList adds nothing.
                    SaleDelivery.AddRange((response.ModelList).OrderByDescending(x => x.Date));
                }
            }
            catch (Exception)
            {
            }
            // Reset after the swallowed-exception block, so the list view's busy indicator clears
            // even when adding the page fails.
            listview.IsBusy = false;
        }

    }
}
