/*
 * Tests the vendor sync into SQLite and the sale invoice save-and-approve call against a local
 * HttpListener. The static constructor runs once per process. It creates a temp folder for the
 * file settings and the SQLite database, and it registers the connection and app version with
 * DependencyService. Each test instance then starts its own listener on a free port and points the
 * settings at it. A test fills answers by path before calling the service, and the Serve loop
 * records each request so the test can check its method, query and bearer token afterwards.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LorroTix.Api.Core;
using LorroTix.Helper;
using LorroTix.Models;
using LorroTix.Services;
using LorroTix.Services.Interface;
using LorroTix.SQLLIteDB;
using Plugin.Settings;
using SQLite;
using Xamarin.Forms;
using Xunit;

namespace LorroTix.Tests
{
    /// <summary>
    /// The local sync and a document service over real HTTP on 127.0.0.1, with the settings and
    /// the SQLite file in a folder of their own. One server answers by path; any other path gets [].
    /// </summary>
    public class SyncAndServiceTests : IDisposable
    {
        /// <summary>
        /// Opens a new SQLiteConnection on the same file on every call, so the helper and the
        /// test's assertions read and write one database.
        /// </summary>
        class Connection : ISQLConnection
        {
            public string Path;
            public SQLiteConnection GetConnection() => new SQLiteConnection(Path);
        }

        class Version : IAppVersion
        {
            public string GetVersion() => "1.0";
        }

        /// <summary>
        /// Static, so all test instances in the process share one folder and one database file, and
        /// rows written by one test stay for the next.
        /// </summary>
        static readonly string folder = Path.Combine(Path.GetTempPath(), "lorrotix-tests-" + Guid.NewGuid().ToString("N"));
        static readonly Connection connection = new Connection { Path = Path.Combine(folder, "local.db3") };

        static SyncAndServiceTests()
        {
            Directory.CreateDirectory(folder);
            CrossSettings.Current = new FileSettings(Path.Combine(folder, "settings.json"));
            // Init makes this thread the app's main thread; the tests await on the pool instead.
            var context = SynchronizationContext.Current;
            LorroTix.Platform.PlatformServices.Init();
            SynchronizationContext.SetSynchronizationContext(context);
            DependencyService.RegisterSingleton<ISQLConnection>(connection);
            DependencyService.RegisterSingleton<IAppVersion>(new Version());
        }

        readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Every request the server takes, in arrival order; each instance has its own queue, so a
        /// test that makes one call can use Single on it.
        /// </summary>
        readonly ConcurrentQueue<(string Method, string Url, string Authorization)> requests = new ConcurrentQueue<(string, string, string)>();
        /// <summary>
        /// Keyed by absolute path without the query, so a key matches whatever query string the
        /// service appends.
        /// </summary>
        readonly Dictionary<string, (HttpStatusCode Status, string Body)> answers = new Dictionary<string, (HttpStatusCode, string)>();
        readonly SettingsService settings = new SettingsService();
        readonly Guid companyId = Guid.NewGuid();

        public SyncAndServiceTests()
        {
            // Each instance gets its own port and listener, so requests and answers never mix
            // between instances.
            var port = AppSession.FreePort();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // Started without awaiting; it runs until Dispose stops the listener.
            Task.Run(Serve);
            settings.ServerAddressSetting = $"http://127.0.0.1:{port}/";
            settings.JWTTokenSetting = "token-1";
            // Company "acme" and branch 3 make up the /api/acme/3/ prefix that the answer keys
            // use.
            settings.ActiveCompanySetting = "acme";
            settings.BranchIdSetting = 3;
            settings.CompanyIdSetting = companyId;
        }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // GetContextAsync throws once Stop is called, and catching it ends the loop
                // instead of faulting the task.
                try { context = await listener.GetContextAsync(); } catch { return; }
                requests.Enqueue((context.Request.HttpMethod, context.Request.Url.PathAndQuery, context.Request.Headers["Authorization"]));
                // A path with no answer gets 200 and an empty JSON array, so a call for any other
                // path comes back empty instead of failing.
                var answer = answers.TryGetValue(context.Request.Url.AbsolutePath, out var a) ? a : (Status: HttpStatusCode.OK, Body: "[]");
                context.Response.StatusCode = (int)answer.Status;
                var bytes = Encoding.UTF8.GetBytes(answer.Body);
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose() => listener.Stop();

        [Fact]
        public async Task VendorSyncFillsTheCreatedSchemaAndKeepsItsDate()
        {
            answers["/api/acme/3/vendors/Updated"] = (HttpStatusCode.OK, "[{\"id\":5,\"name\":\"Pen Co\",\"code\":\"V-5\",\"currencyId\":1,\"isActive\":true}]");
            answers["/api/Currencies"] = (HttpStatusCode.OK, "[{\"id\":1,\"name\":\"Rupee\",\"code\":\"PKR\",\"symbol\":\"Rs\"}]");
            var db = connection.GetConnection();
            var generic = new GenericRepository();
            // CurrencyService is looked up by full name in the services assembly and built by
            // reflection from the repository and settings; the other constructor arguments that
            // are not given a service are null.
            var helper = new SQLLiteHelper(settings, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
                (ICurrencyService)Activator.CreateInstance(typeof(VendorService).Assembly.GetType("LorroTix.Services.CurrencyService"), generic, settings), null, null, null, null, null, null,
                new VendorCategoryService(generic, settings), new VendorService(generic, settings));
            // Creates the tables before the pull writes into them.
            helper.InsertorReplaceSchema(db);

            var result = await helper.PullDataFromServer(new List<string> { Tables.Vendor }, null);

            Assert.True(result.IsSuccess, result.Message);
            // Filtering by this instance's company id picks its own row out of the shared database
            // file.
            var vendor = db.Table<SQLLIteDB.Entity.Vendor>().Single(x => x.CompanyId == companyId);
            Assert.Equal(("Pen Co", true, true), (vendor.Name, vendor.IsActive, vendor.IsSync));
            Assert.Equal("PKR", db.Table<SQLLIteDB.Entity.Currency>().Single(x => x.Id == 1).Code);
            Assert.NotNull(helper.FetchSettings().VendorLMDate);
            // Only the prefix is checked because the service itself generates the start value.
            Assert.Contains(requests, r => r.Url.StartsWith("/api/acme/3/vendors/Updated?start=") && r.Authorization == "Bearer token-1");
        }

        [Fact]
        public async Task SaleInvoiceApprovalRefusedForStockKeepsTheServersMessage()
        {
            // A 400 with a JSON message body, shaped like the server's refusal when an approval
            // needs more stock than is held.
            answers["/api/acme/3/SaleInvoices/SaveAndApprove"] = (HttpStatusCode.BadRequest, "{\"message\":\"Out of stock, Pen available quantity is 2\"}");

            var result = await new SaleInvoiceService(new GenericRepository(), settings).AddAndApproveSaleInvoice(new SaleInvoice(), allowOutOfStock: false, allowCreditLimit: true);

            Assert.Equal(HttpStatusCode.BadRequest, result.StatusCode);
            Assert.Contains("Out of stock, Pen available quantity is 2", result.ResponseError);
            // Single holds because this instance's queue saw only this POST.
            var request = requests.Single();
            Assert.Equal(("POST", "Bearer token-1"), (request.Method, request.Authorization));
            // The flags reach the query capitalized, as .NET formats a bool.
            Assert.Contains("allowOutOfStock=False", request.Url);
            Assert.Contains("allowCreditLimit=True", request.Url);
        }
    }
}
