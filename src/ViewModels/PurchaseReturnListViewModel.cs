using Acr.UserDialogs;
using LorroTix.Models;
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
	/// <summary>
	/// The view model for the Purchase Return list page
	/// </summary>
	class PurchaseReturnListViewModel : ViewModelBase
	{
		#region Private Properties

		/// <summary>
		/// Requests and next-page math both use this size; changing it alters which page
		/// LoadMoreItems asks for.
		/// </summary>
		private const int PageSize = 50;

		/// <summary>
		/// The server sorts by Date, newest first; the local OrderByDescending on each page keeps
		/// that order.
		/// </summary>
		private const string OrderBy = "Date";

		private const bool ascSorting = false;

		/// <summary>
		/// Server-side total from the last first-page load; CanLoadMoreItems compares the loaded
		/// count against it.
		/// </summary>
		private int TotalRecordCount;

		private string _filter = string.Empty;

		private readonly Services.Interface.IPurchaseReturnService _PurchaseReturnService;

        #endregion

        #region CtorO

        /// <summary>
        /// Initialize a instance of PurchaseReturnListViewModel with the given parameter
        /// </summary>
        /// <param name="connectionService">Object of IConnectionService</param>
        /// <param name="navigationService">Object of INavigationService</param>
        /// <param name="dialogService">Object of IDialogService</param>
        /// <param name="settingService">Object of ISettingsService</param>
        /// <param name="PurchaseReturnService">Object of IPurchaseReturnService</param>
        public PurchaseReturnListViewModel(Services.Interface.IConnectionService connectionService, Services.Interface.INavigationService navigationService,
           Services.Interface.IDialogService dialogService, Services.Interface.ISettingsService settingService,
           Services.Interface.IPurchaseReturnService PurchaseReturnService)
          : base(connectionService, navigationService, dialogService, settingService)
        {
            _PurchaseReturnService = PurchaseReturnService;
            // Each subscription is removed for this instance before it is added, so each message
            // has one handler here.
            MessagingCenter.Unsubscribe<PurchaseReturnFormViewModel, PurchaseReturn>(this, "AddPurchaseReturn");
            // Every message from PurchaseReturnFormViewModel reloads page 1; the PurchaseReturn
            // payload is not used.
            MessagingCenter.Subscribe<PurchaseReturnFormViewModel, PurchaseReturn>(this, "AddPurchaseReturn", async (sender, arg) =>
            {
                await GetPurchaseReturn();
            });
            MessagingCenter.Unsubscribe<PurchaseReturnFormViewModel, PurchaseReturn>(this, "UpdatePurchaseReturn");
            MessagingCenter.Subscribe<PurchaseReturnFormViewModel, PurchaseReturn>(this, "UpdatePurchaseReturn", async (sender, arg) =>
            {
                await GetPurchaseReturn();
            });
            MessagingCenter.Unsubscribe<PurchaseReturnFormViewModel, PurchaseReturn>(this, "RevisePurchaseReturn");
            MessagingCenter.Subscribe<PurchaseReturnFormViewModel, PurchaseReturn>(this, "RevisePurchaseReturn", async (sender, arg) =>
            {
                await GetPurchaseReturn();
            });
            MessagingCenter.Unsubscribe<PurchaseReturnFormViewModel, PurchaseReturn>(this, "MarkAsPendingPurchaseReturn");
            MessagingCenter.Subscribe<PurchaseReturnFormViewModel, PurchaseReturn>(this, "MarkAsPendingPurchaseReturn", async (sender, arg) =>
            {
                await GetPurchaseReturn();
            });
            MessagingCenter.Unsubscribe<PurchaseReturnFormViewModel, PurchaseReturn>(this, "MarkAsApprovedPurchaseReturn");
            MessagingCenter.Subscribe<PurchaseReturnFormViewModel, PurchaseReturn>(this, "MarkAsApprovedPurchaseReturn", async (sender, arg) =>
            {
                await GetPurchaseReturn();
            });
            MessagingCenter.Unsubscribe<PurchaseReturnFormViewModel, PurchaseReturn>(this, "MarkAsVoidPurchaseReturn");
            MessagingCenter.Subscribe<PurchaseReturnFormViewModel, PurchaseReturn>(this, "MarkAsVoidPurchaseReturn", async (sender, arg) =>
            {
                await GetPurchaseReturn();
            });
            // The collection must exist before GetPurchaseReturn runs, since that method clears
            // and fills it.
            PurchaseReturn = new InfiniteScrollCollection<Models.PurchaseReturn>
            {
            };
            _PurchaseReturnService = PurchaseReturnService;
            // Not awaited: the constructor returns, and the commands below are assigned, while the
            // one-second delay and first load are still pending.
            GetPurchaseReturn();
            // CanLoadMoreItems gates this command, so paging stops once every server record is
            // loaded.
            LoadMoreItemsCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);
            RefreshCommand = new Command<object>(OnRefreshCommand);
        }

        #endregion

        #region Property
        /// <summary>
        /// Gets or sets the filter for the Purchase Return list.
        /// </summary>
        public string filter
        {
            get => _filter;
            set
            {
                // SetProperty returns true only when the value changes, so assigning the same
                // filter triggers no reload.
                if (SetProperty(ref _filter, value))
                {
                    // The reload is not awaited; the setter returns before the list is updated.
                    _ = GetPurchaseReturn();
                }
            }
        }

        /// <summary>
        /// Gets or sets the Id of the swiped Purchase Return.
        /// </summary>
        public int ItemIndex { get; set; }

        /// <summary>
        /// Gets or sets an infinite scroll collection of the Purchase return. 
        /// </summary>
        public InfiniteScrollCollection<Models.PurchaseReturn> PurchaseReturn { get; }

        #endregion

        #region ICommand

        public ICommand FilterCommand
        {
            get
            {
                // A new Command is built on every read; it reloads page 1 with the current filter.
                return new Command(async () =>
                {
                    // It used to filter Purchase Return list.
                    await GetPurchaseReturn();
                });
            }
        }

        /// <summary>
        /// Gets or sets an instance of Refresh Command.
        /// </summary>
        public Command<object> RefreshCommand { get; set; }

        /// <summary>
        /// Gets or sets an instance of Delete Command.
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return new Command<object>(OnDeletePurchaseReturn);
            }
        }

        /// <summary>
        /// Gets or sets an instance of LoadMoreItems Command.
        /// </summary>
        public Command<object> LoadMoreItemsCommand { get; set; }

        /// <summary>
        /// Gets or sets an instance of Swipe Command.
        /// </summary>
        public ICommand SwipeCommand
        {
            get
            {
                return new Command<SwipingEventArgs>(OnSwipe);
            }
        }

        #endregion

        #region Method

        /// <summary>
        /// It used to Get Purchase Return Data.
        /// </summary>
        /// <returns>Task of loading the Purchase return</returns>
        private async Task GetPurchaseReturn()
        {
            // Every reload waits one second before the loading dialog appears and the fetch
            // starts.
            await Task.Delay(1000);
            using (_dialogService.Loading("Loading"))
            {
                // Get Purchase Return Data.
                await GetPurchaseReturnData();
            }
        }

        /// <summary>
        /// It used to Get Purchase Return Data.
        /// </summary>
        /// <returns>Task of loading the Purchase return collection</returns>
        private async Task GetPurchaseReturnData()
        {
            IsBusy = true;
            //Get the list of Purchase Return
            var sentFilter = filter;
            var result = await _PurchaseReturnService.GetAllPurchaseReturn(1, PageSize, OrderBy, ascSorting, filter);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;
            try
            {
                // On Forbidden the list and TotalRecordCount stay as they were; only the server's
                // error text is shown.
                if (result.StatusCode == System.Net.HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(result.ResponseError);
                }
                else
                {
                    // RecordCount is the server total across all pages, not the size of this page.
                    TotalRecordCount = result.RecordCount;
                    NoRecordExist = TotalRecordCount == 0;
                    PurchaseReturn.Clear();
                    // Sorting here reorders only the 50 rows of this page.
                    PurchaseReturn.AddRange(result?.ModelList?.OrderByDescending(x => x.Date));
                }
            }
            catch (Exception)
            {
            }

            IsBusy = false;
        }

        /// <summary>
        /// It used to Add Purchase Return Command.
        /// </summary>
        public ICommand AddCommand
        {
            get
            {
                return new Command(OnAddPurchaseReturn);
            }
        }

        /// <summary>
        /// It used to get purchase Return Tapped Command.
        /// </summary>
        public ICommand PurchaseReturnTappedCommand
        {
            get
            {
                return new Command<ItemTappedEventArgs>(OnPurchaseReturnTapped);
            }
        }

        /// <summary>
        /// It used to tap on purchase Return.
        /// </summary>
        /// <param name="selectedPurchaseReturn">Purchase Return</param>
        private void OnPurchaseReturnTapped(ItemTappedEventArgs selectedPurchaseReturn)
        {
            // Navigation is started without awaiting, so the dialog and IsBusy cover only its
            // start.
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                // ItemData is cast to PurchaseReturn and passed to the form as its navigation
                // parameter.
                _navigationService.NavigateToAsync<PurchaseReturnFormViewModel>((Models.PurchaseReturn)selectedPurchaseReturn.ItemData);
                IsBusy = false;
                dlg.Hide();
            }
        }

        /// <summary>
        /// It used to add Purchase Return.
        /// </summary>
        private void OnAddPurchaseReturn()
        {
            using (_dialogService.Loading("Loading"))
            {
                IsBusy = true;
                _navigationService.NavigateToAsync<PurchaseReturnFormViewModel>();
                IsBusy = false;
            }
        }

        /// <summary>
        /// It used to delete Purchase Return.
        /// </summary>
        /// <param name="obj">The object of Delete Command</param>
        private async void OnDeletePurchaseReturn(object obj)
        {
            // ItemIndex holds the swiped item's Id, not a position; -1 means no swipe.
            if (ItemIndex != -1)
            {
                // Only rows already loaded can match; an Id from an unloaded page finds nothing.
                var items = PurchaseReturn.FirstOrDefault(a => a.Id == ItemIndex);
                if (items != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        var response = await _PurchaseReturnService.DeletePurchaseReturns(items.Id);
                        // Only 204 No Content counts as a delete; any other status shows the
                        // in-use message.
                        if (response.StatusCode == System.Net.HttpStatusCode.NoContent)
                        {
                            // After a delete the list reloads from page 1 with the current filter.
                            await GetPurchaseReturn();
                            _dialogService.ShowToast("Purchase return has been deleted successfully.");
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
        /// It used when Purchase Return is Swiping.
        /// </summary>
        /// <param name="e">SwipingEventArgs</param>
        private async void OnSwipe(SwipingEventArgs e)
        {
            // A null argument clears the selection to -1 so a later delete does nothing.
            if (e != null)
                ItemIndex = ((Models.PurchaseReturn)e.ItemData).Id;
            else
                ItemIndex = -1;
        }

        /// <summary>
        /// It used to refresh Purchase Return list.
        /// </summary>
        /// <param name="obj">The object of Refresh Command</param>
        private async void OnRefreshCommand(object obj)
        {
            SfPullToRefresh sfpulltorefresh = obj as SfPullToRefresh;
            // Clearing a non-empty filter through the property also starts a reload, so refresh
            // can fetch page 1 twice.
            filter = string.Empty;
            await Task.Delay(1000);
            sfpulltorefresh.IsRefreshing = true;
            await GetPurchaseReturnData();
            sfpulltorefresh.IsRefreshing = false;
        }

        /// <summary>
        /// It used to Check,whether can load more Purchase Return item.
        /// </summary>
        /// <param name="arg">The Object of Command Parameter</param>
        /// <returns>Return boolean value to know,whether can load more Purchase Return item or mot.</returns>
        private bool CanLoadMoreItems(object arg)
        {
            // False when nothing was found (total 0) or every record is loaded.
            if (PurchaseReturn.Count < TotalRecordCount)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// It used for load more or less Purchase Return list items.
        /// </summary>
        /// <param name="obj">The Object of Command Parameter</param>
        private async void LoadMoreItems(object obj)
        {
            SfListView listview = obj as SfListView;
            listview.IsBusy = true;
            // Assumes earlier pages were full: 100 loaded gives page 100/50+1 = 3; 120 loaded also
            // gives page 3, which is fetched again.
            var pageIndex = (PurchaseReturn.Count / PageSize) + 1;
            var result = await _PurchaseReturnService.GetAllPurchaseReturn(pageIndex, PageSize, OrderBy, ascSorting, filter);
            try
            {
                if (result.StatusCode == System.Net.HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(result.ResponseError);
                    listview.IsBusy = false;
                    return;
                }
                else
                {
                    // A null ModelList adds nothing, and the list stays as it was.
                    if (result?.ModelList != null)
                        PurchaseReturn.AddRange(result?.ModelList.OrderByDescending(x => x.Date));
                }
            }
            catch (Exception)
            {
            }
            listview.IsBusy = false;
        }
        #endregion
    }
}
