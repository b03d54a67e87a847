/*
 * Builds and edits one customer refund, then runs its server actions: save, approve, revise, mark
 * as pending, void, PDF export and attachments. InitializeAsync loads the customer, master group,
 * currency and series lists first. It then reloads an existing refund by Id, or prepares a new one
 * through RefreshData. The selection properties write their choices back into CustomerRefund, and
 * every assignment of CustomerRefund recomputes button visibility. Refund lines arrive by
 * MessagingCenter from CustomerRefundDetailPostViewModel, and CalculateTotalAmount keeps the
 * totals in step. OnSave validates, calls the matching service method, tells list pages through
 * MessagingCenter, and then navigates back, resets or reloads.
 */
using Acr.UserDialogs;
using Plugin.Connectivity;
using Plugin.Media;
using Refit;
using LorroTix.Enumerations;
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Syncfusion.ListView.XForms;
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
using LorroTix.Constants;
using Switch = Xamarin.Forms.Switch;
using Syncfusion.SfAutoComplete.XForms;

namespace LorroTix.ViewModels
{
    /// <summary>
    /// Holds a single mutable CustomerRefund that nearly every member reads or replaces, so that
    /// property must be set before any selection setter, command or message handler runs. Base
    /// members such as IsEnabled, IsBusy, ShowExchangeRate's inputs, CurrencyCode,
    /// MasterGroupEnable and Height come from ViewModelBase.
    /// </summary>
    internal class CustomerRefundPostViewModel : ViewModelBase
    {
        #region Private Members
        private readonly ICustomerRefundService _customerRefundService;
        private readonly IContactService _contactService;
        private readonly IMasterGroupService _masterGroupService;
        private readonly ICustomerService _customerService;
        private readonly ICurrencyService _currencyService;
        private readonly IAttachmentService _mediaAttachmentService;
        private readonly IAccountService _accountService;
        /// <summary>
        /// Resolved once per instance through the Xamarin DependencyService; OnDownload attaches
        /// OnFileDownloaded to its completion event for each download.
        /// </summary>
        private IDownloader _downloader = DependencyService.Get<IDownloader>();
        #endregion

        #region Property Members
        /// <summary>
        /// Index of the last swiped refund line, set by OnSwipe (-1 when the swipe args are null)
        /// and used by OnDeleteCustomerRefundDetail to pick the line to remove; it starts at 0.
        /// </summary>
        public int ItemIndex { get; set; }

        /// <summary>
        /// Backing field; only the property setter below should assign it, so that button
        /// visibility is recomputed.
        /// </summary>
        CustomerRefund _customerRefund;
        /// <summary>
        /// set and get customer refund
        /// </summary>
        public CustomerRefund CustomerRefund
        {
            get
            {
                return _customerRefund;
            }
            set
            {
                // SetProperty raises the change notification before ShowActionButtons reads Id and
                // Status of the new value, so the assigned refund must not be null.
                SetProperty(ref _customerRefund, value);
                // Runs on every assignment, including when the same refund is set again, so the
                // buttons always match the current Id and Status.
                ShowActionButtons();
            }
        }

        /// <summary>
        /// Buttons Visibility According to Status
        /// </summary>
        void ShowActionButtons()
        {
            // Branches are tried in order on Id and on Status in enum order, and
            // OnDisplayActionSheetCommand repeats the same conditions to choose its menu. A saved
            // refund whose status lies strictly between Draft and Void gets this read-only set:
            // after-approval and copy/print actions only. For example, Id 5 with a status above
            // Draft and below Void lands here; the same Id with Draft falls through to the third
            // branch.
            if (CustomerRefund.Id > 0 && CustomerRefund.Status > CustomerRefundStatus.Draft && CustomerRefund.Status < CustomerRefundStatus.Void)
            {
                // hide both save and delete button
                ShowOptionButton = false;
                ShowSaveButton = false;

                ShowReviseButton = false;
                ShowAfterApprovedButton = true;
                ShowCopyPrintButton = true;
                ShowPendingOptionButton = false;
            }
            else if (CustomerRefund.Id > 0 && CustomerRefund.Status == CustomerRefundStatus.Void)
            {
                // a voided refund cannot be saved, thus hide
                ShowOptionButton = false;
                // A saved, voided refund keeps only the copy/print actions.
                ShowSaveButton = false;
                ShowReviseButton = false;
                ShowAfterApprovedButton = false;
                ShowCopyPrintButton = true;
                ShowPendingOptionButton = false;
            }
            else if (CustomerRefund.Id > 0 && CustomerRefund.Status >= CustomerRefundStatus.Draft)
            {
                // Reached by a saved Draft refund, and by any saved status ordered after Void,
                // because the two earlier branches have already taken the in-between statuses and
                // Void itself.
                ShowOptionButton = true;
                ShowSaveButton = true;
                ShowReviseButton = false;
                ShowAfterApprovedButton = false;
                ShowCopyPrintButton = true;
                ShowPendingOptionButton = false;
            }
            else if (CustomerRefund.Id > 0)
            {
                // Only a saved refund whose status is ordered before Draft reaches this branch,
                // and it is the only case that shows the pending option.
                ShowSaveButton = true;
                ShowReviseButton = false;
                ShowPendingOptionButton = true;
                ShowOptionButton = true;
                ShowAfterApprovedButton = false;
                ShowCopyPrintButton = true;
            }
            else
            {
                // show only save button
                ShowOptionButton = false;
                // Id 0 or less means the refund has never been saved, so only saving is offered.
                ShowSaveButton = true;
                ShowReviseButton = false;
                ShowAfterApprovedButton = false;
                ShowCopyPrintButton = false;
                ShowPendingOptionButton = false;
            }
        }

        /// <summary>
        /// Exchange rate show/hide
        /// </summary>
        bool _showExchangeRate;
        /// <summary>
        /// True when the refund currency is set and differs from the company currency in the
        /// settings. CalculateTotalAmount then converts the totals, and OnSave keeps the entered
        /// exchange rate instead of forcing it to 1.
        /// </summary>
        public bool ShowExchangeRate
        {
            get { return _showExchangeRate; }
            set { SetProperty(ref _showExchangeRate, value); }
        }


        string _customerRefundDetailButtonBorderColor;
        /// <summary>
        /// Colour string bound to the refund-lines button: "#4cc4ff" once at least one line exists,
        /// "Red" when a save finds no lines.
        /// </summary>
        public string CustomerRefundDetailButtonBorderColor
        {
            get { return _customerRefundDetailButtonBorderColor; }
            set { SetProperty(ref _customerRefundDetailButtonBorderColor, value); }
        }

        /// <summary>
        /// Replaced wholesale by each customer search in OnCustomerValueChange; InitializeAsync may
        /// append the edited refund's own customer when the first load did not return it.
        /// </summary>
        ObservableCollection<Customer> _customerList;
        public ObservableCollection<Customer> CustomerList
        {
            get { return _customerList; }
            set { SetProperty(ref _customerList, value); }
        }

        Customer _selectedCustomer;
        public Customer SelectedCustomer
        {
            get { return _selectedCustomer; }
            set
            {
                // The backing field is stored first, because the steps below read
                // _selectedCustomer rather than the incoming value.
                SetProperty(ref _selectedCustomer, value);

                if (_selectedCustomer != null)
                {
                    // Switching an already set customer to a different one drops the lines,
                    // attachments and totals. Re-selecting the same customer keeps them, which
                    // InitializeAsync relies on. Attachments are cleared only when the list
                    // exists.
                    if (CustomerRefund.CustomerId > 0 && CustomerRefund.CustomerId != _selectedCustomer.Id)
                    {
                        CustomerRefund.CustomerRefundDetails.Clear();
                        if (CustomerRefund.Attachments != null)
                        {
                            CustomerRefund.Attachments.Clear();
                        }
                        CustomerRefund.TotalAmount = 0;
                        CustomerRefund.TotalAmountInForgienCurrency = 0;
                    }
                    // Copies the selection into the refund's CustomerId; the comparison above must
                    // run before this line, because afterwards the old id is gone.
                    CustomerRefund.CustomerId = _selectedCustomer != null ? _selectedCustomer.Id : 0;
                    if (_selectedCustomer != null)
                    {
                        // The refund stores a Contact built from the chosen Customer's id, name
                        // and currency fields rather than the Customer object itself.
                        CustomerRefund.Customer = new Contact
                        {
                            Id = _selectedCustomer.Id,
                            CurrencyId = SelectedCustomer.CurrencyId,
                            CurrencyCode = _selectedCustomer.CurrencyCode,
                            CurrencySymbol = _selectedCustomer.CurrencySymbol,
                            Name = _selectedCustomer.Name
                        };
                        // Looks the currency up by code when the customer carries a Currency
                        // object and by CurrencyId otherwise. When CurrencyList is null or holds
                        // no match, SelectedCurrency becomes null and its setter falls back to the
                        // company currency.
                        if (_selectedCustomer.Currency != null)
                        {
                            SelectedCurrency = CurrencyList?.Find(a => a.Code == _selectedCustomer?.Currency?.Code);
                        }
                        else
                        {
                            SelectedCurrency = CurrencyList?.Find(a => a.Id == _selectedCustomer?.CurrencyId);
                        }

                    }
                    // Repeats what the SelectedCurrency setter has already written, using the
                    // company currency id from the settings when no currency was found.
                    CustomerRefund.CurrencyId = SelectedCurrency != null ? SelectedCurrency.Id : _settingsService.CurrencyIdSetting;

                    //check if  exchnage rate need to be shown 
                    ShowExchangeRate = CustomerRefund.CurrencyId == 0 || _settingsService.CurrencyIdSetting == CustomerRefund.CurrencyId ? false : true;

                    // The message reads "1 {refund currency code} = {rate} {base CurrencyCode}".
                    // decimal.Round rounds halves to even, so a rate of 1.125 is shown as 1.12,
                    // while the stored rate keeps full precision.
                    if (ShowExchangeRate)
                        CustomerRefund.ExchangeRateMessage = string.Format("1 {0} = {1} {2}", CustomerRefund.Currency?.Code, decimal.Round(CustomerRefund.ExchangeRate, 2), CurrencyCode);

                }
                else
                {
                    // Clearing the selection only drops the Customer object; CustomerId, lines,
                    // currency and totals stay as they were.
                    CustomerRefund.Customer = null;
                }
            }
        }

        /// <summary>
        /// Searched with List.Find by the customer and currency setters, so it must be loaded
        /// before a customer or currency is selected; InitializeAsync loads it before restoring an
        /// existing refund.
        /// </summary>
        List<Currency> _currencyList;
        /// <summary>
        /// Stores the currency list
        /// </summary>
        public List<Currency> CurrencyList
        {
            get { return _currencyList; }
            set { SetProperty(ref _currencyList, value); }
        }

        Currency _selectedCurrency;
        public Currency SelectedCurrency
        {
            get { return _selectedCurrency; }
            set
            {
                // A null selection stores the company currency id but a null Currency object, so
                // CurrencyId and Currency can disagree until another currency is chosen.
                SetProperty(ref _selectedCurrency, value);
                CustomerRefund.CurrencyId = _selectedCurrency?.Id ?? _settingsService.CurrencyIdSetting;
                CustomerRefund.Currency = _selectedCurrency;
            }
        }

        /// <summary>
        /// Series names returned by the refund service's GetSeries call during InitializeAsync.
        /// </summary>
        private List<string> seriesList;
        /// <summary>
        /// set and get series
        /// </summary>
        public List<string> SeriesList
        {
            get { return seriesList; }

            set { SetProperty(ref seriesList, value); }
        }

        private string selectedSeries;
        /// <summary>
        /// set and get selected series
        /// </summary>
        public string SelectedSeries
        {
            get { return selectedSeries; }

            set
            {
                SetProperty(ref selectedSeries, value);
                // Writes the chosen series into the refund; OnSeriesChange sets it to null when
                // the picker text is emptied.
                CustomerRefund.Series = selectedSeries;
            }
        }

        /// <summary>
        /// Loaded only when MasterGroupEnable is true, so it stays null otherwise.
        /// </summary>
        List<MasterGroup> _masterGroupsList;
        public List<MasterGroup> MasterGroupsList
        {
            get { return _masterGroupsList; }
            set { SetProperty(ref _masterGroupsList, value); }
        }

        MasterGroup _selectedMasterGroup;
        public MasterGroup SelectedMasterGroup
        {
            get { return _selectedMasterGroup; }
            set
            {
                SetProperty(ref _selectedMasterGroup, value);
                // MasterGroupId is nullable; OnSave rejects a null id when master groups are
                // enabled and required.
                CustomerRefund.MasterGroupId = _selectedMasterGroup?.Id;
                CustomerRefund.MasterGroup = _selectedMasterGroup;
            }
        }


        #endregion

        public CustomerRefundPostViewModel(
            IConnectionService connectionService,
            INavigationService navigationService,
            IDialogService dialogService,
            ISettingsService settingService,
            ICustomerRefundService customerRefundService,
            IContactService contactService,
            IAccountService accountService,
            IMasterGroupService masterGroupService,
            ICustomerService customerService,
            ICurrencyService currencyService,
            IAttachmentService mediaAttachmentService)
            : base(connectionService, navigationService, dialogService, settingService)
        {
            // Starts with an unsaved refund dated today, in the company currency code, with empty
            // adjustment and settlement lists and a rate of 1. Its Id of 0 puts the buttons in the
            // save-only state through the property setter.
            CustomerRefund = new CustomerRefund
            {
                Date = DateTime.Now.Date,
                CurrencyCode = _settingsService.CurrencyCodeSetting,
                CustomerRefundAdjustments = new List<CustomerRefundAdjustment>(),
                CustomerRefundSettlementDetails = new List<CustomerRefundSettlementDetail>(),
                CustomerSingleSettledEntryItems = new List<CustomerSingleSettledEntryItem>(),
                ExchangeRate = 1,
            };
            // The line collection must exist before the message handler below or
            // CalculateTotalAmount touches it.
            CustomerRefund.CustomerRefundDetails = CustomerRefund.CustomerRefundDetails ?? new ObservableCollection<CustomerRefundDetail>();

            // Unsubscribing this instance first means it holds at most one handler for the
            // message, so a line is never added twice.
            MessagingCenter.Unsubscribe<CustomerRefundDetailPostViewModel, CustomerRefundDetail>(this, MessagingConstants.UpdateCustomerRefundDetailList);
            // A line coming back from the detail page replaces the line with the same
            // CustomerRefundDetialGuid, or is appended when none matches. An edited line therefore
            // moves to the end of the list. Afterwards the button colour and totals are
            // recomputed.
            MessagingCenter.Subscribe<CustomerRefundDetailPostViewModel, CustomerRefundDetail>(this, MessagingConstants.UpdateCustomerRefundDetailList, async (sender, arg) =>
            {
                // Remove refund detail if its already in list
                var existingQuetnityPrice = CustomerRefund.CustomerRefundDetails?.ToList()?.Find(a => a.CustomerRefundDetialGuid == arg.CustomerRefundDetialGuid);
                if (existingQuetnityPrice != null)
                    CustomerRefund.CustomerRefundDetails.Remove(existingQuetnityPrice);
                CustomerRefund.CustomerRefundDetails.Add(arg);


                CustomerRefundDetailButtonBorderColor = CustomerRefund.CustomerRefundDetails.Any() ? "#4cc4ff" : "Red";
                CalculateTotalAmount();
            });
            // Services are stored after the refund is set up; neither the property setters nor the
            // message handler above use them.
            _customerRefundService = customerRefundService;
            _contactService = contactService;
            _masterGroupService = masterGroupService;
            _customerService = customerService;
            _currencyService = currencyService;
            _mediaAttachmentService = mediaAttachmentService;
            _accountService = accountService;
        }


        #region Commands
        /// <summary>
        /// Each command property creates a new Command object every time it is read. The string
        /// parameter is passed to OnSave, which recognises "SaveAndClose", "SaveAndNew",
        /// "SaveAndContinue", "SaveAndApprove" and "Revise".
        /// </summary>
        public ICommand SaveCommand => new Command<string>((string parameter) =>
        {
            OnSave(parameter);
        });

        /// <summary>
        /// Open Revise command
        /// </summary>
        public ICommand OpenReviseCommand => new Command(OnOpenReviseCustomerRefund);

        public ICommand MarkAsPendingCommand => new Command(OnMarkAsPending);
        public ICommand MarkAsApprovedCommand => new Command(OnMarkAsApproved);
        /// <summary>
        /// Download PDF command
        /// </summary>
        public ICommand PDFCommand => new Command(OnPdfCustomerRefund);
        public ICommand SendCommand => new Command(OnSendCustomerRefund);
        public ICommand MarkAsVoidCommand => new Command(OnMarkAsVoid);
        public ICommand CancelCommand => new Command(OnCancelCustomerRefund);

        public ICommand TakeCommand => new Command(OnPictureTake);

        public ICommand TakeAttachment => new Command(OnTakeAttachment);
        public ICommand AttachmentOptions => new Command(OnAttachmentOptions);

        public ICommand PickCommand => new Command(OnPicturePick);
        public ICommand DeleteAttachmentCommand => new Command<object>(OnDeleteAttachment);
        public ICommand DownloadCommand => new Command<object>(OnDownload);

        /// <summary>
        /// Bound to exchange-rate edits so that the converted total follows the new rate.
        /// </summary>
        public ICommand ExchangeRateChangeCommand => new Command(ExchangeRateChange);

        public ICommand CustomerRefundDetailCommand => new Command<Syncfusion.ListView.XForms.ItemTappedEventArgs>(OnCustomerRefundDetail);

        public ICommand SwipeCommand => new Command<Syncfusion.ListView.XForms.SwipingEventArgs>(OnSwipe);

        public ICommand MasterGroupChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnMasterGroupChange);

        public ICommand DeleteCommand => new Command<object>(OnDeleteCustomerRefundDetail);
        public ICommand DisplayActionSheetCommand => new Command<object>(OnDisplayActionSheetCommand);
        public ICommand SeriesChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnSeriesChange);

        /// <summary>
        /// Only an emptied picker is handled here: it clears SelectedSeries, whose setter also
        /// clears CustomerRefund.Series.
        /// </summary>
        private void OnSeriesChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedSeries = null;
            }

        }

        /// <summary>
        /// Builds the options menu from the same Id and Status tests as ShowActionButtons. Revise
        /// mode, set by OnOpenReviseCustomerRefund through ShowReviseButton, takes priority and
        /// offers only the revise save. Choices are matched against the exact button labels, so
        /// renaming a button also means changing its case here; any label that no case matches does
        /// nothing.
        /// </summary>
        async void OnDisplayActionSheetCommand(object obj)
        {
            if (this.ShowReviseButton)
            {
                string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Revise");
                switch (action)
                {
                    case "Cancel":
                        break;
                    case "Revise":
                        // In revise mode this is the actual revise save through the service's
                        // ReviseCustomerRefund.
                        OnSave("Revise");
                        break;
                }
            }
            else
            {
                if (CustomerRefund.Id > 0 && CustomerRefund.Status > CustomerRefundStatus.Draft && CustomerRefund.Status < CustomerRefundStatus.Void)
                {
                    string action = await Application.Current.MainPage.DisplayActionSheet("Options",
                        "Cancel", "Revise", "Void", "Download PDF", "Send");
                    switch (action)
                    {
                        case "Cancel":
                            break;
                        case "Revise":
                            // From the read-only menu, "Revise" only unlocks the form; the save
                            // happens later through the revise-mode menu above.
                            OnOpenReviseCustomerRefund();
                            break;
                        case "Void":
                            OnMarkAsVoid();
                            break;
                        case "Download PDF":
                            OnPdfCustomerRefund();
                            break;
                        case "Send":
                            OnSendCustomerRefund();
                            break;
                    }
                }
                else if (CustomerRefund.Id > 0 && CustomerRefund.Status == CustomerRefundStatus.Void)
                {
                    string action = await Application.Current.MainPage.DisplayActionSheet("Options",
                        "Cancel", "Download PDF", "Send");
                    switch (action)
                    {
                        case "Cancel":
                            break;
                        case "Download PDF":
                            OnPdfCustomerRefund();
                            break;
                        case "Send":
                            OnSendCustomerRefund();
                            break;
                    }
                }
                else if (CustomerRefund.Id > 0 && CustomerRefund.Status >= CustomerRefundStatus.Draft)
                {
                    // Draft refunds get the save variants plus approve, PDF and send, but no
                    // Pending option.
                    string action = await Application.Current.MainPage.DisplayActionSheet("Options",
                        "Cancel", "Save And Close", "Save And New", "Save And Continue Edit", "Save And Approve", "Approve", "Download PDF", "Send");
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
                            OnPdfCustomerRefund();
                            break;
                        case "Send":
                            OnSendCustomerRefund();
                            break;
                    }
                }
                else if (CustomerRefund.Id > 0)
                {
                    // Matches the fourth ShowActionButtons branch (saved, status ordered before
                    // Draft), the only menu that offers Pending.
                    string action = await Application.Current.MainPage.DisplayActionSheet("Options",
                        "Cancel", "Save And Close", "Save And New", "Save And Continue Edit", "Save And Approve", "Pending", "Approve", "Download PDF", "Send");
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
                            OnPdfCustomerRefund();
                            break;
                        case "Send":
                            OnSendCustomerRefund();
                            break;
                    }
                }
                else
                {
                    // An unsaved refund has no server copy yet, so only the save variants are
                    // offered.
                    var action = await Application.Current.MainPage.DisplayActionSheet("Options",
                        "Cancel", "Save And Close", "Save And New", "Save And Continue Edit", "Save And Approve");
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
        #endregion
        #region Command Methods

        /// <summary>
        /// Removes the line at the last swiped ItemIndex, but only while editing is enabled;
        /// InitializeAsync disables editing for refunds at Pending or later. When ItemIndex is -1
        /// or editing is off, the user instead gets a toast naming the refund status.
        /// </summary>
        async void OnDeleteCustomerRefundDetail(object obj)
        {
            if (ItemIndex != -1 && IsEnabled)
            {
                var itemtoDelete = this.CustomerRefund.CustomerRefundDetails[ItemIndex];
                if (itemtoDelete != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;

                        // The line is removed only locally; the server sees the change at the next
                        // save, and the totals are recomputed straight away.
                        CustomerRefund.CustomerRefundDetails.Remove(itemtoDelete);
                        CalculateTotalAmount();
                        _dialogService.ShowToast("Record deleted.");
                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }
            else
            {
                _dialogService.ShowToast("Product can not be deleted in " + CustomerRefund.Status.GetDescription() + " transactions");
            }
        }

        /// <summary>
        /// Sums the line amounts into Amount and copies the sum to TotalAmount. When the exchange
        /// rate is shown, the sum is kept as the foreign-currency total and TotalAmount becomes the
        /// sum times the rate. For example, lines of 40 and 60 at a rate of 3.5 give Amount 100,
        /// TotalAmountInForgienCurrency 100 and TotalAmount 350. When no rate is shown,
        /// TotalAmountInForgienCurrency is left as it was.
        /// </summary>
        void CalculateTotalAmount()
        {
            CustomerRefund.Amount = 0;
            foreach (var item in this.CustomerRefund.CustomerRefundDetails)
            {
                CustomerRefund.Amount += item.Amount;
            }
            CustomerRefund.TotalAmount = CustomerRefund.Amount;
            if (ShowExchangeRate)
            {
                CustomerRefund.TotalAmountInForgienCurrency = CustomerRefund.Amount;
                CustomerRefund.TotalAmount = CustomerRefund.Amount * CustomerRefund.ExchangeRate;
            }
        }

        /// <summary>
        /// Public entry for the ExchangeRateChangeCommand; it only recomputes totals with the rate
        /// already stored on the refund.
        /// </summary>
        public void ExchangeRateChange()
        {
            CalculateTotalAmount();
        }

        /// <summary>
        /// Deletes the attachment on the server first. Only a 204 No Content reply removes it from
        /// the local list and resizes the attachment area through Height; any other status leaves
        /// the list unchanged and shows the in-use message. Arguments that aren't an Attachment are
        /// ignored.
        /// </summary>
        async void OnDeleteAttachment(object obj)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                var attachment = obj as Attachment;
                if (attachment != null)
                {
                    dlg.Show();
                    var response = await _mediaAttachmentService.DeleteAttachment(attachment.Id);
                    if (response.StatusCode == HttpStatusCode.NoContent)
                    {
                        CustomerRefund.Attachments.Remove(attachment);
                        _dialogService.ShowToast("Attachment has been deleted successfully.");
                        Height = SetHieghtRequest(CustomerRefund.Attachments.Count);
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
        /// Builds the download URL from the server address, then
        /// "api/{company}/{branch}/attachments/doc/" and the attachment id. No slash is inserted
        /// after the server address, so that setting is expected to end with one; the JWT token
        /// from the settings is passed to the downloader.
        /// </summary>
        void OnDownload(object obj)
        {
            using (_dialogService.Loading("Loading"))
            {
                var attachment = obj as Attachment;
                if (attachment != null)
                {
                    // Removing the handler before adding it keeps exactly one subscription even
                    // after repeated taps; OnFileDownloaded also detaches itself when it runs.
                    _downloader.OnFileDownloaded -= OnFileDownloaded;
                    _downloader.OnFileDownloaded += OnFileDownloaded;
                    _downloader.DownloadFile(
                    _settingsService.ServerAddressSetting +
                        string.Format("api/{0}/{1}/attachments/doc/", _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting) +
                            attachment.Id.ToString(), attachment.Name, _settingsService.JWTTokenSetting
                        );
                }
            }
        }

        /// <summary>
        /// Fetches the PDF through GetPdfStreamAsync, copies it into a MemoryStream and hands it to
        /// the platform ISave service. The file is named "CustomerRefunds-{Number}-{customer
        /// name}.pdf", with "/" in the name replaced by "-"; for example, customer "A/B Traders"
        /// and number "CR-12" give "CustomerRefunds-CR-12-A-B Traders.pdf". CustomerRefund.Customer
        /// must be set. A null stream ends early and leaves the dialog to the using block.
        /// </summary>
        async void OnPdfCustomerRefund()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                IsBusy = true;

                Stream stream = await GetPdfStreamAsync();
                if (stream == null)
                {
                    IsBusy = false;
                    return;
                }
                MemoryStream myStream = new MemoryStream();
                stream.CopyStream(myStream);

                DependencyService.Get<ISave>().Save("CustomerRefunds-" + CustomerRefund.Number + "-" + CustomerRefund.Customer.Name.Replace("/", "-") + ".pdf", "application/pdf", myStream);

                IsBusy = false;
                dlg.Hide();
            }
        }

        /// <summary>
        /// Same fetch, copy and file naming as OnPdfCustomerRefund, but hands the stream to
        /// ISave.Send instead of Save.
        /// </summary>
        async void OnSendCustomerRefund()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                IsBusy = true;

                Stream stream = await GetPdfStreamAsync();
                if (stream == null)
                {
                    IsBusy = false;
                    return;
                }
                MemoryStream myStream = new MemoryStream();
                stream.CopyStream(myStream);

                DependencyService.Get<ISave>().Send("CustomerRefunds-" + CustomerRefund.Number + "-" + CustomerRefund.Customer.Name.Replace("/", "-") + ".pdf", "application/pdf", myStream);

                IsBusy = false;
                dlg.Hide();
            }
        }

        /// <summary>
        /// Requests "/api/{company}/{branch}/CustomerRefunds/{Id}/Pdf" as a relative URI through
        /// the base class's client, so that client must have a base address and the refund must
        /// already have a server Id. Both callers treat a null result as failure and stop.
        /// </summary>
        private async Task<Stream> GetPdfStreamAsync()
        {
            var uri = new Uri(string.Format("/api/{0}/{1}/CustomerRefunds/{2}/Pdf", _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, CustomerRefund.Id), UriKind.Relative);

            var requestMessage = new HttpRequestMessage(HttpMethod.Get, uri);
            return await ReadPdfStreamAsync(client.SendAsync(requestMessage));
        }

        /// <summary>
        /// Takes a photo with the front camera, saved to the album with quality 75 and at most 2000
        /// pixels per side, and uploads it as a refund attachment. An unsaved refund uploads with
        /// SourceId 0. Of the exceptions thrown here, only messages mentioning required storage
        /// permissions reach the user; all others end the method without a message.
        /// </summary>
        private async void OnPictureTake()
        {
            try
            {
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await _dialogService.ShowDialog("No Camera", ":( No camera available.", "OK");
                    return;
                }

                var file = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                {
                    Directory = "DordaRen",
                    SaveToAlbum = true,
                    CompressionQuality = 75,
                    CustomPhotoSize = 50,
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.MaxWidthHeight,
                    MaxWidthHeight = 2000,
                    DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Front
                });
                // A null file means the capture was cancelled, so nothing is uploaded.
                if (file == null)
                    return;
                StreamPart filePart = null;
                var stream = file.GetStream();
                filePart = new StreamPart(stream, Path.GetFileName(file.Path));

                if (stream != null)
                {
                    using (_dialogService.Loading("Loading"))
                    {
                        // 5242880 bytes is 5 × 1024 × 1024, the 5 MB limit named in the toast;
                        // larger photos are never sent.
                        if (stream.Length <= 5242880)
                        {

                            ResponseModel<Attachment> response = await _mediaAttachmentService.AddAttachment(new Attachment
                            {
                                SourceId = CustomerRefund != null ? CustomerRefund.Id : 0,
                                Source = "CustomerRefund",
                                Files = new List<StreamPart> { filePart }
                            });
                            // Both 201 and 200 count as success. Each returned model becomes a
                            // local Attachment whose Name is the file name part of its server
                            // Path.
                            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                            {
                                // The attachment list may be null on a refund that had none, so it
                                // is created before the first add.
                                CustomerRefund.Attachments = CustomerRefund.Attachments ?? new ObservableCollection<Attachment>();
                                foreach (var item in response.ModelList)
                                {
                                    Attachment attachment = new Attachment
                                    {
                                        Id = item != null ? item.Id : 0,
                                        SourceId = CustomerRefund?.Id,
                                        Source = "CustomerRefund",
                                        Path = item.Path,
                                        Name = Path.GetFileName(item.Path),
                                    };
                                    CustomerRefund.Attachments.Add(attachment);
                                }
                                // The attachment area's Height follows the new attachment count.
                                Height = SetHieghtRequest(CustomerRefund.Attachments.Count);
                            }
                        }
                        else
                        {
                            _dialogService.ShowToast("File is too large (max 5 MB).");
                        }
                    }
                }
                // Disposing the media file also releases the stream that the upload read from.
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
        /// Detaches itself first, so each download reports exactly once, then shows success or
        /// failure from DownloadEventArgs.FileSaved.
        /// </summary>
        void OnFileDownloaded(object sender, DownloadEventArgs e)
        {
            _downloader.OnFileDownloaded -= OnFileDownloaded;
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
        /// Same upload path as OnPictureTake, but the photo comes from the gallery at medium size,
        /// and the upload model also carries the picked file's name.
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

                var file = await CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions
                {
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.Medium

                });
                if (file == null)
                    return;
                StreamPart filePart = null;
                var stream = file.GetStream();
                filePart = new StreamPart(stream, Path.GetFileName(file.Path));
                if (filePart != null)
                {
                    using (_dialogService.Loading("Loading"))
                    {
                        if (stream.Length <= 5242880)
                        {
                            ResponseModel<Attachment> response = await _mediaAttachmentService.AddAttachment(new Attachment
                            {
                                SourceId = CustomerRefund != null ? CustomerRefund.Id : 0,
                                Name = Path.GetFileName(file.Path),
                                Source = "CustomerRefund",
                                Files = new List<StreamPart> { filePart },
                            });

                            if (response.StatusCode == HttpStatusCode.Created || response.StatusCode == HttpStatusCode.OK)
                            {
                                CustomerRefund.Attachments = CustomerRefund.Attachments ?? new ObservableCollection<Attachment>();


                                foreach (var item in response.ModelList)
                                {
                                    Attachment attachment = new Attachment
                                    {
                                        Id = item != null ? item.Id : 0,
                                        SourceId = CustomerRefund?.Id,
                                        Source = "CustomerRefund",
                                        Path = item.Path,
                                        Name = Path.GetFileName(item.Path),
                                    };
                                    CustomerRefund.Attachments.Add(attachment);
                                }
                                Height = SetHieghtRequest(CustomerRefund.Attachments.Count);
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
        /// Only records which row was swiped; the actual removal is done by DeleteCommand through
        /// OnDeleteCustomerRefundDetail.
        /// </summary>
        async void OnSwipe(Syncfusion.ListView.XForms.SwipingEventArgs e)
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
        #endregion
        #region Commands
        public ICommand CustomerChangeCommand => new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(OnCustomerChange);
        /// <summary>
        /// Only an emptied text box is handled; it clears SelectedCustomer, whose setter then sets
        /// CustomerRefund.Customer to null.
        /// </summary>
        private void OnCustomerChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedCustomer = null;
            }
        }
        public ICommand CustomerValueCommand => new Command<Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs>(OnCustomerValueChange);
        /// <summary>
        /// Each keystroke re-queries the customer service with the typed text, for example
        /// GetAllCustomers(null, "ab"), and replaces CustomerList with the results; a null response
        /// leaves the list null.
        /// </summary>
        private async void OnCustomerValueChange(Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs e)
        {
            var responseModel = await _customerService.GetAllCustomers(null, e?.Value);
            CustomerList = responseModel == null ? null : responseModel.ModelList.ToObservableCollection();
        }

        /// <summary>
        /// Clearing the combo text clears SelectedMasterGroup, which sets the refund's
        /// MasterGroupId to null.
        /// </summary>
        void OnMasterGroupChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedMasterGroup = null;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Cancel Customer Refund.
        /// </summary>
        async void OnCancelCustomerRefund()
        {
            // Leaves the page without saving; any edits stay only on this view model instance.
            using (_dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }

        /// <summary>
        /// Opens the line editor for a tapped record, or with null for a new line when no tap args
        /// are given; group headers and other item types are skipped. Nothing opens while editing
        /// is disabled. The editor reports back through the UpdateCustomerRefundDetailList message
        /// handled in the constructor.
        /// </summary>
        async void OnCustomerRefundDetail(Syncfusion.ListView.XForms.ItemTappedEventArgs customerRefundDetail)
        {
            if (customerRefundDetail == null || customerRefundDetail.ItemType.ToString() == "Record")
            {
                if (IsEnabled)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        await _navigationService.NavigateToAsync<CustomerRefundDetailPostViewModel>(customerRefundDetail?.ItemData as CustomerRefundDetail);
                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }
        }

        /// <summary>
        /// Validates, saves through the service method matching the action, and then acts on the
        /// result. The loading dialog and IsBusy are cleared on every path that returns.
        /// </summary>
        async void OnSave(string action)
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            bool isParameterValid = false;
            MasterGroupValidateToggle = false;
            // Runs before the master group check so that invalid lines are marked red even when
            // the save stops early.
            bool refundDetailsValid = ValidateRefundDetails();

            // || binds tighter than ?:, so the left form is used when the refund currency code
            // matches the base CurrencyCode or is null. That form is a different validation call,
            // which names ExchangeRate; foreign-currency refunds use the plain ValidateProperties
            // call.
            isParameterValid = CurrencyCode == CustomerRefund?.Currency?.Code || CustomerRefund?.Currency?.Code == null ? CustomerRefund.ValidateProperties<CustomerRefund>(x => x.ExchangeRate) : CustomerRefund.ValidateProperties();

            // MasterGroupValidateToggle was reset above, so the required-group warning shows only
            // for the current attempt.
            if (MasterGroupEnable && IsMasterGroupRequired && CustomerRefund.MasterGroupId == null)
            {
                MasterGroupValidateToggle = true;
                dialog.Hide();
                IsBusy = false;
                return;
            }

            // A refund with no lines fails here even if every other check passes, and the else
            // branch turns the lines button red.
            if (isParameterValid && refundDetailsValid && CustomerRefund.CustomerRefundDetails.Any())
            {
                // A rate that is not shown is forced to 1 before sending, so a stale rate from an
                // earlier currency is not saved.
                CustomerRefund.ExchangeRate = !ShowExchangeRate ? 1 : CustomerRefund.ExchangeRate;

                // Each line's Account object is cleared before the request; if the save fails, the
                // else branch reloads the accounts by AccountId.
                var dependencyDataList = new List<Account>();
                foreach (var item in CustomerRefund.CustomerRefundDetails)
                {
                    dependencyDataList.Add(item.Account);
                    item.Account = null;
                }
                var responseCustomerRefund = new ResponseModel<CustomerRefund>();
                // Approval uses the update variant for a refund that already has a server Id and
                // the add variant otherwise.
                if (action == "SaveAndApprove")
                {
                    if (CustomerRefund.Id > 0)
                        responseCustomerRefund = await _customerRefundService.UpdateAndApproveCustomerRefund(CustomerRefund);
                    else
                        responseCustomerRefund = await _customerRefundService.AddAndApproveCustomerRefund(CustomerRefund);
                }
                else
                {
                    // The three plain save actions send the same request and differ only in what
                    // happens after success; "Revise" always goes to ReviseCustomerRefund.
                    switch (action)
                    {
                        case "SaveAndNew":
                        case "SaveAndClose":
                        case "SaveAndContinue":
                            if (CustomerRefund.Id > 0)
                                responseCustomerRefund = await _customerRefundService.EditCustomerRefund(CustomerRefund);
                            else
                                responseCustomerRefund = await _customerRefundService.AddCustomerRefund(CustomerRefund);
                            break;
                        case "Revise":
                            responseCustomerRefund = await _customerRefundService.ReviseCustomerRefund(CustomerRefund);
                            break;
                    }
                }

                if (responseCustomerRefund.StatusCode == System.Net.HttpStatusCode.Created || responseCustomerRefund.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    IsBusy = false;
                    switch (action)
                    {
                        case "SaveAndClose":
                            // The message name depends on the local Id before the save: 0 means
                            // the refund was new, so list pages receive it as an addition.
                            MessagingCenter.Send(this, CustomerRefund.Id > 0 ? MessagingConstants.UpdateCustomerRefund : MessagingConstants.AddCustomerRefund, responseCustomerRefund?.Model);
                            await _navigationService.NavigateBackAsync();
                            break;
                        case "SaveAndNew":
                            MessagingCenter.Send(this, CustomerRefund.Id > 0 ? MessagingConstants.UpdateCustomerRefund : MessagingConstants.AddCustomerRefund, responseCustomerRefund?.Model);
                            // Starts a fresh refund with the same defaults as the constructor.
                            // SelectedCustomer and SelectedMasterGroup are cleared after the new
                            // refund is assigned, so their setters write into the new refund.
                            // RefreshData then restores the default currency.
                            CustomerRefund = new CustomerRefund
                            {
                                Date = DateTime.Now.Date,
                                CurrencyCode = _settingsService.CurrencyCodeSetting,
                                CustomerRefundAdjustments = new List<CustomerRefundAdjustment>(),
                                CustomerRefundSettlementDetails = new List<CustomerRefundSettlementDetail>(),
                                CustomerSingleSettledEntryItems = new List<CustomerSingleSettledEntryItem>(),
                                ExchangeRate = 1,
                            };
                            SelectedCustomer = null;
                            SelectedMasterGroup = null;
                            ShowExchangeRate = false;
                            Height = 0;
                            RefreshData();
                            ShowActionButtons();
                            break;
                        case "SaveAndContinue":
                            MessagingCenter.Send(this, CustomerRefund.Id > 0 ? MessagingConstants.UpdateCustomerRefund : MessagingConstants.AddCustomerRefund, responseCustomerRefund?.Model);
                            // The page stays open on the saved refund, now treated as an edit.
                            PageTitle = "Edit Customer Refund";
                            var date = CustomerRefund.Date;
                            // The server model replaces the local one, but the locally entered
                            // date is put back on it.
                            CustomerRefund = responseCustomerRefund.Model;
                            CustomerRefund.Date = date;
                            _dialogService.ShowToast("Record has been saved successfully");
                            CustomerRefund.CustomerRefundDetails = CustomerRefund.CustomerRefundDetails ?? new ObservableCollection<CustomerRefundDetail>();

                            var accountResult = await _accountService.GetCashBankAccounts();
                            var accountList = accountResult?.ModelList;

                            CustomerRefund.CustomerRefundDetails = CustomerRefund.CustomerRefundDetails ?? new ObservableCollection<CustomerRefundDetail>();
                            // Runs once per line and does the same recomputation each time; with
                            // no lines the loop body is skipped, and the calls after the loop
                            // still set the totals.
                            foreach (var customerRefundDetail in CustomerRefund.CustomerRefundDetails)
                            {
                                CustomerRefundDetailButtonBorderColor = CustomerRefund.CustomerRefundDetails.Any() ? "#4cc4ff" : "Red";
                                CalculateTotalAmount();
                            }
                                
                            // Rebuilds the rate message for the reloaded refund, which the server
                            // model may not carry.
                            CustomerRefund.ExchangeRateMessage = string.Format("1 {0} = {1} {2}", CustomerRefund.Currency?.Code, Math.Round(CustomerRefund.ExchangeRate, 2), CurrencyCode);

                            CalculateTotalAmount();
                            ShowActionButtons();
                            break;
                        case "SaveAndApprove":
                            // These base flags are reset after an approval.
                            AllowOutOfStock = false;
                            AllowCreditLimit = false;
                            IsBusy = false;
                            MessagingCenter.Send(this, CustomerRefund.Id > 0 ? MessagingConstants.UpdateCustomerRefund : MessagingConstants.AddCustomerRefund, responseCustomerRefund?.Model);
                            CustomerRefund.Status = responseCustomerRefund.Model.Status;

                            await _navigationService.NavigateBackAsync();
                            break;
                        // Revise uses a literal message name rather than a MessagingConstants
                        // value, so subscribers must match "ReviseCustomerRefund" exactly.
                        case "Revise":
                            MessagingCenter.Send(this, "ReviseCustomerRefund", responseCustomerRefund?.Model);
                            CustomerRefund.Status = responseCustomerRefund.Model.Status;
                            await _navigationService.NavigateBackAsync();
                            break;
                    }
                    dialog.Hide();
                }
                else
                {
                    // The save failed, so each line's Account object, cleared before sending, is
                    // looked up again by AccountId in the cash/bank account list. Lines without a
                    // positive AccountId keep a null Account.
                    var accountResult = await _accountService.GetCashBankAccounts();
                    var accountList = accountResult?.ModelList;

                    foreach (var item in CustomerRefund.CustomerRefundDetails)
                    {
                        if (item.AccountId != null)
                        {
                            if ((item.AccountId) > 0)
                            {
                                item.Account = accountList.SingleOrDefault(x => x.Id == item.AccountId);  // Account should be assigned if it was assigned before response
                            }
                        }
                    }

                    dialog.Hide();
                    IsBusy = false;
                    // ResponseError is preferred; otherwise Errors are joined with commas, for
                    // example ["Date required", "Amount invalid"] becomes "Date required,Amount
                    // invalid".
                    if (responseCustomerRefund.ResponseError != null || responseCustomerRefund.Errors != null)
                        _dialogService.ShowToast(responseCustomerRefund.ResponseError == null ? string.Join(",", responseCustomerRefund.Errors?.ToList()) : responseCustomerRefund.ResponseError);
                }
                responseCustomerRefund = null;

            }
            else
            {
                CustomerRefundDetailButtonBorderColor = CustomerRefund.CustomerRefundDetails.Any() ? "#4cc4ff" : "Red";
                dialog.Hide();
                IsBusy = false;
            }
        }
        /// <summary>
        /// Returns true only when there is at least one line and every line passes. Each line's red
        /// border and error flag are reset first and set again only if it fails. For example, with
        /// two lines where only the second, a cheque, fails, the first stays transparent, the
        /// second turns red and the result is false.
        /// </summary>
        private bool ValidateRefundDetails()
        {
            var refundDetailsValid = false;
            var allDetailsValid = CustomerRefund.CustomerRefundDetails.Any();
            foreach (var customerRefundDetail in CustomerRefund.CustomerRefundDetails)
            {
                customerRefundDetail.BorderColor = "Transparent";
                customerRefundDetail.DisplayError = false;
                // The payment mode decides which ValidateProperties overload runs and which
                // properties it names; modes not listed get the plain call.
                switch (customerRefundDetail.PaymentMode)
                {
                    case PaymentModes.Cash:
                    case PaymentModes.DirectDeposit:
                    case PaymentModes.CreditCard:
                    {
                        refundDetailsValid = customerRefundDetail.ValidateProperties<CustomerPaymentDetail>(
                            a => a.InstrumentNumber,
                            a => a.InstrumentDate);
                            
                        break;
                    }
                    case PaymentModes.Cheque:
                    case PaymentModes.Draft:
                    {
                        refundDetailsValid = customerRefundDetail.ValidateProperties<CustomerPaymentDetail>(
                            a => a.AccountId
                        );
                        break;
                    }
                    default:
                    {
                        refundDetailsValid = customerRefundDetail.ValidateProperties();
                        break;
                    }
                } 

                if (!refundDetailsValid)
                {
                    allDetailsValid = false;
                    customerRefundDetail.BorderColor = "Red";
                    customerRefundDetail.DisplayError = true;
                }
            }
            return allDetailsValid;
        }

        /// <summary>
        /// Revise an Customer Refund 
        /// </summary>
        async void OnOpenReviseCustomerRefund()
        {
            IProgressDialog dialog = _dialogService.Loading("Loading");
            await Task.Delay(1000);
            dialog.Show();
            IsBusy = false;
            PageTitle = "Revise Customer Refund";
            IsEnabled = true;
            ShowAfterApprovedButton = false;
            ShowCopyPrintButton = false;
            ShowReviseButton = true;
            dialog.Hide();
        }

        /// <summary>
        /// Mark as approved from readonly screen
        /// </summary>
        void OnMarkAsApproved()
        {
            OnSave("SaveAndApprove");
        }

        /// <summary>
        /// Sends only the refund Id to the server. On success the local status becomes Pending,
        /// listeners receive the updated refund under "MarkAsPendingCustomerRefund", and the page
        /// closes. On failure the service error is shown and the page stays open.
        /// </summary>
        async void OnMarkAsPending()
        {
            IProgressDialog dialog = _dialogService.Loading("Loading");
            dialog.Show();
            var responseModel = await _customerRefundService.MarkAsPendingCustomerRefund(CustomerRefund.Id);
            if (responseModel.StatusCode == System.Net.HttpStatusCode.Created || responseModel.StatusCode == System.Net.HttpStatusCode.OK)
            {
                IsBusy = false;
                CustomerRefund.Status = CustomerRefundStatus.Pending;
                MessagingCenter.Send(this, "MarkAsPendingCustomerRefund", CustomerRefund);
                await _navigationService.NavigateBackAsync();
                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
                if (responseModel.ResponseError != null || responseModel.Errors != null)
                {
                    _dialogService.ShowToast(responseModel.ResponseError == null ? string.Join(",", responseModel.Errors?.ToList()) : responseModel.ResponseError);
                }
            }
        }

        /// <summary>
        /// Mark as void.
        /// </summary>
        async void OnMarkAsVoid()
        {
            IProgressDialog dialog = _dialogService.Loading("Loading");
            dialog.Show();
            var responseModel = await _customerRefundService.MarkAsVoidCustomerRefund(CustomerRefund.Id);

            if (responseModel.StatusCode == System.Net.HttpStatusCode.Created || responseModel.StatusCode == System.Net.HttpStatusCode.OK)
            {
                IsBusy = false;
                CustomerRefund.Status = CustomerRefundStatus.Void;
                MessagingCenter.Send(this, "MarkAsVoidCustomerRefund", CustomerRefund);
                await _navigationService.NavigateBackAsync();
                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
                if (responseModel.ResponseError != null || responseModel.Errors != null)
                {
                    _dialogService.ShowToast(responseModel.ResponseError == null ? string.Join(",", responseModel.Errors?.ToList()) : responseModel.ResponseError);
                }
            }
        }

        /// <summary>
        /// required to be public, called by the global initializer
        /// </summary>
        /// <param name="data"></param>
        public override async Task InitializeAsync(object data)
        {
            var dialog = _dialogService.Loading("Loading");
            try
            {
                PageTitle = "Add Customer Refund";
                Height = 0;
                var responseModel = await _customerService.GetAllCustomers(null);
                CustomerList = responseModel == null ? null : responseModel.ModelList.ToObservableCollection();

                if (MasterGroupEnable)
                {
                    var masterGroupResult = await _masterGroupService.GetAllMasterGroup();
                    MasterGroupsList = masterGroupResult?.ModelList;
                }

                // Editing starts enabled; a loaded refund at Pending or later turns it off again
                // below.
                IsEnabled = true;
                IsCustomerEnabled = true;

                var currencyResult = await _currencyService.GetAllCurrency();
                CurrencyList = currencyResult?.ModelList;

                var seriesRresult = await _customerRefundService.GetSeries();
                SeriesList = seriesRresult?.ModelList;

                if (data != null)
                {
                    PageTitle = "Edit Customer Refund";
                    // The full record is fetched again by the passed refund's Id; the passed refund
                    // is kept when the server returns none.
                    var responseModelGetById = await _customerRefundService.GetCustomerRefund(((CustomerRefund)data).Id);
                    CustomerRefund = responseModelGetById?.Model ?? (CustomerRefund)data;

                    // The refund's own customer is added when the customer load did not return it,
                    // so the selection below can find it. This reads CustomerRefund.Customer, so
                    // the loaded refund must carry it.
                    if (!CustomerList.Any(a => a.Id == CustomerRefund?.CustomerId))
                    {
                        CustomerList.Add(new Customer
                        {
                            Id = (int)CustomerRefund?.CustomerId,
                            CurrencySymbol = CustomerRefund.Customer.Currency?.Symbol,
                            Name = CustomerRefund.Customer.Name,
                            CurrencyCode = CustomerRefund.Customer.Currency?.Code,
                            Currency = CustomerRefund.Currency,
                            CurrencyId = CustomerRefund.CurrencyId
                        });
                    }


                    if (CustomerRefund.Status > CustomerRefundStatus.Draft)
                    {
                        PageTitle = "Customer Refund";
                    }
                    // From Pending onward the lines and the customer are locked: deleting and
                    // opening lines is refused while IsEnabled is false.
                    if (CustomerRefund.Status >= CustomerRefundStatus.Pending)
                    {
                        IsEnabled = false;
                        IsCustomerEnabled = false;
                    }

                    // Selecting the refund's own customer keeps its lines. The setter also
                    // replaces CustomerRefund.CurrencyId with the customer's currency, or with the
                    // company currency when none is found, and recomputes ShowExchangeRate.
                    SelectedCustomer = CustomerList?.FirstOrDefault(a => a.Id == CustomerRefund?.CustomerId);
                    if (CustomerRefund?.CurrencyId != null)
                    {
                        // By this point the customer setter has already written its currency into
                        // CustomerRefund.CurrencyId, so this lookup uses that value.
                        SelectedCurrency = CurrencyList?.Find(a => a.Id == CustomerRefund?.CurrencyId);
                    }
                    if (MasterGroupEnable && CustomerRefund?.MasterGroupId != null)
                    {
                        SelectedMasterGroup = MasterGroupsList.Find(a => a.Id == CustomerRefund?.MasterGroupId);
                    }
                    // The stored TotalAmount is treated as the foreign-currency amount and
                    // converted once; for example, 100 at a rate of 3.5 gives a foreign total of
                    // 100 and a TotalAmount of 350.
                    if (ShowExchangeRate)
                    {
                        CustomerRefund.TotalAmountInForgienCurrency = CustomerRefund.TotalAmount;
                        CustomerRefund.TotalAmount = CustomerRefund.TotalAmountInForgienCurrency * CustomerRefund.ExchangeRate;
                    }
                    Height = SetHieghtRequest(CustomerRefund.Attachments?.Count ?? 0);
                }
                else
                {
                    // A new refund only needs its default currency set; no customer is selected
                    // yet.
                    RefreshData();
                }
                // Guarantees a line collection on both paths, so later code can enumerate it
                // without null checks.
                CustomerRefund.CustomerRefundDetails = CustomerRefund?.CustomerRefundDetails ?? new ObservableCollection<CustomerRefundDetail>();

            }
            finally
            {
                dialog.Hide();
            }
        }

        /// <summary>
        /// Falls back to the company currency when none is set. When multi-currency is disabled,
        /// the refund is forced to the base CurrencyId. For example, with multi-currency off and a
        /// base CurrencyId of 2, the refund ends in currency 2 even if it held another. CurrencyId
        /// is assigned directly after the lookup, so it is set even when CurrencyList has no match.
        /// </summary>
        private void RefreshData()
        {
            CustomerRefund.CurrencyId = CustomerRefund.CurrencyId == 0 ? _settingsService.CurrencyIdSetting : CustomerRefund.CurrencyId;
            SelectedCurrency = CurrencyList?.Find(a => a.Id == CustomerRefund?.CurrencyId);

            if (!MultiCurrencyEnable)
            {
                SelectedCurrency = CurrencyList?.Find(a => a.Id == CurrencyId);
                CustomerRefund.CurrencyId = CurrencyId;
            }
            CustomerRefund.CustomerRefundDetails = CustomerRefund.CustomerRefundDetails ?? new ObservableCollection<CustomerRefundDetail>();
        }

        /// <summary>
        /// Sends a GET to "/api/{company}/attachments/doc/{id}", without a branch segment, through
        /// the base client. The returned task is not awaited, so the method returns before the
        /// request completes.
        /// </summary>
        private void GetImageStream(Attachment item)
        {
            var uri = new Uri("/api/" + _settingsService.ActiveCompanySetting + "/attachments/doc/" + item.Id.ToString(), UriKind.Relative);

            var requestMessage = new HttpRequestMessage(HttpMethod.Get, uri);
            client.SendAsync(requestMessage);
        }

        /// <summary>
        /// "Take Photo" goes to the camera flow and "Upload Photo" to the gallery flow; Cancel or
        /// dismissing the sheet matches no case and does nothing.
        /// </summary>
        async void OnTakeAttachment(object obj)
        {
            string action = await Application.Current.MainPage.DisplayActionSheet("Attachments",
                        "Cancel", null, "Take Photo", "Upload Photo");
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
        /// obj is forwarded unchanged; both targets cast it with "as Attachment" and ignore
        /// anything that is not an Attachment.
        /// </summary>
        async void OnAttachmentOptions(object obj)
        {
            string action = await Application.Current.MainPage.DisplayActionSheet("Attachments",
                        "Cancel", null, "Download", "Delete");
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
