/*
 * Wraps a single QuickbloxClient, built from the app settings, and gives the app async helpers for
 * sessions, chat dialogs, message history, users, push subscriptions and image uploads. Most REST
 * helpers compare the HTTP status with the one expected for success through HandleResponse and
 * return null, false, 0 or an empty list when it differs. A successful LoginWithLoginValueAsync
 * stores UserId and QBToken on the instance, and DeleteSessionAsync later reads that token, so
 * login has to come first. Group system messages are sent over XMPP and need the dialog's room JID
 * from the local QBDatabase, so the dialog must already be stored there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Quickblox.Sdk;
using Quickblox.Sdk.Modules.AuthModule.Response;
using Quickblox.Sdk.GeneralDataModel.Filters;
using Quickblox.Sdk.Modules.ChatModule.Requests;
using Quickblox.Sdk.Modules.ChatModule.Responses;
using Quickblox.Sdk.Modules.ChatModule.Models;
using Quickblox.Sdk.Modules.Models;
using Quickblox.Sdk.Modules.ContentModule.Requests;
using Quickblox.Sdk.Modules.ContentModule.Models;
using Quickblox.Sdk.Modules.ContentModule.Response;
using Quickblox.Sdk.Modules.ChatXmppModule;
using Quickblox.Sdk.Modules.UsersModule.Models;
using Quickblox.Sdk.Modules.UsersModule.Responses;
using Quickblox.Sdk.GeneralDataModel.Response;
using System.Net;
using GalbeRio.Client.Chat.Models;
using Quickblox.Sdk.Modules.ChatXmppModule.Models;
using Quickblox.Sdk.Http;
using System.IO;

namespace GalbeRio.Client.Chat
{
    /// <summary>
    /// Each instance owns its own QuickbloxClient, so sessions, tokens and sub-clients are not
    /// shared between instances.
    /// </summary>
    public class QbProvider
    {

        /// <summary>
        /// Created once in the constructor and reused by every helper and by the Get...Client
        /// accessors, which hand out its sub-clients directly.
        /// </summary>
        private readonly QuickbloxClient _client;

        /// <summary>
        /// Set only by a successful LoginWithLoginValueAsync; until then it keeps its default of 0.
        /// </summary>
        public int UserId { get; set; }
        /// <summary>
        /// Session token saved at login and sent back by DeleteSessionAsync to end that session.
        /// </summary>
        public string QBToken { get; set; }

		/// <summary>
		/// Prefix put in front of every message sent by sendSystemMessage, so receivers can tell
		/// system messages apart from ordinary chat text.
		/// </summary>
		public string QBSystemMessageHashKey
        {
			get { return "SYSTEM_MESSAGE_KEY_PLACEHOLDER"; }
        }

        static QbProvider()
        {
    
        }

        public QbProvider()
        {
			// Application id, authorization key and secret, and the REST and chat endpoints all
			// come from the AppSettingsManager singleton, so settings must be loaded before a
			// provider is created.
			_client = new QuickbloxClient(AppSettingsManager.Instance.AppSettings.QBApplicationID, AppSettingsManager.Instance.AppSettings.QBAuthorizationKey,
                                          AppSettingsManager.Instance.AppSettings.QBAuthorizationSecret, AppSettingsManager.Instance.AppSettings.QBAPIEndpoint,
                                          AppSettingsManager.Instance.AppSettings.QBChatEndpoint);
        }

        public ChatXmppClient GetXmppClient()
        {
            return _client.ChatXmppClient;
        }

		public Quickblox.Sdk.Modules.NotificationModule.NotificationClient GetNotificationClient()
        {
			return _client.NotificationClient;
        }

        public UsersClient GetUserClient()
        {
            return _client.UsersClient;
        }

        /// <summary>
        /// The result depends only on whether the actual status equals the expected one; the switch
        /// does not change what is returned. For example, a 200 OK reply checked against Created
        /// yields false.
        /// </summary>
        bool HandleResponse(HttpResponse response, HttpStatusCode resultStatusCode )
        {
            switch (response.StatusCode)
            {
                case HttpStatusCode.Unauthorized:
                    break;
                default:
                    break;
            }

            return response.StatusCode == resultStatusCode;
        }


        /// <summary>
        /// Opens a session that is not tied to any user and reports true only when the server
        /// answers 201 Created.
        /// </summary>
        public async Task<bool> GetBaseSession()
        {
            HttpResponse<SessionResponse> response = await _client.AuthenticationClient.CreateSessionBaseAsync();

            if (HandleResponse(response, HttpStatusCode.Created))
            {
                return true;
            }

            return false;

               
            
        }

  
        /// <summary>
        /// Gets the messages asynchronous.
        /// </summary>
        /// <returns>The messages asynchronous.</returns>
        /// <param name="dialogId">Dialog identifier.</param>
        /// <param name="limitCount">LimitCount.</param>
        /// <param name="skipCount">SkipCount.</param>
        public async Task<HttpResponse<RetrieveMessagesResponse>> GetMessagesAsync(string dialogId, int limitCount, int skipCount)
        {
            try
            {
                // Builds a query that keeps only messages of the given dialog and sorts them by
                // DateSent, newest first, so skip and limit page backwards through history. With
                // limitCount 20 and skipCount 40 the reply holds the 41st to 60th newest messages.
                RetrieveMessagesRequest request = new RetrieveMessagesRequest();
                FilterAggregator queryFilter = new FilterAggregator();
                queryFilter.Filters.Add(new FieldFilter<string>(
                                     () => new Quickblox.Sdk.GeneralDataModel.Models.Message().ChatDialogId, dialogId));

                queryFilter.Filters.Add(new SortFilter<long>(SortOperator.DESC,
                              () => new Quickblox.Sdk.GeneralDataModel.Models.Message().DateSent));

                request.Filter = queryFilter;

                request.Skip = skipCount;
                request.Limit = limitCount;

                HttpResponse<RetrieveMessagesResponse> response = await _client.ChatClient.GetMessagesAsync(request);
                // The whole response is returned on 200 OK so callers can read paging data as well
                // as items; any other status, or an exception, ends in the null below.
                if (HandleResponse(response, HttpStatusCode.OK))
                {
                    return response;
                }
            }
            catch (Exception exc)
            {
                
            }

            return null;
        }

        /// <summary>
        /// Logins the with login value asynchronous.
        /// </summary>
        /// <returns>The with login value asynchronous.</returns>
        /// <param name="login">Login.</param>
        /// <param name="platform">Platform.</param>
        /// <param name="uid">Uid.</param>
        public async Task<int> LoginWithLoginValueAsync(string login, Quickblox.Sdk.GeneralDataModel.Models.Platform platform, string uid)
        {
            // Logs in with the given login and a fixed password; the platform and uid arguments
            // are not used here.
            HttpResponse<SessionResponse> response = await _client.AuthenticationClient.CreateSessionWithLoginAsync(login, "CHAT_PASSWORD_PLACEHOLDER");
            // On 201 Created the user id and token are cached on the instance before the id is
            // returned, so later calls such as DeleteSessionAsync can use the token.
            if (HandleResponse(response, HttpStatusCode.Created))
            {
                
                UserId = response.Result.Session.UserId;
                QBToken = response.Result.Session.Token;
                 
                return response.Result.Session.UserId;
            }

            // Not found and 422 Unprocessable Entity both map to -1, while any other failure maps
            // to 0, so callers can tell these two answers apart from other errors.
            if(response.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                return -1;
            }

            if((int)response.StatusCode == 422)
            {
                return -1;
            }


            return 0;
        }

        /// <summary>
        /// Deletes the session asynchronous.
        /// </summary>
        /// <returns>The session asynchronous.</returns>
        public async Task DeleteSessionAsync()
        {
            // Ends the session identified by the token cached at login.
            await _client.AuthenticationClient.DeleteSessionAsync(QBToken);
        }

        public async Task<Dialog> GetDialogAsync(int[] userIds)
        {
            try
            {
                // Fetches up to 100 dialogs whose Type equals 3, and the match is then looked for
                // in memory among those results only.
                HttpResponse<RetrieveDialogsResponse> response = await _client.ChatClient.GetDialogsAsync(new RetrieveDialogsRequest { Limit = 100, Filter = new FilterAggregator { Filters = { new FieldFilterWithOperator<int>(SearchOperators.EQ, () => new DialogResponse().Type, 3) } } });

                if (HandleResponse(response, HttpStatusCode.OK))
                {
                    if (response.Result.Items.Any())
                    {
                        // Takes the first dialog whose occupants include both userIds[0] and
                        // userIds[1]; extra ids in the array are ignored, and an array with fewer
                        // than two ids makes the indexing throw, which is caught and leads to
                        // null.
                        var dialog = response.Result.Items.FirstOrDefault(d => d.OccupantsIds.Contains(userIds[0]) && d.OccupantsIds.Contains(userIds[1]));
                        return dialog;
                    }
                }
            }
            catch (Exception e)
            {
                
            }

            return null;
        }


        public async Task<Dialog> GetDialogAsync(string dialogId)
        {
            try
            {
                // Filters on the dialog Id, so at most one match is expected and the first item is
                // returned.
                HttpResponse<RetrieveDialogsResponse> response = await _client.ChatClient.GetDialogsAsync(new RetrieveDialogsRequest
                {
                    Filter = new FilterAggregator
                    {
                        Filters = { new FieldFilterWithOperator<string>(SearchOperators.EQ,
                                                   () => new DialogResponse().Id, dialogId) }
                    }
                });

                if (HandleResponse(response, HttpStatusCode.OK))
                {
                    if (response.Result.Items.Any())
                    {
                        return response.Result.Items[0];
                    }
                }
            }
            catch (Exception e)
            {

            }

            return null;
        }

		/// <summary>
		/// Returns the dialogs as DialogTable objects; the list stays empty when the status is not
		/// 200 OK or the call throws.
		/// </summary>
		public async Task<List<DialogTable>> GetDialogsAsync( List<Quickblox.Sdk.Modules.ChatModule.Models.DialogType> dialogTypeParams)
        {
			List<DialogTable> list = new List<DialogTable>();
			// Only the first 100 dialogs are requested and no further pages are fetched.
			RetrieveDialogsRequest request = new RetrieveDialogsRequest { Limit = 100 };
			// A null list means no type filter at all, so dialogs of every type are returned.
			if (dialogTypeParams != null)
			{
				FilterAggregator filterAggregator = new FilterAggregator();

				// The selected types are joined as their integer values into one comma-separated
				// string; for example two types with values 1 and 2 give "1,2", which is then
				// passed as the value of a single EQ filter on Type.
				string types = string.Join(
					",", dialogTypeParams.Select(type => (int)type));


				filterAggregator.Filters.Add(new FieldFilterWithOperator<int>(SearchOperators.EQ,
											 () => new DialogResponse().Type, types));

				request.Filter = filterAggregator;
			}
			
            try
            {
				HttpResponse<RetrieveDialogsResponse> response = await _client.ChatClient.GetDialogsAsync(request);


                if (HandleResponse(response, HttpStatusCode.OK))
                {
                    Dialog[] items = response.Result.Items;
                    // Each Dialog from the reply is wrapped in a new DialogTable, keeping the
                    // server's order.
                    list = items.Select(d=>new DialogTable(d)).ToList();
                }
            }
            catch (Exception e)
            {

            }

            return list;
        }


        /// <summary>
        /// Gets the user async.
        /// </summary>
        /// <returns>The user async.</returns>
        /// <param name="qbUserId">Qb user identifier.</param>
        public async Task<User> GetUserAsync(int qbUserId)
        {
            // Returns the user only on 200 OK; any other status gives null.
            HttpResponse<UserResponse> response = await _client.UsersClient.GetUserByIdAsync(qbUserId);

            if (HandleResponse(response, HttpStatusCode.OK))
            {
                return response.Result.User;
            }

            return null;
        }


        /// <summary>
        /// Get users by a tag
        /// </summary>
        /// <returns>list of users.</returns>
        /// <param name="tag">User tag.</param>
        public async Task<List<User>> GetUserByTag(string tag)
        {

            List<User> resultList = new List<User>();
            // Pages are numbered from 1 and fetched 100 users at a time until the collected count
            // reaches the server's TotalEntries.
            uint pageNo = 1;
            uint limit = 100;
            bool continueSearch = true;
            while (continueSearch)
            {

                HttpResponse<Quickblox.Sdk.GeneralDataModel.Response.PagedResponse<UserResponse>> response = await _client.UsersClient.GetUserByTagsAsync(
                         new string[] { tag }, pageNo, limit);

                if (HandleResponse(response, HttpStatusCode.OK))
                {
                    List<User> newUsers = response.Result.Items.Select((UserResponse userResponse) =>
                    {
                        return userResponse.User;
                        }).ToList();	
					resultList.AddRange(newUsers);
                    // For example, with 250 matching users the loop collects 100, then 200, then
                    // 250, and stops after the third page because 250 is not less than 250.
                    continueSearch = resultList.Count < response.Result.TotalEntries;
                    pageNo++;
                }
                else
                {
                    // A failed page throws away users already collected from earlier pages and
                    // returns an empty list, so callers never get a partial result.
                    return new List<User>();
                }
            }
            return resultList;
        }

        /// <summary>
        /// Creates the dialog asynchronous.
        /// </summary>
        /// <returns>The dialog asynchronous.</returns>
        /// <param name="dialogName">Dialog name.</param>
        /// <param name="userIds">User identifier.</param>
        /// <param name="dialogType">Dialog type.</param>
        public async Task<Dialog> CreateDialogAsync(string dialogName, string userIds, DialogType dialogType)
        {
            // userIds is passed as one string as given, and the new dialog is returned only on 201
            // Created.
            HttpResponse<Dialog> response = await _client.ChatClient.CreateDialogAsync(dialogName, dialogType, userIds);
            if (HandleResponse(response, HttpStatusCode.Created))
            {
                return response.Result;
            }

            return null;
        }

        public void sendSystemMessage(string message, string dialogId)
        {
            // The key is joined straight onto the message with no separator, so receivers must
            // strip exactly that prefix to get the text back.
            string systemMessage = string.Format("{0}{1}", QBSystemMessageHashKey, message);
            // Reads the dialog from the local QBDatabase to get its XMPP room JID, so the dialog
            // must already be stored there before this is called.
            DialogTable dialog = QBDatabase.Instance().GetDialog(dialogId);

            // Sends through the XMPP group chat manager for that room rather than through the REST
            // chat API.
            _client.ChatXmppClient.GetGroupChatManager(dialog.XmppRoomJid, dialogId)
                .SendMessage(systemMessage);

        }

        

        /// <summary>
        /// Updates the dialog asynchronous.
        /// </summary>
        /// <returns>The dialog asynchronous.</returns>
        /// <param name="dialogId">Dialog identifier.</param>
        /// <param name="addedUsers">Added users.</param>
        /// <param name="deletedUsers">Deleted users.</param>
        /// <param name="name">Name.</param>
        /// <param name="photo">Photo.</param>
        public async Task<Dialog> UpdateDialogAsync(string dialogId, List<int> addedUsers = null, List<int> deletedUsers = null, string name = null, string photo = null)
        {
            // Builds one request that can add occupants, remove occupants, rename and change the
            // photo at the same time.
            UpdateDialogRequest request = new UpdateDialogRequest();

            request.DialogId = dialogId;

            if (addedUsers != null)
            {
                // PushAll carries the users to add and PullAll those to remove; each is set only
                // when its list is given.
                request.PushAll = new EditedOccupants { OccupantsIds = addedUsers };
            }

            if (deletedUsers != null)
            {
                request.PullAll = new EditedOccupants { OccupantsIds = deletedUsers };
            }

            // Name and photo are assigned even when they are null.
            request.Name = name;
            request.PhotoLink = photo;

            HttpResponse<Dialog> response = await _client.ChatClient.UpdateDialogAsync(request);

            // Compares the status directly instead of calling HandleResponse, but with the same
            // effect: the updated dialog only on 200 OK, otherwise null.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return response.Result;
            }

            return null;
        }

        /// <summary>
        /// Unsubscribes for push notification asynchronous.
        /// </summary>
        /// <returns>The for push notification asynchronous.</returns>
        /// <param name="deviceUid">Device uid.</param>
        public async Task<bool> UnsubscribeForPushNotificationAsync(string deviceUid)
        {
            bool result = false;

			// Reads every subscription of the current session's user so the one for this device
			// can be found.
			var subscriptionsResponse = await _client.NotificationClient.GetSubscriptionsAsync();
            if (HandleResponse(subscriptionsResponse, HttpStatusCode.OK))
            {
				// Matches on the device UDID and takes the first hit; if none matches, nothing is
				// deleted and false is returned.
				Quickblox.Sdk.Modules.NotificationModule.Responses.GetSubscriptionResponse subscription = subscriptionsResponse.Result.FirstOrDefault(s => s.Subscription.DeviceRequest.Udid == deviceUid);

                if (subscription != null)
                {
                    var sessionResponse = await _client.NotificationClient.DeleteSubscriptionsAsync(subscription.Subscription.Id);

                    // true is reported only when the delete call itself answers 200 OK.
                    if (HandleResponse(sessionResponse, HttpStatusCode.OK))
                    {
                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Subscribes for push notification asynchronous.
        /// </summary>
        /// <returns>The for push notification asynchronous.</returns>
        /// <param name="pushtoken">Pushtoken.</param>
        /// <param name="deviceUid">Device uid.</param>
        public async Task<bool> SubscribeForPushNotificationAsync(string pushtoken, string deviceUid)
        {
            bool result = false;
			
			// The platform and channel are chosen from the Xamarin.Forms runtime platform: iOS
			// gets the IOS platform and the APPLE channel, and every other platform is sent as
			// ANDROID with GCM.
			Quickblox.Sdk.Modules.NotificationModule.Requests.CreateSubscriptionsRequest request = new Quickblox.Sdk.Modules.NotificationModule.Requests.CreateSubscriptionsRequest
            {
                DeviceRequest = new Quickblox.Sdk.GeneralDataModel.Models.DeviceRequest
                {
			                                               Platform = Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS ?
			                                               Quickblox.Sdk.GeneralDataModel.Models.Platform.IOS : Quickblox.Sdk.GeneralDataModel.Models.Platform.ANDROID,
                                                           Udid = deviceUid
                },
				PushToken = new Quickblox.Sdk.Modules.NotificationModule.Models.PushToken
                {
                    ClientIdentificationSequence = pushtoken,
                    Environment = Quickblox.Sdk.Modules.NotificationModule.Models.Environment.PRODUCTION
                },

				Name = Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS ?
				Quickblox.Sdk.Modules.NotificationModule.Models.NotificationChannelType.APPLE :
				Quickblox.Sdk.Modules.NotificationModule.Models.NotificationChannelType.GCM                                              
            };

			var response = await _client.NotificationClient.CreateSubscriptionsAsync(request);

            // Success means the subscription was created, reported as 201 Created.
            if (HandleResponse(response, HttpStatusCode.Created))
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Sends the push notification message.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="opponentIds">Opponent identifiers.</param>
        public void SendPushNotificationMessage(string message, string opponentIds)
        {
			try
			{
				// Wraps the text as a simple push, addressed to the users in opponentIds, which is
				// passed on as one string as given.
				var simplePush = new Quickblox.Sdk.Modules.NotificationModule.Models.SimplePushMessage(message);
				var user = new Quickblox.Sdk.Modules.NotificationModule.Models.User();
				user.Ids = opponentIds;

				var createEvent = new Quickblox.Sdk.Modules.NotificationModule.Models.CreateEvent 
				{  
					NotificationType = Quickblox.Sdk.Modules.NotificationModule.Models.NotificationType.PUSH,
					Message = simplePush,
					ExternalUserId = user,

					Environment = Quickblox.Sdk.Modules.NotificationModule.Models.Environment.PRODUCTION,
					EventName = "PushNotification"
				};
				 

				Quickblox.Sdk.Modules.NotificationModule.Requests.CreateEventRequest request = new Quickblox.Sdk.Modules.NotificationModule.Requests.CreateEventRequest();
				request.Event = createEvent;

				// The task from CreateEventAsync is stored and not awaited, so the method returns
				// before the request finishes and its outcome is not checked here.
				var response = GetNotificationClient().CreateEventAsync(request);
                
            }catch(Exception e)
            {
                
            }
        }


		/// <summary>
		/// Uploads an image in three server steps: create the blob record, upload the bytes, then
		/// mark the upload complete with its size. Any failure reaches the caller as an exception.
		/// </summary>
		public async Task<AttachmentTag> UploadFile(string filePath, MemoryStream memoryStream)
		{
            
            try
            {
                // The file name is the part after the last '/'; for example "a/b/photo.jpg" gives
                // "photo.jpg".
                string fileName = filePath.Split('/').Last();

                int fileLenght = 100;
                // Names longer than 100 characters are rejected before any server call is made.
                if (fileName.Length > fileLenght)
                {
                    throw new Exception("File name is too long");
                }

                // 10 * 1024 * 1024 is 10,485,760 bytes; streams larger than that are rejected
                // before any server call.
                long fileSizeLimit = 10 * 1024 *1024; //10 MB
                // The whole stream is copied into an array here, before the size check below runs.
                var fileBytes = memoryStream.ToArray();

                if (memoryStream.Length > fileSizeLimit)
                {
                    throw new Exception("The maximum size of photo to be upload is 10 mb");
                }


                BytesContent content = new BytesContent
                {
                    Bytes = fileBytes
                };

                // The extension is the text after the last '.', and the content type is always
                // "image/" plus that text; "photo.jpg" gives "image/jpg", and a name with no dot
                // uses the whole name as the extension.
                var extensions = fileName.Split('.').Last();

                CreateFileRequest createFileRequest = new CreateFileRequest()
                {
					Blob = new BlobRequest {ContentType = string.Format("image/{0}", extensions), IsPublic = true, Name = fileName}
                };
            
                // Step one creates the blob record, which must answer 201 Created; its reply
                // supplies the blob id, content type and the upload parameters needed by the next
                // steps.
                var createFileInfoResponse = await _client.ContentClient.CreateFileInfoAsync(createFileRequest);

                if (createFileInfoResponse.StatusCode != HttpStatusCode.Created)
                {
                    throw new Exception("Upload failed");
                }
            
                // The content type sent with the bytes is the one the server echoed back, not the
                // one built locally.
                content.ContentType = createFileInfoResponse.Result.Blob.ContentType;

                UploadFileRequest uploadRequest = new UploadFileRequest()
                {
                    FileContent = content,
                    BlobObjectAccess = createFileInfoResponse.Result.Blob.BlobObjectAccess
                };
                // Step two sends the bytes using the BlobObjectAccess data from step one and must
                // also answer 201 Created.
                var fileUploadResponse = await _client.ContentClient.FileUploadAsync(uploadRequest);
           
                if (fileUploadResponse.StatusCode != HttpStatusCode.Created)
                {
                    throw new Exception("Upload failed");
                }

                // The size reported is the stream length; the 10 MB limit above keeps it well
                // within uint range.
                BlobUploadSize blobUpload = new BlobUploadSize() { 
                    Size = (uint)(memoryStream.Length)
                };

                var uploadCompleteRequest = new BlobUploadCompleteRequest()
                {
                    BlobUploadSize = blobUpload
                };
                
                // Step three marks the blob complete by its id and must answer 200 OK.
                var uploadCompleteResponse = await _client.ContentClient.FileUploadCompleteAsync(

                    createFileInfoResponse.Result.Blob.Id,
                    uploadCompleteRequest
                );

                if (uploadCompleteResponse.StatusCode != HttpStatusCode.OK)
                {
                    throw new Exception("Upload failed");
                }
                

				// The attachment combines data from two replies: id, name and type from the blob
				// record, and the URL from the upload's Location.
				return new AttachmentTag() {Id = string.Format("{0}", createFileInfoResponse.Result.Blob.Id), 
                    Name=createFileInfoResponse.Result.Blob.Name,
                    Type = createFileInfoResponse.Result.Blob.ContentType, Url = fileUploadResponse.Result.Location};
            }
            catch(Exception e)
            {
                throw e;
                
    
            }
		}
    }
}
