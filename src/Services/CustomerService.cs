/*
 * Moves customers between a remote API and a local SQLite table. The request methods share one
 * pattern: a CancellationTokenSource whose token goes to the endpoint call, the wrapped task
 * recorded in runningTasks under its Id, and the generic repository awaited for a ResponseModel,
 * all scoped by company and branch from settings. Pull and PullDeletedCustomers copy server
 * changes from a start point into the local table. Push sends rows whose IsSync is false through
 * AddCustomer or EditCustomer and marks them synced on success. Save, GetAllCustomers and
 * GetAllContacts read or write only local tables through the shared static connection.
 */
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Extensions;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.SQLLIteDB;
using SQLiteNetExtensions.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using EntityModel = LorroTix.SQLLIteDB.Entity;
using ReturnType = LorroTix.Enumerations.ReturnType;

namespace LorroTix.Services
{
    public class CustomerService : ICustomerService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        private readonly ApiManager<ICustomerEndPoint> customerEndPoint;
        /// <summary>
        /// Static, so every CustomerService instance shares one connection, and each constructor
        /// call replaces it with whatever DependencyService returns at that moment.
        /// </summary>
        static SQLite.SQLiteConnection _db;
        public CustomerService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            customerEndPoint = new ApiManager<ICustomerEndPoint>();
            _db = DependencyService.Get<ISQLConnection>().GetConnection();
        }

        /// <summary>
        /// Paging, sorting and filtering happen on the server; the arguments are forwarded
        /// unchanged, and showOutstanding is false when callers omit it.
        /// </summary>
        public async Task<ResponseModel<Customer>> GetAllCustomer(int page, int pageSize, string orderBy, bool ascsorting, string filter, bool showOutstanding = false)
        {
            var reqid = new CancellationTokenSource();
            var request = customerEndPoint.RemoteRequestAsync(customerEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetCustomerPaginated(page, pageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, filter, showOutstanding, reqid.Token));
            customerEndPoint.runningTasks.Add(request.Id, reqid);
            return await _genericRepository.GetAsyncPaginatedList<Customer>(request);
        }

        /// <summary>
        /// Push calls this for new local rows and counts only HttpStatusCode.Created with a
        /// non-null Model as success.
        /// </summary>
        public async Task<ResponseModel<Customer>> AddCustomer(Customer model)
        {
            var reqid = new CancellationTokenSource();
            var request = customerEndPoint.RemoteRequestAsync(customerEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).AddCustomer(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, reqid.Token));
            customerEndPoint.runningTasks.Add(request.Id, reqid);
            return await _genericRepository.PostAsync<Customer>(request, ReturnType.Model);
        }

        /// <summary>
        /// model.Id is sent both inside the body and as its own argument naming the customer to
        /// edit; Push counts only HttpStatusCode.OK with a non-null Model as success.
        /// </summary>
        public async Task<ResponseModel<Customer>> EditCustomer(Customer model)
        {
            var reqid = new CancellationTokenSource();
            var request = customerEndPoint.RemoteRequestAsync(customerEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).EditCustomer(model, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, reqid.Token));
            customerEndPoint.runningTasks.Add(request.Id, reqid);
            return await _genericRepository.PutAsync<Customer>(request, ReturnType.Model);
        }

        public async Task<ResponseModel<Customer>> GetProposedNumber()
        {
            var reqid = new CancellationTokenSource();
            var request = customerEndPoint.RemoteRequestAsync(customerEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetProposedNumber(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, reqid.Token));
            customerEndPoint.runningTasks.Add(request.Id, reqid);
            return await _genericRepository.GetJsonResultAsync<Customer>(request);
        }

        public async Task<ResponseModel<string>> GetSeries()
        {
            var reqid = new CancellationTokenSource();
            var request = customerEndPoint.RemoteRequestAsync(customerEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetSeries(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, reqid.Token));
            customerEndPoint.runningTasks.Add(request.Id, reqid);
            return await _genericRepository.PostAsync<string>(request, ReturnType.ModelList);
        }

        public async Task<ResponseModel<Customer>> GetAllDefaultCustomers()
        {
            var reqid = new CancellationTokenSource();
            var request = customerEndPoint.RemoteRequestAsync(customerEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetAllDefaultCustomers(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, reqid.Token));
            customerEndPoint.runningTasks.Add(request.Id, reqid);
            return await _genericRepository.GetAsyncList<Customer>(request);
        }

        public async Task<ResponseModel<Customer>> DeleteCustomers(int id)
        {
            var reqid = new CancellationTokenSource();
            var request = customerEndPoint.RemoteRequestAsync(customerEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).DeleteCustomer(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, reqid.Token));
            customerEndPoint.runningTasks.Add(request.Id, reqid);

            return await _genericRepository.DeleteAsync<Customer>(request);
        }

        /// <summary>
        /// Only model.Id is sent; every other field of the passed Customer is ignored.
        /// </summary>
        public async Task<ResponseModel<Customer>> GetCustomerById(Customer model)
        {
            var reqid = new CancellationTokenSource();
            var request = customerEndPoint.RemoteRequestAsync(customerEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetCustomerById(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, model.Id, reqid.Token));
            customerEndPoint.runningTasks.Add(request.Id, reqid);
            return await _genericRepository.GetAsync<Customer>(request);
        }

        /// <summary>
        /// The response is read as a list, so callers find the result in ModelList, and a null
        /// currencyId is forwarded unchanged.
        /// </summary>
        public async Task<ResponseModel<Customer>> GetCustomerByDefault(int? currencyId)
        {
            var reqid = new CancellationTokenSource();
            var request = customerEndPoint.RemoteRequestAsync(customerEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetCustomerDefault(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, currencyId, reqid.Token));
            customerEndPoint.runningTasks.Add(request.Id, reqid);

            return await _genericRepository.GetAsyncList<Customer>(request);
        }

        public async Task<ResponseModel<Customer>> GetAllCustomersApi(int? currencyId)
        {
            var reqid = new CancellationTokenSource();
            var request = customerEndPoint.RemoteRequestAsync(customerEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetAllCustomers(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, currencyId, reqid.Token));
            customerEndPoint.runningTasks.Add(request.Id, reqid);
            return await _genericRepository.GetAsyncList<Customer>(request);
        }
        /// <summary>
        /// Only filter.Start, with company and branch, goes to the Deleted endpoint; the Ids that
        /// come back drive PullDeletedCustomers.
        /// </summary>
        public async Task<ResponseModel<DeletedEntity>> GetDeletedCustomers(FilterModel filter)
        {
            var reqid = new CancellationTokenSource();
            var request = customerEndPoint.RemoteRequestAsync(customerEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).Deleted(filter.Start, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, reqid.Token));
            customerEndPoint.runningTasks.Add(request.Id, reqid);
            return await _genericRepository.GetAsyncList<DeletedEntity>(request);
        }

        /// <summary>
        /// Only filter.Start is sent to the Updated endpoint; the other FilterModel fields are used
        /// by Pull itself, not by the server call.
        /// </summary>
        public async Task<ResponseModel<Customer>> GetCustomersByDate(FilterModel filter)
        {
            var reqid = new CancellationTokenSource();
            var request = customerEndPoint.RemoteRequestAsync(customerEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).Updated(filter.Start, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, reqid.Token));
            customerEndPoint.runningTasks.Add(request.Id, reqid);
            return await _genericRepository.GetAsyncList<Customer>(request);
        }

        /// <summary>
        /// Every customer returned is written locally: inserted when no row has its Id and updated
        /// otherwise. Both paths take CompanyId and SyncDate from model and set IsSync true, so
        /// Push does not send these rows back. A null or empty ModelList leaves the table
        /// untouched.
        /// </summary>
        public async Task Pull(FilterModel model)
        {
            var response = await GetCustomersByDate(model);
            if (response.ModelList != null && response.ModelList.Count > 0)
            {
                var convertedModel = response.ModelList.Convert<EntityModel.Customer, Customer>();
                foreach (var item in convertedModel)
                {
                    // The match is on Id alone; CompanyId is then overwritten from model on both
                    // branches.
                    var data = _db.Table<EntityModel.Customer>().FirstOrDefault(x => x.Id == item.Id);
                    if (data == null)
                    {
                        item.CompanyId = model.CompanyId;
                        item.IsSync = true;
                        item.SyncDate = model.SyncDate;
                        _db.Insert(item);
                    }
                    else
                    {
                        // An existing row is overwritten with the server copy and stored as
                        // already synced, stamped with the caller's SyncDate.
                        item.CompanyId = model.CompanyId;
                        item.IsSync = true;
                        item.SyncDate = model.SyncDate;
                        _db.Update(item);
                    }
                }
            }
        }

        /// <summary>
        /// Stores one customer locally as already synced; a null model does nothing. A new Id
        /// inserts the converted copy of model. For an Id already present, only CompanyId, IsSync
        /// and SyncDate change on the stored row, and its other columns keep their stored values.
        /// </summary>
        public void Save(Customer model)
        {
            if (model != null)
            {
                var customer = model.Convert<EntityModel.Customer, Customer>();
                var existModel = _db.Table<EntityModel.Customer>().FirstOrDefault(x => x.Id == model.Id);
                if (existModel == null)
                {
                    customer.CompanyId = _settingsService.CompanyIdSetting;
                    customer.IsSync = true;
                    // DateTime.Now.Date is local midnight with Kind Local, so ToUniversalTime
                    // shifts it: in a UTC+2 zone, local midnight is stored as 22:00 UTC of the
                    // previous day.
                    customer.SyncDate = DateTime.Now.Date.ToUniversalTime();
                    _db.Insert(customer);
                }
                else
                {
                    existModel.CompanyId = _settingsService.CompanyIdSetting;
                    existModel.IsSync = true;
                    existModel.SyncDate = DateTime.Now.Date.ToUniversalTime();
                    _db.Update(existModel);
                }
            }
        }

        public async Task Push(FilterModel model)
        {
            try
            {
                // Rows stay in this selection on every Push until a server call succeeds for them,
                // because only the success paths below set IsSync true.
                Expression<Func<EntityModel.Customer, bool>> cond = ri => ri.IsSync == false;
                var items = _db.Table<EntityModel.Customer>().Where(cond).ToList();
                if (items.Count > 0)
                {
                    foreach (var item in items)
                    {
                        // IsNew picks between creating on the server and editing. CompanyId comes
                        // from model rather than the row, and the row's ContactCategoryId is sent
                        // as CustomerCategoryId. No Id is sent, because the server assigns one and
                        // the row is re-keyed to it below.
                        if (item.IsNew)
                        {
                            // Captured before item.Id is overwritten, because afterwards this
                            // value is the only way to find the old local row.
                            var localId = item.Id;
                            ResponseModel<Customer> responseModel = await AddCustomer(new Customer()
                            {
                                Name = item.Name,
                                Code = item.Code,
                                CompanyId = model.CompanyId,
                                CustomerCategoryId = item.ContactCategoryId,
                                PrintName = item.PrintName,
                                DisplayName = item.DisplayName,
                                Opening = item.Opening,
                                CreditLimit = item.CreditLimit,
                                CurrencyId = item.CurrencyId,
                                CreditLimitDays = item.CreditLimitDays,
                                DiscountInPercent = item.DiscountInPercent,
                                Address1 = item.Address1,
                                Address2 = item.Address2,
                                City = item.City,
                                ContactPerson = item.ContactPerson,
                                Email = item.Email,
                                Zip = item.Zip,
                                Phone = item.Phone,
                                State = item.State,
                                TextField1Value = item.TextField1Value,
                                TextField2Value = item.TextField2Value,
                                CountryId = item.CountryId,
                                Fax = item.Fax,
                                AsOfDate = item.AsOfDate
                            });
                            // Any other status, or a null Model, leaves the row with IsSync false
                            // and IsNew true, so the next Push posts it again.
                            if (responseModel.StatusCode == HttpStatusCode.Created)
                            {
                                if (responseModel.Model != null)
                                {
                                    var entity = responseModel.Model;
                                    // The row is re-keyed by inserting it under the server Id
                                    // first and only then deleting the copy under localId.
                                    // Example: local Id 7 and server Id 120 leave one row, Id 120,
                                    // with IsSync true and IsNew false.
                                    item.Id = entity.Id;
                                    item.IsSync = true;
                                    item.IsNew = false;
                                    item.SyncDate = model.SyncDate;
                                    _db.Insert(item);
                                    var local = _db.Table<EntityModel.Customer>().Where(x => x.Id == localId).FirstOrDefault();
                                    if (local != null)
                                    {
                                        try
                                        {
                                            _db.Delete(local);
                                        }
                                        catch (Exception ex)
                                        {
                                            var error = ex.Message;
                                            // The rethrow lands in the outer catch, which ends the
                                            // loop, so the rows after this one wait for the next
                                            // Push.
                                            throw;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Existing server rows are edited under their own Id. On any result
                            // other than OK with a non-null Model, the row keeps IsSync false and
                            // is sent again on the next Push.
                            ResponseModel<Customer> responseModel = await EditCustomer(new Customer()
                            {
                                Id = item.Id,
                                Name = item.Name,
                                Code = item.Code,
                                CompanyId = model.CompanyId,
                                CustomerCategoryId = item.ContactCategoryId,
                                PrintName = item.PrintName,
                                DisplayName = item.DisplayName,
                                Opening = item.Opening,
                                CreditLimit = item.CreditLimit,
                                CurrencyId = item.CurrencyId,
                                CreditLimitDays = item.CreditLimitDays,
                                DiscountInPercent = item.DiscountInPercent,
                                Address1 = item.Address1,
                                Address2 = item.Address2,
                                City = item.City,
                                ContactPerson = item.ContactPerson,
                                Email = item.Email,
                                Zip = item.Zip,
                                Phone = item.Phone,
                                State = item.State,
                                TextField1Value = item.TextField1Value,
                                TextField2Value = item.TextField2Value,
                                CountryId = item.CountryId,
                                Fax = item.Fax,
                                AsOfDate = item.AsOfDate
                            });
                            if (responseModel.StatusCode == HttpStatusCode.OK)
                            {
                                if (responseModel.Model != null)
                                {
                                    var entity = responseModel.Model;
                                    item.IsSync = true;
                                    item.IsNew = false;
                                    item.SyncDate = model.SyncDate;
                                    _db.Update(item);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every exception, including a rethrown delete failure, is caught here and not
                // passed on, so Push returns normally even when it stopped partway through the
                // rows.
                var error = ex.Message;
            }
        }

        /// <summary>
        /// A null or empty list deletes nothing, and DeleteCustomer skips any Id that has no local
        /// row.
        /// </summary>
        public async Task PullDeletedCustomers(FilterModel model)
        {
            var result = await GetDeletedCustomers(model);
            if (result.ModelList != null && result.ModelList.Count > 0)
            {
                foreach (var item in result.ModelList)
                {
                    DeleteCustomer(item.Id);
                }
            }
        }

        /// <summary>
        /// Removes at most one row, the first with this Id; a missing Id is not an error.
        /// </summary>
        private void DeleteCustomer(int id)
        {
            var account = _db.Table<EntityModel.Customer>().Where(x => x.Id == id).FirstOrDefault();
            if (account != null)
            {
                _db.Delete(account);
            }
        }

        /// <summary>
        /// Reads only the local table. All customers are loaded with their direct children
        /// (recursive: false), which supplies x.Currency for the code and symbol. The list is then
        /// filtered in memory to the current company and active rows. A non-null filter keeps names
        /// containing it, ignoring case, so "AB" keeps "Tabby". At most the first 25 matches are
        /// returned.
        /// </summary>
        public async Task<ResponseModel<Customer>> GetAllCustomers(int? currencyId, string filter = null)
        {
            var models = _db.GetAllWithChildren<EntityModel.Customer>(recursive: false).Where(x => x.CompanyId == _settingsService.CompanyIdSetting && x.IsActive && (filter != null ? x.Name.ToLower().Contains(filter.ToLower()) : true)).Take(25).Select(x => new Customer()
            {
                Code = x.Code,
                Name = x.Name,
                Id = x.Id,
                CurrencyId = x.CurrencyId,
                CurrencyCode = x.Currency.Code,
                CurrencySymbol = x.Currency.Symbol,
                CreditLimitDays = x.CreditLimitDays,
                CreditLimit = x.CreditLimit,
                DiscountInPercent = x.DiscountInPercent
            }).ToList();

            return new ResponseModel<Customer>() { ModelList = models };
        }

        /// <summary>
        /// Merges the current company's active customers and vendors from the local tables,
        /// customers first, with no row cap and no name filter. Names get a suffix, so customer
        /// "Acme" becomes "Acme - Customer". ContactType records the source table, because the Id
        /// alone does not say which table a contact came from.
        /// </summary>
        public async Task<ResponseModel<Contact>> GetAllContacts(int? currencyId)
        {
            var customers = _db.GetAllWithChildren<EntityModel.Customer>(recursive: false).Where(x => x.CompanyId == _settingsService.CompanyIdSetting && x.IsActive).Select(x => new Contact()
            {
                Code = x.Code,
                Name = x.Name + " - Customer",
                Id = x.Id,
                CurrencyId = x.CurrencyId,
                CurrencyCode = x.Currency.Code,
                CurrencySymbol = x.Currency.Symbol,
                CreditLimitDays = x.CreditLimitDays,
                CreditLimit = x.CreditLimit,
                DiscountInPercent = x.DiscountInPercent,
                ContactType = ContactType.Customer
            }).ToList();

            var vendors = _db.GetAllWithChildren<EntityModel.Vendor>(recursive: false).Where(x => x.CompanyId == _settingsService.CompanyIdSetting && x.IsActive).Select(x => new Contact()
            {
                Code = x.Code,
                Name = x.Name + " - Vendor",
                Id = x.Id,
                CurrencyId = x.CurrencyId,
                CurrencyCode = x.Currency.Code,
                CurrencySymbol = x.Currency.Symbol,
                CreditLimitDays = x.CreditLimitDays,
                CreditLimit = x.CreditLimit,
                DiscountInPercent = x.DiscountInPercent,
                ContactType = ContactType.Vendor
            }).ToList();

            // ModelList starts as an empty list, so with no customers and no vendors the response
            // holds an empty list rather than null.
            var response = new ResponseModel<Contact>();
            response.ModelList = new List<Contact>();
            if (customers != null && customers.Count > 0)
            {
                response.ModelList.AddRange(customers);
            }
            if (vendors != null && vendors.Count > 0)
            {
                response.ModelList.AddRange(vendors);
            }
            return response;
        }


    }
}
