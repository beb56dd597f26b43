// Stand-in for the NorroLix servers (the API server and the hub), which are not to be had: one local
// HTTP service on 127.0.0.1 for every call the app makes through SOLTENOR.Plugin.RemoteStorage RemoteStorage: the token
// endpoint (SOLTENOR.Plugin.Authentication.Remote), the EULA and its acceptance (SOLTENOR.Plugin.Eula), locations (SOLTENOR.Plugin.Locations), app compatibility (SOLTENOR.Plugin.AppCompatibility), the
// user profile download (SOLTENOR.Plugin.UserTypeManager), the results upload (SOLTENOR.Plugin.RemoteStorage) and the result data link (SOLTENOR.Plugin.ResultDetail.NorroLix). It answers
// from what it is sent and what it keeps (see Store); it is seeded from server.json and arguments.
// Start: dotnet run --project stubs/Server -- --port 5080 [--data FILE]
namespace NorroLix.Server
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Net.Http.Headers;
    using System.Text;
    using System.Text.Json;
    using System.Text.Json.Nodes;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Builder;
    using Microsoft.AspNetCore.Hosting;
    using Microsoft.AspNetCore.Http;
    using Microsoft.Extensions.DependencyInjection;

    public static class Program
    {
        private static readonly object Lock = new object();
        private static Settings _settings;
        private static Store _store;

        public static void Main(string[] args)
        {
            Create(args).Run();
        }

        /// <summary>The service, built from the arguments and ready to run.</summary>
        public static WebApplication Create(string[] args)
        {
            _settings = Settings.Load(args);
            _store = Store.Open(_settings);

            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls($"http://127.0.0.1:{_settings.Port}");
            // The app reads the names as written (UserData, Locale, access_token...), not camelCased.
            builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNamingPolicy = null);
            var app = builder.Build();

            // Any call but the token endpoint that carries a bad or expired token gets 401.
            app.Use(async (context, next) =>
            {
                if (!context.Request.Path.StartsWithSegments("/oauth/token")
                    && context.Request.Headers.ContainsKey("Authorization")
                    && Principal(context.Request) == null)
                {
                    context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                    context.Response.Headers.WWWAuthenticate = "Bearer error=\"invalid_token\"";
                    await context.Response.WriteAsJsonAsync(new { error = "invalid_token" });
                    return;
                }

                await next();
            });

            app.MapPost("/oauth/token", TokenGrant);
            app.MapGet("/eula", Eula);
            app.MapGet("/eula/document/{locale}", EulaDocument);
            app.MapPost("/eula/accept", AcceptEula);
            app.MapGet("/locations", Locations);
            app.MapPost("/locations", AddLocation);
            app.MapGet("/hub/app-compatibility", AppCompatibility);
            app.MapGet("/user/profile", UserProfile);
            app.MapPost("/Result/New", UploadResults);
            app.MapGet("/results/{id:int}", Result);
            app.MapGet("/norrolix_data/{id:int}", ResultData);
            return app;
        }

        /// <summary>
        /// The principal of the request: the user or client of a valid Bearer token, the user of
        /// valid Basic credentials, or with no Authorization header the user signed in last;
        /// null when none applies.
        /// </summary>
        private static string Principal(HttpRequest request)
        {
            lock (Lock)
            {
                string header = request.Headers.Authorization;
                if (string.IsNullOrEmpty(header))
                {
                    return _store.SignedInUser;
                }

                if (!AuthenticationHeaderValue.TryParse(header, out var auth) || auth.Parameter == null)
                {
                    return null;
                }

                if (auth.Scheme.Equals("Bearer", StringComparison.OrdinalIgnoreCase))
                {
                    return _store.AccessTokens.TryGetValue(auth.Parameter, out var token) && token.Expires > DateTime.UtcNow
                        ? token.Principal
                        : null;
                }

                if (auth.Scheme.Equals("Basic", StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        var pair = Encoding.UTF8.GetString(Convert.FromBase64String(auth.Parameter)).Split(':', 2);
                        return pair.Length == 2 && _settings.Users.Any(u => u.Name == pair[0] && u.Password == pair[1]) ? pair[0] : null;
                    }
                    catch (FormatException)
                    {
                        return null;
                    }
                }

                return null;
            }
        }

        private static IResult Error(int status, string error)
        {
            return Results.Json(new { error }, statusCode: status);
        }

        private static string BaseUrl(HttpRequest request)
        {
            return $"{request.Scheme}://{request.Host}{request.PathBase}/";
        }

        /// <summary>OAuth token endpoint: password, refresh_token and client_credentials grants.</summary>
        private static async Task<IResult> TokenGrant(HttpRequest request)
        {
            if (!request.HasFormContentType)
            {
                return Error(400, "invalid_request");
            }

            var form = await request.ReadFormAsync();
            string grant = form["grant_type"], clientId = form["client_id"], secret = form["client_secret"];
            if (string.IsNullOrEmpty(grant) || string.IsNullOrEmpty(clientId))
            {
                return Error(400, "invalid_request");
            }

            if (!_settings.Clients.Any(c => c.Id == clientId && c.Secret == secret))
            {
                return Error(401, "invalid_client");
            }

            lock (Lock)
            {
                string principal;
                bool withRefresh = true;
                switch (grant)
                {
                    case "password":
                        string username = form["username"], password = form["password"];
                        if (!_settings.Users.Any(u => u.Name == username && u.Password == password))
                        {
                            return Error(401, "invalid_grant");
                        }

                        principal = username;
                        _store.SignedInUser = username;
                        break;
                    case "refresh_token":
                        string refresh = form["refresh_token"];
                        if (string.IsNullOrEmpty(refresh) || !_store.RefreshTokens.TryGetValue(refresh, out var old) || old.ClientId != clientId)
                        {
                            return Error(401, "invalid_grant");
                        }

                        // Each refresh token is used once; the reply carries its successor.
                        _store.RefreshTokens.Remove(refresh);
                        principal = old.Principal;
                        break;
                    case "client_credentials":
                        principal = "client:" + clientId;
                        withRefresh = false;
                        break;
                    default:
                        return Error(400, "unsupported_grant_type");
                }

                var issued = _store.Issue(principal, clientId, _settings.TokenLifetimeSeconds, withRefresh);
                _store.Save();
                var reply = new Dictionary<string, object>
                {
                    ["access_token"] = issued.Access,
                    ["token_type"] = "Bearer",
                    ["expires_in"] = _settings.TokenLifetimeSeconds,
                };
                if (issued.Refresh != null)
                {
                    reply["refresh_token"] = issued.Refresh;
                }

                return Results.Json(reply);
            }
        }

        /// <summary>The current EULA: its version and a document link per locale.</summary>
        private static IResult Eula(HttpRequest request)
        {
            var urls = _settings.Eula.Documents.Keys
                .Select(locale => new { Locale = locale, Url = BaseUrl(request) + "eula/document/" + locale })
                .ToList();
            return Results.Json(new { valid_from = _settings.Eula.ValidFrom, urls });
        }

        private static IResult EulaDocument(string locale)
        {
            return _settings.Eula.Documents.TryGetValue(locale, out var html)
                ? Results.Content(html, "text/html; charset=utf-8")
                : Results.NotFound();
        }

        /// <summary>Records the user's acceptance (or refusal) of the current EULA: {"EulaAccepted":"True"}.</summary>
        private static async Task<IResult> AcceptEula(HttpRequest request)
        {
            var principal = Principal(request);
            if (principal == null)
            {
                return Error(401, "not signed in");
            }

            var body = await ReadObject(request);
            if (body == null || !bool.TryParse(Field(body, "EulaAccepted")?.ToString(), out var accepted))
            {
                return Error(400, "EulaAccepted expected");
            }

            lock (Lock)
            {
                var data = _store.Data(principal);
                data.EulaAccepted = accepted ? _settings.Eula.ValidFrom : null;
                _store.Save();
                return Results.Json(new { EulaAccepted = accepted.ToString(), valid_from = data.EulaAccepted });
            }
        }

        private static IResult Locations(HttpRequest request)
        {
            var principal = Principal(request);
            if (principal == null)
            {
                return Error(401, "not signed in");
            }

            lock (Lock)
            {
                return Results.Json(new { locations = _store.Data(principal).Locations });
            }
        }

        /// <summary>Adds a location to the user's list and answers it as a one-item array.</summary>
        private static async Task<IResult> AddLocation(HttpRequest request)
        {
            var principal = Principal(request);
            if (principal == null)
            {
                return Error(401, "not signed in");
            }

            var location = await ReadObject(request);
            if (location == null || string.IsNullOrWhiteSpace(Field(location, "Name")?.ToString()))
            {
                return Error(400, "location Name expected");
            }

            lock (Lock)
            {
                _store.Data(principal).Locations.Add(location);
                _store.Save();
                return Results.Json(new[] { location });
            }
        }

        /// <summary>
        /// Compares the app and build sent with the configured app id and minimum/latest builds,
        /// and the phone model with the configured supported/unsupported models.
        /// </summary>
        private static IResult AppCompatibility(string app, string app_version, string os, string os_version, string phone_model)
        {
            if (!int.TryParse(app_version, NumberStyles.Integer, CultureInfo.InvariantCulture, out var build))
            {
                return Error(400, "app_version must be a build number");
            }

            if (!string.IsNullOrEmpty(_settings.AppId) && app != _settings.AppId)
            {
                return Results.Json(new { count = 0, results = new object[0] });
            }

            bool phoneSupported = _settings.SupportedPhoneModels.Count > 0
                ? _settings.SupportedPhoneModels.Contains(phone_model, StringComparer.OrdinalIgnoreCase)
                : !_settings.UnsupportedPhoneModels.Contains(phone_model, StringComparer.OrdinalIgnoreCase);
            var result = new
            {
                app = new
                {
                    latest_version = _settings.LatestBuild,
                    minimum_supported_version = _settings.MinimumBuild,
                    supported = build >= _settings.MinimumBuild,
                },
                phone = new { supported = phoneSupported },
            };
            return Results.Json(new { count = 1, results = new[] { result } });
        }

        /// <summary>The user's type, profile, EULA state, builds and sites.</summary>
        private static IResult UserProfile(HttpRequest request)
        {
            var principal = Principal(request);
            var user = _settings.Users.FirstOrDefault(u => u.Name == principal);
            if (principal == null)
            {
                // Nobody signed in (the app checks its version status as it comes to the foreground): the builds only.
                return Results.Json(new { UserData = new { EulaAccepted = false, _settings.MinimumBuild, _settings.LatestBuild } });
            }

            if (user == null)
            {
                return Error(403, "no user profile");
            }

            lock (Lock)
            {
                var data = _store.Data(principal);
                var sites = data.Locations
                    .Select((location, index) => new { ID = (index + 1).ToString(CultureInfo.InvariantCulture), Name = Field(location, "Name")?.ToString() })
                    .ToList();
                return Results.Json(new
                {
                    UserData = new
                    {
                        user.UserType,
                        EulaAccepted = data.EulaAccepted == _settings.Eula.ValidFrom,
                        AvailableSites = sites,
                        _settings.MinimumBuild,
                        _settings.LatestBuild,
                        UserProfile = user.Profile,
                    },
                });
            }
        }

        /// <summary>
        /// Keeps each result of {"results":[DTO]} for the user (a result sent again under the same
        /// UniqueId replaces the earlier one) and answers each result's links.
        /// </summary>
        private static async Task<IResult> UploadResults(HttpRequest request)
        {
            var principal = Principal(request);
            if (principal == null)
            {
                return Error(401, "not signed in");
            }

            var package = await ReadObject(request);
            if (!(Field(package, "results") is JsonArray results) || results.Any(r => !(r is JsonObject)))
            {
                return Error(400, "{\"results\":[...]} expected");
            }

            lock (Lock)
            {
                var data = _store.Data(principal);
                var links = new List<object>();
                foreach (JsonObject dto in results.ToList())
                {
                    results.Remove(dto);
                    var uniqueId = Field(dto, "UniqueId")?.ToString();
                    var stored = uniqueId == null ? null : data.Results.FirstOrDefault(r => r.UniqueId == uniqueId);
                    if (stored == null)
                    {
                        stored = new StoredResult { Id = _store.NextResultId++, UniqueId = uniqueId };
                        data.Results.Add(stored);
                    }

                    stored.Received = DateTime.UtcNow;
                    stored.Dto = dto;
                    links.Add(new
                    {
                        id = stored.Id,
                        links = new
                        {
                            norrolix_data = $"norrolix_data/{stored.Id}/",
                            self = $"{BaseUrl(request)}results/{stored.Id}/",
                        },
                    });
                }

                _store.Save();
                return Results.Json(new { results = links }, statusCode: StatusCodes.Status201Created);
            }
        }

        private static IResult Result(HttpRequest request, int id)
        {
            if (Principal(request) == null)
            {
                return Error(401, "not signed in");
            }

            var stored = Find(request, id);
            return stored == null ? Results.NotFound() : Results.Json(stored.Dto);
        }

        /// <summary>
        /// The answers for an uploaded result: "processing" until ProcessingSeconds have passed
        /// since its upload, then one entry per questionnaire parameter the result carries
        /// (T/C ratios of its lines and the control score), or "error" when it carries none.
        /// </summary>
        private static IResult ResultData(HttpRequest request, int id)
        {
            if (Principal(request) == null)
            {
                return Error(401, "not signed in");
            }

            var stored = Find(request, id);
            if (stored == null)
            {
                return Results.NotFound();
            }

            if (DateTime.UtcNow < stored.Received.AddSeconds(_settings.ProcessingSeconds))
            {
                return Results.Json(new { status = "processing", result_id = id });
            }

            var parameters = Field(Field(stored.Dto, "QuestionnaireData") as JsonObject, "parameters") as JsonObject;
            var data = new List<object>();
            foreach (var parameter in parameters ?? new JsonObject())
            {
                var text = parameter.Value?.ToString();
                if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value)
                    && !double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
                {
                    return Results.Json(new { status = "error", result_id = id });
                }

                var kind = parameter.Key == "control" ? "control line score" : "T/C ratio";
                data.Add(new
                {
                    title = parameter.Key,
                    summary = $"{parameter.Key}: {kind} {value.ToString("0.###", CultureInfo.InvariantCulture)}",
                    content = $"The {kind} measured for {parameter.Key} on this test is {value.ToString("0.###", CultureInfo.InvariantCulture)}.",
                    parameter = value * 100,
                });
            }

            return data.Count == 0
                ? Results.Json(new { status = "error", result_id = id })
                : Results.Json(new { status = "ready", result_id = id, data });
        }

        private static StoredResult Find(HttpRequest request, int id)
        {
            var principal = Principal(request);
            lock (Lock)
            {
                return _store.Data(principal).Results.FirstOrDefault(r => r.Id == id);
            }
        }

        private static async Task<JsonObject> ReadObject(HttpRequest request)
        {
            try
            {
                return JsonNode.Parse(await new System.IO.StreamReader(request.Body).ReadToEndAsync()) as JsonObject;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>A member of a JSON object by name, whatever its case (the app's DTO names vary).</summary>
        private static JsonNode Field(JsonObject json, string name)
        {
            return json?.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value;
        }
    }
}
