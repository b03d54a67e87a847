/*
 * Manages vendor categories both on the server and in a local SQLite table scoped by company. Each
 * API method builds a request with the active company setting and registers it on the endpoint's
 * running tasks. It then hands the request to the generic repository method for the matching HTTP
 * verb. Pull copies the server's categories into the local table, Save writes one category
 * locally, and DeleteCategories removes local rows that the server reports as deleted. Local
 * reads, Save and DeleteCategory filter on CompanyIdSetting, Pull filters on the FilterModel's
 * CompanyId, and the API calls send ActiveCompanySetting.
 */
using Newtonsoft.Json;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.SQLLIteDB;
using Entity = LorroTix.SQLLIteDB.Entity;
using SQLite;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Linq;
using ReturnType = LorroTix.Enumerations.ReturnType;

namespace LorroTix.Services
{
    public class VendorCategoryService : IVendorCategoryService
    {
        #region fields
        readonly IGenericRepository _genericRepository;
        readonly ISettingsService _settingsService;
        readonly ApiManager<IVendorCategoryEndPoint> vendorCategoryEndPoint;
        /// <summary>
        /// Static, so every instance shares one connection; each constructor call replaces it with
        /// the one DependencyService returns.
        /// </summary>
        private static SQLiteConnection _db;
        #endregion
        #region ctor
        public VendorCategoryService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            vendorCategoryEndPoint = new ApiManager<IVendorCategoryEndPoint>();
            _db = DependencyService.Get<ISQLConnection>().GetConnection();
        }
        #endregion

        public async Task<ResponseModel<VendorCategory>> GetAllVendorCategory(int page, int pageSize, string orderBy, bool ascsorting, string filter)
        {
            var cts = new CancellationTokenSource();
            // Paging, ordering and the filter text go straight to the server; the repository reads
            // the reply as a paginated list rather than a plain one.
            var httpcall = vendorCategoryEndPoint.RemoteRequestAsync(vendorCategoryEndPoint.api.GetApi(Fusillade.Priority.Background).GetVendorPaginated(page, pageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, filter, default(CancellationToken)));
            vendorCategoryEndPoint.runningTasks.Add(httpcall.Id, cts);
            return await _genericRepository.GetAsyncPaginatedList<VendorCategory>(httpcall);
        }
        public async Task<ResponseModel<ContactCategory>> GetVendorCategory()
        {
            ResponseModel<ContactCategory> model = new ResponseModel<ContactCategory>();
            // Only rows of the current CompanyIdSetting are returned, and CompanyId in each result
            // is filled from that setting, which equals the row's own value because of the Where
            // clause. Example: with the setting at 4, rows of company 4 come back and rows of
            // company 7 do not.
            model.ModelList =_db.Table<Entity.VendorCategory>().Where(x => x.CompanyId == _settingsService.CompanyIdSetting).Select(x => new ContactCategory { Id = x.Id, Name = x.Name, CompanyId= _settingsService.CompanyIdSetting }).ToList();
           return model;
        }

        public async Task<ResponseModel<ContactCategory>> GetVendorCategoryAPI(FilterModel filter)
        {
            var cts = new CancellationTokenSource();
            // Fetches the active company's vendor categories; Pull uses this list as the source
            // for the local table.
            var httpcall = vendorCategoryEndPoint.RemoteRequestAsync(vendorCategoryEndPoint.api.GetApi(Fusillade.Priority.Background).GetAllVendorCategories(_settingsService.ActiveCompanySetting, default(CancellationToken)));
            vendorCategoryEndPoint.runningTasks.Add(httpcall.Id, cts);
            return await _genericRepository.GetAsyncList<ContactCategory>(httpcall);
        }
        public async Task<ResponseModel<DeletedEntity>> GetDeletedCategories(FilterModel filter)
        {
            var cts = new CancellationTokenSource();
            // filter.Start goes to the server together with the active company; DeleteCategories
            // is the caller that acts on the returned ids.
            var httpcall = vendorCategoryEndPoint.RemoteRequestAsync(vendorCategoryEndPoint.api.GetApi(Fusillade.Priority.Background).Deleted(filter.Start, _settingsService.ActiveCompanySetting , default(CancellationToken)));
            vendorCategoryEndPoint.runningTasks.Add(httpcall.Id, cts);
            return await _genericRepository.GetAsyncList<DeletedEntity>(httpcall);
        }


        public async Task<ResponseModel<VendorCategory>> AddVendorCategory(VendorCategory model)
        {
            var json = JsonConvert.SerializeObject(model);
            var cts = new CancellationTokenSource();
            // The model goes as the request body with the active company, and ReturnType.Model has
            // the repository read back a single category.
            var httpcall = vendorCategoryEndPoint.RemoteRequestAsync(vendorCategoryEndPoint.api.GetApi(Fusillade.Priority.Background).AddVendorCategory(model,_settingsService.ActiveCompanySetting, default(CancellationToken)));
            vendorCategoryEndPoint.runningTasks.Add(httpcall.Id, cts);
            return await _genericRepository.PostAsync<VendorCategory>(httpcall, ReturnType.Model);
        }

        public async Task<ResponseModel<VendorCategory>> EditVendorCategory(VendorCategory model)
        {
            var cts = new CancellationTokenSource();
            // The model's own Id is also sent as a separate argument to name the category being
            // edited; the reply is read through PutAsync as one model.
            var httpcall = vendorCategoryEndPoint.RemoteRequestAsync(vendorCategoryEndPoint.api.GetApi(Fusillade.Priority.Background).EditVendorCategory(model,model.Id, _settingsService.ActiveCompanySetting, default(CancellationToken)));
            vendorCategoryEndPoint.runningTasks.Add(httpcall.Id, cts);
            return await _genericRepository.PutAsync<VendorCategory>(httpcall, ReturnType.Model);
        }

        public async Task<ResponseModel<VendorCategory>> DeleteVendorCategory(int id)
        {
            var cts = new CancellationTokenSource();
            // Only the id and the active company are sent; DeleteAsync on the repository reads the
            // reply.
            var httpcall = vendorCategoryEndPoint.RemoteRequestAsync(vendorCategoryEndPoint.api.GetApi(Fusillade.Priority.Background).DeleteVendorCategory(_settingsService.ActiveCompanySetting, id, default(CancellationToken)));
            vendorCategoryEndPoint.runningTasks.Add(httpcall.Id, cts);
            return await _genericRepository.DeleteAsync<VendorCategory>(httpcall);
        }

        public async Task<ResponseModel<VendorCategory>> GetVendorCategory(int id)
        {
            var cts = new CancellationTokenSource();
            // Fetches one category from the server; unlike the parameterless overload it does not
            // touch the local table.
            var httpcall = vendorCategoryEndPoint.RemoteRequestAsync(vendorCategoryEndPoint.api.GetApi(Fusillade.Priority.Background).GetVendorCategory(_settingsService.ActiveCompanySetting, id, default(CancellationToken)));
            vendorCategoryEndPoint.runningTasks.Add(httpcall.Id, cts);
            return await _genericRepository.GetAsync<VendorCategory>(httpcall);
        }
        public async Task Pull(FilterModel model)
        {
            // Upserts the server list into the local table for model.CompanyId. A null or empty
            // list leaves the table as it is, and local rows absent from the reply stay.
            var sales = await GetVendorCategoryAPI(model);
            List<Entity.VendorCategory> saleMasters = new List<Entity.VendorCategory>();
            List<Entity.VendorCategory> updatelist = new List<Entity.VendorCategory>();
            if (sales.ModelList != null && sales.ModelList.Count > 0)
            {
                foreach (var item in sales.ModelList)
                {
                    // Matches on both Id and CompanyId. Example: a category with Id 5 stored for
                    // company 2 does not match a pull for company 3, so a new row with Id 5 and
                    // company 3 is queued for insert.
                    var sale = _db.Table<Entity.VendorCategory>().FirstOrDefault(x => x.Id == item.Id && x.CompanyId == model.CompanyId);
                    #region Add Category

                    if (sale is null)
                    {
                        saleMasters.Add(new Entity.VendorCategory
                        {
                            Id = item.Id,
                            Name = item.Name,
                            ContactType = item.ContactType,
                            CompanyId = model.CompanyId,
                            IsSync = true,
                            SyncDate = model.SyncDate
                        });
                    }
                    #endregion
                    #region Update Category
                    else
                    {
                        // Matched rows are overwritten with the server's name and contact type and
                        // marked as synced at the pull's SyncDate.
                        sale.Id = item.Id;
                        sale.Name = item.Name;
                        sale.ContactType = item.ContactType;
                        sale.CompanyId = model.CompanyId;
                        sale.IsSync = true;
                        sale.SyncDate = model.SyncDate;
                        sale.IsSync = true;
                        sale.SyncDate =  model.SyncDate;
                        updatelist.Add(sale);
                    }
                    #endregion  
                };
                // Inserts run before updates, and each batch runs as one transaction through the
                // true argument.
                if (saleMasters.Count > 0)
                {
                    _db.InsertAll(saleMasters.AsEnumerable(), true);
                }
                if (updatelist.Count > 0)
                {
                    _db.UpdateAll(updatelist.AsEnumerable(), true);
                }
            }

        }
        /// <summary>
        /// Writes one category to the local table without any server call, matching by Id under the
        /// current CompanyIdSetting; a null model does nothing.
        /// </summary>
        public void  Save(VendorCategory model)
        {
            if (model != null)
            {
                var sale = _db.Table<Entity.VendorCategory>().FirstOrDefault(x => x.Id == model.Id && x.CompanyId == _settingsService.CompanyIdSetting);
                #region Add Category

                if (sale is null)
                {

                    // New rows are set to the vendor contact type and stamped as synced at the
                    // current UTC time.
                    _db.Insert(new Entity.VendorCategory
                        {
                            Id = model.Id,
                            Name = model.Name,
                            ContactType = (int)(ContactTypeRES.Vendor),
                            CompanyId = _settingsService.CompanyIdSetting,
                            IsSync = true,
                            SyncDate = DateTime.UtcNow
                        });
                }
                #endregion
                #region Update Category
                else
                {
                    sale.Id = model.Id;
                    sale.Name = model.Name;
                    // Updates likewise replace the stored contact type with the vendor value.
                    sale.ContactType = (int)(ContactTypeRES.Vendor);
                    sale.CompanyId = _settingsService.CompanyIdSetting;
                    sale.IsSync = true;
                    sale.SyncDate = DateTime.UtcNow;
                    sale.IsSync = true;
                    sale.SyncDate = DateTime.UtcNow;
                    _db.Update(sale);
                }
                    
                #endregion              
                   
            }
           
        }

        public async Task DeleteCategories(FilterModel model)
        {
            // The server reply supplies the ids to remove. Each id is deleted locally through
            // DeleteCategory one at a time, and a null or empty list deletes nothing.
            var sales = await GetDeletedCategories(model);
            if (sales.ModelList != null && sales.ModelList.Count > 0)
            {
                foreach (var item in sales.ModelList)
                {
                    DeleteCategory(item.Id);
                };
            }
        }
        private void DeleteCategory(int id)
        {
            // Matches by Id plus the current company id, so rows of other companies stay. Each
            // delete is its own statement.
            var sale = _db.Table<Entity.VendorCategory>().Where(x => x.Id == id && x.CompanyId == _settingsService.CompanyIdSetting).ToList();
            foreach (var category in sale)
            {
                _db.Delete(category);

            }

        }
    }

}
