/*
 * Drives a form for adding or editing one sale return line: product, quantity, price, warehouse,
 * batch, detail groups, serial numbers, discounts and taxes. InitializeAsync loads lookup lists
 * from the services, then either keeps a fresh SaleReturnDetail or adopts the one passed in and
 * restores every selector from its ids. The selector setters write the chosen entity and its id
 * straight into SaleReturnDetail, which is the shared state every command reads and changes. Typed
 * discounts become entries through getDiscountFromTextbox, and CalculateNetAmount derives gross,
 * net, discount and tax totals from them. Multiple discounts and serial numbers are picked on
 * other pages whose results come back through MessagingCenter, and Save hands the finished line
 * back the same way.
 */
using Xamarin.Forms;
using LorroTix.Models;
using LorroTix.ViewModels.Base;
using System.Linq;
using Acr.UserDialogs;
using LorroTix.Extensions;
using System;
using System.Collections.ObjectModel;
using LorroTix.Services.Interface;
using Syncfusion.XForms.ComboBox;
using System.Threading.Tasks;
using System.Collections.Generic;
using LorroTix.Converters;
using LorroTix.Constants;
using LorroTix.Enumerations;
using SelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;

namespace LorroTix.ViewModels
{
    /// <summary>
    /// Bound to the sale return detail form. Most commands change SaleReturnDetail in place and
    /// then call CalculateNetAmount, so the totals on screen follow each edit.
    /// </summary>
    internal class SaleReturnDetailFormViewModel : ViewModelBase
    {
        #region Private Variables.
        /// <summary>
        /// Service references set once in the constructor and used to fetch lookup lists, prices
        /// and batches.
        /// </summary>
        private readonly IProjectService _projectService;
        private readonly IProductService _productService;
        private readonly IDetailAGroupService _detailAGroupService;
        private readonly IDetailBGroupService _detailBGroupService;
        private readonly IAccountService _accountService;
        private readonly ITaxesService _taxService;
        private readonly IWarehouseService _warehouseService;
        private readonly IBatchService _batchService;
        private readonly IDiscountService _discountService;
        #endregion
        #region Properties
        /// <summary>
        /// Shared by two lists with different meanings. OnSwipe stores a position in the discount
        /// list, and OnSaleTaxSwipe stores the TaxId of the swiped tax. The value -1 means no item,
        /// and the delete and sort commands do nothing then.
        /// </summary>
        public int ItemIndex { get; set; }
        /// <summary>
        /// Taxes the user may still add. InitializeAsync fills it with every sale tax, and
        /// salesTaxList later narrows it to taxes not yet on the line.
        /// </summary>
        private ObservableCollection<Tax> taxList;
        public ObservableCollection<Tax> TaxList
        {
            get { return taxList; }
            set { SetProperty(ref taxList, value); }
        }

        /// <summary>
        /// Read by OnTaxChange for its rate when a tax is chosen in that combo box.
        /// </summary>
        private Tax selectedTax;
        public Tax SelectedTax
        {
            get { return selectedTax; }
            set { SetProperty(ref selectedTax, value); }
        }
        /// <summary>
        /// Built from the SaleTaxAppliedOn enum values by salesTaxList, which also preselects the
        /// first item.
        /// </summary>
        private List<EnumItem> taxAppliedOnList;
        public List<EnumItem> TaxAppliedOnList
        {
            get { return taxAppliedOnList; }
            set { SetProperty(ref taxAppliedOnList, value); }
        }
        private EnumItem selectedTaxAppliedOn;
        public EnumItem SelectedTaxAppliedOn
        {
            get { return selectedTaxAppliedOn; }
            set {
                // A non-null choice hides the "applied on" validation label that OnAddSaleTaxes
                // shows when nothing is chosen.
                SetProperty(ref selectedTaxAppliedOn, value);
                if (selectedTaxAppliedOn != null)
                {
                    TaxAppliedLabelToggle = false;
                }
            }
        }
        private ObservableCollection<Tax> saleTaxList;
        public ObservableCollection<Tax> SaleTaxList
        {
            get { return saleTaxList; }
            set { SetProperty(ref saleTaxList, value); }
        }
        private Tax selectedSaleTax;

        /// <summary>
        /// The tax that OnAddSaleTaxes adds to the line. A non-null value hides the missing-tax
        /// label.
        /// </summary>
        public Tax SelectedSaleTax
        {
            get { return selectedSaleTax; }
            set {
                SetProperty(ref selectedSaleTax, value);
                if (selectedSaleTax != null)
                {
                    TaxLabelToggle = false;
                }
            }
        }
        /// <summary>
        /// All discounts from the discount service. getDiscountFromTextbox takes the entry with
        /// IsDefault set to build the discount for a value typed into the box.
        /// </summary>
        private List<Discount> discountList;
        public List<Discount> DiscountList
        {
            get { return discountList; }
            set { SetProperty(ref discountList, value); }
        }

        /// <summary>
        /// Replaced by OnProductValueChange on each search text change, and extended in edit mode
        /// so the line's own product is always present.
        /// </summary>
        private ObservableCollection<Product> productList;
        public ObservableCollection<Product> ProductList
        {
            get { return productList; }
            set { SetProperty(ref productList, value); }
        }
        private Product selectedProduct;
        public Product SelectedProduct
        {
            get { return selectedProduct; }
            set {
                // A null value leaves the detail's product fields untouched. Clearing the product
                // is handled in OnProductChange, which assigns an empty Product instead.
                SetProperty(ref selectedProduct, value);
                if (selectedProduct != null)
                {
                    SaleReturnDetail.ProductId = selectedProduct.Id;
                    SaleReturnDetail.Product = selectedProduct;
                }
            }
        }
        /// <summary>
        /// Batches for the current product in the current warehouse. It is loaded when the product
        /// is chosen or when an existing line is opened.
        /// </summary>
        private List<Batch> batchList;
        public List<Batch> BatchList
        {
            get { return batchList; }
            set
            {
                SetProperty(ref batchList, value);
            }
        }
        private Batch selectedBatch;

        public Batch SelectedBatch
        {
            get { return selectedBatch; }
            set
            {
                SetProperty(ref selectedBatch, value);
                // Clearing the batch stores null, while the warehouse setter writes 0 when cleared.
                SaleReturnDetail.BatchId = selectedBatch?.Id;
                SaleReturnDetail.Batch = selectedBatch;
            }
        }
        private List<DetailBGroup> detailGroupBList;
        public List<DetailBGroup> DetailGroupBList
        {
            get { return detailGroupBList; }
            set { SetProperty(ref detailGroupBList, value); }
        }

        private DetailBGroup selectedDetailGroupB;
        public DetailBGroup SelectedDetailGroupB
        {
            get { return selectedDetailGroupB; }
            set
            {
                // Clearing the group stores a null id and a null entity on the detail.
                SetProperty(ref selectedDetailGroupB, value);
                SaleReturnDetail.DetailBGroupId = selectedDetailGroupB?.Id;
                SaleReturnDetail.DetailBGroup = selectedDetailGroupB;

            }
        }
        private SaleReturnDetail saleReturnDetail;
        /// <summary>
        /// The line being edited. The constructor creates an empty one, edit mode replaces it with
        /// the passed-in line, and clearing the product replaces it again. Every selector setter
        /// dereferences it, so it must never be null.
        /// </summary>
        public SaleReturnDetail SaleReturnDetail
        {
            get { return saleReturnDetail; }
            set { SetProperty(ref saleReturnDetail, value); }
        }
        private List<Warehouse> warehouseList;
        public List<Warehouse> WarehouseList
        {
            get
            {
                return warehouseList;
            }
            set { SetProperty(ref warehouseList, value); }
        }
        private Warehouse selectedWarehouse;
        public Warehouse SelectedWarehouse
        {
            get { return selectedWarehouse; }
            set
            {
                SetProperty(ref selectedWarehouse, value);
                // A cleared warehouse leaves WarehouseId at 0 rather than null. Batch lookups
                // later read WarehouseId.Value.
                SaleReturnDetail.WarehouseId = selectedWarehouse?.Id ?? 0;
                SaleReturnDetail.Warehouse = selectedWarehouse;

            }
        }
        private List<DetailAGroup> detailGroupAList;
        public List<DetailAGroup> DetailGroupAList
        {
            get { return detailGroupAList; }
            set { SetProperty(ref detailGroupAList, value); }
        }

        private DetailAGroup selectedDetailGroupA;
        public DetailAGroup SelectedDetailGroupA
        {
            get { return selectedDetailGroupA; }
            set
            {
                SetProperty(ref selectedDetailGroupA, value);
                // Clearing the group stores a null id and a null entity on the detail.
                SaleReturnDetail.DetailAGroupId = selectedDetailGroupA?.Id;
                SaleReturnDetail.DetailAGroup = selectedDetailGroupA;

            }
        }
        private List<decimal> _discountAmt;
        /// <summary>
        /// Per-discount amounts that CalculateNetAmount fills in the order of
        /// SaleReturnDetail.Discounts. OnDiscountTypeChange sums it to rebuild the net amount.
        /// </summary>
        public List<decimal> discountAmt
        {
            get { return _discountAmt; }
            set { SetProperty(ref _discountAmt, value); }
        }
        /// <summary>
        /// Gate for OnProductChange. While it is 1, a product change event only resets it to 0.
        /// InitializeAsync sets it to 0 at its end, so selection events raised while the form loads
        /// are not handled as user changes.
        /// </summary>
        public int Flag { set; get; } = 1;
        /// <summary>
        /// Gate for OnDiscountTypeChange, handled the same way as Flag. InitializeAsync opens it
        /// after restoring the discount type.
        /// </summary>
        public int Flags { set; get; } = 1;

        private decimal? totalDiscountInPercent;
        /// <summary>
        /// Percentage still available after percent discounts, passed to the multiple discount
        /// page. For example, discounts of 10% and 15% leave 100 - 25 = 75.
        /// </summary>
        public decimal? TotalDiscountInPercent
        {
            get { return totalDiscountInPercent; }
            set { SetProperty(ref totalDiscountInPercent, value); }
        }

        private decimal? totalDiscountInAmount;
        /// <summary>
        /// Net amount after discounts, also passed to the multiple discount page. When a
        /// price-per-unit discount is present it is not refreshed by CalculateNetAmount.
        /// </summary>
        public decimal? TotalDiscountInAmount
        {
            get { return totalDiscountInAmount; }
            set { SetProperty(ref totalDiscountInAmount, value); }
        }
        private decimal? _TempExchangeRate;
        /// <summary>
        /// Exchange rate from the second tuple item. OnProductChange divides product prices by it
        /// so they are expressed in the line's currency.
        /// </summary>
        public decimal? TempExchangeRate
        {
            get { return _TempExchangeRate; }
            set { SetProperty(ref _TempExchangeRate, value); }
        }

        private int? _TempCustomerId;
        /// <summary>
        /// Customer id from the fourth tuple item, used only in the sale price lookup.
        /// </summary>
        public int? TempCustomerId
        {
            get { return _TempCustomerId; }
            set { SetProperty(ref _TempCustomerId, value); }
        }

        private int _TempCurrencyId;
        /// <summary>
        /// Currency id from the third tuple item, set only when that item is above 0. It is used in
        /// the sale price lookup.
        /// </summary>
        public int TempCurrencyId
        {
            get { return _TempCurrencyId; }
            set { SetProperty(ref _TempCurrencyId, value); }
        }
        #endregion
        #region COnstructor.
        public SaleReturnDetailFormViewModel(IConnectionService connectionService,
             INavigationService navigationService, IProductService productService,
             IDiscountService discountService,
             IDialogService dialogService, ISettingsService settingService,
             IProjectService projectService, IDetailAGroupService detailAGroupService,
             IDetailBGroupService detailBGroupService,
             IWarehouseService warehouseService,
             IAccountService accountService, ITaxesService taxService,
             IBatchService batchService)
             : base(connectionService, navigationService, dialogService, settingService)
        {
            // Created before InitializeAsync runs so that the selector setters, which write into
            // it, always have a target.
            SaleReturnDetail = new SaleReturnDetail();
            _batchService = batchService;
            _projectService = projectService;
            _productService = productService;
            _detailAGroupService = detailAGroupService;
            _detailBGroupService = detailBGroupService;
            _taxService = taxService;
            _accountService = accountService;
            _warehouseService = warehouseService;
            _discountService = discountService;
        }
        #endregion
        #region Commands.
        /// <summary>
        /// Each command property is expression-bodied, so every read creates a new Command bound to
        /// the handler.
        /// </summary>
        public System.Windows.Input.ICommand SaveCommand => new Command(OnSaveSaleReturnDetail);
        public System.Windows.Input.ICommand AddSerialNumberCommand => new Command<object>(OnAddSerialNumberCommand);
        /// <summary>
        /// Opens the serial number page with a tuple of (current serial string, "salereturn", line
        /// Id, Quantity, WarehouseId, ProductId). It then listens for the page's result message.
        /// </summary>
        private async void OnAddSerialNumberCommand(object obj)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                Tuple<string, string, int, decimal?, int?, int> serialBundaryModel = new Tuple<string, string, int, decimal?, int?, int>(SaleReturnDetail.SerialNumber, "salereturn", SaleReturnDetail.Id, SaleReturnDetail.Quantity, SaleReturnDetail.WarehouseId, SaleReturnDetail.ProductId);
                await _navigationService.NavigateToAsync<SerialNumberViewModel>(serialBundaryModel);

                // The handler unsubscribes before doing anything else, so one result is taken per
                // opening. It then returns to this page, stores the serial string, and colors the
                // button by whether the scanned count reached the requested quantity.
                MessagingCenter.Subscribe<SerialNumberViewModel, SerialNumber>(this, MessagingConstants.ScanSerialNumbersforProduct, async (sender, arg) =>
                {
                    MessagingCenter.Unsubscribe<SerialNumberViewModel, SerialNumber>(this, MessagingConstants.ScanSerialNumbersforProduct);
                    await _navigationService.NavigateBackAsync();
                    SaleReturnDetail.SerialNumber = arg.ProductSerialNumber;
                    // One color marks a complete scan and the other an incomplete one.
                    // InitializeAsync uses the same two colors when it reopens a line.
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
        public System.Windows.Input.ICommand CancelCommand => new Command(OnCancelSaleReturnDetail);
        public System.Windows.Input.ICommand DetailAGroupChangeCommand => new Command<SelectionChangedEventArgs>(OnDetailAGroupChange);
        public System.Windows.Input.ICommand DetailBGroupChangeCommand => new Command<SelectionChangedEventArgs>(OnDetailBGroupChange);
        public System.Windows.Input.ICommand TaxChangeCommand => new Command<SelectionChangedEventArgs>(OnTaxChange);
        private void OnDetailAGroupChange(SelectionChangedEventArgs e)
        {
            // Only an empty value is handled, which clears the selection. The setter then nulls
            // the group id on the detail. Non-empty choices arrive through the
            // SelectedDetailGroupA binding.
            if (e.Value == "")
            {
                SelectedDetailGroupA = null;
            }
        }
        public System.Windows.Input.ICommand BatchChangeCommand => new Command<SelectionChangedEventArgs>(OnBatchChange);
        private void OnBatchChange(SelectionChangedEventArgs e)
        {
            // An empty value clears the batch, and the setter then stores a null BatchId.
            if (e.Value == "")
            {
                SelectedBatch = null;
            }

        }
        public System.Windows.Input.ICommand WarehouseChangeCommand => new Command<SelectionChangedEventArgs>(OnWarehouseChange);
        private void OnWarehouseChange(SelectionChangedEventArgs e)
        {
            // An empty value clears the warehouse, and the setter then stores WarehouseId 0.
            if (e.Value == "")
            {
                SelectedWarehouse = null;
            }
        }
        private void OnDetailBGroupChange(SelectionChangedEventArgs e)
        {
            // An empty value clears the selection, and the setter then nulls DetailBGroupId.
            if (e.Value == "")
            {
                SelectedDetailGroupB = null;
            }

        }
        private void OnTaxChange(SelectionChangedEventArgs e)
        {
            // An empty value clears SelectedTax. Any other value sets TaxAmount to the selected
            // rate as a percent of NetAmount: a net of 200 at rate 5 gives 200 / 100 * 5 = 10.
            // CalculateNetAmount later overwrites TaxAmount with the sum of the line's Taxes.
            if (e.Value == "")
            {
                SelectedTax = null;
            }
            else
            {
                SaleReturnDetail.TaxAmount = (SaleReturnDetail.NetAmount / 100) * ((decimal)SelectedTax.Rate);
            }

        }

        /// <summary>
        /// Bound to changes in the quantity, price and discount entries, so the totals are
        /// recalculated on each edit.
        /// </summary>
        public System.Windows.Input.ICommand EntryChangeCommand => new Command(CalculateNetAmount);
        /// <summary>
        /// Calculations for Net Amount
        /// </summary>
        public void CalculateNetAmount()
        {
            int hundredValue = 100;
            // Missing quantity or price counts as 0. For example, 4 x 25 gives a gross of 100,
            // which is also the starting net.
            SaleReturnDetail.GrossAmount = (SaleReturnDetail.Quantity ?? 0) * (SaleReturnDetail.Price ?? 0);
            SaleReturnDetail.NetAmount = SaleReturnDetail.GrossAmount;
            // A null Discounts collection is replaced with an empty one because the steps below
            // read its Count without a null check.
            if (SaleReturnDetail.Discounts == null)
            {
                IsDiscountButtonEnable = false;
                DiscButtonTextColor = "Black";
                Height = 0;
                SaleReturnDetail.Discounts = new ObservableCollection<SaleReturnDetailDiscount>();
            }
            // A typed percent discount on gross 100 at 10% gives discountValue 0.1, a net of 90,
            // TotalDiscountInPercent 90 and TotalDiscountInAmount 90.
            if (SaleReturnDetail.discountType == "%" && SaleReturnDetail.DiscountInPercent > 0)
            {
                IsDiscountButtonEnable = true;
                DiscButtonTextColor = "White";
                decimal? discountValue = SaleReturnDetail.DiscountInPercent / hundredValue;
                SaleReturnDetail.NetAmount = SaleReturnDetail.GrossAmount - (SaleReturnDetail.GrossAmount * (discountValue ?? 0));
                TotalDiscountInPercent = hundredValue - SaleReturnDetail.DiscountInPercent;
                TotalDiscountInAmount = SaleReturnDetail.NetAmount;

            }
            else if (SaleReturnDetail.discountType == "amt" && SaleReturnDetail.DiscountInAmount > 0)
            {
                // A typed amount discount is subtracted from gross: 100 - 15 = 85.
                IsDiscountButtonEnable = true;
                DiscButtonTextColor = "White";
                SaleReturnDetail.NetAmount = ((SaleReturnDetail.DiscountInAmount > 0) ? Convert.ToDecimal(SaleReturnDetail.GrossAmount - SaleReturnDetail.DiscountInAmount) : SaleReturnDetail.GrossAmount);
                TotalDiscountInAmount = SaleReturnDetail.NetAmount;

            }
            else if (SaleReturnDetail.discountType == "dp" && SaleReturnDetail.DiscountInPrice > 0)
            {
                // A discounted price replaces the unit price entirely, so the net is
                // DiscountInPrice x Quantity. For example, 20 x 4 = 80, whatever Price is.
                IsDiscountButtonEnable = true;
                DiscButtonTextColor = "White";
                SaleReturnDetail.NetAmount = ((SaleReturnDetail.DiscountInPrice > 0) ? (Convert.ToDecimal(SaleReturnDetail.DiscountInPrice) * (SaleReturnDetail.Quantity ?? 0)) : SaleReturnDetail.GrossAmount);
            }
            // More than one entry switches the screen to the discount list. This method hides the
            // list again only in the negative-net reset.
            if (SaleReturnDetail.Discounts.Count > 1)
            {
                IsDiscountListVisible = true;
            }
            // When entries exist, each entry's amount is recomputed and collected in discountAmt,
            // and the net is rebuilt from them. This replaces the net computed from the typed
            // value above.
            if (SaleReturnDetail.Discounts != null && SaleReturnDetail.Discounts.Count > 0)
            {
                IsDiscountButtonEnable = true;
                DiscButtonTextColor = "White";
                discountAmt = new List<decimal>();
                foreach (var discount in SaleReturnDetail.Discounts)
                {
                    // Percent entries are each taken from gross and do not compound: 10% and 5% on
                    // 100 give 10 and 5.
                    if (discount.discountType == LorroTix.Enumerations.DiscountType.Percent && discount.DiscountInPercent > 0)
                    {
                        decimal? discountValue = discount.DiscountInPercent / hundredValue;
                        decimal discou = SaleReturnDetail.GrossAmount * (discountValue ?? 0);
                        discount.DiscountAmount = discou;
                        discountAmt.Add(discou);
                    }
                    else if (discount.discountType == LorroTix.Enumerations.DiscountType.Amount && discount.DiscountInAmount > 0)
                    {
                        // Amount entries add their fixed value. Their DiscountAmount keeps the
                        // value set when the entry was created.
                        decimal discou = Convert.ToDecimal(discount.DiscountInAmount);
                        discountAmt.Add(discou);
                    }
                    else if (discount.discountType == LorroTix.Enumerations.DiscountType.Price && discount.DiscountInPrice > 0)
                    {
                        // A price entry also copies its price back to
                        // SaleReturnDetail.DiscountInPrice so the price box shows it.
                        SaleReturnDetail.DiscountInPrice = discount.DiscountInPrice;
                        decimal discou = Convert.ToDecimal(discount.DiscountInPrice) * (SaleReturnDetail.Quantity ?? 0);
                        discount.DiscountAmount = discou;
                        discountAmt.Add(discou);
                    }
                }
                // Sum over the nullable percents skips entries that have none. Entries of 10% and
                // 5% plus an amount entry give 100 - 15 = 85.
                TotalDiscountInPercent = hundredValue - SaleReturnDetail.Discounts.Sum(o => o.DiscountInPercent);
                // Each row is 40 units high, with one extra row: two discounts give (2 + 1) * 40 =
                // 120.
                Height = (SaleReturnDetail.Discounts.Count + 1) * 40;

                var discountTotal = discountAmt.Sum();
                // A price entry takes priority over the summed discounts, and the net becomes that
                // price x Quantity. Otherwise the net is gross minus the total, for example 100 -
                // (10 + 5) = 85.
                var discountPrice = SaleReturnDetail.Discounts.Where(x => x.discountType == LorroTix.Enumerations.DiscountType.Price).FirstOrDefault();
                if (discountPrice != null)
                {
                    SaleReturnDetail.NetAmount = Convert.ToDecimal(discountPrice.DiscountInPrice) * (SaleReturnDetail.Quantity ?? 0); ;
                }
                else
                {
                    SaleReturnDetail.NetAmount = SaleReturnDetail.GrossAmount - discountTotal;
                    TotalDiscountInAmount = SaleReturnDetail.NetAmount;
                }
            }
            // DiscountAmount is the sum over the entries, with missing amounts counting as 0.
            // TaxAmount is the sum of the taxes' stored amounts. Taxes added in this class start
            // with TaxAmount 0.
            SaleReturnDetail.DiscountAmount = SaleReturnDetail.Discounts == null ? 0 : SaleReturnDetail.Discounts.Sum(d => d.DiscountAmount ?? 0);
            SaleReturnDetail.TaxAmount = SaleReturnDetail.Taxes == null ? 0 : SaleReturnDetail.Taxes.Sum(t => t.TaxAmount);
            // A negative net, such as gross 100 with a 150 amount discount, is rolled back. The
            // net returns to gross, all discount values and entries are cleared, the single box is
            // shown, and a toast tells the user.
            if (SaleReturnDetail.NetAmount < 0)
            {
                SaleReturnDetail.NetAmount = SaleReturnDetail.GrossAmount;
                SaleReturnDetail.DiscountInPercent = 0;
                SaleReturnDetail.DiscountInAmount = 0;
                SaleReturnDetail.DiscountInPrice = 0;
                SaleReturnDetail.Discounts = new ObservableCollection<SaleReturnDetailDiscount>();
                IsDiscountListVisible = false;
                IsDiscountBoxVisible = true;
                IsDiscountButtonEnable = false;
                DiscButtonTextColor = "Black";
                _dialogService.ShowToast("Net amount should be greater than or equal to 0.");
            }
        }
        /// <summary>
        /// Setting the Value from the Discount type
        /// </summary>
        public void getDiscountFromTextbox()
        {
            int hundredValue = 100;
            SaleReturnDetailDiscount discount = new SaleReturnDetailDiscount();  
            discount.SaleReturnDetailId = SaleReturnDetail.Id;
            // The percent amount is taken from gross, for example 10% of 100 gives 10.
            if (SaleReturnDetail.discountType == "%" && SaleReturnDetail.DiscountInPercent > 0)
            {
                decimal? discountValue = SaleReturnDetail.DiscountInPercent / hundredValue;
                discount.DiscountInPercent = SaleReturnDetail.DiscountInPercent;
                discount.discountType = LorroTix.Enumerations.DiscountType.Percent;
                discount.Sort = 0;
                discount.DiscountAmount = SaleReturnDetail.GrossAmount * (discountValue ?? 0);
                // DiscountList must be loaded and contain a discount with IsDefault set, because
                // its Id is read directly on the next line.
                discount.Discount = DiscountList.Find(x => x.IsDefault == true);
                discount.DiscountId = discount.Discount.Id;
                discount.DiscountInAmount = null;
                discount.DiscountInPrice = null;
                discount.AppliedOn = DiscountAppliedOn.GrossAmount;
                // With no entries, the new one is added, and Count becomes 1 so the next block
                // also runs. That block finds the same DiscountId and reassigns index 0 to the
                // same entry while setting the net. With one entry of another discount, the new
                // one is appended. With two or more entries, nothing is added.
                if (SaleReturnDetail.Discounts.Count == 0)
                {
                    SaleReturnDetail.Discounts.Add(discount);
                }
                if (SaleReturnDetail.Discounts.Count == 1)
                {
                    if (SaleReturnDetail.Discounts.Any(o => o.DiscountId == discount.DiscountId))
                    {
                        SaleReturnDetail.Discounts[0] = discount;
                        SaleReturnDetail.NetAmount = SaleReturnDetail.GrossAmount - (SaleReturnDetail.GrossAmount * (discountValue ?? 0));
                    }
                    if (!SaleReturnDetail.Discounts.Any(o => o.DiscountId == discount.DiscountId))
                    {
                        SaleReturnDetail.Discounts.Add(discount);
                    }
                }
            }
            // Same add-or-replace rules as the percent branch, with the typed amount as the
            // discount amount.
            if (SaleReturnDetail.discountType == "amt" && SaleReturnDetail.DiscountInAmount > 0)
            {
                discount.DiscountInAmount = SaleReturnDetail.DiscountInAmount;
                discount.discountType = LorroTix.Enumerations.DiscountType.Amount;
                discount.DiscountAmount = Convert.ToDecimal(SaleReturnDetail.DiscountInAmount);
                discount.Sort = 0;
                discount.Discount = DiscountList.Find(x => x.IsDefault == true);
                discount.DiscountId = discount.Discount.Id;
                discount.DiscountInPercent = null;
                discount.DiscountInPrice = null;
                discount.AppliedOn = DiscountAppliedOn.GrossAmount;
                if (SaleReturnDetail.Discounts.Count == 0)
                {
                    SaleReturnDetail.Discounts.Add(discount);
                }
                if (SaleReturnDetail.Discounts.Count == 1)
                {
                    if (SaleReturnDetail.Discounts.Any(o => o.DiscountId == discount.DiscountId))
                    {
                        SaleReturnDetail.Discounts[0] = discount;
                        SaleReturnDetail.NetAmount = ((SaleReturnDetail.DiscountInAmount > 0) ? Convert.ToDecimal(SaleReturnDetail.GrossAmount - SaleReturnDetail.DiscountInAmount) : SaleReturnDetail.GrossAmount);
                    }
                    if (!SaleReturnDetail.Discounts.Any(o => o.DiscountId == discount.DiscountId))
                    {
                        SaleReturnDetail.Discounts.Add(discount);
                    }

                }
            }
            if (SaleReturnDetail.discountType == "dp" && SaleReturnDetail.DiscountInPrice > 0)
            {
                // A price discount cannot coexist with others, so the list is cleared and holds
                // only this entry. The net becomes DiscountInPrice x Quantity.
                SaleReturnDetail.Discounts.Clear();
                discount.DiscountInPrice = SaleReturnDetail.DiscountInPrice;
                discount.discountType = LorroTix.Enumerations.DiscountType.Price;
                discount.DiscountAmount = (Convert.ToDecimal(SaleReturnDetail.DiscountInPrice) * (SaleReturnDetail.Quantity ?? 0));
                discount.Sort = 0;
                discount.Discount = DiscountList.Find(x => x.IsDefault == true);
                discount.DiscountId = discount.Discount.Id;
                discount.DiscountInAmount = null;
                discount.DiscountInPercent = null;
                discount.AppliedOn = DiscountAppliedOn.GrossAmount;
                SaleReturnDetail.Discounts.Add(discount);

                SaleReturnDetail.NetAmount = ((SaleReturnDetail.DiscountInPrice > 0) ? (Convert.ToDecimal(SaleReturnDetail.DiscountInPrice) * (SaleReturnDetail.Quantity ?? 0)) : SaleReturnDetail.GrossAmount);
            }
            // A typed value of 0 with exactly one entry removes that entry and returns the net to
            // Quantity x Price. The matching block below does the same for the amount type, and
            // the one after it for the price type.
            if (SaleReturnDetail.discountType == "%" && SaleReturnDetail.DiscountInPercent == 0 && SaleReturnDetail.Discounts?.Count == 1)
            {
                var discounts = SaleReturnDetail.Discounts[0];
                SaleReturnDetail.Discounts.Remove(discounts);
                IsDiscountButtonEnable = false;
                DiscButtonTextColor = "Black";
                SaleReturnDetail.NetAmount = (SaleReturnDetail.Quantity ?? 0) * (SaleReturnDetail.Price ?? 0);
            }
            if (SaleReturnDetail.discountType == "amt" && SaleReturnDetail.DiscountInAmount == 0 && SaleReturnDetail.Discounts?.Count == 1)
            {
                var discounts = SaleReturnDetail.Discounts[0];
                SaleReturnDetail.Discounts.Remove(discounts);
                IsDiscountButtonEnable = false;
                DiscButtonTextColor = "Black";
                SaleReturnDetail.NetAmount = (SaleReturnDetail.Quantity ?? 0) * (SaleReturnDetail.Price ?? 0);
            }
            if (SaleReturnDetail.discountType == "dp" && SaleReturnDetail.DiscountInPrice == 0 && SaleReturnDetail.Discounts?.Count == 1)
            {
                var discounts = SaleReturnDetail.Discounts[0];
                SaleReturnDetail.Discounts.Remove(discounts);
                IsDiscountButtonEnable = false;
                DiscButtonTextColor = "Black";
                SaleReturnDetail.NetAmount = (SaleReturnDetail.Quantity ?? 0) * (SaleReturnDetail.Price ?? 0);
            }
        }
        public System.Windows.Input.ICommand ProductChangeCommand => new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(OnProductChange);
        /// <summary>
        /// Handles picking or clearing a product in the search box, but only once Flag is 0.
        /// Picking a product resets quantity to 1 and looks up a price. It copies purchase price,
        /// maximum retail price and description, chooses the default warehouse and earliest valid
        /// batch, and rebuilds the taxes from the product's sale taxes and the discounts as an
        /// empty list. Clearing replaces the product and the whole line with empty objects.
        /// </summary>
        private async void OnProductChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            int condition = 1;
            if (Flag == 0)
            {
                // An empty value means the search box was cleared, and the else branch resets the
                // line.
                if (e.Value != "")
                {
                    if (((Product)e.Value).HasSerialNumber == true)
                    {
                        HasSerial = true;
                    }
                    SaleReturnDetail.Quantity = condition;
                    if (SelectedProduct != null)
                    {
                        // The sale price for this product, currency, customer and current UTC time
                        // wins. Otherwise SalePrice is divided by TempExchangeRate: 300 at rate
                        // 1.5 gives 200. If the rate is null, the division yields null and Price
                        // stays empty.
                        var productSalePrice = (await _productService.GetProductsSalePrice(SelectedProduct.Id, TempCurrencyId, DateTime.UtcNow,TempCustomerId))?.Model;
                        if (productSalePrice != null)
                        {
                            saleReturnDetail.Price = productSalePrice.Price;  
                        }
                        else
                        {
                            SaleReturnDetail.Price = SelectedProduct?.SalePrice/TempExchangeRate;
                        }
                    }
                    saleReturnDetail.Description = selectedProduct.Description;
                    SaleReturnDetail.NetAmount = ((SaleReturnDetail.Quantity ?? 0) * (SaleReturnDetail.Price ?? 0));                    
                    SaleReturnDetail.DiscountInAmount = 0;
                    SaleReturnDetail.DiscountInPercent = 0;
                    // Here a null rate counts as 1, so the prices are copied unchanged.
                    SaleReturnDetail.PurchasePrice = SelectedProduct.PurchasePrice/(TempExchangeRate ?? 1);
                    SaleReturnDetail.MaximumRetailPrice = SelectedProduct.MaximumRetailPrice/(TempExchangeRate ?? 1);
                    SaleReturnDetail.IsMRPExclusiveTax = SelectedProduct.IsMrpExclusiveTax;

                    // The default warehouse is applied before the batch lookup because that lookup
                    // reads WarehouseId.Value.
                    if(warehouseList.Any(x => x.IsDefault))
                    {
                        saleReturnDetail.WarehouseId = warehouseList.Find(x => x.IsDefault).Id;
                        saleReturnDetail.Warehouse = warehouseList.Find(x => x.IsDefault); ;
                        SelectedWarehouse = saleReturnDetail.Warehouse;
                    }
                    
                    if (((Product)e.Value).HasBatch == true)
                    {
                        HasBatch = true;                        
                        if (((Product)e.Value).BasePackingId != null)
                        {
                            // Batches are looked up by BasePackingId when the product has one, and
                            // by its own Id otherwise.
                            BatchList = (await _batchService.GetByProductWarehouse(saleReturnDetail.WarehouseId.Value, ((Product)e.Value).BasePackingId.Value))?.ModelList;
                        }
                        else
                        {                                
                            BatchList = (await _batchService.GetByProductWarehouse(saleReturnDetail.WarehouseId.Value, ((Product)e.Value).Id))?.ModelList;
                        }

                        if (BatchList != null && BatchList.Count > 0)
                        {
                            // Picks the batch with the earliest expiry date that is still now or
                            // later. If every batch has expired, SelectedBatch becomes null.
                            SelectedBatch = BatchList.OrderBy(o => o.ExpiryDate).FirstOrDefault(a =>a.ExpiryDate >= DateTime.Now);
                           
                        }
                    }
                    else
                    {
                        HasBatch = false;
                    }
                    // The discount selector goes back to the percent input, index "0".
                    DiscountIndexNo = "0";
                    ShowDiscountRate = true;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = false;

                    // New collections replace the previous product's taxes and discounts. Each
                    // product sale tax is copied with TaxAmount 0 and keeps its applied-on value,
                    // sort and icon.
                    SaleReturnDetail.Taxes = new ObservableCollection<SaleReturnDetailTax>();
                    SaleReturnDetail.Discounts = new ObservableCollection<SaleReturnDetailDiscount>();
                    SelectedProduct.SaleTaxes = SelectedProduct.SaleTaxes ?? new ObservableCollection<ProductSaleTax>();
                    foreach (var taxes in SelectedProduct.SaleTaxes)
                    {
                        SaleReturnDetail.Taxes.Add(new SaleReturnDetailTax { TaxId = taxes.TaxId, Tax = taxes.Tax, TaxRate = taxes.Tax?.Rate, TaxAmount = 0,SortIcon = taxes.SortIcon,AppliedOn=taxes.AppliedOn,Sort = taxes.Sort });
                    }
                    TaxTitleChange();
                    // Runs after the taxes and discounts are reset, so the net comes out as
                    // Quantity x Price, for example 1 x 200 = 200.
                    CalculateNetAmount();
                    MySymbol = ((Product)e.Value).Symbol;
                    // Set through the converter's type, so the setting applies wherever that
                    // converter formats quantities.
                    FractionalUnitDecimalConverter.FractionalUnit = ((Product)e.Value).FractionalUnit;


                }
                else
                {
                    // An empty Product is assigned rather than null, since a null value would
                    // leave the old product on the new line. SelectedBatch is set after the new
                    // line exists, so the null BatchId lands on the new line.
                    SelectedProduct = new Product();
                    SaleReturnDetail = new SaleReturnDetail();
                    SelectedBatch = null;
                    BatchList = null;
                    HasBatch = false;
                    HasSerial = false;
                    SaleReturnDetail.DiscountInPercent = 0;
                    SaleReturnDetail.DiscountInAmount = 0;
                    SaleReturnDetail.Quantity = 0;
                    SaleReturnDetail.Price = 0;
                    SaleReturnDetail.NetAmount = 0;
                    DiscountIndexNo = "0";
                    ShowDiscountRate = true;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = false;
                    MySymbol = "";
                    SaleReturnDetail.PurchasePrice = 0;
                    SaleReturnDetail.MaximumRetailPrice = 0;
                    SaleReturnDetail.IsMRPExclusiveTax = false;
                    SaleReturnDetail.Taxes = new ObservableCollection<SaleReturnDetailTax>();
                    SaleReturnDetail.Discounts = new ObservableCollection<SaleReturnDetailDiscount>();
                    FractionalUnitDecimalConverter.FractionalUnit = false;

                }

            }
            // The first event after construction only opens the gate, and later events are
            // handled.
            if (Flag == 1)
            {
                Flag = 0;
            }
        }
        public System.Windows.Input.ICommand ProductValueCommand => new Command<Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs>(OnProductValueChange);
        /// <summary>
        /// Reloads the product suggestions for the current search text. A null event passes a null
        /// search value.
        /// </summary>
        private async void OnProductValueChange(Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs e)
        {
            ProductList = (await _productService.GetProductForSale(e?.Value))?.ModelList?.ToObservableCollection();
        }
        public System.Windows.Input.ICommand SwipeCommand => new Command<Syncfusion.ListView.XForms.SwipingEventArgs>(OnSwipe);
        private void OnSwipe(Syncfusion.ListView.XForms.SwipingEventArgs e)
        {
            // A null event sets ItemIndex to -1, so the delete command does nothing.
            if (e != null)
            {
                ItemIndex = e.ItemIndex;
            }
            else
            {
                ItemIndex = -1;
            }

        }
        public System.Windows.Input.ICommand DiscountTypeChangeCommand => new Command<SelectionChangedEventArgs>(OnDiscountTypeChange);
        /// <summary>
        /// Switches the single discount box between percent ("%"), amount ("amt") and any other
        /// value, which is treated as price. It zeroes the values of the other two types and shows
        /// only the matching input. It is ignored until Flags is 0.
        /// </summary>
        private void OnDiscountTypeChange(SelectionChangedEventArgs e)
        {
            if (Flags == 0)
            {
                if (e.Value == "%")
                {
                    SaleReturnDetail.DiscountInAmount = 0;
                    SaleReturnDetail.DiscountInPrice = 0;
                    ShowDiscountRate = true;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = false;
                }
                else if (e.Value == "amt")
                {
                    SaleReturnDetail.DiscountInPercent = 0;
                    SaleReturnDetail.DiscountInPrice = 0;
                    SaleReturnDetail.DiscountAmount = 0;
                    ShowDiscountRate = false;
                    ShowDiscountAmount = true;
                    ShowDiscountPrice = false;
                }
                else
                {
                    SaleReturnDetail.DiscountInPercent = 0;
                    SaleReturnDetail.DiscountInAmount = 0;
                    SaleReturnDetail.DiscountAmount = 0;
                    ShowDiscountRate = false;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = true;
                }
                // With entries present, the net is rebuilt as Quantity x Price minus the amounts
                // stored in discountAmt by the last CalculateNetAmount.
                if (SaleReturnDetail.Discounts != null && SaleReturnDetail.Discounts.Count > 0)
                {
                    decimal discountTotal = discountAmt.Sum();
                    SaleReturnDetail.NetAmount = ((SaleReturnDetail.Quantity ?? 0) * (SaleReturnDetail.Price ?? 0)) - discountTotal;
                }
                // The new type is stored last, after the values of the other types are cleared.
                SaleReturnDetail.discountType = (string)e.Value;
            }
            if (Flags == 1)
            {
                Flags = 0;
            }
        }
        public System.Windows.Input.ICommand OnAddDiscountCommand => new Command(OnAddDiscount);
        /// <summary>
        /// Opens the multiple discount page with a tuple of ("SaleReturnDetail", line Id,
        /// GrossAmount, Quantity, Price, TotalDiscountInPercent, TotalDiscountInAmount). It then
        /// waits for the chosen discounts by message.
        /// </summary>
        private async void OnAddDiscount(object obj)
        {
            using(var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                Tuple<string, int, decimal, decimal?, decimal?, decimal?, decimal?> discountBundaryModel = new Tuple<string, int, decimal, decimal?, decimal?, decimal?, decimal?>("SaleReturnDetail", SaleReturnDetail.Id, SaleReturnDetail.GrossAmount, SaleReturnDetail.Quantity, SaleReturnDetail.Price, TotalDiscountInPercent, TotalDiscountInAmount);
                await _navigationService.NavigateToAsync<MultipleDiscountViewModel>(discountBundaryModel);

                // The handler unsubscribes first so one result is applied per opening, then
                // returns to this page. Each selected discount becomes an entry, and
                // CalculateNetAmount runs once after all are applied.
                MessagingCenter.Subscribe<MultipleDiscountViewModel, MultipleDiscount>(this, MessagingConstants.AddMultipleDiscount, async (sender, arg) =>
                {
                    int hundredValue = 100;
                    MessagingCenter.Unsubscribe<MultipleDiscountViewModel, MultipleDiscount>(this, MessagingConstants.AddMultipleDiscount);
                    await _navigationService.NavigateBackAsync();
                    if (arg.SelectedDiscounts.Count != 0)
                    {
                        if (arg.SelectedDiscounts.Count > 0)
                        {
                            // Row height follows the number chosen: three discounts give (3 + 1) *
                            // 40 = 160.
                            Height = (arg.SelectedDiscounts.Count + 1) * 40;
                            foreach (var result in arg.SelectedDiscounts)
                            {
                                var discount = new SaleReturnDetailDiscount();
                                discount.SaleReturnDetailId = SaleReturnDetail.Id;
                                // The percent, amount and price checks run in that order on the
                                // same entry. If a result carries more than one positive value,
                                // the later check sets the type and amount.
                                if (result.DiscountInPercent > 0)
                                {
                                    discount.DiscountInPercent = result.DiscountInPercent;
                                    discount.discountType = LorroTix.Enumerations.DiscountType.Percent;
                                    decimal? discountValue = result.DiscountInPercent / hundredValue;
                                    discount.DiscountAmount = SaleReturnDetail.GrossAmount * (discountValue ?? 0);
                                    discount.Sort = 0;
                                    discount.Discount = result.Discount;
                                    discount.DiscountId = result.Discount.Id;
                                    discount.DiscountInAmount = null;
                                    discount.DiscountInPrice = null;
                                    discount.AppliedOn = DiscountAppliedOn.GrossAmount;
                                }
                                if (result.DiscountInAmount > 0)
                                {
                                    discount.DiscountInAmount = result.DiscountInAmount;
                                    discount.discountType = LorroTix.Enumerations.DiscountType.Amount;
                                    discount.DiscountAmount = Convert.ToDecimal(result.DiscountInAmount);
                                    discount.Sort = 0;
                                    discount.Discount = result.Discount;
                                    discount.DiscountId = result.Discount.Id;
                                    discount.DiscountInPercent = null;
                                    discount.DiscountInPrice = null;
                                    discount.AppliedOn = DiscountAppliedOn.GrossAmount;
                                }
                                if (result.DiscountInPrice > 0)
                                {
                                    // A price discount replaces every existing entry and the typed
                                    // values. It also switches the box to the price type before
                                    // adding a new entry.
                                    SaleReturnDetail.Discounts.Clear();
                                    SaleReturnDetail.DiscountInPercent = 0;
                                    SaleReturnDetail.DiscountInAmount = 0;
                                    SaleReturnDetail.DiscountInPrice = result.DiscountInPrice;
                                    SaleReturnDetail.discountType = "dp";
                                    discount = new SaleReturnDetailDiscount();
                                    discount.SaleReturnDetailId = SaleReturnDetail.Id;
                                    discount.DiscountInPrice = result.DiscountInPrice;
                                    discount.DiscountAmount = (Convert.ToDecimal(result.DiscountInPrice) * (SaleReturnDetail.Quantity ?? 0));
                                    discount.Sort = 0;
                                    discount.discountType = LorroTix.Enumerations.DiscountType.Price;
                                    discount.Discount = result.Discount;
                                    discount.DiscountId = result.Discount.Id;
                                    discount.DiscountInAmount = null;
                                    discount.DiscountInPercent = null;
                                    discount.AppliedOn = DiscountAppliedOn.GrossAmount;
                                    IsDiscountBoxVisible = true;

                                    SaleReturnDetail.Discounts.Add(discount);
                                }
                                if (result.discountType != LorroTix.Enumerations.DiscountType.Price)
                                {
                                    // Before a non-price result is added, any value still typed in
                                    // the box is merged as an entry. If a price entry is present,
                                    // it is the only entry after the clear above, so index 0 is
                                    // overwritten with this discount and the box values follow it.
                                    getDiscountFromTextbox();
                                    if (SaleReturnDetail.Discounts.Any(x => x.discountType == LorroTix.Enumerations.DiscountType.Price))
                                    {
                                        SaleReturnDetail.Discounts[0] = discount;
                                        SaleReturnDetail.DiscountInPercent = discount.DiscountInPercent;
                                        SaleReturnDetail.DiscountInAmount = discount.DiscountInAmount;
                                        DiscountType();
                                    }
                                    else
                                    {
                                        SaleReturnDetail.Discounts.Add(discount);
                                    }
                                }
                                // One entry shows the single box set to its type. More than one
                                // shows the list instead.
                                if (SaleReturnDetail.Discounts.Count == 1)
                                {
                                    IsDiscountListVisible = false;
                                    IsDiscountBoxVisible = true;
                                    DiscountType();
                                }
                                if (SaleReturnDetail.Discounts.Count > 1)
                                {
                                    IsDiscountBoxVisible = false;
                                    IsDiscountListVisible = true;
                                }
                            }
                            CalculateNetAmount();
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
        private async void OnCancelSaleReturnDetail()
        {
            // Cancel leaves the page. The line is not sent back.
            using (_dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }
        /// <summary>
        /// Validates the line and, if valid, sends it to the list page through MessagingCenter.
        /// Before sending, it gives the line a GUID once so it keeps its identity across later
        /// edits, and merges any typed discount. It also takes the account from the product's sales
        /// account and turns a null DiscountAmount into 0. SelectedProduct must be set here because
        /// its SalesAccountId is read.
        /// </summary>
        private void OnSaveSaleReturnDetail()
        {
            var loading = _dialogService.Loading("Loading");
            loading.Show();
            IsBusy = true;
            if(SaleReturnDetail.ValidateProperties())
            {
                SaleReturnDetail.BorderColor = "Transparent";
                SaleReturnDetail.DisplayError = false;
                IsBusy = false;
                if (!saleReturnDetail.SaleReturnDetialGUID.HasValue)
                {
                    saleReturnDetail.SaleReturnDetialGUID = Guid.NewGuid();
                }
                getDiscountFromTextbox();
                saleReturnDetail.AccountId = selectedProduct.SalesAccountId;
                if(!saleReturnDetail.DiscountAmount.HasValue)
                {
                    saleReturnDetail.DiscountAmount = 0;
                }
                MessagingCenter.Send(this, MessagingConstants.UpdateSaleReturnDetailList, this.saleReturnDetail);
                loading.Hide();
            }
            else
            {
                loading.Hide();
            }
        }
       
        public System.Windows.Input.ICommand TaxSelectionCommand => new Command<SelectionChangedEventArgs>(OnTaxSelectionChange);
        /// <summary>
        /// An empty value clears the tax to add, which makes OnAddSaleTaxes show its label.
        /// </summary>
        private async void OnTaxSelectionChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedSaleTax = null;
            }
        }
        public System.Windows.Input.ICommand AppliedOnSelectionCommand => new Command<SelectionChangedEventArgs>(OnAppliedOnSelectionChange);
        /// <summary>
        /// An empty value clears the applied-on choice, which makes OnAddSaleTaxes show its label.
        /// </summary>
        private async void OnAppliedOnSelectionChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedTaxAppliedOn = null;
            }
        }
        public System.Windows.Input.ICommand OnAddSaleTaxPopupCommand => new Command(OnAddSaleTaxPopup);
        /// <summary>
        /// obj must be the popup layout passed from the view. The available taxes and applied-on
        /// choices are refreshed before the popup opens, so it lists only taxes not yet on the
        /// line.
        /// </summary>
        private async void OnAddSaleTaxPopup(object obj)
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            SaleReturnDetail.Taxes = SaleReturnDetail.Taxes ?? new ObservableCollection<SaleReturnDetailTax>();
            var popup = obj as Syncfusion.XForms.PopupLayout.SfPopupLayout;
            TaxesPopupTitle = "Sale Taxes";
            await salesTaxList();
            popup.ClosePopupOnBackButtonPressed = true;
            popup.Show(false);
            dialog.Hide();

            IsBusy = false;
        }
        public System.Windows.Input.ICommand AddSaleTaxesCommand => new Command(OnAddSaleTaxes);
        /// <summary>
        /// Adds the chosen tax with TaxAmount 0 when both a tax and an applied-on choice are set.
        /// If either is missing, its label is shown and nothing is added.
        /// </summary>
        private async void OnAddSaleTaxes()
        {
            if (SelectedSaleTax == null)
            {
                TaxLabelToggle = true;
            }
            if (SelectedTaxAppliedOn == null)
            {
                TaxAppliedLabelToggle = true;
            }
            if (SelectedSaleTax != null && SelectedTaxAppliedOn != null)
            {
                TaxLabelToggle = false;
                TaxAppliedLabelToggle = false;
                var dialog = _dialogService.Loading("Loading");
                dialog.Show();
                IsBusy = true;
                if (SelectedSaleTax != null && SelectedTaxAppliedOn != null)
                {
                    // A compound tax gets the next sort position, which is the number of compound
                    // taxes already present: with two present, it gets 2. Other kinds get 0. The
                    // resort and refresh then number the compound taxes and remove the added tax
                    // from the choices.
                    SaleReturnDetail.Taxes.Add(new SaleReturnDetailTax { TaxId = SelectedSaleTax.Id, Tax = SelectedSaleTax, TaxRate = SelectedSaleTax.Rate, TaxAmount = 0, AppliedOn = (SaleTaxAppliedOn)SelectedTaxAppliedOn.Value, Sort = (SaleTaxAppliedOn)SelectedTaxAppliedOn.Value == SaleTaxAppliedOn.Compound ? SaleReturnDetail.Taxes.Count(x => x.AppliedOn == SaleTaxAppliedOn.Compound) : 0 });
                    ReSortSaleTaxCompound();
                    await salesTaxList();
                }
                dialog.Hide();
                IsBusy = false;
            }
        }
        public System.Windows.Input.ICommand SaleTaxDeleteCommand => new Command<object>(OnSaleTaxDelete);
        /// <summary>
        /// ItemIndex holds the swiped tax's TaxId here, not a position. SingleOrDefault expects at
        /// most one tax with that id, and salesTaxList keeps taxes that are already added out of
        /// the choices.
        /// </summary>
        private async void OnSaleTaxDelete(object obj)
        {
            if (ItemIndex != -1)
            {
                var selectedItem = saleReturnDetail.Taxes.SingleOrDefault(x => x.TaxId == ItemIndex);
                if (selectedItem != null)
                {
                    using(var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        SaleReturnDetail.Taxes.Remove(selectedItem);
                        SaleReturnDetail.Taxes = SaleReturnDetail.Taxes ?? new ObservableCollection<SaleReturnDetailTax>();
                        // The refresh puts the removed tax back among the choices and renumbers
                        // the remaining compound taxes.
                        await salesTaxList();
                        IsBusy = false;
                        dlg.Hide();
                    }
                    
                }
            }
        }
        public System.Windows.Input.ICommand DeleteCommand => new Command<object>(OnDeleteDiscount);
        /// <summary>
        /// ItemIndex is the swiped position in the discount list and must be within range for
        /// ElementAt. The first remaining entry then drives the single box, and the totals are
        /// recalculated.
        /// </summary>
        private void OnDeleteDiscount(object obj)
        {
            if (ItemIndex != -1)
            {
                var selectedItem = SaleReturnDetail.Discounts.ElementAt(ItemIndex);
                if (selectedItem != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        SaleReturnDetail.Discounts.Remove(selectedItem);
                        // Removing a price discount clears the whole list and the typed price,
                        // because the price type is never combined with others.
                        if (selectedItem.discountType == LorroTix.Enumerations.DiscountType.Price)
                        {
                            SaleReturnDetail.DiscountInPrice = 0;
                            SaleReturnDetail.Discounts.Clear();
                        }
                        SaleReturnDetail.Discounts = SaleReturnDetail.Discounts ?? new ObservableCollection<SaleReturnDetailDiscount>();
                        if (SaleReturnDetail.Discounts.Count > 0)
                        {
                            Height = SetHieghtRequest(SaleReturnDetail.Discounts.Count);
                            var model = SaleReturnDetail.Discounts.ElementAt(0);
                            SaleReturnDetail.DiscountInPercent = model.DiscountInPercent;
                            SaleReturnDetail.DiscountInAmount = model.DiscountInAmount;
                            SaleReturnDetail.DiscountInPrice = model.DiscountInPrice;
                            if (model.discountType == LorroTix.Enumerations.DiscountType.Amount)
                            {
                                SaleReturnDetail.discountType = "amt";
                                DiscountType();
                            }
                            if (model.discountType == LorroTix.Enumerations.DiscountType.Percent)
                            {
                                SaleReturnDetail.discountType = "%";
                                DiscountType();
                            }
                            if (model.discountType == LorroTix.Enumerations.DiscountType.Price)
                            {
                                SaleReturnDetail.discountType = "dp";
                                DiscountType();
                            }
                        }
                        if (SaleReturnDetail.Discounts.Count == 1)
                        {
                            IsDiscountBoxVisible = true;
                            IsDiscountListVisible = false;
                        }
                        if (SaleReturnDetail.Discounts.Count == 0)
                        {
                            // With no entries left, the typed values and list height are reset and
                            // the discount button is disabled.
                            SaleReturnDetail.DiscountInPercent = 0;
                            SaleReturnDetail.DiscountInAmount = 0;
                            Height = 0;
                            IsDiscountButtonEnable = false;
                            DiscButtonTextColor = "Black";
                            IsDiscountBoxVisible = true;
                        }
                        CalculateNetAmount();
                        _dialogService.ShowToast("Discount deleted.");
                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }
        }
        public System.Windows.Input.ICommand SaleTaxSortCommand => new Command<object>(OnSaleTaxSort);
        /// <summary>
        /// Moves a compound tax one place by swapping Sort with its neighbour. Taxes sorted 0, 1, 2
        /// with the last showing "sortup.png" give the neighbour 2 and the record 1. The first
        /// compound tax shows "sortdown.png" and swaps with position 1. The resort then renumbers
        /// and reassigns the icons.
        /// </summary>
        private async void OnSaleTaxSort(object obj)
        {
            if (ItemIndex != -1)
            {
                var sortRecord = SaleReturnDetail.Taxes.SingleOrDefault(x => x.TaxId == ItemIndex);
                if (sortRecord != null && !string.IsNullOrEmpty(sortRecord.SortIcon) && sortRecord.SortIcon.Trim().Length > 0)
                {  
                    // Sorting needs at least two compound taxes, otherwise there is no neighbour
                    // to swap with.
                    if(SaleReturnDetail.Taxes.Count(x => x.AppliedOn == SaleTaxAppliedOn.Compound) > 1)
                    {
                        if (sortRecord.SortIcon == "sortup.png")
                        {
                            SaleReturnDetail.Taxes.FirstOrDefault(t =>t.Sort == (sortRecord.Sort - 1) && t.AppliedOn == SaleTaxAppliedOn.Compound).Sort = sortRecord.Sort;
                            sortRecord.Sort = sortRecord.Sort - 1;
                        }
                        else if (sortRecord.SortIcon == "sortdown.png")
                        {
                            SaleReturnDetail.Taxes.FirstOrDefault(t => t.Sort == (sortRecord.Sort + 1) && t.AppliedOn == SaleTaxAppliedOn.Compound).Sort = sortRecord.Sort;
                            sortRecord.Sort = sortRecord.Sort + 1;
                        }                      
                        sortRecord.SortIcon = sortRecord.Sort == 0 ? "sortdown.png" : "sortup.png";
                        ReSortSaleTaxCompound();
                    }                    
                }
            }
        }

        public System.Windows.Input.ICommand SaleTaxSwipeCommand => new Command<Syncfusion.ListView.XForms.SwipingEventArgs>(OnSaleTaxSwipe);
        /// <summary>
        /// ItemIndex stores the tax's TaxId, which OnSaleTaxDelete and OnSaleTaxSort use to find
        /// the record. A null event sets -1.
        /// </summary>
        private async void OnSaleTaxSwipe(Syncfusion.ListView.XForms.SwipingEventArgs e)
        {
            if (e != null)
            {
                ItemIndex = ((SaleReturnDetailTax)e.ItemData).TaxId;
            }
            else
            {
                ItemIndex = -1;
            }
        }
        /// <summary>
        /// Refreshes the tax choices. It fetches all sale taxes, drops any whose Id is already on
        /// the line, updates ShowAddTaxes, and preselects the first remaining tax and the first
        /// applied-on value. It then renumbers the compound taxes.
        /// </summary>
        public async Task salesTaxList()
        {
            SaleReturnDetail.Taxes = SaleReturnDetail.Taxes ?? new ObservableCollection<SaleReturnDetailTax>();
            var TaxFromApi = (await _taxService.GetTaxesInForSale())?.ModelList?.ToObservableCollection();
            var ExistingTaxList = SaleReturnDetail.Taxes;
            foreach (var item in ExistingTaxList)
            {
                // Each pass removes one tax the line already has, so the choices never repeat a
                // tax on the line.
                TaxFromApi = TaxFromApi.Where(x => x.Id != item.TaxId).ToObservableCollection();
            }
            TaxList = TaxList ?? new ObservableCollection<Tax>();
            TaxList = TaxFromApi;
            SaleReturnDetail.Taxes?.OrderBy(e => e.AppliedOn).ThenBy(e=>e.Sort).ToObservableCollection();
            if (TaxList.Count == 0)
            {
                ShowAddTaxes = false;
            }
            else
            {
                ShowAddTaxes = true;
                // Assigned null first, so the following assignment is always a change from null.
                SelectedSaleTax = null;
                SelectedSaleTax = TaxList.FirstOrDefault();
            }
            if (TaxAppliedOnList == null)
            {
                TaxAppliedOnList = new List<EnumItem>();
            }
            TaxAppliedOnList.Clear();
            // The list is rebuilt from the SaleTaxAppliedOn enum on every refresh.
            TaxAppliedOnList = EnumHelper.GetItems<SaleTaxAppliedOn>().ToList();
            if (TaxAppliedOnList.Count >= 1)
            {
                SelectedTaxAppliedOn = TaxAppliedOnList.FirstOrDefault();
            }
            ReSortSaleTaxCompound();            
        }
        /// <summary>
        /// Orders taxes by AppliedOn, then Sort, and renumbers only the compound ones from 0. Sorts
        /// 0, 3, 5 become 0, 1, 2. The first gets "sortdown.png" and the rest "sortup.png". The
        /// reordered collection replaces Taxes, so the list shows the new order, and the tax button
        /// title is refreshed.
        /// </summary>
        private void ReSortSaleTaxCompound()
        {
            ObservableCollection<SaleReturnDetailTax> observableCollection = saleReturnDetail.Taxes.OrderBy(e => e.AppliedOn).ThenBy(e => e.Sort).ToObservableCollection();
            int SortCompoundCount = 0;
            foreach (var item in observableCollection.Where(t=>t.AppliedOn == SaleTaxAppliedOn.Compound).OrderBy(e => e.AppliedOn).ThenBy(e => e.Sort))
            {
                item.SortIcon = SortCompoundCount == 0 ? "sortdown.png" : "sortup.png";
                item.Sort = SortCompoundCount++;
            }
            SaleReturnDetail.Taxes = observableCollection;
            TaxTitleChange();
        }

        /// <summary>
        /// Shows "Change Tax" when the line has taxes and "Add Tax" otherwise, each with its own
        /// button color. A null Taxes is replaced with an empty collection first.
        /// </summary>
        private void TaxTitleChange()
        {
            SaleReturnDetail.Taxes = SaleReturnDetail.Taxes ?? new ObservableCollection<SaleReturnDetailTax>();
            if (SaleReturnDetail.Taxes != null && SaleReturnDetail.Taxes.Count > 0)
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
        #endregion
        #region Initializer.
        /// <summary>
        /// data must be a Tuple of (line to edit or null, exchange rate, currency id, customer id).
        /// A null data gives null paramsData, which the null-conditional reads treat as add mode.
        /// Edit mode restores every selector from the line's ids. Flag and Flags open only at the
        /// end, so selection events raised while loading are ignored.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            int condition = 1;
            var paramsData = (Tuple<SaleReturnDetail, decimal?, int, int?>)data;
            using (var dialog = _dialogService.Loading("Loading"))
            {
                // Add-mode defaults. Edit mode later changes the title and the discount and serial
                // states.
                PageTitle = "Add Product Detail";
                SerialNumberButtonColor = "#fc0f03";
                DiscButtonTextColor = "Black";
                IsDiscountBoxVisible = true;
                IsDiscountButtonEnable = false;
                IsDiscountListVisible = false;
                FractionalUnitDecimalConverter.FractionalUnit = false;
                WarehouseList = (await _warehouseService.GetWarehouses())?.ModelList;
                ProductList = (await _productService.GetProductForSale(null))?.ModelList?.ToObservableCollection();
                if (paramsData?.Item1 == null)
                {
                    // A new line starts with the percent discount input.
                    SaleReturnDetail.discountType = "%";
                    ShowDiscountRate = true;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = false;
                    DiscountIndexNo = "0";
                }
                if (paramsData?.Item2 != null)
                {
                    TempExchangeRate = paramsData.Item2;
                }
                if (paramsData?.Item4 != null)
                {
                    TempCustomerId = paramsData.Item4;
                }
                if(paramsData?.Item3 > 0)
                {
                    TempCurrencyId = paramsData.Item3;
                }
                if (DetailGroupAEnable == true)
                {
                    var sortFromAPI = (await _detailAGroupService.GetAllDetailAGroup())?.ModelList;
                    DetailGroupAList = sortFromAPI;
                }
                if (DetailGroupBEnable == true)
                {
                    var sortFromAPI = (await _detailBGroupService.GetAllDetailBGroup())?.ModelList;
                    DetailGroupBList = sortFromAPI;
                }
                // The default warehouse is preselected, and the selector is hidden when only one
                // warehouse exists.
                if ( WarehouseList != null && WarehouseList.Count > 0)
                {
                    SelectedWarehouse = WarehouseList.Find(x => x.IsDefault == true);
                    if (WarehouseList.Count == 1)
                    {
                        ShowWarehouse = false;
                    }
                    else
                    {
                        ShowWarehouse = true;
                    }
                }
                TaxList = (await _taxService.GetTaxesInForSale())?.ModelList?.ToObservableCollection();
                DiscountList = (await _discountService.GetAllDiscounts())?.ModelList;
                if (paramsData?.Item1 != null)
                {
                    PageTitle = "Edit Product Detail";
                    SaleReturnDetail = paramsData?.Item1;
                    HasBatch = false;
                    if (SaleReturnDetail?.Product != null && SaleReturnDetail.Product.FractionalUnit == true)
                    {
                        FractionalUnitDecimalConverter.FractionalUnit = SaleReturnDetail.Product.FractionalUnit;
                    }
                    if (SaleReturnDetail?.Product != null && SaleReturnDetail.Product.HasSerialNumber == true)
                    {
                        HasSerial = true;
                        if (!string.IsNullOrEmpty(SaleReturnDetail.SerialNumber))
                        {
                            // The serial button shows the complete color when quantity 1 has a
                            // serial, or when the "|"-separated serials match the quantity:
                            // "A|B|C" with Quantity 3 gives three parts.
                            if (SaleReturnDetail.Quantity == condition && SaleReturnDetail.SerialNumber.Any())
                            {
                                SerialNumberButtonColor = "#2abf95";
                            }
                            if (SaleReturnDetail.SerialNumber.IndexOf("|") > 0 && SaleReturnDetail.SerialNumber.Split('|').Count() == Convert.ToInt32(SaleReturnDetail.Quantity))
                            {
                                SerialNumberButtonColor = "#2abf95";
                            }
                        }
                        else
                        {
                            SerialNumberButtonColor = "#fc0f03";
                        }

                    }
                    if (SaleReturnDetail?.Product != null && SaleReturnDetail.Product.HasBatch == true)
                    {
                        HasBatch = true;
                        if (SaleReturnDetail.Product.BasePackingId != null)
                        {
                            // Batches are looked up by BasePackingId when set, otherwise by
                            // product Id. The line's WarehouseId must have a value.
                            BatchList = (await _batchService.GetByProductWarehouse(saleReturnDetail.WarehouseId.Value, SaleReturnDetail.Product.BasePackingId.Value))?.ModelList;
                        }
                        else
                        {
                            BatchList = (await _batchService.GetByProductWarehouse(saleReturnDetail.WarehouseId.Value, SaleReturnDetail.Product.Id))?.ModelList;
                        }

                        // The saved BatchId is preferred. Without one, the first batch of the
                        // line's product is chosen.
                        if (BatchList != null && BatchList.Count > 0 && SaleReturnDetail?.BatchId != null)
                        {
                            SelectedBatch = BatchList.Find(a => a.Id == SaleReturnDetail?.BatchId);
                        }
                        else if (BatchList != null && BatchList.Count > 0)
                        {
                            SelectedBatch = BatchList.FirstOrDefault(a => a.ProductId == SaleReturnDetail?.ProductId);
                        }
                    }
                    if (SaleReturnDetail?.DetailBGroupId != null && DetailGroupBEnable)
                    {
                        SelectedDetailGroupB = DetailGroupBList.Find(a => a.Id == SaleReturnDetail?.DetailBGroupId);
                    }
                    if (SaleReturnDetail?.DetailAGroupId != null && DetailGroupAEnable)
                    {
                        SelectedDetailGroupA = DetailGroupAList.Find(a => a.Id == SaleReturnDetail?.DetailAGroupId);
                    }
                    // The saved product is added when the initial product list lacks it, so
                    // SelectedProduct below can find it.
                    if (ProductList?.Any(a => a.Id == SaleReturnDetail.ProductId) == false)
                    {
                        ProductList.Add(SaleReturnDetail.Product);
                    }
                    if (WarehouseList != null && WarehouseList.Count > 0)
                    {
                        SelectedWarehouse = warehouseList.Find(a => a.Id == SaleReturnDetail?.WarehouseId); ;
                        if (WarehouseList.Count == 1)
                        {
                            ShowWarehouse = false;
                        }
                        else
                        {
                            ShowWarehouse = true;
                        }
                    }
                    // Discounts is read without a null check on this line, so an edited line must
                    // carry a Discounts collection.
                    if (SaleReturnDetail?.Discounts.Count > 1)
                    {
                        IsDiscountListVisible = true;
                        IsDiscountBoxVisible = false;
                    }
                    // The first entry fills the single box. The price type is left for
                    // DiscountType to set from DiscountInPrice.
                    if (SaleReturnDetail.Discounts != null && SaleReturnDetail.Discounts.Count > 0)
                    {
                        IsDiscountButtonEnable = true;
                        DiscButtonTextColor = "White";
                        var model = SaleReturnDetail.Discounts.FirstOrDefault();
                        SaleReturnDetail.DiscountInPercent = model?.DiscountInPercent;
                        SaleReturnDetail.DiscountInAmount = model?.DiscountInAmount;
                        SaleReturnDetail.DiscountInPrice = model?.DiscountInPrice;
                        if (model != null && model.discountType == LorroTix.Enumerations.DiscountType.Percent)
                        {
                            SaleReturnDetail.discountType = "%";
                        }
                        if (model?.discountType == LorroTix.Enumerations.DiscountType.Amount)
                        {
                            SaleReturnDetail.discountType = "amt";
                        }
                    }
                    // The product must be found here, because its Symbol is read on the next line.
                    SelectedProduct = ProductList?.FirstOrDefault(a => a.Id == SaleReturnDetail?.ProductId);
                    MySymbol = SelectedProduct.Symbol;
                    // DiscountType runs after the typed values are restored, and
                    // CalculateNetAmount runs after that, so the totals match the restored
                    // discounts.
                    DiscountType();
                    CalculateNetAmount();
                }
                // Events that arrive after this point are handled as user changes.
                Flag = 0;
                Flags = 0;
                TaxTitleChange();
            }
        }
        #endregion
        /// <summary>
        /// Picks the discount selector index, type and visible input from the typed values. When
        /// DiscountAmount is positive, the percent, amount and price checks all run and the last
        /// positive one wins. Otherwise the price value is checked first, then the amount, and
        /// percent is the default. For example, DiscountAmount 0 with DiscountInAmount 10 gives
        /// "amt" and index "1".
        /// </summary>
        private void DiscountType()
        {
            if (SaleReturnDetail.DiscountAmount > 0)
            {
                if (SaleReturnDetail.DiscountInPercent > 0)
                {
                    DiscountIndexNo = "0";
                    SaleReturnDetail.discountType = "%";
                    ShowDiscountRate = true;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = false;
                }
                if (SaleReturnDetail.DiscountInAmount > 0)
                {
                    DiscountIndexNo = "1";
                    SaleReturnDetail.discountType = "amt";
                    ShowDiscountRate = false;
                    ShowDiscountAmount = true;
                    ShowDiscountPrice = false;
                }
                if (SaleReturnDetail.DiscountInPrice > 0)
                {
                    DiscountIndexNo = "2";
                    SaleReturnDetail.discountType = "dp";
                    ShowDiscountRate = false;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = true;
                }
            }
            else
            {
                if (SaleReturnDetail.DiscountInPrice != null && SaleReturnDetail.DiscountInPrice > 0)
                {
                    DiscountIndexNo = "2";
                    SaleReturnDetail.discountType = "dp";
                    ShowDiscountRate = false;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = true;
                    return;
                }
                if (SaleReturnDetail.DiscountInAmount != null && SaleReturnDetail.DiscountInAmount > 0)
                {
                    DiscountIndexNo = "1";
                    SaleReturnDetail.discountType = "amt";
                    ShowDiscountRate = false;
                    ShowDiscountAmount = true;
                    ShowDiscountPrice = false;
                    return;
                }
                DiscountIndexNo = "0";
                ShowDiscountRate = true;
                SaleReturnDetail.discountType = "%";
            }

        }
    }
}
