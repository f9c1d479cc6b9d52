/*
 * Reads and posts comments attached to a page key through the app's comments endpoint. Get
 * requests the comments for a key and turns any failure into an empty list. Post sends one comment
 * as JSON and throws when the server does not answer OK. Both send the platform API key in the
 * x-api-key header.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace PetanqueCalendriers.Models.SheetsApi
{
    public class ApiMessages
    {
        /// <summary>
        /// Rebuilt on each read, so Post picks up the current server base every time.
        /// </summary>
        private static string _requestUri => ApiKey.ApiBase + "/prod/comments";
        public class MessageObject
        {
            public string commentId { get; set; }
            public string userName { get; set; }
            public string message { get; set; }
            public string picture { get; set; }
            public string date { get; set; }
        }

        public static async Task<List<MessageObject>> Get(string key)
        {
            var messageObjects = new List<MessageObject>();
            // Network, status and parsing failures all end in an empty list, so callers cannot
            // tell an empty page from a failed request.
            try
            {
                using var requestMessage = new HttpRequestMessage(HttpMethod.Get, $"{ApiKey.ApiBase}/prod/comments/{key}");
                requestMessage.Headers.Add("x-api-key", ApiKey.GetApiKey());
                using var client = new HttpClient();
                using var response = await client.SendAsync(requestMessage);
                var output = await response.Content.ReadAsStringAsync();
                output = output.Replace("\r", "");
                output = output.Replace("\n", "");
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    messageObjects = JsonConvert.DeserializeObject<List<MessageObject>>(output);
                }
                return messageObjects;
            }
            catch (Exception)
            {
                return messageObjects;
            }
        }


        public static async Task Post(string userName, string message, string picture, DateTime date, string key)
        {
            // Double quotes become single quotes before sending, so He said "go" is sent as He
            // said 'go'.
            message = message.Replace("\"", "'");

            using var client = new HttpClient();
            client.DefaultRequestHeaders.Add("x-api-key", ApiKey.GetApiKey());

            // The date is sent as DateTime.ToString() text, which follows the device's current
            // culture; the key travels as pageId.
            var stringContent = new StringContent(
                JsonConvert.SerializeObject(new Dictionary<string, string>()
                {
                    {"userName", userName },
                    {"message", message },
                    {"picture", picture },
                    {"date", date.ToString() },
                    {"pageId", key }
                }), Encoding.UTF8, "application/json");
            using var response = await client.PostAsync(_requestUri, stringContent);
            var output = await response.Content.ReadAsStringAsync();

            // Only status OK counts as success; the response body is read but not used.
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new Exception("Impossible d'envoyer le message");
            }
        }
    }
}
