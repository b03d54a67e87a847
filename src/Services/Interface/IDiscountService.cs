/*
 * Declares one parameterless call that returns ResponseModel<Discount>.
 */
using LorroTix.Models;
using System.Threading.Tasks;

namespace LorroTix.Services.Interface
{
    public interface IDiscountService
    {
        Task<ResponseModel<Discount>> GetAllDiscounts();
    }
}
