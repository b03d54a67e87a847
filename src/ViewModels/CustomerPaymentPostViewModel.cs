/*
 * Drives the add, edit, revise and approve screen for one customer payment, shown as Receive
 * Money. InitializeAsync loads customers, currencies, series and, when enabled, master groups, and
 * then either reloads an existing payment or prepares a new one. The setters for customer,
 * currency, series and master group write straight into the shared CustomerPayment object, so that
 * object must exist before any of them runs. Payment lines are edited by
 * CustomerPaymentDetailPostViewModel and come back through MessagingCenter, and
 * CalculateTotalAmount then recomputes the totals. OnSave validates, calls the service method that
 * matches the chosen action and broadcasts the result, while Id and Status decide which buttons
 * and option-sheet entries appear.
 */
#region Using Directives

using Acr.UserDialogs;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Refit;
using LorroTix.Constants;
using LorroTix.Enumerations;
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Syncfusion.ListView.XForms;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;

#endregion

namespace LorroTix.ViewModels
{
    /// <summary>
    /// Settings, dialogs, navigation, the HTTP client and flags such as IsBusy, IsEnabled, Height,
    /// PageTitle and the Show* button switches are not declared here and are reached through
    /// ViewModelBase.
    /// </summary>
    internal class CustomerPaymentPostViewModel : ViewModelBase
    {

        #region Fields
        /// <summary>
        /// Services are injected once through the constructor and never reassigned.
        /// </summary>
        private readonly ICustomerPaymentService _customerPaymentService;
        private readonly IContactService _contactService;
        private readonly IMasterGroupService _masterGroupService;
        private readonly ICustomerService _customerService;
        private readonly ICurrencyService _currencyService;
        private readonly IAttachmentService _mediaAttachmentService;
        private readonly IAccountService _accountService;

        /// <summary>
        /// Backing field for the one payment object that every setter, command and save path reads
        /// and writes.
        /// </summary>
        private CustomerPayment customerPayment;
        private bool showExchangeRate;
        private string customerPaymentDetailButtonBorderColor;
        private ObservableCollection<Customer> customerList;
        private Customer selectedCustomer;
        private List<Currency> currencyList;
        private Currency selectedCurrency;
        private List<string> seriesList;
        private string selectedSeries;
        private List<MasterGroup> masterGroupsList;
        private MasterGroup selectedMasterGroup;
        #endregion

        #region Properties
        /// <summary>
        /// Row index recorded by OnSwipe, or -1 when the swipe carried no arguments.
        /// OnDeleteCustomerPaymentDetail uses it as an index into CustomerPaymentDetails, so it
        /// must point at an existing line.
        /// </summary>
        public int ItemIndex { get; set; }
        public CustomerPayment CustomerPayment
        {
            get => customerPayment;
            // ShowActionButtons runs after every assignment so the buttons follow the new object's
            // Id and Status. ShowActionButtons reads Status, so assigning null here would throw.
            set
            {
                SetProperty(ref customerPayment, value);
                ShowActionButtons();
            }
        }

        /// <summary>
        /// Maps Id and Status to the six Show* flags. The branches are tested in order and the
        /// first match wins; ShowReviseButton is always cleared here and is set only by
        /// OnOpenReviseCustomerPayment.
        /// </summary>
        private void ShowActionButtons()
        {
            // Casts to int so the status can be compared by numeric range. For example, a saved
            // payment with status 20 takes the first branch and shows only the after-approval and
            // copy/print buttons.
            int status = (int)CustomerPayment.Status;

            // A status from 11 to 49 matches here before the Void test below is reached.
            if (CustomerPayment.Id > 0 && status > 10 && status < 50)
            {
                ShowOptionButton = false;
                ShowSaveButton = false;
                ShowReviseButton = false;
                ShowAfterApprovedButton = true;
                ShowCopyPrintButton = true;
                ShowPendingOptionButton = false;
            }
            else if (CustomerPayment.Id > 0 && CustomerPayment.Status == CustomerPaymentStatus.Void)
            {
                ShowOptionButton = false;
                ShowSaveButton = false;
                ShowReviseButton = false;
                ShowAfterApprovedButton = false;
                ShowCopyPrintButton = true;
                ShowPendingOptionButton = false;
            }
            else if (CustomerPayment.Id > 0 && status >= 10)
            {
                ShowOptionButton = true;
                ShowSaveButton = true;
                ShowReviseButton = false;
                ShowAfterApprovedButton = false;
                ShowCopyPrintButton = true;
                ShowPendingOptionButton = false;
            }
            else if (CustomerPayment.Id > 0)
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
        /// True when the payment currency is set and differs from the settings currency.
        /// CalculateTotalAmount and OnSave change their results on this flag.
        /// </summary>
        public bool ShowExchangeRate
        {
            get => showExchangeRate;
            set => SetProperty(ref showExchangeRate, value);
        }

        /// <summary>
        /// Holds "#4cc4ff" once the payment has at least one line and "Red" when it has none. It is
        /// set after a line edit and after a failed validation.
        /// </summary>
        public string CustomerPaymentDetailButtonBorderColor
        {
            get => customerPaymentDetailButtonBorderColor;
            set => SetProperty(ref customerPaymentDetailButtonBorderColor, value);
        }

        public ObservableCollection<Customer> CustomerList
        {
            get => customerList;
            set => SetProperty(ref customerList, value);
        }

        public Customer SelectedCustomer
        {
            get => selectedCustomer;
            // Runs when the autocomplete selects a customer. It copies the customer into the
            // payment and derives the currency, the exchange-rate visibility and the rate message.
            set
            {
                SetProperty(ref selectedCustomer, value);

                if (selectedCustomer != null)
                {
                    // Switching from one customer to a different one wipes the lines, the
                    // attachments and both totals. This happens only when Attachments is non-null,
                    // so a payment that has never held attachments keeps its lines.
                    if (CustomerPayment.CustomerId > 0 &&
                        CustomerPayment.CustomerId != selectedCustomer.Id &&
                        CustomerPayment.Attachments != null)
                    {
                        CustomerPayment.CustomerPaymentDetails.Clear();
                        CustomerPayment.Attachments.Clear();
                        CustomerPayment.TotalAmount = 0;
                        CustomerPayment.TotalAmountInForgienCurrency = 0;
                    }

                    CustomerPayment.CustomerId = selectedCustomer != null ? selectedCustomer.Id : 0;
                    // Only Id, currency fields and Name are copied into a new Contact; other
                    // customer data is not carried over.
                    CustomerPayment.Customer = new Contact
                    {
                        Id = selectedCustomer.Id,
                        CurrencyId = SelectedCustomer.CurrencyId,
                        CurrencyCode = selectedCustomer.CurrencyCode,
                        CurrencySymbol = selectedCustomer.CurrencySymbol,
                        Name = selectedCustomer.Name
                    };

                    // Matches by currency code when the customer carries a Currency object, and
                    // otherwise by CurrencyId. A null CurrencyList or no match leaves
                    // SelectedCurrency null.
                    if (selectedCustomer.Currency != null)
                    {
                        SelectedCurrency = CurrencyList?.Find(a => a.Code == selectedCustomer?.Currency?.Code);
                    }
                    else
                    {
                        SelectedCurrency = CurrencyList?.Find(a => a.Id == selectedCustomer?.CurrencyId);
                    }

                    // With no matching currency, the payment falls back to the currency id from
                    // settings.
                    CustomerPayment.CurrencyId = SelectedCurrency != null ? SelectedCurrency.Id : _settingsService.CurrencyIdSetting;

                    // Example: settings currency id 1 and customer currency id 3 give true;
                    // currency id 1 or 0 gives false.
                    ShowExchangeRate = CustomerPayment.CurrencyId != 0 && _settingsService.CurrencyIdSetting != CustomerPayment.CurrencyId;

                    // Currency here was just written by the SelectedCurrency setter. With code
                    // EUR, rate 1.2349 and base code USD this reads "1 EUR = 1.23 USD". Math.Round
                    // uses round-half-to-even by default, so 1.125 shows as 1.12.
                    CustomerPayment.ExchangeRateMessage = $"1 {CustomerPayment.Currency?.Code} = {Math.Round(CustomerPayment.ExchangeRate, 2)} {CurrencyCode}";
                }
                else
                {
                    // Clearing the selection nulls only the Customer object; CustomerId, the
                    // currency and the lines keep their values.
                    CustomerPayment.Customer = null;
                }

            }
        }

        public List<Currency> CurrencyList
        {
            get => currencyList;
            set => SetProperty(ref currencyList, value);
        }

        public Currency SelectedCurrency
        {
            get => selectedCurrency;
            // Keeps CurrencyId and Currency in step. A null selection sets CurrencyId to the
            // settings currency id while Currency becomes null.
            set
            {
                SetProperty(ref selectedCurrency, value);
               
                CustomerPayment.CurrencyId = selectedCurrency?.Id ?? _settingsService.CurrencyIdSetting;
                CustomerPayment.Currency = selectedCurrency;
            }
        }

        public List<string> SeriesList
        {
            get => seriesList;
            set => SetProperty(ref seriesList, value);
        }

        public string SelectedSeries
        {
            get => selectedSeries;
            set
            {
                // The chosen series string is copied onto the payment as is, null included.
                SetProperty(ref selectedSeries, value);

                CustomerPayment.Series = selectedSeries;
            }
        }

        public List<MasterGroup> MasterGroupsList
        {
            get => masterGroupsList;
            set => SetProperty(ref masterGroupsList, value);
        }

        public MasterGroup SelectedMasterGroup
        {
            get => selectedMasterGroup;
            set
            {
                SetProperty(ref selectedMasterGroup, value);
                // MasterGroupId is nullable, so a cleared selection leaves it null. OnSave stops
                // when a master group is required and this id is null.
                CustomerPayment.MasterGroupId = selectedMasterGroup?.Id;
                CustomerPayment.MasterGroup = selectedMasterGroup;
            }
        }

        /// <summary>
        /// Resolved once per instance from DependencyService. OnDownload and OnFileDownloaded share
        /// its OnFileDownloaded event.
        /// </summary>
        private IDownloader downloader = DependencyService.Get<IDownloader>();
        #endregion
        #region Constructor
        /// <summary>
        /// The base constructor runs first, so _settingsService is already available to seed the
        /// new payment. CustomerPayment is assigned before the services because every setter
        /// dereferences it.
        /// </summary>
        public CustomerPaymentPostViewModel(
            IConnectionService connectionService,
            INavigationService navigationService,
            IDialogService dialogService,
            ISettingsService settingService,
            ICustomerPaymentService customerPaymentService,
            IContactService contactService,
            IAccountService accountService,
            IMasterGroupService masterGroupService,
            ICustomerService customerService,
            ICurrencyService currencyService,
            IAttachmentService mediaAttachmentService) : base(connectionService, navigationService, dialogService, settingService)
        {

            // A fresh payment has today's date with no time part, the settings currency code,
            // empty adjustment and settlement lists, and an exchange rate of 1.
            CustomerPayment = new CustomerPayment()
            {
                Date = DateTime.Now.Date,
                CurrencyCode = _settingsService.CurrencyCodeSetting,
                CustomerPaymentAdjustments = new List<CustomerPaymentAdjustment>(),
                CustomerPaymentSettlementDetails = new List<CustomerPaymentSettlementDetail>(),
                CustomerSingleSettledEntryItems = new List<CustomerSingleSettledEntryItem>(),
                ExchangeRate = decimal.One,
            };

            // The line collection must never be null, because CalculateTotalAmount, OnSave and the
            // delete path iterate it without checks.
            CustomerPayment.CustomerPaymentDetails = CustomerPayment.CustomerPaymentDetails ?? new ObservableCollection<CustomerPaymentDetail>();

            _customerPaymentService = customerPaymentService;
            _contactService = contactService;
            _masterGroupService = masterGroupService;
            _customerService = customerService;
            _currencyService = currencyService;
            _mediaAttachmentService = mediaAttachmentService;
            _accountService = accountService;
        }
        #endregion

        #region Commands

        /// <summary>
        /// Every read of a command property builds a new Command. The string parameter names the
        /// save action and is passed straight to OnSave.
        /// </summary>
        public ICommand SaveCommand => new Command<string>((string parameter) =>
        {
            OnSave(parameter);
        }
        );

        public ICommand OpenReviseCommand => new Command(OnOpenReviseCustomerPayment);

        public ICommand MarkAsPendingCommand => new Command(OnMarkAsPending);

        public ICommand MarkAsApprovedCommand => new Command(OnMarkAsApproved);

        public ICommand PDFCommand => new Command(OnPDFCustomerPayment);

        public ICommand SendCommand => new Command(OnSendCustomerPayment);

        public ICommand MarkAsVoidCommand => new Command(OnMarkAsVoid);

        public ICommand CancelCommand => new Command(OnCancelCustomerPayment);

        public ICommand TakeCommand => new Command(OnPictureTake);

        public ICommand TakeAttachment => new Command(OnTakeAttachment);

        public ICommand AttachmentOptions => new Command(OnAttachmentOptions);

        public ICommand PickCommand => new Command(OnPicturePick);

        public ICommand DeleteAttachmentCommand => new Command<object>(OnDeleteAttachment);

        public ICommand DownloadCommand => new Command<object>(OnDownload);

        /// <summary>
        /// An edited exchange rate only recomputes the totals; nothing is sent to the server.
        /// </summary>
        public ICommand ExchangeRateChangeCommand => new Command(ExchangeRateChange);

        /// <summary>
        /// Public so the rate entry can also call it directly; it does nothing but recompute
        /// totals.
        /// </summary>
        public void ExchangeRateChange()
        {
            CalculateTotalAmount();
        }
        /// <summary>
        /// A tapped list item opens the line editor through OnCustomerPaymentDetail.
        /// </summary>
        public ICommand CustomerPaymentDetailCommand => new Command<Syncfusion.ListView.XForms.ItemTappedEventArgs>(OnCustomerPaymentDetail);

        /// <summary>
        /// Fires when the autocomplete selection changes; only an empty value is acted on.
        /// </summary>
        public ICommand CustomerChangeCommand => new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(OnCustomerChange);

        /// <summary>
        /// Fires on each text change in the customer autocomplete and refetches matching customers.
        /// </summary>
        public ICommand CustomerValueCommand => new Command<Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs>(OnCustomerValueChange);
        /// <summary>
        /// Records which row was swiped so that DeleteCommand knows its target.
        /// </summary>
        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);

        public ICommand MasterGroupChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnMasterGroupChange);

        /// <summary>
        /// Removes the line at ItemIndex, not the command parameter.
        /// </summary>
        public ICommand DeleteCommand => new Command<object>(OnDeleteCustomerPaymentDetail);

        /// <summary>
        /// Builds the options sheet whose entries depend on revise mode, Id and Status.
        /// </summary>
        public ICommand DisplayActionSheetCommand => new Command<object>(OnDisplayActionSheetCommand);

        #endregion

        #region Methods

        /// <summary>
        /// Offers the same choices the visible buttons imply and routes each choice to the save,
        /// status, PDF or send method.
        /// </summary>
        private async void OnDisplayActionSheetCommand(object obj)
        {
            int status = (int)CustomerPayment.Status;

            // Revise mode, set by OnOpenReviseCustomerPayment, is checked before any status
            // branch. In that mode only Revise is offered, and it saves through
            // ReviseCustomerPayment.
            if (ShowReviseButton)
            {
                // DisplayActionSheet returns the tapped title, the cancel text, or null when the
                // sheet is dismissed; null matches no case, so nothing happens.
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
            else if (CustomerPayment.Id > 0 && status > 10 && status < 50)
            {
                string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Revise", "Void", "Download PDF", "Send");

                switch (action)
                {
                    case "Cancel":
                        break;
                    case "Revise":
                        OnOpenReviseCustomerPayment();
                        break;
                    case "Void":
                        OnMarkAsVoid();
                        break;
                    case "Download PDF":
                        OnPDFCustomerPayment();
                        break;
                    case "Send":
                        OnSendCustomerPayment();
                        break;
                }
            }
            else if (CustomerPayment.Id > 0 && CustomerPayment.Status == CustomerPaymentStatus.Void)
            {
                string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Download PDF", "Send");

                switch (action)
                {
                    case "Cancel":
                        break;
                    case "Download PDF":
                        OnPDFCustomerPayment();
                        break;
                    case "Send":
                        OnSendCustomerPayment();
                        break;
                }
            }
            else if (CustomerPayment.Id > 0 && status >= 10)
            {
                // Offers the save variants and Approve, but no Pending entry.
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
                        OnPDFCustomerPayment();
                        break;
                    case "Send":
                        OnSendCustomerPayment();
                        break;
                }
            }
            else if (CustomerPayment.Id > 0)
            {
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
                        OnPDFCustomerPayment();
                        break;
                    case "Send":
                        OnSendCustomerPayment();
                        break;
                }
            }
            else
            {
                // Unsaved payments can only be saved in one of the four ways.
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
        /// Removes the swiped line locally; the server learns of the removal only on the next save.
        /// </summary>
        private async void OnDeleteCustomerPaymentDetail(object obj)
        {
            // The toast in the else branch runs whenever no swipe index is set or editing is
            // disabled.
            if (ItemIndex != -1 && IsEnabled)
            {
                var customerPaymentDetail = CustomerPayment.CustomerPaymentDetails[ItemIndex];

                if (customerPaymentDetail != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;

                        // Example: with lines of 100 and 50, deleting the 50 line leaves Amount at
                        // 100 after the recalculation.
                        CustomerPayment.CustomerPaymentDetails.Remove(customerPaymentDetail);
                        CalculateTotalAmount();

                        _dialogService.ShowToast("Record deleted.");
                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }
            else
            {
                _dialogService.ShowToast("Product can not be deleted in " + CustomerPayment.Status.GetDescription() + " transactions");
            }
        }

        /// <summary>
        /// Sums the line amounts into Amount and TotalAmount and converts them when a foreign
        /// currency is shown.
        /// </summary>
        private void CalculateTotalAmount()
        {
            // Example: lines of 100 and 50 with rate 3.5 and ShowExchangeRate true give Amount
            // 150, TotalAmountInForgienCurrency 150 and TotalAmount 525.
            CustomerPayment.Amount = decimal.Zero;
            foreach (var item in CustomerPayment.CustomerPaymentDetails)
            {
                CustomerPayment.Amount = CustomerPayment.Amount + item.Amount;
            }

            CustomerPayment.TotalAmount = CustomerPayment.Amount;

            // When ShowExchangeRate is false, TotalAmount equals Amount and
            // TotalAmountInForgienCurrency keeps its previous value.
            if (ShowExchangeRate)
            {
                CustomerPayment.TotalAmountInForgienCurrency = CustomerPayment.Amount;

                CustomerPayment.TotalAmount = CustomerPayment.Amount * CustomerPayment.ExchangeRate;
            }
        }

        /// <summary>
        /// Deletes an attachment on the server and removes it from the list only after the server
        /// confirms.
        /// </summary>
        private async void OnDeleteAttachment(object obj)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                var attachment = obj as Attachment;
                // A parameter that is not an Attachment returns before the loading dialog is
                // shown.
                if (attachment is null) return;

                dlg.Show();


                var result = await _mediaAttachmentService.DeleteAttachment(attachment.Id);
                // Only 204 No Content counts as success; any other status is reported as the data
                // being in use.
                if (result.StatusCode == HttpStatusCode.NoContent)
                {
                    CustomerPayment.Attachments.Remove(attachment);

                    _dialogService.ShowToast("Attachment has been deleted successfully.");
                    // The attachment area height is recomputed from the new count.
                    Height = SetHieghtRequest(CustomerPayment.Attachments.Count);
                }
                else
                {
                    _dialogService.ShowToast("Unable to delete, data is in use.");
                }
                dlg.Hide();
            }
        }

        /// <summary>
        /// Starts a platform file download of one attachment; completion is reported later through
        /// OnFileDownloaded.
        /// </summary>
        void OnDownload(object obj)
        {
            using (_dialogService.Loading("Loading"))
            {
                var attachment = obj as Attachment;
                if (attachment != null)
                {
                    // Removing the handler before adding it keeps exactly one subscription, even
                    // after repeated taps.
                    downloader.OnFileDownloaded -= OnFileDownloaded;
                    downloader.OnFileDownloaded += OnFileDownloaded;
                    // Example: company 7, branch 2 and attachment 15 give
                    // "api/7/2/attachments/doc/15" appended directly to ServerAddressSetting, so
                    // that setting must end with a slash.
                    var url = _settingsService.ServerAddressSetting + string.Format("api/{0}/{1}/attachments/doc/", _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting) + attachment.Id;
                    // The JWT token from settings goes to the downloader together with the URL and
                    // the file name.
                    downloader.DownloadFile(url, attachment.Name, _settingsService.JWTTokenSetting);
                }
            }

        }

        /// <summary>
        /// Fetches the payment PDF and hands it to the platform ISave service to store.
        /// </summary>
        private async void OnPDFCustomerPayment()
        {
            using (_dialogService.Loading("Loading"))
            {
                IsBusy = true;
                // Example: payment Number 42 gives the file name "ReceiveMoney-42.pdf".
                var fileName = $"ReceiveMoney-{CustomerPayment.Number}" + ".pdf";
                var contentType = "application/pdf";

                // A null stream ends the method after IsBusy is cleared, and nothing is saved.
                var stream = await GetPdfStreamAsync();
                if (stream == null)
                {
                    IsBusy = false;
                    return;
                }

                // The response stream is copied with the CopyStream extension into a MemoryStream,
                // which is what ISave receives.
                var memoryStream = new MemoryStream();
                stream.CopyStream(memoryStream);

                DependencyService.Get<ISave>()
                    .Save(fileName, contentType, memoryStream);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Same flow as OnPDFCustomerPayment, but the copy goes to ISave.Send instead of Save.
        /// </summary>
        private async void OnSendCustomerPayment()
        {
            using (_dialogService.Loading("Loading"))
            {
                IsBusy = true;
                var fileName = $"ReceiveMoney-{CustomerPayment.Number}" + ".pdf";
                var contentType = "application/pdf";

                var stream = await GetPdfStreamAsync();
                if (stream == null)
                {
                    IsBusy = false;
                    return;
                }

                var memoryStream = new MemoryStream();
                stream.CopyStream(memoryStream);

                DependencyService.Get<ISave>()
                    .Send(fileName, contentType, memoryStream);
                IsBusy = false;
            }
        }
        /// <summary>
        /// Builds a relative URI, so the base address of the shared client supplies the server.
        /// Example: company 7, branch 2, payment 15 and template 3 give
        /// "/api/7/2/CustomerPayments/15/Pdf/False/3/False/A4Small", because bool and enum values
        /// format as "False" and the member name.
        /// </summary>
        private async Task<Stream> GetPdfStreamAsync()
        {
            var url = new Uri(string.Format("/api/{0}/{1}/CustomerPayments/{2}/Pdf/{3}/{4}/{5}/{6}", _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, CustomerPayment.Id, false, _settingsService.CustomerPaymentPdfTemplateId, false, PageSize.A4Small), UriKind.Relative);

            var requestMessage = new HttpRequestMessage(HttpMethod.Get, url);

            // ReadPdfStreamAsync turns the response into a stream; both callers treat null as
            // failure.
            return await ReadPdfStreamAsync(client.SendAsync(requestMessage));
        }

        /// <summary>
        /// Takes a camera photo and uploads it as an attachment of this payment.
        /// </summary>
        private async void OnPictureTake()
        {
            try
            {
                // A device without a usable camera gets a dialog, and no photo is taken.
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await _dialogService.ShowDialog("No Camera", ":( No camera available.", "OK");
                    return;
                }

                // The photo is saved to the album under the given folder, taken with the front
                // camera by default, scaled so its larger side is at most 2000 pixels, and
                // compressed at quality 75.
                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    Directory = "DordaRen",
                    SaveToAlbum = true,
                    CompressionQuality = 75,
                    CustomPhotoSize = 50,
                    PhotoSize = PhotoSize.MaxWidthHeight,
                    MaxWidthHeight = 2000,
                    DefaultCamera = CameraDevice.Front
                });

                // A null file means the user cancelled the camera.
                if (file == null)
                    return;

                StreamPart streamPart = null;
                var stream = file.GetStream();
                // The upload part is named after the photo's file name.
                streamPart = new StreamPart(stream, Path.GetFileName(file.Path));

                if (stream != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        // The limit is 5 × 1024 × 1024 = 5,242,880 bytes; a file of exactly that
                        // size is accepted.
                        if (stream.Length <= 5 * 1024 * 1024)
                        {
                            // SourceId is 0 for a payment that has not been saved yet.
                            var result = await _mediaAttachmentService.AddAttachment(new Attachment
                            {
                                SourceId = CustomerPayment?.Id ?? 0,
                                Source = "CustomerPayment",
                                Files = new List<StreamPart> { streamPart }
                            });

                            // Both 201 Created and 200 OK count as success.
                            if (result.StatusCode is HttpStatusCode.Created or HttpStatusCode.OK)
                            {
                                // A new payment may have no attachment collection yet.
                                CustomerPayment.Attachments = CustomerPayment.Attachments ?? new ObservableCollection<Attachment>();

                                // Each returned model becomes a local Attachment named after the
                                // last segment of its path; for example, a path ending in
                                // "docs/a.jpg" gives "a.jpg".
                                foreach (var item in result.ModelList)
                                {
                                    Attachment attachment = new Attachment
                                    {
                                        Id = item?.Id ?? 0,
                                        SourceId = CustomerPayment?.Id,
                                        Source = "CustomerPayment",
                                        Path = item.Path,
                                        Name = Path.GetFileName(item.Path)
                                    };
                                    CustomerPayment.Attachments.Add(attachment);
                                }

                                Height = SetHieghtRequest(CustomerPayment.Attachments.Count);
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
                // Only errors whose message contains the storage permission phrase reach the user;
                // other exceptions end the method silently.
                if (ex.Message.ToLower().Contains("storage permission(s) are required"))
                {
                    _dialogService.ShowToast(ex.Message);
                }
            }
        }

        /// <summary>
        /// Handles the downloader event hooked up by OnDownload for each download.
        /// </summary>
        private void OnFileDownloaded(object? sender, DownloadEventArgs e)
        {
            // The handler removes itself, so it fires once per download, and OnDownload adds it
            // again for the next one.
            downloader.OnFileDownloaded -= OnFileDownloaded;
            // FileSaved alone decides whether the success or the error toast is shown.
            if (e.FileSaved)
            {
                _dialogService.ShowToast("File downloaded.");
                return;
            }
            _dialogService.ShowToast("Error while downloading the file.");
        }

        /// <summary>
        /// Picks a photo from the gallery and uploads it the same way OnPictureTake does, with
        /// Medium sizing and an explicit Name on the request.
        /// </summary>
        private async void OnPicturePick(object obj)
        {
            try
            {
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await _dialogService.ShowDialog("Photos Not Supported", ":( Permission not granted to photos.", "OK");
                    return;
                }
                var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    PhotoSize = PhotoSize.Medium
                });

                if (file == null)
                    return;

                StreamPart streamPart = null;
                var stream = file.GetStream();
                streamPart = new StreamPart(stream, Path.GetFileName(file.Path));

                if (streamPart is not null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        // The same 5,242,880-byte limit as the camera path applies.
                        if (stream.Length <= 5 * 1024 * 1024)
                        {
                            var result = await _mediaAttachmentService.AddAttachment(new Attachment
                            {
                                SourceId = CustomerPayment?.Id ?? 0,
                                Name = Path.GetFileName(file.Path),
                                Source = "CustomerPayment",
                                Files = new List<StreamPart> { streamPart }
                            });

                            if (result.StatusCode is HttpStatusCode.Created or HttpStatusCode.OK)
                            {
                                CustomerPayment.Attachments = CustomerPayment.Attachments ?? new ObservableCollection<Attachment>();

                                foreach (var item in result.ModelList)
                                {
                                    Attachment attachment = new Attachment
                                    {
                                        Id = item?.Id ?? 0,
                                        SourceId = CustomerPayment?.Id,
                                        Source = "CustomerPayment",
                                        Path = item.Path,
                                        Name = Path.GetFileName(item.Path)
                                    };
                                    CustomerPayment.Attachments.Add(attachment);
                                }
                                Height = SetHieghtRequest(CustomerPayment.Attachments.Count);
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
                // As with the camera, only storage-permission errors are shown.
                if (ex.Message.ToLower().Contains("storage permission(s) are required"))
                {
                    _dialogService.ShowToast(ex.Message);
                }
            }
        }

        /// <summary>
        /// A null argument resets ItemIndex to -1, and OnDeleteCustomerPaymentDetail then refuses
        /// to delete.
        /// </summary>
        private async void OnSwipe(SwipingEventArgs e)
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
        /// Every keystroke replaces CustomerList with the customers matching the typed text; null
        /// arguments pass a null filter.
        /// </summary>
        private async void OnCustomerValueChange(Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs e)
        {
            var result = await _customerService.GetAllCustomers(null, e?.Value);
            CustomerList = result?.ModelList?.ToObservableCollection();
        }

        /// <summary>
        /// An empty value clears the selection, and the SelectedCustomer setter then nulls
        /// CustomerPayment.Customer.
        /// </summary>
        private void OnCustomerChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedCustomer = null;
            }
        }
        /// <summary>
        /// An empty value clears the master group, which nulls MasterGroupId and MasterGroup
        /// through the setter.
        /// </summary>
        private void OnMasterGroupChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedMasterGroup = null;
            }
        }

        /// <summary>
        /// Leaves without sending any message, so listeners see none of the unsaved edits.
        /// </summary>
        private async void OnCancelCustomerPayment()
        {
            using (_dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }

        /// <summary>
        /// Opens the line editor and merges the line it returns into
        /// CustomerPayment.CustomerPaymentDetails.
        /// </summary>
        private async void OnCustomerPaymentDetail(Syncfusion.ListView.XForms.ItemTappedEventArgs customerPaymentDetail)
        {
            if (IsEnabled)
            {
                // Null arguments open an empty editor for a new line; otherwise only items whose
                // ItemType is "Record" open, and other item types are ignored.
                if (customerPaymentDetail == null || customerPaymentDetail.ItemType.ToString() == "Record")
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;

                        // ItemData that is not a CustomerPaymentDetail becomes null, so the editor
                        // opens empty.
                        await _navigationService.NavigateToAsync<CustomerPaymentDetailPostViewModel>(customerPaymentDetail?.ItemData as CustomerPaymentDetail);

                        // The subscription is made after navigation. The handler unsubscribes
                        // itself first, so each opening of the editor accepts one update, and then
                        // navigates back from the editor.
                        MessagingCenter.Subscribe<CustomerPaymentDetailPostViewModel, CustomerPaymentDetail>(this, MessagingConstants.UpdateCustomerPaymentDetailList, async (sender, arg) =>
                        {
                            MessagingCenter.Unsubscribe<CustomerPaymentDetailPostViewModel, CustomerPaymentDetail>(this, MessagingConstants.UpdateCustomerPaymentDetailList);
                            await _navigationService.NavigateBackAsync();

                            // Lines are matched by CustomerPaymentDetailGuid, not by position or
                            // Id.
                            var data = CustomerPayment.CustomerPaymentDetails?.ToList()?.Find(a => a.CustomerPaymentDetailGuid == arg.CustomerPaymentDetailGuid);

                            // The line with the same Guid is removed first, so an edited line moves
                            // to the end and a new line already added by the handler subscribed on
                            // Save And Continue is not appended twice.
                            if (data != null)
                            {
                                CustomerPayment.CustomerPaymentDetails.Remove(data);
                            }

                            CustomerPayment.CustomerPaymentDetails.Add(arg);

                            // The border turns blue as soon as any line exists.
                            CustomerPaymentDetailButtonBorderColor = CustomerPayment.CustomerPaymentDetails.Any() ? "#4cc4ff" : "Red";

                            CalculateTotalAmount();
                        });
                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }
        }

        #endregion

        #region Save

        /// <summary>
        /// Validates, sends the payment with the call that matches actionType, and then closes,
        /// resets or reloads the screen according to that action.
        /// </summary>
        private async void OnSave(string actionType)
        {
            using (var dialog = _dialogService.Loading("Loading"))
            {
                dialog.Show();
                IsBusy = true;
                bool isValid = false;

                // The master group highlight is cleared before validation, so an earlier error
                // does not linger.
                MasterGroupValidateToggle = false;
          
                
                // Marks each invalid line red as a side effect; see ValidatePaymentDetails.
                isValid = ValidatePaymentDetails();

                // When the payment currency matches the base code or has no code, ExchangeRate is
                // passed as a selector to ValidateProperties; otherwise ValidateProperties runs
                // with no selectors.
                bool isPaymentValid = CurrencyCode == CustomerPayment?.Currency?.Code || CustomerPayment?.Currency?.Code == null ? CustomerPayment.ValidateProperties(a => a.ExchangeRate) : CustomerPayment.ValidateProperties();

                // This returns early with only the master group highlight; line and payment
                // validation results are not shown.
                if (MasterGroupEnable && IsMasterGroupRequired && CustomerPayment.MasterGroupId == null)
                {
                    MasterGroupValidateToggle = true;
                    dialog.Hide();
                    IsBusy = false;
                    return;
                }

                // A save also needs at least one line; an empty list falls to the else branch and
                // turns the border red.
                if (isPaymentValid && isValid && CustomerPayment.CustomerPaymentDetails.Any())
                {
                    // For a domestic payment the rate is forced to 1. For example, a rate of 3.5
                    // left over from an earlier foreign selection is sent as 1.
                    CustomerPayment.ExchangeRate = ShowExchangeRate == true ? CustomerPayment.ExchangeRate : decimal.One;

                    var accountList = new List<Account>();

                    // Each line's Account object is moved into accountList and nulled, so the
                    // request carries only AccountId; the failure branch puts the accounts back.
                    foreach (var item in CustomerPayment.CustomerPaymentDetails)
                    {
                        accountList.Add(item.Account);
                        item.Account = null;
                    }

                    // An actionType that matches no case keeps this empty model.
                    ResponseModel<CustomerPayment>? result = new ResponseModel<CustomerPayment>();
                    switch (actionType)
                    {
                        case "SaveAndApprove":
                            // Id decides between update and add for every save variant.
                            if (CustomerPayment.Id > 0)
                                result = await _customerPaymentService.UpdateAndApproveCustomerPayment(CustomerPayment);
                            else
                                result = await _customerPaymentService.AddAndApproveCustomerPayment(CustomerPayment);
                            break;
                        case "SaveAndNew":
                        case "SaveAndClose":
                        case "SaveAndContinue":
                            if (CustomerPayment.Id > 0)
                                result = await _customerPaymentService.EditCustomerPayment(CustomerPayment);
                            else
                                result = await _customerPaymentService.AddCustomerPayment(CustomerPayment);
                            break;
                        // Revise always calls the revise endpoint with the current object.
                        case "Revise":
                            result = await _customerPaymentService.ReviseCustomerPayment(CustomerPayment);
                            break;
                    }

                    if (result.StatusCode == HttpStatusCode.Created || result.StatusCode == HttpStatusCode.OK)
                    {
                        IsBusy = false;

                        switch (actionType)
                        {
                            case "SaveAndClose":
                                // The message key uses the Id from before the save, so a new
                                // payment (Id 0) is announced as added.
                                MessagingCenter.Send(this,
                                    CustomerPayment.Id > 0 ? MessagingConstants.UpdateCustomerPayment : MessagingConstants.AddCustomerPayment,
                                    result?.Model);
                                await _navigationService.NavigateBackAsync();
                                break;

                            case "SaveAndNew":
                                MessagingCenter.Send(this,
                                    CustomerPayment.Id > 0 ? MessagingConstants.UpdateCustomerPayment : MessagingConstants.AddCustomerPayment,
                                    result?.Model);

                                // Assigning a fresh object runs ShowActionButtons; the new object
                                // has no line collection until RefreshData creates one.
                                CustomerPayment = new CustomerPayment
                                {
                                    Date = DateTime.Now.Date,
                                    CurrencyCode = _settingsService.CurrencyCodeSetting,
                                    CustomerPaymentAdjustments = new List<CustomerPaymentAdjustment>(),
                                    CustomerPaymentSettlementDetails = new List<CustomerPaymentSettlementDetail>(),
                                    CustomerSingleSettledEntryItems = new List<CustomerSingleSettledEntryItem>(),
                                    ExchangeRate = decimal.One
                                };
                                // These setters now act on the new object: Customer becomes null
                                // and MasterGroupId becomes null.
                                SelectedCustomer = null;
                                SelectedMasterGroup = null;
                                ShowExchangeRate = false;
                                Height = 0;
                                RefreshData();
                                ShowActionButtons();
                                break;

                            case "SaveAndContinue":
                                // The message is sent before CustomerPayment is replaced, so the
                                // key still reflects the pre-save Id.
                                MessagingCenter.Send(this,
                                    CustomerPayment.Id > 0 ? MessagingConstants.UpdateCustomerPayment : MessagingConstants.AddCustomerPayment,
                                    result?.Model);
                                PageTitle = "Edit Receive Money";
                                // The date entered on the form is kept instead of the date
                                // returned by the server.
                                var date = CustomerPayment.Date;
                                CustomerPayment = result.Model;
                                CustomerPayment.Date = date;
                                _dialogService.ShowToast("Record has been saved successfully");
                                CustomerPayment.CustomerPaymentDetails = CustomerPayment.CustomerPaymentDetails ?? new ObservableCollection<CustomerPaymentDetail>();

                                // accountList is replaced by the cash and bank accounts, and the
                                // handler below captures it to reattach Account objects to
                                // incoming lines.
                                var _result = await _accountService.GetCashBankAccounts();
                                accountList = _result?.ModelList;
                                // Unsubscribing first leaves one handler. Unlike the one in
                                // OnCustomerPaymentDetail, this handler stays subscribed across
                                // edits.
                                MessagingCenter.Unsubscribe<CustomerPaymentDetailPostViewModel, CustomerPaymentDetail>(this, MessagingConstants.UpdateCustomerPaymentDetailList);
                                MessagingCenter.Subscribe<CustomerPaymentDetailPostViewModel, CustomerPaymentDetail>(this, MessagingConstants.UpdateCustomerPaymentDetailList, async (sender, arg) =>
                                {
                                    var data = CustomerPayment.CustomerPaymentDetails?.ToList()?.Find(a => a.CustomerPaymentDetailGuid == arg.CustomerPaymentDetailGuid);

                                    if (data != null)
                                    {
                                        CustomerPayment.CustomerPaymentDetails.Remove(data);
                                    }

                                    // Only positive AccountIds are looked up; SingleOrDefault
                                    // throws if two accounts share that Id.
                                    if (arg.AccountId != null && arg.AccountId > 0)
                                    {
                                        arg.Account = accountList.SingleOrDefault(x => x.Id == arg.AccountId);
                                    }

                                    CustomerPayment.CustomerPaymentDetails.Add(arg);

                                    CustomerPaymentDetailButtonBorderColor = CustomerPayment.CustomerPaymentDetails.Any() ? "#4cc4ff" : "Red";

                                    CalculateTotalAmount();
                                });

                                CustomerPayment.CustomerPaymentDetails = CustomerPayment.CustomerPaymentDetails ?? new ObservableCollection<CustomerPaymentDetail>();

                                // Colour and totals are refreshed once per line, so a payment with
                                // no lines skips both.
                                foreach (var item in CustomerPayment.CustomerPaymentDetails)
                                {
                                    CustomerPaymentDetailButtonBorderColor = CustomerPayment.CustomerPaymentDetails.Any() ? "#4cc4ff" : "Red";

                                    CalculateTotalAmount();
                                }

                                // The rate message is rebuilt from the model the server returned.
                                CustomerPayment.ExchangeRateMessage = $"1 {CustomerPayment.Currency?.Code} = {Math.Round(CustomerPayment.ExchangeRate, 2)} {CurrencyCode}";

                                ShowActionButtons();
                                break;
                            case "SaveAndApprove":
                                // AllowOutOfStock and AllowCreditLimit are reset before leaving
                                // the page.
                                AllowOutOfStock = false;
                                AllowCreditLimit = false;
                                IsBusy = false;

                                MessagingCenter.Send(this,
                                    CustomerPayment.Id > 0 ? MessagingConstants.UpdateCustomerPayment : MessagingConstants.AddCustomerPayment,
                                    result?.Model);

                                // Only the server's status is copied back before navigating away.
                                CustomerPayment.Status = result.Model.Status;
                                await _navigationService.NavigateBackAsync();
                                break;
                            case "Revise":
                                // Revise uses its own message key and carries the server model.
                                MessagingCenter.Send(this,
                                    "ReviseCustomerPayment",
                                    result?.Model);
                                CustomerPayment.Status = result.Model.Status;
                                await _navigationService.NavigateBackAsync();
                                break;
                        }

                        dialog.Hide();
                    }
                    else
                    {
                        // Failure path: Account objects stripped before sending are restored from
                        // the cash and bank list by AccountId.
                        var _result = await _accountService.GetCashBankAccounts();
                        var cashBankAccounts = _result?.ModelList;
                        foreach (var item in CustomerPayment.CustomerPaymentDetails)
                        {
                            if (item.AccountId != null && item.AccountId > 0)
                            {
                                item.Account = cashBankAccounts.SingleOrDefault(x => x.Id == item.AccountId);
                            }
                        }

                        dialog.Hide();
                        IsBusy = false;
                        // ResponseError wins; otherwise errors "A" and "B" show as "A,B".
                        if (result.ResponseError != null || result.Errors != null)
                        {
                            _dialogService.ShowToast(result.ResponseError ?? string.Join(",", result.Errors?.ToList()));
                        }
                    }
                }
                else
                {
                    // Validation failure leaves the data as entered; only the border colour and
                    // the line highlights change.
                    CustomerPaymentDetailButtonBorderColor = CustomerPayment.CustomerPaymentDetails.Any() ? "#4cc4ff" : "Red";
                    dialog.Hide();
                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// Returns true only when every line passes, and an empty list returns true. OnSave
        /// separately requires at least one line.
        /// </summary>
        private bool ValidatePaymentDetails()
        {
            bool isValid = false;
            bool allValid = true;
            foreach (var item in CustomerPayment.CustomerPaymentDetails)
            {
                // Every line's highlight is reset first, so lines fixed since the last attempt
                // lose their red border.
                item.BorderColor = "Transparent";
                item.DisplayError = false;

                switch (item.PaymentMode)
                {
                    case PaymentModes.Cash:
                    case PaymentModes.DirectDeposit:
                    case PaymentModes.CreditCard:
                        // The selector set depends on the payment mode: instrument fields for
                        // cash, deposit and card, AccountId for cheque and draft, and none for
                        // other modes.
                        isValid = item.ValidateProperties(a => a.InstrumentNumber, a => a.InstrumentDate);
                        break;

                    case PaymentModes.Cheque:
                    case PaymentModes.Draft:
                        isValid = item.ValidateProperties(a => a.AccountId);
                        break;
                    default:
                        isValid = item.ValidateProperties();
                        break;
                }

                if (!isValid)
                {
                    item.BorderColor = "Red";
                    item.DisplayError = true;
                    allValid = false;
                }
            }

            return allValid;
        }

        /// <summary>
        /// Switches the screen into revise mode instead of saving: editing is enabled, the
        /// post-approval and copy/print buttons are hidden, and Revise is shown, so the options
        /// sheet then offers only Revise.
        /// </summary>
        private async void OnOpenReviseCustomerPayment()
        {
            var dialog = _dialogService.Loading("Loading");
            await Task.Delay(1000);
            dialog.Show();
            IsBusy = false;
            PageTitle = "Revise Receive Money";
            IsEnabled = true;
            ShowAfterApprovedButton = false;
            ShowCopyPrintButton = false;
            ShowReviseButton = true;
            dialog.Hide();
        }

        /// <summary>
        /// Approving goes through the SaveAndApprove save, so current edits are sent together with
        /// the approval.
        /// </summary>
        private void OnMarkAsApproved()
        {
            OnSave("SaveAndApprove");
        }

        /// <summary>
        /// Marks the payment pending on the server, then updates the local status, notifies
        /// listeners and leaves the page.
        /// </summary>
        private async void OnMarkAsPending()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            var result = await _customerPaymentService.MarkAsPendingCustomerPayment(CustomerPayment.Id);
            if (result.StatusCode == HttpStatusCode.Created || result.StatusCode == HttpStatusCode.OK)
            {
                IsBusy = false;

                CustomerPayment.Status = CustomerPaymentStatus.Pending;

                // The message carries the local object with its status already set to Pending.
                MessagingCenter.Send(this, "MarkAsPendingCustomerPayment", CustomerPayment);
                await _navigationService.NavigateBackAsync();
                dialog.Hide();
            }
            else
            {
                dialog.Hide();

                IsBusy = false;
                if (result.ResponseError != null || result.Errors != null)
                {
                    _dialogService.ShowToast(result.ResponseError ?? string.Join(",", result.Errors?.ToList()));
                }
            }
        }

        /// <summary>
        /// Same flow as OnMarkAsPending, but calls the void endpoint and sets the status to Void.
        /// </summary>
        private async void OnMarkAsVoid()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            var result = await _customerPaymentService.MarkAsVoidCustomerPayment(CustomerPayment.Id);
            if (result.StatusCode == HttpStatusCode.Created || result.StatusCode == HttpStatusCode.OK)
            {
                IsBusy = false;

                CustomerPayment.Status = CustomerPaymentStatus.Void;

                MessagingCenter.Send(this, "MarkAsVoidCustomerPayment", CustomerPayment);
                await _navigationService.NavigateBackAsync();
                dialog.Hide();
            }
            else
            {
                dialog.Hide();

                IsBusy = false;
                if (result.ResponseError != null || result.Errors != null)
                {
                    _dialogService.ShowToast(result.ResponseError ?? string.Join(",", result.Errors?.ToList()));
                }
            }
        }
        #endregion

        #region Initialization
        /// <summary>
        /// Null data prepares a new payment; otherwise data must be a CustomerPayment whose Id is
        /// used to reload it.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            using (var dialog = _dialogService.Loading("Loading"))
            {
                PageTitle = data is null ? "Add Receive Money" : "Edit Receive Money"; 
                Height = 0;

                // Customer List
                CustomerList = (await _customerService.GetAllCustomers(null))?.ModelList?.ToObservableCollection();
 
                // Master groups load only when the feature is on; otherwise MasterGroupsList stays
                // null, and the later lookup is guarded by the same flag.
                if (MasterGroupEnable)
                {
                    var mGroup = await _masterGroupService.GetAllMasterGroup();
                    MasterGroupsList = mGroup?.ModelList;
                }
                IsEnabled = true;
                IsCustomerEnabled = true;

                // Currencies and series load before the payment so the setters below can resolve
                // their selections.
                var objCurrency = await _currencyService.GetAllCurrency();
                CurrencyList = objCurrency?.ModelList;


                var objSeries = await _customerPaymentService.GetSeries();
                SeriesList = objSeries?.ModelList;

                if (data is not null)
                {
                    // The server copy is preferred, and the passed object is used when the reload
                    // returns no model.
                    var result = await _customerPaymentService.GetCustomerPayment(((CustomerPayment)data).Id);

                    CustomerPayment = result?.Model ?? (CustomerPayment)data;

                    // A payment whose customer is absent from the loaded list gets a placeholder
                    // entry built from the payment, so the autocomplete can show it.
                    if (!CustomerList.Any(a => a.Id == CustomerPayment?.CustomerId))
                    {
                        CustomerList.Add(new Customer()
                        {
                            Id = CustomerPayment.CustomerId,
                            CurrencySymbol = CustomerPayment.Customer.CurrencySymbol,
                            Name = CustomerPayment.Customer.Name,
                            CurrencyCode = CustomerPayment.Customer.CurrencyCode,
                            Currency = CustomerPayment.Currency,
                            CurrencyId = CustomerPayment.CurrencyId,
                        });
                    }

                    // Status values are compared through their underlying numbers: above Pending
                    // changes the title, and Approved or later locks editing.
                    if (CustomerPayment.Status > CustomerPaymentStatus.Pending)
                    {
                        PageTitle = "Receive Money";
                    }

                    if (CustomerPayment.Status >= CustomerPaymentStatus.Approved)
                    {
                        IsEnabled = false;
                        IsCustomerEnabled = false;
                    }

                    if (CustomerPayment?.CurrencyId != null)
                    {
                        SelectedCurrency = CurrencyList?.Find(a => a.Id == CustomerPayment?.CurrencyId);
                    }

                    // The customer setter sets the currency again from the customer's own
                    // currency, so the final selection follows the customer rather than the lookup
                    // just above.
                    SelectedCustomer = CustomerList?.FirstOrDefault(a => a.Id == (CustomerPayment?.CustomerId));

                    if (MasterGroupEnable && CustomerPayment?.MasterGroupId != null)
                    {
                        SelectedMasterGroup = MasterGroupsList.Find(a => a.Id == CustomerPayment?.MasterGroupId);
                    }

                    // Totals are recomputed from the loaded lines using the ShowExchangeRate value
                    // the customer setter just set.
                    CalculateTotalAmount();

                    // A null attachment list gives a height for zero items.
                    Height = SetHieghtRequest(CustomerPayment.Attachments?.Count ?? 0);

                }
                else
                {
                    RefreshData();
                }
                // Both paths end with a non-null line collection.
                CustomerPayment.CustomerPaymentDetails = CustomerPayment?.CustomerPaymentDetails ?? new ObservableCollection<CustomerPaymentDetail>();
            }
        }

        /// <summary>
        /// Sets the currency defaults for a new payment; it is used by InitializeAsync and the
        /// SaveAndNew reset.
        /// </summary>
        void RefreshData()
        {
            // Currency id 0 means unset and is replaced by the settings currency.
            CustomerPayment.CurrencyId = CustomerPayment.CurrencyId == 0 ? _settingsService.CurrencyIdSetting : CustomerPayment.CurrencyId;

            SelectedCurrency = CurrencyList?.Find(a => a.Id == CustomerPayment?.CurrencyId);

            // With multi-currency off, the base CurrencyId overrides any selection made above.
            if (!MultiCurrencyEnable)
            {
                SelectedCurrency = CurrencyList?.Find(a => a.Id == CurrencyId);
                CustomerPayment.CurrencyId = CurrencyId;
            }

            CustomerPayment.CustomerPaymentDetails = CustomerPayment.CustomerPaymentDetails ?? new ObservableCollection<CustomerPaymentDetail>();
        }

        /// <summary>
        /// Lets the user choose between the camera and the gallery; cancelling does nothing.
        /// </summary>
        private async void OnTakeAttachment(object obj)
        {
            switch (await Application.Current.MainPage.DisplayActionSheet("Attachments", "Cancel", null, "Take Photo", "Upload Photo"))
            {
                case "Take Photo":
                    OnPictureTake();
                    break;
                case "Upload Photo":
                    OnPicturePick(obj);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Routes the chosen attachment action to OnDownload or OnDeleteAttachment with the same
        /// attachment parameter.
        /// </summary>
        private async void OnAttachmentOptions(object obj)
        {
            switch (await Application.Current.MainPage.DisplayActionSheet("Attachments", "Cancel", null, "Download", "Delete"))
            {
                case "Delete":
                    OnDeleteAttachment(obj);
                    break;
                case "Download":
                    OnDownload(obj);
                    break;
                default:
                    break;
            }
        }
    }

    #endregion
}
