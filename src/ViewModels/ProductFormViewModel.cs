/*
 * Backs a form that creates or edits a product: InitializeAsync loads the account, tax, unit,
 * category, brand, series, custom-field and HS-code lists, then either selects default system
 * accounts for a new product or reloads the passed product and selects the matching items. The
 * Product instance is the shared state; most Selected* setters copy the chosen item's id and
 * object onto it, and the type, inventory, batch and serial commands rewrite its flags. Popup
 * commands attach purchase and sale taxes, keeping compound taxes numbered by Sort. OnSaveProduct
 * strips nested accounts, sends an add or an edit by Id, and restores them on failure.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using LorroTix.ViewModels.Base;
using Xamarin.Forms;
using LorroTix.Services.Interface;
using System.Threading.Tasks;
using LorroTix.Services;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Extensions;
using Syncfusion.XForms.Buttons;
using Debug = System.Diagnostics.Debug;
using System.Net;
using SelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;
using SwipingEventArgs = Syncfusion.ListView.XForms.SwipingEventArgs;
using Xamarin.Forms.Extended;
using Acr.UserDialogs;
using Syncfusion.XForms.PopupLayout;

namespace LorroTix.ViewModels
{
    /// <summary>
    /// Every handler below reads and writes the single Product held by this view model, so
    /// replacing Product in edit mode redirects all later commands to the loaded record.
    /// </summary>
    class ProductFormViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Serves two roles: the page size for the variant request, and the default ShortExpiryDays
        /// (30) written when batch tracking is switched on or a batch product is saved without one.
        /// </summary>
        private const int PageSize = 30;
        /// <summary>
        /// Sort field and direction passed with the variant request; the returned page is then
        /// re-sorted locally by Code, so these only decide which rows make up the first page.
        /// </summary>
        private const string OrderBy = "Name";
        private const bool ascSorting = false;
        /// <summary>
        /// Set from RecordCount of the variant response; NoRecordExist is derived from it being
        /// zero.
        /// </summary>
        private int TotalRecordCount;
        private readonly IProductService _productService;
        private readonly IProductCategoryService _productCategoryService;
        private readonly IAccountService _accountService;
        private readonly ITaxesService _taxService;
        private readonly IBrandService _brandService;
        private readonly IUnitService _unitService;
        /// <summary>
        /// Set to true when the variant toggle is checked, and copied into IsVariant of each
        /// custom-field value that OnAddField creates after that.
        /// </summary>
        private bool variant;

        #endregion

        #region Properties

        /// <summary>
        /// Holds the TaxId of the last swiped tax row, not a position in a list; the swipe handlers
        /// set it to -1 when the event arguments are null, and the delete and sort handlers do
        /// nothing on -1.
        /// </summary>
        public int ItemIndex { get; set; }

        private Product product;
        /// <summary>
        /// The record being edited; the constructor creates a new one, and InitializeAsync swaps in
        /// the loaded product when editing.
        /// </summary>
        public Product Product
        {
            get => product;
            set => SetProperty(ref product, value);
        }

        /// <summary>
        /// Filled by GetProductVariantData with the first page of variants of the edited product,
        /// cleared before each refill.
        /// </summary>
        public InfiniteScrollCollection<Product> Variant { get; }

        private Product productBarcode;
        public Product ProductBarcode
        {
            get => productBarcode;
            set => SetProperty(ref productBarcode, value);
        }

        private List<ProductCategory> productCategoryList;
        public List<ProductCategory> ProductCategoryList
        {
            get => productCategoryList;
            set => SetProperty(ref productCategoryList, value);
        }

        private ProductCategory selectedProductCategory;
        /// <summary>
        /// A null selection leaves the product's current category in place, so clearing the picker
        /// does not clear ProductCategoryId; the same holds for the brand, account and discount
        /// setters that use this pattern.
        /// </summary>
        public ProductCategory SelectedProductCategory
        {
            get => selectedProductCategory;
            set
            {
                SetProperty(ref selectedProductCategory, value);
                if (selectedProductCategory != null)
                {
                    Product.ProductCategoryId = selectedProductCategory?.Id;
                    Product.ProductCategory = selectedProductCategory;
                }
            }
        }

        private List<CustomField> customFieldList;
        public List<CustomField> CustomFieldList
        {
            get => customFieldList;
            set => SetProperty(ref customFieldList, value);
        }

        private CustomField selectedCustomField;
        public CustomField SelectedCustomField
        {
            get => selectedCustomField;
            set => SetProperty(ref selectedCustomField, value);
        }

        private List<CustomFieldDetail> detailFieldList;
        public List<CustomFieldDetail> DetailFieldList
        {
            get => detailFieldList;
            set => SetProperty(ref detailFieldList, value);
        }

        private List<CustomFieldValue> customFieldValue;
        public List<CustomFieldValue> CustomFieldValue
        {
            get => customFieldValue;
            set => SetProperty(ref customFieldValue, value);
        }

        private List<string> seriesList;
        public List<string> SeriesList
        {
            get => seriesList;
            set => SetProperty(ref seriesList, value);
        }

        private string selectedSeries;
        /// <summary>
        /// Unlike the id-based setters, this writes even a null selection straight onto
        /// Product.Series.
        /// </summary>
        public string SelectedSeries
        {
            get => selectedSeries;
            set
            {
                SetProperty(ref selectedSeries, value);
                Product.Series = selectedSeries;
            }
        } 

        private List<Account> salesAccountList;
        public List<Account> SalesAccountList
        {
            get => salesAccountList;
            set => SetProperty(ref salesAccountList, value);
        }

        private Account selectedSalesAccount;
        public Account SelectedSalesAccount
        {
            get => selectedSalesAccount;
            set
            {
                SetProperty(ref selectedSalesAccount, value);
                if (selectedSalesAccount != null)
                {
                    Product.SalesAccountId = selectedSalesAccount?.Id;
                    Product.SalesAccount = selectedSalesAccount;
                }
            }
        }

        private List<Unit> unitList;
        public List<Unit> UnitList
        {
            get => unitList;
            set => SetProperty(ref unitList, value);
        }

        private Unit selectedUnit;
        /// <summary>
        /// Only the unit's Symbol is copied to the product; no unit id is stored.
        /// </summary>
        public Unit SelectedUnit
        {
            get => selectedUnit;
            set
            {
                SetProperty(ref selectedUnit, value);
                if (selectedUnit != null)
                {
                    Product.Symbol = selectedUnit.Symbol;
                }
            }
        }

        private List<Brand> brandList;
        public List<Brand> BrandList
        {
            get => brandList;
            set => SetProperty(ref brandList, value);
        }

        private Brand selectedBrand;
        public Brand SelectedBrand
        {
            get => selectedBrand;
            set
            {
                SetProperty(ref selectedBrand, value);
                if (selectedBrand != null)
                {
                    Product.BrandId = selectedBrand != null ? selectedBrand.Id : null;
                    Product.Brand = selectedBrand;
                }
            }
        }

        /// <summary>
        /// Replaced in InitializeAsync by the symbols from the unit service; the backing field
        /// starts as an empty collection so bindings have a list before that.
        /// </summary>
        public ObservableCollection<string> Uom
        {
            get { return _uom; }
            set
            {
                SetProperty(ref _uom, value);
            }
        }

        private List<Account> inventoryAccountList;
        public List<Account> InventoryAccountList
        {
            get => inventoryAccountList;
            set => SetProperty(ref inventoryAccountList, value);
        }

        private Account selectedInventoryAccount;
        /// <summary>
        /// Besides the user's choice, this is set to the DefaultInventory system account for new
        /// products and each time the track-inventory toggle changes.
        /// </summary>
        public Account SelectedInventoryAccount
        {
            get => selectedInventoryAccount;
            set
            {
                SetProperty(ref selectedInventoryAccount, value);
                if (selectedInventoryAccount != null)
                {
                    Product.InventoryAccountId = selectedInventoryAccount?.Id;
                    Product.InventoryAccount = selectedInventoryAccount;
                }
            }
        }

        private List<Account> accountList;
        public List<Account> AccountList
        {
            get => accountList;
            set => SetProperty(ref accountList, value);
        }

        /// <summary>
        /// Maps to the product's expense account; the product-type and services handlers reset it
        /// to the cost-of-goods-sold or default expense system account.
        /// </summary>
        private Account selectedAccount;
        public Account SelectedAccount
        {
            get => selectedAccount;
            set
            {
                SetProperty(ref selectedAccount, value);
                if (selectedAccount != null)
                {
                    Product.ExpenseAccountId = selectedAccount?.Id;
                    Product.ExpenseAccount = selectedAccount;
                }
            }
        }

        private List<EnumItem> taxAppliedOnList;
        public List<EnumItem> TaxAppliedOnList
        {
            get { return taxAppliedOnList; }
            set { SetProperty(ref taxAppliedOnList, value); }
        }

        /// <summary>
        /// Any non-null choice also turns off TaxAppliedLabelToggle, which the add-tax handlers
        /// raise when no applied-on value was picked.
        /// </summary>
        private EnumItem selectedTaxAppliedOn;
        public EnumItem SelectedTaxAppliedOn
        {
            get { return selectedTaxAppliedOn; }
            set
            {
                SetProperty(ref selectedTaxAppliedOn, value);
                if (selectedTaxAppliedOn != null)
                    TaxAppliedLabelToggle = false;
            }
        }

        private ObservableCollection<Tax> saleTaxList;
        public ObservableCollection<Tax> SaleTaxList
        {
            get { return saleTaxList; }
            set
            {
                SetProperty(ref saleTaxList, value);
            }
        }

        private Tax selectedSaleTax;
        /// <summary>
        /// A non-null sale tax clears the same TaxLabelToggle flag that the purchase-tax setter
        /// clears, since both popups share that warning.
        /// </summary>
        public Tax SelectedSaleTax
        {
            get { return selectedSaleTax; }
            set
            {
                SetProperty(ref selectedSaleTax, value);
                if (selectedSaleTax != null)
                    TaxLabelToggle = false;
            }
        }

        private ObservableCollection<Tax> purchaseTaxList;
        public ObservableCollection<Tax> PurchaseTaxList
        {
            get { return purchaseTaxList; }
            set
            {
                SetProperty(ref purchaseTaxList, value);
            }
        }

        private Tax selectedPurchaseTax;
        public Tax SelectedPurchaseTax
        {
            get { return selectedPurchaseTax; }
            set
            {
                SetProperty(ref selectedPurchaseTax, value);
                if (selectedPurchaseTax != null)
                    TaxLabelToggle = false;
            }
        }

        /// <summary>
        /// The taxes offered in the tax popup, rebuilt by purchasesTaxList or salesTaxList with
        /// every tax already attached to the product removed; whichever popup was opened last
        /// decides its contents.
        /// </summary>
        private ObservableCollection<Tax> taxList;
        public ObservableCollection<Tax> TaxList
        {
            get { return taxList; }
            set
            {
                SetProperty(ref taxList, value);
            }
        }

        private Tax selectedTax;

        public Tax SelectedTax
        {
            get { return selectedTax; }
            set
            {
                SetProperty(ref selectedTax, value);
            }
        }

        private List<Account> productPurchaseDiscountList;
        public List<Account> ProductPurchaseDiscountList
        {
            get => productPurchaseDiscountList;
            set => SetProperty(ref productPurchaseDiscountList, value);
        }

        /// <summary>
        /// Maps to the product's purchase discount account; new products default to the
        /// DiscountsTaken system account.
        /// </summary>
        private Account selectedPurchaseDiscount;
        public Account SelectedPurchaseDiscount
        {
            get => selectedPurchaseDiscount;
            set
            {
                SetProperty(ref selectedPurchaseDiscount, value);
                if (selectedPurchaseDiscount != null)
                {
                    Product.PurchaseDiscountAccountId = selectedPurchaseDiscount?.Id;
                    Product.PurchaseDiscountAccount = selectedPurchaseDiscount;
                }
            }
        }

        private List<Account> productSaleDiscountList;
        public List<Account> ProductSaleDiscountList
        {
            get => productSaleDiscountList;
            set => SetProperty(ref productSaleDiscountList, value);
        }

        /// <summary>
        /// Maps to the product's sales discount account; new products default to the DiscountsGiven
        /// system account.
        /// </summary>
        private Account selectedSaleDiscount;
        public Account SelectedSaleDiscount
        {
            get => selectedSaleDiscount;
            set
            {
                SetProperty(ref selectedSaleDiscount, value);
                if (selectedSaleDiscount != null)
                {
                    Product.SalesDiscountAccountId = selectedSaleDiscount?.Id;
                    Product.SalesDiscountAccount = selectedSaleDiscount;
                }
            }
        }

        /// <summary>
        /// IsProduct, IsServices and IsProductVaraint are always set together by the type handlers
        /// and by InitializeAsync, so exactly one of them is true after any of those runs.
        /// </summary>
        private bool isProduct;
        public bool IsProduct
        {
            get => isProduct;
            set => SetProperty(ref isProduct, value);
        }

        private bool isServices;
        public bool IsServices
        {
            get => isServices;
            set => SetProperty(ref isServices, value);
        }

        private bool isProductVaraint;
        public bool IsProductVaraint
        {
            get => isProductVaraint;
            set => SetProperty(ref isProductVaraint, value);
        }

        private bool isTrackInventory;
        public bool IsTrackInventory
        {
            get => isTrackInventory;
            set => SetProperty(ref isTrackInventory, value);
        }

        /// <summary>
        /// IsHasBatch and IsSerialNumber are view flags for which of the two options is available;
        /// choosing one turns the other off, and turning off inventory tracking turns off both.
        /// </summary>
        private bool isHasBatch;
        public bool IsHasBatch
        {
            get => isHasBatch;
            set => SetProperty(ref isHasBatch, value);
        }

        private bool isSerialNumber;
        public bool IsSerialNumber
        {
            get => isSerialNumber;
            set => SetProperty(ref isSerialNumber, value);
        }

        /// <summary>
        /// True while the product is a batch product, set from Product.HasBatch in edit mode and by
        /// the batch toggle.
        /// </summary>
        private bool isHasBatchChecked;
        public bool IsHasBatchChecked
        {
            get => isHasBatchChecked;
            set => SetProperty(ref isHasBatchChecked, value);
        }

        #region Hscode

        private List<HSCode> hscodeList;
        public List<HSCode> HSCodeList
        {
            get => hscodeList;
            set => SetProperty(ref hscodeList, value);
        }

        private HSCode selectedHSCode;
        /// <summary>
        /// Writes the chosen code, or null when cleared, onto the product; the list's descriptions
        /// have been rewritten to the form "code - description" by InitializeAsync.
        /// </summary>
        public HSCode SelectedHSCode
        {
            get => selectedHSCode;
            set
            {
                SetProperty(ref selectedHSCode, value);
                Product.HsCode = selectedHSCode?.Code;
            }
        }
        #endregion

        private bool isSelected;
        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }
        #endregion

        #region Constructor

        private ObservableCollection<string> _uom = new ObservableCollection<string>();

        /// <summary>
        /// A new form starts as a stock product with inventory tracking, purchasing and selling
        /// switched on, and the view flags are set to match that state before any data loads.
        /// </summary>
        public ProductFormViewModel(IConnectionService connectionService, IBrandService brandService, INavigationService navigationService, IUnitService unitService, IProductCategoryService productCategoryService,
           IDialogService dialogService, ISettingsService settingService, IProductService productService, IAccountService accountService, ITaxesService taxService)
           : base(connectionService, navigationService, dialogService, settingService)
        {
            Product = new Product { ProductType = ProductType.Product, TrackInventory = true, IsForPurchase = true, IsForSale = true };
            Variant = new InfiniteScrollCollection<Product>();
            IsProduct = true;
            IsHasBatch = true;
            IsSerialNumber = true;
            IsTrackInventory = true;
            IsEnabled = true;
            ShowEntry = true;
            _productService = productService;
            _unitService = unitService;
            _accountService = accountService;
            _taxService = taxService;
            _brandService = brandService;
            _productCategoryService = productCategoryService;
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// Passing null sets up a new product; passing a Product switches to edit mode and uses it
        /// as the key for reloading the full record. All lookup lists are loaded first because the
        /// edit and default branches search them.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            // The loading dialog is disposed at the end of this block, so it stays up across every
            // service call below.
            using (var dlg = _dialogService.Loading("Loading"))
            {

                PageTitle = "Add Product";

                //Get Inventory Account
                var inventoryAccount = await _accountService.GetInventoryAccounts();
                // Each list is taken from the response's ModelList and becomes null when the
                // response itself is null.
                InventoryAccountList = inventoryAccount?.ModelList;

                //Get Expense Account
                var expenseList = await _accountService.GetAllExpenseAccounts();
                AccountList = expenseList?.ModelList;

                //Get Sales Account
                var salesAccounts = await _accountService.GetAllSalesAccounts();
                SalesAccountList = salesAccounts?.ModelList;

                // The same service call fills both discount-account lists, one for the purchase
                // side and one for the sale side.
                var productExpenseAccounts = await _accountService.GetExpenseAndSalesAccounts();
                ProductPurchaseDiscountList = productExpenseAccounts?.ModelList;

                var productSalesAccounts = await _accountService.GetExpenseAndSalesAccounts();
                ProductSaleDiscountList = productSalesAccounts?.ModelList;

                //Taxes
                var salesTaxes = await _taxService.GetTaxesInForSale();
                SaleTaxList = salesTaxes?.ModelList?.ToObservableCollection();

                var purTaxes = await _taxService.GetTaxesOutForPurchase();
                PurchaseTaxList = purTaxes?.ModelList?.ToObservableCollection();

                // The unit symbols are read without awaiting, straight from the returned response.
                var getUnitSymbols = _unitService.GetUnitSymbols();
                Uom = getUnitSymbols?.ModelList?.ToObservableCollection();

                //Category
                var proCategory = await _productCategoryService.GetProductCategories();
                ProductCategoryList = proCategory?.ModelList;

                //Brand
                var brandList = await _brandService.GetAllBrands();
                BrandList = brandList?.ModelList;

                var series = await _productService.GetSeries();
                SeriesList = series?.ModelList;

                //Custom Field
                var cusFields = await _productService.GetCustomFields();
                CustomFieldList = cusFields?.ModelList;
                // Points at the custom-field list of the product that exists at this moment,
                // before edit mode replaces Product.
                CustomFieldValue = Product.CustomFieldValues;

                var hscodeList = await _productService.GetHSCode(null);
                HSCodeList = hscodeList?.ModelList;

                // Prefixes each description with its code so the picker shows both, and so edit
                // mode can find the stored code by text search; for example Code "0101" with
                // Description "Horses" becomes "0101 - Horses".
                foreach (HSCode code in HSCodeList)
                {
                    code.Description = code.Code + " - " + code.Description;
                }
                if (data != null)
                {
                    //Load Product
                    PageTitle = "Edit Product";
                    // GetProduct reloads the full record; the object passed in is the key, and is
                    // kept when the server returns none.
                    var model = await _productService.GetProduct((Product)data);
                    Product = model?.Model ?? (Product)data;

                    // Waits about one second before loading the first page of variants for this
                    // product id.
                    await GetVariant(Product.Id);

                    IsEnabled = false;

                    //Track Inventory
                    IsTrackInventory = Product.TrackInventory;

                    // Batch and serial numbers are kept exclusive: a batch product hides the
                    // serial option and the entry, a serial product hides the batch option, and
                    // when neither is set both options follow TrackInventory.
                    if (Product.HasBatch)
                    {
                        IsHasBatchChecked = true;
                        IsSerialNumber = false;
                        ShowEntry = false;
                    }
                    else
                    {
                        if (Product.HasSerialNumber)
                        {
                            IsHasBatch = false;
                        }
                        else
                        {
                            IsHasBatchChecked = false;
                            IsHasBatch = Product.TrackInventory;
                            IsSerialNumber = Product.TrackInventory;
                        }
                    }

                    //Product Type
                    if (Product.ProductType == ProductType.ProductVariant)
                    {
                        IsProduct = false;
                        IsServices = false;
                        IsProductVaraint = true;
                    }
                    else if (Product.ProductType == ProductType.Product)
                    {
                        IsProduct = true;
                        IsServices = false;
                        IsProductVaraint = false;
                    }
                    else
                    {
                        IsProduct = false;
                        IsServices = true;
                        IsProductVaraint = false;
                    }

                    //Expense Account
                    SelectedAccount = AccountList.Find(a => a.Id == Product?.ExpenseAccount?.Id);

                    //Set Brand
                    if (Product?.BrandId != null)
                    {
                        SelectedBrand = BrandList.FirstOrDefault(a => a.Id == Product?.BrandId);
                    }

                    //Set HScode
                    if (Product?.HsCode != null)
                    {
                        // Takes the first entry whose combined "code - description" text contains
                        // the stored code, so a stored code that is a prefix of several codes
                        // picks whichever comes first in the list.
                        SelectedHSCode = HSCodeList.FirstOrDefault(a => a.Description.Contains(Product?.HsCode));
                    }

                    //Set Account
                    if (Product?.InventoryAccountId != null && Product?.InventoryAccountId > 0)
                    {
                        SelectedInventoryAccount = InventoryAccountList.Find(a => a.Id == Product?.InventoryAccountId);
                    }

                    // Tax rows loaded without their Tax object get it from the lookup lists by
                    // TaxId, so each row carries the tax it refers to; rows whose TaxId is not in
                    // the list keep a null Tax.
                    if (Product?.PurchaseTaxes != null && Product.PurchaseTaxes.Count > 0)
                    {
                        foreach (var item in Product.PurchaseTaxes)
                        {
                            if (item.Tax == null)
                            {
                                item.Tax = PurchaseTaxList.FirstOrDefault(x => x.Id == item.TaxId);
                            }
                        }
                    }

                    if (Product?.SaleTaxes != null && Product.SaleTaxes.Count > 0)
                    {
                        foreach (var item in Product.SaleTaxes)
                        {
                            if (item.Tax == null)
                            {
                                item.Tax = SaleTaxList.FirstOrDefault(x => x.Id == item.TaxId);
                            }
                        }
                    }

                    // Sales and discount accounts follow the same rule: a positive id is looked up
                    // in its list and selected, which also writes the found account back onto
                    // Product through the setter.
                    if (Product?.SalesAccountId != null && Product?.SalesAccountId > 0)
                    {
                        SelectedSalesAccount = SalesAccountList.Find(a => a.Id == Product?.SalesAccountId);
                    }

                    if (Product?.SalesDiscountAccountId != null && Product?.SalesDiscountAccountId > 0)
                    {
                        SelectedSaleDiscount = ProductSaleDiscountList.Find(a => a.Id == Product?.SalesDiscountAccountId);
                    }

                    if (Product?.PurchaseDiscountAccountId != null && Product?.PurchaseDiscountAccountId > 0)
                    {
                        SelectedPurchaseDiscount = ProductPurchaseDiscountList.Find(a => a.Id == Product?.PurchaseDiscountAccountId);
                    }

                    if (Product?.ExpenseAccountId != null)
                    {
                        SelectedAccount = AccountList.Find(a => a.Id == Product?.ExpenseAccountId);
                    }


                    if (Product?.ProductCategory != null)
                    {
                        SelectedProductCategory = ProductCategoryList.Find(a => a.Id == Product?.ProductCategory?.Id);
                    }

                    if (Product?.CustomFieldValues.Count != 0 && SelectedCustomField != null)
                    {
                        SelectedCustomField = CustomFieldList.Find(x => x.Id == Product.CustomFieldValues.FirstOrDefault().CustomFieldId);

                    }

                }
                else
                {
                    // New product: each picker starts on its system account. SingleOrDefault
                    // yields null when no account carries that flag and throws when more than one
                    // does.
                    if (InventoryAccountList != null && InventoryAccountList.Count > 0)
                    {
                        SelectedInventoryAccount = InventoryAccountList.SingleOrDefault(x => x.SystemAccount == SystemAccounts.DefaultInventory);
                    }

                    if (AccountList != null && AccountList.Count > 0)
                    {
                        SelectedAccount = AccountList.SingleOrDefault(x => x.SystemAccount == SystemAccounts.DefaultExpense);
                    }

                    if (SalesAccountList != null && SalesAccountList.Count > 0)
                    {
                        SelectedSalesAccount = SalesAccountList.SingleOrDefault(x => x.SystemAccount == SystemAccounts.DefaultSales);
                    }

                    if (ProductSaleDiscountList != null && ProductSaleDiscountList.Count > 0)
                    {
                        SelectedSaleDiscount = ProductSaleDiscountList.SingleOrDefault(x => x.SystemAccount == SystemAccounts.DiscountsGiven);
                    }

                    // This second assignment to SelectedAccount replaces the DefaultExpense choice
                    // made above. If no cost-of-goods-sold account exists it sets null, and
                    // because the setter ignores null, Product keeps the DefaultExpense id while
                    // the picker shows nothing.
                    if (AccountList != null && AccountList.Count > 0)
                    {
                        SelectedAccount = AccountList.SingleOrDefault(x => x.SystemAccount == SystemAccounts.DefaultCostOfGoodSold);
                    }

                    if (ProductPurchaseDiscountList != null && ProductPurchaseDiscountList.Count > 0)
                    {
                        SelectedPurchaseDiscount = ProductPurchaseDiscountList.SingleOrDefault(x => x.SystemAccount == SystemAccounts.DiscountsTaken);
                    }
                }
                // Runs in both modes; besides setting the button titles, these turn null tax
                // collections into empty ones so the tax handlers can add to them.
                PurchaseTaxTitleChange();
                SaleTaxTitleChange();

            }
        }

        #endregion

        #region Commands

        public ICommand SaveCommand => new Command(OnSaveProduct);

        public ICommand CustomFieldChangeCommand => new Command<SelectionChangedEventArgs>(OnCustomFieldChange);

        public ICommand OnAddFieldCommand => new Command(OnAddField);

        public ICommand OnCancelCommand => new Command(OnCancel);

        public ICommand ProductTypeCommand => new Command<StateChangedEventArgs>(OnProductType);


        /// <summary>
        /// Only the checked event does anything; unchecking is ignored because the handler of the
        /// newly checked type sets the flags.
        /// </summary>
        void OnProductType(StateChangedEventArgs e)
        {
            if (e.IsChecked == true)
            {
                // Switching to a stock product re-enables inventory tracking and both batch and
                // serial options, clears any batch, serial, expiry and minimum stock settings, and
                // resets the expense account to cost of goods sold.
                Product.ProductType = ProductType.Product;
                IsProduct = true;
                IsServices = false;
                IsProductVaraint = false;
                IsTrackInventory = true;
                Product.TrackInventory = true;
                IsHasBatch = true;
                IsSerialNumber = true;
                Product.HasBatch = false;
                Product.HasSerialNumber = false;
                Product.ShortExpiryDays = null;
                Product.MinimumStockLevel = null;

                if (AccountList != null && AccountList.Count > 0)
                {
                    SelectedAccount = AccountList.SingleOrDefault(x => x.SystemAccount == SystemAccounts.DefaultCostOfGoodSold);
                }
            }

        }

        public ICommand ServicesCommand => new Command<StateChangedEventArgs>(OnServices);

        void OnServices(StateChangedEventArgs e)
        {
            if (e.IsChecked == true)
            {
                // A service carries no inventory: tracking, batch and serial are switched off on
                // both the view flags and the product, stock-related values are cleared, and the
                // expense account resets to the default expense account.
                Product.ProductType = ProductType.Services;
                IsProduct = false;
                IsServices = true;
                IsProductVaraint = false;
                IsTrackInventory = false;
                IsHasBatch = false;
                IsSerialNumber = false;
                Product.HasBatch = false;
                Product.HasSerialNumber = false;
                Product.TrackInventory = false;
                Product.ShortExpiryDays = null;
                Product.MinimumStockLevel = null;

                if (AccountList != null && AccountList.Count > 0)
                {
                    SelectedAccount = AccountList.SingleOrDefault(x => x.SystemAccount == SystemAccounts.DefaultExpense);
                }
            }
        }

        public ICommand ProductVariantCommand => new Command<StateChangedEventArgs>(OnProductVariant);

        /// <summary>
        /// Only the type and the three view flags change here; inventory, batch, serial and account
        /// settings stay as the previous type left them.
        /// </summary>
        void OnProductVariant(StateChangedEventArgs e)
        {
            if (e.IsChecked == true)
            {
                Product.ProductType = ProductType.ProductVariant;
                IsProduct = false;
                IsServices = false;
                IsProductVaraint = true;
            }
        }

        public ICommand TrackInventoryCommand => new Command<StateChangedEventArgs>(OnTrackInventory);

        /// <summary>
        /// Both branches clear batch, serial and expiry choices; unchecking also clears
        /// MinimumStockLevel and hides both options. Product.TrackInventory is not written here.
        /// </summary>
        void OnTrackInventory(StateChangedEventArgs e)
        {
            if (e.IsChecked == true)
            {
                IsTrackInventory = true;
                IsHasBatch = true;
                IsSerialNumber = true;
                Product.HasBatch = false;
                Product.HasSerialNumber = false;
                Product.ShortExpiryDays = null;
            }
            else
            {
                IsTrackInventory = false;
                IsHasBatch = false;
                IsSerialNumber = false;
                Product.HasBatch = false;
                Product.HasSerialNumber = false;
                Product.ShortExpiryDays = null;
                Product.MinimumStockLevel = null;
            }
            // The inventory account is reset to the DefaultInventory system account whichever way
            // the toggle went.
            if (InventoryAccountList != null && InventoryAccountList.Count > 0)
            {
                SelectedInventoryAccount = InventoryAccountList.SingleOrDefault(x => x.SystemAccount == SystemAccounts.DefaultInventory);
            }
        }

        public ICommand HasBatchCommand => new Command<StateChangedEventArgs>(OnHasBatch);

        /// <summary>
        /// Checking makes this a batch product with a default ShortExpiryDays of 30 and hides the
        /// serial option; unchecking clears expiry and offers both options again.
        /// </summary>
        void OnHasBatch(StateChangedEventArgs e)
        {
            if (e.IsChecked == true)
            {
                IsHasBatch = true;
                IsSerialNumber = false;
                IsHasBatchChecked = true;
                Product.HasBatch = true;
                Product.HasSerialNumber = false;
                product.ShortExpiryDays = PageSize;
            }
            else
            {
                IsHasBatch = true;
                IsSerialNumber = true;
                IsHasBatchChecked = false;
                Product.HasBatch = false;
                Product.HasSerialNumber = false;
                product.ShortExpiryDays = null;
            }
        }

        public ICommand HasSerialNumberCommand => new Command<StateChangedEventArgs>(OnHasSerialNumber);

        /// <summary>
        /// Checking makes this a serial-number product and hides the batch option; unchecking
        /// offers the batch option again. Expiry days are cleared either way.
        /// </summary>
        void OnHasSerialNumber(StateChangedEventArgs e)
        {
            if (e.IsChecked == true)
            {
                IsHasBatch = false;
                IsSerialNumber = true;
                Product.HasSerialNumber = true;
                Product.HasBatch = false;
                product.ShortExpiryDays = null;
            }
            else
            {
                IsHasBatch = true;
                Product.HasSerialNumber = false;
                IsSerialNumber = true;
                product.ShortExpiryDays = null;
            }
        }

        public ICommand CancelCommand => new Command(OnCancelProduct);

        /// <summary>
        /// Shows a loading dialog while navigating back; nothing on the product is saved.
        /// </summary>
        private async void OnCancelProduct()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }

        /// <summary>
        /// An empty string value means the picker was cleared; otherwise the details of
        /// SelectedCustomField are shown, so the picker's binding must have set SelectedCustomField
        /// before this runs.
        /// </summary>
        private async void OnCustomFieldChange(SelectionChangedEventArgs e)
        {
            if (e.Value as string == "")
            {
                IsSelected = false;
                SelectedCustomField = null;
            }
            else
            {
                IsSelected = true;
                DetailFieldList = SelectedCustomField.CustomFieldDetails;
            }
        }
        public ICommand IsVariantChangeCommand => new Command<StateChangedEventArgs>(OnIsVariantChange);

        void OnIsVariantChange(StateChangedEventArgs e)
        {
            if (e.IsChecked == true)
            {
                variant = true;
            }
        }

        /// <summary>
        /// Adds one value for the selected field, taking the Value of its first detail or null when
        /// it has none; Product.CustomFieldValues and SelectedCustomField must not be null here.
        /// </summary>
        void OnAddField()
        {
            CustomFieldValue addField = new CustomFieldValue();
            addField.CustomFieldId = SelectedCustomField.Id;
            addField.Value = SelectedCustomField.CustomFieldDetails.Select(x => x.Value).FirstOrDefault();
            addField.IsVariant = variant;
           
            Product.CustomFieldValues.Add(addField);
        }

        /// <summary>
        /// Clears the custom-field choice and its details without touching values already added to
        /// the product.
        /// </summary>
        private void OnCancel()
        {
            SelectedCustomField = null;
            DetailFieldList = null;
        }

        /// <summary>
        /// Validates, then sends the product with its nested account objects removed so only the
        /// ids go out; on a non-success status those objects and the custom-field list are put back
        /// so the form still shows them.
        /// </summary>
        private async void OnSaveProduct()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            if (Product.ValidateProperties())
            {
                Account tempInventoryAccount = Product.InventoryAccount;
                Account tempExpenseAccount = Product.ExpenseAccount;
                Account tempSalesAccount = Product.SalesAccount;
                Account tempProductPurchaseDiscount = Product.PurchaseDiscountAccount;
                Account tempProductSaleDiscount = Product.SalesDiscountAccount;
                var tempField = Product.CustomFieldValues;
                Product.InventoryAccount = null;
                Product.ExpenseAccount = null;
                Product.SalesAccount = null;
                Product.PurchaseDiscountAccount = null;
                Product.SalesDiscountAccount = null;

                // A batch product saved without expiry days gets the default of 30.
                if (Product.HasBatch)
                {
                    if (Product.ShortExpiryDays == null)
                    {
                        product.ShortExpiryDays = PageSize;
                    }
                }
                // A blank code is filled with the number proposed by the product service; a null
                // result leaves it null.
                if (string.IsNullOrEmpty(Product.Code))
                {
                    Product.Code = (await _productService.GetProposedNumber())?.JsonResult;
                }
                // A positive Id means the record already exists and is edited; otherwise it is
                // added.
                var model = Product.Id > 0 ?
                    await _productService.EditProduct(Product) :
                    await _productService.AddProduct(Product);
                ResponseModel<Product> response = model;
                // Both 200 and 201 count as success.
                if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                {
                    IsBusy = false;
                    // Listeners receive the server's returned model under UpdateProduct or
                    // AddProduct, chosen by the local Id in the same way as the save call; the
                    // model is then stored through the product service before navigating back.
                    MessagingCenter.Send<ProductFormViewModel, Product>(this, Product.Id > 0 ? "UpdateProduct" : "AddProduct", response?.Model);
                    _productService.Save(response?.Model);
                    await _navigationService.NavigateBackAsync();
                    dialog.Hide();
                }
                else
                {
                    Product.InventoryAccount = tempInventoryAccount;
                    Product.ExpenseAccount = tempExpenseAccount;
                    Product.SalesAccount = tempSalesAccount;
                    Product.PurchaseDiscountAccount = tempProductPurchaseDiscount;
                    Product.SalesDiscountAccount = tempProductSaleDiscount;
                    Product.CustomFieldValues = tempField;
                    dialog.Hide();
                    IsBusy = false;
                    // Shows ResponseError when present, otherwise the Errors joined with commas;
                    // with neither, no message is shown.
                    if (response.ResponseError != null || response.Errors != null)
                        _dialogService.ShowToast(response.ResponseError == null ? string.Join(",", response.Errors?.ToList()) : response.ResponseError);
                }
            }
            else
            {
                // Validation failed, so nothing is sent and the loading dialog is closed.
                _dialogService.ShowToast("Please fill mandatory fields.");
                dialog.Hide();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Waits one second, then loads the variant page under a loading dialog that closes when
        /// the load finishes.
        /// </summary>
        private async Task GetVariant(int Id)
        {
            await Task.Delay(1000);
            using (var dlg = _dialogService.Loading("Loading"))
            {
                await GetProductVariantData(Id);
            }
        }

        /// <summary>
        /// Requests page 1 of up to 30 variants for this product id, then prepares each row for
        /// display and replaces the Variant contents.
        /// </summary>
        private async Task GetProductVariantData(int Id)
        {
            IsBusy = true;
            var response = await _productService.GetAllProductsVaraiant(Id, 1, PageSize, OrderBy, ascSorting, null);

            try
            {
                // A 403 shows the server's error and leaves the existing variants unchanged.
                if (response.StatusCode == HttpStatusCode.Forbidden)
                {
                    _dialogService.ShowToast(response.ResponseError);
                }
                else
                {
                    // Rows without an image get a placeholder file name, and each row gets either
                    // the currency symbol or the currency code depending on the
                    // CurrencySymbolEnable setting.
                    foreach (var currency in response.ModelList)
                    {
                        if (string.IsNullOrEmpty(currency.ImageUrl))
                        {
                            currency.ImageUrl = "noproduct.jpg";
                        }

                        if (CurrencySymbolEnable)
                        {
                            currency.CurrencySymbol = CurrencySymbol;
                        }
                        else
                        {
                            currency.CurrencySymbol = CurrencyCode;
                        }
                    }

                    TotalRecordCount = response.RecordCount;
                    NoRecordExist = TotalRecordCount == 0;
                    // Clearing before adding means the collection holds only this page, ordered by
                    // Code.
                    Variant.Clear();
                    Variant.AddRange(response?.ModelList?.OrderBy(x => x.Code));
                }
            }
            catch (Exception ex)
            {

            }
            // Reached after success, a 403 or a caught exception, so the busy flag is always
            // cleared once the request has returned.
            IsBusy = false;
        }

        #region Purchases

        #region Open Purchase Tax Popup
        public ICommand PurchaseTaxSelectionCommand => new Command<SelectionChangedEventArgs>(OnPurchaseTaxSelectionChange);

        private async void OnPurchaseTaxSelectionChange(SelectionChangedEventArgs e)
        {

            // An empty string value means the picker was cleared, so the selection is dropped; any
            // other value is left to the binding.
            if (e.Value as string == "")
            {
                SelectedPurchaseTax = null;

            }
        }

        #endregion

        #region Open Sale Tax Popup
        public ICommand SaleTaxSelectionCommand => new Command<SelectionChangedEventArgs>(OnSaleTaxSelectionChange);

        private async void OnSaleTaxSelectionChange(SelectionChangedEventArgs e)
        {

            // Same clearing rule for the sale-tax picker.
            if (e.Value as string == "")
            {
                SelectedSaleTax = null;

            }
        }
        #endregion

        #region Open Applied On Tax Popup
        public ICommand AppliedOnSelectionCommand => new Command<SelectionChangedEventArgs>(OnAppliedOnSelectionChange);

        private async void OnAppliedOnSelectionChange(SelectionChangedEventArgs e)
        {

            // Same clearing rule for the applied-on picker shared by both tax popups.
            if (e.Value as string == "")
            {
                SelectedTaxAppliedOn = null;

            }
        }
        #endregion

        #region Open Add Purchase Tax Popup
        public ICommand OnAddPurchaseTaxPopupCommand => new Command(OnAddPurchaseTaxPopup);

        /// <summary>
        /// Expects the popup layout as the command parameter; it makes sure the purchase tax
        /// collection exists, fills TaxList with the taxes not yet attached, loads the purchase
        /// applied-on options with the first one selected, then shows the popup.
        /// </summary>
        private async void OnAddPurchaseTaxPopup(object obj)
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            Product.PurchaseTaxes = Product.PurchaseTaxes ?? new ObservableCollection<ProductPurchaseTax>();

            var sfPopupLayout = obj as SfPopupLayout;
            TaxesPopupTitle = "Purchase Taxes";
            await purchasesTaxList();
            TaxAppliedOnList = new List<EnumItem>();
            TaxAppliedOnList.Clear();
            SelectedTaxAppliedOn = null;
            TaxAppliedOnList = EnumHelper.GetItems<PurchaseTaxAppliedOn>().ToList();
            SelectedTaxAppliedOn = TaxAppliedOnList.FirstOrDefault();

            // Lets the device back button close the popup.
            sfPopupLayout.ClosePopupOnBackButtonPressed = true;
            sfPopupLayout.Show(false);

            dialog.Hide();
            IsBusy = false;
        }
        #endregion

        #endregion

        #region Add Purchase Tax
        public ICommand AddPurchaseTaxesCommand => new Command(OnAddPurchaseTaxes);

        /// <summary>
        /// Raises the warning flags for a missing tax or applied-on choice and adds nothing unless
        /// both are chosen.
        /// </summary>
        private async void OnAddPurchaseTaxes()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            if (SelectedPurchaseTax == null)
            {
                TaxLabelToggle = true;
            }
            if (SelectedTaxAppliedOn == null)
            {
                TaxAppliedLabelToggle = true;
            }
            IsBusy = true;

            if (SelectedPurchaseTax != null && SelectedTaxAppliedOn != null)
            {
                TaxLabelToggle = false;
                TaxAppliedLabelToggle = false;

                Product.PurchaseTaxes = Product.PurchaseTaxes ?? new ObservableCollection<ProductPurchaseTax>();
                // A compound tax gets the next Sort after the existing compound ones: with
                // compounds already at Sort 0 and 1, the new one gets 2. Other kinds get Sort 0.
                Product.PurchaseTaxes.Add(new ProductPurchaseTax
                {
                    TaxId = SelectedPurchaseTax.Id,
                    Tax = SelectedPurchaseTax,
                    AppliedOn = (PurchaseTaxAppliedOn)SelectedTaxAppliedOn.Value,
                    Sort = (PurchaseTaxAppliedOn)SelectedTaxAppliedOn.Value == PurchaseTaxAppliedOn.Compound ? Product.PurchaseTaxes.Count(x => x.AppliedOn == PurchaseTaxAppliedOn.Compound) : 0
                });
                // Renumbers compound taxes and sets their icons, then rebuilds TaxList so the tax
                // just added is no longer offered and the next one is preselected.
                ReSortPurchaseTaxCompound();
                await purchasesTaxList();
            }
            dialog.Hide();
            IsBusy = false;
        }
        #endregion

        #region Purchase Delete Command
        public ICommand PurchaseTaxDeleteCommand => new Command<object>(OnPurchaseTaxDelete);


        /// <summary>
        /// Finds the row by the swiped TaxId, removes it and rebuilds TaxList so the removed tax
        /// can be chosen again. Sort numbers of the remaining compound taxes are not recomputed
        /// here.
        /// </summary>
        async void OnPurchaseTaxDelete(object obj)
        {
            if (ItemIndex != -1)
            {
                var item = Product.PurchaseTaxes.FirstOrDefault(x => x.TaxId == ItemIndex);
                if (item != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        Product.PurchaseTaxes.Remove(item);
                        Product.PurchaseTaxes = Product.PurchaseTaxes ?? new ObservableCollection<ProductPurchaseTax>();
                        await purchasesTaxList();

                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }

        }
        #endregion

        #region Purchase Sort Command
        public ICommand PurchaseTaxSortCommand => new Command<object>(OnPurchaseTaxSort);

        /// <summary>
        /// Moves a compound tax one place by swapping Sort with its neighbour. A row with the
        /// sortup icon swaps with the compound at Sort minus one, a row with sortdown swaps with
        /// Sort plus one. It only acts when there are at least two compound taxes and the row has
        /// an icon.
        /// </summary>
        async void OnPurchaseTaxSort(object obj)
        {
            if (ItemIndex != -1)
            {
                // SingleOrDefault needs TaxId to be unique in the list; the popup's list leaves
                // out attached taxes, so a tax cannot be added twice through it.
                var sortRecord = Product.PurchaseTaxes.SingleOrDefault(x => x.TaxId == ItemIndex);
                if (sortRecord != null && !string.IsNullOrEmpty(sortRecord.SortIcon) && sortRecord.SortIcon.Trim().Length > 0)
                {
                    if (Product.PurchaseTaxes.Count(x => x.AppliedOn == PurchaseTaxAppliedOn.Compound) > 1)
                    {
                        // Example: compounds A at 0, B at 1 and C at 2; acting on C (sortup) gives
                        // B Sort 2 and C Sort 1, so the re-sort orders them A, C, B.
                        if (sortRecord.SortIcon == "sortup.png")
                        {
                            Product.PurchaseTaxes.FirstOrDefault(t => t.Sort == sortRecord.Sort - 1 && t.AppliedOn == PurchaseTaxAppliedOn.Compound).Sort =
                            sortRecord.Sort;
                            sortRecord.Sort = sortRecord.Sort - 1;
                        }
                        else if (sortRecord.SortIcon == "sortdown.png")
                        {
                            Product.PurchaseTaxes.FirstOrDefault(t => t.Sort == sortRecord.Sort + 1 && t.AppliedOn == PurchaseTaxAppliedOn.Compound).Sort =
                            sortRecord.Sort;
                            sortRecord.Sort = sortRecord.Sort + 1;
                        }
                        sortRecord.SortIcon = sortRecord.Sort == 0 ? "sortdown.png" : "sortup.png";
                        ReSortPurchaseTaxCompound();
                    }
                }
            }
        }
        #endregion

        public ICommand PurchaseTaxSwipeCommand => new Command<SwipingEventArgs>(OnPurchaseTaxSwipe);
        /// <summary>
        /// Function will help to swipe Purchase tax row 
        /// </summary>
        /// <param name="e"></param>
        private async void OnPurchaseTaxSwipe(SwipingEventArgs e)
        {
            if (e != null)
            {
                // Records the swiped row's TaxId for the delete and sort commands.
                ItemIndex = ((ProductPurchaseTax)e.ItemData).TaxId;

            }
            else
            {
                ItemIndex = -1;
            }
        }

        #region Methods
        /// <summary>
        /// Fetches the purchase taxes again and removes every tax already attached. When none
        /// remain, the add option is hidden; otherwise the selection is reset to null and then to
        /// the first remaining tax.
        /// </summary>
        private async Task purchasesTaxList()
        {
            var getPurchasesTaxes = await _taxService.GetTaxesOutForPurchase();
            var sourceTaxes = getPurchasesTaxes?.ModelList?.ToObservableCollection();
            foreach (var item in Product.PurchaseTaxes)
            {
                sourceTaxes = sourceTaxes.Where(x => x.Id != item.TaxId).ToObservableCollection();
            }
            // TaxList is replaced by the filtered collection, so it becomes null when the service
            // returns no list.
            TaxList = TaxList ?? new ObservableCollection<Tax>();
            TaxList = sourceTaxes;
            Product.PurchaseTaxes.OrderBy(e => e.AppliedOn).ThenBy(e => e.Sort).ToObservableCollection();
            if (TaxList.Count == 0)
            {
                ShowAddTaxes = false;
                TaxTitle = "Add Tax";
                TaxButtonColor = "#4cc4ff";

            }
            else
            {
                ShowAddTaxes = true;
                SelectedPurchaseTax = null;
                SelectedPurchaseTax = TaxList.FirstOrDefault();

            }

        }

        /// <summary>
        /// Orders the taxes by AppliedOn, then Sort, and renumbers only the compound ones from 0
        /// upward in that order, the first getting sortdown and the rest sortup. Compound Sorts 0,
        /// 2, 3 become 0, 1, 2. The product's collection is replaced by a new instance.
        /// </summary>
        private void ReSortPurchaseTaxCompound()
        {
            var list = Product.PurchaseTaxes.OrderBy(e => e.AppliedOn)
               .ThenBy(e => e.Sort).ToObservableCollection();
            int i = 0;
            foreach (var item in list.Where(t => t.AppliedOn == PurchaseTaxAppliedOn.Compound).ToList())
            {
                item.SortIcon = i == 0 ? "sortdown.png" : "sortup.png";
                item.Sort = i++;
            }
            Product.PurchaseTaxes = list;
            PurchaseTaxTitleChange();
        }

        /// <summary>
        /// Shows "Change Tax" in one colour when the product has purchase taxes, "Add Tax" in
        /// another when it has none, and turns a null collection into an empty one first.
        /// </summary>
        private void PurchaseTaxTitleChange()
        {
            Product.PurchaseTaxes = Product.PurchaseTaxes ?? new ObservableCollection<ProductPurchaseTax>();
            if (Product.PurchaseTaxes != null && Product.PurchaseTaxes.Count > 0)
            {
                PurchaseTaxTitle = "Change Tax";
                PurchaseTaxButtonColor = "#40dcb2";
            }
            else
            {
                PurchaseTaxTitle = "Add Tax";
                PurchaseTaxButtonColor = "#4cc4ff";
            }
        }
        #endregion

        #region Open Add Sale Tax Popup
        public ICommand OnAddSaleTaxPopupCommand => new Command(OnAddSaleTaxPopup);

        /// <summary>
        /// Sale counterpart of the purchase popup opener: it uses the sale tax collection,
        /// salesTaxList and the SaleTaxAppliedOn options, and also expects the popup layout as its
        /// parameter.
        /// </summary>
        private async void OnAddSaleTaxPopup(object obj)
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            var sfPopupLayout = obj as SfPopupLayout;
            TaxesPopupTitle = "Sale Taxes";
            Product.SaleTaxes = Product.SaleTaxes ?? new ObservableCollection<ProductSaleTax>();
            await salesTaxList();
            TaxAppliedOnList = new List<EnumItem>();
            TaxAppliedOnList.Clear();
            SelectedTaxAppliedOn = null;
            TaxAppliedOnList = EnumHelper.GetItems<SaleTaxAppliedOn>().ToList();
            SelectedTaxAppliedOn = TaxAppliedOnList.FirstOrDefault();
            sfPopupLayout.ClosePopupOnBackButtonPressed = true;
            sfPopupLayout.Show(false);
            dialog.Hide();
            IsBusy = false;
        }

        #endregion

        #region Add Sale Tax
        public ICommand AddSaleTaxesCommand => new Command(OnAddSaleTaxes);

        /// <summary>
        /// Same flow as adding a purchase tax, using the selected sale tax and SaleTaxAppliedOn
        /// values.
        /// </summary>
        private async void OnAddSaleTaxes()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            if (SelectedSaleTax == null)
            {
                TaxLabelToggle = true;
            }
            if (SelectedTaxAppliedOn == null)
            {
                TaxAppliedLabelToggle = true;
            }
            IsBusy = true;
            if (SelectedSaleTax != null && SelectedTaxAppliedOn != null)
            {
                TaxLabelToggle = false;
                TaxAppliedLabelToggle = false;
                Product.SaleTaxes = Product.SaleTaxes ?? new ObservableCollection<ProductSaleTax>();
                // A compound sale tax gets Sort equal to the number of compound sale taxes already
                // present; other kinds get 0.
                Product.SaleTaxes.Add(new ProductSaleTax
                {
                    TaxId = SelectedSaleTax.Id,
                    Tax = SelectedSaleTax,
                    AppliedOn = (SaleTaxAppliedOn)SelectedTaxAppliedOn.Value,
                    Sort = (SaleTaxAppliedOn)SelectedTaxAppliedOn.Value == SaleTaxAppliedOn.Compound ? Product.SaleTaxes.Count(x => x.AppliedOn == SaleTaxAppliedOn.Compound) : 0
                });
                ReSortSaleTaxCompound();
                await salesTaxList();
            }
            dialog.Hide();
            IsBusy = false;
        }
        #endregion

        #region Sale Delete Command
        public ICommand SaleTaxDeleteCommand => new Command<object>(OnSaleTaxDelete);


        /// <summary>
        /// Removes the swiped sale tax and rebuilds TaxList so it can be chosen again.
        /// </summary>
        async void OnSaleTaxDelete(object obj)
        {
            if (ItemIndex != -1)
            {
                var item = Product.SaleTaxes.FirstOrDefault(x => x.TaxId == ItemIndex);
                if (item != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        Product.SaleTaxes.Remove(item);
                        Product.SaleTaxes = Product.SaleTaxes ?? new ObservableCollection<ProductSaleTax>();
                        await salesTaxList();

                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }

        }
        #endregion

        #region Sale Sort Command
        public ICommand SaleTaxSortCommand => new Command<object>(OnSaleTaxSort);

        /// <summary>
        /// Swaps Sort with the neighbouring compound sale tax above or below according to the row's
        /// icon, then renumbers; it needs at least two compound sale taxes.
        /// </summary>
        async void OnSaleTaxSort(object obj)
        {
            if (ItemIndex != -1)
            {
                var sortRecord = Product.SaleTaxes.SingleOrDefault(x => x.TaxId == ItemIndex);
                if (sortRecord != null && !string.IsNullOrEmpty(sortRecord.SortIcon) && sortRecord.SortIcon.Trim().Length > 0)
                {
                    if (Product.SaleTaxes.Count(x => x.AppliedOn == SaleTaxAppliedOn.Compound) > 1)
                    {
                        if (sortRecord.SortIcon == "sortup.png")
                        {
                            Product.SaleTaxes.FirstOrDefault(t => t.Sort == sortRecord.Sort - 1 && t.AppliedOn == SaleTaxAppliedOn.Compound).Sort =
                            sortRecord.Sort;
                            sortRecord.Sort = sortRecord.Sort - 1;
                        }
                        else if (sortRecord.SortIcon == "sortdown.png")
                        {
                            Product.SaleTaxes.FirstOrDefault(t => t.Sort == sortRecord.Sort + 1 && t.AppliedOn == SaleTaxAppliedOn.Compound).Sort =
                            sortRecord.Sort;
                            sortRecord.Sort = sortRecord.Sort + 1;
                        }
                        sortRecord.SortIcon = sortRecord.Sort == 0 ? "sortdown.png" : "sortup.png";
                        ReSortSaleTaxCompound();
                    }
                }
            }
        }
        #endregion

        public ICommand SaleTaxSwipeCommand => new Command<SwipingEventArgs>(OnSaleTaxSwipe);

        private async void OnSaleTaxSwipe(SwipingEventArgs e)
        {
            if (e != null)
            {
                // Records the swiped sale-tax row's TaxId for the delete and sort commands.
                ItemIndex = ((ProductSaleTax)e.ItemData).TaxId;

            }
            else
            {
                ItemIndex = -1;
            }
        }

        #region Methods
        /// <summary>
        /// Fetches the sale taxes from the service and filters out those already on the product
        /// before filling TaxList and preselecting the first remaining one.
        /// </summary>
        private async Task salesTaxList()
        {
            var salesTaxes = await _taxService.GetTaxesInForSale();
            var sourceTaxes = salesTaxes?.ModelList?.ToObservableCollection();
            foreach (var item in Product.SaleTaxes)
            {
                sourceTaxes = sourceTaxes.Where(x => x.Id != item.TaxId).ToObservableCollection();
            }
            TaxList = TaxList ?? new ObservableCollection<Tax>();
            TaxList = sourceTaxes;
            Product.SaleTaxes.OrderBy(e => e.AppliedOn).ThenBy(e => e.Sort).ToObservableCollection();
            if (TaxList.Count == 0)
            {
                ShowAddTaxes = false;
                TaxTitle = "Add Tax";
                TaxButtonColor = "#4cc4ff";

            }
            else
            {
                ShowAddTaxes = true;
                SelectedSaleTax = null;
                SelectedSaleTax = TaxList.FirstOrDefault();

            }

        }

        /// <summary>
        /// Renumbers compound sale taxes from 0 in AppliedOn-then-Sort order, sets their icons and
        /// replaces the product's sale tax collection with the new ordered one.
        /// </summary>
        private void ReSortSaleTaxCompound()
        {
            var list = Product.SaleTaxes.OrderBy(e => e.AppliedOn)
               .ThenBy(e => e.Sort).ToObservableCollection();
            int i = 0;
            foreach (var item in list.Where(t => t.AppliedOn == SaleTaxAppliedOn.Compound).ToList())
            {
                item.SortIcon = i == 0 ? "sortdown.png" : "sortup.png";
                item.Sort = i++;
            }
            Product.SaleTaxes = list;
            SaleTaxTitleChange();
        }

        /// <summary>
        /// Sets the sale tax button to "Change Tax" when any sale tax is attached and to "Add Tax"
        /// otherwise, creating an empty collection if there was none.
        /// </summary>
        private void SaleTaxTitleChange()
        {
            Product.SaleTaxes = Product.SaleTaxes ?? new ObservableCollection<ProductSaleTax>();
            if (Product.SaleTaxes != null && Product.SaleTaxes.Count > 0)
            {
                SaleTaxTitle = "Change Tax";
                SaleTaxButtonColor = "#40dcb2";
            }
            else
            {
                SaleTaxTitle = "Add Tax";
                SaleTaxButtonColor = "#4cc4ff";
            }
        }
        #endregion

        #endregion
    }
}
