/*
 * Backs the form for adding or editing one purchase order line. InitializeAsync receives the line
 * and an exchange rate, loads products, detail groups, taxes and discounts, and fills the bound
 * properties. Product, group and tax pickers write their choices straight into the shared
 * PurchaseOrderDetail, and CalculateNetAmount recomputes gross and net amounts whenever quantity,
 * price or discounts change. Discounts come from the single discount box, which
 * getDiscountFromTextbox turns into list entries, or from the multiple-discount page through a
 * MessagingCenter reply. Purchase taxes are added, removed and reordered through a popup, and
 * saving validates the line and publishes it with MessagingCenter.
 */
using Acr.UserDialogs;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.PopupLayout;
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
using SelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;

namespace LorroTix.ViewModels
{
    class PurchaseOrderDetailFormViewModel : ViewModelBase
    {
        /// <summary>
        /// Lookup services. Detail groups and discounts are fetched only in InitializeAsync.
        /// Products are fetched again on each autocomplete search, and taxes again whenever the tax
        /// popup list is refreshed.
        /// </summary>
        private readonly IProjectService _projectService;
        private readonly IDetailAGroupService _detailAGroupService;
        private readonly IDetailBGroupService _detailBGroupService;
        private readonly IProductService _productService;
        private readonly ITaxesService _taxService;
        private readonly IDiscountService _discountService;
        /// <summary>
        /// Filled only when DetailGroupBEnable is true; otherwise it stays null and the edit path
        /// skips its lookup.
        /// </summary>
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
                // The setter copies the choice into PurchaseOrderDetail, both the id (null when
                // cleared) and the object, so the saved line carries the group without a separate
                // copy step. PurchaseOrderDetail is never null here because the constructor
                // creates one before any binding can set this.
                SetProperty(ref selectedDetailGroupB, value);

                PurchaseOrderDetail.DetailBGroupId = selectedDetailGroupB?.Id;
                PurchaseOrderDetail.DetailBGroup = selectedDetailGroupB;
            }
        }
        /// <summary>
        /// The single line being edited. Every picker, discount and tax handler reads and writes
        /// this instance, and save publishes it as it is. InitializeAsync replaces it with the
        /// caller's line when editing.
        /// </summary>
        private PurchaseOrderDetail purchaseOrderDetail;
        public PurchaseOrderDetail PurchaseOrderDetail
        {
            get { return purchaseOrderDetail; }
            set { SetProperty(ref purchaseOrderDetail, value); }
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
                // Mirrors the chosen group into the line in the same way as SelectedDetailGroupB;
                // a cleared choice stores a null id.
                SetProperty(ref selectedDetailGroupA, value); ;
                PurchaseOrderDetail.DetailAGroupId = selectedDetailGroupA?.Id;
                PurchaseOrderDetail.DetailAGroup = selectedDetailGroupA;
            }
        }

        /// <summary>
        /// Taxes offered in the tax popup. purchasesTaxList rebuilds it without the taxes already
        /// on the line.
        /// </summary>
        private ObservableCollection<Tax> taxList;
        public ObservableCollection<Tax> TaxList
        {
            get => taxList;
            set => SetProperty(ref taxList, value);
        }

        private Tax selectedTax;
        public Tax SelectedTax
        {
            get => selectedTax;
            set => SetProperty(ref selectedTax, value);
        }

        /// <summary>
        /// All discounts from the discount service. getDiscountFromTextbox takes the entry marked
        /// IsDefault from this list as the discount behind the single discount box.
        /// </summary>
        private List<Discount> discountList;
        public List<Discount> DiscountList
        {
            get { return discountList; }
            set
            {
                SetProperty(ref discountList, value);
            }
        }

        /// <summary>
        /// Choices built from the PurchaseTaxAppliedOn enum each time purchasesTaxList runs; the
        /// first one is preselected.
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
                // A non-null choice hides the validation label that OnAddPurchaseTaxes shows when
                // nothing was picked.
                SetProperty(ref selectedTaxAppliedOn, value);
                if (selectedTaxAppliedOn != null)
                {
                    TaxAppliedLabelToggle = false;
                }
            }
        }

        private ObservableCollection<Tax> purchaseTaxList;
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
                // A non-null tax hides the missing-tax label raised by OnAddPurchaseTaxes.
                SetProperty(ref selectedPurchaseTax, value);
                if (selectedPurchaseTax != null)
                {
                    TaxLabelToggle = false;
                }
            }
        }

        /// <summary>
        /// Index of the discount type picker as a string: "0" for percent, "1" for amount, "2" for
        /// per-unit price. These match the discountType codes "%", "amt" and "dp" that DiscountType
        /// sets together with it.
        /// </summary>
        private string _DiscountIndexNo;

        public string DiscountIndexNo
        {
            get { return _DiscountIndexNo; }
            set { SetProperty(ref _DiscountIndexNo, value); }
        }

        /// <summary>
        /// Replaced wholesale on every autocomplete search and at load. The edit path adds the
        /// line's own product when the loaded list lacks it.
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
            set
            {
                // Clearing the product stores 0 as ProductId rather than null; the product object
                // is mirrored as well.
                SetProperty(ref selectedProduct, value);
                PurchaseOrderDetail.ProductId = selectedProduct != null ? selectedProduct.Id : 0;
                PurchaseOrderDetail.Product = selectedProduct;
            }
        }

        /// <summary>
        /// Per-entry discount amounts, rebuilt by CalculateNetAmount whenever the line has list
        /// entries. OnDiscountTypeChange subtracts their sum from quantity × price.
        /// </summary>
        private List<Decimal> _discountAmt;
        public List<Decimal> discountAmt
        {
            get => _discountAmt;
            set => SetProperty(ref _discountAmt, value);
        }

        /// <summary>
        /// Share left after percent discounts, e.g. a single 10 percent discount gives 90. It is
        /// passed to the multiple-discount page together with TotalDiscountInAmount.
        /// </summary>
        private decimal? totalDiscountInPercent;

        public decimal? TotalDiscountInPercent
        {
            get => totalDiscountInPercent;
            set => SetProperty(ref totalDiscountInPercent, value);
        }

        /// <summary>
        /// Net amount left after discounts, set by CalculateNetAmount and passed to the
        /// multiple-discount page.
        /// </summary>
        private decimal? totalDiscountInAmount;

        public decimal? TotalDiscountInAmount
        {
            get => totalDiscountInAmount;
            set => SetProperty(ref totalDiscountInAmount, value);
        }

        /// <summary>
        /// Exchange rate from InitializeAsync. Product prices are divided by it when a product is
        /// picked, so with a rate of 4 a purchase price of 100 becomes 25. Null leaves prices as
        /// they are.
        /// </summary>
        private decimal ? _TempExchangeRate;

        public decimal ? TempExchangeRate
        {
            get { return _TempExchangeRate; }
            set { SetProperty(ref _TempExchangeRate, value); }
        }


        /// <summary>
        /// Shared by the swipe handlers and the delete and sort commands. OnSwipe stores a row
        /// position in the discount list, OnPurchaseTaxSwipe stores a TaxId, and -1 means nothing
        /// is swiped. The tax commands compare it with TaxId while OnDeleteDiscount uses it as an
        /// index, so each command works only after a swipe on its own list.
        /// </summary>
        public int ItemIndex { get; set; }
        /// <summary>
        /// Flag and Flags start at 1. While Flag is 1, OnProductChange ignores its event and only
        /// sets Flag to 0; Flags does the same for OnDiscountTypeChange. InitializeAsync sets both
        /// to 0 once loading ends, and from then on every event is handled.
        /// </summary>
        public int Flag { get; set; } = 1;
        public int Flags { get; set; } = 1;
        /// <summary>
        /// Creates an empty PurchaseOrderDetail before anything else because the selection setters
        /// write into it. InitializeAsync later swaps in the caller's line when editing.
        /// </summary>
        public PurchaseOrderDetailFormViewModel(IConnectionService connectionService,
                                         INavigationService navigationService,
                                         IDialogService dialogService,
                                          ISettingsService settingService,
                                         IProjectService projectService,
                                         IDetailAGroupService detailAGroupService,
                                         IDetailBGroupService detailBGroupService,
                                         IDiscountService discountService,
                                         IProductService productService,
                                         ITaxesService taxService
                                         ) : base(connectionService, navigationService, dialogService, settingService)
        {
            PurchaseOrderDetail = new PurchaseOrderDetail();
            _projectService = projectService;
            _detailAGroupService = detailAGroupService;
            _detailBGroupService = detailBGroupService;
            _taxService = taxService;
            _productService = productService;
            _discountService = discountService;
        }
        /// <summary>
        /// Each command property builds a new Command on every read. The handlers keep their state
        /// only in the view model's fields.
        /// </summary>
        public ICommand SaveCommand => new Command(OnSavePurchaseOrderDetail);
        public ICommand CancelCommand => new Command(OnCancelPurchaseOrderDetail);
        public ICommand TaxChangeCommand => new Command<SelectionChangedEventArgs>(OnTaxChange);
        public ICommand DetailAGroupChangeCommand => new Command<SelectionChangedEventArgs>(OnDetailAGroupChange);
        public ICommand DetailBGroupChangeCommand => new Command<SelectionChangedEventArgs>(OnDetailBGroupChange);
        /// <summary>
        /// The product autocomplete raises its own SelectionChangedEventArgs type, distinct from
        /// the combo box type aliased among the usings.
        /// </summary>
        public ICommand ProductChangeCommand => new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(OnProductChange);

        public ICommand ProductValueCommand => new Command<Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs>(OnProductValueChange);

        /// <summary>
        /// Runs on each text change of the product autocomplete. The typed text goes to the service
        /// as the search term, and the result replaces ProductList, or null when the service
        /// returns nothing. Because it is async void, overlapping searches may finish in any order
        /// and the last to finish wins.
        /// </summary>
        private async void OnProductValueChange(Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs e)
        {
            var productResponse = await _productService.GetProductForPurchase(e?.Value);
            ProductList = productResponse != null ? productResponse.ModelList.ToObservableCollection() : null;
        }

        /// <summary>
        /// Fills the line from the picked product, or clears it when the selection is emptied. It
        /// reads SelectedProduct, so the binding must already have updated that property when this
        /// command runs.
        /// </summary>
        private void OnProductChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            int defaultQuantity = 1;
            if (Flag == 0)
            {
                if (e.Value != "")
                {
                    // Picking a product starts the line at quantity 1 and replaces any earlier
                    // taxes and discounts with fresh, empty collections.
                    PurchaseOrderDetail.Quantity = defaultQuantity;

                    // Prices are converted by the exchange rate; when there is no rate they are
                    // divided by 1.
                    PurchaseOrderDetail.Price = SelectedProduct.PurchasePrice / (TempExchangeRate != null ? TempExchangeRate : 1);
                    PurchaseOrderDetail.SalePrice = SelectedProduct.SalePrice / (TempExchangeRate != null ? TempExchangeRate : 1);
                    PurchaseOrderDetail.MaximumRetailPrice = SelectedProduct.MaximumRetailPrice / (TempExchangeRate != null ? TempExchangeRate.Value : 1);
                    PurchaseOrderDetail.IsMRPExclusiveTax = SelectedProduct.IsMrpExclusiveTax;
                    PurchaseOrderDetail.Taxes = new ObservableCollection<PurchaseOrderDetailTax>();
                    PurchaseOrderDetail.Discounts = new ObservableCollection<PurchaseOrderDetailDiscount>();
                    // The product's purchase taxes are copied onto the line with TaxAmount 0,
                    // keeping their AppliedOn, Sort and SortIcon.
                    SelectedProduct.PurchaseTaxes = SelectedProduct.PurchaseTaxes ?? new ObservableCollection<ProductPurchaseTax>();
                    foreach (var tax in SelectedProduct.PurchaseTaxes)
                    {
                        PurchaseOrderDetail.Taxes.Add(new PurchaseOrderDetailTax { TaxId = tax.TaxId, Tax = tax.Tax, TaxRate = tax.Tax?.Rate, TaxAmount = 0, SortIcon = tax.SortIcon, AppliedOn = tax.AppliedOn, Sort = tax.Sort });
                    }

                    // Updates the tax button and recomputes amounts. Gross becomes 1 × the
                    // converted purchase price, and with no discounts net equals gross.
                    TaxTitleChange();
                    CalculateNetAmount();
                    MySymbol = ((Product)e.Value).Symbol;
                    // FractionalUnit is set on the converter type itself, so it affects every
                    // binding that uses FractionalUnitDecimalConverter.
                    FractionalUnitDecimalConverter.FractionalUnit = ((Product)e.Value).FractionalUnit;
                }
                else
                {
                    // An empty selection resets every amount, puts the discount box back in
                    // percent mode, clears the currency symbol and turns the converter's
                    // fractional-unit setting off.
                    SelectedProduct = null;
                    PurchaseOrderDetail.DiscountInPercent = 0;
                    PurchaseOrderDetail.DiscountInAmount = 0;
                    PurchaseOrderDetail.DiscountInPrice = 0;
                    PurchaseOrderDetail.Quantity = 0;
                    PurchaseOrderDetail.Price = 0;
                    PurchaseOrderDetail.NetAmount = 0;
                    SelectedTax = null;
                    DiscountIndexNo = "0";
                    PurchaseOrderDetail.discountType = "%";
                    ShowDiscountRate = true;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = false;
                    MySymbol = "";
                    PurchaseOrderDetail.SalePrice = 0;
                    PurchaseOrderDetail.MaximumRetailPrice = 0;
                    PurchaseOrderDetail.IsMRPExclusiveTax = false;
                    PurchaseOrderDetail.Taxes = new ObservableCollection<PurchaseOrderDetailTax>();
                    PurchaseOrderDetail.Discounts = new ObservableCollection<PurchaseOrderDetailDiscount>();
                    FractionalUnitDecimalConverter.FractionalUnit = false;
                }
            }
            // Only the first event after construction reaches this while Flag is 1.
            if (Flag == 1)
            {
                Flag = 0;
            }
        }

        /// <summary>
        /// Entry edits only recompute amounts. Within this class the discount box becomes a list
        /// entry only when saving or when the multiple-discount page replies.
        /// </summary>
        public ICommand EntryChangeCommand => new Command(CalculateNetAmount);

        /// <summary>
        /// Recomputes GrossAmount, NetAmount, DiscountAmount and TaxAmount of the line from
        /// quantity, price, the discount box and the discount list, and updates the discount button
        /// and list state. A missing quantity or price counts as 0.
        /// </summary>
        public void CalculateNetAmount()
        {
            int percentBase = 100;
            // Example: quantity 2 and price 50 give gross 100, which is also the net until a
            // discount applies.
            PurchaseOrderDetail.GrossAmount = (PurchaseOrderDetail.Quantity ?? 0) * (PurchaseOrderDetail.Price ?? 0);
            PurchaseOrderDetail.NetAmount = PurchaseOrderDetail.GrossAmount;
            // A null discount list is replaced with an empty one and the discount button is turned
            // off. The later steps read Discounts.Count and need a list.
            if (PurchaseOrderDetail.Discounts == null)
            {

                IsDiscountButtonEnable = false;
                DiscButtonTextColor = "Black";
                Height = 0;
                PurchaseOrderDetail.Discounts = new ObservableCollection<PurchaseOrderDetailDiscount>();
            }

            // The discount box value applies first, according to the selected mode, and a positive
            // value enables the discount button. With gross 100 and 10 percent, net is 100 − 100 ×
            // 0.1 = 90, and TotalDiscountInPercent and TotalDiscountInAmount both become 90.
            if (PurchaseOrderDetail.discountType == "%")
            {
                if (PurchaseOrderDetail.DiscountInPercent > 0)
                {
                    IsDiscountButtonEnable = true;
                    DiscButtonTextColor = "White";
                    var discountPercent = (PurchaseOrderDetail.DiscountInPercent / percentBase);
                    PurchaseOrderDetail.NetAmount = (PurchaseOrderDetail.GrossAmount - (PurchaseOrderDetail.GrossAmount * (discountPercent.HasValue ? discountPercent.Value : 0)));
                    TotalDiscountInPercent = percentBase - PurchaseOrderDetail.DiscountInPercent;
                    TotalDiscountInAmount = PurchaseOrderDetail.NetAmount;
                }
            }

            // Amount mode subtracts a flat value: gross 100 with 15 off gives net 85.
            if (PurchaseOrderDetail.discountType == "amt")
            {
                if (PurchaseOrderDetail.DiscountInAmount > 0)
                {
                    IsDiscountButtonEnable = true;
                    DiscButtonTextColor = "White";
                    PurchaseOrderDetail.NetAmount = PurchaseOrderDetail.DiscountInAmount > 0 ? Convert.ToDecimal(PurchaseOrderDetail.GrossAmount - PurchaseOrderDetail.DiscountInAmount) : PurchaseOrderDetail.GrossAmount;
                    TotalDiscountInAmount = PurchaseOrderDetail.NetAmount;

                }
            }

            // Price mode replaces the unit price. A discounted price of 40 with quantity 2 gives
            // net 80, whatever the gross. TotalDiscountInAmount is left unchanged here.
            if (PurchaseOrderDetail.discountType == "dp")
            {
                if (PurchaseOrderDetail.DiscountInPrice > 0)
                {
                    IsDiscountButtonEnable = true;
                    DiscButtonTextColor = "White";
                    PurchaseOrderDetail.NetAmount = PurchaseOrderDetail.DiscountInPrice > 0 ? Convert.ToDecimal(PurchaseOrderDetail.DiscountInPrice) * (PurchaseOrderDetail.Quantity ?? 0) : PurchaseOrderDetail.GrossAmount;
                }

            }

            // More than one entry switches the view to the discount list; this check never turns
            // the list off.
            if (PurchaseOrderDetail.Discounts.Count > 1)
            {
                IsDiscountListVisible = true;
            }
            // When list entries exist they override the box result. Each entry's amount is
            // recomputed from the current gross or quantity and collected in discountAmt.
            if (PurchaseOrderDetail.Discounts != null && PurchaseOrderDetail.Discounts.Count > 0)
            {
                IsDiscountButtonEnable = true;
                DiscButtonTextColor = "White";
                discountAmt = new List<decimal>();
                foreach (var discount in PurchaseOrderDetail.Discounts)
                {
                    // For percent entries, 10 percent of gross 100 stores DiscountAmount 10.
                    if (discount.discountType == Enumerations.DiscountType.Percent)
                    {
                        if (discount.DiscountInPercent > 0)
                        {
                            var discValue = (discount.DiscountInPercent / percentBase);
                            var discount1 = (PurchaseOrderDetail.GrossAmount * (discValue.HasValue ? discValue.Value : 0));
                            discount.DiscountAmount = discount1;
                            discountAmt.Add(discount1);

                        }
                    }

                    // Amount entries add their flat value to discountAmt; their DiscountAmount
                    // keeps the value set when the entry was built.
                    if (discount.discountType == Enumerations.DiscountType.Amount)
                    {
                        if (discount.DiscountInAmount > 0)
                        {
                            var discount1 = Convert.ToDecimal(discount.DiscountInAmount);
                            discountAmt.Add(discount1);

                        }
                    }

                    // A price entry also copies its price into the box field. Quantity 2 at price
                    // 40 gives DiscountAmount 80.
                    if (discount.discountType == Enumerations.DiscountType.Price)
                    {
                        if (discount.DiscountInPrice > 0)
                        {
                            PurchaseOrderDetail.DiscountInPrice = discount.DiscountInPrice;
                            var discount1 = Convert.ToDecimal(discount.DiscountInPrice) * (PurchaseOrderDetail.Quantity ?? 0);
                            discount.DiscountAmount = discount1;
                            discountAmt.Add(discount1);

                        }
                    }

                }

                // Sum skips entries whose DiscountInPercent is null, so entries of 10 and 5
                // percent plus one amount entry give 100 − 15 = 85.
                TotalDiscountInPercent = percentBase - PurchaseOrderDetail.Discounts.Sum(o => o.DiscountInPercent);
                // Each entry gets 40 units of height, plus one extra row: two entries give 120.
                Height = (PurchaseOrderDetail.Discounts.Count + 1) * 40;
                var amt = discountAmt.Sum();
                // If any price entry exists, net is that entry's price × quantity. Otherwise net
                // is gross minus the sum of all entry amounts, e.g. 100 − (10 + 15) = 75.
                var val = (PurchaseOrderDetail.Discounts.Where(x => x.discountType == Enumerations.DiscountType.Price)).FirstOrDefault();
                if (val != null)
                {
                    PurchaseOrderDetail.NetAmount = Convert.ToDecimal(val.DiscountInPrice) * (PurchaseOrderDetail.Quantity ?? 0);
                }
                else
                {
                    PurchaseOrderDetail.NetAmount = PurchaseOrderDetail.GrossAmount - amt;
                    TotalDiscountInAmount = PurchaseOrderDetail.NetAmount;
                }

            }
            // Line totals: DiscountAmount sums the stored entry amounts and TaxAmount sums the
            // taxes' TaxAmount, with null treated as 0.
            PurchaseOrderDetail.DiscountAmount = PurchaseOrderDetail.Discounts != null ? PurchaseOrderDetail.Discounts.Sum(d => d.DiscountAmount ?? 0) : 0;
            PurchaseOrderDetail.TaxAmount = PurchaseOrderDetail.Taxes != null ? PurchaseOrderDetail.Taxes.Sum(t => t.TaxAmount ?? 0) : 0;

            // A negative net, such as a flat 120 off gross 100, drops every discount, restores net
            // to gross, resets the discount controls and shows a toast.
            if (PurchaseOrderDetail.NetAmount < 0)
            {
                PurchaseOrderDetail.NetAmount = PurchaseOrderDetail.GrossAmount;
                PurchaseOrderDetail.DiscountInPercent = 0;
                PurchaseOrderDetail.DiscountInAmount = 0;
                PurchaseOrderDetail.DiscountInPrice = 0;
                PurchaseOrderDetail.Discounts = new ObservableCollection<PurchaseOrderDetailDiscount>();
                IsDiscountListVisible = false;
                IsDiscountBoxVisible = true;
                IsDiscountButtonEnable = false;
                DiscButtonTextColor = "Black";
                _dialogService.ShowToast("Net amount should be greater than or equal to 0.");
            }
        }

        /// <summary>
        /// Turns the value typed in the discount box into an entry of
        /// PurchaseOrderDetail.Discounts, or removes the single entry when the value was cleared to
        /// 0. Each entry uses the IsDefault discount from DiscountList and reads its Id directly,
        /// so that list must be loaded and contain such an entry before a positive value is
        /// processed.
        /// </summary>
        public void getDiscountFromTextbox()
        {
            int percentBase = 100;
            var discount1 = new PurchaseOrderDetailDiscount();
            discount1.PurchaseOrderDetailId = PurchaseOrderDetail.Id;
            if (PurchaseOrderDetail.discountType == "%")
            {
                if (PurchaseOrderDetail.DiscountInPercent > 0)
                {
                    var discountPercent = (PurchaseOrderDetail.DiscountInPercent / percentBase);
                    discount1.DiscountInPercent = PurchaseOrderDetail.DiscountInPercent;
                    discount1.discountType = Enumerations.DiscountType.Percent;
                    discount1.Sort = 0;
                    discount1.DiscountAmount = PurchaseOrderDetail.GrossAmount * (discountPercent.HasValue ? discountPercent.Value : 0);
                    discount1.Discount = DiscountList.Find(x => x.IsDefault == true);
                    discount1.DiscountId = discount1.Discount.Id;
                    discount1.DiscountInAmount = null;
                    discount1.DiscountInPrice = null;
                    discount1.AppliedOn = DiscountAppliedOn.GrossAmount;
                    // With an empty list the entry is added. The list then has one entry with the
                    // same DiscountId, so the next check also runs, replaces that entry with
                    // itself and sets net: gross 100 at 10 percent gives 90.
                    if (PurchaseOrderDetail.Discounts.Count == 0)
                    {
                        PurchaseOrderDetail.Discounts.Add(discount1);
                    }
                    // With exactly one entry, a matching DiscountId replaces it, and a different
                    // discount is appended next to it. With two or more entries nothing changes.
                    if (PurchaseOrderDetail.Discounts.Count == 1)
                    {
                        if (PurchaseOrderDetail.Discounts.Any(o => o.DiscountId == discount1.DiscountId))
                        {
                            PurchaseOrderDetail.Discounts[0] = discount1;
                            PurchaseOrderDetail.NetAmount = (PurchaseOrderDetail.GrossAmount - (PurchaseOrderDetail.GrossAmount * (discountPercent.HasValue ? discountPercent.Value : 0)));
                        }
                        if (PurchaseOrderDetail.Discounts.Any(o => o.DiscountId == discount1.DiscountId) == false)
                        {
                            PurchaseOrderDetail.Discounts.Add(discount1);
                        }
                    }

                }
            }

            // Follows the same add-or-replace rule as percent mode; net is gross minus the flat
            // value, 100 − 15 = 85.
            if (PurchaseOrderDetail.discountType == "amt")
            {
                if (PurchaseOrderDetail.DiscountInAmount > 0)
                {
                    discount1.DiscountInAmount = PurchaseOrderDetail.DiscountInAmount;
                    discount1.discountType = Enumerations.DiscountType.Amount;
                    discount1.DiscountAmount = Convert.ToDecimal(PurchaseOrderDetail.DiscountInAmount);
                    discount1.Sort = 0;
                    discount1.Discount = DiscountList.Find(x => x.IsDefault == true);
                    discount1.DiscountId = discount1.Discount.Id;
                    discount1.DiscountInPercent = null;
                    discount1.DiscountInPrice = null;
                    discount1.AppliedOn = DiscountAppliedOn.GrossAmount;
                    if (PurchaseOrderDetail.Discounts.Count == 0)
                    {
                        PurchaseOrderDetail.Discounts.Add(discount1);
                    };
                    if (PurchaseOrderDetail.Discounts.Count == 1)
                    {
                        if (PurchaseOrderDetail.Discounts.Any(o => o.DiscountId == discount1.DiscountId))
                        {
                            PurchaseOrderDetail.Discounts[0] = discount1;
                            PurchaseOrderDetail.NetAmount = PurchaseOrderDetail.DiscountInAmount > 0 ? Convert.ToDecimal(PurchaseOrderDetail.GrossAmount - PurchaseOrderDetail.DiscountInAmount) : PurchaseOrderDetail.GrossAmount;
                        }
                        if (PurchaseOrderDetail.Discounts.Any(o => o.DiscountId == discount1.DiscountId) == false)
                        {
                            PurchaseOrderDetail.Discounts.Add(discount1);
                        }
                    }
                }
            }

            // Price mode always clears the list first, so the price entry ends up alone. Net
            // becomes price × quantity, 40 × 2 = 80.
            if (PurchaseOrderDetail.discountType == "dp")
            {
                if (PurchaseOrderDetail.DiscountInPrice > 0)
                {
                    PurchaseOrderDetail.Discounts.Clear();
                    discount1.DiscountInPrice = PurchaseOrderDetail.DiscountInPrice;
                    discount1.discountType = Enumerations.DiscountType.Price;
                    discount1.DiscountAmount = (Convert.ToDecimal(PurchaseOrderDetail.DiscountInPrice) * (PurchaseOrderDetail.Quantity ?? 0));
                    discount1.Sort = 0;
                    discount1.Discount = DiscountList.Find(x => x.IsDefault == true);
                    discount1.DiscountId = discount1.Discount.Id;
                    discount1.DiscountInAmount = null;
                    discount1.DiscountInPercent = null;
                    discount1.AppliedOn = DiscountAppliedOn.GrossAmount;
                    PurchaseOrderDetail.Discounts.Add(discount1);
                    PurchaseOrderDetail.NetAmount = PurchaseOrderDetail.DiscountInPrice > 0 ? Convert.ToDecimal(PurchaseOrderDetail.DiscountInPrice) * (PurchaseOrderDetail.Quantity ?? 0) : PurchaseOrderDetail.GrossAmount;
                }

            }

            // A box cleared to 0 removes the list's only entry and resets net to quantity × price.
            // With several entries the list is left as it is.
            if (PurchaseOrderDetail.discountType == "%")
            {
                if (PurchaseOrderDetail.DiscountInPercent == 0 && PurchaseOrderDetail.Discounts.Count == 1)
                {
                    var itemToRemove = PurchaseOrderDetail.Discounts[0];
                    PurchaseOrderDetail.Discounts.Remove(itemToRemove);
                    IsDiscountButtonEnable = false;
                    DiscButtonTextColor = "Black";
                    PurchaseOrderDetail.NetAmount = (PurchaseOrderDetail.Quantity ?? 0) * (PurchaseOrderDetail.Price ?? 0);
                }
            }
            if (PurchaseOrderDetail.discountType == "amt")
            {
                if (PurchaseOrderDetail.DiscountInAmount == 0 && PurchaseOrderDetail.Discounts.Count == 1)
                {
                    var itemToRemove = PurchaseOrderDetail.Discounts[0];
                    PurchaseOrderDetail.Discounts.Remove(itemToRemove);
                    IsDiscountButtonEnable = false;
                    DiscButtonTextColor = "Black";
                    PurchaseOrderDetail.NetAmount = (PurchaseOrderDetail.Quantity ?? 0) * (PurchaseOrderDetail.Price ?? 0);
                }
            }
            if (PurchaseOrderDetail.discountType == "dp")
            {
                if (PurchaseOrderDetail.DiscountInPrice == 0 && PurchaseOrderDetail.Discounts.Count == 1)
                {
                    var itemToRemove = PurchaseOrderDetail.Discounts[0];
                    PurchaseOrderDetail.Discounts.Remove(itemToRemove);
                    IsDiscountButtonEnable = false;
                    DiscButtonTextColor = "Black";
                    PurchaseOrderDetail.NetAmount = (PurchaseOrderDetail.Quantity ?? 0) * (PurchaseOrderDetail.Price ?? 0);
                }
            }
        }

        public ICommand DiscountTypeChangeCommand => new Command<SelectionChangedEventArgs>(OnDiscountTypeChange);
        /// <summary>
        /// Switches the discount box between percent, amount and per-unit price. The other modes'
        /// box values are zeroed and only the matching input is shown. Any value other than "%" or
        /// "amt" is treated as price mode. The event is ignored while Flags is still 1.
        /// </summary>
        private void OnDiscountTypeChange(SelectionChangedEventArgs e)
        {
            if (Flags == 0)
            {
                if (e.Value == "%")
                {
                    PurchaseOrderDetail.DiscountInAmount = 0;
                    PurchaseOrderDetail.DiscountInPrice = 0;
                    ShowDiscountRate = true;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = false;

                }
                else if (e.Value == "amt")
                {
                    PurchaseOrderDetail.DiscountInPercent = 0;
                    PurchaseOrderDetail.DiscountInPrice = 0;
                    PurchaseOrderDetail.DiscountAmount = 0;
                    ShowDiscountRate = false;
                    ShowDiscountAmount = true;
                    ShowDiscountPrice = false;

                }
                else
                {
                    PurchaseOrderDetail.DiscountInPercent = 0;
                    PurchaseOrderDetail.DiscountInAmount = 0;
                    PurchaseOrderDetail.DiscountAmount = 0;
                    ShowDiscountRate = false;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = true;
                }
                // With list entries present, net becomes quantity × price minus the sum in
                // discountAmt, e.g. 2 × 50 − 10 = 90. discountAmt holds the results of the
                // previous CalculateNetAmount run.
                if (PurchaseOrderDetail.Discounts != null && PurchaseOrderDetail.Discounts.Count > 0)
                {
                    var amt = discountAmt.Sum();
                    PurchaseOrderDetail.NetAmount = (PurchaseOrderDetail.Quantity.HasValue ? PurchaseOrderDetail.Quantity.Value : 0) * (PurchaseOrderDetail.Price.HasValue ? PurchaseOrderDetail.Price.Value : 0) - amt;
                }
                // The new mode is stored after the reset, so the next CalculateNetAmount and
                // getDiscountFromTextbox use it.
                PurchaseOrderDetail.discountType = (string)e.Value;
            }
            if (Flags == 1)
            {
                Flags = 0;
            }

        }
        public ICommand OnAddDiscountCommand => new Command(OnAddDiscount);

        /// <summary>
        /// Opens the multiple-discount page with the line's id, gross, quantity, price and current
        /// discount totals, then waits for its reply on MessagingConstants.AddMultipleDiscount.
        /// </summary>
        private async void OnAddDiscount(object obj)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                await _navigationService.NavigateToAsync<MultipleDiscountViewModel>(new Tuple<string, int, decimal, decimal?, decimal?, decimal?, decimal?>("PurchaseOrderDetail", PurchaseOrderDetail.Id, PurchaseOrderDetail.GrossAmount, PurchaseOrderDetail.Quantity, PurchaseOrderDetail.Price, TotalDiscountInPercent, TotalDiscountInAmount));
                // The subscription is made after NavigateToAsync returns, and the handler
                // unsubscribes before doing anything else, so each opening of the page handles one
                // reply. The loading dialog below closes once the page is shown, not when the
                // reply arrives.
                MessagingCenter.Subscribe<MultipleDiscountViewModel, MultipleDiscount>(this, MessagingConstants.AddMultipleDiscount, async (sender, arg) =>
                {
                    int percentBase = 100;
                    MessagingCenter.Unsubscribe<MultipleDiscountViewModel, MultipleDiscount>(this, MessagingConstants.AddMultipleDiscount);
                    // The discount page is closed before the selections are merged into the line.
                    await _navigationService.NavigateBackAsync();

                    if (arg.SelectedDiscounts.Count != 0)
                    {
                        if (arg.SelectedDiscounts.Count > 0)
                        {
                            // Height reserves 40 per selected discount plus one row: three
                            // selections give 160.
                            Height = (arg.SelectedDiscounts.Count + 1) * 40;
                            foreach (var discount in arg.SelectedDiscounts)
                            {
                                var discount1 = new PurchaseOrderDetailDiscount();
                                discount1.PurchaseOrderDetailId = PurchaseOrderDetail.Id;
                                // A selection is read as percent, amount or price by whichever of
                                // its values is positive. When more than one is positive, the
                                // later blocks overwrite the entry.
                                if (discount.DiscountInPercent > 0)
                                {
                                    discount1.DiscountInPercent = discount.DiscountInPercent;
                                    discount1.discountType = Enumerations.DiscountType.Percent;
                                    var discountPercent = (discount.DiscountInPercent / percentBase);
                                    discount1.DiscountAmount = PurchaseOrderDetail.GrossAmount * (discountPercent.HasValue ? discountPercent.Value : 0);
                                    discount1.Sort = 0;
                                    discount1.Discount = discount.Discount;
                                    discount1.DiscountId = discount.Discount.Id;
                                    discount1.DiscountInAmount = null;
                                    discount1.DiscountInPrice = null;
                                    discount1.AppliedOn = DiscountAppliedOn.GrossAmount;
                                }
                                if (discount.DiscountInAmount > 0)
                                {
                                    discount1.DiscountInAmount = discount.DiscountInAmount;
                                    discount1.discountType = Enumerations.DiscountType.Amount;
                                    discount1.DiscountAmount = Convert.ToDecimal(discount.DiscountInAmount);
                                    discount1.Sort = 0;
                                    discount1.Discount = discount.Discount;
                                    discount1.DiscountId = discount.Discount.Id;
                                    discount1.DiscountInPercent = null;
                                    discount1.DiscountInPrice = null;
                                    discount1.AppliedOn = DiscountAppliedOn.GrossAmount;
                                }
                                // A per-unit price discount empties the list, switches the box to
                                // price mode and becomes the only entry.
                                if (discount.DiscountInPrice > 0)
                                {
                                    PurchaseOrderDetail.Discounts.Clear();
                                    PurchaseOrderDetail.DiscountInPercent = 0;
                                    PurchaseOrderDetail.DiscountInAmount = 0;
                                    PurchaseOrderDetail.DiscountInPrice = discount.DiscountInPrice;
                                    PurchaseOrderDetail.discountType = "dp";
                                    discount1 = new PurchaseOrderDetailDiscount();
                                    discount1.PurchaseOrderDetailId = PurchaseOrderDetail.Id;
                                    discount1.DiscountInPrice = discount.DiscountInPrice;
                                    discount1.DiscountAmount = Convert.ToDecimal(discount.DiscountInPrice) * (PurchaseOrderDetail.Quantity ?? 0);
                                    discount1.Sort = 0;
                                    discount1.discountType = Enumerations.DiscountType.Price;
                                    discount1.Discount = discount.Discount;
                                    discount1.DiscountId = discount.Discount.Id;
                                    discount1.DiscountInAmount = null;
                                    discount1.DiscountInPercent = null;
                                    discount1.AppliedOn = DiscountAppliedOn.GrossAmount;
                                    IsDiscountBoxVisible = true;
                                    PurchaseOrderDetail.Discounts.Add(discount1);
                                }
                                // For percent and amount selections, the current box value is
                                // merged first through getDiscountFromTextbox. If the list then
                                // holds a price entry, the selection takes its place at index 0
                                // and its values move into the box; otherwise the selection is
                                // appended.
                                if (discount.discountType != Enumerations.DiscountType.Price)
                                {
                                    getDiscountFromTextbox();
                                    if (PurchaseOrderDetail.Discounts.Any(x => x.discountType == Enumerations.DiscountType.Price))
                                    {
                                        PurchaseOrderDetail.Discounts[0] = discount1;
                                        PurchaseOrderDetail.DiscountInPercent = discount1.DiscountInPercent;
                                        PurchaseOrderDetail.DiscountInAmount = discount1.DiscountInAmount;
                                        DiscountType();
                                    }
                                    else
                                    {
                                        PurchaseOrderDetail.Discounts.Add(discount1);
                                    }
                                }

                                // A single entry is shown in the box, and DiscountType sets the
                                // picker from its values. More entries switch the view to the
                                // list.
                                if (PurchaseOrderDetail.Discounts.Count == 1)
                                {
                                    IsDiscountListVisible = false;
                                    IsDiscountBoxVisible = true;
                                    DiscountType();
                                }
                                if (PurchaseOrderDetail.Discounts.Count > 1)
                                {
                                    IsDiscountBoxVisible = false;
                                    IsDiscountListVisible = true;



                                }
                            }
                            // Amounts are recomputed once, after all selections are merged.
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

        public ICommand SwipeCommand => new Command<Syncfusion.ListView.XForms.SwipingEventArgs>(OnSwipe);
        /// <summary>
        /// Records the swiped row's position for OnDeleteDiscount. A null event stores -1, which
        /// the delete command treats as nothing selected.
        /// </summary>
        private void OnSwipe(Syncfusion.ListView.XForms.SwipingEventArgs e)
        {
            if (e != null)
            {
                ItemIndex = e.ItemIndex;
            }
            else
            {
                ItemIndex = -1;
            }
        }
        /// <summary>
        /// Clearing the picker drops SelectedTax. Otherwise TaxAmount becomes net / 100 × rate, so
        /// net 200 at rate 5 gives 10. The rate is read with .Value, so the picked tax needs a
        /// rate.
        /// </summary>
        private void OnTaxChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedTax = null;
            }
            else
            {
                PurchaseOrderDetail.TaxAmount = (PurchaseOrderDetail.NetAmount / 100) * SelectedTax.Rate.Value ?? 0;
            }
        }
        /// <summary>
        /// Only the clearing case is handled here; a non-empty pick reaches the line through the
        /// SelectedDetailGroupA setter.
        /// </summary>
        private void OnDetailAGroupChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedDetailGroupA = null;
            }
        }
        /// <summary>
        /// Only an emptied picker is handled; it clears the group id and object on the line through
        /// the setter.
        /// </summary>
        private void OnDetailBGroupChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedDetailGroupB = null;
            }
        }
        private async void OnCancelPurchaseOrderDetail()
        {

            // Going back happens without saving the line.
            using (_dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }
        /// <summary>
        /// Validates the line. When it is valid, the line gets a GUID if it has none, the discount
        /// box is merged into the discount list, and the line is published on
        /// MessagingConstants.UpdatePurchaseOrderDetailList. This method does not navigate back
        /// itself. An invalid line only closes the loading dialog.
        /// </summary>
        private async void OnSavePurchaseOrderDetail()
        {
            int percentBase = 100;
            IProgressDialog dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            if (PurchaseOrderDetail.ValidateProperties())
            {
                IsBusy = false;

                // An existing GUID is kept, so an edited line keeps its identity.
                purchaseOrderDetail.PurchaseOrderDetialGUID = purchaseOrderDetail.PurchaseOrderDetialGUID ?? Guid.NewGuid();
                getDiscountFromTextbox();
                // DiscountAmount is recomputed per unit from the box: price 50 at 10 percent gives
                // 5. Without a percent it takes DiscountInAmount, and with neither it is 0.
                PurchaseOrderDetail.DiscountAmount = (PurchaseOrderDetail.DiscountInPercent > 0 ? ((PurchaseOrderDetail.Price / percentBase) * PurchaseOrderDetail.DiscountInPercent) : PurchaseOrderDetail.DiscountInAmount) ?? 0;
                MessagingCenter.Send(this, MessagingConstants.UpdatePurchaseOrderDetailList, purchaseOrderDetail);
                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
            }
        }

        public ICommand TaxSelectionCommand => new Command<SelectionChangedEventArgs>(OnTaxSelectionChange);

        /// <summary>
        /// Only an emptied picker is handled; it clears the selection, so OnAddPurchaseTaxes will
        /// flag the tax as missing.
        /// </summary>
        private async void OnTaxSelectionChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedPurchaseTax = null;
            }
        }

        public ICommand AppliedOnSelectionCommand => new Command<SelectionChangedEventArgs>(OnAppliedOnSelectionChange);

        /// <summary>
        /// Only an emptied picker is handled; a null choice makes OnAddPurchaseTaxes show the
        /// applied-on label.
        /// </summary>
        private async void OnAppliedOnSelectionChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedTaxAppliedOn = null;
            }
        }

        public ICommand OnAddPurchaseTaxPopupCommand => new Command(OnAddPurchaseTaxPopup);

        /// <summary>
        /// Expects the popup layout as the command parameter. The tax list is refreshed before the
        /// popup opens, so it offers only taxes not yet on the line.
        /// </summary>
        private async void OnAddPurchaseTaxPopup(object obj)
        {

            IProgressDialog dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            var sfPopupLayout = obj as SfPopupLayout;
            TaxesPopupTitle = "Purchase Taxes";
            await purchasesTaxList();
            sfPopupLayout.ClosePopupOnBackButtonPressed = true;
            sfPopupLayout.Show(false);
            dialog.Hide();
            IsBusy = false;

        }



        public ICommand AddPurchaseTaxesCommand => new Command(OnAddPurchaseTaxes);

        /// <summary>
        /// Each missing choice shows its own validation label; both choices are required before a
        /// tax is added.
        /// </summary>
        private async void OnAddPurchaseTaxes()
        {
            if (SelectedPurchaseTax == null)
            {
                TaxLabelToggle = true;
            }
            if (SelectedTaxAppliedOn == null)
            {
                TaxAppliedLabelToggle = true;
            }
            if (SelectedPurchaseTax != null && SelectedTaxAppliedOn != null)
            {

                TaxLabelToggle = false;
                TaxAppliedLabelToggle = false;
                IProgressDialog dialog = _dialogService.Loading("Loading");
                dialog.Show();
                IsBusy = true;
                if (SelectedPurchaseTax != null && SelectedTaxAppliedOn != null)
                {

                    PurchaseOrderDetail.Taxes = PurchaseOrderDetail.Taxes ?? new ObservableCollection<PurchaseOrderDetailTax>();

                    // Sort for a compound tax is the number of compound taxes already on the line,
                    // counted before Add runs: with two present the new one gets 2. Other taxes
                    // get 0. TaxAmount starts at 0.
                    PurchaseOrderDetail.Taxes.Add(new PurchaseOrderDetailTax { TaxId = SelectedPurchaseTax.Id, Tax = SelectedPurchaseTax, TaxRate = SelectedPurchaseTax.Rate, TaxAmount = 0, AppliedOn = (PurchaseTaxAppliedOn)SelectedTaxAppliedOn.Value, Sort = ((PurchaseTaxAppliedOn)SelectedTaxAppliedOn.Value == PurchaseTaxAppliedOn.Compound ? PurchaseOrderDetail.Taxes.Count(x => x.AppliedOn == PurchaseTaxAppliedOn.Compound) : 0) });
                    // Renumbering and refreshing afterwards remove the added tax from TaxList and
                    // reset the pickers to the first remaining choice.
                    ReSortPurchaseTaxCompound();
                    await purchasesTaxList();
                }

                dialog.Hide();
                IsBusy = false;

            }

        }

        public ICommand PurchaseTaxDeleteCommand => new Command<object>(OnPurchaseTaxDelete);

        /// <summary>
        /// Removes the tax whose TaxId equals ItemIndex, as stored by OnPurchaseTaxSwipe, then
        /// refreshes TaxList so the removed tax can be picked again. SingleOrDefault throws if two
        /// taxes share that id.
        /// </summary>
        private async void OnPurchaseTaxDelete(object obj)
        {
            if (ItemIndex != -1)
            {
                var item = PurchaseOrderDetail.Taxes.SingleOrDefault(x => x.TaxId == ItemIndex);

                if (item != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;

                        PurchaseOrderDetail.Taxes.Remove(item);
                        PurchaseOrderDetail.Taxes = PurchaseOrderDetail.Taxes ?? new ObservableCollection<PurchaseOrderDetailTax>();

                        await purchasesTaxList();

                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }
        }

        public ICommand DeleteCommand => new Command<object>(OnDeleteDiscount);

        /// <summary>
        /// Deletes the discount at position ItemIndex and resyncs the box with whatever is left.
        /// ElementAt throws when the position is past the end of the list.
        /// </summary>
        private void OnDeleteDiscount(object obj)
        {
            if (ItemIndex != -1)
            {
                var item = PurchaseOrderDetail.Discounts.ElementAt(ItemIndex);

                if (item != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        PurchaseOrderDetail.Discounts.Remove(item);
                        // Removing a price entry also empties the list and the box's price value.
                        if (item.discountType == Enumerations.DiscountType.Price)
                        {
                            PurchaseOrderDetail.DiscountInPrice = 0;
                            PurchaseOrderDetail.Discounts.Clear();

                        }
                        PurchaseOrderDetail.Discounts = PurchaseOrderDetail.Discounts ?? new ObservableCollection<PurchaseOrderDetailDiscount>();
                        // The first remaining entry moves into the discount box and sets the box's
                        // mode, e.g. an amount entry sets "amt". DiscountType then updates the
                        // picker index and the visible input.
                        if (PurchaseOrderDetail.Discounts.Count > 0)
                        {
                            Height = SetHieghtRequest(PurchaseOrderDetail.Discounts.Count);
                            var dis = PurchaseOrderDetail.Discounts.ElementAt(0);
                            PurchaseOrderDetail.DiscountInPercent = dis.DiscountInPercent;
                            PurchaseOrderDetail.DiscountInAmount = dis.DiscountInAmount;
                            PurchaseOrderDetail.DiscountInPrice = dis.DiscountInPrice;
                            if (dis.discountType == Enumerations.DiscountType.Amount)
                            {
                                PurchaseOrderDetail.discountType = "amt";
                                DiscountType();
                            }

                            if (dis.discountType == Enumerations.DiscountType.Percent)
                            {
                                PurchaseOrderDetail.discountType = "%";
                                DiscountType();
                            }

                            if (dis.discountType == Enumerations.DiscountType.Price)
                            {
                                PurchaseOrderDetail.discountType = "dp";
                                DiscountType();
                            }

                        }
                        if (PurchaseOrderDetail.Discounts.Count == 1)
                        {
                            IsDiscountBoxVisible = true;
                            IsDiscountListVisible = false;
                        }
                        // With no entries left, the box is reset and the discount button is turned
                        // off before amounts are recomputed.
                        if (PurchaseOrderDetail.Discounts.Count == 0)
                        {
                            PurchaseOrderDetail.DiscountInPercent = 0;
                            PurchaseOrderDetail.DiscountInAmount = 0;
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

        public ICommand PurchaseTaxSortCommand => new Command<object>(OnPurchaseTaxSort);

        /// <summary>
        /// Moves the swiped compound tax one place according to its SortIcon. "sortup.png" swaps
        /// its Sort with the compound tax just before it, and "sortdown.png" swaps it with the one
        /// just after. This runs only when the tax has an icon and at least two compound taxes
        /// exist.
        /// </summary>
        private async void OnPurchaseTaxSort(object obj)
        {
            if (ItemIndex != -1)
            {
                var sortRecord = PurchaseOrderDetail.Taxes.SingleOrDefault(x => x.TaxId == ItemIndex);
                if (sortRecord != null)
                {

                    if (!string.IsNullOrEmpty(sortRecord.SortIcon) && sortRecord.SortIcon.Trim().Length > 0)
                    {

                        if (PurchaseOrderDetail.Taxes.Count(x => x.AppliedOn == PurchaseTaxAppliedOn.Compound) > 1)
                        {
                            if (sortRecord.SortIcon == "sortup.png")
                            {
                                // Example: compound taxes A 0, B 1, C 2. Swiping B, which shows
                                // sortup, sets A to 1 and B to 0. After renumbering, B is first
                                // with sortdown, and A and C show sortup.
                                PurchaseOrderDetail.Taxes.FirstOrDefault(t => t.Sort == sortRecord.Sort - 1 && t.AppliedOn == PurchaseTaxAppliedOn.Compound).Sort = sortRecord.Sort;
                                sortRecord.Sort = sortRecord.Sort - 1;
                            }
                            else if (sortRecord.SortIcon == "sortdown.png")
                            {
                                PurchaseOrderDetail.Taxes.FirstOrDefault(t => t.Sort == sortRecord.Sort + 1 && t.AppliedOn == PurchaseTaxAppliedOn.Compound).Sort = sortRecord.Sort;
                                sortRecord.Sort = sortRecord.Sort + 1;
                            }
                            sortRecord.SortIcon = sortRecord.Sort == 0 ? "sortdown.png" : "sortup.png";
                            ReSortPurchaseTaxCompound();
                        }

                    }
                }
            }
        }

        public ICommand PurchaseTaxSwipeCommand => new Command<Syncfusion.ListView.XForms.SwipingEventArgs>(OnPurchaseTaxSwipe);
        /// <summary>
        /// Stores the swiped tax's TaxId, not its position, in ItemIndex; the tax delete and sort
        /// commands look taxes up by that id.
        /// </summary>
        private async void OnPurchaseTaxSwipe(Syncfusion.ListView.XForms.SwipingEventArgs e)
        {
            if (e != null)
            {
                ItemIndex = ((PurchaseOrderDetailTax)e.ItemData).TaxId;
            }
            else
            {
                ItemIndex = -1;
            }
        }

        /// <summary>
        /// Refreshes the tax popup's choices. It fetches all purchase taxes, drops those already on
        /// the line, shows or hides the add controls, and preselects the first tax and the first
        /// AppliedOn option. It ends with ReSortPurchaseTaxCompound, which also updates the tax
        /// button.
        /// </summary>
        private async Task purchasesTaxList()
        {

            PurchaseOrderDetail.Taxes = PurchaseOrderDetail.Taxes ?? new ObservableCollection<PurchaseOrderDetailTax>();
            var taxResponse = await _taxService.GetTaxesOutForPurchase();
            var completeTaxList = taxResponse?.ModelList?.ToObservableCollection();
            // Each tax on the line filters out its own id, so with taxes 1 to 5 available and 2
            // and 4 on the line, TaxList becomes 1, 3, 5.
            foreach (PurchaseOrderDetailTax item in PurchaseOrderDetail.Taxes)
            {
                completeTaxList = completeTaxList.Where(x => (x.Id != item.TaxId)).ToObservableCollection();
            }
            TaxList = TaxList ?? new ObservableCollection<Tax>();
            TaxList = completeTaxList;
            
            PurchaseOrderDetail.Taxes.OrderBy(e => e.AppliedOn).ThenBy(e => e.Sort).ToObservableCollection();
            if (TaxList.Count == 0)
            {
                ShowAddTaxes = false;
            }
            else
            {
                ShowAddTaxes = true;
                // Assigning null first makes the next assignment a change even when the first tax
                // is already selected.
                SelectedPurchaseTax = null;
                SelectedPurchaseTax = TaxList.FirstOrDefault();
            }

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

        /// <summary>
        /// Rebuilds Taxes ordered by AppliedOn, then Sort, and renumbers only the compound taxes 0,
        /// 1, 2 in that order. The first gets the sortdown icon and the rest sortup, so compound
        /// sorts 0, 0, 3 become 0, 1, 2. Ties keep their current order because LINQ ordering is
        /// stable. The line then holds a new collection instance.
        /// </summary>
        private void ReSortPurchaseTaxCompound()
        {
            var purchaseTaxCompoundList = PurchaseOrderDetail.Taxes.OrderBy(e => e.AppliedOn).ThenBy(e => e.Sort).ToObservableCollection();
            int i = 0;
            foreach (var tax in purchaseTaxCompoundList.Where(t => t.AppliedOn == PurchaseTaxAppliedOn.Compound).OrderBy(e => e.AppliedOn).ThenBy(e => e.Sort))
            {
                tax.SortIcon = i == 0 ? "sortdown.png" : "sortup.png";
                tax.Sort = i++;
            }
            PurchaseOrderDetail.Taxes = purchaseTaxCompoundList;
            TaxTitleChange();
        }
        /// <summary>
        /// Sets the tax button's text and color from whether the line has any taxes, creating an
        /// empty list when Taxes is null.
        /// </summary>
        private void TaxTitleChange()
        {
            PurchaseOrderDetail.Taxes = PurchaseOrderDetail.Taxes ?? new ObservableCollection<PurchaseOrderDetailTax>();
            if (PurchaseOrderDetail.Taxes != null && PurchaseOrderDetail.Taxes.Count > 0)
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
        /// Expects a Tuple of the line to edit (null for a new line) and an optional exchange rate.
        /// It loads products, enabled detail groups, taxes and discounts. When editing, it selects
        /// the line's product and groups and rebuilds the discount box state from the first
        /// discount. The loading dialog is disposed in finally even if a load fails.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            IProgressDialog dialog = _dialogService.Loading("Loading");
            try
            {
                // This is a direct cast, so data of any other type throws InvalidCastException.
                var param = (Tuple<PurchaseOrderDetail, decimal?>)data;
                PageTitle = "Add Product Detail";
                TaxTitle = "Add Tax";
                TaxButtonColor = "#4cc4ff";
                DiscButtonTextColor = "Black";
                IsDiscountBoxVisible = true;
                IsDiscountButtonEnable = false;
                IsDiscountListVisible = false;
                FractionalUnitDecimalConverter.FractionalUnit = false;
                // Products are first loaded with no search term.
                var productResponse = await _productService.GetProductForPurchase(null);
                ProductList = productResponse != null ? productResponse.ModelList.ToObservableCollection() : null;
                if (param.Item2 != null)
                {
                    TempExchangeRate = param.Item2;
                }
                // A new line starts in percent mode with the percent input shown.
                if (param.Item1 == null)
                {
                    PurchaseOrderDetail.discountType = "%";
                    ShowDiscountRate = true;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = false;
                    DiscountIndexNo = "0";

                }
                if (DetailGroupAEnable)
                {
                    var responseAGroup = await _detailAGroupService.GetAllDetailAGroup();
                    DetailGroupAList = responseAGroup?.ModelList;
                }
                if (DetailGroupBEnable)
                {
                    var responseBGroup = await _detailBGroupService.GetAllDetailBGroup();
                    DetailGroupBList = responseBGroup?.ModelList;
                }

                var taxResponse = await _taxService.GetTaxesOutForPurchase();
                TaxList = taxResponse?.ModelList?.ToObservableCollection();
                // DiscountList is loaded here because getDiscountFromTextbox later looks up its
                // IsDefault entry.
                var disResponse = await _discountService.GetAllDiscounts();
                DiscountList = disResponse?.ModelList;
                if (param.Item1 != null)
                {
                    PageTitle = "Edit Product Detail";
                    // The line must be replaced before the product is selected, because the
                    // SelectedProduct and group setters write into whichever line
                    // PurchaseOrderDetail holds.
                    PurchaseOrderDetail = param.Item1;
                    // A product missing from the loaded list is added, so the selection below can
                    // find it.
                    if (ProductList?.Any(a => a.Id == PurchaseOrderDetail.ProductId) == false)
                    {
                        ProductList.Add(PurchaseOrderDetail.Product);

                    }
                    SelectedProduct = ProductList?.FirstOrDefault(a => a.Id == PurchaseOrderDetail?.ProductId);
                    // MySymbol is read from SelectedProduct directly, so the line's product must
                    // be found in the list.
                    MySymbol = SelectedProduct.Symbol;
                    if (PurchaseOrderDetail?.Product != null && PurchaseOrderDetail.Product.FractionalUnit)
                    {
                        FractionalUnitDecimalConverter.FractionalUnit = PurchaseOrderDetail.Product.FractionalUnit;
                    }
                    if (PurchaseOrderDetail?.DetailBGroupId != null && DetailGroupBEnable)
                    {
                        SelectedDetailGroupB = DetailGroupBList.Find(a => a.Id == PurchaseOrderDetail?.DetailBGroupId);
                    }
                    if (PurchaseOrderDetail?.DetailAGroupId != null && DetailGroupAEnable)
                    {
                        SelectedDetailGroupA = DetailGroupAList.Find(a => a.Id == PurchaseOrderDetail?.DetailAGroupId);
                    }
                    if (PurchaseOrderDetail?.Discounts.Count > 1)
                    {
                        IsDiscountListVisible = true;
                        IsDiscountBoxVisible = false;
                    }
                    // The first discount's values are copied into the box fields, and its type
                    // sets the box mode for percent and amount. DiscountType below settles the
                    // final mode, including price.
                    if (PurchaseOrderDetail.Discounts != null && PurchaseOrderDetail.Discounts.Count > 0)
                    {
                        IsDiscountButtonEnable = true;
                        DiscButtonTextColor = "White";
                        var dis = PurchaseOrderDetail.Discounts.FirstOrDefault();
                        PurchaseOrderDetail.DiscountInPercent = dis?.DiscountInPercent;
                        PurchaseOrderDetail.DiscountInAmount = dis?.DiscountInAmount;
                        PurchaseOrderDetail.DiscountInPrice = dis?.DiscountInPrice;
                        if (dis != null && dis.discountType == Enumerations.DiscountType.Percent)
                        {
                            PurchaseOrderDetail.discountType = "%";
                        }
                        if (dis?.discountType == Enumerations.DiscountType.Amount)
                        {
                            PurchaseOrderDetail.discountType = "amt";
                        }
                    }
                    DiscountType();
                    CalculateNetAmount();
                }
                TaxTitleChange();
                // Flag and Flags are cleared last, so the product and discount-type handlers act
                // only after the form is filled.
                Flag = 0;
                Flags = 0;
            }
            finally
            {
                dialog?.Dispose();
            }
        }

        /// <summary>
        /// Syncs the discount mode, picker index and visible input with the box values. When
        /// DiscountAmount is positive, the positive values are checked in the order percent,
        /// amount, price, and the last one wins. Otherwise price and then amount are tried with an
        /// early return, and percent is the fallback. Example: DiscountAmount 0 with
        /// DiscountInAmount 15 gives "amt" and index "1".
        /// </summary>
        private void DiscountType()
        {
            if (PurchaseOrderDetail.DiscountAmount > 0)
            {
                if (PurchaseOrderDetail.DiscountInPercent > 0)
                {
                    DiscountIndexNo = "0";
                    PurchaseOrderDetail.discountType = "%";
                    ShowDiscountRate = true;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = false;
                }
                if (PurchaseOrderDetail.DiscountInAmount > 0)
                {
                    DiscountIndexNo = "1";
                    PurchaseOrderDetail.discountType = "amt";
                    ShowDiscountRate = false;
                    ShowDiscountAmount = true;
                    ShowDiscountPrice = false;
                }
                if (PurchaseOrderDetail.DiscountInPrice > 0)
                {
                    DiscountIndexNo = "2";
                    PurchaseOrderDetail.discountType = "dp";
                    ShowDiscountRate = false;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = true;
                }
            }
            else
            {
                if (PurchaseOrderDetail.DiscountInPrice != null)
                {
                    if (PurchaseOrderDetail.DiscountInPrice > 0)
                    {
                        DiscountIndexNo = "2";
                        PurchaseOrderDetail.discountType = "dp";
                        ShowDiscountRate = false;
                        ShowDiscountAmount = false;
                        ShowDiscountPrice = true;
                        return;
                    }
                }
                if (PurchaseOrderDetail.DiscountInAmount != null)
                {
                    if (PurchaseOrderDetail.DiscountInAmount > 0)
                    {
                        DiscountIndexNo = "1";
                        PurchaseOrderDetail.discountType = "amt";
                        ShowDiscountRate = false;
                        ShowDiscountAmount = true;
                        ShowDiscountPrice = false;
                        return;
                    }

                }
                // Fallback when neither the price nor the amount value is positive: percent mode
                // with index "0".
                DiscountIndexNo = "0";
                ShowDiscountRate = true;
                PurchaseOrderDetail.discountType = "%";

            }
        }
    }
}
