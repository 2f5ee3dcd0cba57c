namespace GalbeRio.Client.Models
{
    /// <summary>
    /// The class is used when logging in
    /// </summary>
    public class AdvanceAuthorizationRequest
    {
        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
