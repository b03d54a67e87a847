/*
 * View model for a paged, filterable list of purchase receipts. It loads page one through the
 * receipt service and appends later pages as the list view scrolls, until the loaded count reaches
 * the server's record count. Changing the filter, pulling to refresh, deleting a receipt, or any
 * of six messages from PurchaseReceiptFormViewModel reloads page one and replaces the list. A
 * swipe stores the swiped receipt's Id in ItemIndex, and the delete command reads it, so a swipe
 * must come before a delete.
 */
using System;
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

namespace LorroTix.ViewModels
{
    class PurchaseReceiptListViewModel : ViewModelBase
    {

        /// <summary>
        /// Used both as the request size and as the divisor that works out the next page number in
        /// LoadMoreItems.
        /// </summary>
        const int PageSize = 50;
        string _filter = string.Empty;
        private const string OrderBy = "Date";
        /// <summary>
        /// Passed with OrderBy on every request; each fetched page is also sorted newest-first
        /// locally before it is added.
        /// </summary>
        const bool ascSorting = false;
        /// <summary>
        /// Set only from page-one replies and starts at 0, so CanLoadMoreItems reports false until
        /// a first load succeeds.
        /// </summary>
        int TotalRecordCount;
        readonly IPurchaseReceiptService _PurchaseReceiptService;

        public InfiniteScrollCollection<PurchaseReceipt> PurchaseReceipt { get; }

        public string filter
        {
            get =>
                _filter;
            set
            {
                // The reload starts only when SetProperty reports a change, and it is not awaited,
                // so the setter returns before the list is refilled.
                if (SetProperty(ref _filter, value))
                {
                    GetPurchaseReceipt().ConfigureAwait(true);
                }
            }
        }

        public PurchaseReceiptListViewModel(IConnectionService connectionService ,
            INavigationService navigationService,
            IDialogService dialogService,
            ISettingsService settingService,
            IPurchaseReceiptService PurchaseReceiptService) :
            base(connectionService, navigationService, dialogService, settingService)
        {
            _PurchaseReceiptService = PurchaseReceiptService;

            // Each message is unsubscribed before it is subscribed, so this instance does not end
            // up with two handlers for the same message; every handler ignores the receipt it is
            // sent and reloads page one.
            MessagingCenter.Unsubscribe<PurchaseReceiptFormViewModel, PurchaseReceipt>(this, "AddPurchaseReceipt");
            MessagingCenter.Subscribe<PurchaseReceiptFormViewModel, PurchaseReceipt>(this, "AddPurchaseReceipt", async (sender, arg) =>
            {
                await GetPurchaseReceipt();
            });

            MessagingCenter.Unsubscribe<PurchaseReceiptFormViewModel, PurchaseReceipt>(this, "UpdatePurchaseReceipt");
            MessagingCenter.Subscribe<PurchaseReceiptFormViewModel, PurchaseReceipt>(this, "UpdatePurchaseReceipt", async (sender, arg) =>
            {
                await GetPurchaseReceipt();
            });

            MessagingCenter.Unsubscribe<PurchaseReceiptFormViewModel, PurchaseReceipt>(this, "RevisePurchaseReceipt");
            MessagingCenter.Subscribe<PurchaseReceiptFormViewModel, PurchaseReceipt>(this, "RevisePurchaseReceipt", async (sender, arg) =>
            {
                await GetPurchaseReceipt();
            });


            MessagingCenter.Unsubscribe<PurchaseReceiptFormViewModel, PurchaseReceipt>(this, "MarkAsPendingPurchaseReceipt");
            MessagingCenter.Subscribe<PurchaseReceiptFormViewModel, PurchaseReceipt>(this, "MarkAsPendingPurchaseReceipt", async (sender, arg) =>
            {
                await GetPurchaseReceipt();
            });

            MessagingCenter.Unsubscribe<PurchaseReceiptFormViewModel, PurchaseReceipt>(this, "MarkAsApprovedPurchaseReceipt");
            MessagingCenter.Subscribe<PurchaseReceiptFormViewModel, PurchaseReceipt>(this, "MarkAsApprovedPurchaseReceipt", async (sender, arg) =>
            {
                await GetPurchaseReceipt();
            });

            MessagingCenter.Unsubscribe<PurchaseReceiptFormViewModel, PurchaseReceipt>(this, "MarkAsVoidPurchaseReceipt");
            MessagingCenter.Subscribe<PurchaseReceiptFormViewModel, PurchaseReceipt>(this, "MarkAsVoidPurchaseReceipt", async (sender, arg) =>
            {
                await GetPurchaseReceipt();
            });

            PurchaseReceipt = new InfiniteScrollCollection<PurchaseReceipt>();
            _PurchaseReceiptService = PurchaseReceiptService;
            // The first load is started but not awaited, so construction finishes before any data
            // arrives.
            GetPurchaseReceipt().ConfigureAwait(true);
            // The command's CanExecute is CanLoadMoreItems, which stops paging once every record
            // is loaded.
            LoadMoreItemsCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);
            RefreshCommand = new Command<object>(OnRefreshCommand);
        }

        public ICommand FilterCommand =>
        new Command(async () =>
         {
             await GetPurchaseReceipt();
         });

        public Command<object> RefreshCommand { get; set; }

        public ICommand DeleteCommand => new Command<object>(OnDeletePurchaseReceipt);

        public Command<object> LoadMoreItemsCommand { get; set; }

        public ICommand SwipeCommand =>
            new Command<SwipingEventArgs>(OnSwipe);

        /// <summary>
        /// Waits one second, then keeps the loading dialog open until the data load ends. The
        /// refresh command calls GetPurchaseReceiptData directly and uses the pull-to-refresh
        /// indicator instead of this dialog.
        /// </summary>
        private async Task GetPurchaseReceipt()
        {
            await Task.Delay(1000);
            using (_dialogService.Loading("Loading"))
            {
                await GetPurchaseReceiptData();
            }
        }

        private async Task GetPurchaseReceiptData()
        {
            IsBusy = true;
            var sentFilter = filter;
            // Always asks for page 1, so a reload restarts the list from the top whatever was
            // paged in before.
            var model = await _PurchaseReceiptService.GetAllPurchaseReceipt(1, PageSize, OrderBy, ascSorting, filter);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;
            try
            {
                // On Forbidden the server's error is shown and the list and record count stay as
                // they were.
                if (model.StatusCode == System.Net.HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(model.ResponseError);
                }
                else
                {
                    // Example: RecordCount 120 sets NoRecordExist to false, the list gets the
                    // first 50, and CanLoadMoreItems stays true until 120 are loaded.
                    TotalRecordCount = model.RecordCount;
                    this.NoRecordExist = TotalRecordCount == 0;
                    PurchaseReceipt.Clear();
                    // Clear runs before the new page is added, so rows from an older filter do not
                    // remain. Any exception in this block is dropped and IsBusy is still reset.
                    PurchaseReceipt.AddRange(model?.ModelList?.OrderByDescending(x => x.Date));
                }
            }
            catch (Exception)
            {
            }
            IsBusy = false;
        }

        public ICommand AddCommand =>
            new Command(OnAddPurchaseReceipt);

        public ICommand PurchaseReceiptTappedCommand =>
            new Command<ItemTappedEventArgs>(OnPurchaseReceiptTapped);

        private void OnPurchaseReceiptTapped(ItemTappedEventArgs selectedPurchaseReceipt)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                // Navigation is not awaited, so IsBusy and the dialog are reset right after it
                // starts rather than when it ends.
                _navigationService.NavigateToAsync<PurchaseReceiptFormViewModel>((PurchaseReceipt)selectedPurchaseReceipt.ItemData);
                IsBusy = false;
                dlg.Hide();
            }
        }

        private void OnAddPurchaseReceipt()
        {
            using (_dialogService.Loading("Loading"))
            {
                IsBusy = true;
                _navigationService.NavigateToAsync<PurchaseReceiptFormViewModel>();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Runs only on a receipt Id stored by OnSwipe that is still in the loaded list; otherwise
        /// nothing happens. NoContent counts as success and reloads page one, and any other status
        /// shows the in-use message.
        /// </summary>
        private async void OnDeletePurchaseReceipt(object obj)
        {
            if (ItemIndex != -1)
            {
                var PurchaseReceiptToBeDeleted = PurchaseReceipt.FirstOrDefault(a => a.Id == ItemIndex);
                if (PurchaseReceiptToBeDeleted != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        var model = await _PurchaseReceiptService.DeletePurchaseReceipts(PurchaseReceiptToBeDeleted.Id);
                        if (model.StatusCode == System.Net.HttpStatusCode.NoContent)
                        {
                            await GetPurchaseReceipt();
                            _dialogService.ShowToast("Good receiving has been deleted successfully.");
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
        /// Holds a receipt Id, not a position in the list; -1 means no receipt is selected.
        /// </summary>
        public int ItemIndex { get; set; }
        private async void OnSwipe(SwipingEventArgs e)
        {
            if (e != null)
            {
                ItemIndex = ((PurchaseReceipt)e.ItemData).Id; ;
            }
            else
            {
                // A null swipe clears the selection, so a later delete does nothing.
                ItemIndex = -1;
            }
        }

        private async void OnRefreshCommand(object obj)
        {
            SfPullToRefresh sfpulltorefresh = obj as SfPullToRefresh;
            // Clearing a filter that is not already empty also starts a reload through the setter.
            // That reload sees the same empty filter, so its reply is not dropped as stale.
            filter = string.Empty;
            await Task.Delay(1000);
            // The command parameter must be the SfPullToRefresh control; its indicator is shown
            // while page one reloads.
            sfpulltorefresh.IsRefreshing = true;
            await GetPurchaseReceiptData();
            sfpulltorefresh.IsRefreshing = false;
        }

        bool CanLoadMoreItems(object obj)
        {
            // Example: 100 loaded with a total of 120 gives true, and 120 loaded gives false.
            if (PurchaseReceipt.Count < TotalRecordCount)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private async void LoadMoreItems(object obj)
        {
            SfListView listview = obj as SfListView;
            listview.IsBusy = true;
            // Integer division gives the next page when pages come back full: 50 loaded gives
            // 50/50+1 = 2, and 100 gives page 3.
            int totalPage = (PurchaseReceipt.Count / PageSize) + 1;
            var model = await _PurchaseReceiptService.GetAllPurchaseReceipt(totalPage, PageSize, OrderBy, ascSorting, filter);
            try
            {
                if (model.StatusCode == System.Net.HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(model.ResponseError);
                }
                else
                {
                    // A missing list leaves the collection unchanged. Each page is sorted on its
                    // own before it is appended, so order across pages follows the order the
                    // server returns them in.
                    if (model?.ModelList != null)
                    {
                        PurchaseReceipt.AddRange(model?.ModelList?.OrderByDescending(x => x.Date));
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
