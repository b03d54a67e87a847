/*
 * Declares unit lookups filtered by an active flag, a FilterModel-driven Pull, and a synchronous
 * unit-symbol query.
 */
using System.Threading.Tasks;
using LorroTix.Models;

namespace LorroTix.Services.Interface
{
    public interface IUnitService
    {
        Task<ResponseModel<Unit>> GetUnits(bool isActive);
        Task<ResponseModel<Unit>> GetUnitsAPi(bool isActive);

        Task Pull(FilterModel model);
        ResponseModel<string> GetUnitSymbols();
    }
}
