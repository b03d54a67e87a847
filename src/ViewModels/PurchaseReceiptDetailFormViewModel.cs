/*
 * Runs the form for adding or editing one purchase receipt line. InitializeAsync takes a tuple
 * holding an existing detail (null when adding) and a warehouse id. It loads products and, when
 * enabled, the two detail group lists, and in edit mode restores the saved selections. Each
 * selection setter writes the chosen item and its id onto PurchaseReceiptDetail, the object the
 * whole form edits. Flag and Flags hold back the product and discount-type handlers until they are
 * reset to 0. Saving validates the detail and publishes it through MessagingCenter, and serial
 * numbers come back from the serial number page the same way.
 */
using LorroTix.Constants;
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
using LorroTix.Converters;
using Acr.UserDialogs;

namespace LorroTix.ViewModels
{
    class PurchaseReceiptDetailFormViewModel : ViewModelBase
    {

        private readonly IProjectService _projectService;
        private readonly IProductService _productService;
        private readonly IDetailAGroupService _detailAGroupService;
        private readonly IDetailBGroupService _detailBGroupService;
        private readonly IAccountService _accountService;
        private readonly IBatchService _batchService;


        /// <summary>
        /// Taken from the tuple passed to InitializeAsync; used for batch lookups and handed to the
        /// serial number page.
        /// </summary>
        private int warehouseId;

        public int ItemIndex { get; set; }

        private ObservableCollection<Product> productList;
        public ObservableCollection<Product> ProductList { get => productList; set => SetProperty(ref productList, value); }

        private Product selectedProduct;
        /// <summary>
        /// Setting the product also writes its Id onto the detail, or 0 when cleared, so
        /// PurchaseReceiptDetail must already exist before any selection is made.
        /// </summary>
        public Product SelectedProduct { get => selectedProduct; set
            {
                SetProperty(ref selectedProduct, value);
                PurchaseReceiptDetail.ProductId = selectedProduct != null ? selectedProduct.Id : 0;
                PurchaseReceiptDetail.Product = selectedProduct;
            } }

        private List<Batch> batchList;
        public List<Batch> BatchList { get => batchList; set => SetProperty(ref batchList, value); }

        private Batch selectedBatch;
        public Batch SelectedBatch
        {
            get => selectedBatch; set
            {
                // The detail's batch always follows the selection; clearing it stores null.
                SetProperty(ref selectedBatch, value);
                PurchaseReceiptDetail.BatchId = selectedBatch?.Id;
                PurchaseReceiptDetail.Batch = selectedBatch;
            }
        }

        private List<DetailBGroup> detailGroupBList;
        public List<DetailBGroup> DetailGroupBList { get => detailGroupBList; set => SetProperty(ref detailGroupBList, value); }

        private DetailBGroup selectedDetailGroupB;
        public DetailBGroup SelectedDetailGroupB
        {
            get => selectedDetailGroupB; set
            {
                SetProperty(ref selectedDetailGroupB, value);
                // Like the batch setter, clearing the selection leaves a null id and a null group
                // on the detail.
                PurchaseReceiptDetail.DetailBGroupId = selectedDetailGroupB?.Id;
                PurchaseReceiptDetail.DetailBGroup = selectedDetailGroupB;
            }
        }

        private PurchaseReceiptDetail purchaseReceiptDetail;
        public PurchaseReceiptDetail PurchaseReceiptDetail
        {
            get => purchaseReceiptDetail;
            set => SetProperty(ref purchaseReceiptDetail, value);
        }

        private List<DetailAGroup> detailGroupAList;
        public List<DetailAGroup> DetailGroupAList { get => detailGroupAList; set => SetProperty(ref detailGroupAList, value); }
        private DetailAGroup selectedDetailGroupA;
        public DetailAGroup SelectedDetailGroupA
        {
            get => selectedDetailGroupA; set
            {
                SetProperty(ref selectedDetailGroupA, value);
                PurchaseReceiptDetail.DetailAGroupId = selectedDetailGroupA?.Id;
                PurchaseReceiptDetail.DetailAGroup = selectedDetailGroupA;
            }
        }
        /// <summary>
        /// While 1, OnProductChange does no work; the first change event or the end of
        /// InitializeAsync sets it to 0.
        /// </summary>
        public int Flag { get; set; } = 1;
        /// <summary>
        /// Plays the same role as Flag, but for OnDiscountTypeChange.
        /// </summary>
        public int Flags { get; set; } = 1;
        public PurchaseReceiptDetailFormViewModel(IConnectionService connectionService,
             INavigationService navigationService, 
             IProductService productService,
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
            // Created first so the selection setters, which write into the detail, have an object
            // to write to before InitializeAsync runs; edit mode later replaces it.
            PurchaseReceiptDetail = new PurchaseReceiptDetail();
            _batchService = batchService;
            _projectService = projectService;
            _productService = productService; 
            _detailAGroupService = detailAGroupService;
            _detailBGroupService = detailBGroupService;
            _accountService = accountService;
        }

        /// <summary>
        /// Each read of these command properties builds a new Command instance.
        /// </summary>
        public ICommand SaveCommand => new Command(OnSavePurchaseReceiptDetail);

        public ICommand CancelCommand => new Command(OnCancelPurchaseReceiptDetail);

        public ICommand DetailAGroupChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>((e) => OnDetailAGroupChange(e));

        public ICommand DetailBGroupChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>((e) => OnDetailBGroupChange(e));

        private void OnDetailAGroupChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            // An empty combo box value clears the A group selection, and through its setter the
            // detail's DetailAGroupId and DetailAGroup.
            if (e.Value == "") SelectedDetailGroupA = null;

        }

        private void OnDetailBGroupChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            // Same as the A group handler, for the B group.
            if (e.Value == "") SelectedDetailGroupB = null;

        }

        public ICommand AddSerialNumberCommand => new Command<object>((obj) => OnAddSerialNumberCommand(obj));

        /// <summary>
        /// Opens the serial number page with the current serial string, the literal
        /// "purchaseReceipt", the detail id, quantity, warehouse and product id, then waits for the
        /// scan result message.
        /// </summary>
        private async void OnAddSerialNumberCommand(object obj)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                var Obj = new Tuple<string, string, int, decimal?, int?, int>(PurchaseReceiptDetail.SerialNumber, "purchaseReceipt", purchaseReceiptDetail.Id
                        , purchaseReceiptDetail.Quantity, warehouseId, purchaseReceiptDetail.ProductId);
                await _navigationService.NavigateToAsync<SerialNumberViewModel>(Obj);

                // The handler unsubscribes before doing anything else, so it runs once per tap. It
                // returns to this form and stores the scanned serial string on the detail.
                MessagingCenter.Subscribe<SerialNumberViewModel, SerialNumber
                    >(this, MessagingConstants.ScanSerialNumbersforProduct, async (sender, arg) =>
                    {
                        MessagingCenter.Unsubscribe<SerialNumberViewModel, SerialNumber>(this, MessagingConstants.ScanSerialNumbersforProduct);
                        await _navigationService.NavigateBackAsync();
                        purchaseReceiptDetail.SerialNumber = arg.ProductSerialNumber;
                        // The button turns green only when every requested serial was scanned: 3
                        // of 3 gives green, 2 of 3 gives red.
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
        public ICommand ProductChangeCommand => new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>((e) => OnProductChange(e));



        private async void OnProductChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            int convertDecimal1 = 1;
            // Only runs once Flag is 0; the event that resets Flag below does no work, because
            // this check comes first.
            if (Flag == 0)
            {

                if (e.Value != "")
                {

                    if (((Product)e.Value).HasSerialNumber)
                        HasSerial = true;
                    // Picking a product always resets the quantity to 1.
                    PurchaseReceiptDetail.Quantity = Convert.ToDecimal(convertDecimal1);
                    if (((Product)e.Value).HasBatch)
                    {
                        HasBatch = true;
                        // Batches are fetched for the current warehouse and the selected product.
                        var responseBatch = await _batchService.GetByProductWarehouse(warehouseId, ((Product)e.Value).Id
                                            , null);
                        BatchList = responseBatch?.ModelList;
                        if (BatchList != null && BatchList.Count > 0)
                        {
                            // Chooses the batch expiring soonest that has not expired yet. With
                            // batches expiring last week, next month and next year, next month's
                            // is chosen. If all have expired, FirstOrDefault returns null and the
                            // batch selection is cleared.
                            SelectedBatch = BatchList.OrderBy(o=>o.ExpiryDate).FirstOrDefault(a => a.ExpiryDate >= DateTime.Now);
                        }

                    }
                    else
                        HasBatch = false;
                    MySymbol = ((Product)e.Value).Symbol;

                    // FractionalUnit is set on the converter type, so the value is shared with
                    // every binding that uses the converter.
                    FractionalUnitDecimalConverter.FractionalUnit = ((Product)e.Value).FractionalUnit;
                }
                else
                {
                    // An empty value means the product was cleared, so the product, batch, serial
                    // and unit state are reset and the quantity drops to 0.
                    SelectedProduct = null;
                    SelectedBatch = null;
                    HasSerial = false;
                    BatchList = null;
                    HasBatch = false;
                    PurchaseReceiptDetail.Quantity = Convert.ToDecimal(0);
                    MySymbol = "";
                    FractionalUnitDecimalConverter.FractionalUnit = false;
                }

            }
            if (Flag == 1)
            {

                Flag = 0;
            }

        }

        public ICommand ProductValueCommand => new Command<Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs>((e) => OnProductValueChange(e));
        /// <summary>
        /// Queries products matching the typed text. A null argument is the same call
        /// InitializeAsync uses for the first list.
        /// </summary>
        private async void OnProductValueChange(Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs e)
        {
            var response = await _productService.GetProductForPurchase(e?.Value);
            ProductList = response?.ModelList.ToObservableCollection();
        }

        public ICommand DiscountTypeChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>((e) => OnDiscountTypeChange(e));

        private void OnDiscountTypeChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            // Shows one discount input at a time: "%" shows the rate, "amt" shows the amount, and
            // any other value shows the price.
            if (Flags == 0)
            {
                if (e.Value == "%")
                {
                    ShowDiscountRate = true;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = false;
                }

                else if (e.Value == "amt")
                {
                    ShowDiscountRate = false;
                    ShowDiscountAmount = true;
                    ShowDiscountPrice = false;
                }
                else
                {
                    ShowDiscountRate = false;
                    ShowDiscountAmount = false;
                    ShowDiscountPrice = true;
                }
            }
            // The event that sets Flags to 0 does not change visibility, because the check above
            // ran first.
            if (Flags == 1)
            {

                Flags = 0;
            }


        }

        private async void OnCancelPurchaseReceiptDetail()
        {
            // Navigation back happens without saving the detail.
            using (_dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }

        /// <summary>
        /// Saving does not navigate back itself; it only sends the validated detail to subscribers
        /// of UpdatePurchaseReceiptDetailList.
        /// </summary>
        private void OnSavePurchaseReceiptDetail()
        {
            var dlg = _dialogService.Loading("Loading");
            dlg.Show();
            IsBusy = true;
            if (PurchaseReceiptDetail.ValidateProperties())
            {
                IsBusy = false;
                // A GUID is assigned only when the detail has none, so an edited line keeps the
                // GUID it already had.
                if (purchaseReceiptDetail.PurchaseReceiptDetialGUID == null)
                {
                    purchaseReceiptDetail.PurchaseReceiptDetialGUID = Guid.NewGuid();
                }
                MessagingCenter.Send<PurchaseReceiptDetailFormViewModel
                    , PurchaseReceiptDetail>(this, MessagingConstants.UpdatePurchaseReceiptDetailList, purchaseReceiptDetail);
                dlg.Hide();
            }
            else
            {

                dlg.Hide();
            }

        }
        /// <summary>
        /// data must be a Tuple of PurchaseReceiptDetail and int? whose second item has a value.
        /// Any other object makes the cast throw, and a null warehouse makes Value throw.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            var ryu = 1;
            var Obj = (Tuple<PurchaseReceiptDetail, int?>)data;
            warehouseId = Obj.Item2.Value;
            using (var _ = _dialogService.Loading("Loading"))
            {
                PageTitle = "Add Product Detail";
                TaxTitle = "Add Tax";
                TaxButtonColor = "#4cc4ff";
                // The serial button starts red and is turned green below only when the stored
                // serials match the quantity.
                SerialNumberButtonColor = "#fc0f03";
                // Reset because the shared converter flag may still hold the value from an earlier
                // form.
                FractionalUnitDecimalConverter.FractionalUnit = false;
                var response = await _productService.GetProductForPurchase(null);
                ProductList = response?.ModelList.ToObservableCollection();
                if (Obj.Item1 == null)
                {
                    DiscountIndexNo = "0";
                }


                // The group lists load only when the base class enables them, and restoring a
                // saved group below depends on the same checks.
                if (DetailGroupAEnable)
                {
                    var responseDetailA = await _detailAGroupService.GetAllDetailAGroup();
                    DetailGroupAList = responseDetailA?.ModelList;
                }
                if (DetailGroupBEnable)
                {
                    var responseDetailB = await _detailBGroupService.GetAllDetailBGroup();
                    DetailGroupBList = responseDetailB?.ModelList;
                }
                if (Obj.Item1 != null)
                {
                    PageTitle = "Edit Product Detail";
                    // Edit mode binds the form to the detail object passed in by the caller, not
                    // to the one made in the constructor.
                    PurchaseReceiptDetail = Obj.Item1;
                    HasBatch = false;


                    if (PurchaseReceiptDetail?.Product != null && PurchaseReceiptDetail.Product.FractionalUnit)
                        FractionalUnitDecimalConverter.FractionalUnit = PurchaseReceiptDetail.Product.FractionalUnit;

                    if (PurchaseReceiptDetail?.Product != null && PurchaseReceiptDetail.Product.HasSerialNumber)
                    {
                        HasSerial = true;
                        if (!string.IsNullOrEmpty(PurchaseReceiptDetail.SerialNumber))
                        {
                            // A quantity of 1 with any non-empty serial counts as complete.
                            if (PurchaseReceiptDetail.Quantity == ryu && PurchaseReceiptDetail.SerialNumber.Any())
                            {
                                SerialNumberButtonColor = "#2abf95";
                            }
                            // For several serials the string is split on '|', and the part count
                            // must equal the quantity after Convert.ToInt32 rounding. "A|B|C" with
                            // quantity 3 gives green, while "A|B" with quantity 3 stays red.
                            if (PurchaseReceiptDetail.SerialNumber.IndexOf("|") > 0 && PurchaseReceiptDetail.SerialNumber.Split('|').Count() == Convert.ToInt32(PurchaseReceiptDetail.Quantity))
                            {
                                SerialNumberButtonColor = "#2abf95";
                            }
                        }
                        else
                        {
                            SerialNumberButtonColor = "#fc0f03";
                        }

                    }
                    if (PurchaseReceiptDetail?.Product != null && PurchaseReceiptDetail.Product.HasBatch)
                    {
                        HasBatch = true;
                        var responseBatch = await _batchService.GetByProductWarehouse(this.warehouseId, PurchaseReceiptDetail.Product.Id
                                          , null);
                        BatchList = responseBatch?.ModelList;
                        if (BatchList != null && BatchList.Count > 0)
                        {
                            // Restores the stored batch by id when there is one, otherwise the
                            // first batch for the product. Find and FirstOrDefault give null when
                            // nothing matches.
                            if (PurchaseReceiptDetail?.BatchId != null)
                                SelectedBatch = BatchList.Find(a => a.Id == PurchaseReceiptDetail?.BatchId);
                            else
                                SelectedBatch = BatchList.FirstOrDefault(a => a.ProductId == PurchaseReceiptDetail?.ProductId);

                        }
                    }

                    if (PurchaseReceiptDetail?.DetailBGroupId != null && DetailGroupBEnable)
                        SelectedDetailGroupB = DetailGroupBList.Find(a => a.Id == PurchaseReceiptDetail?.DetailBGroupId);

                    if (PurchaseReceiptDetail?.DetailAGroupId != null && DetailGroupAEnable)
                        SelectedDetailGroupA = DetailGroupAList.Find(a => a.Id == PurchaseReceiptDetail?.DetailAGroupId);

                    // The saved product is added if the fetched list lacks it, so the autocomplete
                    // can still show the current line's product.
                    if (ProductList?.Any(a => a.Id == PurchaseReceiptDetail.ProductId) == false)
                        ProductList.Add(PurchaseReceiptDetail.Product);
                    // Setting SelectedProduct also writes its Id back onto the detail. The next
                    // line needs a match here, or Symbol is read from null.
                    SelectedProduct = ProductList?.FirstOrDefault(a => a.Id == PurchaseReceiptDetail?.ProductId);
                    MySymbol = SelectedProduct.Symbol;
                }

                // Until this point Flag and Flags may still be 1, so a change event raised while
                // the form was being filled can be skipped by the handlers. After this, every user
                // change is handled.
                Flag = 0;
                Flags = 0;
            }
        }
    }
}
