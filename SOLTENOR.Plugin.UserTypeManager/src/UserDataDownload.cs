/*
 * Fetches the signed-in user's data from a configured REST endpoint and copies it into the shared
 * IUserTypeManager and the local location store. RunTask builds the URL from resources,
 * deserializes the JSON into the internal UserData classes, then writes the profile, EULA flag,
 * build limits, user type and any new sites. Build limits have a general value and per-platform
 * values, resolved for the running platform. It returns true when the work finished or was not
 * needed, and false when no endpoint is configured or any step threw.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;

namespace SOLTENOR.Plugin.UserTypeManager
{
    /// <summary>
    /// User data download.
    /// </summary>
    public class UserDataDownload : IUserDataDownload, INetworkTask
    {
        /// <summary>
        /// Resolved once in the constructor, so the framework must have registered these services
        /// before this task is created.
        /// </summary>
        IResourceProxy resource;
        IRemoteStorage remote;
        IGenericLocalStorage<BaseLocation> locations;
        IUserTypeManager userTypeManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="SOLTENOR.Plugin.UserTypeManager.UserDataDownload"/> class.
        /// </summary>
        public UserDataDownload()
        {
            resource = Soltenor.ResolveFirst<IResourceProxy>();
            remote = Soltenor.ResolveFirst<IRemoteStorage>();
            locations = Soltenor.ResolveFirst<IGenericLocalStorage<BaseLocation>>();
            userTypeManager = Soltenor.ResolveFirst<IUserTypeManager>();
        }

        /// <summary>
        /// Runs the task
        /// </summary>
        /// <returns>The task</returns>
        public async Task<bool> RunTask()
        {
            // In a wrapper session nothing is downloaded and the manager keeps its current values,
            // yet the task reports success.
            if (Soltenor.Resolve<IThirdPartyWrapperHelperService>().IsWrapperSession)
            {
                return true;
            }

            try
            {
            
                // Returns an empty string when the resource is missing, so the URL can be just the
                // endpoint.
                string apiBase = resource.GetResource<string>("API-Base", string.Empty);

                string downloadURLExtension = resource.GetResource<string>("UserProfile-Endpoint", string.Empty);
                // An empty endpoint skips the task even if an override URL is set, because the
                // override is only read after this check.
                if (downloadURLExtension.Equals(string.Empty))
                {
                    Soltenor.Resolve<ILoggerService>().Print(GetType() + " - Task Skipped. No endpoint defined.");
                    return false;
                }

                string downloadURL = apiBase + downloadURLExtension;

                // The override replaces the whole URL rather than being appended to the API base.
                string overrideAPIEndPoint = resource.GetResource<string>("UserDataDownloadAPIOverride", string.Empty);
                if (!string.IsNullOrWhiteSpace(overrideAPIEndPoint))
                {
                    downloadURL = overrideAPIEndPoint;
                    Soltenor.Resolve<ILoggerService>().Print(GetType() + " - API OVERRIDE DETECTED");
                }

                string responseMsg = await remote.ReadString(downloadURL);

                // A response without "UserData" leaves data.UserData null, so the next line throws
                // and the catch returns false.
                UserDataContainer data = JsonConvert.DeserializeObject<UserDataContainer>(responseMsg);

                if (data.UserData.UserProfile != null) 
                {
                    // A missing profile keeps the previous one, because the manager's setter reads
                    // User_GivenName and would fail on null.
                    userTypeManager.UserProfile = data.UserData.UserProfile;
                }
                    
                userTypeManager.EulaAccepted = data.UserData.EulaAccepted;

                int minimumBuild = data.UserData.MinimumBuild;
                int latestBuild = data.UserData.LatestBuild;

                switch (Device.RuntimePlatform)
                {
                    case Device.Android :
                        // A platform value of 0, as when the field is absent from the JSON, falls
                        // back to the general value; e.g. MinimumBuild 100 with
                        // MinimumBuild_ANDROID 120 gives 120 on Android, and with 0 gives 100.
                        if (data.UserData.MinimumBuildAndroid != 0)
                        {
                            minimumBuild = data.UserData.MinimumBuildAndroid;
                            
                        }
                        if (data.UserData.LatestBuildAndroid != 0)
                        {
                            latestBuild = data.UserData.LatestBuildAndroid;
                            
                        }
                        break;
                    case Device.iOS :
                        
                        if (data.UserData.MinimumBuildiOS != 0)
                        {
                            minimumBuild = data.UserData.MinimumBuildiOS;
                        }

                        if (data.UserData.LatestBuildiOS != 0)
                        {
                            latestBuild = data.UserData.LatestBuildiOS;
                        }

                        break;
                };

                // Zero or negative limits become -1, which the manager's AppCompatible treats as
                // unset and answers true.
                if (latestBuild <= 0)
                {
                    latestBuild = -1;
                }

                if (minimumBuild <= 0)
                {
                    minimumBuild = -1;
                }

                userTypeManager.MinimumBuild = minimumBuild;

                userTypeManager.LatestBuild = latestBuild;

                switch (data.UserData.UserType)
                {
                    // The server sends "QC_USER" for supervisors; null or any unknown string ends
                    // as NONE.
                    case "OPERATOR" : 

                        userTypeManager.UserType = UserType.OPERATOR;
                        break;

                    case "QC_USER" : 

                        userTypeManager.UserType = UserType.SUPERVISOR;
                        break;

                    case "NONE" :
                        userTypeManager.UserType = UserType.NONE;
                        break;

                    default :
                        userTypeManager.UserType = UserType.NONE;
                        break;

                }

                if (data.UserData.AvailableSites != null)
                {
                    
                    foreach (AvailableSite site in data.UserData.AvailableSites)
                    {

                        BaseLocation location = new BaseLocation()
                        {
                            Name = site.SiteName
                        };

                        // The parameter keeps the site name out of the SQL text; the table name
                        // comes from the type name.
                        string loc_query = "SELECT COUNT(*) FROM " + typeof(BaseLocation).Name + " WHERE Name = ? ";

                        int count = await locations.ExecuteScalarAsync<int>(loc_query, new object[] { site.SiteName });

                        // Sites are handled in order and each save is awaited, so a name repeated
                        // in the list is saved only once.
                        if(count == 0)
                        {
                            await locations.SaveAsync(location);
                        }

                    }

                }

                return true;

            }
            catch (Exception)
            {
                // Values already written to the manager before the failure stay in place.
                return false;
            }
        }
    }

    /// <summary>
    /// Matches the top-level JSON object, whose only mapped member is "UserData".
    /// </summary>
    internal class UserDataContainer
    {
        [JsonProperty("UserData")]
        public UserDataObject UserData { get; set; }
    }

    internal class UserDataObject
    {
        [JsonProperty("UserType")]
        public string UserType { get; set; }

        [JsonProperty("EulaAccepted")]
        public bool EulaAccepted { get; set; }

        [JsonProperty("AvailableSites")]
        public List<AvailableSite> AvailableSites { get; set; }

        [JsonProperty("MinimumBuild")]
        public int MinimumBuild { get; set; }

        /// <summary>
        /// Unsent platform fields deserialize to 0, which RunTask reads as use the general value.
        /// </summary>
        [JsonProperty("MinimumBuild_IOS")]
        public int MinimumBuildiOS { get; set; }

        [JsonProperty("MinimumBuild_ANDROID")]
        public int MinimumBuildAndroid { get; set; }

        [JsonProperty("LatestBuild")]
        public int LatestBuild { get; set; }

        [JsonProperty("LatestBuild_IOS")]
        public int LatestBuildiOS { get; set; }

        [JsonProperty("LatestBuild_ANDROID")]
        public int LatestBuildAndroid { get; set; }

        [JsonProperty("UserProfile")]
        public UserProfile UserProfile { get; set; }
    }

    internal class AvailableSite
    {
        [JsonProperty("ID")]
        public string ID { get; set; }

        /// <summary>
        /// The JSON "Name" field feeds SiteName, the only site value stored as a location; ID is
        /// not used by RunTask.
        /// </summary>
        [JsonProperty("Name")]
        public string SiteName { get; set; }
    }
}
