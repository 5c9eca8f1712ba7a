// Stand-in for the app's content server and sign-in service. A small ASP.NET Core app on 127.0.0.1 that serves
// the api/v2 endpoints and oauth/token the client calls, from the files in data/ ({base} in them becomes this
// server's own address) and a store folder holding users.json and pens.json. `--make-data` rebuilds the binary
// files under data/files and the per-locale configs from data/catalog.*.json (see Data.Make below).
using System.IO.Compression;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.FileProviders;

string Env(string name, string fallback) => Environment.GetEnvironmentVariable(name) is { Length: > 0 } v ? v : fallback;
var projectDir = Assembly.GetExecutingAssembly().GetCustomAttributes<AssemblyMetadataAttribute>()
    .FirstOrDefault(a => a.Key == "BackendProjectDir")?.Value is { } d && Directory.Exists(d) ? d : AppContext.BaseDirectory;
var dataDir = Path.GetFullPath(Env("BACKEND_DATA", Path.Combine(projectDir, "data")));
if (args.Contains("--make-data")) { Data.Make(dataDir); return; }

var port = int.Parse(Env("BACKEND_PORT", "5080"));
var clientId = Env("BACKEND_CLIENT_ID", "manager-client");
var clientSecret = Env("BACKEND_CLIENT_SECRET", "manager-secret");
var defaultPassword = Env("BACKEND_DEFAULT_PASSWORD", "password");
var minVersion = Env("BACKEND_MIN_MANAGER_VERSION", "");
var managerVersion = Env("BACKEND_MANAGER_VERSION", minVersion);
var store = new Store(Env("BACKEND_STORE", Path.Combine(Path.GetTempPath(), "backend-stand-in")));
var tokens = new Tokens(Encoding.UTF8.GetBytes(Env("BACKEND_TOKEN_KEY", clientSecret + "/signing")), clientId,
    int.Parse(Env("BACKEND_ACCESS_TTL", "3600")), int.Parse(Env("BACKEND_REFRESH_TTL", "2592000")));

var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = projectDir });
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port));
var app = builder.Build();
app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine(
    $"backend stand-in listening on {app.Urls.FirstOrDefault()} (data {dataDir}, store {store.Dir})"));

app.Use(async (ctx, next) =>
{
    // The client joins path segments without escaping, so an empty locale or id gives "//": keep it as "_".
    var path = ctx.Request.Path.Value ?? "";
    while (path.Contains("//")) path = path.Replace("//", "/_/");
    ctx.Request.Path = path;
    await next();
    Console.WriteLine($"{ctx.Request.Method} {path} -> {ctx.Response.StatusCode}");
});
var filesDir = Path.Combine(dataDir, "files");
Directory.CreateDirectory(filesDir);
app.UseStaticFiles(new StaticFileOptions
{
    FileProvider = new PhysicalFileProvider(filesDir), RequestPath = "/files",
    ServeUnknownFileTypes = true, DefaultContentType = "application/octet-stream",
});
app.UseRouting();

// File links name a fixed backend host, as the client's own hosts are, so a catalog that the client keeps
// still works when the stand-in later runs on another port.
const string FilesBase = "https://files.backend.example";
// A locale without its own data file gets the de_DE data.
string DataFile(string kind, string locale) =>
    Regex.IsMatch(locale, "^[a-z]{2}_[A-Z]{2}$") && File.Exists(Path.Combine(dataDir, $"{kind}.{locale}.json"))
        ? Path.Combine(dataDir, $"{kind}.{locale}.json") : Path.Combine(dataDir, $"{kind}.de_DE.json");
IResult Error(HttpContext ctx, int status, string error, string description, string? wwwAuthenticate = null)
{
    if (wwwAuthenticate != null) ctx.Response.Headers.WWWAuthenticate = wwwAuthenticate;
    return Results.Json(new { error, error_description = description }, statusCode: status);
}
// Checks the Bearer access token; a user token is one whose payload names a user (user_name).
IResult? Authorize(HttpContext ctx, bool userNeeded, out string? userId)
{
    userId = null;
    var header = ctx.Request.Headers.Authorization.ToString();
    if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
        return Error(ctx, 401, "unauthorized", "Full authentication is required to access this resource",
            "Bearer realm=\"api\", error=\"unauthorized\", error_description=\"Full authentication is required to access this resource\"");
    var token = header[7..].Trim();
    var payload = tokens.Read(token);
    if (payload == null || payload.ContainsKey("ati"))
        return Error(ctx, 401, "invalid_token", "Cannot convert access token to JSON",
            "Bearer error=\"invalid_token\", error_description=\"Cannot convert access token to JSON\"");
    if (Tokens.Expired(payload))
        return Error(ctx, 401, "invalid_token", "Access token expired: " + token,
            $"Bearer error=\"invalid_token\", error_description=\"Access token expired: {token}\"");
    userId = payload["user_name"]?.GetValue<string>();
    if (userNeeded && userId == null) return Error(ctx, 403, "access_denied", "A user token is required");
    return null;
}
async Task<JsonObject> Body(HttpRequest r)
{
    var text = await new StreamReader(r.Body).ReadToEndAsync();
    try { return JsonNode.Parse(text) as JsonObject ?? new JsonObject(); } catch (JsonException) { return new JsonObject(); }
}
string Str(JsonObject o, string key) => o[key] is JsonValue v && v.TryGetValue(out string? s) ? s : "";

app.MapPost("/oauth/token", async (HttpContext ctx) =>
{
    var basic = ctx.Request.Headers.Authorization.ToString();
    string? credentials = null;
    try { if (basic.StartsWith("Basic ")) credentials = Encoding.UTF8.GetString(Convert.FromBase64String(basic[6..].Trim())); } catch (FormatException) { }
    if (credentials != $"{clientId}:{clientSecret}")
        return Error(ctx, 401, "unauthorized", "Bad client credentials", "Basic realm=\"oauth2/client\"");
    // Form fields (url-encoded or multipart), else the body read as url-encoded text, else the query string.
    IDictionary<string, Microsoft.Extensions.Primitives.StringValues> form;
    try { form = ctx.Request.HasFormContentType ? (await ctx.Request.ReadFormAsync()).ToDictionary() : throw new InvalidDataException(); }
    catch (InvalidDataException) { form = QueryHelpers.ParseQuery(await new StreamReader(ctx.Request.Body).ReadToEndAsync()); }
    string F(string k) => form.TryGetValue(k, out var v) ? v.ToString() : ctx.Request.Query[k].ToString();
    switch (F("grant_type"))
    {
        case "client_credentials":
            return Results.Json(tokens.Issue(null));
        case "password":
            var user = store.FindUser(F("username"));
            if (user == null || user.Password != F("password"))
                return Error(ctx, 400, "invalid_grant", "Bad credentials");
            return Results.Json(tokens.Issue(user.Id));
        case "refresh_token":
            var refresh = F("refresh_token");
            var payload = tokens.Read(refresh);
            if (payload == null || !payload.ContainsKey("ati"))
                return Error(ctx, 400, "invalid_grant", "Invalid refresh token: " + refresh);
            if (Tokens.Expired(payload))
                return Error(ctx, 401, "invalid_token", "Invalid refresh token (expired): " + refresh,
                    $"Bearer error=\"invalid_token\", error_description=\"Invalid refresh token (expired): {refresh}\"");
            var owner = store.FindUser(payload["user_name"]?.GetValue<string>() ?? "");
            return owner == null ? Error(ctx, 400, "invalid_grant", "Invalid refresh token: unknown user")
                : Results.Json(tokens.Issue(owner.Id));
        default:
            return Error(ctx, 400, "unsupported_grant_type", "Unsupported grant type: " + F("grant_type"));
    }
});

var api = app.MapGroup("/api/v2");
api.MapGet("/config/{locale}/{os}", (HttpContext ctx, string locale, string os) =>
{
    if (Authorize(ctx, false, out _) is { } denied) return denied;
    if (os != "WIN" && os != "MAC") return Error(ctx, 400, "invalid_request", "Unknown operating system " + os);
    var config = JsonNode.Parse(File.ReadAllText(DataFile("config", locale)).Replace("{base}", FilesBase)
        .Replace("{os}", os).Replace("{ext}", os == "WIN" ? ".exe" : ".pkg"))!.AsObject();
    config.Remove("_comment");
    // catalogModifiedAt always names the catalog that this locale is served, so the client's staleness check holds.
    config["catalogModifiedAt"] = JsonNode.Parse(File.ReadAllText(DataFile("catalog", locale)))!["modifiedAt"]!.DeepClone();
    if (minVersion != "") config["minManagerVersion"] = minVersion;
    if (managerVersion != "") config["manager"]!["version"] = managerVersion;
    return Results.Text(config.ToJsonString(Data.Relaxed), "application/json; charset=utf-8");
});
api.MapGet("/catalog/{locale}", (HttpContext ctx, string locale) =>
{
    if (Authorize(ctx, false, out _) is { } denied) return denied;
    var catalog = JsonNode.Parse(File.ReadAllText(DataFile("catalog", locale)).Replace("{base}", FilesBase))!.AsObject();
    catalog.Remove("_comment");
    return Results.Text(catalog.ToJsonString(Data.Relaxed), "application/json; charset=utf-8");
});
api.MapGet("/product/{locale}/{id}/status", (HttpContext ctx, string locale, string id) =>
{
    if (Authorize(ctx, false, out _) is { } denied) return denied;
    var entry = JsonNode.Parse(File.ReadAllText(DataFile("status", locale)))![id] as JsonObject;
    if (entry == null || id.StartsWith('_')) return Error(ctx, 404, "not_found", "Unknown product " + id);
    string E(string k) => entry[k]?.GetValue<string>() ?? "";
    return Results.Json(new { productId = id, price = E("price"), priceAT = E("priceAT"), priceCH = E("priceCH"),
        availabilityDescription = E("availabilityDescription"), availability = E("availability") });
});

object UserJson(UserRecord u) => new
{
    id = u.Id, mail = u.Mail, name = u.Name, gender = u.Gender, lastname = u.Lastname, username = u.Mail,
    pens = store.PensOf(u.Id).Select(PenJson).ToList(),
};
object PenJson(PenRecord p) => new { serialNumber = p.SerialNumber, userId = p.UserId, displayName = p.DisplayName };

api.MapPost("/user", async (HttpContext ctx) =>
{
    if (Authorize(ctx, false, out _) is { } denied) return denied;
    var body = await Body(ctx.Request);
    var mail = Str(body, "mail").Trim();
    if (!Regex.IsMatch(mail, @"^[^@\s]+@[^@\s]+$")) return Error(ctx, 400, "invalid_request", "A valid mail address is required");
    var user = new UserRecord
    {
        Id = Guid.NewGuid().ToString("N"), Mail = mail, Name = Str(body, "name"), Lastname = Str(body, "lastname"),
        Gender = Str(body, "gender"), Password = defaultPassword,
        Newsletter = body["registerForNewsletter"] is JsonValue nv && nv.TryGetValue(out bool b) && b,
    };
    return store.AddUser(user) ? Results.Json(UserJson(user)) : Error(ctx, 409, "conflict", "The mail address is already registered");
});
api.MapGet("/user/{id}", (HttpContext ctx, string id) =>
{
    if (Authorize(ctx, true, out var caller) is { } denied) return denied;
    var user = store.FindUser(id);
    if (user == null) return Error(ctx, 404, "not_found", "Unknown user " + id);
    return user.Id != caller ? Error(ctx, 403, "access_denied", "Not the signed-in user") : Results.Json(UserJson(user));
});
api.MapPost("/user/{id}/password-reset", (HttpContext ctx, string id) =>
{
    if (Authorize(ctx, false, out _) is { } denied) return denied;
    // The client reads 502 as "no account for this address". A known account gets the default password back.
    var user = store.FindUser(id);
    if (user == null) return Error(ctx, 502, "unknown_user", "No account for " + id);
    store.Update(() => user.Password = defaultPassword);
    Console.WriteLine($"password of {user.Mail} reset to the default password");
    return Results.Ok();
});
api.MapPut("/user/{id}/newsletter", async (HttpContext ctx, string id) =>
{
    if (Authorize(ctx, true, out var caller) is { } denied) return denied;
    var user = store.FindUser(id);
    if (user == null) return Error(ctx, 404, "not_found", "Unknown user " + id);
    if (user.Id != caller) return Error(ctx, 403, "access_denied", "Not the signed-in user");
    var body = await Body(ctx.Request);
    var receive = body["receive"] is JsonValue rv && rv.TryGetValue(out bool r) && r;
    store.Update(() => { user.Newsletter = receive; user.NewsletterLocale = Str(body, "locale"); });
    return Results.Json(new { locale = user.NewsletterLocale, receive = user.Newsletter });
});
// Audio-content licences belong to a licence server: the stand-in has none to give and refuses every binding.
api.MapGet("/user/{id}/audio-content-licenses", (HttpContext ctx, string id) =>
    Authorize(ctx, false, out _) ?? Results.Text("[]", "application/json"));
api.MapPut("/audio-content-license/{id}", (HttpContext ctx, string id) =>
    Authorize(ctx, false, out _) ?? Error(ctx, 403, "access_denied", "Licence " + id + " cannot be bound: the stand-in grants no licences"));

api.MapPost("/pen", async (HttpContext ctx) =>
{
    if (Authorize(ctx, false, out _) is { } denied) return denied;
    var body = await Body(ctx.Request);
    var pen = new PenRecord { SerialNumber = Str(body, "serialNumber").Trim(), UserId = Str(body, "userId"), DisplayName = Str(body, "displayName") };
    if (pen.SerialNumber == "" || pen.SerialNumber == "_") return Error(ctx, 400, "invalid_request", "serialNumber is required");
    if (pen.UserId != "" && store.FindUser(pen.UserId) == null) return Error(ctx, 400, "invalid_request", "Unknown user " + pen.UserId);
    return store.AddPen(pen) ? Results.Json(PenJson(pen)) : Error(ctx, 409, "conflict", "Pen " + pen.SerialNumber + " is already registered");
});
api.MapGet("/pen/{serial}", (HttpContext ctx, string serial) =>
    Authorize(ctx, false, out _) ?? (store.FindPen(serial) is { } pen ? Results.Json(PenJson(pen)) : Error(ctx, 404, "not_found", "Unknown pen " + serial)));
api.MapPut("/pen/{serial}", async (HttpContext ctx, string serial) =>
{
    if (Authorize(ctx, false, out _) is { } denied) return denied;
    var pen = store.FindPen(serial);
    if (pen == null) return Error(ctx, 404, "not_found", "Unknown pen " + serial);
    var body = await Body(ctx.Request);
    var userId = Str(body, "userId");
    if (userId != "" && store.FindUser(userId) == null) return Error(ctx, 400, "invalid_request", "Unknown user " + userId);
    // An owner change sends no display name (JsonUtility writes ""), so an empty name keeps the stored one.
    store.Update(() => { pen.UserId = userId; if (Str(body, "displayName") is { Length: > 0 } name) pen.DisplayName = name; });
    return Results.Json(PenJson(pen));
});
api.MapGet("/pen/{serial}/keyfile", (HttpContext ctx, string serial) =>
{
    if (Authorize(ctx, true, out var caller) is { } denied) return denied;
    var pen = store.FindPen(serial);
    if (pen == null) return Error(ctx, 404, "not_found", "Unknown pen " + serial);
    if (pen.UserId != caller) return Error(ctx, 403, "access_denied", "The pen is not registered to the signed-in user");
    // The key file is made for this pen and user: a 4-byte tag and an HMAC of serial and user id (no licences).
    var key = "KEY1"u8.ToArray().Concat(HMACSHA256.HashData(tokens.Key, Encoding.UTF8.GetBytes($"keyfile|{serial}|{caller}"))).ToArray();
    return Results.Bytes(key, "application/octet-stream");
});

app.Run();

/// <summary>Issues and reads JWT-shaped tokens (HS256); refresh tokens carry "ati", the id of their access token.</summary>
sealed class Tokens(byte[] key, string clientId, int accessTtl, int refreshTtl)
{
    public byte[] Key => key;
    static string B64(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    public static bool Expired(JsonObject payload) => payload["exp"]?.GetValue<long>() is not { } exp || exp <= Now;

    string Sign(Dictionary<string, object?> claims)
    {
        var header = B64("""{"alg":"HS256","typ":"JWT"}"""u8.ToArray());
        var payload = B64(JsonSerializer.SerializeToUtf8Bytes(claims));
        return $"{header}.{payload}.{B64(HMACSHA256.HashData(key, Encoding.ASCII.GetBytes(header + "." + payload)))}";
    }

    public JsonObject? Read(string token)
    {
        var parts = token.Split('.');
        if (parts.Length != 3) return null;
        var expected = Encoding.ASCII.GetBytes(B64(HMACSHA256.HashData(key, Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]))));
        if (!CryptographicOperations.FixedTimeEquals(expected, Encoding.ASCII.GetBytes(parts[2]))) return null;
        var b64 = parts[1].Replace('-', '+').Replace('_', '/');
        try { return JsonNode.Parse(Convert.FromBase64String(b64.PadRight(b64.Length + (4 - b64.Length % 4) % 4, '='))) as JsonObject; }
        catch (Exception e) when (e is FormatException or JsonException) { return null; }
    }

    /// <summary>Token response: a client token without a user, or a user token with a refresh token.</summary>
    public Dictionary<string, object> Issue(string? userId)
    {
        var jti = Guid.NewGuid().ToString();
        string[] scope = ["read", "write"];
        var access = new Dictionary<string, object?>
        {
            ["aud"] = new[] { "api" }, ["scope"] = scope, ["exp"] = Now + accessTtl, ["jti"] = jti, ["client_id"] = clientId,
            ["authorities"] = new[] { userId == null ? "ROLE_CLIENT" : "ROLE_USER" },
        };
        if (userId != null) access["user_name"] = userId;
        var response = new Dictionary<string, object>
        {
            ["access_token"] = Sign(access), ["token_type"] = "bearer", ["expires_in"] = accessTtl, ["scope"] = "read write", ["jti"] = jti,
        };
        if (userId != null)
            response["refresh_token"] = Sign(new Dictionary<string, object?>
            {
                ["aud"] = new[] { "api" }, ["user_name"] = userId, ["scope"] = scope, ["ati"] = jti, ["exp"] = Now + refreshTtl,
                ["authorities"] = new[] { "ROLE_USER" }, ["jti"] = Guid.NewGuid().ToString(), ["client_id"] = clientId,
            });
        return response;
    }
}

sealed class UserRecord
{
    public string Id { get; set; } = "";
    public string Mail { get; set; } = "";
    public string Name { get; set; } = "";
    public string Lastname { get; set; } = "";
    public string Gender { get; set; } = "";
    /// <summary>Plain text: the stand-in's users file is its password list.</summary>
    public string Password { get; set; } = "";
    public bool Newsletter { get; set; }
    public string NewsletterLocale { get; set; } = "";
}

sealed class PenRecord
{
    public string SerialNumber { get; set; } = "";
    public string UserId { get; set; } = "";
    public string DisplayName { get; set; } = "";
}

/// <summary>Users and pens, kept in memory and written to users.json and pens.json in the store folder on each change.</summary>
sealed class Store
{
    static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web) { WriteIndented = true };
    readonly object _lock = new();
    readonly List<UserRecord> _users;
    readonly List<PenRecord> _pens;
    public string Dir { get; }

    public Store(string dir)
    {
        Dir = Path.GetFullPath(dir);
        Directory.CreateDirectory(Dir);
        _users = Load<UserRecord>("users.json");
        _pens = Load<PenRecord>("pens.json");
    }

    List<T> Load<T>(string name) => File.Exists(Path.Combine(Dir, name))
        ? JsonSerializer.Deserialize<List<T>>(File.ReadAllText(Path.Combine(Dir, name)), Json) ?? [] : [];

    void Save()
    {
        foreach (var (name, list) in new (string, object)[] { ("users.json", _users), ("pens.json", _pens) })
        {
            var path = Path.Combine(Dir, name);
            File.WriteAllText(path + ".tmp", JsonSerializer.Serialize(list, Json));
            File.Move(path + ".tmp", path, true);
        }
    }

    /// <summary>By id, or by mail address (the client sends the mail where an id is expected).</summary>
    public UserRecord? FindUser(string idOrMail)
    {
        lock (_lock) return _users.Find(u => u.Id == idOrMail || string.Equals(u.Mail, idOrMail, StringComparison.OrdinalIgnoreCase));
    }

    public bool AddUser(UserRecord user)
    {
        lock (_lock)
        {
            if (_users.Exists(u => string.Equals(u.Mail, user.Mail, StringComparison.OrdinalIgnoreCase))) return false;
            _users.Add(user);
            Save();
            return true;
        }
    }

    public PenRecord? FindPen(string serial) { lock (_lock) return _pens.Find(p => p.SerialNumber == serial); }
    public List<PenRecord> PensOf(string userId) { lock (_lock) return _pens.FindAll(p => p.UserId == userId); }

    public bool AddPen(PenRecord pen)
    {
        lock (_lock)
        {
            if (_pens.Exists(p => p.SerialNumber == pen.SerialNumber)) return false;
            _pens.Add(pen);
            Save();
            return true;
        }
    }

    public void Update(Action change) { lock (_lock) { change(); Save(); } }
}

/// <summary>
/// `--make-data`: writes data/files (blank PNGs, GME game files, firmware, audio, samples, installers) for the URLs in
/// data/catalog.*.json, and data/config.LOCALE.json per pen language with each firmware's checksum.
/// </summary>
static class Data
{
    static readonly string[] Languages = ["GERMAN", "FRENCH", "DUTCH", "ITALIAN", "RUSSIA"];
    static readonly Dictionary<string, string> Locales = new()
        { ["de_DE"] = "GERMAN", ["fr_FR"] = "FRENCH", ["nl_NL"] = "DUTCH", ["it_IT"] = "ITALIAN", ["ru_RU"] = "RUSSIA" };
    // Per generation: the languages its firmware exists in (the client's PenInfo table), the file-name suffix of its
    // language-info file (Firmware<suffix>_<LANGUAGE>.upd; REV1 uses update.upd) and the firmware version offered.
    static readonly (string Gen, string[] Langs, string? Suffix, int Version)[] Generations =
    [
        ("REV1", ["GERMAN"], null, 20), ("REV2", Languages[..4], "", 110), ("REV3", Languages, "MT", 110),
        ("REV4", Languages, "2", 110), ("REV5", Languages, "2", 110), ("REV6", ["GERMAN"], "2", 110),
        ("REV7", ["GERMAN"], "4N", 110), ("REV8", ["GERMAN"], "4E", 110), ("REV9", ["GERMAN"], "5N", 110),
        ("REV10", ["GERMAN"], "5E", 110), ("REV11", ["FRENCH", "DUTCH"], "2", 110), ("REV12", ["GERMAN"], "6E", 110),
    ];
    const string Stamp = "2025-03-01T08:00:00Z";
    public static readonly JsonSerializerOptions Relaxed = new() { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static void Make(string dataDir)
    {
        var files = Path.Combine(dataDir, "files");
        string Local(string url) => Path.Combine(files, url.Replace("{base}/files/", ""));
        foreach (var catalogFile in Directory.GetFiles(dataDir, "catalog.*.json"))
        {
            var locale = Path.GetFileName(catalogFile).Split('.')[1];
            var language = Locales.GetValueOrDefault(locale, "GERMAN");
            var catalog = JsonNode.Parse(File.ReadAllText(catalogFile))!;
            foreach (var item in catalog["products"]!.AsArray().Concat(catalog["audios"]!.AsArray()))
                foreach (var image in item!["images"]!.AsArray())
                {
                    var size = image!["dimension"]!.GetValue<string>().Split('x').Select(int.Parse).ToArray();
                    Write(Local(image["url"]!.GetValue<string>()), Png(size[0], size[1], item["id"]!.GetValue<string>()));
                }
            foreach (var game in catalog["products"]!.AsArray().SelectMany(p => p!["gameFiles"]!.AsArray()))
                Write(Local(game!["url"]!.GetValue<string>()), Gme(game["id"]!.GetValue<int>(), game["version"]!.GetValue<string>(), language));
            foreach (var audio in catalog["audios"]!.AsArray())
            {
                var file = audio!["audioFile"]!;
                var name = file["fileName"]!.GetValue<string>();
                Write(Local(file["url"]!.GetValue<string>()), name.EndsWith(".zip") ? Zip(Path.GetFileNameWithoutExtension(name)) : Rav(name));
                Write(Local(file["sampleUrl"]!.GetValue<string>()), Wav());
            }
            foreach (var tile in catalog["marketingTiles"]!.AsArray())
                Write(Local(tile!["image"]!.GetValue<string>()), Png(128, 64, tile["text"]!.GetValue<string>()));
        }
        var catalogModifiedAt = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "catalog.de_DE.json")))!["modifiedAt"]!.GetValue<string>();
        foreach (var (locale, language) in Locales)
        {
            var firmware = new JsonArray();
            foreach (var (gen, langs, suffix, version) in Generations.Where(g => g.Langs.Contains(language)))
            {
                var name = suffix == null ? "update.upd" : $"Firmware{suffix}_{language}.upd";
                var bytes = Upd(gen, language, version);
                Write(Path.Combine(files, "firmware", gen, name), bytes);
                var sum = 0;
                foreach (var b in bytes) sum += b;
                firmware.Add(new JsonObject
                {
                    ["penGeneration"] = gen, ["version"] = version, ["url"] = $"{{base}}/files/firmware/{gen}/{name}",
                    ["checksum"] = unchecked((uint)sum).ToString("X8"), ["modifiedAt"] = Stamp, ["fileName"] = name,
                });
            }
            var config = new JsonObject
            {
                ["_comment"] = $"Stand-in data for the app's content server: the {locale} config, written by --make-data; {{os}}/{{ext}} follow the requested OS.",
                ["minManagerVersion"] = "1.0.0",
                ["manager"] = new JsonObject { ["version"] = "1.0.0", ["url"] = "{base}/files/manager/{os}/ManagerSetup{ext}", ["modifiedAt"] = Stamp },
                ["catalogModifiedAt"] = catalogModifiedAt,
                ["firmware"] = firmware,
            };
            File.WriteAllText(Path.Combine(dataDir, $"config.{locale}.json"), config.ToJsonString(new JsonSerializerOptions(Relaxed) { WriteIndented = true }) + "\n");
        }
        foreach (var (os, ext) in new[] { ("WIN", ".exe"), ("MAC", ".pkg") })
            Write(Path.Combine(files, "manager", os, "ManagerSetup" + ext), Encoding.ASCII.GetBytes($"installer stand-in for {os}\n"));
        Console.WriteLine("data written to " + dataDir);
    }

    static void Write(string path, byte[] bytes)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllBytes(path, bytes);
    }

    static byte[] Filler(int length, string seed)
    {
        var hash = SHA256.HashData(Encoding.UTF8.GetBytes(seed));
        return Enumerable.Range(0, length).Select(i => (byte)(hash[i % 32] ^ i)).ToArray();
    }

    /// <summary>Game file: id at 20-23 (int32 LE), version yyyyMMdd at 82-89, language at 90-95 (NUL padded; the
    /// pen's spelling ITALIA), then the sum of all preceding bytes as a trailing int32 LE.</summary>
    static byte[] Gme(int id, string version, string language)
    {
        var b = Filler(512, $"gme{id}{version}");
        BitConverter.GetBytes(id).CopyTo(b, 20);
        Encoding.ASCII.GetBytes(version).CopyTo(b, 82);
        var lang = Encoding.ASCII.GetBytes(language == "ITALIAN" ? "ITALIA" : language);
        for (var i = 0; i < 6; i++) b[90 + i] = i < lang.Length ? lang[i] : (byte)0;
        var sum = 0;
        for (var i = 0; i < b.Length - 4; i++) sum += b[i];
        BitConverter.GetBytes(sum).CopyTo(b, b.Length - 4);
        return b;
    }

    static byte[] Upd(string gen, string language, int version) =>
        Encoding.ASCII.GetBytes($"UPD {gen} {language} {version}\n").Concat(Filler(256, gen + language + version)).ToArray();

    static byte[] Rav(string name) => Encoding.ASCII.GetBytes($"RAV {name}\n").Concat(Filler(384, name)).ToArray();

    /// <summary>Song container: CONTAINER-01-x.rav style entries, as the pen's songs folder lists them.</summary>
    static byte[] Zip(string container)
    {
        using var ms = new MemoryStream();
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            foreach (var entryName in new[] { $"{container}-01-Traktor.rav", $"{container}-02-Kuhstall.rav" })
            {
                var entry = zip.CreateEntry(entryName);
                entry.LastWriteTime = new DateTimeOffset(2024, 10, 1, 0, 0, 0, TimeSpan.Zero);
                using var s = entry.Open();
                s.Write(Rav(entryName));
            }
        return ms.ToArray();
    }

    /// <summary>0.1 s of silence, 8 kHz 8-bit mono PCM (the client decodes samples as WAV).</summary>
    static byte[] Wav()
    {
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        w.Write("RIFF"u8); w.Write(36 + 800); w.Write("WAVEfmt "u8); w.Write(16); w.Write((short)1); w.Write((short)1);
        w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8); w.Write("data"u8); w.Write(800);
        w.Write(Enumerable.Repeat((byte)128, 800).ToArray());
        return ms.ToArray();
    }

    /// <summary>A one-colour RGB PNG, the colour taken from the seed.</summary>
    static byte[] Png(int width, int height, string seed)
    {
        var colour = SHA256.HashData(Encoding.UTF8.GetBytes(seed));
        var raw = new byte[height * (1 + width * 3)];
        for (var y = 0; y < height; y++)
            for (var x = 0; x < width; x++)
                Array.Copy(colour, 0, raw, y * (1 + width * 3) + 1 + x * 3, 3);
        var ms = new MemoryStream();
        ms.Write([0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A]);
        void Chunk(string type, byte[] data)
        {
            var typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            ms.Write(BigEndian((uint)data.Length));
            ms.Write(typed);
            ms.Write(BigEndian(Crc32(typed)));
        }
        Chunk("IHDR", [.. BigEndian((uint)width), .. BigEndian((uint)height), 8, 2, 0, 0, 0]);
        using (var z = new MemoryStream())
        {
            using (var zs = new ZLibStream(z, CompressionLevel.SmallestSize, true)) zs.Write(raw);
            Chunk("IDAT", z.ToArray());
        }
        Chunk("IEND", []);
        return ms.ToArray();
    }

    static byte[] BigEndian(uint v) => [(byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v];

    static uint Crc32(byte[] data)
    {
        var crc = 0xFFFFFFFFu;
        foreach (var b in data)
        {
            crc ^= b;
            for (var k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
        }
        return ~crc;
    }
}
