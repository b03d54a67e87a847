/*
 * Shows a paged, filterable list of sale returns and refreshes it whenever the sale return form
 * reports a change. The constructor subscribes to the form's add, update, revise and status
 * messages, and each one reloads the first page through GetSaleReturn. Changing the filter,
 * FilterCommand, deleting and pull-to-refresh also reload from page 1, while LoadMoreItems appends
 * further pages of PageSize rows as the list scrolls. TotalRecordCount comes from the first-page
 * reply and tells CanLoadMoreItems when to stop. OnSwipe stores the swiped record's Id in
 * ItemIndex, and OnDeleteSaleReturn then uses that Id.
 */
using Acr.UserDialogs;
using Autofac.Core;
using Newtonsoft.Json.Linq;
using Plugin.Settings;
using LorroTix.Constants;
using LorroTix.Models;
using LorroTix.Services;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace LorroTix.ViewModels
{
    class SaleReturnListViewModel : ViewModelBase
    {
        #region PrivateVariables

        private readonly ISaleReturnService _SaleReturnService;
        /// <summary>
        /// Passed to the service as the search text on every page request, so pages appended later
        /// match the first page.
        /// </summary>
        private string _filter = string.Empty;
        private const int PageSize = 50;
        private const string OrderBy = "Date";
        private const bool ascSorting = false;
        /// <summary>
        /// Total matching records reported by the server with the first page; it is compared with
        /// the loaded count to decide whether more pages exist.
        /// </summary>
        private int TotalRecordCount;

        #endregion

        #region Properties
        public InfiniteScrollCollection<SaleReturn> SaleReturn { get; }
        public string filter
        {
            get
            {
                return _filter;
            }
            set
            {
                // The reload starts only when the value actually changes, and it is not awaited,
                // so the setter returns at once.
                if (SetProperty(ref _filter, value, "filter"))
                {
                    GetSaleReturn().ConfigureAwait(true);
                }
            }
        }
        /// <summary>
        /// Holds the Id of the last swiped sale return, not its position in the list; -1 means
        /// nothing is selected.
        /// </summary>
        public int ItemIndex { get; set; }
        #endregion

        public SaleReturnListViewModel(
          IConnectionService connectionService,
          INavigationService navigationService, 
          IDialogService dialogService,
          ISettingsService settingService,
          ISaleReturnService SaleReturnService) : base(connectionService, navigationService, dialogService,settingService)
        {
            _SaleReturnService = SaleReturnService;
            // Removing this instance's subscription before adding it again means each message
            // triggers only one reload for this view model.
            MessagingCenter.Unsubscribe<SaleReturnFormViewModel, SaleReturn>(this, "AddSaleReturn");
            MessagingCenter.Subscribe<SaleReturnFormViewModel, SaleReturn>(this, "AddSaleReturn", async (sender, arg) =>
            {
                await GetSaleReturn();
            });

            MessagingCenter.Unsubscribe<SaleReturnFormViewModel, SaleReturn>(this, "UpdateSaleReturn");
            MessagingCenter.Subscribe<SaleReturnFormViewModel, SaleReturn>(this, "UpdateSaleReturn", async (sender, arg) =>
            {
                await GetSaleReturn();
            });
            MessagingCenter.Unsubscribe<SaleReturnFormViewModel, SaleReturn>(this, "ReviseSaleReturn");
            MessagingCenter.Subscribe<SaleReturnFormViewModel, SaleReturn>(this, "ReviseSaleReturn", async (sender, arg) =>
            {
                await GetSaleReturn();
            });
            MessagingCenter.Unsubscribe<SaleReturnFormViewModel, SaleReturn>(this, "MarkAsPendingSaleReturn");
            MessagingCenter.Subscribe<SaleReturnFormViewModel, SaleReturn>(this, "MarkAsPendingSaleReturn", async (sender, arg) =>
            {
                await GetSaleReturn();
            });
            MessagingCenter.Unsubscribe<SaleReturnFormViewModel, SaleReturn>(this, "MarkAsApprovedSaleReturn");
            MessagingCenter.Subscribe<SaleReturnFormViewModel, SaleReturn>(this, "MarkAsApprovedSaleReturn", async (sender, arg) =>
            {
                await GetSaleReturn();
            });
            MessagingCenter.Unsubscribe<SaleReturnFormViewModel, SaleReturn>(this, "MarkAsVoidSaleReturn");
            MessagingCenter.Subscribe<SaleReturnFormViewModel, SaleReturn>(this, "MarkAsVoidSaleReturn", async (sender, arg) =>
            {
                await GetSaleReturn();
            });
            // The collection is created before the first load because GetSaleReturnData clears and
            // fills it.
            SaleReturn = new InfiniteScrollCollection<SaleReturn>();
            _SaleReturnService = SaleReturnService;
            // The initial load starts without being awaited, so the constructor returns before any
            // data arrives.
            GetSaleReturn().ConfigureAwait(true);
            LoadMoreItemsCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);
            RefreshCommand = new Command<object>(OnRefreshCommand);
          
        }

        #region Public Commands
        public ICommand FilterCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await GetSaleReturn();
                });

            }
        }
        public Command<object> RefreshCommand { get; set; }

        public ICommand DeleteCommand
        {
            get
            {
                return new Command<object>(OnDeleteSaleReturn);
            }
        }

        public Command<object> LoadMoreItemsCommand { get; set; }

        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);

        #endregion

        #region Private Methods

        /// <summary>
        /// On this method data are passed to fetch SaleReturn
        /// </summary>
        private async Task GetSaleReturn()
        {
            // Each reload waits one second before it shows the loading dialog and requests data.
            // If several reloads overlap, the filter check in GetSaleReturnData drops the replies
            // that are out of date.
            await Task.Delay(1000);
            using (var dlg = _dialogService.Loading("Loading"))
            {
                await GetSaleReturnData();
            }
        }


        /// <summary>
        /// Method responsible for fetching SaleReturnes along with it's count
        /// </summary>
        private async Task GetSaleReturnData()
        {
            IsBusy = true;
            // The filter is captured before the request so that the reply can be matched to the
            // search that produced it.
            var sentFilter = filter;
            // Always asks for page 1 with 50 rows, ordered by "Date" with descending sorting,
            // because ascSorting is false.
            var responsecount = await _SaleReturnService.GetAllSaleReturn(1, PageSize, OrderBy, ascSorting, filter);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;
            
            try
            {
                // A Forbidden reply shows the server's error text and leaves the current list and
                // count unchanged.
                if (responsecount.StatusCode == System.Net.HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(responsecount.ResponseError);
                } else
                {
                    this.TotalRecordCount = responsecount.RecordCount;
                    // Drives the empty-list state and is true only when the server reports zero
                    // matching records.
                    NoRecordExist = this.TotalRecordCount == 0;
                    SaleReturn.Clear();
                    // Replaces the list contents with the first page, sorted again locally by date
                    // with the newest first.
                    SaleReturn.AddRange(responsecount?.ModelList?.OrderByDescending(x => x.Date)); /* Get all the SaleReturn */
                }
             }
                catch (Exception)
                { }
            // Reached after the try block whether or not the update threw, because any exception
            // there is caught and ignored.
            IsBusy = false;
        }

        /// <summary>
        /// On add SaleReturn method helps to add the SaleReturn
        /// </summary>
        public ICommand AddCommand
        {
            get
            {
                return new Command(OnAddSaleReturn);
            }
        }

        public ICommand SaleReturnTappedCommand
        {
            get
            {
                return new Command<ItemTappedEventArgs>(OnSaleReturnTapped);
            }
        }


        /// <summary>
        /// The tapped row's data is cast to SaleReturn and passed to the form as its navigation
        /// parameter. The navigation is not awaited, so the busy flag and dialog are reset right
        /// away.
        /// </summary>
        private void OnSaleReturnTapped(ItemTappedEventArgs selectedSaleReturn)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                _navigationService.NavigateToAsync<SaleReturnFormViewModel>((SaleReturn)selectedSaleReturn.ItemData);
                IsBusy = false;
                dlg.Hide();
            }
        }
        /// <summary>
        /// Opens the same form with no parameter, which is the path for creating a new sale return.
        /// </summary>
        private void OnAddSaleReturn()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                IsBusy = true;
                _navigationService.NavigateToAsync<SaleReturnFormViewModel>();
                IsBusy = false;
            }
        }

        /// <summary>
        /// On delete SaleReturn method helps to delete the SaleReturn.
        /// </summary>
        /// <param name="obj"></param>
        private async void OnDeleteSaleReturn(object obj)
        {
            // ItemIndex is set by OnSwipe, and -1 means no row was swiped.
            if (ItemIndex != -1)
            {
                // Searches only the rows already loaded, so a record must be on a fetched page to
                // be deleted.
                var data = SaleReturn.FirstOrDefault(a => a.Id == ItemIndex);
                if (data != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        var status = await _SaleReturnService.DeleteSaleReturns(data.Id);
                        // The service signals a successful delete with 204 NoContent. The list is
                        // then reloaded from page 1 before the toast appears.
                        if (status.StatusCode == System.Net.HttpStatusCode.NoContent)
                        {
                            await GetSaleReturn();
                            _dialogService.ShowToast("Sale return has been deleted successfully.");
                        }
                        else
                        {
                            // Any status other than NoContent is reported as the record being in
                            // use.
                            _dialogService.ShowToast("Unable to delete, data is in use.");
                        }
                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }

        }

        /// <summary>
        /// On swipe to reveal the options to delete
        /// </summary>
        //  only SaleReturns available on the page can be deleted.
        private async void OnSwipe(SwipingEventArgs e)
        {
          
            if (e != null)
            {
                // Stores the record's Id for OnDeleteSaleReturn, which looks the row up by Id.
                ItemIndex = ((SaleReturn)e.ItemData).Id;
            }
            else
            {
                ItemIndex = -1;
            }
          
        }

        /// <summary>
        /// On refresh method perform the operation of refreshing sale return list
        /// </summary>
        private async void OnRefreshCommand(object obj)
        {
            var sfpulltorefresh = obj as Syncfusion.SfPullToRefresh.XForms.SfPullToRefresh;
            // If the filter was not empty, this assignment already starts one reload through the
            // setter. The direct call below then loads a second time, so clearing "abc" causes two
            // requests.
            this.filter = string.Empty;
            await Task.Delay(1000);
            // The refresh spinner is switched on after a one-second wait and off again once the
            // direct reload finishes.
            sfpulltorefresh.IsRefreshing = true;
            await GetSaleReturnData(); //refresh SaleReturn list
            sfpulltorefresh.IsRefreshing = false;
        }

        private bool CanLoadMoreItems(object obj)
        {
            // More pages exist while fewer rows are loaded than the server total. For example, 100
            // loaded out of 130 allows another page, but 130 out of 130 does not.
            if (SaleReturn.Count < TotalRecordCount)
                return true;
            else
                return false;
        }

        /// <summary>
        /// On load more items method for infinite loading in scroll
        /// </summary>
        /// <param name="obj"></param>
        private async void LoadMoreItems(object obj)
        {
            var listview = obj as SfListView;
            listview.IsBusy = true;
            // The next page number is found by integer division of the loaded count by PageSize,
            // plus one. With 50 rows loaded, 50/50 = 1 gives page 2. With 120 rows loaded, 120/50
            // = 2 gives page 3.
            int page = (this.SaleReturn.Count / PageSize);
            ++page;
            var SaleReturnResponse = await _SaleReturnService.GetAllSaleReturn(page, PageSize, OrderBy, ascSorting, filter);


            try {
                    if (SaleReturnResponse.StatusCode == System.Net.HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(SaleReturnResponse.ResponseError);
                } else { 
                        // Each page is sorted by date on its own and appended, so the order holds
                        // within a page but is not re-sorted across pages.
                        if (SaleReturnResponse?.ModelList != null)
                        this.SaleReturn.AddRange(SaleReturnResponse.ModelList.OrderByDescending(x => x.Date));
                }
            } catch (Exception)
                { }
            listview.IsBusy = false;

        }

        #endregion
    }
}
