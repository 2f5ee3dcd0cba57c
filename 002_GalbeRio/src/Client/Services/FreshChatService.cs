/*
 * Talks to the chat service whose base address is the FreshChatEndPoint app setting, using the
 * shared ThirdPartyLibraryHttpClient instead of BaseService. Users and conversations are
 * serialized to JSON and posted. Agents, channels and message threads are fetched by GET, with
 * paths and query strings built by string concatenation. UploadImage works differently: it posts
 * photos as multipart form data to BaseEndpoint and reads back a list of strings.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalbeRio.Client.Models.CommonRequest;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.FreshChat;
using System.Net.Http;
using System.Text;

namespace GalbeRio.Client.Services
{
    public class FreshChatService : Interfaces.IFreshChatService
    {
        public async Task<FreshChatUser> CreateUser(FreshChatUser freshChatUser)
        {
            var serializedFreshChatUser = JsonConvert.SerializeObject(freshChatUser);
            var requestUrl = AppSettingsManager.Instance.AppSettings.FreshChatEndPoint + "/users";
            // The body is UTF-8 JSON labelled application/json; the same pattern is used in
            // SendMessage.
            var requestContent = new StringContent(serializedFreshChatUser, Encoding.UTF8, "application/json");

            return await ThirdPartyLibraryHttpClient.Instance().CustomPostAsync<FreshChatUser>(requestUrl, requestContent);
        }

        public async Task<FreshChatAgent> GetAgents()
        {
            var requestUrl = AppSettingsManager.Instance.AppSettings.FreshChatEndPoint + "/agents";

            return await ThirdPartyLibraryHttpClient.Instance().CustomGetAsync<FreshChatAgent>(requestUrl);
        }

        public async Task<FreshChatChannel> GetChannels(int page)
        {
            try
            {
                // Each page holds 20 channels in ascending order; for page 3 the URL ends in
                // /channels?items_per_page=20&sort_order=asc&page=3.
                var requestUrl = AppSettingsManager.Instance.AppSettings.FreshChatEndPoint + "/channels?items_per_page=20&sort_order=asc&page=" + page;
                return await ThirdPartyLibraryHttpClient.Instance().CustomGetAsync<FreshChatChannel>(requestUrl);
            }
            catch (Exception)
            {
                // Any exception raised while building or sending the request yields null instead,
                // so callers must null-check the result.
                return null;
            }
        }
        public async Task<FreshChatMessage> GetMessageThread(string conversationID, int itemsPerPage, DateTime fromTime, string nextPageLink = null)
        {
            var requestUrl = AppSettingsManager.Instance.AppSettings.FreshChatEndPoint + "/conversations/" + conversationID + "/messages?";

            // FormUrlEncodedContent percent-encodes the pair; with conversationID abc and
            // itemsPerPage 50 the final URL ends in /conversations/abc/messages?items_per_page=50.
            var dicPairs = new[] { new KeyValuePair<string, string>("items_per_page", "" + itemsPerPage) };
            string queryString;
            using (FormUrlEncodedContent content = new FormUrlEncodedContent(dicPairs))
                queryString = content.ReadAsStringAsync().Result;

            requestUrl += queryString;


            return await ThirdPartyLibraryHttpClient.Instance().CustomGetAsync<FreshChatMessage>(requestUrl);
        }

        public async Task<FreshChatMessage> SendMessage(FreshChatConversation freshChatConversation)
        {
            // The whole conversation object is posted to /conversations, and the reply is read as
            // a FreshChatMessage.
            var serializedFreshChatConversation = JsonConvert.SerializeObject(freshChatConversation);
            var requestUrl = AppSettingsManager.Instance.AppSettings.FreshChatEndPoint + "/conversations";
            var requestContent = new StringContent(serializedFreshChatConversation, Encoding.UTF8, "application/json");

            return await ThirdPartyLibraryHttpClient.Instance().CustomPostAsync<FreshChatMessage>(requestUrl, requestContent);
        }

        public async Task<List<string>> UploadImage(List<MultipartRequestFile> multipartRequestFiles)
        {
            MultipartFormDataContent content = new MultipartFormDataContent();
            content.Headers.ContentType.MediaType = "multipart/form-data";

            // Each file becomes its own part named AddedFiles, carrying its file name and content
            // type, so all files share one field name.
            foreach (var multipartRequestFile in multipartRequestFiles)
            {
                StreamContent regularContractContentFile = new StreamContent(multipartRequestFile.Stream);
                regularContractContentFile.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(multipartRequestFile.HeaderTypeValue);
                content.Add(regularContractContentFile, "AddedFiles", multipartRequestFile.FileName);
            }

            // Unlike the other calls in this class, this request goes to the app's BaseEndpoint
            // rather than the chat endpoint.
            var requestUrl = AppSettingsManager.Instance.AppSettings.BaseEndpoint + "/api/v1/mobile/uploadfreshchatphoto";

            return await ThirdPartyLibraryHttpClient.Instance().CustomPostAsync<List<string>>(requestUrl, content);
        }
    }
}
