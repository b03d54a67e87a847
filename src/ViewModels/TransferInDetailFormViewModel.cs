/*
 * Drives the add/edit form for one transfer-in line: it fills a TransferInDetail with a product,
 * an optional batch and serial numbers, then returns it to its caller through MessagingCenter.
 * InitializeAsync takes a tuple of the existing line (null for a new one) and a warehouse id, and
 * loads the product list. While Flag is 1, product-selection events do nothing, so preloading an
 * edited line does not overwrite its values. Autocomplete commands re-query products and load
 * batches and price on selection, and a button colour shows whether the pipe-separated serial
 * count matches the quantity.
 */
namespace LorroTix.ViewModels
{
    #region using

    using Plugin.Media;
    using Plugin.Media.Abstractions;
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Syncfusion.SfAutoComplete.XForms;
    using Xamarin.Forms;
    using LorroTix.Constants;
    using LorroTix.Models;
    using LorroTix.Services.Interface;
    using LorroTix.ViewModels.Base;
    using Acr.UserDialogs;
    using LorroTix.Converters;
    using SelectionChangedEventArgs = Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs;
    using ValueChangedEventArgs = Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs;

    #endregion

    public class TransferInDetailFormViewModel : ViewModelBase
    {
        #region Private variables
        /// <summary>
        /// Services are injected once in the constructor and used for product lookup, batch lookup
        /// and the (here unused) tax data.
        /// </summary>
        private readonly IProductService _productService;
        private readonly ITaxesService _taxService;
        private readonly IBatchService _batchService;
        /// <summary>
        /// Backing field for the line being edited; it is replaced wholesale in edit mode, and the
        /// save message sends this same instance.
        /// </summary>
        private TransferInDetail transferInDetail;
        /// <summary>
        /// Warehouse id taken from the second tuple item in InitializeAsync; it is only forwarded
        /// to the serial-number screen.
        /// </summary>
        private int warehouseid;
        #endregion
        #region Public Properties
        public TransferInDetail TransferInDetail
        {
            get => this.transferInDetail;
            set => this.SetProperty(ref this.transferInDetail, value);
        }
        /// <summary>
        /// Starts at 1 and is set to 0 at the end of InitializeAsync; OnProductChange acts only
        /// when it is 0.
        /// </summary>
        public int Flag { get; set; } = 1;

        List<Product> productList;
        public List<Product> ProductList
        {
            get => this.productList;
            set => this.SetProperty(ref this.productList, value);
        }

        Product selectedProduct;
        public Product SelectedProduct
        {
            get => this.selectedProduct;
            set
            {
                this.SetProperty(ref this.selectedProduct, value);
                // Mirrors the selection onto the line, with 0 as ProductId when the selection is
                // cleared, so the line never keeps a stale id.
                TransferInDetail.ProductId = selectedProduct != null ? selectedProduct.Id : 0;
                TransferInDetail.Product = selectedProduct;
            }
        }

        List<Batch> batchList;
        public List<Batch> BatchList
        {
            get => this.batchList;
            set => this.SetProperty(ref this.batchList, value);
        }

        Batch selectedBatch;
        public Batch SelectedBatch
        {
            get => this.selectedBatch;
            set
            {
                this.SetProperty(ref this.selectedBatch, value);
                // Only a non-null batch is copied, so clearing the batch picker leaves the
                // previous BatchId and Batch on the line.
                if (selectedBatch != null)
                {
                    TransferInDetail.BatchId = selectedBatch != null ? selectedBatch.Id : 0;
                    TransferInDetail.Batch = selectedBatch;
                }
            }
        }
        #endregion
        #region Constructor
        public TransferInDetailFormViewModel(IConnectionService connectionService, INavigationService navigationService,
            IProductService productService,
            IDialogService dialogService,
            ISettingsService settingService,
            ITaxesService taxService,
            IBatchService batchService

            )
            : base(connectionService, navigationService, dialogService, settingService)
        {
            // A fresh line exists from construction on, so the property setters above can write
            // into it before InitializeAsync runs.
            TransferInDetail = new TransferInDetail();
            _productService = productService;
            _taxService = taxService;
            _batchService = batchService;

        }
        #endregion
        #region override Method
        public override async Task InitializeAsync(object data)
        {
            using (_dialogService.Loading("Loading"))
            {
                PageTitle = "Add Product Detail";
                SerialNumberButtonColor = "#fc0f03";
                // FractionalUnit is set through the converter type rather than an instance, so
                // every binding that uses it sees this value; it is reset here before an edited
                // product may turn it on.
                FractionalUnitDecimalConverter.FractionalUnit = false;
                var productResponse = await _productService.GetProductForSale();
                ProductList = productResponse?.ModelList;
                // Item1 is the line to edit, or null to add a new one; Item2 is the warehouse id.
                // Any other shape of data makes this cast throw.
                Tuple<TransferInDetail, int> res = (Tuple<TransferInDetail, int>)data;
                warehouseid = res.Item2;
                if (res.Item1 != null)
                {
                    PageTitle = "Edit Product Detail";
                    HasBatch = false;
                    TransferInDetail = res.Item1;
                    if (TransferInDetail?.Product != null && TransferInDetail.Product.FractionalUnit)
                        FractionalUnitDecimalConverter.FractionalUnit = TransferInDetail.Product.FractionalUnit;
                    if (TransferInDetail?.Product != null && TransferInDetail.Product.HasSerialNumber)
                    {
                        HasSerial = true;
                        if (!string.IsNullOrEmpty(TransferInDetail.SerialNumber))
                        {
                            if (TransferInDetail.Quantity == 1 && TransferInDetail.SerialNumber.ToCharArray().Any())
                            {
                                SerialNumberButtonColor = "#2abf95";
                            }
                            // IndexOf must be greater than 0, so a string starting with "|" is not
                            // treated as a list. For "A|B" with quantity 2, the split count
                            // matches and the colour becomes #2abf95.
                            if (TransferInDetail.SerialNumber.IndexOf("|") > 0)
                            {
                                if (TransferInDetail.SerialNumber.Split('|').Count() == Convert.ToInt32(TransferInDetail.Quantity))
                                {
                                    SerialNumberButtonColor = "#2abf95";
                                }
                            }
                        }
                        else
                        {
                            SerialNumberButtonColor = "#fc0f03";
                        }
                    }
                    if (TransferInDetail?.ProductId != null)
                    {
                        // If ProductList is null, the comparison with false is also false, so
                        // nothing is added. Otherwise the edited product is appended when the
                        // for-sale query did not return it, so the autocomplete can still select
                        // it.
                        if (ProductList?.Any(a => a.Id == TransferInDetail.ProductId) == false)
                            ProductList.Add(TransferInDetail.Product);

                        SelectedProduct = ProductList?.FirstOrDefault(a => a.Id == TransferInDetail?.ProductId);
                    }
                    if (TransferInDetail?.Product != null && TransferInDetail.Product.HasBatch)
                    {
                        HasBatch = true;

                        var batchResponse = await _batchService.GetBatchesByProductId(TransferInDetail.ProductId);
                        BatchList = batchResponse?.ModelList;
                        if (BatchList != null && BatchList.Count > 0)
                        {
                            if (TransferInDetail?.BatchId != null)
                            {
                                // An existing batch choice is restored. If the line had none, the
                                // earliest-expiring batch for the product is picked in the else
                                // branch.
                                SelectedBatch = BatchList.Where(a => a.Id == TransferInDetail?.BatchId).FirstOrDefault();
                            }
                            else
                            {
                                SelectedBatch = BatchList.OrderBy(x => x.ExpiryDate).FirstOrDefault(a => a.ProductId == TransferInDetail?.ProductId);
                            }
                        }
                    }
                    // This runs last, so its result replaces the colours chosen in the
                    // serial-number block above.
                    SetSerialNumberButtonColor();

                }
                // Cleared only after loading, so selection changes raised while preloading are
                // ignored by OnProductChange.
                Flag = 0;
            }
        }
        #endregion
        #region Command

        /// <summary>
        /// Gets the save command.
        /// </summary>
        /// <value>The save command.</value>
        /// 
        public ICommand SaveCommand => new Command(OnSaveTransferInDetail);
        public ICommand AddSerialNumberCommand => new Command<object>(OnAddSerialNumberCommand);

        private async void OnAddSerialNumberCommand(object obj)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                // The serial screen gets the current serials, the "transferin" context, line id,
                // quantity, warehouse and product id as one tuple.
                var tupleData = new Tuple<string, string, int, decimal?, int?, int>(TransferInDetail.SerialNumber, "transferin", TransferInDetail.Id, TransferInDetail.Quantity, warehouseid, TransferInDetail.ProductId) as object;
                await _navigationService.NavigateToAsync<SerialNumberViewModel>(tupleData);
                // The subscription is made after navigation and removes itself on the first
                // message, so each command use handles one result. It then navigates back and
                // marks the button #2abf95 only when ScannedCount equals ScanQuantity.
                MessagingCenter.Subscribe<SerialNumberViewModel, SerialNumber>(this, MessagingConstants.ScanSerialNumbersforProduct, async (sender, arg) =>
                {
                    MessagingCenter.Unsubscribe<SerialNumberViewModel, SerialNumber>(this, MessagingConstants.ScanSerialNumbersforProduct);
                    await _navigationService.NavigateBackAsync();
                    TransferInDetail.SerialNumber = arg.ProductSerialNumber;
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

        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        /// <value>The cancel command.</value>
        public ICommand CancelCommand => new Command(OnCancelTransferInDetail);

        private async void OnCancelTransferInDetail()
        {
            using (_dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }


        /// <summary>
        /// Validates the line and, if valid, clears its error display and broadcasts it on
        /// UpdateTransferInDetailList. It does not navigate back itself; an invalid line just hides
        /// the dialog.
        /// </summary>
        private void OnSaveTransferInDetail()
        {
            var dlg = _dialogService.Loading("Loading");
            dlg.Show();
            IsBusy = true;
            if (TransferInDetail.ValidateProperties())
            {
                IsBusy = false;
                TransferInDetail.BorderColor = "Transparent";
                TransferInDetail.DisplayError = false;

                // A new line gets a GUID here. An edited line keeps its existing one, so the
                // listener receives the same identifier it already holds.
                if (TransferInDetail.TransferInDetialGUID == null)
                {
                    TransferInDetail.TransferInDetialGUID = Guid.NewGuid();
                }
                MessagingCenter.Send(this, MessagingConstants.UpdateTransferInDetailList, transferInDetail);
                dlg.Hide();
            }
            else
            {
                IsBusy = false;
                dlg.Hide();
            }
        }
        /// <summary>
        /// Gets the AutocompleteSelectionChange command.
        /// </summary>
        /// <value>The AutocompleteSelectionChange command.</value>
        public ICommand ProductChangeCommand => new Command<SelectionChangedEventArgs>(OnProductChange);

        private async void OnProductChange(SelectionChangedEventArgs e)
        {
            // Default quantity applied when a product is chosen while the line's quantity is 0 or
            // less.
            var zero = 1;
            if (Flag == 0)
            {
                // An empty value means the product was cleared: quantity, symbol and fractional
                // display are reset along with the selection.
                if (e.Value == "")
                {
                    SelectedProduct = null;
                    TransferInDetail.Quantity = 0;
                    MySymbol = "";
                    FractionalUnitDecimalConverter.FractionalUnit = false;
                }
                else
                {
                    if (((Product)e.Value).HasBatch)
                    {
                        HasBatch = true;
                        var batchResponse = await _batchService.GetBatchesByProductId(((Product)e.Value).Id);
                        BatchList = batchResponse?.ModelList;
                        if (BatchList != null && BatchList.Count > 0)
                        {
                            // Picks the first returned batch for the product, unlike the edit
                            // path, which orders by expiry date.
                            SelectedBatch = BatchList.FirstOrDefault(a => a.ProductId == ((Product)e.Value).Id);
                        }
                    }
                    else
                    {
                        HasBatch = false;
                    }
                    if (((Product)e.Value).HasSerialNumber)
                    {
                        HasSerial = true;
                    }
                    // Example: quantity 0 and SalePrice 12.50 give quantity 1 and NetAmount 12.50;
                    // an existing quantity 3 is kept, giving 37.50.
                    TransferInDetail.Quantity = TransferInDetail.Quantity > 0 ? TransferInDetail.Quantity : zero;
                    MySymbol = ((Product)e.Value).Symbol;
                    // Reads the bound SelectedProduct, not e.Value, so the selection binding must
                    // already hold the chosen product when this runs.
                    TransferInDetail.Description = selectedProduct.Description;
                    TransferInDetail.SalePrice = selectedProduct.SalePrice;
                    TransferInDetail.NetAmount = selectedProduct.SalePrice * TransferInDetail.Quantity;
                    FractionalUnitDecimalConverter.FractionalUnit = ((Product)e.Value).FractionalUnit;

                }

            }
            if (Flag == 1)
            {
                Flag = 0;

            }
        }

        /// <summary>
        /// Gets the AutocompleteValueChange command.
        /// </summary>
        /// <value>The AutocompleteValueChange command.</value>
        public ICommand ProductValueCommand => new Command<ValueChangedEventArgs>(OnProductValueChange);

        private async void OnProductValueChange(ValueChangedEventArgs e)
        {
            // Re-queries for-sale products using the typed text, and null when there are no event
            // args, then replaces the autocomplete source.
            var productModel = await _productService.GetProductForSale(e?.Value);
            ProductList = productModel?.ModelList;
        }

        /// <summary>
        /// Gets the Chanage Quantity command.
        /// </summary>
        /// <value>The Chanage Quantity command.</value>
        public ICommand QunatityChangeCommand => new Command(CalculateNetAmount);
        /// <summary>
        /// Recomputes NetAmount from SalePrice and Quantity, then re-checks the serial colour,
        /// because a new quantity can make an existing serial list match or stop matching.
        /// </summary>
        public void CalculateNetAmount()
        {
            TransferInDetail.NetAmount = TransferInDetail.SalePrice * TransferInDetail.Quantity;
            SetSerialNumberButtonColor();
        }

        /// <summary>
        /// Compares serials to quantity. With "A|B|C" and quantity 3 the colour is #2abf95, and
        /// with quantity 4 it is #fc0f03. A single serial counts as complete only when quantity is
        /// 1, and an empty serial string is #fc0f03.
        /// </summary>
        private void SetSerialNumberButtonColor()
        {
            var one = 1;
            if (!string.IsNullOrEmpty(TransferInDetail.SerialNumber))
            {
                if (TransferInDetail.SerialNumber.IndexOf("|") > 0)
                {
                    // Convert.ToInt32 rounds a decimal quantity to the nearest integer, ties to
                    // even, so 2.5 compares as 2 and 3.5 as 4.
                    if (TransferInDetail.SerialNumber.Split('|').Count() == Convert.ToInt32(TransferInDetail.Quantity))
                    {
                        SerialNumberButtonColor = "#2abf95";
                        return;
                    }
                    SerialNumberButtonColor = "#fc0f03";
                    return;
                }
                if (TransferInDetail.Quantity == one)
                {
                    SerialNumberButtonColor = "#2abf95";
                    return;
                }
                SerialNumberButtonColor = "#fc0f03";
            }
            SerialNumberButtonColor = "#fc0f03";
        }
        #endregion
    }


}
