// Stand-in for the QuickBlox chat SDK (its cloud can't be had here; dialogs and messages live in an in-memory store).
namespace Quickblox.Sdk.Modules.AuthModule.Response
{
    public class SessionResponse
    {
        public Session Session { get; set; }
    }

    /// <summary>An open session; UserId is 0 for an application (base) session.</summary>
    public class Session
    {
        public string Token { get; set; }

        public int UserId { get; set; }
    }
}
