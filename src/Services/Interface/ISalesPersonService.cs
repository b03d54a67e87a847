/*
 * Declares two reads of SalesPerson and a Pull that takes a FilterModel and returns a bare Task.
 */
using System.Threading.Tasks;
using LorroTix.Models;
namespace LorroTix.Services.Interface
{
    public interface ISalesPersonService
    {
        Task<ResponseModel<SalesPerson>> GetAllSalesPersons();
        Task<ResponseModel<SalesPerson>> GetAllSalesPersonAPI();
        Task Pull(FilterModel model);
    }
}
