/*
 * Declares FreshChat calls: user creation, paged channels, message threads, agents, sending a
 * message and uploading images as multipart files that return a list of strings.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.FreshChat;
using System.Collections.Generic;

namespace GalbeRio.Client.Interfaces
{
    public interface IFreshChatService
    {
        Task<FreshChatUser> CreateUser(FreshChatUser freshChatUser);
        Task<FreshChatChannel> GetChannels(int page);
        /// <summary>
        /// nextPageLink defaults to null, so a first request can omit it.
        /// </summary>
        Task<FreshChatMessage> GetMessageThread(string conversationID, int itemsPerPage, DateTime fromTime, string nextPageLink = null);
        Task<FreshChatAgent> GetAgents();
        Task<FreshChatMessage> SendMessage(FreshChatConversation freshChatConversation);
        Task<List<string>> UploadImage(List<MultipartRequestFile> multipartRequestFiles);
    }
}
