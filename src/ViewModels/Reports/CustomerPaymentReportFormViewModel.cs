/*
 * Drives a receive-money report screen: the user sets filters (date range, customer, branches,
 * status, master group), the view model sends them to the report service, and the result list is
 * shown with a total row added at the end. The filter pickers write straight into one shared
 * CustomerPaymentParams object through their setters, so that object must exist before any binding
 * fires. InitializeAsync loads branches, runs a first report with the default month range, then
 * fills the customer, status and master-group pickers. Show, PDF and send all read the same params
 * object, so they reflect whatever filters are set at that moment.
 */
using Acr.UserDialogs;
using LorroTix.Enumerations;
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;

namespace LorroTix.ViewModels.Reports
{
    /// <summary>
    /// Binds the report form to its services and holds the filter state between user actions.
    /// </summary>
    internal class CustomerPaymentReportFormViewModel : ViewModelBase
    {
        /// <summary>
        /// Injected services; the constructor assigns them and nothing else replaces them.
        /// </summary>
        private readonly ICustomerPaymentReportService _customerPaymentReportService;
        private readonly IMasterGroupService _masterGroupService;
        private readonly IBranchService _branchService;
        private readonly ICustomerService _customerService;

        private ObservableCollection<CustomerPaymentReportItem> customerPaymentReportItems;
        public ObservableCollection<CustomerPaymentReportItem> CustomerPaymentReportItems
        {
            get { return customerPaymentReportItems; }
            set
            {
                // Every new result collection refreshes the copy/print and option button flags
                // through ShowActionButtons.
                SetProperty(ref customerPaymentReportItems, value);
                ShowActionButtons();
            }
        }

        /// <summary>
        /// Shared filter object; the selection setters below write into it, and each report, PDF or
        /// send call passes it on as is.
        /// </summary>
        private CustomerPaymentParams customerPaymentParams;
        public CustomerPaymentParams CustomerPaymentParams
        {
            get { return customerPaymentParams; }
            set
            {
                SetProperty(ref customerPaymentParams, value);
            }
        }

        private ObservableCollection<Customer> customerList;
        public ObservableCollection<Customer> CustomerList
        {
            get { return customerList; }
            set { SetProperty(ref customerList, value); }
        }

        private Customer selectedCustomer;
        public Customer SelectedCustomer
        {
            get { return selectedCustomer; }
            set
            {
                SetProperty(ref selectedCustomer, value);
                // CustomerId is cleared first, so setting SelectedCustomer to null leaves no stale
                // customer filter behind. The earlier Customer contact is not cleared.
                CustomerPaymentParams.CustomerId = null;
                if (selectedCustomer != null)
                {
                    CustomerPaymentParams.CustomerId = selectedCustomer.Id;
                    // Builds a contact from the selected customer so the params carry its currency
                    // code and symbol as well as its id.
                    CustomerPaymentParams.Customer = new Models.Contact
                    {
                        Id = selectedCustomer.Id,
                        CurrencyId = SelectedCustomer.CurrencyId,
                        CurrencyCode = selectedCustomer.CurrencyCode,
                        CurrencySymbol = selectedCustomer.CurrencySymbol,
                        Name = selectedCustomer.Name
                    };
                }
            }
        }

        /// <summary>
        /// Positions within BranchList, not branch ids; OnShowReport turns them into ids.
        /// </summary>
        private List<int> selectedBranchIndices;
        public List<int> SelectedBranchIndices
        {
            get { return selectedBranchIndices; }
            set
            {
                SetProperty(ref selectedBranchIndices, value);
            }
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
            set
            {
                SetProperty(ref selectedBranch, value);
            }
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
                // The selected item's Value is cast to CustomerPaymentStatus; clearing the
                // selection removes the status filter.
                SetProperty(ref selectedStatus, value);
                if (selectedStatus != null)
                    CustomerPaymentParams.Status = (CustomerPaymentStatus)selectedStatus.Value;
                else
                    CustomerPaymentParams.Status = null;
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
            set
            {
                SetProperty(ref selectedMasterGroup, value);
                // A null selection writes a null MasterGroupId, which removes that filter.
                CustomerPaymentParams.MasterGroupId = selectedMasterGroup?.Id;
            }
        }

        /// <summary>
        /// Both branches set both flags to true, so the buttons show after any report load.
        /// </summary>
        private void ShowActionButtons()
        {
            if (CustomerPaymentParams.Id > 0)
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

        public CustomerPaymentReportFormViewModel(IConnectionService connectionService, INavigationService navigationService,
            ICustomerService customerService, IBranchService branchService, IDialogService dialogService, ISettingsService settingService,
            ICustomerPaymentReportService customerPaymentReportService, IMasterGroupService masterGroupService)
            : base(connectionService, navigationService, dialogService, settingService)
        {
            // The default range runs from one month before today to today. For example, with today
            // as 15 March, From is 15 February at midnight and To is 15 March at midnight. It is
            // set before any service call because the selection setters dereference
            // CustomerPaymentParams.
            CustomerPaymentParams = new CustomerPaymentParams
            {
                From = DateTime.Now.Date.AddMonths(-1),
                To = DateTime.Now.Date
            };

            _customerPaymentReportService = customerPaymentReportService;
            _masterGroupService = masterGroupService;
            _customerService = customerService;
            _branchService = branchService;
        }

        /// <summary>
        /// These expression-bodied properties build a new Command object each time the binding
        /// reads them.
        /// </summary>
        public ICommand CustomerChangeCommand => new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(new Action<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(OnCustomerChange));
        public ICommand StatusChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(new Action<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnStatusChange));
        public ICommand MasterGroupChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(new Action<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnMasterGroupChange));
        public ICommand ShowReportCommand => new Command(new System.Action(OnShowReport));
        public ICommand PDFCommand => new Command(new System.Action(OnPDFReport));
        public ICommand SendCommand => new Command(new System.Action(OnSendReport));
        public ICommand OpenFullScreenDialog => new Command(DisplayFullScreenDialog);
        public ICommand DisplayActionSheetCommand => new Command<object>(OnDisplayActionSheetCommand);

        /// <summary>
        /// The condition holds for any non-negative Id.
        /// </summary>
        private async void OnDisplayActionSheetCommand(object obj)
        {
            if (CustomerPaymentParams.Id > 0 || CustomerPaymentParams.Id == 0)
            {
                // Matches on the exact button captions, so a caption and its case label must
                // change together. Cancel, or a null result from dismissing the sheet, matches no
                // action.
                string result = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Download PDF", "Send");
                switch (result)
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
        /// An empty value means the autocomplete text was cleared. The selection is then reset,
        /// which also clears CustomerId.
        /// </summary>
        private void OnCustomerChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
                SelectedCustomer = null;
        }

        public ICommand CustomerValueCommand => new Command<Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs>(new Action<Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs>(OnCustomerValueChange));

        /// <summary>
        /// Runs on each keystroke of the customer autocomplete and searches with the typed text. A
        /// null response sets CustomerList to null rather than leaving the old list.
        /// </summary>
        private async void OnCustomerValueChange(Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs e)
        {
            var resp = await _customerService.GetAllCustomers(null, e?.Value);
            CustomerList = resp != null ? resp.ModelList.ToObservableCollection() : null;
        }

        private void OnStatusChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
                SelectedStatus = null;
        }

        private void OnMasterGroupChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
                SelectedMasterGroup = null;
        }

        /// <summary>
        /// Rebuilds the whole result list, so the total row added below is never counted twice.
        /// </summary>
        private async void OnShowReport()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();

            // BranchIds is only replaced when indices exist; otherwise the branch filter from an
            // earlier run stays in the params. Each index must lie within BranchList.
            if (SelectedBranchIndices != null)
            {
                var branchIdsArrays = new List<int>();

                // For example, indices [0, 2] with branch ids [5, 7, 9] give BranchIds [5, 9].
                foreach (int i in SelectedBranchIndices)
                {
                    branchIdsArrays.Add(BranchList[i].Id);
                }

                CustomerPaymentParams.BranchIds = branchIdsArrays.ToArray();
            }

            var resp = await _customerPaymentReportService.CustomerPaymentReport(CustomerPaymentParams);
            CustomerPaymentReportItems = resp != null ? resp.ModelList?.ToObservableCollection() : null;

            // Fills each row's branch name by matching BranchId against the loaded branches. A row
            // with no match gets a null name.
            if (CustomerPaymentReportItems != null)
            {
                foreach (var item in CustomerPaymentReportItems)
                {
                    if (BranchList != null && BranchList.Count > 0)
                        item.BranchName = BranchList.FirstOrDefault(x => x.Id == item.BranchId)?.Name;
                }
            }

            // Evaluated before the total row is added, so these flags reflect only the real result
            // rows.
            NoRecordExist = CustomerPaymentReportItems == null || CustomerPaymentReportItems.Count == 0;
            RecordExist = CustomerPaymentReportItems != null && CustomerPaymentReportItems.Count > 0;

            IsBusy = true;

            if (CustomerPaymentReportItems != null && CustomerPaymentReportItems.Count > 0)
            {
                // The initializer sums run before Add, so the total row is not part of its own
                // sums. Home-currency amounts are summed into the plain amount fields, labelled
                // with the base CurrencyCode. For example, rows with TotalAmountHome 100 and 250
                // give a TotalAmount of 350.
                CustomerPaymentReportItems.Add(new CustomerPaymentReportItem
                {
                    CustomerCode = $"Total ({CurrencyCode})",
                    TotalAmount = CustomerPaymentReportItems.Sum(x => x.TotalAmountHome),
                    PaymentAllocatedAmount = CustomerPaymentReportItems.Sum(x => x.PaymentAllocatedAmountHome),
                    AllocatedAmount = CustomerPaymentReportItems.Sum(x => x.AllocatedAmountHome)
                });
            }

            MasterGroupValidateToggle = false;

            dialog.Hide();
            IsBusy = false;
        }

        /// <summary>
        /// PDF and send use the "CustomerPaymentReport" report key with the ReceiveMoneyReport
        /// template and pass the current filters.
        /// </summary>
        private void OnPDFReport()
        {
            var templateName = "ReceiveMoneyReport";
            PDFReport("CustomerPaymentReport", CustomerPaymentParams, templateName);
        }

        private void OnSendReport()
        {
            var templateName = "ReceiveMoneyReport";
            SendReport("CustomerPaymentReport", CustomerPaymentParams, templateName);
        }

        /// <summary>
        /// Resolved once per view model instance from the DependencyService global instance.
        /// </summary>
        readonly IDownloader downloader = DependencyService.Get<IDownloader>(DependencyFetchTarget.GlobalInstance);
        /// <summary>
        /// The command parameter must be an SfPopupLayout. The popup is shown sized to its content
        /// height, not full screen.
        /// </summary>
        private void DisplayFullScreenDialog(object obj)
        {
            SfPopupLayout popupLayout = obj as SfPopupLayout;
            popupLayout.PopupView.IsFullScreen = false;
            popupLayout.PopupView.AutoSizeMode = AutoSizeMode.Height;
            popupLayout.Show(false);
        }

        /// <summary>
        /// The loading dialog is disposed when the block ends, including when a service call
        /// throws.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            using (var dialog = _dialogService.Loading("Loading"))
            {
                PageTitle = "Receive Money Report";

                // Branches load before the report so that rows can get branch names. BranchHeight
                // 60 or 0 shows or hides the branch row.
                if (EnableBranch)
                {
                    var branchResp = await _branchService.GetAllBranches();
                    BranchList = branchResp?.ModelList;

                    BranchHeight = 60;
                }
                else
                {
                    if (!EnableBranch)
                        BranchHeight = 0;
                }

                // The first report uses only the default date range, since no picker has been set
                // yet.
                var resp = await _customerPaymentReportService.CustomerPaymentReport(CustomerPaymentParams);
                CustomerPaymentReportItems = resp != null ? resp.ModelList?.ToObservableCollection() : null;

                if (CustomerPaymentReportItems != null)
                {
                    foreach (var item in CustomerPaymentReportItems)
                    {
                        if (BranchList != null && BranchList.Count > 0)
                            item.BranchName = BranchList.FirstOrDefault(x => x.Id == item.BranchId)?.Name;
                    }
                }

                RecordExist = CustomerPaymentReportItems != null && CustomerPaymentReportItems.Count > 0;

                if (CustomerPaymentReportItems != null && CustomerPaymentReportItems.Count > 0)
                {
                    decimal totalAmount = 0;
                    decimal allocatedAmount = 0;

                    // Each item has exactly one code in the distinct list, so each item is added
                    // once and the result equals a plain sum over all rows. For example, codes A
                    // (100, 50) and B (200) give a totalAmount of 350.
                    foreach (var item in CustomerPaymentReportItems.Select(x => x.CustomerCode).Distinct())
                    {
                        totalAmount += CustomerPaymentReportItems.Where(x => x.CustomerCode == item).Sum(y => y.TotalAmountHome);
                        allocatedAmount += CustomerPaymentReportItems.Where(x => x.CustomerCode == item).Sum(y => y.PaymentAllocatedAmountHome);
                    }

                    // Built the same way as in OnShowReport, with the home-currency sums going
                    // into the plain amount fields.
                    CustomerPaymentReportItems.Add(new CustomerPaymentReportItem
                    {
                        CustomerCode = $"Total ({CurrencyCode})",
                        TotalAmount = totalAmount,
                        PaymentAllocatedAmount = allocatedAmount,
                        AllocatedAmount = CustomerPaymentReportItems.Sum(x => x.AllocatedAmountHome)
                    });
                }

                NoRecordExist = CustomerPaymentReportItems == null || CustomerPaymentReportItems.Count == 0;

                // Loads the customer picker with no search text. Unlike the report call, a null
                // ModelList here is not guarded.
                var respCust = await _customerService.GetAllCustomers(null, null);
                CustomerList = respCust != null ? respCust.ModelList.ToObservableCollection() : null;

                // Keeps only the statuses whose enum value is greater than Pending, so the order
                // of the enum members decides what the picker offers.
                StatusList = EnumHelper.GetItems<CustomerPaymentStatus>().ToList()
                    .Where(x => (CustomerPaymentStatus)x.Value > CustomerPaymentStatus.Pending).ToList();

                // Mirrors the branch logic: the master groups load only when enabled, and
                // MasterGroupHeight 60 or 0 shows or hides that row.
                if (MasterGroupEnable)
                {
                    var respMgGrp = await _masterGroupService.GetAllMasterGroup();
                    MasterGroupsList = respMgGrp?.ModelList;
                    MasterGroupHeight = 60;
                }
                else
                {
                    if (!MasterGroupEnable)
                        MasterGroupHeight = 0;
                }
            }
        }
    }
}
