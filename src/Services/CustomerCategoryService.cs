/*
 * Keeps customer categories in step between the remote API and a local SQLite table, scoped by
 * company. Remote calls follow one pattern: create a CancellationTokenSource, build the endpoint
 * call at background priority with the active company setting, register the source in the endpoint
 * manager's runningTasks under the request's Id, then let the generic repository await and parse
 * the reply. Pull and DeleteCategories are the sync steps. Pull upserts the server's list into
 * SQLite, and DeleteCategories removes rows the server reports as deleted. GetCustomerCategory()
 * and Save use only the local table, keyed on Id plus the company id from settings.
 */
using Fusillade;
using Newtonsoft.Json;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.SQLLIteDB;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Services
{
	  public class CustomerCategoryService : ICustomerCategoryService
	  {
		    private readonly IGenericRepository _genericRepository;
		    private readonly ISettingsService _settingsService;
		    /// <summary>
		    /// Wraps the category endpoint interface: its api builds the calls, and its
		    /// runningTasks collection receives each request's token source keyed by request Id.
		    /// </summary>
		    private readonly ApiManager<ICustomerCategoryEndPoint> customerCategoryEndPoint;
		    /// <summary>
		    /// Static, so all instances share one connection, and every constructor call replaces
		    /// it with the one DependencyService returns. All local-table methods below read and
		    /// write through it.
		    /// </summary>
		    private static SQLite.SQLiteConnection _db;

		    public CustomerCategoryService(IGenericRepository genericRepository, ISettingsService settingsService)
		    {
			      _genericRepository = genericRepository;
			      _settingsService = settingsService;
			      customerCategoryEndPoint = new ApiManager<ICustomerCategoryEndPoint>();
			      // If no ISQLConnection is registered with DependencyService, Get returns null
			      // and this line throws, so the platform registration must happen before this
			      // service is built.
			      _db = Xamarin.Forms.DependencyService.Get<ISQLConnection>().GetConnection();
		    }

		    /// <summary>
		    /// Asks the server for one page of categories. page, pageSize, orderBy, ascsorting and
		    /// filter go through unchanged, and the repository parses the body as a paginated list.
		    /// </summary>
		    public async Task<ResponseModel<CustomerCategory>> GetAllCustomerCategory(int page, int pageSize, string orderBy, bool ascsorting, string filter)
		    {
			      CancellationTokenSource tokenSource = new CancellationTokenSource();
			      var response = customerCategoryEndPoint.RemoteRequestAsync<HttpResponseMessage>(customerCategoryEndPoint.api.GetApi(Priority.Background).GetCustomerPaginated(page, pageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, filter, tokenSource.Token));
			      // Registering the token source under the request's Id lets the endpoint manager
			      // cancel this request later. Every remote method here repeats this step.
			      customerCategoryEndPoint.runningTasks.Add(response.Id, tokenSource);
			      return await _genericRepository.GetAsyncPaginatedList<CustomerCategory>(response);
		    }

		    /// <summary>
		    /// Reads only the local table, so no network call is made. Rows are filtered to the
		    /// settings company id and projected to ContactCategory with Id, Name and that company
		    /// id, and other ContactCategory fields keep their defaults. Nothing is awaited, so the
		    /// returned task is already complete.
		    /// </summary>
		    public async Task<ResponseModel<ContactCategory>> GetCustomerCategory()
		    {
			      ResponseModel<ContactCategory> result = new ResponseModel<ContactCategory>();
			      result.ModelList = _db.Table<SQLLIteDB.Entity.CustomerCategory>().Where(x=>x.CompanyId == _settingsService.CompanyIdSetting).Select(x => new ContactCategory
			      {
				        Id = x.Id,
				        Name = x.Name,
				        CompanyId = _settingsService.CompanyIdSetting
			      }).ToList();

			      return result;
		    }
		    
		    /// <summary>
		    /// Fetches all categories for the active company in one unpaginated call; Pull feeds
		    /// its result into the local table.
		    /// </summary>
		    public async Task<ResponseModel<ContactCategory>> GetCustomerCategoryAPI(FilterModel filter)
		    {
			      CancellationTokenSource tokenSource = new CancellationTokenSource();
			      var response = customerCategoryEndPoint.RemoteRequestAsync<HttpResponseMessage>(customerCategoryEndPoint.api.GetApi(Priority.Background).GetAllCustomerCategories(_settingsService.ActiveCompanySetting, tokenSource.Token));
			      customerCategoryEndPoint.runningTasks.Add(response.Id, tokenSource);
			      return await _genericRepository.GetAsyncList<ContactCategory>(response);
		    }

		    /// <summary>
		    /// Gets the entities the server lists as deleted, sending filter.Start with the active
		    /// company. DeleteCategories uses the returned Ids to purge local rows.
		    /// </summary>
		    public async Task<ResponseModel<DeletedEntity>> GetDeletedCategories(FilterModel filter)
		    {
			      CancellationTokenSource tokenSource = new CancellationTokenSource();
			      var response = customerCategoryEndPoint.RemoteRequestAsync<HttpResponseMessage>(customerCategoryEndPoint.api.GetApi(Priority.Background).Deleted(filter.Start, _settingsService.ActiveCompanySetting, tokenSource.Token));
			      customerCategoryEndPoint.runningTasks.Add(response.Id, tokenSource);
			      return await _genericRepository.GetAsyncList<DeletedEntity>(response);
		    }

		    /// <summary>
		    /// Creates a category on the server and passes ReturnType.Model to the repository,
		    /// where the report list calls pass ReturnType.ModelList.
		    /// </summary>
		    public async Task<ResponseModel<CustomerCategory>> AddCustomerCategory(CustomerCategory model)
		    {
			      var data = JsonConvert.SerializeObject(model);
			      CancellationTokenSource tokenSource = new CancellationTokenSource();
			      // POST
			      var response = customerCategoryEndPoint.RemoteRequestAsync<HttpResponseMessage>(customerCategoryEndPoint.api.GetApi(Priority.Background).AddCustomerCategory(model, _settingsService.ActiveCompanySetting, tokenSource.Token));
			      customerCategoryEndPoint.runningTasks.Add(response.Id, tokenSource);
			      return await _genericRepository.PostAsync<CustomerCategory>(response, ReturnType.Model);
		    }
		    
		    /// <summary>
		    /// The Id sent alongside the body is read from the model itself, so model.Id must be
		    /// set before calling.
		    /// </summary>
		    public async Task<ResponseModel<CustomerCategory>> EditCustomerCategory(CustomerCategory model)
		    {
			      CancellationTokenSource tokenSource = new CancellationTokenSource();
			      // PUT
			      var response = customerCategoryEndPoint.RemoteRequestAsync<HttpResponseMessage>(customerCategoryEndPoint.api.GetApi(Priority.Background).EditCustomerCategory(model,model.Id, _settingsService.ActiveCompanySetting, tokenSource.Token));
			      customerCategoryEndPoint.runningTasks.Add(response.Id, tokenSource);
			      return await _genericRepository.PutAsync<CustomerCategory>(response, ReturnType.Model);
		    }
		    
		    /// <summary>
		    /// Acts on the server only and leaves the local table as it is. The local row goes when
		    /// DeleteCategories later finds this Id in the deleted list.
		    /// </summary>
		    public async Task<ResponseModel<CustomerCategory>> DeleteCustomerCategory(int id)
		    {
			      CancellationTokenSource tokenSource = new CancellationTokenSource();
			      // DELETE
			      var response = customerCategoryEndPoint.RemoteRequestAsync<HttpResponseMessage>(customerCategoryEndPoint.api.GetApi(Priority.Background).DeleteCustomerCategory(_settingsService.ActiveCompanySetting, id, tokenSource.Token));
			      customerCategoryEndPoint.runningTasks.Add(response.Id, tokenSource);
			      return await _genericRepository.DeleteAsync<CustomerCategory>(response);
		    }

		    /// <summary>
		    /// Overload of the parameterless GetCustomerCategory: this one fetches a single
		    /// category by id from the server and returns CustomerCategory, not ContactCategory.
		    /// </summary>
		    public async Task<ResponseModel<CustomerCategory>> GetCustomerCategory(int id)
		    {
			      CancellationTokenSource tokenSource = new CancellationTokenSource();
			      // GET BY ID
			      var response = customerCategoryEndPoint.RemoteRequestAsync<HttpResponseMessage>(customerCategoryEndPoint.api.GetApi(Priority.Background).GetCustomerCategory(_settingsService.ActiveCompanySetting, id, tokenSource.Token));
			      customerCategoryEndPoint.runningTasks.Add(response.Id, tokenSource);
			      return await _genericRepository.GetAsync<CustomerCategory>(response);
		    }

		    /// <summary>
		    /// Downloads the full list and upserts it into SQLite in two batches. A null or empty
		    /// list writes nothing, and rows absent from the server are not removed here. Lookups
		    /// use model.CompanyId, not the settings company id, so the caller must set it on the
		    /// filter.
		    /// </summary>
		    public async Task Pull(FilterModel model)
		    {
			      ResponseModel<ContactCategory> response = await GetCustomerCategoryAPI(model);

			      var Insert = new List<SQLLIteDB.Entity.CustomerCategory>();
			      var Updated = new List<SQLLIteDB.Entity.CustomerCategory>();

			      if (response.ModelList != null && response.ModelList.Count > 0)
			      {
				        foreach (var item in response.ModelList)
				        {
					          // One query per server item: a list of 50 items means 50 lookups
					          // before the batch writes.
					          SQLLIteDB.Entity.CustomerCategory savedEntity = _db.Table<SQLLIteDB.Entity.CustomerCategory>().FirstOrDefault(x => x.Id == item.Id && x.CompanyId == model.CompanyId);

					          if (savedEntity == null)
					          {

						            // New rows get IsSync true and the caller's SyncDate, so every
						            // row written in one pull shares one timestamp.
						            Insert.Add(new SQLLIteDB.Entity.CustomerCategory
						            {
							              Id = item.Id,
							              Name = item.Name,
							              ContactType = item.ContactType,
							              CompanyId = model.CompanyId,
							              IsSync = true,
							              SyncDate = model.SyncDate,
						            });
					          }
					          else
					          {
						            savedEntity.Id = item.Id;
						            savedEntity.Name = item.Name;
						            savedEntity.ContactType = item.ContactType;
						            savedEntity.CompanyId = model.CompanyId;
						            savedEntity.IsSync = true;
						            savedEntity.SyncDate = model.SyncDate;

						            // Existing rows take every field from the server item, so
						            // local values of Name and ContactType are replaced.
						            Updated.Add(savedEntity);
					          }

				        }

				        if (Insert.Count > 0)
				        {
					          // The true argument runs the whole batch in one transaction, so a
					          // failure part-way leaves none of the inserts written.
					          _db.InsertAll(Insert.AsEnumerable(), true);
				        }

				        if (Updated.Count > 0)
				        {
					          // Updates run as a second, separate transaction after the inserts
					          // have committed.
					          _db.UpdateAll(Updated.AsEnumerable(), true);
				        }
			      }

		    }

		    /// <summary>
		    /// Upserts one category into the local table, keyed on model.Id and the settings
		    /// company id; a null model does nothing.
		    /// </summary>
		    public void Save(CustomerCategory model)
		    {
			      if (model != null)
			      {
				        SQLLIteDB.Entity.CustomerCategory saved = _db.Table<SQLLIteDB.Entity.CustomerCategory>().FirstOrDefault(x => x.Id == model.Id && x.CompanyId == _settingsService.CompanyIdSetting);

				        if (saved == null)
				        {
					          // Both branches set ContactType to 10 whatever the model holds, and
					          // stamp SyncDate with the current UTC time.
					          _db.Insert(new SQLLIteDB.Entity.CustomerCategory
					          {
						            Id = model.Id,
						            Name = model.Name,
						            ContactType = 10,
						            CompanyId = _settingsService.CompanyIdSetting,
						            IsSync = true,
						            SyncDate = System.DateTime.UtcNow,
					          });

				        }
				        else
				        {
					          saved.Id = model.Id;
					          saved.Name = model.Name;
					          saved.ContactType = 10;
					          saved.CompanyId = _settingsService.CompanyIdSetting;
					          saved.IsSync = true;
					          saved.SyncDate = System.DateTime.UtcNow;
					          saved.IsSync = true;
					          saved.SyncDate = System.DateTime.UtcNow;

					          _db.Update(saved);

				        }
			      }
		    }

		    /// <summary>
		    /// Removes from the local table each category the server reports as deleted, one at a
		    /// time; a null or empty list does nothing.
		    /// </summary>
		    public async Task DeleteCategories(FilterModel model)
		    {
			      //Get Deleted Entities
			      var deleted = await GetDeletedCategories(model);

			      if (deleted.ModelList != null && deleted.ModelList.Count > 0)
			      {
				        foreach (var item in deleted.ModelList)
				        {
					          DeleteCategory(item.Id);
				        }
			      }
		    }
		    
		    /// <summary>
		    /// Matches on Id plus the current company id. An Id that is not present locally is
		    /// skipped.
		    /// </summary>
		    private void DeleteCategory(int id)
		    {
			      // Reading the setting once keeps the lookup and the delete on the same company
			      // id.
			      var companyId = _settingsService.CompanyIdSetting;
			      SQLLIteDB.Entity.CustomerCategory saved = _db.Table<SQLLIteDB.Entity.CustomerCategory>().FirstOrDefault(x => x.Id == id && x.CompanyId == companyId);
			      if (saved != null)
			      {
				        // The predicate repeats the lookup's Id and company match, so every local
				        // row with that pair is deleted.
				        _db.Table<SQLLIteDB.Entity.CustomerCategory>().Delete(model => model.Id == id && model.CompanyId == companyId);
			      }
		    }
	  }
}
