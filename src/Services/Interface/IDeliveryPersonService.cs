/*
 * Delivery person listing through two getters, plus a Pull step taking a FilterModel that returns
 * no value.
 */
using System.Threading.Tasks;
using LorroTix.Models;

namespace LorroTix.Services.Interface
{
    public interface IDeliveryPersonService
    {
        Task<ResponseModel<DeliveryPerson>> GetAllDeliveryPerson();
        Task<ResponseModel<DeliveryPerson>> GetAllDeliveryPersonAPI();
        Task Pull(FilterModel model);
    }
}
