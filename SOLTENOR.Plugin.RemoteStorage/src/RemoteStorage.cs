/*
 * Implements IRemoteStorage as an HTTP client for the portal API. Each public method opens its own
 * HttpClient, builds a request through GetMessageTemplate, sends it, and turns the response into a
 * string, a dictionary or JSON-deserialized objects. GetMessageTemplate is the shared step: it
 * attaches authentication from the resolved IAuthentication plugin and puts the parameters either
 * in a form body or in the query string. Endpoints and timeouts are read from IResourceProxy
 * resources on every call, so a changed resource affects the next request. Most methods throw
 * RemoteStorageException on a non-success status, while Create and CreateWithResponse catch
 * exceptions and log them instead.
 */
namespace SOLTENOR.Plugin.RemoteStorage
{
    using Newtonsoft.Json;
    using SOLTENOR.PluginFramework;
    using SOLTENOR.PluginFramework.BaseContracts;
    using SOLTENOR.Plugin.Messenger;

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net.Http;
    using System.Text;
    using System.Threading.Tasks;

    public class RemoteStorage : SOLTENORPluginClass, IRemoteStorage
    {
        private string _url;
      
        private readonly IAPIUrlService _apiUrlService;

        private SOLTENORSubscriptionToken _apiToken;

        public RemoteStorage()
        {
          
        }

        /// <summary>
        /// Builds the URL by plain string concatenation of the "API-Base" and "Results-Endpoint"
        /// resources, with no separator inserted. A base ending in "/api" and an endpoint of
        /// "/results" give ".../api/results", but a missing or doubled slash is kept as it is.
        /// </summary>
        private async Task<string> GetEndpoint<T>()
            where T : class
        {
            var baseUri = Soltenor.ResolveFirst<IResourceProxy>().GetResource<string>("API-Base");
            var resultsEndpoint = Soltenor.ResolveFirst<IResourceProxy>().GetResource<string>("Results-Endpoint");
            var endpoint = baseUri + resultsEndpoint;

            return endpoint;
        }

        /// <summary>
        /// Sends a GET with the parameters in the query string and deserializes a JSON object body
        /// into a string-to-string map. A non-success status throws before the body is read.
        /// </summary>
        public async Task<Dictionary<string, string>> ReadDictionary(params KeyValuePair<string, string>[] parameters)
        {
            using (var client = new HttpClient())
            {
                using (var requestMessage = await this.GetMessageTemplate(HttpMethod.Get, this._url, parameters))
                {
                    var response = await client.SendAsync(requestMessage);
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new RemoteStorageException($"Read failed with status code: {response.StatusCode}", response.ToString());
                    }

                    this.LogServerTimestamp(response);

                    var json = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
                }
            }
        }

        /// <summary>
        /// Sends a GET to id, with the parameters appended as a query string, and deserializes the
        /// JSON body as T.
        /// </summary>
        public async Task<T> Read<T>(string id, params KeyValuePair<string, string>[] parameters)
            where T : class
        {
            var endpoint = await this.GetEndpoint<T>();

            using (var client = new HttpClient())
            {
                using (var requestMessage = await this.GetMessageTemplate(HttpMethod.Get, id, parameters))
                {
                    var response = await client.SendAsync(requestMessage);
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new RemoteStorageException($"Read failed with status code: {response.StatusCode}", response.ToString());
                    }

                    this.LogServerTimestamp(response);

                    var json = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<T>(json);
                }
            }
        }

        /// <summary>
        /// Returns the raw response body of a GET. The client timeout comes from the
        /// "ReadStringTimeoutInSeconds" resource.
        /// </summary>
        public async Task<string> ReadString(string url, params KeyValuePair<string, string>[] parameters)
        {
            using (var client = new HttpClient())
            {
                using (var requestMessage = await this.GetMessageTemplate(HttpMethod.Get, url, parameters))
                {
                    // Only an InvalidCastException falls back to 5 seconds; any other failure from
                    // the resource lookup propagates to the caller.
                    int timeout;
                    try
                    {
                        timeout = Soltenor.ResolveFirst<IResourceProxy>().GetResource<int>("ReadStringTimeoutInSeconds");
                    }
                    catch (InvalidCastException)
                    {
                        timeout = 5;
                    }

                    // The value is read as whole seconds, so a resource of 30 gives a 30-second
                    // timeout. HttpClient.Timeout must be set before SendAsync starts a request on
                    // this client.
                    var timeOutSpan = new TimeSpan(0, 0, timeout);
                    client.Timeout = timeOutSpan;
                    var response = await client.SendAsync(requestMessage);
                    // The body is read before the status check so the log line below can include
                    // the server's error text.
                    var responseAsString = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        Soltenor.Resolve<ILoggerService>().Print("Could not send request to portal. Request failed with status code: " + response.StatusCode + responseAsString);
                        throw new RemoteStorageException($"Read failed with status code: {response.StatusCode}", response.ToString());
                    }

                    this.LogServerTimestamp(response);

                    return await response.Content.ReadAsStringAsync();
                }
            }
        }

        /// <summary>
        /// Works like ReadString, but returns the body under the key "Content" together with the
        /// first value of each response header, keyed by header name.
        /// </summary>
        public async Task<Dictionary<string, string>> ReadWithHeaders(string url, params KeyValuePair<string, string>[] parameters)
        {
            using (var client = new HttpClient())
            {
                using (var requestMessage = await this.GetMessageTemplate(HttpMethod.Get, url, parameters))
                {
                    int timeout;
                    try
                    {
                        timeout = Soltenor.ResolveFirst<IResourceProxy>().GetResource<int>("ReadStringTimeoutInSeconds");
                    }
                    catch (InvalidCastException)
                    {
                        timeout = 5;
                    }

                    var timeOutSpan = new TimeSpan(0, 0, timeout);
                    client.Timeout = timeOutSpan;
                    var response = await client.SendAsync(requestMessage);
                    var responseAsString = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        Soltenor.Resolve<ILoggerService>().Print("Could not send request to portal. Request failed with status code: " + response.StatusCode + responseAsString);
                        throw new RemoteStorageException($"Read failed with status code: {response.StatusCode}", response.ToString());
                    }

                    this.LogServerTimestamp(response);

                    var content = await response.Content.ReadAsStringAsync();
                    var returnDict = new Dictionary<string, string>();
                    returnDict.Add("Content", content);
                    // response.Headers holds only response headers, not content headers such as
                    // Content-Type. Dictionary.Add throws ArgumentException on a duplicate key, so
                    // a header literally named "Content" would fail here.
                    foreach (var kvp in response.Headers)
                    {
                        returnDict.Add(kvp.Key, kvp.Value.FirstOrDefault());
                    }

                    return returnDict;
                }
            }
        }

        /// <summary>
        /// GETs a JSON array and deserializes it into a List of T.
        /// </summary>
        public async Task<IEnumerable<T>> ReadAll<T>(string url, params KeyValuePair<string, string>[] parameters)
            where T : class
        {
            using (var client = new HttpClient())
            {
                // With a single argument, Path.Combine returns url unchanged.
                using (var requestMessage = await this.GetMessageTemplate(HttpMethod.Get, Path.Combine(url), parameters))
                {
                    var response = await client.SendAsync(requestMessage);
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new RemoteStorageException($"Read failed with status code: {response.StatusCode}", response.ToString());
                    }

                    this.LogServerTimestamp(response);

                    var json = await response.Content.ReadAsStringAsync();
                    // NullValueHandling.Ignore skips JSON nulls, so properties whose JSON value is
                    // null keep their default values.
                    var returnValue = JsonConvert.DeserializeObject<List<T>>(json, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                    return returnValue;
                }
            }
        }

        /// <summary>
        /// Serializes item as a UTF-8 JSON body and sends it to the endpoint from GetEndpoint.
        /// Because a non-success status throws, the returned value is true whenever the method
        /// returns at all.
        /// </summary>
        public async Task<bool> Delete<T>(T item, params KeyValuePair<string, string>[] parameters)
            where T : class
        {
            var endpoint = await this.GetEndpoint<T>();
            using (var client = new HttpClient())
            {
                using (var requestMessage = await this.GetMessageTemplate(HttpMethod.Put, Path.Combine(endpoint), parameters))
                {
                    requestMessage.Content = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");

                    var response = await client.SendAsync(requestMessage);

                    if (!response.IsSuccessStatusCode)
                    {
                        throw new RemoteStorageException($"Read failed with status code: {response.StatusCode}", response.ToString());
                    }

                    return response.IsSuccessStatusCode;
                }
            }
        }

        /// <summary>
        /// POSTs to url and returns the response body as a string. Since the method is not GET, any
        /// parameters travel as a form-encoded body rather than a query string.
        /// </summary>
        public async Task<string> CreateNew(string url, params KeyValuePair<string, string>[] parameters)
        {
            using (var client = new HttpClient())
            {
                using (var requestMessage = await this.GetMessageTemplate(HttpMethod.Post, Path.Combine(url), parameters))
                {
                    int timeout;
                    try
                    {
                        // A cast failure on "CreateNewTimeoutInSeconds" falls back to a 10-second
                        // timeout; other lookup errors propagate.
                        timeout = Soltenor.ResolveFirst<IResourceProxy>().GetResource<int>("CreateNewTimeoutInSeconds");
                    }
                    catch (InvalidCastException)
                    {
                        timeout = 10;
                    }

                    var timeOutSpan = new TimeSpan(0, 0, timeout);
                    client.Timeout = timeOutSpan;

                    var response = await client.SendAsync(requestMessage);
                    var responseAsString = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new RemoteStorageException($"Read failed with status code: {response.StatusCode}", response.ToString());
                    }

                    return responseAsString;
                }
            }
        }

        /// <summary>
        /// POSTs item as JSON to the endpoint from GetEndpoint. Every exception is caught below,
        /// including the RemoteStorageException thrown for a non-success status, so callers get
        /// false instead of an exception.
        /// </summary>
        public async Task<bool> Create<T>(T item, params KeyValuePair<string, string>[] parameters)
            where T : class
        {
            var url = await this.GetEndpoint<T>();
            try
            {
                var response = await this.GetCreateCall<T>(item, url, parameters);
                if (!response.IsSuccessStatusCode)
                {
                    var message = string.Format("testing" + response.StatusCode, response.ToString());

                    Soltenor.Resolve<ILoggerService>().Print(message);
                    throw new RemoteStorageException(
                        $"Could not send request to portal. Request failed with status code: {response.StatusCode}",
                        response.ToString());
                }

                return response.IsSuccessStatusCode;
            }
            catch (Exception e)
            {
                // The endpoint and the full exception text are printed together, so the failing
                // URL shows up in the log.
                Soltenor.Resolve<ILoggerService>().Print("REMOTE STORAGE EXCEPTION. ENDPOINT - " + url + ". DETAIL - " + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Returns the response body whatever the status code. If an exception occurs, it returns
        /// the exception's text instead, so callers cannot tell a body from an error by the type of
        /// the result.
        /// </summary>
        public async Task<string> CreateWithResponse<T>(T item, string url, params KeyValuePair<string, string>[] parameters)
            where T : class
        {
            try
            {
                var response = await this.GetCreateCall<T>(item, url, parameters);
                return await response.Content.ReadAsStringAsync();
            }
            catch (Exception e)
            {
                Soltenor.Resolve<ILoggerService>().Print("REMOTE STORAGE EXCEPTION. ENDPOINT - " + url + ". DETAIL - " + e.ToString());
                return e.ToString();
            }
        }

        /// <summary>
        /// Shared POST helper for Create and CreateWithResponse. Its returned response outlives the
        /// disposed client and request because SendAsync, with its default completion option,
        /// buffers the whole body first.
        /// </summary>
        private async Task<HttpResponseMessage> GetCreateCall<T>(T item, string url, params KeyValuePair<string, string>[] parameters)
            where T : class
        {
            using (var client = new HttpClient())
            {
                using (var requestMessage = await this.GetMessageTemplate(HttpMethod.Post, Path.Combine(url), parameters))
                {
                    // Null properties of item are left out of the JSON body entirely rather than
                    // being sent as null.
                    var json = JsonConvert.SerializeObject(item, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                    requestMessage.Content = new StringContent(json, Encoding.UTF8, "application/json");

                    // Unlike the other timeouts, "timeoutinseconds" has no fallback, so a failed
                    // lookup or cast propagates out of this helper.
                    var timeOut = Soltenor.ResolveFirst<IResourceProxy>().GetResource<int>("timeoutinseconds");
                    var timeOutSpan = new TimeSpan(0, 0, timeOut);
                    client.Timeout = timeOutSpan;

                    return await client.SendAsync(requestMessage);
                }
            }
        }

        /// <summary>
        /// PUTs item as UTF-8 JSON to the endpoint from GetEndpoint. A non-success status throws,
        /// so a returned value is always true.
        /// </summary>
        public async Task<bool> Update<T>(T item, params KeyValuePair<string, string>[] parameters)
            where T : class
        {
            var endpoint = await this.GetEndpoint<T>();
            using (var client = new HttpClient())
            {
                using (var requestMessage = await this.GetMessageTemplate(HttpMethod.Put, Path.Combine(endpoint), parameters))
                {
                    requestMessage.Content = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");

                    var response = await client.SendAsync(requestMessage);

                    if (!response.IsSuccessStatusCode)
                    {
                        throw new RemoteStorageException($"Read failed with status code: {response.StatusCode}", response.ToString());
                    }

                    return response.IsSuccessStatusCode;
                }
            }
        }

        private void LogServerTimestamp(HttpResponseMessage response)
        {
            if (response.Headers.TryGetValues("server_timestamp", out var timestampHeader))
            {
                var timestamp = timestampHeader.FirstOrDefault();
            }
        }

        /// <summary>
        /// Builds the request that every public call sends. It needs an IAuthentication plugin and
        /// sets the Authorization header according to its AuthMethod. Parameters become a form body
        /// for non-GET methods and a query string otherwise.
        /// </summary>
        private async Task<HttpRequestMessage> GetMessageTemplate(HttpMethod method, string url, params KeyValuePair<string, string>[] parameters)
        {
            var requestMessage = new HttpRequestMessage(method, url);
            var authentication = default(IAuthentication);
            if (!Soltenor.TryResolveFirst(out authentication))
            {
                throw new RemoteStorageException("NO AUTHENTICATION PLUGIN INSTALLED", "NO AUTHENTICATION PLUGIN INSTALLED");
            }

            switch (authentication.AuthMethod)
            {
                // Public mode uses the session's "HeaderKey" as a ready-made Basic credential.
                // When that key is empty, it builds one from the configured username and password.
                case AuthenticationMethod.Public:
                    var key = authentication.CurrentSession.AuthorisationParameters["HeaderKey"];
                    if (string.IsNullOrEmpty(key))
                    {
                        var username = Soltenor.ResolveFirst<IResourceProxy>().GetResource<string>("NonOauthUsername", string.Empty);
                        var password = Soltenor.ResolveFirst<IResourceProxy>().GetResource<string>("NonOauthPassword", string.Empty);

                        if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
                        {
                            throw new RemoteStorageException("NO NON OAUTH PASSWORD SET OR HEADER KEY", "NO NON OAUTH PASSWORD SET OR HEADER KEY");
                        }

                        var encoding = new UTF8Encoding();
                        // Basic credentials are base64 of "username:password" in UTF-8. For
                        // example, a user "u" with password "p" encodes "u:p" to "dTpw", which
                        // gives the header value "Basic dTpw".
                        key = Convert.ToBase64String(encoding.GetBytes($"{username}:{password}"));
                    }
                    requestMessage.Headers.Add("Authorization", "Basic " + key);
                    break;
                case AuthenticationMethod.OAuth:
                    var token = authentication.CurrentSession.SessionToken;
                    // A Bearer header is added only for an authenticated session with a non-empty
                    // token; otherwise the request is sent with no Authorization header. Any
                    // AuthMethod other than Public or OAuth also adds none.
                    if (authentication.CurrentSession.Valid == SessionStatus.Authenticated && !string.IsNullOrEmpty(token))
                    {
                        requestMessage.Headers.Add("Authorization", "Bearer " + token);
                    }

                    break;
            }

            // A GET, or a call with no parameters, takes the else branch. That branch always
            // rebuilds the URI with "?", so no parameters leave a trailing "?".
            if (parameters.Count() > 0 && method != HttpMethod.Get)
            {
                requestMessage.Content = new FormUrlEncodedContent(parameters);
            }
            else
            {
                // FormUrlEncodedContent percent-encodes the pairs and joins them with "&". For
                // example, (a,1) and (b,"x y") give "a=1&b=x+y", and the URI becomes
                // "{url}?a=1&b=x+y".
                var qs = await new FormUrlEncodedContent(parameters).ReadAsStringAsync();
                requestMessage.RequestUri = new Uri(string.Format("{0}?{1}", url, qs));
            }

            return requestMessage;
        }
    }
}
