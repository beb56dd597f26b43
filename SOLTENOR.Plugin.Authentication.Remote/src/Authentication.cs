/*
 * Logs a user in against a remote token endpoint and keeps the resulting session in
 * CurrentSession. Authenticate runs local validation, then a password grant, then security and
 * user-type checks, and only then swaps in the new session. The constructor seeds
 * AuthorisationParameters with a client id and secret, and the static AuthenticationMethods fall
 * back to these when the resource store has none. Every grant (password, refresh_token,
 * client_credentials) is sent through RemoteAuthentication. It posts form pairs to API-Base plus
 * Authorization-Endpoint, turns the JSON reply into SessionData, and maps RemoteStorageException
 * text to statuses. A foreground-message subscription re-runs the checks for inactive sessions and
 * sends the user back to the login page on error.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using SOLTENOR.Plugin.Authentication.Base;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.Plugin.Messenger;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace SOLTENOR.Plugin.Authentication.Remote
{
    public class Authentication : IAuthentication
    {
        public SessionData CurrentSession { get; set; }

        IResourceProxy Resources;
        IAPITools ApiTools;

        /// <summary>
        /// Holds the token from the foreground subscription, which is made with a weak reference.
        /// </summary>
        private SOLTENORSubscriptionToken applicationForegroundToken;

        /// <summary>
        /// CurrentSession must exist before SetUpForegroundChecks and InitialiseParameters, because
        /// the handler reads it and InitialiseParameters adds to its AuthorisationParameters.
        /// </summary>
        public Authentication()
        {
            Resources = Soltenor.ResolveFirst<IResourceProxy>();
            ApiTools = Soltenor.ResolveFirst<IAPITools>();

            CurrentSession = new SessionData();
            SetUpForegroundChecks();

            InitialiseParameters();
        }

        public async Task<AuthenticationStatus> Authenticate(string username, string password, bool acceptBioReAuth = false)
        {
            AuthenticationStatus preliminaryCheck;

            // A failed local validation returns its status at once, so no network request is made.
            if ((preliminaryCheck = await BaseAuthenticationMethods.PerformValidation(username, password)) != AuthenticationStatus.Success)
                return preliminaryCheck;

            // The session's AuthorisationParameters supply the client id and secret only when both
            // resource values are empty.
            var remoteAuthStatus = await AuthenticationMethods.RemoteNewAuthenticate(username, password, CurrentSession.AuthorisationParameters);
            
            if (remoteAuthStatus.Status != AuthenticationStatus.Success)
            {
                return remoteAuthStatus.Status;
            }

            var startingCheckStatus = await PerformStartingChecks();

            // This relies on enum order: only values at or above LOGIN_STATUS_ERROR abort the
            // login, so a lower non-Success status still completes it and is returned to the
            // caller.
            if (startingCheckStatus >= AuthenticationStatus.LOGIN_STATUS_ERROR)
            {
                // This kills the session still held in CurrentSession, because the newly returned
                // session has not been assigned yet.
                KillSession();
                return startingCheckStatus;
            }

            // The biometric result is kept and written onto the new session after the swap below.
            bool enable = await BaseAuthenticationMethods.BiometricReAuthCheckAsync(); 

            // The returned session replaces the old one and keeps the AuthorisationParameters
            // set up at construction (client id and secret for later refreshes).
            remoteAuthStatus.ReturnedSessionData.AuthorisationParameters = CurrentSession.AuthorisationParameters;
            CurrentSession = remoteAuthStatus.ReturnedSessionData;
            CurrentSession.BioReAuthorisationEnabled = enable;

            return startingCheckStatus;
        }
        
        /// <summary>
        /// Returns the refresh response without changing CurrentSession, so the caller must apply
        /// ReturnedSessionData itself.
        /// </summary>
        public async Task<AuthenticationResponse> RefreshAuthentication()
        {
            var status = await AuthenticationMethods.RemoteRefreshAuthenticate(CurrentSession.RefreshToken, CurrentSession.AuthorisationParameters);
            return status;
        }

        public async Task<AuthenticationResponse> AuthenticateThirdParty()
        {
            // Uses the client_credentials grant with the third-party client settings.
            var status = await AuthenticationMethods.RemoteThirdPartyAuthenticate(CurrentSession.AuthorisationParameters);

            //if succesfull set this to a third party session
            if (status.Status == AuthenticationStatus.Success)
            {
                // Only the flag is set; the session data returned by the endpoint is not stored in
                // CurrentSession.
                CurrentSession.IsThirdPartySession = true;
            }
            return status;
        }
        public async Task<AuthenticationStatus> PerformStartingChecks()
        {
            AuthenticationStatus securityStatus;
            // The synchronous security checks run first and short-circuit, so the user-type checks
            // run only when they return Success.
            if ((securityStatus = BaseAuthenticationMethods.PerformSecurityChecks()) != AuthenticationStatus.Success)
                return securityStatus;

            return await BaseAuthenticationMethods.UserTypeChecks();
        }

        public void KillSession()
        {
            CurrentSession.KillSession();
        }

        public AuthenticationMethod AuthMethod => AuthenticationMethod.Remote;

        private void SetUpForegroundChecks()
        {
            var messenger = Soltenor.Resolve<INDXMessenger>();
            // On each application-foreground message, an inactive session is checked again; on an
            // error status it is killed and the login page is shown with that status.
            applicationForegroundToken = messenger.Subscribe<SOLTENORApplicationForegroundMessage>(async (obj) =>
            {
                // Sessions in any other state are left untouched by the foreground check.
                if (CurrentSession.Valid == SessionStatus.InactiveSession)
                {
                    var status = await PerformStartingChecks();
                    if (status >= AuthenticationStatus.LOGIN_STATUS_ERROR)
                    {
                        KillSession();
                        IBasicDashboardStart dashboard = await new DashboardSelecterService().GetDashboard();
                        Soltenor.ResolveFirst<IUserLoginPage>().ShowLoginPage(dashboard, status);
                    }
                }
            }, SOLTENORReference.Weak);
        }

        private void InitialiseParameters()
        {
            // The client id falls back to the build AppId when no API-Client-ID resource is
            // configured.
            string clientId = Soltenor.ResolveFirst<IResourceProxy>().GetResource("API-Client-ID", string.Empty);
            if (clientId == string.Empty)
            {
                clientId = Soltenor.ResolveFirst<IBuildInformation>().AppId;
            }
            string clientSecret = Soltenor.ResolveFirst<IResourceProxy>().GetResource("API-Client-Secret", string.Empty);
            if (clientSecret == string.Empty)
            {
                // The client secret falls back to a SHA-512 hash of the AppId.
                clientSecret = Soltenor.Resolve<ICryptoToolsService>().SHA512StringHash(Soltenor.ResolveFirst<IBuildInformation>().AppId);
            }

            var parameters = CurrentSession.AuthorisationParameters;
            // Dictionary.Add throws on a duplicate key, so this may run only once per SessionData
            // instance.
            parameters.Add("ClientIDKey", clientId);
            parameters.Add("ClientSecretKey", clientSecret);
            CurrentSession.AuthorisationParameters = parameters;
        }
    }

    public static class AuthenticationMethods
    {
        public static async Task<AuthenticationResponse> RemoteNewAuthenticate(string username, string password,
            Dictionary<string, string> parameters = null)
        {
            IResourceProxy rp = Soltenor.ResolveFirst<IResourceProxy>();

            const string recordType = "Authentication";
            var logger = Soltenor.Resolve<ILoggerService>();
            logger.Print("-------------" + recordType + "---------------");

            string clientId =  rp.GetResource("API-Client-ID", string.Empty);
            string clientSecret =  rp.GetResource("API-Client-Secret", string.Empty);

            // The fallback applies only when both resources are empty; if just one is set, the
            // other stays empty and the check below fails. The indexer throws if parameters lacks
            // either key.
            if (clientId == string.Empty && clientSecret == string.Empty && parameters != null)
            {
                clientId = parameters["ClientIDKey"];
                clientSecret = parameters["ClientSecretKey"];
            }

            // Returns FailNullClientParameters without contacting the server when either value is
            // null or empty.
            if (string.IsNullOrEmpty(clientId) || string.IsNullOrEmpty(clientSecret))
            {
                return new AuthenticationResponse { Status = AuthenticationStatus.FailNullClientParameters };
            }

            // These are the form fields for a password grant; the username pair is what later
            // fills SessionData.Username.
            KeyValuePair<string, string> userKV = new KeyValuePair<string, string>("username", username);
            KeyValuePair<string, string> passKV = new KeyValuePair<string, string>("password", password);
            KeyValuePair<string, string> clientIdKV = new KeyValuePair<string, string>("client_id", clientId);
            KeyValuePair<string, string> clientSecretKV = new KeyValuePair<string, string>("client_secret", clientSecret);
            KeyValuePair<string, string> grantTypeKV = new KeyValuePair<string, string>("grant_type", "password");

            return await RemoteAuthentication(userKV, passKV, clientIdKV, clientSecretKV, grantTypeKV);
        }

        public static async Task<AuthenticationResponse> RemoteRefreshAuthenticate(string validRefreshToken, Dictionary<string, string> parameters = null)
        {
            IResourceProxy rp = Soltenor.ResolveFirst<IResourceProxy>();

            const string recordType = "Authentication";
            var logger = Soltenor.Resolve<ILoggerService>();
            logger.Print("-------------" + recordType + "---------------");

            string clientId = rp.GetResource("API-Client-ID", string.Empty);
            string clientSecret = rp.GetResource("API-Client-Secret", string.Empty);

            // Same fallback rule as for a new login: it applies only when both resources are
            // empty.
            if (clientId == string.Empty && clientSecret == string.Empty && parameters != null)
            {
                clientId = parameters["ClientIDKey"];
                clientSecret = parameters["ClientSecretKey"];
            }


            if (string.IsNullOrEmpty(clientId) || string.IsNullOrEmpty(clientSecret))
            {
                return new AuthenticationResponse { Status = AuthenticationStatus.FailNullClientParameters };
            }

            KeyValuePair<string, string> clientIdKV = new KeyValuePair<string, string>("client_id", clientId);
            KeyValuePair<string, string> clientSecretKV = new KeyValuePair<string, string>("client_secret", clientSecret);
            KeyValuePair<string, string> refreshTokenKV = new KeyValuePair<string, string>("refresh_token", validRefreshToken);
            // No username is sent, so a refreshed session comes back without a Username.
            KeyValuePair<string, string> grantTypeKV = new KeyValuePair<string, string>("grant_type", "refresh_token");

            return await RemoteAuthentication(clientIdKV, clientSecretKV, grantTypeKV, refreshTokenKV);
        }

        /// <summary>
        /// Shared by all three grants: it sends the given pairs and turns the reply into an
        /// AuthenticationResponse.
        /// </summary>
        private static async Task<AuthenticationResponse> RemoteAuthentication(params KeyValuePair<string, string>[] parameters)
        {

            IResourceProxy rp = Soltenor.ResolveFirst<IResourceProxy>();

            AuthenticationResponse authenticationResponse = new AuthenticationResponse();
            try
            {            
                string apiBase = rp.GetResource("API-Base", string.Empty);
                string authPath = rp.GetResource("Authorization-Endpoint", string.Empty);
                // The two parts are concatenated as they are, so any separating slash must come
                // from one of the resources.
                string authRequest = apiBase + authPath;
                
                // The form pairs are sent to the endpoint and the raw response body comes back as
                // a string.
                string response =  await Soltenor.ResolveFirst<IRemoteStorage>().CreateNew(authRequest, parameters);

                //deserialize response
                JsonSerializerSettings settings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                };
                // The whole reply is read as a flat string-to-string map, and null values are
                // skipped.
                Dictionary<string, string> results = JsonConvert.DeserializeObject<Dictionary<string, string>>(response, settings);
                if (results == null || results?.Count == 0)
                {
                    // An empty or null body is reported as FailSessionDataNull rather than as a
                    // token failure.
                    return new AuthenticationResponse { Status = AuthenticationStatus.FailSessionDataNull };
                }

                SessionData newSessionData = new SessionData();
                
                // TryGetValue leaves each variable null when its key is absent.
                results.TryGetValue("access_token", out string accessToken);
                
                results.TryGetValue("refresh_token", out string refreshToken);
                
                results.TryGetValue("expires_in", out string expiry);

                // Only access_token decides success; refresh_token and expires_in are optional as
                // far as this check goes.
                if (accessToken != null)
                {
                    IKeyStore keystore = Soltenor.ResolveFirst<IKeyStore>();

                    var startDate = DateTime.Now;
                    // expires_in is seconds counted from local now; for example, "3600" gives an
                    // ExpiryDate one hour after DateTime.Now.
                    var newDate = startDate.Add(new TimeSpan(0, 0, int.Parse(expiry)));

                    newSessionData.SessionToken = accessToken;
                    // A missing refresh token is stored as an empty string, not null.
                    newSessionData.RefreshToken = refreshToken ?? string.Empty;
                    newSessionData.ExpiryDate = newDate;

                    // Only the password grant carries a username pair, so refresh and
                    // client-credential sessions leave Username unset.
                    foreach (var parameter in parameters)
                    {
                        if (parameter.Key == "username")
                        {
                            newSessionData.Username = parameter.Value;
                        }
                    }
                    authenticationResponse.ReturnedSessionData = newSessionData;
                    authenticationResponse.Status = AuthenticationStatus.Success;
                }
                else
                {
                    authenticationResponse.Status = AuthenticationStatus.FailRetrievingAccessToken;
                }

            }
            catch (RemoteStorageException ex)
            {
                // Matching is by substring and in this order: a response containing both "404" and
                // "401" maps to the 404 status, and exceptions of other types are not caught here.
                if (ex.Response.Contains("404"))
                {
                    authenticationResponse.Status = AuthenticationStatus.Fail404AuthenticationEndpoint;
                }
                else if (ex.Response.Contains("401"))
                {
                    authenticationResponse.Status = AuthenticationStatus.Fail401NoAccount;
                }
                else if (ex.Response.Contains("400"))
                {
                    // A 400 response is reported with the same status as 401.
                    authenticationResponse.Status = AuthenticationStatus.Fail401NoAccount;
                }
                else
                {
                    // Any other remote-storage failure is reported as a failure to retrieve the
                    // access token.
                    authenticationResponse.Status = AuthenticationStatus.FailRetrievingAccessToken;
                }
            }

            return authenticationResponse;

        }

        public static async Task<AuthenticationResponse> RemoteThirdPartyAuthenticate(
            Dictionary<string, string> parameters = null)
        {

            IResourceProxy rp = Soltenor.ResolveFirst<IResourceProxy>();

            const string recordType = "Authentication";
            var logger = Soltenor.Resolve<ILoggerService>();
            logger.Print("-------------" + recordType + "---------------");


            // Third-party logins read their own resource keys, separate from the user-login client
            // settings.
            string clientId = rp.GetResource("API-Client-ID-Third-Party", string.Empty);
            string clientSecret = rp.GetResource("API-Client-Secret-Third-Party", string.Empty);

            if (clientId == string.Empty && clientSecret == string.Empty && parameters != null)
            {
                clientId = parameters["ClientIDKey"];
                clientSecret = parameters["ClientSecretKey"];
            }


            if (string.IsNullOrEmpty(clientId) || string.IsNullOrEmpty(clientSecret))
            {
                return new AuthenticationResponse { Status = AuthenticationStatus.FailNullClientParameters };
            }

            KeyValuePair<string, string> clientIdKV = new KeyValuePair<string, string>("client_id", clientId);
            KeyValuePair<string, string> clientSecretKV = new KeyValuePair<string, string>("client_secret", clientSecret);
            // No username or password is sent, so the resulting session has no Username.
            KeyValuePair<string, string> grantTypeKV = new KeyValuePair<string, string>("grant_type", "client_credentials");

            return await RemoteAuthentication(clientIdKV, clientSecretKV, grantTypeKV);
        }
       
    }
}
