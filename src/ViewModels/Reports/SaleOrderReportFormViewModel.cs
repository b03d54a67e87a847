/*
 * Drives the sales order report form: it holds the filter parameters, loads the lookup lists that
 * fill the filter pickers, fetches report rows and offers PDF download or sending. The constructor
 * creates SaleOrderReportParams with a one-month default range before anything else, because every
 * selection setter writes straight into that object. InitializeAsync loads branches first, then
 * the report with default filters, then customers, statuses and each optional lookup group behind
 * its feature flag. Picker commands clear a selection when its text is emptied. OnShowReport turns
 * chosen branch positions into ids and reruns the report with the current filters.
 */
namespace LorroTix.ViewModels.Reports
{
    using Acr.UserDialogs;
    using Extensions;
    using Models;
    using Models.Reports;
    using Models.Reports.Parameters;
    using Services.Interface;
    using Syncfusion.XForms.PopupLayout;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using ViewModels.Base;
    using Xamarin.Forms;
    /// <summary>
    /// Members used here but not declared in this class, such as EnableBranch, the height
    /// properties, IsBusy, PDFReport and SendReport, come from ViewModelBase.
    /// </summary>
    internal class SaleOrderReportFormViewModel : ViewModelBase
    {
        /// <summary>
        /// Services passed in through the constructor; the report service returns the rows and the
        /// others each return one lookup list for a filter picker.
        /// </summary>
        private readonly ISaleOrderReportService _saleOrderReportService;
        private readonly IBranchService _branchService;
        private readonly IMasterGroupService _masterGroupService;
        private readonly IRegionService _regionService;
        private readonly IZoneService _zoneService;
        private readonly IAreaService _areaService;
        private readonly ISubAreaService _subAreaService;
        private readonly ITerritoryService _territoryService;
        private readonly ISalesmanService _salesmanService;
        private readonly IOrderBookerService _orderBookerService;
        private readonly IDeliveryPersonService _deliveryPersonService;
        private readonly ICustomerService _customerService;
        /// <summary>
        /// Rows of the last fetched report, null when the service returned no list. Setting it also
        /// refreshes the action button flags, which reads SaleOrderReportParams.Id.
        /// </summary>
        private ObservableCollection<SaleOrderReportItem> saleOrderReportItems;
        public ObservableCollection<SaleOrderReportItem> SaleOrderReportItems
        {
            get { return saleOrderReportItems; }
            set
            {
                SetProperty(ref saleOrderReportItems, value);
                ShowActionButtons();
            }
        }
        /// <summary>
        /// Filter object sent to the report service and to the PDF and send actions. The selection
        /// setters below dereference it, so it must exist before any of them runs; the constructor
        /// creates it first.
        /// </summary>
        private SaleOrderReportParams saleOrderReportParams;
        public SaleOrderReportParams SaleOrderReportParams
        {
            get { return saleOrderReportParams; }
            set { SetProperty(ref saleOrderReportParams, value); }
        }
        /// <summary>
        /// Replaced wholesale on each autocomplete search, so it holds only the customers that
        /// matched the last typed text.
        /// </summary>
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
                // CustomerId is cleared before the new id is copied, so choosing null leaves no
                // stale customer filter behind.
                SetProperty(ref selectedCustomer, value);
                SaleOrderReportParams.CustomerId = null;
                if (selectedCustomer != null)
                    SaleOrderReportParams.CustomerId = selectedCustomer.Id;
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
                // The null-conditional keeps the filter in step with the picker: a null selection
                // writes a null MasterGroupId instead of throwing. The other single-select setters
                // below follow the same rule for their own id.
                SaleOrderReportParams.MasterGroupId = selectedMasterGroup?.Id;
            }
        }
        /// <summary>
        /// Positions into BranchList, not branch ids; OnShowReport converts them to ids when a
        /// report is run.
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
            set
            {
                SetProperty(ref selectedBranch, value);
            }
        }
        private List<Regions> regionList;
        public List<Regions> RegionList
        {
            get { return regionList; }
            set { SetProperty(ref regionList, value); }
        }
        private Regions selectedRegion;
        public Regions SelectedRegion
        {
            get { return selectedRegion; }
            set
            {
                SetProperty(ref selectedRegion, value);
                SaleOrderReportParams.RegionId = selectedRegion?.Id;
            }
        }
        private List<Zone> zoneList;
        public List<Zone> ZoneList
        {
            get { return zoneList; }
            set { SetProperty(ref zoneList, value); }
        }
        private Zone selectedZone;
        public Zone SelectedZone
        {
            get { return selectedZone; }
            set
            {
                SetProperty(ref selectedZone, value);
                SaleOrderReportParams.ZoneId = selectedZone?.Id;
            }
        }
        private List<Territory> territoryList;
        public List<Territory> TerritoryList
        {
            get { return territoryList; }
            set { SetProperty(ref territoryList, value); }
        }
        private Territory selectedTerritory;
        public Territory SelectedTerritory
        {
            get { return selectedTerritory; }
            set
            {
                SetProperty(ref selectedTerritory, value);
                SaleOrderReportParams.TerritoryId = selectedTerritory?.Id;
            }
        }
        private List<Area> areaList;
        public List<Area> AreaList
        {
            get { return areaList; }
            set { SetProperty(ref areaList, value); }
        }
        private Area selectedArea;
        public Area SelectedArea
        {
            get { return selectedArea; }
            set
            {
                SetProperty(ref selectedArea, value);
                SaleOrderReportParams.AreaId = selectedArea?.Id;
            }
        }
        private List<SubArea> subAreaList;
        public List<SubArea> SubAreaList
        {
            get { return subAreaList; }
            set { SetProperty(ref subAreaList, value); }
        }
        private SubArea selectedSubArea;
        public SubArea SelectedSubArea
        {
            get { return selectedSubArea; }
            set
            {
                SetProperty(ref selectedSubArea, value);
                SaleOrderReportParams.SubAreaId = selectedSubArea?.Id;
            }
        }
        private List<Salesman> salesmanList;
        public List<Salesman> SalesmanList
        {
            get { return salesmanList; }
            set { SetProperty(ref salesmanList, value); }
        }
        private Salesman selectedSalesman;
        public Salesman SelectedSalesman
        {
            get { return selectedSalesman; }
            set
            {
                SetProperty(ref selectedSalesman, value);
                SaleOrderReportParams.SalesmanId = selectedSalesman?.Id;
            }
        }
        private List<OrderBooker> orderBookerList;
        public List<OrderBooker> OrderBookerList
        {
            get { return orderBookerList; }
            set { SetProperty(ref orderBookerList, value); }
        }
        private OrderBooker selectedOrderBooker;
        public OrderBooker SelectedOrderBooker
        {
            get { return selectedOrderBooker; }
            set
            {
                SetProperty(ref selectedOrderBooker, value);
                SaleOrderReportParams.OrderBookerId = selectedOrderBooker?.Id;
            }
        }
        private List<DeliveryPerson> deliveryPersonList;
        public List<DeliveryPerson> DeliveryPersonList
        {
            get { return deliveryPersonList; }
            set { SetProperty(ref deliveryPersonList, value); }
        }
        private DeliveryPerson selectedODeliveryPerson;
        public DeliveryPerson SelectedDeliveryPerson
        {
            get { return selectedODeliveryPerson; }
            set
            {
                SetProperty(ref selectedODeliveryPerson, value);
                SaleOrderReportParams.DeliveryPersonId = selectedODeliveryPerson?.Id;
            }
        }
        /// <summary>
        /// Status choices, limited in InitializeAsync to the values that come after Pending.
        /// </summary>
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
                if (selectedStatus != null)
                {
                    // The item's Value is cast back to SaleOrderStatus; a null selection sets
                    // Status to null, which removes the status filter.
                    SaleOrderReportParams.Status = (Enumerations.SaleOrderStatus)selectedStatus.Value;
                }
                else
                {
                    SaleOrderReportParams.Status = null;
                }
            }
        }

        private void ShowActionButtons()
        {
            if (SaleOrderReportParams.Id > 0)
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



        readonly IDownloader downloader = DependencyService.Get<IDownloader>();
    public SaleOrderReportFormViewModel(
        IConnectionService connectionService,
        INavigationService navigationService,
        ICustomerService customerService,
        ISalesmanService salesmanService,
        IBranchService branchService,
        IDialogService dialogService,
        ISettingsService settingService,
        ISaleOrderReportService saleOrderReportService,
        IMasterGroupService masterGroupService,
        IOrderBookerService orderBookerService,
        IRegionService regionService,
        IZoneService zoneService,
        ITerritoryService territoryService,
        IAreaService areaService,
        ISubAreaService subAreaService,
        IDeliveryPersonService deliveryPersonService) : base(connectionService, navigationService,
        dialogService, settingService)
    {
        // The default range is the month up to today, with both ends at midnight because of .Date.
        // This object has to be in place before the service fields or any selection setter is
        // used.
        SaleOrderReportParams = new SaleOrderReportParams()
        {
            From = DateTime.Now.Date.AddMonths(-1),
            To = DateTime.Now.Date
        };
            _saleOrderReportService = saleOrderReportService;
            _branchService = branchService;
            _masterGroupService = masterGroupService;
            _customerService = customerService;

            _regionService = regionService;
            _zoneService = zoneService;
            _territoryService = territoryService;
            _areaService = areaService;
            _subAreaService = subAreaService;
            _salesmanService = salesmanService;
            _deliveryPersonService = deliveryPersonService;
            _orderBookerService = orderBookerService;
    }

    /// <summary>
    /// Each read of these expression-bodied properties builds a new Command, and each handler
    /// receives the picker's own event arguments.
    /// </summary>
    public ICommand CustomerChangeCommand => new Command<Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs>(OnCustomerChange);

    public ICommand StatusChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnStatusChange);

        public ICommand MasterGroupChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnMasterGroupChange);

        public ICommand RegionChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnRegionChange);

        public ICommand ZoneChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnZoneChange);

        public ICommand TerritoryChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnTerritoryChange);

        public ICommand AreaChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnAreaChange);

        public ICommand SubAreaChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnSubAreaChange);

        public ICommand OrderBookerChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnOrderBookerChange);

        public ICommand SalesmanChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnSalesmanChange);

        public ICommand DeliveryPersonChangeCommand => new Command<Syncfusion.XForms.ComboBox.SelectionChangedEventArgs>(OnDeliveryPersonChange);

        /// <summary>
        /// The command parameter must be the SfPopupLayout to open; any other object makes the cast
        /// yield null.
        /// </summary>
        public ICommand OpenFullScreenDialog => new Command(DisplayFullScreenDialog);

        public ICommand ShowReportCommand => new Command(OnShowReport);
        public ICommand PDFCommand => new Command(OnPDFReport);
        public ICommand SendCommand => new Command(OnSendReport);
        public ICommand DisplayActionSheetCommand => new Command<object>(OnDisplayActionSheetCommand);

        private async void OnDisplayActionSheetCommand(object obj)
        {
            if (SaleOrderReportParams.Id > 0 || SaleOrderReportParams.Id == 0)
            {
                // The switch compares against the exact button labels passed here, so renaming a
                // label means updating its case; any other returned value matches no case and
                // nothing happens.
                var response = await Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet("Options", "Cancel", "Download PDF", "Send");
                switch (response)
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
            var Report = "SaleOrderReport";
            // Passes the current filter object, so the file reflects whatever the form last set.
            // BranchIds is only filled by OnShowReport, so branch picks made since the last shown
            // report are not yet included.
            PDFReport("CustomerOrderReport", SaleOrderReportParams, Report);
        }

        private void OnSendReport()
        {
            var Report = "SaleOrderReport";
            // Uses the same filter object as the on-screen report, with the same BranchIds rule as
            // the PDF action.
            SendReport("SaleOrderReport", SaleOrderReportParams, Report);
        }
        /// <summary>
        /// Runs the report for the current filters behind a loading dialog. Any error is shown as
        /// an alert with the exception message rather than propagating, since an async void handler
        /// has no caller that could catch it.
        /// </summary>
        private async void OnShowReport()
    {
        IProgressDialog progressdialog = _dialogService.Loading("Loading");
        try
        {
            progressdialog.Show();
            // With no branch picks the list is null, and BranchIds keeps whatever value it had
            // before.
            if (SelectedBranchIndices != null)
            {
                var branchList = new List<int>();
                foreach (int selectedItemIndex in SelectedBranchIndices)
                {
                    // Indices are positions in BranchList. With branch ids [5, 7, 9] and picks [0,
                    // 2], BranchIds becomes [5, 9]. An index past the end of the list throws and
                    // lands in the catch.
                    branchList.Add(BranchList[selectedItemIndex].Id);
                }
                SaleOrderReportParams.BranchIds = branchList.ToArray();
            }
            var saleOrderReport = await _saleOrderReportService.SaleOrderReport(SaleOrderReportParams);

            // Null when the response or its list is null; the loop then walks an empty collection
            // instead.
            SaleOrderReportItems = saleOrderReport?.ModelList?.ToObservableCollection();
            foreach (var item in SaleOrderReportItems ?? new ObservableCollection<SaleOrderReportItem>())
            {
                if (BranchList != null && BranchList.Count > 0)
                {
                    // Fills display names by id. Rows whose BranchId matches no loaded branch get
                    // a null name, and nothing is filled when branches were never loaded, as when
                    // the branch feature is off.
                    item.BranchName = BranchList.FirstOrDefault(x => x.Id == item.BranchId)?.Name;
                }
            }

            // The two flags are exact opposites; a null list and an empty list both count as no
            // records.
            NoRecordExist = SaleOrderReportItems == null || SaleOrderReportItems.Count == 0;
            RecordExist = SaleOrderReportItems != null && SaleOrderReportItems.Count > 0;
        }
        catch (Exception e)
        {
            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error", e.Message, "OK");
        }
        finally
        {
            // The finally block runs on success and on error, so the loading dialog is hidden and
            // the master-group validation toggle is reset either way.
            IsBusy = true;
            MasterGroupValidateToggle = false;
            progressdialog.Hide();
            IsBusy = false;
        }
    }

    private void DisplayFullScreenDialog(object obj)
    {
        var popupLayout = obj as SfPopupLayout;
        // Opens the popup at its normal size, with its width fitted to the content rather than
        // full screen.
        popupLayout.PopupView.IsFullScreen = false;
        popupLayout.PopupView.AutoSizeMode = AutoSizeMode.Width;
        popupLayout.Show(false);
    }

    private void OnCustomerChange(Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
    {
        // An empty value means the user cleared the box. The setter then drops CustomerId, and any
        // other value leaves the selection untouched.
        if (e.Value == "")
        {
            SelectedCustomer = null;
        }
    }
    public ICommand CustomerValueCommand => new Command<Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs>(OnCustomerValueChange);

    private async void OnCustomerValueChange(Syncfusion.SfAutoComplete.XForms.ValueChangedEventArgs e)
    {
        // Queries customers matching the typed text on every value change. A null event sends a
        // null search value.
        var result = await _customerService.GetAllCustomers(null, e?.Value);
        CustomerList = result?.ModelList.ToObservableCollection();
    }

    /// <summary>
    /// Same pattern for each combo box below: an empty value clears the matching selection, and
    /// that setter nulls the corresponding filter id in SaleOrderReportParams.
    /// </summary>
    private void OnMasterGroupChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
    {
        if (e.Value == "")
        {
            SelectedMasterGroup = null;
        }
    }

    private void OnRegionChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
    {
        if (e.Value == "")
        {
            SelectedRegion = null;
        }
    }

    private void OnZoneChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
    {
        if (e.Value == "")
        {
            SelectedZone = null;
        }
    }

    private void OnTerritoryChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
    {
        if (e.Value == "")
        {
            SelectedTerritory = null;
        }
    }

    private void OnAreaChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
    {
        if (e.Value == "")
        {
            SelectedArea = null;
        }
    }

    private void OnSubAreaChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
    {
        if (e.Value == "")
        {
            SelectedSubArea = null;
        }
    }

    private void OnOrderBookerChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
    {
        if (e.Value == "")
        {
            SelectedOrderBooker = null;
        }
    }

    private void OnSalesmanChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
    {
        if (e.Value == "")
        {
            SelectedSalesman = null;
        }
    }

    private void OnDeliveryPersonChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
    {
        if (e.Value == "")
        {
            SelectedDeliveryPerson = null;
        }
    }

    private void OnStatusChange(Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
    {
        if (e.Value == "")
        {
            // For status, clearing the box sets Status to null, which removes the status filter.
            SelectedStatus = null;
        }
    }

    /// <summary>
    /// Loads the form in a fixed order: branches first so the first report's rows can get branch
    /// names, then the report, then customers, statuses and each optional lookup group. There is no
    /// catch, so a failed service call propagates to the caller after the finally block hides the
    /// dialog.
    /// </summary>
    public override async Task InitializeAsync(object data)
    {
        IProgressDialog progressdialog = _dialogService.Loading("Loading");

        try
        {
            PageTitle = "Sales Order Report";
            if (EnableBranch)
            {
                var branch = await _branchService.GetAllBranches();
                BranchList = branch?.ModelList;
                // A row height is 50 when its feature is on and its list is loaded, and 0 when the
                // feature is off.
                BranchHeight = 50;
            }
            else
            {
                if (!EnableBranch)
                {
                    BranchHeight = 0;
                }
            }

            // Uses the constructor defaults, so the first result covers the last month with no
            // other filters set.
            var saleOrderReport = await _saleOrderReportService.SaleOrderReport(SaleOrderReportParams);
            SaleOrderReportItems = saleOrderReport?.ModelList?.ToObservableCollection();
            foreach (var item in SaleOrderReportItems ?? new ObservableCollection<SaleOrderReportItem>())
            {
                if (BranchList != null && BranchList.Count > 0)
                {
                    item.BranchName = BranchList.FirstOrDefault(x => x.Id == item.BranchId)?.Name;
                }
            }

            NoRecordExist = SaleOrderReportItems == null || SaleOrderReportItems.Count == 0;
            RecordExist = SaleOrderReportItems != null && SaleOrderReportItems.Count > 0;
            var customer = await _customerService.GetAllCustomers(null);
            CustomerList = customer?.ModelList.ToObservableCollection();

            // Enum comparison uses the underlying numeric values, so Pending itself and any status
            // ordered before it are left out of the picker.
            StatusList = EnumHelper.GetItems<Enumerations.SaleOrderStatus>().ToList().Where(x => (Enumerations.SaleOrderStatus)x.Value > Enumerations.SaleOrderStatus.Pending).ToList();

            if (MasterGroupEnable)
            {
                var masterGroup = await _masterGroupService.GetAllMasterGroup();
                MasterGroupsList = masterGroup?.ModelList;
                MasterGroupHeight = 50;
            }
            else
            {
                if (!MasterGroupEnable)
                {
                    MasterGroupHeight = 0;
                }
            }

            // The five geography lists load one after another, each awaited in turn, so one slow
            // call delays the rest; a null response leaves its list null.
            if (SalesGeographyEnable)
            {
                SalesGeographyHeight = 50;
                var zone = await _zoneService.GetAllZones();
                ZoneList = zone?.ModelList;

                var region = await _regionService.GetAllRegions();
                RegionList = region?.ModelList;

                var territory = await _territoryService.GetAllTerritories();
                TerritoryList = territory?.ModelList;

                var area = await _areaService.GetAllAreas();
                AreaList = area?.ModelList;

                var subArea = await _subAreaService.GetAllSubAreas();
                SubAreaList = subArea?.ModelList;

            }
            else
            {
                if (!SalesGeographyEnable)
                {
                    SalesGeographyHeight = 0;
                }
            }

            // Salesmen, order bookers and delivery persons follow the same rule: the list loads
            // only when its flag is on, and the height is set to match.
            if (SalesmansOnOrderEnable)
            {
                SalesmanHeight = 50;
                var salesman = await _salesmanService.GetAllSalesman();
                SalesmanList = salesman?.ModelList;
            }
            else
            {
                if (!SalesmansOnOrderEnable)
                {
                    SalesmanHeight = 0;
                }
            }

            if (OrderBookersOnOrderEnable)
            {
                OrderBookerHeight = 50;
                var orderBooker = await _orderBookerService.GetAllOrderBooker();
                OrderBookerList = orderBooker?.ModelList;
            }
            else
            {
                if (!OrderBookersOnOrderEnable)
                {
                    OrderBookerHeight = 0;
                }
            }

            if (DeliveryPersonsOnOrderEnable)
            {
                DeliveryPersonHeight = 50;
                var deliveryPerson = await _deliveryPersonService.GetAllDeliveryPerson();
                DeliveryPersonList = deliveryPerson?.ModelList;
            }
            else
            {
                if (!DeliveryPersonsOnOrderEnable)
                {
                    DeliveryPersonHeight = 0;
                }
            }
        }
        finally
        {
            // Hides the dialog whether loading finished or threw.
            progressdialog.Hide();
        }
    }
}
}
