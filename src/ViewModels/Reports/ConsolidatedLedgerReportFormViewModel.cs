/*
 * Backs a form that collects filters for a consolidated ledger report, loads the report rows, and
 * lets the user download or send the result. On initialization it loads customers and vendors, and
 * also branches and master groups when the base-class flags turn those on. Choices made in the
 * form are copied into one shared ConsolidatedLedgerParams object, which the report service, the
 * PDF helper and the send helper all read. Showing the report needs the customer and vendor to
 * share a currency. It then turns the chosen branch positions into branch ids, fetches the rows,
 * and fills in branch names and a running balance on each row.
 */
using Acr.UserDialogs;
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Syncfusion.XForms.PopupLayout;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace LorroTix.ViewModels.Reports
{
    class ConsolidatedLedgerReportFormViewModel : ViewModelBase
    {
        #region private Variables
        /// <summary>
        /// Obtained from the Xamarin.Forms DependencyService when the object is constructed, not
        /// passed through the constructor like the other services.
        /// </summary>
        private readonly IDownloader downloader = DependencyService.Get<IDownloader>();
        private readonly IConsolidatedLedgerReportService _consolidatedLedgerReportService;
        private readonly IMasterGroupService _masterGroupService;
        private readonly ICustomerService _customerService;
        private readonly IVendorService _vendorService;
        private readonly IBranchService _branchService;
        private ObservableCollection<ConsolidatedLedgerReportItem> consolidatedLedgerReportItems;
        private ConsolidatedLedgerParams consolidatedLedgerParams;
        private ObservableCollection<Customer> customerList;
        private Customer selectedCustomer;
        private ObservableCollection<Vendor> vendorList;
        private Vendor selectedVendor;
        /// <summary>
        /// Holds positions in BranchList, not branch ids; OnShowReport converts them to ids before
        /// calling the report service.
        /// </summary>
        private List<int> selectedBranchIndices;
        private List<Branch> branchList;
        private Branch selectedBranch;
        private List<MasterGroup> masterGroupsList;
        private MasterGroup selectedMasterGroup;
        /// <summary>
        /// These are the default column header texts. Selecting a customer replaces them with
        /// versions that carry the customer's currency code.
        /// </summary>
        private string debitHeader = "Debit";
        private string creditHeader = "Credit";
        private string balanceHeader = "Balance";
        #endregion
        public ConsolidatedLedgerReportFormViewModel(
            IConnectionService connectionService,
            INavigationService navigationService,
            ICustomerService customerService,
            IVendorService vendorService,
            IDialogService dialogService,
            ISettingsService settingService,
            IConsolidatedLedgerReportService consolidatedLedgerReportService,
            IBranchService branchService,
            IMasterGroupService masterGroupService) : base(connectionService, navigationService, dialogService, settingService)
        {
            // Sets the default range from one month before today to today, with the time stripped
            // by Date. For example, on 15 March, From is 15 February and To is 15 March.
            // _settingsService comes from the base class, whose constructor has already run by
            // this point.
            ConsolidatedLedgerParams = new ConsolidatedLedgerParams
            {
                From = DateTime.Now.Date.AddMonths(-1),
                To = DateTime.Now.Date,
                CurrencyCode = _settingsService.CurrencyCodeSetting
            };
            _consolidatedLedgerReportService = consolidatedLedgerReportService;
            _masterGroupService = masterGroupService;
            _customerService = customerService;
            _vendorService = vendorService;
            _branchService = branchService;
        }

        #region Observable Properties
        /// <summary>
        /// Assigning items, including null, also refreshes the copy/print and option button flags
        /// through ShowActionButtons.
        /// </summary>
        public ObservableCollection<ConsolidatedLedgerReportItem> ConsolidatedLedgerReportItems
        {
            get { return consolidatedLedgerReportItems; }
            set
            {
                SetProperty(ref consolidatedLedgerReportItems, value);
                ShowActionButtons();
            }
        }

        public ConsolidatedLedgerParams ConsolidatedLedgerParams
        {
            get { return consolidatedLedgerParams; }
            set
            {
                SetProperty(ref consolidatedLedgerParams, value);
            }
        }

        public ObservableCollection<Customer> CustomerList
        {
            get { return customerList; }
            set { SetProperty(ref customerList, value); }
        }
        public Customer SelectedCustomer
        {
            get { return selectedCustomer; }
            set
            {
                // A non-null customer copies its id and a new Contact built from its fields into
                // the params. It also relabels the headers, so a currency code of "USD" gives
                // "Debit(USD)". Clearing the customer nulls only Customer; CustomerId keeps its
                // value until OnCustomerChange sets it to 0.
                SetProperty(ref selectedCustomer, value);
                if (selectedCustomer != null)
                {
                    ConsolidatedLedgerParams.CustomerId = selectedCustomer != null ? selectedCustomer.Id : 0;
                    ConsolidatedLedgerParams.Customer = new Contact() { Id = selectedCustomer.Id, CurrencyId = SelectedCustomer.CurrencyId, CurrencyCode = selectedCustomer.CurrencyCode, CurrencySymbol = selectedCustomer.CurrencySymbol, Name = selectedCustomer.Name };
                    DebitHeader = "Debit" + "(" + selectedCustomer.CurrencyCode + ")";
                    CreditHeader = "Credit" + "(" + selectedCustomer.CurrencyCode + ")";
                    BalanceHeader = "Balance" + "(" + selectedCustomer.CurrencyCode + ")";
                }
                else
                {
                    ConsolidatedLedgerParams.Customer = null;
                }
            }
        }

        public ObservableCollection<Vendor> VendorList
        {
            get { return vendorList; }
            set { SetProperty(ref vendorList, value); }
        }
        public Vendor SelectedVendor
        {
            get { return selectedVendor; }
            set
            {
                // Selecting a vendor writes only VendorId into the params. Clearing it nulls the
                // params' Vendor object, and VendorId is reset separately by OnVendorChange.
                SetProperty(ref selectedVendor, value);
                if (selectedVendor != null)
                {
                    ConsolidatedLedgerParams.VendorId = selectedVendor != null ? selectedVendor.Id : 0;
                }
                else
                {
                    ConsolidatedLedgerParams.Vendor = null;
                }
            }
        }
        public List<int> SelectedBranchIndices
        {
            get { return selectedBranchIndices; }
            set { SetProperty(ref selectedBranchIndices, value); }
        }

        public List<Branch> BranchList
        {
            get { return branchList; }
            set { SetProperty(ref branchList, value); }
        }
        public Branch SelectedBranch
        {
            get { return selectedBranch; }
            set { SetProperty(ref selectedBranch, value); }
        }
        public List<MasterGroup> MasterGroupsList
        {
            get { return masterGroupsList; }
            set { SetProperty(ref masterGroupsList, value); }
        }

        public MasterGroup SelectedMasterGroup
        {
            get { return selectedMasterGroup; }
            set
            {
                SetProperty(ref selectedMasterGroup, value);
                // MasterGroupId becomes null when the selection is cleared, so a cleared group is
                // sent as no group rather than as id 0.
                ConsolidatedLedgerParams.MasterGroupId = selectedMasterGroup?.Id;
            }
        }

        public string DebitHeader
        {
            get { return debitHeader; }
            set { SetProperty(ref debitHeader, value); }
        }

        public string CreditHeader
        {
            get { return creditHeader; }
            set { SetProperty(ref creditHeader, value); }
        }

        public string BalanceHeader
        {
            get { return balanceHeader; }
            set { SetProperty(ref balanceHeader, value); }
        }

        #endregion

        #region Commands
        /// <summary>
        /// Each read of these command properties builds a new Command object bound to the matching
        /// handler.
        /// </summary>
        public ICommand CustomerChangeCommand
        {
            get { return new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(OnCustomerChange); }
        }

        public ICommand CustomerValueCommand
        {
            get { return new Command<Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs>(OnCustomerValueChange); }
        }

        public ICommand VendorChangeCommand
        {
            get { return new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(OnVendorChange); }
        }

        public ICommand MasterGroupChangeCommand
        {
            get { return new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnMasterGroupChange); }
        }

        public ICommand ShowReportCommand
        {
            // The command's ability to run comes from ConsolidatedLedgerParams.ValidateProperties,
            // as evaluated by the Command.
            get { return new Command(OnShowReport, () => ConsolidatedLedgerParams.ValidateProperties()); }
        }

        public ICommand PDFCommand
        {
            get { return new Command(OnPDFReport); }
        }

        public ICommand SendCommand
        {
            get { return new Command(OnSendReport); }
        }

        public ICommand OpenFullScreenDialog
        {
            get { return new Command(DisplayFullScreenDialog); }
        }

        public ICommand DisplayActionSheetCommand
        {
            get { return new Command<object>(OnDisplayActionSheetCommand); }
        }
        #endregion

        #region Command Methods 
        async void OnDisplayActionSheetCommand(object obj)
        {
            if (ConsolidatedLedgerParams.Id > 0 || ConsolidatedLedgerParams.Id == 0)
            {
                // The returned string is the title of the tapped button, so the case labels below
                // must match these exact texts. A dismissal that matches no label does nothing.
                string action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Download PDF", new[] { "Send" });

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

        /// <summary>
        /// Re-queries customers with the typed text as a filter each time the value changes. A null
        /// service result leaves CustomerList null.
        /// </summary>
        private async void OnCustomerValueChange(Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs e)
        {
            CustomerList = (await _customerService.GetAllCustomers(null, e?.Value))?.ModelList.ToObservableCollection();
        }
        private void OnCustomerChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            // The autocomplete reports an empty string when its text is cleared; only in that case
            // are the selection and CustomerId reset.
            if (e.Value == "")
            {
                SelectedCustomer = null;
                ConsolidatedLedgerParams.CustomerId = 0;
            }
        }

        private void OnVendorChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedVendor = null;
                ConsolidatedLedgerParams.VendorId = 0;
            }
        }
        /// <summary>
        /// Clearing the combo box clears the master group, which also sets MasterGroupId to null
        /// through the SelectedMasterGroup setter.
        /// </summary>
        private void OnMasterGroupChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedMasterGroup = null;
            }
        }

        private async void OnShowReport()
        {
            // Compares the CurrencyId of both selected parties; a mismatch only shows a toast and
            // no request is made.
            if (SelectedCustomer.CurrencyId == SelectedVendor.CurrencyId)
            {
                IProgressDialog progressDialog = _dialogService.Loading("Loading");
                progressDialog.Show();

                // Maps each selected position to the id of the branch at that position. For
                // example, indices [0,2] over branches with ids 5, 7 and 9 give BranchIds [5,9].
                // When no indices are set, BranchIds keeps whatever value it already had.
                if (SelectedBranchIndices != null)
                {
                    List<int> branchIds = new List<int>();

                    foreach (int i in SelectedBranchIndices)
                    {
                        branchIds.Add(BranchList[i].Id);
                    }
                    ConsolidatedLedgerParams.BranchIds = branchIds.ToArray();
                }

                // A null service result or a null ModelList produces null items; the loop and the
                // checks below treat null as an empty report.
                ConsolidatedLedgerReportItems = (await _consolidatedLedgerReportService.ConsolidatedLedgerReport(ConsolidatedLedgerParams))?.ModelList?.ToObservableCollection();
                
                foreach (var item in ConsolidatedLedgerReportItems ?? Enumerable.Empty<ConsolidatedLedgerReportItem>())
                {
                    if (BranchList != null && BranchList.Count > 0)
                    {
                        // Branch names are looked up by id in the loaded BranchList; a row whose
                        // BranchId has no match gets a null name.
                        item.BranchName = BranchList.FirstOrDefault(x => x.Id == item.BranchId)?.Name;
                    }
                }
                // Must run after the items are assigned, because it walks them in the order the
                // service returned them.
                SetupGridColumn();
                // These two flags are always complements, driven by the same null-or-empty test.
                NoRecordExist = ConsolidatedLedgerReportItems == null || ConsolidatedLedgerReportItems.Count == 0;
                RecordExist = ConsolidatedLedgerReportItems != null && ConsolidatedLedgerReportItems.Count > 0;

                IsBusy = true;

                MasterGroupValidateToggle = false;
                progressDialog.Hide();

                IsBusy = false;
                progressDialog = null;
            }
            else
            {
                _dialogService.ShowToast("Customer and Vendor currency must be same.");
            }

        }

        /// <summary>
        /// Overwrites each row's Balance with a running total that starts at 0 and adds DebitGuest
        /// minus CreditGuest for each row. For example, rows (100,0), (0,30) and (50,20) get
        /// balances 100, 70 and 100.
        /// </summary>
        private void SetupGridColumn()
        {
            decimal balance = 0;
            foreach (var item in ConsolidatedLedgerReportItems ?? Enumerable.Empty<ConsolidatedLedgerReportItem>())
            {
                item.Balance = balance + item.DebitGuest - item.CreditGuest;
                balance = item.Balance;
            }
        }

        private void ShowActionButtons()
        {
            if (ConsolidatedLedgerParams.Id > 0)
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

        /// <summary>
        /// Passes the shared params to the base-class PDF helper, using the same string for both
        /// the report name and the suffix.
        /// </summary>
        private void OnPDFReport()
        {
            string suffix = "ConsolidatedLedgerReport";
            PDFReport("ConsolidatedLedgerReport", ConsolidatedLedgerParams, suffix);
        }

        /// <summary>
        /// Passes the shared params to the base-class send helper, with the same report name and
        /// suffix as the PDF path.
        /// </summary>
        private void OnSendReport()
        {
            string suffix = "ConsolidatedLedgerReport";
            SendReport("ConsolidatedLedgerReport", ConsolidatedLedgerParams, suffix);
        }

        /// <summary>
        /// Expects the command parameter to be the SfPopupLayout itself. It sets the popup to size
        /// its height to its content instead of going full screen, then shows it.
        /// </summary>
        private void DisplayFullScreenDialog(object obj)
        {
            SfPopupLayout popupLayout = obj as SfPopupLayout;

            popupLayout.PopupView.IsFullScreen = false;
            popupLayout.PopupView.AutoSizeMode = AutoSizeMode.Height;
            popupLayout.Show(false);
        }
        #endregion

        #region Overrides
        public override async Task InitializeAsync(object data)
        {
            // The progress dialog is disposed when the using block ends, after all the lists below
            // have loaded.
            using (IProgressDialog progressDialog = _dialogService.Loading("Loading"))
            {
                PageTitle = "Consolidated Ledger Report";
                
                // No report has been fetched yet, so this normally starts with NoRecordExist true
                // and RecordExist false.
                NoRecordExist = ConsolidatedLedgerReportItems == null || ConsolidatedLedgerReportItems.Count == 0;
                RecordExist = ConsolidatedLedgerReportItems != null && ConsolidatedLedgerReportItems.Count > 0;

                // Loads all customers with no filters. The same service is called again with the
                // typed text by OnCustomerValueChange.
                CustomerList = (await _customerService.GetAllCustomers(null, null))?.ModelList.ToObservableCollection();

                VendorList = (await _vendorService.GetAllVendors(null))?.ModelList.ToObservableCollection();

                // The branch list is loaded only when branches are enabled. A height of 60 shows
                // the branch row and 0 collapses it. OnShowReport relies on this list to map
                // indices and names.
                if (EnableBranch)
                {
                    BranchList = (await _branchService.GetAllBranches())?.ModelList;
                    BranchHeight = 60;
                }
                else
                {
                    if (!EnableBranch)
                    { BranchHeight = 0; }
                }

                // Master groups follow the same pattern: the list loads and the row is shown at
                // height 60 only when enabled, otherwise the row is collapsed to 0.
                if (MasterGroupEnable)
                {
                    MasterGroupsList = (await _masterGroupService.GetAllMasterGroup())?.ModelList;
                    MasterGroupHeight = 60;
                }
                else
                {
                    if (!MasterGroupEnable)
                    { MasterGroupHeight = 0; }
                }
            }
        }
        #endregion
    }
}
