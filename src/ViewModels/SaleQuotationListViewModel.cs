/*
 * Shows a paged, filterable list of sale quotations and opens the quotation form to add or edit
 * one. Page one is loaded through GetSaleQuotation, which waits a second, shows a loading dialog
 * and calls GetSaleQuotationData; that method fetches the first page for the current filter,
 * labels each quotation's status and replaces the whole collection. LoadMoreItems appends later
 * pages while CanLoadMoreItems finds fewer items loaded than the server's TotalRecordCount. A
 * filter change, FilterCommand, pull-to-refresh, a delete and messages from
 * SaleQuotationFormViewModel all reload page one. A delete only acts on the quotation whose Id
 * OnSwipe last stored in ItemIndex.
 */
using Acr.UserDialogs;
using LorroTix.Constants;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Net;
using Xamarin.Forms;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using Xamarin.Forms.Extended;
using LorroTix.Extensions;
using LorroTix.ViewModels.Base;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace LorroTix.ViewModels
{
    /// <summary>
    /// Inherits _dialogService, _navigationService, IsBusy and NoRecordExist from ViewModelBase.
    /// </summary>
    class SaleQuotationListViewModel : ViewModelBase
    {
        /// <summary>  
        ///  declare readonly variable.  
        /// </summary>  
        private readonly ISaleQuotationService _saleQuotationService;

        /// <summary>  
        /// declare private variable.  
        /// </summary>  
        private string _filter = string.Empty;
        private string _quotationStatus;
        /// <summary>
        /// Used both as the request size and to work out which page LoadMoreItems asks for next.
        /// </summary>
        private const int PageSize = 20;
        private const string OrderBy = "Date";
        /// <summary>
        /// With false the service is asked for Date in descending order, which matches the local
        /// OrderByDescending on Date.
        /// </summary>
        private const bool ascSorting = false;
        /// <summary>
        /// Record count reported by the server for the current filter; CanLoadMoreItems compares
        /// the loaded count against it.
        /// </summary>
        private int TotalRecordCount;

        /// <summary>  
        /// declare public variable.  
        /// </summary>  
        public InfiniteScrollCollection<SaleQuotation> SaleQuotation { get; }

        public string filter
        {
            get { return _filter; }
            set
            {
                // SetProperty returns true only when the value actually changes, so setting the
                // same text again starts no new search.
                if (SetProperty(ref _filter, value))
                {
                    // The search is started without being awaited, so the setter returns at once
                    // and every distinct value starts its own delayed search.
                    _ = GetSaleQuotation().ConfigureAwait(true);
                }
            }
        }
        /// <summary>
        /// Holds the Id of the last swiped quotation, not a list position, or -1 after a swipe with
        /// no event data.
        /// </summary>
        public int ItemIndex { get; set; }
        /// <summary>  
        ///  initiallize class and inject dependecy.  
        /// </summary>  
        public SaleQuotationListViewModel(IConnectionService connectionService, INavigationService navigationService, IDialogService dialogService, ISettingsService settingService, ISaleQuotationService saleQuotationService) : base(connectionService, navigationService, dialogService, settingService)
        {
            // message center event
            _saleQuotationService = saleQuotationService;
            // Each subscription is removed and then added again so this instance ends up with a
            // single handler per message key; all six messages from the form reload page one.
            MessagingCenter.Unsubscribe<SaleQuotationFormViewModel, SaleQuotation>(this, Constants.MessagingConstants.AddSaleQuotation);
            MessagingCenter.Subscribe<SaleQuotationFormViewModel, SaleQuotation>(this, Constants.MessagingConstants.AddSaleQuotation, async (sender, arg) =>
            {
                await GetSaleQuotation();
            });

            MessagingCenter.Unsubscribe<SaleQuotationFormViewModel, SaleQuotation>(this, Constants.MessagingConstants.UpdateSaleQuotation);
            MessagingCenter.Subscribe<SaleQuotationFormViewModel, SaleQuotation>(this, Constants.MessagingConstants.UpdateSaleQuotation, async (sender, arg) =>
            {
                await GetSaleQuotation();
            });

            MessagingCenter.Unsubscribe<SaleQuotationFormViewModel, SaleQuotation>(this, Constants.MessagingConstants.ReviseSaleQuotation);
            MessagingCenter.Subscribe<SaleQuotationFormViewModel, SaleQuotation>(this, Constants.MessagingConstants.ReviseSaleQuotation, async (sender, arg) =>
            {
                await GetSaleQuotation();
            });

            MessagingCenter.Unsubscribe<SaleQuotationFormViewModel, SaleQuotation>(this, Constants.MessagingConstants.MarkAsPendingSaleQuotation);
            MessagingCenter.Subscribe<SaleQuotationFormViewModel, SaleQuotation>(this, Constants.MessagingConstants.MarkAsPendingSaleQuotation, async (sender, arg) =>
            {
                await GetSaleQuotation();
            });

            MessagingCenter.Unsubscribe<SaleQuotationFormViewModel, SaleQuotation>(this, Constants.MessagingConstants.MarkAsApprovedSaleQuotation);
            MessagingCenter.Subscribe<SaleQuotationFormViewModel, SaleQuotation>(this, Constants.MessagingConstants.MarkAsApprovedSaleQuotation, async (sender, arg) =>
            {
                await GetSaleQuotation();
            });

            MessagingCenter.Unsubscribe<SaleQuotationFormViewModel, SaleQuotation>(this, Constants.MessagingConstants.MarkAsVoidSaleQuotation);
            MessagingCenter.Subscribe<SaleQuotationFormViewModel, SaleQuotation>(this, Constants.MessagingConstants.MarkAsVoidSaleQuotation, async (sender, arg) =>
            {
                await GetSaleQuotation();
            });


            // initialized collection
            SaleQuotation = new InfiniteScrollCollection<SaleQuotation>();
            _saleQuotationService = saleQuotationService;
            
            // intialize method
            _ = GetSaleQuotation().ConfigureAwait(true);

            // initialized command
            LoadMoreItemsCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);
            // Only LoadMoreItemsCommand is given a can-execute check; refresh always runs.
            RefreshCommand = new Command<object>(OnRefreshCommand);
        }

        /// <summary>  
        ///  command to search sale quotation list.  
        /// </summary>  
        public ICommand FilterCommand
        {
            get
            {
                // A new Command is created each time the property is read.
                return new Command(async () =>
                {
                    await GetSaleQuotation();
                });
            }
        }

        /// <summary>  
        /// command to open add sale quotation form.  
        /// </summary>  
        public ICommand AddCommand => new Command(OnAddSaleQuotation);

        /// <summary>  
        /// command to open edit sale quotation form.  
        /// </summary>  
        public ICommand SaleQuotationTappedCommand => new Command<ItemTappedEventArgs>(OnSaleQuotationTapped);

        /// <summary>  
        /// command to referesh sale quotation list for pull-to-referesh.  
        /// </summary>  
        public Command<object> RefreshCommand { get; set; }

        /// <summary>  
        /// command to delete sale quotation.  
        /// </summary>  
        public ICommand DeleteCommand => new Command<object>(OnDeleteSaleQuotation);

        /// <summary>  
        /// command to load more sale quotation list.  
        /// </summary>  
        public Command<object> LoadMoreItemsCommand { get; set; }

        /// <summary>
        /// The swipe records which quotation a following delete will act on.
        /// </summary>
        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);
        
        public string QuotationStatus
        {
            get { return _quotationStatus; }
            // Only raises the change notification; nothing here reads the value.
            set { SetProperty(ref _quotationStatus, value); }
        }

        /// <summary>  
        /// Method for editing sale quotation.  
        /// </summary>  
        /// <param name="selectedSaleQuotation">sale quotation object.</param>  
        private async void OnSaleQuotationTapped(ItemTappedEventArgs selectedSaleQuotation)
        {
            // The using block disposes the dialog even if navigation throws, although the lines
            // that reset IsBusy and call Hide are then skipped.
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                // ItemData is cast with as, so a tapped item that is not a SaleQuotation is passed
                // on as null.
                await _navigationService.NavigateToAsync<SaleQuotationFormViewModel>(selectedSaleQuotation.ItemData as SaleQuotation);
                IsBusy = false;
                dlg.Hide();
            }
        }

        /// <summary>  
        /// Method for adding new sale quotation.  
        /// </summary>  
        private async void OnAddSaleQuotation()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                // No quotation is passed, so the form opens empty for a new record.
                await _navigationService.NavigateToAsync<SaleQuotationFormViewModel>();
                IsBusy = false;
                dlg.Hide();
            }
        }

        /// <summary>  
        /// Main method to get sale quotation list.  
        /// </summary>  
        private async Task GetSaleQuotation()
        {
            // The one-second wait happens before the loading dialog appears and before the filter
            // is read.
            await Task.Delay(1000);
            // The dialog is only disposed at the end, with no explicit Show call.
            using (_dialogService.Loading("Loading"))
            {
                await GetSaleQuotationData();
            }
        }

        /// <summary>  
        /// Additional method to get sale quotation list.  
        /// </summary>  
        private async Task GetSaleQuotationData()
        {
            IsBusy = true;
            // The filter is captured before the request so the comparison below can detect a
            // change made while the request was running.
            var sentFilter = filter;
            var response = await _saleQuotationService.GetAllSaleQuotation(1, PageSize, OrderBy, ascSorting, filter);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;
            try
            {
                // A Forbidden reply shows the server's error text and leaves the list and the
                // record count unchanged.
                if (response.StatusCode == System.Net.HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(response.ResponseError);
                }
                else
                {
                    foreach (var i in response?.ModelList)
                    {
                        i.MyStatus = i.Status.ToString();
                        // Only statuses whose enum value is at or below Pending can be marked
                        // expired. For example, a pending quotation whose ExpiryDate is yesterday
                        // gets its description followed by " (Expired)".
                        if (i.Status <= SaleQuotationStatus.Pending)
                        {
                            _ = i.ExpiryDate;
                            // The comparison is against today's date at midnight, so a quotation
                            // that expires today is not yet shown as expired.
                            if (i.ExpiryDate < DateTime.Now.Date)
                            {
                                i.MyStatus = i.Status.GetDescription() + " (Expired)";
                            }
                        }
                    };

                    TotalRecordCount = response.RecordCount;
                    // NoRecordExist is true exactly when the server reports zero records for this
                    // filter.
                    NoRecordExist = TotalRecordCount == 0 ? true : false;
                    // Clearing before adding means page one replaces everything, including items
                    // appended by LoadMoreItems.
                    SaleQuotation.Clear();
                    SaleQuotation.AddRange(response?.ModelList?.OrderByDescending(x => x.Date));
                }
            }
            catch (Exception)
            {
            }
            IsBusy = false;
        }

        /// <summary>  
        /// Method to delete sale quotation with validation.  
        /// </summary>  
        private async void OnDeleteSaleQuotation(object obj)
        {
            // -1 means no swipe target is recorded, so the command does nothing.
            if (ItemIndex != -1)
            {
                // Looks up the quotation by Id among the loaded items only. A quotation that has
                // been removed from the list in the meantime gives null, and nothing is deleted.
                var saleQuotation = SaleQuotation.FirstOrDefault<SaleQuotation>(a => a.Id == ItemIndex);
                if (saleQuotation != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        // Only a 204 NoContent reply counts as success. Any other status gets the
                        // in-use toast.
                        if ((await _saleQuotationService.DeleteSaleQuotations(saleQuotation.Id)).StatusCode == HttpStatusCode.NoContent)
                        {
                            // The reload adds its own one-second wait and loading dialog, so the
                            // success toast appears after the list has been refreshed.
                            await GetSaleQuotation();
                            _dialogService.ShowToast("Sale quotation has been deleted successfully.");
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
            if (e != null)
            {
                // Cast with as, so an item that is not a SaleQuotation makes this line throw a
                // null reference when Id is read.
                ItemIndex = (e.ItemData as SaleQuotation).Id;
            }
            else
            {
                ItemIndex = -1;
            }
        }
        
        /// <summary>  
        /// This method call when pull-to-refresh for sale quotation list.  
        /// </summary>  
        private async void OnRefreshCommand(object obj)
        {
            // The refresh control arrives as the command parameter, and the code below uses it
            // without a null check.
            var refreshView = obj as SfPullToRefresh;
            // When the old filter was not empty, setting it here also starts a search through the
            // setter, alongside the direct reload below.
            filter = string.Empty;
            await Task.Delay(1000);
            // The indicator is turned on only after the one-second wait.
            refreshView.IsRefreshing = true;

                // get updated collection from server
                await GetSaleQuotationData();

                // set refreshing false to hide refresh indicator
                refreshView.IsRefreshing = false;
        }


        /// <summary>  
        /// get boolean value for check sale quotation available to load further data.  
        /// </summary>  
        private bool CanLoadMoreItems(object obj)
        {
            // For example, with 20 items loaded and a TotalRecordCount of 45 this returns true.
            // With 45 loaded it returns false.
            if (SaleQuotation.Count < TotalRecordCount)
            {
                return true;
            }
            return false;
        }

        /// <summary>  
        /// Methos for load further sale quotation data on scroll.  
        /// </summary>  
        private async void LoadMoreItems(object obj)
        {
            // The list view is taken from the command parameter so its busy indicator can be shown
            // while the page loads.
            var listView = obj as SfListView;
            listView.IsBusy = true;
                // The page number comes from the loaded count. For example, 20 items give page 2
                // and 40 give page 3. With 45 items, integer division gives 2, so page 3 is
                // requested.
                var currentPage = (SaleQuotation.Count / PageSize) + 1;
                // The same filter and sort as page one are used, so appended pages continue the
                // same ordering.
                var response = await _saleQuotationService.GetAllSaleQuotation(currentPage, PageSize, OrderBy, ascSorting, filter);
                try
                {
                    // As on page one, a Forbidden reply only shows a toast and nothing is
                    // appended.
                    if (response.StatusCode == HttpStatusCode.Forbidden)
                    {
                        _dialogService.ShowToast(response.ResponseError);
                    }
                    else
                    {
                        foreach (var i in response?.ModelList)
                        {
                            i.MyStatus = i.Status.ToString();
                            if (i.Status <= SaleQuotationStatus.Pending)
                            {
                                _ = i.ExpiryDate;
                                if (i.ExpiryDate < DateTime.Now.Date)
                                {
                                    // Here the expired label is built from the enum name through
                                    // ToString, while page one uses GetDescription.
                                    i.MyStatus = i.Status.ToString() + " (Expired)";
                                }
                            }
                        };

                        if (response?.ModelList != null)
                        {
                            // New items are appended to the existing collection. Only this page is
                            // sorted by date, not the whole list.
                            SaleQuotation.AddRange(response?.ModelList?.OrderByDescending(x => x.Date));
                        }
                    }
                }
                catch (Exception)
                {
                }
            // Reached after the try block, so the busy indicator is cleared even when an exception
            // inside the try is caught.
            listView.IsBusy = false;
        }
    }
}
