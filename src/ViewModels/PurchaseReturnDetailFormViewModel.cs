/*
 * Backs the form for adding or editing one line of a purchase return: a product with quantity,
 * price, warehouse, optional batch, detail groups, serial numbers, discounts and taxes.
 * InitializeAsync loads the lookup lists and, when an existing line is passed in, restores every
 * selection from it. Selection setters write straight into the shared PurchaseReturnDetail object.
 * CalculateNetAmount derives gross and net amounts from the textbox discount fields and the
 * Discounts list, and most product, discount and tax handlers end by calling it. Serial numbers
 * and multiple discounts are collected on other pages that reply through MessagingCenter, and
 * saving sends the finished line back the same way.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using LorroTix.Constants;
using LorroTix.Converters;
using LorroTix.Enumerations;
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.XForms.ComboBox;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using SelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;

namespace LorroTix.ViewModels
{
    /// <summary>
    /// Properties such as IsBusy, HasBatch, HasSerial, Height and the discount visibility switches
    /// are inherited from ViewModelBase and are set here to drive the form.
    /// </summary>
    class PurchaseReturnDetailFormViewModel: ViewModelBase
    {
        #region field declaration

        private readonly IProjectService _projectService;
        private readonly IProductService _productService;
        private readonly IDetailAGroupService _detailAGroupService;
        private readonly IDetailBGroupService _detailBGroupService;
        private readonly IAccountService _accountService;
        private readonly ITaxesService _taxService;
        private readonly IWarehouseService _warehouseService;
        private readonly IBatchService _batchService;
        private readonly IDiscountService _discountService;
        private ObservableCollection<Tax> taxList;
        private Tax selectedTax;
        /// <summary>
        /// Filled from the PurchaseTaxAppliedOn enum each time the add-tax popup list is rebuilt.
        /// </summary>
        private List<EnumItem> taxAppliedOnList;
        private EnumItem selectedTaxAppliedOn;
        private ObservableCollection<Tax> purchaseTaxList;
        private Tax selectedPurchaseTax;
        /// <summary>
        /// Holds one amount per positive entry in Discounts, as computed by the last
        /// CalculateNetAmount run that found discounts. OnDiscountTypeChange sums it, so the values
        /// are only current after that method has run.
        /// </summary>
        private List<decimal> _discountAmt;
        private ObservableCollection<Product> productList;
        private Product selectedProduct;
        private List<Batch> batchList;
        private Batch selectedBatch;
        private List<DetailBGroup> detailGroupBList;
        private DetailBGroup selectedDetailGroupB;
        private PurchaseReturnDetail purchaseReturnDetail;
        private List<Warehouse> warehouseList;
        private Warehouse selectedWarehouse;
        private List<DetailAGroup> detailGroupAList;
        private DetailAGroup selectedDetailGroupA;
        private List<Discount> discountList;
        /// <summary>
        /// TotalDiscountInPercent is what remains of 100 after the applied percents, and
        /// TotalDiscountInAmount is the resulting net amount; both are passed to the multiple
        /// discount page in OnAddDiscount.
        /// </summary>
        private decimal? totalDiscountInPercent;
        private decimal? totalDiscountInAmount;
        /// <summary>
        /// Exchange rate taken from the second tuple item in InitializeAsync; product prices are
        /// divided by it when a product is picked.
        /// </summary>
        private decimal? _TempExchangeRate;
        #endregion
        #region constructor
        public PurchaseReturnDetailFormViewModel(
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
           IAccountService accountService,
           ITaxesService taxService,
           IBatchService batchService)
           : base(connectionService, navigationService, dialogService, settingService)
        {
            // The form starts with an empty detail so the selection setters have a target before
            // initialization; InitializeAsync replaces it with the caller's object when editing.
            PurchaseReturnDetail = new PurchaseReturnDetail();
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
        /// <summary>
        /// Set by the two swipe handlers: a list position after a discount row is swiped, a TaxId
        /// after a tax row is swiped, and -1 when the swipe args are null. The delete and sort
        /// handlers each read the meaning that belongs to their own list.
        /// </summary>
        public int ItemIndex { get; set; }

        #region property

        public ObservableCollection<Tax> TaxList { get => taxList; set => SetProperty(ref taxList, value); }
        public Tax SelectedTax
        {
            get => selectedTax;
            set => SetProperty(ref selectedTax, value);
        }

        public List<EnumItem> TaxAppliedOnList { get => taxAppliedOnList; set => SetProperty(ref taxAppliedOnList, value); }

        public EnumItem SelectedTaxAppliedOn
        {
            get => selectedTaxAppliedOn;
            set
            {
                // Picking an applied-on value hides the validation label that OnAddPurchaseTaxes
                // shows when none is chosen; clearing it leaves the label as it was.
                SetProperty(ref selectedTaxAppliedOn, value);
                if (selectedTaxAppliedOn != null)
                {
                    TaxAppliedLabelToggle = false;
                }
            }
        }
        public ObservableCollection<Tax> PurchaseTaxList { get => purchaseTaxList; set => SetProperty(ref purchaseTaxList, value); }

        public Tax SelectedPurchaseTax
        {
            get => selectedPurchaseTax;
            set
            {
                // Picking a tax hides the validation label that OnAddPurchaseTaxes shows when no
                // tax is chosen.
                SetProperty(ref selectedPurchaseTax, value);

                if (selectedPurchaseTax != null)
                {
                    TaxLabelToggle = false;
                }
            }
        }

        public List<decimal> discountAmt { get => _discountAmt; set => SetProperty(ref _discountAmt, value); }

        public ObservableCollection<Product> ProductList
        {
            get => productList;
            set => SetProperty(ref productList, value);
        }

        public Product SelectedProduct
        {
            get => selectedProduct;
            set
            {
                SetProperty(ref selectedProduct, value);
                // Keeps the detail's ProductId and Product reference in step with the selection; a
                // null selection stores ProductId 0 rather than null.
                PurchaseReturnDetail.ProductId = selectedProduct != null ? selectedProduct.Id : 0;
                PurchaseReturnDetail.Product = selectedProduct;

            }
        }

        public List<Batch> BatchList { get => batchList; set => SetProperty(ref batchList, value); }
        public Batch SelectedBatch
        {
            get => selectedBatch;
            set
            {
                SetProperty(ref selectedBatch, value);
                // BatchId is nullable, so clearing the batch stores null; the detail group setters
                // follow the same pattern, while the warehouse setter stores 0.
                PurchaseReturnDetail.BatchId = selectedBatch?.Id;
                PurchaseReturnDetail.Batch = selectedBatch;
            }
        }
        public List<DetailBGroup> DetailGroupBList
        {
            get => detailGroupBList;
            set => SetProperty(ref detailGroupBList, value);
        }

        public DetailBGroup SelectedDetailGroupB
        {
            get => selectedDetailGroupB;
            set
            {

                SetProperty(ref selectedDetailGroupB, value);
                PurchaseReturnDetail.DetailBGroupId = selectedDetailGroupB?.Id;
                PurchaseReturnDetail.DetailBGroup = selectedDetailGroupB;
            }

        }
        public PurchaseReturnDetail PurchaseReturnDetail { get => purchaseReturnDetail; set => SetProperty(ref purchaseReturnDetail, value); }
        public List<Warehouse> WarehouseList
        {
            get => warehouseList;
            set => SetProperty(ref warehouseList, value);
        }
        public Warehouse SelectedWarehouse
        {
            get => selectedWarehouse;
            set
            {
                SetProperty(ref selectedWarehouse, value);
                // WarehouseId receives 0 when the warehouse is cleared; OnProductChange and
                // InitializeAsync read WarehouseId.Value for the batch lookup.
                PurchaseReturnDetail.WarehouseId = selectedWarehouse != null ? selectedWarehouse.Id : 0;
                PurchaseReturnDetail.Warehouse = selectedWarehouse;
            }
        }

        public List<DetailAGroup> DetailGroupAList
        {
            get => detailGroupAList;
            set => SetProperty(ref detailGroupAList, value);
        }

        public DetailAGroup SelectedDetailGroupA
        {
            get => selectedDetailGroupA;
            set
            {
                SetProperty(ref selectedDetailGroupA, value);
                PurchaseReturnDetail.DetailAGroupId = selectedDetailGroupA?.Id;
                PurchaseReturnDetail.DetailAGroup = selectedDetailGroupA;
            }

        }

        public List<Discount> DiscountList { get => discountList; set => SetProperty(ref discountList, value); }
        public decimal? TotalDiscountInPercent { get => totalDiscountInPercent; set => SetProperty(ref totalDiscountInPercent, value); }
        public decimal? TotalDiscountInAmount { get => totalDiscountInAmount; set => SetProperty(ref totalDiscountInAmount, value); }
        public decimal? TempExchangeRate { get => _TempExchangeRate; set => SetProperty(ref _TempExchangeRate, value); }
        /// <summary>
        /// Flag gates OnProductChange and Flags gates OnDiscountTypeChange. Both start at 1; while
        /// a gate is 1 its handler does nothing except set it to 0, and InitializeAsync sets both
        /// to 0 only at its end, so changes raised while the form is being filled leave the loaded
        /// line as it is.
        /// </summary>
        public int Flag { get; set; } = 1;
        public int Flags { get; set; } = 1;
        #endregion



        #region saveCommand

        /// <summary>
        /// Each read of these expression-bodied command properties builds a new Command instance.
        /// </summary>
        public ICommand SaveCommand => new Command(OnSavePurchaseReturnDetail);
        #endregion

        #region Add Serial Number
        public ICommand AddSerialNumberCommand => new Command<object>(OnAddSerialNumberCommand);

        /// <summary>
        /// Opens the serial number page for this line and waits for one reply carrying the scanned
        /// serials and counts.
        /// </summary>
        private async void OnAddSerialNumberCommand(object obj)
        {
            using (IProgressDialog dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                // The serial page receives the current serial string, the fixed context key
                // "purchasereturn", the line Id, the quantity to scan, the warehouse and the
                // product, in this order.
                Tuple<string, string, int, decimal?, int?, int> quantity = new Tuple<string, string, int, decimal?, int?, int>(PurchaseReturnDetail.SerialNumber, "purchasereturn", PurchaseReturnDetail.Id, PurchaseReturnDetail.Quantity, PurchaseReturnDetail.WarehouseId, PurchaseReturnDetail.ProductId);

                await _navigationService.NavigateToAsync<SerialNumberViewModel>(quantity);
                // The subscription is made once navigation has completed, and the callback
                // unsubscribes before anything else, so only the first reply is handled; the next
                // tap subscribes again.
                MessagingCenter.Subscribe<SerialNumberViewModel, SerialNumber>(this, MessagingConstants.ScanSerialNumbersforProduct, async (sender, arg) =>
                {
                    MessagingCenter.Unsubscribe<SerialNumberViewModel, SerialNumber>(this, MessagingConstants.ScanSerialNumbersforProduct);

                    await _navigationService.NavigateBackAsync();
                    PurchaseReturnDetail.SerialNumber = arg.ProductSerialNumber;
                    // The button gets one color when every requested serial was scanned and the
                    // other color otherwise; InitializeAsync uses the same two colors for an
                    // edited line.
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
        #endregion

        #region Cancel Command
        public ICommand CancelCommand => new Command(OnCancelPurchaseReturnDetail);
        #endregion

        #region Detail Group A Selection Command

        public ICommand DetailAGroupChangeCommand => new Command<SelectionChangedEventArgs>(OnDetailAGroupChange);

        private void OnDetailAGroupChange(SelectionChangedEventArgs e)
        {
            // An empty value from the combo box means its text was cleared, so the selection is
            // dropped, and through the setter the group id on the detail becomes null as well.
            if (e.Value == "")
            {
                SelectedDetailGroupA = null;
            }
        }

        #endregion

        #region Detail Group B Selection Command

        public ICommand DetailBGroupChangeCommand => new Command<SelectionChangedEventArgs>(OnDetailBGroupChange);

        private void OnDetailBGroupChange(SelectionChangedEventArgs e)
        {
            // Same clearing rule as for group A, applied to group B.
            if (e.Value == "")
            {
                SelectedDetailGroupB = null;
            }
        }

        #endregion
        #region Tax Group Selection Command

        public ICommand TaxChangeCommand => new Command<SelectionChangedEventArgs>(OnTaxChange);

        private void OnTaxChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedTax = null;
            }
            else
            {
                // Tax is a percentage of the net amount: a net of 200 and a rate of 5 give 200 /
                // 100 * 5 = 10. A later CalculateNetAmount overwrites TaxAmount with the sum of
                // the per-tax amounts in Taxes.
                PurchaseReturnDetail.TaxAmount = (PurchaseReturnDetail.NetAmount / 100) * SelectedTax.Rate.Value ?? 0;
            }
        }

        #endregion

        #region Warehouse Group Selection Command

        public ICommand WarehouseChangeCommand => new Command<SelectionChangedEventArgs>(OnWarehouseChange);

        private void OnWarehouseChange(SelectionChangedEventArgs e)
        {
            // A cleared warehouse box drops the selection, which stores WarehouseId 0 on the
            // detail.
            if (e.Value == "")
            {
                SelectedWarehouse = null;
            }
        }

        #endregion
        #region Entry Change Command

        public ICommand EntryChangeCommand => new Command(CalculateNetAmount);

        /// <summary>
        /// Recomputes the amounts from Quantity, Price, the textbox discount and then the Discounts
        /// list, so list discounts win over the textbox value. Gross is quantity times price, with
        /// null taken as zero: quantity 4 and price 25 give 100. The textbox step then sets net for
        /// the active mode: 10 % gives 100 - 10 = 90, an amount of 15 gives 85, and a discounted
        /// price of 20 gives 20 * 4 = 80. It also refreshes DiscountAmount, TaxAmount and the look
        /// of the discount button.
        /// </summary>
        public void CalculateNetAmount()
        {
            // The divisor 100 turns a percent into a fraction; the other discount methods use the
            // same local.
            int discountRate = 100;
            PurchaseReturnDetail.GrossAmount = (PurchaseReturnDetail.Quantity ?? decimal.Zero) * (PurchaseReturnDetail.Price ?? decimal.Zero);
            PurchaseReturnDetail.NetAmount = PurchaseReturnDetail.GrossAmount;
            // A missing Discounts list is replaced with an empty one before any count is read, and
            // the discount button is reset to its disabled look with zero height.
            if (PurchaseReturnDetail.Discounts == null)
            {
                IsDiscountButtonEnable = false;
                DiscButtonTextColor = "Black";
                Height = 0;
                PurchaseReturnDetail.Discounts = new ObservableCollection<PurchaseReturnDetailDiscount>();
            }
            if (PurchaseReturnDetail.discountType == "%" && PurchaseReturnDetail.DiscountInPercent > decimal.Zero)
            {
                IsDiscountButtonEnable = true;
                DiscButtonTextColor = "White";
                decimal? discountrate = PurchaseReturnDetail.DiscountInPercent / discountRate;
                PurchaseReturnDetail.NetAmount = PurchaseReturnDetail.GrossAmount - (PurchaseReturnDetail.GrossAmount * (discountrate ?? Decimal.Zero));
                // Stores what is left of 100 after this percent, so 10 % leaves 90.
                TotalDiscountInPercent = discountRate - PurchaseReturnDetail.DiscountInPercent;
                TotalDiscountInAmount = PurchaseReturnDetail.NetAmount;
            }
            else if (PurchaseReturnDetail.discountType == "amt" && PurchaseReturnDetail.DiscountInAmount > decimal.Zero)
            {
                IsDiscountButtonEnable = true;
                DiscButtonTextColor = "White";
                PurchaseReturnDetail.NetAmount = (PurchaseReturnDetail.DiscountInAmount > decimal.Zero) ? Convert.ToDecimal(PurchaseReturnDetail.GrossAmount - PurchaseReturnDetail.DiscountInAmount) : PurchaseReturnDetail.GrossAmount;
                TotalDiscountInAmount = PurchaseReturnDetail.NetAmount;
            }
            else if (PurchaseReturnDetail.discountType == "dp" && PurchaseReturnDetail.DiscountInPrice > decimal.Zero)
            {
                IsDiscountButtonEnable = true;
                DiscButtonTextColor = "White";
                // Price mode treats the entered value as the discounted unit price rather than a
                // reduction: net becomes that price times quantity and the gross amount is not
                // used.
                PurchaseReturnDetail.NetAmount = (PurchaseReturnDetail.DiscountInPrice > decimal.Zero) ? Convert.ToDecimal(PurchaseReturnDetail.DiscountInPrice * (PurchaseReturnDetail.Quantity ?? decimal.Zero)) : PurchaseReturnDetail.GrossAmount;
            }

            // More than one discount switches the form from the single textbox to the discount
            // list.
            if (PurchaseReturnDetail.Discounts.Count > 1)
            {
                IsDiscountListVisible = true;
            }

            if (PurchaseReturnDetail.Discounts != null && PurchaseReturnDetail.Discounts.Count > 0)
            {
                IsDiscountButtonEnable = true;
                DiscButtonTextColor = "White";
                // discountAmt is rebuilt from scratch here, one entry per discount with a positive
                // value; OnDiscountTypeChange sums it later.
                discountAmt = new List<decimal>();

                foreach (PurchaseReturnDetailDiscount discount in PurchaseReturnDetail.Discounts)
                {
                    decimal discountAmount;
                    // Percent discounts are taken from gross, not from a running total: 10 % and 5
                    // % on 100 give 10 and 5, not 10 and 4.5.
                    if (discount.discountType == LorroTix.Enumerations.DiscountType.Percent && discount.DiscountInPercent > decimal.Zero)
                    {

                        decimal? discountrate = discount.DiscountInPercent / discountRate;
                        discountAmount = PurchaseReturnDetail.GrossAmount * (discountrate ?? decimal.Zero);
                        discount.DiscountAmount = discountAmount;
                        discountAmt.Add(discountAmount);
                    }

                    if (discount.discountType == LorroTix.Enumerations.DiscountType.Amount && discount.DiscountInAmount > decimal.Zero)
                    {
                        discountAmount = Convert.ToDecimal(discount.DiscountInAmount);
                        discountAmt.Add(discountAmount);
                    }
                    if (discount.discountType == LorroTix.Enumerations.DiscountType.Price && discount.DiscountInPrice > decimal.Zero)
                    {
                        // A price discount also copies its unit price into the textbox field, and
                        // its amount is that price times quantity.
                        PurchaseReturnDetail.DiscountInPrice = discount.DiscountInPrice;
                        discountAmount = Convert.ToDecimal(discount.DiscountInPrice) * (PurchaseReturnDetail.Quantity ?? decimal.Zero);
                        discount.DiscountAmount = discountAmount;
                        discountAmt.Add(discountAmount);
                    }

                }

                // With 10 % and 5 % in the list this gives 100 - 15 = 85; entries without a
                // percent add nothing to the sum.
                decimal discountPercentage = discountRate - PurchaseReturnDetail.Discounts.Sum(o => o.DiscountInPercent) ?? decimal.Zero;
                TotalDiscountInPercent = discountPercentage;
                // Row height is 40 per discount plus one extra slot of 40: two discounts give 120.
                Height = (PurchaseReturnDetail.Discounts.Count + 1) * 40;
                var totalDiscountAmt = discountAmt.Sum();
                // If any price discount exists, net is its unit price times quantity and the other
                // amounts are not used; otherwise net is gross minus all collected amounts, e.g.
                // 100 - (10 + 5) = 85.
                var priceDiscount = PurchaseReturnDetail.Discounts.Where(x => x.discountType == LorroTix.Enumerations.DiscountType.Price).FirstOrDefault();
                if (priceDiscount != null)
                {
                    PurchaseReturnDetail.NetAmount = Convert.ToDecimal(priceDiscount.DiscountInPrice) * (PurchaseReturnDetail.Quantity ?? decimal.Zero);
                }
                else
                {
                    PurchaseReturnDetail.NetAmount = PurchaseReturnDetail.GrossAmount - totalDiscountAmt;
                    TotalDiscountInAmount = PurchaseReturnDetail.NetAmount;
                }
            }
            // DiscountAmount sums the stored DiscountAmount of each list entry and TaxAmount sums
            // the TaxAmount of each tax row, counting null as zero; a missing list gives zero.
            PurchaseReturnDetail.DiscountAmount = PurchaseReturnDetail.Discounts != null ? PurchaseReturnDetail.Discounts.Sum(d => d.DiscountAmount != null ? d.DiscountAmount.Value : decimal.Zero) : decimal.Zero;
            PurchaseReturnDetail.TaxAmount = PurchaseReturnDetail.Taxes != null ? PurchaseReturnDetail.Taxes.Sum(t => t.TaxAmount != null ? t.TaxAmount.Value : decimal.Zero) : decimal.Zero;
            // A negative net, such as an amount discount of 120 on a gross of 100, is rejected:
            // net goes back to gross, every discount input and the list are cleared, the single
            // textbox is shown again and a toast states the rule.
            if (PurchaseReturnDetail.NetAmount < decimal.Zero)
            {
                PurchaseReturnDetail.NetAmount = PurchaseReturnDetail.GrossAmount;
                PurchaseReturnDetail.DiscountInPercent = decimal.Zero;
                PurchaseReturnDetail.DiscountInAmount = decimal.Zero;
                PurchaseReturnDetail.DiscountInPrice = decimal.Zero;
                PurchaseReturnDetail.Discounts = new ObservableCollection<PurchaseReturnDetailDiscount>();
                IsDiscountListVisible = false;
                IsDiscountBoxVisible = true;
                IsDiscountButtonEnable = false;
                DiscButtonTextColor = "Black";

                _dialogService.ShowToast("Net amount should be greater than or equal to 0.");
            }
        }
        #endregion

        #region Get Discount From Textbox

        /// <summary>
        /// Get Discount From Textbox
        /// </summary>
        public void getDiscountFromTextbox()
        {
            // Turns the value typed in the single discount textbox into an entry of Discounts,
            // tagged with the discount from DiscountList whose IsDefault is set; DiscountList must
            // hold such an entry. A positive percent or amount is added to an empty list; a
            // positive price replaces the whole list. A zero value for the active mode with
            // exactly one entry left removes that entry and resets net to quantity times price.
            int discountRate = 100;

            PurchaseReturnDetailDiscount discount = new PurchaseReturnDetailDiscount();
            // The new entry is linked to this line through its Id before any branch fills in the
            // values.
            discount.PurchaseReturnDetailId = PurchaseReturnDetail.Id;

            if (PurchaseReturnDetail.discountType == "%" && PurchaseReturnDetail.DiscountInPercent > decimal.Zero)
            {
                decimal? discountrate = PurchaseReturnDetail.DiscountInPercent / discountRate;
                discount.DiscountInPercent = PurchaseReturnDetail.DiscountInPercent;
                discount.discountType = LorroTix.Enumerations.DiscountType.Percent;
                discount.Sort = 0;
                // The amount is stored now from the current gross: 10 % of 100 stores 10.
                discount.DiscountAmount = PurchaseReturnDetail.GrossAmount * (discountrate ?? decimal.Zero);
                discount.Discount = DiscountList.Find(x => x.IsDefault);
                discount.DiscountId = discount.Discount.Id;
                discount.DiscountInAmount = null;
                discount.DiscountInPrice = null;
                discount.AppliedOn = DiscountAppliedOn.GrossAmount;
                // Adding to an empty list leaves one entry with the same DiscountId, so the next
                // check replaces it with itself and also sets net. With one entry of another
                // DiscountId the new one is appended instead, and lists of two or more entries are
                // left unchanged.
                if (PurchaseReturnDetail.Discounts.Count == 0)
                {
                    PurchaseReturnDetail.Discounts.Add(discount);
                }
                if (PurchaseReturnDetail.Discounts.Count == 1)
                {
                    if (PurchaseReturnDetail.Discounts.Any(o => o.DiscountId == discount.DiscountId))
                    {
                        PurchaseReturnDetail.Discounts[0] = discount;
                        PurchaseReturnDetail.NetAmount = PurchaseReturnDetail.GrossAmount - (PurchaseReturnDetail.GrossAmount * (discountrate ?? decimal.Zero));
                    }
                    else if (!PurchaseReturnDetail.Discounts.Any(o => o.DiscountId == discount.DiscountId))
                    {
                        PurchaseReturnDetail.Discounts.Add(discount);
                    }
                }
            }
            if (PurchaseReturnDetail.discountType == "amt" && PurchaseReturnDetail.DiscountInAmount > decimal.Zero)
            {
                discount.DiscountInAmount = PurchaseReturnDetail.DiscountInAmount;
                discount.discountType = LorroTix.Enumerations.DiscountType.Amount;
                discount.DiscountAmount = Convert.ToDecimal(PurchaseReturnDetail.DiscountInAmount);
                discount.Sort = 0;
                discount.Discount = DiscountList.Find(x => x.IsDefault);
                discount.DiscountId = discount.Discount.Id;
                discount.DiscountInPercent = null;
                discount.DiscountInPrice = null;
                discount.AppliedOn = DiscountAppliedOn.GrossAmount;
                if (PurchaseReturnDetail.Discounts.Count == 0)
                {
                    PurchaseReturnDetail.Discounts.Add(discount);
                }
                if (PurchaseReturnDetail.Discounts.Count == 1)
                {
                    if (PurchaseReturnDetail.Discounts.Any(o => o.DiscountId == discount.DiscountId))
                    {
                        PurchaseReturnDetail.Discounts[0] = discount;
                        // Example: a gross of 100 and an amount of 15 give a net of 85.
                        PurchaseReturnDetail.NetAmount = (PurchaseReturnDetail.DiscountInAmount > decimal.Zero) ? Convert.ToDecimal(PurchaseReturnDetail.GrossAmount - PurchaseReturnDetail.DiscountInAmount) : PurchaseReturnDetail.GrossAmount;
                    }
                    else if (!PurchaseReturnDetail.Discounts.Any(o => o.DiscountId == discount.DiscountId))
                    {
                        PurchaseReturnDetail.Discounts.Add(discount);
                    }
                }
            }
            // A price discount cannot be combined with others, so the list is cleared before the
            // single price entry is added; its amount is unit price times quantity, e.g. 20 * 4 =
            // 80.
            if (PurchaseReturnDetail.discountType == "dp" && PurchaseReturnDetail.DiscountInPrice > decimal.Zero)
            {
                PurchaseReturnDetail.Discounts.Clear();
                discount.DiscountInPrice = PurchaseReturnDetail.DiscountInPrice;
                discount.discountType = LorroTix.Enumerations.DiscountType.Price;
                discount.DiscountAmount = Convert.ToDecimal(PurchaseReturnDetail.DiscountInPrice) * (PurchaseReturnDetail.Quantity ?? decimal.Zero);
                discount.Sort = 0;
                discount.Discount = DiscountList.Find(x => x.IsDefault);
                discount.DiscountId = discount.Discount.Id;
                discount.DiscountInAmount = null;
                discount.DiscountInPercent = null;
                discount.AppliedOn = DiscountAppliedOn.GrossAmount;
                PurchaseReturnDetail.Discounts.Add(discount);
                PurchaseReturnDetail.NetAmount = (PurchaseReturnDetail.DiscountInPrice > decimal.Zero) ? Convert.ToDecimal(PurchaseReturnDetail.DiscountInPrice * (PurchaseReturnDetail.Quantity ?? decimal.Zero)) : PurchaseReturnDetail.GrossAmount;
            }
            else if (PurchaseReturnDetail.discountType == "%" && PurchaseReturnDetail.DiscountInPercent == decimal.Zero
               && PurchaseReturnDetail.Discounts.Count == 1)
            {
                // Reached when the textbox for the active mode holds zero and one entry remains:
                // that entry is dropped, whatever its type, and the discount button is disabled.
                PurchaseReturnDetailDiscount matchDiscount = PurchaseReturnDetail.Discounts[0];
                PurchaseReturnDetail.Discounts.Remove(matchDiscount);
                IsDiscountButtonEnable = false;
                DiscButtonTextColor = "Black";
                PurchaseReturnDetail.NetAmount = (PurchaseReturnDetail.Quantity ?? decimal.Zero) * (PurchaseReturnDetail.Price ?? decimal.Zero);
            }
            else if (PurchaseReturnDetail.discountType == "amt" && PurchaseReturnDetail.DiscountInAmount == decimal.Zero
             && PurchaseReturnDetail.Discounts.Count == 1)
            {
                PurchaseReturnDetailDiscount matchDiscount = PurchaseReturnDetail.Discounts[0];
                PurchaseReturnDetail.Discounts.Remove(matchDiscount);
                IsDiscountButtonEnable = false;
                DiscButtonTextColor = "Black";
                PurchaseReturnDetail.NetAmount = (PurchaseReturnDetail.Quantity ?? decimal.Zero) * (PurchaseReturnDetail.Price ?? decimal.Zero);
            }
            else if (PurchaseReturnDetail.discountType == "dp" && PurchaseReturnDetail.DiscountInPrice == decimal.Zero
          && PurchaseReturnDetail.Discounts.Count == 1)
            {
                PurchaseReturnDetailDiscount matchDiscount = PurchaseReturnDetail.Discounts[0];
                PurchaseReturnDetail.Discounts.Remove(matchDiscount);
                IsDiscountButtonEnable = false;
                DiscButtonTextColor = "Black";
                PurchaseReturnDetail.NetAmount = (PurchaseReturnDetail.Quantity ?? decimal.Zero) * (PurchaseReturnDetail.Price ?? decimal.Zero);
            }
        }

        #endregion
        #region Product Change Command

        public ICommand ProductChangeCommand => new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(OnProductChange);

        /// <summary>
        /// Resets the line for a newly picked product: quantity 1, prices converted by the exchange
        /// rate, discounts cleared and taxes copied from the product's purchase taxes, then
        /// CalculateNetAmount. An empty value clears the product and zeroes the line instead.
        /// Nothing runs while Flag is 1; InitializeAsync clears Flag only after it has set
        /// SelectedProduct.
        /// </summary>
        private async void OnProductChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            int numQuantity = 1;
            if (Flag == 0)
            {

                if (e.Value != "")
                {
                    if (((Product)e.Value).HasSerialNumber)
                    {
                        this.HasSerial = true;
                    }
                    PurchaseReturnDetail.Quantity = numQuantity;
                    // Prices are converted by dividing by the exchange rate: a purchase price of
                    // 50 with rate 2 becomes 25.
                    PurchaseReturnDetail.Price = (SelectedProduct.PurchasePrice) / (TempExchangeRate);
                    PurchaseReturnDetail.NetAmount = (PurchaseReturnDetail.Quantity ?? decimal.Zero) * (PurchaseReturnDetail.Price ?? decimal.Zero);
                    PurchaseReturnDetail.DiscountInAmount = decimal.Zero;
                    PurchaseReturnDetail.DiscountInPercent = decimal.Zero;
                    // Sale price and MRP use a rate of 1 when none was passed, which leaves them
                    // unchanged.
                    PurchaseReturnDetail.SalePrice = (SelectedProduct.SalePrice) / (this.TempExchangeRate ?? 1);
                    PurchaseReturnDetail.MaximumRetailPrice = (SelectedProduct.MaximumRetailPrice) / (this.TempExchangeRate ?? 1);
                    PurchaseReturnDetail.IsMRPExclusiveTax = SelectedProduct.IsMrpExclusiveTax;
                    // The default warehouse, if there is one, is applied to both the detail and
                    // the selection; the batch lookup below reads WarehouseId.Value, so a
                    // warehouse id must be set by then.
                    if (warehouseList.Any(x => x.IsDefault))
                    {
                        this.purchaseReturnDetail.WarehouseId = warehouseList.Find(x => x.IsDefault).Id;
                        this.purchaseReturnDetail.Warehouse = warehouseList.Find(x => x.IsDefault);
                        this.SelectedWarehouse = this.purchaseReturnDetail.Warehouse;
                    }
                    if (((Product)e.Value).HasBatch)
                    {
                        this.HasBatch = true;
                        ResponseModel<Batch> batch = await this._batchService.GetByProductWarehouse(this.purchaseReturnDetail.WarehouseId.Value, ((Product)e.Value).Id);
                        this.BatchList = batch?.ModelList;
                        if (BatchList != null && BatchList.Count > 0)
                        {
                            // Picks the batch with the earliest expiry that has not yet passed:
                            // with expiry days 1, 5 and 9 and today being day 3 it picks day 5. If
                            // every batch has expired, no batch is selected.
                            this.SelectedBatch = BatchList.OrderBy(o => o.ExpiryDate).Where(a => (a.ExpiryDate >= DateTime.Now)).FirstOrDefault();
                        }
                    }
                    else
                    {
                        this.HasBatch = false;
                    }
                    // DiscountIndexNo "0" and the three Show flags put the discount picker back
                    // into percent mode; DiscountType uses the same mapping of 0 percent, 1
                    // amount, 2 price.
                    this.DiscountIndexNo = "0";
                    this.ShowDiscountRate = true;
                    this.ShowDiscountAmount = false;
                    this.ShowDiscountPrice = false;
                    PurchaseReturnDetail.Taxes = new ObservableCollection<PurchaseReturnDetailTax>();
                    PurchaseReturnDetail.Discounts = new ObservableCollection<PurchaseReturnDetailDiscount>();
                    // Each purchase tax of the product becomes a tax row with a zero amount that
                    // keeps its rate, applied-on value, sort order and sort icon; a product
                    // without taxes gets an empty list.
                    SelectedProduct.PurchaseTaxes = SelectedProduct.PurchaseTaxes ?? new ObservableCollection<ProductPurchaseTax>();
                    foreach (ProductPurchaseTax productTax in SelectedProduct.PurchaseTaxes)
                    {
                        PurchaseReturnDetail.Taxes.Add(new PurchaseReturnDetailTax { TaxId = productTax.TaxId, Tax = productTax.Tax, TaxRate = productTax.Tax?.Rate, TaxAmount = decimal.Zero, SortIcon = productTax.SortIcon, AppliedOn = productTax.AppliedOn, Sort = productTax.Sort });
                    }
                    TaxTitleChange();
                    this.CalculateNetAmount();
                    MySymbol = ((Product)e.Value).Symbol;
                    // FractionalUnit is a static member of the converter, so the setting applies
                    // to every binding that uses that converter, not only to this form.
                    FractionalUnitDecimalConverter.FractionalUnit = ((Product)e.Value).FractionalUnit;
                }
                else
                {
                    // Clearing the product zeroes quantity, price, net and both discount inputs
                    // and empties taxes and discounts, without running CalculateNetAmount.
                    SelectedProduct = null;
                    SelectedBatch = null;
                    BatchList = null;
                    HasBatch = false;
                    HasSerial = false;
                    PurchaseReturnDetail.DiscountInPercent = decimal.Zero;
                    PurchaseReturnDetail.DiscountInAmount = decimal.Zero;
                    PurchaseReturnDetail.Quantity = decimal.Zero;
                    PurchaseReturnDetail.Price = decimal.Zero;
                    PurchaseReturnDetail.NetAmount = decimal.Zero;
                    this.DiscountIndexNo = "0";
                    this.ShowDiscountRate = true;
                    this.ShowDiscountAmount = false;
                    this.ShowDiscountPrice = false;
                    MySymbol = "";
                    PurchaseReturnDetail.Taxes = new ObservableCollection<PurchaseReturnDetailTax>();
                    PurchaseReturnDetail.Discounts = new ObservableCollection<PurchaseReturnDetailDiscount>();
                    FractionalUnitDecimalConverter.FractionalUnit = false;
                }
            }
            // The first event that arrives while Flag is 1 is swallowed and turns the handler on.
            if (Flag == 1)
            {
                Flag = 0;
            }
        }
        #endregion

        #region Product Value Change

        public ICommand ProductValueCommand => new Command<Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs>(OnProductValueChange);

        private async void OnProductValueChange(Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs e)
        {
            // Searches purchasable products with the typed text and replaces ProductList with the
            // results; a null response sets the list to null.
            var warehouse = await _productService.GetProductForPurchase(e?.Value);
            ProductList = warehouse != null ? warehouse.ModelList.ToObservableCollection() : null;
        }
        #endregion

        #region swipe command

        public ICommand SwipeCommand => new Command<Syncfusion.ListView.XForms.SwipingEventArgs>(OnSwipe);

        /// <summary>
        /// Discount rows report their position in the list, which OnDeleteDiscount passes to
        /// ElementAt.
        /// </summary>
        private void OnSwipe(Syncfusion.ListView.XForms.SwipingEventArgs e)
        {
            if (e != null)
            {
                this.ItemIndex = e.ItemIndex;
            }
            else
            {
                this.ItemIndex = -1;
            }
        }
        #endregion

        #region Discount Type Change Command

        public ICommand DiscountTypeChangeCommand => new Command<SelectionChangedEventArgs>(OnDiscountTypeChange);

        /// <summary>
        /// Switching the discount mode zeroes the inputs of the other modes and shows only the
        /// matching field; any value other than "%" or "amt" selects price mode. Like
        /// OnProductChange it is gated, here by Flags.
        /// </summary>
        private void OnDiscountTypeChange(SelectionChangedEventArgs e)
        {
            if (Flags == 0)
            {
                if (e.Value == "%")
                {
                    PurchaseReturnDetail.DiscountInAmount = decimal.Zero;
                    PurchaseReturnDetail.DiscountInPrice = decimal.Zero;
                    ShowDiscountRate = true;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = false;
                }
                else if (e.Value == "amt")
                {
                    PurchaseReturnDetail.DiscountInPercent = decimal.Zero;
                    PurchaseReturnDetail.DiscountInPrice = decimal.Zero;
                    PurchaseReturnDetail.DiscountAmount = decimal.Zero;
                    ShowDiscountRate = false;
                    ShowDiscountAmount = true;
                    ShowDiscountPrice = false;
                }
                else
                {
                    PurchaseReturnDetail.DiscountInPercent = decimal.Zero;
                    PurchaseReturnDetail.DiscountInAmount = decimal.Zero;
                    PurchaseReturnDetail.DiscountAmount = decimal.Zero;
                    ShowDiscountRate = false;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = true;
                }
                // With list discounts present, net is recomputed as quantity times price minus the
                // amounts collected by the last CalculateNetAmount, e.g. 100 - 15 = 85.
                if (PurchaseReturnDetail.Discounts != null && PurchaseReturnDetail.Discounts.Count > 0)
                {
                    decimal pDiscountAmt = discountAmt.Sum();
                    PurchaseReturnDetail.NetAmount = ((PurchaseReturnDetail.Quantity ?? decimal.Zero) * (PurchaseReturnDetail.Price ?? decimal.Zero)) - pDiscountAmt;
                }
                // The mode string is stored last, after the inputs of the other modes were zeroed.
                PurchaseReturnDetail.discountType = (string)e.Value;

            }
            if (Flags == 1)
            {
                Flags = 0;
            }
        }
        #endregion

        #region Cancel Method
        /// <summary>
        /// Goes back without sending anything; values already written into a line passed in for
        /// editing remain on that object.
        /// </summary>
        async void OnCancelPurchaseReturnDetail()
        {
            using (_dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }

        #endregion

        #region Save Method
        /// <summary>
        /// Only a line that passes ValidateProperties is sent. It receives a GUID if it has none,
        /// folds the textbox discount into Discounts, takes its AccountId from the selected
        /// product's SalesAccountId and defaults DiscountAmount to zero, then is broadcast through
        /// MessagingCenter under UpdatePurchaseReturnDetailList.
        /// </summary>
        void OnSavePurchaseReturnDetail()
        {
            IProgressDialog progr = _dialogService.Loading("Loading");
            progr.Show();
            this.IsBusy = true;
            if (PurchaseReturnDetail.ValidateProperties())
            {
                this.IsBusy = false;
                // The GUID is only created when missing, so an edited line keeps its existing one
                // across saves.
                if (!purchaseReturnDetail.PurchaseReturnDetialGUID.HasValue)
                    purchaseReturnDetail.PurchaseReturnDetialGUID = Guid.NewGuid();
                // Runs before sending so that a value typed into the discount textbox is turned
                // into a list entry first.
                this.getDiscountFromTextbox();
                purchaseReturnDetail.AccountId = selectedProduct.SalesAccountId;
                if (!purchaseReturnDetail.DiscountAmount.HasValue)
                {
                    purchaseReturnDetail.DiscountAmount = decimal.Zero;
                }
                MessagingCenter.Send(this, MessagingConstants.UpdatePurchaseReturnDetailList, purchaseReturnDetail);
                progr.Hide();
            }
            else
            {
                progr.Hide();
            }
        }
        #endregion


        #region Tax Group Selection Command

        public ICommand TaxSelectionCommand => new Command<SelectionChangedEventArgs>(OnTaxSelectionChange);

        private async void OnTaxSelectionChange(SelectionChangedEventArgs e)
        {
            // Clearing the tax combo drops the selection; SelectedPurchaseTax stays null until
            // another tax is picked or the popup list is rebuilt.
            if (e.Value == "")
            {
                SelectedPurchaseTax = null;
            }

        }

        #endregion

        #region Applied On Group Selection Command

        public ICommand AppliedOnSelectionCommand => new Command<SelectionChangedEventArgs>(OnAppliedOnSelectionChange);

        private async void OnAppliedOnSelectionChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                // Clearing the applied-on combo drops the selection, so OnAddPurchaseTaxes will
                // show its label until a value is picked.
                SelectedTaxAppliedOn = null;
            }
        }

        #endregion

        #region Add Discount
        public ICommand OnAddDiscountCommand => new Command(OnAddDiscount);

        /// <summary>
        /// Opens the multiple discount page and waits for one reply on AddMultipleDiscount. Each
        /// returned discount becomes a detail discount of percent, amount or price type; a price
        /// discount clears the list and stands alone, while the others are appended or take the
        /// place of an existing price entry. List height, visibility and CalculateNetAmount are
        /// refreshed afterwards.
        /// </summary>
        private async void OnAddDiscount(object obj)
        {
            using (IProgressDialog dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                // The tuple carries a context key, the line Id, gross, quantity, price, the
                // remaining percent and the last net, in this order.
                Tuple<string, int, decimal, decimal?, decimal?, decimal?, decimal?> quantity = new Tuple<string, int, decimal, decimal?, decimal?, decimal?, decimal?>("PurchaseReturnDetail", PurchaseReturnDetail.Id, PurchaseReturnDetail.GrossAmount, PurchaseReturnDetail.Quantity, PurchaseReturnDetail.Price, this.TotalDiscountInPercent, this.TotalDiscountInAmount);

                await _navigationService.NavigateToAsync<MultipleDiscountViewModel>(quantity);
                MessagingCenter.Subscribe<MultipleDiscountViewModel, MultipleDiscount>(this, MessagingConstants.AddMultipleDiscount, async (sender, arg) =>
                {
                    int discountRate = 100;
                    MessagingCenter.Unsubscribe<MultipleDiscountViewModel, MultipleDiscount>(this, MessagingConstants.AddMultipleDiscount);
                    await _navigationService.NavigateBackAsync();
                    if (arg.SelectedDiscounts.Count != 0)
                    {
                        if (arg.SelectedDiscounts.Count > 0)
                        {
                            // Height follows the number of returned discounts: three give (3 + 1)
                            // * 40 = 160.
                            this.Height = (arg.SelectedDiscounts.Count + 1) * 40;
                            foreach (DiscountModel discountModel in arg.SelectedDiscounts)
                            {
                                PurchaseReturnDetailDiscount discount = new PurchaseReturnDetailDiscount();
                                discount.PurchaseReturnDetailId = this.PurchaseReturnDetail.Id;
                                // A model may carry more than one of the three values; later
                                // checks then overwrite the type and amount, and a price value
                                // wins by building a fresh entry.
                                if (discountModel.DiscountInPercent > decimal.Zero)
                                {
                                    discount.DiscountInPercent = discountModel.DiscountInPercent;
                                    discount.discountType = LorroTix.Enumerations.DiscountType.Percent;
                                    decimal? discountrate = discountModel.DiscountInPercent / discountRate;
                                    discount.DiscountAmount = PurchaseReturnDetail.GrossAmount * (discountrate ?? decimal.Zero);
                                    discount.Sort = 0;
                                    discount.Discount = discountModel.Discount;
                                    discount.DiscountId = discountModel.Discount.Id;
                                    discount.DiscountInAmount = null;
                                    discount.DiscountInPrice = null;
                                    discount.AppliedOn = DiscountAppliedOn.GrossAmount;
                                }
                                if (discountModel.DiscountInAmount > decimal.Zero)
                                {
                                    discount.DiscountInAmount = discountModel.DiscountInAmount;
                                    discount.discountType = LorroTix.Enumerations.DiscountType.Amount;
                                    discount.DiscountAmount = Convert.ToDecimal(discountModel.DiscountInAmount);
                                    discount.Sort = 0;
                                    discount.Discount = discountModel.Discount;
                                    discount.DiscountId = discountModel.Discount.Id;
                                    discount.DiscountInPercent = null;
                                    discount.DiscountInPrice = null;
                                    discount.AppliedOn = DiscountAppliedOn.GrossAmount;
                                }
                                if (discountModel.DiscountInPrice > decimal.Zero)
                                {
                                    // A price discount replaces everything: the list is cleared,
                                    // the textbox fields are switched to price mode and a new
                                    // entry is built from scratch.
                                    PurchaseReturnDetail.Discounts.Clear();
                                    PurchaseReturnDetail.DiscountInPercent = decimal.Zero;
                                    PurchaseReturnDetail.DiscountInAmount = decimal.Zero;
                                    PurchaseReturnDetail.DiscountInPrice = discountModel.DiscountInPrice;
                                    PurchaseReturnDetail.discountType = "dp";
                                    discount = new PurchaseReturnDetailDiscount();
                                    discount.PurchaseReturnDetailId = this.PurchaseReturnDetail.Id;
                                    discount.DiscountInPrice = discountModel.DiscountInPrice;
                                    discount.DiscountAmount = Convert.ToDecimal(discountModel.DiscountInPrice) * (PurchaseReturnDetail.Quantity ?? decimal.Zero);
                                    discount.Sort = 0;
                                    discount.discountType = LorroTix.Enumerations.DiscountType.Price;
                                    discount.Discount = discountModel.Discount;
                                    discount.DiscountId = discountModel.Discount.Id;
                                    discount.DiscountInAmount = null;
                                    discount.DiscountInPercent = null;
                                    discount.AppliedOn = DiscountAppliedOn.GrossAmount;
                                    this.IsDiscountBoxVisible = true;
                                    PurchaseReturnDetail.Discounts.Add(discount);
                                }
                                // Non-price discounts first fold the textbox value into the list.
                                // If a price entry is present, position 0 is overwritten with this
                                // discount and the textbox fields and mode are taken from it;
                                // otherwise the discount is appended.
                                if (discountModel.discountType != LorroTix.Enumerations.DiscountType.Price)
                                {
                                    getDiscountFromTextbox();
                                    if (PurchaseReturnDetail.Discounts.Any(x => x.discountType == LorroTix.Enumerations.DiscountType.Price))
                                    {
                                        PurchaseReturnDetail.Discounts[0] = discount;
                                        PurchaseReturnDetail.DiscountInPercent = discount.DiscountInPercent;
                                        PurchaseReturnDetail.DiscountInAmount = discount.DiscountInAmount;
                                        this.DiscountType();
                                    }
                                    else
                                    {
                                        PurchaseReturnDetail.Discounts.Add(discount);
                                    }
                                }

                                // One entry shows the single textbox; two or more show the list
                                // instead.
                                if (PurchaseReturnDetail.Discounts.Count > 0)
                                {
                                    IsDiscountListVisible = false;
                                    IsDiscountBoxVisible = true;
                                    this.DiscountType();
                                }
                                if (PurchaseReturnDetail.Discounts.Count > 1)
                                {
                                    IsDiscountBoxVisible = false;
                                    IsDiscountListVisible = true;
                                }
                            }
                            // Net and totals are recomputed once, after every returned discount
                            // has been applied.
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
        #endregion

        #region Add Purchase Tax
        /// <summary>
        /// Refreshes the add-tax popup: loads the taxes available for purchase, removes those
        /// already on the line so a tax cannot be added twice, selects the first remaining one and
        /// shows the add controls only when one is left. It also reloads the applied-on choices
        /// from the PurchaseTaxAppliedOn enum, selects the first and renumbers the compound taxes.
        /// </summary>
        async Task purchasesTaxList()
        {

            PurchaseReturnDetail.Taxes = PurchaseReturnDetail.Taxes ?? new ObservableCollection<PurchaseReturnDetailTax>();
            var taxList = await _taxService.GetTaxesOutForPurchase();
            ObservableCollection<Tax> valueTaxList = taxList?.ModelList?.ToObservableCollection();

            foreach (PurchaseReturnDetailTax item in PurchaseReturnDetail.Taxes)
            {
                // Filters once per existing row: with taxes 1, 2 and 3 available and tax 2 on the
                // line, the popup offers 1 and 3.
                valueTaxList = valueTaxList.Where(x => !(x.Id == item.TaxId)).ToObservableCollection();
            }
            TaxList = TaxList ?? new ObservableCollection<Tax>();
            this.TaxList = valueTaxList;

            PurchaseReturnDetail.Taxes.OrderBy(e => e.AppliedOn).ThenBy(e => e.Sort).ToObservableCollection();

            SelectedPurchaseTax = null;
            // The selection is reset and then set to the first remaining tax, or to null when none
            // remain.
            SelectedPurchaseTax = this.TaxList.FirstOrDefault();
            ShowAddTaxes = TaxList.Count > 0;
            //Tax Applied On Type
            if (TaxAppliedOnList == null)
            {
                TaxAppliedOnList = new List<EnumItem>();
            }
            TaxAppliedOnList.Clear();
            TaxAppliedOnList = EnumHelper.GetItems<PurchaseTaxAppliedOn>().ToList();
            if (TaxAppliedOnList.Count >= 1)
            {
                SelectedTaxAppliedOn = TaxAppliedOnList.FirstOrDefault();
            }
            ReSortPurchaseTaxCompound();
        }

        public ICommand OnAddPurchaseTaxPopupCommand => new Command(OnAddPurchaseTaxPopup);

        /// <summary>
        /// The command parameter must be the SfPopupLayout to show; the tax list is loaded before
        /// the popup opens so it starts with current choices.
        /// </summary>
        private async void OnAddPurchaseTaxPopup(object obj)
        {
            IProgressDialog dialog = _dialogService.Loading("Loading");
            dialog.Show();
            this.IsBusy = true;
            SfPopupLayout sfPopupLayout = obj as SfPopupLayout;
            TaxesPopupTitle = "Purchase Taxes";
            await purchasesTaxList();
            sfPopupLayout.ClosePopupOnBackButtonPressed = true;
            sfPopupLayout.Show(false);
            dialog.Hide();
            this.IsBusy = false;
        }

        public ICommand AddPurchaseTaxesCommand => new Command(OnAddPurchaseTaxes);

        /// <summary>
        /// Requires both a tax and an applied-on value, showing the matching labels when either is
        /// missing. A valid choice is added with a zero amount; a compound tax is placed after the
        /// existing compound taxes, so with two already present it gets Sort 2. Renumbering and a
        /// reload of the popup list follow, which takes the added tax out of the choices.
        /// </summary>
        private async void OnAddPurchaseTaxes()
        {
            IProgressDialog dialog = _dialogService.Loading("Loading");
            dialog.Show();
            if (this.SelectedPurchaseTax == null)
            {
                this.TaxLabelToggle = true;
            }
            if (this.SelectedTaxAppliedOn == null)
            {
                this.TaxAppliedLabelToggle = true;
            }
            this.IsBusy = true;
            if (this.SelectedPurchaseTax != null && this.SelectedTaxAppliedOn != null)
            {
                this.TaxLabelToggle = false;
                this.TaxAppliedLabelToggle = false;
                PurchaseReturnDetail.Taxes = PurchaseReturnDetail.Taxes ?? new ObservableCollection<PurchaseReturnDetailTax>();

                PurchaseReturnDetail.Taxes.Add(new PurchaseReturnDetailTax
                {
                    TaxId = this.SelectedPurchaseTax.Id,
                    Tax = this.SelectedPurchaseTax,
                    TaxRate = this.SelectedPurchaseTax.Rate,
                    TaxAmount = decimal.Zero,
                    AppliedOn = (PurchaseTaxAppliedOn)this.SelectedTaxAppliedOn.Value,
                    Sort = (PurchaseTaxAppliedOn)this.SelectedTaxAppliedOn.Value == PurchaseTaxAppliedOn.Compound ? PurchaseReturnDetail.Taxes.Count(x => x.AppliedOn == PurchaseTaxAppliedOn.Compound) : 0
                });
                ReSortPurchaseTaxCompound();
                await purchasesTaxList();
            }
            dialog.Hide();
            this.IsBusy = false;
        }
        #endregion

        #region Purchase Tax Delete
        public ICommand PurchaseTaxDeleteCommand => new Command<object>(OnPurchaseTaxDelete);

        /// <summary>
        /// ItemIndex holds the TaxId set by OnPurchaseTaxSwipe, so the row is found by TaxId rather
        /// than by position. After removal the popup list is reloaded, which offers the tax again
        /// and renumbers the compound taxes.
        /// </summary>
        private async void OnPurchaseTaxDelete(object obj)
        {
            if (this.ItemIndex != -1)
            {
                PurchaseReturnDetailTax item = PurchaseReturnDetail.Taxes.SingleOrDefault(x => x.TaxId == this.ItemIndex);
                if (item != null)
                {
                    using (IProgressDialog dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        PurchaseReturnDetail.Taxes.Remove(item);
                        PurchaseReturnDetail.Taxes = PurchaseReturnDetail.Taxes ?? new ObservableCollection<PurchaseReturnDetailTax>();
                        await purchasesTaxList();
                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }
        }
        #endregion

        #region Delete Command

        public ICommand DeleteCommand => new Command<object>(OnDeleteDiscount);

        /// <summary>
        /// ItemIndex is the list position set by OnSwipe. Removing a price discount clears the
        /// whole list. When entries remain, the first one's values are copied into the textbox
        /// fields and its type becomes the active mode; when none remain, the inputs and the button
        /// are reset. CalculateNetAmount then rebuilds the totals.
        /// </summary>
        private void OnDeleteDiscount(object obj)
        {
            if (this.ItemIndex != -1)
            {
                PurchaseReturnDetailDiscount item = PurchaseReturnDetail.Discounts.ElementAt(this.ItemIndex);
                if (item != null)
                {
                    using (IProgressDialog dlg = _dialogService.Loading("Loading"))
                    {

                        dlg.Show();
                        IsBusy = true;
                        PurchaseReturnDetail.Discounts.Remove(item);

                        if (item.discountType == LorroTix.Enumerations.DiscountType.Price)
                        {
                            PurchaseReturnDetail.DiscountInPrice = decimal.Zero;
                            PurchaseReturnDetail.Discounts.Clear();
                        }
                        PurchaseReturnDetail.Discounts = PurchaseReturnDetail.Discounts ?? new ObservableCollection<PurchaseReturnDetailDiscount>();
                        if (PurchaseReturnDetail.Discounts.Count > 0)
                        {
                            Height = this.SetHieghtRequest(PurchaseReturnDetail.Discounts.Count);
                            var discountListFirstRecord = PurchaseReturnDetail.Discounts.ElementAt(0);
                            PurchaseReturnDetail.DiscountInPercent = discountListFirstRecord.DiscountInPercent;
                            PurchaseReturnDetail.DiscountInAmount = discountListFirstRecord.DiscountInAmount;
                            PurchaseReturnDetail.DiscountInPrice = discountListFirstRecord.DiscountInPrice;
                            //to refresh the control
                            if (discountListFirstRecord.discountType == LorroTix.Enumerations.DiscountType.Amount)
                            {
                                PurchaseReturnDetail.discountType = "amt";
                                this.DiscountType();
                            }
                            if (discountListFirstRecord.discountType == LorroTix.Enumerations.DiscountType.Percent)
                            {
                                PurchaseReturnDetail.discountType = "%";
                                this.DiscountType();
                            }
                            if (discountListFirstRecord.discountType == LorroTix.Enumerations.DiscountType.Price)
                            {
                                PurchaseReturnDetail.discountType = "dp";
                                this.DiscountType();
                            }
                        }
                        // A single remaining entry is shown in the textbox rather than in the
                        // list.
                        if (PurchaseReturnDetail.Discounts.Count == 1)
                        {
                            IsDiscountBoxVisible = true;
                            IsDiscountListVisible = false;
                        }
                        if (PurchaseReturnDetail.Discounts.Count == 0)
                        {
                            PurchaseReturnDetail.DiscountInPercent = decimal.Zero;
                            PurchaseReturnDetail.DiscountInAmount = decimal.Zero;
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

        #endregion
        #region Purchase Tax Sort
        public ICommand PurchaseTaxSortCommand => new Command<object>(OnPurchaseTaxSort);

        /// <summary>
        /// Moves a compound tax one step in the calculation order, and only when more than one
        /// compound tax exists. An up icon swaps Sort with the previous compound tax and a down
        /// icon with the next: with A at 0 and B at 1, tapping B gives B 0 and A 1.
        /// ReSortPurchaseTaxCompound then renumbers and resets icons, so the first compound tax
        /// only offers down and the others only up.
        /// </summary>
        private async void OnPurchaseTaxSort(object obj)
        {
            if (this.ItemIndex != -1)
            {
                PurchaseReturnDetailTax sortRecord = PurchaseReturnDetail.Taxes.SingleOrDefault(x => x.TaxId == this.ItemIndex);
                // Rows whose SortIcon is empty or blank are left alone.
                if (sortRecord != null && !string.IsNullOrEmpty(sortRecord.SortIcon) && sortRecord.SortIcon.Trim().Length > 0)
                {
                    if (PurchaseReturnDetail.Taxes.Count(x => x.AppliedOn == PurchaseTaxAppliedOn.Compound) > 1)
                    {
                        if (sortRecord.SortIcon == "sortup.png")
                        {
                            PurchaseReturnDetail.Taxes.FirstOrDefault(t => t.Sort == sortRecord.Sort - 1 && t.AppliedOn == PurchaseTaxAppliedOn.Compound).Sort = sortRecord.Sort;
                            sortRecord.Sort = sortRecord.Sort - 1;
                        }
                        else if (sortRecord.SortIcon == "sortdown.png")
                        {
                            PurchaseReturnDetail.Taxes.FirstOrDefault(t => t.Sort == sortRecord.Sort + 1 && t.AppliedOn == PurchaseTaxAppliedOn.Compound).Sort = sortRecord.Sort;
                            sortRecord.Sort = sortRecord.Sort + 1;
                        }
                        sortRecord.SortIcon = sortRecord.Sort == 0 ? "sortdown.png" : "sortup.png";
                        ReSortPurchaseTaxCompound();
                    }
                }
            }
        }

        /// <summary>
        /// Orders rows by AppliedOn and then Sort, renumbers the compound rows 0, 1, 2 without
        /// gaps, and gives the first a down icon and the rest up icons; sorts of 0, 2 and 5 become
        /// 0, 1 and 2. The reordered list replaces Taxes as a new collection, and the tax button
        /// title is refreshed.
        /// </summary>
        private void ReSortPurchaseTaxCompound()
        {
            ObservableCollection<PurchaseReturnDetailTax> taxList = PurchaseReturnDetail.Taxes.OrderBy(e => e.AppliedOn).ThenBy(e => e.Sort).ToObservableCollection();

            int sortIndex = 0;
            foreach (PurchaseReturnDetailTax tax in taxList.Where(t => t.AppliedOn == PurchaseTaxAppliedOn.Compound).OrderBy(e => e.Sort))
            {
                tax.SortIcon = sortIndex == 0 ? "sortdown.png" : "sortup.png";
                tax.Sort = sortIndex++;
            }
            PurchaseReturnDetail.Taxes = taxList;
            TaxTitleChange();
        }
        #endregion

        #region Purchase Tax Swipe

        public ICommand PurchaseTaxSwipeCommand => new Command<Syncfusion.ListView.XForms.SwipingEventArgs>(OnPurchaseTaxSwipe);

        private async void OnPurchaseTaxSwipe(Syncfusion.ListView.XForms.SwipingEventArgs e)
        {
            if (e != null)
            {
                // Tax rows put their TaxId into ItemIndex instead of a position; the tax delete
                // and sort handlers look rows up by that id.
                this.ItemIndex = ((PurchaseReturnDetailTax)e.ItemData).TaxId;
            }
            else
            {
                this.ItemIndex = -1;
            }
        }
        #endregion

        #region Page Initialize

        /// <summary>
        /// Expects a Tuple holding an existing line, or null for a new one, and an optional
        /// exchange rate. It loads warehouses, products, the enabled detail groups, taxes and
        /// discounts. For an edited line it adopts the passed object itself and restores
        /// selections, serial and batch state and the discount mode before recalculating. Flag and
        /// Flags are cleared only at the end.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            // data must be of this tuple type; any other non-null object makes the cast throw.
            Tuple<PurchaseReturnDetail, decimal?> purchaseReturnDetails = (Tuple<PurchaseReturnDetail, decimal?>)data;
            IProgressDialog dlg = _dialogService.Loading("Loading");
            try
            {
                this.PageTitle = "Add Product Detail";
                TaxTitle = "Add Tax";
                this.TaxButtonColor = "#4cc4ff";
                this.SerialNumberButtonColor = "#fc0f03";
                this.DiscButtonTextColor = "Black";
                this.IsDiscountBoxVisible = true;
                this.IsDiscountButtonEnable = false;
                this.IsDiscountListVisible = false;

                FractionalUnitDecimalConverter.FractionalUnit = false;
                // Warehouses and products are loaded first because both the default warehouse and
                // the edited product are resolved against these lists.
                var warehouses = await _warehouseService.GetWarehouses();
                WarehouseList = warehouses?.ModelList;
                var products = await _productService.GetProductForPurchase(null);
                ProductList = products != null ? products.ModelList.ToObservableCollection() : null;
                if (purchaseReturnDetails?.Item1 == null)
                {
                    // A new line starts in percent discount mode.
                    PurchaseReturnDetail.discountType = "%";
                    this.ShowDiscountRate = true;
                    this.ShowDiscountAmount = false;
                    this.ShowDiscountPrice = false;
                    this.DiscountIndexNo = "0";
                }
                if (purchaseReturnDetails.Item2 != null)
                {
                    TempExchangeRate = purchaseReturnDetails.Item2;
                }
                // Detail groups are fetched only when the matching feature is enabled; the edit
                // path checks the same flags before searching these lists.
                if (this.DetailGroupAEnable)
                {
                    var detailAGroup = await _detailAGroupService.GetAllDetailAGroup();
                    DetailGroupAList = detailAGroup?.ModelList;
                }
                if (this.DetailGroupBEnable)
                {
                    var detailBGroup = await _detailBGroupService.GetAllDetailBGroup();
                    DetailGroupBList = detailBGroup?.ModelList;
                }
                if (this.WarehouseList != null && this.WarehouseList.Count > 0)
                {
                    // The default warehouse is preselected and the picker is shown only when there
                    // is more than one warehouse; the edit path overrides this with the stored
                    // warehouse.
                    this.SelectedWarehouse = this.WarehouseList.Find(x => x.IsDefault);
                    this.ShowWarehouse = this.WarehouseList.Count > 1;
                }
                var taxList = await _taxService.GetTaxesOutForPurchase();
                this.TaxList = taxList?.ModelList?.ToObservableCollection();
                var discountList = await _discountService.GetAllDiscounts();
                DiscountList = discountList?.ModelList;
                if (purchaseReturnDetails?.Item1 != null)
                {
                    this.PageTitle = "Edit Product Detail";
                    // The caller's object itself becomes the form's detail, so the selection
                    // setters write straight into it.
                    PurchaseReturnDetail = purchaseReturnDetails.Item1;
                    HasBatch = false;
                    if (PurchaseReturnDetail?.Product != null && PurchaseReturnDetail.Product.FractionalUnit)
                    {
                        FractionalUnitDecimalConverter.FractionalUnit = PurchaseReturnDetail.Product.FractionalUnit;
                    }
                    if (PurchaseReturnDetail?.Product != null && PurchaseReturnDetail.Product.HasSerialNumber)
                    {
                        HasSerial = true;
                        if (!string.IsNullOrEmpty(PurchaseReturnDetail.SerialNumber))
                        {

                            // Serial state counts as complete when quantity 1 has any serial, or
                            // when the pipe-separated serials match the quantity: "A|B|C" with
                            // quantity 3 splits into 3 parts.
                            if (PurchaseReturnDetail.Quantity == 1 && PurchaseReturnDetail.SerialNumber.Any())
                            {
                                SerialNumberButtonColor = "#2abf95";
                            }
                            if (PurchaseReturnDetail.SerialNumber.IndexOf("|") > 0 && PurchaseReturnDetail.SerialNumber.Split('|').Count() == Convert.ToInt32(PurchaseReturnDetail.Quantity))
                            {
                                SerialNumberButtonColor = "#2abf95";
                            }
                        }
                        else
                        {
                            SerialNumberButtonColor = "#fc0f03";
                        }
                    }
                    if (PurchaseReturnDetail?.Product != null && PurchaseReturnDetail.Product.HasBatch)
                    {
                        HasBatch = true;
                        // Loads batches for the stored warehouse and product, which needs a stored
                        // WarehouseId; the stored BatchId is reselected, or else the first batch
                        // of the product.
                        ResponseModel<Batch> batch = await _batchService.GetByProductWarehouse(purchaseReturnDetail.WarehouseId.Value, PurchaseReturnDetail.Product.Id);
                        this.BatchList = batch?.ModelList;
                        if (BatchList != null && BatchList.Count > 0)
                        {
                            if (PurchaseReturnDetail?.BatchId != null)
                            {
                                this.SelectedBatch = BatchList.Find(a => (a.Id == PurchaseReturnDetail?.BatchId));
                            }
                            else
                            {
                                if (BatchList != null && BatchList.Count > 0)
                                {
                                    this.SelectedBatch = BatchList.FirstOrDefault(a => ((a.ProductId == PurchaseReturnDetail?.ProductId)));
                                }
                            }

                        }
                    }

                    if (PurchaseReturnDetail?.DetailBGroupId != null && this.DetailGroupBEnable)
                    {
                        this.SelectedDetailGroupB = DetailGroupBList.Find(a => (a.Id == PurchaseReturnDetail?.DetailBGroupId));
                    }

                    if (PurchaseReturnDetail?.DetailAGroupId != null && this.DetailGroupAEnable)
                    {
                        this.SelectedDetailGroupA = DetailGroupAList.Find(a => (a.Id == PurchaseReturnDetail?.DetailAGroupId));
                    }
                    // If the product list lacks the edited product it is added, so the selection
                    // below can find it.
                    if (this.ProductList?.Any(a => a.Id == PurchaseReturnDetail.ProductId) == false)
                    {
                        this.ProductList.Add(this.PurchaseReturnDetail.Product);
                    }
                    if (this.WarehouseList != null && this.WarehouseList.Count > 0)
                    {
                        this.SelectedWarehouse = this.warehouseList.Find(a => (a.Id == PurchaseReturnDetail?.WarehouseId));
                        this.ShowWarehouse = this.WarehouseList.Count > 1;
                    }
                    // Selecting the product rewrites ProductId and Product on the detail with the
                    // found entry; any OnProductChange call raised now meets Flag 1 and leaves the
                    // line as it is.
                    this.SelectedProduct = ProductList?.FirstOrDefault(a => (a.Id == PurchaseReturnDetail?.ProductId));
                    this.MySymbol = this.SelectedProduct.Symbol;
                    if (PurchaseReturnDetail?.WarehouseId != null)
                    {
                        // When a WarehouseId is set, the stored Warehouse reference replaces the
                        // one found in WarehouseList.
                        this.SelectedWarehouse = PurchaseReturnDetail?.Warehouse;
                    }
                    if (PurchaseReturnDetail?.Discounts.Count > 1)
                    {
                        this.IsDiscountListVisible = true;
                        IsDiscountBoxVisible = false;
                    }
                    // The first stored discount's values fill the textbox fields and set percent
                    // or amount mode; DiscountType below also switches to price mode when a price
                    // value is present.
                    if (PurchaseReturnDetail.Discounts != null && PurchaseReturnDetail.Discounts.Count > 0)
                    {
                        IsDiscountButtonEnable = true;
                        DiscButtonTextColor = "White";
                        var discountListFirstRecord = PurchaseReturnDetail.Discounts.FirstOrDefault();
                        PurchaseReturnDetail.DiscountInPercent = discountListFirstRecord?.DiscountInPercent;
                        PurchaseReturnDetail.DiscountInAmount = discountListFirstRecord?.DiscountInAmount;
                        PurchaseReturnDetail.DiscountInPrice = discountListFirstRecord?.DiscountInPrice;
                        if (discountListFirstRecord != null && discountListFirstRecord.discountType == LorroTix.Enumerations.DiscountType.Percent)
                        {
                            PurchaseReturnDetail.discountType = "%";
                        }
                        if (discountListFirstRecord?.discountType == LorroTix.Enumerations.DiscountType.Amount)
                        {
                            PurchaseReturnDetail.discountType = "amt";
                        }
                    }
                    this.DiscountType();
                    this.CalculateNetAmount();
                }
                this.TaxTitleChange();
                // Clearing both gates last lets later user changes of product and discount mode
                // run their handlers.
                this.Flag = 0;
                this.Flags = 0;

            }
            finally
            {
                if (dlg != null)
                    dlg.Dispose();
            }
        }
        #endregion
        /// <summary>
        /// Also makes sure Taxes is not null; the button reads Change Tax with one color when any
        /// tax row exists and Add Tax with the other color otherwise.
        /// </summary>
        private void TaxTitleChange()
        {
            PurchaseReturnDetail.Taxes = PurchaseReturnDetail.Taxes ?? new ObservableCollection<PurchaseReturnDetailTax>();
            if (PurchaseReturnDetail.Taxes != null && PurchaseReturnDetail.Taxes.Count > 0)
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

        /// <summary>
        /// Maps the detail's discount values to a picker index and mode: 0 percent, 1 amount, 2
        /// price. With a positive DiscountAmount all three checks run and the last positive one
        /// wins, so price beats amount and amount beats percent. Otherwise price is tried, then
        /// amount, returning at the first positive value, and percent is the fallback.
        /// </summary>
        private void DiscountType()
        {
            if (PurchaseReturnDetail.DiscountAmount > decimal.Zero)

            {
                if (PurchaseReturnDetail.DiscountInPercent > decimal.Zero)

                {
                    DiscountIndexNo = "0";
                    PurchaseReturnDetail.discountType = "%";
                    this.ShowDiscountRate = true;
                    this.ShowDiscountAmount = false;
                    this.ShowDiscountPrice = false;
                }
                if (PurchaseReturnDetail.DiscountInAmount > decimal.Zero)

                {
                    DiscountIndexNo = "1";
                    PurchaseReturnDetail.discountType = "amt";
                    this.ShowDiscountRate = false;
                    this.ShowDiscountAmount = true;
                    this.ShowDiscountPrice = false;
                }
                if (PurchaseReturnDetail.DiscountInPrice > decimal.Zero)

                {
                    DiscountIndexNo = "2";
                    PurchaseReturnDetail.discountType = "dp";
                    this.ShowDiscountRate = false;
                    this.ShowDiscountAmount = false;
                    this.ShowDiscountPrice = true;
                }
            }
            else
            {
                if (PurchaseReturnDetail.DiscountInPrice != null)
                {
                    if (PurchaseReturnDetail.DiscountInPrice > decimal.Zero)

                    {
                        DiscountIndexNo = "2";
                        PurchaseReturnDetail.discountType = "dp";
                        this.ShowDiscountRate = false;
                        this.ShowDiscountAmount = false;
                        this.ShowDiscountPrice = true;
                        return;
                    }
                }
                if (PurchaseReturnDetail.DiscountInAmount != null)
                {
                    if (PurchaseReturnDetail.DiscountInAmount > decimal.Zero)

                    {
                        DiscountIndexNo = "1";
                        PurchaseReturnDetail.discountType = "amt";
                        this.ShowDiscountRate = false;
                        this.ShowDiscountAmount = true;
                        this.ShowDiscountPrice = false;
                        return;
                    }
                }
                DiscountIndexNo = "0";
                this.ShowDiscountRate = true;
                PurchaseReturnDetail.discountType = "%";
            }
        }
    }
}
