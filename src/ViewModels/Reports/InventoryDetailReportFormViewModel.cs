/*
 * Backs a stock-on-hand report form: it loads filter lists (product categories, warehouses,
 * products and, when enabled, branches), lets the user narrow the report, and shows the resulting
 * rows. Every filter selection writes its id into one shared InventoryDetailParams instance, which
 * the constructor creates before any setter can run, because the setters and ShowActionButtons
 * dereference it. InitializeAsync loads an unfiltered first report plus the lookup lists, and
 * OnShowReport re-queries with the current parameters. The PDF and send actions hand that same
 * parameter object to base-class helpers, so they reflect whatever filters are set on screen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Linq;
using System.Runtime.CompilerServices;
using SQLite;
using SQLiteNetExtensions.Attributes;
using LorroTix.ViewModels.Base;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using ImageCircle.Forms.Plugin.Abstractions;
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using LorroTix.Services;
using LorroTix.Services.Interface;
using Syncfusion.XForms.AutoComplete;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;
using LorroTix.Extensions;
using SelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;

namespace LorroTix.ViewModels.Reports
{
    class InventoryDetailReportFormViewModel : ViewModelBase
    {
        readonly IInventoryDetailReportService _inventoryDetailReportService;
        private readonly IWarehouseService _warehouseService;
        readonly IProductCategoryService _productCategoryService;
        readonly IBranchService _branchService;
        readonly IProductService _productService;

        readonly IDownloader downloader = DependencyService.Get<IDownloader>();

        /// <summary>
        /// The setter raises the change notification and then calls ShowActionButtons, which reads
        /// InventoryDetailParams.Id, so this property must not be assigned before the parameter
        /// object exists.
        /// </summary>
        private ObservableCollection<InventoryDetailReportItem> inventoryDetailReportItems;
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
        /// Selection setters mutate this instance in place, so they always write into whichever
        /// object is currently assigned here.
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
                // Clearing the selection sets ProductCategoryId to null through the
                // null-conditional rather than throwing.
                InventoryDetailParams.ProductCategoryId = selectedProductCategory?.Id;
            }
        
        }

        /// <summary>
        /// Holds positions in BranchList, not branch ids; OnShowReport converts them to ids just
        /// before querying.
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

        /// <summary>
        /// Unlike the other selection setters, this one does not touch InventoryDetailParams; the
        /// branch filter comes only from SelectedBranchIndices.
        /// </summary>
        public Branch SelectedBranch
        {
            get => selectedBranch;
            set
            {
                SetProperty(ref selectedBranch, value);
            }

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
                // A null warehouse selection leaves WarehouseId null in the parameters.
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
                // A null product selection leaves ProductId null in the parameters.
                InventoryDetailParams.ProductId = selectedProduct?.Id;
            }
        }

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

        public InventoryDetailReportFormViewModel(IConnectionService connectionService,
            INavigationService navigationService, 
            IProductCategoryService productCategoryService,
            IBranchService branchService,
            IDialogService dialogService,
            ISettingsService settingService,
            IInventoryDetailReportService inventoryDetailReportService,
            IWarehouseService warehouseService,
            IProductService productService)
            : base(connectionService,navigationService,dialogService, settingService)
        {
            // Created first with AsOfDate set to today's date with the time part stripped, since
            // later property setters write into this object.
            InventoryDetailParams = new InventoryDetailParams()
            {
                AsOfDate = DateTime.Now.Date,
            };
            this._inventoryDetailReportService = inventoryDetailReportService;
            this._warehouseService = warehouseService;
            this._productCategoryService = productCategoryService;
            this._productService = productService;
            this._branchService = branchService;
        }

        /// <summary>
        /// Expression-bodied, so each read of a command property builds a new Command instance.
        /// </summary>
        public ICommand ProductCategoryChangeCommand => new Command<SelectionChangedEventArgs>(OnProductCategoryChange);

        public ICommand WarehouseChangeCommand => new Command<SelectionChangedEventArgs>(WarehouseChange);
        public ICommand ProductChangeCommand => new Command<SelectionChangedEventArgs>(OnProductChange);
        
        public ICommand ShowReportCommand => new Command(OnShowReport);
        public ICommand PDFCommand => new Command(OnPDFReport);
        public ICommand SendCommand => new Command(OnSendReport);
        public ICommand OpenFullScreenDialog => new Command(DisplayFullScreenDialog);
        public ICommand DisplayActionSheetCommand => new Command<object>(OnDisplayActionSheetCommand);
        
        /// <summary>
        /// Shows an Options sheet and dispatches on the tapped button's text, so the labels passed
        /// to DisplayActionSheet must match the case strings exactly; any other returned value
        /// matches no case and does nothing.
        /// </summary>
        private async void OnDisplayActionSheetCommand(object obj)
        {
            if (InventoryDetailParams.Id > 0 || InventoryDetailParams.Id == 0)
            {
                var action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Download PDF", "Send");

                switch (action)
                {
                    case "Cancel": break;
                    case "Download PDF": OnPDFReport(); break;
                    case "Send": OnSendReport(); break;
                }
            }
        }

        #region Methods

        /// <summary>
        /// When the combo box reports the empty string as its value, compared as an object
        /// reference, the category selection is cleared, and the property setter then nulls the
        /// category id in the parameters.
        /// </summary>
        private void OnProductCategoryChange(SelectionChangedEventArgs e)
        {
            var value = e.Value;

            if (value == (object)"")
            {
                SelectedProductCategory = null;
            }

        }

        /// <summary>
        /// Same pattern as the category handler, clearing the warehouse selection and its id.
        /// </summary>
        private void WarehouseChange(SelectionChangedEventArgs e)
        {
            var value = e.Value;

            if (value == (object)"")
            {
                SelectedWarehouse = null;
            }

        }
        
        /// <summary>
        /// Same pattern again, clearing the product selection and its id.
        /// </summary>
        private void OnProductChange(SelectionChangedEventArgs e)
        {
            var value = e.Value;

            if (value == (object)"")
            {
                SelectedProduct = null;
            }

        }

        private async void OnShowReport()
        {
            // The loader is shown before the query and hidden in the finally block, so it is
            // dismissed even if the service call throws.
            var progress = _dialogService.Loading("Loading");
            progress.Show();
            try
            {
            // Translates picker positions into branch ids: with indices [0, 2] and BranchList ids
            // 5, 7, 9 the parameters get BranchIds [5, 9]. When no indices are set, BranchIds
            // keeps whatever value it already had.
            if (SelectedBranchIndices != null)
            {
                var BranchIds = new List<int>();
                foreach (var index in SelectedBranchIndices)
                {
                    BranchIds.Add(BranchList[index].Id);
                }

                InventoryDetailParams.BranchIds = BranchIds.ToArray();

            }
            var items = await _inventoryDetailReportService.InventoryDetailReport(InventoryDetailParams);
            // A null response or a null ModelList yields a null collection, which the count checks
            // below treat as no records.
            InventoryDetailReportItems = items?.ModelList?.ToObservableCollection();
            if (InventoryDetailReportItems != null)
            {
                foreach (var item in InventoryDetailReportItems)
                {
                    // Fills each row's display name by matching its BranchId against the loaded
                    // branches; an id with no match leaves the name null.
                    if (BranchList != null && BranchList.Count > 0)
                        item.BranchName = BranchList.FirstOrDefault(x => x.Id == item.BranchId)?.Name;
                }
            }

            // These two flags are set as exact opposites, so exactly one of the no-data and data
            // views is flagged.
            NoRecordExist = InventoryDetailReportItems == null || InventoryDetailReportItems.Count==0;
            RecordExist = InventoryDetailReportItems != null && InventoryDetailReportItems.Count > 0;
            IsBusy = true;
            MasterGroupValidateToggle = false;
            }
            finally
            {
            progress.Hide();
            IsBusy = false;
            }
        }

        /// <summary>
        /// Passes the report key, the current parameters and the display title to the base PDF
        /// helper.
        /// </summary>
        private void OnPDFReport()
        {
            string reportName = "Stock On Hand Report";
            PDFReport("InventoryDetailReport", InventoryDetailParams, reportName);
        }

        /// <summary>
        /// Sends the same key, parameters and title as the PDF action, through the base send
        /// helper.
        /// </summary>
        private void OnSendReport()
        {
            string reportName = "Stock On Hand Report";
            SendReport("InventoryDetailReport", InventoryDetailParams, reportName);
        }

        /// <summary>
        /// Expects the bound parameter to be an SfPopupLayout and shows it sized to its content
        /// height instead of full screen.
        /// </summary>
        private void DisplayFullScreenDialog(object obj)
        {
            var popupLayout = obj as SfPopupLayout;
            popupLayout.PopupView.IsFullScreen = false;
            popupLayout.PopupView.AutoSizeMode = AutoSizeMode.Height;
            popupLayout.Show();
        }

        #endregion
        /// <summary>
        /// Runs the first report with the constructor defaults (today's date, no filters), then
        /// loads each lookup list one after another.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            // The loading dialog is created but not shown in this method; the finally block
            // disposes it whether loading succeeds or fails.
            var progress = _dialogService.Loading("Loading");
            try
            {
                PageTitle = "Stock On Hand Report";
                this.InventoryDetailReportItems = (await _inventoryDetailReportService.InventoryDetailReport(InventoryDetailParams))?.ModelList?.ToObservableCollection();
                RecordExist = (InventoryDetailReportItems != null && InventoryDetailReportItems.Count > 0);
                var productCategories = await _productCategoryService.GetProductCategories();
                this.ProductCategoryList = productCategories?.ModelList;
                var warehouseList = await _warehouseService.GetWarehouses();
                this.WarehouseList = warehouseList?.ModelList;
                var products = await _productService.GetProductForSale(null);
                this.ProductList = products?.ModelList.ToObservableCollection();
                // Branches are fetched only when EnableBranch is set; BranchHeight is 60 in that
                // case and 0 otherwise.
                if(EnableBranch)
                {
                    var branches = await _branchService.GetAllBranches();
                    this.BranchList = branches?.ModelList;
                    BranchHeight = 60;
                }
                else
                {
                    if (!EnableBranch)
                        BranchHeight = 0;
                }
                    
            }

            finally
            {
                progress.Dispose();
            }
        }


    }
}
