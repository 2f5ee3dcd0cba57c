/*
 * Holds one chat message deserialized from JSON by Newtonsoft.Json. Its data fields map to
 * snake_case keys. It also carries local delivery state that the JSON keys do not cover. IsSending
 * and IsFailedToSend raise PropertyChanged so bound views can refresh. AgentImage resolves an
 * avatar URL from the agent list cached in UserDefaultsManager.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using GalbeRio.Helpers;

namespace GalbeRio.Common.Models.FreshChat
{
    public class Message: System.ComponentModel.INotifyPropertyChanged
    {
        private bool _isSending;
        private bool _isFailedToSend;

        public string LocalID { get; set; }
        /// <summary>
        /// Setting this raises PropertyChanged even when the value is unchanged.
        /// </summary>
        public bool IsSending
        {
            get { return _isSending; }
            set
            {
                _isSending = value;
                OnPropertyChanged("IsSending");
            }
        }
        public bool IsFailedToSend
        {
            get { return _isFailedToSend; }
            set
            {
                _isFailedToSend = value;
                OnPropertyChanged("IsFailedToSend");
            }
        }
        /// <summary>
        /// Computed on each read. If CreatedDateTime has Kind Unspecified, ToLocalTime treats it as
        /// UTC before converting. No change notification is raised for it.
        /// </summary>
        public DateTime LocalTime => CreatedDateTime.ToLocalTime();

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The setters pass explicit names, so the CallerMemberName default only applies to callers
        /// that omit the argument.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        public bool _isAdded;
        /// <summary>
        /// Unlike IsSending, changing this raises no PropertyChanged.
        /// </summary>
        public bool IsAdded
        {
            get { return _isAdded; }
            set { _isAdded = value; }
        }

        public int _insertionCount;
        /// <summary>
        /// A plain counter with no change notification; the model never updates it itself.
        /// </summary>
        public int InsertionCount
        {
            get { return _insertionCount; }
            set { _insertionCount = value; }
        }

        [JsonProperty(PropertyName = "message_parts")]
        public List<MessagePart> MessagePart { get; set; }

        [JsonProperty(PropertyName = "app_id")]
        public string AppID { get; set; }

        [JsonProperty(PropertyName = "actor_id")]
        public string ActorID { get; set; }

        [JsonProperty(PropertyName = "org_actor_id")]
        public string OrgActorID { get; set; }

        [JsonProperty(PropertyName = "id")]
        public string ID { get; set; }

        [JsonProperty(PropertyName = "channel_id")]
        public string ChannelId { get; set; }

        [JsonProperty(PropertyName = "conversation_id")]
        public string ConversationID { get; set; }

        [JsonProperty(PropertyName = "interaction_id")]
        public string InteractionID { get; set; }

        [JsonProperty(PropertyName = "message_type")]
        public string MessageType { get; set; }

        [JsonProperty(PropertyName = "actor_type")]
        public string ActorType { get; set; }

        [JsonProperty(PropertyName = "user_id")]
        public string UserID { get; set; }

        [JsonProperty(PropertyName = "meta_data")]
        public MetaData MetaData { get; set; }

        [JsonProperty(PropertyName = "created_time")]
        public DateTime CreatedDateTime { get; set; }

        /// <summary>
        /// Returns null for messages whose ActorType is "user", compared in lower case. Any other
        /// actor type gets GetAgentImage's result, which is a URL or an empty string.
        /// </summary>
        public string AgentImage
        {
            get
            {
                if (!ActorType.ToLower().Equals("user"))
                {
                    return GetAgentImage();
                }

                return null;
            }
        }

        private string GetAgentImage()
        {
            var agents = UserDefaultsManager.FreshChatAgents.Agents;
            // With no ActorID, the first agent whose RoleName is "owner" in any case supplies the
            // avatar. If none exists or it has no URL, the result is "".
            if (ActorID == null)
            {
                var serchElbelixAgent = agents.Where(a => a.RoleName.ToLower().Equals("owner")).FirstOrDefault();
                if (serchElbelixAgent != null)
                {
                    if(serchElbelixAgent.Avatar?.Url != null)
                        return serchElbelixAgent.Avatar.Url;
                }
                return "";
            }
            else
            {
                // Matches ActorID exactly and case-sensitively. An unknown agent or a missing
                // avatar URL falls through to the empty string.
                Agent findAgent = agents.Where(a => a.ID == ActorID).FirstOrDefault();
                if (findAgent?.Avatar?.Url != null)
                    return findAgent.Avatar.Url;
            }

            return "";
        }
    }
}
