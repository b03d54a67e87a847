/*
 * Backs an expense detail report form. It holds the report filter, fills the pick lists for
 * accounts, contacts, statuses, branches and groups, fetches report rows from the report service,
 * and passes the same filter to PDF download or sending. Each selected-item setter copies the
 * chosen item's Id, or null, straight into ExpenseDetailParams, so the constructor creates that
 * object before any selection can happen. InitializeAsync loads branches before its first fetch so
 * the rows can be labelled with branch names, then loads the remaining lists. OnShowReport repeats
 * the fetch with the current filters, and clearing a combo box's text resets the matching
 * selection.
 */
using Acr.UserDialogs;
using LorroTix.Enumerations;
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.PopupLayout;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using SelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;

namespace LorroTix.ViewModels.Reports
{
    /// <summary>
    /// View model for the report form. The dialog service, visibility flags, row heights and the
    /// PDF and send helpers used below are inherited from ViewModelBase.
    /// </summary>
    internal class ExpenseDetailReportFormViewModel : ViewModelBase
    {
        private readonly IExpenseDetailReportService _expenseDetailReportService;
        private readonly IMasterGroupService _masterGroupService;
        private readonly ICustomerService _customerService;
        private readonly IBranchService _branchService;
        private readonly IAccountService _accountService;
        private readonly IContactService _contactService;
        private readonly IDetailAGroupService _detailAGroupService;
        private readonly IDetailBGroupService _detailBGroupService;
        /// <summary>
        /// Resolved through the Xamarin.Forms DependencyService when the view model is created,
        /// rather than passed to the constructor like the services above.
        /// </summary>
        private readonly IDownloader downloader = DependencyService.Get<IDownloader>();

        private ObservableCollection<ExpenseDetailReportItem> expenseDetailReportItems;
        public ObservableCollection<ExpenseDetailReportItem> ExpenseDetailReportItems
        {
            get { return expenseDetailReportItems; }
            // Assigning a new result list also re-runs ShowActionButtons, so the button flags are
            // refreshed on every fetch, even when the list is null.
            set { SetProperty(ref expenseDetailReportItems, value); ShowActionButtons(); }
        }

        /// <summary>
        /// Filter object sent to the report service and to the PDF and send helpers. The selection
        /// setters below write into it.
        /// </summary>
        private ExpenseDetailParams expenseDetailParams;
        public ExpenseDetailParams ExpenseDetailParams
        {
            get { return expenseDetailParams; }
            set { SetProperty(ref expenseDetailParams, value); }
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
            // Also copies the account Id into the filter. A null selection leaves AccountId null,
            // so a cleared picker also clears that filter field.
            set { SetProperty(ref selectedAccount, value); ExpenseDetailParams.AccountId = selectedAccount?.Id; }
        }

        private List<Account> expenseAccountList;
        public List<Account> ExpenseAccountList
        {
            get { return expenseAccountList; }
            set { SetProperty(ref expenseAccountList, value); }
        }

        /// <summary>
        /// Holds positions in BranchList chosen in a multi-select control, not branch Ids.
        /// OnShowReport maps them to Ids: indices [0, 2] over branches with Ids 5, 7 and 9 give
        /// BranchIds [5, 9].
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
            // Unlike the other selections, this setter writes nothing into ExpenseDetailParams.
            // Branch filtering goes only through SelectedBranchIndices.
            set { SetProperty(ref selectedBranch, value); }
        }

        private Account expenseSelectedAccount;
        public Account ExpenseSelectedAccount
        {
            get { return expenseSelectedAccount; }
            set { SetProperty(ref expenseSelectedAccount, value); ExpenseDetailParams.ExpenseAccountId = expenseSelectedAccount?.Id; }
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
            set { SetProperty(ref selectedContact, value); ExpenseDetailParams.ContactId = selectedContact?.Id; }
        }

        private List<EnumItem> statusList;
        public List<EnumItem> StatusList
        {
            get { return statusList; }
            set { SetProperty(ref statusList, value); }
        }

        private EnumItem selectedStatus;
        public EnumItem SelectedStatus
        {
            get { return selectedStatus; }
            set
            {
                SetProperty(ref selectedStatus, value);

                // EnumItem.Value is cast to the nullable ExpenseStatus. Clearing the selection
                // sets Status back to null.
                if (selectedStatus != null)
                    ExpenseDetailParams.Status = (ExpenseStatus?)selectedStatus.Value;
                else
                    ExpenseDetailParams.Status = null;
            }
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
            set { SetProperty(ref selectedMasterGroup, value); ExpenseDetailParams.MasterGroupId = selectedMasterGroup?.Id; }
        }


        private List<DetailAGroup> detailGroupAList;
        public List<DetailAGroup> DetailGroupAList
        {
            get { return detailGroupAList; }
            set { SetProperty(ref detailGroupAList, value); }
        }

        private DetailAGroup selectedDetailGroupA;
        public DetailAGroup SelectedDetailGroupA
        {
            get { return selectedDetailGroupA; }
            set { SetProperty(ref selectedDetailGroupA, value); ExpenseDetailParams.DetailAGroupId = selectedDetailGroupA?.Id; }
        }


        private List<DetailBGroup> detailGroupBList;
        public List<DetailBGroup> DetailGroupBList
        {
            get { return detailGroupBList; }
            set { SetProperty(ref detailGroupBList, value); }
        }

        private DetailBGroup selectedDetailGroupB;
        public DetailBGroup SelectedDetailGroupB
        {
            get { return selectedDetailGroupB; }
            set { SetProperty(ref selectedDetailGroupB, value); ExpenseDetailParams.DetailBGroupId = selectedDetailGroupB?.Id; }
        }
        /// <summary>
        /// Reads ExpenseDetailParams.Id, so the filter object must exist whenever results are
        /// assigned. In both shown branches, the copy/print and option flags end up true.
        /// </summary>
        private void ShowActionButtons()
        {
            if (ExpenseDetailParams.Id > 0)
            {
                ShowCopyPrintButton = true;
                ShowOptionButton = true;
            }
            else
            {
                ShowCopyPrintButton = true;
                ShowOptionButton = true;
            }
        }

        public ExpenseDetailReportFormViewModel(IConnectionService connectionService,
            INavigationService navigationService,
            IAccountService accountService,
            IContactService contactService,
            IBranchService branchService,
            ICustomerService customerService,
            IDetailAGroupService detailAGroupService,
            IDetailBGroupService detailBGroupService,
            IDialogService dialogService,
            ISettingsService settingService,
            IExpenseDetailReportService expenseDetailReportService,
            IMasterGroupService masterGroupService) : base(connectionService, navigationService, dialogService, settingService)
        {
            // The default range runs from one month back up to today, both at local midnight.
            // AddMonths clamps to the shorter month: on the 31st of a month that follows a 30-day
            // month, From lands on the 30th.
            ExpenseDetailParams = new ExpenseDetailParams
            {
                From = DateTime.Now.Date.AddMonths(-1),
                To = DateTime.Now.Date
            };

            _branchService = branchService;
            _expenseDetailReportService = expenseDetailReportService;
            _masterGroupService = masterGroupService;
            _customerService = customerService;
            _accountService = accountService;
            _contactService = contactService;
            _detailAGroupService = detailAGroupService;
            _detailBGroupService = detailBGroupService;
        }

        /// <summary>
        /// These are expression-bodied properties, so every read of one builds a new Command around
        /// its handler.
        /// </summary>
        public ICommand PayFromChangeCommand => new Command<SelectionChangedEventArgs>(OnPayFromChange);
        public ICommand ExpenseAccountChangeCommand => new Command<SelectionChangedEventArgs>(OnExpenseAccountChange);
        public ICommand ContactChangeCommand => new Command<SelectionChangedEventArgs>(OnContactChange);
        public ICommand StatusChangeCommand => new Command<SelectionChangedEventArgs>(OnStatusChange);
        public ICommand MasterGroupChangeCommand => new Command<SelectionChangedEventArgs>(OnMasterGroupChange);
        public ICommand DetailAGroupChangeCommand => new Command<SelectionChangedEventArgs>(OnDetailAGroupChange);
        public ICommand DetailBGroupChangeCommand => new Command<SelectionChangedEventArgs>(OnDetailBGroupChange);
        public ICommand ShowReportCommand => new Command(OnShowReport);
        public ICommand PDFCommand => new Command(OnPDFReport);
        public ICommand SendCommand => new Command(OnSendReport);
        public ICommand OpenFullScreenDialog => new Command(DisplayFullScreenDialog);
        public ICommand DisplayActionSheetCommand => new Command<object>(OnDisplayActionSheetCommand);

        private async void OnDisplayActionSheetCommand(object obj)
        {
            if (ExpenseDetailParams.Id > 0 || ExpenseDetailParams.Id == 0)
            {
                // The awaited result is the text of the tapped button, matched below. Any other
                // result, including the Cancel text, falls through with no action.
                var action = await Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Download PDF", "Send");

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

        //Selection Change
        private void OnPayFromChange(SelectionChangedEventArgs e)
        {
            // The Syncfusion combo box reports an empty Value when its text is cleared. Only then
            // is the selection set to null, and that setter also clears AccountId in the filter.
            // Non-empty values change nothing here.
            if (e.Value == "")
                SelectedAccount = null;
        }
        private void OnExpenseAccountChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
                ExpenseSelectedAccount = null;
        }
        private void OnContactChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
                SelectedContact = null;
        }
        private void OnStatusChange(SelectionChangedEventArgs e)
        {
            // Nulling SelectedStatus runs its setter, which clears ExpenseDetailParams.Status.
            if (e.Value == "")
                SelectedStatus = null;
        }
        private void OnMasterGroupChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
                SelectedMasterGroup = null;
        }
        private void OnDetailAGroupChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
                SelectedDetailGroupA = null;
        }
        private void OnDetailBGroupChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
                SelectedDetailGroupB = null;
        }

        //Button Command
        private async void OnShowReport()
        {
            // Declared outside the try so the finally block can dispose it even when Loading or
            // the fetch throws.
            IProgressDialog progressDialog = null;
            try
            {
                progressDialog = _dialogService.Loading("Loading");
                progressDialog.Show();

                // Null means the branch picker was never used, and any earlier BranchIds stay as
                // they were. An empty list produces an empty array. Each index must fall inside
                // BranchList, which is filled only when EnableBranch was true during
                // InitializeAsync.
                if (SelectedBranchIndices != null)
                {
                    List<int> branchIds = new List<int>();

                    foreach (int item in SelectedBranchIndices)
                    {
                        branchIds.Add(BranchList[item].Id);
                    }

                    ExpenseDetailParams.BranchIds = branchIds.ToArray();
                }

                // The fetch uses whatever the selection setters and the branch step above have
                // written into ExpenseDetailParams.
                var response = await _expenseDetailReportService.ExpenseDetailReport(ExpenseDetailParams);
                // ModelList may be null. The items collection then becomes null, and the loop
                // below walks an empty sequence instead.
                ExpenseDetailReportItems = response.ModelList?.ToObservableCollection();
                foreach (var item in ExpenseDetailReportItems ?? Enumerable.Empty<ExpenseDetailReportItem>())
                {
                    if (BranchList != null && BranchList.Count > 0)
                    {
                        // Each row gets a display name by matching its BranchId against the loaded
                        // branches. An Id missing from the list leaves BranchName null.
                        item.BranchName = BranchList.FirstOrDefault(x => x.Id == item.BranchId)?.Name;
                    }
                }
                // These two flags are always opposite: null or zero rows shows the empty state,
                // and one or more rows shows the list.
                NoRecordExist = ExpenseDetailReportItems == null || ExpenseDetailReportItems.Count == 0;
                RecordExist = ExpenseDetailReportItems != null && ExpenseDetailReportItems.Count > 0;

                IsBusy = true;
                MasterGroupValidateToggle = false;
                // The dialog is hidden only on the success path. If the fetch throws, control
                // jumps to the catch block and the finally block still disposes the dialog.
                progressDialog.Hide();
                IsBusy = false;
            }
            catch (Exception ex)
            {

            }
            finally
            {
                progressDialog?.Dispose();
                progressDialog = null;
            }
        }

        private void OnPDFReport()
        {
            // The current filter goes to the inherited PDFReport with the same name string twice.
            // BranchIds reflect only the last OnShowReport call, because that is the only place
            // they are written.
            var reportName = "ExpenseDetailReport";
            PDFReport("ExpenseDetailReport", ExpenseDetailParams, reportName);
        }

        private void OnSendReport()
        {
            // Sends the current filter through the inherited SendReport. BranchIds carry the same
            // timing as for the PDF: they reflect only the last OnShowReport call.
            var reportName = "ExpenseDetailReport";
            SendReport("ExpenseDetailReport", ExpenseDetailParams, reportName);
        }

        private void DisplayFullScreenDialog(object obj)
        {
            // The command parameter is expected to be the SfPopupLayout. The popup is shown
            // non-full-screen, with its height fitted to its content.
            SfPopupLayout layout = obj as SfPopupLayout;
            layout.PopupView.IsFullScreen = false;
            layout.PopupView.AutoSizeMode = AutoSizeMode.Height;
            layout.Show(false);
        }

        //Initial Data
        public async override Task InitializeAsync(object data)
        {
            IProgressDialog progressDialog = null;

            try
            {
                progressDialog = _dialogService.Loading("Loading");

                PageTitle = "Expense Report";
                // Branches load before the first report fetch so the name lookup below can fill
                // BranchName. When branches are disabled, the row height is 0 and BranchList stays
                // null, so rows get no branch names.
                if (EnableBranch)
                {
                    var branchResponse = await _branchService.GetAllBranches();
                    BranchList = branchResponse?.ModelList;
                    BranchHeight = 40;
                }
                else
                {
                    if (!EnableBranch)
                        BranchHeight = 0;
                }
                // The first fetch uses the constructor's one-month default range with no
                // selections applied.
                var response = await _expenseDetailReportService.ExpenseDetailReport(ExpenseDetailParams);
                ExpenseDetailReportItems = response.ModelList?.ToObservableCollection();
                foreach (var item in ExpenseDetailReportItems ?? Enumerable.Empty<ExpenseDetailReportItem>())
                {
                    if (BranchList != null && BranchList.Count > 0)
                    {
                        item.BranchName = BranchList.FirstOrDefault(x => x.Id == item.BranchId)?.Name;
                    }
                }
                RecordExist = ExpenseDetailReportItems != null && ExpenseDetailReportItems.Count > 0;
                NoRecordExist = ExpenseDetailReportItems == null || ExpenseDetailReportItems.Count == 0;
                // The same response variable is reused: first for cash and bank accounts (the
                // pay-from list), then for expense accounts.
                var acctResponse = await _accountService.GetCashBankAccounts();
                AccountList = acctResponse?.ModelList;

                acctResponse = await _accountService.GetAllExpenseAccounts();
                ExpenseAccountList = acctResponse?.ModelList;

                // Contacts come from the customer service, called with null, not from the injected
                // contact service.
                var contactResponse = await _customerService.GetAllContacts(null);
                ContactList = contactResponse?.ModelList?.ToObservableCollection();
                // Only statuses whose enum value is greater than Pending are offered, so Pending
                // and any lower values are left out of the picker.
                StatusList = EnumHelper.GetItems<ExpenseStatus>().ToList().Where(x => (ExpenseStatus)x.Value > ExpenseStatus.Pending).ToList();

                // Each optional group list is fetched only when its flag is on, and its row height
                // is then set to 60. Otherwise the height is 0 and the list stays unset, so its
                // picker stays empty.
                if (MasterGroupEnable)
                {
                    var mastergroupResponse = await _masterGroupService.GetAllMasterGroup();
                    MasterGroupsList = mastergroupResponse?.ModelList;
                    MasterGroupHeight = 60;
                }
                else
                {
                    if (!MasterGroupEnable)
                        MasterGroupHeight = 0;
                }

                // Same pattern for detail group A: fetch and a height of 60 when enabled, height 0
                // when not.
                if (DetailGroupAEnable)
                {
                    var detailgroupAResponse = await _detailAGroupService.GetAllDetailAGroup();
                    DetailGroupAList = detailgroupAResponse?.ModelList;
                    DetailGroupAHeight = 60;
                }
                else
                {
                    if (!DetailGroupAEnable)
                        DetailGroupAHeight = 0;
                }

                // Same pattern for detail group B. A null service response leaves the list null,
                // but the height is still 60.
                if (DetailGroupBEnable)
                {
                    var detailgroupBResponse = await _detailBGroupService.GetAllDetailBGroup();
                    DetailGroupBList = detailgroupBResponse?.ModelList;
                    DetailGroupBHeight = 60;
                }
                else
                {
                    if (!DetailGroupBEnable)
                        DetailGroupBHeight = 0;
                }
            }
            finally
            {
                // There is no catch here, so an exception from any service call reaches the caller
                // after the dialog is disposed. Lists not yet loaded at that point stay unset.
                progressDialog?.Dispose();

                progressDialog = null;
            }
        }
    }
}
