/*
 * Custom field operations wrapped in ResponseModel<CustomField>: a paginated, sortable and
 * filterable listing, an unpaged list, and deletion by integer id.
 */
using LorroTix.Models;
using System.Threading.Tasks;
namespace LorroTix.Services.Interface
{
    public interface ICustomFieldService
    {
        Task<ResponseModel<CustomField>> GetAllCustomFieldPaginated(int page, int PageSize, string orderBy, bool ascsorting, string filter);
        Task<ResponseModel<CustomField>> GetAllCustomField();
        Task<ResponseModel<CustomField>> DeleteCustomField(int id);
    }
}
