/*
 * Drives a customer ledger report form: it holds the filter parameters the user edits, loads
 * lookup lists, fetches ledger rows and prepares them for a grid. InitializeAsync loads branches
 * and master groups only when EnableBranch and MasterGroupEnable are set, and always loads
 * customers. Selection setters and commands then write straight into the one shared
 * CustomerLedgerParams object. OnShowReport copies the toggle flags and selected branch ids into
 * those parameters, calls the report service, tags rows with branch names, computes running
 * balances and can drop zero rows. The PDF and send actions pass that same parameter object to
 * inherited helpers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Xamarin.Forms;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.PopupLayout;
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;

namespace LorroTix.ViewModels.Reports
{
    /// <summary>
    /// The selection setters write into CustomerLedgerParams, so the constructor creates that
    /// object before any binding can fire them.
    /// </summary>
    internal class CustomerLedgerReportFormViewModel : ViewModelBase
    {
        private readonly ICustomerLedgerReportService _customerLedgerReportService;
        private readonly IMasterGroupService _masterGroupService;
        private readonly ICustomerService _customerService;
        private readonly IBranchService _branchService;
        private ObservableCollection<CustomerLedgerReportItem> customerLedgerReportItems;
        private CustomerLedgerParams customerLedgerParams;
        private ObservableCollection<Customer> customerList;
        private Customer selectedCustomer;
        private List<MasterGroup> masterGroupsList;
        private MasterGroup selectedMasterGroup;
        /// <summary>
        /// Holds positions in BranchList, not branch ids; OnShowReport turns them into ids.
        /// </summary>
        private List<int> selectedBranchIndices;
        private List<Branch> branchList;
        private Branch selectedBranch;
        /// <summary>
        /// Resolved from the Xamarin DependencyService once, when the instance is built.
        /// </summary>
        private readonly IDownloader downloader = DependencyService.Get<IDownloader>();
        private bool isShowDetailNarration;
        private bool isShowZero;
        private bool isShowVoid;
        /// <summary>
        /// Default column captions; SelectedCustomer replaces them with currency-suffixed text, and
        /// clearing the customer does not restore them.
        /// </summary>
        private string debitHeader = "Debit";
        private string creditHeader = "Credit";
        private string balanceHeader = "Balance";

        /// <summary>
        /// Every assignment also runs ShowActionButtons, including the reassignment made by the
        /// zero-row filter in OnShowReport.
        /// </summary>
        public ObservableCollection<CustomerLedgerReportItem> CustomerLedgerReportItems { get => customerLedgerReportItems; set { SetProperty(ref customerLedgerReportItems, value); ShowActionButtons(); } }
        public CustomerLedgerParams CustomerLedgerParams { get => customerLedgerParams; set => SetProperty(ref customerLedgerParams, value); }
        public ObservableCollection<Customer> CustomerList { get => customerList; set => SetProperty(ref customerList, value); }
        public Customer SelectedCustomer
        {
            get => selectedCustomer; set
            {
                SetProperty(ref selectedCustomer, value);
                if (selectedCustomer != null)
                {
                    // Writes both the id and a Contact copy of the customer's currency and name
                    // into the parameters; a currency code of USD turns the headers into
                    // Debit(USD), Credit(USD) and Balance(USD).
                    CustomerLedgerParams.CustomerId = selectedCustomer?.Id ?? 0;
                    CustomerLedgerParams.Customer = new Contact() { Id = selectedCustomer.Id, CurrencyId = SelectedCustomer.CurrencyId, CurrencyCode = selectedCustomer.CurrencyCode, CurrencySymbol = selectedCustomer.CurrencySymbol, Name = selectedCustomer.Name };
                    DebitHeader = "Debit(" + selectedCustomer.CurrencyCode + ")";
                    CreditHeader = "Credit(" + selectedCustomer.CurrencyCode + ")";
                    BalanceHeader = "Balance(" + selectedCustomer.CurrencyCode + ")";
                }
                else
                {
                    // Only Customer is cleared here and CustomerId keeps its old value, which is
                    // why OnCustomerChange resets the id itself.
                    CustomerLedgerParams.Customer = null;
                }
            }
        }
        public List<MasterGroup> MasterGroupsList { get => masterGroupsList; set => SetProperty(ref masterGroupsList, value); }
        /// <summary>
        /// MasterGroupId becomes null when the selection is cleared.
        /// </summary>
        public MasterGroup SelectedMasterGroup { get => selectedMasterGroup; set { SetProperty(ref selectedMasterGroup, value); CustomerLedgerParams.MasterGroupId = selectedMasterGroup?.Id; } }
        public List<int> SelectedBranchIndices { get => selectedBranchIndices; set => SetProperty(ref selectedBranchIndices, value); }
        public List<Branch> BranchList { get => branchList; set => SetProperty(ref branchList, value); }
        public Branch SelectedBranch { get => selectedBranch; set => SetProperty(ref selectedBranch, value); }
        public string DebitHeader { get => debitHeader; set => SetProperty(ref debitHeader, value); }
        public string CreditHeader { get => creditHeader; set => SetProperty(ref creditHeader, value); }
        public string BalanceHeader { get => balanceHeader; set => SetProperty(ref balanceHeader, value); }
        public bool IsShowDetailNarration { get => isShowDetailNarration; set => SetProperty(ref isShowDetailNarration, value); }
        public bool IsShowZero { get => isShowZero; set => SetProperty(ref isShowZero, value); }
        public bool IsShowVoid { get => isShowVoid; set => SetProperty(ref isShowVoid, value); }
        public CustomerLedgerReportFormViewModel(IConnectionService connectionService, INavigationService navigationService, ICustomerService customerService,
            IBranchService branchService, IDialogService dialogService, ISettingsService settingService, ICustomerLedgerReportService customerLedgerReportService,
            IMasterGroupService masterGroupService) : base(connectionService, navigationService, dialogService, settingService)
        {
            // Default range runs from one month back to today, both at midnight because of Date.
            CustomerLedgerParams = new CustomerLedgerParams
            {
                From = DateTime.Now.Date.AddMonths(-1),
                To = DateTime.Now.Date,
                CurrencyCode = _settingsService.CurrencyCodeSetting,
            };
            _customerLedgerReportService = customerLedgerReportService;
            _masterGroupService = masterGroupService;
            _customerService = customerService;
            _branchService = branchService;
        }

        #region Commands 
        /// <summary>
        /// Each of these command properties builds a new Command every time it is read.
        /// </summary>
        public ICommand CustomerChangeCommand => new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(OnCustomerChange);
        public ICommand MasterGroupChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnMasterGroupChange);
        public ICommand ShowDetailNarrarionCommand => new Command<StateChangedEventArgs>(OnShowDetailNarrarionCommand);
        public ICommand ShowVoidCommand => new Command<StateChangedEventArgs>(OnShowVoidCommand);
        public ICommand ShowZeroChangeCommand => new Command<StateChangedEventArgs>(OnShowZeroChange);
        public ICommand ShowReportCommand
        {
            get
            {
                // The button's enabled state comes from the parameters' own ValidateProperties
                // check.
                return new Command(() => OnShowReport(), () => CustomerLedgerParams.ValidateProperties());
            }
        }
        public ICommand PDFCommand { get { return new Command(OnPDFReport); } }
        public ICommand SendCommand { get { return new Command(OnSendReport); } }
        public ICommand OpenFullScreenDialog => new Command(DisplayFullScreenDialog);
        public ICommand DisplayActionSheetCommand => new Command<object>(OnDisplayActionSheetCommand);
        /// <summary>
        /// An Id above zero and an Id of zero show the same three-option sheet; a negative Id shows
        /// nothing. A dismissed sheet returns a value that matches no case, so nothing runs.
        /// </summary>
        private async void OnDisplayActionSheetCommand(object obj)
        {
            if (CustomerLedgerParams.Id > 0)
            {
                var option = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Download PDF", "Send");
                switch (option)
                {
                    case "Cancel":
                        return;
                    case "Download PDF":
                        OnPDFReport();
                        return;
                    case "Send":
                        OnSendReport();
                        return;
                }
            }
            else if (CustomerLedgerParams.Id == 0)
            {
                var option = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Download PDF", "Send");
                switch (option)
                {
                    case "Cancel":
                        return;
                    case "Download PDF":
                        OnPDFReport();
                        return;
                    case "Send":
                        OnSendReport();
                        return;
                }
            }

        }
        private void OnCustomerChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            // An empty autocomplete value means the text was cleared, so the selection is dropped.
            if (e.Value == "")
            {
                SelectedCustomer = null;
                // Needed because the SelectedCustomer setter does not reset CustomerId when given
                // null.
                CustomerLedgerParams.CustomerId = 0;
            }
        }

        public ICommand CustomerValueCommand { get { return new Command<Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs>(OnCustomerValueChange); } }
        private async void OnCustomerValueChange(Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs e)
        {
            // The typed text is the search filter; a null event argument passes a null filter.
            var list = await _customerService.GetAllCustomers(null, e?.Value);
            // A null service result leaves CustomerList null rather than empty.
            CustomerList = list?.ModelList.ToObservableCollection();
        }
        private void OnMasterGroupChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedMasterGroup = null;
            }
        }
        /// <summary>
        /// Mirrors the checkbox; a null IsChecked counts as unchecked, and the same holds for the
        /// two handlers below.
        /// </summary>
        private void OnShowDetailNarrarionCommand(StateChangedEventArgs e)
        {
            if (e.IsChecked == true)
            {
                IsShowDetailNarration = true;
            }
            else
            {
                IsShowDetailNarration = false;
            }
        }
        private void OnShowZeroChange(StateChangedEventArgs e)
        {
            if (e.IsChecked == true)
            {
                IsShowZero = true;
            }
            else
            {
                IsShowZero = false;
            }
        }
        private void OnShowVoidCommand(StateChangedEventArgs e)
        {
            if (e.IsChecked == true)
            {
                IsShowVoid = true;
            }
            else
            {
                IsShowVoid = false;
            }
        }
        /// <summary>
        /// Builds the report in order: copy toggles and branch ids into the parameters, fetch rows,
        /// tag branch names, compute narration and balances, then filter zero rows and set the
        /// record flags.
        /// </summary>
        private async void OnShowReport()
        {
            var progress = _dialogService.Loading("Loading");
            progress.Show();
            CustomerLedgerParams.ShowZero = IsShowZero;
            CustomerLedgerParams.ShowVoid = IsShowVoid;
            // Each index must be a valid position in BranchList; indices [0, 2] over branches with
            // ids 5, 7 and 9 give BranchIds [5, 9].
            if (SelectedBranchIndices != null)
            {
                List<int> ids = new List<int>();
                foreach (var i in SelectedBranchIndices)
                {
                    ids.Add(BranchList[i].Id);
                }
                CustomerLedgerParams.BranchIds = ids.ToArray();
            }
            else
            {
                // No selection sends an empty array.
                CustomerLedgerParams.BranchIds = new List<int>().ToArray();
            }
            var list = await _customerLedgerReportService.CustomerLedgerReport(CustomerLedgerParams);
            // A null result becomes an empty collection, so the loops below simply run over
            // nothing.
            CustomerLedgerReportItems = list?.ModelList?.ToObservableCollection() ?? new ObservableCollection<CustomerLedgerReportItem>();
            foreach (var item in CustomerLedgerReportItems)
            {
                if (BranchList != null && BranchList.Count > 0)
                {
                    // A row whose BranchId matches no loaded branch gets a null BranchName.
                    item.BranchName = BranchList?.FirstOrDefault(x => x.Id == item.BranchId)?.Name;
                }
            }
            // Runs before the zero-row filter, so running balances are built over every fetched
            // row.
            SetupGridColumn();
            if (IsShowZero == false)
            {
                // Rows in the view model's CurrencyCode are kept when Debit or Credit is non-zero;
                // rows in any other currency are judged on DebitGuest and CreditGuest instead.
                CustomerLedgerReportItems = CustomerLedgerReportItems.Where(x => ((x.CurrencyCode == CurrencyCode && (x.Debit != 0 || x.Credit != 0)) || (x.CurrencyCode != CurrencyCode && (x.DebitGuest != 0 || x.CreditGuest != 0)))).ToObservableCollection();
            }
            // The two flags are always set as opposites from the final row count.
            NoRecordExist = CustomerLedgerReportItems == null || CustomerLedgerReportItems.Count == 0;
            RecordExist = CustomerLedgerReportItems != null && CustomerLedgerReportItems.Count > 0;
            IsBusy = true;
            MasterGroupValidateToggle = false;
            progress.Hide();
            IsBusy = false;
        }
        /// <summary>
        /// Running balance uses the guest amounts: rows with DebitGuest 100, then CreditGuest 30
        /// get balances 100 and 70.
        /// </summary>
        private void SetupGridColumn()
        {
            decimal balance = 0;
            foreach (var item in CustomerLedgerReportItems)
            {
                // A newline separates the two narrations only when detailed text exists, so rows
                // without it stay unchanged.
                var detailedNarration = !string.IsNullOrWhiteSpace(item.DetailedNarration) ? "\n" : "";
                // Appends to the fetched text, so it relies on OnShowReport supplying fresh rows
                // for each run.
                item.Narration = IsShowDetailNarration ? item.Narration + detailedNarration + item.DetailedNarration : item.Narration;
                item.Balance = balance + item.DebitGuest - item.CreditGuest;
                balance = item.Balance;
            }
        }
        private void OnPDFReport()
        {
            var reportName = "CustomerLedgerReport";
            // Sends the shared parameters with the fixed report name CustomerLedgerReport;
            // OnSendReport below does the same.
            PDFReport("CustomerLedgerReport", CustomerLedgerParams, reportName);
        }
        private void OnSendReport()
        {
            var reportName = "CustomerLedgerReport";
            SendReport("CustomerLedgerReport", CustomerLedgerParams, reportName);
        }
        /// <summary>
        /// Either Id case sets both button flags to true.
        /// </summary>
        private void ShowActionButtons()
        {
            if (CustomerLedgerParams.Id > 0)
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
        private void DisplayFullScreenDialog(object obj)
        {
            // The command parameter must be an SfPopupLayout; the popup is sized to its width
            // instead of filling the screen.
            var popup = obj as SfPopupLayout;
            popup.PopupView.IsFullScreen = false;
            popup.PopupView.AutoSizeMode = AutoSizeMode.Width;
            popup.Show();
        }
        #endregion
        /// <summary>
        /// Prepares the form on navigation: record flags, date range, then the branch, customer and
        /// master group lists.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            IProgressDialog progress = _dialogService.Loading("Loading");
            try
            {
                PageTitle = "Customer Ledger Report";
                NoRecordExist = CustomerLedgerReportItems == null || CustomerLedgerReportItems.Count == 0;
                RecordExist = CustomerLedgerReportItems != null && CustomerLedgerReportItems.Count > 0;
                // Replaces the constructor's midnight dates with the current time of day.
                CustomerLedgerParams.From = DateTime.Now.AddMonths(-1);
                CustomerLedgerParams.To = DateTime.Now;
                if (EnableBranch)
                {
                    var list = await _branchService.GetAllBranches();
                    BranchList = list?.ModelList;
                    // A height of 60 shows the branch picker row and 0 collapses it;
                    // MasterGroupHeight works the same way.
                    BranchHeight = 60;
                }
                else
                {
                    if (!EnableBranch)
                    {
                        BranchHeight = 0;
                    }
                }
                // Loads every customer with no filter, so the autocomplete starts with the full
                // list.
                var customers = await _customerService.GetAllCustomers(null, null);
                CustomerList = customers?.ModelList.ToObservableCollection();
                if (MasterGroupEnable)
                {
                    var masterGroupList = await _masterGroupService.GetAllMasterGroup();
                    MasterGroupsList = masterGroupList?.ModelList;
                    MasterGroupHeight = 60;
                }
                else
                {
                    if (!MasterGroupEnable)
                    {
                        MasterGroupHeight = 0;
                    }
                }
            }
            finally
            {
                // Disposed in finally so the dialog is released even when a service call throws.
                if (progress != null)
                {
                    progress.Dispose();
                    progress = null;
                }
            }
        }
    }
}
