// Stand-in for the NorroLix servers: what the local server is seeded with (users, clients, EULA,
// builds), read from server.json and overridden by command-line arguments.
namespace NorroLix.Server
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text.Json;
    using System.Text.Json.Nodes;

    public class Settings
    {
        public int Port { get; set; } = 5080;
        public string DataFile { get; set; }
        public int TokenLifetimeSeconds { get; set; } = 3600;
        /// <summary>Seconds an uploaded result stays "processing" before its data is ready.</summary>
        public int ProcessingSeconds { get; set; } = 2;
        /// <summary>The app id the compatibility check knows; empty knows every app.</summary>
        public string AppId { get; set; } = string.Empty;
        public int MinimumBuild { get; set; }
        public int LatestBuild { get; set; }
        /// <summary>When not empty, only these phone models ("make model") are supported.</summary>
        public List<string> SupportedPhoneModels { get; set; } = new List<string>();
        public List<string> UnsupportedPhoneModels { get; set; } = new List<string>();
        public EulaSettings Eula { get; set; } = new EulaSettings();
        public List<ClientSettings> Clients { get; set; } = new List<ClientSettings>();
        public List<UserSettings> Users { get; set; } = new List<UserSettings>();

        /// <summary>
        /// Reads the config file (--config FILE, else server.json beside the program), then applies
        /// the arguments: --port N, --data FILE, --token-lifetime S, --processing-seconds S,
        /// --app-id ID, --min-build N, --latest-build N, --eula-valid-from DATE,
        /// --user NAME:PASSWORD[:TYPE] and --client ID:SECRET (each may be repeated).
        /// </summary>
        public static Settings Load(string[] args)
        {
            var options = new List<KeyValuePair<string, string>>();
            for (int i = 0; i < args.Length; i++)
            {
                if (!args[i].StartsWith("--") || i + 1 >= args.Length)
                {
                    throw new ArgumentException("Expected --name value, got: " + args[i]);
                }

                options.Add(new KeyValuePair<string, string>(args[i].Substring(2), args[++i]));
            }

            var configFile = options.LastOrDefault(o => o.Key == "config").Value
                             ?? Path.Combine(AppContext.BaseDirectory, "server.json");
            var settings = JsonSerializer.Deserialize<Settings>(File.ReadAllText(configFile), Store.JsonOptions);

            foreach (var option in options)
            {
                var value = option.Value;
                switch (option.Key)
                {
                    case "config":
                        break;
                    case "port":
                        settings.Port = int.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    case "data":
                        settings.DataFile = value;
                        break;
                    case "token-lifetime":
                        settings.TokenLifetimeSeconds = int.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    case "processing-seconds":
                        settings.ProcessingSeconds = int.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    case "app-id":
                        settings.AppId = value;
                        break;
                    case "min-build":
                        settings.MinimumBuild = int.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    case "latest-build":
                        settings.LatestBuild = int.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    case "eula-valid-from":
                        settings.Eula.ValidFrom = value;
                        break;
                    case "user":
                        var user = value.Split(':');
                        settings.Users.RemoveAll(u => u.Name == user[0]);
                        settings.Users.Add(new UserSettings
                        {
                            Name = user[0],
                            Password = user[1],
                            UserType = user.Length > 2 ? user[2] : "OPERATOR",
                            Profile = new JsonObject { ["User_GivenName"] = user[0] },
                        });
                        break;
                    case "client":
                        var client = value.Split(':');
                        settings.Clients.RemoveAll(c => c.Id == client[0]);
                        settings.Clients.Add(new ClientSettings { Id = client[0], Secret = client[1] });
                        break;
                    default:
                        throw new ArgumentException("Unknown argument: --" + option.Key);
                }
            }

            return settings;
        }
    }

    public class EulaSettings
    {
        /// <summary>The version of the EULA: the date from which it is valid.</summary>
        public string ValidFrom { get; set; } = "2020-01-01T00:00:00";
        /// <summary>The EULA document (HTML) per two-letter locale.</summary>
        public Dictionary<string, string> Documents { get; set; } = new Dictionary<string, string>();
    }

    public class ClientSettings
    {
        public string Id { get; set; }
        public string Secret { get; set; }
    }

    public class UserSettings
    {
        public string Name { get; set; }
        public string Password { get; set; }
        /// <summary>"OPERATOR", "QC_USER" or "NONE", as the user profile download reads it.</summary>
        public string UserType { get; set; } = "OPERATOR";
        public JsonObject Profile { get; set; } = new JsonObject();
        /// <summary>The user's locations before any is added.</summary>
        public List<JsonObject> Locations { get; set; } = new List<JsonObject>();
    }
}
