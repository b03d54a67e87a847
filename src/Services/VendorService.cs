/*
 * Moves vendor data between a remote API and a local SQLite table. Each remote method builds a
 * call on the vendor endpoint, scoped by the active company and branch from the settings service,
 * and awaits the generic repository, which turns the HTTP reply into a ResponseModel. Pull, Push
 * and PullDeletedVendors sync the two sides. Pull merges the list from the Updated endpoint into
 * the local table. Push sends local rows whose IsSync is false through AddVendor or EditVendor.
 * PullDeletedVendors drops the local rows that the server lists as deleted. GetAllVendors and
 * GetAllContacts read only the local table, through one static connection that the constructor
 * sets.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Fusillade;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Extensions;
using ModelConverter = LorroTix.Extensions.ModelConverter;

using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.SQLLIteDB;
using SQLite;
using SQLiteNetExtensions.Extensions;
using Xamarin.Forms;
using ReturnType = LorroTix.Enumerations.ReturnType;

// ReSharper disable UnusedVariable

namespace LorroTix.Services
{
    public class VendorService : IVendorService
    {
        private readonly IGenericRepository _genericRepository;
        readonly ISettingsService _settingsService;
        readonly ApiManager<IVendorEndPoint> vendorEndPoint;
        /// <summary>
        /// Static, so every VendorService instance shares one connection, and each construction
        /// replaces it with the one from the ISQLConnection dependency service; Pull, Push, Save
        /// and the local reads need a constructed instance before they run.
        /// </summary>
        private static SQLiteConnection _db;
        public VendorService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            vendorEndPoint = new ApiManager<IVendorEndPoint>();
            _db = DependencyService.Get<ISQLConnection>().GetConnection();
        }
        /// <summary>
        /// Requests one page of vendors sorted by orderBy (ascending when ascsorting is true),
        /// narrowed by filter, with showOutstanding passed straight through; the repository reads
        /// the reply as a paginated list.
        /// </summary>
        public async Task<ResponseModel<Vendor>> GetAllVendor(int page, int pageSize, string orderBy, bool ascsorting, string filter, bool showOutstanding = false)
        {
            var token = new CancellationTokenSource();
            // Every remote method here follows the same steps: build the endpoint call at
            // UserInitiated priority with ActiveCompanySetting and BranchIdSetting, register a
            // token source, then await the matching repository helper.
            var httpMessage = vendorEndPoint.RemoteRequestAsync<HttpResponseMessage>(vendorEndPoint.api.GetApi(Priority.UserInitiated).GetVendorPaginated(page, pageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, filter, showOutstanding, default(CancellationToken)));
            // The new token source is stored in the endpoint's runningTasks under the request's
            // Id.
            vendorEndPoint.runningTasks.Add(httpMessage.Id, token);
            return await _genericRepository.GetAsyncPaginatedList<Vendor>(httpMessage);
        }
        /// <summary>
        /// Push counts this call as a success only when the reply is 201 Created and carries a
        /// Model, whose Id then replaces the local row's Id.
        /// </summary>
        public async Task<ResponseModel<Vendor>> AddVendor(Vendor model)
        {
            var token = new CancellationTokenSource();
            var httpMessage = vendorEndPoint.RemoteRequestAsync<HttpResponseMessage>(vendorEndPoint.api.GetApi(Priority.UserInitiated).AddVendor(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));
            vendorEndPoint.runningTasks.Add(httpMessage.Id, token);
            return await _genericRepository.PostAsync<Vendor>(httpMessage, ReturnType.Model);
        }
        /// <summary>
        /// model.Id names the vendor to change and the whole model is sent as the body; Push marks
        /// the row synced only on 200 OK with a returned Model.
        /// </summary>
        public async Task<ResponseModel<Vendor>> EditVendor(Vendor model)
        {
            var token = new CancellationTokenSource();
            var httpMessage = vendorEndPoint.RemoteRequestAsync<HttpResponseMessage>(vendorEndPoint.api.GetApi(Priority.UserInitiated).EditVendor(model, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));
            vendorEndPoint.runningTasks.Add(httpMessage.Id, token);
            return await _genericRepository.PutAsync<Vendor>(httpMessage, ReturnType.Model);
        }

        /// <summary>
        /// Reads one JSON result for the current company and branch into a Vendor response.
        /// </summary>
        public async Task<ResponseModel<Vendor>> GetProposedNumber()
        {
            var token = new CancellationTokenSource();
            var httpMessage = vendorEndPoint.RemoteRequestAsync<HttpResponseMessage>(vendorEndPoint.api.GetApi(Priority.UserInitiated).GetProposedNumber(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));
            vendorEndPoint.runningTasks.Add(httpMessage.Id, token);
            return await _genericRepository.GetJsonResultAsync<Vendor>(httpMessage);
        }

        /// <summary>
        /// Unlike the other reads, the reply goes through PostAsync and is asked for
        /// ReturnType.ModelList, giving a response of strings.
        /// </summary>
        public async Task<ResponseModel<string>> GetSeries()
        {
            var token = new CancellationTokenSource();
            var httpMessage = vendorEndPoint.RemoteRequestAsync<HttpResponseMessage>(vendorEndPoint.api.GetApi(Priority.UserInitiated).GetSeries(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));
            vendorEndPoint.runningTasks.Add(httpMessage.Id, token);
            return await _genericRepository.PostAsync<string>(httpMessage, ReturnType.ModelList);
        }

        public async Task<ResponseModel<Vendor>> GetAllDefaultVendors()
        {
            var token = new CancellationTokenSource();
            var httpMessage = vendorEndPoint.RemoteRequestAsync<HttpResponseMessage>(vendorEndPoint.api.GetApi(Priority.UserInitiated).GetAllDefaultVendors(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));
            vendorEndPoint.runningTasks.Add(httpMessage.Id, token);
            return await _genericRepository.GetAsyncList<Vendor>(httpMessage);
        }

        /// <summary>
        /// Deletes on the server only; the local table is not touched by this call.
        /// </summary>
        public async Task<ResponseModel<Vendor>> DeleteVendors(int id)
        {
            var token = new CancellationTokenSource();
            var httpMessage = vendorEndPoint.RemoteRequestAsync<HttpResponseMessage>(vendorEndPoint.api.GetApi(Priority.UserInitiated).DeleteVendor(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, default(CancellationToken)));
            vendorEndPoint.runningTasks.Add(httpMessage.Id, token);
            return await _genericRepository.DeleteAsync<Vendor>(httpMessage);
        }

        /// <summary>
        /// Only model.Id is sent; every other field of model is ignored.
        /// </summary>
        public async Task<ResponseModel<Vendor>> GetVendorById(Vendor model)
        {
            var token = new CancellationTokenSource();
            var httpMessage = vendorEndPoint.RemoteRequestAsync<HttpResponseMessage>(vendorEndPoint.api.GetApi(Priority.UserInitiated).GetVendorById(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, model.Id, default(CancellationToken)));
            vendorEndPoint.runningTasks.Add(httpMessage.Id, token);
            return await _genericRepository.GetAsync<Vendor>(httpMessage);
        }

        /// <summary>
        /// currencyId may be null and is passed through as is; the reply is read as a vendor list.
        /// </summary>
        public async Task<ResponseModel<Vendor>> GetVendorByDefault(int? currencyId)
        {
            var token = new CancellationTokenSource();
            var httpMessage = vendorEndPoint.RemoteRequestAsync<HttpResponseMessage>(vendorEndPoint.api.GetApi(Priority.UserInitiated).GetVendorDefault(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, currencyId, default(CancellationToken)));
            vendorEndPoint.runningTasks.Add(httpMessage.Id, token);
            return await _genericRepository.GetAsyncList<Vendor>(httpMessage);
        }

        public async Task<ResponseModel<Vendor>> GetAllVendorsApi(int? currencyId)
        {
            var token = new CancellationTokenSource();
            var httpMessage = vendorEndPoint.RemoteRequestAsync<HttpResponseMessage>(vendorEndPoint.api.GetApi(Priority.UserInitiated).GetAllVendors(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, currencyId, default(CancellationToken)));
            vendorEndPoint.runningTasks.Add(httpMessage.Id, token);
            return await _genericRepository.GetAsyncList<Vendor>(httpMessage);
        }

        /// <summary>
        /// filter.Start is the only filter field sent; PullDeletedVendors uses the Id of each
        /// returned DeletedEntity to remove local rows.
        /// </summary>
        public async Task<ResponseModel<DeletedEntity>> GetDeletedVendors(FilterModel filter)
        {
            var token = new CancellationTokenSource();
            var httpMessage = vendorEndPoint.RemoteRequestAsync<HttpResponseMessage>(vendorEndPoint.api.GetApi(Priority.UserInitiated).Deleted(filter.Start, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));
            vendorEndPoint.runningTasks.Add(httpMessage.Id, token);
            return await _genericRepository.GetAsyncList<DeletedEntity>(httpMessage);
        }

        /// <summary>
        /// Sends filter.Start to the Updated endpoint; Pull merges the returned list into the local
        /// table.
        /// </summary>
        public async Task<ResponseModel<Vendor>> GetVendorsByDate(FilterModel filter)
        {
            var token = new CancellationTokenSource();
            var httpMessage = vendorEndPoint.RemoteRequestAsync<HttpResponseMessage>(vendorEndPoint.api.GetApi(Priority.UserInitiated).Updated(filter.Start, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));
            vendorEndPoint.runningTasks.Add(httpMessage.Id, token);
            return await _genericRepository.GetAsyncList<Vendor>(httpMessage);
        }

        /// <summary>
        /// A null or empty ModelList leaves the local table unchanged. Otherwise each returned
        /// vendor is converted to the SQLite entity and matched by Id. A new Id is inserted and an
        /// existing one is overwritten. Both get the filter's CompanyId and SyncDate with IsSync
        /// set to true.
        /// </summary>
        public async Task Pull(FilterModel model)
        {
            var response = await GetVendorsByDate(model);
            if (response.ModelList!=null&& response.ModelList.Count>0)
            {
                foreach (var item in ModelConverter.Convert<SQLLIteDB.Entity.Vendor,Vendor>(response.ModelList))
                {
                    // One lookup query runs per item; e.g. if the server returns Ids 3 and 7 and
                    // only row 3 exists locally, row 3 is updated and row 7 is inserted.
                    var obj = _db.Table<SQLLIteDB.Entity.Vendor>().FirstOrDefault(x => x.Id == item.Id);
                    if (obj == null)
                    {
                        item.CompanyId = model.CompanyId;
                        // New rows are marked synced too, so Push does not send server data
                        // straight back.
                        item.IsSync = true;
                        item.SyncDate = model.SyncDate;
                        _db.Insert(item);
                        continue;
                    }

                    // Update writes the converted server copy over every column of the row with
                    // the same Id. It is marked synced with the filter's sync date, so Push will
                    // not send it back.
                    item.CompanyId = model.CompanyId;
                    item.IsSync = true;
                    item.SyncDate = model.SyncDate;
                    _db.Update(item);
                }
            }
        }

        /// <summary>
        /// A null model is ignored. If no local row has model.Id, the converted model is inserted
        /// as a synced row for CompanyIdSetting, stamped with the current UTC time. If a row
        /// exists, only that stored row's CompanyId, IsSync and SyncDate are refreshed, and the
        /// other fields of model are not written.
        /// </summary>
        public void Save(Vendor model)
        {
            if (model != null)
            {
                var obj = ModelConverter.Convert<SQLLIteDB.Entity.Vendor, Vendor>(model);
                var contactcategory = _db.Table<SQLLIteDB.Entity.Vendor>().FirstOrDefault(x => x.Id == model.Id);
                if (contactcategory == null)
                {
                    obj.CompanyId = _settingsService.CompanyIdSetting;
                    obj.IsSync = true;
                    obj.SyncDate = DateTime.UtcNow;
                    _db.Insert(obj);
                }
                else
                {
                    contactcategory.CompanyId = _settingsService.CompanyIdSetting;
                    contactcategory.IsSync = true;
                    contactcategory.SyncDate = DateTime.UtcNow;
                    _db.Update(contactcategory);
                }
            }
        }

        /// <summary>
        /// Sends only rows with IsSync false, awaiting one request at a time. Rows flagged IsNew go
        /// to AddVendor and the rest go to EditVendor. A row whose call does not succeed keeps
        /// IsSync false, so the next Push sends it again. The outgoing vendor carries the filter's
        /// CompanyId rather than the row's, and the row's ContactCategoryId becomes
        /// VendorCategoryId.
        /// </summary>
        public async Task Push(FilterModel model)
        {
            try
            {
                // Built as an expression so sqlite-net can turn it into the query's WHERE clause
                // instead of filtering after loading every row.
                Expression<Func<SQLLIteDB.Entity.Vendor, bool>> predicate = ri => ri.IsSync == false;
                var list = _db.Table<SQLLIteDB.Entity.Vendor>().Where(predicate).ToList();
                if (list.Count > 0)
                {
                    foreach (var item in list)
                    {
                        if (item.IsNew)
                        {
                            // Kept because item.Id is overwritten with the server Id below, and
                            // the old row must still be found by its local Id to delete it.
                            var localId = item.Id;

                            var result = await AddVendor(new Vendor
                            {
                                Name = item.Name,
                                Code = item.Code,
                                CompanyId = model.CompanyId,
                                VendorCategoryId = item.ContactCategoryId,
                                PrintName=item.PrintName,
                                DisplayName=item.DisplayName,
                                Opening=item.Opening,
                                CreditLimit=item.CreditLimit,
                                CurrencyId=item.CurrencyId,
                                CreditLimitDays=item.CreditLimitDays,
                                DiscountInPercent=item.DiscountInPercent,
                                Address1=item.Address1,
                                Address2=item.Address2,
                                City=item.City,
                                ContactPerson=item.ContactPerson,
                                Email=item.Email,
                                Zip=item.Zip,
                                Phone=item.Phone,
                                State=item.State,
                                TextField1Value=item.TextField1Value,
                                TextField2Value=item.TextField2Value,
                                CountryId=item.CountryId,
                                Fax=item.Fax,
                                AsOfDate=item.AsOfDate
                            });
                            if (result.StatusCode == System.Net.HttpStatusCode.Created && result.Model!=null)
                            {
                                var newCategory = result.Model;
                                {
                                    // Example: a local row with Id 5 comes back as server Id 120.
                                    // A row with Id 120 is inserted as synced and not new, then
                                    // the row with Id 5 is found and deleted, so only the server
                                    // Id remains locally.
                                    item.Id = newCategory.Id;
                                    item.IsSync = true;
                                    item.IsNew = false;
                                    item.SyncDate = model.SyncDate;
                                    _db.Insert(item);

                                    // The insert runs before this delete, so a failing delete
                                    // leaves both the old and the new row in the table.
                                    var obj = _db.Table<SQLLIteDB.Entity.Vendor>().Where(x => x.Id == localId).FirstOrDefault();
                                    if (obj != null)
                                    {
                                        try
                                        {
                                            _db.Delete<SQLLIteDB.Entity.Vendor>(obj);
                                        }
                                        catch (Exception ex)
                                        {
                                            var msg = ex.Message;
                                            // The exception is rethrown to the outer catch, which
                                            // ends the whole loop; vendors not yet reached stay
                                            // unsynced until the next Push.
                                            throw;
                                        }
                                    }
                                }
                            }

                            continue;
                        }

                        // Rows not flagged IsNew are sent as edits keyed by their existing Id.
                        var resultEdited = await EditVendor(new Vendor
                        {
                            Id = item.Id,
                            Name = item.Name,
                            Code = item.Code,
                            CompanyId = model.CompanyId,
                            VendorCategoryId = item.ContactCategoryId,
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
                        // On success the row is updated in place and keeps its Id, unlike the add
                        // path, which swaps the row for one with the server Id.
                        if (resultEdited.StatusCode == System.Net.HttpStatusCode.OK && resultEdited.Model != null)
                        {
                            var edited = resultEdited.Model;
                            item.IsSync = true;
                            item.IsNew = false;
                            item.SyncDate = model.SyncDate;
                            _db.Update(item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from a request or a local write stops the loop and ends here, so
                // Push returns normally. Rows handled before the failure keep their new synced
                // state.
                var msg = ex.Message;
            }
        }

        /// <summary>
        /// Deletes each local vendor whose Id the server lists as deleted, one at a time. A null or
        /// empty list changes nothing, and DeleteVendor skips Ids that have no local row.
        /// </summary>
        public async Task PullDeletedVendors(FilterModel model)
        {
            var response = await GetDeletedVendors(model);
            if (response.ModelList != null && response.ModelList.Count > 0)
            {
                foreach (var item in response.ModelList)
                {
                    DeleteVendor(item.Id);
                }
            }
        }

        /// <summary>
        /// Looks the row up first, so an Id missing from the local table is a no-op and no delete
        /// call is made.
        /// </summary>
        private void DeleteVendor(int id)
        {
            var obj = _db.Table<SQLLIteDB.Entity.Vendor>().Where(x => x.Id == id).FirstOrDefault();
            if (obj != null)
            {
                _db.Delete(obj);
            }
        }

        /// <summary>
        /// Served from the local table only. Rows are loaded with their children through
        /// SQLiteNetExtensions, limited to CompanyIdSetting, and projected to a Vendor with code,
        /// name, currency and credit fields. Each row's Currency child must be loaded, since its
        /// Code and Symbol are read directly and a null child would throw.
        /// </summary>
        public async Task<ResponseModel<Vendor>> GetAllVendors(int? currencyId)
        {
            var result = _db.GetAllWithChildren<SQLLIteDB.Entity.Vendor>().ToList();
            return new ResponseModel<Vendor>
            {
                ModelList = _db.GetAllWithChildren<SQLLIteDB.Entity.Vendor>()
                .Where(x=>x.CompanyId== _settingsService.CompanyIdSetting)
                .Select(x => new Vendor()
                {
                    Code = x.Code,
                    Name = x.Name,
                    Id = x.Id,
                    CurrencyId = x.CurrencyId,
                    CurrencyCode = x.Currency.Code,
                    CurrencySymbol = x.Currency.Symbol,
                    CreditLimitDays = x.CreditLimitDays,
                    CreditLimit = x.CreditLimit,
                    DiscountInPercent = x.DiscountInPercent,
                })
                .ToList()
            };
        }

        /// <summary>
        /// Uses the same local query, company filter and projection as GetAllVendors, but each row
        /// becomes a Contact, so the same rule about a loaded Currency child applies.
        /// </summary>
        public async Task<ResponseModel<Contact>> GetAllContacts(int? currencyId)
        {
            var result = _db.GetAllWithChildren<SQLLIteDB.Entity.Vendor>().ToList();
            return new ResponseModel<Contact>
            {
                ModelList = _db.GetAllWithChildren<SQLLIteDB.Entity.Vendor>()
                .Where(x => x.CompanyId == _settingsService.CompanyIdSetting)
                .Select(x => new Contact()
                {
                    Code = x.Code,
                    Name = x.Name,
                    Id = x.Id,
                    CurrencyId = x.CurrencyId,
                    CurrencyCode = x.Currency.Code,
                    CurrencySymbol = x.Currency.Symbol,
                    CreditLimitDays = x.CreditLimitDays,
                    CreditLimit = x.CreditLimit,
                    DiscountInPercent = x.DiscountInPercent,
                })
                .ToList()
            };
        }
    }
}
