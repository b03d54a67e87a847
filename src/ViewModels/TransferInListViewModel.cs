/*
 * Keeps a paged list of TransferIn records for a list view, loaded from ITransferInService.
 * GetTransferIn waits one second and then shows a loading dialog around GetTransferInData, which
 * asks for the first page with the current filter and replaces the collection's contents.
 * LoadMoreItems appends later pages while the collection holds fewer items than TotalRecordCount.
 * Changing the filter, pull-to-refresh, the filter command, a delete and six messages from
 * TransferInFormViewModel all reload the first page. A swipe stores the swiped record's Id in
 * ItemIndex, and the delete command looks that Id up.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Internals;
using System.Linq;
using Syncfusion.SfPullToRefresh.XForms;
using Syncfusion.ListView.XForms;
using Acr.UserDialogs;

namespace LorroTix.ViewModels
{
    public class TransferInListViewModel : ViewModelBase
    {
        #region Private Fields

        /// <summary>
        /// Used by both the first-page load and LoadMoreItems, and the page number in LoadMoreItems
        /// is worked out from it.
        /// </summary>
        private const int PageSize = 15;
        private const string OrderBy = "Date";
        private const bool ascSorting = false;
        /// <summary>
        /// Server-reported total from the last first-page load; it starts at 0, so CanLoadMoreItems
        /// is false until a load succeeds.
        /// </summary>
        int TotalRecordCount;
        string _filter = string.Empty;
        #endregion

        #region Private Readonly Field

        readonly ITransferInService _transferInService;
        #endregion

        #region Public Properties
        public InfiniteScrollCollection<TransferIn> TransferIn { get; }
        public string filter
        {
            get => _filter;
            set
            {
                // SetProperty returns true only when the value changes, so assigning the same
                // filter again starts no reload; the reload that does start is not awaited.
                if (SetProperty(ref _filter, value))
                {
                    GetTransferIn()
                        .ConfigureAwait(true);
                }
            }
        }
        public int ItemIndex { get; set; }

        #endregion

        #region Constructor
        public TransferInListViewModel(IConnectionService connectionService, INavigationService navigationService,
            IDialogService dialogService, ISettingsService settingService, ITransferInService transferInService) :
            base(connectionService, navigationService, dialogService, settingService)
        {
            _transferInService = transferInService;

            // Each of the six messages is handled the same way: unsubscribe and then subscribe, so
            // this instance keeps one handler per message, and the handler ignores the payload and
            // reloads the first page.
            MessagingCenter.Unsubscribe<TransferInFormViewModel, TransferIn>(this, "AddTransferIn");
            MessagingCenter.Subscribe<TransferInFormViewModel, TransferIn>(this, "AddTransferIn",
                async (sender, arg) =>
                {
                    await GetTransferIn();
                });

            MessagingCenter.Unsubscribe<TransferInFormViewModel, TransferIn>(this, "UpdateTransferIn");
            MessagingCenter.Subscribe<TransferInFormViewModel, TransferIn>(this, "UpdateTransferIn",
                async (sender, arg) =>
                {
                    await GetTransferIn();
                });

            MessagingCenter.Unsubscribe<TransferInFormViewModel, TransferIn>(this, "ReviseTransferIn");
            MessagingCenter.Subscribe<TransferInFormViewModel, TransferIn>(this, "ReviseTransferIn",
                async (sender, arg) =>
                {
                    await GetTransferIn();
                });

            MessagingCenter.Unsubscribe<TransferInFormViewModel, TransferIn>(this, "MarkAsPendingTransferIn");
            MessagingCenter.Subscribe<TransferInFormViewModel, TransferIn>(this, "MarkAsPendingTransferIn",
                async (sender, arg) =>
                {
                    await GetTransferIn();
                });

            MessagingCenter.Unsubscribe<TransferInFormViewModel, TransferIn>(this, "MarkAsApprovedTransferIn");
            MessagingCenter.Subscribe<TransferInFormViewModel, TransferIn>(this, "MarkAsApprovedTransferIn",
                async (sender, arg) =>
                {
                    await GetTransferIn();
                });

            MessagingCenter.Unsubscribe<TransferInFormViewModel, TransferIn>(this, "MarkAsVoidTransferIn");
            MessagingCenter.Subscribe<TransferInFormViewModel, TransferIn>(this, "MarkAsVoidTransferIn",
                async (sender, arg) =>
                {
                    await GetTransferIn();
                });

            TransferIn = new InfiniteScrollCollection<TransferIn>();
            _transferInService = transferInService;
            // The first load is started without being awaited, so the constructor returns before
            // any data arrives.
            GetTransferIn()
                .ConfigureAwait(true);

            // CanLoadMoreItems decides whether the list may ask for another page.
            LoadMoreItemsCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);
            RefreshCommand = new Command<object>(OnRefreshCommand);
        }

        #endregion


        #region Command
        /// <summary>
        /// These expression-bodied commands build a new Command object each time the property is
        /// read.
        /// </summary>
        public ICommand AddCommand => new Command(OnAddTransferIn);
        public Command<object> RefreshCommand { get; set; }
        public ICommand DeleteCommand => new Command<object>(OnDeleteTransferIn);

        public ICommand SwipeCommand => new Command<Syncfusion.ListView.XForms.SwipingEventArgs>(OnSwipe);

        public Command<object> LoadMoreItemsCommand { get; set; }
        public ICommand FilterCommand => new Command(async () => await GetTransferIn());

        public ICommand TransferInTappedCommand => new Command<Syncfusion.ListView.XForms.ItemTappedEventArgs>(OnTransferInTapped);

        private async void OnTransferInTapped(Syncfusion.ListView.XForms.ItemTappedEventArgs selectedTransferIn)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                await _navigationService.NavigateToAsync<TransferInFormViewModel>((TransferIn)selectedTransferIn.ItemData);
                IsBusy = false;
                dlg.Hide();
            }
        }

        private async void OnDeleteTransferIn(object obj)
        {
            // ItemIndex holds the record Id set by OnSwipe, or -1 after a swipe with no event
            // data, and it is matched against Id, not against a position.
            if (ItemIndex != -1)
            {
                TransferIn TransferIn = this.TransferIn.Where(a => a.Id == ItemIndex).FirstOrDefault();

                if (TransferIn != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;

                        var status = await _transferInService.DeleteTransferIn(TransferIn.Id);
                        // Only 204 No Content counts as a successful delete; any other status
                        // shows the in-use message and leaves the list as it is.
                        if (status.StatusCode == HttpStatusCode.NoContent)
                        {
                            await GetTransferIn();
                            _dialogService.ShowToast("Transfer In has been deleted successfully.");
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

        private async void OnAddTransferIn()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                await _navigationService.NavigateToAsync<TransferInFormViewModel>();
                IsBusy = false;
                dlg.Hide();
            }
        }
        #endregion


        #region Private Methods

        private async Task GetTransferIn()
        {
            // The dialog from Loading is disposed by the using block once the data call finishes.
            await Task.Delay(1000);
            using (_dialogService.Loading("Loading"))
            {
                await GetTransferInData();
            }
        }

        private async Task GetTransferInData()
        {
            IsBusy = true;
            var sentFilter = filter;
            // Always asks for page 1 with PageSize items, ordered by Date, with false for the sort
            // flag.
            var response = await _transferInService.GetAllTransferIns(1, PageSize, OrderBy, false, filter);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;
            try
            {
                if (response.StatusCode == HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(response.ResponseError);
                }
                else
                {
                    TotalRecordCount = response.RecordCount;
                    // The list is cleared and refilled, and the page is sorted newest first on the
                    // device, so records dated in March and then May appear as May and then March.
                    TransferIn.Clear();
                    TransferIn.AddRange(response?.ModelList?.OrderByDescending(x => x.Date));
                    // The empty-state flag follows the server total, not the number of items in
                    // the collection.
                    NoRecordExist = TotalRecordCount == 0;
                }
            }
            catch (Exception)
            {
            }

            IsBusy = false;
        }

        private void OnSwipe(Syncfusion.ListView.XForms.SwipingEventArgs e)
        {
            if(e != null)
            {
                // The swiped item is cast to TransferIn, and its Id, not its row position, is kept
                // for OnDeleteTransferIn.
                ItemIndex =  ((TransferIn)e.ItemData).Id;
            }
            else
            {
                ItemIndex = -1;
            }
            

        }

        private async void OnRefreshCommand(object obj)
        {
            var refresh = obj as SfPullToRefresh;
            // If the filter was not already empty, this assignment also starts GetTransferIn
            // through the setter, so that load runs alongside the one below.
            filter = string.Empty;
            await Task.Delay(1000);
            refresh.IsRefreshing = true;
            await GetTransferInData();
            refresh.IsRefreshing = false;
        }

        bool CanLoadMoreItems(object obj)
        {
            // For example, with 15 items loaded and a total of 40, this returns true; with 40 of
            // 40 it returns false.
            if (TransferIn.Count < TotalRecordCount)
            {
                return true;
            }
            return false;
        }

        async void LoadMoreItems(object obj)
        {
            var listview = obj as SfListView;
            listview.IsBusy = true;
            // Converts the loaded count to the next page number: 15 items give 15/15+1 = 2, and 30
            // items give 3.
            int offset = (TransferIn.Count / (PageSize)) + 1;
            // The current filter is sent again so that added pages match what the first page
            // showed.
            var response = await _transferInService.GetAllTransferIns(offset, PageSize, OrderBy, false, filter);
            try
            {
                if (response.StatusCode == HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(response.ResponseError);
                }
                else if (response?.ModelList != null)
                {
                    // Added pages are appended in the order the server returns them and are not
                    // sorted again on the device.
                    TransferIn.AddRange(response.ModelList);
                }
            }
            catch (Exception)
            {
            }

            // Clears the list view's busy flag, which was set before the request.
            listview.IsBusy = false;
        }
        #endregion
    }
}
