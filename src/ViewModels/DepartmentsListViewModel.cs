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
    /// Departments ViewModel
    /// </summary>
    public class DepartmentsListViewModel : ViewModelBase
    {
        #region Constants

        /// <summary>
        /// Also sets the page size used to work out the next page number in LoadMoreItems.
        /// </summary>
        private const int PageSize = 15;
        private const string OrderBy = "Name";
        /// <summary>
        /// Passed to the service as "ascending"; false asks for Name in descending order.
        /// </summary>
        private const bool ascSorting = false; // To sort ascending or descending

        #endregion

        #region Fields

        private readonly IDepartmentsService _departmentsService;
        /// <summary>
        /// Server-side count of all departments matching the filter. CanLoadMoreItems compares the
        /// loaded count against it.
        /// </summary>
        private int TotalRecordCount;
        private string _filter = string.Empty;

        #endregion

        #region Constructor

        public DepartmentsListViewModel(IConnectionService connectionService, INavigationService navigationService,
           IDialogService dialogService, ISettingsService settingService, IDepartmentsService departmentsService) : base(connectionService, navigationService, dialogService, settingService)
        {
            _departmentsService = departmentsService;
            // Unsubscribing first keeps this instance to one handler per message.
            MessagingCenter.Unsubscribe<DepartmentFormViewModel, Department>(this, "AddDepartment");
            // Both add and update ignore the payload and reload from page 1 with the current
            // filter.
            MessagingCenter.Subscribe<DepartmentFormViewModel, Department>(this, "AddDepartment", async (_, arg) =>
            {
                await GetDepartment();
            });
            MessagingCenter.Unsubscribe<DepartmentFormViewModel, Department>(this, "UpdateDepartment");
            MessagingCenter.Subscribe<DepartmentFormViewModel, Department>(this, "UpdateDepartment", async (_, arg) =>
            {
                await GetDepartment();
            });
            // The collection must exist before the first load starts, because the load clears and
            // fills it.
            Departments = new InfiniteScrollCollection<Department>();
            // Not awaited, so the constructor returns at once. The list fills after the 1 second
            // delay in GetDepartment.
            GetDepartment().ConfigureAwait(true);
            LoadMoreItemsCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);
            RefreshCommand = new Command<object>(OnRefreshCommand);
        }

        #endregion

        #region Properties

        public int ItemIndex { get; set; }
        public InfiniteScrollCollection<Department> Departments { get; }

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
                    GetDepartment().ConfigureAwait(true);
                }
            }
        }

        #endregion

        #region Commands

        public ICommand AddCommand => new Command(OnAddDepartment);
        public Command<object> RefreshCommand { get; set; }
        public ICommand DeleteCommand => new Command<object>(OnDeleteDepartments);

        /// <summary>For swipe to delete, to assign the seleced item index</summary>
        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);
        public Command<object> LoadMoreItemsCommand { get; set; }
        public ICommand FilterCommand => new Command(async () =>
        {
            await GetDepartment();
        });

        /// <summary>Department Tapped(OnItemTapped) command for invoking user navigation.</summary>
        public ICommand DepartmentTappedCommand => new Command<ItemTappedEventArgs>(OnDepartmentTapped);
        #endregion

        #region Methods

        /// <summary>Navigating to the access message page when an item is tapped.</summary>
        private async void OnDepartmentTapped(ItemTappedEventArgs e)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                // Both tapping and adding go to the same access message page, with the screen name
                // as parameter.
                await _navigationService.NavigateToAsync<AccessMessageViewModel>("Departments");
                IsBusy = false;
                dlg.Hide();
            }
        }

        /// <summary>Navigating to the access message page when adding a department.</summary>
        private async void OnAddDepartment()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                await _navigationService.NavigateToAsync<AccessMessageViewModel>("Departments");
                IsBusy = false;
                dlg.Hide();
            }
        }

        /// <summary>To get the data from the pagination querying service, searching.</summary>
        private async Task GetDepartment()
        {
            // Every search load waits 1 second, including reloads triggered by messages and
            // deletes.
            await Task.Delay(1000);
            // The loading dialog covers only the fetch, not the preceding delay.
            using (_dialogService.Loading("Loading"))
            {
                await GetDepartmentsData();
            }
        }

        /// <summary>To get the data from the pagination querying service.</summary>
        private async Task GetDepartmentsData()
        {
            var sentFilter = filter;
            var DepartmentsDetails = await _departmentsService.GetAllDepartment(1, PageSize, OrderBy, ascSorting, filter);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;

            // NoRecordExist is used to show the no record label in the list, when no record is found.
            NoRecordExist = (TotalRecordCount = DepartmentsDetails.RecordCount) == 0;
            // Clearing before adding makes each search replace the list and restart at page 1.
            Departments.Clear();
            // The first page is re-sorted by Id ascending here, whatever order the server used for
            // Name. Pages from LoadMoreItems are appended as returned.
            Departments.AddRange(DepartmentsDetails?.ModelList?.OrderBy((arg) => arg.Id));
        }

        /// <summary>Deleting the selected record, when users swipe the record and use DeleteCommand.</summary>
        private async void OnDeleteDepartments(object obj)
        {
            // ItemIndex holds the swiped department's Id, not its position. -1 means nothing is
            // selected.
            int DepartmentIndex = ItemIndex;
            if (DepartmentIndex != -1)
            {
                // If the item is no longer in the loaded list, nothing is deleted.
                var id = Departments.FirstOrDefault(a => a.Id == DepartmentIndex);
                if (id != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        var response = await _departmentsService.DeleteDepartments(id.Id);
                        // Only 204 NoContent counts as success. Any other status shows the in-use
                        // message.
                        if (response.StatusCode == HttpStatusCode.NoContent)
                        {
                            // Reloading from page 1 keeps TotalRecordCount and the page arithmetic
                            // consistent after a removal.
                            await GetDepartment();
                            _dialogService.ShowToast("Department has been deleted successfully.");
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
        private void OnSwipe(SwipingEventArgs e)
        {
            if (e != null)
            {
                var model = e.ItemData as Department;
                ItemIndex = model.Id;
            }
            else
                ItemIndex = -1;
        }

        private async void OnRefreshCommand(object obj)
        {
            SfPullToRefresh sfpulltorefresh = obj as SfPullToRefresh;
            // If the filter was not already empty, this assignment also starts GetDepartment
            // through the setter.
            filter = string.Empty;
            await Task.Delay(1000);
            sfpulltorefresh.IsRefreshing = true;
            await GetDepartmentsData();
            sfpulltorefresh.IsRefreshing = false;
        }

        /// <summary>To validate whether InfiniteScrollCollection has loaded all available records, and is used for pagination querying service</summary>
        private bool CanLoadMoreItems(object obj)
        {
            // False once every matching department is loaded, or when none exist.
            if (Departments.Count < TotalRecordCount)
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
            // Pages are 1-based. For example, 30 loaded items / 15 + 1 gives page 3.
            var pageNumber = (Departments.Count / PageSize) + 1;

            //GetDepartments
            var DepartmentsDetails = await _departmentsService.GetAllDepartment(pageNumber, PageSize, OrderBy, ascSorting, filter);
            // A null page leaves the list as it is.
            if (DepartmentsDetails?.ModelList != null)
            {
                Departments.AddRange(DepartmentsDetails.ModelList);
            }

            sflistview.IsBusy = false;
        }

        #endregion
    }
}
