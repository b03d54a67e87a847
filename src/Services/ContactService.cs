/*
 * Reads contacts from the server for the active company and branch held by the settings service.
 * Every method follows the same steps: build the endpoint call at user-initiated priority, wrap it
 * in RemoteRequestAsync, and register a token source under the task's id. The generic repository
 * then reads the reply either as a plain list or as a paginated list.
 */
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Models;
using LorroTix.Services.Interface;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Services
{
    class ContactService : IContactService
    {   
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Supplies the contact API client and holds the running-task collection that every request
        /// here is added to.
        /// </summary>
        private readonly ApiManager<IContactEndPoint> ContactEndPoint;

        public ContactService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            ContactEndPoint = new ApiManager<IContactEndPoint>();

        }


        /// <summary>
        /// Returns the default contacts for the active company and branch, parsed as a plain list.
        /// </summary>
        public async Task<ResponseModel<Contact>> GetAllDefaultContacts()
        {

            var cts = new CancellationTokenSource();
            var task = ContactEndPoint.RemoteRequestAsync(ContactEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetAllDefaultContacts(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));
            ContactEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.GetAsyncList<Contact>(task);
        }

        /// <summary>
        /// Parsed as a paginated list, unlike the default-contact calls. isActive and filter are
        /// passed to the endpoint unchanged.
        /// </summary>
        public async Task<ResponseModel<Contact>> GetAllContactsByFilter(bool isActive, string filter)
        {

            var cts = new CancellationTokenSource();
            var task = ContactEndPoint.RemoteRequestAsync(ContactEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetAllContactsByFilter(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, isActive, filter, default(CancellationToken)));
            ContactEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.GetAsyncPaginatedList<Contact>(task);
        }

        /// <summary>
        /// currencyId may be null and is forwarded as given. The reply is read as a plain list.
        /// </summary>
        public async Task<ResponseModel<Contact>> GetContactByDefault(int? currencyId)
        {

            var cts = new CancellationTokenSource();
            var task = ContactEndPoint.RemoteRequestAsync(ContactEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetContactDefault(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, currencyId, default(CancellationToken)));
            ContactEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.GetAsyncList<Contact>(task);
        }

        /// <summary>
        /// Forwards every paging, ordering and filter option as given. The defaults request pages
        /// of 10 ordered by Id ascending, with active contacts only.
        /// </summary>
        public async Task<ResponseModel<Contact>> GetAllContacts(int? page = null,
    int size = 10, string orderBy = "Id", bool ascending = true, string filter = null, int? categoryId = null, bool? isActive = true)
        {

            var cts = new CancellationTokenSource();
            var task = ContactEndPoint.RemoteRequestAsync(ContactEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetAllContacts(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, page, size, orderBy, ascending, filter, categoryId, isActive, default(CancellationToken)));
            // Registers the token source under the task's id before the reply is awaited.
            ContactEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.GetAsyncPaginatedList<Contact>(task);
        }


    }
}
