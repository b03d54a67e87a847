/*
 * Keeps a local SQLite store in step with a web API. Synchronization sets a static flag under a
 * lock so that only one run goes ahead at a time. It then pulls company-wide tables through
 * PullDataFromServer and branch tables through PullBranchSpecificDataFromServer, and each table
 * pull is handed to its own service. Each pull method reads the company's SyncSetting row through
 * FetchSettings and turns that row's stored last-modified dates into filters with
 * CreateFilterModel. After each pull it stamps the matching date, and it writes the row back once
 * at the end. InsertorReplaceSchema and the setting helpers create the tables, reset the stored
 * dates or adjust some of them.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SQLite;
using Xamarin.Forms;
using System.Collections.Generic;
using LorroTix.Services.Interface;
using LorroTix.Models;
using LorroTix.Enumerations;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Acr.UserDialogs;

namespace LorroTix.SQLLIteDB
{
    /// <summary>
    /// Implements ISQLLiteHelper. Each instance fixes _SyncDate when it is constructed, so every
    /// filter that instance builds carries the same SyncDate for as long as the instance lives.
    /// </summary>
    public class SQLLiteHelper: ISQLLiteHelper
    {
        #region Public Properties

        /// <summary>
        /// Set only by the injecting constructor, from the connectivity plugin at that moment. The
        /// parameterless constructor leaves it false.
        /// </summary>
        public bool IsConnected { get; set; }

        /// <summary>
        /// Holds the result of the most recent IsInternetConnectedAsync call and stays false until
        /// that method has run.
        /// </summary>
        public bool IsReachable { get; set; }
        #endregion

        #region private Declarations
        /// <summary>
        /// Static, so each call to the injecting constructor replaces the connection that every
        /// instance of this class uses.
        /// </summary>
        private static SQLiteConnection _db;
        private readonly ISettingsService _settingsService;
        private readonly ICountryService _countryService;
        private readonly IUnitService _unitService;
        private readonly ICurrencyService _currencyService;
        private readonly IBranchService _branchService;
        private readonly ICustomerCategoryService _customerCategoryService;
        private readonly IVendorCategoryService _vendorCategoryService;
        private readonly IWarehouseService _warehouseService;
        private readonly ICustomerService _customerService;
        private readonly IVendorService _vendorService;
        private readonly IDetailAGroupService _detailAGroupService;
        private readonly IDetailBGroupService _detailBGroupService;
        private readonly IMasterGroupService _masterGroupService;
        private readonly IRegionService _regionService;
        private readonly IZoneService _zoneService;
        private readonly IAreaService _areaService;
        private readonly ISubAreaService _subAreaService;
        private readonly ISalesPersonService _salesPersonService;
        private readonly ISalesmanService _salesmanService;
        private readonly IDeliveryPersonService _deliveryPersonService;
        private readonly IOrderBookerService _orderBookerService;
        private readonly ITerritoryService _territoryService;
        private readonly ITaxesService _taxesService;
        private readonly IAccountService _accountService;
        private readonly IProductService _productService;
        private readonly ICompanyService _companyService;
        /// <summary>
        /// FetchSettings overwrites this from the settings service. CreateFilterModel copies it
        /// into every filter, and the setting helpers query by it, so FetchSettings has to run
        /// before either of them.
        /// </summary>
        private Guid _companyId;
        private int _branchId;
        /// <summary>
        /// Process-wide busy flag for Synchronization. It is only tested and set while
        /// instanceLockGate is held, so of two overlapping calls only one can claim it, and the
        /// other returns at once without waiting.
        /// </summary>
        private static Boolean instanceLock = false;
        private static readonly object instanceLockGate = new object();
        /// <summary>
        /// The connectivity plugin's shared instance. It supplies both the IsConnected snapshot and
        /// the reachability check.
        /// </summary>
        private readonly IConnectivity _connectivity = CrossConnectivity.Current;
        /// <summary>
        /// Taken once, in UTC, when the instance is created. It becomes SyncDate in every
        /// FilterModel and the interim vendor and customer category date.
        /// </summary>
        private readonly DateTime _SyncDate = DateTime.Now.ToUniversalTime();
        #endregion

        #region constructors
        /// <summary>
        /// Gets the SQLite connection through Xamarin DependencyService instead of a parameter, and
        /// stores each injected service.
        /// </summary>
        public SQLLiteHelper(ISettingsService settingsService,
            IAccountService accountService,
            ITaxesService taxesService,
            ICountryService countryService,
            IWarehouseService warehouseService,
            IUnitService unitService,
            IDetailBGroupService detailBGroupService,
            IBranchService branchService,
            IRegionService regionService,
            IZoneService zoneService,
            ITerritoryService territoryService,
            IAreaService areaService,
            ISubAreaService subAreaService,
            ISalesPersonService salesPerson,
            ISalesmanService salesmanService,
            IOrderBookerService orderBookerService,
            IDeliveryPersonService deliveryPersonService,
            ICurrencyService currencyService,
            IMasterGroupService masterGroupService,
            IDetailAGroupService detailAGroupService,
            ICustomerService customerService,
            ICustomerCategoryService customerCategoryService,
            ICompanyService companyService,
            IProductService productService,
            IVendorCategoryService vendorCategoryService,
            IVendorService vendorService)
        {
            // Needs an ISQLConnection implementation registered with DependencyService. The
            // connection goes into the static field that all instances share.
            _db = DependencyService.Get<ISQLConnection>().GetConnection();
            _companyService = companyService;
            _branchService = branchService;
            _countryService = countryService;
            _warehouseService = warehouseService;
            _unitService = unitService;
            _settingsService = settingsService;
            _taxesService = taxesService;
            _currencyService = currencyService;
            _customerService = customerService;
            _customerCategoryService = customerCategoryService;
            _companyId = Guid.Empty;
            // Read once here, so later changes in connectivity do not show up in IsConnected.
            IsConnected = _connectivity.IsConnected;
            _detailBGroupService = detailBGroupService;
            _detailAGroupService = detailAGroupService;
            _masterGroupService = masterGroupService;
            _regionService = regionService;
            _zoneService = zoneService;
            _territoryService = territoryService;
            _areaService = areaService;
            _subAreaService = subAreaService;
            _salesPersonService = salesPerson;
            _salesmanService = salesmanService;
            _orderBookerService = orderBookerService;
            _deliveryPersonService = deliveryPersonService;
            _accountService = accountService;
            _productService = productService;
            _vendorService = vendorService;
            _vendorCategoryService = vendorCategoryService;
        }

        /// <summary>
        /// Leaves every service field null and does not assign _db. InsertorReplaceSchema still
        /// works on such an instance because it uses the connection passed in.
        /// </summary>
        public SQLLiteHelper()
        {

        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Creates each entity table on the given connection. sqlite-net's CreateTable creates a
        /// missing table and adds new columns to an existing one while keeping its rows, so calling
        /// this again on an existing database keeps the data already stored.
        /// </summary>
        public void InsertorReplaceSchema(SQLiteConnection db)
        {
            db.CreateTables<Entity.User,
                Entity.Company,
                Entity.Branch>(CreateFlags.None);

            db.CreateTables<Entity.Country,
                Entity.Unit,
                Entity.CustomerCategory,
                Entity.Currency,
                Entity.Customer>(CreateFlags.None);

            db.CreateTables<Entity.DetailAGroup,
                Entity.DetailBGroup,
                Entity.MasterGroup,
                Entity.Tax,
                Entity.Account>(CreateFlags.None);

            db.CreateTables<Entity.VendorCategory,
                Entity.Vendor>(CreateFlags.None);

            db.CreateTables<Entity.BranchBankAccount,
                Entity.BranchCashAccount>(CreateFlags.None);

            db.CreateTables<Entity.SyncSetting,
                Entity.Warehouse>(CreateFlags.None);
            
            // These tables are created one call at a time. A grouped call and single calls produce
            // the same schema.
            db.CreateTable<Entity.Region>(CreateFlags.None);
            db.CreateTable<Entity.Zone>(CreateFlags.None);
            db.CreateTable<Entity.Territory>(CreateFlags.None);
            db.CreateTable<Entity.Area>(CreateFlags.None);
            db.CreateTable<Entity.SubArea>(CreateFlags.None);
            db.CreateTable<Entity.SalesPerson>(CreateFlags.None);
            db.CreateTable<Entity.Salesman>(CreateFlags.None);
            db.CreateTable<Entity.OrderBooker>(CreateFlags.None);
            db.CreateTable<Entity.DeliveryPerson>(CreateFlags.None);

            db.CreateTables<Entity.Product,
                Entity.ProductImage,
                Entity.ProductPurchaseTax,
                Entity.ProductSaleTax>(CreateFlags.None);
        }

        /// <summary>
        /// Drops the entity tables, including SyncSetting, so all stored sync dates are lost as
        /// well. User, Company, BranchBankAccount and BranchCashAccount are not in the list and
        /// survive. The dropped tables need InsertorReplaceSchema again before any query or insert.
        /// </summary>
        private void DeleteAlltables()
        {
            _db.DropTable<Entity.Vendor>();
            _db.DropTable<Entity.VendorCategory>();
            _db.DropTable<Entity.Customer>();
            _db.DropTable<Entity.Country>();
            _db.DropTable<Entity.Unit>();
            _db.DropTable<Entity.CustomerCategory>();
            _db.DropTable<Entity.Currency>();
            _db.DropTable<Entity.Tax>();
            _db.DropTable<Entity.Region>();
            _db.DropTable<Entity.Territory>();
            _db.DropTable<Entity.Zone>();
            _db.DropTable<Entity.Area>();
            _db.DropTable<Entity.SubArea>();
            _db.DropTable<Entity.SalesPerson>();
            _db.DropTable<Entity.DeliveryPerson>();
            _db.DropTable<Entity.Salesman>();
            _db.DropTable<Entity.OrderBooker>();
            _db.DropTable<Entity.DetailAGroup>();
            _db.DropTable<Entity.DetailBGroup>();
            _db.DropTable<Entity.MasterGroup>();
            _db.DropTable<Entity.Branch>();
            _db.DropTable<Entity.Account>();
            _db.DropTable<Entity.SyncSetting>();
            _db.DropTable<Entity.Warehouse>();
            _db.DropTable<Entity.Product>();
            _db.DropTable<Entity.ProductImage>();
            _db.DropTable<Entity.ProductPurchaseTax>();
            _db.DropTable<Entity.ProductSaleTax>();
        }

        /// <summary>
        /// Turns a stored last-modified date into the filter passed to a service. With a date, From
        /// and Start are both that date's midnight converted to UTC, and HasLastModifiedDate is
        /// true. With null, From is ten years before today's midnight, Start is a fixed constant
        /// and HasLastModifiedDate is false, which asks for a full pull. For a date stored at 3:40
        /// pm, .Date first drops the time to midnight, so rows changed earlier that same day are
        /// requested again.
        /// </summary>
        private FilterModel CreateFilterModel(DateTime? LastModifiedDate)
        {
            return new FilterModel
            {
                UpdatedOn = new FilterRange<DateTime>
                {
                    From = LastModifiedDate?.Date.ToUniversalTime() ?? DateTime.Now.Date.ToUniversalTime().AddYears(-10)
                },
                CompanyId = _companyId,
                SyncDate = _SyncDate,
                Start = LastModifiedDate?.Date.ToUniversalTime() ?? new DateTime(2018,1,1),
                HasLastModifiedDate = LastModifiedDate.HasValue
            };
        }

        /// <summary>
        /// Sets IsReachable as a side effect. It checks the server address setting on its port
        /// and waits up to 5000 ms.
        /// </summary>
        public async Task<bool> IsInternetConnectedAsync()
        {
            // ServerAddressSetting must be an absolute URI, or the Uri constructor throws. Each
            // shown caller makes this call inside a try block and turns the throw into a failure
            // message. With no explicit port, Uri.Port gives the scheme's default, for example 443
            // for https.
            IsReachable = await _connectivity.IsRemoteReachable(_settingsService.ServerAddressSetting, new Uri(_settingsService.ServerAddressSetting).Port, 5000);
            if (!IsReachable)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// WEB Api Calls
        /// </summary>
        /// <returns></returns>
        public async Task Synchronization(List<string> model, Enumerations.Sync syncStatus, IProgressDialog dialog, bool branchOnly = false)
        {
            // The flag is claimed inside the lock and released in the finally block. An early
            // return or an exception therefore still frees it, and a call that finds it already
            // set does nothing.
            bool acquired = false;
            lock (instanceLockGate)
            {
                if (!SQLLiteHelper.instanceLock)
                {
                    SQLLiteHelper.instanceLock = true;
                    acquired = true;
                }
            }
            if (acquired)
            {
                try
                {

                // Only Both and Down do any work in this method. Any other value claims and then
                // releases the flag without pulling anything.
                if (syncStatus == Enumerations.Sync.Both || syncStatus == Enumerations.Sync.Down)
                {

                    List<Models.Branch> branches;

                    // branchOnly skips the company-wide pull and goes straight to branch data. It
                    // is also passed on as branchChanged, so the branch pull first empties the
                    // local customer tables.
                    if (!branchOnly)
                    {
                        //synch company specific data
                        DisplayMessage(dialog, "Pull data from server started.");

                        // A failed company pull ends the run here, before any branch data is
                        // pulled. Its message stays in the dialog title.
                        var pullResult = await PullDataFromServer(model, dialog);
                        if (!pullResult.IsSuccess)
                        {
                            DisplayMessage(dialog, pullResult.Message ?? "Pull data from server failed.");
                            return;
                        }

                        // Caches the currency's name, code and symbol once the currency table has
                        // been pulled. This happens only when a currency id is set and no name is
                        // cached yet, and a null lookup leaves the settings unchanged.
                        if (_settingsService.CurrencyNameSetting == "" && _settingsService.CurrencyIdSetting > 0)
                        {
                            var currency = _companyService.GetCurrency(_settingsService.CurrencyIdSetting);
                            if (currency != null)
                            {
                                _settingsService.CurrencyNameSetting = currency.Name;
                                _settingsService.CurrencyCodeSetting = currency.Code;
                                _settingsService.CurrencySymbolSetting = currency.Symbol;
                            }
                        }

                        DisplayMessage(dialog, "Pull data from server completed.");
                    }

                    // Branch data is pulled whenever GetBranches returns a list, even an empty
                    // one. The result of the branch pull is not examined here.
                    branches = _companyService.GetBranches(_settingsService.CompanyIdSetting);
                    if (branches != null)
                    {
                        var selectBranch = branches.Find(x => x.Id == _settingsService.BranchIdSetting);

                        //synch Branch specific data
                        await PullBranchSpecificDataFromServer(model, branchOnly);
                    }
                }
                }
                finally
                {
                    // Runs on every exit after the flag was claimed, including the early return
                    // after a failed company pull.
                    SQLLiteHelper.instanceLock = false;
                }
            }
        }

        /// <summary>
        /// dialog may be null, and then the status text is dropped. Otherwise the text replaces the
        /// dialog title, so only the latest step is shown.
        /// </summary>
        private void DisplayMessage(IProgressDialog dialog, string messageText)
        {
            if (dialog != null)
            {
                dialog.Title = messageText;
            }
        }

        /// <summary>
        /// Pulls each company-wide table that model selects, where an entry of Tables.All or the
        /// table's own name selects it. Each pull also needs a non-empty JWT token setting. After
        /// each pull the matching date on the settings row is stamped in memory, and the row is
        /// saved once after the loop. An exception in the middle of the loop therefore leaves every
        /// stored date as it was, and the next run repeats those pulls from the old dates.
        /// </summary>
        public async Task<ResponceModel> PullDataFromServer(List<string> model, IProgressDialog dialog)
        {
            var ret = new ResponceModel { IsSuccess = false };
            try
            {

                if (!await IsInternetConnectedAsync())
                {
                    ret.Message = "No internet available";
                }

                // model must not be null, because Count is read without a check. With an empty
                // list the loop runs no pulls, but the settings row is still saved and IsSuccess
                // is set.
                if (model.Count == 0)
                {
                    ret.Message = "No parameter define for synchronization";
                }
                // On a first run FetchSettings inserts a row holding only the company id. Every
                // date on it is then null, so each pull below is a full one.
                var getSettings = FetchSettings();

                _companyId = getSettings.CompanyId;
                if (getSettings != null)
                {
                    // The steps run once per entry, so a table can be pulled twice. For example,
                    // with model ["All", "Country"] Country is pulled on both passes, the second
                    // time from the date just stamped.
                    foreach (var dbModel in model)
                    {
                        //company tables

                        /// <summary>
                        /// Country
                        /// </summary>
                        if (!string.IsNullOrEmpty(_settingsService.JWTTokenSetting))
                        {
                            if (Tables.All == dbModel || Tables.Country == dbModel)
                            {
                                DisplayMessage(dialog, "Downloading Country");

                                await _countryService.Pull(CreateFilterModel(getSettings.CountryLMDate));
                                // Stamped with local DateTime.Now. CreateFilterModel later takes
                                // the date part and converts it to UTC.
                                getSettings.CountryLMDate = DateTime.Now;
                            }
                        }

                        /// <summary>
                        /// Currency
                        /// </summary>
                        if (!string.IsNullOrEmpty(_settingsService.JWTTokenSetting))
                        {
                            // Currency has no table test, so it is pulled for every entry in model
                            // whatever the entry names. With three entries it is pulled three
                            // times.
                            DisplayMessage(dialog, "Downloading Currency");

                            await _currencyService.Pull(CreateFilterModel(getSettings.CurrencyLMDate));
                            // Unlike most stamps here, this one is today's local midnight
                            // converted to UTC, not the current time.
                            getSettings.CurrencyLMDate = DateTime.Now.Date.ToUniversalTime();
                        }

                        #region Custom Methods
                        /// <summary>
                        ///  Unit
                        /// </summary>
                        if (!string.IsNullOrEmpty(_settingsService.JWTTokenSetting))
                        {
                            if (Tables.All == dbModel || Tables.Units == dbModel)
                            {
                                DisplayMessage(dialog, "Downloading Units");

                                await _unitService.Pull(CreateFilterModel(getSettings.UnitLMDate));
                                getSettings.UnitLMDate = DateTime.Now;
                            }
                        }

                        /// <summary>
                        /// Taxes
                        /// </summary>
                        if (!string.IsNullOrEmpty(_settingsService.JWTTokenSetting))
                        {
                            if (Tables.All == dbModel || Tables.Taxes == dbModel)
                            {
                                DisplayMessage(dialog, "Downloading Taxes");

                                await _taxesService.Pull(CreateFilterModel(getSettings.TaxLMDate));
                                getSettings.TaxLMDate = DateTime.Now;
                            }
                        }

                        /// <summary>
                        /// Vendors
                        /// </summary>
                        if (!string.IsNullOrEmpty(_settingsService.JWTTokenSetting))
                        {
                            if (Tables.All == dbModel || Tables.Vendor == dbModel)
                            {
                                DisplayMessage(dialog, "Downloading Vendors");

                                // Vendor categories are pulled before vendors. The category date
                                // is set to this instance's fixed _SyncDate in between, then
                                // replaced with the current UTC time. Deleted categories are
                                // asked for from the date stored before this run.
                                var previousVendorCategoryLMDate = getSettings.VendorCategoryLMDate;
                                await _vendorCategoryService.Pull(CreateFilterModel(getSettings.VendorCategoryLMDate));

                                getSettings.VendorCategoryLMDate = _SyncDate;

                                await _vendorService.Pull(CreateFilterModel(getSettings.VendorLMDate));

                                getSettings.VendorCategoryLMDate = DateTime.Now.ToUniversalTime();

                                // A null previous date, as on a first run, gives the ten-year
                                // window for the deletion query.
                                await _vendorCategoryService.DeleteCategories(CreateFilterModel(previousVendorCategoryLMDate));

                                // VendorLMDate has not been restamped yet, so deleted vendors are
                                // requested from the same date the vendor pull used.
                                await _vendorService.PullDeletedVendors(CreateFilterModel(getSettings.VendorLMDate));

                                getSettings.VendorLMDate = DateTime.Now.ToUniversalTime();
                            }
                        }

                        /// <summary>
                        /// Product
                        /// </summary>
                        if (!string.IsNullOrEmpty(_settingsService.JWTTokenSetting))
                        {
                            if (Tables.All == dbModel || Tables.Products == dbModel)
                            {
                                DisplayMessage(dialog, "Downloading Products");

                                await _productService.Pull(CreateFilterModel(getSettings.ProductLMDate));
                                getSettings.ProductLMDate = DateTime.Now;
                            }
                        }
                        /// <summary>
                        /// Region
                        /// </summary>
                        if (!string.IsNullOrEmpty(_settingsService.JWTTokenSetting))
                        {
                            if (Tables.All == dbModel || Tables.Region == dbModel)
                            {
                                DisplayMessage(dialog, "Downloading Regions");

                                await _regionService.Pull(CreateFilterModel(getSettings.RegionLMDate));
                                getSettings.RegionLMDate = DateTime.Now;
                            }
                        }

                        /// <summary>
                        /// Zone
                        /// </summary>
                        if (!string.IsNullOrEmpty(_settingsService.JWTTokenSetting))
                        {
                            if (Tables.All == dbModel || Tables.Zone == dbModel)
                            {
                                DisplayMessage(dialog, "Downloading Zone");

                                await _zoneService.Pull(CreateFilterModel(getSettings.ZoneLMDate));
                                getSettings.ZoneLMDate = DateTime.Now;
                            }
                        }

                        /// <summary>
                        /// Territory
                        /// </summary>
                        if (!string.IsNullOrEmpty(_settingsService.JWTTokenSetting))
                        {
                            if (Tables.All == dbModel || Tables.Territory == dbModel)
                            {
                                DisplayMessage(dialog, "Downloading Territory");

                                await _territoryService.Pull(CreateFilterModel(getSettings.TerritoryLMDate));
                                getSettings.TerritoryLMDate = DateTime.Now;
                            }
                        }

                        /// <summary>
                        /// Area
                        /// </summary>
                        if (!string.IsNullOrEmpty(_settingsService.JWTTokenSetting))
                        {
                            if (Tables.All == dbModel || Tables.Area == dbModel)
                            {
                                DisplayMessage(dialog, "Downloading Area");

                                await _areaService.Pull(CreateFilterModel(getSettings.AreaLMDate));
                                getSettings.AreaLMDate = DateTime.Now;
                            }
                        }

                        /// <summary>
                        /// SalesPerson
                        /// </summary>
                        if (!string.IsNullOrEmpty(_settingsService.JWTTokenSetting))
                        {
                            if (Tables.All == dbModel || Tables.SalesPerson == dbModel)
                            {
                                DisplayMessage(dialog, "Downloading SalesPerson");

                                await _salesPersonService.Pull(CreateFilterModel(getSettings.SalesPersonLMDate));
                                getSettings.SalesPersonLMDate = DateTime.Now;
                            }
                        }

                        /// <summary>
                        /// Salesman
                        /// </summary>
                        if (!string.IsNullOrEmpty(_settingsService.JWTTokenSetting))
                        {
                            if (Tables.All == dbModel || Tables.Salesman == dbModel)
                            {
                                DisplayMessage(dialog, "Downloading Salesman");

                                await _salesmanService.Pull(CreateFilterModel(getSettings.SalesmanLMDate));
                                getSettings.SalesmanLMDate = DateTime.Now;
                            }
                        }

                        /// <summary>
                        /// OrderBooker
                        /// </summary>
                        if (!string.IsNullOrEmpty(_settingsService.JWTTokenSetting))
                        {
                            if (Tables.All == dbModel || Tables.OrderBooker == dbModel)
                            {
                                DisplayMessage(dialog, "Downloading OrderBooker");

                                await _orderBookerService.Pull(CreateFilterModel(getSettings.OrderBookerLMDate));
                                getSettings.OrderBookerLMDate = DateTime.Now;
                            }
                        }

                        /// <summary>
                        /// DeliveryPerson
                        /// </summary>
                        if (!string.IsNullOrEmpty(_settingsService.JWTTokenSetting))
                        {
                            if (Tables.All == dbModel || Tables.DeliveryPerson == dbModel)
                            {
                                DisplayMessage(dialog, "Downloading DeliveryPerson");

                                await _deliveryPersonService.Pull(CreateFilterModel(getSettings.DeliveryPersonLMDate));
                                getSettings.DeliveryPersonLMDate = DateTime.Now;
                            }
                        }

                        /// <summary>
                        /// Branch Account sync
                        /// </summary>
                        if (!string.IsNullOrEmpty(_settingsService.JWTTokenSetting))
                        {
                            if (Tables.All == dbModel || Tables.Account == dbModel)
                            {
                                DisplayMessage(dialog, "Downloading Account");

                                // IsSyncExecutedOnStartUp tests AccountLMDate, so that method
                                // keeps returning true until this step has run and the row has
                                // been saved.
                                await _accountService.Pull(CreateFilterModel(getSettings.AccountLMDate));
                                getSettings.AccountLMDate = DateTime.Now;
                            }
                        }
                        #endregion
                    }

                    // The single write of every date stamped above. sqlite-net's Update finds the
                    // row by its primary key.
                    _db.Update(getSettings);

                    ret.IsSuccess = true;
                }
            }
            catch (Exception ex)
            {
                ret.Message = "Synchronization failed: " + ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// Follows the same pattern as the company pull, for branch-level tables. Customers and
        /// customer categories use their stored dates. Branch accounts, DetailAGroup, DetailBGroup,
        /// MasterGroup, SubArea and Warehouse are pulled with no filter. For all but branch
        /// accounts a date is still stamped, but those calls do not receive it.
        /// </summary>
        public async Task<ResponceModel> PullBranchSpecificDataFromServer(List<string> model, bool branchChanged=false)
        {
            var ret = new ResponceModel { IsSuccess = false };
            try
            {
                if (!await IsInternetConnectedAsync())
                {
                    ret.Message = "No internet available";
                }

                if (model.Count == 0)
                {
                    ret.Message = "No parameter define for synchronization";
                }
                var getSettings = FetchSettings();

                _companyId = getSettings.CompanyId;
                if (getSettings != null)
                {
                    foreach (var dbModel in model)
                    {
                        // A branch change empties the local customer and category tables and
                        // clears their dates. CreateFilterModel then receives null, so the
                        // customer pulls below are full ones. This runs inside the loop, on the
                        // first entry only.
                        if (branchChanged)
                        {
                            branchChanged = false;
                            //clear data of Customer categories because customers are branch specific
                            _db.DeleteAll<Entity.CustomerCategory>();
                            //clear data of customers because customers are branch specific
                            _db.DeleteAll<Entity.Customer>();
                            getSettings.CustomerCategoryLMDate = null;
                            getSettings.CustomerLMDate = null;
                        }

                        /// <summary>
                        /// Customer
                        /// </summary>
                        if (!string.IsNullOrEmpty(_settingsService.JWTTokenSetting))
                        {
                            if (Tables.All == dbModel || Tables.Customer == dbModel)
                            {
                                // Kept for DeleteCategories below, because the category date is
                                // overwritten twice before then.
                                var previousCustomerCategoryLMDate = getSettings.CustomerCategoryLMDate;
                                await _customerCategoryService.Pull(CreateFilterModel(getSettings.CustomerCategoryLMDate));

                                getSettings.CustomerCategoryLMDate = _SyncDate;

                                await _customerService.Pull(CreateFilterModel(getSettings.CustomerLMDate));

                                // Local time here, whereas the vendor step stamps its category
                                // date in UTC.
                                getSettings.CustomerCategoryLMDate = DateTime.Now;

                                await _customerCategoryService.DeleteCategories(CreateFilterModel(previousCustomerCategoryLMDate));

                                // CustomerLMDate still holds the value from before this pull, so
                                // deleted customers are requested from the same point as the
                                // customer pull. After a branch change that value is null, which
                                // gives the ten-year window.
                                await _customerService.PullDeletedCustomers(CreateFilterModel(getSettings.CustomerLMDate));

                                getSettings.CustomerLMDate = DateTime.Now;
                            }
                        }

                        /// <summary>
                        /// AccountGroups
                        /// </summary>
                        if (!string.IsNullOrEmpty(_settingsService.JWTTokenSetting))
                        {
                            if (Tables.All == dbModel || Tables.Account == dbModel)
                            {
                                // Takes no filter and stamps no date, so branch accounts are
                                // fetched in full on every run that selects them.
                                await _accountService.PullBranchAccounts();
                            }
                        }

                        /// <summary>
                        /// DetailAGroup
                        /// </summary>
                        if (!string.IsNullOrEmpty(_settingsService.JWTTokenSetting))
                        {
                            if (Tables.All == dbModel || Tables.DetailAGroup == dbModel)
                            {
                                // No filter is passed. DetailGroupALMDate is written afterwards,
                                // but this call does not read it.
                                await _detailAGroupService.Pull();
                                getSettings.DetailGroupALMDate = DateTime.Now;
                            }
                        }

                        /// <summary>
                        /// DetailBGroup
                        /// </summary>
                        if (!string.IsNullOrEmpty(_settingsService.JWTTokenSetting))
                        {
                            if (Tables.All == dbModel || Tables.DetailBGroup == dbModel)
                            {
                                await _detailBGroupService.Pull();
                                getSettings.DetailGroupBLMDate = DateTime.Now;
                            }
                        }

                        /// <summary>
                        /// MasterGroup
                        /// </summary>
                        if (!string.IsNullOrEmpty(_settingsService.JWTTokenSetting))
                        {
                            if (Tables.All == dbModel || Tables.MasterGroup == dbModel)
                            {
                                await _masterGroupService.Pull();
                                getSettings.MasterGroupLMDate = DateTime.Now;
                            }
                        }

                        /// <summary>
                        /// SubArea
                        /// </summary>
                        if (!string.IsNullOrEmpty(_settingsService.JWTTokenSetting))
                        {
                            if (Tables.All == dbModel || Tables.SubArea == dbModel)
                            {
                                await _subAreaService.Pull();
                                getSettings.SubAreaLMDate = DateTime.Now;
                            }
                        }

                        /// <summary>
                        /// Warehouse
                        /// </summary>
                        if (!string.IsNullOrEmpty(_settingsService.JWTTokenSetting))
                        {
                            if (Tables.All == dbModel || Tables.Warehouse == dbModel)
                            {
                                // The last of the unfiltered pulls. The Warehouse date is stamped
                                // here but not passed to the call.
                                await _warehouseService.Pull();
                                getSettings.WarehouseLMDate = DateTime.Now;
                            }
                        }
                    }
                    
                    // Saves the dates stamped in this loop together with any nulls set by a branch
                    // change.
                    _db.Update(getSettings);

                    ret.IsSuccess = true;
                }
            }
            catch (Exception ex)
            {
                ret.Message = "Synchronization failed: " + ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// Pushes local customers once for each model entry that is All or Customer, with a filter
        /// built from the stored customer date. This method does not update that date and does not
        /// test the JWT token.
        /// </summary>
        public async Task<ResponceModel> PushDataToServer(List<string> model)
        {
            var ret = new ResponceModel { IsSuccess = false };
            try
            {
                if (!await IsInternetConnectedAsync())
                {
                    ret.Message = "No internet available";
                }

                if (model.Count == 0)
                {
                    ret.Message = "No parameter define for synchronization";
                }
                var getSettings = FetchSettings();
                if (getSettings != null)
                {
                    foreach (var dbModel in model)
                    {
                        /// <summary>
                        /// Customer
                        /// </summary>
                        if (Tables.All == dbModel || Tables.Customer == dbModel)
                        {
                            // Uses the same stored date the customer pull uses. With a null date
                            // the filter spans the ten-year window.
                            await _customerService.Push(CreateFilterModel(getSettings.CustomerLMDate));
                        }
                    }
                    // On success it returns early with a completion message. It reports failure
                    // only when FetchSettings returns null or an exception is thrown.
                    ret.IsSuccess = true;
                    ret.Message = "Synchronization completed";
                    return ret;
                }
                ret.Message = "Synchronization failed";
            }
            catch (Exception ex)
            {
                ret.Message = "Synchronization failed: " + ex.Message;
            }
            return ret;
        }

        #region SyncSetting

        /// <summary>
        /// Gets or creates the SyncSetting row for the company named in the settings service, and
        /// sets _companyId on the way. On a miss it inserts a row holding only CompanyId and reads
        /// it back, so the caller receives the row as stored.
        /// </summary>
        public Entity.SyncSetting FetchSettings()
        {
            _companyId = _settingsService.CompanyIdSetting;
            var getModel = _db.Table<Entity.SyncSetting>().FirstOrDefault(x => x.CompanyId == _companyId);
            if (getModel == null)
            {
                _db.Insert(new Entity.SyncSetting { CompanyId = _companyId });
                return _db.Table<Entity.SyncSetting>().FirstOrDefault(x => x.CompanyId == _companyId);
            }
            return getModel;
        }

        /// <summary>
        /// True while AccountLMDate is null: before any saved company pull that included accounts,
        /// or after ResetSetting. Calling it also creates the settings row when none exists.
        /// </summary>
        public bool IsSyncExecutedOnStartUp()
        {
            return FetchSettings().AccountLMDate == null;
        }

        /// <summary>
        /// Uses _companyId as it is, without reading the settings service again. That is the
        /// company loaded by the last FetchSettings call, or the constructor's value if
        /// FetchSettings has not run.
        /// </summary>
        public void InsertSetting()
        {
            var getModel = _db.Table<Entity.SyncSetting>().FirstOrDefault(x => x.CompanyId == _companyId);
            if (getModel == null)
            {
                _db.Insert(new Entity.SyncSetting { CompanyId = _companyId });
            }
        }

        /// <summary>
        /// Copies only CountryLMDate and ProductLMDate from model. A null in model keeps the stored
        /// value, so this method can move these two dates but never clear them; ResetSetting nulls
        /// them.
        /// </summary>
        public void UpdateSetting(Entity.SyncSetting model)
        {
            var getModel = _db.Table<Entity.SyncSetting>().FirstOrDefault(x => x.CompanyId == _companyId);
            if (getModel != null)
            {
                getModel.CountryLMDate = model.CountryLMDate ?? getModel.CountryLMDate;
                getModel.ProductLMDate = model.ProductLMDate ?? getModel.ProductLMDate;
                _db.Update(getModel);
            }
        }

        /// <summary>
        /// Nulls the stored dates listed here so that the matching pulls become full ones. For
        /// example, afterwards CreateFilterModel receives a null UnitLMDate and sends the ten-year
        /// window. It works on the row for the _companyId last loaded.
        /// </summary>
        public async Task ResetSetting()
        {
            var getSetting = _db.Table<Entity.SyncSetting>().FirstOrDefault(x => x.CompanyId == _companyId);
            if (getSetting != null)
            {
                getSetting.AccountLMDate = null;
                getSetting.CountryLMDate = null;
                getSetting.CurrencyLMDate = null;
                getSetting.AreaLMDate = null;
                getSetting.CustomerLMDate = null;
                getSetting.CustomerCategoryLMDate = null;
                getSetting.MasterGroupLMDate = null;
                getSetting.DetailGroupALMDate = null;
                getSetting.DetailGroupBLMDate = null;
                getSetting.VendorLMDate = null;
                getSetting.VendorCategoryLMDate = null;
                getSetting.ProductLMDate = null;
                getSetting.WarehouseLMDate = null;
                getSetting.RegionLMDate = null;
                getSetting.SalesPersonLMDate = null;
                getSetting.SubAreaLMDate = null;
                getSetting.TaxLMDate = null;
                getSetting.TerritoryLMDate = null;
                getSetting.UnitLMDate = null;
                getSetting.ZoneLMDate = null;
                // The update runs on a thread-pool thread through Task.Run. ConfigureAwait(true)
                // then resumes on the caller's context.
                await Task.Run(() => _db.Update(getSetting)).ConfigureAwait(true);
            }
        }
        #endregion
        #endregion
    }
}
