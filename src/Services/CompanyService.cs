/*
 * Keeps a local SQLite copy of companies and their branches in step with the remote API, and maps
 * stored rows back into app models. GetAllCompanies reads the local Company table. When that table
 * is empty or a reload is forced, it calls Pull, which fetches the list through
 * GetAllCompaniesAPi, replaces the stored company and branch rows, and then reads the table again.
 * Each returned company is filled in through GetCurrency and GetBranches, which query the local
 * Currency and Branch tables by id. The class also registers a new company on the server, records
 * known user emails locally, and can empty a fixed set of local tables.
 */
using SQLite;
using SQLiteNetExtensions.Extensions;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.SQLLIteDB;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using Formatting = Newtonsoft.Json.Formatting;
using Xamarin.Forms;
using ReturnType = LorroTix.Enumerations.ReturnType;

namespace LorroTix.Services
{
    /// <summary>
    /// Every local read and write goes through the single static connection _db. All instances
    /// therefore share whichever connection the most recently constructed instance stored.
    /// </summary>
    public class CompanyService : ICompanyService

    {
        /// <summary>
        /// Turns a pending API task into a ResponseModel. It is used here both for list fetches and
        /// for posts.
        /// </summary>
        private readonly IGenericRepository _genericRepository;
        /// <summary>
        /// Wraps the company endpoint. It supplies the API client through api.GetApi and holds
        /// runningTasks, where each request's token source is registered.
        /// </summary>
        private readonly ApiManager<ICompanyEndPoint> companyEndpoint;
        private readonly ISettingsService _settingsService;
        private readonly ICurrencyService _currencyService;
        /// <summary>
        /// Static, so it outlives any one instance and is overwritten each time the constructor
        /// runs.
        /// </summary>
        private static SQLiteConnection _db;


        public CompanyService(IGenericRepository genericRepository, ICurrencyService currencyService, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            companyEndpoint = new ApiManager<ICompanyEndPoint>();
            // Resolves the platform SQLite connection through the Xamarin.Forms DependencyService
            // and stores it in the shared static field.
            _db = DependencyService.Get<ISQLConnection>().GetConnection();
            _currencyService = currencyService;

        }

        /// <summary>
        /// Returns companies from local storage, refreshing from the server first when none are
        /// stored or forceLoad is true. Example: with zero stored rows, Pull runs; if the server
        /// returns three companies, the second read yields those three. If Pull stores nothing, the
        /// second read still finds zero rows and ModelList comes back as an empty list, not null.
        /// Only ModelList is set on the response.
        /// </summary>
        public async Task<ResponseModel<Company>> GetAllCompanies(bool forceLoad = false)
        {
            var resp = new ResponseModel<Company>();
            // GetAllWithChildren comes from SQLiteNetExtensions and loads related child entities
            // along with each company row.
            var compLocal = _db.GetAllWithChildren<SQLLIteDB.Entity.Company>().ToList();
            if (compLocal.Count == 0 || forceLoad)
            {
                await Pull();
                // The table is read again because Pull writes rows rather than returning them. The
                // mapping below therefore always works from stored data.
                compLocal = _db.GetAllWithChildren<SQLLIteDB.Entity.Company>().ToList();
            }
            // Copies each stored field onto the model by name. A column added to the entity needs
            // a matching line here and in Pull, or it never reaches callers. Currency and Branches
            // each cost one extra local query per company.
            var compList = compLocal.Select(x => new Models.Company
            {
                Id = x.Id,
                Name = x.Name,
                TextField1Value = x.TextField1Value,
                TextField2Value = x.TextField2Value,
                TextField1Caption = x.TextField1Caption,
                TextField2Caption = x.TextField2Caption,
                Logo = x.Logo,
                Base64ImageString = x.Base64ImageString,
                Slug = x.Slug,
                OwnerId = x.OwnerId,
                FinancialYearStartMonth = x.FinancialYearStartMonth,
                StartDate = x.StartDate,
                Address1 = x.Address1,
                Address2 = x.Address2,
                City = x.City,
                CityId = x.CityId,
                TimezoneId = x.TimezoneId,
                OffsetInMinutes = x.OffsetInMinutes,
                State = x.State,
                Zip = x.Zip,
                CountryId = x.CountryId,
                ContactPerson = x.ContactPerson,
                Email = x.Email,
                Phone = x.Phone,
                Fax = x.Fax,
                BusinessId = x.BusinessId,
                CurrencyId = x.CurrencyId,
                Currency = GetCurrency(x.CurrencyId),
                BackDateTransactionLimit = x.BackDateTransactionLimit,
                DecimalPlaces = x.DecimalPlaces,
                MultiCurrency = x.MultiCurrency,
                CurrencySymbol = x.CurrencySymbol,
                PackingDetail = x.PackingDetail,
                ShowOutstandingBalanceOnInvoice = x.ShowOutstandingBalanceOnInvoice,
                ShowOutstandingBalanceOnPayment = x.ShowOutstandingBalanceOnPayment,
                ShowProductImageOnQuotation = x.ShowProductImageOnQuotation,
                ShowProductImageOnInvoice = x.ShowProductImageOnInvoice,
                EnableMasterGroups = x.EnableMasterGroups,
                EnableMultipleDiscount = x.EnableMultipleDiscount,
                MasterGroupCaption = x.MasterGroupCaption,
                EnableSalesGeography = x.EnableSalesGeography,
                EnableDeliveryPersonsOnOrder = x.EnableDeliveryPersonsOnOrder,
                EnableOrderBookersOnOrder = x.EnableOrderBookersOnOrder,
                EnableSalesmansOnOrder = x.EnableSalesmansOnOrder,
                EnableDetailAGroups = x.EnableDetailAGroups,
                DetailAGroupCaption = x.DetailAGroupCaption,
                EnableDetailBGroups = x.EnableDetailBGroups,
                DetailBGroupCaption = x.DetailBGroupCaption,
                CreatedById = x.CreatedById,
                CreatedOn = x.CreatedOn,
                CreatedByIpAddress = x.CreatedByIpAddress,
                UpdatedById = x.UpdatedById,
                UpdatedOn = x.UpdatedOn,
                UpdatedByIpAddress = x.UpdatedByIpAddress,
                DeletedById = x.DeletedById,
                DeletedOn = x.DeletedOn,
                DeletedByIpAddress = x.DeletedByIpAddress,
                Deleted = x.Deleted,
                SelectedPricingPlanId = x.SelectedPricingPlanId,
                SelectedYearlyPayment = x.SelectedYearlyPayment,
                SaleQuotationsTerms = x.SaleQuotationsTerms,
                SaleInvoiceComments = x.SaleInvoiceComments,
                IsMasterGroupRequired = x.IsMasterGroupRequired,
                selectedMonths = x.selectedMonths,
                EnableBranch = x.EnableBranch,
                CustomerPaymentPdfTemplate = x.CustomerPaymentPdfTemplate,
                PurchaseInvoicePdfTemplate = x.PurchaseInvoicePdfTemplate,
                PurchaseOrderPdfTemplate = x.PurchaseOrderPdfTemplate,
                SaleInvoicePdfTemplate = x.SaleInvoicePdfTemplate,
                SaleDeliveryPdfTemplate = x.SaleDeliveryPdfTemplate,
                SaleOrderPdfTemplate = x.SaleOrderPdfTemplate,
                SaleReturnPdfTemplate = x.SaleReturnPdfTemplate,
                VendorPaymentPdfTemplate = x.VendorPaymentPdfTemplate,
                SaleQuotationPdfTemplate = x.SaleQuotationPdfTemplate,
                Branches = GetBranches(x.Id).ToList<SQLLIteDB.Entity.Branch>()
            }).ToList();
            // Each company in the list carries its resolved Currency and its own Branches.
            resp.ModelList = compList;

            return resp;
        }

        /// <summary>
        /// Looks up a stored currency by id and copies its fields into a new model. When no row
        /// matches, for example for an id whose currency was never stored, a Currency with default
        /// field values is returned instead of null. Callers can therefore read it without a null
        /// check.
        /// </summary>
        public Currency GetCurrency(int id)
        {
            var currency = new Currency();
            // Ids are treated as unique, so only the first matching row is used below.
            var selectedCurrency = _db.Table<SQLLIteDB.Entity.Currency>().Where(x => x.Id == id).ToList();
            if (selectedCurrency != null && selectedCurrency.Count > 0)
            {
                var c = selectedCurrency.FirstOrDefault();
                currency.Id = c.Id;
                currency.Name = c.Name;
                currency.Code = c.Code;
                currency.Symbol = c.Symbol;
                currency.IsDefault = c.IsDefault;
            }
            return currency;
        }

        /// <summary>
        /// Returns the stored branches whose CompanyId equals id, mapped to models. When none
        /// match, the result is an empty list.
        /// </summary>
        public List<Branch> GetBranches(Guid id)
        {
            // CompanyId here is the owning company's id, which Pull writes onto every branch row.
            var branches = _db.Table<SQLLIteDB.Entity.Branch>().Where(x => x.CompanyId == id).ToList();
            var response = new List<Models.Branch>();
            if (branches != null && branches.Count > 0)
            {
                response = branches
                    .Select(r => new Models.Branch
                    {
                        Id = r.Id,
                        Name = r.Name,
                        Address1 = r.Address1,
                        Address2 = r.Address2,
                        City = r.City,
                        CountryId = r.CountryId,
                        ContactPerson = r.ContactPerson,
                        Email = r.Email,
                        Fax = r.Fax,
                        IsMain = r.IsMain,
                        Prefix = r.Prefix,
                        Phone = r.Phone,
                        State = r.State,
                        Zip = r.Zip
                    }).ToList();
            }
            return response;
        }

        /// <summary>
        /// Fetches the company list from the server at user-initiated priority. It hands the
        /// pending task to the generic repository, which builds the ResponseModel whose ModelList
        /// Pull reads.
        /// </summary>
        public async Task<ResponseModel<Company>> GetAllCompaniesAPi()
        {

            var cts = new CancellationTokenSource();
            var task = companyEndpoint.RemoteRequestAsync(companyEndpoint.api.GetApi(Fusillade.Priority.UserInitiated).GetCompanies(default(CancellationToken)));
            // Registers the token source under the task's id in the endpoint manager's
            // running-task collection.
            companyEndpoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.GetAsyncList<Models.Company>(task);


        }

        /// <summary>
        /// Replaces the local company and branch tables with the server's list and returns true.
        /// When the server returns a null or empty list, nothing is deleted and the method returns
        /// false, so an empty reply leaves stored data untouched.
        /// </summary>
        public async Task<bool> Pull()
        {
            bool result = false;
            var lst = await GetAllCompaniesAPi();
            if (lst.ModelList != null && lst.ModelList.Count > 0)
            {
                result = true;
                // Converts each server model into a storage entity. Currency and Branches are not
                // copied here: currencies live in their own table, and branches are written
                // separately below.
                var compDb = lst.ModelList.Select(x => new SQLLIteDB.Entity.Company
                {
                    Id = x.Id,
                    Name = x.Name,
                    TextField1Value = x.TextField1Value,
                    TextField2Value = x.TextField2Value,
                    TextField1Caption = x.TextField1Caption,
                    TextField2Caption = x.TextField2Caption,
                    Logo = x.Logo,
                    DecimalPlaces = x.DecimalPlaces,
                    Base64ImageString = x.Base64ImageString,
                    Slug = x.Slug,
                    OwnerId = x.OwnerId,
                    FinancialYearStartMonth = x.FinancialYearStartMonth,
                    StartDate = x.StartDate,
                    Address1 = x.Address1,
                    Address2 = x.Address2,
                    City = x.City,
                    CityId = x.CityId,
                    TimezoneId = x.TimezoneId,
                    OffsetInMinutes = x.OffsetInMinutes,
                    State = x.State,
                    Zip = x.Zip,
                    CountryId = x.CountryId,
                    ContactPerson = x.ContactPerson,
                    Email = x.Email,
                    Phone = x.Phone,
                    Fax = x.Fax,
                    BusinessId = x.BusinessId,
                    CurrencyId = x.CurrencyId,
                    BackDateTransactionLimit = x.BackDateTransactionLimit,
                    MultiCurrency = x.MultiCurrency,
                    CurrencySymbol = x.CurrencySymbol,
                    PackingDetail = x.PackingDetail,
                    ShowOutstandingBalanceOnInvoice = x.ShowOutstandingBalanceOnInvoice,
                    ShowOutstandingBalanceOnPayment = x.ShowOutstandingBalanceOnPayment,
                    ShowProductImageOnQuotation = x.ShowProductImageOnQuotation,
                    ShowProductImageOnInvoice = x.ShowProductImageOnInvoice,
                    EnableMasterGroups = x.EnableMasterGroups,
                    MasterGroupCaption = x.MasterGroupCaption,
                    EnableMultipleDiscount = x.EnableMultipleDiscount,
                    EnableSalesGeography = x.EnableSalesGeography,
                    EnableSalesmansOnOrder = x.EnableSalesmansOnOrder,
                    EnableOrderBookersOnOrder = x.EnableOrderBookersOnOrder,
                    EnableDeliveryPersonsOnOrder = x.EnableDeliveryPersonsOnOrder,
                    EnableDetailAGroups = x.EnableDetailAGroups,
                    DetailAGroupCaption = x.DetailAGroupCaption,
                    EnableDetailBGroups = x.EnableDetailBGroups,
                    DetailBGroupCaption = x.DetailBGroupCaption,
                    CreatedById = x.CreatedById,
                    CreatedOn = x.CreatedOn,
                    CreatedByIpAddress = x.CreatedByIpAddress,
                    UpdatedById = x.UpdatedById,
                    UpdatedOn = x.UpdatedOn,
                    UpdatedByIpAddress = x.UpdatedByIpAddress,
                    DeletedById = x.DeletedById,
                    DeletedOn = x.DeletedOn,
                    DeletedByIpAddress = x.DeletedByIpAddress,
                    Deleted = x.Deleted,
                    SelectedPricingPlanId = x.SelectedPricingPlanId,
                    SelectedYearlyPayment = x.SelectedYearlyPayment,
                    SaleQuotationsTerms = x.SaleQuotationsTerms,
                    SaleInvoiceComments = x.SaleInvoiceComments,
                    IsMasterGroupRequired = x.IsMasterGroupRequired,
                    selectedMonths = x.selectedMonths,
                    EnableBranch = x.EnableBranch,
                    CustomerPaymentPdfTemplate = x.CustomerPaymentPdfTemplate,
                    PurchaseInvoicePdfTemplate = x.PurchaseInvoicePdfTemplate,
                    PurchaseOrderPdfTemplate = x.PurchaseOrderPdfTemplate,
                    SaleInvoicePdfTemplate = x.SaleInvoicePdfTemplate,
                    SaleDeliveryPdfTemplate = x.SaleDeliveryPdfTemplate,
                    SaleOrderPdfTemplate = x.SaleOrderPdfTemplate,
                    SaleReturnPdfTemplate = x.SaleReturnPdfTemplate,
                    VendorPaymentPdfTemplate = x.VendorPaymentPdfTemplate,
                    SaleQuotationPdfTemplate = x.SaleQuotationPdfTemplate,
                }).ToList();

                // Full replace: deleting before inserting means companies the server no longer
                // returns disappear locally, and re-inserting the same ids does not collide with
                // old rows.
                _db.DeleteAll<SQLLIteDB.Entity.Company>();
                _db.InsertAll(compDb.AsEnumerable());

                // All branches are cleared once, before the loop. Clearing inside the loop would
                // remove the branches already inserted for earlier companies.
                _db.DeleteAll<SQLLIteDB.Entity.Branch>();
                foreach (var company in lst.ModelList)
                {
                    // CompanyId is taken from the owning company rather than from the branch,
                    // which is what GetBranches later filters on. Example: a company with two
                    // branches yields two rows that both carry its Id.
                    var branchDb = company.Branches.Select(x => new SQLLIteDB.Entity.Branch
                    {
                        Address1 = x.Address1,
                        Address2 = x.Address2,
                        City = x.City,
                        CompanyId = company.Id,
                        ContactPerson = x.ContactPerson,
                        CountryId = x.CountryId,
                        CountryName = x.CountryName,
                        Email = x.Email,
                        Fax = x.Fax,
                        Id = x.Id,
                        IsMain = x.IsMain,
                        Name = x.Name,
                        Phone = x.Phone,
                        Prefix = x.Prefix,
                        State = x.State,
                        Zip = x.Zip,
                    }).ToList();
                    // Each company's branches are inserted as one batch, one company at a time.
                    _db.InsertAll(branchDb.AsEnumerable());
                }
            }

            return result;
        }

        /// <summary>
        /// Posts a new company to the server and parses the reply as a single TempCompanyModel
        /// (ReturnType.Model). Nothing is written locally, so the company appears in local storage
        /// only after a later Pull or GetAllCompanies(true).
        /// </summary>
        public async Task<ResponseModel<TempCompanyModel>> AddNewCompany(Models.Company model)
        {
            var cts = new CancellationTokenSource();
            var task = companyEndpoint.RemoteRequestAsync(companyEndpoint.api.GetApi(Fusillade.Priority.UserInitiated)
                .AddCompanyApi(model, default(CancellationToken)));
            companyEndpoint.runningTasks.Add(task.Id, cts);
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<TempCompanyModel>(task, ReturnType.Model);

        }
        /// <summary>
        /// Adds an email to the local User table only when no row already has that exact address.
        /// Repeated calls for the same email therefore leave a single row.
        /// </summary>
        public void AddUser(string email)
        {
            var usr = _db.Table<SQLLIteDB.Entity.User>().FirstOrDefault(x => x.EmailAdress == email);
            if (usr == null)
            {
                _db.Insert(new SQLLIteDB.Entity.User
                {
                    EmailAdress = email
                });
            }

        }

        /// <summary>
        /// True when at least one local User row has exactly this email address.
        /// </summary>
        public bool IsUserExist(string email)
        {
            return _db.Table<SQLLIteDB.Entity.User>().Any(x => x.EmailAdress == email);
        }

        /// <summary>
        /// Empties every listed local table, including companies, branches, users, currencies and
        /// sync settings, while leaving the tables themselves in place. Afterwards GetAllCompanies
        /// finds no rows and pulls from the server again. Each DeleteAll runs as its own statement,
        /// in the order written.
        /// </summary>
        public void DeleteAlltable()
        {
            _db.DeleteAll<SQLLIteDB.Entity.Vendor>();
            _db.DeleteAll<SQLLIteDB.Entity.VendorCategory>();
            _db.DeleteAll<SQLLIteDB.Entity.Customer>();
            _db.DeleteAll<SQLLIteDB.Entity.CustomerCategory>();
            _db.DeleteAll<SQLLIteDB.Entity.MasterGroup>();
            _db.DeleteAll<SQLLIteDB.Entity.Region>();
            _db.DeleteAll<SQLLIteDB.Entity.Zone>();
            _db.DeleteAll<SQLLIteDB.Entity.Territory>();
            _db.DeleteAll<SQLLIteDB.Entity.Area>();
            _db.DeleteAll<SQLLIteDB.Entity.SubArea>();
            _db.DeleteAll<SQLLIteDB.Entity.Salesman>();
            _db.DeleteAll<SQLLIteDB.Entity.OrderBooker>();
            _db.DeleteAll<SQLLIteDB.Entity.DeliveryPerson>();
            _db.DeleteAll<SQLLIteDB.Entity.DetailAGroup>();
            _db.DeleteAll<SQLLIteDB.Entity.DetailBGroup>();
            _db.DeleteAll<SQLLIteDB.Entity.Product>();
            _db.DeleteAll<SQLLIteDB.Entity.ProductImage>();
            _db.DeleteAll<SQLLIteDB.Entity.ProductSaleTax>();
            _db.DeleteAll<SQLLIteDB.Entity.ProductPurchaseTax>();
            _db.DeleteAll<SQLLIteDB.Entity.Tax>();
            _db.DeleteAll<SQLLIteDB.Entity.Unit>();
            // While this table is empty, GetCurrency returns a Currency with default values for
            // every company.
            _db.DeleteAll<SQLLIteDB.Entity.Currency>();
            _db.DeleteAll<SQLLIteDB.Entity.Country>();
            _db.DeleteAll<SQLLIteDB.Entity.Account>();
            _db.DeleteAll<SQLLIteDB.Entity.Warehouse>();
            _db.DeleteAll<SQLLIteDB.Entity.User>();
            _db.DeleteAll<SQLLIteDB.Entity.Branch>();
            // Once companies are cleared, the next GetAllCompanies call triggers Pull even without
            // forceLoad.
            _db.DeleteAll<SQLLIteDB.Entity.Company>();
            _db.DeleteAll<SQLLIteDB.Entity.SyncSetting>();
        }




    }
}
