/*
 * Wraps renewed tokens in Data alongside a server Message.
 */
namespace GalbeRio.Client.Models
{
    public class RefreshTokenResponse
    {
        public AdvanceAuthorization Data { get; set; }
        public string Message { get; set; }
    }

}
