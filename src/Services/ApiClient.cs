/*
 * Sends GET and POST requests to the backend and deserializes JSON replies into T. Both public
 * methods build a RestRequest and pass it to Execute, which opens a client on AppConfig.ApiUrl for
 * that one call. Any failure, from an error status to an empty body, a bad JSON shape or an
 * exception, comes back as default(T), with no sign of which one happened.
 */
using System;
using Newtonsoft.Json;
using RestSharp;
using TorveNex.App.Common;

namespace TorveNex.App.Services
{
    /// <summary>
    /// 後台 API 呼叫：{ApiUrl}api/{area}/{action}，JSON，失敗回傳 null
    /// </summary>
    internal static class ApiClient
    {
        public static T Get<T>(string area, string action, object query = null)
        {
            var request = new RestRequest($"api/{area}/{action}", Method.Get);
            if (query != null)
            {
                // Each public property of the anonymous object becomes one query pair, so new {
                // siteCode = "A1" } adds ?siteCode=A1.
                foreach (var property in query.GetType().GetProperties())
                {
                    // Convert.ToString turns null into an empty string, giving siteCode= with no
                    // value; numbers are formatted with the current culture.
                    request.AddQueryParameter(property.Name, Convert.ToString(property.GetValue(query)));
                }
            }
            return Execute<T>(request);
        }

        public static T Post<T>(string area, string action, object body)
        {
            var request = new RestRequest($"api/{area}/{action}", Method.Post);
            // The body is sent as a JSON string built with Newtonsoft, the same library used to
            // read the reply.
            request.AddStringBody(JsonConvert.SerializeObject(body), DataFormat.Json);
            return Execute<T>(request);
        }

        private static T Execute<T>(RestRequest request)
        {
            try
            {
                using (var client = new RestClient(AppConfig.ApiUrl))
                {
                    var response = client.Execute(request);
                    // A non-2xx status or an empty body both give default(T): null for lists and
                    // classes, 0 for an int.
                    if (!response.IsSuccessful || string.IsNullOrEmpty(response.Content))
                    {
                        return default(T);
                    }
                    return JsonConvert.DeserializeObject<T>(response.Content);
                }
            }
            catch (Exception)
            {
                // This covers network errors and JSON mismatches alike.
                return default(T);
            }
        }
    }
}
