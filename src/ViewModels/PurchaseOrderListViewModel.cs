/*
 * Backs a paged, filterable list of purchase orders shown in a Syncfusion list view with
 * pull-to-refresh. Loading starts in the constructor, and again whenever the filter text changes
 * or a form screen broadcasts a change. Each load fetches the first page of PageSize records
 * through the purchase order service and replaces the list. Further pages are appended by the
 * load-more command while the collection holds fewer items than the record count the server
 * reported. Swiping stores the swiped order's Id in ItemIndex, and the delete command uses it to
 * find and remove that order before reloading.
 */
using Acr.UserDialogs;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using LorroTix.Models;
using LorroTix.Services.Interface;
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
    internal class PurchaseOrderListViewModel : ViewModels.Base.ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Page length for both the first-page fetch and load-more, and the divisor that turns the
        /// current item count into the next page index.
        /// </summary>
        private const int PageSize = 10;
        private const string OrderBy = "Date";
        /// <summary>
        /// Sent as the ascending flag, so every request asks for descending order on OrderBy.
        /// </summary>
        private const bool ascSorting = false;
        private string _filter = string.Empty;
        /// <summary>
        /// Record count reported by the last first-page reply; CanLoadMoreItems compares the list
        /// size against it, and LoadMoreItems never updates it.
        /// </summary>
        private int TotalRecordCount;
        private readonly IPurchaseOrderService _purchaseOrderService;
        #endregion

        #region Constructors

        public PurchaseOrderListViewModel(IConnectionService connectionService, INavigationService navigationService, IDialogService dialogService, ISettingsService settingService, IPurchaseOrderService purchaseOrderService)
            : base(connectionService, navigationService, dialogService, settingService)
        {
            _purchaseOrderService = purchaseOrderService;

            // Each message is unsubscribed before it is subscribed, so at most one handler per
            // message is registered for this instance.
            MessagingCenter.Unsubscribe<PurchaseOrderFormViewModel, PurchaseOrder>(this, "AddPurchaseOrder");
            // Every message from the form view model (add, update, revise, the status changes,
            // receipt or invoice creation) triggers the same full first-page reload; the sender
            // and order payload are ignored.
            MessagingCenter.Subscribe<PurchaseOrderFormViewModel, PurchaseOrder>(this, "AddPurchaseOrder", async (sender, arg) =>
            {
                await GetPurchaseOrder();
            });

            MessagingCenter.Unsubscribe<PurchaseOrderFormViewModel, PurchaseOrder>(this, "UpdatePurchaseOrder");
            MessagingCenter.Subscribe<PurchaseOrderFormViewModel, PurchaseOrder>(this, "UpdatePurchaseOrder", async (sender, arg) =>
            {
                await GetPurchaseOrder();
            });

            MessagingCenter.Unsubscribe<PurchaseOrderFormViewModel, PurchaseOrder>(this, "RevisePurchaseOrder");
            MessagingCenter.Subscribe<PurchaseOrderFormViewModel, PurchaseOrder>(this, "RevisePurchaseOrder", async (sender, arg) =>
            {
                await GetPurchaseOrder();
            });

            MessagingCenter.Unsubscribe<PurchaseOrderFormViewModel, PurchaseOrder>(this, "MarkAsPendingPurchaseOrder");
            MessagingCenter.Subscribe<PurchaseOrderFormViewModel, PurchaseOrder>(this, "MarkAsPendingPurchaseOrder", async (sender, arg) =>
            {
                await GetPurchaseOrder();
            });

            MessagingCenter.Unsubscribe<PurchaseOrderFormViewModel, PurchaseOrder>(this, "MarkAsApprovedPurchaseOrder");
            MessagingCenter.Subscribe<PurchaseOrderFormViewModel, PurchaseOrder>(this, "MarkAsApprovedPurchaseOrder", async (sender, arg) =>
            {
                await GetPurchaseOrder();
            });

            MessagingCenter.Unsubscribe<PurchaseOrderFormViewModel, PurchaseOrder>(this, "MarkAsCancelledPurchaseOrder");
            MessagingCenter.Subscribe<PurchaseOrderFormViewModel, PurchaseOrder>(this, "MarkAsCancelledPurchaseOrder", async (sender, arg) =>
            {
                await GetPurchaseOrder();
            });

            MessagingCenter.Unsubscribe<PurchaseOrderFormViewModel, PurchaseOrder>(this, "MarkAsCompletedPurchaseOrder");
            MessagingCenter.Subscribe<PurchaseOrderFormViewModel, PurchaseOrder>(this, "MarkAsCompletedPurchaseOrder", async (sender, arg) =>
            {
                await GetPurchaseOrder();
            });

            MessagingCenter.Unsubscribe<PurchaseOrderFormViewModel, PurchaseOrder>(this, "CreatePurchaseReceiptFromOrder");
            MessagingCenter.Subscribe<PurchaseOrderFormViewModel, PurchaseOrder>(this, "CreatePurchaseReceiptFromOrder", async (sender, arg) =>
            {
                await GetPurchaseOrder();
            });

            MessagingCenter.Unsubscribe<PurchaseOrderFormViewModel, PurchaseOrder>(this, "CreatePurchaseInvoiceFromOrder");
            MessagingCenter.Subscribe<PurchaseOrderFormViewModel, PurchaseOrder>(this, "CreatePurchaseInvoiceFromOrder", async (sender, arg) =>
            {
                await GetPurchaseOrder();
            });

            PurchaseOrder = new InfiniteScrollCollection<PurchaseOrder>();
            _purchaseOrderService = purchaseOrderService;
            // The initial load is started without being awaited, so the constructor returns before
            // any data arrive, and GetPurchaseOrder itself waits a second first.
            GetPurchaseOrder().ConfigureAwait(true);

            // CanLoadMoreItems is the can-execute check, letting the list view stop asking for
            // pages once all reported records are loaded.
            LoadMoreItemsCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);
            RefreshCommand = new Command<object>(OnRefreshCommand);
        }
        #endregion

        #region Properties 
        public InfiniteScrollCollection<PurchaseOrder> PurchaseOrder { get; }

        public string filter
        {
            get => _filter;
            set
            {
                
                // SetProperty returns true only when the value changed, so assigning the same text
                // does not start another reload.
                if (SetProperty(ref _filter, value))
                {
                    GetPurchaseOrder().ConfigureAwait(true);
                }
            }
        }

       
        /// <summary>
        /// Holds the Id of the last swiped order, not a list position; -1 means the swipe event
        /// carried no item.
        /// </summary>
        public int ItemIndex { get; set; }

        /// <summary>
        /// Gets or sets the command to refresh the PurchaseOrder.
        /// </summary>
        public Command<object> RefreshCommand { get; set; }

        /// <summary>
        /// Gets or sets the command to load more items.
        /// </summary>
        public Command<object> LoadMoreItemsCommand { get; set; }
        #endregion

        #region Commands

        /// <summary>
        /// These expression-bodied properties build a new Command object on every read.
        /// </summary>
        public ICommand FilterCommand =>
            new Command(async () =>
            {
                await GetPurchaseOrder();
            });

        public ICommand AddCommand =>
                new Command(OnAddPurchaseOrder);

        public ICommand PurchaseOrderTappedCommand =>
            new Command<ItemTappedEventArgs>(OnPurchaseOrderTapped);
       
        public ICommand DeleteCommand => new Command<object>(OnDeletePurchaseOrder);

        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);

        #endregion

        #region EventHandler
        /// <summary>
        /// Opens the form with the tapped order as the navigation parameter, with the loading
        /// dialog and IsBusy shown for the duration of the navigation.
        /// </summary>
        private async void OnPurchaseOrderTapped(ItemTappedEventArgs selectedPurchaseOrder)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                await _navigationService.NavigateToAsync<PurchaseOrderFormViewModel>((PurchaseOrder)selectedPurchaseOrder.ItemData);
                IsBusy = false;
                dlg.Hide();
            }

        }

        private async void OnAddPurchaseOrder()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                await _navigationService.NavigateToAsync<PurchaseOrderFormViewModel>();
                IsBusy = false;
                dlg.Hide();
            }
        }
        /// <summary>
        /// Waits one second and then wraps the fetch in a loading dialog; the constructor, filter
        /// setter, form messages, filter command and delete all reload through here.
        /// </summary>
        private async Task GetPurchaseOrder()
        {
            await Task.Delay(1000);
            using (_dialogService.Loading("Loading"))
            {
                await GetPurchaseOrderData();
            }
        }

       

        private async Task GetPurchaseOrderData()
        {
            IsBusy = true;
            var sentFilter = filter;
            // Always asks for page 1, so a reload discards any pages that LoadMoreItems appended
            // earlier.
            var response = await _purchaseOrderService.GetAllPurchaseOrder(1, PageSize, OrderBy, ascSorting, filter);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;
            try
            {
                // A Forbidden reply leaves the current list and TotalRecordCount untouched and
                // only shows the server's error text.
                if (response.StatusCode == HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(response.ResponseError);
                }
                else
                {
                    TotalRecordCount = response.RecordCount;
                    // The empty state follows the server's reported total, not the number of items
                    // in this page.
                    NoRecordExist = TotalRecordCount == 0;
                    PurchaseOrder.Clear();
                    // Example: a reported total of 23 with PageSize 10 puts 10 items here and
                    // leaves CanLoadMoreItems true.
                    PurchaseOrder.AddRange(response?.ModelList?.OrderByDescending(x => x.Date));

                }

            }
            catch (Exception e) { }
            IsBusy = false;
        }

        /// <summary>
        /// Deletes the order whose Id equals ItemIndex; it does nothing if the last swipe had no
        /// item or the order is no longer in the loaded list.
        /// </summary>
        private async void OnDeletePurchaseOrder(object obj)
        {
            if (ItemIndex != -1)
            {
                var item = PurchaseOrder.FirstOrDefault(a => a.Id == ItemIndex);
                if (item != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        var deleteResult = await _purchaseOrderService.DeletePurchaseOrders(item.Id);
                        // Only a NoContent reply counts as success; the list is then reloaded from
                        // page 1 before the confirmation toast, and any other status shows the
                        // in-use message.
                        if (deleteResult.StatusCode == HttpStatusCode.NoContent)
                        {
                            await GetPurchaseOrder();
                            _dialogService.ShowToast("Purchase order has been deleted successfully.");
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
            // check the swipe
            if (e != null)
            {
                // The swiped row's data is cast to PurchaseOrder, and its Id becomes the key for a
                // later delete.
                ItemIndex = ((PurchaseOrder)e.ItemData).Id;
            }
            else
            {
                ItemIndex = -1;
            }
        }

        /// <summary>
        /// Clearing a non-empty filter also starts a reload through the filter setter. The direct
        /// fetch here skips the loading dialog and relies on the refresh indicator instead.
        /// </summary>
        private async void OnRefreshCommand(object obj)
        {
            // The command parameter is expected to be the SfPullToRefresh control, whose
            // IsRefreshing flag is set around the fetch.
            var sfpulltorefresh = obj as SfPullToRefresh;
            filter = string.Empty;
            await Task.Delay(1000);
            sfpulltorefresh.IsRefreshing = true;
            await GetPurchaseOrderData();
            sfpulltorefresh.IsRefreshing = false;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns true while fewer items are loaded than the reported total, for example 20 of 23,
        /// and false once the count reaches or passes it.
        /// </summary>
        private bool CanLoadMoreItems(object obj)
        {
            if (PurchaseOrder.Count < TotalRecordCount)
            {
                return true;
            }

            return false;
        }

        private async void LoadMoreItems(object obj)
        {
            var sflistview = obj as SfListView;
            sflistview.IsBusy = true;
            // Example: 20 loaded items give 20 / 10 + 1 = 3. Integer division assumes every
            // earlier page came back full.
            int pageIndex = PurchaseOrder.Count / PageSize + 1;

            var response = await _purchaseOrderService.GetAllPurchaseOrder(pageIndex, PageSize, OrderBy, ascSorting, filter);
            try
            {
                if (response.StatusCode == HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(response.ResponseError);
                }
                else if (response?.ModelList != null)
                {
                    // Only the new page is sorted by date descending before it is appended; items
                    // already in the list keep their order.
                    PurchaseOrder.AddRange(response?.ModelList?.OrderByDescending(x => x.Date));
                }

            }
            catch (Exception e) { }
            sflistview.IsBusy = false;
        }

        #endregion
    }
}
