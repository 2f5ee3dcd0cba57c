/*
 * Carries the email and password sent to sign in.
 */
namespace GalbeRio.Common.Models
{
    public class LoginModel
    {
        public string Email { get; set; }
        public string Password { get; set; }
    }
}
