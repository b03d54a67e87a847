using Acr.UserDialogs;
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
    /// <summary>
    /// DebitNote ListView ViewModel
    /// </summary>
    class DebitNoteListViewModel : ViewModelBase
    {
        #region Constants

        /// <summary>
        /// Also sets the page size used to work out the next page number in LoadMoreItems, so a
        /// page always holds PageSize items.
        /// </summary>
        private const int PageSize = 10;
        private const string OrderBy = "Date";
        /// <summary>
        /// Passed to the service as "ascending"; false asks for newest Date first.
        /// </summary>
        private const bool ascSorting = false; // To sort ascending or descending

        #endregion

        #region Fields

        private readonly IDebitNoteService _DebitNoteService;
        /// <summary>
        /// Server-side count of all records matching the filter, taken from the first-page
        /// response. CanLoadMoreItems compares the loaded count against it.
        /// </summary>
        private int TotalRecordCount;
        private string _filter = string.Empty;

        #endregion

        #region Constructor

        public DebitNoteListViewModel(IConnectionService connectionService, INavigationService navigationService,
           IDialogService dialogService, ISettingsService settingService, IDebitNoteService DebitNoteService) : base(connectionService, navigationService, dialogService, settingService)
        {
            // The collection must exist before the first load starts, because the load clears and
            // fills it.
            DebitNote = new InfiniteScrollCollection<Models.DebitNote>();
            _DebitNoteService = DebitNoteService;
            // Not awaited, so the constructor returns at once. The list fills after the 1 second
            // delay in GetDebitNote.
            GetDebitNote().ConfigureAwait(true);
            LoadMoreItemsCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);
            RefreshCommand = new Command<object>(OnRefreshCommand);
        }

        #endregion

        #region Properties

        public InfiniteScrollCollection<Models.DebitNote> DebitNote { get; }

        /// <summary>Gets or sets the property that has been bound with a view Grid.</summary>
        public string filter
        {
            get => _filter;
            set
            {
                // SetProperty returns true only when the value changes, so setting the same filter
                // again does not reload.
                if (SetProperty(ref _filter, value))
                {
                    GetDebitNote().ConfigureAwait(true);
                }
            }
        }

        public int ItemIndex { get; set; }

        #endregion

        #region Commands

        public ICommand FilterCommand => new Command(async () =>
        {
            await GetDebitNote();
        });
        public ICommand AddCommand => new Command(OnAddDebitNote);
        public Command<object> RefreshCommand { get; set; }
        public ICommand DeleteCommand => new Command<object>(OnDeleteDebitNote);
        public Command<object> LoadMoreItemsCommand { get; set; }

        /// <summary>For swipe to delete, to assign the seleced item index</summary>
        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);

        /// <summary>Debit note Tapped(OnItemTapped) command for invoking user navigation.</summary>
        public ICommand DebitNoteTappedCommand => new Command<ItemTappedEventArgs>(OnDebitNoteTapped);
        #endregion

        #region Methods

        /// <summary>Navigating to the access message page when an item is tapped.</summary>
        private async void OnDebitNoteTapped(ItemTappedEventArgs e)
        {
            // The dialog is shown for the whole navigation and disposed when the block ends.
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                // Both tapping and adding go to the same access message page, with the screen name
                // as parameter.
                await _navigationService.NavigateToAsync<AccessMessageViewModel>("Debit Notes");
                IsBusy = false;
                dlg.Hide();
            }
        }

        /// <summary>To get the data from the pagination querying service, searching.</summary>
        private async Task GetDebitNote()
        {
            // Every search load, including each filter change, waits 1 second before querying.
            await Task.Delay(1000);
            // The loading dialog covers only the fetch, not the preceding delay.
            using (_dialogService.Loading("Loading"))
            {
                await GetDebitNoteData();
            }
        }

        /// <summary>To get the data from the pagination querying service.</summary>
        private async Task GetDebitNoteData()
        {
            IsBusy = true;
            var sentFilter = filter;
            var DebitNoteDetails = await _DebitNoteService.GetAllDebitNote(1, PageSize, OrderBy, ascSorting, filter);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;

            // NoRecordExist is used to show the no record label in the list, when no record is found.
            NoRecordExist = (TotalRecordCount = DebitNoteDetails.RecordCount) == 0;
            // Clearing before adding makes each search replace the list and restart at page 1.
            DebitNote.Clear();
            // Only this first page is re-sorted by Date on the client. Pages from LoadMoreItems
            // are appended in the order the server returns them.
            DebitNote.AddRange(DebitNoteDetails?.ModelList?.OrderByDescending((arg) => arg.Date));
            IsBusy = false;
        }

        /// <summary>Navigating to the access message page when adding a debit note.</summary>
        private async void OnAddDebitNote()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                await _navigationService.NavigateToAsync<AccessMessageViewModel>("Debit Notes");
                IsBusy = false;
                dlg.Hide();
            }
        }

        /// <summary>Deleting the selected record, when users swipe the record and use DeleteCommand.</summary>
        private async void OnDeleteDebitNote(object obj)
        {
            // ItemIndex holds the swiped item's Id, not its position in the list. -1 means nothing
            // is selected.
            int DebitNoteIndex = ItemIndex;
            if (DebitNoteIndex != -1)
            {
                // If the item is no longer in the loaded list, nothing is deleted.
                var id = DebitNote.FirstOrDefault(a => a.Id == DebitNoteIndex);
                if (id != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        var response = await _DebitNoteService.DeleteDebitNotes(id.Id);
                        // Only 204 NoContent counts as success. Any other status shows the in-use
                        // message.
                        if (response.StatusCode == HttpStatusCode.NoContent)
                        {
                            // Reloading from page 1 keeps TotalRecordCount and the page arithmetic
                            // consistent after a removal.
                            await GetDebitNote();
                            _dialogService.ShowToast("Debit note has been deleted successfully.");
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

        /// <summary>Retrieving the swiped item index.</summary>
        private async void OnSwipe(SwipingEventArgs e)
        {
            if (e != null)
            {
                var DebitNoteModel = e.ItemData as Models.DebitNote;
                // Storing the Id rather than a position lets delete find the item even if the list
                // shifts.
                ItemIndex = DebitNoteModel.Id;
            }
            else
                ItemIndex = -1;
        }

        private async void OnRefreshCommand(object obj)
        {
            SfPullToRefresh sfpulltorefresh = obj as SfPullToRefresh;
            // If the filter was not already empty, this assignment also starts GetDebitNote
            // through the setter.
            filter = string.Empty;
            await Task.Delay(1000);
            // The refresh indicator is raised only after the delay and stays up while page 1
            // reloads.
            sfpulltorefresh.IsRefreshing = true;
            await GetDebitNoteData();
            sfpulltorefresh.IsRefreshing = false;
        }

        /// <summary>To validate whether InfiniteScrollCollection has loaded all available records, and is used for pagination querying service</summary>
        private bool CanLoadMoreItems(object obj)
        {
            // False once every matching record is loaded, or when none exist.
            if (DebitNote.Count < TotalRecordCount)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>To get more items per page, up to available records and is used for pagination querying service</summary>
        private async void LoadMoreItems(object obj)
        {
            //Notes: For loading more records in pagination.
            var sflistview = obj as SfListView;

            sflistview.IsBusy = true;
            // Pages are 1-based. For example, 20 loaded items / 10 + 1 gives page 3.
            var pageNumber = (DebitNote.Count / PageSize) + 1;

            //GetDebitNote
            var DebitNoteDetails = await _DebitNoteService.GetAllDebitNote(pageNumber, PageSize, OrderBy, ascSorting, filter);
            // A null page leaves the list as it is.
            if (DebitNoteDetails?.ModelList != null)
            {
                DebitNote.AddRange(DebitNoteDetails.ModelList);
            }

            sflistview.IsBusy = false;
        }

        #endregion
    }
}
