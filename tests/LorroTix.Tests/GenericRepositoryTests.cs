/*
 * Checks how GenericRepository turns HTTP responses into results by handing its methods the
 * still-running task of a real GET to a local HttpListener. Answer serves one request with a
 * chosen status and optional JSON body, and each test awaits the repository's result, not the
 * response. The last test starts no listener, so the GET itself fails.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using LorroTix.Api.Core;
using LorroTix.Enumerations;
using Xunit;

namespace LorroTix.Tests
{
    /// <summary>
    /// GenericRepository over real HTTP on 127.0.0.1: each test serves one answer and reads it
    /// back through the repository.
    /// </summary>
    public class GenericRepositoryTests
    {
        public class Row
        {
            public int Id { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// The listener starts before GetAsync runs, so the request finds it open. The background
        /// task takes exactly one context and then stops, so each call serves a single answer. The
        /// prefix matches any path under the port.
        /// </summary>
        static Task<HttpResponseMessage> Answer(HttpStatusCode status, string body)
        {
            var port = AppSession.FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task.Run(async () =>
            {
                var context = await listener.GetContextAsync();
                context.Response.StatusCode = (int)status;
                if (body != null)
                {
                    var bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.ContentType = "application/json";
                    await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                }
                context.Response.Close();
                listener.Stop();
            });
            return new HttpClient().GetAsync($"http://127.0.0.1:{port}/api/acme/1/Rows");
        }

        [Fact]
        public async Task PaginatedAnswerGivesThePageAndTheTotal()
        {
            // The row keys are lower case and Row's properties are not, so the test expects "name"
            // to fill Name. RecordCount 7 is the total across pages, not the two rows returned.
            var result = await new GenericRepository().GetAsyncPaginatedList<Row>(
                Answer(HttpStatusCode.OK, "{\"ModelList\":[{\"id\":1,\"name\":\"A\"},{\"id\":2,\"name\":\"B\"}],\"RecordCount\":7}"));
            Assert.Equal(HttpStatusCode.OK, result.StatusCode);
            Assert.Equal(new[] { "A", "B" }, result.ModelList.Select(x => x.Name));
            Assert.Equal(7, result.RecordCount);
        }

        [Fact]
        public async Task DeleteAnswered204IsNoContent()
        {
            var result = await new GenericRepository().DeleteAsync<Row>(Answer(HttpStatusCode.NoContent, null));
            Assert.Equal(HttpStatusCode.NoContent, result.StatusCode);
            Assert.Equal("No Content", result.ReasonPhrase);
            Assert.Null(result.ResponseError);
        }

        [Fact]
        public async Task ForbiddenKeepsTheServersMessage()
        {
            // The body is plain text, not JSON, and is expected back verbatim as ResponseError.
            var result = await new GenericRepository().GetAsyncList<Row>(Answer(HttpStatusCode.Forbidden, "You have no permission to view customers."));
            Assert.Equal(HttpStatusCode.Forbidden, result.StatusCode);
            Assert.Equal("You have no permission to view customers.", result.ResponseError);
            Assert.Null(result.ModelList);
        }

        [Fact]
        public async Task OutOfStockRefusalReachesTheCallerAsTheRawBody()
        {
            var body = "{\"message\":\"Out of stock, Pen available quantity is 2\",\"list\":[{\"productName\":\"Pen\",\"message\":\"Out of stock, Pen available quantity is 2\"}]}";
            var result = await new GenericRepository().PostAsync<Row>(Answer(HttpStatusCode.BadRequest, body), ReturnType.Model);
            Assert.Equal(HttpStatusCode.BadRequest, result.StatusCode);
            Assert.Contains("\"message\":\"Out of stock", result.ResponseError);
            Assert.Null(result.Model);
        }

        [Fact]
        public async Task NoServerLandsInErrorsWithoutThrowing()
        {
            // No Answer runs, so the connection fails. The result is expected to hold status 0,
            // the enum's default, and at least one error, with nothing thrown.
            var result = await new GenericRepository().GetAsync<Row>(new HttpClient().GetAsync($"http://127.0.0.1:{AppSession.FreePort()}/api/acme/1/Rows/1"));
            Assert.Equal((HttpStatusCode)0, result.StatusCode);
            Assert.NotEmpty(result.Errors);
        }
    }
}
