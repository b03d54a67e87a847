/*
 * Keeps a paged, filterable list of bank deposits from the bank-deposit service, loading the first
 * page when the view model is built and appending pages as the list view scrolls. A filter change,
 * the filter command and a successful delete reload the first page through GetBankDeposit. Tapping
 * a row and the add command both open the access-message page with a title rather than a deposit
 * form. Swiping stores the row's Id in ItemIndex, which the delete command then looks up among the
 * loaded rows.
 */
using Acr.UserDialogs;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace LorroTix.ViewModels
{
    class BankDepositListViewModel : ViewModelBase
    {
        private string _filter = string.Empty;
        public string filter
        {
            get { return _filter; }
            // A reload starts only when SetProperty reports a change, and it is not awaited, so
            // the setter returns before any data arrives.
            set { if (SetProperty(ref _filter, value)) { GetBankDeposit().ConfigureAwait(true); }  }
        }

        /// <summary>
        /// Total set by each first-page load, which CanLoadMoreItems compares with the number of
        /// loaded rows.
        /// </summary>
        private int TotalRecordCount;
        const int PageSize = 10;
        /// <summary>
        /// Pages are requested ordered by Date. The first page is also sorted by Date descending on
        /// the client.
        /// </summary>
        const string OrderBy = "Date";
        const bool ascSorting = false;

        private readonly IBankDepositService _BankDepositService;
        public InfiniteScrollCollection<BankDeposit> BankDeposit { get; }

        public BankDepositListViewModel(IConnectionService connectionService, INavigationService navigationService,
                        IDialogService dialogService, ISettingsService settingService, IBankDepositService BankDepositService)
                        : base(connectionService, navigationService, dialogService, settingService)
        {
            BankDeposit = new InfiniteScrollCollection<BankDeposit>
            {
            };
            _BankDepositService = BankDepositService;
            // The first load starts here without being awaited, so the list stays empty until the
            // reply arrives.
            GetBankDeposit().ConfigureAwait(true);
            this.LoadMoreItemsCommand = new Command<object>(this.LoadMoreItems, this.CanLoadMoreItems);
            this.RefreshCommand = new Command<object>(this.OnRefreshCommand);
        }

        public ICommand BankDepositTappedCommand
        {
            get
            {
                return new Command<ItemTappedEventArgs>(OnBankDepositTapped);
            }
        }

        private async void OnBankDepositTapped(ItemTappedEventArgs e)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                this.IsBusy = true;
                // A tapped deposit is not passed on. The access-message page opens with "Bank
                // Deposits" as its title.
                await this._navigationService.NavigateToAsync<AccessMessageViewModel>("Bank Deposits");
                this.IsBusy = false;
                dlg.Hide();
            }
        }


        public ICommand FilterCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Filtering reloads page 1 with the current filter text, after the same
                    // one-second delay and loading dialog.
                    await GetBankDeposit();
                });
            }
        }

        public ICommand AddCommand
        {
            get
            {
                return new Command(OnAddBankDeposit);
            }
        }
        public Command<object> RefreshCommand { get; set; }

        /// <summary>
        /// Holds a deposit Id set by OnSwipe, or -1 when no row is selected.
        /// </summary>
        public int ItemIndex { get; set; }

        //Perofin the Delete Command
        public ICommand DeleteCommand
        {
            get
            {
                return new Command<object>(OnDeleteBankDeposit);
            }
        }

        public Command<object> LoadMoreItemsCommand { get; set; }

        //perofrm Command on swpping the ui
        public ICommand SwipeCommand
        {
            get
            {
                return new Command<SwipingEventArgs>(OnSwipe);
            }
        }

        #region open Popup page

        /// <summary>
        /// Loads the first page of bank deposits while showing a loading dialog.
        /// </summary>
        private async Task GetBankDeposit()
        {
            // Each dialog-wrapped reload waits one second before showing the dialog and fetching.
            await Task.Delay(1000);

            using (_dialogService.Loading("Loading"))
            {
                await this.GetBankDepositData();
            }
        }

        private async Task GetBankDepositData()
        {
            IsBusy = true;
            var sentFilter = filter;
            // Always page 1, because the reply replaces the whole collection.
            var Result = await _BankDepositService.GetAllBankDeposit(1, PageSize, OrderBy, ascSorting, filter);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;
            // There is no status check here. The reply's count and rows are applied whatever
            // status it carries.
            TotalRecordCount = Result.RecordCount;
            NoRecordExist = TotalRecordCount == 0;
            BankDeposit.Clear();
            // The first page is re-sorted newest first by Date before display.
            BankDeposit.AddRange(Result?.ModelList?.OrderByDescending(x => x.Date));
            IsBusy = false;
        }


        /// <summary>
        /// Navigate to New BankDeposit form
        /// </summary>
        private async void OnAddBankDeposit()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                this.IsBusy = true;
                // Adding also leads to the access-message page, titled "Bank Deposit".
                await this._navigationService.NavigateToAsync<AccessMessageViewModel>("Bank Deposit");
                this.IsBusy = false;
                dlg.Hide();
            }
        }

        #endregion

        #region Delete action

        /// <summary>
        /// This method is used to delete the BankDeposit
        /// </summary>
        private async void OnDeleteBankDeposit(object obj)
        {
            // ItemIndex is a deposit Id, and -1 means no row is selected, so the command does
            // nothing.
            if (this.ItemIndex != -1)
            {
                var itemsToDelete = BankDeposit.FirstOrDefault(a => a.Id == ItemIndex);
                if (itemsToDelete != null && itemsToDelete is BankDeposit)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        this.IsBusy = true;
                        var Result = await _BankDepositService.DeleteBankDeposits(itemsToDelete.Id);
                        // Only 204 No Content reloads the list. Any other status shows the in-use
                        // message and keeps the current rows.
                        if (Result.StatusCode == HttpStatusCode.NoContent)
                        {
                            await GetBankDeposit();
                            _dialogService.ShowToast("Bank deposit has been deleted successfully.");
                        }
                        else
                        {
                            _dialogService.ShowToast("Unable to delete, data is in use.");
                        }
                        this.IsBusy = false;
                        dlg.Hide();
                    }
                }
            }
        }
        #endregion

        #region onswiping the list view

        /// <summary>
        /// This method is used to swipe the BankDeposit
        /// </summary>
        private async void OnSwipe(SwipingEventArgs e)
        {
            // A null argument clears the selection to -1. Otherwise the swiped deposit's Id
            // becomes the delete target.
            if (e != null)
                this.ItemIndex = ((BankDeposit)e.ItemData).Id;
            else
                ItemIndex = -1;
        }

        #endregion

        #region Refresh and Load More Items from BankDeposit View

        /// <summary>
        /// Refresh the BankDeposit 
        /// </summary>
        private async void OnRefreshCommand(object obj)
        {
            var refreshcontrol = obj as Syncfusion.SfPullToRefresh.XForms.SfPullToRefresh;
            // Clearing a non-empty filter also triggers a reload from the filter setter, in
            // addition to the direct fetch below.
            this.filter = string.Empty;
            await Task.Delay(1000);
            refreshcontrol.IsRefreshing = true;
            // Refetches page 1 without the one-second delay or the loading dialog, while the
            // pull-to-refresh indicator is shown.
            await this.GetBankDepositData();
            refreshcontrol.IsRefreshing = false;
        }

        /// <summary>
        /// Can Load More Items in BankDeposit list
        /// </summary>
        private bool CanLoadMoreItems(object obj)
        {
            // With 10 rows loaded and a total of 12, this returns true.
            return BankDeposit.Count < TotalRecordCount;
        }

        /// <summary>
        /// Load more items in BankDeposit view
        /// </summary>
        private async void LoadMoreItems(object obj)
        {
            var listview = obj as SfListView;
            listview.IsBusy = true;
            // With 10 rows loaded, 10 / 10 + 1 requests page 2.
            int pageIndex = BankDeposit.Count / PageSize + 1;
            var Result = await _BankDepositService.GetAllBankDeposit(pageIndex, PageSize, OrderBy, ascSorting, filter);
            if (Result?.ModelList != null)
            {
                // Later pages are appended in server order, without the client-side Date sort.
                BankDeposit.AddRange(Result.ModelList);
            }
            listview.IsBusy = false;
        }

        #endregion
    }
}
