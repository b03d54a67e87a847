/*
 * Keeps a local SQLite copy of the company's branches in step with the remote API and serves
 * branch lists from that copy. GetAllBranchesAPI fetches the branches for the active company. Pull
 * calls it, inserts branches missing from the local table and overwrites those already present,
 * matching rows by Id. GetAllBranches reads only the local table, so it returns whatever the last
 * Pull stored. The SQLite connection comes from the Xamarin.Forms DependencyService in the
 * constructor and is kept in a static field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using SQLite;
using LorroTix.SQLLIteDB;
using Xamarin.Forms;
using System.Threading;

namespace LorroTix.Services
{
    internal class BranchService : IBranchService
    {
        readonly IGenericRepository _genericRepository;
        readonly ISettingsService _settingsService;
        readonly ApiManager<IBranchEndPoint> branchEndPoint;

        /// <summary>
        /// Static, so all BranchService instances share one connection, and each newly constructed
        /// instance replaces it with the one DependencyService returns.
        /// </summary>
        private static SQLiteConnection _db;


        public BranchService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            branchEndPoint = new ApiManager<IBranchEndPoint>();
            _db = DependencyService.Get<ISQLConnection>().GetConnection();
        }

       

        /// <summary>
        /// Remote source for Pull; the company sent is ActiveCompanySetting, read at the moment of
        /// the call.
        /// </summary>
        public async Task<ResponseModel<Branch>> GetAllBranchesAPI()
        {
            var tokenSource = new CancellationTokenSource();
            System.Threading.Tasks.Task<System.Net.Http.HttpResponseMessage> taskResponse = branchEndPoint.RemoteRequestAsync<System.Net.Http.HttpResponseMessage>(
               branchEndPoint.api.GetApi().GetAllBranch(_settingsService.ActiveCompanySetting));
            branchEndPoint.runningTasks.Add(taskResponse.Id, tokenSource); 
            return await _genericRepository.GetAsyncList<Branch>(taskResponse);
        }

        public async Task<ResponseModel<Branch>> GetAllBranches()
        {
            var response = new ResponseModel<Branch>();

            // Filters by CompanyIdSetting, so rows stored under another company id are left out,
            // and CompanyId itself is not copied into the model. With no matching rows the list is
            // empty rather than null, because ToList always returns a list.
            response.ModelList = _db.Table<SQLLIteDB.Entity.Branch>().Where(x => x.CompanyId == _settingsService.CompanyIdSetting).Select(x => new Models.Branch()
            {
                Id = x.Id,
                Name = x.Name,
                Address1 = x.Address1,
                Address2 = x.Address2,
                City = x.City,
                CountryId = x.CountryId,
                ContactPerson = x.ContactPerson,
                Email = x.Email,
                Fax = x.Fax,
                IsMain = x.IsMain,
                Prefix = x.Prefix,
                Phone = x.Phone,
                State = x.State,
                Zip = x.Zip
            }).ToList();
            return response;
        }

        /// <summary>
        /// Only adds or overwrites: local branches absent from the API response stay in the table.
        /// For example, with API ids 1, 2 and 3 and local id 2, rows 1 and 3 are inserted and row 2
        /// is updated.
        /// </summary>
        public async Task Pull(FilterModel model)
        {
            List<SQLLIteDB.Entity.Branch> insertList = new List<SQLLIteDB.Entity.Branch>();
            List<SQLLIteDB.Entity.Branch> updateList = new List<SQLLIteDB.Entity.Branch>();
            var branchAPI = await GetAllBranchesAPI();
            // A null or empty API list leaves the local table exactly as it was.
            if (branchAPI.ModelList != null && branchAPI.ModelList.Count > 0)
            {
                foreach (var item in branchAPI.ModelList)
                {
                    // One query per API branch, matched by Id across all companies, so a row
                    // stored under another company is found here and reassigned to model.CompanyId
                    // below.
                    var tableItem = _db.Table<SQLLIteDB.Entity.Branch>().FirstOrDefault(x => x.Id == item.Id);
                    if (tableItem == null)
                    {
                        insertList.Add(new SQLLIteDB.Entity.Branch()
                        {
                            Id = item.Id,                            
                            Name = item.Name,
                            Address1 = item.Address1,
                            Address2 = item.Address2,
                            City = item.City,
                            CountryId = item.CountryId,
                            ContactPerson = item.ContactPerson,
                            Email = item.Email,
                            Fax = item.Fax,
                            IsMain = item.IsMain,
                            Prefix = item.Prefix,
                            Phone = item.Phone,
                            State = item.State,
                            Zip = item.Zip,
                            CompanyId = model.CompanyId
                        });
                    }
                    else
                    {
                        tableItem.Id = item.Id;                       
                        tableItem.Name = item.Name;
                        tableItem.Address1 = item.Address1;
                        tableItem.Address2 = item.Address2;
                        tableItem.City = item.City;
                        tableItem.CountryId = item.CountryId;
                        tableItem.ContactPerson = item.ContactPerson;
                        tableItem.Email = item.Email;
                        tableItem.Fax = item.Fax;
                        tableItem.IsMain = item.IsMain;
                        tableItem.Prefix = item.Prefix;
                        tableItem.Phone = item.Phone;
                        tableItem.State = item.State;
                        tableItem.Zip = item.Zip;
                        // Every updated row is stamped with the company passed in by the caller,
                        // not the one held in settings.
                        tableItem.CompanyId = model.CompanyId;
                        updateList.Add(tableItem);
                    }
                }

                if (insertList.Count > 0)
                {
                    // The true argument makes sqlite-net run the batch inside one transaction; the
                    // insert batch and the update batch below are two separate transactions.
                    _db.InsertAll(insertList.AsEnumerable(), true);
                }

                if (updateList.Count > 0)
                {
                    _db.UpdateAll(updateList.AsEnumerable(), true);
                }
            }
            return;
        }
    }
}
