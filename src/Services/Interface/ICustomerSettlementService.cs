/*
 * Customer settlements can only be listed with paging, sorting and filtering, or deleted by
 * integer id.
 */
using LorroTix.Models;
using System.Threading.Tasks;
namespace LorroTix.Services.Interface
{
    public interface ICustomerSettlementService
    {
        Task<ResponseModel<CustomerSettlement>> GetAllCustomerSettlement(int page, int PageSize, string orderBy, bool ascsorting, string filter);
        Task<ResponseModel<CustomerSettlement>> DeleteCustomerSettlements(int Id);
    }
}
