/*
 * Runs an account ledger report form. The constructor creates AccountLedgerReportParams with a
 * one-month default date range, and every selection setter and command reads or writes that shared
 * object, so it must exist before any setter runs. InitializeAsync loads a first report with those
 * defaults, then the account and contact lists, and the master group and branch lists only when
 * those features are enabled. OnShowReport turns the chosen branch positions into ids, fetches the
 * ledger rows and adds a running balance whose sign depends on the selected account's class. PDF
 * and Send pass the same parameter object on, so they use whatever filters were last chosen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using LorroTix.Enumerations;
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;

namespace LorroTix.ViewModels.Reports;

internal class AccountLedgerReportFormViewModel : ViewModelBase
{
    private readonly IAccountLedgerReportService _accountLedgerReportService;
    private readonly IMasterGroupService _masterGroupService;
    private readonly IAccountService _accountService;
    private readonly ICustomerService _customerService;
    private readonly IBranchService _branchService;
    private readonly IContactService _contactService;
    /// <summary>
    /// Holds the rows currently shown. Assigning the property also refreshes the action buttons
    /// through ShowActionButtons.
    /// </summary>
    private ObservableCollection<AccountLedgerReportItem> accountLedgerReportItems;
    private AccountLedgerReportParams accountLedgerReportParams;

    public ObservableCollection<AccountLedgerReportItem> AccountLedgerReportItems
    {
        get { return accountLedgerReportItems; }
        set
        {
            SetProperty(ref accountLedgerReportItems, value);
            ShowActionButtons();
        }

    }
    public AccountLedgerReportParams AccountLedgerReportParams
    {
        get { return accountLedgerReportParams; }
        set { SetProperty(ref accountLedgerReportParams, value); }
    }

    private List<Account> accountList;
    public List<Account> AccountList
    {
        get { return accountList; }
        set { SetProperty(ref accountList, value); }
    }

    private Account selectedAccount;
    public Account SelectedAccount
    {
        get { return selectedAccount; }
        // Copies the chosen account's Id into the parameters, or resets AccountId to default when
        // the selection is cleared. ShowActionButtons and the report request then see no account.
        set { SetProperty(ref selectedAccount, value); if (selectedAccount != null) AccountLedgerReportParams.AccountId = selectedAccount.Id == default ? default : selectedAccount.Id; else AccountLedgerReportParams.AccountId = default; }
    }

    private ObservableCollection<Contact> contactList;
    public ObservableCollection<Contact> ContactList
    {
        get { return contactList; }
        set { SetProperty(ref contactList, value); }
    }

    private Contact selectedContact;
    public Contact SelectedContact
    {
        get { return selectedContact; }
        // ContactId becomes null when the contact is cleared, so the contact filter is dropped
        // from the next request.
        set { SetProperty(ref selectedContact, value); AccountLedgerReportParams.ContactId = selectedContact?.Id; }
    }
    /// <summary>
    /// These are positions in BranchList, not branch ids. For example, indices [0, 2] with branch
    /// ids 5, 7 and 9 become BranchIds [5, 9] in OnShowReport.
    /// </summary>
    private List<int> selectedBranchIndices;
    public List<int> SelectedBranchIndices
    {
        get { return selectedBranchIndices; }
        set { SetProperty(ref selectedBranchIndices, value); }
    }

    private List<Branch> branchList;
    public List<Branch> BranchList
    {
        get { return branchList; }
        set { SetProperty(ref branchList, value); }
    }
    private Branch selectedBranch;
    public Branch SelectedBranch
    {
        get { return selectedBranch; }
        set { SetProperty(ref selectedBranch, value); }
    }

    private List<MasterGroup> masterGroupsList;
    public List<MasterGroup> MasterGroupsList
    {
        get { return masterGroupsList; }
        set { SetProperty(ref masterGroupsList, value); }
    }

    private MasterGroup selectedMasterGroup;
    public MasterGroup SelectedMasterGroup
    {
        get { return selectedMasterGroup; }
        // Like the contact filter, MasterGroupId becomes null when no master group is selected.
        set { SetProperty(ref selectedMasterGroup, value); AccountLedgerReportParams.MasterGroupId = selectedMasterGroup?.Id; }
    }

    private bool isShowVoid;

    public bool IsShowVoid
    {
        get { return isShowVoid; }
        set { SetProperty(ref isShowVoid, value); }
    }

    /// <summary>
    /// Both buttons show only when a positive AccountId is set. Because this runs on every
    /// assignment of AccountLedgerReportItems, the buttons follow the most recent load.
    /// </summary>
    private void ShowActionButtons()
    {
        if (AccountLedgerReportParams.AccountId > 0)
        {
            ShowCopyPrintButton = true;
            ShowOptionButton = true;
        }
        else
        {
            ShowCopyPrintButton = false;
            ShowOptionButton = false;
        }
    }
    private readonly IDownloader downloader = DependencyService.Get<IDownloader>();

    public AccountLedgerReportFormViewModel(IConnectionService connectionService,
        INavigationService navigationService, ICustomerService customerService, IBranchService branchService,
        IAccountService accountService, IDialogService dialogService, ISettingsService settingService,
        IAccountLedgerReportService accountLedgerReportService, IMasterGroupService masterGroupService,
        IContactService contactService) : base(connectionService, navigationService, dialogService, settingService)
    {
        // Dates are taken at midnight. If today is 15 March, From is 15 February and To is 15
        // March.
        AccountLedgerReportParams = new AccountLedgerReportParams
        {
            From = DateTime.Now.Date.AddMonths(-1),
            To = DateTime.Now.Date
        };
        _accountLedgerReportService = accountLedgerReportService;
        _branchService = branchService;
        _masterGroupService = masterGroupService;
        _customerService = customerService;
        _accountService = accountService;
        _contactService = contactService;
    }

    /// <summary>
    /// Each of these properties builds a new Command on every read.
    /// </summary>
    public ICommand AccountChangeCommand => new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(OnAccountChange);
    public ICommand MasterGroupChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnMasterGroupChange);
    public ICommand ContactChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnContactChange);
    public ICommand ShowVoidCommand => new Command<StateChangedEventArgs>(OnShowVoidCommand);
    /// <summary>
    /// The button can run only when ValidateProperties on the current parameters returns true.
    /// </summary>
    public ICommand ShowReportCommand => new Command(OnShowReport, () => AccountLedgerReportParams.ValidateProperties());
    public ICommand OpenFullScreenDialog => new Command(DisplayFullScreenDialog);
    public ICommand PDFCommand => new Command(OnPDFReport);
    public ICommand SendCommand => new Command(OnSendReport);
    public ICommand DisplayActionSheetCommand => new Command<object>(OnDisplayActionSheetCommand);
    /// <summary>
    /// The option sheet opens only when the parameters carry a positive Id. The chosen button's
    /// exact text selects the action, and "Cancel" does nothing.
    /// </summary>
    private async void OnDisplayActionSheetCommand(object obj)
    {
        if (AccountLedgerReportParams.Id > 0)
        {
            var action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Download PDF", "Send");
            switch (action)
            {
                case "Cancel":
                    break;

                case "Download PDF":
                    OnPDFReport();
                    break;
                case "Send":
                    OnSendReport();
                    break;
            }
        }

    }
    private void OnPDFReport()
    {
        // The same report name is passed as both the first and the third argument.
        string reportName = "AccountLedgerReport";
        PDFReport(reportName, AccountLedgerReportParams, reportName);

    }
    private void OnSendReport()
    {
        string reportName = "AccountLedgerReport";
        SendReport(reportName, AccountLedgerReportParams, reportName);
    }
    /// <summary>
    /// Expects the command parameter to be the SfPopupLayout. It is shown as a normal popup whose
    /// height fits its content.
    /// </summary>
    private void DisplayFullScreenDialog(object obj)
    {
        var dialog = obj as Syncfusion.XForms.PopupLayout.SfPopupLayout;
        dialog.PopupView.IsFullScreen = false;
        dialog.PopupView.AutoSizeMode = Syncfusion.XForms.PopupLayout.AutoSizeMode.Height;
        dialog.Show(false);
    }

    /// <summary>
    /// An empty combo box value means the user cleared the text, so the selection is reset and the
    /// setter nulls MasterGroupId.
    /// </summary>
    private void OnMasterGroupChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
    {
        if (e.Value == "")
        {
            SelectedMasterGroup = null;
        }
    }
    private void OnAccountChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
    {
        // Clearing the account text resets both the selection and the parameter's AccountId.
        if (e.Value.ToString() == "")
        {
            SelectedAccount = null;
            AccountLedgerReportParams.AccountId = default;
        }
    }

    private void OnContactChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
    {
        if (e.Value == "")
        {
            SelectedContact = null;
        }
    }

    private void OnShowVoidCommand(StateChangedEventArgs e)
    {
        // A null IsChecked, the indeterminate state, counts as unchecked.
        if (e.IsChecked == true)
            IsShowVoid = true;
        else
            IsShowVoid = false;
    }
    private async void OnShowReport()
    {

        // The loading dialog is hidden in the finally block, so it closes even if the service call
        // throws.
        var dialog = _dialogService.Loading("Loading");
        dialog.Show();
        try
        {
        // When no branches were picked, BranchIds keeps its previous value.
        if (SelectedBranchIndices != null)
        {

            List<int> branchid = new List<int>();
            foreach (var id in SelectedBranchIndices)
            {
                branchid.Add(BranchList[id].Id);
            }
            AccountLedgerReportParams.BranchIds = branchid.ToArray();

        }


        var accResult = await _accountLedgerReportService.AccountLedgerReport(AccountLedgerReportParams);
        // A null result or null ModelList leaves the items null, and the loop below then iterates
        // an empty collection.
        AccountLedgerReportItems = accResult?.ModelList?.ToObservableCollection();

        // The running balance starts at zero for each load and is written onto every row in the
        // order the service returned them.
        decimal bal = default;
        foreach (var item in AccountLedgerReportItems ?? new ObservableCollection<AccountLedgerReportItem>())
        {
            // A BranchId with no match in BranchList leaves that row's BranchName null.
            if (BranchList != null && BranchList.Count > 0)
            {
                item.BranchName = BranchList.FirstOrDefault(x => x.Id == item.BranchId)?.Name;
            }

            // SelectedAccount must be set whenever rows come back, because its class is read for
            // every row. Assets and Expenses are debit-normal: rows with debit 100 and then credit
            // 30 give balances 100 and 70.
            if (SelectedAccount.AccountClass == AccountClasses.Assets || SelectedAccount.AccountClass == AccountClasses.Expenses)
            {
                bal = (bal + item.Debit) - item.Credit;
                item.Balance = bal;
            }
            else
            {
                // Other classes are credit-normal: rows with credit 50 and then debit 20 give
                // balances 50 and 30.
                bal = (bal + item.Credit) - item.Debit;
                item.Balance = bal;
            }


        }
        // The two flags are computed from the same list, so exactly one of them is true.
        NoRecordExist = AccountLedgerReportItems == null || AccountLedgerReportItems.Count == 0;
        RecordExist = AccountLedgerReportItems != null && AccountLedgerReportItems.Count > 0;
        IsBusy = true;
        MasterGroupValidateToggle = false;
        }
        finally
        {
            dialog.Hide();
            IsBusy = false;
        }

    }
    public override async Task InitializeAsync(object data)
    {
        // The using declaration disposes the loading dialog when the method ends.
        using var progressDialog = _dialogService.Loading("Loading");
        PageTitle = "Account Ledger Report";
        // This first request runs with only the default dates, because no account has been chosen
        // yet.
        var result = await _accountLedgerReportService.AccountLedgerReport(AccountLedgerReportParams);
        AccountLedgerReportItems = result?.ModelList?.ToObservableCollection();
        RecordExist = AccountLedgerReportItems != null && AccountLedgerReportItems.Count > 0;
        NoRecordExist = AccountLedgerReportItems == null || AccountLedgerReportItems.Count == 0;
        var accountResult = await _accountService.GetAllTransactionAccounts();
        AccountList = accountResult?.ModelList;
        var contactResult = await _contactService.GetAllDefaultContacts();
        ContactList = contactResult?.ModelList.ToObservableCollection();
        // The master group list is fetched only when the feature is enabled. A height of 60 shows
        // its row and 0 hides it.
        if (MasterGroupEnable)
        {
            var mgResult = await _masterGroupService.GetAllMasterGroup();
            MasterGroupsList = mgResult?.ModelList;
            MasterGroupHeight = 60;
        }
        else
        {
            if (MasterGroupEnable == false)
                MasterGroupHeight = 0;
        }
        // Branches follow the same rule. BranchList must be loaded before OnShowReport can map
        // SelectedBranchIndices to ids.
        if (EnableBranch)
        {
            var branchResult = await _branchService.GetAllBranches();
            BranchList = branchResult?.ModelList;
            BranchHeight = 60;
        }
        else
        {
            if (EnableBranch == false)
                BranchHeight = 0;
        }
    }
}
