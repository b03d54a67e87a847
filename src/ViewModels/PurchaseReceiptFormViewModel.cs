/*
 * Drives the form for adding, editing, revising and copying one goods-receiving purchase receipt.
 * InitializeAsync fills the warehouse, vendor, series and master group lists, and the Selected*
 * setters write each choice into the current PurchaseReceipt. The PurchaseReceipt property holds
 * the shared state, and each assignment to it recomputes the Show* button flags from the receipt's
 * Id and Status. The options sheet offers the same status-based choices. Save, status and invoice
 * actions go through IPurchaseReceiptService, announce the result over MessagingCenter, and then
 * navigate or reset the form.
 */
namespace LorroTix.ViewModels
{
    using Acr.UserDialogs;
    using Refit;
    using LorroTix.Constants;
    using LorroTix.Enumerations;
    using LorroTix.Extensions;
    using LorroTix.Models;
    using LorroTix.Services.Interface;
    using LorroTix.ViewModels.Base;
    using Syncfusion.XForms.ComboBox;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Xamarin.Forms;

    /// <summary>
    /// Members such as _settingsService, _dialogService, _navigationService, client, IsBusy,
    /// IsEnabled, Height and the Show* flags are not declared in this class and come from
    /// ViewModelBase.
    /// </summary>
    internal class PurchaseReceiptFormViewModel : ViewModelBase
    {
        #region Private Variablen
        private readonly IPurchaseReceiptService _purchaseReceiptService;
        private readonly IWarehouseService _warehouseService;
        private readonly IMasterGroupService _masterGroupService;
        private readonly IAttachmentService _mediaAttachmentService;
        private readonly IVendorService _vendorService;
        private readonly IProductService _productService;
        /// <summary>
        /// Backing field of PurchaseReceipt. SelectedWarehouse and the warehouse lookup in
        /// InitializeAsync go through this field, so they change the receipt without running
        /// ShowActionButtons.
        /// </summary>
        private PurchaseReceipt _purchaseReceipt;
        private List<Warehouse> warehouseList;
        private Warehouse selectedWarehouse;
        private ObservableCollection<Vendor> vendorList;
        private Vendor selectedVendor;
        /// <summary>
        /// Holds "#4cc4ff" when the receipt has at least one detail line and "Red" when it has
        /// none. It is set after edits, copies, saves and failed validation.
        /// </summary>
        private string purchaseReceiptDetailButtonBorderColor;
        private List<MasterGroup> masterGroupsList;
        private MasterGroup selectedMasterGroup;
        private List<string> seriesList;
        private string selectedSeries;
        #endregion
        #region Public Variablen
        public int Flag { get; set; } = 1;

        /// <summary>
        /// Row position recorded by OnSwipe, or -1 when the swipe event has no arguments.
        /// OnDeletePurchaseReceiptDetail uses it as an index into PurchaseReceiptDetails and
        /// refuses to delete at -1.
        /// </summary>
        public int ItemIndex { get; set; }

        public PurchaseReceipt PurchaseReceipt
        {
            get { return _purchaseReceipt; }
            set
            {
                // SetProperty runs first, so ShowActionButtons reads the new receipt. The button
                // flags therefore always follow whichever receipt was assigned last, whether it
                // was loaded, copied, revised or blank.
                SetProperty(ref _purchaseReceipt, value);
                ShowActionButtons();
            }
        }

        /// <summary>
        /// Maps the receipt to one of five button layouts, tested in order: a saved receipt that is
        /// Void or Invoiced, a saved receipt strictly between Pending and Void, any other saved
        /// receipt at or above Pending, a saved receipt below Pending, and an unsaved one (Id 0 or
        /// less). OnDisplayActionSheetCommand repeats the same tests to choose its menu.
        /// </summary>
        private void ShowActionButtons()
        {
            // A saved receipt that is Void or Invoiced can only be copied, printed or sent.
            if (PurchaseReceipt.Id > 0 && (PurchaseReceipt.Status == PurchaseReceiptStatus.Void || PurchaseReceipt.Status == PurchaseReceiptStatus.Invoiced))
            {
                ShowOptionButton = false;
                ShowSaveButton = false;
                ShowReviseButton = false;
                ShowAfterApprovedButton = false;
                ShowCopyPrintButton = true;
                ShowPendingOptionButton = false;
            }
            else if (PurchaseReceipt.Id > 0 && PurchaseReceipt.Status > PurchaseReceiptStatus.Pending && PurchaseReceipt.Status < PurchaseReceiptStatus.Void)
            {
                // A saved receipt with a status strictly between Pending and Void can no longer be
                // saved. It shows the after-approval actions plus copy and print.
                ShowOptionButton = false;
                ShowSaveButton = false;
                ShowReviseButton = false;
                ShowAfterApprovedButton = true;
                ShowCopyPrintButton = true;
                ShowPendingOptionButton = false;
            }
            else if (PurchaseReceipt.Id > 0 && PurchaseReceipt.Status >= PurchaseReceiptStatus.Pending)
            {
                // This branch covers Pending itself and any other status at or above Pending that
                // the two branches above did not catch. The receipt stays savable and shows the
                // option button.
                ShowOptionButton = true;
                ShowSaveButton = true;
                ShowReviseButton = false;
                ShowAfterApprovedButton = false;
                ShowCopyPrintButton = true;
                ShowPendingOptionButton = false;
            }
            else if (PurchaseReceipt.Id > 0)
            {
                // A saved receipt whose status is below Pending is the only case that shows the
                // pending option.
                ShowSaveButton = true;
                ShowReviseButton = false;
                ShowPendingOptionButton = true;
                ShowOptionButton = true;
                ShowAfterApprovedButton = false;
                ShowCopyPrintButton = true;
            }
            else
            {
                // An Id of 0 or less means the server has not stored the receipt yet. Only Save
                // shows, because copy, print and the status actions all send PurchaseReceipt.Id.
                ShowOptionButton = false;
                ShowSaveButton = true;
                ShowReviseButton = false;
                ShowAfterApprovedButton = false;
                ShowCopyPrintButton = false;
                ShowPendingOptionButton = false;
            }

        }
        public List<Warehouse> WarehouseList
        {
            get { return warehouseList; }
            set
            {
                SetProperty(ref warehouseList, value);
            }
        }

        public Warehouse SelectedWarehouse
        {
            get { return selectedWarehouse; }
            set
            {
                // Setting null stores WarehouseId 0 and a null Warehouse. The value goes into
                // whichever object _purchaseReceipt holds at that moment, so code that swaps the
                // receipt afterwards must select the warehouse again.
                SetProperty(ref selectedWarehouse, value);
                _purchaseReceipt.WarehouseId = selectedWarehouse != null ? selectedWarehouse.Id : 0;
                _purchaseReceipt.Warehouse = selectedWarehouse;
            }
        }

        public ObservableCollection<Vendor> VendorList
        {
            get { return vendorList; }
            set
            {
                SetProperty(ref vendorList, value);
            }
        }

        public Vendor SelectedVendor
        {
            get { return selectedVendor; }
            set
            {
                // SetProperty runs before the checks, so selectedVendor already holds the new
                // value when the branches below read it.
                SetProperty(ref selectedVendor, value);
                if (selectedVendor != null)
                {
                    // The existing detail lines and attachments are dropped only if all three
                    // hold: the receipt already had a vendor (VendorId above 0), the new vendor's
                    // Id differs, and Attachments is not null. For example, going from VendorId 5
                    // to vendor 8 clears them, reselecting 5 keeps them, and a new receipt with
                    // VendorId 0 keeps them.
                    if (PurchaseReceipt.VendorId > 0 && PurchaseReceipt.VendorId != selectedVendor.Id)
                        if (PurchaseReceipt.Attachments != null)
                        {
                            PurchaseReceipt.PurchaseReceiptDetails.Clear();
                            PurchaseReceipt.Attachments.Clear();
                        }

                    // Vendor is replaced by a new Contact that copies the Id, currency fields and
                    // Name of the selected vendor. A null selection skips this block and leaves
                    // VendorId and Vendor on the receipt as they were.
                    PurchaseReceipt.VendorId = selectedVendor?.Id ?? 0;
                    PurchaseReceipt.Vendor = new Contact
                    {
                        Id = selectedVendor.Id,
                        CurrencyId = SelectedVendor.CurrencyId,
                        CurrencyCode = selectedVendor.CurrencyCode,
                        CurrencySymbol = selectedVendor.CurrencySymbol,
                        Name = selectedVendor.Name
                    };
                }
                else
                    selectedVendor = null;

            }
        }

        /// <summary>
        /// Bound property for the detail button border. Only "#4cc4ff" and "Red" are assigned to it
        /// in this class.
        /// </summary>
        public string PurchaseReceiptDetailButtonBorderColor
        {
            get { return purchaseReceiptDetailButtonBorderColor; }
            set
            {
                SetProperty(ref purchaseReceiptDetailButtonBorderColor, value);
            }
        }

        public List<MasterGroup> MasterGroupsList
        {
            get { return masterGroupsList; }
            set
            {
                SetProperty(ref masterGroupsList, value);
            }
        }

        public MasterGroup SelectedMasterGroup
        {
            get { return selectedMasterGroup; }
            set
            {
                // Setting null leaves the receipt's MasterGroupId and MasterGroup unchanged. Only
                // a non-null group is written through.
                SetProperty(ref selectedMasterGroup, value);
                if (selectedMasterGroup != null)
                {
                    PurchaseReceipt.MasterGroupId = selectedMasterGroup?.Id;
                    PurchaseReceipt.MasterGroup = selectedMasterGroup;
                }
            }
        }

        public List<string> SeriesList
        {
            get { return seriesList; }
            set
            {
                SetProperty(ref seriesList, value);
            }
        }

        public string SelectedSeries
        {
            get { return selectedSeries; }
            set
            {
                // Unlike the master group setter, this always writes through, so a null series
                // clears PurchaseReceipt.Series.
                SetProperty(ref selectedSeries, value);
                PurchaseReceipt.Series = selectedSeries;
            }
        }
        #endregion
        /// <summary>
        /// Fetched when the instance is created. OnDownload attaches OnFileDownloaded to it for
        /// each download, which reports the outcome.
        /// </summary>
        private IDownloader downloader = DependencyService.Get<IDownloader>();

        #region Constructor
        /// <summary>
        /// The services are stored for later calls. The receipt is built first, and its setter runs
        /// ShowActionButtons with Id 0, which gives the save-only layout.
        /// </summary>
        public PurchaseReceiptFormViewModel (
                                            IConnectionService connectionService,
                                            INavigationService navigationService,
                                            IWarehouseService warehouseService,
                                            IVendorService vendorService,
                                            ICurrencyService currencyService,
                                            IDialogService dialogService,
                                            ISettingsService settingService,
                                            IPurchaseReceiptService purchaseReceiptService,
                                            IMasterGroupService masterGroupService,
                                            IAttachmentService mediaAttachmentService,
                                            IProductService productService) : base (connectionService, navigationService, dialogService, settingService)
        {
            // A new receipt starts dated today, with no time part, and uses the currency code from
            // settings.
            PurchaseReceipt = new PurchaseReceipt
            {
                Date = DateTime.Now.Date,
                CurrencyCode = _settingsService.CurrencyCodeSetting,
            };
            // Makes sure the detail list exists, so binding and validation never see a null
            // collection.
            PurchaseReceipt.PurchaseReceiptDetails = PurchaseReceipt.PurchaseReceiptDetails ?? new ObservableCollection<PurchaseReceiptDetail>();
            _vendorService = vendorService;
            _purchaseReceiptService = purchaseReceiptService;
            _masterGroupService = masterGroupService;
            _warehouseService = warehouseService;
            _productService = productService;
            _mediaAttachmentService = mediaAttachmentService;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Each command getter builds a new Command on every read. None of them has a CanExecute
        /// check, so the handlers themselves check IsEnabled, ItemIndex or the argument type.
        /// </summary>
        public ICommand OpenReviseCommand
        {
            get { return new Command(OnOpenRevisePurchaseReceipt); }
        }
        public ICommand CreatePurchaseInvoiceCommand
        {
            get { return new Command(OnCreatePurchaseInvoice); }
        }
        public ICommand MarkAsPendingCommand
        {
            get { return new Command(OnMarkAsPending); }
        }
        public ICommand MarkAsApprovedCommand
        {
            get { return new Command(OnMarkAsApproved); }
        }
        public ICommand MarkAsVoidCommand
        {
            get { return new Command(OnMarkAsVoid); }
        }
        public ICommand CopyPurchaseReceiptCommand
        {
            get { return new Command(OnCopyPurchaseReceipt); }
        }
        public ICommand PDFCommand
        {
            get { return new Command(OnPDFPurchaseReceipt); }
        }
        public ICommand SendCommand
        {
            get { return new Command(OnSendPurchaseReceipt); }
        }

        public ICommand SaveCommand
        {
            // The string CommandParameter selects the OnSave branch. The recognised values are
            // "SaveAndNew", "SaveAndClose", "SaveAndContinue", "SaveAndApprove" and "Revise".
            get { return new Command<string>(parameter => { OnSave(parameter); }); }
        }

        public ICommand TakeCommand
        {
            get { return new Command(OnPictureTake); }
        }

        public ICommand TakeAttachment
        {
            get { return new Command(OnTakeAttachment); }
        }

        public ICommand AttachmentOptions
        {
            get { return new Command(OnAttachmentOptions); }
        }
        public ICommand PickCommand
        {
            get { return new Command(OnPicturePick); }
        }

        public ICommand DeleteAttachmentCommand
        {
            // The bound item arrives as object, and OnDeleteAttachment ignores anything that is
            // not an Attachment.
            get { return new Command<object>(OnDeleteAttachment); }
        }

        public ICommand DownloadCommand
        {
            get { return new Command<object>(OnDownload); }
        }

        public ICommand WarehouseChangeCommand
        {
            get
            {
                return new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(warehouseChange);
            }
        }

        /// <summary>
        /// Only an empty value from the combo box is handled here, and it clears the selection.
        /// Non-empty selections reach SelectedWarehouse through binding.
        /// </summary>
        private void warehouseChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedWarehouse = null;
            }

        }

        public ICommand SeriesChangeCommand
        {
            get
            {
                return new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnSeriesChange);
            }
        }

        /// <summary>
        /// An empty value clears the series, and through the setter it also clears
        /// PurchaseReceipt.Series.
        /// </summary>
        private void OnSeriesChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedSeries = null;
            }
        }

        public ICommand DisplayActionSheetCommand
        {
            get { return new Command<object>(OnDisplayActionSheetCommand); }
        }

        /// <summary>
        /// Shows an options sheet that matches the current button layout. The chosen label is
        /// dispatched to the handler with the same meaning, and Cancel or dismissing the sheet does
        /// nothing.
        /// </summary>
        private async void OnDisplayActionSheetCommand(object obj)
        {
            // ShowReviseButton is true only after OnOpenRevisePurchaseReceipt, until the next
            // receipt assignment resets it. In that mode the only choice is Revise, which saves
            // through the "Revise" path.
            if (ShowReviseButton)
            {
                var action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel",
                                                                                                "Revise");

                switch (action)
                {
                    case "Cancel":
                        break;
                    case "Revise":
                        OnSave("Revise");
                        break;
                }
            }

            else
            {
                // The same status tests as ShowActionButtons, in the same order, so the sheet and
                // the visible buttons stay consistent.
                if (PurchaseReceipt.Id > 0 && (PurchaseReceipt.Status == PurchaseReceiptStatus.Void || PurchaseReceipt.Status == PurchaseReceiptStatus.Invoiced))
                {
                    var action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel",

                                                                                            "Copy", "Download PDF", "Send");

                    switch (action)
                    {
                        case "Cancel":
                            break;
                        case "Copy":
                            OnCopyPurchaseReceipt();
                            break;
                        case "Download PDF":
                            OnPDFPurchaseReceipt();
                            break;
                        case "Send":
                            OnSendPurchaseReceipt();
                            break;
                    }
                }
                else if (PurchaseReceipt.Id > 0 && PurchaseReceipt.Status > PurchaseReceiptStatus.Pending && PurchaseReceipt.Status < PurchaseReceiptStatus.Void)
                {
                    // An approved-range receipt gets no save choices. Revise opens revise mode
                    // instead of saving.
                    var action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel",
                                                                                        "Revise",
                                                                                      "Void", "Create Purchase Invoice", "Copy", "Download PDF", "Send");

                    switch (action)
                    {
                        case "Cancel":
                            break;
                        case "Revise":
                            OnOpenRevisePurchaseReceipt();
                            break;
                        case "Void":
                            OnMarkAsVoid();
                            break;
                        case "Create Purchase Invoice":
                            OnCreatePurchaseInvoice();
                            break;
                        case "Copy":
                            OnCopyPurchaseReceipt();
                            break;
                        case "Download PDF":
                            OnPDFPurchaseReceipt();
                            break;
                        case "Send":
                            OnSendPurchaseReceipt();
                            break;
                    }
                }
                else if (PurchaseReceipt.Id > 0 && PurchaseReceipt.Status >= PurchaseReceiptStatus.Pending)
                {
                    // Pending or a later non-final status offers the save variants and Approve,
                    // but not Pending.
                    var action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close",
                                                                                        "Save And New", "Save And Continue Edit",

                                                                                         "Save And Approve", "Approve", "Copy", "Download PDF", "Send");

                    switch (action)
                    {
                        case "Cancel":
                            break;
                        case "Save And Close":
                            OnSave("SaveAndClose");
                            break;
                        case "Save And New":
                            OnSave("SaveAndNew");
                            break;
                        case "Save And Continue Edit":
                            OnSave("SaveAndContinue");
                            break;
                        case "Save And Approve":
                            OnSave("SaveAndApprove");
                            break;
                        case "Approve":
                            OnMarkAsApproved();
                            break;
                        case "Copy":
                            OnCopyPurchaseReceipt();
                            break;
                        case "Download PDF":
                            OnPDFPurchaseReceipt();
                            break;
                        case "Send":
                            OnSendPurchaseReceipt();
                            break;
                    }
                }
                else if (PurchaseReceipt.Id > 0)
                {
                    // A saved receipt below Pending is the only case whose sheet also offers
                    // "Pending".
                    var action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close",
                                                                                       "Save And New", "Save And Continue Edit",

                                                                                         "Save And Approve", "Pending", "Approve", "Copy", "Download PDF", "Send");

                    switch (action)
                    {
                        case "Cancel":
                            break;
                        case "Save And Close":
                            OnSave("SaveAndClose");
                            break;
                        case "Save And New":
                            OnSave("SaveAndNew");
                            break;
                        case "Save And Continue Edit":
                            OnSave("SaveAndContinue");
                            break;
                        case "Save And Approve":
                            OnSave("SaveAndApprove");
                            break;
                        case "Pending":
                            OnMarkAsPending();
                            break;
                        case "Approve":
                            OnMarkAsApproved();
                            break;
                        case "Copy":
                            OnCopyPurchaseReceipt();
                            break;
                        case "Download PDF":
                            OnPDFPurchaseReceipt();
                            break;
                        case "Send":
                            OnSendPurchaseReceipt();
                            break;
                    }
                }
                else
                {
                    // An unsaved receipt has no server Id, so only the four save variants are
                    // offered.
                    var action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close",
                                                                                         "Save And New", "Save And Continue Edit",

                                                                                         "Save And Approve");

                    switch (action)
                    {
                        case "Cancel":
                            break;
                        case "Save And Close":
                            OnSave("SaveAndClose");
                            break;
                        case "Save And New":
                            OnSave("SaveAndNew");
                            break;
                        case "Save And Continue Edit":
                            OnSave("SaveAndContinue");
                            break;
                        case "Save And Approve":
                            OnSave("SaveAndApprove");
                            break;

                    }
                }
            }
        }

        /// <summary>
        /// Turns the shown receipt into a new editable draft. Products are fetched, Populate fills
        /// a fresh receipt from the current one, the status is set to Draft, and the result becomes
        /// PurchaseReceipt.
        /// </summary>
        private async void OnCopyPurchaseReceipt()
        {
            // The loading dialog is shown only after a one-second wait.
            IProgressDialog dialog = _dialogService.Loading("Loading");
            await Task.Delay(1000);
            dialog.Show();
            IsBusy = false;
            IsVendorEnabled = true;
            IsEnabled = true;
            PageTitle = "Add Good Receiving";

            PurchaseReceipt PurchaseReceiptLast = new PurchaseReceipt();
            PurchaseReceiptLast.Date = DateTime.Now.Date;
            PurchaseReceiptLast.CurrencyCode = _settingsService.CurrencyCodeSetting;
            List<Product> list = new List<Product>();
            // A null response leaves the product list empty. A response whose ModelList is null
            // makes list null before it is passed to Populate.
            ResponseModel<Product> response = await _productService.GetProducts();
            if (response != null)
                list = response.ModelList?.ToList();

            PurchaseReceiptLast.Populate(PurchaseReceipt, list);

            // The copy starts as Draft, whatever status the source receipt had.
            PurchaseReceiptLast.Status = PurchaseReceiptStatus.Draft;

            // The setter reruns ShowActionButtons for the copy, with whatever Id Populate left on
            // it.
            PurchaseReceipt = PurchaseReceiptLast;

            PurchaseReceipt.PurchaseReceiptDetails = PurchaseReceipt.PurchaseReceiptDetails ?? new System.Collections.ObjectModel.ObservableCollection<PurchaseReceiptDetail>();
            {
                foreach (PurchaseReceiptDetail item in PurchaseReceipt.PurchaseReceiptDetails)
                {
                    // MyQuantity is the rounded quantity followed by the unit symbol. A null
                    // quantity counts as 0. For example, 2.456 with FractionalUnit true becomes
                    // "2.46 kg", and 2.6 with FractionalUnit false becomes "3 pcs". Math.Round
                    // rounds halves to even, so 2.5 with 0 digits gives 2.
                    item.MyQuantity = Math.Round(item.Quantity.HasValue ? item.Quantity.Value : 0, item.Product.FractionalUnit ? 2 : 0).ToString() + " " + item.Product.Symbol;
                    // This is set inside the loop, so with no detail lines the body never runs and
                    // the border color keeps its previous value.
                    PurchaseReceiptDetailButtonBorderColor = PurchaseReceipt.PurchaseReceiptDetails.Any() ? "#4cc4ff" : "Red";

                }


                // Height goes back to 0 and the flags are recomputed before the dialog closes.
                Height = 0;
                ShowActionButtons();
                dialog.Hide();
                PurchaseReceiptLast = null;
            }
        }

        /// <summary>
        /// Reloads the receipt from the server and opens revise mode, with the vendor locked
        /// through IsVendorEnabled false.
        /// </summary>
        private async void OnOpenRevisePurchaseReceipt()
        {
            IProgressDialog dialog = _dialogService.Loading("Loading");
            await Task.Delay(1000);
            dialog.Show();
            IsBusy = false;
            IsEnabled = true;
            IsVendorEnabled = false;
            PageTitle = "Revise Good Receiving";

            // The whole current receipt is passed to the lookup, and the result replaces it
            // through the setter.
            ResponseModel<PurchaseReceipt> response = await _purchaseReceiptService.GetPurchaseReceiptById(PurchaseReceipt);
            PurchaseReceipt = response?.Model;
            // These overrides come after the assignment on purpose. The setter has just run
            // ShowActionButtons, and setting the flags here turns its layout into revise mode.
            ShowAfterApprovedButton = false;
            ShowCopyPrintButton = false;
            ShowReviseButton = true;

            foreach (PurchaseReceiptDetail item in PurchaseReceipt.PurchaseReceiptDetails)
            {
                // The reloaded lines need their display quantity rebuilt, in the same format as
                // everywhere else.
                item.MyQuantity = Math.Round(item.Quantity.HasValue ? item.Quantity.Value : 0, item.Product.FractionalUnit ? 2 : 0).ToString() + " " + item.Product.Symbol;
            }
            dialog.Hide();
        }

        /// <summary>
        /// Asks the server to create a purchase invoice from this receipt's Id. On success it opens
        /// the invoice form with the returned invoice.
        /// </summary>
        private async void OnCreatePurchaseInvoice()
        {
            IProgressDialog dialog = _dialogService.Loading("Loading");
            dialog.Show();
            ResponseModel<PurchaseInvoice> response = await _purchaseReceiptService.CreatePurchaseReceiptFormInvoice(PurchaseReceipt.Id);

            // Both 201 Created and 200 OK count as success, here and in the other status calls.
            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
            {
                // Subscribers get the new invoice model before navigation begins.
                MessagingCenter.Send(this, "CreatePurchasesReturnFromInvoice", response?.Model);
                await _navigationService.NavigateToAsync<PurchaseInvoiceFormViewModel>(response?.Model);
                IsBusy = false;
                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
                // A toast appears only when there is error information. ResponseError wins;
                // otherwise Errors are joined with commas, so ["Qty missing", "Date missing"]
                // shows "Qty missing,Date missing".
                if (response.ResponseError != null || response.Errors != null)
                    _dialogService.ShowToast(response.ResponseError != null ? response.ResponseError : string.Join(",", response.Errors?.ToList()));
            }
        }

        /// <summary>
        /// Marks the receipt approved on the server. On success it changes the local status,
        /// broadcasts the receipt and goes back.
        /// </summary>
        private async void OnMarkAsApproved()
        {
            IProgressDialog dialog = _dialogService.Loading("Loading");
            dialog.Show();
            ResponseModel<object> response = await _purchaseReceiptService.MarkAsApprovedPurchaseReceipt(PurchaseReceipt.Id);

            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
            {
                IsBusy = false;
                // The status is changed before MessagingCenter.Send, so subscribers receive the
                // receipt already marked Approved.
                PurchaseReceipt.Status = PurchaseReceiptStatus.Approved;
                MessagingCenter.Send(this, "MarkAsApprovedPurchaseReceipt", PurchaseReceipt);
                await _navigationService.NavigateBackAsync();
                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
                if (response.ResponseError != null || response.Errors != null)
                    _dialogService.ShowToast(response.ResponseError != null ? response.ResponseError : string.Join(",", response.Errors?.ToList()));
            }
        }

        /// <summary>
        /// Same flow as approval, but for Pending: the local status changes only after the server
        /// reports 200 or 201.
        /// </summary>
        private async void OnMarkAsPending()
        {
            IProgressDialog dialog = _dialogService.Loading("Loading");
            dialog.Show();
            ResponseModel<object> response = await _purchaseReceiptService.MarkAsPendingPurchaseReceipt(PurchaseReceipt.Id);

            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
            {
                IsBusy = false;
                PurchaseReceipt.Status = PurchaseReceiptStatus.Pending;
                MessagingCenter.Send(this, "MarkAsPendingPurchaseReceipt", PurchaseReceipt);
                await _navigationService.NavigateBackAsync();
                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
                if (response.ResponseError != null || response.Errors != null)
                    _dialogService.ShowToast(response.ResponseError != null ? response.ResponseError : string.Join(",", response.Errors?.ToList()));
            }
        }
        /// <summary>
        /// Same flow for Void. After this the receipt falls into the copy-and-print-only layout.
        /// </summary>
        private async void OnMarkAsVoid()
        {
            IProgressDialog dialog = _dialogService.Loading("Loading");
            dialog.Show();
            ResponseModel<object> response = await _purchaseReceiptService.MarkAsVoidPurchaseReceipt(PurchaseReceipt.Id);

            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
            {
                IsBusy = false;
                PurchaseReceipt.Status = PurchaseReceiptStatus.Void;
                MessagingCenter.Send(this, "MarkAsVoidPurchaseReceipt", PurchaseReceipt);
                await _navigationService.NavigateBackAsync();

                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
                if (response.ResponseError != null || response.Errors != null)
                    _dialogService.ShowToast(response.ResponseError != null ? response.ResponseError : string.Join(",", response.Errors?.ToList()));
            }
        }

        public ICommand PurchaseReceiptDetailCommand
        {
            get { return new Command<Syncfusion.ListView.XForms.ItemTappedEventArgs>(OnPurchaseReceiptDetail); }
        }

        /// <summary>
        /// Opens the detail page for a new or an existing line. The edited line comes back on
        /// MessagingConstants.UpdatePurchaseReceiptDetailList.
        /// </summary>
        private async void OnPurchaseReceiptDetail(Syncfusion.ListView.XForms.ItemTappedEventArgs Detail)
        {
            // A null argument means adding a new line, and the short-circuit skips ItemType.
            // Otherwise only taps on "Record" items go on, so taps on other list item types are
            // ignored.
            if (Detail == null || Detail.ItemType.ToString() == "Record")
            {
                // When IsEnabled is false, as it is for approved or later receipts, line editing
                // is blocked.
                if (IsEnabled)
                {
                    using (IProgressDialog dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;

                        // The detail page receives the tapped line (null for a new one) and the
                        // receipt's warehouse Id, or 0 when none is set.
                        var parameters = new Tuple<PurchaseReceiptDetail, int?>((PurchaseReceiptDetail)Detail?.ItemData, PurchaseReceipt.WarehouseId.GetValueOrDefault());

                        await _navigationService.NavigateToAsync<PurchaseReceiptDetailFormViewModel>(parameters);

                        // The subscription is made after the navigation call returns, while the
                        // detail page is open.
                        MessagingCenter.Subscribe<PurchaseReceiptDetailFormViewModel, Models.PurchaseReceiptDetail>(this, MessagingConstants.UpdatePurchaseReceiptDetailList, async (sender, arg) =>
                        {
                            // Unsubscribing first makes each tap handle exactly one reply, so
                            // handlers do not pile up across repeated taps.
                            MessagingCenter.Unsubscribe<PurchaseReceiptDetailFormViewModel, Models.PurchaseReceiptDetail>(this, MessagingConstants.UpdatePurchaseReceiptDetailList);

                            await _navigationService.NavigateBackAsync();

                            // Lines are matched by PurchaseReceiptDetialGUID. A match is removed
                            // and the returned line is appended, so an edited line moves to the
                            // end of the list and a new line is simply added.
                            var purchaseReceiptDetailToDelete = PurchaseReceipt.PurchaseReceiptDetails?.ToList().Find(a => a.PurchaseReceiptDetialGUID == arg.PurchaseReceiptDetialGUID);

                            if (purchaseReceiptDetailToDelete != null)
                                PurchaseReceipt.PurchaseReceiptDetails.Remove(purchaseReceiptDetailToDelete);

                            arg.MyQuantity = Math.Round(arg.Quantity.HasValue ? arg.Quantity.Value : 0, arg.Product.FractionalUnit ? 2 : 0).ToString() + " " + arg.Product.Symbol;

                            PurchaseReceipt.PurchaseReceiptDetails.Add(arg);
                            // After a line is added the list is non-empty, so the border turns
                            // "#4cc4ff".
                            PurchaseReceiptDetailButtonBorderColor = PurchaseReceipt.PurchaseReceiptDetails.Any() ? "#4cc4ff" : "Red";

                        }, null);
                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }
        }

        public ICommand CancelCommand
        {
            get { return new Command(OnCancelPurchaseReceipt); }
        }

        /// <summary>
        /// Leaves without saving. The loading dialog is disposed once navigation back completes.
        /// </summary>
        private async void OnCancelPurchaseReceipt()
        {
            using (_dialogService.Loading("Loading"))
            {

                await _navigationService.NavigateBackAsync();
            }
        }

        public ICommand SwipeCommand
        {
            get { return new Command<Syncfusion.ListView.XForms.SwipingEventArgs>(OnSwipe); }
        }

        /// <summary>
        /// Records which row was swiped, so a later DeleteCommand knows which line to remove.
        /// </summary>
        private async void OnSwipe(Syncfusion.ListView.XForms.SwipingEventArgs e)
        {
            if (e != null)
                ItemIndex = e.ItemIndex;
            else
                ItemIndex = -1;
        }

        /// <summary>
        /// Validates, optionally saves, then handles the chosen action. Nothing is sent unless the
        /// receipt and all its lines validate, the required master group is set, and at least one
        /// line exists.
        /// </summary>
        private async void OnSave(string action)
        {
            using (IProgressDialog dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                // Clears the master group warning, so it appears only if this save fails that
                // check again.
                MasterGroupValidateToggle = false;
                bool IsSuccessful = false;

                // Both results are stored before they are combined, so the line validation runs
                // and marks every bad row even when the header fails.
                var IsSuccessfulPurchaseReceipt = PurchaseReceipt.ValidateProperties();
                var IsSuccessfulPurchaseReceiptDetail = ValidatePurchaseReciptDetail();
                // With master groups enabled and required, a missing MasterGroupId shows the
                // warning and stops the save after validation has already marked the errors.
                if (MasterGroupEnable && IsMasterGroupRequired)
                    if (PurchaseReceipt.MasterGroupId == null)

                    {
                        MasterGroupValidateToggle = true;

                        IsBusy = false;
                        dlg.Hide();
                        return;
                    }
                if (IsSuccessfulPurchaseReceipt && IsSuccessfulPurchaseReceiptDetail)
                    IsSuccessful = true;

                // A receipt with no detail lines is never sent, even if everything else is valid.
                if (IsSuccessful && PurchaseReceipt.PurchaseReceiptDetails.Any())
                {
                    // If action is none of the known values, this default response is what the
                    // status check below reads.
                    ResponseModel<PurchaseReceipt> response = new ResponseModel<PurchaseReceipt>();
                    switch (action)
                    {
                        case "SaveAndNew":
                        case "SaveAndClose":
                        case "SaveAndContinue":
                            // The Id decides the call: above 0 edits the stored receipt, otherwise
                            // it is added as new. SaveAndApprove uses the same rule with its
                            // approve variants.
                            if (PurchaseReceipt.Id > 0)
                                response = await _purchaseReceiptService.EditPurchaseReceipt(PurchaseReceipt);
                            else
                                response = await _purchaseReceiptService.AddPurchaseReceipt(PurchaseReceipt);
                            break;
                        case "SaveAndApprove":
                            if (PurchaseReceipt.Id > 0)
                                response = await _purchaseReceiptService.UpdateAndApprovePurchaseReceipt(PurchaseReceipt);
                            else
                                response = await _purchaseReceiptService.AddAndApprovePurchaseReceipt(PurchaseReceipt);
                            break;
                        case "Revise":
                            // Revise always goes to its own call, whatever the Id.
                            response = await _purchaseReceiptService.RevisePurchaseReceipt(PurchaseReceipt);
                            break;
                    }
                    if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                    {
                        IsBusy = false;
                        switch (action)
                        {
                            case "SaveAndClose":
                                // PurchaseReceipt still holds the pre-save object here, so its Id
                                // picks the message. For example, Id 0 sends "AddPurchaseReceipt"
                                // and Id 12 sends "UpdatePurchaseReceipt", both with the server's
                                // model.
                                MessagingCenter.Send(this, PurchaseReceipt.Id <= 0 ? "AddPurchaseReceipt" : "UpdatePurchaseReceipt", response?.Model);
                                await _navigationService.NavigateToAsync<PurchaseReceiptListViewModel>();
                                break;
                            case "SaveAndNew":
                                if (PurchaseReceipt.Id <= 0)
                                    MessagingCenter.Send(this, "AddPurchaseReceipt", response?.Model);
                                else
                                    MessagingCenter.Send(this, "UpdatePurchaseReceipt", response?.Model);

                                // The list is cleared first. The initializer below reads
                                // PurchaseReceipt before the new object is assigned, so the same
                                // emptied collection carries over to the blank receipt.
                                PurchaseReceipt.PurchaseReceiptDetails.Clear();
                                PurchaseReceipt = new PurchaseReceipt
                                {
                                    Date = DateTime.Now.Date,
                                    CurrencyCode = _settingsService.CurrencyCodeSetting,
                                    PurchaseReceiptDetails = PurchaseReceipt.PurchaseReceiptDetails ?? new ObservableCollection<PurchaseReceiptDetail>(),

                                };

                                // Clears both pickers. With null, neither setter changes the new
                                // receipt.
                                SelectedVendor = null;
                                SelectedMasterGroup = null;
                                if (WarehouseList?.Count > 0)
                                {
                                    // The default warehouse is selected on the new receipt. If no
                                    // warehouse has IsDefault, Find returns null and WarehouseId
                                    // becomes 0.
                                    SelectedWarehouse = WarehouseList.Find(a => a.IsDefault == true);


                                    // The warehouse picker shows only when there is more than one
                                    // warehouse to choose from.
                                    ShowWarehouse = WarehouseList.Count > 1;
                                }
                                // RefreshData, the Height reset and ShowActionButtons restore the
                                // form to its blank-receipt state.
                                RefreshData();
                                Height = 0;
                                ShowActionButtons();
                                break;
                            case "SaveAndContinue":
                                if (PurchaseReceipt.Id <= 0)
                                    MessagingCenter.Send(this, "AddPurchaseReceipt", response?.Model);
                                else
                                    MessagingCenter.Send(this, "UpdatePurchaseReceipt", response?.Model);
                                PageTitle = "Edit Good Receiving";
                                // The server's model replaces the local receipt, so it picks up
                                // the server Id and status. The setter then recomputes the layout,
                                // and the extra ShowActionButtons call below repeats it.
                                PurchaseReceipt = response.Model;
                                PurchaseReceipt.PurchaseReceiptDetails = PurchaseReceipt.PurchaseReceiptDetails ?? new System.Collections.ObjectModel.ObservableCollection<PurchaseReceiptDetail>();
                                foreach (PurchaseReceiptDetail item in PurchaseReceipt.PurchaseReceiptDetails)
                                {
                                    item.MyQuantity = Math.Round(item.Quantity.HasValue ? item.Quantity.Value : 0, item.Product.FractionalUnit ? 2 : 0).ToString() + " " + item.Product.Symbol;
                                    PurchaseReceiptDetailButtonBorderColor = PurchaseReceipt.PurchaseReceiptDetails.Any() ? "#4cc4ff" : "Red";
                                }

                                ShowActionButtons();
                                break;
                            case "SaveAndApprove":
                                if (PurchaseReceipt.Id <= 0)
                                    MessagingCenter.Send(this, "AddPurchaseReceipt", response?.Model);
                                else
                                    MessagingCenter.Send(this, "UpdatePurchaseReceipt", response?.Model);
                                // Only the status is copied from the response, just before leaving
                                // the page.
                                PurchaseReceipt.Status = response.Model.Status;
                                await _navigationService.NavigateBackAsync();
                                break;
                            case "Revise":
                                // Revisions always announce "RevisePurchaseReceipt", whether or
                                // not the receipt was new.
                                MessagingCenter.Send(this, "RevisePurchaseReceipt", response?.Model);
                                await _navigationService.NavigateBackAsync();
                                break;

                        }
                        dlg.Hide();
                    }
                    else
                    {
                        dlg.Hide();
                        IsBusy = false;
                        // A failed save always tries to show a toast, preferring ResponseError and
                        // otherwise the Errors joined with commas.
                        _dialogService.ShowToast(response.ResponseError != null ? response.ResponseError : string.Join(",", response.Errors.ToList()));
                    }
                }
                else
                {
                    // This path is reached when validation failed or no lines exist. The border
                    // turns "Red" only when the line list is empty.
                    PurchaseReceiptDetailButtonBorderColor = PurchaseReceipt.PurchaseReceiptDetails.Any() ? "#4cc4ff" : "Red";
                    dlg.Hide();
                    IsBusy = false;

                }
            }
        }

        /// <summary>
        /// Checks every detail line without stopping at the first failure. Each line is reset to
        /// "Transparent" with no error, then marked "Red" with DisplayError when ValidateProperties
        /// fails. Returns false if any line failed, and true for an empty list.
        /// </summary>
        private bool ValidatePurchaseReciptDetail()
        {
            bool valid = true;

            foreach (var PurchaseReceiptDetail in PurchaseReceipt.PurchaseReceiptDetails)
            {
                PurchaseReceiptDetail.BorderColor = "Transparent";
                PurchaseReceiptDetail.DisplayError = false;
                if (!PurchaseReceiptDetail.ValidateProperties())
                {
                    PurchaseReceiptDetail.BorderColor = "Red";
                    PurchaseReceiptDetail.DisplayError = true;
                    valid = false;
                }

            }
            return valid;
        }

        public ICommand VendorChangeCommand
        {
            get
            {
                return new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(OnVendorChange);
            }
        }

        /// <summary>
        /// The auto-complete reports an empty value when its text is cleared, and that clears the
        /// vendor selection.
        /// </summary>
        private void OnVendorChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedVendor = null;
            }
        }

        public ICommand DeleteCommand
        {
            get { return new Command<object>(OnDeletePurchaseReceiptDetail); }
        }

        /// <summary>
        /// Removes the line at the swiped ItemIndex, but only while the form is editable.
        /// </summary>
        private void OnDeletePurchaseReceiptDetail(object obj)
        {
            // A reset index of -1 or a locked form ends up in the else branch with an explanatory
            // toast.
            if (ItemIndex != -1 && IsEnabled)
            {
                var PurchaseReceiptDetailToDelete = PurchaseReceipt.PurchaseReceiptDetails[ItemIndex];

                if (PurchaseReceiptDetailToDelete != null)
                {
                    using (IProgressDialog dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        PurchaseReceipt.PurchaseReceiptDetails.Remove(PurchaseReceiptDetailToDelete);
                        _dialogService.ShowToast("Record deleted.");
                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }
            else
            {
                // The message includes the status text from GetDescription, so it names the
                // receipt's current status.
                _dialogService.ShowToast("Product can not be deleted in " + PurchaseReceipt.Status.GetDescription() + " transactions");


            }


        }

        /// <summary>
        /// Deletes the attachment on the server first. The local list changes only when the server
        /// confirms.
        /// </summary>
        private async void OnDeleteAttachment(object obj)
        {
            using (IProgressDialog dlg = _dialogService.Loading("Loading"))
            {
                var attachmentToDelete = obj as Attachment;

                if (attachmentToDelete != null)
                {
                    dlg.Show();

                    var response = await _mediaAttachmentService.DeleteAttachment(attachmentToDelete.Id);
                    // Only 204 NoContent counts as a successful delete. Any other status is
                    // reported as data in use.
                    if (response.StatusCode == HttpStatusCode.NoContent)
                    {
                        PurchaseReceipt.Attachments.Remove(attachmentToDelete);
                        _dialogService.ShowToast("Attachment has been deleted successfully.");
                        // The attachment area height is recomputed from the remaining count.
                        Height = SetHieghtRequest(PurchaseReceipt.Attachments.Count);

                    }
                    else
                    {
                        _dialogService.ShowToast("Unable to delete, data is in use.");

                    }

                    dlg.Hide();
                }
            }
        }

        /// <summary>
        /// Starts a platform download of one attachment. The result arrives later through
        /// OnFileDownloaded, after this method and its loading dialog have finished.
        /// </summary>
        private void OnDownload(object obj)
        {
            using (_dialogService.Loading("Loading"))
            {
                var attachmentToDownload = obj as Attachment;

                if (attachmentToDownload != null)
                {
                    // Removing before adding keeps exactly one OnFileDownloaded handler attached,
                    // however many downloads are started.
                    downloader.OnFileDownloaded -= OnFileDownloaded;
                    downloader.OnFileDownloaded += OnFileDownloaded;
                    // The URL is the server address followed by
                    // api/{company}/{branch}/attachments/doc/{id}. For example, company 3, branch
                    // 7 and attachment 42 give "api/3/7/attachments/doc/42". The JWT token from
                    // settings goes with the request.
                    downloader.DownloadFile(_settingsService.ServerAddressSetting + string.Format("api/{0}/{1}/attachments/doc/", _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting) + attachmentToDownload.Id.ToString(),
                                                attachmentToDownload.Name, _settingsService.JWTTokenSetting);
                }
            }
        }

        /// <summary>
        /// Fetches the receipt PDF and hands it to the platform ISave service to store on the
        /// device.
        /// </summary>
        private async void OnPDFPurchaseReceipt()
        {
            using (_dialogService.Loading("Loading"))
            {
                IsBusy = true;

                // A null stream means nothing was fetched, so the method just clears IsBusy and
                // stops.
                var temp = await GetPdfStreamAsync();
                if (temp == null)
                {
                    IsBusy = false;
                    return;
                }
                MemoryStream ms = new MemoryStream();
                temp.CopyStream(ms);
                // The file name follows "PurchaseReceipt-{Number}-{vendor name}.pdf". For example,
                // Number 15 and vendor "Vendor A" give "PurchaseReceipt-15-Vendor A.pdf".
                DependencyService.Get<ISave>().Save("PurchaseReceipt-" + PurchaseReceipt.Number + "-" + PurchaseReceipt.Vendor.Name + ".pdf", "application/pdf", ms);
                IsBusy = false;

            }
        }

        private async void OnSendPurchaseReceipt()
        {
            using (_dialogService.Loading("Loading"))
            {
                IsBusy = true;

                var temp = await GetPdfStreamAsync();
                if (temp == null)
                {
                    IsBusy = false;
                    return;
                }
                MemoryStream ms = new MemoryStream();
                temp.CopyStream(ms);
                // Same PDF and file name as the download, but ISave.Send is used instead of Save.
                DependencyService.Get<ISave>().Send("PurchaseReceipt-" + PurchaseReceipt.Number + "-" + PurchaseReceipt.Vendor.Name + ".pdf", "application/pdf", ms);
                IsBusy = false;

            }
        }

        /// <summary>
        /// Builds a GET for this receipt's PDF and passes the pending send to ReadPdfStreamAsync,
        /// which turns the response into a stream.
        /// </summary>
        private async Task<Stream> GetPdfStreamAsync()
        {
            // The path is relative, so it is resolved against the base address of client. For
            // example, company 3, branch 7 and receipt 12 give "/api/3/7/PurchaseReceipts/12/Pdf".
            Uri uri = new Uri(string.Format("/api/{0}/{1}/PurchaseReceipts/{2}/Pdf", _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, PurchaseReceipt.Id), UriKind.Relative);

            HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Get, uri);

            var stream = ReadPdfStreamAsync(client.SendAsync(message));
            return await stream;
        }

        /// <summary>
        /// Captures a photo and uploads it as an attachment of this receipt. Exceptions are caught,
        /// and only a storage-permission message is shown to the user.
        /// </summary>
        private async void OnPictureTake()
        {
            try
            {
                // Both checks must pass. A missing camera or unsupported capture shows a dialog
                // and stops the method.
                if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
                {
                    await _dialogService.ShowDialog("No Camera", ":( No camera available.", "OK");
                    return;
                }

                // The photo is saved to the album at compression quality 75, with width and height
                // capped at 2000 pixels, using the front camera.
                var file = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                {
                    Directory = "DorleFens",
                    SaveToAlbum = true,
                    CompressionQuality = 75,
                    CustomPhotoSize = 50,
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.MaxWidthHeight,
                    MaxWidthHeight = 2000,
                    DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Front
                });



                // A null file ends the method without any upload.
                if (file == null)
                    return;

                StreamPart filepart = null;

                var stream = file.GetStream();
                filepart = new StreamPart(stream, Path.GetFileName(file.Path));

                if (stream != null)
                {
                    using (_dialogService.Loading("Loading"))
                    {
                        // 5242880 bytes is 5 × 1024 × 1024, which matches the 5 MB limit in the
                        // toast. Larger files are refused before any request is made.
                        var maxBytes = 5242880;

                        if (stream.Length <= maxBytes)
                        {
                            // An unsaved receipt uploads with SourceId 0.
                            var response = await _mediaAttachmentService.AddAttachment(new Attachment
                            {
                                SourceId = PurchaseReceipt != null ? PurchaseReceipt.Id : 0,
                                Source = "PurchaseReceipt",
                                Files = new List<StreamPart> { filepart }
                            });
                            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                            {
                                // The attachment list is created on first use, so receipts that
                                // arrived without one can still hold uploads.
                                PurchaseReceipt.Attachments = PurchaseReceipt.Attachments ?? new ObservableCollection<Attachment>();

                                // Each uploaded item returned by the server becomes a local
                                // Attachment named after the last part of its path. For example,
                                // "files/x/photo.jpg" gets the name "photo.jpg".
                                foreach (var item in response.ModelList)
                                {
                                    var attachment = new Attachment
                                    {
                                        Id = item != null ? item.Id : 0,
                                        SourceId = PurchaseReceipt?.Id,
                                        Source = "PurchaseReceipt",
                                        Path = item.Path,
                                        Name = Path.GetFileName(item.Path)
                                    };
                                    PurchaseReceipt.Attachments.Add(attachment);
                                }

                                // The attachment area grows to fit the new count.
                                Height = SetHieghtRequest(PurchaseReceipt.Attachments.Count);

                            }
                        }
                        else
                        {
                            _dialogService.ShowToast("File is too large (max 5 MB).");
                        }
                    }
                }

                file.Dispose();


            }
            catch (Exception ex)
            {
                // ToLower makes the match case-insensitive. Every other exception is swallowed
                // silently.
                if (ex.Message.ToLower().Contains("storage permission(s) are required"))
                {
                    _dialogService.ShowToast(ex.Message);
                }
            }
        }

        /// <summary>
        /// Detaches itself first, so each download reports once, then shows a toast based on
        /// FileSaved.
        /// </summary>
        private void OnFileDownloaded(object sender, DownloadEventArgs e)
        {
            downloader.OnFileDownloaded -= OnFileDownloaded;
            if (e.FileSaved == true)
            {
                _dialogService.ShowToast("File downloaded.");
            }
            else
            {
                _dialogService.ShowToast("Error while downloading the file.");
            }
        }

        /// <summary>
        /// Lets the user pick an existing photo and uploads it like OnPictureTake. This upload also
        /// sends the file name, and the photo is requested at PhotoSize.Medium.
        /// </summary>
        private async void OnPicturePick(object obj)
        {
            try
            {
                if (!Plugin.Media.CrossMedia.Current.IsPickPhotoSupported)
                {
                    await _dialogService.ShowDialog("Photos Not Supported", ":( Permission not granted to photos.", "OK");
                    return;
                }

                var file = await Plugin.Media.CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions
                {
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.Medium
                });

                if (file == null)
                    return;


                StreamPart filepart = null;

                var stream = file.GetStream();
                filepart = new StreamPart(stream, Path.GetFileName(file.Path));

                if (filepart != null)
                {
                    using (_dialogService.Loading("Loading"))
                    {
                        var maxBytes = 5242880;
                        // The same 5 MB limit as for captured photos.
                        if (stream.Length <= maxBytes)
                        {
                            var response = await _mediaAttachmentService.AddAttachment(new Attachment
                            {
                                SourceId = PurchaseReceipt != null ? PurchaseReceipt.Id : 0,
                                Name = Path.GetFileName(file.Path),
                                Source = "PurchaseReceipt",
                                Files = new List<StreamPart> { filepart }
                            });


                            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                            {
                                PurchaseReceipt.Attachments = PurchaseReceipt.Attachments ?? new ObservableCollection<Attachment>();

                                foreach (var item in response.ModelList)
                                {
                                    var attachment = new Attachment
                                    {
                                        Id = item != null ? item.Id : 0,
                                        SourceId = PurchaseReceipt?.Id,
                                        Source = "PurchaseReceipt",
                                        Path = item.Path,
                                        Name = Path.GetFileName(item.Path)
                                    };
                                    PurchaseReceipt.Attachments.Add(attachment);
                                }

                                // As with captured photos, the height follows the new attachment
                                // count.
                                Height = SetHieghtRequest(PurchaseReceipt.Attachments.Count);

                            }
                        }
                        else
                        {
                            _dialogService.ShowToast("File is too large (max 5 MB).");
                        }
                    }
                }

                file.Dispose();

            }
            catch (Exception ex)
            {
                // Only the storage-permission error reaches the user. Other failures end the
                // method silently.
                if (ex.Message.ToLower().Contains("storage permission(s) are required"))
                {
                    _dialogService.ShowToast(ex.Message);
                }
            }
        }
        #endregion

        /// <summary>
        /// Sets up the form for a new receipt when data is null. Otherwise data is treated as a
        /// PurchaseReceipt and the form is loaded for editing. The lookup lists load first, so the
        /// selections made for an existing receipt can be found in them.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            using (IProgressDialog dialog = _dialogService.Loading("Loading"))
            {
                PageTitle = "Add Good Receiving";
                ShowEntry = true;
                IsEnabled = true;
                IsVendorEnabled = true;
                Height = 0;

                // A null response leaves WarehouseList null, and then the default-warehouse block
                // is skipped.
                ResponseModel<Warehouse> warehouseResponse = await _warehouseService.GetWarehouses();

                WarehouseList = warehouseResponse?.ModelList;
                ResponseModel<Vendor> vendorResponse = await _vendorService.GetAllVendors(null);

                // A null vendor response leaves VendorList null.
                VendorList = vendorResponse != null ? vendorResponse?.ModelList.ToObservableCollection() : null;
                ResponseModel<string> seriesResponse = await _purchaseReceiptService.GetSeries();

                SeriesList = seriesResponse?.ModelList;
                if (WarehouseList?.Count > 0)
                {
                    // This default selection goes into the receipt built by the constructor. For
                    // an existing receipt, the warehouse is selected again after that receipt is
                    // loaded.
                    SelectedWarehouse = WarehouseList.Find(a => a.IsDefault == true);

                    ShowWarehouse = WarehouseList.Count > 1;
                }
                // Master groups are fetched only when the feature is enabled, so MasterGroupsList
                // stays null otherwise.
                if (MasterGroupEnable)
                {
                    ResponseModel<MasterGroup> masterGroupResponse = await _masterGroupService.GetAllMasterGroup();

                    MasterGroupsList = masterGroupResponse?.ModelList;
                }

                // A non-null argument means an existing receipt: it is reloaded from the server
                // and the form is locked according to its status.
                if (data != null)
                {
                    PageTitle = "Edit Good Receivings";

                    ResponseModel<PurchaseReceipt> purchaseReceiptResponse = await _purchaseReceiptService.GetPurchaseReceiptById((PurchaseReceipt)data);
                    // If the server returns no model, the receipt passed in is used as it is.
                    PurchaseReceipt = purchaseReceiptResponse?.Model ?? (PurchaseReceipt)data;
                    // For approved or later receipts the entry area is hidden.
                    if (PurchaseReceipt.Status >= PurchaseReceiptStatus.Approved)
                    {
                        ShowEntry = false;
                    }

                    // The three-valued check only adds a vendor when the list exists and lacks the
                    // receipt's vendor. A null VendorList gives null, and null == true is false,
                    // so nothing is added. This way the picker can still show a vendor that
                    // GetAllVendors did not return.
                    if (!VendorList?.Any(a => a.Id == PurchaseReceipt?.VendorId) == true)
                    {
                        VendorList.Add(new Vendor
                        {
                            Id = PurchaseReceipt.VendorId,
                            CurrencyCode = PurchaseReceipt.Vendor.CurrencyCode,
                            CurrencySymbol = PurchaseReceipt.Vendor.CurrencySymbol,
                            Name = PurchaseReceipt.Vendor.Name
                        });
                    }

                    // The receipt's VendorId already equals the chosen vendor's Id, so the setter
                    // keeps the existing lines and attachments and only rebuilds Vendor.
                    SelectedVendor = VendorList?.FirstOrDefault(a => a.Id == PurchaseReceipt?.VendorId);

                    if (MasterGroupEnable)
                    {
                        if (PurchaseReceipt?.MasterGroupId != null)
                        {
                            SelectedMasterGroup = MasterGroupsList.Find(a => a.Id == PurchaseReceipt?.MasterGroupId);
                        }
                    }

                    // Statuses above Pending get the plain "Good Receivings" title instead of the
                    // edit title.
                    if (PurchaseReceipt.Status > PurchaseReceiptStatus.Pending)
                    {
                        PageTitle = "Good Receivings";
                    }

                    // Approved or later receipts become read-only, which also blocks line edits
                    // and line deletes.
                    if (PurchaseReceipt.Status >= PurchaseReceiptStatus.Approved)
                    {
                        IsEnabled = false;
                        IsVendorEnabled = false;
                    }
                    if (_purchaseReceipt?.WarehouseId != null)
                    {
                        // Selecting again ties the warehouse to the loaded receipt. If no
                        // warehouse has that Id, the setter stores WarehouseId 0.
                        SelectedWarehouse = WarehouseList.Find(a => a.Id == _purchaseReceipt?.WarehouseId);
                    }

                    // Loaded lines get their display quantity in the same format as after edits.
                    foreach (PurchaseReceiptDetail item in PurchaseReceipt.PurchaseReceiptDetails)
                    {
                        item.MyQuantity = Math.Round(item.Quantity.HasValue ? item.Quantity.Value : 0, item.Product.FractionalUnit ? 2 : 0).ToString() + " " + item.Product.Symbol;

                    }

                    // A receipt kept from the list has no attachment list, which counts as none.
                    Height = SetHieghtRequest(PurchaseReceipt.Attachments?.Count ?? 0);
                }
                else
                {
                    // For a new receipt, this only makes sure the detail list exists.
                    RefreshData();
                }

                dialog.Hide();
            }
        }

        /// <summary>
        /// Makes sure PurchaseReceiptDetails is not null. An existing list, with its lines, is kept
        /// as it is.
        /// </summary>
        private void RefreshData()
        {
            {
                PurchaseReceipt.PurchaseReceiptDetails = PurchaseReceipt.PurchaseReceiptDetails ?? new System.Collections.ObjectModel.ObservableCollection<PurchaseReceiptDetail>();

            }
        }

        /// <summary>
        /// Offers "Take Photo" and "Upload Photo" and passes the command argument on to the picker.
        /// </summary>
        private async void OnTakeAttachment(object obj)
        {

            // Passing null as the destruction button means the sheet shows no destructive option.
            var action = await Application.Current.MainPage.DisplayActionSheet("Attachments", "Cancel", null,
                                                                                         "Take Photo",

                                                                                         "Upload Photo");

            switch (action)
            {
                case "Take Photo":
                    OnPictureTake();
                    break;
                case "Upload Photo":
                    OnPicturePick(obj);
                    break;
                case "Upload Document":
                    OnPicturePick(obj);
                    break;



            }

        }
        /// <summary>
        /// Offers Download or Delete for the tapped attachment and forwards the same object, which
        /// each handler casts to Attachment.
        /// </summary>
        private async void OnAttachmentOptions(object obj)
        {

            var action = await Application.Current.MainPage.DisplayActionSheet("Attachments", "Cancel", null,

                                                                                         "Download", "Delete");

            switch (action)
            {

                case "Delete":
                    OnDeleteAttachment(obj);
                    break;
                case "Download":
                    OnDownload(obj);
                    break;



            }

        }
    }
}
