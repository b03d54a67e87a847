using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using LorroTix.Enumerations;
using LorroTix.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorroTix.Api.Core
{
    /// <summary>
    /// Every answer sets StatusCode and ReasonPhrase. A 2xx body fills Model, ModelList,
    /// RecordCount or JsonResult as the method says; any other status leaves the raw body in
    /// ResponseError (null when empty) and the messages it holds in Errors. A request that fails
    /// before an answer (no server, refused, timed out) or a body that can't be read lands in
    /// Errors with StatusCode 0; nothing is thrown.
    /// A paginated answer is {"ModelList": [...], "RecordCount": total}; a plain array is taken as
    /// one page holding every row.
    /// </summary>
    public class GenericRepository : IGenericRepository
    {
        public Task<ResponseModel<T>> GetAsync<T>(Task<HttpResponseMessage> request)
        {
            return ReadAsync<T>(request, ReadModel);
        }

        public Task<ResponseModel<T>> GetAsyncList<T>(Task<HttpResponseMessage> request)
        {
            return ReadAsync<T>(request, ReadList);
        }

        public Task<ResponseModel<T>> GetAsyncPaginatedList<T>(Task<HttpResponseMessage> request)
        {
            return ReadAsync<T>(request, (model, body) =>
            {
                var token = JToken.Parse(body);
                if (token is JArray)
                {
                    model.ModelList = token.ToObject<List<T>>();
                    model.RecordCount = model.ModelList.Count;
                }
                else
                {
                    model.ModelList = token["ModelList"]?.ToObject<List<T>>() ?? new List<T>();
                    model.RecordCount = token["RecordCount"]?.ToObject<int>() ?? model.ModelList.Count;
                }
            });
        }

        public Task<ResponseModel<T>> GetJsonResultAsync<T>(Task<HttpResponseMessage> request)
        {
            return ReadAsync<T>(request, (model, body) => model.JsonResult = body);
        }

        public Task<ResponseModel<T>> PostAsync<T>(Task<HttpResponseMessage> request, ReturnType returnType = ReturnType.Model)
        {
            return ReadAsync<T>(request, returnType == ReturnType.ModelList ? ReadList : ReadModel);
        }

        public Task<ResponseModel<TResult>> PostAsync<TRequest, TResult>(Task<HttpResponseMessage> request)
        {
            return ReadAsync<TResult>(request, ReadModel);
        }

        public Task<ResponseModel<T>> PutAsync<T>(Task<HttpResponseMessage> request, ReturnType returnType = ReturnType.Model)
        {
            return PostAsync<T>(request, returnType);
        }

        public Task<ResponseModel<T>> PatchAsync<T>(Task<HttpResponseMessage> request)
        {
            return ReadAsync<T>(request, ReadModel);
        }

        public Task<ResponseModel<T>> DeleteAsync<T>(Task<HttpResponseMessage> request)
        {
            return ReadAsync<T>(request, ReadModel);
        }

        static void ReadModel<T>(ResponseModel<T> model, string body)
        {
            model.Model = JsonConvert.DeserializeObject<T>(body);
        }

        static void ReadList<T>(ResponseModel<T> model, string body)
        {
            model.ModelList = JsonConvert.DeserializeObject<List<T>>(body);
        }

        /// <summary>
        /// The messages an error body holds: a plain-text body is one, a JSON object holds its
        /// "message"; null when it holds none.
        /// </summary>
        static List<string> Messages(string body)
        {
            try
            {
                var message = body == null ? null : (JToken.Parse(body) as JObject)?.GetValue("message", StringComparison.OrdinalIgnoreCase);
                return message?.Type == JTokenType.String ? new List<string> { (string)message } : null;
            }
            catch (JsonReaderException)
            {
                return new List<string> { body };
            }
        }

        static async Task<ResponseModel<T>> ReadAsync<T>(Task<HttpResponseMessage> request, Action<ResponseModel<T>, string> read)
        {
            var model = new ResponseModel<T>();
            try
            {
                using (var response = await request)
                {
                    model.StatusCode = response.StatusCode;
                    model.ReasonPhrase = response.ReasonPhrase;
                    var body = response.Content == null ? null : await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        if (!string.IsNullOrWhiteSpace(body))
                        {
                            read(model, body);
                        }
                    }
                    else
                    {
                        model.ResponseError = string.IsNullOrWhiteSpace(body) ? null : body;
                        model.Errors = Messages(model.ResponseError);
                    }
                }
            }
            catch (Exception ex)
            {
                model.Errors = new List<string> { ex.Message };
            }
            return model;
        }
    }
}
