/*
 * Keeps a paged, filterable list of employees for a list view and handles swipe-delete,
 * pull-to-refresh, add and tap actions. GetEmployees waits a second and then calls
 * GetEmployeesData, which fetches page one for the current filter and replaces the list.
 * LoadMoreItems appends later pages while the list holds fewer items than TotalRecordCount from
 * the last page-one reply. Changing the filter, the filter command, a delete and the add and
 * update messages all reload page one. A swipe stores the employee Id in ItemIndex, and a delete
 * acts on that Id.
 */
using Acr.UserDialogs;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace LorroTix.ViewModels
{
    public class EmployeesListViewModel: ViewModelBase
    {
        /// <summary>
        /// Used by both the page-one load and LoadMoreItems, which also derives its page number
        /// from it.
        /// </summary>
        private const int PageSize = 15;
        private const string OrderBy = "Name";
        private const bool ascSorting = false;
        /// <summary>
        /// Set only from a page-one reply; CanLoadMoreItems compares the list count against it.
        /// </summary>
        private int TotalRecordCount;
        private readonly IEmployeesService _employeesService;

        public InfiniteScrollCollection<Employees> Employees { get; }
        private String _filter = String.Empty;

        public string filter
        {
            get => _filter;
            set
            {
                if (SetProperty(ref _filter, value))
                {
                   // The reload is started without being awaited, so the setter returns before the
                   // list changes.
                   GetEmployees().ConfigureAwait(true);
                }
            }
        }
        public int ItemIndex { get; set; }
        #region constructor
        public EmployeesListViewModel(IConnectionService connectionService, INavigationService navigationService, IDialogService dialogService, ISettingsService settingService, IEmployeesService employeesService) : base(connectionService, navigationService, dialogService, settingService)
        {
            Employees = new InfiniteScrollCollection<Employees>();
            _employeesService = employeesService;

            // Removing this instance's handler first keeps one handler per message if subscribing
            // runs again for the same instance.
            MessagingCenter.Unsubscribe<EmployeesFormViewModel, Models.Employees>(this, "AddEmployee");
            MessagingCenter.Subscribe<EmployeesFormViewModel, Models.Employees>(this, "AddEmployee", async (sender, arg) =>
            {
                await GetEmployees();
            });

            MessagingCenter.Unsubscribe<EmployeesFormViewModel, Models.Employees>(this, "UpdateEmployee");
            MessagingCenter.Subscribe<EmployeesFormViewModel, Models.Employees>(this, "UpdateEmployee", async (sender, arg) =>
            {
                await GetEmployees();
            });

            // The first load is started but not awaited, so the list is still empty when the
            // constructor returns.
            GetEmployees().ConfigureAwait(true);

            LoadMoreItemsCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);
            RefreshCommand = new Command<object>(OnRefreshCommand);
        }
        #endregion
        #region command
        /// <summary>
        /// These properties are expression-bodied, so each read of them builds a new Command.
        /// </summary>
        public ICommand AddCommand => new Command(OnAddEmployees);
        public Command<object> RefreshCommand { get; set; }
        public ICommand DeleteCommand => new Command<object>(OnDeleteEmployees);
        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);
        public Command<object> LoadMoreItemsCommand { get; set; }
        public ICommand FilterCommand => new Command(async () =>
        {
           await GetEmployees();
        });
        public ICommand EmployeesTappedCommand => new Command<Syncfusion.ListView.XForms.ItemTappedEventArgs>(OnEmployeesTapped);

        private async void OnEmployeesTapped(Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                // Tapping an item and the add command both open AccessMessageViewModel with
                // "Employees" as the parameter; the tapped item is not passed on.
                await _navigationService.NavigateToAsync<AccessMessageViewModel>("Employees");
                IsBusy = false;
                dlg.Hide();
            }
        }

        private async void OnDeleteEmployees(object obj)
        {
            // OnSwipe stores -1 when it gets no event data; ItemIndex holds an employee Id, not a
            // list position.
            if (ItemIndex != -1)
            {

                var selectedItem = Employees.FirstOrDefault(a => a.Id == ItemIndex);
                if (selectedItem != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;

                        var result = await _employeesService.DeleteEmployees(selectedItem.Id);
                        // Only 204 No Content counts as success; any other status leaves the list
                        // unchanged and shows the in-use toast.
                        if (result.StatusCode == HttpStatusCode.NoContent)
                        {
                            await GetEmployees();
                            _dialogService.ShowToast("Employee has been deleted successfully.");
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
                // The cast requires ItemData to be an Employees instance.
                var employee = (LorroTix.Models.Employees)e.ItemData;

                ItemIndex = employee.Id;

            }
            else
            {
                ItemIndex = -1;
            }
        }

        private async void OnRefreshCommand(object obj)
        {
            var pullToRefresh = obj as SfPullToRefresh;
            // This assignment goes through the filter setter, which starts its own reload when
            // SetProperty reports a change, in addition to the fetch below.
            filter = string.Empty;
            await Task.Delay(1000);
            pullToRefresh.IsRefreshing = true;
           
           await GetEmployeesData();
           
            pullToRefresh.IsRefreshing = false;
        }

        private async void OnAddEmployees()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                await _navigationService.NavigateToAsync<AccessMessageViewModel>("Employees");
                IsBusy = false;
                dlg.Hide();
            }
        }
        #endregion
        #region method
        private async Task GetEmployees()
        {
            // Every reload through this method waits one second before it fetches.
            await Task.Delay(1000);

                using (var dlg = _dialogService.Loading("Loading"))
                {
                    await GetEmployeesData();
                }
        }
        private async Task GetEmployeesData()
        {

            var sentFilter = filter;
            var item = await _employeesService.GetAllEmployees(1, PageSize, OrderBy, false, filter);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;
            // This total drives CanLoadMoreItems, and a total of zero sets NoRecordExist.
            TotalRecordCount = item.RecordCount;
            NoRecordExist = TotalRecordCount == 0;
            Employees.Clear();
            if (item?.ModelList != null)
                Employees.AddRange(item.ModelList.OrderBy(x => x.Id));
        }

        private bool CanLoadMoreItems(object obj)
        {
            // With 40 records, 15 loaded gives true and 40 loaded gives false, which stops further
            // paging.
            if (Employees.Count < TotalRecordCount)
                return true;
            return false;
        }

        private async void LoadMoreItems(object obj)
        {
            var listview = obj as SfListView;
            listview.IsBusy = true;
            // With 15 items loaded this requests page 2; with 30 loaded it requests page 3.
            var pageNumber = (Employees.Count / PageSize) + 1;
            var item = await _employeesService.GetAllEmployees(pageNumber, PageSize, OrderBy, false, filter);

            if (item?.ModelList != null)
                Employees.AddRange(item?.ModelList);
            listview.IsBusy = false;
        }
        #endregion
    }
}
