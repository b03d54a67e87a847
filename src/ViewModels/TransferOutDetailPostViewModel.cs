/*
 * Backs a page for adding or editing one transfer-out line item. InitializeAsync receives a tuple
 * holding the existing detail (or null) and a warehouse id, loads the products for sale, and when
 * editing restores the product, batch, serial and fractional-unit state. Picking a product in the
 * autocomplete fills in price, quantity, net amount and batches, while typed text reloads the
 * product list. Serial numbers are captured on a separate page whose result comes back through
 * MessagingCenter and colours the serial button. Saving validates the detail, gives it a GUID if
 * it has none, and broadcasts it through MessagingCenter instead of storing it here.
 */
using Acr.UserDialogs;
using LorroTix.Constants;
using LorroTix.Converters;
using LorroTix.Models;
using LorroTix.ViewModels.Base;
using LorroTix.Services.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using System.ComponentModel.DataAnnotations;
using Syncfusion.SfAutoComplete.XForms;
using ValueChangedEventArgs = Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs;
using SelectionChangedEventArgs = Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs;

namespace LorroTix.ViewModels
{
    public class TransferOutDetailPostViewModel : ViewModelBase
    {
        #region Services
        private readonly IProductService _productService;
        private readonly ITaxesService _taxService;
        private readonly IBatchService _batchService;
        #endregion

        #region properties
        private TransferOutDetail transferOutDetail;
        public TransferOutDetail TransferOutDetail
        {
            get { return transferOutDetail; }
            set { SetProperty(ref transferOutDetail, value); }
        }

        /// <summary>
        /// While this is 1, OnProductChange skips its body and only resets it to 0. InitializeAsync
        /// also sets it to 0 once loading ends, so only selection changes made after that reset or
        /// fill the detail.
        /// </summary>
        public int Flag { get; set; } = 1;
        private List<Product> productList;
        public List<Product> ProductList
        {
            get { return productList; }
            set { SetProperty(ref productList, value); }
        }

        private Product selectedProduct;
        public Product SelectedProduct
        {
            get { return selectedProduct; }
            // Mirrors the selection into TransferOutDetail. A null product sets ProductId to 0 and
            // Product to null. The constructor creates the detail first so this setter always has
            // one to write into.
            set
            {
                SetProperty(ref selectedProduct, value);
                TransferOutDetail.ProductId = selectedProduct != null ? selectedProduct.Id : 0;
                TransferOutDetail.Product = selectedProduct;

            }
        }
        private List<Batch> batchList;
        public List<Batch> BatchList
        {
            get { return batchList; }
            set { SetProperty(ref batchList, value); }
        }

        private Batch selectedBatch;
        public Batch SelectedBatch
        {
            get { return selectedBatch; }
            // A null value leaves the detail's earlier BatchId and Batch as they were; only a real
            // batch overwrites them.
            set
            {
                SetProperty(ref selectedBatch, value);

                if (selectedBatch != null)
                {
                    TransferOutDetail.BatchId = selectedBatch != null ? selectedBatch.Id : 0;
                    TransferOutDetail.Batch = selectedBatch;
                }
                

            }
        }

        /// <summary>
        /// Taken from the navigation tuple in InitializeAsync and handed to the serial-number page.
        /// </summary>
        private int warehouseid;
        #endregion

        #region Constructor
        public TransferOutDetailPostViewModel(IConnectionService connectionService, INavigationService navigationService, IProductService productService, IDialogService dialogService, ISettingsService settingService, ITaxesService taxService, IBatchService batchService)
            : base(connectionService, navigationService, dialogService, settingService)
        {
            TransferOutDetail = new TransferOutDetail();
            _productService = productService;
            _taxService = taxService;

            _batchService = batchService;

        }
        #endregion

        #region Icommands


        /// <summary>
        /// These expression-bodied properties build a new Command on every read.
        /// </summary>
        public ICommand SaveCommand => new Command(OnSaveTransferOutDetail);

        public ICommand AddSerialNumberCommand => new Xamarin.Forms.Command<Object>(OnAddSerialNumberCommand);

        private async void OnAddSerialNumberCommand(Object obj)
        {
            using (var dialog = _dialogService.Loading("Loading"))
            {
                dialog.Show();

                IsBusy = true;

                // Packs the current serial string, the "transferout" context, the detail id,
                // quantity, warehouse id and product id as the navigation parameter for
                // SerialNumberViewModel.
                var model = new Tuple<string, string, int, decimal?, int?, int>
                  (
                     TransferOutDetail.SerialNumber,
                      "transferout",
                      TransferOutDetail.Id,
                      TransferOutDetail.Quantity,
                      warehouseid,
                      TransferOutDetail.ProductId
                  );
                await _navigationService.NavigateToAsync<SerialNumberViewModel>(model);

                // The subscription is registered after navigation completes. The handler
                // unsubscribes first, so each opening of the page delivers at most one result. It
                // then returns, stores the combined serial string and turns the button green only
                // when the scanned count equals the requested quantity.
                MessagingCenter.Subscribe<SerialNumberViewModel, SerialNumber>(this, MessagingConstants.ScanSerialNumbersforProduct, async (sender, arg) =>
                {
                    MessagingCenter.Unsubscribe<SerialNumberViewModel, SerialNumber>(this, MessagingConstants.ScanSerialNumbersforProduct);
                    await _navigationService.NavigateBackAsync();
                    TransferOutDetail.SerialNumber = arg.ProductSerialNumber;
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
                dialog.Hide();
            }


        }
        public ICommand CancelCommand => new Command(OnCancelTransferOutDetail);

        private async void OnCancelTransferOutDetail()
        {
            using (var dialog = _dialogService.Loading("Loading"))
            {

                await _navigationService.NavigateBackAsync();
            }

        }
        /// <summary>
        /// Validation failure only hides the dialog, so the page stays open showing whatever errors
        /// ValidateProperties set.
        /// </summary>
        private void OnSaveTransferOutDetail()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            if (TransferOutDetail.ValidateProperties())
            {

                IsBusy = false;
                TransferOutDetail.BorderColor = "Transparent";
                TransferOutDetail.DisplayError = false;
                // An existing GUID is kept, so re-saving an edited row sends the same identifier
                // it already had.
                if (!TransferOutDetail.TransferOutDetialGUID.HasValue)
                {
                    TransferOutDetail.TransferOutDetialGUID = Guid.NewGuid();

                }
                // The detail object itself is the payload, so subscribers receive this same
                // instance rather than a copy.
                MessagingCenter.Send(this, MessagingConstants.UpdateTransferOutDetailList, transferOutDetail);
                dialog.Hide();

            }
            else
            {

                dialog.Hide();
            }


        }
        public ICommand ProductChangeCommand => new Command<SelectionChangedEventArgs>(OnProductChange);
        private async void OnProductChange(SelectionChangedEventArgs e)
        {
            int countqunatity = 1;

            if (Flag == 0)
            {
                // A Value that is reference-equal to the empty string literal counts as a cleared
                // box. Serial and batch flags, the selection, quantity, description, price, net
                // amount and symbol are all reset.
                if ((object)e.Value == (object)"")
                {
                    HasSerial = false;
                    HasBatch = false;
                    SelectedProduct = null;
                    TransferOutDetail.Quantity = 0;
                    TransferOutDetail.Description = "";
                    TransferOutDetail.SalePrice = 0;
                    transferOutDetail.NetAmount = 0;
                    MySymbol = "";

                    FractionalUnitDecimalConverter.FractionalUnit = false;

                }
                else
                {
                    // Any other value is cast to Product. An object of another type would throw
                    // InvalidCastException here.
                    var product = (Product)e.Value;

                    if (product.HasSerialNumber)
                    {
                        HasSerial = true;
                    }

                    if (product.HasBatch)
                    {

                        HasBatch = true;
                        // Batches are fetched for the chosen product, and the first one whose
                        // ProductId matches is preselected.
                        var result = await _batchService.GetBatchesByProductId(product.Id, null);
                        BatchList = result?.ModelList;
                        if (BatchList != null && BatchList.Count > 0)
                            SelectedBatch = BatchList.FirstOrDefault(a => a.ProductId == product.Id);
                    }
                    else
                    {
                        HasBatch = false;
                    }
                    TransferOutDetail.SalePrice = product.SalePrice;
                    // An existing positive quantity is kept, otherwise 1. For example, quantity 0
                    // with price 12.5 gives quantity 1 and net 12.5; quantity 3 gives net 37.5.
                    // Out and received quantities restart at 0.
                    TransferOutDetail.Quantity = TransferOutDetail.Quantity > 0 ? TransferOutDetail.Quantity : countqunatity;
                    TransferOutDetail.NetAmount = TransferOutDetail.SalePrice * TransferOutDetail.Quantity;
                    TransferOutDetail.OutQuantity = 0;
                    TransferOutDetail.ReceivedQuantity = 0;

                    MySymbol = product.Symbol;
                    TransferOutDetail.Description = selectedProduct.Description;
                    FractionalUnitDecimalConverter.FractionalUnit = product.FractionalUnit;
                }

            }
            if (Flag == 1)
                Flag = 0;

        }
        public ICommand ProductValueCommand => new Command<ValueChangedEventArgs>(OnProductValueChange);
        private async void OnProductValueChange(ValueChangedEventArgs e)
        {
            // Each text change re-queries products for sale using the typed text. A null response
            // leaves ProductList null.
            var result = await _productService.GetProductForSale(e?.Value);


            ProductList = result?.ModelList;

        }
        public ICommand EntryChangeCommand => new Command(CalculateNetAmount);
        /// <summary>
        /// Recomputes net as price times quantity, for example 2.5 × 4 = 10. It then recolours the
        /// serial button, because the expected serial count follows the quantity.
        /// </summary>
        public void CalculateNetAmount()
        {

            TransferOutDetail.NetAmount = TransferOutDetail.SalePrice * TransferOutDetail.Quantity;
            SetSerialNumberButtonColor();

        }
        #endregion

        #region Methods

        /// <summary>
        /// data must be a Tuple&lt;TransferOutDetail, int?&gt; with a non-null Item2; otherwise the
        /// cast or .Value throws. A null Item1 means add mode, and the fresh detail from the
        /// constructor is kept.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            using (var dialog = _dialogService.Loading("Loading"))
            {

                PageTitle = "Add Product Detail";
                SerialNumberButtonColor = "#fc0f03";
                FractionalUnitDecimalConverter.FractionalUnit = false;
                var items = await _productService.GetProductForSale(null);

                ProductList = items?.ModelList;
                var model = (Tuple<TransferOutDetail, int?>)data;

                warehouseid = model.Item2.Value;

                if (model.Item1 != null)
                {
                    PageTitle = "Edit Product Detail";
                    HasBatch = false;
                    TransferOutDetail = model.Item1;
                    if (TransferOutDetail?.Product != null && TransferOutDetail.Product.FractionalUnit)
                    {
                        FractionalUnitDecimalConverter.FractionalUnit = TransferOutDetail.Product.FractionalUnit;
                    }
                    if (TransferOutDetail?.Product != null && TransferOutDetail.Product.HasSerialNumber)
                    {
                        HasSerial = true;
                        SetSerialNumberButtonColor();
                    }
                    if (TransferOutDetail?.ProductId != null)
                    {

                        // The product being edited may not be in the for-sale list. It is appended
                        // so that SelectedProduct can find it and the autocomplete can display it.
                        if (ProductList != null && !ProductList.Any(a => a.Id == TransferOutDetail.ProductId))
                        {
                            ProductList.Add(TransferOutDetail.Product);
                        }
                        SelectedProduct = ProductList?.FirstOrDefault(a => a.Id == TransferOutDetail?.ProductId);
                    }

                    if (TransferOutDetail?.Product != null && TransferOutDetail.Product.HasBatch)
                    {

                        HasBatch = true;
                        var result = await _batchService.GetBatchesByProductId(TransferOutDetail.ProductId, null);
                        BatchList = result?.ModelList;
                        if (BatchList != null && BatchList.Count > 0)
                        {
                            // An edited detail keeps its stored batch. Failing that, the batch
                            // with the earliest ExpiryDate for the product is chosen.
                            if (TransferOutDetail?.BatchId != null)
                                SelectedBatch = BatchList.Where(a => a.Id == TransferOutDetail?.BatchId).FirstOrDefault();
                            else
                                SelectedBatch = BatchList.OrderBy(x => x.ExpiryDate).FirstOrDefault(a => a.ProductId == TransferOutDetail?.ProductId);
                        }

                    }
                }

                // Loading is done, so from now on product selection events run their full logic.
                Flag = 0;

            }

        }
        /// <summary>
        /// Serial numbers are held as one pipe-separated string. The button is green when the
        /// number of parts equals the quantity converted to int. For example, "A|B|C" with quantity
        /// 3 is green and with quantity 2 is red. A string with no pipe after its first character
        /// counts as one serial and is green only when quantity is exactly 1. An empty or null
        /// string is always red.
        /// </summary>
        private void SetSerialNumberButtonColor()
        {
            if (!string.IsNullOrEmpty(TransferOutDetail.SerialNumber))
            {
                if (TransferOutDetail.SerialNumber.IndexOf("|") > 0)
                {
                    // Convert.ToInt32 rounds a decimal to the nearest integer, with halves going
                    // to even, so a fractional quantity of 2.5 expects 2 parts.
                    if (TransferOutDetail.SerialNumber.Split('|').Count() == Convert.ToInt32(TransferOutDetail.Quantity))
                    {
                        SerialNumberButtonColor = "#2abf95";
                    }
                    else
                    {
                        SerialNumberButtonColor = "#fc0f03";
                    }

                }
                else
                {
                    if (TransferOutDetail.Quantity == 1)
                    {
                        SerialNumberButtonColor = "#2abf95";
                    }
                    else
                    {
                        SerialNumberButtonColor = "#fc0f03";
                    }
                }


            }
            else
            {
                SerialNumberButtonColor = "#fc0f03";
            }
        }
        #endregion
    }
}
