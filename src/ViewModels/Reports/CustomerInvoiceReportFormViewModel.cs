/*
 * Runs a sale invoice report for a form page. The page shows customer, status, master group and
 * branch pickers, and their setters write straight into one CustomerInvoiceParams filter object.
 * InitializeAsync loads the picker lists and runs the report once for a default one-month range.
 * OnShowReport turns the chosen branch positions into ids, runs the report again, fills in branch
 * names and per-row balances, and adds a total row. The PDF and send actions pass the same filter
 * object to base-class helpers. The constructor creates CustomerInvoiceParams before any setter
 * can run, and the setters rely on it being there.
 */
using Acr.UserDialogs;
using LorroTix.Models;
using LorroTix.Models.Reports;
using LorroTix.Models.Reports.Parameters;
using LorroTix.Enumerations;
using LorroTix.Extensions;
using LorroTix.Services.Interface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Syncfusion.XForms.ComboBox;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.PopupLayout;
using LorroTix.ViewModels.Base;
using Xamarin.Forms;


namespace LorroTix.ViewModels.Reports
{
    class CustomerInvoiceReportFormViewModel : ViewModelBase
    {
        /// <summary>
        /// Services come from the constructor; the customer and report services are called again
        /// after start-up, each time the user searches or refreshes.
        /// </summary>
        private readonly ICustomerInvoiceReportService _customerInvoiceReportService;
        private readonly IBranchService _branchService;
        private readonly IMasterGroupService _masterGroupService;
        private readonly ICustomerService _customerService;
        private ObservableCollection<CustomerInvoiceReportItem> customerInvoiceReportItems;
        public ObservableCollection<CustomerInvoiceReportItem> CustomerInvoiceReportItems
        {
            get
            {
                return customerInvoiceReportItems;
            }
            set
            {
                // Any assignment, including null, goes on to ShowActionButtons, which reads
                // CustomerInvoiceParams, so that object must exist before the list is set.
                SetProperty(ref customerInvoiceReportItems, value);
                ShowActionButtons();
            }
        }

        /// <summary>
        /// Filter object sent to the report service and to the PDF and send helpers; the picker
        /// setters change its fields in place rather than replacing it.
        /// </summary>
        private CustomerInvoiceParams customerInvoiceParams;
        public CustomerInvoiceParams CustomerInvoiceParams
        {
            get
            {
                return customerInvoiceParams;
            }
            set
            {
                SetProperty(ref customerInvoiceParams, value);
            }
        }


        private ObservableCollection<Customer> customerList;
        public ObservableCollection<Customer> CustomerList
        {
            get { return customerList; }
            set
            {
                SetProperty(ref customerList, value);
            }
        }
        private Customer selectedCustomer;
        public Customer SelectedCustomer
        {
            get { return selectedCustomer; }
            set
            {
                SetProperty(ref selectedCustomer, value);
                // CustomerId is reset before the null check, so clearing the picker leaves no old
                // id behind in the filter.
                CustomerInvoiceParams.CustomerId = null;
                if (selectedCustomer != null)
                {
                    CustomerInvoiceParams.CustomerId = selectedCustomer.Id;
                    // Copies id, name and currency details into a Contact on the filter, so the
                    // report side has the customer's currency without another lookup.
                    CustomerInvoiceParams.Customer = new Contact { Id = selectedCustomer.Id, CurrencyId = SelectedCustomer.CurrencyId, CurrencyCode = selectedCustomer.CurrencyCode, CurrencySymbol = selectedCustomer.CurrencySymbol, Name = selectedCustomer.Name };
                }
            }
        }



        /// <summary>
        /// Filled in InitializeAsync with only the statuses that rank after Pending.
        /// </summary>
        private List<EnumItem> statusList;
        public List<EnumItem> StatusList
        {
            get
            {

                return statusList;
            }
            set
            {
                SetProperty(ref statusList, value);

            }
        }

        private EnumItem selectedStatus;
        public EnumItem SelectedStatus
        {
            get
            {

                return selectedStatus;
            }
            set
            {
                SetProperty(ref selectedStatus, value);
                if (selectedStatus != null)
                {
                    // EnumItem.Value holds the enum's underlying value, so the cast gives back the
                    // SaleInvoiceStatus; a null selection removes the status filter.
                    CustomerInvoiceParams.Status = (SaleInvoiceStatus)selectedStatus.Value;
                }
                else
                {
                    CustomerInvoiceParams.Status = null;
                }


            }
        }

        /// <summary>
        /// Holds positions in BranchList, not branch ids; OnShowReport maps them to ids. For
        /// example, indices [0, 2] with branch ids [5, 7, 9] give BranchIds [5, 9].
        /// </summary>
        private List<int> selectedBranchIndices;
        public List<int> SelectedBranchIndices
        {
            get
            {
                return selectedBranchIndices;
            }
            set
            {
                SetProperty(ref selectedBranchIndices, value);
            }
        }

        private List<Branch> branchList;
        public List<Branch> BranchList
        {
            get
            {
                return branchList;
            }
            set
            {
                SetProperty(ref branchList, value);
            }
        }

        private Branch selectedBranch;
        public Branch SelectedBranch
        {
            get
            {
                return selectedBranch;
            }
            set
            {
                SetProperty(ref selectedBranch, value);
            }
        }


        private List<MasterGroup> masterGroupsList;
        public List<MasterGroup> MasterGroupsList
        {
            get
            {
                return masterGroupsList;
            }
            set
            {
                SetProperty(ref masterGroupsList, value);
            }
        }

        private MasterGroup selectedMasterGroup;
        public MasterGroup SelectedMasterGroup
        {
            get
            {
                return selectedMasterGroup;
            }
            set
            {
                SetProperty(ref selectedMasterGroup, value);
                // The null-conditional means that clearing the group sets MasterGroupId to null,
                // not the previous id.
                CustomerInvoiceParams.MasterGroupId = selectedMasterGroup?.Id;
            }
        }

        /// <summary>
        /// Called by the items setter every time the report list is replaced, whether the filter Id
        /// is positive or not.
        /// </summary>
        void ShowActionButtons()
        {
            if (CustomerInvoiceParams.Id > 0)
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
        /// A field initializer, so the platform downloader is resolved through DependencyService
        /// before the constructor body runs.
        /// </summary>
        readonly IDownloader downloader = DependencyService.Get<IDownloader>();
        public CustomerInvoiceReportFormViewModel(IConnectionService connectionService,
            INavigationService navigationService,
            ICustomerService customerService,
            IBranchService branchService,
            IDialogService dialogService,
            ISettingsService settingService,
            ICustomerInvoiceReportService customerInvoiceReportService,
            IMasterGroupService masterGroupService) : base(connectionService, navigationService, dialogService, settingService)
        {
            // Default range runs from one month before today to today, both at midnight; AddMonths
            // clamps the day, so the 31st becomes the last day of a shorter month.
            CustomerInvoiceParams = new CustomerInvoiceParams
            {
                From = DateTime.Now.Date.AddMonths(-1),
                To = DateTime.Now.Date
            };
            _branchService = branchService;
            _customerInvoiceReportService = customerInvoiceReportService;
            _masterGroupService = masterGroupService;
            _customerService = customerService;
        }

        /// <summary>
        /// Each read of these expression-bodied properties builds a new Command instance.
        /// </summary>
        public ICommand CustomerChangeCommand => new Xamarin.Forms.Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(OnCustomerChange);
        public ICommand StatusChangeCommand => new Xamarin.Forms.Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnStatusChange);
        public ICommand MasterGroupChangeCommand => new Xamarin.Forms.Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnMasterGroupChange);
        public ICommand ShowReportCommand => new Command(OnShowReport);
        public ICommand PDFCommand => new Command(OnPDFReport);
        public ICommand SendCommand => new Command(OnSendReport);

        public ICommand OpenFullScreenDialog { get { return new Command(DisplayFullScreenDialog); } }
        public ICommand DisplayActionSheetCommand => new Xamarin.Forms.Command<object>(OnDisplayActionSheetCommand);
        async void OnDisplayActionSheetCommand(object obj)
        {
            if (this.CustomerInvoiceParams.Id > 0 || this.CustomerInvoiceParams.Id == 0)
            {
                // DisplayActionSheet returns the text of the tapped button, so the case labels
                // below must match these strings exactly; any other result matches no case and
                // does nothing.
                var action = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Download PDF", "Send");
                switch (action)
                {
                    case "Cancel":
                        break;
                    case "Download PDF":
                        {
                            OnPDFReport();
                            break;
                        }

                    case "Send":
                        {
                            OnSendReport();
                            break;
                        }

                }
            }
        }

        void OnCustomerChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            // The as cast makes this true only when Value is the empty string, which happens when
            // the text is cleared; null or non-string values leave the selection as it is.
            if (e.Value as string == "")
            {
                this.SelectedCustomer = null;
            }

        }
        public ICommand CustomerValueCommand => new Xamarin.Forms.Command<Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs>(OnCustomerValueChange);

       async void OnCustomerValueChange(Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs e)
        {
            // Every text change queries customers with the typed value as the search term and
            // replaces CustomerList with the result.
            var response = await _customerService.GetAllCustomers(null, e?.Value);
            this.CustomerList = response?.ModelList.ToObservableCollection();
        }
        void OnStatusChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value as string == "")
            {
                this.SelectedStatus = null;
            }
        }

        void OnMasterGroupChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            if (e.Value as string == "")
            {
                this.SelectedMasterGroup = null;
            }
        }

        async void OnShowReport()
        {

            var progress = _dialogService.Loading("Loading");
            progress.Show();
            // Rebuilds BranchIds on every run from the current indices; with nothing selected, the
            // filter gets an empty array rather than null.
            if (SelectedBranchIndices != null)
            {
                List<int> BranchIds = new List<int>();
                foreach (var item in SelectedBranchIndices)
                {
                    BranchIds.Add(BranchList[item].Id);
                }
                CustomerInvoiceParams.BranchIds = BranchIds.ToArray();
            }
            else
            {
                CustomerInvoiceParams.BranchIds = new List<int>().ToArray();
            }

            // The report runs with whatever the pickers have written into CustomerInvoiceParams so
            // far.
            var response = await _customerInvoiceReportService.CustomerInvoiceReport(CustomerInvoiceParams);
            CustomerInvoiceReportItems = response?.ModelList?.ToObservableCollection();
            foreach (var item in CustomerInvoiceReportItems ?? Enumerable.Empty<CustomerInvoiceReportItem>())
            {
                if (this.BranchList != null && this.BranchList.Count > 0)
                {
                    // Looks up each row's branch name by matching BranchId against the loaded
                    // branches; a row whose id is not found gets a null name, and rows are left
                    // untouched when no branches were loaded.
                    item.BranchName = this.BranchList.FirstOrDefault(x => x.Id == item.BranchId)?.Name;
                }
            }

            // The two flags are always opposites: an empty or null list sets NoRecordExist only.
            this.NoRecordExist = this.CustomerInvoiceReportItems == null || this.CustomerInvoiceReportItems.Count == 0;
            this.RecordExist = this.CustomerInvoiceReportItems != null && this.CustomerInvoiceReportItems.Count > 0;

            // Balances are computed before the total row is added, so the loop does not overwrite
            // the total's own balance.
            SetBalanceColumn();

            if (CustomerInvoiceReportItems != null && CustomerInvoiceReportItems.Count > 0)
            {
                // The initializer sums the rows before Add runs, so the total row does not count
                // itself. It adds home-currency amounts, not each row's own ones. For example,
                // home net amounts of 100 and 50 with paid amounts of 30 and 0 give net 150, paid
                // 30 and balance 120.
                CustomerInvoiceReportItems.Add(new CustomerInvoiceReportItem
                {
                    Number = $"Total ({CurrencyCode})",
                    NetAmount = CustomerInvoiceReportItems.Sum(x => x.NetAmountHome),
                    PaidAmount = CustomerInvoiceReportItems.Sum(x => x.PaidAmountHome),
                    Balance = CustomerInvoiceReportItems.Sum(x => x.NetAmountHome) - CustomerInvoiceReportItems.Sum(x => x.PaidAmountHome)

                });
            }

            this.IsBusy = true;
            this.MasterGroupValidateToggle = false;
            progress.Hide();
            this.IsBusy = false;
        }
        void OnPDFReport()
        {
            // Both PDF and send pass the same report name and stored procedure, together with the
            // current filter, to the base-class helpers.
            var StoreProcedure = "SaleInvoiceReport";
            PDFReport("CustomerInvoiceReport", CustomerInvoiceParams, StoreProcedure);
        }
        void OnSendReport()
        {
            var StoreProcedure = "SaleInvoiceReport";
            SendReport("CustomerInvoiceReport", CustomerInvoiceParams, StoreProcedure);
        }
        private void DisplayFullScreenDialog(object obj)
        {
            // The command parameter must be an SfPopupLayout; the popup is shown at automatic
            // height rather than full screen.
            SfPopupLayout dialog = obj as SfPopupLayout;
            dialog.PopupView.IsFullScreen = false;
            dialog.PopupView.AutoSizeMode = AutoSizeMode.Height;
            dialog.Show();
        }
        private void SetBalanceColumn()
        {
            foreach (var item in CustomerInvoiceReportItems ?? Enumerable.Empty<CustomerInvoiceReportItem>())
            {
                // Balance is in the row's own currency. For example, net 200 and paid 75 give 125.
                item.Balance = item.NetAmount - item.PaidAmount;
            }
        }

        public override async Task InitializeAsync(object data)
        {
            var progress = _dialogService.Loading("Loading");

            // The finally block disposes the loading dialog even when one of the service calls
            // throws.
            try
            {
                PageTitle = "Sale Invoice Report";
                // Branches are loaded before the first report so that its rows can get branch
                // names; a height of 0 collapses the branch picker row.
                if (this.EnableBranch)
                {
                    var response = await _branchService.GetAllBranches();
                    BranchList = response?.ModelList;
                    this.BranchHeight = 60;
                }
                else
                {
                    if (!this.EnableBranch)
                    {
                        this.BranchHeight = 0;
                    }

                }


                // At start-up no branch is chosen yet, so the first report is sent with an empty
                // branch array.
                if (SelectedBranchIndices == null)
                {

                    CustomerInvoiceParams.BranchIds = new List<int>().ToArray();
                }

                // The first report uses the default one-month range set in the constructor.
                var reportResponse = await _customerInvoiceReportService.CustomerInvoiceReport(CustomerInvoiceParams);
                CustomerInvoiceReportItems = reportResponse?.ModelList?.ToObservableCollection();
                foreach (var item in CustomerInvoiceReportItems ?? Enumerable.Empty<CustomerInvoiceReportItem>())
                {
                    if (this.BranchList != null && this.BranchList.Count > 0)
                    {
                        item.BranchName = this.BranchList.FirstOrDefault(x => x.Id == item.BranchId)?.Name;
                    }

                }
                this.NoRecordExist = this.CustomerInvoiceReportItems == null || this.CustomerInvoiceReportItems.Count == 0;
                this.RecordExist = this.CustomerInvoiceReportItems != null && this.CustomerInvoiceReportItems.Count > 0;

                SetBalanceColumn();

                if (CustomerInvoiceReportItems != null && CustomerInvoiceReportItems.Count > 0)
                {
                    CustomerInvoiceReportItems.Add(new CustomerInvoiceReportItem
                    {
                        Number = $"Total ({CurrencyCode})",
                        NetAmount = CustomerInvoiceReportItems.Sum(x => x.NetAmountHome),
                        PaidAmount = CustomerInvoiceReportItems.Sum(x => x.PaidAmountHome),
                        Balance = CustomerInvoiceReportItems.Sum(x => x.NetAmountHome) - CustomerInvoiceReportItems.Sum(x => x.PaidAmountHome)

                    });
                }


                // Both arguments are null, so the customer list loads without a search term; later
                // typing replaces it through OnCustomerValueChange.
                var customersResponse = await _customerService.GetAllCustomers(default, default);
                CustomerList = customersResponse?.ModelList.ToObservableCollection();

                // Keeps only statuses whose value is greater than Pending, so Pending and any
                // lower values are never offered.
                StatusList = EnumHelper.GetItems<SaleInvoiceStatus>().ToList().Where(x => (SaleInvoiceStatus)x.Value > SaleInvoiceStatus.Pending).ToList();


                // Same pattern as the branch picker: groups are loaded only when MasterGroupEnable
                // is set, and a height of 0 hides the row.
                if (this.MasterGroupEnable)
                {
                    var masterGroupsResponse = await _masterGroupService.GetAllMasterGroup();
                    MasterGroupsList = masterGroupsResponse?.ModelList;
                    this.MasterGroupHeight = 60;
                }
                else
                {
                    if (!this.MasterGroupEnable)
                    {
                        this.MasterGroupHeight = 0;
                    }
                };
            }
            finally
            {
                progress.Dispose();
            }
        }
    }
}
