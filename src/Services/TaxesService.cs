/*
 * Serves tax data from two sources. Remote endpoint calls handle paging, fetching, adding, editing
 * and deleting taxes. A local SQLite table, filled by Pull and Save, is read by three filter
 * methods. Each remote call creates a CancellationTokenSource, sends a Fusillade UserInitiated
 * request scoped by ActiveCompanySetting, records the source in runningTasks under the task Id,
 * and lets the generic repository interpret the response. The local readers see only rows written
 * by Pull or Save and filter them by CompanyIdSetting. Local rows are only inserted or updated by
 * Id, never deleted here.
 */
using Fusillade;
using Newtonsoft.Json;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.SQLLIteDB;
using LorroTix.SQLLIteDB.Entity;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Tax = LorroTix.Models.Tax;
using ReturnType = LorroTix.Enumerations.ReturnType;

namespace LorroTix.Services
{
    public class TaxesService : ITaxesService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        readonly ApiManager<ITaxesEndPoint> taxesEndPoint;

        /// <summary>
        /// Static, so every instance shares one connection; each constructor call replaces it with
        /// the one DependencyService returns.
        /// </summary>
        private static SQLite.SQLiteConnection _db;
        public TaxesService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            taxesEndPoint = new ApiManager<ITaxesEndPoint>();
            _db = DependencyService.Get<ISQLConnection>().GetConnection();
        }

        public async Task<ResponseModel<Tax>> GetAllTaxesPaginated(int page, int pageSize, string orderBy, bool ascsorting, string filter)
        {
            var tokenSource = new CancellationTokenSource();
            // Scoped by company only; unlike stock movements, no branch id is sent with tax
            // requests.
            Task<HttpResponseMessage> task = taxesEndPoint.RemoteRequestAsync(taxesEndPoint.api.GetApi(Priority.UserInitiated).GetTaxesPaginated(page, pageSize,  orderBy, ascsorting, _settingsService.ActiveCompanySetting,filter, tokenSource.Token));
            taxesEndPoint.runningTasks.Add(task.Id, tokenSource);
            return await _genericRepository.GetAsyncPaginatedList<Tax>(task);
        }
        /// <summary>
        /// Feeds the first pass of Pull with the server's sale taxes.
        /// </summary>
        public async Task<ResponseModel<Tax>> GetTaxesInForSaleAPI()
        {
            var tokenSource = new CancellationTokenSource();
            Task<HttpResponseMessage> task = taxesEndPoint.RemoteRequestAsync(taxesEndPoint.api.GetApi(Priority.UserInitiated).GetTaxesInForSale(_settingsService.ActiveCompanySetting, tokenSource.Token));
            taxesEndPoint.runningTasks.Add(task.Id, tokenSource);
            return await _genericRepository.GetAsyncList<Tax>(task);
        }

        /// <summary>
        /// Runs synchronously despite the async signature; the returned task is already complete.
        /// </summary>
        public async Task<ResponseModel<Tax>> GetTaxesInForSale()
        {
            ResponseModel<Tax> response = new ResponseModel<Tax>();
            // A sale tax needs both In set and an AccountInId; a row flagged In without an account
            // is left out.
            response.ModelList = _db.Table<LorroTix.SQLLIteDB.Entity.Tax>().Where(x => x.CompanyId == _settingsService.CompanyIdSetting && x.In == true && x.AccountInId != null).Select(x => new Tax()
            {
                Id = x.Id,
                Name = x.Name,
                Abbreviation = x.Abbreviation,
                CompanyId = x.CompanyId,
                Rate = x.Rate,
                In = x.In,
                AccountInId = x.AccountInId,
                Out = x.Out,
                AccountOutId = x.AccountOutId
            }).ToList();
            return response;
        }
        public async Task<ResponseModel<Tax>> GetTaxesExpense()
        {
            ResponseModel<Tax> response = new ResponseModel<Tax>();
            // Same filter as GetTaxesOutForPurchase, Out set with an AccountOutId, so both return
            // the same rows.
            response.ModelList = _db.Table<LorroTix.SQLLIteDB.Entity.Tax>().Where(x => x.CompanyId == _settingsService.CompanyIdSetting && x.Out == true && x.AccountOutId != null).Select(x => new Tax()
            {
                Id = x.Id,
                Name = x.Name,
                Abbreviation = x.Abbreviation,
                CompanyId = x.CompanyId,
                Rate = x.Rate,
                In = x.In,
                AccountInId = x.AccountInId,
                Out = x.Out,
                AccountOutId = x.AccountOutId
            }).ToList();
            return response;
        }
        public async Task<ResponseModel<Tax>> GetTaxesOutForPurchase()
        {
            ResponseModel<Tax> response = new ResponseModel<Tax>();
            response.ModelList = _db.Table<LorroTix.SQLLIteDB.Entity.Tax>().Where(x => x.CompanyId == _settingsService.CompanyIdSetting && x.Out == true && x.AccountOutId != null).Select(x => new Tax()
            {
                Id = x.Id,
                Name = x.Name,
                Abbreviation = x.Abbreviation,
                CompanyId = x.CompanyId,
                Rate = x.Rate,
                In = x.In,
                AccountInId = x.AccountInId,
                Out = x.Out,
                AccountOutId = x.AccountOutId
            }).ToList();
            return response;
        }

        /// <summary>
        /// Upserts by Id in two passes, first sale taxes, then purchase taxes, each fetched from
        /// the server and split into inserts and updates. A tax returned by both calls is inserted
        /// in the first pass and found again in the second, so it ends up holding the second
        /// response's values. For example, tax 5 in both lists gives one insert and then one
        /// update. Rows are stamped with model.CompanyId, not the settings value, so model must not
        /// be null.
        /// </summary>
        public async Task Pull(FilterModel model)
        {
            var insertList = new List<LorroTix.SQLLIteDB.Entity.Tax>();
            var updateList = new List<LorroTix.SQLLIteDB.Entity.Tax>();

            var response = await GetTaxesInForSaleAPI();
            // A null or empty sale list skips this pass without touching the table; the purchase
            // pass still runs.
            if (response.ModelList != null && response.ModelList.Count > 0)
            {
                foreach (var item in response.ModelList)
                {
                    // One lookup per server item, matching on Id alone, whatever CompanyId the
                    // stored row currently has.
                    var obj = _db.Table<LorroTix.SQLLIteDB.Entity.Tax>().FirstOrDefault(x => x.Id == item.Id);
                    if (obj == null)
                    {
                        // Rate is nullable on the API model; .Value throws
                        // InvalidOperationException when the server sends no rate, ending Pull
                        // before this pass writes anything.
                        insertList.Add(new LorroTix.SQLLIteDB.Entity.Tax()
                        {
                            Id = item.Id,
                            Name = item.Name,
                            Abbreviation = item.Abbreviation,
                            CompanyId = model.CompanyId,
                            Rate = item.Rate.Value,
                            In = item.In,
                            AccountInId = item.AccountInId,
                            Out = item.Out,
                            AccountOutId = item.AccountOutId
                        });
                    }
                    else
                    {
                        // The loaded row is overwritten field by field so UpdateAll below writes
                        // it back in place.
                        obj.Id = item.Id;
                        obj.Name = item.Name;
                        obj.Abbreviation = item.Abbreviation;
                        obj.CompanyId = model.CompanyId;
                        obj.Rate = item.Rate.Value;
                        obj.In = item.In;
                        obj.AccountInId = item.AccountInId;
                        obj.Out = item.Out;
                        obj.AccountOutId = item.AccountOutId;
                        updateList.Add(obj);

                    }
                }
                // The true argument runs the batch in one transaction; an empty list skips the
                // call.
                if (insertList.Count > 0)
                {
                    _db.InsertAll(insertList.AsEnumerable(), true);
                }

                if (updateList.Count > 0)
                {
                    _db.UpdateAll(updateList.AsEnumerable(), true);
                }
            }

            // Fresh lists, so rows already written by the sale pass are not written again by the
            // purchase pass.
            insertList = new List<LorroTix.SQLLIteDB.Entity.Tax>();
            updateList = new List<LorroTix.SQLLIteDB.Entity.Tax>();

            // Second pass, with the same upsert rules applied to the purchase taxes.
            response = await GetTaxesOutForPurchaseAPI();
            if (response.ModelList != null && response.ModelList.Count > 0)
            {
                foreach (var item in response.ModelList)
                {
                    // Rows inserted by the first pass were written before this query, so they are
                    // found here and updated rather than inserted twice.
                    var obj = _db.Table<LorroTix.SQLLIteDB.Entity.Tax>().FirstOrDefault(x => x.Id == item.Id);
                    if (obj == null)
                    {
                        insertList.Add(new LorroTix.SQLLIteDB.Entity.Tax()
                        {
                            Id = item.Id,
                            Name = item.Name,
                            Abbreviation = item.Abbreviation,
                            CompanyId = model.CompanyId,
                            Rate = item.Rate.Value,
                            In = item.In,
                            AccountInId = item.AccountInId,
                            Out = item.Out,
                            AccountOutId = item.AccountOutId
                        });
                    }
                    else
                    {
                        obj.Id = item.Id;
                        obj.Name = item.Name;
                        obj.Abbreviation = item.Abbreviation;
                        obj.CompanyId = model.CompanyId;
                        obj.Rate = item.Rate.Value;
                        obj.In = item.In;
                        obj.AccountInId = item.AccountInId;
                        obj.Out = item.Out;
                        obj.AccountOutId = item.AccountOutId;
                        updateList.Add(obj);
                    }
                }
                if (insertList.Count > 0)
                {
                    _db.InsertAll(insertList.AsEnumerable(), true);
                }

                if (updateList.Count > 0)
                {
                    _db.UpdateAll(updateList.AsEnumerable(), true);
                }
            }
        }

        /// <summary>
        /// Upserts one tax by Id; a null model is ignored. New rows are stamped with
        /// CompanyIdSetting, and a missing Rate throws through .Value.
        /// </summary>
        public void Save(Tax model)
        {

            if (model != null)
            {
                var obj = _db.Table<LorroTix.SQLLIteDB.Entity.Tax>().FirstOrDefault(x => x.Id == model.Id);
                if (obj == null)
                {
                    _db.Insert(new LorroTix.SQLLIteDB.Entity.Tax
                    {
                        Id = model.Id,
                        Name = model.Name,
                        Abbreviation = model.Abbreviation,
                        CompanyId = _settingsService.CompanyIdSetting,
                        Rate = model.Rate.Value,
                        In = model.In,
                        AccountInId = model.AccountInId,
                        Out = model.Out,
                        AccountOutId = model.AccountOutId
                    });
                }
                else
                {
                    obj.Id = model.Id;
                    obj.Name = model.Name;
                    obj.Abbreviation = model.Abbreviation;
                    obj.CompanyId = model.CompanyId;
                    obj.Rate = model.Rate.Value;
                    obj.In = model.In;
                    obj.AccountInId = model.AccountInId;
                    obj.Out = model.Out;
                    obj.AccountOutId = model.AccountOutId;
                    // Writes the loaded row back after its fields are replaced from the model.
                    _db.Update(obj);
                }
            }
        }



        /// <summary>
        /// Feeds the second pass of Pull with the server's purchase taxes.
        /// </summary>
        public async Task<ResponseModel<Tax>> GetTaxesOutForPurchaseAPI()
        {
            var tokenSource = new CancellationTokenSource();
            Task<HttpResponseMessage> task = taxesEndPoint.RemoteRequestAsync(taxesEndPoint.api.GetApi(Priority.UserInitiated).GetTaxesOutForPurchase(_settingsService.ActiveCompanySetting, tokenSource.Token));
            taxesEndPoint.runningTasks.Add(task.Id, tokenSource);
            return await _genericRepository.GetAsyncList<Tax>(task);
        }
        /// <summary>
        /// Fetches one tax by id within the active company.
        /// </summary>
        public async Task<ResponseModel<Tax>> GetTaxes(int id)
        {
            var tokenSource = new CancellationTokenSource();
            Task<HttpResponseMessage> task = taxesEndPoint.RemoteRequestAsync(taxesEndPoint.api.GetApi(Priority.UserInitiated).GetTax(_settingsService.ActiveCompanySetting,id, tokenSource.Token));
            taxesEndPoint.runningTasks.Add(task.Id, tokenSource);
            return await _genericRepository.GetAsync<Tax>(task);
        }

        public async Task<ResponseModel<Tax>> DeleteTaxes(int id)
        {
            var tokenSource = new CancellationTokenSource();
            Task<HttpResponseMessage> task = taxesEndPoint.RemoteRequestAsync(taxesEndPoint.api.GetApi(Priority.UserInitiated).DeleteTax(_settingsService.ActiveCompanySetting,id, tokenSource.Token));
            taxesEndPoint.runningTasks.Add(task.Id, tokenSource);
            return await _genericRepository.DeleteAsync<Tax>(task);
        }
        /// <summary>
        /// Takes an AddTaxModel rather than a Tax, while the repository still reads the response as
        /// a Tax.
        /// </summary>
        public async Task<ResponseModel<Tax>> AddTax(AddTaxModel model)
        {
            var tokenSource = new CancellationTokenSource();
            Task<HttpResponseMessage> task = taxesEndPoint.RemoteRequestAsync(taxesEndPoint.api.GetApi(Priority.UserInitiated).AddTax(model, _settingsService.ActiveCompanySetting, tokenSource.Token));
            taxesEndPoint.runningTasks.Add(task.Id, tokenSource);
            var json = JsonConvert.SerializeObject(model);
            return await _genericRepository.PostAsync<Tax>(task, ReturnType.Model);
        }
        public async Task<ResponseModel<Tax>> EditTax(Tax model)
        {
            var tokenSource = new CancellationTokenSource();
            // The record is addressed by model.Id, passed separately from the model, within the
            // active company.
            Task<HttpResponseMessage> task = taxesEndPoint.RemoteRequestAsync(taxesEndPoint.api.GetApi(Priority.UserInitiated).EditTax(model,model.Id, _settingsService.ActiveCompanySetting, tokenSource.Token));
            taxesEndPoint.runningTasks.Add(task.Id, tokenSource);
            return await _genericRepository.PutAsync<Tax>(task, ReturnType.Model);
        }
    }
}
