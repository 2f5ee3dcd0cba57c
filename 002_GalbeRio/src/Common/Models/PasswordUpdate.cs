/*
 * Pairs an email address with a forgot-password status value.
 */
namespace GalbeRio.Common.Models
{
    public class PasswordUpdate
    {
        public string Email { get; set; }
        public ForgotPasswordStatus Status { get; set; }
    }
}
