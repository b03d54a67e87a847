/*
 * Drives a page for creating, editing, approving, revising and voiding one expense, holding the
 * Expense being edited plus the lookup lists (cash and bank accounts, contacts, currencies, master
 * groups, series) that its pickers bind to. InitializeAsync loads the lookups first and then
 * either fetches the expense passed in or prepares the new one made in the constructor; after
 * that, the Selected* setters copy each picked item's id and object onto Expense. Detail lines
 * come back from the detail page through a MessagingCenter subscription matched by GUID, and line,
 * account and load changes rerun CalculateTotalAmount. The save, approve, revise, status and
 * attachment handlers each call a service, then usually announce the result through
 * MessagingCenter and navigate back. ShowActionButtons and OnDisplayActionSheetCommand make their
 * choices from the same Expense.Id and Status tests in the same order, so a change to one needs
 * the same change in the other.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Linq;
using System.Windows.Input;
using System.Threading.Tasks;
using Refit;
using Xamarin.Forms;
using Plugin.Media.Abstractions;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.XForms.ComboBox;
using Acr.UserDialogs;

using LorroTix.Models;
using LorroTix.Services;
using LorroTix.Enumerations;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using LorroTix.Extensions;
using System.IO;
using SelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace LorroTix.ViewModels
{
    /// <summary>
    /// Page state lives in Expense; the Selected* properties mirror picker choices onto it, and the
    /// Show* flags set by ShowActionButtons decide which buttons appear.
    /// </summary>
    class ExpensePostViewModel : ViewModelBase
    {
        /// <summary>
        /// Injected services, each assigned once in the constructor after the MessagingCenter
        /// subscription is registered.
        /// </summary>
        private readonly IExpenseService _expenseService;
        private readonly IContactService _contactService;
        private readonly IMasterGroupService _masterGroupService;
        private readonly IAccountService _accountService;
        private readonly ICurrencyService _currencyService;
        private readonly IAttachmentService _mediaAttachmentService;
        private readonly ICustomerService _customerService;

        private Expense _expense;
        /// <summary>
        /// Index of the detail row last swiped, written by OnSwipe; -1 means no row, and
        /// OnDeleteExpenseDetail reads it to pick the row to remove.
        /// </summary>
        public int ItemIndex { get; set; }

        /// <summary>
        /// Setting Expense reruns ShowActionButtons so the buttons match the new record's Id and
        /// Status; that method reads Expense.Id without a null check, so the value assigned must
        /// not be null.
        /// </summary>
        public Expense Expense
        {
            get => _expense;
            set
            {
                SetProperty(ref _expense, value);
                ShowActionButtons();
            }
        }

        /// <summary>
        /// Picks one of five button layouts from Id and Status, tested in order so each branch only
        /// sees what earlier ones let through. Example: an unsaved expense (Id 0) falls to the last
        /// branch and shows only Save; Id 7 with Status Pending fails the first test (not above
        /// Pending) and the second (not Void), and lands in the third, showing Options, Save and
        /// Copy/Print.
        /// </summary>
        private void ShowActionButtons()
        {
            // Saved and strictly between Pending and Void in enum order: editing buttons are
            // hidden and the post-approval and copy/print buttons appear.
            if (this.Expense.Id > 0 && this.Expense.Status > ExpenseStatus.Pending && this.Expense.Status < ExpenseStatus.Void)
            {
                this.ShowOptionButton = false;
                this.ShowSaveButton = false;
                this.ShowReviseButton = false;
                ShowAfterApprovedButton = true;
                this.ShowCopyPrintButton = true;
                this.ShowPendingOptionButton = false;
            }
            else if (this.Expense.Id > 0 && this.Expense?.Status == ExpenseStatus.Void)
            {
                this.ShowOptionButton = false;
                this.ShowSaveButton = false;
                this.ShowReviseButton = false;
                ShowAfterApprovedButton = false;
                this.ShowCopyPrintButton = true;
                this.ShowPendingOptionButton = false;
            }
            else if (this.Expense.Id > 0 && this.Expense.Status >= ExpenseStatus.Pending)
            {
                this.ShowOptionButton = true;
                this.ShowSaveButton = true;
                this.ShowReviseButton = false;
                ShowAfterApprovedButton = false;
                this.ShowCopyPrintButton = true;
                this.ShowPendingOptionButton = false;
            }
            else if (this.Expense.Id > 0)
            {
                this.ShowSaveButton = true;
                this.ShowReviseButton = false;
                this.ShowPendingOptionButton = true;
                this.ShowOptionButton = true;
                ShowAfterApprovedButton = false;
                this.ShowCopyPrintButton = true;
            }
            else
            {
                this.ShowOptionButton = false;
                this.ShowSaveButton = true;
                this.ShowReviseButton = false;
                this.ShowAfterApprovedButton = false;
                this.ShowCopyPrintButton = false;
                this.ShowPendingOptionButton = false;
            }

        }

        /// <summary>
        /// True when the expense's currency differs from the settings currency;
        /// CalculateTotalAmount reads the backing field to decide whether to convert the net
        /// amount, and the save handlers force ExchangeRate to 1 when it is false.
        /// </summary>
        private bool showExchangeRate;
        public bool ShowExchangeRate
        {
            get => showExchangeRate;
            set => SetProperty(ref showExchangeRate, value);
        }

        /// <summary>
        /// Border colour of the detail-list button; the save handlers and the detail-line handler
        /// set it to red when the expense has no lines and to the other colour when it has any.
        /// </summary>
        private string expenseDetailButtonBorderColor;
        public string ExpenseDetailButtonBorderColor
        {
            get => expenseDetailButtonBorderColor;
            set => SetProperty(ref expenseDetailButtonBorderColor, value);
        }

        /// <summary>
        /// Cash and bank accounts from InitializeAsync; null when the service gave no response.
        /// </summary>
        private List<Models.Account> accountList;
        public List<Models.Account> AccountList
        {
            get => accountList;
            set => SetProperty(ref accountList, value);
        }

        private Models.Account selectedAccount;
        public Models.Account SelectedAccount
        {
            get => selectedAccount;
            // Picking an account sets the expense's account, currency, exchange-rate flag and
            // totals. Example: with settings currency 1, an account in currency 3 turns
            // ShowExchangeRate on; an account in currency 1, or one whose currency is not in
            // CurrencyList (falling back to 1), turns it off.
            set
            {
                SetProperty(ref selectedAccount, value);
                // A null pick only clears Expense.Account; AccountId, currency and totals keep
                // their values.
                if (selectedAccount != null)
                {
                    // The wipe runs only on a real change: AccountId 0 (a first pick) or the same
                    // id keeps the lines. The Attachments null test also gates it, so an expense
                    // with no attachment list keeps its lines and amounts even when the account
                    // changes.
                    if (Expense.AccountId > 0 && Expense.AccountId != selectedAccount.Id && Expense.Attachments != null)
                    {
                        Expense.ExpenseDetails.Clear();
                        Expense.Attachments.Clear();
                        Expense.GrossAmount = 0;
                        Expense.TaxAmount = 0;
                        Expense.NetAmount = 0;
                        Expense.NetInForgienCurrency = 0;
                    }
                    this.Expense.AccountId = this.selectedAccount?.Id ?? 0;
                    this.Expense.Account = this.selectedAccount;
                    // The SelectedCurrency setter already writes CurrencyId and Currency; the next
                    // line writes the same id again, or the settings id when no currency matched.
                    this.SelectedCurrency = this.CurrencyList?.Find(a => a.Id == this.selectedAccount?.CurrencyId);
                    this.Expense.CurrencyId = this.SelectedCurrency?.Id ?? this._settingsService.CurrencyIdSetting;
                    // CurrencyId 0 or the settings currency means no conversion; any other id
                    // turns the exchange-rate row on.
                    ShowExchangeRate = this.Expense.CurrencyId == 0 || this._settingsService.CurrencyIdSetting == this.Expense.CurrencyId ? false : true;
                    // Uses the rate as it stands, rounded to two places only for display, e.g.
                    // 3.6781 shows as 3.68.
                    this.Expense.ExchangeRateMessage = $"1 {this.Expense.Currency?.Code} = {decimal.Round(this.Expense.ExchangeRate, 2)} {this.CurrencyCode}";
                    // Totals rerun here because ShowExchangeRate may have just flipped, which
                    // decides whether NetAmount is converted.
                    CalculateTotalAmount();
                }
                else this.Expense.Account = null;
            }
        }

        /// <summary>
        /// Contacts wrapped in an ObservableCollection in InitializeAsync; null when the service
        /// gave no response.
        /// </summary>
        private ObservableCollection<Models.Contact> contactList;
        public ObservableCollection<Models.Contact> ContactList
        {
            get => contactList;
            set => SetProperty(ref contactList, value);
        }

        private Models.Contact selectedContact;
        public Models.Contact SelectedContact
        {
            get => selectedContact;
            // ContactId takes the nullable id, so clearing the picker stores null rather than 0.
            set
            {
                SetProperty(ref selectedContact, value);
                this.Expense.ContactId = this.selectedContact?.Id;
                this.Expense.Contact = this.selectedContact;
            }
        }

        private List<Models.Currency> currencyList;
        public List<Models.Currency> CurrencyList
        {
            get => currencyList;
            set => SetProperty(ref currencyList, value);
        }

        private Models.Currency selectedCurrency;
        /// <summary>
        /// CurrencyList is a List, so the Find calls elsewhere can search it directly.
        /// </summary>
        public Models.Currency SelectedCurrency
        {
            get => selectedCurrency;
            set
            {
                SetProperty(ref selectedCurrency, value);
                // A null currency falls back to the settings currency id, while Currency itself
                // becomes null.
                this.Expense.CurrencyId = this.selectedCurrency?.Id ?? this._settingsService.CurrencyIdSetting;
                this.Expense.Currency = this.selectedCurrency;
            }
        }

        private List<Models.MasterGroup> masterGroupsList;
        public List<Models.MasterGroup> MasterGroupsList
        {
            get => masterGroupsList;
            set => SetProperty(ref masterGroupsList, value);
        }

        private Models.MasterGroup selectedMasterGroup;
        /// <summary>
        /// A null pick stores a null MasterGroupId, which the save handlers reject when master
        /// groups are enabled and required.
        /// </summary>
        public Models.MasterGroup SelectedMasterGroup
        {
            get => selectedMasterGroup;
            set
            {
                SetProperty(ref selectedMasterGroup, value);
                this.Expense.MasterGroupId = this.selectedMasterGroup?.Id;
                this.Expense.MasterGroup = this.selectedMasterGroup;
            }
        }

        private List<string> seriesList;
        public List<string> SeriesList
        {
            get => seriesList;
            set => SetProperty(ref seriesList, value);
        }

        private string selectedSeries;
        /// <summary>
        /// Series is a plain string; the change command sets it to null when the picker text is
        /// emptied.
        /// </summary>
        public string SelectedSeries
        {
            get => selectedSeries;
            set
            {
                SetProperty(ref selectedSeries, value);
                this.Expense.Series = this.selectedSeries;
            }
        }

        /// <summary>
        /// Platform downloader resolved once per view model; OnDownload attaches OnFileDownloaded
        /// to it for each download.
        /// </summary>
        private IDownloader downloader = DependencyService.Get<IDownloader>();

        /// <summary>
        /// Seeds an unsaved expense dated today in the settings currency at rate 1, then listens
        /// for detail lines saved on the detail page.
        /// </summary>
        public ExpensePostViewModel(
           IConnectionService connectionService,
           INavigationService navigationService,
           IDialogService dialogService,
           ISettingsService settingService,
           IExpenseService expenseService,
           IContactService contactService,
           IMasterGroupService masterGroupService,
           IAccountService accountService,
           ICurrencyService currencyService,
           IAttachmentService mediaAttachmentService,
           ICustomerService customerService)
            : base(connectionService, navigationService, dialogService, settingService)
        {

            this.Expense = new Expense()
            {
                Date = DateTime.Now.Date,
                CurrencyCode = this._settingsService.CurrencyCodeSetting,
                ExchangeRate = 1
            };
            // Makes sure a detail list exists, since the message handler and CalculateTotalAmount
            // use it without null checks.
            this.Expense.ExpenseDetails = this.Expense.ExpenseDetails ?? new ObservableCollection<ExpenseDetail>();
            // Unsubscribing first means this instance holds at most one handler for the message,
            // so a returned line is not added twice.
            MessagingCenter.Unsubscribe<ExpenseDetailPostViewModel, ExpenseDetail>(this, Constants.MessagingConstants.UpdateExpenseDetailList);
            // An incoming line replaces any existing line with the same ExpenseDetialGUID, so an
            // edited line is updated rather than duplicated; a new GUID just appends. Either way
            // the line is added at the end, so an edited line moves to the bottom of the list.
            MessagingCenter.Subscribe<ExpenseDetailPostViewModel, ExpenseDetail>(this, Constants.MessagingConstants.UpdateExpenseDetailList, async (sender, arg) =>
            {
                await Task.Delay(1000);
                // Find is a List method, so the observable collection is copied to a list before
                // the search.
                var oldItem = this.Expense.ExpenseDetails.ToList()?.Find(a => a.ExpenseDetialGUID == arg.ExpenseDetialGUID);
                if (oldItem != null)
                    this.Expense.ExpenseDetails.Remove(oldItem);
                if (arg == null)
                    await Task.Delay(1000);
                this.Expense.ExpenseDetails.Add(arg);
                // After an add the list has at least one line, so this takes the non-red colour.
                ExpenseDetailButtonBorderColor = this.Expense.ExpenseDetails.Any() ? "#4cc4ff" : "Red";
                this.CalculateTotalAmount();
            });
            
            _expenseService = expenseService;
            _contactService = contactService;
            _masterGroupService = masterGroupService;
            _accountService = accountService;
            _currencyService = currencyService;
            _mediaAttachmentService = mediaAttachmentService;
            _customerService = customerService;
        }

        /// <summary>
        /// Rebuilds all four totals from the lines. A tax line with TaxId above 0 gets Rate / 100 ×
        /// line gross, a line's tax is the sum of its tax lines, the expense tax is the sum of line
        /// taxes, and net is gross plus tax. Example: one line with gross 200 and one 5% tax gives
        /// tax 10 and net 210; with ShowExchangeRate on and rate 3.75, 210 moves to
        /// NetInForgienCurrency and NetAmount becomes 787.5.
        /// </summary>
        private void CalculateTotalAmount()
        {
            // Zeroed first because gross is accumulated with +=; without it each call would add
            // onto the previous total.
            this.Expense.GrossAmount = 0;
            this.Expense.NetAmount = 0;
            this.Expense.NetInForgienCurrency = 0;
            this.Expense.TaxAmount = 0;
            foreach (var item in this.Expense.ExpenseDetails)
            {
                // A line with no tax list keeps whatever TaxAmount it already carries, and that
                // value still counts in the expense tax sum.
                if (item.Taxes != null)
                {
                    foreach (var t in item.Taxes)
                    {
                        // TaxRate is copied from the linked Tax and becomes null when the tax line
                        // has no Tax object.
                        t.TaxRate = t?.Tax?.Rate;
                        // Only tax lines with a positive TaxId are recomputed; others keep their
                        // stored amount, which still counts in the sum. A null line gross counts
                        // as 0.
                        if (t.TaxId > 0)
                        {
                            t.TaxAmount = ((t.Tax.Rate / 100m) * (item.GrossAmount ?? 0m));

                        }
                    }
                    // A null tax amount counts as 0 in the line's total.
                    item.TaxAmount = item.Taxes.Sum(t => t.TaxAmount ?? 0m);
                }
                this.Expense.GrossAmount += item.GrossAmount ?? 0;
                // Sums over all lines, not just the current one, so after the last pass it holds
                // the full tax; with no lines the loop never runs and tax stays 0.
                this.Expense.TaxAmount = this.Expense.ExpenseDetails.Sum(t => t.TaxAmount);
            }
            // Net in the expense's own currency at this point; the block below converts it when
            // the exchange-rate row is shown.
            this.Expense.NetAmount = this.Expense.GrossAmount + this.Expense.TaxAmount;
            // Reads the backing field, so it follows the last value set on ShowExchangeRate.
            if (showExchangeRate)
            {
                this.Expense.NetInForgienCurrency = this.Expense.NetAmount;
                this.Expense.NetAmount = this.Expense.NetInForgienCurrency * this.Expense.ExchangeRate;
            }
        }

        /// <summary>
        /// Each getter builds a new Command on every read, with no CanExecute test; commands taking
        /// object pass the command parameter along, which the approve, save-and-approve and revise
        /// paths cast to SfPopupLayout for the negative-balance popup.
        /// </summary>
        public ICommand SaveCommand => new Command(OnSaveExpense);

        public ICommand SaveAndNewCommand => new Command(OnSaveAndNewExpense);

        public ICommand SaveAndContinueCommand => new Command(OnSaveAndContinueExpense);

        public ICommand SaveAndApproveCommand => new Command<object>(OnSaveAndApproveExpense);

        public ICommand ReviseCommand => new Command<object>(OnReviseExpense);

        public ICommand OpenReviseCommand => new Command(OnOpenReviseExpense);

        public ICommand MarkAsPendingCommand => new Command(OnMarkAsPending);

        public ICommand MarkAsApprovedCommand => new Command<object>(OnMarkAsApproved);

        public ICommand MarkAsVoidCommand => new Command(OnMarkAsVoid);

        public ICommand CancelCommand => new Command(OnCancelExpense);

        public ICommand CopyExpenseCommand => new Command(OnCopyExpense);

        public ICommand PDFCommand => new Command(OnPDFExpense);

        public ICommand SendCommand => new Command(OnSendExpense);

        public ICommand TakeCommand => new Command(OnPictureTake);

        public ICommand TakeAttachment => new Command<object>(OnTakeAttachment);

        public ICommand AttachmentOptions => new Command<object>(OnAttachmentOptions);

        public ICommand PickCommand => new Command<object>(OnPicturePick);

        public ICommand DeleteAttachmentCommand => new Command<object>(OnDeleteAttachment);

        public ICommand DownloadCommand => new Command<object>(OnDownload);

        /// <summary>
        /// Fires on list taps; OnExpenseDetail acts only on record rows or a null argument.
        /// </summary>
        public ICommand ExpenseDetailCommand => new Command<ItemTappedEventArgs>(OnExpenseDetail);

        public ICommand SwipeCommand => new Command<SwipingEventArgs>(OnSwipe);

        /// <summary>
        /// Change commands act only when the picker text is emptied, clearing the matching
        /// selection.
        /// </summary>
        public ICommand ContactChangeCommand => new Command<SelectionChangedEventArgs>(OnContactChange);
        public ICommand SeriesChangeCommand => new Command<SelectionChangedEventArgs>(OnSeriesChange);
        public ICommand MasterGroupChangeCommand => new Command<SelectionChangedEventArgs>(OnMasterGroupChange);
        public ICommand DeleteCommand => new Command<object>(OnDeleteExpenseDetail);
        public ICommand DisplayActionSheetCommand => new Command<object>(OnDisplayActionSheetCommand);

        /// <summary>
        /// Builds the Options menu from the same state tests as ShowActionButtons, in the same
        /// order, and routes the chosen label to its handler. In revise mode (ShowReviseButton, set
        /// by OnOpenReviseExpense) only Revise is offered, and it submits the revision. Any result
        /// that matches no case, such as a dismissed sheet, does nothing.
        /// </summary>
        private async void OnDisplayActionSheetCommand(object obj)
        {
            if (this.ShowReviseButton)
            {
                var result = await App.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Revise");
                switch (result)
                {
                    case "Cancel":
                        break;
                    case "Revise":
                        OnReviseExpense(obj);
                        break;
                }
            }
            else
            {
                // Approved range: Revise here only opens revise mode through OnOpenReviseExpense;
                // the submit comes later from the revise-mode menu above.
                if (this.Expense.Id > 0 && this.Expense.Status > ExpenseStatus.Pending && this.Expense.Status < ExpenseStatus.Void)
                {
                    var result = await App.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Revise", "Void", "Copy", "Download PDF", "Send");
                    switch (result)
                    {
                        case "Cancel":
                            break;
                        case "Revise":
                            OnOpenReviseExpense();
                            break;
                        case "Void":
                            OnMarkAsVoid();
                            break;
                        case "Copy":
                            OnCopyExpense();
                            break;
                        case "Download PDF":
                            OnPDFExpense();
                            break;
                        case "Send":
                            OnSendExpense();
                            break;
                    }
                }
                else if (this.Expense.Id > 0 && this.Expense?.Status == ExpenseStatus.Void)
                {
                    var result = await App.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Copy", "Download PDF", "Send");
                    switch (result)
                    {
                        case "Cancel":
                            break;
                        case "Copy":
                            OnCopyExpense();
                            break;
                        case "Download PDF":
                            OnPDFExpense();
                            break;
                        case "Send":
                            OnSendExpense();
                            break;
                    }
                }
                else if (this.Expense.Id > 0 && this.Expense.Status >= ExpenseStatus.Pending)
                {
                    var result = await App.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close", "Save And New", "Save And Continue Edit", "Save And Approve", "Approve", "Copy", "Download PDF", "Send");
                    switch (result)
                    {
                        case "Cancel":
                            break;
                        case "Save And Close":
                            OnSaveExpense();
                            break;
                        case "Save And New":
                            OnSaveAndNewExpense();
                            break;
                        case "Save And Continue Edit":
                            OnSaveAndContinueExpense();
                            break;
                        case "Save And Approve":
                            OnSaveAndApproveExpense(obj);
                            break;
                        case "Approve":
                            OnMarkAsApproved(obj);
                            break;
                        case "Copy":
                            OnCopyExpense();
                            break;
                        case "Download PDF":
                            OnPDFExpense();
                            break;
                        case "Send":
                            OnSendExpense();
                            break;
                    }
                }
                else if (this.Expense.Id > 0)
                {
                    var result = await App.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close", "Save And New", "Save And Continue Edit", "Save And Approve", "Pending", "Approve", "Copy", "Download PDF", "Send");
                    switch (result)
                    {
                        case "Cancel":
                            break;
                        case "Save And Close":
                            OnSaveExpense();
                            break;
                        case "Save And New":
                            OnSaveAndNewExpense();
                            break;
                        case "Save And Continue Edit":
                            OnSaveAndContinueExpense();
                            break;
                        case "Save And Approve":
                            OnSaveAndApproveExpense(obj);
                            break;
                        case "Pending":
                            OnMarkAsPending();
                            break;
                        case "Approve":
                            OnMarkAsApproved(obj);
                            break;
                        case "Copy":
                            OnCopyExpense();
                            break;
                        case "Download PDF":
                            OnPDFExpense();
                            break;
                        case "Send":
                            OnSendExpense();
                            break;
                    }
                }
                else
                {
                    var result = await App.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Save And Close", "Save And New", "Save And Continue Edit", "Save And Approve");
                    switch (result)
                    {
                        case "Cancel":
                            break;
                        case "Save And Close":
                            OnSaveExpense();
                            break;
                        case "Save And New":
                            OnSaveAndNewExpense();
                            break;
                        case "Save And Continue Edit":
                            OnSaveAndContinueExpense();
                            break;
                        case "Save And Approve":
                            OnSaveAndApproveExpense(obj);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the row picked by the last swipe and recomputes totals locally; nothing goes to
        /// the server until a save. When ItemIndex is -1 or the page is read-only, a toast naming
        /// the expense status is shown instead.
        /// </summary>
        private async void OnDeleteExpenseDetail(object obj)
        {
            // IsEnabled is false for records at Approved or later (set in InitializeAsync), which
            // blocks deletion there.
            if (this.ItemIndex != -1 && this.IsEnabled)
            {
                var expenseDetail = Expense.ExpenseDetails[this.ItemIndex];
                if (expenseDetail != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        this.Expense.ExpenseDetails.Remove(expenseDetail);
                        CalculateTotalAmount();
                        _dialogService.ShowToast("Record deleted.");
                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }
            else
            {
                _dialogService.ShowToast("Expense detail can not be deleted in " + EnumHelper.GetDescription(this.Expense.Status) + " transactions");
            }
        }

        /// <summary>
        /// Records which row is being swiped so the delete command, which receives no row, knows
        /// what to remove; a null event resets the index to -1.
        /// </summary>
        private async void OnSwipe(SwipingEventArgs e)
        {
            if (e != null)
                this.ItemIndex = e.ItemIndex;
            else
                this.ItemIndex = -1;
        }

        public ICommand PayFromChangeCommand => new Command<SelectionChangedEventArgs>(OnPayFromChange);
        /// <summary>
        /// Only an empty picker value is handled: it clears the account, which only nulls
        /// Expense.Account. Non-empty values do nothing here.
        /// </summary>
        private void OnPayFromChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
                this.SelectedAccount = null;
        }

        /// <summary>
        /// Empty text clears the contact and so stores a null ContactId.
        /// </summary>
        private void OnContactChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
                this.SelectedContact = null;
        }

        /// <summary>
        /// Empty text clears the series and so stores a null Series.
        /// </summary>
        private void OnSeriesChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
                this.SelectedSeries = null;
        }

        /// <summary>
        /// Empty text clears the master group, which a required-group save then rejects.
        /// </summary>
        private void OnMasterGroupChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
                this.SelectedMasterGroup = null;
        }

        /// <summary>
        /// Navigates back without saving and without sending any MessagingCenter message.
        /// </summary>
        private async void OnCancelExpense()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                await _navigationService.NavigateBackAsync();
            }
        }

        /// <summary>
        /// Opens the detail page for a tapped record row, or for a new line when called with a null
        /// argument; taps whose ItemType is not Record are ignored, and read-only pages open
        /// nothing. The edited line comes back through the UpdateExpenseDetailList subscription set
        /// up in the constructor.
        /// </summary>
        private async void OnExpenseDetail(ItemTappedEventArgs expenseDetail)
        {
            if (expenseDetail == null || expenseDetail.ItemType.ToString() == "Record")
            {
                if (this.IsEnabled)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        dlg.Show();
                        IsBusy = true;
                        await _navigationService.NavigateToAsync<ExpenseDetailPostViewModel>(expenseDetail?.ItemData as ExpenseDetail);
                        IsBusy = false;
                        dlg.Hide();
                    }
                }
            }
        }

        /// <summary>
        /// Validates, then edits a stored expense or adds a new one, and navigates back on success.
        /// The lines are validated, the expense is validated with ExchangeRate left out unless the
        /// account has a currency code different from CurrencyCode, a master group is required when
        /// enabled and required, and at least one line must exist.
        /// </summary>
        private async void OnSaveExpense()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            // Cleared before validating so a marker from an earlier failure goes away once the
            // group is set.
            MasterGroupValidateToggle = false;
            var defaultValidations = false;
            // Run on its own rather than inside the final &&, so every line's error marker is
            // refreshed even when the expense check fails.
            defaultValidations = ValidateExpenseDetail();
            bool expenseIsValid = false;
            // Example: account code equal to CurrencyCode, or no account code, leaves ExchangeRate
            // out of validation; a different non-null code validates every property, ExchangeRate
            // included.
            if (CurrencyCode != this.Expense?.Account?.CurrencyCode)
            {
                if (this.Expense?.Account?.CurrencyCode != null)
                    expenseIsValid = this.Expense.ValidateProperties();
                else
                    expenseIsValid = this.Expense.ValidateProperties(a => a.ExchangeRate);
            }
            else
                expenseIsValid = this.Expense.ValidateProperties(a => a.ExchangeRate);

            // This returns before the line-count check, so a save missing a required group leaves
            // the detail-button border unchanged even with no lines.
            if (MasterGroupEnable && IsMasterGroupRequired)
            {
                if (this.Expense.MasterGroupId == null)
                {
                    MasterGroupValidateToggle = true;
                    dialog.Hide();
                    IsBusy = false;
                    return;
                }
            }
            // All three conditions must hold; an expense with no lines is rejected here even
            // though ValidateExpenseDetail passes an empty list.
            if (expenseIsValid && defaultValidations && this.Expense.ExpenseDetails.Any())
            {
                // With the exchange-rate row hidden, the rate sent is 1 whatever value the expense
                // held.
                this.Expense.ExchangeRate = !this.ShowExchangeRate ? 1 : this.Expense.ExchangeRate;
                ResponseModel<Expense> httpResult;
                // An Id above 0 means the expense is stored, so it is edited; otherwise it is
                // added.
                if (this.Expense.Id > 0)
                    httpResult = await _expenseService.EditExpense(this.Expense);
                else
                    httpResult = await _expenseService.AddExpense(this.Expense);

                // 201 and 200 are the only success codes; on any other, the server's error text or
                // joined error list is shown, and nothing is shown when both are null.
                if (httpResult.StatusCode == HttpStatusCode.Created || httpResult.StatusCode == HttpStatusCode.OK)
                {
                    IsBusy = false;
                    // The message name comes from the local Id, which stays 0 after an add, so
                    // listeners receive AddExpense together with the server's model.
                    MessagingCenter.Send(this, this.Expense.Id > 0 ? Constants.MessagingConstants.UpdateExpense : Constants.MessagingConstants.AddExpense, httpResult?.Model);
                    await _navigationService.NavigateBackAsync();
                    dialog.Hide();
                }
                else
                {
                    dialog.Hide();
                    IsBusy = false;
                    if (httpResult.ResponseError != null || httpResult.Errors != null)
                    {

                        // ResponseError is shown when present; otherwise Errors is joined with
                        // commas.
                        _dialogService.ShowToast(httpResult.ResponseError ?? string.Join(",", httpResult.Errors?.ToList()));
                    }
                }

            }
            else
            {
                // On failed validation the border turns red only when there are no lines; invalid
                // lines are already marked by ValidateExpenseDetail.
                ExpenseDetailButtonBorderColor = this.Expense.ExpenseDetails.Any() ? "#4cc4ff" : "Red";
                dialog.Hide();
                IsBusy = false;
            }

        }

        /// <summary>
        /// Marks each line: first reset to a transparent border with no error, then set to red with
        /// DisplayError when ValidateProperties fails. Returns true for an empty list, so the
        /// callers' separate Any() check is what rejects an expense with no lines.
        /// </summary>
        private bool ValidateExpenseDetail()
        {
            bool validated = true;
            foreach (var item in this.Expense.ExpenseDetails)
            {
                item.BorderColor = "Transparent";
                item.DisplayError = false;
                if (!item.ValidateProperties())
                {
                    item.BorderColor = "Red";
                    item.DisplayError = true;
                    validated = false;
                }
            }
            return validated;
        }

        /// <summary>
        /// Same validation and save as OnSaveExpense, but on success it stays on the page and
        /// resets it to a fresh unsaved expense.
        /// </summary>
        private async void OnSaveAndNewExpense()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            MasterGroupValidateToggle = false;
            var defaultValidations = false;
            defaultValidations = ValidateExpenseDetail();
            bool expenseIsValid = false;
            if (CurrencyCode != this.Expense?.Account?.CurrencyCode)
            {
                if (this.Expense?.Account?.CurrencyCode != null)
                    expenseIsValid = this.Expense.ValidateProperties();
                else
                    expenseIsValid = this.Expense.ValidateProperties(a => a.ExchangeRate);
            }
            else
                expenseIsValid = this.Expense.ValidateProperties(a => a.ExchangeRate);

            if (MasterGroupEnable && IsMasterGroupRequired)
            {
                if (this.Expense.MasterGroupId == null)
                {
                    MasterGroupValidateToggle = true;
                    dialog.Hide();
                    IsBusy = false;
                    return;
                }
            }
            if (expenseIsValid && defaultValidations && this.Expense.ExpenseDetails.Any())
            {
                this.Expense.ExchangeRate = !this.ShowExchangeRate ? 1 : this.Expense.ExchangeRate;
                ResponseModel<Expense> httpResult;
                if (this.Expense.Id > 0)
                    httpResult = await _expenseService.EditExpense(this.Expense);
                else
                    httpResult = await _expenseService.AddExpense(this.Expense);

                if (httpResult.StatusCode == HttpStatusCode.Created || httpResult.StatusCode == HttpStatusCode.OK)
                {
                    IsBusy = false;
                    MessagingCenter.Send(this, this.Expense.Id > 0 ? Constants.MessagingConstants.UpdateExpense : Constants.MessagingConstants.AddExpense, httpResult?.Model);
                    this.Expense.ExpenseDetails.Clear();
                    // Replacing Expense runs its setter, which switches the buttons to the unsaved
                    // layout.
                    this.Expense = new Expense()
                    {
                        Date = DateTime.Now.Date,
                        CurrencyCode = this._settingsService.CurrencyCodeSetting,
                        ExchangeRate = 1,
                        ExpenseDetails = new ObservableCollection<ExpenseDetail>()
                    };
                    // Cleared after Expense is replaced, so the setters write into the new
                    // expense: the account setter only nulls Account, and the others null their
                    // ids or series.
                    this.SelectedAccount = null;
                    this.SelectedMasterGroup = null;
                    this.SelectedContact = null;
                    this.SelectedSeries = null;
                    this.ShowExchangeRate = false;
                    // Reapplies the default currency to the new expense, forcing the CurrencyId
                    // property's currency when multi-currency is off.
                    RefreshData();
                    // The new expense has no attachments, so the attachment area gets zero height.
                    this.Height = 0;
                    ShowActionButtons();
                    dialog.Hide();
                }
                else
                {
                    dialog.Hide();
                    IsBusy = false;
                    if (httpResult.ResponseError != null || httpResult.Errors != null)
                    {

                        _dialogService.ShowToast(httpResult.ResponseError ?? string.Join(",", httpResult.Errors?.ToList()));

                    }
                }

            }
            else
            {
                ExpenseDetailButtonBorderColor = this.Expense.ExpenseDetails.Any() ? "#4cc4ff" : "Red";
                dialog.Hide();
                IsBusy = false;
            }

        }

        /// <summary>
        /// Same validation and save as OnSaveExpense, but on success it swaps in the server's model
        /// and stays on the page as an edit.
        /// </summary>
        private async void OnSaveAndContinueExpense()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            MasterGroupValidateToggle = false;
            var defaultValidations = false;
            defaultValidations = ValidateExpenseDetail();
            bool expenseIsValid = false;
            if (CurrencyCode != this.Expense?.Account?.CurrencyCode)
            {
                if (this.Expense?.Account?.CurrencyCode != null)
                    expenseIsValid = this.Expense.ValidateProperties();
                else
                    expenseIsValid = this.Expense.ValidateProperties(a => a.ExchangeRate);
            }
            else
                expenseIsValid = this.Expense.ValidateProperties(a => a.ExchangeRate);

            if (MasterGroupEnable && IsMasterGroupRequired)
            {
                if (this.Expense.MasterGroupId == null)
                {
                    MasterGroupValidateToggle = true;
                    dialog.Hide();
                    IsBusy = false;
                    return;
                }
            }
            if (expenseIsValid && defaultValidations && this.Expense.ExpenseDetails.Any())
            {
                this.Expense.ExchangeRate = !this.ShowExchangeRate ? 1 : this.Expense.ExchangeRate;
                ResponseModel<Expense> httpResult;
                if (this.Expense.Id > 0)
                    httpResult = await _expenseService.EditExpense(this.Expense);
                else
                    httpResult = await _expenseService.AddExpense(this.Expense);

                if (httpResult.StatusCode == HttpStatusCode.Created || httpResult.StatusCode == HttpStatusCode.OK)
                {
                    IsBusy = false;
                    MessagingCenter.Send(this, this.Expense.Id > 0 ? Constants.MessagingConstants.UpdateExpense : Constants.MessagingConstants.AddExpense, httpResult?.Model);
                    PageTitle = "Edit Expense";
                    // The local date is kept and put back onto the returned model, so the date
                    // shown does not change after the save.
                    DateTime date = this.Expense.Date;
                    this.Expense = httpResult.Model;
                    this.Expense.Date = date;
                    _dialogService.ShowToast("Record has been saved successfully");
                    // The returned model may have no line list; an empty one is created so
                    // CalculateTotalAmount can loop over it.
                    this.Expense.ExpenseDetails = this.Expense.ExpenseDetails ?? new ObservableCollection<ExpenseDetail>();
                    CalculateTotalAmount();
                    // Rebuilt because the message belongs to the replaced model; the right-hand
                    // code is the view model's CurrencyCode.
                    this.Expense.ExchangeRateMessage = $"1 {this.Expense.Currency?.Code} = {System.Math.Round(this.Expense.ExchangeRate, 2)} {CurrencyCode}";
                    ShowActionButtons();
                    dialog.Hide();

                }
                else
                {
                    dialog.Hide();
                    IsBusy = false;
                    if (httpResult.ResponseError != null || httpResult.Errors != null)
                    {

                        _dialogService.ShowToast(httpResult.ResponseError ?? string.Join(",", httpResult.Errors?.ToList()));
                    }
                }

            }
            else
            {
                ExpenseDetailButtonBorderColor = this.Expense.ExpenseDetails.Any() ? "#4cc4ff" : "Red";
                dialog.Hide();
                IsBusy = false;
            }

        }

        /// <summary>
        /// Turns the page into a copy: a new expense dated today at rate 1 is filled from the
        /// current one by Populate and replaces it, the page is unlocked, and the buttons follow
        /// the copy's Id and Status.
        /// </summary>
        private async void OnCopyExpense()
        {
            var dialog = _dialogService.Loading("Loading");
            await Task.Delay(1000);
            dialog.Show();
            IsBusy = false;

            PageTitle = "Add Expense";
            Expense copy = new Expense()
            {
                Date = DateTime.Now.Date,
                CurrencyCode = this._settingsService.CurrencyCodeSetting,
                ExchangeRate = 1
            };
            copy.Populate(this.Expense);
            this.Expense = copy;
            this.IsEnabled = true;
            this.IsCustomerEnabled = true;
            this.Expense.ExchangeRateMessage = $"1 {this.Expense.Currency?.Code} = {System.Math.Round(this.Expense.ExchangeRate, 2)} {CurrencyCode}";
            this.Expense.ExpenseDetails = this.Expense.ExpenseDetails ?? new ObservableCollection<ExpenseDetail>();
            // With no lines the loop body never runs, so neither the border colour nor the totals
            // are recomputed.
            foreach (var item in this.Expense.ExpenseDetails)
            {
                ExpenseDetailButtonBorderColor = this.Expense.ExpenseDetails.Any() ? "#4cc4ff" : "Red";
                CalculateTotalAmount();
            }
            // The copy's attachment area starts at zero height.
            this.Height = 0;
            ShowActionButtons();
            dialog.Hide();

        }

        /// <summary>
        /// Fetches the PDF of the stored expense, copies it into memory and hands it to the
        /// platform ISave service as Expense-{Number}-{account name}.pdf. A null stream ends the
        /// call after clearing IsBusy.
        /// </summary>
        private async void OnPDFExpense()
        {
            using (var dialog = _dialogService.Loading("Loading"))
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
                DependencyService.Get<ISave>().Save($"Expense-{Expense.Number}-{Expense.Account.Name}.pdf", "application/pdf", memoryStream);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Same fetch and copy as OnPDFExpense, but the memory stream goes to ISave.Send under the
        /// same file name.
        /// </summary>
        private async void OnSendExpense()
        {
            using (var dialog = _dialogService.Loading("Loading"))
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
                DependencyService.Get<ISave>().Send($"Expense-{Expense.Number}-{Expense.Account.Name}.pdf", "application/pdf", memoryStream);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Builds a relative URL from the active company, branch and expense id, e.g.
        /// /api/{company}/{branch}/Expenses/42/Pdf, and sends a GET; both callers treat a null
        /// result as no PDF.
        /// </summary>
        private async Task<Stream> GetPdfStreamAsync()
        {
            var uri = new Uri($"/api/{_settingsService.ActiveCompanySetting}/{_settingsService.BranchIdSetting}/Expenses/{Expense.Id}/Pdf", UriKind.Relative);
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, uri);
            return await ReadPdfStreamAsync(client.SendAsync(requestMessage));
        }

        /// <summary>
        /// Accept handlers for the negative-balance popup: each sets AllowNegativeBalance and
        /// reruns its action, which passes the flag to the service and clears it again on success.
        /// </summary>
        private void OnConfirmSaveAndApproveAllowNegativeBalance(object obj)
        {
            AllowNegativeBalance = true;
            OnSaveAndApproveExpense(obj);
        }

        private void OnConfirmMarkAsApproveAllowNegativeBalance(object obj)
        {
            AllowNegativeBalance = true;
            OnMarkAsApproved(obj);
        }

        private void OnConfirmReviseAllowNegativeBalance(object obj)
        {
            AllowNegativeBalance = true;
            OnReviseExpense(obj);
        }

        /// <summary>
        /// Only switches the page into revise mode locally: fields unlocked, contact locked, the
        /// post-approval and copy/print buttons hidden, and ShowReviseButton set so the Options
        /// menu offers only Revise. Nothing is sent until OnReviseExpense runs.
        /// </summary>
        private async void OnOpenReviseExpense()
        {
            var dialog = _dialogService.Loading("Loading");
            await Task.Delay(1000);
            dialog.Show();
            IsBusy = false;

            PageTitle = "Revise Expense";
            this.IsEnabled = true;
            this.IsCustomerEnabled = false;
            this.ShowAfterApprovedButton = false;
            this.ShowCopyPrintButton = false;
            this.ShowReviseButton = true;
            dialog.Hide();
        }

        /// <summary>
        /// Approves the stored expense by Id without sending local edits. On 417 ExpectationFailed,
        /// the server's message is shown in the popup passed as obj, whose accept command retries
        /// with AllowNegativeBalance set.
        /// </summary>
        private async void OnMarkAsApproved(object obj)
        {
            SfPopupLayout sfPopupLayout = obj as SfPopupLayout;
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            var httpResult = await _expenseService.MarkAsApprovedExpense(this.Expense.Id, AllowNegativeBalance);
            if (httpResult.StatusCode == HttpStatusCode.Created || httpResult.StatusCode == HttpStatusCode.OK)
            {
                IsBusy = false;
                AllowNegativeBalance = false;
                // The status is set locally so the MarkAsApprovedExpense message carries the
                // expense as approved.
                this.Expense.Status = ExpenseStatus.Approved;
                MessagingCenter.Send(this, "MarkAsApprovedExpense", this.Expense);
                await _navigationService.NavigateBackAsync();
                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
                // The popup is only touched on this path, so obj must be the SfPopupLayout
                // whenever the service can answer 417.
                if (httpResult.StatusCode == HttpStatusCode.ExpectationFailed)
                {
                    ConfirmationPopupTitle = "Balance is less then net amount";
                    ShowConfirmationPopupContent = true;
                    ConfirmationPopupContent = $"{httpResult.ResponseError} \n Are you sure to allow negative balance?";
                    sfPopupLayout.PopupView.AcceptCommand = new Command<object>(OnConfirmMarkAsApproveAllowNegativeBalance);
                    sfPopupLayout.PopupView.IsFullScreen = true;
                    sfPopupLayout.Show(false);
                }
                else if (httpResult.ResponseError != null || httpResult.Errors != null)
                {

                    _dialogService.ShowToast(httpResult.ResponseError ?? string.Join(",", httpResult.Errors?.ToList()));
                }
            }
        }

        /// <summary>
        /// Validates like the other save handlers, then saves and approves in one call, updating
        /// when Id is above 0 and adding otherwise; AllowNegativeBalance is sent so a retry from
        /// the popup can go past the balance check.
        /// </summary>
        private async void OnSaveAndApproveExpense(object obj)
        {
            SfPopupLayout sfPopupLayout = obj as SfPopupLayout;
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            MasterGroupValidateToggle = false;
            var defaultValidations = false;
            defaultValidations = ValidateExpenseDetail();
            bool expenseIsValid = false;
            if (CurrencyCode != this.Expense?.Account?.CurrencyCode)
            {
                if (this.Expense?.Account?.CurrencyCode != null)
                    expenseIsValid = this.Expense.ValidateProperties();
                else
                    expenseIsValid = this.Expense.ValidateProperties(a => a.ExchangeRate);
            }
            else
                expenseIsValid = this.Expense.ValidateProperties(a => a.ExchangeRate);

            if (MasterGroupEnable && IsMasterGroupRequired)
            {
                if (this.Expense.MasterGroupId == null)
                {
                    MasterGroupValidateToggle = true;
                    dialog.Hide();
                    IsBusy = false;
                    return;
                }
            }
            if (expenseIsValid && defaultValidations && this.Expense.ExpenseDetails.Any())
            {
                this.Expense.ExchangeRate = !this.ShowExchangeRate ? 1 : this.Expense.ExchangeRate;
                ResponseModel<Expense> httpResult;
                if (this.Expense.Id > 0)
                    httpResult = await _expenseService.UpdateAndApproveExpense(this.Expense, AllowNegativeBalance);
                else
                    httpResult = await _expenseService.AddAndApproveExpense(this.Expense, AllowNegativeBalance);

                if (httpResult.StatusCode == HttpStatusCode.Created || httpResult.StatusCode == HttpStatusCode.OK)
                {
                    AllowNegativeBalance = false;
                    IsBusy = false;
                    MessagingCenter.Send(this, this.Expense.Id > 0 ? Constants.MessagingConstants.UpdateExpense : Constants.MessagingConstants.AddExpense, httpResult?.Model);
                    // The status is copied from the server's model before leaving the page.
                    this.Expense.Status = httpResult.Model.Status;
                    await _navigationService.NavigateBackAsync();
                    dialog.Hide();
                }
                else
                {
                    dialog.Hide();
                    IsBusy = false;
                    if (httpResult.StatusCode == HttpStatusCode.ExpectationFailed)
                    {
                        ConfirmationPopupTitle = "Balance is less than net amount";
                        ShowConfirmationPopupContent = true;
                        ConfirmationPopupContent = $"{httpResult.ResponseError} \n Are you sure to allow negative balance?";
                        sfPopupLayout.PopupView.AcceptCommand = new Command<object>(OnConfirmSaveAndApproveAllowNegativeBalance);
                        sfPopupLayout.PopupView.IsFullScreen = true;
                        sfPopupLayout.Show(false);
                    }
                    else if (httpResult.ResponseError != null || httpResult.Errors != null)
                    {
                        _dialogService.ShowToast(httpResult.ResponseError ?? string.Join(",", httpResult.Errors?.ToList()));
                    }
                }

            }
            else
            {
                ExpenseDetailButtonBorderColor = this.Expense.ExpenseDetails.Any() ? "#4cc4ff" : "Red";
                dialog.Hide();
                IsBusy = false;
            }

        }

        /// <summary>
        /// Submits the edited expense through ReviseExpense with the same validation and
        /// negative-balance popup as save-and-approve; on success the server's model is sent under
        /// the ReviseCustomerPayment message name.
        /// </summary>
        private async void OnReviseExpense(object obj)
        {
            SfPopupLayout sfPopupLayout = obj as SfPopupLayout;
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            MasterGroupValidateToggle = false;
            var defaultValidations = false;
            defaultValidations = ValidateExpenseDetail();
            bool expenseIsValid = false;
            if (CurrencyCode != this.Expense?.Account?.CurrencyCode)
            {
                if (this.Expense?.Account?.CurrencyCode != null)
                    expenseIsValid = this.Expense.ValidateProperties();
                else
                    expenseIsValid = this.Expense.ValidateProperties(a => a.ExchangeRate);
            }
            else
                expenseIsValid = this.Expense.ValidateProperties(a => a.ExchangeRate);

            if (MasterGroupEnable && IsMasterGroupRequired)
            {
                if (this.Expense.MasterGroupId == null)
                {
                    MasterGroupValidateToggle = true;
                    dialog.Hide();
                    IsBusy = false;
                    return;
                }
            }
            if (expenseIsValid && defaultValidations && this.Expense.ExpenseDetails.Any())
            {
                // With the exchange-rate row hidden, the rate sent is 1.
                this.Expense.ExchangeRate = !this.ShowExchangeRate ? 1 : this.Expense.ExchangeRate;
                this.Expense.ExchangeRate = !this.ShowExchangeRate ? 1 : this.Expense.ExchangeRate;
                ResponseModel<Expense> httpResult = await _expenseService.ReviseExpense(this.Expense, AllowNegativeBalance);
                if (httpResult.StatusCode == HttpStatusCode.Created || httpResult.StatusCode == HttpStatusCode.OK)
                {
                    IsBusy = false;
                    AllowNegativeBalance = false;
                    MessagingCenter.Send(this, "ReviseCustomerPayment", httpResult?.Model);
                    this.Expense.Status = httpResult.Model.Status;
                    await _navigationService.NavigateBackAsync();
                    dialog.Hide();
                }
                else
                {
                    dialog.Hide();
                    IsBusy = false;
                    if (httpResult.StatusCode == HttpStatusCode.ExpectationFailed)
                    {
                        ConfirmationPopupTitle = "Balance is less than net amount";
                        ShowConfirmationPopupContent = true;
                        ConfirmationPopupContent = $"{httpResult.ResponseError} \n Are you sure to allow negative balance?";
                        sfPopupLayout.PopupView.AcceptCommand = new Command<object>(OnConfirmReviseAllowNegativeBalance);
                        sfPopupLayout.PopupView.IsFullScreen = true;
                        sfPopupLayout.Show(false);
                        return;
                    }
                    else if (httpResult.ResponseError != null || httpResult.Errors != null)
                    {

                        _dialogService.ShowToast(httpResult.ResponseError ?? string.Join(",", httpResult.Errors?.ToList()));
                    }
                }

            }
            else
            {
                ExpenseDetailButtonBorderColor = this.Expense.ExpenseDetails.Any() ? "#4cc4ff" : "Red";
                dialog.Hide();
                IsBusy = false;
            }
            
        }

        /// <summary>
        /// Sets the stored expense to Pending on the server, mirrors the status locally, announces
        /// it under MarkAsPendingExpense and leaves; this path has no negative-balance popup.
        /// </summary>
        private async void OnMarkAsPending()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            var httpResult = await _expenseService.MarkAsPendingExpense(this.Expense.Id);
            if (httpResult.StatusCode == HttpStatusCode.Created || httpResult.StatusCode == HttpStatusCode.OK)
            {
                IsBusy = false;
                this.Expense.Status = ExpenseStatus.Pending;
                MessagingCenter.Send(this, "MarkAsPendingExpense", this.Expense);
                await _navigationService.NavigateBackAsync();
                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
                if (httpResult.ResponseError != null || httpResult.Errors != null)
                {

                    _dialogService.ShowToast(httpResult.ResponseError ?? string.Join(",", httpResult.Errors?.ToList()));
                }
            }
        }

        /// <summary>
        /// Voids the stored expense on the server, mirrors the status locally, announces it under
        /// MarkAsVoidExpense and leaves; on failure the page stays as it was.
        /// </summary>
        private async void OnMarkAsVoid()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            var httpResult = await _expenseService.MarkAsVoidExpense(this.Expense.Id);
            if (httpResult.StatusCode == HttpStatusCode.Created || httpResult.StatusCode == HttpStatusCode.OK)
            {
                IsBusy = false;
                this.Expense.Status = ExpenseStatus.Void;
                MessagingCenter.Send(this, "MarkAsVoidExpense", this.Expense);
                await _navigationService.NavigateBackAsync();
                dialog.Hide();
            }
            else
            {
                dialog.Hide();
                IsBusy = false;
                if (httpResult.ResponseError != null || httpResult.Errors != null)
                {

                    _dialogService.ShowToast(httpResult.ResponseError ?? string.Join(",", httpResult.Errors?.ToList()));
                }
            }
        }

        /// <summary>
        /// Loads every lookup list before touching the expense, since the selection lookups below
        /// search those lists; the calls run one after another. With data, the expense is fetched
        /// again by Id and the server copy is used, or the passed object when the fetch gives no
        /// model. Without data, the constructor's expense gets its default currency from
        /// RefreshData.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                PageTitle = "Add Expense";
                this.IsEnabled = true;
                this.IsCustomerEnabled = true;
                this.Height = 0;
                var accountResponse = await _accountService.GetCashBankAccounts();
                this.AccountList = accountResponse?.ModelList;
                var seriesResponse = await _expenseService.GetSeries();
                this.SeriesList = seriesResponse?.ModelList;
                
                // Master groups load only when enabled; otherwise the list stays null and the
                // selection below is skipped.
                if (MasterGroupEnable)
                {
                    var masterGroupResponse = await _masterGroupService.GetAllMasterGroup();
                    this.MasterGroupsList = masterGroupResponse?.ModelList;
                }
                var contactResponse = await _customerService.GetAllContacts(null);
                // A null response leaves ContactList null, which the later lookup tolerates
                // through ?..
                this.ContactList = contactResponse != null ? new ObservableCollection<Contact>(contactResponse.ModelList) : null;

                var currencyResponse = await _currencyService.GetAllCurrency();
                this.CurrencyList = currencyResponse?.ModelList;

                if (data != null)
                {
                    PageTitle = "Edit Expense";
                    // data must be an Expense; only its Id is used unless the fetch gives no
                    // model.
                    ResponseModel<Expense> httpResult = await _expenseService.GetExpense((data as Expense).Id);
                    this.Expense = httpResult?.Model ?? (Expense)data;
                    // The account setter runs here; AccountId equals the found account's id, so
                    // nothing is wiped, and the currency, exchange-rate flag and totals follow the
                    // account. An account not in the list gives null, which only clears Account.
                    this.SelectedAccount = this.AccountList?.Find(a => a.Id == this.Expense?.AccountId);
                    if (this.Expense?.ContactId != null)
                    {
                        this.SelectedContact = this.ContactList?.ToList()?.Find(a => a.Id == this.Expense?.ContactId);
                    }
                    // Applied after the account, so the expense's own stored currency replaces the
                    // one taken from the account.
                    if (this.Expense?.CurrencyId != null)
                    {
                        this.SelectedCurrency = this.CurrencyList?.Find(a => a.Id == this.Expense?.CurrencyId);
                    }
                    if (MasterGroupEnable)
                    {
                        if (this.Expense?.MasterGroupId != null)
                        {
                            // MasterGroupsList is searched without ?., which relies on
                            // MasterGroupEnable having loaded it above.
                            this.SelectedMasterGroup = this.MasterGroupsList.Find(a => a.Id == this.Expense?.MasterGroupId);
                        }
                    }

                    this.IsEnabled = true;
                    this.IsCustomerEnabled = true;
                    // Approved or any later status in enum order makes the page read-only,
                    // including the contact picker.
                    if (this.Expense.Status >= ExpenseStatus.Approved)
                    {
                        PageTitle = "Expense";
                        this.IsEnabled = false;
                        this.IsCustomerEnabled = false;
                    }
                    // Its count sizes the attachment area; an expense kept from the list has no
                    // attachment list, which counts as none.
                    this.Height = SetHieghtRequest(this.Expense.Attachments?.Count ?? 0);
                }
                else
                {
                    RefreshData();
                }
                // Covers both paths, since a fetched or passed expense may carry no line list.
                this.Expense.ExpenseDetails = (this.Expense?.ExpenseDetails) ?? new ObservableCollection<ExpenseDetail>();
                CalculateTotalAmount();
            }
            
        }

        /// <summary>
        /// A CurrencyId of 0 is replaced by the settings currency and that currency is selected.
        /// When multi-currency is off, both the selection and the id are then forced to the
        /// CurrencyId property, overriding the first step.
        /// </summary>
        private void RefreshData()
        {
            this.Expense.CurrencyId = (this.Expense.CurrencyId == 0 ? this._settingsService.CurrencyIdSetting : this.Expense.CurrencyId);
            this.SelectedCurrency = this.CurrencyList?.Find(a => a.Id == this.Expense?.CurrencyId);
            if (!MultiCurrencyEnable)
            {
                this.SelectedCurrency = this.CurrencyList?.Find(a => a.Id == this.CurrencyId);
                this.Expense.CurrencyId = this.CurrencyId;
            }
        }

        private void GetImageStream(Models.Attachment item)
        {
            var uri = new Uri($"/api/mobile/attachments/doc/{item.Id.ToString()}", UriKind.Relative);
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, uri);
            client.SendAsync(requestMessage);
        }

        /// <summary>
        /// Takes a photo, uploads it as an attachment for this expense's Id (0 while unsaved) and
        /// appends each returned attachment to Expense.Attachments, creating the list when needed.
        /// Files over 5 MB (5 × 1024 × 1024 = 5242880 bytes) are refused with a toast before
        /// upload.
        /// </summary>
        private async void OnPictureTake()
        {
            try
            {
                if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
                {
                    await _dialogService.ShowDialog("No Camera", ":( No camera available.", "OK");
                    return;
                }

                var file = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions()
                {
                    Directory = "DorleFens",
                    SaveToAlbum = true,
                    CompressionQuality = 75,
                    CustomPhotoSize = 50,
                    PhotoSize = PhotoSize.MaxWidthHeight,
                    MaxWidthHeight = 2000,
                    DefaultCamera = CameraDevice.Front
                });
                // A cancelled capture returns null and ends here.
                if (file == null)
                    return;
                StreamPart streamPart = null;
                var stream = file.GetStream();
                streamPart = new StreamPart(stream, System.IO.Path.GetFileName(file.Path));
                if (stream != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        if (stream.Length <= 5242880L)
                        {
                            var httpResult = await _mediaAttachmentService.AddAttachment(new Models.Attachment
                            {
                                SourceId = this.Expense?.Id ?? 0,
                                Source = "Expense",
                                Files = new List<StreamPart>
                                {
                                    streamPart
                                }
                            });
                            if (httpResult.StatusCode == HttpStatusCode.Created || httpResult.StatusCode == HttpStatusCode.OK)
                            {
                                Expense.Attachments = this.Expense.Attachments ?? new ObservableCollection<Models.Attachment>();
                                foreach (var attachment in httpResult.ModelList)
                                {
                                    // The local entry keeps the server id (0 when missing), the
                                    // path, and a name taken from the file-name part of that path.
                                    var item = new Models.Attachment
                                    {
                                        Id = attachment?.Id ?? 0,
                                        SourceId = this.Expense?.Id,
                                        Source = "Expense",
                                        Path = attachment.Path,
                                        Name = System.IO.Path.GetFileName(attachment.Path)
                                    };
                                    Expense.Attachments.Add(item);
                                }

                                // The attachment area is resized to the new count.
                                this.Height = SetHieghtRequest(this.Expense.Attachments.Count);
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
                // Only the storage-permission message is shown; any other exception ends the
                // method with no message.
                if (ex.Message.ToLower().Contains("storage permission(s) are required"))
                {
                    _dialogService.ShowToast(ex.Message);
                }
            }
        }

        /// <summary>
        /// Removes itself first, so each download gives one toast; FileSaved picks which toast.
        /// </summary>
        private void OnFileDownloaded(object sender, DownloadEventArgs e)
        {
            downloader.OnFileDownloaded -= OnFileDownloaded;
            if (e.FileSaved)
                _dialogService.ShowToast("File downloaded.");
            else
                _dialogService.ShowToast("Error while downloading the file.");
        }

        /// <summary>
        /// Same upload path as OnPictureTake, but from the gallery at medium size, and the upload
        /// request also carries the picked file name.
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

                var file = await Plugin.Media.CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    PhotoSize = PhotoSize.Medium
                });
                if (file == null)
                    return;
                StreamPart streamPart = null;
                var stream = file.GetStream();
                streamPart = new StreamPart(stream, System.IO.Path.GetFileName(file.Path));

                if (streamPart != null)
                {
                    using (var dlg = _dialogService.Loading("Loading"))
                    {
                        // The same 5242880-byte (5 MB) limit as for camera photos.
                        if (stream.Length <= 5242880L)
                        {
                            var httpResult = await _mediaAttachmentService.AddAttachment(new Models.Attachment
                            {
                                SourceId = this.Expense?.Id ?? 0,
                                Name = System.IO.Path.GetFileName(file.Path),
                                Source = "Expense",
                                Files = new List<StreamPart>
                                {
                                    streamPart
                                }
                            });
                            if (httpResult.StatusCode == HttpStatusCode.Created || httpResult.StatusCode == HttpStatusCode.OK)
                            {
                                // A first attachment creates the list; later ones append to it.
                                Expense.Attachments = this.Expense.Attachments ?? new ObservableCollection<Models.Attachment>();
                                foreach (var attachment in httpResult.ModelList)
                                {
                                    var item = new Models.Attachment
                                    {
                                        Id = attachment?.Id ?? 0,
                                        SourceId = this.Expense?.Id,
                                        Source = "Expense",
                                        Path = attachment.Path,
                                        Name = System.IO.Path.GetFileName(attachment.Path)
                                    };
                                    Expense.Attachments.Add(item);
                                }

                                this.Height = SetHieghtRequest(this.Expense.Attachments.Count);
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
        /// Deletes on the server first and removes the local entry only on 204 NoContent; any other
        /// status keeps the list and shows a toast. A parameter that is not an Attachment does
        /// nothing.
        /// </summary>
        private async void OnDeleteAttachment(object obj)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                if (obj is Models.Attachment attachment)
                {
                    dlg.Show();
                    var httpResult = await _mediaAttachmentService.DeleteAttachment(attachment.Id);
                    if (httpResult.StatusCode == HttpStatusCode.NoContent)
                    {
                        Expense.Attachments.Remove(attachment);
                        _dialogService.ShowToast("Attachment has been deleted successfully.");
                        // The attachment area shrinks to the new count.
                        this.Height = SetHieghtRequest(this.Expense.Attachments.Count);
                    }
                    else
                    {
                        _dialogService.ShowToast("Unable to delete.");
                    }
                    dlg.Hide();
                }
            }
        }

        /// <summary>
        /// Starts a download of the attachment from the server address, company, branch and
        /// attachment id; a parameter that is not an Attachment does nothing.
        /// </summary>
        private void OnDownload(object obj)
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                if (obj is Models.Attachment attachment)
                {
                    // Removing before adding leaves exactly one OnFileDownloaded subscription even
                    // after repeated taps.
                    downloader.OnFileDownloaded -= OnFileDownloaded;
                    downloader.OnFileDownloaded += OnFileDownloaded;
                    // The JWT setting is passed to the downloader. The outcome is reported through
                    // OnFileDownloaded, which is subscribed for this download only.
                    downloader.DownloadFile(_settingsService.ServerAddressSetting + $"api/{_settingsService.ActiveCompanySetting}/{_settingsService.BranchIdSetting}/attachments/doc/" + attachment.Id.ToString(), attachment.Name, _settingsService.JWTTokenSetting);
                }
            }
        }

        /// <summary>
        /// Offers taking or picking a photo; Cancel or a dismissed sheet matches no case and does
        /// nothing.
        /// </summary>
        private async void OnTakeAttachment(object obj)
        {
            var result = await App.Current.MainPage.DisplayActionSheet("Attachments", "Cancel", null, "Take Photo", "Upload Photo");

            switch (result)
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
        /// Routes the tapped attachment, passed as obj, to delete or download; Cancel does nothing.
        /// </summary>
        private async void OnAttachmentOptions(object obj)
        {
            var result = await App.Current.MainPage.DisplayActionSheet("Attachments", "Cancel", null, "Download", "Delete");

            switch (result)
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
