/*
 * View model for a paged, filterable list of product categories. It loads the first page when it
 * is built. It reloads that page when the filter changes, when the form view model sends an add or
 * update message, after a delete, and on pull-to-refresh. LoadMoreItems appends further pages
 * while fewer items are loaded than TotalRecordCount. A swipe stores the category Id in ItemIndex,
 * and the delete command then reads it.
 */
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Syncfusion.ListView.XForms;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace LorroTix.ViewModels
{
    class ProductCategoryListViewModel : ViewModelBase
    {
        #region Private Variable

        /// <summary>
        /// Used both as the request size and to work out which page LoadMoreItems asks for next.
        /// </summary>
        private const int PageSize = 20;
        private const string OrderBy = "Name";
        private const bool ascSorting = false;
        /// <summary>
        /// Set only by a full reload from the server's record count; CanLoadMoreItems compares the
        /// loaded count against it.
        /// </summary>
        private int TotalRecordCount;

        private readonly IProductCategoryService _productCategoryService;

        #endregion

        #region Public Variable

        /// <summary>
        /// Holds the Id of the last swiped category, not its position in the list; -1 means nothing
        /// is swiped.
        /// </summary>
        public int ItemIndex { get; set; }

        public InfiniteScrollCollection<ProductCategory> ProductCategory { get; }

        private string _filter = string.Empty;
        public string filter
        {
            get { return _filter; }
            // SetProperty returns false for an unchanged value, so only a real change starts a
            // reload, and that reload is not awaited.
            set { if (SetProperty(ref _filter, value)) _ = GetProductCategory(); }
        }

        #endregion

        #region Constructor

        public ProductCategoryListViewModel(IConnectionService connectionService, INavigationService navigationService,
            IDialogService dialogService, ISettingsService settingService, IProductCategoryService ProductCategoryervice)
            : base(connectionService, navigationService, dialogService, settingService)
        {
            _productCategoryService = ProductCategoryervice;

            // Unsubscribing first keeps this instance to one handler per message.
            MessagingCenter.Unsubscribe<ProductCategoryFormViewModel, ProductCategory>(this, "AddProductCategory");
            // The payload is ignored; any add from the form triggers a full reload from page 1.
            MessagingCenter.Subscribe<ProductCategoryFormViewModel, ProductCategory>(this, "AddProductCategory", async (sender, arg) =>
            {
                await GetProductCategory();
            });

            MessagingCenter.Unsubscribe<ProductCategoryFormViewModel, ProductCategory>(this, "UpdateProductCategory");
            MessagingCenter.Subscribe<ProductCategoryFormViewModel, ProductCategory>(this, "UpdateProductCategory", async (sender, arg) =>
            {
                await GetProductCategory();
            });

            ProductCategory = new InfiniteScrollCollection<ProductCategory>();

            // Starts the initial load without awaiting it; the load waits one second before
            // requesting page 1.
            _ = GetProductCategory();

            // CanLoadMoreItems is the canExecute check, so loading stops once every record is
            // loaded.
            LoadMoreItemsCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);
            RefreshCommand = new Command<object>(OnRefreshCommand);
        }
        #endregion

        #region Command

        /// <summary>
        /// These expression-bodied properties build a new Command each time they are read.
        /// </summary>
        public ICommand AddCommand => new Command(OnAddProductCategory);
        public ICommand ProductCategoryTappedCommand => new Command<ItemTappedEventArgs>(OnProductCategoryTapped);
        public ICommand FilterCommand => new Command(async () => await GetProductCategory());
        public Command<object> RefreshCommand { get; set; }
        public ICommand DeleteCommand => new Command<object>(OnDeleteProductCategory);
        public Command<object> LoadMoreItemsCommand { get; set; }
        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);

        #endregion

        #region Method

        private async void OnProductCategoryTapped(ItemTappedEventArgs selectedProductCategory)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                // The tapped category is passed as the navigation parameter so the form opens on
                // that item.
                await _navigationService.NavigateToAsync<ProductCategoryFormViewModel>((ProductCategory)selectedProductCategory?.ItemData);
                IsBusy = false;
                dlg.Hide();
            }
        }

        private async void OnAddProductCategory()
        {
            using (_dialogService.Loading("Loading"))
            {
                IsBusy = true;
                await _navigationService.NavigateToAsync<ProductCategoryFormViewModel>();
                IsBusy = false;
            }
        }

        private async Task GetProductCategory()
        {
            // Each filter change waits a second before querying, and the stale-filter check below
            // drops replies for superseded filters.
            await Task.Delay(1000);
            using (_dialogService.Loading("Loading"))
            {
                await GetProductCategoryData();
            }
        }

        private async Task GetProductCategoryData()
        {
            IsBusy = true;

            // Captured before the awaited request so the reply can be matched to the filter that
            // produced it.
            var sentFilter = filter;
            var list = await _productCategoryService.GetAllProductCategory(1, PageSize, OrderBy, ascSorting, filter);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;

            try
            {
                // On Forbidden, the server's error is shown and the list and TotalRecordCount stay
                // as they were.
                if (list.StatusCode == HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(list.ResponseError);
                }
                else
                {
                    TotalRecordCount = list.RecordCount;
                    NoRecordExist = TotalRecordCount == 0 ? true : false;

                    // Replacing the list with page 1 resets paging. For example, 40 loaded items
                    // become 20, so the next load more asks for page 2 again.
                    ProductCategory.Clear();

                    // The sort by Id applies only to this page's items on the client.
                    ProductCategory.AddRange(list?.ModelList?.OrderBy(x => x.Id));
                }
            }
            catch (Exception)
            {
            }
            IsBusy = false;
        }

        private async void OnDeleteProductCategory(object obj)
        {
            // -1 means no swipe has recorded a target.
            if (ItemIndex != -1)
            {
                // Only the loaded items are searched, matched by Id.
                var category = ProductCategory.FirstOrDefault(a => a.Id == ItemIndex);

                if (category != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;

                        var result = await _productCategoryService.DeleteProductCategory(category.Id);

                        // Only NoContent counts as success; every other status is reported as the
                        // data being in use.
                        if(result.StatusCode == HttpStatusCode.NoContent)
                        {
                            // Reloading page 1 also refreshes TotalRecordCount after the removal.
                            await GetProductCategory();

                            _dialogService.ShowToast("Product category has been deleted successfully.");
                        } else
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
            // Null arguments clear the target to -1.
            ItemIndex = e != null ? ((ProductCategory)e.ItemData).Id : -1;
        }

        private async void OnRefreshCommand(object obj)
        {
            var sfpulltorefresh = obj as Syncfusion.SfPullToRefresh.XForms.SfPullToRefresh;
            // If the filter was not empty, going through the property setter also starts its own
            // delayed reload, in addition to the direct load below.
            filter = string.Empty;
            await Task.Delay(1000);
            sfpulltorefresh.IsRefreshing = true;
            await GetProductCategoryData();
            sfpulltorefresh.IsRefreshing = false;
        }

        private bool CanLoadMoreItems(object obj)
        {
            // For example, with 20 loaded of 45 this returns true, and with 45 of 45 it returns
            // false.
            if (ProductCategory.Count < TotalRecordCount) return true;
            return false;
        }

        private async void LoadMoreItems(object obj)
        {
            var listView = obj as SfListView;
            listView.IsBusy = true;
            // Integer division gives the next page: 20 loaded items lead to page 2, and 40 lead to
            // page 3.
            var pageIndex = ProductCategory.Count / PageSize + 1;

            // The current filter is sent, and unlike the first-page load there is no check for a
            // filter change during the request.
            var list = await _productCategoryService.GetAllProductCategory(pageIndex, PageSize, OrderBy, ascSorting, filter);

            try
            {
                if (list.StatusCode == HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(list.ResponseError);
                }
                else if (list?.ModelList != null)
                    ProductCategory.AddRange(list.ModelList.OrderBy(x => x.Id));
            }
            catch (Exception)
            {
            }

            listView.IsBusy = false;
        }

        #endregion
    }
}
