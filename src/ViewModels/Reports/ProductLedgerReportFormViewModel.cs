/*
 * Drives a product ledger report form. On initialization it loads warehouses, branches (only when
 * branches are enabled) and products. The product, batch, warehouse and branch choices are copied
 * into one shared ProductLedgerReportParams object. Showing the report fetches rows for those
 * parameters, fills in branch names and a running balance, and sets the empty and non-empty flags.
 * The PDF and send actions pass the same parameter object to base-class report methods under a
 * fixed report key. The selection setters write into the parameter object, so it must exist before
 * any of them run, and the constructor creates it first.
 */
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.PopupLayout;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using SelectionChangedEventArgs = Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs;

namespace LorroTix.ViewModels.Reports
{
    class ProductLedgerReportFormViewModel : ViewModelBase
    {

        private readonly IProductLedgerReportServices _productLedgerReportServices;
        private readonly IMasterGroupService _masterGroupService;
        private readonly IWarehouseService _warehouseService;
        private readonly IProductService _productService;
        private readonly IBranchService _branchService;
        private readonly IBatchService _batchService;

        /// <summary>
        /// Setting the collection also sets the copy/print and option button flags. Replacing it
        /// with null after a fetch that returns nothing is allowed and is handled by the null
        /// checks in OnShowReport.
        /// </summary>
        private ObservableCollection<ProductLedgerReportItem> _productLedgerReportItems;
        public ObservableCollection<ProductLedgerReportItem> ProductLedgerReportItems
        {
            get => _productLedgerReportItems;
            set
            {
                SetProperty(ref _productLedgerReportItems, value);
                ShowActionButtons();
            }
        }

        private ProductLedgerReportParams _productLedgerReportParams;
        public ProductLedgerReportParams ProductLedgerReportParams
        {
            get => _productLedgerReportParams;
            set => SetProperty(ref _productLedgerReportParams, value);
        }

        private ObservableCollection<Product> _productList;
        public ObservableCollection<Product> ProductList
        {
            get => _productList;
            set => SetProperty(ref _productList, value);
        }

        private Product _selectedProduct;
        /// <summary>
        /// Mirrors the chosen product into ProductId. Clearing the selection writes 0 rather than
        /// leaving the previous product's id in the parameters.
        /// </summary>
        public Product SelectedProduct
        {
            get => _selectedProduct;
            set {
                SetProperty(ref _selectedProduct, value);
                if (_selectedProduct != null)
                    ProductLedgerReportParams.ProductId = _selectedProduct?.Id != null ? _selectedProduct.Id : 0;
                else
                    ProductLedgerReportParams.ProductId = 0;
            }
        }

        private List<Batch> batchList;
        public List<Batch> BatchList
        {
            get => batchList;
            set => SetProperty(ref batchList, value);
        }

        private Batch selectedBatch;
        /// <summary>
        /// Mirrors the batch into BatchId, using 0 when the batch is cleared or its nullable Id has
        /// no value.
        /// </summary>
        public Batch SelectedBatch
        {
            get => selectedBatch;
            set 
            { 
                SetProperty(ref selectedBatch, value);
                if (selectedBatch != null)
                    ProductLedgerReportParams.BatchId = selectedBatch?.Id != null ? selectedBatch.Id.Value : 0;
                else
                    ProductLedgerReportParams.BatchId = 0;
            }
        }

        private void ShowActionButtons()
        {
            if (ProductLedgerReportParams.Id > 0)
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

        private List<int> selectedBranchIndices;
        public List<int> SelectedBranchIndices
        {
            get => selectedBranchIndices;
            set => SetProperty(ref selectedBranchIndices, value);
        }

        private List<Branch> branchList;
        public List<Branch> BranchList
        {
            get => branchList;
            set => SetProperty(ref branchList, value);
        }

        private Branch selectedBranch;
        public Branch SelectedBranch
        {
            get => selectedBranch;
            set => SetProperty(ref selectedBranch, value);
        }

        private List<Warehouse> _warehouseList;
        public List<Warehouse> WarehouseList
        {
            get => _warehouseList;
            set => SetProperty(ref _warehouseList, value);
        }

        private Warehouse _selectedWarehouse;
        /// <summary>
        /// Unlike product and batch, a cleared warehouse is stored as a null WarehouseId, not 0.
        /// </summary>
        public Warehouse SelectedWarehouse
        {
            get => this._selectedWarehouse;
            set
            {
                SetProperty(ref _selectedWarehouse, value);
                ProductLedgerReportParams.WarehouseId = _selectedWarehouse?.Id;
            }
        }

        public ICommand ProductChangeCommand => new Command<SelectionChangedEventArgs>(OnProductChange);
        public ICommand BatchChangeCommand => new Command<SelectionChangedEventArgs>(OnBatchChange);
        public ICommand WareHouseChangeCommand => new Command<SelectionChangedEventArgs>(OnWarehouseChange);
        /// <summary>
        /// The Show Report command can run only while ValidateProperties on the current parameters
        /// returns true.
        /// </summary>
        public ICommand ShowReportCommand => new Command(OnShowReport, () => { return ProductLedgerReportParams.ValidateProperties(); });
        public ICommand PDFCommand => new Command(OnPDFReport);
        public ICommand SendCommand => new Command(OnSendReport);
        public ICommand DisplayActionSheetCommand => new Command<object>(OnDisplayActionSheetCommand);
        public ICommand OpenFullScreenDialog => new Command(DisplayFullScreenDialog);



        private async void OnDisplayActionSheetCommand(object obj)
        {
            // DisplayActionSheet returns the text of the button tapped, so the case labels below
            // must match these button strings exactly. Renaming a button without renaming its case
            // means that option does nothing.
            string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Download PDF", "Send");
            switch (action)
            {
                case "Download PDF":
                    OnPDFReport();
                    break;
                case "Send":
                    OnSendReport();
                    break;
                case "Cancel":
                    break;
            }
        }

        /// <summary>
        /// Turns each row's quantity into a cumulative balance in the order the service returned
        /// the rows. For example, quantities 10, -3 and 5 give balances 10, 7 and 12.
        /// </summary>
        private void UpdateBalanceColumn()
        {
            decimal runningBalance = 0;
            foreach (var item in ProductLedgerReportItems)
            {
                item.Balance = item.Quantity + runningBalance;
                runningBalance = item.Balance;

            }
        }

        private async void OnShowReport()
        {
            var progress = _dialogService.Loading("Loading");
            ProductLedgerReportParams.ValidateProperties();
            progress.Show();


            // Chosen branches arrive as positions in BranchList and are turned into branch ids
            // here. When no branch indices are set, BranchIds keeps whatever value it already had.
            if (SelectedBranchIndices != null)
            {
                var selectedBranchId = new List<int>();
                foreach (int index in SelectedBranchIndices)
                    selectedBranchId.Add(BranchList[index].Id);

                ProductLedgerReportParams.BranchIds = selectedBranchId.ToArray();
            }

            // A null response or a null ModelList leaves ProductLedgerReportItems null, which the
            // later checks treat as "no records".
            var reportResponse = await _productLedgerReportServices.ProductLedgerReport(ProductLedgerReportParams);

            ProductLedgerReportItems = reportResponse?.ModelList?.ToObservableCollection();

            if (ProductLedgerReportItems != null)
            {
                foreach (var item in ProductLedgerReportItems)
                {
                    // Rows whose BranchId matches no loaded branch get a null BranchName. When no
                    // branches were loaded, the names are left as returned.
                    if (BranchList != null && BranchList.Count > 0)
                        item.BranchName = BranchList.FirstOrDefault(x => x.Id == item.BranchId)?.Name;

                }

                // The balance is computed only after all rows are in place, because each row's
                // balance depends on every row before it.
                UpdateBalanceColumn();
            }

            // The two flags are always opposites. A null result and an empty result both count as
            // no records.
            NoRecordExist = ProductLedgerReportItems == null || ProductLedgerReportItems.Count == 0;
            RecordExist = ProductLedgerReportItems != null && ProductLedgerReportItems.Count > 0;
            IsBusy = true;

            MasterGroupValidateToggle = false;

            progress.Hide();

            IsBusy = false;
        }

        private void OnPDFReport()
        {
            // Both the download and send paths use the same fixed file name and the report key
            // "ProductLedgerReport", together with the current parameters.
            string fileName = PrepareFileName();
            PDFReport("ProductLedgerReport", ProductLedgerReportParams, fileName);
        }

        private string PrepareFileName()
        {
            return "Product Ledger Report";
        }
        private void OnSendReport()
        {
            string fileName = PrepareFileName();
            SendReport("ProductLedgerReport", ProductLedgerReportParams, fileName);
        }

        /// <summary>
        /// Shows the passed popup at a height fitted to its content rather than full screen. Any
        /// argument that is not an SfPopupLayout is ignored.
        /// </summary>
        private void DisplayFullScreenDialog(object obj)
        {
            if (obj is SfPopupLayout showDialog)
            {
                showDialog.PopupView.IsFullScreen = false;
                showDialog.PopupView.AutoSizeMode = AutoSizeMode.Height;
                showDialog.Show(false);
            }
        }

        /// <summary>
        /// Resolved from the Xamarin.Forms DependencyService when the view model is created, so the
        /// platform-specific implementation is chosen at that point.
        /// </summary>
        private readonly IDownloader _downloader = DependencyService.Get<IDownloader>();

        public ProductLedgerReportFormViewModel(IConnectionService connectionService,
            INavigationService navigationService,
            IBranchService branchService,
            IBatchService batchService,
            IDialogService dialogService,
            ISettingsService settingService,
            IMasterGroupService masterGroupService,
            IProductLedgerReportServices productLedgerReportServices,
            IWarehouseService warehouseService,
            IProductService productService) : base(connectionService, navigationService, dialogService, settingService)
        {

            // Parameters are created before any service is stored, so the selection setters always
            // have an object to write into. The default range covers the last month up to today,
            // with both dates at midnight.
            ProductLedgerReportParams = new ProductLedgerReportParams
            {
                To = DateTime.Now.Date,
                From = DateTime.Now.Date.AddMonths(-1)
            };

            _branchService = branchService;
            _warehouseService = warehouseService;
            _productService = productService;
            _batchService = batchService;
            _productLedgerReportServices = productLedgerReportServices;
        }
        
        private void OnWarehouseChange(SelectionChangedEventArgs e)
        {
            // An empty picker text means the user cleared the warehouse, which in turn nulls
            // WarehouseId through the SelectedWarehouse setter.
            if (e.Value.ToString() == "")
                this.SelectedWarehouse = null;

        }  

        private void OnBatchChange(SelectionChangedEventArgs e)
        {
            // An empty value clears the batch. BatchId is also reset here explicitly, in addition
            // to the reset done by the setter.
            if (e.Value == "")
            {
                SelectedBatch = null;
                ProductLedgerReportParams.BatchId = 0;
            }
        }

        private async void OnProductChange(SelectionChangedEventArgs e)
        {
            if (e.Value != "")
            {
                // The serial and batch rows are shown by giving them a height of 50 and setting
                // their visibility flags.
                if (((Product)e.Value).HasSerialNumber)
                {
                    SerialNumberHeight = 50;
                    HasSerial = true;
                }
                if (((Product)e.Value).HasBatch)
                {
                    BatchHeight = 50;
                    HasBatch = true;
                    // Clears any batch left over from a previously chosen product before the new
                    // batch list arrives.
                    SelectedBatch = null;

                    var productId = ((Product)e.Value).Id;
                    // When the chosen product has a base product, batches are fetched using the
                    // BaseProductId read from SelectedProduct instead of the chosen product's own
                    // id.
                    if (((Product)e.Value).BaseProductId != null)
                    {
                        productId = (int)SelectedProduct.BaseProductId;
                    }

                    ResponseModel<Batch> batchListResponse = await _batchService.GetDefaultAllBatchesByProductId(productId);
                    // BatchList keeps every batch returned, including expired ones. Only the
                    // automatic default choice below skips expired batches.
                    BatchList = batchListResponse?.ModelList;

                    if (BatchList != null && BatchList.Count > 0)
                    {
                        //Excluding expired Batches
                        List<Batch> FilteredBatchList = BatchList.OrderBy(o => o.ExpiryDate).Where(a => a.ExpiryDate >= DateTime.Now).ToList();
                        // Picks the batch with the earliest expiry that is still on or after the
                        // current time. For example, with batches expiring last week, next month
                        // and next year, the one expiring next month is chosen. If all batches
                        // have expired, no batch is selected.
                        SelectedBatch = FilteredBatchList.FirstOrDefault();
                    }
                }
                else
                {
                    HasBatch = false;
                    SelectedBatch = null;
                }
            }
            else
            {
                // An empty product value resets the product, hides the batch and serial rows, and
                // sets ProductId to 0.
                SelectedProduct = null;
                HasBatch = false;
                HasSerial = false;
                ProductLedgerReportParams.ProductId = 0;
            }
        }

        public override async Task InitializeAsync(object data)
        {
            HasBatch = false;
            HasSerial = false;

            // The loading indicator is disposed when the block ends, after warehouses, branches
            // and products have all been requested in sequence.
            using (var progress = _dialogService.Loading("Loading"))
            {
                PageTitle = $"Product Ledger Report";

                var warehouseResponse = await _warehouseService.GetWarehouses();
                WarehouseList = warehouseResponse?.ModelList;

                // Branches are fetched and their row shown with a height of 60 only when
                // EnableBranch is set. Otherwise the row is collapsed to a height of 0 and
                // BranchList stays unset.
                if (EnableBranch)
                {
                    var branchResponse = await _branchService.GetAllBranches();
                    BranchList = branchResponse?.ModelList;
                    BranchHeight = 60;
                }
                else
                {
                    if (!EnableBranch)
                        BranchHeight = 0;
                }

                var productResponse = await _productService.GetProducts();
                // Products are wrapped in an observable collection for the auto-complete picker. A
                // null response leaves ProductList null.
                ProductList = productResponse?.ModelList?.ToObservableCollection();
            }
        }

    }
}
