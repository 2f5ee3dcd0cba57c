using GalbeRio.Client.Interfaces;
using Xamarin.Forms;

namespace GalbeRio.Client.Chat.Models
{
    /// <summary>
    /// The phone's chat database, on the connection the platform's ISqlite opens.
    /// </summary>
    public class QBDatabase
    {
        static QBDatabase _instance;

        public static QBDatabase Instance()
        {
            return _instance ?? (_instance = new QBDatabase());
        }

        /// <summary>
        /// The stored dialog with this id, or null.
        /// </summary>
        public DialogTable GetDialog(string dialogId)
        {
            using (var connection = DependencyService.Get<ISqlite>().GetConnection())
            {
                connection.CreateTable<DialogTable>();
                return connection.Find<DialogTable>(dialogId);
            }
        }
    }
}
