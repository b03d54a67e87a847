/*
 * Backs a product-wise profit report screen. It holds the filter parameters, loads lookup lists
 * for categories, products, brands, customers and optionally branches, fetches the report rows and
 * works out a profit percentage for each row. The selected-item setters write their Ids straight
 * into the shared ProductWiseProfitReportParams object, which the constructor creates before any
 * setter can run. InitializeAsync runs the report once with the default date range and fills the
 * lookup lists, and OnShowReport re-runs it later with the chosen filters. The PDF and send
 * actions pass the same parameters object to base-class helpers.
 */
using Acr.UserDialogs;
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.PopupLayout;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LorroTix.ViewModels.Reports
{
    /// <summary>
    /// View model whose filter selections, report rows and empty-state flags are bound by the
    /// report page; ViewModelBase supplies the dialog service, busy state, branch settings and
    /// report export helpers used here.
    /// </summary>
    class ProductWiseProfitReportFormViewModel : ViewModelBase
    {
        #region Read only properties
        readonly IDownloader downloader = DependencyService.Get<IDownloader>(DependencyFetchTarget.GlobalInstance);
        /// <summary>
        /// Service fields stay null until the constructor assigns them from its injected arguments.
        /// </summary>
        readonly IProductWiseProfitReportService _productWiseProfitReportService = null;
        readonly IBranchService _branchService = null;
        readonly IProductCategoryService _productCategoryService = null;
        readonly IProductService _productService = null;
        readonly IBrandService _brandService = null;
        readonly ICustomerService _customerService = null;
        #endregion

        #region Property Setters and Getters

        ObservableCollection<ProductWiseProfitReportItem> productWiseProfitReportItems = null;
        /// <summary>
        /// Assigning a new collection also refreshes the copy/print and option button flags through
        /// ShowActionButtons.
        /// </summary>
        public ObservableCollection<ProductWiseProfitReportItem> ProductWiseProfitReportItems
        {
            set
            {
                SetProperty(ref productWiseProfitReportItems, value);
                ShowActionButtons();
            }
            get => productWiseProfitReportItems;
        }

        /// <summary>
        /// Single parameters object shared by every filter setter, the report fetch and the
        /// PDF/send actions, so a change made in one place is seen by all of them.
        /// </summary>
        ProductWiseProfitReportParams productWiseProfitReportParams = null;
        public ProductWiseProfitReportParams ProductWiseProfitReportParams
        {
            set => SetProperty(ref productWiseProfitReportParams, value);
            get => productWiseProfitReportParams;
        }

        List<ProductCategory> productCategoryList = null;
        public List<ProductCategory> ProductCategoryList
        {
            set => SetProperty(ref productCategoryList, value);
            get => productCategoryList;
        }

        ProductCategory selectedProductCategory = null;
        /// <summary>
        /// Mirrors the selection into the report parameters; clearing the selection sets
        /// ProductCategoryId to null, which removes the category filter.
        /// </summary>
        public ProductCategory SelectedProductCategory
        {
            set
            {
                SetProperty(ref selectedProductCategory, value);
                ProductWiseProfitReportParams.ProductCategoryId = selectedProductCategory?.Id;
            }
            get => selectedProductCategory;
        }

        /// <summary>
        /// Positions within BranchList, not branch Ids; OnShowReport converts them to Ids just
        /// before fetching.
        /// </summary>
        List<int> selectedBranchIndices = null;
        public List<int> SelectedBranchIndices
        {
            set => SetProperty(ref selectedBranchIndices, value);
            get { return selectedBranchIndices; }
        }

        List<Branch> branchList = null;
        public List<Branch> BranchList
        {
            set => SetProperty(ref branchList, value);
            get => branchList;
        }

        Branch selectedBranch = null;
        public Branch SelectedBranch
        {
            set => SetProperty(ref selectedBranch, value);
            get => selectedBranch;
        }

        ObservableCollection<Product> productList = null;
        public ObservableCollection<Product> ProductList
        {
            set => SetProperty(ref productList, value);
            get => productList;
        }

        Product selectedProduct = null;
        /// <summary>
        /// Same pattern as the category setter: a null selection sets ProductId to null in the
        /// parameters.
        /// </summary>
        public Product SelectedProduct
        {
            set
            {
                SetProperty(ref selectedProduct, value);
                ProductWiseProfitReportParams.ProductId = selectedProduct?.Id;
            }
            get => selectedProduct;
        }

        List<Brand> brandList = null;
        public List<Brand> BrandList
        {
            set => SetProperty(ref brandList, value);
            get => brandList;
        }

        Brand selectedBrand = null;
        public Brand SelectedBrand
        {
            set
            {
                SetProperty(ref selectedBrand, value);
                ProductWiseProfitReportParams.BrandId = selectedBrand?.Id;
            }
            get => selectedBrand;
        }

        ObservableCollection<Customer> customerList = null;
        public ObservableCollection<Customer> CustomerList
        {
            set => SetProperty(ref customerList, value);
            get => customerList;
        }

        Customer selectedCustomer = null;
        /// <summary>
        /// Besides the Id, copies the customer's name and currency details into a Contact on the
        /// parameters.
        /// </summary>
        public Customer SelectedCustomer
        {
            set
            {
                SetProperty(ref selectedCustomer, value);
                // Reset first so that a null selection leaves no customer filter in the
                // parameters.
                ProductWiseProfitReportParams.CustomerId = null;
                if (selectedCustomer != null)
                {
                    ProductWiseProfitReportParams.CustomerId = selectedCustomer.Id;
                    ProductWiseProfitReportParams.Customer = new Contact()
                    {
                        Id = selectedCustomer.Id,
                        CurrencyId = SelectedCustomer.CurrencyId,
                        CurrencyCode = selectedCustomer.CurrencyCode,
                        CurrencySymbol = selectedCustomer.CurrencySymbol,
                        Name = selectedCustomer.Name,
                    };
                }
            }
            get => selectedCustomer;
        }
        
        void ShowActionButtons()
        {
            if(ProductWiseProfitReportParams.Id > 0)
            {
                ShowCopyPrintButton = true;
                ShowOptionButton = true;
            }
            else
            {
                ShowCopyPrintButton = true;
                ShowOptionButton = true;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// The parameters object is created before the services are stored, because the selection
        /// setters dereference it.
        /// </summary>
        public ProductWiseProfitReportFormViewModel(IConnectionService connectionService,
            INavigationService navigationService,
            IProductCategoryService productCategoryService,
            IBranchService branchService,
            ICustomerService customerService,
            IBrandService brandService,
            IDialogService dialogService,
            ISettingsService settingService,
            IProductService productService,
            IProductWiseProfitReportService productWiseProfitReportService) : base(connectionService:connectionService, navigationService: navigationService, dialogService: dialogService, settingsService: settingService)
        {
            // Default range is one month back from today up to today, both at midnight; for
            // example, opened on 15 March the range is 15 February to 15 March.
            ProductWiseProfitReportParams = new ProductWiseProfitReportParams
            {
                From = DateTime.Now.Date.AddMonths(-1),
                To = DateTime.Now.Date,
            };

            _productWiseProfitReportService = productWiseProfitReportService;
            _productCategoryService = productCategoryService;
            _brandService = brandService;
            _customerService = customerService;
            _productService = productService;
            _branchService = branchService;
        }
        #endregion

        #region Command

        /// <summary>
        /// Each of these properties builds a new Command every time it is read.
        /// </summary>
        public ICommand ProductCategoryChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnProductCategoryChange);
        public ICommand ProductChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnProductChange);
        public ICommand BrandChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnBrandChange);
        public ICommand CustomerChangeCommand => new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(OnCustomerChange);
        public ICommand ShowReportCommand => new Command(OnShowReport);
        public ICommand PDFCommand => new Command(OnPDFReport);
        public ICommand SendCommand => new Command(OnSendReport);
        public ICommand DisplayActionSheetCommand => new Command<object>(OnDisplayActionSheetCommand);
        public ICommand OpenFullScreenDialog => new Command(DisplayFullScreenDialog);
        #endregion

        #region Methods
        /// <summary>
        /// Shows a native action sheet and routes the chosen button text to the PDF or send
        /// handler.
        /// </summary>
        private async void OnDisplayActionSheetCommand(object obj)
        {
            if (ProductWiseProfitReportParams.Id > 0 || ProductWiseProfitReportParams.Id == 0)
            {
                // The returned string is matched against the exact button labels, so any label
                // change here must also be made in the case labels below.
                var action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Download PDF", "Send");
                switch (action)
                {
                    case "Cancel":
                        break;
                    case "Download PDF":
                        OnPDFReport();
                        break;
                    case "Send":
                        OnSendReport();
                        break;
                }
            }
        }

        /// <summary>
        /// Expects the bound parameter to be the SfPopupLayout; it shows the popup sized to its
        /// content height rather than full screen.
        /// </summary>
        private void DisplayFullScreenDialog(object obj)
        {
            SfPopupLayout view = obj as SfPopupLayout;
            view.PopupView.IsFullScreen = false;
            view.PopupView.AutoSizeMode = AutoSizeMode.Height;
            view.Show(false);
        }

        /// <summary>
        /// An empty selection value means the user cleared the combo box, so the selected category
        /// and its filter Id are reset to null.
        /// </summary>
        void OnProductCategoryChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedProductCategory = null;
            }
        }

        void OnProductChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedProduct = null;
            }
        }

        void OnCustomerChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedCustomer = null;
            }
        }

        void OnBrandChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedBrand = null;
            }
        }

        /// <summary>
        /// Computes markup on cost for each row, in place, on the current collection.
        /// </summary>
        private void calculatePercentage()
        {
            if (productWiseProfitReportItems == null)
                return;

            foreach (var item in productWiseProfitReportItems)
            {
                // Rows with zero or negative cost get 0, which also avoids dividing by zero.
                if (item.Cost > 0)
                {
                    // Example: Revenue 150 and Cost 100 give (50 / 100) * 100 = 50.00; Revenue 90
                    // and Cost 120 give -25.00.
                    item.Percentage = decimal.Round((((item.Revenue - item.Cost) / item.Cost) * 100), 2);
                }
                else
                    item.Percentage = 0;

            }
        }

        /// <summary>
        /// Re-runs the report with the current filters, fills branch names, updates the empty-state
        /// flags and percentages, then closes the filter popup.
        /// </summary>
        async void OnShowReport()
        {
            var progress = _dialogService.Loading("Loading");
            progress.Show();
            try
            {

            // When no branch indices were chosen, BranchIds keeps whatever value it already had.
            if (SelectedBranchIndices != null)
            {
                List<int> branchIds = new List<int>();
                foreach (var index in SelectedBranchIndices)
                {
                    // Example: indices [0, 2] over branches with Ids 5, 7 and 9 produce BranchIds
                    // [5, 9].
                    branchIds.Add(BranchList[index].Id);
                }
                ProductWiseProfitReportParams.BranchIds = branchIds.ToArray();
            }
            var responseProductWiseProfitReportItems = await _productWiseProfitReportService.ProductWiseProfitReport(ProductWiseProfitReportParams);
            // A null response or null ModelList leaves the item collection null, which the later
            // null checks handle.
            ProductWiseProfitReportItems = responseProductWiseProfitReportItems?.ModelList?.ToObservableCollection();

            if (ProductWiseProfitReportItems != null)
            {
                foreach (var item in ProductWiseProfitReportItems)
                {
                    if (BranchList != null && BranchList.Count > 0)
                    {
                        // BranchName stays null when no branch in BranchList has the row's
                        // BranchId.
                        item.BranchName = BranchList.FirstOrDefault(x => x.Id == item.BranchId)?.Name;
                    }
                }
            }

            // The two flags are always opposites and drive the empty-state and results views.
            NoRecordExist = (ProductWiseProfitReportItems == null || ProductWiseProfitReportItems.Count == 0) ? true : false;
            RecordExist = (ProductWiseProfitReportItems != null && ProductWiseProfitReportItems.Count > 0) ? true : false;
            // Runs after the collection is assigned, because it reads the backing field.
            calculatePercentage();
            IsBusy = true;
            MasterGroupValidateToggle = false; //Close the Popup
            }
            finally
            {
                progress.Hide();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Exports the current parameters through the base helper under the report key and display
        /// title.
        /// </summary>
        void OnPDFReport()
        {
            string param = "Product Wise Profit Report";
            PDFReport("ProductWiseProfitReport", ProductWiseProfitReportParams, param);
        }

        void OnSendReport()
        {
            string param = "Product Wise Profit Report";
            SendReport("ProductWiseProfitReport", ProductWiseProfitReportParams, param);
        }

        /// <summary>
        /// Called on page entry; the loading dialog is disposed when the using block ends, after
        /// all lookups finish.
        /// </summary>
        public async override Task InitializeAsync(object data)
        {
            using (var progress = _dialogService.Loading("Loading"))
            {
                PageTitle = "Product Wise Profit Report";
                // First fetch uses the constructor's default date range with no other filters set.
                var responseProductWiseProfitReportItems = await _productWiseProfitReportService.ProductWiseProfitReport(ProductWiseProfitReportParams);
                ProductWiseProfitReportItems = responseProductWiseProfitReportItems?.ModelList?.ToObservableCollection();
                calculatePercentage();

                NoRecordExist = (ProductWiseProfitReportItems == null || ProductWiseProfitReportItems.Count == 0) ? true : false;
                RecordExist = (ProductWiseProfitReportItems != null && ProductWiseProfitReportItems.Count > 0) ? true : false;

                // Lookup lists are fetched one after another; each one is assigned as soon as its
                // call completes.
                var responseProductCategories = await _productCategoryService.GetProductCategories();
                ProductCategoryList = responseProductCategories?.ModelList;

                var responseProducts = await _productService.GetProductForSale(null);
                ProductList = responseProducts?.ModelList.ToObservableCollection();

                var responseBrands = await _brandService.GetAllBrands();
                BrandList = (responseBrands?.ModelList);

                var responseCustomers = await _customerService.GetAllCustomers(null, null);
                CustomerList = responseCustomers?.ModelList.ToObservableCollection();

                // Branches are loaded only when branch support is enabled, and BranchHeight
                // collapses the branch picker row to 0 otherwise.
                if (EnableBranch)
                {
                    var responseBranches = await _branchService.GetAllBranches();
                    BranchList = (responseBranches?.ModelList);

                    BranchHeight = 60;
                }
                else
                {
                    if (EnableBranch == false)
                    {
                        BranchHeight = 0;
                    }
                }
            }

        }
        #endregion
    }
}
