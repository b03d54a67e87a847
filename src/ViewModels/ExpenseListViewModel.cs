/*
 * Keeps a paged, searchable list of expenses for a list screen. Page one (PageSize records) is
 * fetched from the expense service at construction, when the filter text changes, on the filter
 * command, on pull-to-refresh, and when an ExpensePostViewModel sends one of six messages.
 * GetExpense waits a second and shows a loading dialog around GetExpenseData, which replaces the
 * whole collection with page one and stores the server's total count. LoadMoreItems appends later
 * pages while CanLoadMoreItems sees fewer items than that total. A swipe stores the swiped
 * expense's Id in ItemIndex, and the delete command uses that Id to pick the record.
 */
using Acr.UserDialogs;
using System;
using System.Linq;
using System.Net;
using System.Windows.Input;
using Xamarin.Forms;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using Xamarin.Forms.Extended;
using LorroTix.Constants;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace LorroTix.ViewModels
{
    class ExpenseListViewModel : ViewModelBase
    {
        /// <summary>
        /// Search text sent with every page request; it starts empty, so the first fetch is
        /// unfiltered.
        /// </summary>
        private string _filter = string.Empty;
        private const int PageSize = 10;
        private const string OrderBy = "Date";
        private const bool ascSorting = false;
        /// <summary>
        /// Total matching records reported by the last page-one fetch. It is not changed by
        /// LoadMoreItems and is compared against Expense.Count to decide whether more pages exist.
        /// </summary>
        private int TotalRecordCount;
        private readonly IExpenseService _expenseService;
        /// <summary>
        /// Bound collection: cleared and refilled by GetExpenseData, appended to by LoadMoreItems.
        /// </summary>
        public InfiniteScrollCollection<Expense> Expense { get; }
        public string filter
        {
            get => _filter;
            set
            {
                // SetProperty returns false for an equal value, so only a real change fetches. The
                // task is not awaited, so the setter returns before the new list arrives.
                if (SetProperty(ref _filter, value))
                {
                    GetExpense().ConfigureAwait(true);
                }
            }
        }
        /// <summary>
        /// Holds the Id of the last swiped expense, not its position in the list, or -1 when the
        /// swipe event had no arguments.
        /// </summary>
        public int ItemIndex { get; set; }
        #region Constructor
        public ExpenseListViewModel(IConnectionService connectionService, INavigationService navigationService,
                                  IDialogService dialogService, ISettingsService settingService, IExpenseService expenseService) : base(connectionService, navigationService, dialogService, settingService)
        {
            _expenseService = expenseService;

            //To unsubscribe
            MessagingCenter.Unsubscribe<ExpensePostViewModel, Expense>(this, MessagingConstants.AddExpense);
            // Unsubscribing first keeps this instance from holding two handlers for the same
            // message. Every one of these six messages just reloads page one with the current
            // filter.
            MessagingCenter.Subscribe<ExpensePostViewModel, Expense>(this, MessagingConstants.AddExpense, async (sender, arg) =>
            {
                await GetExpense();
            });
            MessagingCenter.Unsubscribe<ExpensePostViewModel, Expense>(this, MessagingConstants.UpdateExpense);
            MessagingCenter.Subscribe<ExpensePostViewModel, Expense>(this, MessagingConstants.UpdateExpense, async (sender, arg) =>
            {
                await GetExpense();
            });

            MessagingCenter.Unsubscribe<ExpensePostViewModel, Expense>(this, "ReviseCustomerPayment");
            MessagingCenter.Subscribe<ExpensePostViewModel, Expense>(this, "ReviseCustomerPayment", async (sender, arg) =>
            {
                await GetExpense();
            });

            MessagingCenter.Unsubscribe<ExpensePostViewModel, Expense>(this, "MarkAsPendingExpense");
            MessagingCenter.Subscribe<ExpensePostViewModel, Expense>(this, "MarkAsPendingExpense", async (sender, arg) =>
            {
                await GetExpense();
            });

            MessagingCenter.Unsubscribe<ExpensePostViewModel, Expense>(this, "MarkAsApprovedExpense");
            MessagingCenter.Subscribe<ExpensePostViewModel, Expense>(this, "MarkAsApprovedExpense", async (sender, arg) =>
            {
                await GetExpense();
            });

            MessagingCenter.Unsubscribe<ExpensePostViewModel, Expense>(this, "MarkAsVoidExpense");
            MessagingCenter.Subscribe<ExpensePostViewModel, Expense>(this, "MarkAsVoidExpense", async (sender, arg) =>
            {
                await GetExpense();
            });

            // Created before the first GetExpense call, which clears and fills it.
            Expense = new InfiniteScrollCollection<Expense>();

            _expenseService = expenseService;

            // GetExpense begins with a one-second delay, so the constructor assigns the commands
            // below before the fetch continues.
            GetExpense().ConfigureAwait(true);
            LoadMoreItemsCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);
            RefreshCommand = new Command<object>(OnRefreshCommand);
        }
        #endregion
        #region Commands
        /// <summary>
        /// Each read of these expression-bodied properties builds a new Command.
        /// </summary>
        public ICommand FilterCommand => new Command(async () => await GetExpense());
        public ICommand AddCommand => new Command(OnAddExpense);
        public ICommand ExpenseTappedCommand => new Command<ItemTappedEventArgs>(OnExpenseTapped);
        public Command<object> RefreshCommand { get; set; }
        public ICommand DeleteCommand => new Command<object>(OnDeleteExpense);
        public Command<object> LoadMoreItemsCommand { get; set; }
        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);
        #endregion

        #region Methods
        private async void OnExpenseTapped(ItemTappedEventArgs selectedExpense)
        {
            // The using block disposes the dialog even if navigation throws, in which case the
            // Hide and IsBusy reset below are skipped.
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                // The tapped item's data is cast to Expense and passed to the post screen as its
                // navigation parameter.
                await _navigationService.NavigateToAsync<ExpensePostViewModel>((Expense)selectedExpense.ItemData);
                IsBusy = false;
                dlg.Hide();
            }
        }

        private async void OnAddExpense()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                // No parameter is passed here, unlike a tap, so the post screen opens without an
                // existing expense.
                await _navigationService.NavigateToAsync<ExpensePostViewModel>();
                IsBusy = false;
                dlg.Hide();
            }
        }
        private async System.Threading.Tasks.Task GetExpense()
        {
            // Every reload waits one second first, including those started by filter changes; each
            // call still sends its own request.
            await System.Threading.Tasks.Task.Delay(1000);
            using (_dialogService.Loading("Loading"))
            {
                await GetExpenseData();
            }
        }

        private async System.Threading.Tasks.Task GetExpenseData()
        {
            IsBusy = true;
            // If the reply is dropped by the check below, IsBusy stays set until the fetch for the
            // newer filter finishes.
            var sentFilter = filter;
            var data = await _expenseService.GetAllExpense(1, PageSize, OrderBy, ascSorting, filter);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;
            //Check if authentication token has expired
            try
            {
                // A 403 reply shows the server's error text as a toast and leaves the current list
                // and count untouched.
                if (data.StatusCode == HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(data.ResponseError);
                }
                else
                {
                    TotalRecordCount = data.RecordCount;
                    // The empty-state flag follows the server's total, not the number of items
                    // received.
                    NoRecordExist = TotalRecordCount == 0;
                    Expense.Clear();
                    // Items are sorted by Date descending on the client, matching the Date,
                    // descending order requested from the server.
                    Expense.AddRange(data?.ModelList?.OrderByDescending(x => x.Date));
                }
            }
            catch(Exception ex)
            {
            }
            IsBusy = false;
        }

        private async void OnDeleteExpense(object obj)
        {
            // -1 means no swipe target. The lookup searches only loaded items by Id, so nothing
            // happens if a reload has already removed that record.
            if (ItemIndex != -1)
            {
                var itemToRemove = Expense.FirstOrDefault(a => a.Id == ItemIndex);
                if (itemToRemove != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        var result = await _expenseService.DeleteExpense(itemToRemove.Id);
                        // Only 204 No Content counts as success: the list is then reloaded from
                        // page one before the toast. Any other status shows the in-use message.
                        if (result.StatusCode == System.Net.HttpStatusCode.NoContent)
                        {
                            await GetExpense();
                            _dialogService.ShowToast("Expense has been deleted successfully.");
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
            // A null event clears the target to -1, so a later delete does nothing.
            if (e != null)
                ItemIndex = ((Expense)e.ItemData).Id;
            else
                ItemIndex = -1;
        }
        private async void OnRefreshCommand(object obj)
        {
            var lstview = obj as SfPullToRefresh;
            // If the filter was not empty, this assignment starts a reload through the setter as
            // well as the GetExpenseData call below.
            filter = string.Empty;
            await System.Threading.Tasks.Task.Delay(1000);
            // The pull-to-refresh spinner stays on only for the direct fetch below.
            lstview.IsRefreshing = true;
            await GetExpenseData();
            lstview.IsRefreshing = false;
        }
        private bool CanLoadMoreItems(object obj)
        {
            // With TotalRecordCount 25, 20 loaded items return true and 25 return false. Before
            // the first fetch both values are 0, so nothing loads.
            if (Expense.Count < TotalRecordCount)
            {
                return true;
            }
            return false;
        }

        private async void LoadMoreItems(object obj)
        {
            var listview = obj as SfListView;
            listview.IsBusy = true;

            //here PageSize amount of each loaded data
            int CurrentPageCountNumber = (Expense.Count / PageSize) + 1;

            // This request uses the current filter, but no check compares it with the filter at
            // send time, unlike GetExpenseData.
            var response = await _expenseService.GetAllExpense(CurrentPageCountNumber, PageSize, OrderBy, ascSorting, filter);

            //Check if authentication token has expired
            try
            {
                if (response.StatusCode == HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(response.ResponseError);
                }
                else if (response?.ModelList != null)
                {
                    // Each appended page is sorted by date on its own, so order holds across pages
                    // only as far as the server's paging order does.
                    Expense.AddRange(response.ModelList.OrderByDescending(x => x.Date));
                }
            }
            catch (Exception ex)
            {
            }

            // Resetting the list view's busy flag ends its load-more indicator after the response
            // has been handled.
            listview.IsBusy = false;
        }
        #endregion
    }
}
