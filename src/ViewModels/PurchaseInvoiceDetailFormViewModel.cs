/*
 * Backs the form for adding or editing one purchase invoice line; every edit lands on the bound
 * PurchaseInvoiceDetail, and saving sends that object back by MessagingCenter instead of
 * persisting it. InitializeAsync takes a tuple of line, exchange rate and receipt id, loads
 * lookups from the services and, in edit mode, rebuilds selections and the discount mode from the
 * line. The Selected* setters copy choices onto the line, and CalculateNetAmount recomputes gross,
 * net, discount and tax totals from quantity, price and the Discounts and Taxes rows. Serial
 * numbers and multiple discounts come back from other pages through one-shot message
 * subscriptions; taxes are added through a popup.
 */
using Acr.UserDialogs;
using LorroTix.Constants;
using LorroTix.Converters;
using LorroTix.Enumerations;
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace LorroTix.ViewModels
{
    /// <summary>
    /// Form view model for one purchase invoice line. All state that the caller sees afterwards
    /// lives on PurchaseInvoiceDetail; the other properties drive the visible controls.
    /// </summary>
    class PurchaseInvoiceDetailFormViewModel : ViewModelBase
    {
        private readonly IProjectService _projectService;
        private readonly IProductService _productService;
        private readonly IDetailAGroupService _detailAGroupService;
        private readonly IDetailBGroupService _detailBGroupService;
        private readonly IAccountService _accountService;
        private readonly ITaxesService _taxService;

        /// <summary>
        /// Supplies WarehouseList in InitializeAsync; the default warehouse from that list is
        /// preselected for new lines and on each product change.
        /// </summary>
        private readonly IWarehouseService _warehouseService;

        /// <summary>
        /// Queried by warehouse id and product id for the batch list, both when a batched line is
        /// opened for editing and when a batched product is picked.
        /// </summary>
        private readonly IBatchService _batchService;

        /// <summary>
        /// Supplies DiscountList, whose default entry is attached to every discount row that
        /// getDiscountFromTextbox builds from the single text box.
        /// </summary>
        private readonly IDiscountService _discountService;

        /// <summary>
        /// Holds the row last swiped, with two meanings: OnSwipe stores a list position, used by
        /// OnDeleteDiscount through ElementAt, while OnPurchaseTaxSwipe stores the swiped tax's
        /// TaxId, used by the tax delete and sort handlers; -1 means nothing is swiped.
        /// </summary>
        public int ItemIndex { get; set; }

        /// <summary>
        /// Unit symbol of the chosen product, shown beside the quantity; SelectedProduct and
        /// OnProductChange keep it in step, and clearing the product sets it to empty.
        /// </summary>
        private string mysymbol;

        public string MySymbol
        {
            get => mysymbol;
            set => SetProperty(ref mysymbol, value);

        }

        /// <summary>
        /// Taxes still available to add to this line; purchasesTaxList refetches it and removes
        /// every tax whose id already appears in PurchaseInvoiceDetail.Taxes.
        /// </summary>
        ObservableCollection<Tax> taxList;
        public ObservableCollection<Tax> TaxList
        {
            get => taxList;
            set => SetProperty(ref taxList, value);
        }

        /// <summary>
        /// Combo selection cleared by OnTaxChange when the box is emptied; when set, its rate feeds
        /// the single tax amount computed there.
        /// </summary>
        private Tax selectedTax;

        public Tax SelectedTax
        {
            get => selectedTax;
            set => SetProperty(ref selectedTax, value);

        }
        /// <summary>
        /// Choices for how an added tax is applied, built from the PurchaseTaxAppliedOn enum each
        /// time purchasesTaxList runs, with the first item preselected.
        /// </summary>
        private List<EnumItem> taxAppliedOnList;
        public List<EnumItem> TaxAppliedOnList
        {
            get => taxAppliedOnList;
            set => SetProperty(ref taxAppliedOnList, value);
        }

        private EnumItem selectedTaxAppliedOn;

        public EnumItem SelectedTaxAppliedOn
        {
            get => selectedTaxAppliedOn;
            set
            {
                // Picking a value hides the warning label that OnAddPurchaseTaxes shows when this
                // choice is missing; setting it to null leaves the label as it is.
                SetProperty(ref selectedTaxAppliedOn, value);
                if (selectedTaxAppliedOn != null)
                {
                    TaxAppliedLabelToggle = false;
                }
            }
        }

        ObservableCollection<Tax> purchaseTaxList;
        public ObservableCollection<Tax> PurchaseTaxList
        {
            get => purchaseTaxList;
            set => SetProperty(ref purchaseTaxList, value);
        }

        private Tax selectedPurchaseTax;

        public Tax SelectedPurchaseTax
        {
            get => selectedPurchaseTax;
            set
            {
                // As with the applied-on choice, a non-null tax hides the missing-tax label raised
                // by OnAddPurchaseTaxes.
                SetProperty(ref selectedPurchaseTax, value);
                if (selectedPurchaseTax != null)
                {
                    TaxLabelToggle = false;
                }
            }

        }

        /// <summary>
        /// Discount definitions loaded once in InitializeAsync; getDiscountFromTextbox takes the
        /// entry flagged IsDefault from here for text-box discounts.
        /// </summary>
        private List<Discount> discountList = null;

        public List<Discount> DiscountList { get => discountList; set => SetProperty(ref discountList, value); }

        ObservableCollection<Product> productList;
        public ObservableCollection<Product> ProductList
        {
            get => productList;
            set => SetProperty(ref productList, value);
        }

        private Product selectedProduct = null;

        /// <summary>
        /// Writes straight through to the line: a null product sets ProductId to 0, Product to null
        /// and the symbol to null, so the line never keeps a stale product id.
        /// </summary>
        public Product SelectedProduct
        {
            get => selectedProduct;
            set
            {
                SetProperty(ref selectedProduct, value);
                PurchaseInvoiceDetail.ProductId = selectedProduct != null ? selectedProduct.Id : 0;
                PurchaseInvoiceDetail.Product = selectedProduct;
                // Both sides of this conditional give null when the product is null, so the symbol
                // always matches the product or is null.
                MySymbol = selectedProduct != null ? selectedProduct?.Symbol : null;
            }
        }

        private List<DetailBGroup> detailGroupBList = null;
        public List<DetailBGroup> DetailGroupBList
        {
            get => detailGroupBList;
            set => SetProperty(ref detailGroupBList, value);
        }

        private DetailBGroup selectedDetailGroupB = null;

        public DetailBGroup SelectedDetailGroupB
        {
            get => selectedDetailGroupB;
            set
            {
                SetProperty(ref selectedDetailGroupB, value);
                // The id and object are only written for a non-null group, so clearing the combo
                // (null) leaves the line's earlier DetailBGroupId and DetailBGroup unchanged.
                if (selectedDetailGroupB != null)
                {
                    PurchaseInvoiceDetail.DetailBGroupId = selectedDetailGroupB != null ? selectedDetailGroupB?.Id : default(int?);
                }
                if (selectedDetailGroupB != null)
                {
                    PurchaseInvoiceDetail.DetailBGroup = selectedDetailGroupB;
                }
            }
        }

        /// <summary>
        /// The line being edited; it is replaced wholesale in edit mode, so code that captured the
        /// old instance, such as selections made before the replacement, must be redone afterwards.
        /// </summary>
        private PurchaseInvoiceDetail purchaseInvoiceDetail = null;
        public PurchaseInvoiceDetail PurchaseInvoiceDetail
        {
            get => purchaseInvoiceDetail;
            set => SetProperty(ref purchaseInvoiceDetail, value);
        }

        /// <summary>
        /// Index of the discount-mode picker as a string: "0" goes with discountType "%", "1" with
        /// "amt" and "2" with "dp", as DiscountType assigns them in those pairs.
        /// </summary>
        private string _DiscountIndexNo;
        public string DiscountIndexNo { get => _DiscountIndexNo; set => SetProperty(ref _DiscountIndexNo, value); }
        private List<Warehouse> warehouseList;
        public List<Warehouse> WarehouseList
        {
            get => warehouseList;
            set => SetProperty(ref warehouseList, value);
        }

        private List<Batch> batchList;
        public List<Batch> BatchList
        {
            get => batchList;
            set => SetProperty(ref batchList, value);
        }
        private Warehouse selectedWarehouse = null;

        /// <summary>
        /// Writes through to the line; clearing the warehouse stores WarehouseId 0 rather than
        /// null, which later calls read through WarehouseId.Value.
        /// </summary>
        public Warehouse SelectedWarehouse
        {
            get => selectedWarehouse;
            set
            {
                SetProperty(ref selectedWarehouse, value);
                PurchaseInvoiceDetail.WarehouseId = selectedWarehouse != null ? selectedWarehouse.Id : 0;
                PurchaseInvoiceDetail.Warehouse = selectedWarehouse;
            }
        }

        private Batch selectedBatch = null;

        /// <summary>
        /// Unlike the warehouse, clearing the batch stores a null BatchId, so an unset batch and an
        /// absent batch look the same on the line.
        /// </summary>
        public Batch SelectedBatch
        {
            get => selectedBatch;
            set
            {
                SetProperty(ref selectedBatch, value);
                PurchaseInvoiceDetail.BatchId = selectedBatch?.Id;
                PurchaseInvoiceDetail.Batch = selectedBatch;
            }
        }

        private List<DetailAGroup> detailGroupAList = null;
        public List<DetailAGroup> DetailGroupAList
        {
            get => detailGroupAList;
            set => SetProperty(ref detailGroupAList, value);
        }

        private DetailAGroup selectedDetailGroupA = null;

        public DetailAGroup SelectedDetailGroupA
        {
            get => selectedDetailGroupA;
            set
            {
                SetProperty(ref selectedDetailGroupA, value);
                // Same guard as group B: a null selection leaves DetailAGroupId and DetailAGroup
                // on the line as they were.
                if (selectedDetailGroupA != null)
                {
                    PurchaseInvoiceDetail.DetailAGroupId = selectedDetailGroupA != null ? selectedDetailGroupA?.Id : default;
                }
                if (selectedDetailGroupA != null)
                {
                    PurchaseInvoiceDetail.DetailAGroup = selectedDetailGroupA;
                }
            }
        }
        /// <summary>
        /// Per-row discount amounts gathered by the last CalculateNetAmount pass over Discounts;
        /// OnDiscountTypeChange subtracts their sum from quantity times price without recomputing
        /// them.
        /// </summary>
        private List<decimal> _discountAmt;
        public List<decimal> discountAmt
        {
            get => _discountAmt;
            set => SetProperty(ref _discountAmt, value);
        }
        /// <summary>
        /// Percent left after the percent discounts, 100 minus their sum; for example rows of 10%
        /// and 5% give 85. It is handed to the multiple-discount page as the remaining share.
        /// </summary>
        private decimal? totalDiscountInPercent;
        public decimal? TotalDiscountInPercent
        {
            get => totalDiscountInPercent;
            set => SetProperty(ref totalDiscountInPercent, value);
        }
        /// <summary>
        /// Net amount after discounts, set only in the percent, amount and non-price list branches
        /// of CalculateNetAmount, and passed to the multiple-discount page alongside the remaining
        /// percent.
        /// </summary>
        private decimal? totalDiscountInAmount;
        public decimal? TotalDiscountInAmount
        {
            get => totalDiscountInAmount;
            set => SetProperty(ref totalDiscountInAmount, value);
        }
        /// <summary>
        /// Exchange rate taken from the navigation tuple; OnProductChange divides the product's
        /// purchase, sale and maximum retail prices by it to express them in the invoice's
        /// currency.
        /// </summary>
        private decimal? _TempExchangeRate;
        public decimal? TempExchangeRate
        {
            get => _TempExchangeRate;
            set => SetProperty(ref _TempExchangeRate, value);
        }
        /// <summary>
        /// Receipt id from the navigation tuple; when it is above 0 for a serial-tracked line being
        /// edited, InitializeAsync sets IsEnabled to false to lock the form.
        /// </summary>
        private int? _TempReciptId;
        public int? TempReciptId
        {
            get => _TempReciptId;
            set => SetProperty(ref _TempReciptId, value);
        }

        /// <summary>
        /// Both start at 1 and InitializeAsync sets both to 0 at its end. While Flag is 1,
        /// OnProductChange does nothing but clear it, and Flags plays the same part for
        /// OnDiscountTypeChange, so selection events raised while the form is being filled do not
        /// reset the line.
        /// </summary>
        public int Flag { get; set; } = 1;
        public int Flags { get; set; } = 1;

        public PurchaseInvoiceDetailFormViewModel(
            IConnectionService connectionService,
            INavigationService navigationService,
            IProductService productService,
            IDiscountService discountService,
            IDialogService dialogService,
            ISettingsService settingService,
            IProjectService projectService,
            IDetailAGroupService detailAGroupService,
            IDetailBGroupService detailBGroupService,
            IWarehouseService warehouseService,
            IBatchService batchService,
            IAccountService accountService,
            ITaxesService taxService)
            : base(connectionService, navigationService, dialogService, settingService)
        {
            // An empty line exists from construction so the Selected* setters, which write into
            // PurchaseInvoiceDetail, have a target before InitializeAsync runs.
            PurchaseInvoiceDetail = new PurchaseInvoiceDetail();
            _projectService = projectService;
            _productService = productService;
            _detailAGroupService = detailAGroupService;
            _detailBGroupService = detailBGroupService;
            _taxService = taxService;
            _accountService = accountService;
            _warehouseService = warehouseService;
            _batchService = batchService;
            _discountService = discountService;
        }

        /// <summary>
        /// Expects data as Tuple&lt;PurchaseInvoiceDetail, decimal?, int?&gt;: Item1 is the line to
        /// edit or null for a new line, Item2 the exchange rate, Item3 the receipt id. Lookups load
        /// first, then the edit branch restores selections against them.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            // A null argument gives a null tuple, and every later read goes through ?., so null
            // data is handled as add mode.
            var _tupleValue = (Tuple<PurchaseInvoiceDetail, decimal?, int?>)data;

            using (var dlg = _dialogService.Loading("Loading"))
            {
                // Visual state starts at add-mode defaults; the edit branch below overrides only
                // what the stored line calls for.
                IsEnabled = true;
                PageTitle = "Add Product Detail";
                TaxTitle = "Add Tax";
                TaxButtonColor = "#4cc4ff";
                SerialNumberButtonColor = "#fc0f03";
                SerialNumberTextColor = "White";
                DiscButtonTextColor = "Black";
                IsDiscountBoxVisible = true;
                IsDiscountButtonEnable = false;
                IsDiscountListVisible = false;
                // FractionalUnit is set through the converter type, so it is shared state; it is
                // reset here and set again from the product in edit mode and on each product
                // change.
                FractionalUnitDecimalConverter.FractionalUnit = false;

                // An already loaded warehouse list is kept; only a null list triggers a service
                // call.
                WarehouseList = warehouseList != null ? warehouseList : (await _warehouseService.GetWarehouses())?.ModelList;

                // A null search term fetches the unfiltered purchase product list;
                // OnProductValueChange later replaces it with results for typed text.
                ResponseModel<Product> productresponseData = await _productService.GetProductForPurchase(null);
                ProductList = productresponseData?.ModelList != null ? productresponseData?.ModelList?.ToObservableCollection() : null;

                // A new line starts in percent mode at picker index "0", matching the first branch
                // of DiscountType.
                if (_tupleValue?.Item1 == null)
                {
                    this.PurchaseInvoiceDetail.discountType = "%";
                    this.ShowDiscountRate = true;
                    this.DiscountIndexNo = "0";
                }

                if (_tupleValue?.Item2 != null)
                {
                    TempExchangeRate = _tupleValue?.Item2;
                }

                // Find gives null when no warehouse is flagged IsDefault, leaving the selection
                // empty; the picker is only shown when there is more than one warehouse to choose
                // from.
                if (WarehouseList != null && WarehouseList.Count > 0)
                {
                    SelectedWarehouse = WarehouseList.Find(x => x.IsDefault);
                    ShowWarehouse = WarehouseList.Count > 1;
                }

                // Detail groups are fetched only when the matching feature flag is on, so the
                // lists stay null otherwise; the edit branch checks the same flags before
                // searching them.
                if (DetailGroupAEnable)
                {
                    var detailGAresponseDataText = await _detailAGroupService.GetAllDetailAGroup();
                    DetailGroupAList = detailGAresponseDataText?.ModelList;
                }
                if (DetailGroupBEnable)
                {
                    var detailGBresponseDataText = await _detailBGroupService.GetAllDetailBGroup();
                    DetailGroupBList = detailGBresponseDataText?.ModelList;
                }

                var taxListresponseData = await _taxService.GetTaxesOutForPurchase();
                TaxList = taxListresponseData?.ModelList?.ToObservableCollection();

                var discountresponseData = await _discountService.GetAllDiscounts();
                DiscountList = discountresponseData?.ModelList;

                // Edit mode: the passed line replaces the empty one, so the warehouse chosen at
                // the default step was written into the discarded object and is selected again
                // further down.
                if (_tupleValue?.Item1 != null)
                {
                    PageTitle = "Edit Product Detail";
                    PurchaseInvoiceDetail = _tupleValue?.Item1;
                    HasBatch = false;

                    // Fractional units are only switched on here; a product without them keeps the
                    // false set at the start.
                    if (PurchaseInvoiceDetail?.Product != null && PurchaseInvoiceDetail.Product.FractionalUnit)
                    {
                        FractionalUnitDecimalConverter.FractionalUnit = PurchaseInvoiceDetail.Product.FractionalUnit;
                    }

                    if (PurchaseInvoiceDetail?.Product != null && purchaseInvoiceDetail.Product.HasSerialNumber)
                    {
                        HasSerial = true;
                        // An empty serial string leaves the button at the incomplete value
                        // #fc0f03. Otherwise a quantity of 1 with any serial text counts as
                        // complete, and larger quantities need a pipe-separated list whose piece
                        // count equals the quantity, for example quantity 3 and "a|b|c". The
                        // complete value #2abf95 is the same one the serial page callback uses
                        // when scanned count equals the quantity.
                        if (!string.IsNullOrEmpty(PurchaseInvoiceDetail.SerialNumber))
                        {
                            if (PurchaseInvoiceDetail.Quantity == 1 && PurchaseInvoiceDetail.SerialNumber.Count() > 0)
                            {
                                SerialNumberButtonColor = "#2abf95";
                            }

                            else
                            if (PurchaseInvoiceDetail.SerialNumber.IndexOf("|") > 0 && PurchaseInvoiceDetail.SerialNumber.Split('|').Count() == Convert.ToInt32(PurchaseInvoiceDetail.Quantity))
                            {
                                SerialNumberButtonColor = "#2abf95";
                            }

                            // A receipt id above 0 locks the form and marks the serials complete
                            // whenever any serial text is present, whatever the quantity.
                            if (_tupleValue?.Item3 != null)
                            {
                                TempReciptId = _tupleValue?.Item3;
                                if (TempReciptId > 0)
                                {
                                    IsEnabled = false;
                                    SerialNumberTextColor = "Black";

                                    if (PurchaseInvoiceDetail.SerialNumber.Count() > 0)
                                    {
                                        SerialNumberButtonColor = "#2abf95";
                                    }
                                }
                            }
                        }
                        else
                        {
                            SerialNumberButtonColor = "#fc0f03";
                        }
                    }

                    // Batches depend on both product and warehouse, so they are fetched with the
                    // stored warehouse id; a saved BatchId is restored, otherwise the first batch
                    // for the product is chosen.
                    if (PurchaseInvoiceDetail?.Product != null && PurchaseInvoiceDetail.Product.HasBatch)
                    {

                        HasBatch = true;
                        var batchresponsedata = await _batchService.GetByProductWarehouse(purchaseInvoiceDetail.WarehouseId.Value, PurchaseInvoiceDetail.Product.Id);
                        BatchList = batchresponsedata?.ModelList;
                        if (BatchList != null && BatchList.Count > 0)
                        {
                            if (PurchaseInvoiceDetail?.BatchId != null)
                            {
                                SelectedBatch = BatchList.Find(a => a.Id == PurchaseInvoiceDetail?.BatchId);
                            }
                            else 
                            if (BatchList != null && BatchList.Count > 0)
                            {
                                SelectedBatch = BatchList.FirstOrDefault(a => a.ProductId == PurchaseInvoiceDetail?.ProductId);
                            }
                        }
                    }

                    // Group selections are restored through the setters, which copy the found
                    // group back onto the line.
                    if (PurchaseInvoiceDetail?.DetailBGroupId != null && DetailGroupBEnable)
                    {
                        SelectedDetailGroupB = DetailGroupBList.Find(a => a.Id == PurchaseInvoiceDetail?.DetailBGroupId);
                    }

                    if (PurchaseInvoiceDetail?.DetailAGroupId != null && DetailGroupAEnable)
                    {
                        SelectedDetailGroupA = DetailGroupAList.Find(a => a.Id == PurchaseInvoiceDetail?.DetailAGroupId);
                    }

                    // The line's product may be missing from the fetched list; adding it lets the
                    // SelectedProduct lookup below find it.
                    if (ProductList != null && !ProductList.Any(a => a.Id == PurchaseInvoiceDetail.ProductId))
                    {
                        ProductList.Add(PurchaseInvoiceDetail.Product);
                    }

                    // More than one discount row switches the form from the single discount box to
                    // the discount list.
                    if (PurchaseInvoiceDetail?.Discounts.Count > 1)
                    {
                        IsDiscountListVisible = true;
                        IsDiscountBoxVisible = false;
                    }

                    // The first discount row is copied into the line's single-box fields, and its
                    // enum type is mapped to the mode strings "%" or "amt"; a price row sets no
                    // mode string here and is left to DiscountType.
                    if (this.PurchaseInvoiceDetail.Discounts != null && this.PurchaseInvoiceDetail.Discounts.Count > 0)
                    {
                        IsDiscountButtonEnable = true;
                        DiscButtonTextColor = "White";
                        PurchaseInvoiceDetailDiscount purchaseInvoiceDetailDiscounts = PurchaseInvoiceDetail.Discounts.FirstOrDefault<PurchaseInvoiceDetailDiscount>();
                        PurchaseInvoiceDetail.DiscountInPercent = purchaseInvoiceDetailDiscounts?.DiscountInPercent;
                        PurchaseInvoiceDetail.DiscountInAmount = purchaseInvoiceDetailDiscounts?.DiscountInAmount;
                        PurchaseInvoiceDetail.DiscountInPrice = purchaseInvoiceDetailDiscounts?.DiscountInPrice;
                        if (purchaseInvoiceDetailDiscounts != null && purchaseInvoiceDetailDiscounts.discountType == Enumerations.DiscountType.Percent)
                            PurchaseInvoiceDetail.discountType = "%";
                        if (purchaseInvoiceDetailDiscounts?.discountType == Enumerations.DiscountType.Amount)
                            PurchaseInvoiceDetail.discountType = "amt";
                    }

                    // The setter writes ProductId and Product back onto the line from the list
                    // entry.
                    SelectedProduct = ProductList?.FirstOrDefault(a => a.Id == PurchaseInvoiceDetail?.ProductId);
                    MySymbol = SelectedProduct.Symbol;

                    // Reselected now that PurchaseInvoiceDetail is the edited line, so the saved
                    // warehouse wins over the default picked before the replacement.
                    if (PurchaseInvoiceDetail?.WarehouseId != null)
                    {
                        SelectedWarehouse = warehouseList.Find(a => a.Id == PurchaseInvoiceDetail?.WarehouseId);
                    }
                    else if (WarehouseList != null && WarehouseList.Count > 0)
                    {
                        SelectedWarehouse = WarehouseList.Find(x => x.IsDefault);
                        ShowWarehouse = WarehouseList.Count > 1;
                    }
                    // DiscountType first fixes the mode and visible field from the stored values,
                    // then the totals are recomputed from the restored rows.
                    DiscountType();
                    CalculateNetAmount();
                }
                // Runs in both modes so the tax button text reflects the line's tax rows; clearing
                // Flag and Flags afterwards lets product and discount-type events act from here
                // on.
                TaxTitleChange();
                Flag = 0;
                Flags = 0;
            }
        }

        /// <summary>
        /// Chooses the discount mode and visible field from stored values. When DiscountAmount is
        /// positive the three checks run in order percent, amount, price and the last positive one
        /// wins: percent 10 with price 5 ends as "dp", index "2". Otherwise price is tried first,
        /// then amount, each returning early, and percent is the fallback.
        /// </summary>
        private void DiscountType()
        {
            if (PurchaseInvoiceDetail.DiscountAmount > 0)
            {
                if (PurchaseInvoiceDetail.DiscountInPercent > 0)
                {
                    DiscountIndexNo = "0";
                    PurchaseInvoiceDetail.discountType = "%";
                    ShowDiscountRate = true;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = false;
                }

                if (PurchaseInvoiceDetail.DiscountInAmount > 0)
                {
                    DiscountIndexNo = "1";
                    PurchaseInvoiceDetail.discountType = "amt";
                    ShowDiscountRate = false;
                    ShowDiscountAmount = true;
                    ShowDiscountPrice = false;
                }

                if (PurchaseInvoiceDetail.DiscountInPrice > 0)
                {
                    DiscountIndexNo = "2";
                    PurchaseInvoiceDetail.discountType = "dp";
                    ShowDiscountRate = false;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = true;
                }
            }
            else
            {
                if (PurchaseInvoiceDetail.DiscountInPrice != null)
                {
                    if (PurchaseInvoiceDetail.DiscountInPrice > 0)
                    {
                        DiscountIndexNo = "2";
                        PurchaseInvoiceDetail.discountType = "dp";
                        ShowDiscountRate = false;
                        ShowDiscountAmount = false;
                        ShowDiscountPrice = true;
                        return;
                    }
                }

                if (PurchaseInvoiceDetail.DiscountInAmount != null)
                {
                    if (PurchaseInvoiceDetail.DiscountInAmount > 0)
                    {
                        DiscountIndexNo = "1";
                        PurchaseInvoiceDetail.discountType = "amt";
                        ShowDiscountRate = false;
                        ShowDiscountAmount = true;
                        ShowDiscountPrice = false;
                        return;
                    }
                }

                // Fallback for a line with no positive amount or price value; only the rate field
                // is switched on here, the other two flags keep their current values.
                DiscountIndexNo = "0";
                ShowDiscountRate = true;
                PurchaseInvoiceDetail.discountType = "%";
            }
        }

        /// <summary>
        /// Each read of a command property builds a new Command, so bindings get a fresh instance
        /// every time the getter runs.
        /// </summary>
        public ICommand SaveCommand => new Command(OnSavePurchaseInvoiceDetail);

        public ICommand AddSerialNumberCommand => new Command<object>(OnAddSerialNumberCommand);

        /// <summary>
        /// Opens the serial number page with the line's serials, the "purchaseinvoice" source tag,
        /// line id, quantity, warehouse and product, then waits for a ScanSerialNumbersforProduct
        /// message to bring the result back.
        /// </summary>
        private async void OnAddSerialNumberCommand(object obj) 
        {
            using (var dlg = _dialogService.Loading("Loading")) 
            {
                dlg.Show();
                IsBusy = true;

                Tuple<string, string , int, decimal?, int?, int> Data = new Tuple<string, string, int, decimal?, int?, int>
                (
                    purchaseInvoiceDetail.SerialNumber,
                    "purchaseinvoice",
                    purchaseInvoiceDetail.Id,
                    purchaseInvoiceDetail.Quantity,
                    purchaseInvoiceDetail.WarehouseId,
                    purchaseInvoiceDetail.ProductId
                );

                await _navigationService.NavigateToAsync<SerialNumberViewModel>(Data);

                // The handler unsubscribes itself on its first message, so each opening of the
                // serial page updates the line at most once, and returning to the page needs a new
                // subscription.
                MessagingCenter.Subscribe<SerialNumberViewModel, SerialNumber>(this, MessagingConstants.ScanSerialNumbersforProduct, async (sender, arg) =>
                {
                    MessagingCenter.Unsubscribe<SerialNumberViewModel, SerialNumber>(this, MessagingConstants.ScanSerialNumbersforProduct);
                    await _navigationService.NavigateBackAsync();
                    // The returned serial string replaces the line's serials; the button shows
                    // complete only when the scanned count equals the requested quantity.
                    PurchaseInvoiceDetail.SerialNumber = arg.ProductSerialNumber;
                    if (arg.ScannedCount == arg.ScanQuantity)
                    {
                        SerialNumberButtonColor = "#2abf95";
                    }
                    else
                    {
                        SerialNumberButtonColor = "#fc0f03";
                    }
                });

                IsBusy = false;
                dlg.Hide();
            }
        }

        public ICommand CancelCommand => new Command(OnCancelPurchaseInvoiceDetail);

        public ICommand DetailAGroupChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnDetailAGroupChange);

        public ICommand DetailBGroupChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnDetailBGroupChange);

        public ICommand TaxChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnTaxChange);

        /// <summary>
        /// The combo reports an empty string when its text is cleared; that is turned into a null
        /// selection, which for group A leaves the line's stored group in place.
        /// </summary>
        private void OnDetailAGroupChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedDetailGroupA = null;
            }
        }

        public ICommand WarehouseChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnWarehouseChange);

        /// <summary>
        /// A null warehouse makes the setter store WarehouseId 0 on the line.
        /// </summary>
        private void OnWarehouseChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedWarehouse = null;
            }
        }

        public ICommand BatchChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnBatchChange);

        /// <summary>
        /// Clearing the batch stores a null BatchId on the line.
        /// </summary>
        private void OnBatchChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedBatch = null;
            }
        }

        private void OnDetailBGroupChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedDetailGroupB = null;
            }
        }

        /// <summary>
        /// Empty value clears the tax and returns before any amount is computed.
        /// </summary>
        private void OnTaxChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedTax = null;
                return;
            }

            // Tax is the net amount per hundred times the rate: net 200 at rate 5 gives 10. The
            // next CalculateNetAmount overwrites TaxAmount with the sum of the Taxes rows.
            PurchaseInvoiceDetail.TaxAmount = (PurchaseInvoiceDetail.NetAmount / 100) * SelectedTax.Rate.Value ?? 0;
        }

        /// <summary>
        /// Bound to entry changes, so quantity, price and discount field edits recompute the totals
        /// on each change.
        /// </summary>
        public ICommand EntryChangeCommand => new Command(CalculateNetAmount);

        /// <summary>
        /// Recomputes the line totals. Gross is quantity times price, with null read as 0. The
        /// single-box discount for the current mode sets a first net, then, if Discounts has rows,
        /// the net is rebuilt from them. DiscountAmount and TaxAmount are then taken as sums over
        /// the rows, and a negative net undoes all discounts.
        /// </summary>
        public void CalculateNetAmount()
        {
            int TotalDiscountMultiplier = 100;
            PurchaseInvoiceDetail.GrossAmount = (PurchaseInvoiceDetail.Quantity ?? decimal.Zero) * (PurchaseInvoiceDetail.Price ?? decimal.Zero);

            PurchaseInvoiceDetail.NetAmount = PurchaseInvoiceDetail.GrossAmount;

            // A null row collection is replaced with an empty one so the row checks below can read
            // Count; the discount button is disabled until a discount appears.
            if (PurchaseInvoiceDetail.Discounts == null)
            {
                IsDiscountButtonEnable = false;
                DiscButtonTextColor = "Black";
                Height = 0;
                PurchaseInvoiceDetail.Discounts = new ObservableCollection<PurchaseInvoiceDetailDiscount>();
            }

            // Percent mode: with quantity 2 and price 50, gross 100 and 10% give net 90, remaining
            // percent 90 and TotalDiscountInAmount 90.
            if (PurchaseInvoiceDetail.discountType == "%" && PurchaseInvoiceDetail.DiscountInPercent > 0)
            {
                IsDiscountButtonEnable = true;
                DiscButtonTextColor = "White";
                PurchaseInvoiceDetail.NetAmount = PurchaseInvoiceDetail.GrossAmount - (PurchaseInvoiceDetail.GrossAmount * (PurchaseInvoiceDetail.DiscountInPercent / TotalDiscountMultiplier) ?? decimal.Zero);
                TotalDiscountInPercent = TotalDiscountMultiplier - PurchaseInvoiceDetail.DiscountInPercent;
                TotalDiscountInAmount = PurchaseInvoiceDetail.NetAmount;
            }
            else if (PurchaseInvoiceDetail.discountType == "amt" && PurchaseInvoiceDetail.DiscountInAmount > 0)
            {
                IsDiscountButtonEnable = true;
                DiscButtonTextColor = "White";
                PurchaseInvoiceDetail.NetAmount = PurchaseInvoiceDetail.DiscountInAmount > 0 ? Convert.ToDecimal(PurchaseInvoiceDetail.GrossAmount - PurchaseInvoiceDetail.DiscountInAmount) : PurchaseInvoiceDetail.GrossAmount;
                TotalDiscountInAmount = PurchaseInvoiceDetail.NetAmount;
            }
            else if (PurchaseInvoiceDetail.discountType == "dp" && PurchaseInvoiceDetail.DiscountInPrice > 0)
            {
                IsDiscountButtonEnable = true;
                DiscButtonTextColor = "White";
                PurchaseInvoiceDetail.NetAmount = PurchaseInvoiceDetail.DiscountInPrice > 0 ? Convert.ToDecimal(PurchaseInvoiceDetail.DiscountInPrice) * (PurchaseInvoiceDetail.Quantity ?? decimal.Zero) : PurchaseInvoiceDetail.GrossAmount;
            }

            // More than one row shows the list; this method never hides it again, which is left to
            // the add and delete handlers.
            if (PurchaseInvoiceDetail.Discounts.Count > 1)
            {
                IsDiscountListVisible = true;
            }

            // Row pass: percent rows get gross times percent over 100, amount rows count their
            // fixed value, price rows count price times quantity and also copy their price onto
            // the line. A row whose value is not positive adds nothing to discountAmt.
            if (PurchaseInvoiceDetail.Discounts != null && PurchaseInvoiceDetail.Discounts.Count > 0)
            {
                IsDiscountButtonEnable = true;
                DiscButtonTextColor = "White";
                discountAmt = new List<decimal>();
                foreach (PurchaseInvoiceDetailDiscount tempDiscount in PurchaseInvoiceDetail.Discounts)
                {
                    decimal discAmt;

                    if (tempDiscount.discountType == Enumerations.DiscountType.Percent)
                        if (tempDiscount.DiscountInPercent > 0)
                        {
                            discAmt = PurchaseInvoiceDetail.GrossAmount * (Decimal)(tempDiscount.DiscountInPercent / TotalDiscountMultiplier);
                            tempDiscount.DiscountAmount = discAmt;
                            discountAmt.Add(discAmt);
                        }

                    if (tempDiscount.discountType == Enumerations.DiscountType.Amount)
                        if (tempDiscount.DiscountInAmount > 0)
                        {
                            // Amount rows keep the DiscountAmount set when they were built; only
                            // the local list receives the value here.
                            discAmt = Convert.ToDecimal(tempDiscount.DiscountInAmount);
                            discountAmt.Add(discAmt);
                        }

                    if (tempDiscount.discountType == Enumerations.DiscountType.Price)
                        if (tempDiscount.DiscountInPrice > 0)
                        {
                            PurchaseInvoiceDetail.DiscountInPrice = tempDiscount.DiscountInPrice;
                            discAmt = Convert.ToDecimal(tempDiscount.DiscountInPrice) * PurchaseInvoiceDetail.Quantity ?? decimal.Zero;
                            tempDiscount.DiscountAmount = discAmt;
                            discountAmt.Add(discAmt);
                        }
                }

                // Sum skips the null percentages of amount and price rows, so only percent rows
                // reduce the remaining 100.
                TotalDiscountInPercent = TotalDiscountMultiplier - PurchaseInvoiceDetail.Discounts.Sum(o => o.DiscountInPercent);
                // Each row takes 40 units of height plus one extra row's worth: two rows give 120.
                Height = (PurchaseInvoiceDetail.Discounts.Count + 1) * 40;
                var disc = discountAmt.Sum();

                var priceDiscount = PurchaseInvoiceDetail.Discounts.Where(x => x.discountType == Enumerations.DiscountType.Price)?.FirstOrDefault();

                // When a price-type row is present, the net becomes that row's stored
                // DiscountInPrice times the quantity, and the other amounts in disc are not subtracted.
                if (priceDiscount != null)
                {
                    PurchaseInvoiceDetail.NetAmount = Convert.ToDecimal(priceDiscount.DiscountInPrice) * (PurchaseInvoiceDetail.Quantity ?? decimal.Zero);
                }
                else
                {
                    PurchaseInvoiceDetail.NetAmount = PurchaseInvoiceDetail.GrossAmount - disc;
                    TotalDiscountInAmount = PurchaseInvoiceDetail.NetAmount;
                }
            }

            // Totals are read from the rows' stored amounts, so an amount row contributes what was
            // stored when it was built.
            PurchaseInvoiceDetail.DiscountAmount = (PurchaseInvoiceDetail.Discounts != null) ? PurchaseInvoiceDetail.Discounts.Sum(d => d.DiscountAmount ?? decimal.Zero) : decimal.Zero;
            // Tax total is the sum of the rows' stored TaxAmount values; tax rows added in this
            // view model start at 0.
            PurchaseInvoiceDetail.TaxAmount = (PurchaseInvoiceDetail.Taxes != null) ? PurchaseInvoiceDetail.Taxes.Sum(t => t.TaxAmount ?? decimal.Zero) : decimal.Zero;
            // A negative net, for example gross 100 with an amount discount of 120, resets net to
            // gross, zeroes all three discount inputs, drops every row, restores the single box
            // and shows a toast.
            if (PurchaseInvoiceDetail.NetAmount < decimal.Zero)
            {
                PurchaseInvoiceDetail.NetAmount = PurchaseInvoiceDetail.GrossAmount;
                PurchaseInvoiceDetail.DiscountInPercent = decimal.Zero;
                PurchaseInvoiceDetail.DiscountInAmount = decimal.Zero;
                PurchaseInvoiceDetail.DiscountInPrice = decimal.Zero;
                PurchaseInvoiceDetail.Discounts = new ObservableCollection<PurchaseInvoiceDetailDiscount>();

                IsDiscountListVisible = false;
                IsDiscountBoxVisible = true;
                IsDiscountButtonEnable = false;
                DiscButtonTextColor = "Black";
                _dialogService.ShowToast("Net amount should be greater than or equal to 0.");
            }
        }

        public ICommand ProductChangeCommand => new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(OnProductChange);

        /// <summary>
        /// Acts only when Flag is 0. A picked product resets the line to quantity 1 at the
        /// product's purchase price divided by the exchange rate, so a purchase price of 100 at
        /// rate 2 gives price 50. The default warehouse and an unexpired batch are chosen, taxes
        /// are copied from the product, and totals are recomputed. An empty value clears the
        /// product and the amounts.
        /// </summary>
        private async void OnProductChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            int DefaultQuantity = 1;
            if (this.Flag == 0)
            {
                if (e.Value != "")
                {
                    if (((Product)e.Value).HasSerialNumber)
                    {
                        HasSerial = true;
                    }

                    PurchaseInvoiceDetail.Quantity = DefaultQuantity;
                    // Purchase price is divided by the rate as it stands, while sale price and
                    // maximum retail price below fall back to a rate of 1 when none was passed.
                    PurchaseInvoiceDetail.Price = SelectedProduct.PurchasePrice / (TempExchangeRate);
                    PurchaseInvoiceDetail.NetAmount = (PurchaseInvoiceDetail.Quantity ?? decimal.Zero) * (PurchaseInvoiceDetail.Price ?? decimal.Zero);
                    PurchaseInvoiceDetail.DiscountInAmount = decimal.Zero;
                    PurchaseInvoiceDetail.DiscountInPercent = decimal.Zero;
                    PurchaseInvoiceDetail.SalePrice = SelectedProduct.SalePrice / (TempExchangeRate ?? decimal.One);
                    PurchaseInvoiceDetail.MaximumRetailPrice = SelectedProduct.MaximumRetailPrice / (TempExchangeRate ?? decimal.One);
                    PurchaseInvoiceDetail.IsMRPExclusiveTax = SelectedProduct.IsMrpExclusiveTax;

                    #region  Default Warehouse For Product.
                    // The warehouse id is set before the batch lookup because batches are fetched
                    // per warehouse.
                    if (warehouseList.Any(x => x.IsDefault))
                    {
                        purchaseInvoiceDetail.WarehouseId = warehouseList.Find(x => x.IsDefault).Id;
                        purchaseInvoiceDetail.Warehouse = warehouseList.Find(x => x.IsDefault);
                        SelectedWarehouse = purchaseInvoiceDetail.Warehouse;
                    }
                    #endregion

                    #region Get Batch For Product
                    if (((Product)e.Value).HasBatch)
                    {
                        HasBatch = true;
                        var batchresponsedata = await _batchService.GetByProductWarehouse(purchaseInvoiceDetail.WarehouseId.Value, ((Product)e.Value).Id);
                        BatchList = batchresponsedata?.ModelList;
                        if (BatchList != null && BatchList.Count > 0)
                        {
                            // Batches are ordered by expiry and the first one expiring now or
                            // later is chosen; if every batch has expired the selection becomes
                            // null.
                            SelectedBatch = BatchList.OrderBy(o => o.ExpiryDate)?.FirstOrDefault(a => a.ExpiryDate >= DateTime.Now);
                        }
                    }
                    else
                    {
                        HasBatch = false;
                    }
                    #endregion

                    this.DiscountIndexNo = "0";
                    this.ShowDiscountRate = true;
                    this.ShowDiscountAmount = false;
                    this.ShowDiscountPrice = false;
                    // Tax and discount rows from the previous product are dropped before the new
                    // product's taxes are copied in.
                    this.PurchaseInvoiceDetail.Taxes = new ObservableCollection<PurchaseInvoiceDetailTax>();
                    this.PurchaseInvoiceDetail.Discounts = new ObservableCollection<PurchaseInvoiceDetailDiscount>();

                    SelectedProduct.PurchaseTaxes = SelectedProduct.PurchaseTaxes != null ? SelectedProduct.PurchaseTaxes : new ObservableCollection<ProductPurchaseTax>();

                    // Each of the product's purchase taxes becomes a line tax row with amount 0,
                    // keeping its applied-on mode, sort order and sort icon.
                    foreach (ProductPurchaseTax tempTax in SelectedProduct.PurchaseTaxes)
                    {
                        PurchaseInvoiceDetail.Taxes.Add(new PurchaseInvoiceDetailTax
                        {
                            TaxId = tempTax.TaxId,
                            Tax = tempTax.Tax,
                            TaxRate = tempTax.Tax?.Rate,
                            TaxAmount = decimal.Zero,
                            SortIcon = tempTax.SortIcon,
                            AppliedOn = tempTax.AppliedOn,
                            Sort = tempTax.Sort,
                        });
                    }

                    // The tax button text is refreshed before totals are recomputed; the converter
                    // flag then follows the new product's fractional-unit setting.
                    TaxTitleChange();
                    this.CalculateNetAmount();
                    MySymbol = ((Product)e.Value).Symbol;
                    FractionalUnitDecimalConverter.FractionalUnit = ((Product)e.Value).FractionalUnit;
                }
                else
                {
                    // Empty selection: product, batch, serial and batch flags and all amounts are
                    // cleared, and the discount picker returns to percent mode.
                    SelectedProduct = null;
                    SelectedBatch = null;
                    BatchList = null;
                    HasSerial = false;
                    HasBatch = false;
                    PurchaseInvoiceDetail.DiscountInPercent = decimal.Zero;
                    PurchaseInvoiceDetail.DiscountInAmount = decimal.Zero;
                    PurchaseInvoiceDetail.Quantity = decimal.Zero;
                    PurchaseInvoiceDetail.Price = decimal.Zero;
                    PurchaseInvoiceDetail.NetAmount = decimal.Zero;
                    this.DiscountIndexNo = "0";
                    this.ShowDiscountRate = true;
                    this.ShowDiscountAmount = false;
                    this.ShowDiscountPrice = false;
                    MySymbol = "";
                    PurchaseInvoiceDetail.Taxes = new ObservableCollection<PurchaseInvoiceDetailTax>();
                    PurchaseInvoiceDetail.Discounts = new ObservableCollection<PurchaseInvoiceDetailDiscount>();
                    FractionalUnitDecimalConverter.FractionalUnit = false;
                }
            }

            // A product event that arrives while Flag is 1 only clears it, so the next product
            // event is handled.
            if (this.Flag == 1)
            {
                Flag = 0;
            }
        }

        public ICommand ProductValueCommand => new Command<Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs>(OnProductValueChange);

        /// <summary>
        /// Search as the user types: the typed text is sent as the filter and the product list is
        /// replaced, or set to null when the service returns no list.
        /// </summary>
        private async void OnProductValueChange(Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs e)
        {
            ResponseModel<Product> productresponseData = await _productService.GetProductForPurchase(e?.Value);
            ProductList = productresponseData?.ModelList != null ? productresponseData?.ModelList?.ToObservableCollection() : null;
        }

        public ICommand SwipeCommand => new Command<Syncfusion.ListView.XForms.SwipingEventArgs>(OnSwipe);

        /// <summary>
        /// Stores the swiped list position for OnDeleteDiscount; a null event leaves -1, which the
        /// delete handler treats as nothing selected.
        /// </summary>
        private void OnSwipe(Syncfusion.ListView.XForms.SwipingEventArgs e)
        {
            ItemIndex = e != null ? e.ItemIndex : -1;
        }

        /// <summary>
        /// Turns the single discount box into a row in Discounts, using the default discount from
        /// DiscountList. Percent and amount rows are added when no row exists, and replace row 0
        /// when it is the only row and has the same DiscountId; with two or more rows nothing
        /// changes. A price entry always replaces every row. A zero entry removes a lone row and
        /// resets net to quantity times price.
        /// </summary>
        public void getDiscountFromTextbox()
        {
            int TotalDiscountMultiplier = 100;

            PurchaseInvoiceDetailDiscount discount1 = new PurchaseInvoiceDetailDiscount();
            discount1.PurchaseInvoiceDetailId = PurchaseInvoiceDetail.Id;
            if (PurchaseInvoiceDetail.discountType == "%")
            {
                if ((PurchaseInvoiceDetail.DiscountInPercent > 0))
                {
                    discount1.DiscountInPercent = PurchaseInvoiceDetail.DiscountInPercent;
                    discount1.discountType = Enumerations.DiscountType.Percent;
                    discount1.Sort = (int)Enumerations.DiscountType.Percent;
                    // For a 10% discount on a gross of 200 the row's DiscountAmount is 20.
                    discount1.DiscountAmount = PurchaseInvoiceDetail.GrossAmount * (Decimal)(discount1.DiscountInPercent / TotalDiscountMultiplier);
                    discount1.Discount = DiscountList.Find(x => x.IsDefault);
                    discount1.DiscountId = discount1.Discount.Id;
                    discount1.DiscountInAmount = null;
                    discount1.DiscountInPrice = null;
                    discount1.AppliedOn = DiscountAppliedOn.GrossAmount;
                    // After an add to an empty list, the count is 1 and the id matches, so the
                    // replace step below swaps the row for itself and sets the net.
                    if (PurchaseInvoiceDetail.Discounts.Count() == 0)
                    {
                        PurchaseInvoiceDetail.Discounts.Add(discount1);
                    }

                    // With one existing row of another discount id, the new row is appended,
                    // giving two rows.
                    if (PurchaseInvoiceDetail.Discounts.Count() == 1)
                    {
                        var discount = PurchaseInvoiceDetail.Discounts.Where(o => o.DiscountId == discount1.DiscountId);
                        if (discount.Any())
                        {
                            PurchaseInvoiceDetail.Discounts[0] = discount1;
                            // Net here is gross less the percentage: gross 200 at 10% gives 180.
                            PurchaseInvoiceDetail.NetAmount = PurchaseInvoiceDetail.GrossAmount - (PurchaseInvoiceDetail.GrossAmount * (discount1.DiscountInPercent / TotalDiscountMultiplier) ?? decimal.Zero);
                        }

                        if (!PurchaseInvoiceDetail.Discounts.Where(o => o.DiscountId == discount1.DiscountId).Any())
                        {
                            PurchaseInvoiceDetail.Discounts.Add(discount1);
                        }
                    }
                }
            }

            if (PurchaseInvoiceDetail.discountType == "amt")
            {
                if ((PurchaseInvoiceDetail.DiscountInAmount > 0))
                {
                    discount1.DiscountInAmount = PurchaseInvoiceDetail.DiscountInAmount;
                    discount1.discountType = Enumerations.DiscountType.Amount;
                    discount1.DiscountAmount = Convert.ToDecimal(PurchaseInvoiceDetail.DiscountInAmount);
                    discount1.Sort = 0;
                    discount1.Discount = DiscountList.Find(x => x.IsDefault);
                    discount1.DiscountId = discount1.Discount.Id;
                    discount1.DiscountInPercent = null;
                    discount1.DiscountInPrice = null;
                    discount1.AppliedOn = DiscountAppliedOn.GrossAmount;
                    if (PurchaseInvoiceDetail.Discounts.Count() == 0)
                    {
                        PurchaseInvoiceDetail.Discounts.Add(discount1);
                    }

                    if (PurchaseInvoiceDetail.Discounts.Count() == 1)
                    {
                        var discount = PurchaseInvoiceDetail.Discounts.Where(o => o.DiscountId == discount1.DiscountId);
                        if (discount.Any())
                        {
                            PurchaseInvoiceDetail.Discounts[0] = discount1;
                            PurchaseInvoiceDetail.NetAmount = PurchaseInvoiceDetail.DiscountInAmount > 0 ? Convert.ToDecimal(PurchaseInvoiceDetail.GrossAmount - PurchaseInvoiceDetail.DiscountInAmount) : PurchaseInvoiceDetail.GrossAmount;
                        }

                        if (!discount.Any())
                        {
                            PurchaseInvoiceDetail.Discounts.Add(discount1);
                        }
                    }
                }
            }

            if (PurchaseInvoiceDetail.discountType == "dp")
            {
                if ((PurchaseInvoiceDetail.DiscountInPrice > 0))
                {
                    // A price discount cannot coexist with others: all rows are cleared before the
                    // single price row is added.
                    PurchaseInvoiceDetail.Discounts.Clear();

                    discount1.DiscountInPrice = PurchaseInvoiceDetail.DiscountInPrice;
                    discount1.discountType = Enumerations.DiscountType.Price;

                    // A price row's amount is the discounted price times quantity, for example 40
                    // times 2 gives 80.
                    discount1.DiscountAmount = Convert.ToDecimal(PurchaseInvoiceDetail.DiscountInPrice) * (PurchaseInvoiceDetail.Quantity ?? decimal.Zero);
                    discount1.Sort = 0;
                    discount1.Discount = DiscountList.Find(x => x.IsDefault);
                    discount1.DiscountId = discount1.Discount.Id;
                    discount1.DiscountInAmount = null;
                    discount1.DiscountInPercent = null;
                    discount1.AppliedOn = DiscountAppliedOn.GrossAmount;
                    PurchaseInvoiceDetail.Discounts.Add(discount1);
                    PurchaseInvoiceDetail.NetAmount = PurchaseInvoiceDetail.DiscountInPrice > 0 ? Convert.ToDecimal(PurchaseInvoiceDetail.DiscountInPrice) * (PurchaseInvoiceDetail.Quantity ?? decimal.Zero) : PurchaseInvoiceDetail.GrossAmount;
                }
            }

            // Zero-value cleanup: entering 0 in the current mode removes the only row and resets
            // net to quantity times price; with two or more rows the entry is ignored.
            if (PurchaseInvoiceDetail.discountType == "%")
            {
                if (PurchaseInvoiceDetail.DiscountInPercent == 0)
                {
                    if (PurchaseInvoiceDetail.Discounts.Count == 1)
                    {
                        var tempPercent = PurchaseInvoiceDetail.Discounts[0];
                        PurchaseInvoiceDetail.Discounts.Remove(tempPercent);
                        IsDiscountButtonEnable = false;
                        DiscButtonTextColor = "Black";
                        PurchaseInvoiceDetail.NetAmount = (PurchaseInvoiceDetail.Quantity ?? decimal.Zero) * (PurchaseInvoiceDetail.Price ?? decimal.Zero);
                    }
                }
            }

            if (PurchaseInvoiceDetail.discountType == "amt")
            {
                if (PurchaseInvoiceDetail.DiscountInAmount == 0)
                {
                    if (PurchaseInvoiceDetail.Discounts.Count == 1)
                    {
                        var tempAmt = PurchaseInvoiceDetail.Discounts[0];
                        PurchaseInvoiceDetail.Discounts.Remove(tempAmt);
                        IsDiscountButtonEnable = false;
                        DiscButtonTextColor = "Black";
                        PurchaseInvoiceDetail.NetAmount = (PurchaseInvoiceDetail.Quantity ?? decimal.Zero) * (PurchaseInvoiceDetail.Price ?? decimal.Zero);
                    }
                }
            }

            if (PurchaseInvoiceDetail.discountType == "dp")
            {
                if (PurchaseInvoiceDetail.DiscountInPrice == 0)
                {
                    if (PurchaseInvoiceDetail.Discounts.Count == 1)
                    {
                        var tempDiscSum = PurchaseInvoiceDetail.Discounts[0];
                        PurchaseInvoiceDetail.Discounts.Remove(tempDiscSum);
                        IsDiscountButtonEnable = false;
                        DiscButtonTextColor = "Black";
                        PurchaseInvoiceDetail.NetAmount = (PurchaseInvoiceDetail.Quantity ?? decimal.Zero) * (PurchaseInvoiceDetail.Price ?? decimal.Zero);
                    }
                }
            }
        }

        public ICommand DiscountTypeChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnDiscountTypeChange);

        /// <summary>
        /// Acts only when Flags is 0. Switching mode zeroes the other inputs and shows the chosen
        /// field, and any value other than "%" or "amt" is treated as price mode. When rows exist,
        /// net becomes quantity times price less the amounts gathered by the last
        /// CalculateNetAmount. The mode string is stored last.
        /// </summary>
        private void OnDiscountTypeChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (this.Flags == 0)
            {
                if ((string)e.Value == "%")
                {
                    PurchaseInvoiceDetail.DiscountInAmount = decimal.Zero;
                    PurchaseInvoiceDetail.DiscountInPrice = decimal.Zero;
                    ShowDiscountRate = true;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = false;
                }
                else if ((string)e.Value == "amt")
                {
                    PurchaseInvoiceDetail.DiscountInPercent = decimal.Zero;
                    PurchaseInvoiceDetail.DiscountInPrice = decimal.Zero;
                    PurchaseInvoiceDetail.DiscountAmount = decimal.Zero;
                    ShowDiscountRate = false;
                    ShowDiscountAmount = true;
                    ShowDiscountPrice = false;
                }
                else
                {
                    PurchaseInvoiceDetail.DiscountInPercent = decimal.Zero;
                    PurchaseInvoiceDetail.DiscountInAmount = decimal.Zero;
                    PurchaseInvoiceDetail.DiscountAmount = decimal.Zero;
                    ShowDiscountRate = false;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = true;
                }

                // Uses discountAmt as left by the last recalculation, so row amounts are not
                // recomputed for the new mode.
                if (this.PurchaseInvoiceDetail.Discounts != null && this.PurchaseInvoiceDetail.Discounts.Count > 0)
                {
                    decimal tempDiscSum = this.discountAmt.Sum();
                    PurchaseInvoiceDetail.NetAmount = ((PurchaseInvoiceDetail.Quantity ?? decimal.Zero) * (PurchaseInvoiceDetail.Price ?? decimal.Zero)) - tempDiscSum;
                }

                PurchaseInvoiceDetail.discountType = (string)e.Value;
            }

            // A mode event arriving while Flags is 1 only clears it, so the next one is handled.
            if (this.Flags == 1)
            {
                this.Flags = 0;
            }
        }

        public ICommand OnAddDiscountCommand => new Command(OnAddDiscount);

        /// <summary>
        /// Opens the multiple-discount page with the source tag, line id, gross, quantity, price,
        /// remaining percent and current net, and waits for one AddMultipleDiscount message
        /// carrying the chosen discounts.
        /// </summary>
        private async void OnAddDiscount(object obj)
        {

            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;

                Tuple<string, int, decimal, decimal?, decimal?, decimal?, decimal?> Data = new Tuple<string, int, decimal, decimal?, decimal?, decimal?, decimal?>
                    (
                    "PurchaseInvoiceDetail",
                    PurchaseInvoiceDetail.Id,
                    PurchaseInvoiceDetail.GrossAmount,
                    PurchaseInvoiceDetail.Quantity,
                    PurchaseInvoiceDetail.Price,
                    TotalDiscountInPercent,
                    TotalDiscountInAmount
                    );

                await _navigationService.NavigateToAsync<MultipleDiscountViewModel>(Data);
                MessagingCenter.Subscribe<MultipleDiscountViewModel, MultipleDiscount>(this, MessagingConstants.AddMultipleDiscount, async (sender, arg) =>
                {
                    int TotalDiscountMultiplier = 100;
                    // The handler unsubscribes on its first message and navigates back before
                    // applying the result, so each opening applies one result.
                    MessagingCenter.Unsubscribe<MultipleDiscountViewModel, MultipleDiscount>(this, MessagingConstants.AddMultipleDiscount);
                    await _navigationService.NavigateBackAsync();

                    if (arg.SelectedDiscounts.Count != 0)
                    {
                        if (arg.SelectedDiscounts.Count > 0)
                        {
                            // Height is set for the selected discounts plus one, 40 units each;
                            // CalculateNetAmount sets it again from the final row count.
                            Height = (arg.SelectedDiscounts.Count + 1) * 40;
                            foreach (DiscountModel tempDiscount in arg.SelectedDiscounts)
                            {
                                PurchaseInvoiceDetailDiscount discount = new PurchaseInvoiceDetailDiscount();
                                discount.PurchaseInvoiceDetailId = PurchaseInvoiceDetail.Id;
                                // A selected discount becomes a percent row, an amount row or
                                // both, each check writing over the same row; for a percent row
                                // the amount is gross times percent over 100.
                                if ((tempDiscount.DiscountInPercent > 0))
                                {
                                    discount.DiscountInPercent = tempDiscount.DiscountInPercent;
                                    discount.discountType = Enumerations.DiscountType.Percent;
                                    discount.DiscountAmount = PurchaseInvoiceDetail.GrossAmount * (tempDiscount.DiscountInPercent / TotalDiscountMultiplier);
                                    discount.Sort = (int)Enumerations.DiscountType.Percent;
                                    discount.Discount = tempDiscount.Discount;
                                    discount.DiscountId = tempDiscount.Discount.Id;
                                    discount.DiscountInAmount = null;
                                    discount.DiscountInPrice = null;
                                    discount.AppliedOn = DiscountAppliedOn.GrossAmount;
                                }

                                if ((tempDiscount.DiscountInAmount > 0))
                                {
                                    discount.DiscountInAmount = tempDiscount.DiscountInAmount;
                                    discount.discountType = Enumerations.DiscountType.Amount;
                                    discount.DiscountAmount = Convert.ToDecimal(tempDiscount.DiscountInAmount);
                                    discount.Sort = 0;
                                    discount.Discount = tempDiscount.Discount;
                                    discount.DiscountId = tempDiscount.Discount.Id;
                                    discount.DiscountInPercent = null;
                                    discount.DiscountInPrice = null;
                                    discount.AppliedOn = DiscountAppliedOn.GrossAmount;
                                }

                                // A price discount clears every existing row, sets the line to
                                // price mode and adds a single price row worth price times
                                // quantity.
                                if ((tempDiscount.DiscountInPrice > 0))
                                {
                                    PurchaseInvoiceDetail.Discounts.Clear();
                                    PurchaseInvoiceDetail.DiscountInPercent = decimal.Zero;
                                    PurchaseInvoiceDetail.DiscountInAmount = decimal.Zero;
                                    PurchaseInvoiceDetail.DiscountInPrice = tempDiscount.DiscountInPrice;
                                    PurchaseInvoiceDetail.discountType = "dp";

                                    discount = new PurchaseInvoiceDetailDiscount();
                                    discount.PurchaseInvoiceDetailId = PurchaseInvoiceDetail.Id;
                                    discount.DiscountInPrice = tempDiscount.DiscountInPrice;
                                    discount.DiscountAmount = Convert.ToDecimal(tempDiscount.DiscountInPrice) * (PurchaseInvoiceDetail.Quantity ?? decimal.Zero);
                                    discount.Sort = 0;
                                    discount.discountType = Enumerations.DiscountType.Price;
                                    discount.Discount = tempDiscount.Discount;
                                    discount.DiscountId = tempDiscount.Discount.Id;
                                    discount.DiscountInAmount = null;
                                    discount.DiscountInPercent = null;
                                    discount.AppliedOn = DiscountAppliedOn.GrossAmount;

                                    IsDiscountBoxVisible = true;

                                    PurchaseInvoiceDetail.Discounts.Add(discount);
                                }

                                // For a non-price discount the text-box value is first folded into
                                // the rows. If a price row is then present, row 0 is replaced by
                                // the new row and its values are copied to the box fields;
                                // otherwise the new row is appended.
                                if (tempDiscount.discountType != Enumerations.DiscountType.Price)
                                {
                                    getDiscountFromTextbox();
                                    if (PurchaseInvoiceDetail.Discounts.Any(x => x.discountType == Enumerations.DiscountType.Price))
                                    {
                                        PurchaseInvoiceDetail.Discounts[0] = discount;
                                        PurchaseInvoiceDetail.DiscountInPercent = discount.DiscountInPercent;
                                        PurchaseInvoiceDetail.DiscountInAmount = discount.DiscountInAmount;
                                        DiscountType();
                                    }
                                    else
                                        PurchaseInvoiceDetail.Discounts.Add(discount);
                                }
                                // One row shows the single box and reapplies DiscountType; two or
                                // more rows switch to the list.
                                if (PurchaseInvoiceDetail.Discounts.Count == 1)
                                {
                                    IsDiscountListVisible = false;
                                    IsDiscountBoxVisible = true;
                                    DiscountType();
                                }

                                if (PurchaseInvoiceDetail.Discounts.Count > 1)
                                {
                                    IsDiscountBoxVisible = false;
                                    IsDiscountListVisible = true;
                                }
                            }

                            // Totals are recomputed once after all selected discounts are applied.
                            this.CalculateNetAmount();
                        }
                        else
                        {
                            Height = 0;
                        }
                    }
                });

                IsBusy = false;
                dlg.Hide();
            }
        }

        /// <summary>
        /// Leaves the screen without saving the line.
        /// </summary>
        private async void OnCancelPurchaseInvoiceDetail()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }

        /// <summary>
        /// Saves only when ValidateProperties passes. The line gets a GUID once, which is kept on
        /// later edits, the box discount is folded into the rows, and the account is taken from the
        /// product's sales account. The line is then sent with UpdatePurchaseInvoiceDetailList;
        /// this method does not navigate back.
        /// </summary>
        private async void OnSavePurchaseInvoiceDetail()
        {
            var dlg = _dialogService.Loading("Loading");
            dlg.Show();
            IsBusy = true;
            if (PurchaseInvoiceDetail.ValidateProperties())
            {
                IsBusy = false;
                if (purchaseInvoiceDetail.PurchaseInvoiceDetialGUID == null)
                {
                    purchaseInvoiceDetail.PurchaseInvoiceDetialGUID = Guid.NewGuid();
                }
                getDiscountFromTextbox();
                purchaseInvoiceDetail.AccountId = selectedProduct.SalesAccountId;
                // A null discount amount is stored as 0 before the line is sent.
                purchaseInvoiceDetail.DiscountAmount = purchaseInvoiceDetail.DiscountAmount == null ? decimal.Zero : purchaseInvoiceDetail.DiscountAmount;
                MessagingCenter.Send(this, MessagingConstants.UpdatePurchaseInvoiceDetailList, purchaseInvoiceDetail);
                dlg.Hide();
            }
            else
            {
                dlg.Hide();
            };
        }

        public ICommand TaxSelectionCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnTaxSelectionChange);

        /// <summary>
        /// Empty combo text clears the tax chosen in the add-tax popup, which the add step then
        /// treats as missing.
        /// </summary>
        private async void OnTaxSelectionChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedPurchaseTax = null;
            }
        }

        public ICommand AppliedOnSelectionCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnAppliedOnSelectionChange);

        /// <summary>
        /// Empty combo text clears the applied-on choice, so the add step raises its warning label.
        /// </summary>
        private async void OnAppliedOnSelectionChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedTaxAppliedOn = null;
            }
        }

        public ICommand OnAddPurchaseTaxPopupCommand => new Command(OnAddPurchaseTaxPopup);

        /// <summary>
        /// The command parameter is expected to be the popup layout; the available taxes are
        /// refreshed before it is shown, and the back button is allowed to close it.
        /// </summary>
        private async void OnAddPurchaseTaxPopup(object obj)
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            var popup = obj as Syncfusion.XForms.PopupLayout.SfPopupLayout;

            this.TaxesPopupTitle = "Purchase Taxes";

            await purchasesTaxList();
            popup.ClosePopupOnBackButtonPressed = true;
            popup.Show(false);
            dialog.Hide();
            IsBusy = false;
        }

        public ICommand AddPurchaseTaxesCommand => new Command(OnAddPurchaseTaxes);

        /// <summary>
        /// Each missing choice shows its own label. When both are set, a tax row with amount 0 is
        /// added, compound rows are renumbered and the tax list is refreshed, which removes the new
        /// tax from the available choices.
        /// </summary>
        private async void OnAddPurchaseTaxes()
        {
            if (SelectedPurchaseTax == null)
            {
                this.TaxLabelToggle = true;
            }

            if (SelectedTaxAppliedOn == null)
            {
                this.TaxAppliedLabelToggle = true;
            }

            if (SelectedPurchaseTax != null && SelectedTaxAppliedOn != null)
            {
                var dialog = _dialogService.Loading("Loading");
                dialog.Show();
                IsBusy = true;
                if (this.SelectedPurchaseTax != null && this.SelectedTaxAppliedOn != null)
                {
                    PurchaseInvoiceDetail.Taxes = PurchaseInvoiceDetail.Taxes != null ? PurchaseInvoiceDetail.Taxes : new ObservableCollection<PurchaseInvoiceDetailTax>();

                    PurchaseInvoiceDetail.Taxes.Add(new PurchaseInvoiceDetailTax
                    {
                        TaxId = SelectedPurchaseTax.Id,
                        Tax = SelectedPurchaseTax,
                        TaxRate = SelectedPurchaseTax.Rate,
                        TaxAmount = decimal.Zero,
                        AppliedOn = (PurchaseTaxAppliedOn)SelectedTaxAppliedOn.Value,
                        Sort = (PurchaseTaxAppliedOn)SelectedTaxAppliedOn.Value == PurchaseTaxAppliedOn.Compound ? PurchaseInvoiceDetail.Taxes.Count(x => x.AppliedOn == PurchaseTaxAppliedOn.Compound) : 0
                    });
                    ReSortPurchaseTaxCompound();
                    await purchasesTaxList();
                }
                dialog.Hide();
                IsBusy = false;
            }
        }

        public ICommand PurchaseTaxDeleteCommand => new Command<object>(OnPurchaseTaxDelete);

        /// <summary>
        /// ItemIndex here holds a TaxId from OnPurchaseTaxSwipe, not a position. The matching row
        /// is removed and the list refresh renumbers the remaining compound rows; SingleOrDefault
        /// expects at most one row per TaxId.
        /// </summary>
        private async void OnPurchaseTaxDelete(object obj)
        {

            if (ItemIndex != -1)
            {
                var item = PurchaseInvoiceDetail.Taxes.SingleOrDefault(x => x.TaxId == ItemIndex);
                if (item != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        PurchaseInvoiceDetail.Taxes.Remove(item);
                        PurchaseInvoiceDetail.Taxes = PurchaseInvoiceDetail.Taxes != null ? PurchaseInvoiceDetail.Taxes : new ObservableCollection<PurchaseInvoiceDetailTax>();
                        await purchasesTaxList();
                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }
        }

        public ICommand DeleteCommand => new Command<object>(OnDeleteDiscount);

        /// <summary>
        /// ItemIndex here is a list position from OnSwipe. Removing a price row also clears every
        /// remaining row. The first row left becomes the box values and mode; with one row left the
        /// box is shown, with none the discount inputs and height are reset. Totals are then
        /// recomputed.
        /// </summary>
        private void OnDeleteDiscount(object obj)
        {
            if (ItemIndex != -1)
            {
                var item = PurchaseInvoiceDetail.Discounts.ElementAt(ItemIndex);
                if (item != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        PurchaseInvoiceDetail.Discounts.Remove(item);

                        if (item.discountType == Enumerations.DiscountType.Price)
                        {
                            PurchaseInvoiceDetail.DiscountInPrice = decimal.Zero;
                            PurchaseInvoiceDetail.Discounts.Clear();
                        }

                        PurchaseInvoiceDetail.Discounts = PurchaseInvoiceDetail.Discounts != null ? PurchaseInvoiceDetail.Discounts : new ObservableCollection<PurchaseInvoiceDetailDiscount>();

                        if (PurchaseInvoiceDetail.Discounts.Count > 0)
                        {
                            // SetHieghtRequest from the base class sizes the list for the rows
                            // that remain.
                            Height = SetHieghtRequest(PurchaseInvoiceDetail.Discounts.Count);
                            var discount1 = PurchaseInvoiceDetail.Discounts.ElementAt(0);
                            PurchaseInvoiceDetail.DiscountInPercent = discount1.DiscountInPercent;
                            PurchaseInvoiceDetail.DiscountInAmount = discount1.DiscountInAmount;
                            PurchaseInvoiceDetail.DiscountInPrice = discount1.DiscountInPrice;
                            if (discount1.discountType == Enumerations.DiscountType.Amount)
                            {
                                PurchaseInvoiceDetail.discountType = "amt";
                                DiscountType();
                            }
                            if (discount1.discountType == Enumerations.DiscountType.Percent)
                            {
                                PurchaseInvoiceDetail.discountType = "%";
                                DiscountType();
                            }

                            if (discount1.discountType == Enumerations.DiscountType.Price)
                            {
                                PurchaseInvoiceDetail.discountType = "dp";
                                DiscountType();
                            }
                        }

                        if (PurchaseInvoiceDetail.Discounts.Count == 1)
                        {
                            IsDiscountBoxVisible = true;
                            IsDiscountListVisible = false;
                        }

                        if (PurchaseInvoiceDetail.Discounts.Count == 0)
                        {
                            PurchaseInvoiceDetail.DiscountInPercent = decimal.Zero;
                            PurchaseInvoiceDetail.DiscountInAmount = decimal.Zero;
                            Height = 0;
                            IsDiscountButtonEnable = false;
                            DiscButtonTextColor = "Black";
                            IsDiscountBoxVisible = true;
                        }

                        this.CalculateNetAmount();
                        _dialogService.ShowToast("Discount deleted.");
                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }
        }

        public ICommand PurchaseTaxSortCommand => new Command<object>(OnPurchaseTaxSort);

        /// <summary>
        /// Moves a compound tax one place. An up icon swaps its Sort with the compound row at Sort
        /// - 1, a down icon with Sort + 1: with sorts 0, 1, 2, moving the row at 2 up gives it 1
        /// and the other row 2. Nothing moves unless there are at least two compound rows.
        /// </summary>
        private async void OnPurchaseTaxSort(object obj)
        {
            if (ItemIndex != -1)
            {
                var sortRecord = PurchaseInvoiceDetail.Taxes.SingleOrDefault(x => x.TaxId == ItemIndex);
                if (sortRecord != null && !string.IsNullOrEmpty(sortRecord.SortIcon) && sortRecord.SortIcon.Trim().Length > 0)
                {
                    if (PurchaseInvoiceDetail.Taxes.Count(x => x.AppliedOn == PurchaseTaxAppliedOn.Compound) > 1)
                    {
                        if (sortRecord.SortIcon == "sortup.png")
                        {
                            PurchaseInvoiceDetail.Taxes.FirstOrDefault(t => t.Sort == sortRecord.Sort - 1 && t.AppliedOn == PurchaseTaxAppliedOn.Compound).Sort = sortRecord.Sort;
                            sortRecord.Sort = sortRecord.Sort - 1;
                        }
                        else if (sortRecord.SortIcon == "sortdown.png")
                        {
                            PurchaseInvoiceDetail.Taxes.FirstOrDefault(t => t.Sort == sortRecord.Sort + 1 && t.AppliedOn == PurchaseTaxAppliedOn.Compound).Sort = sortRecord.Sort;
                            sortRecord.Sort = sortRecord.Sort + 1;
                        }

                        // Position 0 gets the down icon and every other position the up icon; the
                        // renumbering below applies the same rule to all compound rows.
                        sortRecord.SortIcon = sortRecord.Sort == 0 ? "sortdown.png" : "sortup.png";
                        ReSortPurchaseTaxCompound();
                    }
                }
            }
        }

        public ICommand PurchaseTaxSwipeCommand => new Command<Syncfusion.ListView.XForms.SwipingEventArgs>(OnPurchaseTaxSwipe);

        /// <summary>
        /// Stores the TaxId of the swiped tax row, not its position, for the tax delete and sort
        /// handlers; a null event gives -1.
        /// </summary>
        private async void OnPurchaseTaxSwipe(Syncfusion.ListView.XForms.SwipingEventArgs e)
        {
            if (e != null)
            {
                ItemIndex = ((PurchaseInvoiceDetailTax)e.ItemData).TaxId;
            }
            else
            {
                ItemIndex = -1;
            }
        }

        /// <summary>
        /// Refetches available taxes and removes those already on the line, orders the line's taxes
        /// by applied-on mode then sort, preselects the first remaining tax and applied-on choice,
        /// and renumbers compound rows. When no tax is left to add, the add section is hidden.
        /// </summary>
        private async Task purchasesTaxList()
        {
            this.PurchaseInvoiceDetail.Taxes = this.PurchaseInvoiceDetail.Taxes != null ? this.PurchaseInvoiceDetail.Taxes : new ObservableCollection<PurchaseInvoiceDetailTax>();
            var taxListresponseData = await _taxService.GetTaxesOutForPurchase();

            TaxList = taxListresponseData?.ModelList?.ToObservableCollection();

            foreach (var item in PurchaseInvoiceDetail.Taxes)
            {
                TaxList = TaxList.Where(x => !(x.Id == item.TaxId)).ToObservableCollection();
            }

            TaxList = TaxList != null ? TaxList : new ObservableCollection<Tax>();

            PurchaseInvoiceDetail.Taxes = PurchaseInvoiceDetail.Taxes.OrderBy(e => e.AppliedOn).ThenBy(e => e.Sort).ToObservableCollection();

            if (TaxList.Count == 0)
            {
                ShowAddTaxes = false;
            }
            else
            {
                ShowAddTaxes = true;
                // Setting null first makes the following assignment a change from null, even when
                // the first tax is the one already selected.
                SelectedPurchaseTax = null;
                SelectedPurchaseTax = TaxList.FirstOrDefault();
            }

            if (TaxAppliedOnList == null)
            {
                TaxAppliedOnList = new List<EnumItem>();
            }

            TaxAppliedOnList.Clear();
            // The applied-on list is rebuilt from the enum each time, so its first item is
            // selected again after each refresh.
            TaxAppliedOnList = EnumHelper.GetItems<PurchaseTaxAppliedOn>().ToList();
            if (TaxAppliedOnList.Count >= 1)
            {
                SelectedTaxAppliedOn = TaxAppliedOnList.FirstOrDefault();
            }

            ReSortPurchaseTaxCompound();
        }

        /// <summary>
        /// Orders taxes by applied-on mode then sort, and renumbers compound rows 0, 1, 2 in their
        /// current sort order, so sorts 0, 2, 5 become 0, 1, 2. The first compound row gets the
        /// down icon, the rest the up icon. A new collection is assigned to the line, then the tax
        /// button text is refreshed.
        /// </summary>
        private void ReSortPurchaseTaxCompound()
        {
            var taxes = PurchaseInvoiceDetail.Taxes.OrderBy(e => e.AppliedOn).ThenBy(e => e.Sort).ToObservableCollection();

            //Now Re-Sort the Compound Tax
            int tempIndex = 0;
            foreach (var item in taxes.Where(t => t.AppliedOn == PurchaseTaxAppliedOn.Compound).OrderBy(e => e.Sort))
            {
                item.SortIcon = tempIndex == 0 ? "sortdown.png" : "sortup.png";
                item.Sort = tempIndex++;
            }

            PurchaseInvoiceDetail.Taxes = taxes;

            TaxTitleChange();
        }

        /// <summary>
        /// A null tax collection is replaced with an empty one; the button reads "Change Tax" when
        /// the line has any tax row and "Add Tax" otherwise, with a matching color.
        /// </summary>
        private void TaxTitleChange()
        {
            PurchaseInvoiceDetail.Taxes = PurchaseInvoiceDetail.Taxes != null ? PurchaseInvoiceDetail.Taxes : new ObservableCollection<PurchaseInvoiceDetailTax>();
            if (PurchaseInvoiceDetail.Taxes != null && PurchaseInvoiceDetail.Taxes.Count > 0)
            {
                TaxTitle = "Change Tax";
                TaxButtonColor = "#40dcb2";
            }
            else
            {
                TaxTitle = "Add Tax";
                TaxButtonColor = "#4cc4ff";
            }            
        }
    }
}
