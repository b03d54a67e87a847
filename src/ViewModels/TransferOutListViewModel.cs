/*
 * Backs a paged, filterable list of transfer-out records. The constructor subscribes to messages
 * from TransferOutPostViewModel and starts the first load. Each message, filter change, delete or
 * filter command reloads page one through GetTransferOut. GetTransferOutData replaces the
 * collection with that page and stores the server's record count, which CanLoadMoreItems compares
 * with the loaded count so LoadMoreItems can append later pages. A swipe stores the record's Id in
 * ItemIndex, which the delete command then looks up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Input;
using System.Threading.Tasks;
using Syncfusion.SfPullToRefresh.XForms;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Acr.UserDialogs;
using Xamarin.Forms.Extended;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace LorroTix.ViewModels
{
    public class TransferOutListViewModel : ViewModelBase
    {
        #region Fields
        /// <summary>
        /// PageSize sets both the request size and the page arithmetic in LoadMoreItems, so
        /// changing it here keeps the two consistent.
        /// </summary>
        const int PageSize = 15;
        const string OrderBy = "Date";
        const bool ascSorting = false;
        /// <summary>
        /// Set only from a first-page reply; CanLoadMoreItems treats it as the upper bound for
        /// appending.
        /// </summary>
        int TotalRecordCount;
        private string _filter = string.Empty;

        readonly ITransferOutService _transferOutService;
        #endregion

        #region Properties
        public InfiniteScrollCollection<TransferOut> TransferOut { get; }

        public string filter
        {
            get => _filter;
            set
            {
                // When SetProperty reports a change, page one is reloaded with the new filter; the
                // task is not awaited, so the setter returns before the search finishes.
                if (SetProperty(ref _filter, value, nameof(filter)))
                {
                    GetTransferOut().ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        /// Holds a record Id, not a list position; OnSwipe sets it, and -1 means nothing is swiped.
        /// </summary>
        public int ItemIndex { get; set; }
        #endregion

        #region ctor
        public TransferOutListViewModel(IConnectionService connectionService, INavigationService navigationService,
                              IDialogService dialogService, ISettingsService settingService,
                              ITransferOutService transferOutService)
            : base(connectionService, navigationService, dialogService, settingService)
        {
            _transferOutService = transferOutService;

            // Removing any subscription this instance holds for the message before adding one
            // keeps it to a single handler per message.
            MessagingCenter.Unsubscribe<TransferOutPostViewModel, TransferOut>(this, "AddTransferOut");
            // Each handler ignores the record it receives and reloads page one, so the list shows
            // the server's state under the current filter.
            MessagingCenter.Subscribe<TransferOutPostViewModel, TransferOut>(this, "AddTransferOut", async (sender, arg) =>
            {
                await GetTransferOut(); 
            });

            MessagingCenter.Unsubscribe<TransferOutPostViewModel, TransferOut>(this, "UpdateTransferOut");
            MessagingCenter.Subscribe<TransferOutPostViewModel, TransferOut>(this, "UpdateTransferOut", async (sender, arg) =>
            {
                await GetTransferOut(); 
            });

            MessagingCenter.Unsubscribe<TransferOutPostViewModel, TransferOut>(this, "ReviseTransferOut");
            MessagingCenter.Subscribe<TransferOutPostViewModel, TransferOut>(this, "ReviseTransferOut", async (sender, arg) =>
            {
                await GetTransferOut(); 
            });

            MessagingCenter.Unsubscribe<TransferOutPostViewModel, TransferOut>(this, "MarkAsPendingTransferOut");
            MessagingCenter.Subscribe<TransferOutPostViewModel, TransferOut>(this, "MarkAsPendingTransferOut", async (sender, arg) =>
            {
                await GetTransferOut();
            });

            MessagingCenter.Unsubscribe<TransferOutPostViewModel, TransferOut>(this, "MarkAsApprovedTransferOut");
            MessagingCenter.Subscribe<TransferOutPostViewModel, TransferOut>(this, "MarkAsApprovedTransferOut", async (sender, arg) =>
            {
                await GetTransferOut();
            });

            MessagingCenter.Unsubscribe<TransferOutPostViewModel, TransferOut>(this, "MarkAsVoidTransferOut");
            MessagingCenter.Subscribe<TransferOutPostViewModel, TransferOut>(this, "MarkAsVoidTransferOut", async (sender, arg) =>
            {
                await GetTransferOut();
            });

            // The collection must exist before the load below, because GetTransferOutData clears
            // and fills it.
            TransferOut = new InfiniteScrollCollection<TransferOut>();

            _transferOutService = transferOutService;

            // The first load is not awaited, so the constructor returns while the request runs.
            GetTransferOut().ConfigureAwait(true);

            // CanLoadMoreItems serves as this command's CanExecute check.
            LoadMoreItemsCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);

            RefreshCommand = new Command<object>(OnRefreshCommand);
        }
        #endregion

        #region Command
        public ICommand AddCommand => new Command(OnAddTransferOut);
        public Command<object> RefreshCommand { get; set; }
        public ICommand DeleteCommand => new Command<object>(OnDeleteTransferOut);
        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);
        public Command<object> LoadMoreItemsCommand { get; set; }
        public ICommand FilterCommand => new Command(async () => await GetTransferOut());
        public ICommand TransferOutTappedCommand => new Command<ItemTappedEventArgs>(OnTransferOutTapped);

        /// <summary>
        /// The tapped item's data is cast to TransferOut and passed as the navigation parameter for
        /// the post page.
        /// </summary>
        private async void OnTransferOutTapped(ItemTappedEventArgs selectedTransferOut)
        {
            using (IProgressDialog dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                await _navigationService.NavigateToAsync<TransferOutPostViewModel>((TransferOut)selectedTransferOut.ItemData);
                IsBusy = false;
                dlg.Hide();
            }
        }

        private async void OnDeleteTransferOut(object obj)
        {
            // -1 is the value OnSwipe stores for a swipe with no event data.
            if (ItemIndex != -1)
            {
                // The match is by Id because ItemIndex stores a record Id.
                TransferOut transferSelected = TransferOut.FirstOrDefault(a => a.Id == ItemIndex);

                if (transferSelected != null)
                {
                    using (IProgressDialog dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        ResponseModel<TransferOut> responseModel = await _transferOutService.DeleteTransferOut(transferSelected.Id);
                        // Only NoContent counts as success; any other status shows the in-use
                        // message and leaves the list unchanged.
                        if (responseModel.StatusCode == HttpStatusCode.NoContent)
                        {
                            await GetTransferOut();
                            _dialogService.ShowToast($"Transfer Out has been deleted successfully.");
                        }
                        else
                        {
                            _dialogService.ShowToast($"Unable to delete, data is in use.");
                        }
                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }
        }

        private async void OnAddTransferOut()
        {
            using (IProgressDialog dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                await _navigationService.NavigateToAsync<TransferOutPostViewModel>();
                IsBusy = false;
                dlg.Hide();
            }
        }

        private async Task GetTransferOut()
        {
            await Task.Delay(1000);

            // The loading dialog is disposed when the using block ends, after the fetch completes.
            using (_dialogService.Loading("Loading"))
            {
                await GetTransferOutData();
            }
        }

        private async Task GetTransferOutData()
        {
            IsBusy = true;
            var sentFilter = filter;
            ResponseModel<TransferOut> responseModel = await _transferOutService.GetAllTransferOuts(1, PageSize, OrderBy, ascSorting, filter);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;
            try
            {
                // A Forbidden reply shows the server's error text and keeps the current items and
                // count.
                if (responseModel.StatusCode == HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(responseModel.ResponseError);
                }
                else
                {
                    // Example: a RecordCount of 40 with 15 items loaded makes CanLoadMoreItems
                    // true until all 40 are in the list.
                    TotalRecordCount = responseModel.RecordCount;
                    TransferOut.Clear();
                    // Only this first page is re-sorted by Date descending; pages appended by
                    // LoadMoreItems keep the server's order.
                    TransferOut.AddRange(responseModel?.ModelList?.OrderByDescending(x => x.Date));
                    // Depends on the server total, not on how many items this page returned.
                    NoRecordExist = TotalRecordCount == 0;
                }
            }
            catch (Exception ex)
            {

            }
            IsBusy = false;
        }

        private void OnSwipe(SwipingEventArgs e)
        {
            // The swiped item's Id is kept for OnDeleteTransferOut; null arguments clear the
            // selection.
            if (e != null)
                ItemIndex = ((TransferOut)e.ItemData).Id;
            else
                ItemIndex = -1;
        }

        private async void OnRefreshCommand(object obj)
        {
            SfPullToRefresh sfpulltorefresh = obj as SfPullToRefresh;
            // If the filter was not empty, this assignment starts its own reload through the
            // setter; the call below then loads again while the pull indicator is shown.
            filter = string.Empty;
            await Task.Delay(1000);
            sfpulltorefresh.IsRefreshing = true;
            await GetTransferOutData();
            sfpulltorefresh.IsRefreshing = false;
        }

        private bool CanLoadMoreItems(object obj)
        {
            // True while fewer items are loaded than the server reported in total.
            if (TransferOut.Count < TotalRecordCount)
                return true;
            else
                return false;
        }

        private async void LoadMoreItems(object obj)
        {
            SfListView listview = obj as SfListView;
            listview.IsBusy = true;
            // Integer division maps the loaded count to the next page: 15 items gives page 2 and
            // 30 gives page 3.
            int pageIndex = (TransferOut.Count / PageSize) + 1;
            ResponseModel<TransferOut> responseModel = await _transferOutService.GetAllTransferOuts(pageIndex, PageSize, OrderBy, ascSorting, filter);

            try
            {
                // A Forbidden reply shows the error; a reply with no model list appends nothing.
                if (responseModel.StatusCode == HttpStatusCode.Forbidden)
                    _dialogService.ShowToast(responseModel.ResponseError);
                else if (responseModel?.ModelList != null)
                    TransferOut.AddRange(responseModel.ModelList);
            }
            catch (Exception ex)
            {
            }
            // The list's busy indicator is cleared after either outcome, including when the try
            // block catches an exception.
            listview.IsBusy = false;
        }
        #endregion
    }
}
