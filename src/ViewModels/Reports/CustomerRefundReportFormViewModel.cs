/*
 * Runs the customer refund report form: it loads lookup lists, fetches refund rows for the current
 * filter, and lets the user narrow the results by branch, customer, master group and status. Each
 * picker's setter writes its choice straight into the shared CustomerRefundReportParams object.
 * InitializeAsync fills the lists and runs a first report with the default one-month date range.
 * OnShowReport reruns the report with the current filters. Both paths fill each row's BranchName
 * from BranchList and set the record-exists flags, and the PDF and send actions reuse the same
 * parameter object.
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
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;
using AutoCompleteSelectionChangedEventArgs = Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs;
using AutoCompleteValueChangedEventArgs = Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs;
using ComboBoxSelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;

namespace LorroTix.ViewModels.Reports
{
    /// <summary>
    /// Bound as the view's context. The parameter object is created in the constructor and never
    /// replaced here, so the filter setters below can dereference it without a null check.
    /// </summary>
    class CustomerRefundReportFormViewModel : ViewModelBase
    {
        /// <summary>
        /// Returns the report rows for a CustomerRefundReportParams filter. It is called both on
        /// page load and on every explicit show.
        /// </summary>
        private readonly ICustomerRefundReportService _customerRefundReportService;
        /// <summary>
        /// Resolved through the Xamarin DependencyService when the instance is built, not passed
        /// into the constructor like the other services.
        /// </summary>
        private readonly IDownloader downloader = DependencyService.Get<IDownloader>();
        private readonly IBranchService _branchService;
        private readonly IMasterGroupService _masterGroupService;
        private readonly ICustomerService _customerService;

        /// <summary>
        /// Null after a failed or empty response, so readers must check for null as well as Count.
        /// </summary>
        private ObservableCollection<CustomerRefundReportItem> customerRefundReportItems;
        public ObservableCollection<CustomerRefundReportItem> CustomerRefundReportItems
        {
            get
            {
                return customerRefundReportItems;
            }
            set
            {
                // Assigning the rows also refreshes the copy/print and option button flags.
                SetProperty(ref customerRefundReportItems, value);
                ShowActionButtons();
            }
        }

        /// <summary>
        /// Single filter object shared by all selectors, the report query, and the PDF and send
        /// actions.
        /// </summary>
        private CustomerRefundReportParams customerRefundReportParams;

        public CustomerRefundReportParams CustomerRefundReportParams
        {
            get
            {
                return customerRefundReportParams;
            }
            set
            {
                SetProperty(ref customerRefundReportParams, value);
            }
        }

        private void ShowActionButtons()
        {
            // Both branches turn both buttons on, so a row Id of zero or less gives the same
            // result as a positive one.
            if (CustomerRefundReportParams.Id > 0)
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
        /// Positions into BranchList, not branch ids; OnShowReport turns them into ids.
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

        private ObservableCollection<Customer> customerList;
        public ObservableCollection<Customer> CustomerList
        {
            get
            {
                return customerList;
            }
            set
            {
                SetProperty(ref customerList, value);
            }
        }

        private Customer selectedCustomer;
        public Customer SelectedCustomer
        {
            get
            {
                return selectedCustomer;
            }
            set
            {
                SetProperty(ref selectedCustomer, value);
                // The id is cleared first so that setting the customer to null also removes the
                // customer filter.
                CustomerRefundReportParams.CustomerId = null;
                if (selectedCustomer != null)
                {
                    CustomerRefundReportParams.CustomerId = selectedCustomer.Id;
                }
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
                // A null group gives a null MasterGroupId, which removes that filter.
                CustomerRefundReportParams.MasterGroupId = selectedMasterGroup?.Id;
            }
        }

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
                    // The item's Value is cast back to the enum; StatusList holds only items built
                    // from CustomerRefundStatus, so the cast matches.
                    CustomerRefundReportParams.Status = (CustomerRefundStatus)selectedStatus.Value;
                }
                else
                {
                    CustomerRefundReportParams.Status = null;
                }
            }
        }

        public CustomerRefundReportFormViewModel(
            IConnectionService connectionService,
            INavigationService navigationService,
            ICustomerService customerService,
            IBranchService branchService,
            IDialogService dialogService,
            ISettingsService settingService,
            ICustomerRefundReportService customerRefundReportService,
            IMasterGroupService masterGroupService) : base(connectionService, navigationService, dialogService, settingService)
        {
            // The default range runs from one month before today to today, both at midnight.
            // AddMonths clamps the day, so on the 31st after a 30-day month, From falls on the
            // 30th.
            CustomerRefundReportParams = new CustomerRefundReportParams()
            {
                From = DateTime.Now.Date.AddMonths(-1),
                To = DateTime.Now.Date
            };
            _customerRefundReportService = customerRefundReportService;
            _branchService = branchService;
            _masterGroupService = masterGroupService;
            _customerService = customerService;
        }
        private bool isShowVoid;
        public bool IsShowVoid
        {
            get
            {
                return isShowVoid;
            }
            set
            {
                SetProperty(ref isShowVoid, value);
            }
        }

        /// <summary>
        /// Each read of these expression-bodied properties builds a new Command instance wrapping
        /// the handler.
        /// </summary>
        public ICommand CustomerChangeCommand => new Command<AutoCompleteSelectionChangedEventArgs>(OnCustomerChange);
        public ICommand StatusChangeCommand => new Command<ComboBoxSelectionChangedEventArgs>(OnStatusChange);
        public ICommand MasterGroupChangeCommand => new Command<ComboBoxSelectionChangedEventArgs>(OnMasterGroupChange);
        public ICommand ShowVoidCommand => new Command<StateChangedEventArgs>(OnShowVoidCommand);

        public ICommand OpenFullScreenDialog => new Command(DisplayFullScreenDialog);
        public ICommand ShowReportCommand => new Command(OnShowReport);
        public ICommand PDFCommand => new Command(OnPDFReport);
        public ICommand SendCommand => new Command(OnSendReport);
        public ICommand DisplayActionSheetCommand => new Command<object>(OnDisplayActionSheetCommand);


        private async void OnDisplayActionSheetCommand(object obj)
        {
            // The sheet opens for any Id that is zero or greater, so a negative Id shows nothing.
            if (CustomerRefundReportParams.Id > 0 || CustomerRefundReportParams.Id == 0)
            {
                // The returned string is matched against the button captions, so renaming a
                // caption here means changing the matching case below too.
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
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Passes the shared filter, so the PDF reflects whatever filters are set at that moment,
        /// even if the user has not pressed show yet.
        /// </summary>
        private void OnPDFReport()
        {
            var nameReplace = "CustomerRefundReport";
            PDFReport("CustomerRefundReport", CustomerRefundReportParams, nameReplace);
        }
        private void OnSendReport()
        {
            var nameReplace = "CustomerRefundReport";
            SendReport("CustomerRefundReport", CustomerRefundReportParams, nameReplace);
        }

        private async void OnShowReport()
        {
            // The loading indicator is hidden in the finally block, so it closes even if the
            // service call throws.
            var progress = _dialogService.Loading("Loading");
            progress.Show();
            try
            {

            // Maps index positions to branch ids. For example, indices [0,2] over branches with
            // ids [5,7,9] give BranchIds [5,9]. If no indices were ever set, BranchIds keeps its
            // earlier value.
            if (SelectedBranchIndices != null)
            {
                List<int> Branchlist = new List<int>();
                foreach (var i in SelectedBranchIndices)
                {
                    Branchlist.Add(BranchList[i].Id);
                }
                this.CustomerRefundReportParams.BranchIds = Branchlist.ToArray();
            }

            // Awaited before the rows are replaced; the earlier rows stay bound until the response
            // arrives.
            var response = await _customerRefundReportService.CustomerRefundReport(this.CustomerRefundReportParams);
            CustomerRefundReportItems = response?.ModelList?.ToObservableCollection();
            if (CustomerRefundReportItems != null)
            {
                foreach (var item in CustomerRefundReportItems)
                {
                    if (this.BranchList != null && this.BranchList.Count > 0)
                    {
                        // Rows carry only a BranchId, so the display name is looked up in the
                        // loaded branch list. A row whose branch is not in the list gets a null
                        // name.
                        item.BranchName = BranchList.FirstOrDefault(x => x.Id == item.BranchId)?.Name;
                    }
                }
            }
            // These two flags are always opposite, and both count a null list as having no
            // records.
            NoRecordExist = (CustomerRefundReportItems == null || CustomerRefundReportItems.Count == 0);
            RecordExist = (CustomerRefundReportItems != null && CustomerRefundReportItems.Count > 0);

            IsBusy = true;
            MasterGroupValidateToggle = false;
            }
            finally
            {
                progress.Hide();
            }
            // Runs only when the try block finished without an exception.
            IsBusy = false;
        }
        private void DisplayFullScreenDialog(object obj)
        {
            // The popup arrives as the command parameter; the handler sets the popup to size by
            // width and not fill the screen before showing it.
            SfPopupLayout popup = obj as SfPopupLayout;
            popup.PopupView.IsFullScreen = false;
            popup.PopupView.AutoSizeMode = AutoSizeMode.Width;
            popup.Show(false);
        }

        private void OnCustomerChange(AutoCompleteSelectionChangedEventArgs e)
        {
            // An empty selection value means the box was cleared, so the customer filter is
            // removed through the SelectedCustomer setter.
            if (e.Value == "")
            {
                SelectedCustomer = null;
            }
        }
        public ICommand CustomerValueCommand => new Command<AutoCompleteValueChangedEventArgs>(OnCustomerValueChange);
        /// <summary>
        /// Runs a fresh customer search on every value change, using the typed text as the search
        /// term; a null event sends a null term.
        /// </summary>
        private async void OnCustomerValueChange(AutoCompleteValueChangedEventArgs e)
        {
            var response = await _customerService.GetAllCustomers(null, e?.Value);
            CustomerList = response?.ModelList.ToObservableCollection();
        }

        private void OnMasterGroupChange(ComboBoxSelectionChangedEventArgs e)
        {
            // Same clearing rule as the customer box: an empty value removes the master group
            // filter.
            if (e.Value == "")
            {
                SelectedMasterGroup = null;
            }
        }

        private void OnStatusChange(ComboBoxSelectionChangedEventArgs e)
        {
            if (e.Value == "")
            {
                SelectedStatus = null;
            }
        }
        private void OnShowVoidCommand(StateChangedEventArgs e)
        {
            // Nullable comparison: a null IsChecked (indeterminate state) counts as unchecked.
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
        /// Called when the page opens. Branches are loaded before the report so the branch names
        /// can be filled in the first result set.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            // This indicator is disposed in the finally block rather than hidden, and nothing here
            // calls Show on it.
            var progress = _dialogService.Loading("Loading");
            try
            {
                PageTitle = "Customer Refund Report";
                // The row height of 50 or 0 shows or hides the branch picker in the layout,
                // depending on the base-class EnableBranch flag.
                if (EnableBranch)
                {
                    var branches = await _branchService.GetAllBranches();
                    BranchList = branches?.ModelList;
                    BranchHeight = 50;
                }
                else if (!EnableBranch) BranchHeight = 0;
                // First query, using only the default date range set in the constructor.
                var response = await _customerRefundReportService.CustomerRefundReport(this.CustomerRefundReportParams);
                CustomerRefundReportItems = response?.ModelList?.ToObservableCollection();
                if (CustomerRefundReportItems != null)
                {
                    foreach (var item in CustomerRefundReportItems)
                    {
                        if (this.BranchList != null && this.BranchList.Count > 0)
                        {
                            item.BranchName = BranchList.FirstOrDefault(x => x.Id == item.BranchId)?.Name;
                        }
                    }
                }
                NoRecordExist = (CustomerRefundReportItems == null || CustomerRefundReportItems.Count == 0);
                RecordExist = (CustomerRefundReportItems != null && CustomerRefundReportItems.Count > 0);
                // Null arguments request the unfiltered customer list for the autocomplete's first
                // suggestions.
                var customers = await _customerService.GetAllCustomers(null, null);
                CustomerList = customers?.ModelList.ToObservableCollection();

                // Only statuses whose enum value is greater than Pending can be chosen, so Pending
                // and any lower values never appear as filters.
                StatusList = LorroTix.Models.EnumHelper.GetItems<CustomerRefundStatus>().ToList().Where(x => (CustomerRefundStatus)x.Value > CustomerRefundStatus.Pending).ToList();


                // Same pattern as the branch picker: the group list is fetched only when the
                // base-class MasterGroupEnable flag is on, and the row collapses to height 0
                // otherwise.
                if (MasterGroupEnable)
                {
                    var mastergroups = await _masterGroupService.GetAllMasterGroup();
                    MasterGroupsList = mastergroups?.ModelList;
                    MasterGroupHeight = 50;
                }
                else if (!MasterGroupEnable) MasterGroupHeight = 0;
            }
            finally
            {
                // Disposed in finally, so the indicator is released even when a service call
                // throws.
                progress.Dispose();
            }
        }
    }
}
