/*
 * Declares paged listing, create, edit, delete and lookups for adjustment types.
 */
using System.Threading.Tasks;
using LorroTix.Models;

namespace LorroTix.Services.Interface
{
    public interface IAdjustmentTypesService
    {
        /// <summary>
        /// page, pageSize, orderBy, ascsorting and filter carry the paging, sorting and filter
        /// values through.
        /// </summary>
        Task<ResponseModel<AdjustmentTypes>> GetAllAdjustmentTypes(int page, int pageSize, string orderBy, bool ascsorting, string filter);
        Task<ResponseModel<AdjustmentTypes>> AddAdjustmentTypes(AdjustmentTypes model);
        Task<ResponseModel<AdjustmentTypes>> EditAdjustmentTypes(AdjustmentTypes model);
        Task<ResponseModel<AdjustmentTypes>> DeleteAdjustmentTypes(int id);
        /// <summary>
        /// Takes a whole model rather than an id, unlike DeleteAdjustmentTypes.
        /// </summary>
        Task<ResponseModel<AdjustmentTypes>> GetAdjustmentTypeById(AdjustmentTypes model);
        Task<ResponseModel<AdjustmentTypes>> GetAdjustmentTypes();
    }
}
