/*
 * Lists custom fields from ICustomFieldService in a pull-to-refresh list that grows as the user
 * scrolls. Full loads go through GetCustomFieldData, usually by way of GetCustomField, which first
 * waits a second and shows a loading dialog. GetCustomFieldData replaces the list with page 1 for
 * the current filter. The filter setter, the filter command, refresh, deletion and the add/update
 * messages all trigger such a load. LoadMoreItems appends later pages while CanLoadMoreItems sees
 * fewer items than TotalRecordCount from the last full load. OnSwipe stores the swiped item's Id
 * in ItemIndex, and OnDeleteCustomField uses it to pick the record to delete.
 */
using Acr.UserDialogs;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace LorroTix.ViewModels
{
    public class CustomFieldsListViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Page size for both the first load and later pages; LoadMoreItems derives its page number
        /// from it.
        /// </summary>
        private const int PageSize = 15;
        private const string OrderBy = "Name";
        private const bool ascSorting = false;
        /// <summary>
        /// Server-reported total from the last full load; CanLoadMoreItems compares the list count
        /// against it, and LoadMoreItems never updates it.
        /// </summary>
        private int TotalRecordCount;
        readonly ICustomFieldService _customFieldService;

        #endregion

        #region Properties

        public InfiniteScrollCollection<CustomField> CustomField { get; }
        private string _filter = string.Empty;

        public string filter
        {
            get
            {
                return _filter;
            }
            set
            {
                // A changed value starts a reload without awaiting it, so the setter returns at
                // once; an unchanged value does nothing because SetProperty returns false.
                if (SetProperty(ref _filter, value))
                {
                    GetCustomField().ConfigureAwait(true);
                }
            }
        }
        /// <summary>
        /// Holds the Id of the last swiped item, not a list position; -1 means the swipe arguments
        /// were null, and before any swipe it is 0.
        /// </summary>
        public int ItemIndex { get; set; }

        #endregion

        #region Constructors

        public CustomFieldsListViewModel(IConnectionService connectionService, INavigationService navigationService, IDialogService dialogService, ISettingsService settingService, ICustomFieldService customFieldService)
            : base(connectionService, navigationService, dialogService, settingService)
        {
            CustomField = new InfiniteScrollCollection<CustomField>();
            _customFieldService = customFieldService;
            // Unsubscribing first keeps this instance registered at most once per message; either
            // message reloads page 1 and ignores the CustomField it carries.
            MessagingCenter.Unsubscribe<CustomFieldFormViewModel, CustomField>(this, "AddCustomField");
            MessagingCenter.Subscribe<CustomFieldFormViewModel, CustomField>(this, "AddCustomField", async (sender, arg) =>
            {
                await GetCustomField();
            });

            MessagingCenter.Unsubscribe<CustomFieldFormViewModel, CustomField>(this, "UpdateCustomField");
            MessagingCenter.Subscribe<CustomFieldFormViewModel, CustomField>(this, "UpdateCustomField", async (sender, arg) =>
            {
                await GetCustomField();
            });

            // The first load is not awaited, so the constructor finishes before any data arrives.
            GetCustomField().ConfigureAwait(true);
            // CanLoadMoreItems serves as the command's can-execute check.
            LoadMoreItemsCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);
            RefreshCommand = new Command<object>(OnRefreshCommand);


        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Expression-bodied command properties build a new Command each time they are read.
        /// </summary>
        public ICommand AddCommand => new Command(OnAddCustomField);
        public Command<object> RefreshCommand { get; set; }

        public ICommand DeleteCommand => new Command<object>(OnDeleteCustomField);

        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);

        public Command<object> LoadMoreItemsCommand { get; set; }

        public ICommand FilterCommand => new Command(async () => { await GetCustomField(); });
        public ICommand CustomFieldTappedCommand => new Command<ItemTappedEventArgs>(OnCustomFieldTapped);

        #endregion



        /// <summary>
        /// Shows a loading dialog and sets the busy flag while navigating to AccessMessageViewModel
        /// with the string "CustomField"; the tapped item itself is not passed.
        /// </summary>
        private async void OnCustomFieldTapped(ItemTappedEventArgs e)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                await _navigationService.NavigateToAsync<AccessMessageViewModel>("CustomField");
                IsBusy = false;
                dlg.Hide();
            }
        }


        private async void OnDeleteCustomField(object obj)
        {

            // Looks among the loaded items for the one whose Id equals ItemIndex; nothing happens
            // for -1 or for an Id that is not in the list.
            if (ItemIndex != -1)
            {
                var selectedRecord = CustomField.FirstOrDefault(a => a.Id == ItemIndex);
                if (selectedRecord != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        var response = await _customFieldService.DeleteCustomField(selectedRecord.Id);
                        // Only 204 No Content counts as success and triggers a reload of page 1;
                        // any other status leaves the list unchanged.
                        if (response.StatusCode == HttpStatusCode.NoContent)
                        {
                            await GetCustomField();
                            _dialogService.ShowToast("CustomField has been deleted successfully.");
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
        private void OnSwipe(SwipingEventArgs e)
        {

            if (e != null)
            {
                ItemIndex = ((CustomField)e.ItemData).Id;
            }
            else
            {
                ItemIndex = -1;
            }
        }
        private async void OnRefreshCommand(object obj)
        {
            var sfpulltorefresh = obj as SfPullToRefresh;
            // If filter was not already empty, the setter also starts GetCustomField, so that load
            // runs alongside the direct GetCustomFieldData call below.
            filter = string.Empty;

            // The pull-to-refresh indicator is switched on only after a one-second pause and
            // cleared when the load ends; the parameter must be the SfPullToRefresh control.
            await Task.Delay(1000);
            sfpulltorefresh.IsRefreshing = true;
            await GetCustomFieldData();
            sfpulltorefresh.IsRefreshing = false;
        }

        private async void OnAddCustomField()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                // Adding goes to the same AccessMessageViewModel target, with the same string
                // argument, as tapping an item.
                await _navigationService.NavigateToAsync<AccessMessageViewModel>("CustomField");
                IsBusy = false;
                dlg.Hide();

            }
        }

        private async Task GetCustomField()
        {
            // Each call waits a second before loading, so the reload lags the change that caused
            // it by at least that long.
            await Task.Delay(1000);

            // The loading dialog is disposed when the using block ends, whether the load finishes
            // or throws.
            using (_dialogService.Loading("Loading"))
            {
                await GetCustomFieldData();
            }
        }

        private async Task GetCustomFieldData()
        {
            var sentFilter = filter;
            // Always asks for page 1 with the "Name" order and the false flag, then reorders the
            // returned page by Id on the client before it replaces the list.
            var response = await _customFieldService.GetAllCustomFieldPaginated(1, PageSize, OrderBy, false, filter);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;
            TotalRecordCount = response.RecordCount;
            NoRecordExist = TotalRecordCount == 0;
            // Clearing and refilling replaces everything loaded so far, including pages appended
            // by LoadMoreItems.
            CustomField.Clear();
            CustomField.AddRange(response?.ModelList?.OrderBy(x => x.Id));
        }


        private bool CanLoadMoreItems(object obj)
        {
            // For example, 15 loaded of 40 total returns true; 40 of 40 returns false.
            if (CustomField.Count < TotalRecordCount) // Check for total record count here
            {
                return true;
            }
            return false;
        }
        private async void LoadMoreItems(object obj)
        {
            // The parameter must be the SfListView; its busy flag is set for the duration of the
            // fetch.
            var listview = obj as SfListView;
            listview.IsBusy = true;
            // The page number follows the loaded count: with 30 items and PageSize 15, 30 / 15 + 1
            // gives page 3.
            var currentPage = CustomField.Count / PageSize + 1;
            var response = await _customFieldService.GetAllCustomFieldPaginated(currentPage, PageSize, OrderBy, false, filter);
            // A null reply or list appends nothing; appended items keep the server's order, unlike
            // the Id-sorted first page.
            if (response?.ModelList != null)
            {
                CustomField.AddRange(response.ModelList);
            }
            listview.IsBusy = false;
        }
    }
}
