using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Core
{
    /// <summary>
    /// One per service and Refit interface T. api gives the Refit client; RemoteRequestAsync
    /// takes the call already started and hands its task on; callers file a token source in
    /// runningTasks under that task's Id.
    /// </summary>
    public class ApiManager<T>
    {
        public ApiService<T> api { get; } = new ApiService<T>();

        public IDictionary<int, CancellationTokenSource> runningTasks { get; } = new ConcurrentDictionary<int, CancellationTokenSource>();

        readonly ConcurrentDictionary<int, Task> requests = new ConcurrentDictionary<int, Task>();

        /// <summary>
        /// Returns the request's own task: a non-2xx answer is not an error here, the repository
        /// reads its status. Entries of requests that have ended are dropped from runningTasks
        /// on the next call.
        /// </summary>
        public Task<TResult> RemoteRequestAsync<TResult>(Task<TResult> task)
        {
            foreach (var done in requests.Where(r => r.Value.IsCompleted).ToList())
            {
                requests.TryRemove(done.Key, out _);
                runningTasks.Remove(done.Key);
            }
            requests[task.Id] = task;
            return task;
        }

        public Task<HttpResponseMessage> RemoteRequestAsync(Task<HttpResponseMessage> task)
        {
            return RemoteRequestAsync<HttpResponseMessage>(task);
        }
    }
}
