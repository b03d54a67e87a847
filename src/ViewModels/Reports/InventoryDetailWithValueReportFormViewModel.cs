/*
 * Backs a form that fetches a stock-on-hand report with stock values, lets the user narrow it by
 * category, warehouse, product, brand and branches, and exports or sends it. InitializeAsync loads
 * a first report using only the default parameters (today's date) and fills the pick lists. After
 * that, the selection setters write each chosen item's Id into the shared InventoryDetailParams
 * object, and OnShowReport sends that object to the report service. Both loading paths append a
 * "Total stock value:" row that sums the StockValue of the returned rows. The PDF and send actions
 * pass the same parameters object to base-class helpers, so they use whatever filters are set at
 * that moment.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.PopupLayout;
using LorroTix.Enumerations;
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Xamarin.Forms;
using SelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;

namespace LorroTix.ViewModels.Reports
{
    class InventoryDetailWithValueReportFormViewModel : ViewModelBase
    {
        private readonly IDownloader downloader = DependencyService.Get<IDownloader>();
        private readonly IInventoryDetailWithValueReportService _inventoryDetailWithValueReportService;
        private readonly IWarehouseService _warehouseService;
        private readonly IProductCategoryService _productCategoryService;
        private readonly IBrandService _brandService;
        private readonly IProductService _productService;
        private readonly IBranchService _branchService;

        #region Properties

        private ObservableCollection<InventoryDetailReportItem> inventoryDetailReportItems;

        /// <summary>
        /// Assigning a new collection also calls ShowActionButtons, so every reload of report rows,
        /// including a null result, turns the copy/print and option buttons back on.
        /// </summary>
        public ObservableCollection<InventoryDetailReportItem> InventoryDetailReportItems
        {
            get { return inventoryDetailReportItems; }
            set
            {
                SetProperty(ref inventoryDetailReportItems, value);
                ShowActionButtons();
            }
        }


        /// <summary>
        /// The Selected* setters write into this object without a null check, so it must be
        /// assigned before any of them runs; the constructor does this first. Replacing it discards
        /// every filter already chosen.
        /// </summary>
        private InventoryDetailParams inventoryDetailParams;

        public InventoryDetailParams InventoryDetailParams
        {
            get { return inventoryDetailParams; }
            set { SetProperty(ref inventoryDetailParams, value); }
        }

        private List<ProductCategory> productCategoryList;

        public List<ProductCategory> ProductCategoryList
        {
            get { return productCategoryList; }
            set { SetProperty(ref productCategoryList, value); }
        }

        private ProductCategory selectedProductCategory;

        public ProductCategory SelectedProductCategory
        {
            get => selectedProductCategory;
            set
            {
                SetProperty(ref selectedProductCategory, value);
                // A null selection writes a null ProductCategoryId, which removes the category
                // filter from the next request.
                InventoryDetailParams.ProductCategoryId = selectedProductCategory?.Id;
            }
        }

        /// <summary>
        /// Holds the picker index as a string: "0" for Average Cost, "1" for Sale Price and "2" for
        /// Purchase Price, kept in step with StockValueOn by OnStockValueChange.
        /// </summary>
        private string _StockValueIndexNo;

        public string StockValueIndexNo
        {
            get
            {
                return _StockValueIndexNo;
            }
            set
            {
                SetProperty(ref _StockValueIndexNo, value);
            }
        }

        /// <summary>
        /// These are positions in BranchList, not branch Ids; OnShowReport maps them to Ids. For
        /// example, with BranchList [A (Id 7), B (Id 12)], indices [1] become BranchIds [12].
        /// </summary>
        private List<int> selectedBranchIndices;

        public List<int> SelectedBranchIndices
        {
            get { return selectedBranchIndices; }
            set { SetProperty(ref selectedBranchIndices, value); }
        }

        private List<Branch> branchList;

        public List<Branch> BranchList
        {
            get { return branchList; }
            set { SetProperty(ref branchList, value); }
        }

        private Branch selectedBranch;

        public Branch SelectedBranch
        {
            get { return selectedBranch; }
            set { SetProperty(ref selectedBranch, value); }
        }

        private List<Warehouse> warehouseList;

        public List<Warehouse> WarehouseList
        {
            get { return warehouseList; }
            set { SetProperty(ref warehouseList, value); }
        }

        private Warehouse selectedWarehouse;

        public Warehouse SelectedWarehouse
        {
            get => selectedWarehouse;
            set
            {
                SetProperty(ref selectedWarehouse, value);
                // Clearing the warehouse writes a null WarehouseId, so the next report is not
                // limited to one warehouse.
                InventoryDetailParams.WarehouseId = selectedWarehouse?.Id;
            }
        }

        private ObservableCollection<Product> productList;

        public ObservableCollection<Product> ProductList
        {
            get { return productList; }
            set { SetProperty(ref productList, value); }
        }



        private Product selectedProduct;

        public Product SelectedProduct
        {
            get => selectedProduct;
            set
            {
                SetProperty(ref selectedProduct, value);
                // The product filter follows the same rule: null clears ProductId in the request.
                InventoryDetailParams.ProductId = selectedProduct?.Id;
            }
        }

        private List<Brand> brandList;

        public List<Brand> BrandList
        {
            get { return brandList; }
            set { SetProperty(ref brandList, value); }
        }

        private Brand selectedBrand;

        public Brand SelectedBrand
        {
            get => selectedBrand;
            set
            {
                SetProperty(ref selectedBrand, value);
                // A null brand clears BrandId in the request.
                InventoryDetailParams.BrandId = selectedBrand?.Id;
            }
        }



        #endregion

        #region Constructor

        public InventoryDetailWithValueReportFormViewModel(IConnectionService connectionService, INavigationService navigationService, IProductCategoryService productCategoryService,
            IBranchService branchService, IBrandService brandService,
            IDialogService dialogService, ISettingsService settingService,
            IInventoryDetailWithValueReportService inventoryDetailWithValueReportService,
            IWarehouseService warehouseService,
            IProductService productService)
            : base(connectionService, navigationService, dialogService, settingService)
        {
            // DateTime.Now.Date drops the time part, so the default AsOfDate is midnight of the
            // current local day.
            InventoryDetailParams = new InventoryDetailParams() { AsOfDate = DateTime.Now.Date};

            _inventoryDetailWithValueReportService = inventoryDetailWithValueReportService;
            _warehouseService = warehouseService;
            _productCategoryService = productCategoryService;
            _productService = productService;
            _branchService = branchService;
            _brandService = brandService;

        }

        #endregion

        #region ICommand

        /// <summary>
        /// Each getter builds a new Command object every time it is read.
        /// </summary>
        public ICommand StockValueChangeCommand => new Command<SelectionChangedEventArgs>(OnStockValueChange);
        public ICommand ProductCategoryChangeCommand => new Command<SelectionChangedEventArgs>(OnProductCategoryChange);
        public ICommand WarehouseChangeCommand => new Command<SelectionChangedEventArgs>(WarehouseChange);
        public ICommand ProductChangeCommand => new Command<SelectionChangedEventArgs>(OnProductChange);
        public ICommand BrandChangeCommand => new Command<SelectionChangedEventArgs>(OnBrandChange);
        public ICommand ShowReportCommand => new Command(OnShowReport);
        public ICommand PDFCommand => new Command(OnPDFReport);
        public ICommand SendCommand => new Command(OnSendReport);
        public ICommand OpenFullScreenDialog => new Command(DisplayFullScreenDialog);
        public ICommand DisplayActionSheetCommand => new Command<object>(OnDisplayActionSheetCommand);
        #endregion

        #region Methods

        /// <summary>
        /// Both paths enable the copy/print and options buttons, whatever the value of the request
        /// Id.
        /// </summary>
        private void ShowActionButtons()
        {
            if (InventoryDetailParams.Id > 0)
            {
                ShowCopyPrintButton = true;
                ShowOptionButton = true;
                return;
            }

            ShowCopyPrintButton = true;
            ShowOptionButton = true;
        }

        private async void OnDisplayActionSheetCommand(object obj)
        {
            if (this.InventoryDetailParams.Id > 0 || this.InventoryDetailParams.Id == 0)
            {
                // Cancel or dismissing the sheet returns a value that matches neither case, so
                // nothing runs.
                var action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Download PDF", "Send");

                switch (action)
                {
                    case "Download PDF":
                        OnPDFReport();
                        break;
                    case "Send":
                        OnSendReport();
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// A null selection resets to Average Cost (index "0"). A value that matches none of the
        /// three labels leaves both the index and StockValueOn unchanged.
        /// </summary>
        private void OnStockValueChange(SelectionChangedEventArgs e)
        {
            if (e.Value is null)
            {
                StockValueIndexNo = "0";
                this.InventoryDetailParams.StockValueOn = StockValueOn.AverageCost;
                return;
            }
            if (e.Value == "Average Cost")
            {
                StockValueIndexNo = "0";
                this.InventoryDetailParams.StockValueOn = StockValueOn.AverageCost;
                return;
            }
            if (e.Value == "Sale Price")
            {
                StockValueIndexNo = "1";
                this.InventoryDetailParams.StockValueOn = StockValueOn.SalePrice;
                return;
            }
            if (e.Value == "Purchase Price")
            {
                StockValueIndexNo = "2";
                this.InventoryDetailParams.StockValueOn = StockValueOn.PurchasePrice;
            }
        }

        private void OnProductCategoryChange(SelectionChangedEventArgs e)
        {
            // Only an empty value is handled here. Clearing the selection also nulls
            // ProductCategoryId through the property setter, and other values are ignored by this
            // handler.
            if (e.Value == "")
                SelectedProductCategory = null;
        }

        private void WarehouseChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
                SelectedWarehouse = null;
        }

        private void OnProductChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
                SelectedProduct = null;
        }

        private void OnBrandChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
                SelectedBrand = null;
        }

        /// <summary>
        /// Builds the request from the current filters, fetches the report, fills in branch names,
        /// sets the record flags and appends a total row. ShowValue is set to true here, but the
        /// request sent by InitializeAsync does not set it.
        /// </summary>
        private async void OnShowReport()
        {
            var progressDialog = _dialogService.Loading("Loading");
            progressDialog.Show();

            InventoryDetailParams.ShowValue = true;

            // When no branches have been picked, BranchIds keeps whatever value it already had on
            // the request object.
            if (SelectedBranchIndices != null)
            {
                var branchIds = new List<int>();

                foreach (var index in SelectedBranchIndices)
                {
                    // Every index must be valid for the current BranchList. A stale index after
                    // BranchList changes would throw.
                    branchIds.Add(BranchList[index].Id);
                }

                InventoryDetailParams.BranchIds = branchIds.ToArray();
            }

            var stockReport = await _inventoryDetailWithValueReportService.InventoryDetailWithValueReport(InventoryDetailParams);

            // This is null when the service returns null or the result has no ModelList, and the
            // loop below then iterates an empty sequence.
            InventoryDetailReportItems = stockReport?.ModelList?.ToObservableCollection();

            foreach (var item in InventoryDetailReportItems ?? Enumerable.Empty<InventoryDetailReportItem>())
            {
                if (BranchList != null && BranchList.Count > 0)
                {
                    // Fills each row's BranchName by matching its BranchId against the loaded
                    // branches. A row whose branch is not in the list gets null. This is skipped
                    // when branches were never loaded.
                    item.BranchName = BranchList.FirstOrDefault(x => x.Id == item.BranchId)?.Name;
                }
            }

            // Both flags are computed before the total row is added, so they reflect only the real
            // report rows.
            NoRecordExist = (InventoryDetailReportItems is null || InventoryDetailReportItems.Count == 0);
            RecordExist = !(InventoryDetailReportItems is null || InventoryDetailReportItems.Count == 0);

            if (InventoryDetailReportItems != null && InventoryDetailReportItems.Count > 0)
            {
                // Sum runs inside the initializer before Add, so the total does not include
                // itself. For example, rows valued 10, 20 and 5 produce a total row of 35.
                this.InventoryDetailReportItems.Add(new InventoryDetailReportItem()
                {
                    ProductName = "Total stock value:",
                    StockValue = InventoryDetailReportItems.Sum(x => x.StockValue)
                });

            }
            IsBusy = true;
            MasterGroupValidateToggle = false;

            progressDialog.Hide();
            IsBusy = false;
        }

        /// <summary>
        /// Exports the current filters under the report key and title shared with OnSendReport.
        /// </summary>
        private void OnPDFReport()
        {
            string reportTitle = "Stock On Hand Report (With Value)";
            PDFReport("InventoryDetailWithValueReport", InventoryDetailParams, reportTitle);
        }

        private void OnSendReport()
        {
            string reportTitle = "Stock On Hand Report (With Value)";
            SendReport("InventoryDetailWithValueReport", InventoryDetailParams, reportTitle);
        }

        private void DisplayFullScreenDialog(object obj)
        {
            // The command parameter must be the SfPopupLayout itself; any other object makes popup
            // null and the next line throws.
            SfPopupLayout popup = obj as SfPopupLayout;
            popup.PopupView.IsFullScreen = false;
            popup.PopupView.AutoSizeMode = AutoSizeMode.Width;
            popup.Show(false);
        }

        /// <summary>
        /// Runs inside a loading dialog that is disposed when the block ends. It sets the title and
        /// default stock-value index, loads a first report, then fills the category, warehouse,
        /// product, brand and, if enabled, branch lists.
        /// </summary>
        public async override Task InitializeAsync(object data)
        {
            using (var progressDialog = _dialogService.Loading("Loading"))
            {
                PageTitle = "Stock On Hand Report (With Value)";

                StockValueIndexNo = "0";

                // This request carries only the constructor defaults: today's AsOfDate and no
                // filters.
                var stockReport = await _inventoryDetailWithValueReportService.InventoryDetailWithValueReport(InventoryDetailParams);

                this.InventoryDetailReportItems = stockReport?.ModelList?.ToObservableCollection();

                RecordExist = !(InventoryDetailReportItems is null || InventoryDetailReportItems.Count == 0);

                if (InventoryDetailReportItems != null && InventoryDetailReportItems.Count > 0)
                {
                    // The currency-coded column headers are set only when the first load returns
                    // rows.
                    CostColumnWithCurrencyCode = $"Cost ({_settingsService.CurrencyCodeSetting})";
                    ValueColumnWithCurrencyCode = $"Value ({_settingsService.CurrencyCodeSetting})";

                    // Same total-row rule as OnShowReport: the sum is taken over the real rows
                    // before the total row is appended.
                    this.InventoryDetailReportItems.Add(new InventoryDetailReportItem()
                    {
                        ProductName = "Total stock value:",
                        StockValue = InventoryDetailReportItems.Sum(x => x.StockValue)
                    });
                }

                var productCategories = await _productCategoryService.GetProductCategories();
                ProductCategoryList = productCategories?.ModelList;

                var warehouses = await _warehouseService.GetWarehouses();
                WarehouseList = warehouses?.ModelList;

                // GetProductForSale is called with null, and the result is wrapped in an
                // ObservableCollection.
                var products = await _productService.GetProductForSale(null);
                ProductList = products?.ModelList.ToObservableCollection();

                var brands = await _brandService.GetAllBrands();
                BrandList = brands?.ModelList;

                // Branch data is fetched only when branches are enabled. Otherwise BranchList
                // stays null, so OnShowReport skips the branch-name lookup. A BranchHeight of 60
                // shows the branch row and 0 hides it.
                if (EnableBranch)
                {
                    var branches = await _branchService.GetAllBranches();
                    BranchList = branches?.ModelList;
                    this.BranchHeight = 60;
                }
                else
                {
                    if (!EnableBranch)
                        this.BranchHeight = 0;
                }
            }
        }
        #endregion
    }
}
