/*
 * Keeps a paged, filterable list of sale orders for a list screen, loaded through
 * ISaleOrderService and shown newest first. The constructor subscribes to the sale order form's
 * messages and starts a first load. Each of those messages, a filter change, FilterCommand, a
 * successful delete and pull-to-refresh reloads page one and replaces the list. GetSaleOrder waits
 * a second and runs GetSaleOrderData under a loading dialog; GetSaleOrderData drops replies whose
 * filter has changed meanwhile. LoadMoreItems appends later pages while CanLoadMoreItems sees
 * fewer loaded items than the server's record count, and OnSwipe stores the swiped order's Id in
 * ItemIndex for OnDeleteSaleOrder.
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
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using XForm = Xamarin.Forms;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace LorroTix.ViewModels
{
    internal class SaleOrderListViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds the loaded pages in order: GetSaleOrderData clears and refills it with page one,
        /// and LoadMoreItems appends to it.
        /// </summary>
        public InfiniteScrollCollection<SaleOrder> SaleOrder { get; }

        readonly ISaleOrderService _saleOrderService;
        /// <summary>
        /// Sets the size of each request and is also used to work out the next page number from how
        /// many items are loaded.
        /// </summary>
        const int PageSize = 10;
        const string OrderBy = "Date";
        /// <summary>
        /// The service is asked for a descending order by Date, and each received page is also
        /// sorted descending on the client.
        /// </summary>
        const bool ascSorting = false;
        /// <summary>
        /// Set from RecordCount on each first-page load that is not Forbidden. It starts at 0, so
        /// CanLoadMoreItems returns false until a first page arrives.
        /// </summary>
        private int TotalRecordCount;
        private string _filter = string.Empty;

        /// <summary>
        /// A reload starts only when SetProperty reports a change. It is not awaited, so the setter
        /// returns before the list is updated.
        /// </summary>
        public string filter { get => _filter; set { if (SetProperty(ref _filter, value)) { _ = GetSaleOrder().ConfigureAwait(true); } } }

        /// <summary>
        /// Holds the Id of the swiped order, not its position in the list; -1 means no order is
        /// selected.
        /// </summary>
        public int ItemIndex { get; set; }

        public SaleOrderListViewModel(
            IConnectionService connectionService,
            INavigationService navigationService,
            IDialogService dialogService,
            ISettingsService settingService,
            ISaleOrderService saleOrderService) : base(connectionService, navigationService, dialogService, settingService)
        {
            _saleOrderService = saleOrderService;
            // Unsubscribing before each Subscribe means this instance has at most one handler per
            // message. The same pattern is used for every message below.
            MessagingCenter.Unsubscribe<SaleOrderFormViewModel, SaleOrder>(this, "AddSaleOrder");
            MessagingCenter.Subscribe<SaleOrderFormViewModel, SaleOrder>(this, "AddSaleOrder", async (sender, arg) =>
            {
                await GetSaleOrder();
            });

            MessagingCenter.Unsubscribe<SaleOrderFormViewModel, SaleOrder>(this, "UpdateSaleOrder");
            MessagingCenter.Subscribe<SaleOrderFormViewModel, SaleOrder>(this, "UpdateSaleOrder", async (sender, arg) =>
            {
                await GetSaleOrder();
            });
            MessagingCenter.Unsubscribe<SaleOrderFormViewModel, SaleOrder>(this, "ReviseSaleOrder");
            MessagingCenter.Subscribe<SaleOrderFormViewModel, SaleOrder>(this, "ReviseSaleOrder", async (sender, arg) =>
            {
                await GetSaleOrder();
            });
            MessagingCenter.Unsubscribe<SaleOrderFormViewModel, SaleOrder>(this, "MarkAsPendingSaleOrder");
            MessagingCenter.Subscribe<SaleOrderFormViewModel, SaleOrder>(this, "MarkAsPendingSaleOrder", async (sender, arg) =>
            {
                await GetSaleOrder();
            });
            MessagingCenter.Unsubscribe<SaleOrderFormViewModel, SaleOrder>(this, "MarkAsApprovedSaleOrder");
            MessagingCenter.Subscribe<SaleOrderFormViewModel, SaleOrder>(this, "MarkAsApprovedSaleOrder", async (sender, arg) =>
            {
                await GetSaleOrder();
            });
            MessagingCenter.Unsubscribe<SaleOrderFormViewModel, SaleOrder>(this, "MarkAsCancelledSaleOrder");
            MessagingCenter.Subscribe<SaleOrderFormViewModel, SaleOrder>(this, "MarkAsCancelledSaleOrder", async (sender, arg) =>
            {
                await GetSaleOrder();
            });

            MessagingCenter.Unsubscribe<SaleOrderFormViewModel, SaleOrder>(this, "MarkAsCompletedSaleOrder");
            MessagingCenter.Subscribe<SaleOrderFormViewModel, SaleOrder>(this, "MarkAsCompletedSaleOrder", async (sender, arg) =>
            {
                await GetSaleOrder();
            });

            MessagingCenter.Unsubscribe<SaleOrderFormViewModel, SaleOrder>(this, "CreateSalesDeliveryFromOrder");
            MessagingCenter.Subscribe<SaleOrderFormViewModel, SaleOrder>(this, "CreateSalesDeliveryFromOrder", async (sender, arg) =>
            {
                await GetSaleOrder();
            });

            MessagingCenter.Unsubscribe<SaleOrderFormViewModel, SaleOrder>(this, "CreateSalesInvoiceFromOrder");
            MessagingCenter.Subscribe<SaleOrderFormViewModel, SaleOrder>(this, "CreateSalesInvoiceFromOrder", async (sender, arg) =>
            {
                await GetSaleOrder();
            });

            SaleOrder = new InfiniteScrollCollection<SaleOrder>();
            _saleOrderService = saleOrderService;
            // Started only after SaleOrder exists, because GetSaleOrderData clears it. It is not
            // awaited, so the constructor returns before any data arrives.
            _ = GetSaleOrder().ConfigureAwait(true);

            LoadMoreItemsCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);
            RefreshCommand = new Command<object>(OnRefreshCommand);
        }

        /// <summary>
        /// These expression-bodied properties build a new Command each time they are read.
        /// </summary>
        public ICommand FilterCommand => new Command(async () => await GetSaleOrder());
        public ICommand AddCommand => new Command(OnAddSaleOrder);
        public ICommand SaleOrderTappedCommand => new Command<ItemTappedEventArgs>(OnSaleOrderTapped);
        public Command<object> RefreshCommand { get; set; }
        public ICommand DeleteCommand => new Command<object>(OnDeleteSaleOrder);
        public Command<object> LoadMoreItemsCommand { get; set; }
        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);

        private async void OnSaleOrderTapped(ItemTappedEventArgs selectedSaleOrder)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                    // The tapped item's ItemData is cast to SaleOrder and passed as the navigation
                    // parameter for the form.
                    await _navigationService.NavigateToAsync<SaleOrderFormViewModel>((SaleOrder)selectedSaleOrder.ItemData);

                    IsBusy = false;
                    dlg.Hide();
            }
        }

        private async void OnAddSaleOrder()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;

                await _navigationService.NavigateToAsync<SaleOrderFormViewModel>();

                IsBusy = false;
                dlg.Hide();
            }
        }
        private async Task GetSaleOrder()
        {
            // Every reload waits one second before the loading dialog appears.
            await Task.Delay(1000);
            // The dialog handle is disposed once GetSaleOrderData completes.
            using (_dialogService.Loading("Loading"))
            {
                await GetSaleOrderData();
            }
        }

        private async Task GetSaleOrderData()
        {
            IsBusy = true;
            // The filter is captured before the await so the reply can be matched against the
            // filter it was requested for.
            var sentFilter = filter;
            ResponseModel<SaleOrder> responsemodel = await _saleOrderService.GetAllSaleOrder(1, PageSize, OrderBy, ascSorting, filter);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;
            try
            {
                // On Forbidden, the server's error is shown and the list and record count stay as
                // they were.
                if (responsemodel.StatusCode == HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(responsemodel.ResponseError);
                }
                else
                {
                    this.TotalRecordCount = responsemodel.RecordCount;
                    // NoRecordExist comes from the server's total, not from the size of this page.
                    NoRecordExist = TotalRecordCount == 0;
                    SaleOrder.Clear();
                    // Sorting applies only within the received page.
                    SaleOrder.AddRange(responsemodel?.ModelList?.OrderByDescending(x => x.Date));
                }
            }
            catch (Exception)
            {
            }

            IsBusy = false;
        }

        private async void OnDeleteSaleOrder(object obj)
        {
            // -1 is set by OnSwipe when it gets null arguments.
            if (ItemIndex != -1)
            {
                // Only loaded orders are searched, so an Id that is not in the list leads to
                // nothing being done.
                var item = SaleOrder.FirstOrDefault(a => a.Id == ItemIndex);

                if (item != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;

                        var response = await _saleOrderService.DeleteSaleOrders(item.Id);
                        // Only NoContent counts as success; any other status shows the "in use"
                        // message.
                        if (response.StatusCode == HttpStatusCode.NoContent)
                        {
                            // The list is reloaded before the success message is shown.
                            await GetSaleOrder();
                            _dialogService.ShowToast("Sale order has been deleted successfully.");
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
                ItemIndex = (e.ItemData as SaleOrder).Id;
            }
            else
            {
                ItemIndex = -1;
            }
        }

        private async void OnRefreshCommand(object obj)
        {
            var pulltorefresh = obj as SfPullToRefresh;
            // If the filter was not empty, this assignment also starts a delayed GetSaleOrder
            // through the setter, in addition to the direct load below.
            filter = string.Empty;
            await Task.Delay(1000);
            // The refresh indicator is turned on only after a one-second wait and turned off when
            // the first-page load returns.
            pulltorefresh.IsRefreshing = true;
            await this.GetSaleOrderData();
            pulltorefresh.IsRefreshing = false;
        }

        #region Pagination

        /// <summary>
        /// For example, with TotalRecordCount 23 it returns true at Count 20 and false at Count 23.
        /// </summary>
        private bool CanLoadMoreItems(object obj)
        {
            if (SaleOrder.Count < TotalRecordCount)
            {
                return true;
            }

            return false;
        }

        private async void LoadMoreItems(object obj)
        {
            var sfListView = obj as SfListView;

            sfListView.IsBusy = true;

            // Integer division gives the next page: for example, Count 20 with PageSize 10 gives
            // page 3. Pages are counted from 1.
            int PageNumber = SaleOrder.Count / PageSize + 1;

            // The current filter is sent, so later pages match the filter used for page one.
            ResponseModel<SaleOrder> responsemodel = await _saleOrderService.GetAllSaleOrder(PageNumber, PageSize, OrderBy, ascSorting, filter);
            try
            {
                if (responsemodel.StatusCode == HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(responsemodel.ResponseError);
                }
                else
                {
                    // A null ModelList leaves the list unchanged.
                    if (responsemodel?.ModelList != null)
                    {
                        // Each new page is sorted on its own and added after the items already
                        // loaded.
                        SaleOrder.AddRange(responsemodel?.ModelList?.OrderByDescending(x => x.Date));
                    }
                }
            }
            catch (Exception)
            {
            }
            // The list view's busy flag is cleared once the request has been handled.
            sfListView.IsBusy = false;
        }
        #endregion
    }
}
