// Stand-in for Cyneno's REST server, which can't be had: users, tokens, quotes, examples, one-tap goal sets and
// each user's items, tags and day records, kept in memory while it runs. Every call is a POST.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Cyneno.Server
{
    public class CynenoServer
    {
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss";

        private static readonly JsonSerializerOptions DataOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

        private readonly object _lock = new object();
        private readonly List<User> _users = new List<User>();
        private readonly ConcurrentDictionary<string, User> _tokens = new ConcurrentDictionary<string, User>();
        private readonly Dictionary<string, string> _categories = new Dictionary<string, string>();
        private readonly List<Item> _items = new List<Item>();
        private readonly List<ItemTag> _tags = new List<ItemTag>();
        private readonly List<ItemHistory> _histories = new List<ItemHistory>();
        private int _nextId = 100;

        public string ClientId { get; }
        public string ClientSecret { get; }
        public List<Quote> Quotes { get; }
        public List<Example> Examples { get; }
        public List<Item> Samples { get; }
        public List<SampleTag> SampleTags { get; }

        public CynenoServer(string clientId, string clientSecret, string dataFolder)
        {
            ClientId = clientId;
            ClientSecret = clientSecret;
            Quotes = Load<List<Quote>>(dataFolder, "quotes.json");
            Examples = Load<List<Example>>(dataFolder, "examples.json");
            Samples = Load<List<Item>>(dataFolder, "samples.json");
            SampleTags = Load<List<SampleTag>>(dataFolder, "sampletags.json");
        }

        private static T Load<T>(string folder, string file) =>
            JsonSerializer.Deserialize<T>(File.ReadAllText(Path.Combine(folder, file)), DataOptions);

        /// <summary>
        /// Builds the web app with the server's routes; `--clientid` and `--clientsecret` set the client's
        /// credentials, which default to the app's own.
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            var app = builder.Build();
            var server = new CynenoServer(
                app.Configuration["clientid"] ?? "cyneno-app",
                app.Configuration["clientsecret"] ?? "cyneno-app-secret",
                Path.Combine(AppContext.BaseDirectory, "Data"));
            server.Map(app);
            return app;
        }

        private string NewId() => Interlocked.Increment(ref _nextId).ToString();

        private static string Now() => DateTime.UtcNow.ToString(DateFormat);

        public void Map(WebApplication app)
        {
            app.MapPost("/user/insert", (HttpRequest request, User sent) =>
            {
                if (!HasClientHeaders(request)) return Results.Unauthorized();
                lock (_lock)
                {
                    var user = _users.FirstOrDefault(u => u.Type == sent.Type && u.Ssoid == sent.Ssoid);
                    if (user == null)
                    {
                        user = new User { Id = NewId(), Type = sent.Type, Ssoid = sent.Ssoid, Dateregistered = Now() };
                        _users.Add(user);
                    }
                    user.Email = sent.Email;
                    user.Name = sent.Name;
                    user.Dateupdated = Now();
                    return Results.Ok(user);
                }
            });

            app.MapPost("/token", async (HttpRequest request) =>
            {
                string expected = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(ClientId + ":" + ClientSecret));
                if (request.Headers.Authorization.ToString() != expected)
                    return Results.Json(new { error = "invalid_client" }, statusCode: 401);
                var form = await request.ReadFormAsync();
                User user;
                lock (_lock)
                {
                    user = _users.FirstOrDefault(u => u.Id == form["username"] && u.Ssoid == form["password"]);
                }
                if (form["grant_type"] != "password" || user == null)
                    return Results.Json(new { error = "invalid_grant" }, statusCode: 400);
                string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
                _tokens[token] = user;
                return Results.Ok(new { access_token = token, token_type = "Bearer", expires_in = 31536000, scope = "user", usertype = user.Type, userid = user.Id });
            });

            Signed(app, "/quote/select", (user, request) =>
                Results.Ok(Quotes.FirstOrDefault(q => q.Priority == DaysSince(user.Dateregistered)) ?? Quotes[0]));
            Signed(app, "/quote/multiselect", (user, request) => Results.Ok(Quotes));
            Signed(app, "/example/select", (user, request) =>
                Results.Ok(Examples.Where(e => e.Type == request.Headers["type"] && e.Tag == request.Headers["tag"])));

            app.MapPost("/sample/select", (HttpRequest request) => HasClientHeaders(request) ? Results.Ok(Samples) : Results.Unauthorized());
            app.MapPost("/sample/tag/select", (HttpRequest request) => HasClientHeaders(request) ? Results.Ok(SampleTags) : Results.Unauthorized());

            Signed(app, "/item/select", (user, request) => Results.Ok(Owned(_items, user)));
            Signed(app, "/itemtag/select", (user, request) => Results.Ok(Owned(_tags, user)));
            Signed(app, "/itemhistory/select", (user, request) => Results.Ok(Owned(_histories, user)));

            SignedUpsert<Item>(app, "/item/insertorupdate", _items, item =>
            {
                item.Dateupdated = Now();
                item.Dateregistered ??= item.Dateupdated;
            });
            SignedUpsert<ItemTag>(app, "/itemtag/insertorupdate", _tags, tag =>
            {
                // A link without a category id is filed under its description, made on first use.
                if (tag.Idtag == null && tag.Description != null)
                {
                    if (!_categories.TryGetValue(tag.Description, out var idtag))
                    {
                        idtag = _categories[tag.Description] = NewId();
                    }
                    tag.Idtag = idtag;
                }
            });
            SignedUpsert<ItemHistory>(app, "/itemhistory/insertorupdate", _histories, history => { });
        }

        private bool HasClientHeaders(HttpRequest request) =>
            request.Headers["clientid"] == ClientId && request.Headers["clientsecret"] == ClientSecret;

        private static int DaysSince(string date) => Math.Max(0, (DateTime.UtcNow - DateTime.Parse(date)).Days);

        private List<T> Owned<T>(List<T> records, User user) where T : Record
        {
            lock (_lock)
            {
                return records.Where(r => r.Idowner == user.Id).ToList();
            }
        }

        private User FindUser(HttpRequest request)
        {
            string header = request.Headers.Authorization.ToString();
            if (!header.StartsWith("Bearer ")) return null;
            _tokens.TryGetValue(header.Substring("Bearer ".Length), out var user);
            return user;
        }

        private void Signed(WebApplication app, string route, Func<User, HttpRequest, IResult> handler)
        {
            app.MapPost(route, (HttpRequest request) =>
            {
                var user = FindUser(request);
                return user == null ? Results.Unauthorized() : handler(user, request);
            });
        }

        /// <summary>
        /// A record without an id is inserted with a new one; with an id, the user's record of that id is
        /// replaced. The saved record is the reply.
        /// </summary>
        private void SignedUpsert<T>(WebApplication app, string route, List<T> records, Action<T> prepare) where T : Record
        {
            app.MapPost(route, async (HttpRequest request) =>
            {
                var user = FindUser(request);
                if (user == null) return Results.Unauthorized();
                var record = await JsonSerializer.DeserializeAsync<T>(request.Body, DataOptions);
                lock (_lock)
                {
                    record.Idowner = user.Id;
                    int index = record.Id == null ? -1 : records.FindIndex(r => r.Id == record.Id && r.Idowner == user.Id);
                    if (index < 0)
                    {
                        record.Id = NewId();
                    }
                    prepare(record);
                    if (index < 0) records.Add(record); else records[index] = record;
                }
                return Results.Ok(record);
            });
        }
    }
}
