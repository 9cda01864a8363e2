/*
 * Sends JSON requests to the backend using a fresh HttpClient for each call. GetAsync, PostAsync,
 * PutAsync and AuthPostAsync each build their content and pass a send delegate to SendAsync.
 * SendAsync creates the client with a JSON Accept header and the current Bearer token, and turns a
 * socket-level failure into ConnectivityException. It then lets HandleResponse throw on a failure
 * status, and finally deserializes the body with the shared serializer settings.
 */
using MiniPOS.Exceptions;
using MiniPOS.Helpers;
using MiniPOS.Services.Authentication;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace MiniPOS.Services.Impl
{
    /// <summary>
    /// JSON calls to the backend with the signed-in user's Bearer token. A refused or missing
    /// connection is a ConnectivityException, 401 and 403 a ServiceAuthenticationException, any
    /// other failure status an HttpRequestException carrying the body.
    /// </summary>
    public class RequestService : IRequestService
    {
        private readonly JsonSerializerSettings _serializerSettings;

        public RequestService()
        {
            // Camel-case names, round-trip time zones and skipped nulls apply both to request
            // bodies and to parsed responses.
            _serializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind,
                NullValueHandling = NullValueHandling.Ignore
            };
        }

        public async Task<TResult> GetAsync<TResult>(string uri)
        {
            return await SendAsync<TResult>(client => client.GetAsync(uri));
        }

        /// <summary>
        /// Shortcut for a body and a result of the same type.
        /// </summary>
        public Task<TResult> PostAsync<TResult>(string uri, TResult data)
        {
            return PostAsync<TResult, TResult>(uri, data);
        }

        public async Task<TResult> PostAsync<TRequest, TResult>(string uri, TRequest data)
        {
            var content = new StringContent(JsonConvert.SerializeObject(data, _serializerSettings), Encoding.UTF8, "application/json");
            return await SendAsync<TResult>(client => client.PostAsync(uri, content));
        }

        /// <summary>
        /// The caller's string is sent as it is, already form-encoded, with no JSON serialization.
        /// </summary>
        public async Task<TResult> AuthPostAsync<TRequest, TResult>(string uri, string request)
        {
            var content = new StringContent(request, Encoding.UTF8, "application/x-www-form-urlencoded");
            return await SendAsync<TResult>(client => client.PostAsync(uri, content));
        }

        public Task<TResult> PutAsync<TResult>(string uri, TResult data)
        {
            return PutAsync<TResult, TResult>(uri, data);
        }

        public async Task<TResult> PutAsync<TRequest, TResult>(string uri, TRequest data)
        {
            var content = new StringContent(JsonConvert.SerializeObject(data, _serializerSettings), Encoding.UTF8, "application/json");
            return await SendAsync<TResult>(client => client.PutAsync(uri, content));
        }

        private async Task<TResult> SendAsync<TResult>(Func<HttpClient, Task<HttpResponseMessage>> send)
        {
            // A new client per call picks up whatever token is current at that moment, and it is
            // disposed once the body has been read.
            using (var httpClient = CreateHttpClient())
            {
                HttpResponseMessage response;
                try
                {
                    response = await send(httpClient);
                }
                catch (HttpRequestException ex) when (ex.InnerException is SocketException)
                {
                    // Only an HttpRequestException caused by a SocketException becomes
                    // ConnectivityException; any other send failure propagates unchanged.
                    throw new ConnectivityException();
                }

                // The status is checked before the body is parsed as TResult, so an error body is
                // never deserialized.
                await HandleResponse(response);
                string serialized = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<TResult>(serialized, _serializerSettings);
            }
        }

        private HttpClient CreateHttpClient()
        {
            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // An empty or null token sends the request with no Authorization header.
            var token = TokenHelpers.GetToken();
            if (!string.IsNullOrEmpty(token))
            {
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            return httpClient;
        }

        private async Task HandleResponse(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                // The body is read first so that its text becomes the message of whichever
                // exception is thrown.
                var content = await response.Content.ReadAsStringAsync();

                // Both 401 and 403 map to ServiceAuthenticationException; any other failure
                // status, for example 500, falls through to HttpRequestException.
                if (response.StatusCode == HttpStatusCode.Forbidden || response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new ServiceAuthenticationException(content);
                }

                throw new HttpRequestException(content);
            }
        }
    }
}
