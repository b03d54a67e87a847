/*
 * Backs a sale delivery report form by holding the filter choices, loading the lookup lists for
 * its pickers, running the report query and offering PDF download or sending. The constructor
 * creates one CustomerDeliveriesParams object with a default one-month date range. Every selection
 * setter then writes its id into that object, and the report, PDF and send calls all read from it.
 * InitializeAsync loads branches first, runs the report once with the defaults, and then fills the
 * customer, warehouse, status and optional group lists. OnShowReport turns the chosen branch
 * positions into ids, runs the query again, and fills in the display fields of each row.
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
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;
using SelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;

namespace LorroTix.ViewModels.Reports
{
    internal class CustomerDeliveryReportFormViewModel : ViewModelBase
    {
      
        #region Private Fields   
        /// <summary>
        /// Resolved from the Xamarin.Forms DependencyService when the instance is created, rather
        /// than passed into the constructor like the services below.
        /// </summary>
        private readonly IDownloader downloader = DependencyService.Get<IDownloader>();
        private readonly ICustomerDeliveryReportService _customerDeliveryReportService;
        private readonly IMasterGroupService _masterGroupService;
        private readonly IBranchService _branchService;
        private readonly ICustomerService _customerService;
        private readonly IWarehouseService _warehouseService;
        private readonly IDetailAGroupService _detailAGroupService;
        private readonly IDetailBGroupService _detailBGroupService;
        /// <summary>
        /// Report rows bound to the view; each query replaces the whole collection instead of
        /// updating it in place.
        /// </summary>
        private ObservableCollection<CustomerDeliveriesReportItem> customerDeliveriesReportItems;
        /// <summary>
        /// Single filter object that all selection setters write into and that the report, PDF and
        /// send calls pass on unchanged.
        /// </summary>
        private CustomerDeliveriesParams customerDeliveriesParams;
        private ObservableCollection<Customer> customerList;
        private Customer selectedCustomer;
        /// <summary>
        /// Positions within BranchList, not branch ids; OnShowReport converts them to ids just
        /// before querying.
        /// </summary>
        private List<int> selectedBranchIndices;
        private List<Branch> branchList;
        private Branch selectedBranch;
        private List<Warehouse> warehouseList;
        private Warehouse selectedWarehouse;
       
        private List<EnumItem> statusList;
        private EnumItem selectedStatus;
        private List<MasterGroup> masterGroupsList;
        private MasterGroup selectedMasterGroup;
        private List<DetailAGroup> detailGroupAList;
        private DetailAGroup selectedDetailGroupA;
        private List<DetailBGroup> detailGroupBList;
        private DetailBGroup selectedDetailGroupB;
        #endregion
        #region Public Properties
        public ObservableCollection<CustomerDeliveriesReportItem> CustomerDeliveriesReportItems
        {
            get
            {
                return customerDeliveriesReportItems;
            }
            set
            {
                SetProperty(ref customerDeliveriesReportItems, value);

                // Runs after the value is stored, so the action flags are set on every assignment
                // of results, including a null result.
                ShowActionButtons();
            }
        }
        public CustomerDeliveriesParams CustomerDeliveriesParams
        {
            get
            {
                return customerDeliveriesParams;
            }
            set
            {
                SetProperty(ref customerDeliveriesParams, value);
            }
        }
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
        public Customer SelectedCustomer
        {
            get
            {
                return selectedCustomer;
            }

            set
            {
                SetProperty(ref selectedCustomer, value);
                // Clears the id before the null check, so clearing the selection leaves no id from
                // an earlier customer in the filter.
                CustomerDeliveriesParams.CustomerId = null;
                if (selectedCustomer != null)
                {
                    CustomerDeliveriesParams.CustomerId = selectedCustomer.Id;
                    // Copies the customer's currency fields and name into a Contact so the
                    // parameters carry them along with the id.
                    CustomerDeliveriesParams.Customer = new Models.Contact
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
        public List<Warehouse> WarehouseList
        {
            get
            {
                return warehouseList;
            }
            set
            {
                SetProperty(ref warehouseList, value);
            }
        }
        public Warehouse SelectedWarehouse
        {
            get
            {
                return selectedWarehouse;
            }
            set
            {
                SetProperty(ref selectedWarehouse, value);
                // The null-conditional sets WarehouseId to null when the selection is cleared,
                // instead of throwing.
                CustomerDeliveriesParams.WarehouseId = selectedWarehouse?.Id;
            }
        }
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
                    // The item's Value holds the enum's numeric value as produced by
                    // EnumHelper.GetItems in InitializeAsync, so the cast recovers the
                    // SaleDeliveryStatus.
                    CustomerDeliveriesParams.Status = (SaleDeliveryStatus)selectedStatus.Value;
                }
                else
                {
                    CustomerDeliveriesParams.Status = null;
                }
            }
        }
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
        public MasterGroup SelectedMasterGroup
        {
            get
            {
                return selectedMasterGroup;
            }
            set
            {
                SetProperty(ref selectedMasterGroup, value);
                // Same pattern as the warehouse: a null selection writes a null MasterGroupId.
                CustomerDeliveriesParams.MasterGroupId = selectedMasterGroup?.Id;
            }
        }
        public List<DetailAGroup> DetailGroupAList
        {
            get
            {
                return detailGroupAList;
            }
            set
            {
                SetProperty(ref detailGroupAList, value);
            }
        }
        public DetailAGroup SelectedDetailGroupA
        {
            get
            {
                return selectedDetailGroupA;
            }
            set
            {
                SetProperty(ref selectedDetailGroupA, value);
                CustomerDeliveriesParams.DetailAGroupId = selectedDetailGroupA?.Id;
            }
        }
        public List<DetailBGroup> DetailGroupBList
        {
            get
            {
                return detailGroupBList;
            }
            set
            {
                SetProperty(ref detailGroupBList, value);
            }
        }
        public DetailBGroup SelectedDetailGroupB
        {
            get
            {
                return selectedDetailGroupB;
            }
            set
            {
                SetProperty(ref selectedDetailGroupB, value);
                CustomerDeliveriesParams.DetailBGroupId = selectedDetailGroupB?.Id;
            }
        }
        #endregion
        /// <summary>
        /// Both branches of the Id check set the copy/print and option flags to true, so the
        /// buttons are visible after any assignment of report items, whatever the Id.
        /// </summary>
        private void ShowActionButtons()
        {

            if (CustomerDeliveriesParams.Id > 0)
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
        #region Constructor
        public CustomerDeliveryReportFormViewModel(
            IConnectionService connectionService,
            INavigationService navigationService,
            ICustomerService customerService,
            IBranchService branchService,
            IDialogService dialogService,
            ISettingsService settingService,
            ICustomerDeliveryReportService customerDeliveryReportService,
            IDetailAGroupService detailAGroupService,
            IDetailBGroupService detailBGroupService,
            IWarehouseService warehouseService,
            IMasterGroupService masterGroupService) :
            base(connectionService, navigationService, dialogService, settingService)
        {

            // Created before anything else because every selection setter dereferences it.
            // Example: on 15 March, From is 15 February at 00:00 and To is 15 March at 00:00, both
            // date-only values.
            CustomerDeliveriesParams = new CustomerDeliveriesParams { From = DateTime.Now.Date.AddMonths(-1), To = DateTime.Now.Date };
            
            _customerDeliveryReportService = customerDeliveryReportService;
            _warehouseService = warehouseService;
            _masterGroupService = masterGroupService;
            _detailAGroupService = detailAGroupService;
            _detailBGroupService = detailBGroupService;
            _customerService = customerService;
            _branchService = branchService;
        }
        #endregion

        #region Commands
        /// <summary>
        /// Expression-bodied, so each read of the property returns a new Command instance.
        /// </summary>
        public ICommand CustomerChangeCommand =>
           new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(OnCustomerChange);

        public ICommand WarehouseChangeCommand =>
          new Command<SelectionChangedEventArgs>(WarehouseChange);

        public ICommand StatusChangeCommand =>
         new Command<SelectionChangedEventArgs>(OnStatusChange);

        public ICommand MasterGroupChangeCommand =>
        new Command<SelectionChangedEventArgs>(OnMasterGroupChange);

        public ICommand DetailAGroupChangeCommand =>
        new Command<SelectionChangedEventArgs>(OnDetailAGroupChange);

        public ICommand DetailBGroupChangeCommand =>
        new Command<SelectionChangedEventArgs>(OnDetailBGroupChange);

        public ICommand ShowReportCommand =>
        new Command(OnShowReport);

        public ICommand PDFCommand =>
        new Command(OnPDFReport);
        public ICommand SendCommand =>
        new Command(OnSendReport);


        public ICommand OpenFullScreenDialog => new Command(DisplayFullScreenDialog);

        public ICommand DisplayActionSheetCommand
        {
            get
            {
                return new Command<object>(OnDisplayActionSheetCommand);
            }
        }

        /// <summary>
        /// The condition holds for any Id that is not negative. DisplayActionSheet returns the text
        /// of the tapped button, and the cases match those labels; Cancel, or any other result,
        /// does nothing.
        /// </summary>
        private async void OnDisplayActionSheetCommand(object obj)
        {
            if ((CustomerDeliveriesParams.Id > 0) || (CustomerDeliveriesParams.Id == 0))
            {

                var action = await App.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Download PDF", "Send");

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
        /// Clears the customer only when the autocomplete reports an empty string; non-empty values
        /// are ignored here.
        /// </summary>
        private void OnCustomerChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            if (e.Value == "")
                SelectedCustomer = null;

        }

        public ICommand CustomerValueCommand =>
            new Command<Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs>(OnCustomerValueChange);

        private async void OnCustomerValueChange(Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs e)
        {
            // Queries customers filtered by the typed text on each value change, and passes a null
            // search text when the event args are null.
            var customers = await _customerService.GetAllCustomers(null, e?.Value);

            // Replaces the suggestion list with the latest results; a null response sets
            // CustomerList to null.
            CustomerList = customers?.ModelList.ToObservableCollection();
        }

        /// <summary>
        /// An empty picker value clears the selection, and that clearing reaches the filter's
        /// WarehouseId through the property setter. The status, group A, master group and group B
        /// handlers below follow the same pattern.
        /// </summary>
        private void WarehouseChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
                SelectedWarehouse = null;
        }

        private void OnStatusChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
                SelectedStatus = null;
        }

        private void OnDetailAGroupChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
                SelectedDetailGroupA = null;
        }

        private void OnMasterGroupChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
                SelectedMasterGroup = null;
        }
        private void OnDetailBGroupChange(SelectionChangedEventArgs e)
        {
            if (e.Value == "")
                SelectedDetailGroupB = null;
        }


        /// <summary>
        /// Shows the loading dialog, copies branch choices into the parameters, runs the query,
        /// fills BranchName and QuantityWithSymbol on each row, updates the record flags and hides
        /// the dialog.
        /// </summary>
        private async void OnShowReport()
        {
            var progressDialog = _dialogService.Loading("Loading");
            progressDialog.Show();
            // When no branch positions are set, BranchIds keeps whatever value it already had.
            if (SelectedBranchIndices!=null)
            {
                var brancheships = new List<int>();
                // Example: with BranchList ids [7, 9, 12] and indices [0, 2], BranchIds becomes
                // [7, 12]. Each index must be within BranchList or the lookup throws.
                foreach (var index in SelectedBranchIndices)
                {
                    brancheships.Add(BranchList[index].Id);
                }
                CustomerDeliveriesParams.BranchIds = brancheships.ToArray();

            }

            // Sends the parameters as they stand, including every id set earlier by the selection
            // setters.
            var response = await _customerDeliveryReportService.CustomerDeliveryReport(CustomerDeliveriesParams);

            CustomerDeliveriesReportItems = response?.ModelList?.ToObservableCollection();
            // The empty fallback lets a null response skip the loop rather than throw.
            foreach (var item in CustomerDeliveriesReportItems ?? Enumerable.Empty<CustomerDeliveriesReportItem>())
            {
                if (BranchList!=null && BranchList.Count>0)
                {
                    // Resolves the name from the branches loaded at initialization; an id not in
                    // the list leaves BranchName null.
                    item.BranchName = BranchList.FirstOrDefault(x => x.Id == item.BranchId)?.Name;
                }
            }
            #region No Record Exist Area
            // The two flags are always opposites; a null collection counts as no records.
            NoRecordExist = CustomerDeliveriesReportItems == null || CustomerDeliveriesReportItems.Count == 0;
            RecordExist = CustomerDeliveriesReportItems != null && CustomerDeliveriesReportItems.Count > 0;
            #endregion
            IsBusy = true;
            if (CustomerDeliveriesReportItems != null)
            {
                foreach (var item in CustomerDeliveriesReportItems)
                {
                    // AwayFromZero rounds midpoints outward. Example: Quantity 2.5 with
                    // DecimalPlaces 0 and Symbol "kg" gives "3 kg", and -2.5 gives "-3 kg".
                    item.QuantityWithSymbol = $"{Math.Round(item.Quantity, base.DecimalPlaces, MidpointRounding.AwayFromZero)} {item.Symbol}";
                }
            }
            // Reset to false at the end of each report run.
            MasterGroupValidateToggle = false;
            progressDialog.Hide();
            IsBusy = false;
        }
        private void OnPDFReport()
        {
            var reportname = "SaleDeliveryReport";
            // The base PDFReport receives the report key, the current filter object and the output
            // name; the filter is sent as currently selected, without rerunning the query here.
            PDFReport("CustomerDeliveryReport", CustomerDeliveriesParams, reportname);
        }
        private void OnSendReport()
        {
            var reportname = "SaleDeliveryReport";
            // Same arguments as the PDF path, handed to the base SendReport.
            SendReport("CustomerDeliveryReport", CustomerDeliveriesParams, reportname);
        }


        private void DisplayFullScreenDialog(object obj)
        {
            // The command parameter must be an SfPopupLayout; anything else makes the cast yield
            // null and the next line throw.
            SfPopupLayout sfPopupLayout = obj as SfPopupLayout;
            sfPopupLayout.PopupView.IsFullScreen = false;
            // Shows the popup at a height fitted to its content rather than full screen.
            sfPopupLayout.PopupView.AutoSizeMode = AutoSizeMode.Height;
            sfPopupLayout.Show();
        }


        #endregion

        #region Overrides
        public async override Task InitializeAsync(object data)
        {
            // The using block disposes the loading dialog when the block ends, including when an
            // awaited call throws.
            using (var progressDialog = _dialogService.Loading("Loading"))
            {
                PageTitle = "Sale Delivery Report";

                // Branches load before the first report run, so the row loop below can resolve
                // branch names; when disabled, BranchList stays null and BranchHeight is 0.
                if (EnableBranch)
                {
                    var branches = await _branchService.GetAllBranches();
                    BranchList = branches?.ModelList;
                    BranchHeight = 40;
                }
                else
                {
                    if (!EnableBranch)
                    {
                        BranchHeight = 0;
                    }
                }

                // Runs the report once with the constructor's default date range, so results
                // appear before the user picks any filter.
                var response = await _customerDeliveryReportService.CustomerDeliveryReport(CustomerDeliveriesParams);

                CustomerDeliveriesReportItems = response?.ModelList?.ToObservableCollection();
                // Same row decoration as OnShowReport: branch names and then formatted quantities.
                foreach (var item in CustomerDeliveriesReportItems ?? Enumerable.Empty<CustomerDeliveriesReportItem>())
                {
                    if (BranchList != null && BranchList.Count > 0)
                    {
                        item.BranchName = BranchList.FirstOrDefault(x => x.Id == item.BranchId)?.Name;
                    }
                }

                NoRecordExist = CustomerDeliveriesReportItems == null || CustomerDeliveriesReportItems.Count == 0;
                RecordExist = CustomerDeliveriesReportItems != null && CustomerDeliveriesReportItems.Count > 0;
                if (CustomerDeliveriesReportItems != null)
                {
                    foreach (var item in CustomerDeliveriesReportItems)
                    {
                        item.QuantityWithSymbol = $"{Math.Round(item.Quantity, base.DecimalPlaces, MidpointRounding.AwayFromZero)} {item.Symbol}";
                    }
                }
                // Loads the full customer list with no search text; later typing narrows it
                // through OnCustomerValueChange.
                var customers = await _customerService.GetAllCustomers(null);
                CustomerList = customers?.ModelList.ToObservableCollection();
                var warehouses = await _warehouseService.GetWarehouses();
                // A null response leaves WarehouseList null.
                WarehouseList = warehouses?.ModelList;
                // Keeps only statuses whose value is greater than Pending, so Pending and any
                // status ordered before it cannot be picked.
                StatusList = EnumHelper.GetItems<SaleDeliveryStatus>().ToList().Where(x => (SaleDeliveryStatus)x.Value > SaleDeliveryStatus.Pending).ToList();

                // Each optional group list is fetched only when its feature flag is on; otherwise
                // its list stays null and its height is set to 0 instead of 60.
                if (MasterGroupEnable)
                {

                    var masterGroup = await _masterGroupService.GetAllMasterGroup();
                    MasterGroupsList = masterGroup?.ModelList;
                    MasterGroupHeight = 60;
                }
                else
                {
                    if (!MasterGroupEnable)
                    {
                        MasterGroupHeight = 0;
                    }
                }
                if (DetailGroupAEnable)
                {

                    // Same pattern for detail group A, controlled by DetailGroupAEnable.
                    var detailGroupA = await _detailAGroupService.GetAllDetailAGroup();
                    DetailGroupAList = detailGroupA?.ModelList;
                    DetailGroupAHeight = 60;
                }
                else
                {
                    if (!DetailGroupAEnable)
                    {
                        DetailGroupAHeight = 0;
                    }
                }

                if (DetailGroupBEnable)
                {
                    // Same pattern for detail group B, controlled by DetailGroupBEnable.
                    var detailGroupB = await _detailBGroupService.GetAllDetailBGroup();
                    DetailGroupBList = detailGroupB?.ModelList;
                    DetailGroupBHeight = 60;
                }
                else
                {
                    if (!DetailGroupBEnable)
                    {
                        DetailGroupBHeight = 0;
                    }
                }
            }
        }

        #endregion
    }
}
