namespace GalbeRio.Client.Chat.Models
{
    /// <summary>
    /// A chat user shown in a cell and picked for a dialog.
    /// </summary>
    public class QBSelectedUser
    {
        public int Id { get; set; }
        public string FullName { get; set; }
    }
}
