/*
 * Backs a vendor refund entry page: it loads vendors, currencies, master groups and series, holds
 * the one VendorRefund being added or edited, and posts it through the refund service. Picking a
 * vendor sets the currency and whether the exchange rate is shown. Detail rows come back from the
 * detail page over MessagingCenter, and each change to them recomputes the totals. The refund's Id
 * and Status decide which buttons and action-sheet choices appear, and each choice is routed to
 * OnSave, the pending or void calls, or PDF download and send. Photos are uploaded as attachments
 * at once and listed on the refund.
 */
using Acr.UserDialogs;
using Plugin.Media;
using Refit;
using LorroTix.Constants;
using LorroTix.Enumerations;
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.ComboBox;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;
using SelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;

namespace LorroTix.ViewModels
{
    /// <summary>
    /// Relies on the base class for the dialog, navigation and settings services, the IsBusy and
    /// IsEnabled flags, and shared values such as CurrencyCode, CurrencyId, Height and
    /// MasterGroupEnable, which this class reads and writes.
    /// </summary>
    class VendorRefundFormViewModel : ViewModelBase
    {
        /// <summary>
        /// Services injected through the constructor: the refund service handles save, approve,
        /// revise, status and series calls, and the others feed the pickers, cash/bank account
        /// lookups and attachment uploads.
        /// </summary>
        private readonly IVendorRefundService _vendorRefundService;
        private readonly IContactService _contactService;
        private readonly IMasterGroupService _masterGroupService;
        private readonly IVendorService _vendorService;
        private readonly ICurrencyService _currencyService;
        private readonly IAttachmentService _mediaAttachmentService;
        private readonly IAccountService _accountService;
        /// <summary>
        /// Platform downloader resolved once per view model through the Xamarin.Forms
        /// DependencyService; OnDownload and OnFileDownloaded attach and detach its completion
        /// handler.
        /// </summary>
        private IDownloader downloader = DependencyService.Get<IDownloader>();

        public VendorRefundFormViewModel(
            IConnectionService connectionService,
            INavigationService navigationService,
            IDialogService dialogService,
            ISettingsService settingService,
            IVendorRefundService vendorRefundService,
            IContactService contactService,
            IAccountService accountService,
            IMasterGroupService masterGroupService,
            IVendorService vendorService,
            ICurrencyService currencyService,
            IAttachmentService mediaAttachmentService)
            : base(connectionService, navigationService, dialogService, settingService)
        {
            // A new refund starts dated today, in the settings currency code, with empty
            // adjustment, settlement and entry lists and a rate of 1. Assigning through the
            // property also runs ShowActionButtons, which with Id 0 takes its last branch, so only
            // Save is shown.
            VendorRefund = new VendorRefund
            {
                Date = DateTime.Now.Date,
                CurrencyCode = _settingsService.CurrencyCodeSetting,
                VendorRefundAdjustments = new List<VendorRefundAdjustment>(),
                VendorRefundSettlementDetails = new List<VendorRefundSettlementDetail>(),

                VendorSingleSettledEntryItems = new List<VendorSingleSettledEntryItem>(),

                ExchangeRate = decimal.One,
            };

            // Guarantees a detail collection even if the model leaves it null, because the delete,
            // total and validation code index and iterate it without null checks.
            VendorRefund.VendorRefundDetails = VendorRefund.VendorRefundDetails ?? new System.Collections.ObjectModel.ObservableCollection<VendorRefundDetail>();
            _vendorRefundService = vendorRefundService;
            _contactService = contactService;
            _masterGroupService = masterGroupService;
            _vendorService = vendorService;
            _currencyService = currencyService;
            _mediaAttachmentService = mediaAttachmentService;
            _accountService = accountService;
        }

        /// <summary>
        /// Row index last reported by a swipe on the detail list; OnSwipe sets it to -1 when no
        /// event arrives, and the delete handler does nothing to the list for -1.
        /// </summary>
        public int ItemIndex { get; set; }
        VendorRefund vendorRefund;

        public VendorRefund VendorRefund
        {
            get
            {
                return vendorRefund;
            }
            set
            {
                // Every replacement of the refund, including the SaveAndNew and SaveAndContinue
                // paths in OnSave, re-derives the visible buttons from the new object's Id and
                // Status.
                SetProperty(ref vendorRefund, value);
                ShowActionButtons();
            }
        }


        /// <summary>
        /// Maps the refund's Id and Status to six visibility flags. Branches are tested in order
        /// and their conditions overlap, so each later branch only sees what earlier ones left; the
        /// status tests rely on the enum's numeric order, with Pending below Void.
        /// </summary>
        void ShowActionButtons()
        {
            // Saved and past Pending but short of Void: editing and saving are hidden, and only
            // the after-approval and copy/print controls stay.
            if (this.VendorRefund.Id > 0 && this.VendorRefund.Status > VendorRefundStatus.Pending && this.VendorRefund.Status < VendorRefundStatus.Void)
            {
                this.ShowOptionButton = false;
                this.ShowSaveButton = false;
                this.ShowReviseButton = false;
                this.ShowAfterApprovedButton = true;
                this.ShowCopyPrintButton = true;
                this.ShowPendingOptionButton = false;
            }
            else if (this.VendorRefund.Id > 0 && VendorRefund.Status == VendorRefundStatus.Void)
            {
                // Void refunds keep only copy/print.
                this.ShowOptionButton = false;
                this.ShowSaveButton = false;
                this.ShowReviseButton = false;
                this.ShowAfterApprovedButton = false;
                this.ShowCopyPrintButton = true;
                this.ShowPendingOptionButton = false;
            }
            else if (this.VendorRefund.Id > 0 && this.VendorRefund.Status >= VendorRefundStatus.Pending)
            {
                // Reached for a saved refund whose status is exactly Pending or above Void, since
                // the two branches above took every status between those.
                this.ShowOptionButton = true;
                this.ShowSaveButton = true;
                this.ShowReviseButton = false;
                this.ShowAfterApprovedButton = false;
                this.ShowCopyPrintButton = true;
                this.ShowPendingOptionButton = false;
            }
            else if (this.VendorRefund.Id > 0)
            {
                // Saved with a status below Pending: this is the only state that also offers the
                // pending option.
                this.ShowSaveButton = true;
                this.ShowReviseButton = false;
                this.ShowPendingOptionButton = true;
                this.ShowOptionButton = true;
                this.ShowAfterApprovedButton = false;
                this.ShowCopyPrintButton = true;
            }
            else
            {
                // Unsaved refund (Id 0 or less): only Save, because PDF, send and the status
                // changes all need a server Id.
                this.ShowOptionButton = false;
                this.ShowSaveButton = true;
                this.ShowReviseButton = false;
                this.ShowAfterApprovedButton = false;
                this.ShowCopyPrintButton = false;
                this.ShowPendingOptionButton = false;
            }
        }

        /// <summary>
        /// Set when the refund's currency differs from the company currency; CalculateTotalAmount
        /// and OnSave read it to decide whether the exchange rate is applied.
        /// </summary>
        bool showExchangeRate;

        public bool ShowExchangeRate
        {
            get { return showExchangeRate; }
            set { SetProperty(ref showExchangeRate, value); }
        }

        /// <summary>
        /// Colour string for the detail button: "#4cc4ff" when the refund has at least one detail
        /// row, "Red" when it has none.
        /// </summary>
        string vendorRefundDetailButtonBorderColor;

        public string VendorRefundDetailButtonBorderColor
        {
            get { return vendorRefundDetailButtonBorderColor; }
            set { SetProperty(ref vendorRefundDetailButtonBorderColor, value); }
        }

        /// <summary>
        /// An ObservableCollection, so rows that InitializeAsync appends raise change notifications
        /// to the bound picker.
        /// </summary>
        System.Collections.ObjectModel.ObservableCollection<Vendor> vendorList;

        public System.Collections.ObjectModel.ObservableCollection<Vendor> VendorList
        {
            get { return vendorList; }
            set { SetProperty(ref vendorList, value); }
        }

        Vendor selectedVendor;
        public Vendor SelectedVendor
        {
            get
            {
                return selectedVendor;
            }

            set
            {
                SetProperty(ref selectedVendor, value);
                // A null vendor, as set when the box is cleared or after SaveAndNew, only drops
                // the refund's Vendor contact; VendorId and currency stay as they were.
                if (selectedVendor != null)
                {
                    // Switching from one chosen vendor to a different one discards detail rows,
                    // attachments and totals. On the first pick VendorId is 0, and when
                    // InitializeAsync reselects the stored vendor the Ids match, so nothing is
                    // cleared in either case.
                    if (VendorRefund.VendorId > 0 && VendorRefund.VendorId != selectedVendor.Id && VendorRefund.Attachments != null)
                    {
                        VendorRefund.VendorRefundDetails.Clear();

                        VendorRefund.Attachments.Clear();

                        VendorRefund.TotalAmount = Decimal.Zero;
                        VendorRefund.TotalAmountInForgienCurrency = Decimal.Zero;
                    }
                    VendorRefund.VendorId = selectedVendor != null ? selectedVendor.Id : 0;
                    // Builds a fresh Contact from the vendor's id, name and currency fields; the
                    // PDF and send handlers later put its Name into the file name.
                    VendorRefund.Vendor = new Contact
                    {
                        Id = selectedVendor.Id,
                        CurrencyId = SelectedVendor?.CurrencyId,
                        CurrencyCode = selectedVendor?.CurrencyCode,
                        CurrencySymbol = selectedVendor?.CurrencySymbol,
                        Name = selectedVendor.Name
                    };
                    // Prefers matching the vendor's Currency object by code and falls back to its
                    // CurrencyId; either lookup yields null when CurrencyList is not loaded or has
                    // no match.
                    if (selectedVendor.Currency != null)
                        SelectedCurrency = CurrencyList?.Find(a => a.Code == selectedVendor?.Currency?.Code);
                    else
                        SelectedCurrency = CurrencyList?.Find(a => a.Id == selectedVendor?.CurrencyId);

                    // Falls back to the company currency id when no currency matched.
                    VendorRefund.CurrencyId = SelectedCurrency != null ? SelectedCurrency.Id : _settingsService.CurrencyIdSetting;

                    // Example: with company currency 1, a vendor in currency 3 shows the rate,
                    // while a vendor in currency 1, or a CurrencyId of 0, hides it.
                    ShowExchangeRate = (VendorRefund.CurrencyId == 0 || _settingsService.CurrencyIdSetting == VendorRefund.CurrencyId) ? false : true;
                    // Display text such as "1 EUR = 1.23 USD" for a rate of 1.2345, rounded to two
                    // places with Math.Round's default round-half-to-even; the left code comes
                    // from the Currency just set by SelectedCurrency and the right one from the
                    // base CurrencyCode.
                    VendorRefund.ExchangeRateMessage = $"1 {VendorRefund.Currency?.Code} = {Math.Round(VendorRefund.ExchangeRate, 2)} {CurrencyCode}";
                }
                else
                {
                    VendorRefund.Vendor = null;
                }
            }

        }

        /// <summary>
        /// Filled by InitializeAsync; the vendor setter and RefreshData search it with Find, which
        /// yields null while it is still unloaded.
        /// </summary>
        List<Currency> currencyList;

        public List<Currency> CurrencyList
        {
            get => currencyList;
            set => SetProperty(ref currencyList, value);
        }

        Currency selectedCurrency;

        public Currency SelectedCurrency
        {
            get { return selectedCurrency; }
            set
            {
                SetProperty(ref selectedCurrency, value);
                // Keeps the refund's currency in step with the picker; clearing the picker
                // restores the company currency id while Currency itself becomes null.
                VendorRefund.CurrencyId = selectedCurrency?.Id ?? _settingsService.CurrencyIdSetting;
                VendorRefund.Currency = selectedCurrency;
            }
        }

        List<MasterGroup> masterGroupsList;

        public List<MasterGroup> MasterGroupsList
        {
            get => masterGroupsList;
            set => SetProperty(ref masterGroupsList, value);
        }

        MasterGroup selectedMasterGroup;

        public MasterGroup SelectedMasterGroup
        {
            get { return selectedMasterGroup; }
            set
            {
                SetProperty(ref selectedMasterGroup, value);
                // Clearing leaves MasterGroupId null, which OnSave rejects when master groups are
                // enabled and required.
                VendorRefund.MasterGroupId = selectedMasterGroup?.Id;
                VendorRefund.MasterGroup = selectedMasterGroup;
            }
        }

        List<string> seriesList;

        public List<string> SeriesList
        {
            get => seriesList;
            set => SetProperty(ref seriesList, value);
        }

        string selectedSeries;

        public string SelectedSeries
        {
            get { return selectedSeries; }
            set
            {
                SetProperty(ref selectedSeries, value);
                // The chosen series string is copied straight onto the refund; clearing the box
                // sets it to null.
                VendorRefund.Series = selectedSeries;
            }
        }

        /// <summary>
        /// Each command property builds a new Command on every read. SaveCommand passes its string
        /// parameter straight to OnSave as the action name, so it must be one of the action strings
        /// OnSave switches on.
        /// </summary>
        public ICommand SaveCommand => new Command<string>((parameter) => OnSave(parameter));
        public ICommand OpenReviseCommand => new Command(OnOpenReviseVendorRefund);
        public ICommand MarkAsPendingCommand => new Command(OnMarkAsPending);
        public ICommand MarkAsApprovedCommand => new Command(OnMarkAsApproved);
        public ICommand PDFCommand => new Command(OnPDFVendorRefund);
        public ICommand SendCommand => new Command(OnSendVendorRefund);
        public ICommand MarkAsVoidCommand => new Command(OnMarkAsVoid);

        public ICommand CancelCommand => new Command(OnCancelVendorRefund);
        public ICommand TakeCommand => new Command(OnPictureTake);
        public ICommand TakeAttachment => new Command<object>((e) => OnTakeAttachment(e));
        public ICommand AttachmentOptions => new Command<object>((e) => OnAttachmentOptions(e));

        public ICommand PickCommand => new Command<object>((e) => OnPicturePick(e));
        public ICommand DeleteAttachmentCommand => new Command<object>(OnDeleteAttachment);
        public ICommand DownloadCommand => new Command<object>(OnDownload);

        /// <summary>
        /// Re-runs the totals when the user edits the exchange rate, so TotalAmount follows the new
        /// rate.
        /// </summary>
        public ICommand ExchangeRateChangeCommand => new Command(this.ExchangeRateChange);


        public void ExchangeRateChange()
        {
            CalculateTotalAmount();
        }
        public ICommand VendorRefundDetailCommand => new Command<ItemTappedEventArgs>(OnVendorRefundDetail);
        /// <summary>
        /// A swipe only records the row index; DeleteCommand later removes the row at that index.
        /// </summary>
        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);

        /// <summary>
        /// These handlers act only when the box text is emptied, clearing the matching selection
        /// through its setter.
        /// </summary>
        public ICommand MasterGroupChangeCommand => new Command<SelectionChangedEventArgs>((e) => OnMasterGroupChange(e));
        public ICommand SeriesChangeCommand => new Command<SelectionChangedEventArgs>((e) => OnSeriesChange(e));

        public ICommand DeleteCommand => new Command<object>((e) => OnDeleteVendorRefundDetail(e));

        public ICommand DisplayActionSheetCommand => new Command<object>((e) => OnDisplayActionSheetCommand(e));

        /// <summary>
        /// Shows an options sheet whose choices mirror the branches of ShowActionButtons, tested in
        /// the same order, and dispatches the picked label. Labels must match the case strings
        /// exactly; dismissing the sheet or picking Cancel does nothing.
        /// </summary>
        async void OnDisplayActionSheetCommand(object obj)
        {
            // Revise mode is entered through OnOpenReviseVendorRefund, which sets
            // ShowReviseButton; here Revise submits the edits through OnSave, while in the next
            // branch it only opens that mode.
            if (ShowReviseButton)
            {
                string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Revise");
                switch (action)
                {
                    case "Cancel":
                        break;

                    case "Revise":
                        OnSave("Revise");
                        break;
                }
            }
            else if (this.VendorRefund.Id > 0 && this.VendorRefund.Status > VendorRefundStatus.Pending && this.VendorRefund.Status < VendorRefundStatus.Void)
            {
                string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Revise", "Void", "Download PDF", "Send");
                switch (action)
                {
                    case "Cancel":
                        break;
                    case "Revise":
                        OnOpenReviseVendorRefund();
                        break;
                    case "Void":
                        OnMarkAsVoid();
                        break;
                    case "Download PDF":
                        OnPDFVendorRefund();
                        break;
                    case "Send":
                        OnSendVendorRefund();
                        break;

                }
            }
            else if (this.VendorRefund.Id > 0 && VendorRefund.Status == VendorRefundStatus.Void)
            {
                string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Download PDF", "Send");
                switch (action)
                {
                    case "Cancel":
                        break;
                    case "Download PDF":
                        OnPDFVendorRefund();
                        break;
                    case "Send":
                        OnSendVendorRefund();
                        break;

                }
            }
            else if (this.VendorRefund.Id > 0 && this.VendorRefund.Status >= VendorRefundStatus.Pending)
            {
                // Pending refunds, or those above Void, can still be saved in four ways, approved,
                // or exported.
                string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close", "Save And New", "Save And Continue Edit", "Save And Approve", "Approve", "Download PDF", "Send");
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

                    case "Download PDF":
                        OnPDFVendorRefund();
                        break;

                    case "Send":
                        OnSendVendorRefund();
                        break;
                }
            }
            else if (this.VendorRefund.Id > 0)
            {
                // Saved refunds below Pending also get the Pending choice, which calls the
                // service's mark-as-pending endpoint.
                string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close", "Save And New", "Save And Continue Edit", "Save And Approve", "Pending", "Approve", "Download PDF", "Send");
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

                    case "Download PDF":
                        OnPDFVendorRefund();
                        break;

                    case "Send":
                        OnSendVendorRefund();
                        break;
                }
            }
            else
            {
                // Unsaved refunds only get the save variants, since PDF, send and status calls
                // need a server Id.
                string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close", "Save And New", "Save And Continue Edit", "Save And Approve");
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

        /// <summary>
        /// Removes the detail row last swiped, using ItemIndex from OnSwipe, then recomputes the
        /// totals. It only acts while the form is enabled; InitializeAsync disables the form for
        /// approved refunds, so their rows stay.
        /// </summary>
        async void OnDeleteVendorRefundDetail(object obj)
        {
            if (ItemIndex != -1 && IsEnabled)
            {
                var item = VendorRefund.VendorRefundDetails[ItemIndex];
                if (item != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        VendorRefund.VendorRefundDetails.Remove(item);
                        CalculateTotalAmount();
                        _dialogService.ShowToast("Record deleted.");
                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }
            else
                _dialogService.ShowToast("Product can not be deleted in " + VendorRefund.Status.GetDescription() + " transactions");
        }

        /// <summary>
        /// Sums detail amounts into Amount and TotalAmount. With the exchange rate shown, the sum
        /// is the foreign-currency total and TotalAmount is converted: rows of 10 and 15 at rate 2
        /// give TotalAmountInForgienCurrency 25 and TotalAmount 50. Otherwise Amount and
        /// TotalAmount are both 25 and the foreign total is left as it was.
        /// </summary>
        void CalculateTotalAmount()
        {
            VendorRefund.Amount = 0;
            foreach (var item in VendorRefund.VendorRefundDetails)
            {
                VendorRefund.Amount += item.Amount;
            }
            VendorRefund.TotalAmount = VendorRefund.Amount;
            if (ShowExchangeRate)
            {
                VendorRefund.TotalAmountInForgienCurrency = VendorRefund.Amount;
                VendorRefund.TotalAmount = VendorRefund.Amount * VendorRefund.ExchangeRate;
            }
        }

        /// <summary>
        /// Deletes the attachment on the server first and removes it from the list only on a 204 No
        /// Content reply; any other status keeps the list and shows the in-use toast. Height is
        /// then resized for the new attachment count.
        /// </summary>
        async void OnDeleteAttachment(object obj)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                var attachment = obj as Attachment;
                if (attachment != null)
                {
                    dlg.Show();
                    var model = await _mediaAttachmentService.DeleteAttachment(attachment.Id);
                    if (model.StatusCode == System.Net.HttpStatusCode.NoContent)
                    {
                        VendorRefund.Attachments.Remove(attachment);
                        _dialogService.ShowToast($"Attachment has been deleted successfully.");
                        Height = SetHieghtRequest(VendorRefund.Attachments.Count);
                    }
                    else
                    {
                        _dialogService.ShowToast($"Unable to delete, data is in use.");
                    }

                    dlg.Hide();
                }
            }
        }

        /// <summary>
        /// Builds the attachment's download URL from the server address, active company, branch and
        /// attachment id, and hands it with the file name and JWT to the platform downloader.
        /// </summary>
        void OnDownload(object obj)
        {
            using (_dialogService.Loading("Loading"))
            {
                var attachment = obj as Attachment;
                if (attachment != null)
                {
                    string fileUrl = _settingsService.ServerAddressSetting + $"api/{_settingsService.ActiveCompanySetting}/{_settingsService.BranchIdSetting}/attachments/doc/" + attachment.Id.ToString();
                    // Removing before adding keeps exactly one subscription when Download is
                    // tapped several times; OnFileDownloaded also removes itself after firing.
                    downloader.OnFileDownloaded -= OnFileDownloaded;
                    downloader.OnFileDownloaded += OnFileDownloaded;
                    downloader.DownloadFile(fileUrl, attachment.Name, _settingsService.JWTTokenSetting);
                }
            }
        }

        /// <summary>
        /// Fetches the refund PDF, copies it into memory and passes it to the platform ISave
        /// service to store. Needs a saved refund and a non-null Vendor, whose name goes into the
        /// file name.
        /// </summary>
        async void OnPDFVendorRefund()
        {
            using (_dialogService.Loading("Loading"))
            {
                IsBusy = true;
                var stream = await GetPdfStreamAsync();
                // A null stream means nothing usable came back, so nothing is saved and the busy
                // flag is reset.
                if (stream == null)
                {
                    IsBusy = false;
                    return;
                }
                MemoryStream memoryStream = new MemoryStream();
                StreamToMemoryStream.CopyStream(stream, memoryStream);
                DependencyService.Get<ISave>().Save($"VendorRefund-{VendorRefund.Number}-{VendorRefund.Vendor.Name}.pdf", "application/pdf", memoryStream);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Same fetch and copy as OnPDFVendorRefund, but hands the PDF to ISave.Send instead of
        /// saving it.
        /// </summary>
        async void OnSendVendorRefund()
        {
            using (_dialogService.Loading("Loading"))
            {
                IsBusy = true;
                var stream = await GetPdfStreamAsync();
                if (stream == null)
                {
                    IsBusy = false;
                    return;
                }
                MemoryStream memoryStream = new MemoryStream();
                StreamToMemoryStream.CopyStream(stream, memoryStream);
                DependencyService.Get<ISave>().Send($"VendorRefund-{VendorRefund.Number}-{VendorRefund.Vendor.Name}.pdf", "application/pdf", memoryStream);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Requests the PDF at a relative path under the active company, branch and refund Id;
        /// interpolation writes the boolean as "False" and the page size as its enum name, A4Small.
        /// </summary>
        async Task<Stream> GetPdfStreamAsync()
        {
            var uri = new Uri(string.Format($"/api/{_settingsService.ActiveCompanySetting}/{_settingsService.BranchIdSetting}/VendorRefunds/{VendorRefund.Id}/Pdf/{false}/{PageSize.A4Small}"), UriKind.Relative);
            var request = new HttpRequestMessage(HttpMethod.Get, uri);
            return await ReadPdfStreamAsync(client.SendAsync(request));
        }

        /// <summary>
        /// Takes a photo, uploads it at once as an attachment of this refund and adds the records
        /// the server returns to the refund's list. Files over 5242880 bytes (5 × 1024 × 1024, the
        /// 5 MB in the toast) are refused before upload.
        /// </summary>
        async void OnPictureTake()
        {
            try
            {
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await _dialogService.ShowDialog("No Camera", ":( No camera available.", "OK");
                    return;
                }
                // Saves to the album under the given directory, caps the longer side at 2000
                // pixels through MaxWidthHeight and compresses at quality 75.
                var file = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                {
                    Directory = "DorleFens",
                    SaveToAlbum = true,
                    CompressionQuality = 75,
                    CustomPhotoSize = 50,
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.MaxWidthHeight,
                    MaxWidthHeight = 2000,
                    DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Front
                });

                // Null when the user cancels the camera.
                if (file == null)
                    return;

                StreamPart item = null;
                var stream = file.GetStream();

                item = new StreamPart(stream, Path.GetFileName(file.Path));

                if (stream != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        if (stream.Length <= 5242880)
                        {
                            // SourceId is 0 for an unsaved refund; Source ties the upload to
                            // vendor refunds.
                            var response = await _mediaAttachmentService.AddAttachment(new Attachment
                            {
                                SourceId = VendorRefund?.Id ?? 0,
                                Source = "VendorRefund",
                                Files = new List<StreamPart>
                                {
                                    item
                                }
                            });
                            // Either 201 or 200 counts as success; the refund's list is created if
                            // needed and one Attachment is added per returned record, named from
                            // the file part of its server path.
                            if (response.StatusCode == System.Net.HttpStatusCode.Created || response.StatusCode == System.Net.HttpStatusCode.OK)
                            {
                                VendorRefund.Attachments = VendorRefund.Attachments ?? new System.Collections.ObjectModel.ObservableCollection<Attachment>();
                                foreach (var m in response.ModelList)
                                {
                                    Attachment attachment = new Attachment()
                                    {
                                        Id = m?.Id ?? 0,
                                        SourceId = VendorRefund?.Id,
                                        Source = "VendorRefund",
                                        Path = m.Path,
                                        Name = Path.GetFileName(m.Path)
                                    };
                                    VendorRefund.Attachments.Add(attachment);
                                }
                                // Resizes the attachment area through the base helper for the new
                                // count.
                                Height = SetHieghtRequest(VendorRefund.Attachments.Count);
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
                // Only the storage-permission message is shown to the user; any other exception is
                // caught and ends the handler without feedback.
                if (ex.Message.ToLower().Contains("storage permission(s) are required"))
                {
                    _dialogService.ShowToast(ex.Message);
                }
            }
        }

        /// <summary>
        /// Detaches itself first, so a later download cannot fire this handler twice, then reports
        /// success or failure by toast.
        /// </summary>
        private void OnFileDownloaded(object sender, DownloadEventArgs e)
        {
            downloader.OnFileDownloaded -= OnFileDownloaded;
            if (e.FileSaved)
            {
                _dialogService.ShowToast("File downloaded.");
            }
            else
            {
                _dialogService.ShowToast("Error while downloading the file.");
            }
        }

        /// <summary>
        /// Picks an existing photo at medium size and uploads it like OnPictureTake, with the same
        /// 5 MB limit, success codes and list update; this upload also carries the file name.
        /// </summary>
        async void OnPicturePick(object obj)
        {
            try
            {
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await _dialogService.ShowDialog("Photos Not Supported", ":( Permission not granted to photos.", "OK");
                    return;
                }
                // ConfigureAwait(true) resumes on the captured context, so the collections and
                // dialogs below are touched on the UI thread.
                var file = await CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions
                {
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.Medium
                }).ConfigureAwait(true);

                if (file == null)
                    return;

                StreamPart item = null;
                var stream = file.GetStream();

                item = new StreamPart(stream, Path.GetFileName(file.Path), null);

                if (item != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        if (stream.Length <= 5242880)
                        {
                            var response = await _mediaAttachmentService.AddAttachment(new Attachment
                            {
                                SourceId = VendorRefund?.Id ?? 0,
                                Name = Path.GetFileName(file.Path),
                                Source = "VendorRefund",
                                Files = new List<StreamPart>
                                {
                                    item
                                }
                            });
                            if (response.StatusCode == System.Net.HttpStatusCode.Created || response.StatusCode == System.Net.HttpStatusCode.OK)
                            {
                                VendorRefund.Attachments = VendorRefund.Attachments ?? new System.Collections.ObjectModel.ObservableCollection<Attachment>();
                                foreach (var m in response.ModelList)
                                {
                                    Attachment attachment = new Attachment()
                                    {
                                        Id = m?.Id ?? 0,
                                        SourceId = VendorRefund?.Id,
                                        Source = "VendorRefund",
                                        Path = m.Path,
                                        Name = Path.GetFileName(m.Path)
                                    };
                                    VendorRefund.Attachments.Add(attachment);
                                }
                                Height = SetHieghtRequest(VendorRefund.Attachments.Count);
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
                if (ex.Message.ToLower().Contains("storage permission(s) are required"))
                {
                    _dialogService.ShowToast(ex.Message);
                }
            }
        }

        /// <summary>
        /// Records which row is being swiped so DeleteCommand knows its target; a null event resets
        /// the index to -1.
        /// </summary>
        async void OnSwipe(SwipingEventArgs e)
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

        public ICommand VendorChangeCommand => new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(OnVendorChange);

        /// <summary>
        /// Clearing the vendor text empties the selection, which runs the SelectedVendor setter's
        /// null branch.
        /// </summary>
        private void OnVendorChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedVendor = null;
            }
        }

        private void OnMasterGroupChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedMasterGroup = null;
            }
        }

        private void OnSeriesChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedSeries = null;
            }
        }

        async void OnCancelVendorRefund()
        {
            using (_dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }

        /// <summary>
        /// Opens the detail page for a tapped data row, or for a new row when the argument is null;
        /// item types other than Record are ignored. The edited row comes back as a message, not a
        /// return value.
        /// </summary>
        async void OnVendorRefundDetail(ItemTappedEventArgs vendorRefundDetail)
        {
            if (vendorRefundDetail == null || vendorRefundDetail.ItemType.ToString() == "Record")
            {
                if (IsEnabled)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;

                        // Passes the tapped row's VendorRefundDetail, or null for a new one.
                        await _navigationService.NavigateToAsync<VendorRefundDetailFormViewModel>(vendorRefundDetail?.ItemData as VendorRefundDetail);
                        // The subscription is one-shot: the callback unsubscribes first, closes
                        // the detail page, then removes any row with the same
                        // VendorRefundDetailGuid and appends the returned one, so an edited row
                        // moves to the end and a new guid just appends.
                        MessagingCenter.Subscribe<VendorRefundDetailFormViewModel, VendorRefundDetail>(this, MessagingConstants.UpdateVendorRefundDetailList,
                        async (sender, arg) =>
                        {
                            MessagingCenter.Unsubscribe<VendorRefundDetailFormViewModel, VendorRefundDetail>(this, MessagingConstants.UpdateVendorRefundDetailList);
                            await _navigationService.NavigateBackAsync();

                            var itemToRemove = VendorRefund.VendorRefundDetails?.ToList()?.Find(a => a.VendorRefundDetailGuid == arg.VendorRefundDetailGuid);
                            if (itemToRemove != null)
                            {
                                VendorRefund.VendorRefundDetails.Remove(itemToRemove);
                            }
                            VendorRefund.VendorRefundDetails.Add(arg);
                            // After the Add the list is never empty here, so the border turns
                            // blue, clearing any red set by a failed save.
                            VendorRefundDetailButtonBorderColor = VendorRefund.VendorRefundDetails.Any()
                                                                ? "#4cc4ff" : "Red";
                            this.CalculateTotalAmount();

                        });
                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }
        }

        /// <summary>
        /// Validates and submits the refund; action selects the service call and what happens
        /// after. SaveAndNew, SaveAndClose and SaveAndContinue add or edit depending on whether Id
        /// is positive, SaveAndApprove adds or updates together with approval the same way, and
        /// Revise calls the revise endpoint.
        /// </summary>
        private async void OnSave(string action)
        {
            using (_dialogService.Loading("Loading"))
            {
                // Reset on each attempt so the master group error shows only when this attempt
                // fails that check.
                MasterGroupValidateToggle = false;
                bool isDetailsValid = false;
                IsBusy = true;
                isDetailsValid = this.ValidateRefundDetails();

                // When the refund currency has a code that differs from the base CurrencyCode,
                // ValidateProperties runs with no arguments; otherwise it gets an ExchangeRate
                // selector.
                bool isRefundvalid = (CurrencyCode != VendorRefund?.Currency?.Code && VendorRefund?.Currency?.Code != null) ? VendorRefund.ValidateProperties() :
                VendorRefund.ValidateProperties(a => a.ExchangeRate);
                // A missing master group stops the save when that feature is enabled and required,
                // before the other results are used.
                if (MasterGroupEnable && IsMasterGroupRequired && VendorRefund.MasterGroupId == null)
                {
                    MasterGroupValidateToggle = true;
                    IsBusy = false;
                }
                else if (isRefundvalid && isDetailsValid && VendorRefund.VendorRefundDetails.Any())
                {
                    // Refunds without the exchange rate shown are always sent with rate 1,
                    // whatever was typed.
                    VendorRefund.ExchangeRate = !ShowExchangeRate ? decimal.One : VendorRefund.ExchangeRate;
                    // Each detail's Account object is taken off before sending and kept in
                    // AccountList in the same order, so the failure branch can put them back by
                    // index.
                    List<Account> AccountList;
                    AccountList = new List<Account>();
                    foreach (var item in VendorRefund.VendorRefundDetails)
                    {
                        AccountList.Add(item.Account);

                        item.Account = null;
                    }
                    ResponseModel<VendorRefund> response = new ResponseModel<VendorRefund>();
                    switch (action)
                    {
                        case "SaveAndNew":
                        case "SaveAndClose":
                        case "SaveAndContinue":
                            response = VendorRefund.Id > 0 ? await _vendorRefundService.EditVendorRefund(VendorRefund) :
                                await _vendorRefundService.AddVendorRefund(VendorRefund);
                            break;

                        case "SaveAndApprove":
                            response = VendorRefund.Id > 0 ? await _vendorRefundService.UpdateAndApproveVendorRefund(VendorRefund) :
                                await _vendorRefundService.AddAndApproveVendorRefund(VendorRefund);
                            break;

                        case "Revise":
                            response = await _vendorRefundService.ReviseVendorRefund(VendorRefund);
                            break;
                    }

                    // Only 201 or 200 count as success. The message keys below test the local
                    // refund's Id before any reassignment, so a first save posts AddVendorRefund
                    // and later saves post UpdateVendorRefund.
                    if (response.StatusCode == System.Net.HttpStatusCode.Created || response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        IsBusy = false;
                        switch (action)
                        {
                            case "SaveAndClose":
                                MessagingCenter.Send(this, VendorRefund.Id > 0 ? MessagingConstants.UpdateVendorRefund : MessagingConstants.AddVendorRefund, response?.Model);
                                await _navigationService.NavigateBackAsync();
                                break;

                            case "SaveAndNew":
                                MessagingCenter.Send(this, VendorRefund.Id > 0 ? MessagingConstants.UpdateVendorRefund : MessagingConstants.AddVendorRefund, response?.Model);

                                // The detail list is cleared and then carried into the new refund,
                                // because the initializer reads VendorRefund before the property
                                // is reassigned.
                                VendorRefund.VendorRefundDetails.Clear();

                                VendorRefund = new VendorRefund
                                {
                                    Date = DateTime.Now.Date,
                                    CurrencyCode = _settingsService.CurrencyCodeSetting,
                                    VendorRefundAdjustments = new List<VendorRefundAdjustment>(),
                                    VendorRefundSettlementDetails = new List<VendorRefundSettlementDetail>(),

                                    VendorSingleSettledEntryItems = new List<VendorSingleSettledEntryItem>(),

                                    ExchangeRate = decimal.One,
                                    VendorRefundDetails = VendorRefund.VendorRefundDetails ?? new System.Collections.ObjectModel.ObservableCollection<VendorRefundDetail>()
                                };

                                // Clearing the selections goes through their setters, which null
                                // the vendor contact and master group on the new object;
                                // RefreshData then resets its currency.
                                SelectedVendor = null;
                                SelectedMasterGroup = null;

                                ShowExchangeRate = false;

                                // Height 0 collapses the attachment area, as the new refund has
                                // none.
                                Height = 0;

                                RefreshData();
                                ShowActionButtons();
                                break;

                            case "SaveAndContinue":
                                MessagingCenter.Send(this, VendorRefund.Id > 0 ? MessagingConstants.UpdateVendorRefund : MessagingConstants.AddVendorRefund, response?.Model);
                                PageTitle = "Edit Vendor Refund";
                                // Keeps the form open on the saved copy: the server model replaces
                                // the local one but keeps the locally entered date.
                                DateTime invoiceDate = VendorRefund.Date;
                                VendorRefund = response.Model;
                                VendorRefund.Date = invoiceDate;
                                _dialogService.ShowToast("Record has been saved successfully");
                                VendorRefund.VendorRefundDetails = VendorRefund.VendorRefundDetails ?? new System.Collections.ObjectModel.ObservableCollection<VendorRefundDetail>();
                                // Cash/bank accounts are loaded once here and captured by the
                                // callback below, so returned detail rows get their Account object
                                // from AccountId.
                                var resCash = await _accountService.GetCashBankAccounts();
                                var cashBankAccountList = resCash?.ModelList;
                                // Unsubscribing first leaves a single handler for detail updates,
                                // even if one from OnVendorRefundDetail is still waiting.
                                MessagingCenter.Unsubscribe<VendorRefundDetailFormViewModel, VendorRefundDetail>(this, MessagingConstants.UpdateVendorRefundDetailList);
                                MessagingCenter.Subscribe<VendorRefundDetailFormViewModel, VendorRefundDetail>(this, MessagingConstants.UpdateVendorRefundDetailList,
                                async (sender, arg) =>
                                {
                                    MessagingCenter.Unsubscribe<VendorRefundDetailFormViewModel, VendorRefundDetail>(this, MessagingConstants.UpdateVendorRefundDetailList);
                                    await _navigationService.NavigateBackAsync();

                                    var itemToRemove = VendorRefund.VendorRefundDetails?.ToList()?.Find(a => a.VendorRefundDetailGuid == arg.VendorRefundDetailGuid);
                                    if (itemToRemove != null)
                                    {
                                        VendorRefund.VendorRefundDetails.Remove(itemToRemove);
                                    }

                                    // SingleOrDefault yields null when no account matches and
                                    // throws if two share the Id; rows without a positive
                                    // AccountId keep the Account they came with.
                                    var AccountModel = arg.AccountId != null && arg.AccountId > 0 ? cashBankAccountList.SingleOrDefault(x => x.Id == arg.AccountId) : null;
                                    if (AccountModel != null)
                                    {
                                        arg.Account = AccountModel;
                                    }

                                    VendorRefund.VendorRefundDetails.Add(arg);
                                    VendorRefundDetailButtonBorderColor = VendorRefund.VendorRefundDetails.Any()
                                                                        ? "#4cc4ff" : "Red";
                                    this.CalculateTotalAmount();
                                });
                                VendorRefund.VendorRefundDetails = VendorRefund.VendorRefundDetails ?? new System.Collections.ObjectModel.ObservableCollection<VendorRefundDetail>();

                                // The loop body runs only when there is at least one row, so
                                // colour and totals are refreshed only for a non-empty list.
                                foreach (var item in VendorRefund.VendorRefundDetails)
                                {
                                    VendorRefundDetailButtonBorderColor = VendorRefund.VendorRefundDetails.Any()
                                                                        ? "#4cc4ff" : "Red";
                                    this.CalculateTotalAmount();
                                }

                                // Rebuilt because the server model replaced the object whose
                                // message the vendor setter had filled.
                                VendorRefund.ExchangeRateMessage = $"1 {VendorRefund.Currency?.Code} = {Math.Round(VendorRefund.ExchangeRate, 2)} {CurrencyCode}";

                                ShowActionButtons();
                                break;

                            case "SaveAndApprove":


                                // Resets the base flags AllowOutOfStock and AllowCreditLimit
                                // before leaving after an approval.
                                AllowOutOfStock = false;
                                AllowCreditLimit = false;

                                MessagingCenter.Send(this, VendorRefund.Id > 0 ? MessagingConstants.UpdateVendorRefund : MessagingConstants.AddVendorRefund, response?.Model);
                                VendorRefund.Status = response.Model.Status;
                                await _navigationService.NavigateBackAsync();
                                break;

                            case "Revise":
                                // Revise posts under a literal key rather than a
                                // MessagingConstants value.
                                MessagingCenter.Send(this, "ReviseVendorRefund", response?.Model);
                                VendorRefund.Status = response.Model.Status;
                                await _navigationService.NavigateBackAsync();
                                break;
                        }

                    }
                    else
                    {
                        // On failure the detail rows get Account objects back so the form shows
                        // them as before; this pass looks them up by AccountId in the cash/bank
                        // list.
                        var AccountList1 = (await _accountService.GetCashBankAccounts())?.ModelList;
                        foreach (var item in VendorRefund.VendorRefundDetails)
                        {
                            var AccountModel = item.AccountId != null && item.AccountId > 0 ? AccountList1.SingleOrDefault(x => x.Id == item.AccountId) : null;
                            if (AccountModel != null)
                            {
                                item.Account = AccountModel;
                            }
                        }

                        // Then restores the objects taken off before sending, by list position,
                        // replacing the lookup above for every row.
                        for (int i = 0; i < VendorRefund.VendorRefundDetails.Count; i++)
                        {
                            VendorRefund.VendorRefundDetails[i].Account = AccountList[i];
                        }

                        IsBusy = false;
                        // Shows ResponseError when present, else the Errors joined with commas;
                        // with neither set the user sees no message.
                        if (response.ResponseError != null || response.Errors != null)
                        {
                            _dialogService.ShowToast(response.ResponseError == null ? string.Join(",", response.Errors?.ToList()) : response.ResponseError);
                        }
                    }
                    AccountList = null;
                    response = null;
                }
                else
                {
                    // Validation failed: the detail button turns red when there are no rows, since
                    // OnSave requires at least one.
                    VendorRefundDetailButtonBorderColor = VendorRefund.VendorRefundDetails.Any()
                                                        ? "#4cc4ff" : "Red";
                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// Resets each row's error display, validates it by PaymentMode and marks failing rows red.
        /// Cash, direct deposit and credit card pass instrument number and date selectors, cheque
        /// and draft pass AccountId, other modes pass none. Returns true only when every row passed
        /// and the list was not empty, because isValid starts false and holds the last row's
        /// result.
        /// </summary>
        bool ValidateRefundDetails()
        {
            bool isValid = false;
            bool allValid = true;
            foreach (VendorRefundDetail invDetail in VendorRefund.VendorRefundDetails)
            {
                invDetail.BorderColor = "Transparent";
                invDetail.DisplayError = false;

                switch (invDetail.PaymentMode)
                {
                    case PaymentModes.Cash:
                    case PaymentModes.DirectDeposit:
                    case PaymentModes.CreditCard:
                        isValid = invDetail.ValidateProperties(a => a.InstrumentNumber, a => a.InstrumentDate);
                        break;
                    case PaymentModes.Cheque:
                    case PaymentModes.Draft:
                        isValid = invDetail.ValidateProperties(a => a.AccountId);
                        break;
                    default:
                        isValid = invDetail.ValidateProperties();
                        break;
                }
                
                if (!isValid)
                {
                    allValid = false;
                    invDetail.BorderColor = "Red";
                    invDetail.DisplayError = true;
                }
            }
            return isValid && allValid;
        }

        /// <summary>
        /// Switches a refund into revise mode without a server call: it re-enables the form and
        /// sets ShowReviseButton, so the options sheet then offers only Revise, which submits
        /// through OnSave("Revise").
        /// </summary>
        private async void OnOpenReviseVendorRefund()
        {
            var dialog = _dialogService.Loading("Loading");
            // Waits one second before showing the loading dialog, which is hidden again at the end
            // of this same method.
            await Task.Delay(1000);
            dialog.Show();
            IsBusy = false;
            PageTitle = "Revise Vendor Refund";
            IsEnabled = true;
            ShowAfterApprovedButton = false;
            ShowCopyPrintButton = false;
            ShowReviseButton = true;
            dialog.Hide();
        }

        /// <summary>
        /// Approve from the sheet saves the current edits and approves them in one call.
        /// </summary>
        void OnMarkAsApproved()
        {
            OnSave("SaveAndApprove");
        }

        /// <summary>
        /// Asks the server to mark the saved refund pending. On 201 or 200 the local status
        /// follows, the refund is broadcast and the page closes; otherwise the errors are toasted
        /// and the page stays open.
        /// </summary>
        private async void OnMarkAsPending()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();

            ResponseModel<object> response;

            response = await _vendorRefundService.MarkAsPendingVendorRefund(VendorRefund.Id);

            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
            {
                IsBusy = false;
                // The local copy is given the new status before it is broadcast under the literal
                // key.
                VendorRefund.Status = VendorRefundStatus.Pending;
                MessagingCenter.Send(this, "MarkAsPendingVendorRefund", VendorRefund);

                await _navigationService.NavigateBackAsync();

                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
                if (response.ResponseError != null || response.Errors != null)
                {
                    _dialogService.ShowToast(response.ResponseError == null ? string.Join(",", response.Errors?.ToList()) : response.ResponseError);
                }
            }
        }

        /// <summary>
        /// Same flow as OnMarkAsPending, against the void endpoint and with status Void.
        /// </summary>
        private async void OnMarkAsVoid()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();

            ResponseModel<object> response;
            response = await _vendorRefundService.MarkAsVoidVendorRefund(VendorRefund.Id);

            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
            {
                IsBusy = false;
                // The local status is updated before broadcasting under the literal void key.
                VendorRefund.Status = VendorRefundStatus.Void;
                MessagingCenter.Send(this, "MarkAsVoidVendorRefund", VendorRefund);

                await _navigationService.NavigateBackAsync();

                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
                if (response.ResponseError != null || response.Errors != null)
                {
                    _dialogService.ShowToast(response.ResponseError == null ? string.Join(",", response.Errors?.ToList()) : response.ResponseError);
                }
            }
        }
        /// <summary>
        /// Loads vendors, master groups (only when enabled), currencies and series, then either
        /// loads the refund passed in data for editing or prepares the new one. The lists are
        /// filled first, because the currency, vendor and master group setters called later look up
        /// values in them.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                PageTitle = "Add Vendor Refund";
                Height = 0;
                var vendor = await _vendorService.GetAllVendors(null);
                VendorList = vendor?.ModelList?.ToObservableCollection();
                if (MasterGroupEnable)
                {
                    var masterGroup = await _masterGroupService.GetAllMasterGroup();
                    MasterGroupsList = masterGroup?.ModelList;
                }

                IsEnabled = true;
                IsVendorEnabled = true;
                var currency = await _currencyService.GetAllCurrency();
                CurrencyList = currency?.ModelList;

                var series = await _vendorRefundService.GetSeries();
                SeriesList = series?.ModelList;

                if (data != null)
                {
                    PageTitle = "Edit Vendor Refund";
                    // Fetches a fresh copy by Id, falling back to the object passed in when the
                    // call returns no model.
                    var vendorRefund = await _vendorRefundService.GetVendorRefund((data as VendorRefund).Id);

                    VendorRefund = vendorRefund?.Model ?? (VendorRefund)data;

                    // Adds the refund's vendor to the picker list when the list lacks it, built
                    // from the refund's stored Vendor contact and currency, so the selection below
                    // can find it. A null VendorList skips this, because the comparison with true
                    // is then false.
                    if (!VendorList?.Any(a => a.Id == VendorRefund?.VendorId) == true)
                    {
                        VendorList.Add(new Vendor()
                        {
                            Id = VendorRefund.VendorId,
                            CurrencySymbol = VendorRefund.Vendor.CurrencySymbol,
                            Name = VendorRefund.Vendor.Name,
                            CurrencyCode = VendorRefund.Vendor.CurrencyCode,
                            Currency = VendorRefund.Currency,
                            CurrencyId = VendorRefund.CurrencyId
                        });
                    }
                    // Title and editability follow status: past Pending the title drops "Edit",
                    // and from Approved on the form and vendor picker are disabled.
                    if (VendorRefund.Status > VendorRefundStatus.Pending)
                    {
                        PageTitle = "Vendor Refund";
                    }
                    if (VendorRefund.Status >= VendorRefundStatus.Approved)
                    {
                        IsEnabled = false;
                        IsVendorEnabled = false;
                    }
                    // Currency is set before the vendor, but the vendor setter sets it again from
                    // the vendor's own currency when that matches an entry.
                    if (VendorRefund?.CurrencyId != null)
                    {
                        SelectedCurrency = CurrencyList?.Find(a => a.Id == VendorRefund?.CurrencyId);
                    }
                    // VendorId already equals the found vendor's Id, so the setter keeps the
                    // loaded details and attachments.
                    SelectedVendor = VendorList?.FirstOrDefault(a => a.Id == VendorRefund?.VendorId);
                    if (MasterGroupEnable && VendorRefund?.MasterGroupId != null)
                    {
                        SelectedMasterGroup = MasterGroupsList.Find(a => a.Id == VendorRefund?.MasterGroupId);
                    }

                    // Totals are rebuilt from the loaded rows, using ShowExchangeRate as just set
                    // by the vendor setter.
                    CalculateTotalAmount();
                    Height = SetHieghtRequest(VendorRefund.Attachments?.Count ?? 0);
                }
                else
                {
                    // A new refund only gets its default currency.
                    RefreshData();
                }

                // Guards against a loaded model whose detail list is null.
                VendorRefund.VendorRefundDetails = VendorRefund?.VendorRefundDetails ?? new System.Collections.ObjectModel.ObservableCollection<VendorRefundDetail>();

                dlg.Hide();
            }
        }

        /// <summary>
        /// Defaults the refund's currency to the company setting when unset and selects it; with
        /// multi-currency off, both the selection and CurrencyId are forced to the base CurrencyId.
        /// Example: CurrencyId 0 with setting 1 becomes 1.
        /// </summary>
        void RefreshData()
        {
            VendorRefund.CurrencyId = VendorRefund.CurrencyId == 0 ? _settingsService.CurrencyIdSetting : VendorRefund.CurrencyId;

            SelectedCurrency = CurrencyList?.Find(a => a.Id == VendorRefund?.CurrencyId);
            if (!MultiCurrencyEnable)
            {
                SelectedCurrency = CurrencyList?.Find(a => a.Id == CurrencyId);
                VendorRefund.CurrencyId = CurrencyId;
            }


            VendorRefund.VendorRefundDetails = VendorRefund.VendorRefundDetails ?? new System.Collections.ObjectModel.ObservableCollection<VendorRefundDetail>();
        }

        /// <summary>
        /// Offers taking or uploading a photo and forwards to the matching handler; Cancel or
        /// dismissing does nothing.
        /// </summary>
        async void OnTakeAttachment(object obj)
        {
            string action = await Application.Current.MainPage.DisplayActionSheet("Attachments", "Cancel", null, "Take Photo", "Upload Photo");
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
        /// Per-attachment sheet that forwards the tapped attachment to download or delete.
        /// </summary>
        async void OnAttachmentOptions(object obj)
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
    }
}
