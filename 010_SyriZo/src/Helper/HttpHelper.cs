using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;
using SyriZo.Helper;

namespace SyriZo
{
    /// <summary>
    /// The HTTP client under ApiReference: https to the origin that a login names, or to the ServerUri
    /// that the signed-in user has stored, with the user's token.
    /// </summary>
    public static class HttpHelper
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(100) };

        private static string BaseUri(string origin = null)
        {
            if (!string.IsNullOrEmpty(origin))
            {
                return origin.TrimEnd('/') + "/";
            }
            using (var context = new DataServiceHelper().GetDBConnection())
            {
                var user = context.User.FirstOrDefault();
                var serverUri = user?.ServerUri ?? new UserSettings().ServerUri;
                if (string.IsNullOrEmpty(serverUri))
                {
                    throw new InvalidOperationException(Constants.TokenNotFound);
                }
                return serverUri;
            }
        }

        private static string StoredToken()
        {
            using (var context = new DataServiceHelper().GetDBConnection())
            {
                return context.User.FirstOrDefault()?.Token;
            }
        }

        private static async Task<string> SendAsync(HttpMethod method, string url, object body, string token)
        {
            var request = new HttpRequestMessage(method, url);
            if (!string.IsNullOrEmpty(token))
            {
                request.Headers.TryAddWithoutValidation("Authorization", token);
            }
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }
            using (var response = await client.SendAsync(request))
            {
                var content = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    var ex = new HttpRequestException((int)response.StatusCode + " " + response.ReasonPhrase + " " + method + " " + url);
                    ex.Data["LogMsg"] = content;
                    throw ex;
                }
                return content;
            }
        }

        private static T Convert<T>(string content)
        {
            if (typeof(T) == typeof(string))
            {
                return (T)(object)content;
            }
            return JsonConvert.DeserializeObject<T>(content);
        }

        private static async Task<T> RequestAsync<T>(HttpMethod method, string action, object body = null, string origin = null, string token = null)
        {
            var content = await SendAsync(method, BaseUri(origin) + action, body, token ?? StoredToken());
            return Convert<T>(content);
        }

        private static async Task<KeyValuePair<string, string>> LoginRequestAsync(string origin, string action, object request, string token = null)
        {
            var serverUri = BaseUri(origin);
            var content = await SendAsync(HttpMethod.Post, serverUri + action, request, token);
            return new KeyValuePair<string, string>(serverUri, content);
        }

        public static Task<KeyValuePair<string, string>> LoginAsync<T>(string origin, string action, TORRIDORAuthenticateRequest request)
        {
            return LoginRequestAsync(origin, action, request);
        }

        public static Task<KeyValuePair<string, string>> SSOLoginAsync<T>(string origin, string action, TORRIDORAuthenticateRequest request, string ssoToken)
        {
            return LoginRequestAsync(origin, action, request, ssoToken);
        }

        public static Task<KeyValuePair<string, string>> SSOLoginWithCertAsync<T>(string origin, string action, TORRIDORAuthenticateRequest request)
        {
            return LoginRequestAsync(origin, action, request);
        }

        public static Task<KeyValuePair<string, string>> ValidateSsoAsync(string origin, string action, object request)
        {
            return LoginRequestAsync(origin, action, request);
        }

        public static Task<T> ForgotPassword<T>(string origin, string action, TORRIDORAuthenticateRequest request)
        {
            return RequestAsync<T>(HttpMethod.Post, action, request, origin, "");
        }

        public static Task<T> LogoutAsync<T>(string action)
        {
            return RequestAsync<T>(HttpMethod.Post, action);
        }

        public static Task<T> GetTORRIDORAsync<T>(string action, long? maxTimestampVal)
        {
            return RequestAsync<T>(HttpMethod.Get, action + (maxTimestampVal.HasValue ? "?maxTimestamp=" + maxTimestampVal : ""));
        }

        public static Task<T> GetGCMTSAsync<T>(string action)
        {
            return RequestAsync<T>(HttpMethod.Get, action);
        }

        public static Task<T> PostAsync<T>(string action, object data)
        {
            return RequestAsync<T>(HttpMethod.Post, action, data);
        }

        public static Task<T> CreateOutlookMeeting<T>(string action, object meeting)
        {
            return RequestAsync<T>(HttpMethod.Post, action, meeting);
        }

        public static Task<T> UpdateOutlookMeeting<T>(string action, string meetingId, object meeting)
        {
            return RequestAsync<T>(HttpMethod.Put, string.Format(action, meetingId), meeting);
        }

        public static Task<T> CancelOutlookMeeting<T>(string action, object data)
        {
            return RequestAsync<T>(HttpMethod.Post, action, data);
        }

        public static Task<T> GetAllUserDetails<T>(string action)
        {
            return RequestAsync<T>(HttpMethod.Get, action);
        }

        public static Task<T> GetUserDetails<T>(string action, int id, string token, string origin)
        {
            return RequestAsync<T>(HttpMethod.Get, string.Format(action, id), null, origin, token);
        }

        public static Task<T> GetConfiguration<T>(string action, string origin, string token)
        {
            return RequestAsync<T>(HttpMethod.Get, action, null, origin, token);
        }

        public static Task<T> GetUserPermissions<T>(string action, string origin, string token)
        {
            return RequestAsync<T>(HttpMethod.Get, action, null, origin, token);
        }

        public static Task<T> GetIgnoreIdleAppWeb<T>(string action, string origin, string token)
        {
            return RequestAsync<T>(HttpMethod.Get, action, null, origin, token);
        }

        public static async Task<bool> GetHealthResponse(string action, string origin)
        {
            try
            {
                await SendAsync(HttpMethod.Get, BaseUri(origin) + action, null, null);
                return true;
            }
            catch (Exception ex)
            {
                Log.Warning("Health check failed: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Uploads a file to the address that the server handed out for it.
        /// </summary>
        public static async Task<bool> PutFileAsync(string url, byte[] data)
        {
            using (var response = await client.PutAsync(url, new ByteArrayContent(data)))
            {
                return response.IsSuccessStatusCode;
            }
        }
    }
}
