/*
 * Backs a paged, searchable list of journal entries, ten per page, requested newest date first.
 * Page one is reloaded at construction, on a changed filter, from the filter command, on
 * pull-to-refresh, after a delete, and when the form view model broadcasts an add or update.
 * Scrolling appends further pages while fewer items are loaded than the reported total. A swipe
 * stores the swiped entry's Id in ItemIndex, which the delete command then uses. Tapping or adding
 * opens AccessMessageViewModel with "Journal Entries" rather than the form.
 */
using Acr.UserDialogs;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using LorroTix.Constants;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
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
    class JournalEntryListViewModel : ViewModelBase
    {
        /// <summary>
        /// These three values go to every list request; OrderBy and ascSorting ask for Date in
        /// descending order.
        /// </summary>
        private const int PageSize = 10;
        private const string OrderBy = "Date";
        private const bool ascSorting = false;

        #region Property
        /// <summary>
        /// Set from each first-page response and compared with the loaded count to decide whether
        /// more pages exist.
        /// </summary>
        private int TotalRecordCount; // total list record Count
        private readonly IJournalEntryService _JournalEntryService;
        public InfiniteScrollCollection<JournalEntry> JournalEntry { get; }
        private string _filter = string.Empty;

        /// <summary>
        /// To Get and set filter value & fetch the search data
        /// </summary>
        public string filter
        {
            get { return _filter; }
            set
            {
                // Only a real change reloads; the reload is started without awaiting, so the
                // setter returns at once.
                if (SetProperty(ref _filter, value))
                {
                    GetJournalEntry().ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        /// Holds an entry Id, not a position; -1 means no swiped item.
        /// </summary>
        public int ItemIndex { get; set; }
        #endregion

        #region Constructor
        public JournalEntryListViewModel(IConnectionService connectionService, INavigationService navigationService,
             IDialogService dialogService, ISettingsService settingService, IJournalEntryService JournalEntryService) : base(connectionService, navigationService, dialogService, settingService)
        {
            JournalEntry = new InfiniteScrollCollection<JournalEntry>();

            // Unsubscribing before each subscribe keeps one handler per message for this instance;
            // both handlers ignore the sent entry and reload page one.
            MessagingCenter.Unsubscribe<JournalEntryFormViewModel, JournalEntry>(this, MessagingConstants.AddJournalEntry);
            MessagingCenter.Subscribe<JournalEntryFormViewModel, JournalEntry>(this, MessagingConstants.AddJournalEntry, async (sender, arg) =>
            {
                await GetJournalEntry();
            });

            MessagingCenter.Unsubscribe<JournalEntryFormViewModel, JournalEntry>(this, MessagingConstants.UpdateJournalEntry);
            MessagingCenter.Subscribe<JournalEntryFormViewModel, JournalEntry>(this, MessagingConstants.UpdateJournalEntry, async (sender, arg) =>
            {
                await GetJournalEntry();
            });
            _JournalEntryService = JournalEntryService;
            // The first load starts without being awaited, before the commands below are assigned.
            GetJournalEntry().ConfigureAwait(true);
            // CanLoadMoreItems gates LoadMoreItems against TotalRecordCount.
            LoadMoreItemsCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);
            RefreshCommand = new Command<object>(OnRefreshCommand);
        }
        #endregion

        public ICommand FilterCommand => new Command(async () => await GetJournalEntry());
        public ICommand JournalEntryTappedCommand => new Command<ItemTappedEventArgs>(OnJournalEntryTapped);
        private async void OnJournalEntryTapped(ItemTappedEventArgs e)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                // A tap does not open the entry; it goes to AccessMessageViewModel with "Journal
                // Entries", as the add command does.
                await _navigationService.NavigateToAsync<AccessMessageViewModel>("Journal Entries");
                IsBusy = false;
                dlg.Hide();
            }
        }
        /// <summary>
        /// Method to add Add button Command
        /// </summary>
        public ICommand AddCommand => new Command(OnAddJournalEntry);

        /// <summary>
        /// Method to Refresh the data
        /// </summary>
        public Command<object> RefreshCommand { get; set; }

        /// <summary>
        /// Method to mange the delete command
        /// </summary>
        public ICommand DeleteCommand => new Command<object>(OnDeleteJournalEntry);

        /// <summary>
        /// Method to manage the Infinite scrolling
        /// </summary>
        public Command<object> LoadMoreItemsCommand { get; set; }

        /// <summary>
        /// To Enable Swipe Command
        /// </summary>
        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);

        #region Methods
        /// <summary>
        /// Method To get Journal Entry list
        /// </summary>
        private async Task GetJournalEntry()
        {
            // Each call waits a second before loading, so the filter setter, the filter command
            // and the message handlers all pause first.
            await Task.Delay(1000);
            using (_dialogService.Loading("Loading"))
            {
                await GetJournalEntryData();
            }
        }
        private async Task GetJournalEntryData()
        {
            IsBusy = true;
            // The filter is captured before the await so the reply can be matched to the search
            // that asked for it.
            var sentFilter = filter;
            var response = await _JournalEntryService.GetAllJournalEntry(1,
                PageSize, OrderBy, ascSorting, filter);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;
            // TotalRecordCount is the server's count for the filter, so NoRecordExist turns true
            // when it is zero.
            TotalRecordCount = response.RecordCount;
            NoRecordExist = TotalRecordCount == 0;
            // Page one replaces the whole list, which also discards any extra pages loaded by
            // scrolling.
            JournalEntry.Clear();
            JournalEntry.AddRange(response?.ModelList?.OrderByDescending(x => x.Date));
            // When a reply is dropped above, IsBusy is reset by the search for the newer filter.
            IsBusy = false;

        }
        /// <summary>
        /// Method to navigate Add page
        /// </summary>
        private async void OnAddJournalEntry()
        {

            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                await _navigationService.NavigateToAsync<AccessMessageViewModel>("Journal Entries");
                IsBusy = false;
                dlg.Hide();
            }
        }
        /// <summary>
        /// To delete the JournalEntry
        /// </summary>
        /// <param name="obj"></param>
        private async void OnDeleteJournalEntry(object obj)
        {
            // Delete works only on the entry last swiped.
            if (ItemIndex != -1)
            {
                // The local variable shadows the collection property, hence this. The Id is looked
                // up among loaded items only.
                var JournalEntry = this.JournalEntry.FirstOrDefault(a => a.Id == ItemIndex);
                if (JournalEntry != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        var Operation = await _JournalEntryService.DeleteJournalEntries(JournalEntry.Id);
                        // Only NoContent counts as a delete; any other status shows the in-use
                        // message.
                        if (Operation.StatusCode == HttpStatusCode.NoContent)
                        {
                            // Reloading page one takes the deleted entry out of the list and
                            // resets the paging.
                            await GetJournalEntry();
                            _dialogService.ShowToast("Journal entry has been deleted successfully.");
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
        /// To Enable Swip command
        /// </summary>
        /// <param name="e"></param>
        private async void OnSwipe(SwipingEventArgs e)
        {
            // A null argument clears the selection to -1 so a later delete does nothing.
            if (e != null)
            {
                ItemIndex = ((JournalEntry)e.ItemData).Id;
            }
            else
                ItemIndex = -1;
        }
        /// <summary>
        /// used to refresh the data
        /// </summary>
        /// <param name="obj"></param>
        private async void OnRefreshCommand(object obj)
        {
            var sfpulltorefresh = obj as SfPullToRefresh;
            // Clearing a non-empty filter also starts the setter's delayed reload, alongside the
            // direct load below.
            filter = string.Empty;
            await Task.Delay(1000);
            // The pull indicator is switched on after the one-second wait and off once page one is
            // in.
            sfpulltorefresh.IsRefreshing = true;
            // The direct call skips GetJournalEntry's delay and loading dialog.
            await GetJournalEntryData();
            sfpulltorefresh.IsRefreshing = false;
        }
        /// <summary>
        /// to initiate the load more item
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool CanLoadMoreItems(object obj)
        {
            // With a total of 23, this is true at 10 and 20 loaded items and false once all 23 are
            // in.
            if (JournalEntry.Count < TotalRecordCount)
                return true;
            return false;
        }
        /// <summary>
        /// used to load more items on scroll
        /// </summary>
        /// <param name="obj"></param>
        private async void LoadMoreItems(object obj)
        {
            var listview = obj as SfListView;
            listview.IsBusy = true;
            // Integer division gives the next page: 10 loaded asks for page 2 and 20 loaded asks
            // for page 3.
            int pageIndex = (JournalEntry.Count / PageSize) + 1;
            var response = await _JournalEntryService.GetAllJournalEntry(pageIndex,
                PageSize, OrderBy, ascSorting, filter);
            // A missing response or list appends nothing; the page is added in server order
            // without the local date sort used for page one.
            if (response?.ModelList != null)
                JournalEntry.AddRange(response.ModelList);
            listview.IsBusy = false;
        }
        #endregion
    }
}
