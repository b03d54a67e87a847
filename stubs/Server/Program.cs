// Stand-in for the app's REST server: host, sign-in and tokens, the platform routes (companies, countries,
// currencies, businesses, user profile, accounts) and the tenant routes /api/{company}[/{branchId}]/...
// which Crud.cs serves from one route table. Start: dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using LorroTix.Server;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"])) builder.WebHost.UseUrls("http://127.0.0.1:5080");
builder.Services.ConfigureHttpJsonOptions(o =>
{
    o.SerializerOptions.PropertyNamingPolicy = null;
    o.SerializerOptions.PropertyNameCaseInsensitive = true;
});
var app = builder.Build();
var store = new Store();
Seed.Lookups(store);

// Every route but sign-in, sign-up, the password request and the app-store lookups needs the Bearer
// token handed out by them.
app.Use(async (http, next) =>
{
    var path = http.Request.Path.Value ?? "";
    if (!path.StartsWith("/api/auth/", StringComparison.OrdinalIgnoreCase) && path != "/lookup" && path != "/store/apps/details")
    {
        var auth = http.Request.Headers.Authorization.ToString();
        User user = null;
        if (auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            lock (store.Gate) store.Tokens.TryGetValue(auth[7..].Trim(), out user);
        if (user == null) { http.Response.StatusCode = 401; await http.Response.WriteAsync("Not signed in"); return; }
        http.Items["user"] = user;
    }
    await next();
});

static User Me(HttpContext http) => (User)http.Items["user"];
static async Task<JsonObject> Body(HttpRequest r) =>
    Json.Parse(await new StreamReader(r.Body).ReadToEndAsync()) as JsonObject ?? new JsonObject(Json.Options);

IResult Token(User u)
{
    var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
    store.Tokens[token] = u;
    return Http.Json(Json.Obj(("Token", token), ("Expires_in", 86400), ("Email", u.Email), ("FullName", u.FullName)));
}

app.MapPost("/api/auth/Register", async (HttpRequest r) =>
{
    var b = await Body(r);
    var email = Json.Str(b, "Email")?.Trim();
    var password = Json.Str(b, "Password");
    if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password)) return Http.Error(400, "E-mail and password are required");
    lock (store.Gate)
    {
        if (store.Users.ContainsKey(email)) return Http.Error(400, "E-mail " + email + " is already registered");
        var u = new User
        {
            Email = email, Password = Hash(password), FullName = Json.Str(b, "FullName"),
            PhoneNumber = Json.Str(b, "PhoneNumber"), ReferredBy = Json.Str(b, "ReferralCode"),
            ReferralCode = Convert.ToHexString(RandomNumberGenerator.GetBytes(4))
        };
        store.Users[email] = u;
        var referrer = store.Users.Values.FirstOrDefault(x => x != u && x.ReferralCode == u.ReferredBy);
        referrer?.PointLogs.Add(Json.Obj(("UserPoints", 100), ("Description", "Referral of " + email), ("PointsLogType", "Referral"), ("CreatedOn", DateTime.Now)));
        return Token(u);
    }
});

app.MapPost("/api/auth/Login", async (HttpRequest r) =>
{
    var b = await Body(r);
    lock (store.Gate)
        return store.Users.TryGetValue(Json.Str(b, "Email")?.Trim() ?? "", out var u) && u.Password == Hash(Json.Str(b, "Password") ?? "")
            ? Token(u) : Http.Error(401, "Invalid e-mail or password");
});

app.MapPost("/api/auth/RequestPassword", async (HttpRequest r) =>
{
    var b = await Body(r);
    lock (store.Gate)
        return store.Users.ContainsKey(Json.Str(b, "Email")?.Trim() ?? "")
            ? Http.Json(Json.Obj(("message", "Password reset requested"))) : Http.Error(404, "No account for that e-mail");
});

app.MapGet("/api/companies", (HttpContext http) =>
{
    lock (store.Gate) return Http.Json(new JsonArray(store.Companies.Where(c => Json.Str(c, "OwnerId") == Me(http).Id.ToString()).Select(c => (JsonNode)Json.Clone(c)).ToArray()));
});

app.MapPost("/api/companies", async (HttpContext http) =>
{
    var c = await Body(http.Request);
    var name = Json.Str(c, "Name")?.Trim();
    if (string.IsNullOrEmpty(name)) return Http.Error(400, "Company name is required");
    lock (store.Gate)
    {
        var slug = Regex.Replace(name.ToLowerInvariant(), "[^a-z0-9]+", "-").Trim('-');
        if (slug.Length == 0) slug = "company";
        for (int n = 2; store.Companies.Any(x => Json.Str(x, "Slug") == slug) || Crud.Platform.Contains(slug); n++) slug = Regex.Replace(slug, "-\\d+$", "") + "-" + n;
        Json.Set(c, "Id", Guid.NewGuid().ToString());
        Json.Set(c, "Slug", slug);
        if ((Json.Int(c, "DecimalPlaces") ?? 0) == 0) Json.Set(c, "DecimalPlaces", 2); // the company form has no field for it
        Json.Set(c, "OwnerId", Me(http).Id.ToString());
        Json.Set(c, "CreatedOn", DateTime.Now);
        // Branches given (as the web app's company settings make them) get ids; else the company has its main branch.
        var given = Json.Objs(Json.Get(c, "Branches")).ToList();
        foreach (var b in given) Json.Set(b, "Id", store.NextBranchId++);
        if (given.Count == 0)
        {
            var branch = Json.Obj(("Id", store.NextBranchId++), ("Name", "Main"), ("IsMain", true), ("Prefix", ""),
                ("Address1", Json.Str(c, "Address1")), ("City", Json.Str(c, "City")), ("CountryId", Json.Int(c, "CountryId")),
                ("Email", Json.Str(c, "Email")), ("Phone", Json.Str(c, "Phone")));
            Json.Set(c, "Branches", new JsonArray(branch));
        }
        store.Companies.Add(c);
        // Every company has a default discount: the line forms tie a discount typed in the line's box to it.
        store.Add(store.For(slug, "discounts"), Json.Obj(("Name", "Discount"), ("IsDefault", true), ("IsActive", true)));
        return Http.Json(Json.Obj(("Company", Json.Clone(c))), 201);
    }
});

app.MapGet("/api/countries", () => Http.List(store, "", "countries", _ => true));
app.MapGet("/api/countries/{id:int}/Cities", (int id) => Http.List(store, "", "cities", r => Json.Int(r, "CountryId") == id));
app.MapGet("/api/countries/{id:int}/Timezones", (int id) => Http.List(store, "", "timezones", r => Json.Int(r, "CountryId") == id));
app.MapGet("/api/businesses", () => Http.List(store, "", "businesses", _ => true));
app.MapGet("/api/Currencies", (HttpRequest r) => Crud.ListOrPage(store, "", "currencies", r.Query, _ => true));

app.MapPost("/api/companies/GetCurrentLoggedInUser", (HttpContext http) =>
{
    var u = Me(http);
    return Http.Json(Json.Obj(("Id", u.Id.ToString()), ("Email", u.Email), ("FullName", u.FullName),
        ("PhoneNumber", u.PhoneNumber), ("ReferralCode", u.ReferralCode)));
});
app.MapGet("/api/UserProfile/CurrentPointsInfo", (HttpContext http) =>
{
    lock (store.Gate)
    {
        var points = Me(http).PointLogs.Sum(l => Json.Dec(l, "UserPoints"));
        return Http.Json(Json.Obj(("Points", points), ("CurrencyValueInPkr", points), ("ReferralCode", Me(http).ReferralCode)));
    }
});
app.MapGet("/api/UserProfile/GetPointLogs", (HttpContext http) =>
{
    lock (store.Gate)
    {
        var q = http.Request.Query;
        var rows = Crud.Page(Me(http).PointLogs, q, out var count);
        return Http.Json(Json.Obj(("PointHistoryItemResult", new JsonArray(rows.Select(x => (JsonNode)Json.Clone(x)).ToArray())), ("RecordCount", count)));
    }
});

// Accounts: company, branch and the arguments come as query string.
app.Map("/Api/Common/Account/{action}", async (HttpContext http, string action) =>
    await Crud.Account(store, http, Me(http), action));

// Every tenant route: /api/{company}/{branchId}/... and /api/{company}/...
app.Map("/api/{company}/{**rest}", async (HttpContext http, string company, string rest) =>
    await Crud.Dispatch(store, http, Me(http), company, rest ?? ""));

// The app stores' version lookups the dashboard makes: the published version is this stand-in's
// --store-version setting (1.0.0 unless given).
var storeVersion = builder.Configuration["store-version"] ?? "1.0.0";
// The query string is ignored, so every request gets this one result whatever app it names. A real
// store lookup answers resultCount 0 and an empty list for an unknown app, and gives more fields
// per app than version.
app.MapGet("/lookup", () => Http.Json(Json.Obj(("resultCount", 1), ("results", new JsonArray(Json.Obj(("version", storeVersion)))))));
// Only the one span is returned, where the store's page is a whole HTML document with many such
// spans.
app.MapGet("/store/apps/details", () => Results.Content("<span class=\"htlgb\">" + storeVersion + "</span>", "text/html"));

app.Run();

static string Hash(string s) => Convert.ToHexString(SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(s)));
