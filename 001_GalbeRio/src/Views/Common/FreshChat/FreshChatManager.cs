using GalbeRio.Common.Models.FreshChat;

namespace GalbeRio.Views.Common.FreshChat
{
    /// <summary>
    /// Keeps the support chat user, channel and conversation for as long as the app runs, so a
    /// reopened chat page carries on the same conversation. They are not saved, so a restart
    /// starts a new conversation; switching company or signing out clears them.
    /// </summary>
    public class FreshChatManager
    {
        static FreshChatManager _instance;

        public FreshChatUser User { get; set; }

        public string ChannelID { get; set; }

        public string ConversationID { get; set; }

        FreshChatManager()
        {
        }

        public static FreshChatManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new FreshChatManager();
            }

            return _instance;
        }

        public void ResetDetails()
        {
            User = null;
            ChannelID = null;
            ConversationID = null;
        }
    }
}
