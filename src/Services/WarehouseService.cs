/*
 * Each server call builds a Refit request through ApiManager and registers a
 * CancellationTokenSource in runningTasks under the request task's Id. It then hands the task to
 * IGenericRepository to await and parse. Requests carry the company slug and BranchIdSetting,
 * while local rows are keyed by CompanyIdSetting alone. DeleteWarehouse and MarkAsDefault change
 * the local table only after the server reports success. Save and Pull rely on ToEntity to stamp
 * the active company.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using SQLite;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.SQLLIteDB;
using Xamarin.Forms;
using ReturnType = LorroTix.Enumerations.ReturnType;

namespace LorroTix.Services
{
    /// <summary>
    /// Warehouses of the active branch are kept in SQLite (Pull, Save) and read from there by
    /// GetWarehouses; the other calls go to the server.
    /// </summary>
    public class WarehouseService : IWarehouseService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        private readonly ApiManager<IWarehouseEndPoint> warehouseEndPoint;
        /// <summary>
        /// Static, so all instances share one connection, and each constructor reassigns it.
        /// </summary>
        private static SQLiteConnection _db;

        public WarehouseService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            warehouseEndPoint = new ApiManager<IWarehouseEndPoint>();
            // An ISQLConnection must be registered with DependencyService before the first
            // instance is built.
            _db = DependencyService.Get<ISQLConnection>().GetConnection();
        }

        public async Task<ResponseModel<Warehouse>> GetAllWarehouse(int page, int PageSize, string orderBy, bool ascsorting, string filter)
        {
            var cts = new CancellationTokenSource();
            // UserInitiated places the request ahead of Fusillade's background work;
            // GetWarehousesApi uses Background instead.
            Task<HttpResponseMessage> response = warehouseEndPoint.RemoteRequestAsync(
                warehouseEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetWarehousesPaginated(page, PageSize, orderBy, ascsorting, filter, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting));
            warehouseEndPoint.runningTasks.Add(response.Id, cts);
            // GetAsyncPaginatedList is the only paginated read here; the other reads use GetAsync
            // or GetAsyncList.
            return await _genericRepository.GetAsyncPaginatedList<Warehouse>(response);
        }

        public async Task<ResponseModel<Warehouse>> AddWarehouse(Warehouse model)
        {
            var cts = new CancellationTokenSource();
            Task<HttpResponseMessage> response = warehouseEndPoint.RemoteRequestAsync(
                warehouseEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).AddWarehouse(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting));
            warehouseEndPoint.runningTasks.Add(response.Id, cts);
            return await _genericRepository.PostAsync<Warehouse>(response, ReturnType.Model);
        }

        public async Task<ResponseModel<Warehouse>> EditWarehouse(Warehouse model)
        {
            var cts = new CancellationTokenSource();
            // The id is sent both inside the model and as its own argument.
            Task<HttpResponseMessage> response = warehouseEndPoint.RemoteRequestAsync(
                warehouseEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).EditWarehouse(model, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting));
            warehouseEndPoint.runningTasks.Add(response.Id, cts);
            return await _genericRepository.PutAsync<Warehouse>(response, ReturnType.Model);
        }

        public async Task<ResponseModel<Warehouse>> DeleteWarehouse(int id)
        {
            var cts = new CancellationTokenSource();
            Task<HttpResponseMessage> response = warehouseEndPoint.RemoteRequestAsync(
                warehouseEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).DeleteWarehouse(id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting));
            warehouseEndPoint.runningTasks.Add(response.Id, cts);
            var result = await _genericRepository.DeleteAsync<Warehouse>(response);
            // Only a 204 removes the local row: a delete answered with 200 leaves the stored
            // warehouse in place until the next Pull.
            if (result.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                // Id is the primary key, so this removes at most one row, whatever its company.
                _db.Table<SQLLIteDB.Entity.Warehouse>().Delete(x => x.Id == id);
            }
            return result;
        }

        public async Task<ResponseModel<Warehouse>> GetWarehouseById(Warehouse model)
        {
            var cts = new CancellationTokenSource();
            Task<HttpResponseMessage> response = warehouseEndPoint.RemoteRequestAsync(
                warehouseEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetWarehouseById(model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting));
            warehouseEndPoint.runningTasks.Add(response.Id, cts);
            return await _genericRepository.GetAsync<Warehouse>(response);
        }

        /// <summary>
        /// The active branch's warehouses, from the server.
        /// </summary>
        public async Task<ResponseModel<Warehouse>> GetWarehousesApi()
        {
            var cts = new CancellationTokenSource();
            Task<HttpResponseMessage> response = warehouseEndPoint.RemoteRequestAsync(
                warehouseEndPoint.api.GetApi(Fusillade.Priority.Background).GetWarehouses(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting));
            warehouseEndPoint.runningTasks.Add(response.Id, cts);
            return await _genericRepository.GetAsyncList<Warehouse>(response);
        }

        /// <summary>
        /// Every warehouse of the company, whatever its branch, from the server.
        /// </summary>
        public async Task<ResponseModel<Warehouse>> GetAllWarehousesApi()
        {
            var cts = new CancellationTokenSource();
            // Sends only the company slug, with no branch id.
            Task<HttpResponseMessage> response = warehouseEndPoint.RemoteRequestAsync(
                warehouseEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetAllWarehouses(_settingsService.ActiveCompanySetting));
            warehouseEndPoint.runningTasks.Add(response.Id, cts);
            return await _genericRepository.GetAsyncList<Warehouse>(response);
        }

        public async Task<ResponseModel<Warehouse>> MarkAsDefault(int id)
        {
            var cts = new CancellationTokenSource();
            Task<HttpResponseMessage> response = warehouseEndPoint.RemoteRequestAsync(
                warehouseEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).MarkAsDefault(id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting));
            warehouseEndPoint.runningTasks.Add(response.Id, cts);
            var result = await _genericRepository.PatchAsync<Warehouse>(response);
            // Here both 200 and 204 count as success, unlike in DeleteWarehouse.
            if (result.StatusCode == System.Net.HttpStatusCode.OK || result.StatusCode == System.Net.HttpStatusCode.NoContent)
            {
                // ToList reads the rows before the updates start. Example: with rows 1 (default),
                // 2 and 3 and id 3, the rows become 1 false, 2 false and 3 true; an id with no
                // stored row leaves every row false.
                foreach (var row in _db.Table<SQLLIteDB.Entity.Warehouse>().Where(x => x.CompanyId == _settingsService.CompanyIdSetting).ToList())
                {
                    row.IsDefault = row.Id == id;
                    // Each Update runs as its own statement, with no wrapping transaction.
                    _db.Update(row);
                }
            }
            return result;
        }

        /// <summary>
        /// The active branch's warehouses as stored by Pull and Save.
        /// </summary>
        public async Task<ResponseModel<Warehouse>> GetWarehouses()
        {
            // The method awaits nothing, so it completes synchronously.
            var model = new ResponseModel<Warehouse>();
            // Only Id, Name and IsDefault are mapped, so address, contact and branch fields are
            // left at their defaults. The filter is by company, so the branch is whichever one
            // Pull last stored.
            model.ModelList = _db.Table<SQLLIteDB.Entity.Warehouse>().Where(x => x.CompanyId == _settingsService.CompanyIdSetting).ToList()
                .Select(x => new Warehouse
                {
                    Id = x.Id,
                    Name = x.Name,
                    IsDefault = x.IsDefault
                }).ToList();
            return model;
        }

        /// <summary>
        /// Replaces the stored warehouses of the company with the active branch's, so a branch
        /// change leaves no warehouse of the old branch behind.
        /// </summary>
        public async Task Pull()
        {
            // Fetched at Background priority with the active branch id.
            var response = await GetWarehousesApi();
            // A null ModelList leaves the stored rows untouched; an empty list deletes them all
            // and inserts nothing.
            if (response.ModelList != null)
            {
                // The delete is a separate statement from the inserts' transaction.
                _db.Table<SQLLIteDB.Entity.Warehouse>().Delete(x => x.CompanyId == _settingsService.CompanyIdSetting);
                // runInTransaction makes the inserts all-or-nothing: a repeated Id in the response
                // fails the primary key, and every insert of this call rolls back.
                _db.InsertAll(response.ModelList.Select(item => ToEntity(item)).AsEnumerable(), runInTransaction: true);
            }
        }

        /// <summary>
        /// Stores a warehouse the server has just saved; a null model writes nothing.
        /// </summary>
        public void Save(Warehouse model)
        {
            if (model != null)
            {
                // InsertOrReplace matches on Id and rewrites the whole row, so the stored
                // CompanyId becomes the active company's.
                _db.InsertOrReplace(ToEntity(model));
            }
        }

        /// <summary>
        /// CompanyId comes from settings, not from item, and IsSync and SyncDate stay false and
        /// null.
        /// </summary>
        private SQLLIteDB.Entity.Warehouse ToEntity(Warehouse item)
        {
            return new SQLLIteDB.Entity.Warehouse
            {
                Id = item.Id,
                Name = item.Name,
                IsDefault = item.IsDefault,
                CompanyId = _settingsService.CompanyIdSetting
            };
        }
    }
}
