/*
 * Backs a paged, filterable list of customer categories. The first page is fetched through the
 * category service when the view model is created, when the filter changes, when the filter
 * command runs, or when the form view model announces an add or update; further pages are appended
 * as the list scrolls. The number of loaded items, compared with the record count from the last
 * first-page reply, decides whether more pages exist and which page to request next. A swipe
 * stores the swiped item's Id in ItemIndex, and the delete command reads it, so a delete acts on
 * the last swiped row. Tapping an item or running the add command opens the form view model, with
 * the tapped category or with nothing.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using LorroTix.Models;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using System.Net;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using System.Linq;

namespace LorroTix.ViewModels
{
    public class CustomerCategoryListViewModel : ViewModelBase
    {
        /// <summary>
        /// Used as the page size in every request and as the divisor that picks the next page
        /// number in LoadMoreItems.
        /// </summary>
        private const int PageSize = 10;
        private const string OrderBy = "Name";
        private const bool ascSorting = false;
        /// <summary>
        /// Record count from the last first-page reply; CanLoadMoreItems compares the loaded count
        /// against it.
        /// </summary>
        private int TotalRecordCount;
        private readonly ICustomerCategoryService _customerCategoryService;

        /// <summary>
        /// Holds the Id of the last swiped category, not a list position; -1 means nothing is
        /// selected for deletion.
        /// </summary>
        public int ItemIndex { get; set; }


        public InfiniteScrollCollection<CustomerCategory> CustomerCategory { get; }

        public CustomerCategoryListViewModel(IConnectionService connectionService,
                                       INavigationService navigationService,
                                       IDialogService dialogService,
                                       ISettingsService settingService,
                                       ICustomerCategoryService customerCategoryService) :
                                base(connectionService, navigationService, dialogService, settingService)
        {
            _customerCategoryService = customerCategoryService;
            // Unsubscribing before subscribing keeps this instance from holding the handler twice;
            // either message reloads the first page.
            MessagingCenter.Unsubscribe<CustomerCategoryFormViewModel, CustomerCategory>(this, "AddCustomerCategory");
            MessagingCenter.Subscribe<CustomerCategoryFormViewModel, CustomerCategory>(this, "AddCustomerCategory", async (sender, arg) => { await GetCustomerCategory(); });

            MessagingCenter.Unsubscribe<CustomerCategoryFormViewModel, CustomerCategory>(this, "UpdateCustomerCategory");
            MessagingCenter.Subscribe<CustomerCategoryFormViewModel, CustomerCategory>(this, "UpdateCustomerCategory", async (sender, arg) => { await GetCustomerCategory(); });

            CustomerCategory = new InfiniteScrollCollection<CustomerCategory>();
            // The first load is started without being awaited, so the constructor returns at once.
            _ = GetCustomerCategory().ConfigureAwait(true);
            LoadMoreItemsCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);
            RefreshCommand = new Command<object>(OnRefreshCommand);
        }

        private string _filter = string.Empty;
        public string filter
        {
            get { return _filter; }
            set
            {
                // Only an actual change of value starts a new first-page search.
                if (SetProperty(ref _filter, value))
                    _ = GetCustomerCategory().ConfigureAwait(true); ;
            }
        }

        #region Command

        public ICommand AddCommand => new Command(OnAddCustomerCategory);
        public Command<object> RefreshCommand { get; set; }
        public ICommand DeleteCommand => new Command<object>(OnDeleteCustomerCategory);
        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);
        public Command<object> LoadMoreItemsCommand { get; set; }
        public ICommand FilterCommand => new Command(async () => await GetCustomerCategory());

        #endregion

        #region Method

        public ICommand CustomerCategoryTappedCommand => new Command<Syncfusion.ListView.XForms.ItemTappedEventArgs>(OnCustomerCategoryTapped);

        private async void OnCustomerCategoryTapped(Syncfusion.ListView.XForms.ItemTappedEventArgs selectedCustomerCategory)
        {
            using (IProgressDialog dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                await _navigationService.NavigateToAsync<CustomerCategoryFormViewModel>(selectedCustomerCategory?.ItemData as CustomerCategory);
                IsBusy = false;
                dlg.Hide();
            }
        }

        private async void OnAddCustomerCategory()
        {
            using (_dialogService.Loading("Loading"))
            {
                IsBusy = true;
                await _navigationService.NavigateToAsync<CustomerCategoryFormViewModel>();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Waits one second, then keeps a loading dialog open while the first page is read.
        /// </summary>
        private async Task GetCustomerCategory()
        {
            await Task.Delay(1000);
            using (_dialogService.Loading("Loading"))
            {
                await GetCustomerCategoryData();
            }
        }

        private async Task GetCustomerCategoryData()
        {
                IsBusy = true;
                var sentFilter = filter;
                // Always requests page 1, so each reload replaces the list rather than appending
                // to it; the service is asked to sort by Name with ascSorting false.
                var response = await _customerCategoryService.GetAllCustomerCategory(1, PageSize, OrderBy, ascSorting, filter);
                // A reply for a filter that has changed since is dropped; the search for the new
                // filter fills the list.
                if (sentFilter != filter) return;

            try
            {
                // A Forbidden reply shows the server's error and leaves the list and
                // TotalRecordCount unchanged.
                if (response.StatusCode == HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(response.ResponseError);
                }
                else
                {
                    TotalRecordCount = response.RecordCount;
                    NoRecordExist = TotalRecordCount == 0;
                    CustomerCategory.Clear();
                    // The page is reordered locally by Id after the service's own sort.
                    CustomerCategory.AddRange(response?.ModelList?.OrderBy(x => x.Id));
                }
            }
            catch (Exception)
            {

            }
                IsBusy = false;
        }

        private async void OnDeleteCustomerCategory(object obj)
        {
            if (ItemIndex != -1)
            {
                // ItemIndex is matched against Id, so the category must already be in the loaded
                // pages for the delete to proceed.
                var category = CustomerCategory.FirstOrDefault(a => a.Id == ItemIndex);
                if (category != null)
                {
                    using (IProgressDialog dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        var response = await _customerCategoryService.DeleteCustomerCategory(category.Id);
                        // Only NoContent counts as success; the list is then reloaded from page 1,
                        // and any other status shows the in-use message.
                        if(response.StatusCode == HttpStatusCode.NoContent)
                        {
                            await GetCustomerCategory();
                            _dialogService.ShowToast("Customer category has been deleted successfully.");
                        }
                        else
                            _dialogService.ShowToast("Unable to delete, data is in use.");



                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }
        }

        private async void OnSwipe(SwipingEventArgs e)
        {
            // A null event resets the selection, so a later delete does nothing.
            if (e != null)
                ItemIndex = ((CustomerCategory)e.ItemData).Id;
            else
                ItemIndex = -1;
        }

        private async void OnRefreshCommand(object obj)
        {
            SfPullToRefresh sfpulltorefresh = obj as SfPullToRefresh;
            // When SetProperty reports a change, the filter setter also starts its own reload
            // alongside the direct fetch below.
            filter = string.Empty;
            await Task.Delay(1000);
            sfpulltorefresh.IsRefreshing = true;
            // Calls the data method directly, so the pull-to-refresh spinner stands in for the
            // loading dialog that GetCustomerCategory would show.
            await GetCustomerCategoryData();
            sfpulltorefresh.IsRefreshing = false;
        }

        private bool CanLoadMoreItems(object obj)
        {
            // Example: with 25 records reported and 20 loaded, this returns true; once all 25 are
            // loaded, it returns false and scrolling stops requesting pages.
            if (CustomerCategory.Count < TotalRecordCount)
            {
                return true;
            }

            return false;
        }
        private async void LoadMoreItems(object obj)
        {
            SfListView listview = obj as SfListView;
            listview.IsBusy = true;
            // Example: with 20 items loaded and PageSize 10, 20 / 10 + 1 requests page 3; integer
            // division gives the right page only when the loaded count is a multiple of PageSize.
            var page = CustomerCategory.Count / PageSize + 1;
            var response = await _customerCategoryService.GetAllCustomerCategory(page, PageSize, OrderBy, ascSorting, filter);
            try
            {
                if (response.StatusCode == HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(response.ResponseError);
                }
                else if (response?.ModelList != null)
                {
                    // New items go after the existing ones, sorted by Id within this page only.
                    CustomerCategory.AddRange(response.ModelList.OrderBy(x => x.Id));
                }
            }
            catch (Exception)
            {

            }

            // The list view's busy flag is cleared whatever the reply contained.
            listview.IsBusy = false;
        }

        #endregion
    }
}
