/*
 * Declares paged listing and deletion by id for vendor settlements, using the same paging,
 * ordering and filter parameters as the other list services.
 */
using System.Threading.Tasks;
using LorroTix.Models;

namespace LorroTix.Services.Interface
{
    public interface IVendorSettlementService
    {
        Task<ResponseModel<VendorSettlement>> GetAllVendorSettlement(int page, int PageSize, string orderBy, bool ascsorting, string filter);
        Task<ResponseModel<VendorSettlement>> DeleteVendorSettlements(int Id);
    }
}
