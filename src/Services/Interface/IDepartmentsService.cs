/*
 * Department operations wrapped in ResponseModel<Department>: a paged, sortable and filterable
 * listing, an unpaged list, lookup by id, add, edit and deletion by integer id.
 */
using LorroTix.Models;
using System.Threading.Tasks;
namespace LorroTix.Services.Interface
{
    public interface IDepartmentsService
    {
        Task<ResponseModel<Department>> GetAllDepartment(int page, int PageSize, string orderBy, bool ascsorting, string filter);
        Task<ResponseModel<Department>> GetDepartments();
        Task<ResponseModel<Department>> GetDepartment(int id);
        Task<ResponseModel<Department>> AddDepartment(Department model);
        Task<ResponseModel<Department>> EditDepartment(Department model);
        Task<ResponseModel<Department>> DeleteDepartments(int Id);
    }
}
