/*
 * Shows credit notes as an infinitely scrolling list, ten per page and newest first, with a text
 * filter, pull-to-refresh, swipe-to-delete, and tap and add actions that open an access-message
 * page. GetCreditNoteData resets the list to page one and stores the server's total count.
 * CanLoadMoreItems compares that total with the loaded count before LoadMoreItems appends the next
 * page. A swipe records the swiped note's Id in ItemIndex, which the delete command then looks up.
 * Changing the filter, refreshing and deleting all reload page one.
 */
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Task = System.Threading.Tasks.Task;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace LorroTix.ViewModels
{
    class CreditNoteListViewModel : ViewModelBase
    {

        #region fields

        /// <summary>
        /// The page size, sort field and direction are sent with every request. With ascSorting
        /// false, the server is asked for Date descending.
        /// </summary>
        private const int PageSize = 10;
        private const string OrderBy = "Date";
        private const bool ascSorting = false;
        /// <summary>
        /// Server-reported total for the current filter; it bounds infinite scrolling.
        /// </summary>
        private int TotalRecordCount;
        private readonly ICreditNoteService _CreditNoteService;
        #endregion

        #region properties

        public InfiniteScrollCollection<CreditNote> CreditNote { get; }
        private string _filter = string.Empty;

        /// <summary>
        /// Only a real change of filter starts a reload. The call is not awaited, so the setter
        /// returns at once.
        /// </summary>
        public string filter { get => _filter; set { if(SetProperty(ref _filter,value,nameof(filter))) GetCreditNote().ConfigureAwait(true); } }
        /// <summary>
        /// Holds the Id of the last swiped credit note, not a list position; -1 means no swipe is
        /// recorded.
        /// </summary>
        public int ItemIndex { get; set; }
        #endregion

        #region constructor

        public CreditNoteListViewModel(
            IConnectionService connectionService,
            INavigationService navigationService,
            IDialogService dialogService,
            ISettingsService settingService,
            ICreditNoteService CreditNoteService
            ) : base(connectionService, navigationService, dialogService, settingService)
        {
            CreditNote = new InfiniteScrollCollection<CreditNote>();
            _CreditNoteService = CreditNoteService;
            // The first page is requested from the constructor without awaiting, so the list fills
            // in after construction.
            GetCreditNote().ConfigureAwait(true);
            LoadMoreItemsCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);
            RefreshCommand = new Command<object>(OnRefreshCommand);
        }

       


        #endregion

        #region command

        public ICommand FilterCommand => new Command(async () => await GetCreditNote());
        public Command<object> RefreshCommand { get; set; }
        public ICommand DeleteCommand => new Command<object>(OnDeleteCreditNote);
        public Command<object> LoadMoreItemsCommand { get; set; }
        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);
        public ICommand CreditNoteTappedCommand => new Command<ItemTappedEventArgs>(OnCreditNoteTapped);

        private async void OnCreditNoteTapped(ItemTappedEventArgs e)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                // For disble user resonse, while loading.
                dlg.Show();
                IsBusy = true;
                await _navigationService.NavigateToAsync<AccessMessageViewModel>("Credit Notes");
                IsBusy = false;
                dlg.Hide();
            }
        }

        private async Task GetCreditNote() {

            // The one-second wait happens before the loading dialog appears. Each filter change
            // starts its own delayed request.
            await Task.Delay(1000);
            using (_dialogService.Loading("Loading"))
            {
                await GetCreditNoteData();
            };
        }

        private async Task GetCreditNoteData()
        {
            IsBusy = true;
            var sentFilter = filter;
            var items = await _CreditNoteService.GetAllCreditNote(1, PageSize, OrderBy, ascSorting, filter);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;
            TotalRecordCount = items.RecordCount;
            // NoRecordExist lets the view show an empty state when the filtered total is zero.
            NoRecordExist = TotalRecordCount == 0;
            CreditNote.Clear();
            // Page one is cleared and refilled, and it is also sorted by Date descending on the
            // client.
            CreditNote.AddRange(items?.ModelList?.OrderByDescending(x => x.Date));
            IsBusy = false;
        }

        public ICommand AddCommand => new Command(OnAddCreditNote);

        private async void OnAddCreditNote()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                // For disble user resonse, while loading.
                dlg.Show();
                IsBusy = true;
                await _navigationService.NavigateToAsync<AccessMessageViewModel>("Credit Notes");
                IsBusy = false;
                dlg.Hide();
            }
        }

        private async void OnDeleteCreditNote(object obj)
        {

            if (this.ItemIndex != -1)
            {
                // The lookup searches only the notes already loaded into the list.
                var item = this.CreditNote.FirstOrDefault(a => a.Id == this.ItemIndex);
                if (item != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        //For disable usr responding, while loading.
                        dlg.Show();
                        IsBusy = true;

                        var response = await _CreditNoteService.DeleteCreditNotes(item.Id);
                        // Only 204 NoContent counts as deleted. Any other status shows the in-use
                        // toast and leaves the list unchanged.
                        if (response.StatusCode == HttpStatusCode.NoContent)
                        {
                            // Reloading page one drops the deleted note and refreshes the total
                            // count.
                            await GetCreditNote();
                            _dialogService.ShowToast("Credit note has been deleted successfully.");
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
            // A null event resets ItemIndex to -1, so a later delete does nothing.
            if (e != null)
            {
                this.ItemIndex = ((CreditNote)e.ItemData).Id;
            }
            else
            {
                this.ItemIndex = -1;
            }
        }

        private async void OnRefreshCommand(object obj)
        {
            // The command parameter is expected to be the SfPullToRefresh control, whose
            // IsRefreshing flag is driven here.
            var pulltorefresh = obj as Syncfusion.SfPullToRefresh.XForms.SfPullToRefresh;
            // Clearing a non-empty filter also starts a reload through the filter setter, on top
            // of the direct reload below.
            filter = string.Empty;
            await Task.Delay(1000);
            pulltorefresh.IsRefreshing = true;
            await GetCreditNoteData();
            pulltorefresh.IsRefreshing = false;
        }

        private bool CanLoadMoreItems(object obj)
        {
            // For example, 10 loaded of 23 total allows loading more; at 23 of 23 it stops.
            if (CreditNote.Count < TotalRecordCount)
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
            var listview = obj as SfListView;
            listview.IsBusy = true;
            // The next page number comes from the loaded count: 20 loaded gives 20 / 10 + 1 = 3.
            var pageIndex = CreditNote.Count / PageSize + 1;
            var items = await _CreditNoteService.GetAllCreditNote(pageIndex, PageSize, OrderBy, ascSorting, filter);
            if (items?.ModelList != null)
            {
                // Later pages are appended in server order, without client-side sorting.
                CreditNote.AddRange(items.ModelList);
            }
            listview.IsBusy = false;
        }

        #endregion
    }
}
