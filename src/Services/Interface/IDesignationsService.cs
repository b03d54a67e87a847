/*
 * Designation operations wrapped in ResponseModel<Designation>: a paged, sortable and filterable
 * listing, an unpaged list, lookup by id, add, edit and deletion by integer id.
 */
using LorroTix.Models;
using System.Threading.Tasks;
namespace LorroTix.Services.Interface
{
    public interface IDesignationsService
    {
        Task<ResponseModel<Designation>> GetAllDesignation(int page, int PageSize, string orderBy, bool ascsorting, string filter);
        Task<ResponseModel<Designation>> GetDesignations();
        Task<ResponseModel<Designation>> GetDesignation(int id);
        Task<ResponseModel<Designation>> AddDesignation(Designation model);
        Task<ResponseModel<Designation>> EditDesignation(Designation model);
        Task<ResponseModel<Designation>> DeleteDesignations(int Id);
    }
}
