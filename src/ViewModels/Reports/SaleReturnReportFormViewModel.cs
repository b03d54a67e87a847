/*
 * A view model for a sales return report form that keeps one shared SaleReturnReportParams object
 * as the filter state. The constructor gives it a default date range of the last month. The
 * selection setters and change commands write the customer, master group and status filters into
 * that object. InitializeAsync loads branches, customers, statuses and master groups and runs a
 * first report. OnShowReport turns the branch selection into ids, queries the report service and
 * fills in each row's branch name from BranchList. The action sheet hands the same parameter
 * object to the base-class PDF and send helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Windows.Input;
using LorroTix.Models;
using System.Collections.ObjectModel;
using LorroTix.ViewModels.Base;
using LorroTix.Models.Reports.Parameters;
using LorroTix.Models.Reports;
using LorroTix.Services.Interface;
using LorroTix.Extensions;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.XForms.Buttons;
using System.Net.Http;
using Syncfusion.SfAutoComplete.XForms;
using LorroTix.Enumerations;
using Acr.UserDialogs;

namespace LorroTix.ViewModels.Reports
{
    /// <summary>
    /// Bound to the report page, which reaches the commands and selection properties declared
    /// below.
    /// </summary>
    class SaleReturnReportFormViewModel : ViewModelBase
    {
        #region Private Variables

        /// <summary>
        /// Report, branch, master group and customer services are supplied through the constructor
        /// and only read afterwards.
        /// </summary>
        private readonly ISaleReturnReportService _saleReturnReportService;
        private readonly IBranchService _branchService;
        private readonly IMasterGroupService _masterGroupService;
        private readonly ICustomerService _customerService;
        #endregion
        /// <summary>
        /// Resolved from the Xamarin.Forms DependencyService when the instance is created, not
        /// passed in like the other services.
        /// </summary>
        private readonly IDownloader downloader = DependencyService.Get<IDownloader>();

        private ObservableCollection<SaleReturnReportItem> saleReturnReportItems;
        public ObservableCollection<SaleReturnReportItem> SaleReturnReportItems
        {
            get
            {
                return saleReturnReportItems;
            }
            set
            {
                SetProperty(ref saleReturnReportItems, value);
                // Runs after every assignment, including a null result, so the button flags follow
                // each report load.
                ShowActionButtons();
            }
        }
        
       
        /// <summary>
        /// The one filter object that every selection setter writes into and that the report, PDF
        /// and send calls read. It must be non-null before any selection setter runs, which the
        /// constructor ensures.
        /// </summary>
        private SaleReturnReportParams saleReturnReportParams;
        public SaleReturnReportParams SaleReturnReportParams
        {
            get
            {
                return saleReturnReportParams;
            }
            set
            {
                SetProperty(ref saleReturnReportParams, value);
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
                // The customer id is cleared first so that a null selection leaves no stale id
                // from an earlier choice.
                SaleReturnReportParams.CustomerId = null;

                if (selectedCustomer != null)
                    SaleReturnReportParams.CustomerId = selectedCustomer.Id;

            }
        }

        /// <summary>
        /// For  Branch
        /// </summary>
        List<int> selectedBranchIndices;
        /// <summary>
        /// Holds positions in BranchList, not branch ids; OnShowReport maps them to ids.
        /// </summary>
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
                // The null-conditional turns a cleared selection into a null MasterGroupId instead
                // of throwing.
                SaleReturnReportParams.MasterGroupId = selectedMasterGroup?.Id;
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
                // The EnumItem's Value is cast back to SaleReturnStatus; a cleared selection
                // removes the status filter.
                if (selectedStatus != null)
                    SaleReturnReportParams.Status = (SaleReturnStatus)selectedStatus.Value;
                else
                    SaleReturnReportParams.Status = null;
            }
        }


      

        /// <summary>
        /// Expression-bodied, so each read of these command properties builds a new Command
        /// instance.
        /// </summary>
        public ICommand CustomerChangeCommand => new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(OnCustomerChange);
        public ICommand StatusChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnStatusChange);
        public ICommand MasterGroupChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnMasterGroupChange);
        private bool isShowVoid;
        public bool IsShowVoid
        {
            get { return isShowVoid; }
            set
            {
                SetProperty(ref isShowVoid, value);
            }
        }
        public ICommand ShowVoidCommand => new Command<StateChangedEventArgs>(OnShowVoidCommand);
        public ICommand OpenFullScreenDialog => new Command(DisplayFullScreenDialog);
        public ICommand ShowReportCommand => new Command(OnShowReport);
        public ICommand PDFCommand => new Command(OnPDFReport);
        public ICommand SendCommand => new Command(OnSendReport);
        public ICommand DisplayActionSheetCommand => new Command<object>(OnDisplayActionSheetCommand);

        #region WebView view
        private async void OnDisplayActionSheetCommand(object obj)
        {
            // True for any non-negative Id, including the default 0, so the sheet opens unless Id
            // is negative.
            if (SaleReturnReportParams.Id > 0 || SaleReturnReportParams.Id == 0)
            {
                // The chosen button's label comes back as a string and is matched against the
                // labels below; any other result falls to the default and does nothing.
                var answer = await Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Download PDF", "Send");

                switch (answer)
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

        private void OnPDFReport()
        {
            string layoutName = "SaleReturnReport";
            // Hands the current filter object to the base-class PDF helper, so the file follows
            // whatever filters were last set.
            PDFReport("CustomerReturnReport", SaleReturnReportParams, layoutName);
        }

        private void OnSendReport()
        {
            string layoutName = "SaleReturnReport";
            // Same filter object and layout as the PDF path, passed to the base-class send helper.
            SendReport("SaleReturnReport", SaleReturnReportParams, layoutName);
        }
       

        private async void OnShowReport()
        {
            // The using block disposes the loading dialog when the block exits, even if the
            // service call throws.
            using (var progressDialog = _dialogService.Loading("Loading"))
            {
                progressDialog.Show();
                // When no branch selection was ever made, BranchIds keeps whatever value it
                // already had. Example: indices [0, 2] over branches with ids [5, 7, 9] give
                // BranchIds [5, 9].
                if (SelectedBranchIndices != null)
                {
                    var list = new List<int>();
                    foreach (var i in SelectedBranchIndices)
                        list.Add(BranchList[i].Id);

                    SaleReturnReportParams.BranchIds = list.ToArray();
                }

                var serviceCall = await _saleReturnReportService.SaleReturnReport(SaleReturnReportParams);

                // A null response or null ModelList leaves SaleReturnReportItems null, which the
                // flags below count as no records.
                SaleReturnReportItems = serviceCall?.ModelList?.ToObservableCollection();

                if (SaleReturnReportItems != null)
                    foreach (var item in SaleReturnReportItems)
                    {
                        // Fills each row's display name by matching BranchId; rows with no
                        // matching branch get a null name.
                        if (BranchList != null && BranchList.Count > 0)
                            item.BranchName = BranchList.FirstOrDefault(x => x.Id == item.BranchId)?.Name;
                    }

                // The two flags are always opposites: both count a null list and an empty list as
                // no records.
                NoRecordExist = SaleReturnReportItems == null || SaleReturnReportItems.Count == 0;
                RecordExist = SaleReturnReportItems != null && SaleReturnReportItems.Count > 0;
                IsBusy = true;
                // Resets the master group validation toggle after each report run.
                MasterGroupValidateToggle = false;
                progressDialog.Hide();
                IsBusy = false;
            }
        }





        #endregion
        public SaleReturnReportFormViewModel(IConnectionService connectionService, INavigationService navigationService, ICustomerService customerService
         , IBranchService branchService, IDialogService dialogService, ISettingsService settingService, ISaleReturnReportService saleReturnrReportService
         ,IMasterGroupService masterGroupService) : base(connectionService, navigationService, dialogService, settingService)
        {
            // Default range runs from midnight one month ago to midnight today, both from the
            // device clock.
            SaleReturnReportParams = new SaleReturnReportParams()
            {
                From = DateTime.Now.Date.AddMonths(-1),
                To = DateTime.Now.Date,
            };
            _saleReturnReportService = saleReturnrReportService;
            _masterGroupService = masterGroupService;
            _branchService = branchService;
            _customerService = customerService;
        }


        #region Private Methods
        /// <summary>
        /// Both branches set the copy/print and option buttons visible, so their visibility does
        /// not depend on Id.
        /// </summary>
        private void ShowActionButtons()
        {
            if (SaleReturnReportParams.Id > 0)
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

        private void OnCustomerChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            // An empty value means the user cleared the box; setting SelectedCustomer to null also
            // clears CustomerId through its setter.
            if (e.Value == "")
                SelectedCustomer = null;
        }
        public ICommand CustomerValueCommand => new Command<Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs>(OnCustomerValueChange);
        /// <summary>
        /// Re-queries customers each time the typed text changes, passing that text as the search
        /// argument so the suggestion list narrows as the user types.
        /// </summary>
        private async void OnCustomerValueChange(Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs e)
        {
            var serviceCall = await _customerService.GetAllCustomers(null, e?.Value);
            CustomerList = serviceCall?.ModelList.ToObservableCollection();
        }

        private void OnMasterGroupChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            // A cleared combo box resets the selection, and the setter nulls MasterGroupId.
            if (e.Value == "")
                SelectedMasterGroup = null;
        }

        private void OnStatusChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            // A cleared combo box resets the selection, and the setter removes the status filter.
            if (e.Value == "")
                SelectedStatus = null;
        }
        private void OnShowVoidCommand(StateChangedEventArgs e)
        {
            // Any state other than checked sets IsShowVoid to false.
            if (e.IsChecked == true)
            {
                IsShowVoid = true;
            }
            else
            {
                IsShowVoid = false;
            }
        }
        private void DisplayFullScreenDialog(object obj)
        {
            // The command parameter is expected to be the page's SfPopupLayout; the popup opens
            // sized to its content height, not full screen.
            var v = obj as SfPopupLayout;
            v.PopupView.IsFullScreen = false;
            v.PopupView.AutoSizeMode = AutoSizeMode.Height;
            v.Show(false);

        }

        #endregion

        #region Overrides
        /// <summary>
        /// Branches load before the first report so that row branch names can be filled in. Each
        /// lookup runs after the previous one finishes, under one loading dialog.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            using (var progressDialog = _dialogService.Loading("Loading"))
            {
                PageTitle = "Sales Return Report";
                // EnableBranch and BranchHeight come from the base class; a height of 0 hides the
                // branch row and 50 shows it.
                if (EnableBranch)
                {
                    var serviceCall = await _branchService.GetAllBranches();
                    BranchList = serviceCall?.ModelList;
                    BranchHeight = 50;
                }
                else
                {
                    if (!EnableBranch)
                        BranchHeight = 0;
                }


                // The first report uses the constructor's default range, with no customer, status
                // or master group filter and no branch ids set.
                var reportServiceCall = await _saleReturnReportService.SaleReturnReport(SaleReturnReportParams);

                SaleReturnReportItems = reportServiceCall?.ModelList?.ToObservableCollection();

                if (SaleReturnReportItems != null)
                    foreach (var item in SaleReturnReportItems)
                    {
                        if (BranchList != null && BranchList.Count > 0)
                            item.BranchName = BranchList.FirstOrDefault(x => x.Id == item.BranchId)?.Name;
                    }

                NoRecordExist = SaleReturnReportItems == null || SaleReturnReportItems.Count == 0;
                RecordExist = SaleReturnReportItems != null && SaleReturnReportItems.Count > 0;

                // The null first argument and the absent search text request the customer list
                // without filtering.
                var customerServiceCall = await _customerService.GetAllCustomers(null);
                CustomerList = customerServiceCall?.ModelList.ToObservableCollection();
                // Keeps only statuses whose enum value is greater than Pending, so Pending and any
                // lower values are not offered as filters.
                StatusList = EnumHelper.GetItems<SaleReturnStatus>().ToList().Where(x => (SaleReturnStatus)x.Value > SaleReturnStatus.Pending).ToList();
                // Same show/hide pattern as branches: master groups are fetched only when enabled,
                // and the row height is set to match.
                if(MasterGroupEnable == true)
                {
                    var serviceCall = await _masterGroupService.GetAllMasterGroup();
                    MasterGroupsList = serviceCall?.ModelList;
                    MasterGroupHeight = 50;
                }
                else
                {
                    if(MasterGroupEnable == false)
                    MasterGroupHeight = 0;
                }
            }
        }




        #endregion
    }
}
