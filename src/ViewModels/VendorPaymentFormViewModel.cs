/*
 * Backs the form for creating, editing, approving, revising, voiding and sharing a vendor payment,
 * holding one VendorPayment that every command reads and writes. InitializeAsync loads the vendor,
 * currency, series and optional master-group lists, then either fetches a stored payment by Id or
 * prepares the blank one from the constructor; the selection setters copy each pick into the
 * payment and drive currency and exchange-rate state. Detail rows are edited on a separate page
 * and come back through MessagingCenter, after which totals are recomputed. Each save-style
 * command validates rows and header, strips Account objects from the rows, calls the payment
 * service, and on failure puts the accounts back. ShowActionButtons and the action sheet both
 * choose the available actions from Id and Status.
 */
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Plugin.Media;
using Plugin.Media.Abstractions;
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using System.IO;
using Refit;
using Attachment = LorroTix.Models.Attachment;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.ComboBox;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.Buttons;
using Account = LorroTix.Models.Account;
using LorroTix.Enumerations;

namespace LorroTix.ViewModels
{
    class VendorPaymentFormViewModel : ViewModelBase
    {
        /// <summary>
        /// Index of the detail row last swiped, set by OnSwipe and -1 when the swipe args are null;
        /// OnDeleteVendorPaymentDetail removes the row at this index, so it must point into
        /// VendorPaymentDetails when a delete runs.
        /// </summary>
        public int ItemIndex { get; set; }
        #region Fields
        private readonly IVendorPaymentService _vendorPaymentService;
        private readonly IContactService _contactService;
        private readonly IMasterGroupService _masterGroupService;
        private readonly IVendorService _vendorService;
        private readonly ICurrencyService _currencyService;
        /// <summary>
        /// Uploads and deletes attachments for both the camera and gallery paths, keyed by the
        /// payment Id.
        /// </summary>
        private readonly IAttachmentService _mediaAttachmentService;
        /// <summary>
        /// Supplies the cash and bank account list that the save commands fetch to refill each
        /// row's Account.
        /// </summary>
        private readonly IAccountService _accountService;
        #endregion

        #region Properties
        private VendorPayment vendorPayment;
        /// <summary>
        /// The payment the whole form edits. Assigning it reruns ShowActionButtons, which reads Id
        /// and Status, so the value must not be null; the constructor, save-and-new,
        /// save-and-continue and InitializeAsync all replace it through here.
        /// </summary>
        public VendorPayment VendorPayment
        {
            get { return vendorPayment; }
            set { SetProperty(ref vendorPayment, value);
                ShowActionButtons();
            }
        }

        /// <summary>
        /// Sets the six visibility flags from Id and Status, tested top to bottom so the first
        /// match wins. A saved payment above Pending and below Void gets the after-approval and
        /// copy/print buttons; a Void one gets copy/print only; one at Pending otherwise gets
        /// options, save and copy/print; a saved one below Pending also gets the pending option; an
        /// unsaved one (Id 0 or less) gets only save.
        /// </summary>
        private void ShowActionButtons()
        {
            if (this.VendorPayment.Id > 0 && this.VendorPayment.Status > VendorPaymentStatus.Pending && this.VendorPayment.Status < VendorPaymentStatus.Void)
            {
                ShowOptionButton = false;
                ShowSaveButton = false;
                ShowReviseButton = false;
                ShowAfterApprovedButton = true;
                ShowCopyPrintButton = true;
                ShowPendingOptionButton = false;
            }
            else if (this.VendorPayment.Id > 0 && this.VendorPayment.Status == VendorPaymentStatus.Void)
            {
                ShowOptionButton = false;
                ShowSaveButton = false;
                ShowReviseButton = false;
                ShowAfterApprovedButton = false;
                ShowCopyPrintButton = true;
                ShowPendingOptionButton = false;
            }
            else if (this.VendorPayment.Id > 0 && this.VendorPayment.Status >= VendorPaymentStatus.Pending)
            {
                ShowOptionButton = true;
                ShowSaveButton = true;
                ShowReviseButton = false;
                ShowAfterApprovedButton = false;
                ShowCopyPrintButton = true;
                ShowPendingOptionButton = false;
            }
            else if (this.VendorPayment.Id > 0)
            {
                ShowSaveButton = true;
                ShowReviseButton = false;
                ShowPendingOptionButton = true;
                ShowOptionButton = true;
                ShowAfterApprovedButton = false;
                ShowCopyPrintButton = true;
            }
            else
            {
                ShowOptionButton = false;
                ShowSaveButton = true;
                ShowReviseButton = false;
                ShowAfterApprovedButton = false;
                ShowCopyPrintButton = false;
                ShowPendingOptionButton = false;
            }
        }
        /// <summary>
        /// True when the payment's currency is set and differs from the default currency in
        /// settings; decides whether CalculateTotalAmount converts through ExchangeRate and whether
        /// the saves keep the entered rate instead of forcing 1.
        /// </summary>
        private bool showExchangeRate;
        public bool ShowExchangeRate
        {
            get => this.showExchangeRate;
            set => SetProperty(ref this.showExchangeRate, value);
        }

        /// <summary>
        /// Border of the details button: set to red when a save fails validation with no rows, and
        /// back to the normal color once rows exist.
        /// </summary>
        private string vendorPaymentDetailButtonBorderColor;
        public string VendorPaymentDetailButtonBorderColor
        {
            get => this.vendorPaymentDetailButtonBorderColor;
            set => SetProperty(ref this.vendorPaymentDetailButtonBorderColor, value);
        }

        /// <summary>
        /// Observable so InitializeAsync can append a vendor missing from the server list and have
        /// the picker show it.
        /// </summary>
        private ObservableCollection<Vendor> vendorList;
        public ObservableCollection<Vendor> VendorList
        {
            get => this.vendorList;
            set => SetProperty(ref this.vendorList, value);
        }

        private Vendor selectedVendor;
        /// <summary>
        /// Copies the picked vendor into the payment and derives currency state. Example: the
        /// payment holds vendor 5 with rows and the user picks vendor 8: rows, attachments and both
        /// totals are cleared, VendorId becomes 8, a Contact copy is stored, and the currency is
        /// looked up in CurrencyList by code when the vendor carries a Currency object, otherwise
        /// by CurrencyId. Setting null only clears VendorPayment.Vendor and leaves VendorId as it
        /// was.
        /// </summary>
        public Vendor SelectedVendor
        {
            get => this.selectedVendor;
            set
            {
                SetProperty(ref this.selectedVendor, value);
                if (this.selectedVendor != null)
                {
                    // Clearing happens only when switching away from an earlier vendor (VendorId
                    // above 0 and different) and Attachments exists; a first pick, or picking the
                    // same vendor again, keeps the rows.
                    if (this.VendorPayment.VendorId > 0 && this.VendorPayment.VendorId != this.selectedVendor.Id && this.VendorPayment.Attachments != null)
                    {
                        this.VendorPayment.VendorPaymentDetails.Clear();
                        this.VendorPayment.Attachments.Clear();
                        this.VendorPayment.TotalAmount = 0m;
                        this.VendorPayment.TotalAmountInForgienCurrency = 0m;
                    }
                    this.VendorPayment.VendorId = this.selectedVendor?.Id ?? 0;
                    if (this.selectedVendor != null)
                    {
                        // The payment keeps a Contact built from the vendor's fields; the PDF file
                        // name later reads Vendor.Name from it.
                        this.VendorPayment.Vendor = new Contact
                        {
                            Id = this.selectedVendor.Id,
                            CurrencyId = this.SelectedVendor.CurrencyId,
                            CurrencyCode = this.selectedVendor.CurrencyCode,
                            CurrencySymbol = this.selectedVendor.CurrencySymbol,
                            Name = this.selectedVendor.Name
                        };
                        if (this.selectedVendor.Currency != null)
                        {
                            // Assigning through SelectedCurrency also writes CurrencyId and
                            // Currency into the payment; with no CurrencyList or no match it
                            // becomes null and CurrencyId falls back to the default setting.
                            this.SelectedCurrency = this.CurrencyList?.Find(a => a.Code == this.selectedVendor?.Currency?.Code);
                        }
                        else
                        {
                            this.SelectedCurrency = this.CurrencyList?.Find(a => a.Id == this.selectedVendor?.CurrencyId);
                        }
                    }
                    // Repeats the fallback so CurrencyId is the default currency whenever no
                    // currency matched.
                    this.VendorPayment.CurrencyId =
                        this.SelectedCurrency != null
                        ? this.SelectedCurrency.Id
                        : this._settingsService.CurrencyIdSetting;
                    // Example: default currency id 1 and payment currency id 3 gives true; a
                    // payment currency id of 0 or 1 gives false.
                    this.ShowExchangeRate = (this.VendorPayment.CurrencyId != 0 && this._settingsService.CurrencyIdSetting != this.VendorPayment.CurrencyId)
                                            ? true
                                            : false;
                    // Builds a text such as "1 EUR = 3.68 USD" from the payment's currency code,
                    // the rate rounded to two places (3.6789 becomes 3.68) and the inherited
                    // CurrencyCode.
                    if (this.ShowExchangeRate)
                        this.VendorPayment.ExchangeRateMessage = string.Format("1 {0} = {1} {2}", this.VendorPayment.Currency?.Code, decimal.Round(this.VendorPayment.ExchangeRate, 2), CurrencyCode);
                }
                else
                {
                    // Only the Contact is cleared; VendorId, rows and currency stay.
                    // OnVendorChange lands here when the picker text is emptied.
                    VendorPayment.Vendor = null;
                }
            }
        }

        /// <summary>
        /// A List so lookups can use Find; filled by InitializeAsync before any selection setter
        /// searches it.
        /// </summary>
        private List<Currency> currencyList;
        public List<Currency> CurrencyList
        {
            get => this.currencyList;
            set => SetProperty(ref this.currencyList, value);
        }

        private Currency selectedCurrency;
        /// <summary>
        /// Mirrors the choice into the payment. Null maps CurrencyId to the default currency
        /// setting and clears Currency, so save validation then takes the same branch as for the
        /// default currency.
        /// </summary>
        public Currency SelectedCurrency
        {
            get => this.selectedCurrency;
            set
            {
                SetProperty(ref this.selectedCurrency, value);
                this.VendorPayment.CurrencyId = selectedCurrency?.Id ?? this._settingsService.CurrencyIdSetting;
                this.VendorPayment.Currency = this.selectedCurrency;
            }
        }

        private List<MasterGroup> masterGroupsList;
        public List<MasterGroup> MasterGroupsList
        {
            get => this.masterGroupsList;
            set => SetProperty(ref this.masterGroupsList, value);
        }

        private MasterGroup selectedMasterGroup;
        /// <summary>
        /// MasterGroupId is nullable: clearing the selection sets it to null, which the save
        /// commands reject when a master group is required.
        /// </summary>
        public MasterGroup SelectedMasterGroup
        {
            get => this.selectedMasterGroup;
            set
            {
                SetProperty(ref this.selectedMasterGroup, value);
                this.VendorPayment.MasterGroupId = selectedMasterGroup?.Id;
                this.VendorPayment.MasterGroup = this.selectedMasterGroup;
            }
        }

        /// <summary>
        /// Series names from the payment service, loaded in InitializeAsync.
        /// </summary>
        private List<string> seriesList;
        public List<string> SeriesList
        {
            get => this.seriesList;
            set => SetProperty(ref this.seriesList, value);
        }

        private string selectedSeries;
        /// <summary>
        /// Writes the chosen series string straight into the payment; OnSeriesChange clears it when
        /// the combo box is emptied.
        /// </summary>
        public string SelectedSeries
        {
            get => this.selectedSeries;
            set
            {
                SetProperty(ref this.selectedSeries, value);
                this.VendorPayment.Series = this.selectedSeries;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// The payment is built before the services are stored. This works because the base
        /// constructor has already set _settingsService, and assigning VendorPayment runs
        /// ShowActionButtons, which lands in the unsaved-record branch since Id is 0. The rate
        /// starts at 1.
        /// </summary>
        public VendorPaymentFormViewModel(IConnectionService connectionService, INavigationService navigationService, IDialogService dialogService, ISettingsService settingService, IVendorPaymentService vendorPaymentService, IContactService contactService, IAccountService accountService, IMasterGroupService masterGroupService, IVendorService vendorService, ICurrencyService currencyService, IAttachmentService mediaAttachmentService) : base(connectionService, navigationService, dialogService, settingService)
        {
            this.VendorPayment = new VendorPayment
            {
                Date = DateTime.Now.Date,
                CurrencyCode = _settingsService.CurrencyCodeSetting,
                VendorPaymentAdjustments = new List<VendorPaymentAdjustment>(),
                VendorPaymentSettlementDetails = new List<VendorPaymentSettlementDetail>(),
                VendorSingleSettledEntryItems = new List<VendorSingleSettledEntryItem>(),
                ExchangeRate = 1
            };
            // Keeps the detail collection non-null, which the totals, validation and save code
            // iterate without null checks.
            VendorPayment.VendorPaymentDetails = VendorPayment.VendorPaymentDetails ?? new ObservableCollection<VendorPaymentDetail>();
            this._vendorPaymentService = vendorPaymentService;
            this._contactService = contactService;
            this._masterGroupService = masterGroupService;
            this._vendorService = vendorService;
            this._currencyService = currencyService;
            this._mediaAttachmentService = mediaAttachmentService;
            this._accountService = accountService;
        }
        #endregion

        #region Commands
        /// <summary>
        /// Each getter builds a new Command around its handler on every read; the handlers are
        /// async void, so callers never wait for them to finish.
        /// </summary>
        public ICommand SaveCommand { get { return new Command(OnSaveVendorPayment); } }
        public ICommand SaveAndNewCommand { get { return new Command(OnSaveAndNewVendorPayment); } }
        public ICommand SaveAndContinueCommand { get { return new Command(OnSaveAndContinueVendorPayment); } }
        public ICommand SaveAndApproveCommand { get { return new Command(OnSaveAndApproveVendorPayment); } }
        public ICommand ReviseCommand { get { return new Command(OnReviseVendorPayment); } }
        public ICommand OpenReviseCommand { get { return new Command(OnOpenReviseVendorPayment); } }
        public ICommand MarkAsPendingCommand { get { return new Command(OnMarkAsPending); } }
        public ICommand MarkAsApprovedCommand { get { return new Command(OnMarkAsApproved); } }
        public ICommand PDFCommand { get { return new Command(OnPDFVendorPayment); } }
        public ICommand SendCommand { get { return new Command(OnSendVendorPayment); } }
        public ICommand MarkAsVoidCommand { get { return new Command(OnMarkAsVoid); } }
        public ICommand CancelCommand { get { return new Command(OnCancelVendorPayment); } }
        public ICommand TakeCommand { get { return new Command(OnPictureTake); } }
        public ICommand TakeAttachment { get { return new Command(OnTakeAttachment); } }
        public ICommand AttachmentOptions { get { return new Command(OnAttachmentOptions); } }
        public ICommand PickCommand { get { return new Command(OnPicturePick); } }
        public ICommand DeleteAttachmentCommand { get { return new Command<object>(OnDeleteAttachment); } }
        public ICommand DownloadCommand { get { return new Command<object>(OnDownload); } }
        public ICommand ExchangeRateChangeCommand { get { return new Command(ExchangeRateChange); } }
        public ICommand VendorPaymentDetailCommand { get { return new Command<Syncfusion.ListView.XForms.ItemTappedEventArgs>(OnVendorPaymentDetail); } }
        public ICommand SwipeCommand { get { return new Command<SwipingEventArgs>(OnSwipe); } }
        public ICommand MasterGroupChangeCommand { get { return new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnMasterGroupChange); } }
        public ICommand SeriesChangeCommand { get { return new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnSeriesChange); } }
        public ICommand DeleteCommand { get { return new Command<object>(OnDeleteVendorPaymentDetail); } }
        public ICommand DisplayActionSheetCommand { get { return new Command<object>(OnDisplayActionSheetCommand); } }
        /// <summary>
        /// Offers the actions that fit the current mode, with branches in the same order and tests
        /// as ShowActionButtons plus a first check for revise mode. The sheet returns the tapped
        /// label and the switch dispatches it; any result outside the cases does nothing. The
        /// called handlers are not awaited.
        /// </summary>
        private async void OnDisplayActionSheetCommand(object obj)
        {
            // ShowReviseButton is set by OnOpenReviseVendorPayment, so once revise mode is on,
            // Revise here submits the revision rather than reopening it.
            if (ShowReviseButton)
            {
                string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Revise");

                switch (action)
                {
                    case "Cancel":
                        break;
                    case "Revise":
                        OnReviseVendorPayment();
                        break;
                }

            }
            else if (this.VendorPayment.Id > 0 && VendorPayment.Status > VendorPaymentStatus.Pending && VendorPayment.Status < VendorPaymentStatus.Void)
            {
                string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Revise", "Void", "Download PDF", "Send");

                switch (action)
                {
                    case "Cancel":
                        break;
                    case "Revise":
                        // For an approved payment, Revise only switches the form into revise mode;
                        // the submit comes later through the revise-mode sheet.
                        OnOpenReviseVendorPayment();
                        break;
                    case "Void":
                        OnMarkAsVoid();
                        break;
                    case "Download PDF":
                        OnPDFVendorPayment();
                        break;
                    case "Send":
                        OnSendVendorPayment();
                        break;
                }

            }
            else if (this.VendorPayment.Id > 0 && VendorPayment.Status == VendorPaymentStatus.Void)
            {
                string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Download PDF", "Send");

                switch (action)
                {
                    case "Cancel":
                        break;
                    case "Download PDF":
                        OnPDFVendorPayment();
                        break;
                    case "Send":
                        OnSendVendorPayment();
                        break;
                }

            }
            else if (this.VendorPayment.Id > 0 && this.VendorPayment.Status >= VendorPaymentStatus.Pending)
            {
                string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close",
                    "Save And New", "Save And Continue Edit", "Save And Approve", "Approve", "Download PDF", "Send");

                switch (action)
                {
                    case "Cancel":
                        break;
                    case "Save And Close":
                        OnSaveVendorPayment();
                        break;
                    case "Save And New":
                        OnSaveAndNewVendorPayment();
                        break;
                    case "Save And Continue Edit":
                        OnSaveAndContinueVendorPayment();
                        break;
                    case "Save And Approve":
                        OnSaveAndApproveVendorPayment();
                        break;
                    case "Approve":
                        OnMarkAsApproved();
                        break;
                    case "Download PDF":
                        OnPDFVendorPayment();
                        break;
                    case "Send":
                        OnSendVendorPayment();
                        break;
                }

            }
            else if (this.VendorPayment.Id > 0)
            {
                string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close",
                    "Save And New", "Save And Continue Edit", "Save And Approve", "Pending", "Approve", "Download PDF", "Send");

                switch (action)
                {
                    case "Cancel":
                        break;
                    case "Save And Close":
                        OnSaveVendorPayment();
                        break;
                    case "Save And New":
                        OnSaveAndNewVendorPayment();
                        break;
                    case "Save And Continue Edit":
                        OnSaveAndContinueVendorPayment();
                        break;
                    case "Save And Approve":
                        OnSaveAndApproveVendorPayment();
                        break;
                    case "Pending":
                        OnMarkAsPending();
                        break;
                    case "Approve":
                        OnMarkAsApproved();
                        break;
                    case "Download PDF":
                        OnPDFVendorPayment();
                        break;
                    case "Send":
                        OnSendVendorPayment();
                        break;
                }
            }
            else
            {
                string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close", "Save And New", "Save And Continue Edit", "Save And Approve");
                switch (action)
                {
                    case "Cancel":
                        break;
                    case "Save And Close":
                        OnSaveVendorPayment();
                        break;
                    case "Save And New":
                        OnSaveAndNewVendorPayment();
                        break;
                    case "Save And Continue Edit":
                        OnSaveAndContinueVendorPayment();
                        break;
                    case "Save And Approve":
                        OnSaveAndApproveVendorPayment();
                        break;
                }
            }

        }
        /// <summary>
        /// Removes the swiped row locally and recomputes totals; the server only sees the change on
        /// the next save. Needs an index from OnSwipe and an editable form; a read-only form, or an
        /// index of -1, shows a toast naming the status description instead.
        /// </summary>
        private async void OnDeleteVendorPaymentDetail(object obj)
        {
            if (this.ItemIndex != -1 && this.IsEnabled)
            {
                VendorPaymentDetail removeVendorReceiptDetail = this.VendorPayment.VendorPaymentDetails[this.ItemIndex];
                if (removeVendorReceiptDetail != null)
                {
                    // The loading dialog covers the removal and is disposed by the using block.
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        this.VendorPayment.VendorPaymentDetails.Remove(removeVendorReceiptDetail);
                        CalculateTotalAmount();
                        this._dialogService.ShowToast("Record deleted.");
                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }
            else
            {
                this._dialogService.ShowToast("Product can not be deleted in " + VendorPayment.Status.GetDescription() + " transactions");
            }
        }
        /// <summary>
        /// Sums row amounts into Amount, then sets TotalAmount. Example: rows of 100 and 50 with
        /// rate 3.5: Amount is 150; without an exchange rate TotalAmount is 150 and the foreign
        /// total is left as it was; with one the foreign total is 150 and TotalAmount 525. No rows
        /// gives 0.
        /// </summary>
        private void CalculateTotalAmount()
        {
            VendorPayment.Amount = 0;
            foreach (var item in VendorPayment.VendorPaymentDetails)
            {
                VendorPayment.Amount += item.Amount;
            }
            this.VendorPayment.TotalAmount = this.VendorPayment.Amount;
            if (this.ShowExchangeRate)
            {
                this.VendorPayment.TotalAmountInForgienCurrency = this.VendorPayment.Amount;
                this.VendorPayment.TotalAmount = this.VendorPayment.Amount * this.VendorPayment.ExchangeRate;
            }
        }
        /// <summary>
        /// Bound to the rate field; the new rate is already in VendorPayment.ExchangeRate, so only
        /// the totals need recomputing.
        /// </summary>
        public void ExchangeRateChange()
        {
            CalculateTotalAmount();
        }
        /// <summary>
        /// Deletes on the server first and touches the local list only on 204 No Content; any other
        /// status leaves the list as it is and shows the in-use toast. An argument that is not an
        /// Attachment does nothing.
        /// </summary>
        private async void OnDeleteAttachment(object obj)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                if (obj is Attachment attachment)
                {
                    dlg.Show();
                    var response = await _mediaAttachmentService.DeleteAttachment(attachment.Id);
                    if (response.StatusCode == HttpStatusCode.NoContent)
                    {
                        this.VendorPayment.Attachments.Remove(attachment);
                        _dialogService.ShowToast("Attachment has been deleted successfully.");
                        // SetHieghtRequest is inherited; the attachment list height follows the
                        // new count.
                        this.Height = SetHieghtRequest(VendorPayment.Attachments.Count);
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
        /// Resolved from the platform when the view model is built; OnDownload and OnFileDownloaded
        /// share this instance's event.
        /// </summary>
        private IDownloader downloader = DependencyService.Get<IDownloader>();
        /// <summary>
        /// The download runs through the platform downloader with the JWT token from settings. The
        /// result arrives through OnFileDownloaded, which is hooked up for each download.
        /// </summary>
        private void OnDownload(object obj)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                if (obj is Attachment attachment)
                {
                    // Absolute URL built from the server address setting, company, branch and the
                    // attachment Id.
                    string url = this._settingsService.ServerAddressSetting + "api/" + this._settingsService.ActiveCompanySetting +
                                    "/" + this._settingsService.BranchIdSetting + "/attachments/doc/" + attachment.Id.ToString();
                    // Detaching first keeps at most one OnFileDownloaded subscription from this
                    // view model, even after repeated taps.
                    downloader.OnFileDownloaded -= OnFileDownloaded;
                    downloader.OnFileDownloaded += OnFileDownloaded;
                    downloader.DownloadFile(url, attachment.Name, this._settingsService.JWTTokenSetting);
                }
            }
        }
        /// <summary>
        /// Fetches the rendered PDF and hands a MemoryStream copy to the platform ISave service. A
        /// null stream counts as failure and the method returns with the dialog disposed. The name
        /// takes the form VendorPayments-{Number}-{vendor name}.pdf, e.g. number 17 and vendor
        /// "Vendor A" give VendorPayments-17-Vendor A.pdf, so VendorPayment.Vendor must be set.
        /// </summary>
        private async void OnPDFVendorPayment()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                IsBusy = true;
                var stream = await GetPdfStreamAsync();
                if (stream == null)
                {
                    IsBusy = false;
                    return;
                }
                var ms = new MemoryStream();
                stream.CopyStream(ms);
                DependencyService.Get<ISave>().Save("VendorPayments-" + VendorPayment.Number + "-" + VendorPayment.Vendor.Name + ".pdf", "application/pdf", ms);
                IsBusy = false;
                dlg.Hide();
            }
        }
        /// <summary>
        /// Same retrieval and naming as OnPDFVendorPayment, but the platform service's Send shares
        /// the file instead of saving it.
        /// </summary>
        private async void OnSendVendorPayment()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                IsBusy = true;
                var stream = await GetPdfStreamAsync();
                if (stream == null)
                {
                    IsBusy = false;
                    return;
                }
                var ms = new MemoryStream();
                stream.CopyStream(ms);
                DependencyService.Get<ISave>().Send("VendorPayments-" + VendorPayment.Number + "-" + VendorPayment.Vendor.Name + ".pdf", "application/pdf", ms);
                IsBusy = false;
                dlg.Hide();
            }
        }
        /// <summary>
        /// Builds a relative URI, so the inherited client must supply the base address; the PDF
        /// template Id from settings goes in the query. ReadPdfStreamAsync, also inherited, reads
        /// the response, and callers treat a null result as failure.
        /// </summary>
        private async Task<Stream> GetPdfStreamAsync()
        {
            var url = new Uri("/api/" + this._settingsService.ActiveCompanySetting +
                                "/" + this._settingsService.BranchIdSetting + "/VendorPayments/" + this.VendorPayment.Id + "/Pdf?templateId=" + this._settingsService.VendorPaymentPdfTemplateId.ToString(), UriKind.Relative);
            var requestMessage = new HttpRequestMessage
            {
                RequestUri = url,
                Method = HttpMethod.Get
            };

            return await ReadPdfStreamAsync(client.SendAsync(requestMessage));
        }
        /// <summary>
        /// Captures a photo and uploads it at once, tied to the payment Id (0 for an unsaved
        /// payment). Each model in a 200 or 201 response becomes a local Attachment named after the
        /// file part of its server path. Every exception is caught; only the storage-permission
        /// message is shown, others pass silently.
        /// </summary>
        private async void OnPictureTake()
        {
            try
            {
                // Both checks must pass; a missing camera or unsupported capture ends with a
                // dialog and no upload.
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await this._dialogService.ShowDialog("No Camera", ":( No camera available.", "OK");
                    return;
                }

                // Compression 75, longest side capped at 2000 pixels, front camera by default,
                // copy saved to the album.
                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    Directory = "DorleFens",
                    SaveToAlbum = true,
                    CompressionQuality = 75,
                    CustomPhotoSize = 50,
                    PhotoSize = PhotoSize.MaxWidthHeight,
                    MaxWidthHeight = 2000,
                    DefaultCamera = CameraDevice.Front
                });

                // Null when the user backs out of the camera.
                if (file == null)
                    return;

                StreamPart streamPart = null;
                var imageStream = file.GetStream();

                streamPart = new StreamPart(imageStream, Path.GetFileName(file.Path));
                if (imageStream != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        // 5,242,880 bytes is 5 × 1024 × 1024, the 5 MB named in the toast; larger
                        // photos are not sent.
                        if (imageStream.Length <= 5242880)
                        {
                            var response = await _mediaAttachmentService.AddAttachment(new Attachment
                            {
                                SourceId = VendorPayment?.Id ?? 0,
                                Source = "VendorPayment",
                                Files = new List<StreamPart> { streamPart }
                            });
                            // Both 201 and 200 count as success; any other status is dropped
                            // without a message.
                            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                            {
                                // Attachments may be null on a new or freshly loaded payment, so
                                // the collection is created before the first add.
                                if (VendorPayment.Attachments == null)
                                    VendorPayment.Attachments = new ObservableCollection<Attachment>();
                                foreach (var item in response.ModelList)
                                {
                                    Attachment objAttachment = new Attachment
                                    {
                                        Id = item?.Id ?? 0,
                                        SourceId = VendorPayment?.Id,
                                        Source = "VendorPayment",
                                        Path = item.Path,
                                        Name = Path.GetFileName(item.Path)
                                    };
                                    VendorPayment.Attachments.Add(objAttachment);
                                }
                                this.Height = SetHieghtRequest(VendorPayment.Attachments.Count);
                            }
                        }
                        else
                        {
                            this._dialogService.ShowToast("File is too large (max 5 MB).");
                        }
                    }
                }
                file.Dispose();
            }
            catch (Exception ex)
            {
                // Compared in lower case so the casing of the message does not matter.
                if (ex.Message.ToLower().Contains("storage permission(s) are required"))
                {
                    this._dialogService.ShowToast(ex.Message);
                }
            }
        }
        /// <summary>
        /// Detaches itself first, so each subscription made in OnDownload handles exactly one
        /// result; FileSaved picks the toast.
        /// </summary>
        private void OnFileDownloaded(object sender, DownloadEventArgs e)
        {
            downloader.OnFileDownloaded -= OnFileDownloaded;
            if (e.FileSaved)
            {
                this._dialogService.ShowToast("File downloaded.");
            }
            else
            {
                this._dialogService.ShowToast("Error while downloading the file.");
            }
        }
        /// <summary>
        /// Gallery version of OnPictureTake: same size limit, upload, response handling and
        /// exception filter, but the photo is scaled to PhotoSize.Medium and its file name is sent
        /// with the request.
        /// </summary>
        private async void OnPicturePick(object obj)
        {
            try
            {
                // Without gallery support the user sees a dialog and nothing is uploaded.
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await this._dialogService.ShowDialog("Photos Not Supported", ":( Permission not granted to photos.", "OK");
                    return;
                }
                var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions()
                {
                    PhotoSize = PhotoSize.Medium
                });

                // Null when the picker is cancelled.
                if (file == null)
                    return;

                StreamPart streamPart = null;
                var imageStream = file.GetStream();
                streamPart = new StreamPart(imageStream, Path.GetFileName(file.Path));
                if (streamPart != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        if (imageStream.Length <= 5242880)
                        {
                            var response = await _mediaAttachmentService.AddAttachment(new Attachment
                            {
                                SourceId = VendorPayment?.Id ?? 0,
                                Name = Path.GetFileName(file.Path),
                                Source = "VendorPayment",
                                Files = new List<StreamPart> { streamPart }
                            });
                            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                            {
                                if (VendorPayment.Attachments == null)
                                    VendorPayment.Attachments = new ObservableCollection<Attachment>();
                                foreach (var item in response.ModelList)
                                {
                                    Attachment objAttachment = new Attachment
                                    {
                                        Id = item?.Id ?? 0,
                                        SourceId = VendorPayment?.Id,
                                        Source = "VendorPayment",
                                        Path = item.Path,
                                        Name = Path.GetFileName(item.Path)
                                    };
                                    VendorPayment.Attachments.Add(objAttachment);
                                }
                                this.Height = SetHieghtRequest(VendorPayment.Attachments.Count);
                            }
                        }
                        else
                        {
                            this._dialogService.ShowToast("File is too large (max 5 MB).");
                        }
                    }
                }
                file.Dispose();
            }
            catch (Exception ex)
            {
                if (ex.Message.ToLower().Contains("storage permission(s) are required"))
                {
                    this._dialogService.ShowToast(ex.Message);
                }
            }
        }

        /// <summary>
        /// Records which row is being swiped so the delete command knows its target; null args
        /// reset to -1, which sends the delete command to its toast instead of removing.
        /// </summary>
        private async void OnSwipe(SwipingEventArgs e)
        {
            if(e!= null)
                this.ItemIndex = e.ItemIndex; 
            else
                this.ItemIndex = -1;
        }

        public ICommand VendorChangeCommand { get { return new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(OnVendorChange); } }
        /// <summary>
        /// Only an empty picker value is handled here: it clears SelectedVendor, whose setter then
        /// nulls VendorPayment.Vendor.
        /// </summary>
        private void OnVendorChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            if(e.Value == "")
            {
                this.SelectedVendor = null;
            }
        }

        /// <summary>
        /// An emptied combo box clears the master group, leaving MasterGroupId null for the
        /// required check in the save commands.
        /// </summary>
        private void OnMasterGroupChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                this.SelectedMasterGroup = null;
            }
        }
        /// <summary>
        /// An emptied combo box clears the series in the payment as well.
        /// </summary>
        private void OnSeriesChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                this.SelectedSeries = null;
            }
        }

        /// <summary>
        /// Navigates back without saving; the loading dialog lasts until navigation completes.
        /// </summary>
        private async void OnCancelVendorPayment()
        {
            using (_dialogService.Loading("Loading"))
            {
                await this._navigationService.NavigateBackAsync();
            }
        }

        /// <summary>
        /// Opens the detail form for a tapped row, or for a new row when called with null. Taps on
        /// anything other than a Record item, and any tap while the form is read-only, are ignored.
        /// </summary>
        private async void OnVendorPaymentDetail(Syncfusion.ListView.XForms.ItemTappedEventArgs vendorPaymentDetail)
        {
            if (vendorPaymentDetail == null || (vendorPaymentDetail.ItemType.ToString() == "Record"))
            {
                if (this.IsEnabled)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        // ItemData is absent for a new row, so the detail form receives null.
                        await this._navigationService.NavigateToAsync<VendorPaymentDetailFormViewModel>(vendorPaymentDetail?.ItemData as VendorPaymentDetail);
                        // Subscribed after the push. The handler unsubscribes first, so each
                        // opening accepts one reply, and it pops the detail page itself.
                        MessagingCenter.Subscribe<VendorPaymentDetailFormViewModel, VendorPaymentDetail>
                        (this, Constants.MessagingConstants.UpdateVendorPaymentDetailList, async (sender, arg) =>
                        {
                            MessagingCenter.Unsubscribe<VendorPaymentDetailFormViewModel, VendorPaymentDetail>(this, Constants.MessagingConstants.UpdateVendorPaymentDetailList);
                            await this._navigationService.NavigateBackAsync();
                            // Rows are matched by VendorPaymentDetailGuid: an edited row is
                            // removed and the returned one appended, so it moves to the end of the
                            // list; a new Guid is simply added.
                            VendorPaymentDetail objVendorPaymentDetail = this.VendorPayment.VendorPaymentDetails?.ToList()?.Find(a => a.VendorPaymentDetailGuid == arg.VendorPaymentDetailGuid);
                            if (objVendorPaymentDetail != null)
                            {
                                this.VendorPayment.VendorPaymentDetails.Remove(objVendorPaymentDetail);
                            }
                            this.VendorPayment.VendorPaymentDetails.Add(arg);
                            // The button returns to its normal color once any row exists; totals
                            // are recomputed after the list change.
                            this.VendorPaymentDetailButtonBorderColor = this.VendorPayment.VendorPaymentDetails.Any() ? "#4cc4ff" : "Red";
                            CalculateTotalAmount();
                        });
                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }
        }
        /// <summary>
        /// Validates, saves and closes. Rows are checked first so their error borders show even
        /// when a later check stops the save. Header validation uses the ExchangeRate-selector
        /// overload when the currency is the default or unset and the full overload otherwise; the
        /// condition parses as (A || B) ? x : y. A required but missing master group returns before
        /// the server call. Success sends UpdateVendorPayment or AddVendorPayment with the server
        /// model and navigates back.
        /// </summary>
        private async void OnSaveVendorPayment()
        {
            var dialog = this._dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;

            bool valid = false;
            valid = ValidatePaymentDetails();

            var isContactValiadated = (CurrencyCode == this.VendorPayment?.Currency?.Code) ||
                                            (this.VendorPayment?.Currency?.Code == null) ? this.VendorPayment.ValidateProperties(a => a.ExchangeRate) :
                                            this.VendorPayment.ValidateProperties();


            MasterGroupValidateToggle = false;
            // Only enforced when master groups are both enabled and required; the toggle drives
            // the field's error display.
            if (MasterGroupEnable == true && IsMasterGroupRequired == true)
            {
                if (VendorPayment.MasterGroupId == null)
                {
                    MasterGroupValidateToggle = true;
                    dialog.Hide();
                    IsBusy = false;
                    return;
                }
            }


            if (isContactValiadated && valid && this.VendorPayment.VendorPaymentDetails.Any())
            {
                // Without a foreign currency the rate is forced to 1 so an old value is not saved.
                this.VendorPayment.ExchangeRate = !this.ShowExchangeRate ? 1 : this.VendorPayment.ExchangeRate;
                // Each row's Account object is set to null before sending, so the request carries
                // the AccountId alone; the list collects the objects removed.
                List<Account> cashAccounts = new List<Account>();
                foreach (VendorPaymentDetail item in this.VendorPayment.VendorPaymentDetails)
                {
                    cashAccounts.Add(item.Account);
                    item.Account = null;
                }
                // An Id above 0 edits the stored record; otherwise a new one is added.
                var response = this.VendorPayment.Id > 0 ?
                           await _vendorPaymentService.EditVendorPayment(this.VendorPayment) :
                           await _vendorPaymentService.AddVendorPayment(this.VendorPayment);
                if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                {
                    IsBusy = false;
                    // The local Id picks the message key, so listeners see an add for a payment
                    // that had no Id before the save.
                    MessagingCenter.Send<VendorPaymentFormViewModel, VendorPayment>(this, (VendorPayment.Id > 0) ? Constants.MessagingConstants.UpdateVendorPayment : Constants.MessagingConstants.AddVendorPayment, response?.Model);
                    await _navigationService.NavigateBackAsync();
                    dialog.Hide();
                }
                else
                {
                    // On failure, rows get their Account back by looking up AccountId in a fresh
                    // cash/bank list; rows without an AccountId stay empty, and SingleOrDefault
                    // leaves null when the Id is not in the list.
                    var accounts = (await this._accountService.GetCashBankAccounts())?.ModelList;
                    foreach (var item in this.VendorPayment.VendorPaymentDetails)
                    {
                        if (item.AccountId != null && item.AccountId > 0)
                        {
                            item.Account = accounts.SingleOrDefault(x => x.Id == item.AccountId);
                        }
                    }

                    dialog.Hide();
                    IsBusy = false;
                    // The toast shows ResponseError when present, otherwise the Errors joined with
                    // commas; with neither, nothing is shown.
                    if (response.ResponseError != null || response.Errors != null)
                    {
                        this._dialogService.ShowToast(response.ResponseError ?? string.Join(",", response.Errors?.ToList()));
                    }
                }

            }
            else
            {
                // Validation failed: mark the details button red if there are no rows, then drop
                // the busy state.
                this.VendorPaymentDetailButtonBorderColor = this.VendorPayment.VendorPaymentDetails.Any() ? "#4cc4ff" : "Red";
                dialog.Hide();
                IsBusy = false;
            }
        }
        /// <summary>
        /// Same validation, request and failure handling as OnSaveVendorPayment, but on success the
        /// form stays open and resets to a blank payment for the next entry.
        /// </summary>
        private async void OnSaveAndNewVendorPayment()
        {
            var dialog = this._dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            bool valid = false;
            valid = ValidatePaymentDetails();
            var isContactValiadated = (CurrencyCode == this.VendorPayment?.Currency?.Code) || (this.VendorPayment?.Currency?.Code == null) ? this.VendorPayment.ValidateProperties(a => a.ExchangeRate) :
                                            this.VendorPayment.ValidateProperties();

            MasterGroupValidateToggle = false;
            if (MasterGroupEnable == true && IsMasterGroupRequired == true)
            {
                if (VendorPayment.MasterGroupId == null)
                {
                    MasterGroupValidateToggle = true;
                    dialog.Hide();
                    IsBusy = false;
                    return;
                }
            }
            if (isContactValiadated && valid && this.VendorPayment.VendorPaymentDetails.Any())
            {
                this.VendorPayment.ExchangeRate = !this.ShowExchangeRate ? 1 : this.VendorPayment.ExchangeRate;
                List<Account> cashAccounts = new List<Account>();
                foreach (VendorPaymentDetail item in this.VendorPayment.VendorPaymentDetails)
                {
                    cashAccounts.Add(item.Account);
                    item.Account = null;
                }
                var response = this.VendorPayment.Id > 0 ?
                           await _vendorPaymentService.EditVendorPayment(this.VendorPayment) :
                           await _vendorPaymentService.AddVendorPayment(this.VendorPayment);
                if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                {
                    IsBusy = false;
                    MessagingCenter.Send<VendorPaymentFormViewModel, VendorPayment>(this, (VendorPayment.Id > 0) ? Constants.MessagingConstants.UpdateVendorPayment : Constants.MessagingConstants.AddVendorPayment, response?.Model);
                    // The rows are emptied first and the collection is carried into the new
                    // payment: the initializer still reads the old payment, so the new record
                    // reuses the same, now empty, collection instance.
                    this.VendorPayment.VendorPaymentDetails.Clear();
                    this.VendorPayment = new VendorPayment
                    {
                        Date = DateTime.Now.Date,
                        CurrencyCode = _settingsService.CurrencyCodeSetting,
                        VendorPaymentAdjustments = new List<VendorPaymentAdjustment>(),
                        VendorPaymentSettlementDetails = new List<VendorPaymentSettlementDetail>(),
                        VendorSingleSettledEntryItems = new List<VendorSingleSettledEntryItem>(),
                        ExchangeRate = 1,
                        VendorPaymentDetails = this.VendorPayment.VendorPaymentDetails ?? new ObservableCollection<VendorPaymentDetail>()
                    };
                    // These run after the swap, so the nulls they write land in the new payment,
                    // not the saved one.
                    this.SelectedVendor = null;
                    this.SelectedMasterGroup = null;
                    this.ShowExchangeRate = false;
                    this.Height = 0;
                    // RefreshData gives the blank record the default currency.
                    RefreshData();
                    ShowActionButtons();
                    dialog.Hide();
                }
                else
                {
                    var accounts = (await this._accountService.GetCashBankAccounts())?.ModelList;
                    foreach (var item in this.VendorPayment.VendorPaymentDetails)
                    {
                        if (item.AccountId != null && item.AccountId > 0)
                        {
                            item.Account = accounts.SingleOrDefault(x => x.Id == item.AccountId);
                        }
                    }

                    dialog.Hide();
                    IsBusy = false;
                    if (response.ResponseError != null || response.Errors != null)
                    {
                        this._dialogService.ShowToast(response.ResponseError ?? string.Join(",", response.Errors?.ToList()));
                    }
                }

            }
            else
            {
                this.VendorPaymentDetailButtonBorderColor = this.VendorPayment.VendorPaymentDetails.Any() ? "#4cc4ff" : "Red";
                dialog.Hide();
                IsBusy = false;
            }
        }
        /// <summary>
        /// Saves and stays on the page, swapping in the server's copy of the payment so later saves
        /// edit the stored record.
        /// </summary>
        private async void OnSaveAndContinueVendorPayment()
        {
            var dialog = this._dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            var valid = false;
            valid = ValidatePaymentDetails();
            var isContactValiadated = (CurrencyCode == this.VendorPayment?.Currency?.Code) ||
                                            (this.VendorPayment?.Currency?.Code == null) ? this.VendorPayment.ValidateProperties(a => a.ExchangeRate) :
                                            this.VendorPayment.ValidateProperties();

            MasterGroupValidateToggle = false;
            if (MasterGroupEnable == true && IsMasterGroupRequired == true)
            {
                if (VendorPayment.MasterGroupId == null)
                {
                    MasterGroupValidateToggle = true;
                    dialog.Hide();
                    IsBusy = false;
                    return;
                }
            }
            if (isContactValiadated && valid && this.VendorPayment.VendorPaymentDetails.Any())
            {
                this.VendorPayment.ExchangeRate = !this.ShowExchangeRate ? 1 : this.VendorPayment.ExchangeRate;
                // The removed Account objects are kept in row order, because the failure branch
                // puts them back by position.
                List<Account> accounts = new List<Account>();
                foreach (VendorPaymentDetail item in this.VendorPayment.VendorPaymentDetails)
                {
                    accounts.Add(item.Account);
                    item.Account = null;
                }
                var response = this.VendorPayment.Id > 0 ?
                           await _vendorPaymentService.EditVendorPayment(this.VendorPayment) :
                           await _vendorPaymentService.AddVendorPayment(this.VendorPayment);
                if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                {
                    IsBusy = false;
                    VendorPayment sales = response?.Model;
                    MessagingCenter.Send<VendorPaymentFormViewModel, VendorPayment>(this, (VendorPayment.Id > 0) ? Constants.MessagingConstants.UpdateVendorPayment : Constants.MessagingConstants.AddVendorPayment, sales);
                    PageTitle = "Edit Make Payments ";
                    // The locally chosen date is put back over the server's copy after the swap.
                    var receiptDate = this.VendorPayment.Date;
                    // Assigning the server model reruns ShowActionButtons through the setter.
                    this.VendorPayment = response.Model;
                    this.VendorPayment.Date = receiptDate;
                    this._dialogService.ShowToast("Record has been saved successfully");
                    this.VendorPayment.VendorPaymentDetails = this.VendorPayment.VendorPaymentDetails ?? new ObservableCollection<VendorPaymentDetail>();
                    var cashAccounts = (await this._accountService.GetCashBankAccounts())?.ModelList;
                    this.VendorPayment.VendorPaymentDetails = this.VendorPayment.VendorPaymentDetails ?? new ObservableCollection<VendorPaymentDetail>();
                    foreach (var item in this.VendorPayment.VendorPaymentDetails)
                    {
                        this.VendorPaymentDetailButtonBorderColor = this.VendorPayment.VendorPaymentDetails.Any() ? "#4cc4ff" : "Red";
                        CalculateTotalAmount();
                    }

                    // Rebuilds the rate text from the server copy's currency code and the rate
                    // rounded to two places.
                    this.VendorPayment.ExchangeRateMessage = string.Format("1 {0} = {1} {2}", this.VendorPayment.Currency?.Code, Math.Round(this.VendorPayment.ExchangeRate, 2), CurrencyCode);
                    CalculateTotalAmount();
                    ShowActionButtons();
                    dialog.Hide();
                }
                else
                {
                    // Restores each row's Account from the saved list by index, relying on the
                    // rows keeping the same order and count during the request.
                    for (int i = 0; i < this.VendorPayment.VendorPaymentDetails.Count; i++)
                    {
                        this.VendorPayment.VendorPaymentDetails[i].Account = accounts[i];
                    }

                    dialog.Hide();
                    IsBusy = false;
                    if (response.ResponseError != null || response.Errors != null)
                    {
                        this._dialogService.ShowToast(response.ResponseError ?? string.Join(",", response.Errors?.ToList()));
                    }
                }

            }
            else
            {
                this.VendorPaymentDetailButtonBorderColor = this.VendorPayment.VendorPaymentDetails.Any() ? "#4cc4ff" : "Red";
                dialog.Hide();
                IsBusy = false;
            }
        }
        /// <summary>
        /// Switches an approved payment into revise mode without calling the server: fields become
        /// editable, the after-approval and copy/print buttons hide, and ShowReviseButton makes the
        /// action sheet offer only Revise. It waits one second before showing the loading dialog.
        /// </summary>
        private async void OnOpenReviseVendorPayment()
        {
            var dialog = this._dialogService.Loading("Loading");
            await Task.Delay(1000);
            dialog.Show();
            IsBusy = false;
            PageTitle = "Revise Make Payments ";
            IsEnabled = true;
            ShowAfterApprovedButton = false;
            ShowCopyPrintButton = false;
            ShowReviseButton = true;
            dialog.Hide();
        }
        /// <summary>
        /// Approving goes through save-and-approve, so it also sends current edits and runs the
        /// full validation.
        /// </summary>
        private void OnMarkAsApproved()
        {
            OnSaveAndApproveVendorPayment();
        }

        /// <summary>
        /// Like OnSaveVendorPayment, but calls the approve endpoints: UpdateAndApprove for a stored
        /// payment, AddAndApprove for a new one.
        /// </summary>
        private async void OnSaveAndApproveVendorPayment()
        {
            var dialog = this._dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;

            bool valid = false;
            valid = ValidatePaymentDetails();

            var isContactValiadated = (CurrencyCode == this.VendorPayment?.Currency?.Code) ||
                                            (this.VendorPayment?.Currency?.Code == null) ? this.VendorPayment.ValidateProperties(a => a.ExchangeRate) :
                                            this.VendorPayment.ValidateProperties();

            MasterGroupValidateToggle = false;
            if (MasterGroupEnable == true && IsMasterGroupRequired == true)
            {
                if (VendorPayment.MasterGroupId == null)
                {
                    MasterGroupValidateToggle = true;
                    dialog.Hide();
                    IsBusy = false;
                    return;
                }
            }


            if (isContactValiadated && valid && this.VendorPayment.VendorPaymentDetails.Any())
            {
                this.VendorPayment.ExchangeRate = !this.ShowExchangeRate ? 1 : this.VendorPayment.ExchangeRate;
                List<Account> cashAccounts = new List<Account>();
                foreach (VendorPaymentDetail item in this.VendorPayment.VendorPaymentDetails)
                {
                    cashAccounts.Add(item.Account);
                    item.Account = null;
                }
                var response = this.VendorPayment.Id > 0 ?
                           await _vendorPaymentService.UpdateAndApproveVendorPayment(this.VendorPayment) :
                           await _vendorPaymentService.AddAndApproveVendorPayment(this.VendorPayment);
                if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                {
                    // The inherited override flags are reset once the approval succeeds.
                    this.AllowOutOfStock = false;
                    this.AllowCreditLimit = false;
                    IsBusy = false;
                    MessagingCenter.Send<VendorPaymentFormViewModel, VendorPayment>(this, (VendorPayment.Id > 0) ? Constants.MessagingConstants.UpdateVendorPayment : Constants.MessagingConstants.AddVendorPayment, response?.Model);
                    // The server's status is copied into the local payment before the page is
                    // left.
                    this.VendorPayment.Status = response.Model.Status;
                    await _navigationService.NavigateBackAsync();
                    dialog.Hide();
                }
                else
                {
                    var accounts = (await this._accountService.GetCashBankAccounts())?.ModelList;
                    foreach (var item in this.VendorPayment.VendorPaymentDetails)
                    {
                        if (item.AccountId != null && item.AccountId > 0)
                        {
                            item.Account = accounts.SingleOrDefault(x => x.Id == item.AccountId);
                        }
                    }

                    dialog.Hide();
                    IsBusy = false;
                    if (response.ResponseError != null || response.Errors != null)
                    {
                        this._dialogService.ShowToast(response.ResponseError ?? string.Join(",", response.Errors?.ToList()));
                    }
                }

            }
            else
            {
                this.VendorPaymentDetailButtonBorderColor = this.VendorPayment.VendorPaymentDetails.Any() ? "#4cc4ff" : "Red";
                dialog.Hide();
                IsBusy = false;
            }
        }
        /// <summary>
        /// Submits revise-mode edits through ReviseVendorPayment, with the same validation and
        /// failure handling as the other saves.
        /// </summary>
        private async void OnReviseVendorPayment()
        {
            var dialog = this._dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            bool valid = false;
            valid = ValidatePaymentDetails();

            var isContactValiadated = (CurrencyCode == this.VendorPayment?.Currency?.Code) ||
                                            (this.VendorPayment?.Currency?.Code == null) ? this.VendorPayment.ValidateProperties(a => a.ExchangeRate) :
                                            this.VendorPayment.ValidateProperties();
            MasterGroupValidateToggle = false;
            if (MasterGroupEnable == true && IsMasterGroupRequired == true)
            {
                if (VendorPayment.MasterGroupId == null)
                {
                    MasterGroupValidateToggle = true;
                    dialog.Hide();
                    IsBusy = false;
                    return;
                }
            }


            if (isContactValiadated && valid && this.VendorPayment.VendorPaymentDetails.Any())
            {
                this.VendorPayment.ExchangeRate = !this.ShowExchangeRate ? 1 : this.VendorPayment.ExchangeRate;
                List<Account> cashAccounts = new List<Account>();
                foreach (VendorPaymentDetail item in this.VendorPayment.VendorPaymentDetails)
                {
                    cashAccounts.Add(item.Account);
                    item.Account = null;
                }
                var response = await _vendorPaymentService.ReviseVendorPayment(this.VendorPayment);
                if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                {
                    IsBusy = false;
                    // The message key is the literal ReviseVendorPayment rather than a
                    // MessagingConstants value, so listeners must subscribe with that exact
                    // string.
                    MessagingCenter.Send<VendorPaymentFormViewModel, VendorPayment>(this, "ReviseVendorPayment", response?.Model);
                    this.VendorPayment.Status = response.Model.Status;
                    await _navigationService.NavigateBackAsync();
                    dialog.Hide();
                }
                else
                {
                    var accounts = (await this._accountService.GetCashBankAccounts())?.ModelList;
                    foreach (var item in this.VendorPayment.VendorPaymentDetails)
                    {
                        if (item.AccountId != null && item.AccountId > 0)
                        {
                            item.Account = accounts.SingleOrDefault(x => x.Id == item.AccountId);
                        }
                    }

                    dialog.Hide();
                    IsBusy = false;
                    if (response.ResponseError != null || response.Errors != null)
                    {
                        this._dialogService.ShowToast(response.ResponseError ?? string.Join(",", response.Errors?.ToList()));
                    }
                }

            }
            else
            {
                this.VendorPaymentDetailButtonBorderColor = this.VendorPayment.VendorPaymentDetails.Any() ? "#4cc4ff" : "Red";
                dialog.Hide();
                IsBusy = false;
            }

        }
        /// <summary>
        /// Moves a stored payment back to Pending by Id alone, with no validation and no local
        /// edits sent; on success the local copy is updated, sent as MarkAsPendingVendorPayment,
        /// and the page is left.
        /// </summary>
        private async void OnMarkAsPending()
        {
            var dialog = this._dialogService.Loading("Loading");
            dialog.Show();
            var response = await _vendorPaymentService.MarkAsPendingVendorPayment(VendorPayment.Id);
            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
            {
                IsBusy = false;
                VendorPayment.Status = VendorPaymentStatus.Pending;
                MessagingCenter.Send<VendorPaymentFormViewModel, VendorPayment>(this, "MarkAsPendingVendorPayment", this.VendorPayment);
                await _navigationService.NavigateBackAsync();
                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
                if (response.ResponseError != null || response.Errors != null)
                {
                    this._dialogService.ShowToast(response.ResponseError ?? string.Join(",", response.Errors?.ToList()));
                }
            }
        }
        /// <summary>
        /// Checks every row and marks failures. Each row's border and error flag are reset first,
        /// so a row fixed since the last attempt loses its red border. Cheque and Draft rows use
        /// the AccountId-selector overload; other modes use the full one. Example: three rows with
        /// the second failing give borders transparent, red, transparent and a result of false. An
        /// empty list returns false.
        /// </summary>
        private bool ValidatePaymentDetails()
        {
            bool vallidated = false;
            bool allValidated = vendorPayment.VendorPaymentDetails.Any();
            foreach (var vendorPaymentDetails in vendorPayment.VendorPaymentDetails)
            {
                vendorPaymentDetails.BorderColor = "Transparent";
                vendorPaymentDetails.DisplayError = false;
                switch (vendorPaymentDetails.PaymentMode)
                {
                    case PaymentModes.Cheque:
                    case PaymentModes.Draft:
                        vallidated = vendorPaymentDetails.ValidateProperties(a => a.AccountId);
                        break;
                    default:
                        vallidated = vendorPaymentDetails.ValidateProperties();
                        break;
                }
                if (!vallidated)
                {
                    vendorPaymentDetails.BorderColor = "Red";
                    vendorPaymentDetails.DisplayError = true;
                    allValidated = false;
                }
            }
            return allValidated;
        }
        /// <summary>
        /// Voids a stored payment by Id without validation; on success sets Status to Void locally,
        /// sends MarkAsVoidVendorPayment with it and navigates back.
        /// </summary>
        private async void OnMarkAsVoid()
        {
            var dialog = this._dialogService.Loading("Loading");
            dialog.Show();
            var response = await _vendorPaymentService.MarkAsVoidVendorPayment(VendorPayment.Id);
            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
            {
                IsBusy = false;
                VendorPayment.Status = VendorPaymentStatus.Void;
                MessagingCenter.Send<VendorPaymentFormViewModel, VendorPayment>(this, "MarkAsVoidVendorPayment", this.VendorPayment);
                await _navigationService.NavigateBackAsync();
                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
                if (response.ResponseError != null || response.Errors != null)
                {
                    this._dialogService.ShowToast(response.ResponseError ?? string.Join(",", response.Errors?.ToList()));
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Loads vendors, currencies, series and, when enabled, master groups before touching the
        /// payment, because the selection setters search these lists. With data, the record is
        /// reloaded and its vendor, currency and master group are selected; without it RefreshData
        /// prepares the blank record from the constructor.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                PageTitle = "Add Make Payment";
                this.Height = 0;
                var vendors = await this._vendorService.GetAllVendors(null);
                // A null response leaves VendorList null.
                this.VendorList = vendors?.ModelList?.ToObservableCollection();
                if (MasterGroupEnable)
                {
                    var masterGroup = await this._masterGroupService.GetAllMasterGroup();
                    this.MasterGroupsList = masterGroup?.ModelList;
                }

                // Editable by default; an approved or later payment turns both flags off below.
                this.IsEnabled = true;
                this.IsVendorEnabled = true;
                var currency = await this._currencyService.GetAllCurrency();
                this.CurrencyList = currency?.ModelList;
                var series = await this._vendorPaymentService.GetSeries();
                this.SeriesList = series?.ModelList;

                if (data != null)
                {
                    this.PageTitle = "Edit Make Payments";
                    // The full record is fetched by Id. The passed object is kept when the server
                    // returns none.
                    var response = await _vendorPaymentService.GetVendorPayment(((VendorPayment)data).Id);
                    // The full record is fetched by Id; the passed object is used only when the
                    // response has no model.
                    this.VendorPayment = response?.Model ?? (VendorPayment)data;
                    // Adds the payment's own vendor when the server list lacks it, so the picker
                    // can select it; this reads Vendor and Vendor.Currency, which must be present.
                    // A null VendorList makes the test false and nothing is added.
                    if (this.VendorList?.Any(a => a.Id == this.VendorPayment?.VendorId) == false)
                    {
                        this.VendorList.Add(new Vendor
                        {
                            Id = this.VendorPayment.VendorId,
                            CurrencySymbol = this.VendorPayment.Vendor.CurrencySymbol,
                            Name = this.VendorPayment.Vendor.Name,
                            CurrencyCode = this.VendorPayment.Vendor.Currency.Code,
                            Currency = this.VendorPayment.Currency,
                            CurrencyId = this.VendorPayment.CurrencyId
                        });
                    }
                    // Any status above Pending drops the edit title.
                    if (this.VendorPayment.Status > VendorPaymentStatus.Pending)
                    {
                        this.PageTitle = "Make Payment";
                    }
                    if (this.VendorPayment.Status >= VendorPaymentStatus.Approved)
                    {
                        this.IsEnabled = false;
                        this.IsVendorEnabled = false;
                    }

                    // The vendor's Id matches VendorId, so the setter keeps the rows; it picks the
                    // vendor's currency and sets ShowExchangeRate.
                    this.SelectedVendor = this.VendorList?.FirstOrDefault(a => a.Id == this.VendorPayment?.VendorId);
                    if (this.VendorPayment?.CurrencyId != null)
                    {
                        // The payment's own stored currency is then selected, overriding the one
                        // taken from the vendor.
                        this.SelectedCurrency = this.CurrencyList?.Find(a => a.Id == this.VendorPayment?.CurrencyId);
                    }
                    if (this.VendorPayment?.MasterGroupId != null && this.MasterGroupsList != null)
                    {
                        this.SelectedMasterGroup = this.MasterGroupsList.Find(a => a.Id == this.VendorPayment?.MasterGroupId);
                    }
                    // The server's TotalAmount is taken as the foreign amount and converted.
                    // Example: 200 at rate 1.5 gives a foreign total of 200 and TotalAmount 300.
                    if (this.ShowExchangeRate)
                    {
                        this.VendorPayment.TotalAmountInForgienCurrency = this.VendorPayment.TotalAmount;
                        this.VendorPayment.TotalAmount = this.VendorPayment.TotalAmountInForgienCurrency * this.VendorPayment.ExchangeRate;
                    }
                    // Sizes the attachment list; a payment with no Attachments gets the height for
                    // 0.
                    this.Height = SetHieghtRequest(VendorPayment.Attachments?.Count ?? 0);
                }
                else
                {
                    this.RefreshData();
                }
                // Final guard so the details collection is non-null whichever branch ran.
                this.VendorPayment.VendorPaymentDetails = this.VendorPayment?.VendorPaymentDetails ?? new ObservableCollection<VendorPaymentDetail>();
            }
        }

        /// <summary>
        /// Gives a blank or reset payment its currency. CurrencyId 0 becomes the default from
        /// settings; e.g. default 1 and payment 0 give CurrencyId 1 with that currency selected.
        /// When multi-currency is off, the inherited CurrencyId overrides whatever was chosen.
        /// </summary>
        private void RefreshData()
        {
            VendorPayment.CurrencyId = VendorPayment.CurrencyId == 0 ? _settingsService.CurrencyIdSetting : VendorPayment.CurrencyId;
            this.SelectedCurrency = this.CurrencyList?.Find(a => a.Id == this.VendorPayment?.CurrencyId);
            if (!MultiCurrencyEnable)
            {
                this.SelectedCurrency = this.CurrencyList?.Find(a => a.Id == this.CurrencyId);
                this.VendorPayment.CurrencyId = CurrencyId;
            }
            this.VendorPayment.VendorPaymentDetails = this.VendorPayment.VendorPaymentDetails ?? new ObservableCollection<VendorPaymentDetail>();
        }

        private void GetImageStream(Attachment item)
        {
            var url = new Uri("/api/" + this._settingsService.ActiveCompanySetting +
                                "/attachments/doc/" + item.Id.ToString(), UriKind.Relative);
            var requestMessage = new HttpRequestMessage
            {
                RequestUri = url,
                Method = HttpMethod.Get
            };

            var response = client.SendAsync(requestMessage);
        }
        /// <summary>
        /// Routes the sheet choice to the camera or the gallery; any other result, including
        /// Cancel, does nothing.
        /// </summary>
        private async void OnTakeAttachment(object obj)
        {
            string action = await Application.Current.MainPage.DisplayActionSheet("Attachments", "Cancel", null, "Take Photo",
                "Upload Photo");

            switch (action)
            {
                case "Take Photo":
                    OnPictureTake();
                    break;
                case "Upload Photo":
                    OnPicturePick(obj);
                    break;
                case "Upload Documnet":
                    OnPicturePick(obj);
                    break;
            }

        }
        /// <summary>
        /// obj is the tapped attachment and is passed on unchanged; both handlers ignore anything
        /// that is not an Attachment.
        /// </summary>
        private async void OnAttachmentOptions(object obj)
        {
            string action = await Application.Current.MainPage.DisplayActionSheet("Attachments", "Cancel", null, "Download", "Delete");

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

        #endregion
    }
}
