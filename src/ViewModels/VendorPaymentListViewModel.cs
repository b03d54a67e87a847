/*
 * Backs a paged vendor payment list with search, pull-to-refresh, swipe-to-delete and navigation
 * to the payment form. The first page comes from the payment service and replaces the list; later
 * pages are fetched on scroll and appended. The list holds the total record count from the last
 * first-page reply, and that count decides whether more pages can load. Edits made in the form
 * view model are broadcast through MessagingCenter, and each of those messages reloads the first
 * page here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Plugin.Connectivity;
using LorroTix.Constants;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace LorroTix.ViewModels
{
    /// <summary>
    /// Holds the loaded payments, the current search text, the server's total record count and the
    /// Id of the last swiped row, shared by the load, delete and paging handlers.
    /// </summary>
    class VendorPaymentListViewModel : ViewModelBase
    {
        #region -Private member-
        private string _filter = string.Empty;
        /// <summary>
        /// Page size for every service request, and also the divisor used to work out the next page
        /// number from the loaded count.
        /// </summary>
        private const int PageSize = 10;
        private const string OrderBy = "Date";
        private const bool ascSorting = false;
        /// <summary>
        /// Total record count from the last first-page reply; only GetVendorPaymentData sets it,
        /// and CanLoadMoreItems compares the loaded count against it.
        /// </summary>
        int TotalRecordCount;
        private readonly IVendorPaymentService _VendorPaymentService;
        #endregion

        #region -Public Property-
        /// <summary>
        /// Bound list; GetVendorPaymentData replaces its contents and LoadMoreItems appends to
        /// them.
        /// </summary>
        public InfiniteScrollCollection<VendorPayment> VendorPayment { get; }

        public string filter
        {
            get => _filter;
            set
            {
                // Only a real change starts a reload, so setting the same text again fetches
                // nothing; each change starts its own unawaited reload.
                if (SetProperty(ref _filter, value))
                {
#pragma warning disable  
                    _ = GetVendorPayment();
#pragma warning restore CS4014 
                }
            }
        }
        /// <summary>
        /// Holds the Id of the swiped payment, not its position in the list; -1 means no row is
        /// selected for deletion.
        /// </summary>
        public int ItemIndex { get; set; }
        #endregion

        #region -Constructor-
        public VendorPaymentListViewModel(IConnectionService connectionService,
                                   INavigationService navigationService,
                                   IDialogService dialogService,
                                   ISettingsService settingService,
                                   IVendorPaymentService VendorPaymentService
            ) : base(connectionService
                     , navigationService
                     , dialogService
                     , settingService
            )
        {
            _VendorPaymentService = VendorPaymentService;
            // Each message key is unsubscribed before subscribing, so this instance keeps at most
            // one handler per key; all six handlers reload the first page whatever payment is
            // sent.
            MessagingCenter.Unsubscribe<VendorPaymentFormViewModel, VendorPayment>(this, MessagingConstants.AddVendorPayment);
            MessagingCenter.Subscribe<VendorPaymentFormViewModel, VendorPayment>(this, MessagingConstants.AddVendorPayment, async (sender, arg) =>
            {
                await GetVendorPayment();
            });
            MessagingCenter.Unsubscribe<VendorPaymentFormViewModel, VendorPayment>(this, MessagingConstants.UpdateVendorPayment);
            MessagingCenter.Subscribe<VendorPaymentFormViewModel, VendorPayment>(this, MessagingConstants.UpdateVendorPayment, async (sender, arg) =>
            {
                await GetVendorPayment();
            });
            MessagingCenter.Unsubscribe<VendorPaymentFormViewModel, VendorPayment>(this, "ReviseVendorPayment");
            MessagingCenter.Subscribe<VendorPaymentFormViewModel, VendorPayment>(this, "ReviseVendorPayment", async (sender, arg) =>
            {
                await GetVendorPayment();
            });
            MessagingCenter.Unsubscribe<VendorPaymentFormViewModel, VendorPayment>(this, "MarkAsPendingVendorPayment");
            MessagingCenter.Subscribe<VendorPaymentFormViewModel, VendorPayment>(this, "MarkAsPendingVendorPayment", async (sender, arg) =>
            { 
                await GetVendorPayment();
            });
            MessagingCenter.Unsubscribe<VendorPaymentFormViewModel, VendorPayment>(this, "MarkAsApprovedVendorPayment");
            MessagingCenter.Subscribe<VendorPaymentFormViewModel, VendorPayment>(this, "MarkAsApprovedVendorPayment", async (sender, arg) =>
            {
                await GetVendorPayment();
            });
            MessagingCenter.Unsubscribe<VendorPaymentFormViewModel, VendorPayment>(this, "MarkAsVoidVendorPayment");
            MessagingCenter.Subscribe<VendorPaymentFormViewModel, VendorPayment>(this, "MarkAsVoidVendorPayment", async (sender, arg) =>
            {
                await GetVendorPayment();
            });
            VendorPayment = new InfiniteScrollCollection<VendorPayment>();
            _VendorPaymentService = VendorPaymentService;
#pragma warning disable  
            // Starts the first load without awaiting it, so construction finishes before any data
            // arrives.
            _ = GetVendorPayment();
#pragma warning restore CS4014 

            // Paging is offered only while CanLoadMoreItems reports fewer loaded rows than the
            // server total.
            LoadMoreItemsCommand = new Command<Object>(LoadMoreItems, CanLoadMoreItems);
            RefreshCommand = new Command<Object>(OnRefreshCommand);
        }
        #endregion

        #region -Command-
        //-----------------------------------------------------------------------
        //FilterCommand
        //-----------------------------------------------------------------------
        public ICommand FilterCommand
        {
            get
            {
                // A new Command is built on each read of this property; it reloads with the
                // current filter.
                return new Command(async () =>
                {
#pragma warning disable  
                    await GetVendorPayment();
#pragma warning restore CS4014 
                });
            }
        }
        //-----------------------------------------------------------------------
        //RefreshCommand
        //-----------------------------------------------------------------------
        public Command<Object> RefreshCommand { get; set; }
        //-----------------------------------------------------------------------
        //DeleteCommand
        //-----------------------------------------------------------------------
        public ICommand DeleteCommand
        {
            get
            {
                return new Command<object>(OnDeleteVendorPayment);
            }
        }
        //-----------------------------------------------------------------------
        //LoadMoreItemsCommand
        //-----------------------------------------------------------------------
        public Command<Object> LoadMoreItemsCommand { get; set; }
        //-----------------------------------------------------------------------
        //SwipeCommand
        //-----------------------------------------------------------------------
        public ICommand SwipeCommand
        {
            get
            {
                return new Command<SwipingEventArgs>(OnSwipe);
            }
        }
        #endregion
        #region -Private Method-

        //-----------------------------------------------------------------------
        //GetVendorPayment
        //-----------------------------------------------------------------------
        private async Task GetVendorPayment()
        {
            // Waits one second before the loading dialog opens and the first page is requested.
            await Task.Delay(1000);
            using (IProgressDialog dlg = _dialogService.Loading("Loading"))
            {
                await GetVendorPaymentData();
            }
        }
        //-----------------------------------------------------------------------
        //GetVendorPaymentData
        //-----------------------------------------------------------------------
        private async Task GetVendorPaymentData()
        {
            IsBusy = true;
            var sentFilter = filter;
            // Always asks for page 1, so a reload drops any pages added by scrolling and starts
            // again from the top.
            ResponseModel<VendorPayment> _VendorPaymentList = await _VendorPaymentService.GetAllVendorPayment(1, PageSize, OrderBy, ascSorting, filter);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;
            try
            {
                // A Forbidden reply only shows its error text and leaves the current list and
                // count unchanged.
                if (_VendorPaymentList.StatusCode == System.Net.HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(_VendorPaymentList.ResponseError);
                }
                else
                {
                    TotalRecordCount = _VendorPaymentList.RecordCount;
                    NoRecordExist = TotalRecordCount == 0 ? true : false;
                    VendorPayment.Clear();
                    // Sorting by date happens on the rows of this page only; it does not reorder
                    // rows loaded earlier.
                    VendorPayment.AddRange(_VendorPaymentList?.ModelList?.OrderByDescending(x => x.Date));
                }
            }
            catch (Exception)
            {
            }
            // The try block covers only the reading of the reply, so IsBusy is still reset when
            // that step throws.
            IsBusy = false;
        }
        //-----------------------------------------------------------------------
        //AddCommand
        //-----------------------------------------------------------------------
        public ICommand AddCommand
        {
            get
            {
                return new Command(OnAddVendorPayment);
            }
        }
        //-----------------------------------------------------------------------
        //VendorPaymentTappedCommand
        //-----------------------------------------------------------------------
        public ICommand VendorPaymentTappedCommand
        {
            get
            {
                return new Command<ItemTappedEventArgs>(OnVendorPaymentTapped);
            }
        }
        //-----------------------------------------------------------------------
        //OnVendorPaymentTapped
        //-----------------------------------------------------------------------
        async void OnVendorPaymentTapped(ItemTappedEventArgs selectedVendorPayment)
        {
            using (IProgressDialog dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                // The tapped row's ItemData is cast to VendorPayment and handed to the form view
                // model as its navigation parameter.
                await _navigationService.NavigateToAsync<VendorPaymentFormViewModel>((VendorPayment)selectedVendorPayment.ItemData);
                IsBusy = false;
                dlg.Hide();
            }
        }
        //-----------------------------------------------------------------------
        //OnAddVendorPayment
        //-----------------------------------------------------------------------
        async void OnAddVendorPayment()
        {
            using (IProgressDialog dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                // Opens the form with no payment, unlike the tap handler, which passes the
                // selected one.
                await _navigationService.NavigateToAsync<VendorPaymentFormViewModel>();
                IsBusy = false;
                dlg.Hide();
            }
        }
        //-----------------------------------------------------------------------
        //OnDeleteVendorPayment
        //-----------------------------------------------------------------------
        async void OnDeleteVendorPayment(object obj)
        {
            // Nothing is deleted until a swipe has set ItemIndex to a payment Id.
            if (ItemIndex == -1)
                return;
            // The Id is looked up among the loaded rows only; if no loaded row has that Id,
            // nothing is deleted.
            var vendorPayment = VendorPayment.FirstOrDefault(a => a.Id == ItemIndex);
            if (vendorPayment is null)
                return;
            using (IProgressDialog dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                var result = await _VendorPaymentService.DeleteVendorPayments(vendorPayment.Id).ConfigureAwait(true);
                // Only NoContent counts as success; any other status gets the in-use message and
                // the list is not reloaded.
                if (result.StatusCode == HttpStatusCode.NoContent)
                {
                    // After a delete the list is reloaded from page 1, so rows fetched by
                    // scrolling are replaced by the first page.
                    await GetVendorPayment().ConfigureAwait(true);
                    _dialogService.ShowToast("Vendor payment has been deleted successfully.");
                }
                else
                {
                    _dialogService.ShowToast("Unable to delete, data is in use.");
                }
                IsBusy = false;
                dlg.Hide();
            }
        }
        //----------------------------------------------------------------------- 
        //OnSwipe
        //----------------------------------------------------------------------- 
        async void OnSwipe(SwipingEventArgs e)
        {
            // ItemData is cast to VendorPayment, so the list must hold only VendorPayment items; a
            // null argument clears the selection.
            if (e != null)
                ItemIndex = ((VendorPayment)e.ItemData).Id;
            else
                ItemIndex = -1;
        }
        //-----------------------------------------------------------------------
        //OnRefreshCommand
        //-----------------------------------------------------------------------
        async void OnRefreshCommand(Object obj)
        {
            // The command parameter is expected to be the pull-to-refresh control itself.
            var refreshView = obj as SfPullToRefresh;
            // Clearing a non-empty filter also fires the property setter, which starts its own
            // reload next to the one awaited below.
            filter = string.Empty;
            await Task.Delay(1000);
            refreshView.IsRefreshing = true;
            // Calls the data method directly, so the refresh indicator is shown instead of the
            // loading dialog.
            await GetVendorPaymentData().ConfigureAwait(true);
            refreshView.IsRefreshing = false;
        }
        //-----------------------------------------------------------------------
        //CanLoadMoreItems
        //-----------------------------------------------------------------------
        bool CanLoadMoreItems(object obj)
        {
            // With 10 of 23 records loaded this returns true; once all 23 are loaded it returns
            // false.
            if (VendorPayment.Count < TotalRecordCount)
                return true;
            return false;
        }
        //-----------------------------------------------------------------------
        //LoadMoreItems
        //-----------------------------------------------------------------------
        async void LoadMoreItems(object obj)
        {
            var listview = obj as SfListView;
            listview.IsBusy = true;
            // The next page is the number of full pages loaded plus one: 20 loaded rows give 20 /
            // 10 + 1 = 3.
            var pageNumber = VendorPayment.Count / PageSize + 1;
            // Requests with the current filter and the same page size and sort order as the
            // first-page load.
            ResponseModel<VendorPayment> _VendorPaymentList = await _VendorPaymentService.GetAllVendorPayment(pageNumber, PageSize, OrderBy, ascSorting, filter);
            try
            {
                // A Forbidden reply shows its error text and appends nothing.
                if (_VendorPaymentList.StatusCode == System.Net.HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(_VendorPaymentList.ResponseError);
                }
                else
                {
                    // A reply with no model list adds nothing, so the loaded count stays the same.
                    if (_VendorPaymentList?.ModelList != null)
                        VendorPayment.AddRange(_VendorPaymentList?.ModelList?.OrderByDescending(x => x.Date));
                }
            }
            catch (Exception)
            {
            }
            // Clears the busy flag on the list control that was passed in as the command
            // parameter.
            listview.IsBusy = false;
        }

        #endregion
    }
}
