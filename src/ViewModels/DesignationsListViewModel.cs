/*
 * Shows a paged, filterable list of designations fetched from IDesignationsService and handles
 * pull-to-refresh, infinite scroll, swipe-to-delete and navigation. GetDesignation and
 * GetDesignationData reload the first page, replacing the contents of Designations. LoadMoreItems
 * appends later pages while CanLoadMoreItems sees fewer items than TotalRecordCount. A filter
 * change, the filter command, pull-to-refresh, a successful delete and the add or update messages
 * from DesignationFormViewModel each reload the first page. A swipe stores the swiped item's Id in
 * ItemIndex, which the delete command then reads, so a swipe must come before a delete.
 */
using Acr.UserDialogs;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace LorroTix.ViewModels
{
    public class DesignationsListViewModel : ViewModelBase
    {
        #region Private Properties

        /// <summary>
        /// Used as the size of every page request, and also as the divisor that turns the loaded
        /// count into the next page number.
        /// </summary>
        private const int PageSize = 15;
        private const string OrderBy = "Name";
        /// <summary>
        /// Sent with OrderBy as the sort-direction flag on every page request, both first-page and
        /// later pages.
        /// </summary>
        private const bool ascSorting = false;
        /// <summary>
        /// Server-reported total from the last first-page load. It starts at 0, so CanLoadMoreItems
        /// returns false until the first reply arrives.
        /// </summary>
        private int TotalRecordCount;
        private readonly IDesignationsService _designationsService;

        #endregion  Private Properties

        #region Propeties
        /// <summary>
        /// Holds the Id of the last swiped designation, not its position in the list, or -1 after a
        /// swipe with no event data.
        /// </summary>
        public int ItemIndex { get; set; }

        /// <summary>
        /// Cleared and refilled by each first-page load, and appended to by LoadMoreItems.
        /// </summary>
        public InfiniteScrollCollection<Designation> Designations { get; }
        #endregion

        #region Constructor

        public DesignationsListViewModel(IConnectionService connectionService, INavigationService navigationService, IDialogService dialogService, ISettingsService settingService, IDesignationsService designationsService) : base(connectionService, navigationService, dialogService, settingService)
        {
            this._designationsService = designationsService;

            //Message to refresh after adding new item
            MessagingCenter.Unsubscribe<DesignationFormViewModel, Designation>(this, "AddDesignation");
            // Unsubscribing first keeps this instance at one handler per message. The sent
            // designation is ignored and page one is reloaded instead.
            MessagingCenter.Subscribe<DesignationFormViewModel, Designation>(this, "AddDesignation", async (sender, arg) =>
            {
                await GetDesignation();
            });

            //Message to refresh after update item
            MessagingCenter.Unsubscribe<DesignationFormViewModel, Designation>(this, "UpdateDesignation");
            MessagingCenter.Subscribe<DesignationFormViewModel, Designation>(this, "UpdateDesignation", async (sender, arg) =>
            {
                await GetDesignation();
            });

            // Must exist before the load below starts, because GetDesignationData clears and fills
            // it.
            Designations = new InfiniteScrollCollection<Designation>();
            // Not awaited, so the constructor returns while GetDesignation waits its one second
            // and loads.
            GetDesignation().ConfigureAwait(true);
            // CanLoadMoreItems is the command's can-execute check, so loading stops once every
            // server record is in the list.
            LoadMoreItemsCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);
            RefreshCommand = new Command<object>(OnRefreshCommand);

        }
        #endregion Constructor

        #region Command

        /// <summary>
        /// Expression-bodied, so each read creates a new Command instance.
        /// </summary>
        public ICommand AddCommand => new Command(OnAddDesignation);

        public Command<object> RefreshCommand { get; set; }

        public ICommand DeleteCommand => new Command<object>(OnDeleteDesignations);

        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);
        public Command<object> LoadMoreItemsCommand { get; set; }

        /// <summary>
        /// Gets the filter command.
        /// </summary>
        public ICommand FilterCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await GetDesignation();
                });
            }
        }

        /// <summary>
        /// Gets the designation tapped command.
        /// </summary>
        public ICommand DesignationTappedCommand => new Command<ItemTappedEventArgs>(OnDesignationTapped);
        #endregion Command

        #region Private Method

        /// <summary>
        /// Event when a designation has been tapped
        /// </summary>
        private async void OnDesignationTapped(ItemTappedEventArgs e)
        {
            // The using block disposes the dialog even if navigation throws; Hide and IsBusy =
            // false only run after navigation completes.
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                await _navigationService.NavigateToAsync<AccessMessageViewModel>("Designations");
                IsBusy = false;
                dlg.Hide();
            }
        }

        /// <summary>
        /// Add new designation
        /// </summary>
        private async void OnAddDesignation()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                // Same target as a tap: AccessMessageViewModel with "Designations" as the
                // navigation argument.
                await _navigationService.NavigateToAsync<AccessMessageViewModel>("Designations");
                IsBusy = false;
                dlg.Hide();
            }
        }

        /// <summary>
        /// Get all designation API Handler
        /// </summary>
        private async Task GetDesignation()
        {
            // Every reload waits one second first, including reloads after filter changes, deletes
            // and messages.
            await Task.Delay(1000);

            using (_dialogService.Loading("Loading"))
            {
                await GetDesignationData();
            }
        }

        private async Task GetDesignationData()
        {
            // Captured before the call so the reply can be matched to its request. For example, if
            // the user types "a" and then "ab", the reply for "a" arrives while filter is "ab" and
            // is dropped.
            var sentFilter = filter;
            var response = await _designationsService.GetAllDesignation(1, PageSize, OrderBy, ascSorting, filter);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;
            TotalRecordCount = response.RecordCount;
            // True only when the server reports zero matching records.
            NoRecordExist = (TotalRecordCount == 0);

            Designations.Clear();
            // The first page is sorted by Id locally; pages added by LoadMoreItems keep the
            // server's order.
            Designations.AddRange(response?.ModelList?.OrderBy(x => x.Id));
        }

        /// <summary>
        /// Delete designation API handler
        /// </summary>
        private async void OnDeleteDesignations(object obj)
        {
            // -1 means no row was swiped, so nothing is deleted. A match is found by Id among the
            // loaded items only.
            if (ItemIndex != -1)
            {
                var designation = Designations.FirstOrDefault(a => a.Id == ItemIndex);
                if (designation != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;

                        var response = await _designationsService.DeleteDesignations(designation.Id);
                        // Only a 204 NoContent reply counts as deleted. The reload that follows
                        // resets the list to page one, dropping appended pages.
                        if (response.StatusCode == System.Net.HttpStatusCode.NoContent)
                        {
                            await GetDesignation();
                            _dialogService.ShowToast("Desgination has been deleted successfully.");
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
        /// Designation swipe
        /// </summary>
        private void OnSwipe(SwipingEventArgs e)
        {
            if (e != null)
            {
                // Records the swiped row's Id for DeleteCommand to use.
                ItemIndex = (e.ItemData as Designation).Id;
            }
            else
            {
                ItemIndex = -1;
            }
        }

        private async void OnRefreshCommand(object obj)
        {
            SfPullToRefresh sfpulltorefresh = obj as SfPullToRefresh;
            // If filter was not empty, this assignment also starts a GetDesignation through the
            // setter, alongside the reload below.
            filter = string.Empty;
            await Task.Delay(1000);
            // The control's spinner is turned on only after the one-second wait. This reload skips
            // the loading dialog that GetDesignation shows.
            sfpulltorefresh.IsRefreshing = true;
            await GetDesignationData();
            sfpulltorefresh.IsRefreshing = false;
        }
        #endregion Private Method

        #region Load More Item
        /// <summary>
        /// validate data length
        /// </summary>
        private bool CanLoadMoreItems(object obj)
        {
            // For example, 15 loaded of 40 gives true; 40 of 40 gives false.
            if (Designations.Count < TotalRecordCount)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// load limited data
        /// </summary>
        private async void LoadMoreItems(object obj)
        {
            SfListView listview = obj as SfListView;
            listview.IsBusy = true;
            // Integer division gives the next page: 15 loaded gives 15/15+1 = page 2, and 30
            // loaded gives page 3.
            var pageIndex = Designations.Count / PageSize + 1;
            var response = await _designationsService.GetAllDesignation(pageIndex, PageSize, OrderBy, ascSorting, filter);
            if (response?.ModelList != null)
            {
                // A reply with no list adds nothing, and the busy indicator is still cleared.
                Designations.AddRange(response.ModelList);
            }
            listview.IsBusy = false;
        }
        #endregion 

        #region Private Properties

        private string _filter = string.Empty;

        public string filter
        {
            get
            {
                return _filter;
            }
            set
            {
                // A reload runs only when SetProperty reports a change, so assigning the same text
                // does not refetch.
                if (SetProperty(ref _filter, value))
                {
                    // Not awaited, so quick edits can overlap; GetDesignationData drops replies
                    // whose filter no longer matches.
                    GetDesignation().ConfigureAwait(true);
                }
            }
        }
        #endregion  Private Properties
    }
}
