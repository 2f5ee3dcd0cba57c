// Stand-in for the QuickBlox chat SDK (its cloud can't be had here; dialogs and messages live in an in-memory store).
namespace Quickblox.Sdk.GeneralDataModel.Models
{
    /// <summary>One chat message as kept by the in-memory store.</summary>
    public class Message
    {
        public string Id { get; set; }

        public string ChatDialogId { get; set; }

        public int SenderId { get; set; }

        public string MessageText { get; set; }

        /// <summary>Unix time in seconds.</summary>
        public long DateSent { get; set; }

        internal Message Copy()
        {
            return (Message)MemberwiseClone();
        }
    }

    public enum Platform
    {
        IOS,
        ANDROID
    }

    /// <summary>The device a push subscription belongs to.</summary>
    public class DeviceRequest
    {
        public Platform Platform { get; set; }

        public string Udid { get; set; }

        internal DeviceRequest Copy()
        {
            return (DeviceRequest)MemberwiseClone();
        }
    }
}

namespace Quickblox.Sdk.GeneralDataModel.Response
{
    /// <summary>One page of a longer list; pages are numbered from 1.</summary>
    public class PagedResponse<T>
    {
        public int CurrentPage { get; set; }

        public int PerPage { get; set; }

        public int TotalEntries { get; set; }

        public T[] Items { get; set; }
    }
}
