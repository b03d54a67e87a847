using System.Net.Http;
using System.Threading.Tasks;
using LorroTix.Enumerations;
using LorroTix.Models;

namespace LorroTix.Api.Core
{
    /// <summary>
    /// Reads the answer of a request already started (ApiManager.RemoteRequestAsync) into a
    /// ResponseModel. The method names tell what to read from the body, not the HTTP verb.
    /// </summary>
    public interface IGenericRepository
    {
        Task<ResponseModel<T>> GetAsync<T>(Task<HttpResponseMessage> request);
        Task<ResponseModel<T>> GetAsyncList<T>(Task<HttpResponseMessage> request);
        Task<ResponseModel<T>> GetAsyncPaginatedList<T>(Task<HttpResponseMessage> request);
        Task<ResponseModel<T>> GetJsonResultAsync<T>(Task<HttpResponseMessage> request);
        Task<ResponseModel<T>> PostAsync<T>(Task<HttpResponseMessage> request, ReturnType returnType = ReturnType.Model);
        Task<ResponseModel<TResult>> PostAsync<TRequest, TResult>(Task<HttpResponseMessage> request);
        Task<ResponseModel<T>> PutAsync<T>(Task<HttpResponseMessage> request, ReturnType returnType = ReturnType.Model);
        Task<ResponseModel<T>> PatchAsync<T>(Task<HttpResponseMessage> request);
        Task<ResponseModel<T>> DeleteAsync<T>(Task<HttpResponseMessage> request);
    }
}
