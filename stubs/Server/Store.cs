// Stand-in for the NorroLix servers: what the local server keeps (tokens, the signed-in user, each
// user's EULA acceptance, locations and uploaded results), in memory and, with --data FILE, in a
// JSON file rewritten after each change.
namespace NorroLix.Server
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text.Json;
    using System.Text.Json.Nodes;

    public class Store
    {
        public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            WriteIndented = true,
        };

        private readonly string _file;

        public int NextResultId { get; set; } = 1;
        /// <summary>
        /// The user of the last password grant. The app sends no Authorization header on some
        /// calls (the user profile download runs before its session holds the token), so those
        /// calls are taken as coming from the user signed in on the device.
        /// </summary>
        public string SignedInUser { get; set; }
        public Dictionary<string, Token> AccessTokens { get; set; } = new Dictionary<string, Token>();
        public Dictionary<string, Token> RefreshTokens { get; set; } = new Dictionary<string, Token>();
        public Dictionary<string, UserData> Users { get; set; } = new Dictionary<string, UserData>();

        public Store()
        {
        }

        private Store(string file)
        {
            _file = file;
        }

        /// <summary>Loads the kept data from the file, if any, and adds each configured user not yet kept.</summary>
        public static Store Open(Settings settings)
        {
            var store = new Store(settings.DataFile);
            if (settings.DataFile != null && File.Exists(settings.DataFile))
            {
                var kept = JsonSerializer.Deserialize<Store>(File.ReadAllText(settings.DataFile), JsonOptions);
                store.NextResultId = kept.NextResultId;
                store.SignedInUser = kept.SignedInUser;
                store.AccessTokens = kept.AccessTokens;
                store.RefreshTokens = kept.RefreshTokens;
                store.Users = kept.Users;
            }

            foreach (var user in settings.Users)
            {
                if (!store.Users.ContainsKey(user.Name))
                {
                    store.Users[user.Name] = new UserData { Locations = new List<JsonObject>(user.Locations) };
                }
            }

            store.Save();
            return store;
        }

        public UserData Data(string principal)
        {
            if (!Users.TryGetValue(principal, out var data))
            {
                data = Users[principal] = new UserData();
            }

            return data;
        }

        /// <summary>Issues an access token (and a refresh token when asked) for the principal.</summary>
        public (string Access, string Refresh) Issue(string principal, string clientId, int lifetimeSeconds, bool withRefresh)
        {
            var access = NewToken();
            AccessTokens[access] = new Token { Principal = principal, ClientId = clientId, Expires = DateTime.UtcNow.AddSeconds(lifetimeSeconds) };
            string refresh = null;
            if (withRefresh)
            {
                refresh = NewToken();
                RefreshTokens[refresh] = new Token { Principal = principal, ClientId = clientId };
            }

            return (access, refresh);
        }

        public void Save()
        {
            if (_file != null)
            {
                File.WriteAllText(_file, JsonSerializer.Serialize(this, JsonOptions));
            }
        }

        private static string NewToken()
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
        }
    }

    public class Token
    {
        public string Principal { get; set; }
        public string ClientId { get; set; }
        public DateTime Expires { get; set; }
    }

    public class UserData
    {
        /// <summary>The EULA version (valid_from) the user last accepted.</summary>
        public string EulaAccepted { get; set; }
        public List<JsonObject> Locations { get; set; } = new List<JsonObject>();
        public List<StoredResult> Results { get; set; } = new List<StoredResult>();
    }

    public class StoredResult
    {
        public int Id { get; set; }
        public string UniqueId { get; set; }
        public DateTime Received { get; set; }
        public JsonObject Dto { get; set; }
    }
}
