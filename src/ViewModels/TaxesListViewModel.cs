/*
 * Drives the paged, filterable tax list. The constructor subscribes to the form's AddTax and
 * UpdateTax messages and starts the first load. GetTaxesData replaces the list with page 1 for the
 * current filter, and it records the server's total, which CanLoadMoreItems compares with the held
 * count before LoadMoreItems appends the next page. A swipe stores the swiped tax's Id in
 * ItemIndex, and DeleteCommand deletes the loaded tax with that Id. Tapping a row opens
 * TaxesFormViewModel with that tax, while Add opens it with no argument.
 */
using Acr.UserDialogs;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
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
    internal class TaxesListViewModel : ViewModelBase
    {
        
        readonly ITaxesService _taxesService;
        /// <summary>
        /// Also used in LoadMoreItems to work out which page to request next.
        /// </summary>
        const int PageSize = 10;
        const string OrderBy = "Name";
        /// <summary>
        /// Every request sends these fixed sort settings: by Name with ascSorting false.
        /// </summary>
        const bool ascSorting = false;
        string _filter = string.Empty;
        /// <summary>
        /// The total record count from the latest first-page reply, not the number of items held.
        /// </summary>
        int TotalRecordCount;
        public InfiniteScrollCollection<Tax> Taxes { get; }
        /// <summary>
        /// Holds a tax Id rather than a list position, and -1 when a swipe arrives without event
        /// args.
        /// </summary>
        public int ItemIndex { get; set; }
        public string filter
        {
            get => _filter;
            set
            {
                // Only a real change reloads. The reload is not awaited, so the setter returns
                // before any data arrives.
                if (SetProperty(ref _filter, value, nameof(filter))){
                    GetTaxes().ConfigureAwait(true);
                }

            }
        }

        public TaxesListViewModel(IConnectionService connectionService, INavigationService navigationService, IDialogService dialogService, ISettingsService settingService,
            ITaxesService taxesService) : base(connectionService, navigationService, dialogService, settingService)
        {
            _taxesService = taxesService;

            // Unsubscribing before subscribing leaves this instance with one handler per message
            // name.
            MessagingCenter.Unsubscribe<TaxesFormViewModel, Tax>(this, "AddTax");
            MessagingCenter.Subscribe<TaxesFormViewModel, Tax>
                (this, "AddTax", async (sender, arg) =>
                {
                    await GetTaxes();

                });

            MessagingCenter.Unsubscribe<TaxesFormViewModel, Tax>(this, "UpdateTax");
            MessagingCenter.Subscribe<TaxesFormViewModel, Tax>
                (this, "UpdateTax", async (sender, arg) =>
                {
                    await GetTaxes();

                });
            Taxes = new InfiniteScrollCollection<Tax>();

            // The first load is not awaited, so the constructor returns before Taxes is filled.
            GetTaxes().ConfigureAwait(true);
            // CanLoadMoreItems decides whether the list view may ask for another page.
            LoadMoreItemsCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);
            RefreshCommand = new Command<object>(OnRefreshCommand);
        }

        public Command<object> RefreshCommand { get; set; }

        public ICommand DeleteCommand
        {
            get
            {
                return new Xamarin.Forms.Command<object>(OnDeleteTaxes);
            }
        }

        public Command<object> LoadMoreItemsCommand { get; set; }

        public ICommand SwipeCommand
        {
            get { return new Xamarin.Forms.Command<SwipingEventArgs>(OnSwipe); }
        }
        public ICommand FilterCommand
        {
            get
            {
                return new Xamarin.Forms.Command(async () => await GetTaxes());
            }
        }

        public ICommand AddCommand
        {
            get
            {
                return new Xamarin.Forms.Command(OnAddTaxes);
            }
        }

        /// <summary>
        /// The navigation is not awaited, so the loading dialog is disposed and IsBusy is cleared
        /// right after navigation starts.
        /// </summary>
        private void OnAddTaxes()
        {
            using (_dialogService.Loading("Loading"))
            {
                IsBusy = true;
                _navigationService.NavigateToAsync<TaxesFormViewModel>();
                IsBusy = false;
            }
        }

        public ICommand TaxesTappedCommand
        {
            get { return new Xamarin.Forms.Command<ItemTappedEventArgs>(OnTaxesTapped); }
        }

        private async void OnTaxesTapped(ItemTappedEventArgs selectedTax)
        {
            using (IProgressDialog dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                // When ItemData is not a Tax, the cast yields null and the form opens in add mode.
                await _navigationService.NavigateToAsync<TaxesFormViewModel>(selectedTax?.ItemData as Tax);
                IsBusy = false;
                dlg.Hide();
            }
        }

        private async void OnDeleteTaxes(object obj)
        {
            // -1 means the last swipe carried no item.
            if (ItemIndex != -1)
            {
                // Only taxes already loaded into Taxes can be found. An Id that is not on a loaded
                // page does nothing.
                var Tax = Taxes.FirstOrDefault(a => a.Id == ItemIndex);
                if (Tax != null)
                {
                    using (IProgressDialog dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        ResponseModel<Tax> taxes = await _taxesService.DeleteTaxes(Tax.Id);
                        // Only 204 NoContent counts as a delete. Any other status shows the in-use
                        // toast and leaves the list unchanged.
                        if (taxes.StatusCode == HttpStatusCode.NoContent)
                        {
                            await GetTaxes();
                            _dialogService.ShowToast("Tax has been deleted successfully.");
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
                ItemIndex = (e.ItemData as Tax).Id;
            }
            else
            {
                ItemIndex = -1;
            }
        }

        private async void OnRefreshCommand(object obj)
        {
            // Clearing the filter triggers its own reload through the filter setter. After that,
            // this method waits 1 s, shows the refresh spinner, and loads again directly.
            SfPullToRefresh sfpulltorefresh = obj as SfPullToRefresh;
            filter = string.Empty;

            await Task.Delay(1000);
            sfpulltorefresh.IsRefreshing = true;

            await GetTaxesData();

            sfpulltorefresh.IsRefreshing = false;
        }

        private async Task GetTaxes()
        {
            // Waits one second before showing the loading dialog and requesting page 1.
            await Task.Delay(1000);
            using (_dialogService.Loading("Loading"))
            {
                await GetTaxesData();
            }
        }

        private async Task GetTaxesData()
        {
            IsBusy = true;
            
            // Captured before the await so the check below compares against the filter the request
            // was sent with.
            var sentFilter = filter;
            var list = await _taxesService.GetAllTaxesPaginated(1, PageSize, OrderBy, ascSorting, filter);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;
            try
            {
                // A 403 shows the server's message and leaves the current items in place.
                if (list.StatusCode == HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(list.ResponseError);
                }
                else
                {
                    // RecordCount is the server total. For example, 23 total with 10 loaded lets
                    // CanLoadMoreItems allow more pages.
                    TotalRecordCount = list.RecordCount;
                    NoRecordExist = TotalRecordCount == 0;
                    // Cleared first, so a reload replaces the items instead of appending page 1
                    // again.
                    Taxes.Clear();
                    Taxes.AddRange(list?.ModelList);
                }
            }
            catch (Exception ex)
            {
                // something went wrong
            }
            IsBusy = false;
        }

        private bool CanLoadMoreItems(object obj)
        {
            // With 10 held and 23 total this returns true; with 23 held it returns false.
            if (Taxes.Count < TotalRecordCount)
                return true;
            else
                return false;
        }

        private async void LoadMoreItems(object obj)
        {
            var listview = obj as SfListView;
            listview.IsBusy = true;
            // The next page comes from the held count: 10 items gives page 2, and 20 gives page 3.
            int page = Taxes.Count / PageSize + 1;
           
            var list = await _taxesService.GetAllTaxesPaginated(page, PageSize, OrderBy, ascSorting, filter);
            try
            {
                if (list.StatusCode == HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(list.ResponseError);
                }
                else
                {
                    // A missing ModelList appends nothing, and the page number stays where it was.
                    if (list?.ModelList != null)
                    {
                        Taxes.AddRange(list.ModelList);
                    }
                    
                }
            }
            catch (Exception ex)
            {
                // something went wrong
            }

            // Clears the list view's busy indicator whether the request succeeded, was forbidden,
            // or threw.
            listview.IsBusy = false;
        }
    }
}
