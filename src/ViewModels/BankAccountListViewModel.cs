/*
 * Keeps a paged, filterable list of bank accounts fetched from the bank-account service. The first
 * page loads when the view model is built, and further pages are appended as the list view
 * scrolls. A filter change, the filter command, AddBankAccount and UpdateBankAccount messages from
 * the form view model, and a successful delete all reload the first page through GetBankAccount.
 * Swiping a row stores its Id in ItemIndex, and the delete command later uses that Id to find the
 * row. TotalRecordCount, set by the last first-page load, decides whether more pages may be
 * fetched.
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
    class BankAccountListViewModel : ViewModelBase
    {
        private string _filter = string.Empty;
        public string filter
        {
            get { return _filter; }
            // A reload starts only when SetProperty reports a change. It is not awaited, so the
            // setter returns before any data arrives.
            set { if (SetProperty(ref _filter, value)) { GetBankAccount().ConfigureAwait(true); }  }
        }

        /// <summary>
        /// Server-reported total for the current filter, set only by a successful first-page load
        /// and compared against the loaded count in CanLoadMoreItems.
        /// </summary>
        private int TotalRecordCount;
        /// <summary>
        /// Every request asks for 10 rows, and LoadMoreItems derives the next page number from this
        /// same size.
        /// </summary>
        const int PageSize = 10;
        const string OrderBy = "Id";
        const bool ascSorting = false;

        private readonly IBankAccountService _BankAccountService;
        public InfiniteScrollCollection<BankAccount> BankAccount { get; }

        public BankAccountListViewModel(IConnectionService connectionService, INavigationService navigationService,
                        IDialogService dialogService, ISettingsService settingService, IBankAccountService BankAccountService)
                        : base(connectionService, navigationService, dialogService, settingService)
        {
            BankAccount = new InfiniteScrollCollection<BankAccount>
            {
            };

            //Subscribe the before and after add/edit popup BankAccount status
            MessagingCenter.Unsubscribe<BankAccountFormViewModel, BankAccount>(this, "AddBankAccount");
            // After the form view model sends AddBankAccount, the first page is reloaded. The
            // account carried by the message is not used.
            MessagingCenter.Subscribe<BankAccountFormViewModel, BankAccount>(this, "AddBankAccount", async (sender, arg) =>
            {
                await GetBankAccount();
            });

            //Subscribe the before and after add/edit popup BankAccount status
            MessagingCenter.Unsubscribe<BankAccountFormViewModel, BankAccount>(this, "UpdateBankAccount");
            // An update from the form is handled the same way: the whole first page is fetched
            // again rather than one row being patched.
            MessagingCenter.Subscribe<BankAccountFormViewModel, BankAccount>(this, "UpdateBankAccount", async (sender, arg) =>
            {
                await GetBankAccount();
            });

            _BankAccountService = BankAccountService;
            // The first load starts here and is not awaited, so the list is empty until the reply
            // arrives.
            GetBankAccount().ConfigureAwait(true);
            // LoadMoreItems runs only while CanLoadMoreItems holds, that is, while fewer rows are
            // held than the server reported.
            this.LoadMoreItemsCommand = new Command<object>(this.LoadMoreItems, this.CanLoadMoreItems);
            this.RefreshCommand = new Command<object>(this.OnRefreshCommand);
        }

        public ICommand FilterCommand
        {
            get
            {
                // Filtering reloads from page 1 with the current filter text, through the same
                // delayed, dialog-wrapped path as the filter setter.
                return new Command(async () =>
                {
                    await GetBankAccount();
                });
            }
        }

        public Command<object> RefreshCommand { get; set; }

        public int ItemIndex { get; set; }

        //Perofin the Delete Command
        public ICommand DeleteCommand
        {
            get
            {
                return new Command<object>(OnDeleteBankAccount);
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
        /// Loads the first page of bank accounts while showing a loading dialog.
        /// </summary>
        private async Task GetBankAccount()
        {
            // Every dialog-wrapped reload waits one second before showing the loading dialog. The
            // dialog is disposed once the fetch completes.
            await Task.Delay(1000);

            using (_dialogService.Loading("Loading"))
            {
                await this.GetBankAccountData();
            }
        }

        private async Task GetBankAccountData()
        {
            IsBusy = true;
            var sentFilter = filter;
            // Always page 1, because the result replaces the whole collection instead of adding to
            // it.
            var Result = await _BankAccountService.GetAllBankAccount(1, PageSize, OrderBy, ascSorting, filter);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;
            try
            {
                // A Forbidden reply only shows the server's error text, leaving the list, the
                // count and NoRecordExist unchanged.
                if (Result.StatusCode == HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(Result.ResponseError);
                }
                else
                {
                    TotalRecordCount = Result.RecordCount;
                    // NoRecordExist follows the server's total, not the number of rows received.
                    NoRecordExist = TotalRecordCount == 0;
                    BankAccount.Clear();
                    // The received page is sorted by Id ascending on the client before display.
                    BankAccount.AddRange(Result?.ModelList?.OrderBy(x => x.Id));
                }
            }
            catch { }
            IsBusy = false;
        }


        /// <summary>
        /// Navigate to Edit BankAccount page
        /// </summary>
        public ICommand BankAccountTappedCommand
        {
            get
            {
                return new Command<ItemTappedEventArgs>(OnBankAccountTapped);
            }
        }


        /// <summary>
        /// Navigate to Edit BankAccount page
        /// </summary>
        private async void OnBankAccountTapped(ItemTappedEventArgs e)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                this.IsBusy = true;
                // The tapped row's item is cast to BankAccount and passed to the form, which
                // receives the existing account.
                await this._navigationService.NavigateToAsync<BankAccountFormViewModel>((BankAccount)e.ItemData);
                this.IsBusy = false;
                dlg.Hide();
            }
        }

        public ICommand AddCommand
        {
            get
            {
                return new Command(OnAddBankAccount);
            }
        }


        /// <summary>
        /// Navigate to New BankAccount form
        /// </summary>
        private async void OnAddBankAccount()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                this.IsBusy = true;
                // No parameter is passed, so the form opens without an existing account.
                await this._navigationService.NavigateToAsync<BankAccountFormViewModel>();
                this.IsBusy = false;
                dlg.Hide();
            }
        }

        #endregion

        #region Delete action

        /// <summary>
        /// This method is used to delete the BankAccount
        /// </summary>
        private async void OnDeleteBankAccount(object obj)
        {
            // ItemIndex holds an account Id set by OnSwipe, not a list position. A value of -1
            // means no row is selected, so nothing is deleted.
            if (this.ItemIndex != -1)
            {
                // The Id is matched against the rows currently loaded, so an Id that is no longer
                // in the collection does nothing.
                var itemsToDelete = BankAccount.FirstOrDefault(a => a.Id == ItemIndex);
                if (itemsToDelete != null && itemsToDelete is BankAccount)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        this.IsBusy = true;
                        var Result = await _BankAccountService.DeleteBankAccounts(itemsToDelete.Id);
                        // Only 204 No Content counts as success and triggers a reload. Any other
                        // status shows the in-use message and leaves the list as it is.
                        if (Result.StatusCode == HttpStatusCode.NoContent)
                        {
                            await GetBankAccount();
                            _dialogService.ShowToast("Bank account has been deleted successfully.");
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
        /// This method is used to swipe the BankAccount
        /// </summary>
        private async void OnSwipe(SwipingEventArgs e)
        {
            // A null argument clears the selection to -1. Otherwise the swiped item's Id becomes
            // the target for DeleteCommand.
            if (e != null)
                this.ItemIndex = ((BankAccount)e.ItemData).Id;
            else
                ItemIndex = -1;
        }

        #endregion

        #region Refresh and Load More Items from BankAccount View

        /// <summary>
        /// Refresh the BankAccount 
        /// </summary>
        private async void OnRefreshCommand(object obj)
        {
            var refreshcontrol = obj as Syncfusion.SfPullToRefresh.XForms.SfPullToRefresh;
            // Clearing a non-empty filter also starts a reload through the filter setter,
            // alongside the direct fetch below.
            this.filter = string.Empty;
            await Task.Delay(1000);
            refreshcontrol.IsRefreshing = true;
            // This fetch skips the one-second delay and the loading dialog, since the
            // pull-to-refresh control shows its own indicator.
            await this.GetBankAccountData();
            refreshcontrol.IsRefreshing = false;
        }

        /// <summary>
        /// Can Load More Items in BankAccount list
        /// </summary>
        private bool CanLoadMoreItems(object obj)
        {
            // With 10 rows loaded and a total of 25, this returns true. With 25 of 25 loaded, it
            // returns false.
            return BankAccount.Count < TotalRecordCount;
        }

        /// <summary>
        /// Load more items in BankAccount view
        /// </summary>
        private async void LoadMoreItems(object obj)
        {
            var listview = obj as SfListView;
            listview.IsBusy = true;
            // With 20 rows loaded, 20 / 10 + 1 requests page 3.
            int pageIndex = BankAccount.Count / PageSize + 1;
            var Result = await _BankAccountService.GetAllBankAccount(pageIndex, PageSize, OrderBy, ascSorting, filter);
            try
            {
                if (Result.StatusCode == HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(Result.ResponseError);
                }
                else
                {
                    if (Result?.ModelList != null)
                    {
                        // Later pages are appended in the order the server returns them, without
                        // the Id sort applied to the first page.
                        BankAccount.AddRange(Result.ModelList);
                    }
                }
            }
            catch { } 
            listview.IsBusy = false;
        }

        #endregion
    }
}
