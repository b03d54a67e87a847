/*
 * Shows a paged, filterable list of products from the product service. The first page is reloaded
 * whenever the filter changes, a product form sends an add or update message, a delete succeeds,
 * or the user pulls to refresh. GetProduct waits one second and shows a loading dialog around
 * GetProductData, which replaces the list with page one. LoadMoreItems appends later pages while
 * CanLoadMoreItems compares the loaded count with the server's total. Swiping a row stores its
 * product Id in ItemIndex, which the delete command then uses to find the product to delete.
 */
using Acr.UserDialogs;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace LorroTix.ViewModels
{
    public class ProductListViewModel : ViewModelBase
    {
        /// <summary>
        /// Sets both the request size and the page-number arithmetic in LoadMoreItems, so changing
        /// it changes both.
        /// </summary>
        private const int PageSize = 30;
        private const string OrderBy = "Name";
        private const bool ascSorting = false;
        /// <summary>
        /// Taken from the first-page response in GetProductData; CanLoadMoreItems compares the list
        /// length against it.
        /// </summary>
        private int TotalRecordCount;
        public InfiniteScrollCollection<Product> Products { get; }
        /// <summary>
        /// Holds a product Id, not a list position; -1 means the last swipe carried no event.
        /// </summary>
        public int ItemIndex { get; set; }
        private readonly IProductService _productService;

       // for products
        private string _filter = string.Empty;
        public string filter
        {
            get => _filter;
            set
            {
                // SetProperty returns true only when the value actually changes, so assigning the
                // same text does not query again; the search is started without awaiting it, so
                // the setter returns before results arrive.
                if (SetProperty(ref _filter, value))
                {
                    GetProduct().ConfigureAwait(true);
                }
            }
        }
        public ProductListViewModel(IConnectionService connectionService, INavigationService navigationService, IDialogService dialogService, ISettingsService settingService, IProductService ProductService)
            : base(connectionService, navigationService, dialogService, settingService)
        {
            _productService = ProductService;
            // Unsubscribing first keeps this instance from holding two handlers for the same
            // message if it subscribes again.
            MessagingCenter.Unsubscribe<ProductFormViewModel, Product>(this, "AddProduct");
            MessagingCenter.Subscribe<ProductFormViewModel, Product>(this, "AddProduct", async (sender, arg) =>
            {
                await GetProduct();
            });

            MessagingCenter.Unsubscribe<ProductFormViewModel, Product>(this, "UpdateProduct");
            MessagingCenter.Subscribe<ProductFormViewModel, Product>(this, "UpdateProduct", async (sender, arg) =>
            {
                await GetProduct();
            });
            Products = new InfiniteScrollCollection<Product>();
            // The first load is started but not awaited, so the constructor returns with Products
            // still empty.
            GetProduct().ConfigureAwait(true);

            // CanLoadMoreItems acts as the command's can-execute check, so loading more is allowed
            // only while the total is not yet reached.
            LoadMoreItemsCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);
            RefreshCommand = new Command<object>(OnRefreshCommand);
            
        }


        #region Commands
        public ICommand AddCommand => new Command(OnAddProduct);

        public ICommand FilterCommand => new Command(async () => { await GetProduct();});
        public Command<object> RefreshCommand { get; set; }
        public ICommand DeleteCommand => new Command<object>(OnDeleteProduct);
        public Command<object> LoadMoreItemsCommand { get; set; }
        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);
        public ICommand ProductTappedCommand => new Command<Syncfusion.ListView.XForms.ItemTappedEventArgs>(OnProductTapped);

        private async void OnProductTapped(Syncfusion.ListView.XForms.ItemTappedEventArgs tappedEvent)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                // The tapped row's data is cast to Product and passed to the form as its
                // navigation parameter.
                await _navigationService.NavigateToAsync<ProductFormViewModel>((Product)tappedEvent.ItemData);

                IsBusy = false;
                dlg.Hide();
            }
        }


        private async void OnAddProduct()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                IsBusy = true;
                await _navigationService.NavigateToAsync<ProductFormViewModel>();
                IsBusy = false;

            }
        }

        private async Task GetProduct()
        {
            // Each filter change starts its own call, so several requests can overlap;
            // GetProductData drops replies whose filter has changed since.
            await Task.Delay(1000);
            using (var dlg = _dialogService.Loading("Loading"))
            {
                await GetProductData();
            }
        }

        private async Task GetProductData()
        {
            IsBusy = true;

            // Keeps the filter text as it was sent, so it can be compared with the current text
            // once the reply arrives.
            var sentFilter = filter;
            var response = await _productService.GetAllProduct(1, PageSize, OrderBy, ascSorting, filter);
            // A reply for a filter that has changed since is dropped; the search for the new
            // filter fills the list.
            if (sentFilter != filter) return;

            try
            {
                if (response.StatusCode == HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(response.ResponseError);
                }
                else
                {
                    // Items are patched before they enter the collection: an empty image URL gets
                    // the "noproduct.jpg" fallback, and the currency field gets either the symbol
                    // or the code, depending on the setting.
                    foreach (var productitem in response.ModelList)
                    {
                        if (string.IsNullOrEmpty(productitem.ImageUrl))
                            productitem.ImageUrl = "noproduct.jpg";

                        if (this.CurrencySymbolEnable)
                            productitem.CurrencySymbol = this.CurrencySymbol;
                        else
                            productitem.CurrencySymbol = this.CurrencyCode;
                    }

                    TotalRecordCount = response.RecordCount;
                    NoRecordExist = TotalRecordCount == 0;

                    Products.Clear();
                    // The server is asked to sort by Name descending, but each page is re-sorted
                    // by Id ascending here. For example, Ids 7, 2, 5 arrive and show as 2, 5, 7.
                    Products.AddRange(response?.ModelList?.OrderBy(x => x.Id));
                }

            }
            catch (Exception)
            {
            }

            IsBusy = false;
        }
        private async void OnDeleteProduct(object obj)
        {
            // A null swipe event leaves -1, so the command does nothing until a row has been
            // swiped.
            if (ItemIndex!=-1)
            {
                var product = Products.FirstOrDefault(a => a.Id == ItemIndex);
                if (product != null)
                {

                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;

                        var response = await _productService.DeleteProduct(product.Id);

                        // Only a 204 No Content reply counts as success and triggers a reload; any
                        // other status shows the in-use message.
                        if (response.StatusCode == HttpStatusCode.NoContent)
                        {
                            await GetProduct();
                            _dialogService.ShowToast("Product has been deleted successfully.");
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
                var arg = e;
                ItemIndex = ((Product)arg.ItemData).Id;
            }
            else
                ItemIndex = -1;


        }
        private async void OnRefreshCommand(object obj)
        {
            var pulltorefresh = obj as SfPullToRefresh;
            // Clearing a non-empty filter starts GetProduct through the setter, and GetProductData
            // below also runs directly, so two loads can run.
            filter = string.Empty;
            await Task.Delay(1000);
            // The indicator is set only after the delay and is cleared once the reload completes.
            pulltorefresh.IsRefreshing = true;
            await GetProductData();
            pulltorefresh.IsRefreshing = false;
        }

        private bool CanLoadMoreItems(object obj)
        {
            // For example, 30 loaded out of a total of 75 gives true, and 75 out of 75 gives
            // false.
            if(Products.Count<this.TotalRecordCount)
                 return true;
            return false;
        }

        private async void LoadMoreItems(object obj)
        {
            var listview = obj as SfListView;
            listview.IsBusy = true;
            // Uses integer division on the loaded count. For example, 60 loaded items give 60 / 30
            // + 1 = 3, so the third page is requested with the current filter.
            int DisplayIndex = (Products.Count / PageSize) + 1;
            var response = await _productService.GetAllProduct(DisplayIndex, PageSize, OrderBy, ascSorting, filter);
            try
            {
                if(response.StatusCode == HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(response.ResponseError);
                }
                else
                {
                    foreach (var productitem in response.ModelList)
                    {
                        if (string.IsNullOrEmpty(productitem.ImageUrl))
                            productitem.ImageUrl = "noproduct.jpg";

                        if (this.CurrencySymbolEnable)
                            productitem.CurrencySymbol = this.CurrencySymbol;
                        else
                            productitem.CurrencySymbol = this.CurrencyCode;
                    }
                    if (response?.ModelList != null)
                    {
                        // New items are appended after the existing ones, each page sorted by Id
                        // on its own; the list is never cleared here.
                        Products.AddRange(response?.ModelList?.OrderBy(x => x.Id));
                    }


                }
               

            }
            catch (Exception)
            {

            }
            // The list's busy indicator is cleared whether the request succeeded or hit the empty
            // catch.
            listview.IsBusy = false;
        }

        #endregion Methods
    }
}
