using System.Net.Http;
using System.Threading.Tasks;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.BroadcastMessage;

namespace GalbeRio.Client.Interfaces
{
    /// <summary>
    /// Contract for the broadcast messaging screens: an employee's inbox and outbox, sending to
    /// chosen staff, and marking received messages as seen or confirmed.
    /// </summary>
    public interface IBroadcastMessageService
    {
        /// <summary>
        ///     This method returns message that were broadcasted to employee
        /// </summary>
        Task<BroadcastMessageList> GetEmployeeBroadcastInboxOutboxMessages();

        /// <summary>
        ///     Emmployee can send message to their selected employees
        /// </summary>
        /// <param name="body">Message Body such as title, description</param>
        /// <returns>true if valid else |flase</returns>
        Task<bool> SendBroadcastMessage(string title, string body,
            System.Collections.Generic.List<int> employeeIds,
            bool hasSms, bool hasEmail, bool HasNotification, bool requiresConfirmation);

        /// <summary>
        /// Method to Request Seen from received notification list by Inbox Id
        /// </summary>
        Task<bool> RequestSeenMessage(int inboxId);

        /// <summary>
        /// Method to Request Confirmation from recieved notification list by Inbox Id
        /// </summary>
        Task<bool> RequestConfirmMessage(int inboxId);

        /// <summary>
        /// Takes an outbox id, so it lists the staff a sent message went to, not the messages an
        /// employee received.
        /// </summary>
        Task<System.Collections.Generic.List<BroadcastMessageOutboxEmployeeModel>> GetMessageStaffDetails(int outboxId);

        /// <summary>
        /// Method to delete message
        /// </summary>
        Task<bool> DeleteMessage(int messageId, BaseBroadcastMessageType messageType);
    }
}
